/*
 * Checks how the device classes decode data and how they fail. It covers a Bluetooth implant's
 * notification frames, records read from a multichannel USB device, a USB connect to a device that
 * never answers, and a typed read from one characteristic. The Bluetooth cases pass Ui.BleDevices
 * a line of a name followed by hex frames, and the USB cases open a SerialDevice that answers on
 * SerialDevice.Port.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Xunit;

namespace ImplantController.Tests
{
    public class DeviceRuleTests
    {
        [Fact]
        public void ImplantNotification_IgnoresAShortFrame_AndDecodesAWholeOne()
        {
            // Cutting the first frame to 22 hex digits leaves 11 bytes; frames arrive one a second
            // in order, so the short one comes first.
            Ui.BleDevices("Implant1 " + Ui.Frame(9, 9, 9, 9, 0, 0).Substring(0, 22) + " " + Ui.Frame(3, 5, 1500, 4000000000, 0xFE, 1));
            Ui.Run(() =>
            {
                var device = new BLEDevice_Implant_54L15();
                bool scanned = false;
                device.DeviceScanned += name => scanned = true;
                device.scan();
                Ui.WaitFor(() => scanned);
                Assert.Equal(return_values.SUCCESS, device.connect("Implant1").Result);
                // After pumping past the first frame the voltage still reads 10, so the short
                // frame changed nothing; 10 is also the value the fourth USB channel keeps when no
                // record reaches it.
                Ui.Pump(1500);
                Assert.Equal(10, device.data[0].voltage);
                Ui.WaitFor(() => device.data[0].voltage == 1500);
                var data = device.data[0];
                // The fields 3 and 5 read as a whole part and hundredths, giving 3.05.
                Assert.Equal(3.05f, data.current, 3);
                Assert.Equal(4000000000u, data.resistance);
                Assert.Equal(supermode_state.OFF, data.supermode);
                Assert.Equal(notification_type.NOT_IMPLEMENTED, data.state);
            });
        }

        [Fact]
        public void UsbRead_DecodesThreeRecordsOf29Bytes()
        {
            using (new SerialDevice("-1200,7,50,100000", "800,3,5,-1", "5,5,5,5", "6,6,6,6"))
                Ui.Run(() =>
                {
                    var device = new USBSerialDevice_Multichannel_V2();
                    Assert.Equal(return_values.SUCCESS, device.connect(SerialDevice.Port).Result);
                    Assert.Equal(4, device.channel_number);
                    Assert.Equal(return_values.SUCCESS, device.readData().Result);
                    Assert.Equal(new[] { -1200, 800, 5, 10 }, device.data.Take(4).Select(d => d.voltage));
                    // Three records are decoded: 7 and 50 give 7.5, 3 and 5 give 3.05, and the
                    // fourth channel stays at voltage 10 and current 0.
                    Assert.Equal(new[] { 7.5f, 3.05f, 5.05f, 0f }, device.data.Take(4).Select(d => d.current));
                    // A resistance of -1, read as unsigned, is uint.MaxValue.
                    Assert.Equal(uint.MaxValue, device.data[1].resistance);
                    device.disconnect().Wait();
                });
        }

        [Fact]
        public void UsbConnect_ToADeviceThatNeverAnswers_FailsInsteadOfHanging_AndLeavesThePortClosed()
        {
            using (SerialDevice.Silent())
                foreach (Device device in new Device[] { new USBSerialDevice_ImplantHub_V1(), new USBSerialDevice_Multichannel_V2() })
                {
                    var connect = System.Threading.Tasks.Task.Run(() => device.connect(SerialDevice.Port));
                    Assert.True(connect.Wait(10000), device.GetType().Name + " hangs");
                    Assert.Equal(return_values.FAIL, connect.Result);
                    Assert.False(device.is_connected());
                }
        }

        [Fact]
        public void CommCharacteristic_ReadOfATooShortValue_GivesZero()
        {
            Ui.BleDevices("Implant1");
            var service = new CommService();
            Assert.True(service.init(Windows.Devices.Bluetooth.BluetoothLEDevice.FromBluetoothAddressAsync(1).Result, new Guid("e9ea0001-e19b-482d-9293-c7907585fc48")).Result);
            var characteristic = new CommCharacteristic(service.getCharacteristic("e9ea0008-e19b-482d-9293-c7907585fc48"), null);
            // Nothing has been written yet, so the value is empty and read gives 0 rather than
            // throwing.
            Assert.Equal(0f, characteristic.read<float>().Result);
            Assert.Equal(return_values.SUCCESS, characteristic.send(BitConverter.GetBytes(2.5f).AsBuffer()).Result);
            Assert.Equal(2.5f, characteristic.read<float>().Result);
        }
    }
}
