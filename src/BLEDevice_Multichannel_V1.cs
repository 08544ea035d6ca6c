using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Storage.Streams;

namespace ImplantController
{
    // BLEDevice_Multichannel handles communication with BLE-connected devices.
    class BLEDevice_Multichannel_V1 : Device
    {
        /// <summary>
        /// Keyed by advertised device name, so two devices with the same name overwrite each other
        /// and connect(name) can only reach the last one seen.
        /// </summary>
        private SortedDictionary<String, BluetoothLEDevice>? scanned_devices;
        private BluetoothLEDevice? device;
        private string? devicename; // device name

        // BLE Characteristics
        private CommService? service;
        private CommCharacteristic? readCharacteristic;
        private CommCharacteristic? writeCharacteristic;
        private CommCharacteristic? resistanceCharacteristic;
        private CommCharacteristic? supermodeCharacteristic;
        private CommCharacteristic? schedulerCharacteristic;
        private CommCharacteristic? outvalCharacteristic;
        private CommCharacteristic? focusCharacteristic;
        private CommCharacteristic? statusCharacteristic;

        private BluetoothLEAdvertisementWatcher? watcher;


        // DeviceScanned event triggered when a new device is discovered
        public override event Action<string> DeviceScanned;

        // Returns whether the BLE device is connected
        public override bool is_connected()
        {
            // Connected only means a device object is held; this does not query the link state,
            // and disconnect() clears it by nulling the field.
            return device != null;
        }

        // Sends supermode state (ON/OFF) to the characteristic
        public override async Task<return_values> sendSupermode(supermode_state state, int channel)
        {
            try
            {
                if (!is_connected())
                {
                    // Reconnects with the last name passed to connect(); if no connect() has
                    // happened yet, devicename is null and the dictionary lookup throws, which the
                    // catch turns into FAIL.
                    if (await connect(devicename) == return_values.FAIL)
                        return return_values.FAIL;
                }
                // Sent as a 4-byte int from BitConverter, so the byte order follows the host,
                // little-endian on Windows: ON goes out as 01-00-00-00.
                int i = state == supermode_state.ON ? 1 : 0;

                // Convert the supermode state to bytes and send it
                IBuffer superModeState = BitConverter.GetBytes(i).AsBuffer();
                if (await supermodeCharacteristic.send(superModeState) != return_values.SUCCESS)
                    return return_values.FAIL;

                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        protected override async Task<return_values> sendFocus(focus_type focus, int channel)
        {
            try
            {
                // Any focus value other than CURRENT is sent as 1, so only two focus states reach
                // the device.
                int i = focus == focus_type.CURRENT ? 0 : 1;

                // Convert the focus state to bytes and send it
                IBuffer focusState = BitConverter.GetBytes(i).AsBuffer();
                if (await focusCharacteristic.send(focusState) != return_values.SUCCESS)
                    return return_values.FAIL;

                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        // Sends the value to the BLE characteristic
        public async override Task<return_values> sendData(int value, focus_type focus, supermode_state state, int channel)
        {
            try
            {
                // Convert the value to bytes
                IBuffer buffer = BitConverter.GetBytes(value).AsBuffer();

                // Send the buffer to the writeCharacteristic
                return await writeCharacteristic.send(buffer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        // Connects to the selected BLE device by name
        public override async Task<return_values> connect(string name)
        {
            try
            {
                devicename = name;
                // Throws KeyNotFoundException when the name was not collected by a scan, which is
                // reported as FAIL. A device held from an earlier connect is closed first.
                device?.Dispose();
                string id;
                lock (scanned_devices) id = scanned_devices[name].DeviceInformation.Id;
                device = await BluetoothLEDevice.FromIdAsync(id);

                service = new CommService();
                await service.init(device, new Guid("e9ea0001-e19b-482d-9293-c7907585fc48"));

                // Fixed at 16 here; the BLE path never asks the device how many channels it has.
                channel_number = 16;

                readCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0002-e19b-482d-9293-c7907585fc48"), null);
                writeCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0003-e19b-482d-9293-c7907585fc48"), null);
                resistanceCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0004-e19b-482d-9293-c7907585fc48"), null);
                // The GUIDs differ only in the 0xNNNN part after e9ea; note that 0007 is supermode
                // and 0005 is focus, so the suffixes are not in field order.
                supermodeCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0007-e19b-482d-9293-c7907585fc48"), null);
                schedulerCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0006-e19b-482d-9293-c7907585fc48"), null);
                outvalCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0008-e19b-482d-9293-c7907585fc48"), null);
                focusCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0005-e19b-482d-9293-c7907585fc48"), null);
                statusCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0009-e19b-482d-9293-c7907585fc48"), null);

                return return_values.SUCCESS; // Connection successful
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                device = null; // A device that could not be set up does not count as connected
                return return_values.FAIL; // Connection failed
            }
        }
        // Reads data from the device
        public async override Task<return_values> readData()
        {
            try
            {
                return return_values.SUCCESS; // Data read successfully
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL; // Data reading failed
            }
        }
        // Disconnects from the BLE device
        public async override Task<return_values> disconnect()
        {
            try
            {
                device?.Dispose(); // Close the link
                device = null; // Reset the device
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }

        /// <summary>
        /// async void: exceptions thrown here are not returned to the caller. The parameter device
        /// shadows the field, so received advertisements never change the connection.
        /// Advertisements arrive on several threads, so the dictionary is locked.
        /// </summary>
        private async void OnAdvertisementReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            var device = await BluetoothLEDevice.FromBluetoothAddressAsync(args.BluetoothAddress);
            if (device != null && !string.IsNullOrEmpty(device.Name))
            {
                // A later advertisement with the same name closes and replaces the earlier entry,
                // so the event can fire many times for one device.
                lock (scanned_devices)
                {
                    if (scanned_devices.TryGetValue(device.Name, out var earlier)) earlier.Dispose();
                    scanned_devices[device.Name] = device;
                }
                DeviceScanned?.Invoke(device.Name);
            }
            else device?.Dispose();
        }


        // Scans for nearby BLE devices
        public override void scan()
        {
            // The handler is removed first, so calling scan() twice delivers each advertisement
            // once.
            watcher.Received -= OnAdvertisementReceived;
            watcher.Received += OnAdvertisementReceived;
            watcher.Start();
        }

        public override void stop_scan() { watcher.Stop(); }

        /// <summary>
        /// The watcher is created once per instance and started only by scan(); passive mode
        /// listens without sending scan requests.
        /// </summary>
        public BLEDevice_Multichannel_V1()
        {
            // Initialize the dictionary to store the scanned devices
            scanned_devices = new SortedDictionary<string, BluetoothLEDevice>();

            // Set up the BLE scanner
            watcher = new BluetoothLEAdvertisementWatcher
            {
                ScanningMode = BluetoothLEScanningMode.Passive
            };
        }
    }
}
