/*
 * Checks how ChartEditor.SetupChart builds a chart for a given channel count. Each channel gets
 * one area, a title docked to that area, and a voltage and a current series styled from Settings.
 * Areas are laid out in num_cols columns, and the chart's height and docking depend on
 * allow_scrollbar and the parent's size. Settings.Default is changed in place and reloaded at the
 * end.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace ImplantController.Tests
{
    public class ChartEditorTests
    {
        /// <summary>
        /// The 400-high panel is the parent SetupChart sizes against: with the scrollbar off, the
        /// chart takes the panel's height.
        /// </summary>
        static Chart ChartInPanel()
        {
            var panel = new Panel { Height = 400 };
            var chart = new Chart();
            panel.Controls.Add(chart);
            return chart;
        }

        [Fact]
        public void SetupChart_MakesAnAreaAndTwoSeriesAChannel_LaidOutInColumnsFromSettings()
        {
            var settings = Properties.Settings.Default;
            try
            {
                settings.num_cols = 2;
                settings.hide_lines = true;
                settings.chart_line_thickness = 3;
                var chart = ChartInPanel();
                new ChartEditor().SetupChart(chart, 5);

                // Channels 0 to 3 fill the first eight series, so series 8 and 9 belong to channel
                // index 4, voltage before current.
                Assert.Equal(new[] { "Voltage4", "Current4" }, chart.Series.Skip(8).Select(s => s.Name));
                Assert.Equal("ChartArea4", chart.Series["Current4"].ChartArea);
                Assert.Equal(AxisType.Secondary, chart.Series["Voltage4"].YAxisType);
                Assert.Equal(settings.voltage_color, chart.Series["Voltage4"].Color);
                Assert.Equal(3, chart.Series["Current4"].BorderWidth);
                Assert.Equal("Channel 5", chart.Titles[4].Text);
                Assert.Equal("ChartArea4", chart.Titles[4].DockedToChartArea);
                Assert.False(chart.ChartAreas[4].AxisY2.MinorGrid.Enabled);
                Assert.False(chart.ChartAreas[4].AxisX.MajorGrid.Enabled);

                // Area 3 of five in two columns sits in the second column of the second of three
                // rows, hence Y at one third.
                var cell = chart.ChartAreas[3].Position;
                Assert.Equal(new[] { 52f, 100f / 3, 37.5f, 25f }, new[] { cell.X, cell.Y, cell.Width, cell.Height });
                Assert.Equal(750, chart.Height);
                Assert.Equal(DockStyle.Top, chart.Dock);

                settings.allow_scrollbar = false;
                settings.hide_lines = false;
                chart = ChartInPanel();
                new ChartEditor().SetupChart(chart, 3);
                Assert.Equal(400, chart.Height);
                Assert.True(chart.ChartAreas[0].AxisX.MajorGrid.Enabled);

                chart = ChartInPanel();
                new ChartEditor().SetupChart(chart, 1);
                Assert.Equal(DockStyle.Fill, chart.Dock);
                var whole = chart.ChartAreas[0].Position;
                Assert.Equal(new[] { 0f, 0f, 100f, 100f }, new[] { whole.X, whole.Y, whole.Width, whole.Height });
            }
            finally
            {
                settings.Reload();
            }
        }
    }
}
