/*
 * Checks reading measurement files and the text and JSON forms of CommunicationData and PumpData.
 * Files are written to fresh temporary paths and opened with Form1.openFile inside Ui.Run. The
 * tests then read the chart series and the object shown in pumpGrid.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using Xunit;

namespace ImplantController.Tests
{
    public class MeasurementFileTests
    {
        /// <summary>
        /// Nineteen comma-separated pump fields. The tests rely on the first being the ID P7, the
        /// twelfth being PolyConcentration 1.5 and the eighteenth being TConc 0.5.
        /// </summary>
        const string PumpLine = "P7, Planar, IEM1, None, Round, Src, Water, Saline, Tgt, mM, uM, 1.5, 0.2, 10, 0, 25, 100, 0.5, 2";

        static string TempFile(string extension, string text)
        {
            // A GUID name keeps each test's file apart, and the extension is .txt or .json as the
            // test needs.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void OpenTxt_PlotsEachChannelsSamplesAndShowsThePump()
        {
            // A text file is the pump line, a header line, then one line per sample: time,
            // channel, voltage, current, resistance, focus, supermode, state. The second sample
            // writes its current as 3,25, and the chart still shows 3.25.
            var path = TempFile(".txt", string.Join("\n", PumpLine, "Flow_Voltage 2",
                "00:00:01, 0, 1200, 7.5, 100000, VOLTAGE, ON, WAITING",
                "00:00:01, 1, 800, 3,25, 200000, CURRENT, OFF, WAITING",
                "00:00:02, 0, 1250, 7.75, 100000, VOLTAGE, ON, WAITING",
                "00:00:02, 1, 850, 3.5, 200000, CURRENT, OFF, WAITING"));
            Ui.Run(() =>
            {
                var form = new Form1();
                form.Show();
                form.openFile(path);
                Assert.Equal(2, form.chart.ChartAreas.Count);
                var voltage1 = form.chart.Series["Voltage1"].Points;
                // Channel 1 samples land in Voltage1 in file order, labelled with their times.
                Assert.Equal(new[] { 800.0, 850.0 }, voltage1.Select(p => p.YValues[0]));
                Assert.Equal(new[] { "00:00:01", "00:00:02" }, voltage1.Select(p => p.AxisLabel));
                Assert.Equal(3.25, form.chart.Series["Current1"].Points[0].YValues[0], 3);
                var pump = (PumpData)Ui.Find<PropertyGrid>(form, "pumpGrid").SelectedObject;
                Assert.Equal("P7", pump.ID);
                Assert.Equal(0.5m, pump.TConc);
            });
        }

        [Fact]
        public void OpenTxt_WithNoSamplesYet_ShowsThePumpAndAnEmptyChart()
        {
            // Only the pump line and header are present. The chart ends up with no series, but the
            // pump is still shown.
            var path = TempFile(".txt", PumpLine + "\nFlow_Voltage 2\n");
            Ui.Run(() =>
            {
                var form = new Form1();
                form.Show();
                form.openFile(path);
                Assert.Empty(form.chart.Series);
                Assert.Equal("P7", ((PumpData)Ui.Find<PropertyGrid>(form, "pumpGrid").SelectedObject).ID);
            });
        }

        [Fact]
        public void OpenJson_ShowsItsPump()
        {
            var pump = PumpData.FromString(PumpLine);
            var path = TempFile(".json", JsonSerializer.Serialize(pump, new JsonSerializerOptions { WriteIndented = true }));
            Ui.Run(() =>
            {
                var form = new Form1();
                form.Show();
                form.openFile(path);
                // Compared by text, which covers every pump field at once.
                Assert.Equal(pump.ToString(), Ui.Find<PropertyGrid>(form, "pumpGrid").SelectedObject.ToString());
            });
        }

        [Fact]
        public void CommunicationDataAndPumpData_RoundTripThroughTheirText()
        {
            // 3725 s is 1 h 2 min 5 s, so the time reads back as 01:02:05. The resistance is above
            // the int range.
            var data = new CommunicationData
            {
                time = TimeSpan.FromSeconds(3725), channel_ID = 4, voltage = -1200, current = 7.25f, resistance = 4000000000,
                focus = focus_type.VOLTAGE, supermode = supermode_state.NOT_IMPLEMENTED, state = notification_type.NOT_IMPLEMENTED
            };
            var back = CommunicationData.FromString(data.ToString());
            Assert.Equal(data.ToString(), back.ToString());
            Assert.Equal("01:02:05", back.time.ToString());
            // Pump text must come back exactly as it was read.
            Assert.Equal(PumpLine, PumpData.FromString(PumpLine).ToString());

            // A day or more, as text and as JSON.
            data.time = TimeSpan.FromSeconds(93785);
            // 93785 s is 26 h 3 min 5 s, and the hours must not roll over into days.
            Assert.Equal("26:03:05", CommunicationData.FromString(data.ToString()).time.ToString());
            var options = new JsonSerializerOptions { Converters = { new CustomTimeSpanConverter() } };
            Assert.Equal("26:03:05", JsonSerializer.Deserialize<CommunicationData>(JsonSerializer.Serialize(data, options), options).time.ToString());

            // Where the decimal mark is a comma, pump data still reads back as written.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // In de-DE the decimal mark is a comma, the same as the field separator, so the
                // round trip holds only if numbers are written and read without regard to the
                // culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var pump = PumpData.FromString(PumpLine);
                Assert.Equal(1.5m, PumpData.FromString(pump.ToString()).PolyConcentration);
            }
            finally
            {
                // Restored in finally so the culture does not carry over into later work on this
                // thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CommunicationData_WithAWrongFieldCount_IsRefused()
        {
            // Seven fields, one fewer than a sample line carries.
            Assert.Throws<FormatException>(() => CommunicationData.FromString("00:00:01, 0, 1200, 7.5, 100000, VOLTAGE, ON"));
        }
    }
}
