// Stand-in for Windows' Bluetooth LE API (WinRT) and the implants it reaches; WinRT does not
// exist here. Only the types and members that src/ calls, with Task<T> for the async ones.
// The devices come from the file named by BLE_DEVICES, one line a device: "name hexframe ...".
// Unset, nothing advertises. Each device has service e9ea0001-... with characteristics
// e9ea0002..e9ea0009; a write stores its bytes and prints "name uuid <- hex", a read returns
// them, and enabling Notify sends the line's frames to ValueChanged, one a second, in a loop,
// until the device is disposed. A device whose name has left the file is out of reach: its
// writes print "name uuid unreachable" and return Unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal class ByteBuffer : IBuffer
    {
        internal readonly byte[] Bytes;
        internal ByteBuffer(byte[] bytes) { Bytes = bytes; }
        public uint Length => (uint)Bytes.Length;
    }

    public class DataReader
    {
        private readonly byte[] bytes;
        private int position;

        private DataReader(byte[] bytes) { this.bytes = bytes; }

        /// <summary>
        /// This casts to the stub's own buffer, so an IBuffer made elsewhere throws
        /// InvalidCastException here, whereas WinRT's DataReader reads any IBuffer.
        /// </summary>
        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((ByteBuffer)buffer).Bytes);

        public void ReadBytes(byte[] value)
        {
            Array.Copy(bytes, position, value, 0, value.Length);
            position += value.Length;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new ByteBuffer((byte[])source.Clone());
    }
}

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        public string Id { get; internal set; }
    }
}

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode { Cached, Uncached }

    public class BluetoothLEDevice : IDisposable
    {
        private readonly GattDeviceService service;

        public string Name { get; }
        public DeviceInformation DeviceInformation { get; }

        private BluetoothLEDevice(ulong address, string line)
        {
            var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Name = parts[0];
            DeviceInformation = new DeviceInformation { Id = address.ToString() };
            var frames = parts.Skip(1).Select(ParseHex).ToList();
            service = new GattDeviceService(new Guid("e9ea0001-e19b-482d-9293-c7907585fc48"),
                Enumerable.Range(2, 8).Select(n => new GattCharacteristic(Name,
                    new Guid($"e9ea{n:x4}-e19b-482d-9293-c7907585fc48"), frames)).ToList());
        }

        private static byte[] ParseHex(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();

        /// <summary>The lines of the BLE_DEVICES file; the line number is the device's address.</summary>
        internal static List<string> Lines()
        {
            var path = Environment.GetEnvironmentVariable("BLE_DEVICES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new List<string>();
            return File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToList();
        }

        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong address)
        {
            var lines = Lines();
            var found = address >= 1 && address <= (ulong)lines.Count ? new BluetoothLEDevice(address, lines[(int)address - 1]) : null;
            return Task.FromResult(found);
        }

        /// <summary>
        /// In this stub the id must be the decimal text of a line number or ulong.Parse throws,
        /// whereas WinRT accepts the device id strings it hands out in DeviceInformation.
        /// </summary>
        public static Task<BluetoothLEDevice> FromIdAsync(string id) => FromBluetoothAddressAsync(ulong.Parse(id));

        /// <summary>
        /// cacheMode is ignored and the result carries no Status, whereas in WinRT Uncached queries
        /// the device and the result reports a Status.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode) =>
            Task.FromResult(new GattDeviceServicesResult { Services = new[] { service } });

        /// <summary>Closes the link: notifications stop.</summary>
        public void Dispose() => service.Close();
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode { Passive, Active }

    public class BluetoothLEAdvertisementReceivedEventArgs
    {
        public ulong BluetoothAddress { get; internal set; }
    }

    public class BluetoothLEAdvertisementWatcher
    {
        private volatile bool stopped;

        public BluetoothLEScanningMode ScanningMode { get; set; }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        /// <summary>Each device advertises once, on a pool thread.</summary>
        public void Start()
        {
            stopped = false;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                int count = BluetoothLEDevice.Lines().Count;
                for (ulong address = 1; address <= (ulong)count && !stopped; address++)
                    Received?.Invoke(this, new BluetoothLEAdvertisementReceivedEventArgs { BluetoothAddress = address });
            });
        }

        /// <summary>
        /// This only ends a pass still under way; unlike the WinRT watcher, there is no Stopped
        /// event or Status to observe.
        /// </summary>
        public void Stop() { stopped = true; }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify }

    public class GattDeviceServicesResult
    {
        public IReadOnlyList<GattDeviceService> Services { get; internal set; }
    }

    public class GattCharacteristicsResult
    {
        public GattCommunicationStatus Status { get; internal set; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; internal set; }
    }

    public class GattReadResult
    {
        public IBuffer Value { get; internal set; }
    }

    public class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; internal set; }
    }

    public class GattDeviceService
    {
        private readonly IReadOnlyList<GattCharacteristic> characteristics;

        internal GattDeviceService(Guid uuid, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Uuid = uuid;
            this.characteristics = characteristics;
        }

        public Guid Uuid { get; }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync(BluetoothCacheMode cacheMode) =>
            Task.FromResult(new GattCharacteristicsResult { Status = GattCommunicationStatus.Success, Characteristics = characteristics });

        internal void Close()
        {
            foreach (var characteristic in characteristics) characteristic.Close();
        }
    }

    public class GattCharacteristic
    {
        private readonly string deviceName;
        private readonly List<byte[]> frames;
        private byte[] stored = new byte[0];
        private Timer notifyTimer;
        private int nextFrame;

        internal GattCharacteristic(string deviceName, Guid uuid, List<byte[]> frames)
        {
            this.deviceName = deviceName;
            Uuid = uuid;
            this.frames = frames;
        }

        public Guid Uuid { get; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Only Notify starts the timer, and writing None leaves a running timer going, whereas
        /// WinRT stops notifications on None; here only disposing the device stops them.
        /// </summary>
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value)
        {
            if (value == GattClientCharacteristicConfigurationDescriptorValue.Notify && notifyTimer == null && frames.Count > 0)
                notifyTimer = new Timer(_ =>
                {
                    var frame = frames[nextFrame];
                    nextFrame = (nextFrame + 1) % frames.Count;
                    ValueChanged?.Invoke(this, new GattValueChangedEventArgs { CharacteristicValue = new ByteBuffer(frame) });
                }, null, 1000, 1000);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        public Task<GattReadResult> ReadValueAsync(BluetoothCacheMode cacheMode) =>
            Task.FromResult(new GattReadResult { Value = new ByteBuffer(stored) });

        internal void Close() => notifyTimer?.Dispose();

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value)
        {
            if (!BluetoothLEDevice.Lines().Any(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0] == deviceName))
            {
                Console.WriteLine($"{deviceName} {Uuid} unreachable");
                return Task.FromResult(GattCommunicationStatus.Unreachable);
            }
            stored = ((ByteBuffer)value).Bytes;
            Console.WriteLine($"{deviceName} {Uuid} <- {BitConverter.ToString(stored).Replace("-", "")}");
            return Task.FromResult(GattCommunicationStatus.Success);
        }
    }
}
