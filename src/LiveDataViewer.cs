namespace ImplantController
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Timers;
    using System.Windows.Forms;

    // This Form will draw an ever updating DataGridView with live measurement data.
    public class LiveDataViewer : Form
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the grid must be
        /// updated through BeginInvoke.
        /// </summary>
        private System.Timers.Timer writeTimer;

        //We'll hook our original form into the variable.
        public Form1 my_original_form;

        private DataGridView dataGridView1;

        private System.ComponentModel.IContainer components = null;

        //This method is supposed to force an auto size into the gridview to match the cells.
        //Currently unused.
        private int CountGridWidth(DataGridView dg)
		{
            int ms_GridWidth = 0;
            foreach (DataGridViewColumn dc in dg.Columns)
                if (dc.Visible) ms_GridWidth += dc.Width;
            return ms_GridWidth + 20;
		}

        public LiveDataViewer(Form1 frm)
        {
            InitializeComponent();

            //The original form
            my_original_form = frm;            
        }

        private void updateFunction()
        {
            DataTable dataTable = new DataTable();
            DataColumn[] col = { new DataColumn("Channel"), new DataColumn("Voltage (mV)"), new DataColumn("Current (nA)"), new DataColumn("Pump Impedance (MOhm)"), new DataColumn("Octostat Translated Voltage (mV)") };
            dataTable.Columns.AddRange(col);

            //Loop each row and channel and read the original form's data sets.
            for (int loop = 0; loop < 16; loop++)
            {
                //If the chart does not exist, return.
                if (this.my_original_form == null || this.my_original_form.f1_chart == null || this.my_original_form.f1_chart.DataManipulator == null)
                    return;

                //Fetch the last value of each series.
                DataSet voltage_val = this.my_original_form.f1_chart.DataManipulator.ExportSeriesValues("Voltage" + loop.ToString());
                DataSet current_val = this.my_original_form.f1_chart.DataManipulator.ExportSeriesValues("Current" + loop.ToString());

                double voltage = voltage_val.Tables[0].Rows[voltage_val.Tables[0].Rows.Count - 1].Field<double>(1);
                double current = current_val.Tables[0].Rows[current_val.Tables[0].Rows.Count - 1].Field<double>(1);

                //By default assume a pump resistance of 9 MOhm.
                float device_resistance = 9000000f; //9 MOhm.

                //Check if a value for one exist in the dictionary.
                if (this.my_original_form.dropResistances.ContainsKey(this.my_original_form.deviceList[this.my_original_form.combo_selected].Name))
                {
                    //We must do a safety check; if polarity is negative, do not look for a positive resistance but the negative.
                    var polarity_int = voltage < 0 ? 0 : 2;

                    //Get the positive, or negative pump resistances...
                    var pump_val = this.my_original_form.dropResistances[this.my_original_form.deviceList[this.my_original_form.combo_selected].Name][loop, polarity_int];
                    var pump_val1 = this.my_original_form.dropResistances[this.my_original_form.deviceList[this.my_original_form.combo_selected].Name][loop, polarity_int + 1];

                    //...and add them together (total resistance)
                    device_resistance = pump_val + pump_val1;
                }

                //Calculate the octostat voltage here.
                int voltageFromOctostat = 0;

                try
                {
                    // Converts mV and nA to V and A, subtracts the pump resistance from V/I and
                    // multiplies back by the current, giving the voltage across the remaining
                    // resistance in mV. For example 100 mV at 10 nA is 10 MOhm, minus 9 MOhm
                    // leaves 1 MOhm, giving 10 mV.
                    voltageFromOctostat = (int)(current / 1000000000 * (voltage / 1000 / (current / 1000000000) - device_resistance) * 1000);

                    //Make sure that the value falls inside the 32bit Int format.
                    if (voltageFromOctostat < Int32.MinValue + 100 || voltageFromOctostat > Int32.MaxValue - 100) voltageFromOctostat = (int) voltage;
                }
                catch
                {
                    //If this fails, for some reason; just give the value as number.
                    voltageFromOctostat = (int)voltage;
                }

                //Object to write to the single row.
                object[] rowValues = { (loop + 1).ToString(), voltage.ToString(), current.ToString(), ((voltage / 1000 / (current / 1000000000) - device_resistance) / 1000000).ToString(), voltageFromOctostat.ToString() };
                dataTable.Rows.Add(rowValues);
            }

            try
            {
                // The try catches failures from BeginInvoke, for example when the form's handle is
                // gone after closing while the timer still fires.
                this.BeginInvoke((Action)(() =>
                {
                    //Invokable datagridview link to the newly created datatable.
                    this.dataGridView1.DataSource = dataTable;
                }));
            } catch { }
        }

        private void UpdateData(object source, ElapsedEventArgs e)
        {
            updateFunction();
        }

        private void LiveDataViewer_Load(object sender, EventArgs e)
        {
            this.dataGridView1.Dock = DockStyle.Fill;
            // The first fill is immediate so the grid is not empty for the first second.
            updateFunction();

            //This is our ticker for the update function.
            writeTimer = new System.Timers.Timer(1000);
            writeTimer.Elapsed += UpdateData;
            writeTimer.AutoReset = true;
            writeTimer.Enabled = true;
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            //No cell content would be clickable at the moment.
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A closed window stops its ticker, so nothing reads the main chart for it any more.
            if (disposing) writeTimer?.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(12, 12);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new Size(606, 426);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // LiveDataViewer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(630, 450);
            this.Controls.Add(this.dataGridView1);
            this.Name = "LiveDataViewer";
            this.Text = "LiveDataViewer";
            this.Load += new EventHandler(this.LiveDataViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
