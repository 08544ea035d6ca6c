/*
 * Shows a grid with one row per current channel, rebuilt whenever the owning form raises
 * DataUpdated. The constructor builds the columns and subscribes, and the handler uses the chart
 * series to find which channels have points. It then reads each channel's voltage, current and
 * resistance from the caller's device. Closing the form removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ImplantController.Forms
{
    public partial class LiveDataViewer : Form
    {
        /// <summary>
        /// Set once in the constructor; both the update handler and the close handler use it.
        /// </summary>
        Form1 CallerForm;
        public LiveDataViewer(Form1 callerForm)
        {
            InitializeComponent();
            CallerForm = callerForm;
            dataGridView1.Dock = DockStyle.Fill;
            // Columns are created before subscribing, so an update never finds the grid without
            // columns.
            setupViewer();
            // Paired with the removal in LiveDataViewer_FormClosed, so the caller stops calling
            // this form once it is closed.
            CallerForm.DataUpdated += DataUpdate;
        }

        private void DataUpdate(object sender, EventArgs e)
        {
            // Updates can arrive from another thread. BeginInvoke queues the same call on the UI
            // thread and returns at once, and the queued call then takes the else branch.
            if(InvokeRequired)
            {
                // bounce back to the UI thread
                BeginInvoke(new Action(() => DataUpdate(sender, e)));
            }
            else
            {
                if (CallerForm == null)
                {
                    return;
                }

                if (dataGridView1 == null)
                    return;

                if (dataGridView1.Columns == null)
                    return;

                // Rows are rebuilt from scratch on each update, so the grid holds only the latest
                // values.
                dataGridView1.Rows.Clear();

                foreach (var s in CallerForm.chart.Series)
                {
                    // Any exception while reading one series, such as a name suffix that is not a
                    // number, skips only that row.
                    try
                    {
                        // A series named "Current3" gives channel "3", which indexes
                        // device.data[3] and is shown as channel 4.
                        if (!s.Name.StartsWith("Current")) continue;
                        var channel = s.Name.Replace("Current", "");

                        if (s.Points.Count == 0) continue;

                        var lastPoint = s.Points.Last();

                        // X value = time, Y = current
                        string time = lastPoint.AxisLabel;
                        double current = CallerForm.device.data[int.Parse(channel)].current;
                        int voltage = CallerForm.device.data[int.Parse(channel)].voltage;
                        UInt32 resistance = CallerForm.device.data[int.Parse(channel)].resistance;

                        // Values are positional and follow the column order set in setupViewer; F2
                        // on the integer voltage 1500 gives "1500.00".
                        dataGridView1.Rows.Add(
                            int.Parse(channel) + 1,
                            voltage.ToString("F2"),
                            current.ToString("F2"),
                            resistance.ToString("F2"));
                    }
                    catch { }
                }


                // The channel cells hold int values, so rows sort numerically by channel.
                dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Ascending);
            }
            

          
        }

        void setupViewer()
        {
            // Clear any existing columns
            dataGridView1.Columns.Clear();

            // Define columns: name, header text
            dataGridView1.Columns.Add("Channel", "Channel");
            // Column order must match the argument order of Rows.Add in DataUpdate.
            dataGridView1.Columns.Add("Voltage (mV)", "Voltage (mV)");
            dataGridView1.Columns.Add("Current (nA)", "Current (nA)");
            dataGridView1.Columns.Add("Pump Impedance (MOhm)", "Pump Impedance (MOhm)");
        }
        private void LiveDataViewer_Load(object sender, EventArgs e)
        {

        }

        private void LiveDataViewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            CallerForm.DataUpdated -= DataUpdate;

        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
