/*
 * Builds and styles a WinForms chart that shows each channel as a voltage line and a current line
 * in its own chart area. SetupChart must run first: it creates the areas, series and titles, named
 * "ChartAreaN", "VoltageN" and "CurrentN" with N counted from zero. It then calls
 * UpdateChartFromSettings, which applies the saved grid, font, colour and thickness settings and
 * ends by letting SetupChartColumns lay the areas out in a grid. UpdateChartFromSettings can be
 * called again later to reapply changed settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Collections.Concurrent;



namespace ImplantController
{
    class ChartEditor
    {
        /// <summary>
        /// Areas are looked up by index and series by name, so num_channels must not exceed the
        /// channel count the chart was set up with.
        /// </summary>
        public void UpdateChartFromSettings(Chart chart, int num_channels)
        {
            for (var i = 0; i < num_channels; i++)
            {
                chart.ChartAreas[i].AxisX.MajorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisX2.MajorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisY.MajorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisY2.MajorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisX.MinorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisX2.MinorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisY.MinorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisY2.MinorGrid.Enabled = !Properties.Settings.Default.hide_lines;
                chart.ChartAreas[i].AxisX.TitleFont = new Font("Trebuchet MS", Properties.Settings.Default.chart_font_size2, FontStyle.Regular);
                chart.ChartAreas[i].AxisY.TitleFont = new Font("Trebuchet MS", Properties.Settings.Default.chart_font_size2, FontStyle.Regular);
                // Each Y axis title takes the colour of its series, matching the series colours
                // set below: the primary axis follows current_color and the secondary axis follows
                // voltage_color.
                chart.ChartAreas[i].AxisY.TitleForeColor = Properties.Settings.Default.current_color;
                chart.ChartAreas[i].AxisY2.TitleFont = new Font("Trebuchet MS", Properties.Settings.Default.chart_font_size2, FontStyle.Regular);
                chart.ChartAreas[i].AxisY2.TitleForeColor = Properties.Settings.Default.voltage_color;
                chart.ChartAreas[i].AxisX.LabelStyle.IsStaggered = false;
                chart.ChartAreas[i].AxisX.LabelStyle.Angle = 0;
                chart.Series["Voltage" + i].BorderWidth = (int)Properties.Settings.Default.chart_line_thickness;
                chart.Series["Current" + i].BorderWidth = (int)Properties.Settings.Default.chart_line_thickness;
                chart.Series["Voltage" + i].Color = Properties.Settings.Default.voltage_color;
                chart.Series["Current" + i].Color = Properties.Settings.Default.current_color;
            }
            // The column count comes from settings rather than a parameter, and the layout covers
            // every area in the chart, not just the first num_channels.
            SetupChartColumns(chart, Properties.Settings.Default.num_cols);
        }


        private void SetupChartColumns(Chart chart, int numCols)
        {
            int chartAreaHeight = 250;  // each single chart has an height of 250
            // Rows are rounded up so a partly filled last row still gets space; for example 5
            // areas in 2 columns give 3 rows and, with scrolling on, a chart 750 pixels tall.
            int rows = (int)Math.Ceiling((float)chart.ChartAreas.Count / numCols);

            // make the chart taller if we have multiple rows
            if (Properties.Settings.Default.allow_scrollbar)
                chart.Height = chartAreaHeight * rows;
            else
            {
                // With scrolling off, the chart fits its container instead, so the chart must sit
                // directly in a Panel; for any other parent the cast yields null.
                var parentPanel = chart.Parent as Panel;
                chart.Height = parentPanel.Height;
            }
            chart.Dock = DockStyle.Top;

            // A single area fills the whole control at 100 by 100 percent, replacing the Top
            // docking set just above.
            if (chart.ChartAreas.Count == 1)
            {
                chart.Dock = DockStyle.Fill;
                chart.ChartAreas[0].Position = new ElementPosition(0, 0, 100, 100);
            }
            else
            {
                for (int i = 0; i < chart.ChartAreas.Count; i++)
                {
                    // Positions are percent of the chart. Each cell is 100/numCols wide and
                    // 100/rows high, and the area uses three quarters of it, shifted 2 percent
                    // right. With 5 areas in 2 columns, area 3 gets x = 52, y = 33.3, width 37.5
                    // and height 25.
                    float position_x = (i % numCols) * (100f / numCols) + 2;
                    float position_y = (i / numCols) * (100f / rows);
                    float width_area = (100f / numCols) * 0.75f;
                    float height_area = (100f / rows) * 0.75f;
                    chart.ChartAreas[i].Position = new ElementPosition(position_x, position_y, width_area, height_area);
                }
            }
        }

        /// <summary>
        /// Titles and areas are addressed by index i, so the chart should start with no areas or
        /// titles; any already present would shift the indices away from the names.
        /// </summary>
        public void SetupChart(Chart chart, int num_channels)
        {

            for (var i = 0; i < num_channels; i++)
            {
                chart.Series.Add("Voltage" + i.ToString());
                chart.Series.Add("Current" + i.ToString());
                chart.ChartAreas.Add("ChartArea" + i.ToString());
                chart.ChartAreas[i].InnerPlotPosition.Auto = false;
                chart.ChartAreas[i].InnerPlotPosition = new ElementPosition(10, 10, 80, 80);
                chart.Titles.Add("Channel " + (i + 1).ToString());
                // Docking keeps "Channel N" on its own area; titles count from 1 while the names
                // count from 0.
                chart.Titles[i].DockedToChartArea = "ChartArea" + i.ToString();

                chart.Series["Voltage" + i].ChartArea = "ChartArea" + i.ToString();
                chart.Series["Current" + i].ChartArea = "ChartArea" + i.ToString();
                chart.Series["Voltage" + i].ChartType = SeriesChartType.Line;
                chart.Series["Current" + i].ChartType = SeriesChartType.Line;
                // Voltage is drawn against the secondary (right) Y axis and current against the
                // primary one, so each has its own scale and title.
                chart.Series["Voltage" + i].YAxisType = AxisType.Secondary;
                chart.Series["Current" + i].YAxisType = AxisType.Primary;
                chart.Series["Voltage" + i].BorderWidth = 2;
                chart.Series["Current" + i].BorderWidth = 2;


                var areaX = chart.ChartAreas[i].AxisX;
                var areaX2 = chart.ChartAreas[i].AxisX2;
                var areaY = chart.ChartAreas[i].AxisY;
                var areaY2 = chart.ChartAreas[i].AxisY2;

                areaX.ScaleView.Zoomable = true;
                areaY.ScaleView.Zoomable = true;
                areaY2.ScaleView.Zoomable = true;
                areaX2.ScaleView.Zoomable = true;

                chart.ChartAreas[i].CursorX.AutoScroll = true;
                chart.ChartAreas[i].CursorY.AutoScroll = true;

                chart.ChartAreas[i].CursorX.IsUserSelectionEnabled = true;
                chart.ChartAreas[i].CursorY.IsUserSelectionEnabled = true;

                chart.ChartAreas[i].AxisX.ScrollBar.Enabled = false;
                chart.ChartAreas[i].AxisY.ScrollBar.Enabled = false;
                chart.ChartAreas[i].AxisY2.ScrollBar.Enabled = false;

                chart.ChartAreas[i].AxisY.LabelStyle.Format = "{#.##}";
                chart.ChartAreas[i].AxisY2.LabelStyle.Format = "{#}";

                areaY.Title = "Current (nA)";
                areaY2.Title = "Voltage (mV)";
                areaX.Title = "Time (HH:MM:SS)";

                chart.Series["Voltage" + i].Points.Clear();
                chart.Series["Current" + i].Points.Clear();


                areaX.IsMarginVisible = false;
                areaX.LabelStyle.IsStaggered = false;
                areaX.LabelStyle.IsEndLabelVisible = true;
            }
            chart.Legends.Clear();

            // Running last, this replaces the border width of 2 set above with the
            // chart_line_thickness setting.
            UpdateChartFromSettings(chart, num_channels);
        }
    }
}
