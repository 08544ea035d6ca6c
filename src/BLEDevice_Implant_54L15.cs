/*
 * Finds a Bluetooth LE implant by passive advertisement scanning, connects to it by name, and
 * exchanges values through the characteristics of one GATT service. scan fills a name-keyed
 * dictionary and raises DeviceScanned. connect looks the name up there, opens the device, wraps
 * each characteristic and resets the inherited data list to one channel. The send and read methods
 * reconnect with the last stored name whenever no device is held. Notifications from the read
 * characteristic are decoded into data[0].
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace ImplantController
{
    internal class BLEDevice_Implant_54L15 : Device
    {
        /// <summary>
        /// Keyed by advertised name and filled from advertisement callbacks on several threads, so
        /// every access locks it.
        /// </summary>
        SortedDictionary<string, BluetoothLEDevice> scanned_devices;
        BluetoothLEDevice device;
        string devicename;
        CommService service;
        CommCharacteristic readCharacteristic,
            writeCharacteristic,
            resistanceCharacteristic,
            supermodeCharacteristic,
            schedulerCharacteristic,
            outvalCharacteristic,
            focusCharacteristic,
            statusCharacteristic;

        BluetoothLEAdvertisementWatcher watcher;
        public override event Action<string> DeviceScanned;

        public override bool is_connected()
        {
            return device != null;
        }

        /// <summary>
        /// Decodes a notification of at least 12 bytes: 0–1 the whole part of the current, 2–3 its
        /// hundredths, 4–5 the voltage, 6–9 the resistance, 10 the supermode bit and 11 the state;
        /// any further bytes are ignored.
        /// </summary>
        public void ReadNotificationRecieved(GattCharacteristic sender, GattValueChangedEventArgs eventArgs)
        {

            var data_r = Windows.Storage.Streams.DataReader.FromBuffer(eventArgs.CharacteristicValue);
            Byte[] data = new Byte[eventArgs.CharacteristicValue.Length];
            data_r.ReadBytes(data);
            Console.WriteLine(String.Format("{0}", data.Length));
            // Check that we have enough data for the values
            if (data.Length < 12)
            {
                Console.WriteLine("Invalid data length.");
                return;
            }
            var rawCurrent = new byte[2];
            var rawCurrentFrac = new byte[2];
            var rawVoltage = new byte[2];
            var rawResistance = new byte[4];
            Array.Copy(data, 0, rawCurrent, 0, 2);
            Array.Copy(data, 2, rawCurrentFrac, 0, 2);
            Array.Copy(data, 4, rawVoltage, 0, 2);
            Array.Copy(data, 6, rawResistance, 0, 4);

            var dat = this.data[0];
            // Integers are read in the machine's byte order. For example, if bytes 0–1 give 3 and
            // bytes 2–3 give 25, current = 3 + 25 / 100.0 = 3.25.
            dat.current = BitConverter.ToUInt16(rawCurrent, 0) + BitConverter.ToUInt16(rawCurrentFrac, 0) / 100.0f;
            dat.voltage = BitConverter.ToUInt16(rawVoltage, 0);
            dat.resistance = BitConverter.ToUInt32(rawResistance, 0);
            Console.WriteLine(String.Format("data len: {0}, full data: {1}", data.Length, BitConverter.ToString(data)));
            // Only the lowest bit of byte 10 is kept, so 0x03 and 0x01 both give 1.
            dat.supermode = (supermode_state)(data[10] & 1);
            Console.WriteLine(String.Format("Supermode: {0}", dat.supermode));
            dat.state = (notification_type)data[11];
            Console.WriteLine(String.Format("State: {0}", dat.state));
            // Only index 0 is written, matching the single channel that connect sets up.
            this.data[0] = dat;
        }

        /// <summary>
        /// channel is not used. The state is written as a 4-byte integer, 1 for ON and 0 otherwise.
        /// </summary>
        public override async Task<return_values> sendSupermode(supermode_state state, int channel)
        {
            try
            {
                if (!is_connected())
                {
                    // If no name was ever stored, devicename is null, the dictionary lookup inside
                    // connect throws, and connect returns FAIL.
                    if (await connect(devicename) == return_values.FAIL)
                        return return_values.FAIL;
                }
                var supermode = state == supermode_state.ON ? 1 : 0;
                var buffer = BitConverter.GetBytes(supermode).AsBuffer();
                if (await supermodeCharacteristic.send(buffer) != return_values.SUCCESS)
                    return return_values.FAIL;
                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        /// <summary>
        /// Unlike the public senders, this does not check the connection; sendData connects before
        /// calling it. VOLTAGE is written as 1 and every other focus as 0.
        /// </summary>
        protected override async Task<return_values> sendFocus(focus_type focus, int channel)
        {
            try
            {
                var foc = focus == focus_type.VOLTAGE ? 1 : 0;
                var buffer = BitConverter.GetBytes(foc).AsBuffer();
                if (await focusCharacteristic.send(buffer) != return_values.SUCCESS)
                    return return_values.FAIL;
                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        public override async Task<return_values> sendData(int value, focus_type focus, supermode_state state, int channel)
        {
            try
            {
                if (!is_connected())
                {
                    if (await connect(devicename) == return_values.FAIL)
                        return return_values.FAIL;
                }
                // The value goes out as 4 bytes in machine order; on a little-endian machine, 500
                // becomes F4 01 00 00.
                var buffer = BitConverter.GetBytes(value).AsBuffer();

                // The focus is written before the value, and if that write fails the value is not
                // sent at all.
                var retval = await sendFocus(focus, 0);
                if (retval == return_values.FAIL)
                    return return_values.FAIL;


                return await writeCharacteristic.send(buffer);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }

        public override async Task<return_values> connect(string name)
        {
            try
            {
                devicename = name;
                // Stored before the lookup, so later reconnect attempts reuse this name even if
                // this attempt fails. A device held from an earlier connect is closed first.
                device?.Dispose();
                string id;
                // A name that was never scanned throws KeyNotFoundException here, and the catch
                // below turns that into FAIL.
                lock (scanned_devices) id = scanned_devices[name].DeviceInformation.Id;
                device = await BluetoothLEDevice.FromIdAsync(id);

                // A fresh service wrapper is built on every connect, so the characteristic fields
                // always refer to the current device.
                service = new CommService();
                channel_number = 1;

                await service.init(device, new Guid("e9ea0001-e19b-482d-9293-c7907585fc48"));

                // Only this characteristic gets a handler and has notifications enabled; the
                // others are used for writes only.
                readCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0002-e19b-482d-9293-c7907585fc48"), ReadNotificationRecieved);
                writeCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0003-e19b-482d-9293-c7907585fc48"), null);
                resistanceCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0004-e19b-482d-9293-c7907585fc48"), null);
                supermodeCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0007-e19b-482d-9293-c7907585fc48"), null);
                schedulerCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0006-e19b-482d-9293-c7907585fc48"), null);
                outvalCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0008-e19b-482d-9293-c7907585fc48"), null);
                focusCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0005-e19b-482d-9293-c7907585fc48"), null);
                statusCharacteristic = new CommCharacteristic(service.getCharacteristic("e9ea0009-e19b-482d-9293-c7907585fc48"), null);

                // Replaces data with channel_number copies of the starting values: voltage 10,
                // current 0, supermode ON, state WAITING.
                data = Enumerable.Repeat(new CommunicationData() { voltage = 10, current = 0f, resistance = 0, focus = focus_type.VOLTAGE, supermode = supermode_state.ON, state = notification_type.WAITING }, channel_number).ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // A device that could not be set up does not count as connected.
                device = null;
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }

        /// <summary>
        /// Only makes sure a device is held. Measured values arrive by notification into data[0],
        /// not from this call.
        /// </summary>
        public override async Task<return_values> readData()
        {
            try
            {
                if (!is_connected())
                {
                    if (await connect(devicename) == return_values.FAIL)
                        return return_values.FAIL;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }

        public override async Task<return_values> disconnect()
        {
            try
            {
                // Closing the BluetoothLEDevice ends the link and its notifications.
                device?.Dispose();
                // With device cleared, is_connected is false, so the next send or read reconnects
                // under devicename.
                device = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }

        async void OnAdvertisementReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            // Advertisements without a readable name are skipped and closed, and a repeated name
            // closes and overwrites the earlier entry in the dictionary. Advertisements arrive on
            // several threads, so the dictionary is locked.
            var foundDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(args.BluetoothAddress);
            if (foundDevice != null)
            {
                if (!string.IsNullOrEmpty(foundDevice.Name)){
                    lock (scanned_devices)
                    {
                        if (scanned_devices.TryGetValue(foundDevice.Name, out var earlier)) earlier.Dispose();
                        scanned_devices[foundDevice.Name] = foundDevice;
                    }
                    // Raised outside the lock, and again for each repeat advertisement from the
                    // same named device.
                    DeviceScanned?.Invoke(foundDevice.Name);
                }
                else foundDevice.Dispose();
            }
        }

        public override void scan()
        {
            // The handler is removed first, so scanning twice raises DeviceScanned once per
            // advertisement.
            watcher.Received -= OnAdvertisementReceived;
            watcher.Received += OnAdvertisementReceived;
            watcher.Start();
        }

        public override void stop_scan()
        {
            // Already scanned devices stay in the dictionary, so connect can still find them after
            // scanning stops.
            watcher.Stop();
        }

        public BLEDevice_Implant_54L15() : base()
        {
            scanned_devices = new SortedDictionary<string, BluetoothLEDevice>();
            watcher = new BluetoothLEAdvertisementWatcher();
            // In passive mode no scan requests are sent. Names come from resolving each
            // advertiser's address, not from scan responses.
            watcher.ScanningMode = BluetoothLEScanningMode.Passive;
        }
    }
}
