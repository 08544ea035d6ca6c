namespace ImplantController
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            liveDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            parametersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            controlPanel = new System.Windows.Forms.Panel();
            deviceTypeLabel = new System.Windows.Forms.Label();
            deviceTypeBox = new System.Windows.Forms.ComboBox();
            scanButton = new System.Windows.Forms.Button();
            deviceBox = new System.Windows.Forms.ComboBox();
            connectButton = new System.Windows.Forms.Button();
            disconnectButton = new System.Windows.Forms.Button();
            statusLabel = new System.Windows.Forms.Label();
            channelLabel = new System.Windows.Forms.Label();
            channelBox = new System.Windows.Forms.NumericUpDown();
            valueLabel = new System.Windows.Forms.Label();
            valueBox = new System.Windows.Forms.NumericUpDown();
            focusLabel = new System.Windows.Forms.Label();
            focusBox = new System.Windows.Forms.ComboBox();
            supermodeLabel = new System.Windows.Forms.Label();
            supermodeBox = new System.Windows.Forms.ComboBox();
            sendButton = new System.Windows.Forms.Button();
            supermodeButton = new System.Windows.Forms.Button();
            groupLabel = new System.Windows.Forms.Label();
            groupBox = new System.Windows.Forms.ComboBox();
            taskValueLabel = new System.Windows.Forms.Label();
            taskValueBox = new System.Windows.Forms.NumericUpDown();
            taskFocusLabel = new System.Windows.Forms.Label();
            taskFocusBox = new System.Windows.Forms.ComboBox();
            durationLabel = new System.Windows.Forms.Label();
            durationBox = new System.Windows.Forms.NumericUpDown();
            addTaskButton = new System.Windows.Forms.Button();
            startButton = new System.Windows.Forms.Button();
            taskListBox = new System.Windows.Forms.ListBox();
            pumpGrid = new System.Windows.Forms.PropertyGrid();
            chartPanel = new System.Windows.Forms.Panel();
            chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            readTimer = new System.Windows.Forms.Timer(components);
            scheduleTimer = new System.Windows.Forms.Timer(components);
            menuStrip1.SuspendLayout();
            controlPanel.SuspendLayout();
            chartPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)channelBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)valueBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)taskValueBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)durationBox).BeginInit();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { liveDataMenuItem, groupsMenuItem, parametersMenuItem, openMenuItem });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(1000, 24);
            // 
            // liveDataMenuItem
            // 
            liveDataMenuItem.Name = "liveDataMenuItem";
            liveDataMenuItem.Text = "Live data";
            liveDataMenuItem.Click += liveDataMenuItem_Click;
            // 
            // groupsMenuItem
            // 
            groupsMenuItem.Name = "groupsMenuItem";
            groupsMenuItem.Text = "Groups";
            groupsMenuItem.Click += groupsMenuItem_Click;
            // 
            // parametersMenuItem
            // 
            parametersMenuItem.Name = "parametersMenuItem";
            parametersMenuItem.Text = "Parameters";
            parametersMenuItem.Click += parametersMenuItem_Click;
            // 
            // openMenuItem
            // 
            openMenuItem.Name = "openMenuItem";
            openMenuItem.Text = "Open";
            openMenuItem.Click += openMenuItem_Click;
            // 
            // controlPanel
            // 
            controlPanel.Controls.Add(deviceTypeLabel);
            controlPanel.Controls.Add(deviceTypeBox);
            controlPanel.Controls.Add(scanButton);
            controlPanel.Controls.Add(deviceBox);
            controlPanel.Controls.Add(connectButton);
            controlPanel.Controls.Add(disconnectButton);
            controlPanel.Controls.Add(statusLabel);
            controlPanel.Controls.Add(channelLabel);
            controlPanel.Controls.Add(channelBox);
            controlPanel.Controls.Add(valueLabel);
            controlPanel.Controls.Add(valueBox);
            controlPanel.Controls.Add(focusLabel);
            controlPanel.Controls.Add(focusBox);
            controlPanel.Controls.Add(supermodeLabel);
            controlPanel.Controls.Add(supermodeBox);
            controlPanel.Controls.Add(sendButton);
            controlPanel.Controls.Add(supermodeButton);
            controlPanel.Controls.Add(groupLabel);
            controlPanel.Controls.Add(groupBox);
            controlPanel.Controls.Add(taskValueLabel);
            controlPanel.Controls.Add(taskValueBox);
            controlPanel.Controls.Add(taskFocusLabel);
            controlPanel.Controls.Add(taskFocusBox);
            controlPanel.Controls.Add(durationLabel);
            controlPanel.Controls.Add(durationBox);
            controlPanel.Controls.Add(addTaskButton);
            controlPanel.Controls.Add(startButton);
            controlPanel.Controls.Add(taskListBox);
            controlPanel.Controls.Add(pumpGrid);
            controlPanel.Dock = System.Windows.Forms.DockStyle.Left;
            controlPanel.Location = new System.Drawing.Point(0, 24);
            controlPanel.Name = "controlPanel";
            controlPanel.Size = new System.Drawing.Size(320, 696);
            // 
            // deviceTypeLabel
            // 
            deviceTypeLabel.AutoSize = true;
            deviceTypeLabel.Location = new System.Drawing.Point(8, 11);
            deviceTypeLabel.Name = "deviceTypeLabel";
            deviceTypeLabel.Text = "Device type";
            // 
            // deviceTypeBox
            // 
            deviceTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            deviceTypeBox.Items.AddRange(new object[] { "BLEDevice_Implant_54L15", "BLEDevice_Multichannel_V1", "USBSerialDevice_ImplantHub_V1", "USBSerialDevice_Multichannel_V2" });
            deviceTypeBox.Location = new System.Drawing.Point(96, 8);
            deviceTypeBox.Name = "deviceTypeBox";
            deviceTypeBox.Size = new System.Drawing.Size(216, 21);
            // 
            // scanButton
            // 
            scanButton.Location = new System.Drawing.Point(8, 35);
            scanButton.Name = "scanButton";
            scanButton.Size = new System.Drawing.Size(82, 23);
            scanButton.Text = "Scan";
            scanButton.UseVisualStyleBackColor = true;
            scanButton.Click += scanButton_Click;
            // 
            // deviceBox
            // 
            deviceBox.Location = new System.Drawing.Point(96, 36);
            deviceBox.Name = "deviceBox";
            deviceBox.Size = new System.Drawing.Size(216, 21);
            // 
            // connectButton
            // 
            connectButton.Enabled = false;
            connectButton.Location = new System.Drawing.Point(8, 64);
            connectButton.Name = "connectButton";
            connectButton.Size = new System.Drawing.Size(82, 23);
            connectButton.Text = "Connect";
            connectButton.UseVisualStyleBackColor = true;
            connectButton.Click += connectButton_Click;
            // 
            // disconnectButton
            // 
            disconnectButton.Enabled = false;
            disconnectButton.Location = new System.Drawing.Point(96, 64);
            disconnectButton.Name = "disconnectButton";
            disconnectButton.Size = new System.Drawing.Size(82, 23);
            disconnectButton.Text = "Disconnect";
            disconnectButton.UseVisualStyleBackColor = true;
            disconnectButton.Click += disconnectButton_Click;
            // 
            // statusLabel
            // 
            statusLabel.AutoSize = true;
            statusLabel.Location = new System.Drawing.Point(184, 69);
            statusLabel.Name = "statusLabel";
            statusLabel.Text = "Not connected";
            // 
            // channelLabel
            // 
            channelLabel.AutoSize = true;
            channelLabel.Location = new System.Drawing.Point(8, 103);
            channelLabel.Name = "channelLabel";
            channelLabel.Text = "Channel";
            // 
            // channelBox
            // 
            channelBox.Location = new System.Drawing.Point(96, 100);
            channelBox.Maximum = new decimal(new int[] { 18, 0, 0, 0 });
            channelBox.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            channelBox.Name = "channelBox";
            channelBox.Size = new System.Drawing.Size(216, 20);
            channelBox.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // valueLabel
            // 
            valueLabel.AutoSize = true;
            valueLabel.Location = new System.Drawing.Point(8, 129);
            valueLabel.Name = "valueLabel";
            valueLabel.Text = "Value";
            // 
            // valueBox
            // 
            valueBox.Location = new System.Drawing.Point(96, 126);
            valueBox.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
            valueBox.Minimum = new decimal(new int[] { 32768, 0, 0, int.MinValue });
            valueBox.Name = "valueBox";
            valueBox.Size = new System.Drawing.Size(216, 20);
            valueBox.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // focusLabel
            // 
            focusLabel.AutoSize = true;
            focusLabel.Location = new System.Drawing.Point(8, 155);
            focusLabel.Name = "focusLabel";
            focusLabel.Text = "Focus";
            // 
            // focusBox
            // 
            focusBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            focusBox.Items.AddRange(new object[] { "CURRENT", "VOLTAGE" });
            focusBox.Location = new System.Drawing.Point(96, 152);
            focusBox.Name = "focusBox";
            focusBox.Size = new System.Drawing.Size(216, 21);
            // 
            // supermodeLabel
            // 
            supermodeLabel.AutoSize = true;
            supermodeLabel.Location = new System.Drawing.Point(8, 182);
            supermodeLabel.Name = "supermodeLabel";
            supermodeLabel.Text = "Supermode";
            // 
            // supermodeBox
            // 
            supermodeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            supermodeBox.Items.AddRange(new object[] { "OFF", "ON" });
            supermodeBox.Location = new System.Drawing.Point(96, 179);
            supermodeBox.Name = "supermodeBox";
            supermodeBox.Size = new System.Drawing.Size(216, 21);
            // 
            // sendButton
            // 
            sendButton.Enabled = false;
            sendButton.Location = new System.Drawing.Point(8, 206);
            sendButton.Name = "sendButton";
            sendButton.Size = new System.Drawing.Size(82, 23);
            sendButton.Text = "Send";
            sendButton.UseVisualStyleBackColor = true;
            sendButton.Click += sendButton_Click;
            // 
            // supermodeButton
            // 
            supermodeButton.Enabled = false;
            supermodeButton.Location = new System.Drawing.Point(96, 206);
            supermodeButton.Name = "supermodeButton";
            supermodeButton.Size = new System.Drawing.Size(82, 23);
            supermodeButton.Text = "Supermode";
            supermodeButton.UseVisualStyleBackColor = true;
            supermodeButton.Click += supermodeButton_Click;
            // 
            // groupLabel
            // 
            groupLabel.AutoSize = true;
            groupLabel.Location = new System.Drawing.Point(8, 249);
            groupLabel.Name = "groupLabel";
            groupLabel.Text = "Group";
            // 
            // groupBox
            // 
            groupBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            groupBox.DisplayMember = "name";
            groupBox.Location = new System.Drawing.Point(96, 246);
            groupBox.Name = "groupBox";
            groupBox.Size = new System.Drawing.Size(216, 21);
            // 
            // taskValueLabel
            // 
            taskValueLabel.AutoSize = true;
            taskValueLabel.Location = new System.Drawing.Point(8, 276);
            taskValueLabel.Name = "taskValueLabel";
            taskValueLabel.Text = "Task value";
            // 
            // taskValueBox
            // 
            taskValueBox.Location = new System.Drawing.Point(96, 273);
            taskValueBox.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
            taskValueBox.Minimum = new decimal(new int[] { 32768, 0, 0, int.MinValue });
            taskValueBox.Name = "taskValueBox";
            taskValueBox.Size = new System.Drawing.Size(216, 20);
            taskValueBox.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // taskFocusLabel
            // 
            taskFocusLabel.AutoSize = true;
            taskFocusLabel.Location = new System.Drawing.Point(8, 302);
            taskFocusLabel.Name = "taskFocusLabel";
            taskFocusLabel.Text = "Task focus";
            // 
            // taskFocusBox
            // 
            taskFocusBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            taskFocusBox.Items.AddRange(new object[] { "CURRENT", "VOLTAGE" });
            taskFocusBox.Location = new System.Drawing.Point(96, 299);
            taskFocusBox.Name = "taskFocusBox";
            taskFocusBox.Size = new System.Drawing.Size(216, 21);
            // 
            // durationLabel
            // 
            durationLabel.AutoSize = true;
            durationLabel.Location = new System.Drawing.Point(8, 329);
            durationLabel.Name = "durationLabel";
            durationLabel.Text = "Duration (s)";
            // 
            // durationBox
            // 
            durationBox.Location = new System.Drawing.Point(96, 326);
            durationBox.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            durationBox.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            durationBox.Name = "durationBox";
            durationBox.Size = new System.Drawing.Size(216, 20);
            durationBox.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // 
            // addTaskButton
            // 
            addTaskButton.Location = new System.Drawing.Point(8, 352);
            addTaskButton.Name = "addTaskButton";
            addTaskButton.Size = new System.Drawing.Size(82, 23);
            addTaskButton.Text = "Add task";
            addTaskButton.UseVisualStyleBackColor = true;
            addTaskButton.Click += addTaskButton_Click;
            // 
            // startButton
            // 
            startButton.Enabled = false;
            startButton.Location = new System.Drawing.Point(96, 352);
            startButton.Name = "startButton";
            startButton.Size = new System.Drawing.Size(82, 23);
            startButton.Text = "Start";
            startButton.UseVisualStyleBackColor = true;
            startButton.Click += startButton_Click;
            // 
            // taskListBox
            // 
            taskListBox.Location = new System.Drawing.Point(8, 381);
            taskListBox.Name = "taskListBox";
            taskListBox.Size = new System.Drawing.Size(304, 95);
            // 
            // pumpGrid
            // 
            pumpGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            pumpGrid.HelpVisible = false;
            pumpGrid.Location = new System.Drawing.Point(8, 484);
            pumpGrid.Name = "pumpGrid";
            pumpGrid.Size = new System.Drawing.Size(304, 200);
            pumpGrid.ToolbarVisible = false;
            // 
            // chartPanel
            // 
            chartPanel.AutoScroll = true;
            chartPanel.Controls.Add(chart);
            chartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            chartPanel.Location = new System.Drawing.Point(320, 24);
            chartPanel.Name = "chartPanel";
            chartPanel.Size = new System.Drawing.Size(680, 696);
            // 
            // chart
            // 
            chart.Dock = System.Windows.Forms.DockStyle.Fill;
            chart.Location = new System.Drawing.Point(0, 0);
            chart.Name = "chart";
            chart.Size = new System.Drawing.Size(680, 696);
            // 
            // readTimer
            // 
            readTimer.Interval = 1000;
            readTimer.Tick += readTimer_Tick;
            // 
            // scheduleTimer
            // 
            scheduleTimer.Interval = 250;
            scheduleTimer.Tick += scheduleTimer_Tick;
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1000, 720);
            Controls.Add(chartPanel);
            Controls.Add(controlPanel);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "Form1";
            Text = "ImplantController";
            ((System.ComponentModel.ISupportInitialize)channelBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)valueBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)taskValueBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)durationBox).EndInit();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            controlPanel.ResumeLayout(false);
            controlPanel.PerformLayout();
            chartPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem liveDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem parametersMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.Label deviceTypeLabel;
        private System.Windows.Forms.ComboBox deviceTypeBox;
        private System.Windows.Forms.Button scanButton;
        private System.Windows.Forms.ComboBox deviceBox;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.Button disconnectButton;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label channelLabel;
        private System.Windows.Forms.NumericUpDown channelBox;
        private System.Windows.Forms.Label valueLabel;
        private System.Windows.Forms.NumericUpDown valueBox;
        private System.Windows.Forms.Label focusLabel;
        private System.Windows.Forms.ComboBox focusBox;
        private System.Windows.Forms.Label supermodeLabel;
        private System.Windows.Forms.ComboBox supermodeBox;
        private System.Windows.Forms.Button sendButton;
        private System.Windows.Forms.Button supermodeButton;
        private System.Windows.Forms.Label groupLabel;
        private System.Windows.Forms.ComboBox groupBox;
        private System.Windows.Forms.Label taskValueLabel;
        private System.Windows.Forms.NumericUpDown taskValueBox;
        private System.Windows.Forms.Label taskFocusLabel;
        private System.Windows.Forms.ComboBox taskFocusBox;
        private System.Windows.Forms.Label durationLabel;
        private System.Windows.Forms.NumericUpDown durationBox;
        private System.Windows.Forms.Button addTaskButton;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.ListBox taskListBox;
        private System.Windows.Forms.PropertyGrid pumpGrid;
        private System.Windows.Forms.Panel chartPanel;
        public System.Windows.Forms.DataVisualization.Charting.Chart chart;
        private System.Windows.Forms.Timer readTimer;
        private System.Windows.Forms.Timer scheduleTimer;
    }
}
