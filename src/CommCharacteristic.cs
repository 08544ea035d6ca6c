/*
 * Wraps one GATT characteristic for value writes, uncached typed reads and, when a handler is
 * given, notifications. The constructor attaches the handler and starts the descriptor write that
 * turns notifications on. read converts the returned bytes to the requested numeric type, and send
 * reports the write status as SUCCESS or FAIL.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace ImplantController
{
    internal class CommCharacteristic
    {
        private GattCharacteristic characteristic;

        /// <summary>
        /// notifFunction may be null, which leaves notifications off and the characteristic used
        /// only for reads and writes.
        /// </summary>
        public CommCharacteristic(GattCharacteristic ch, Windows.Foundation.TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> notifFunction)
        {
            characteristic = ch;

            if (notifFunction != null)
            {
                characteristic.ValueChanged += notifFunction;
                // Not awaited, so the constructor returns before the descriptor write finishes and
                // a failure is only written to the console, not reported to the caller.
                EnableNotificationsAsync();
            }
        }

        private async void EnableNotificationsAsync()
        {
            var status = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                GattClientCharacteristicConfigurationDescriptorValue.Notify
            );

            if (status != GattCommunicationStatus.Success)
                Console.WriteLine("Failed to enable notifications.");
        }

        public async Task<T> read<T>()
        {
            try
            {
                // Uncached mode makes the read go to the device rather than return a value held by
                // the system.
                var result = await characteristic.ReadValueAsync(Windows.Devices.Bluetooth.BluetoothCacheMode.Uncached);
                IBuffer buffer = result.Value;
                byte[] bytes = new byte[buffer.Length];
                Windows.Storage.Streams.DataReader reader = Windows.Storage.Streams.DataReader.FromBuffer(buffer);
                reader.ReadBytes(bytes);

                object value;
                // Each branch reads from offset 0 in machine order and needs as many bytes as the
                // type holds. For example, two bytes 10 00 read as ushort give 16 on a
                // little-endian machine, but fewer bytes than an int needs make BitConverter
                // throw.
                if (typeof(T) == typeof(byte)) value = bytes[0];
                else if (typeof(T) == typeof(short)) value = BitConverter.ToInt16(bytes, 0);
                else if (typeof(T) == typeof(ushort)) value = BitConverter.ToUInt16(bytes, 0);
                else if (typeof(T) == typeof(int)) value = BitConverter.ToInt32(bytes, 0);
                else if (typeof(T) == typeof(uint)) value = BitConverter.ToUInt32(bytes, 0);
                else if (typeof(T) == typeof(float)) value = BitConverter.ToSingle(bytes, 0);
                else if (typeof(T) == typeof(double)) value = BitConverter.ToDouble(bytes, 0);
                else throw new NotSupportedException($"Type {typeof(T)} is not supported.");

                // The cast unboxes a value whose type matches T exactly, because each branch above
                // produced that same type.
                return (T)value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // Any failure, including an unsupported type, yields the type's zero.
                return default(T); // Default return value
            }
        }

        /// <summary>
        /// Reports FAIL when the write throws or returns a status other than Success.
        /// </summary>
        public async Task<return_values> send(IBuffer value)
        {
            try
            {
                if (await characteristic.WriteValueAsync(value) != GattCommunicationStatus.Success)
                    return return_values.FAIL;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }
    }
}
