/*
 * Drives Form1's main window through the Ui helpers, always inside Ui.Run, so each step happens on
 * the one UI thread and every window is disposed afterwards. A test picks a device type with Open,
 * scans, picks a name and connects. It then sets channel, value, focus and supermode with Set,
 * presses buttons, and checks the status label, the chart's areas and series, and the Live data
 * grid. Bluetooth writes are checked in captured console output, and serial writes in the lines
 * the SerialDevice process prints. The Bluetooth device list comes from Ui.BleDevices, which must
 * be called before the window scans.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImplantController.Tests
{
    /// <summary>
    /// Scanning, connecting, sending, reading and disconnecting each device type, done from the
    /// main window as a user does them, through the stand-ins.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Shows the form first and then picks the device type through deviceTypeBox, as a user
        /// would.
        /// </summary>
        internal static Form1 Open(string deviceType)
        {
            var form = new Form1();
            form.Show();
            Ui.Find<ComboBox>(form, "deviceTypeBox").SelectedItem = deviceType;
            return form;
        }

        /// <summary>
        /// Returns once the status label leaves "Not connected", whether the connect worked or
        /// failed, so callers check the label themselves. WaitFor throws TimeoutException after its
        /// default 5 seconds.
        /// </summary>
        internal static void Connect(Form1 form, string name)
        {
            Ui.Find<ComboBox>(form, "deviceBox").Text = name;
            Ui.Click(form, "connectButton");
            Ui.WaitFor(() => Ui.Find<Label>(form, "statusLabel").Text != "Not connected");
        }

        /// <summary>
        /// Focus and supermode are chosen by index, so the items of focusBox and supermodeBox must
        /// be in the order of the enum values.
        /// </summary>
        static void Set(Form1 form, int channel, int value, focus_type focus, supermode_state state)
        {
            Ui.Find<NumericUpDown>(form, "channelBox").Value = channel;
            Ui.Find<NumericUpDown>(form, "valueBox").Value = value;
            Ui.Find<ComboBox>(form, "focusBox").SelectedIndex = (int)focus;
            Ui.Find<ComboBox>(form, "supermodeBox").SelectedIndex = (int)state;
        }

        /// <summary>
        /// Opens the Live data window from the menu. Single throws unless exactly one
        /// LiveDataViewer is open, so call this once per test.
        /// </summary>
        static DataGridView LiveData(Form1 form)
        {
            Ui.Menu(form, "liveDataMenuItem");
            return Ui.Find<DataGridView>(Application.OpenForms.OfType<Forms.LiveDataViewer>().Single(), "dataGridView1");
        }

        /// <summary>
        /// Gives a row's cell texts in column order, with null for a cell that has no value.
        /// </summary>
        static string[] Row(DataGridView grid, int index) =>
            grid.Rows[index].Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString()).ToArray();

        [Fact]
        public void MainWindow_Opens_WithChartInScrollingPanel()
        {
            Ui.Run(() =>
            {
                var form = new Form1();
                form.Show();
                Assert.True(form.Visible);
                // The chart must sit directly in a Panel that scrolls.
                Assert.True(Assert.IsType<Panel>(form.chart.Parent).AutoScroll);
            });
        }

        [Fact]
        public void BleImplant_ScanConnectSendSupermodeNotificationsDisconnect()
        {
            // Three entries with one name repeated, and the scan must list each name once, giving
            // Implant1 and Other. Frame(3, 25, 1500, 100000, 1, 0) is current 3 and 25 hundredths,
            // voltage 1500, resistance 100000, supermode 1 and state 0.
            Ui.BleDevices("Implant1 " + Ui.Frame(3, 25, 1500, 100000, 1, 0), "Other", "Implant1 " + Ui.Frame(3, 25, 1500, 100000, 1, 0));
            Ui.Run(() =>
            {
                var form = Open("BLEDevice_Implant_54L15");
                Ui.Click(form, "scanButton");
                var devices = Ui.Find<ComboBox>(form, "deviceBox");
                Ui.WaitFor(() => devices.Items.Count == 2);
                Application.DoEvents();
                Assert.Equal(new[] { "Implant1", "Other" }, devices.Items.Cast<string>().ToArray());

                Connect(form, "Implant1");
                Assert.Equal("Connected", Ui.Find<Label>(form, "statusLabel").Text);
                // An implant gets a single chart area.
                Assert.Single(form.chart.ChartAreas);

                Set(form, 1, 250, focus_type.VOLTAGE, supermode_state.OFF);
                var output = Ui.Output(() => Ui.Click(form, "sendButton"));
                // With voltage focus, the focus characteristic must be written before the level
                // characteristic. The assertion message shows the whole output if the order is
                // wrong.
                int focus = output.IndexOf("Implant1 e9ea0005-e19b-482d-9293-c7907585fc48 <- 01000000");
                int level = output.IndexOf("Implant1 e9ea0003-e19b-482d-9293-c7907585fc48 <- FA000000");
                Assert.True(focus >= 0 && level > focus, output);
                Ui.Find<ComboBox>(form, "supermodeBox").SelectedIndex = (int)supermode_state.ON;
                Assert.Contains("Implant1 e9ea0007-e19b-482d-9293-c7907585fc48 <- 01000000", Ui.Output(() => Ui.Click(form, "supermodeButton")));

                var grid = LiveData(form);
                // Notifications carry the frame above, so the first row settles at voltage
                // 1500.00, current 3 + 25/100 = 3.25 and resistance 100000.00.
                Ui.WaitFor(() => grid.Rows.Count > 0 && Row(grid, 0)[1] == "1500.00");
                Assert.Equal(new[] { "1", "1500.00", "3.25", "100000.00" }, Row(grid, 0));
                var current = form.chart.Series["Current0"].Points.Last();
                Assert.Equal(3.25, current.YValues[0], 3);
                // The axis label is an hh:mm:ss time, here under ten seconds.
                Assert.Matches(@"^00:00:0\d$", current.AxisLabel);

                // Out of reach, the refused focus write stops the level, and both show FAIL.
                Ui.BleDevices("Other");
                output = Ui.Output(() => Ui.Click(form, "sendButton"));
                Assert.Equal("Send: FAIL", Ui.Find<Label>(form, "statusLabel").Text);
                Assert.Contains("e9ea0005-e19b-482d-9293-c7907585fc48 unreachable", output);
                Assert.DoesNotContain("e9ea0003", output);
                // Supermode goes to the same unreachable device and must fail as well.
                Ui.Click(form, "supermodeButton");
                Assert.Equal("Supermode: FAIL", Ui.Find<Label>(form, "statusLabel").Text);

                Ui.Click(form, "disconnectButton");
                Ui.WaitFor(() => Ui.Find<Label>(form, "statusLabel").Text == "Disconnected");
                // After disconnect, the Voltage0 point count must stay the same through 2.5
                // seconds of message pumping, so nothing is still being plotted.
                int points = form.chart.Series["Voltage0"].Points.Count;
                Ui.Pump(2500);
                Assert.Equal(points, form.chart.Series["Voltage0"].Points.Count);
            });
        }

        [Fact]
        public void BleMultichannel_Connects16ChannelsAndSendWritesLevel()
        {
            Ui.BleDevices("Multi1");
            Ui.Run(() =>
            {
                var form = Open("BLEDevice_Multichannel_V1");
                Ui.Click(form, "scanButton");
                Ui.WaitFor(() => Ui.Find<ComboBox>(form, "deviceBox").Items.Count == 1);
                Connect(form, "Multi1");
                // A multichannel device gets one chart area per channel, 16 here.
                Assert.Equal(16, form.chart.ChartAreas.Count);
                Set(form, 3, 77, focus_type.VOLTAGE, supermode_state.OFF);
                var output = Ui.Output(() => Ui.Click(form, "sendButton"));
                Assert.Contains("Multi1 e9ea0003-e19b-482d-9293-c7907585fc48 <- 4D000000", output);
                // Unlike the implant, Send here writes only the level characteristic and never the
                // focus one.
                Assert.DoesNotContain("e9ea0005", output);
                Assert.Equal("Send: SUCCESS", Ui.Find<Label>(form, "statusLabel").Text);
            });
        }

        [Fact]
        public void ConnectToAMissingPort_IsReported()
        {
            Ui.Run(() =>
            {
                var form = Open("USBSerialDevice_Multichannel_V2");
                Ui.Click(form, "scanButton");
                // No device exists at this path, so the status reads Connect failed and the chart
                // gets no areas.
                Connect(form, "/dev/ttyUSB_missing");
                Assert.Equal("Connect failed", Ui.Find<Label>(form, "statusLabel").Text);
                Assert.Empty(form.chart.ChartAreas);
            });
        }

        /// <summary>
        /// Scan, connect with the channel count the device reports, Send, Supermode, reading into
        /// the chart and the Live data window, Disconnect.
        /// </summary>
        static void UsbDevice(string deviceType, string levelLine)
        {
            // Each record gives voltage, whole current, hundredths and resistance. The grid reads
            // them back as 1200.00, 7.50, 100000.00 and -800.00, 3.25, 200000.00, and two records
            // make two chart areas.
            using (var device = new SerialDevice("1200,7,50,100000", "-800,3,25,200000"))
                Ui.Run(() =>
                {
                    var form = Open(deviceType);
                    Ui.Click(form, "scanButton");
                    Ui.WaitFor(() => Ui.Find<ComboBox>(form, "deviceBox").Items.Contains(SerialDevice.Port));
                    Connect(form, SerialDevice.Port);
                    Assert.Equal(2, form.chart.ChartAreas.Count);

                    Set(form, 2, 300, focus_type.VOLTAGE, supermode_state.ON);
                    Ui.Click(form, "sendButton");
                    Ui.Click(form, "supermodeButton");
                    // Waits for the supermode line, which is sent after the level line, then
                    // checks that the level line is there too.
                    Ui.WaitFor(() => device.Lines.Contains("text SUPERMODE:1:ON"));
                    Assert.Contains(levelLine, device.Lines);
                    Assert.Equal("Supermode: SUCCESS", Ui.Find<Label>(form, "statusLabel").Text);

                    var grid = LiveData(form);
                    // Grid row IDs start at 1 and series names at 0, so grid row "2" matches
                    // series Voltage1.
                    Ui.WaitFor(() => grid.Rows.Count >= 2 && Row(grid, 1)[0] == "2");
                    Assert.Equal(new[] { "1", "1200.00", "7.50", "100000.00" }, Row(grid, 0));
                    Assert.Equal(new[] { "2", "-800.00", "3.25", "200000.00" }, Row(grid, 1));
                    Assert.Equal(-800, form.chart.Series["Voltage1"].Points.Last().YValues[0]);

                    Ui.Click(form, "disconnectButton");
                    // Send after disconnect must report FAIL.
                    Ui.Click(form, "sendButton");
                    Assert.Equal("Send: FAIL", Ui.Find<Label>(form, "statusLabel").Text);
                });
        }

        [Fact]
        public void UsbImplantHub_ScanConnectSendSupermodeReadDisconnect()
        {
            // Channel 2 in the form is sent as channel 1. With supermode set ON in the form, this
            // device's level line carries state 1.
            UsbDevice("USBSerialDevice_ImplantHub_V1", "level channel 1 value 300 focus 1 state 1");
        }

        [Fact]
        public void UsbMultichannel_ScanConnectSendSupermodeReadDisconnect()
        {
            // The same steps, but this device's level line carries state 0 even though supermode
            // was set ON in the form.
            UsbDevice("USBSerialDevice_Multichannel_V2", "level channel 1 value 300 focus 1 state 0");
        }
    }
}
