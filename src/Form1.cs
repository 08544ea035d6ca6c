/*
 * Drives the main window: Scan creates the device class named in the type box by reflection and
 * fills the device list from its scan reports, and Connect builds one chart area per device
 * channel and starts a 1 s read timer that appends each channel's voltage and current against time
 * since connecting. Groups loaded from Settings/groups.json hold task lists. Start fixes a
 * schedule zero time, and a 250 ms timer then ends and starts each group's tasks, sending their
 * values to the group's channels. Open shows a saved JSON or TXT measurement in the property grid
 * and chart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ImplantController
{
    /// <summary>
    /// The main window: finds and connects a device, sends it levels, reads its channels into the
    /// chart, runs task schedules on groups of channels and opens saved measurements.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Raised after each read has put the device's values into the chart.
        /// </summary>
        public event EventHandler DataUpdated;

        /// <summary>
        /// Created in scanButton_Click. The buttons that use it start disabled and are enabled only
        /// there, so they cannot run before it exists.
        /// </summary>
        internal Device device;

        /// <summary>
        /// Never null after loadGroups, because a missing file or a JSON "null" both give an empty
        /// list.
        /// </summary>
        List<Group> groups;

        /// <summary>
        /// Zero time for live chart points; reset on each successful connect.
        /// </summary>
        DateTime readStart;

        /// <summary>
        /// Zero time that task start and end times are measured from; set by Start.
        /// </summary>
        DateTime scheduleStart;

        public Form1()
        {
            InitializeComponent();
            // Index 0 is selected in each box so the SelectedIndex casts to focus_type and
            // supermode_state never see -1; the box items follow the enums' order.
            deviceTypeBox.SelectedIndex = 0;
            focusBox.SelectedIndex = 0;
            supermodeBox.SelectedIndex = 0;
            taskFocusBox.SelectedIndex = 0;
            loadGroups();
        }

        void loadGroups()
        {
            // The path is relative, so it is resolved against the current working directory.
            groups = (File.Exists("Settings/groups.json") ? JsonConvert.DeserializeObject<List<Group>>(File.ReadAllText("Settings/groups.json")) : null) ?? new List<Group>();
            groupBox.Items.Clear();
            groupBox.Items.AddRange(groups.ToArray());
            // With no groups nothing is selected, and addTaskButton_Click then returns without
            // adding a task.
            if (groups.Count > 0)
                groupBox.SelectedIndex = 0;
            showTasks();
        }

        void showTasks()
        {
            taskListBox.Items.Clear();
            foreach (var g in groups)
                foreach (var t in g.task_list.getAllTasks())
                    taskListBox.Items.Add($"{g.name}: {t.value} {t.focus} {t.startTime}-{t.endTime}" + (t.hasTaskEnded() ? " ended" : t.hasTaskStarted() ? " running" : ""));
        }

        /// <summary>
        /// Builds one chart area per channel, as ChartEditor lays them out from the settings.
        /// </summary>
        void setupChart(int channels)
        {
            // Clearing first keeps a reconnect or a second opened file from keeping the series of
            // the previous one.
            chart.Series.Clear();
            chart.ChartAreas.Clear();
            chart.Titles.Clear();
            new ChartEditor().SetupChart(chart, channels);
        }

        /// <summary>
        /// The point's X is the elapsed time in seconds, and its label the time as HH:MM:SS.
        /// </summary>
        void addPoint(int channel, CommunicationData c, CustomTimeSpan time)
        {
            double seconds = ((TimeSpan)time).TotalSeconds;
            // Looks up the series that ChartEditor named with this 0-based channel index.
            var voltage = chart.Series["Voltage" + channel].Points;
            // AddXY returns the new point's index, which is used to set that point's label.
            voltage[voltage.AddXY(seconds, c.voltage)].AxisLabel = time.ToString();
            var current = chart.Series["Current" + channel].Points;
            current[current.AddXY(seconds, c.current)].AxisLabel = time.ToString();
        }

        private void scanButton_Click(object sender, EventArgs e)
        {
            // The type box text must match a class name in this namespace; otherwise Type.GetType
            // returns null and CreateInstance throws.
            device = (Device)Activator.CreateInstance(Type.GetType("ImplantController." + deviceTypeBox.Text));
            deviceBox.Items.Clear();
            // BLE devices are reported on a pool thread.
            device.DeviceScanned += name => BeginInvoke(new Action(() =>
            {
                // Repeated reports of the same name add it only once.
                if (!deviceBox.Items.Contains(name))
                    deviceBox.Items.Add(name);
            }));
            connectButton.Enabled = disconnectButton.Enabled = sendButton.Enabled = supermodeButton.Enabled = startButton.Enabled = true;
            device.scan();
        }

        private async void connectButton_Click(object sender, EventArgs e)
        {
            // Scanning is stopped before a connection is attempted.
            device.stop_scan();
            if (await device.connect(deviceBox.Text) != return_values.SUCCESS)
            {
                statusLabel.Text = "Connect failed";
                return;
            }
            statusLabel.Text = "Connected";
            // channel_number is set by a successful connect, so the chart matches the device.
            setupChart(device.channel_number);
            readStart = DateTime.Now;
            readTimer.Start();
        }

        private async void disconnectButton_Click(object sender, EventArgs e)
        {
            // The timer is stopped first, so no read starts while disconnecting.
            readTimer.Stop();
            await device.disconnect();
            statusLabel.Text = "Disconnected";
        }

        private async void sendButton_Click(object sender, EventArgs e)
        {
            // The box shows channels 1 to 18, while the device takes them from 0: channel 1 is
            // sent as 0.
            var result = await device.sendData((int)valueBox.Value, (focus_type)focusBox.SelectedIndex, (supermode_state)supermodeBox.SelectedIndex, (int)channelBox.Value - 1);
            statusLabel.Text = "Send: " + result;
        }

        private async void supermodeButton_Click(object sender, EventArgs e)
        {
            var result = await device.sendSupermode((supermode_state)supermodeBox.SelectedIndex, (int)channelBox.Value - 1);
            statusLabel.Text = "Supermode: " + result;
        }

        private async void readTimer_Tick(object sender, EventArgs e)
        {
            // On FAIL or TIMEOUT no point is added and DataUpdated is not raised.
            if (await device.readData() != return_values.SUCCESS)
                return;
            // Every channel in one tick gets the same time.
            var time = new CustomTimeSpan(DateTime.Now - readStart);
            // Bounded by both counts, so a data list shorter than channel_number is not overrun.
            for (int i = 0; i < device.channel_number && i < device.data.Count; i++)
                addPoint(i, device.data[i], time);
            chart.Invalidate();
            DataUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void liveDataMenuItem_Click(object sender, EventArgs e)
        {
            new Forms.LiveDataViewer(this).Show();
        }

        private void groupsMenuItem_Click(object sender, EventArgs e)
        {
            // After the modal editor closes, the groups are rebuilt from the file, replacing the
            // old group objects and their in-memory task lists.
            new GroupEditor().ShowDialog();
            loadGroups();
        }

        private void parametersMenuItem_Click(object sender, EventArgs e)
        {
            new ParameterListEditor().ShowDialog();
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Measurements (*.txt;*.json)|*.txt;*.json" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                try
                {
                    openFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    // Any read or parse error is shown in a message box instead of ending the
                    // program.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// A JSON file gives its pump data; a TXT file its pump data and its samples, plotted per
        /// channel at their times.
        /// </summary>
        internal void openFile(string path)
        {
            // The extension is compared case-insensitively; any extension other than .json is read
            // as TXT.
            if (Path.GetExtension(path).ToLower() == ".json")
            {
                pumpGrid.SelectedObject = new JSONDataReader().Read(path).pump;
                return;
            }
            var reader = new TXTDataReader(path);
            pumpGrid.SelectedObject = reader.ReadPumpData();
            var samples = reader.ReadCommunicationData().ToList();
            // The area count is the highest channel_ID plus one: IDs 0 and 2 give 3 areas, and no
            // samples gives 0.
            setupChart(samples.SelectMany(s => s).Select(c => c.channel_ID + 1).DefaultIfEmpty(0).Max());
            foreach (var sample in samples)
                foreach (var c in sample)
                    addPoint(c.channel_ID, c, c.time);
            chart.Invalidate();
        }

        private void addTaskButton_Click(object sender, EventArgs e)
        {
            // Without a selected group no task is created.
            if (!(groupBox.SelectedItem is Group group))
                return;
            var task = new Task { value = (int)taskValueBox.Value, focus = (focus_type)taskFocusBox.SelectedIndex, groupName = group.name };
            task.setDuration((int)durationBox.Value);
            // Behind an unfinished task it starts when that one ends; otherwise now.
            group.task_list.addTask(task, scheduleTimer.Enabled ? DateTime.Now - scheduleStart : TimeSpan.Zero);
            showTasks();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Each group's task times are recalculated from this new zero.
            scheduleStart = DateTime.Now;
            foreach (var g in groups)
                g.RecalculateTasksTimes(scheduleStart);
            scheduleTimer.Start();
            showTasks();
        }

        /// <summary>
        /// Ends each group's current task at its end time, and starts the next at its start time,
        /// sending its value and focus to every channel of the group (entry n is channel n-1).
        /// </summary>
        private async void scheduleTimer_Tick(object sender, EventArgs e)
        {
            // Task start and end times are offsets from scheduleStart, compared against this
            // elapsed time.
            TimeSpan elapsed = DateTime.Now - scheduleStart;
            foreach (var g in groups)
            {
                var task = g.task_list.GetCurrentTask();
                // Ending is checked first, and the current task is fetched again after endTask, so
                // a task ending and its successor starting can both happen in one tick.
                if (task != null && task.hasTaskStarted() && elapsed >= (TimeSpan)task.endTime)
                {
                    task.endTask();
                    task = g.task_list.GetCurrentTask();
                    showTasks();
                }
                if (task != null && !task.hasTaskStarted() && elapsed >= (TimeSpan)task.startTime)
                {
                    // The task is started with its planned start time rather than the tick time.
                    task.startTask(task.startTime);
                    showTasks();
                    // device_array entries count from 1: entry 3 is sent to channel 2. Each send
                    // is awaited before the next.
                    foreach (int n in g.device_array)
                        await device.sendData(task.value, task.focus, (supermode_state)supermodeBox.SelectedIndex, n - 1);
                }
            }
        }
    }
}
