/*
 * Wraps a Bluetooth LE peripheral, looking up nine characteristics in one GATT service, caching
 * values read from it in public fields and sending integers to it. A caller starts the
 * advertisement watcher with start_scan, then passes a found device to get_characteristics. That
 * method reopens the device by Id, resolves each characteristic by UUID and records a status code
 * in err. After that, read_data pulls one characteristic, chosen by name, into its matching field,
 * and the write methods send a 4-byte integer to a single characteristic. Every read and write
 * does nothing while device is null, and disconnect_dev returns the object to that state.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;


using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;

using Windows.Data;
using Windows.Data.Json;
using Windows.Devices;
using Windows.Storage;
using Windows.Foundation;
using Windows.Devices.Radios;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace ImplantController
{
    class BLEDevice
    {
        //https://stackoverflow.com/questions/58155321/c-sharp-bluetooth-low-energy-watcher-and-received-event
        public BluetoothLEAdvertisementWatcher watcher;
        /// <summary>
        /// Its parameters match those of the advertisement watcher's Received event, so a method of
        /// this shape can be attached to watcher.
        /// </summary>
        public delegate void scan_handler(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args);
        //https://docs.microsoft.com/en-us/uwp/api/windows.devices.bluetooth.genericattributeprofile.gattcharacteristic?view=winrt-18362
        public GattCharacteristic currentCharacteristic;
        /// <summary>
        /// These characteristic handles are filled only by get_characteristics; writeCharacteristic
        /// is both written by write and read back by read_data("requested").
        /// </summary>
        public GattCharacteristic writeCharacteristic;
        public GattCharacteristic resistanceCharacteristic;
        public GattCharacteristic voltageCharacteristic;
        public GattCharacteristic schedulerCharacteristic;
        public GattCharacteristic outvalCharacteristic;
        public GattCharacteristic focusCharacteristic;
        public GattCharacteristic signCharacteristic;
        public GattCharacteristic deviceSelectorCharacteristic;
        /// <summary>
        /// Cached copy of the sign characteristic; it starts true until the first successful read.
        /// </summary>
        public bool value_sign;
        public BluetoothLEDevice device;
        public uint resistance;
        public uint outval;
        /// <summary>
        /// Status from get_characteristics: 0 at construction, then one of the codes listed inside
        /// that method.
        /// </summary>
        public int err;
        /// <summary>
        /// Private and only flipped in memory by toggle_supermode; nothing else in the class reads
        /// it.
        /// </summary>
        private bool supermode;
        public bool focus;
        /// <summary>
        /// These three are filled by read_data and start at 0 until a read succeeds.
        /// </summary>
        public int device_voltage;
        public int requested_current;
        public int measured_current;

        public BLEDevice()
        {
            // The watcher is created here but does not scan until start_scan calls Start.
            watcher = new BluetoothLEAdvertisementWatcher();
            // Active mode asks advertisers for scan response data as well as their advertisements.
            watcher.ScanningMode = BluetoothLEScanningMode.Active;
            value_sign = true;
            resistance = 0;
            outval = 0;
            err = 0;
            supermode = false;
            focus = true;
            device_voltage = 0;
            requested_current = 0;
            measured_current = 0;
        }

        public async void toggle_supermode()
        {
            supermode = !supermode;
            // true becomes 1 and false 0, encoded as the same 4-byte int the write methods use.
            var x = supermode ? 1 : 0;
            IBuffer buffer;
            buffer = BitConverter.GetBytes(x).AsBuffer();
        }
        public void disconnect_dev()
        {
            // Precondition: device must be set, since Dispose is called on it directly; afterwards
            // the null check in every read and write makes them no-ops.
            device.Dispose();
            device = null;
        }

        /// <summary>
        /// Each selector reads one characteristic with the Windows cache bypassed, so every call
        /// goes to the device; the value lands in a field and the returned int is always 0. An
        /// unknown selector throws only while a device is connected.
        /// </summary>
        async public Task<int> read_data(string selector)
        {
            if (device != null)
            {
                if (selector == "resistance")
                {
                    GattReadResult result = await resistanceCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    //https://docs.microsoft.com/en-us/uwp/api/windows.storage.streams.ibuffer?view=winrt-18362
                    IBuffer buffer = result.Value;
                    // A null buffer leaves resistance at its previous value.
                    if (buffer == null) return 0;
                    byte[] data = new byte[buffer.Length];
                    DataReader.FromBuffer(buffer).ReadBytes(data);
                    // ToUInt32 takes the first 4 bytes in machine byte order, so on little-endian
                    // Windows the bytes 10 27 00 00 give 10000.
                    resistance = BitConverter.ToUInt32(data, 0);
                }
                else if (selector == "outval")
                {
                    GattReadResult result = await outvalCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer == null) return 0;
                    byte[] data = new byte[buffer.Length];
                    DataReader.FromBuffer(buffer).ReadBytes(data);
                    // Only the first two bytes count; 2C 01 gives 300, widened into the uint
                    // field.
                    outval = BitConverter.ToUInt16(data, 0);
                }
                else if (selector == "requested")
                {
                    GattReadResult result = await writeCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer != null)
                    {
                        byte[] data = new byte[buffer.Length];
                        DataReader.FromBuffer(buffer).ReadBytes(data);
                        // Only the low two bytes are used, so a value written as 70000 (70 11 01
                        // 00) would read back as 4464.
                        requested_current = BitConverter.ToUInt16(data, 0);
                    }
                }
                else if (selector == "current")
                {
                    GattReadResult result = await currentCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer != null)
                    {
                        byte[] data = new byte[buffer.Length];
                        DataReader.FromBuffer(buffer).ReadBytes(data);
                        // ToUInt64 needs at least 8 bytes, and the unchecked cast keeps only the
                        // low 32 bits, so 0x1_0000_0005 becomes 5.
                        measured_current = (int)BitConverter.ToUInt64(data, 0);
                    }

                }
                else if (selector == "focus")
                {
                    GattReadResult result = await focusCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer != null)
                    {
                        byte[] data = new byte[buffer.Length];
                        DataReader.FromBuffer(buffer).ReadBytes(data);
                        // ToBoolean is true for any nonzero first byte.
                        focus = BitConverter.ToBoolean(data, 0);
                    }
                }
                else if (selector == "sign")
                {
                    GattReadResult result = await signCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer == null) return 0;
                    byte[] data = new byte[buffer.Length];
                    DataReader.FromBuffer(buffer).ReadBytes(data);
                    value_sign = BitConverter.ToBoolean(data, 0);
                }
                else if (selector == "voltage")
                {
                    GattReadResult result = await voltageCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    IBuffer buffer = result.Value;
                    if (buffer == null) return 0;
                    byte[] data = new byte[buffer.Length];
                    DataReader.FromBuffer(buffer).ReadBytes(data);
                    // Signed conversion: the bytes FF FF give -1, not 65535.
                    device_voltage = BitConverter.ToInt16(data, 0);
                } else if (selector == "requested_current") {
                    // No device read here: the value is the saved setting last_sent_value, yet it
                    // is still copied only while a device is connected.
                    requested_current = Properties.Settings.Default.last_sent_value;
                } else throw new ArgumentOutOfRangeException(nameof(selector));
            }
            return 0;
        }

        /// <summary>
        /// Task.Delay(Timeout.Infinite) never completes, so this async void method never finishes;
        /// the caller regains control at that await while scanning goes on. get_characteristics is
        /// the only place that stops the watcher.
        /// </summary>
        async public void start_scan()
        {
            watcher.Start();
            await Task.Delay(Timeout.Infinite);
        }

        async public Task<int> write(int x)
        {
            if (device != null)
            {
                // BitConverter.GetBytes(int) always yields 4 bytes in machine order, so on
                // little-endian Windows 300 is sent as 2C 01 00 00.
                IBuffer toWrite = BitConverter.GetBytes(x).AsBuffer();
                await writeCharacteristic.WriteValueAsync(toWrite);
            }
            return 0;
        }
        async public Task<int> write_selector(int x)
        {
            if (device != null)
            {
                IBuffer toWrite = BitConverter.GetBytes(x).AsBuffer();
                // Same 4-byte encoding as write, sent to the device selector characteristic.
                await deviceSelectorCharacteristic.WriteValueAsync(toWrite);
            }
            return 0;
        }
        async public Task<int> write_focus(int x)
        {
            if (device != null)
            {
                IBuffer toWrite = BitConverter.GetBytes(x).AsBuffer();
                // Same 4-byte encoding, sent to the focus characteristic; read_data("focus") reads
                // its first byte back as a bool.
                await focusCharacteristic.WriteValueAsync(toWrite);
            }
            return 0;
        }
        async public Task<int> write_sign(int x)
        {
            if (device != null)
            {
                IBuffer toWrite = BitConverter.GetBytes(x).AsBuffer();
                // Same 4-byte encoding, sent to the sign characteristic.
                await signCharacteristic.WriteValueAsync(toWrite);
            }
            return 0;
        }

        /// <summary>
        /// Sends x, then y, to the one scheduler characteristic; being async void, callers cannot
        /// await it or see its exceptions.
        /// </summary>
        async public void write_scheduled_task(int x, int y)
        {
            // Skipped when no device is connected, as the other writes are.
            if (device == null) return;
            IBuffer toWrite = BitConverter.GetBytes(x).AsBuffer();
            await schedulerCharacteristic.WriteValueAsync(toWrite);
            // Blocks whichever thread resumes after the first write for 200 ms, putting a gap
            // between the two writes.
            Thread.Sleep(200);
            toWrite = BitConverter.GetBytes(y).AsBuffer();
            await schedulerCharacteristic.WriteValueAsync(toWrite);
        }
        /// <summary>
        /// Must run after a device is found and before any read or write, because it fills device
        /// and every characteristic handle.
        /// </summary>
        async public Task get_characteristics(BluetoothLEDevice selected_dev)
        {
            var serviceUuid = new Guid("e9ea0001-e19b-482d-9293-c7907585fc48");
            var currentCharacteristicUuid = new Guid("e9ea0003-e19b-482d-9293-c7907585fc48");
            var voltageCharacteristicUuid = new Guid("e9ea0004-e19b-482d-9293-c7907585fc48");
            var writeCharacteristicUuid = new Guid("e9ea0002-e19b-482d-9293-c7907585fc48");
            var resistanceCharacteristicUuid = new Guid("e9ea0007-e19b-482d-9293-c7907585fc48");
            var focusCharacteristicUuid = new Guid("e9ea0005-e19b-482d-9293-c7907585fc48");
            var schedulerCharacteristicUuid = new Guid("e9ea0006-e19b-482d-9293-c7907585fc48");
            var outvalCharacteristicUuid = new Guid("e9ea0008-e19b-482d-9293-c7907585fc48");
            var signCharacteristicUuid = new Guid("e9ea0009-e19b-482d-9293-c7907585fc48");
            var deviceSelectorCharacteristicUuid = new Guid("e9ea0011-e19b-482d-9293-c7907585fc48");
            try
            {
                // The device is reopened from its Id instead of reusing selected_dev, after the one
                // held from an earlier call is closed. The field device is set before any lookup,
                // so later reads and writes see it as connected even if a characteristic lookup
                // fails.
                device?.Dispose();
                // Opens a fresh connection from the Id.
                device = await BluetoothLEDevice.FromIdAsync(selected_dev.DeviceInformation.Id);
                // Uncached discovery asks the device for its services rather than using what
                // Windows remembers.
                GattDeviceServicesResult result = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);

                // Only the first service with the control UUID is used. Err codes identify which
                // lookup failed: 1 means the service is missing, 2 to 10 mean a characteristic
                // is missing, and -1 means the device could not be opened or discovered.
                var service = result.Services.FirstOrDefault(c => c.Uuid == serviceUuid);
                if (service == null)
                {
                    // With the service missing, the characteristic fields keep whatever an earlier
                    // call set.
                    err = 1;
                }
                else
                {
                    GattCharacteristicsResult characteristicsResult = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
                    if (characteristicsResult.Status == GattCommunicationStatus.Success)
                    {
                        // Lookups run in a fixed order and stop at the first missing one, so the
                        // fields before it are replaced and those after it keep their earlier
                        // values.
                        currentCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == currentCharacteristicUuid);
                        if (currentCharacteristic == null)
                        {
                            err = 2;
                            return;
                        }
                        writeCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == writeCharacteristicUuid);
                        if (writeCharacteristic == null)
                        {
                            err = 3;
                            return;
                        }
                        resistanceCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == resistanceCharacteristicUuid);
                        if (resistanceCharacteristic == null)
                        {
                            err = 4;
                            return;
                        }
                        voltageCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == voltageCharacteristicUuid);
                        if (voltageCharacteristic == null)
                        {
                            err = 5;
                            return;
                        }
                        focusCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == focusCharacteristicUuid);
                        if (focusCharacteristic == null)
                        {
                            err = 6;
                            return;
                        }

                        schedulerCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == schedulerCharacteristicUuid);
                        if (schedulerCharacteristic == null)
                        {
                            err = 7;
                            return;
                        }

                        outvalCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == outvalCharacteristicUuid);
                        if (outvalCharacteristic == null)
                        {
                            err = 8;
                            return;
                        }

                        signCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == signCharacteristicUuid);
                        if (signCharacteristic == null)
                        {
                            err = 9;
                            return;
                        }

                        deviceSelectorCharacteristic = characteristicsResult.Characteristics.FirstOrDefault(c => c.Uuid == deviceSelectorCharacteristicUuid);
                        if (deviceSelectorCharacteristic == null)
                        {
                            err = 10;
                            return;
                        }

                        // Scanning stops only when the current characteristic supports
                        // notifications; otherwise the watcher keeps running after a successful
                        // lookup.
                        if (currentCharacteristic != null && currentCharacteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Notify))
                        {
                            watcher.Stop();
                        }
                    } else
                    {
                        // Code 8 is also set here, when the characteristic query itself does not
                        // return Success, so 8 alone does not tell this apart from a missing
                        // outval characteristic.
                        err = 8;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a failed open or discovery, ends here; the
                // method still completes normally, so callers must check err.
                err = -1;
                // Shows the full exception text, stack trace included, in a modal dialog on the
                // calling thread.
                MessageBox.Show(e.ToString());
            }
        }
    }
}
