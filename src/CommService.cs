/*
 * Opens one GATT service on a Bluetooth LE device and looks up its characteristics by UUID. init
 * must return true before getCharacteristic is used, because it fills the characteristic list that
 * the lookup reads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace ImplantController
{
    class CommService
    {
        private GattCharacteristicsResult characteristicList;

        public async Task<bool> init(BluetoothLEDevice device, Guid serviceUid)
        {
            try
            {
                // Uncached mode queries the device itself, and any exception during discovery
                // makes init return false.
                GattDeviceServicesResult result = await device.GetGattServicesAsync(Windows.Devices.Bluetooth.BluetoothCacheMode.Uncached);

                var service = result.Services.FirstOrDefault(c => c.Uuid == serviceUid);
                if (service == null) return false;

                characteristicList = await service.GetCharacteristicsAsync(Windows.Devices.Bluetooth.BluetoothCacheMode.Uncached);

				return characteristicList.Status == GattCommunicationStatus.Success;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns null when no characteristic has that UUID; a string that is not a GUID throws
        /// FormatException.
        /// </summary>
        public GattCharacteristic getCharacteristic(String uuid)
        {
            var characteristicUuid = new Guid(uuid);
            return characteristicList.Characteristics.FirstOrDefault(c => c.Uuid == characteristicUuid);

        }
    }
}
