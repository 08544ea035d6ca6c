/*
 * Checks scheduling of level tasks for channel groups, both through the main window with a serial
 * device and directly on TaskList and Group. TaskList.addTask places a task at a requested time or
 * behind an unfinished one, and endTask marks it ended. Group.RecalculateTasksTimes chains start
 * and end times again from a given start.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImplantController.Tests
{
    public class ScheduleTests
    {
        /// <summary>
        /// The duration is given in seconds through setDuration.
        /// </summary>
        static Task NewTask(int value, int seconds)
        {
            var task = new Task { value = value };
            task.setDuration(seconds);
            return task;
        }

        [Fact]
        public void Schedule_SendsEachTaskToTheGroupsChannelsInOrderAtItsTime()
        {
            // Writes one group named Pair over channels 2 and 3 into Settings, relative to the
            // working directory, before the form is opened.
            File.WriteAllText("Settings\\groups.json", "[{\"name\":\"Pair\",\"device_array\":[2,3]}]");
            // Three records give a device with three channels.
            using (var device = new SerialDevice("1,1,0,1", "2,2,0,2", "3,3,0,3"))
                Ui.Run(() =>
                {
                    var form = MainWindowTests.Open("USBSerialDevice_Multichannel_V2");
                    Ui.Click(form, "scanButton");
                    MainWindowTests.Connect(form, SerialDevice.Port);
                    Assert.Equal("Pair", ((Group)Ui.Find<ComboBox>(form, "groupBox").SelectedItem).name);

                    foreach (var (value, focus) in new[] { (100, focus_type.VOLTAGE), (200, focus_type.CURRENT) })
                    {
                        Ui.Find<NumericUpDown>(form, "taskValueBox").Value = value;
                        Ui.Find<ComboBox>(form, "taskFocusBox").SelectedIndex = (int)focus;
                        Ui.Find<NumericUpDown>(form, "durationBox").Value = 1;
                        Ui.Click(form, "addTaskButton");
                    }
                    var tasks = Ui.Find<ListBox>(form, "taskListBox");
                    // Two one-second tasks queue back to back, 0 to 1 s and 1 to 2 s.
                    Assert.Equal(new[] { "Pair: 100 VOLTAGE 00:00:00-00:00:01", "Pair: 200 CURRENT 00:00:01-00:00:02" }, tasks.Items.Cast<string>());

                    Ui.Click(form, "startButton");
                    // Each task goes to both group channels, which are 2 and 3 in the form and are
                    // written as 1 and 2. VOLTAGE is sent as focus 1 and CURRENT as focus 0.
                    Ui.WaitFor(() => device.Lines.Contains("level channel 2 value 200 focus 0 state 0"));
                    Assert.Equal(new[]
                    {
                        "level channel 1 value 100 focus 1 state 0",
                        "level channel 2 value 100 focus 1 state 0",
                        "level channel 1 value 200 focus 0 state 0",
                        "level channel 2 value 200 focus 0 state 0",
                    }, device.Lines.Where(l => l.StartsWith("level")));
                    var gap = device.TimeOf("level channel 1 value 200 focus 0 state 0") - device.TimeOf("level channel 1 value 100 focus 1 state 0");
                    // The second task starts about one second after the first, its duration, with
                    // slack for timing.
                    Assert.InRange(gap.TotalSeconds, 0.7, 1.6);
                    // The first task's entry is marked ended after it has run.
                    Assert.EndsWith("ended", tasks.Items[0].ToString());
                });
        }

        [Fact]
        public void AddTask_QueuesBehindAnUnfinishedTask_AndStartsAtTheGivenTimeOtherwise()
        {
            var list = new TaskList();
            // The first task runs from 10 s to 70 s.
            list.addTask(NewTask(1, 60), TimeSpan.FromSeconds(10));
            list.addTask(NewTask(2, 30), TimeSpan.FromSeconds(500));
            // Asked for 500 s, the second task queues behind the unfinished first and runs from 70
            // s to 100 s.
            Assert.Equal(TimeSpan.FromSeconds(70), (TimeSpan)list.tasks[1].startTime);
            Assert.Equal(TimeSpan.FromSeconds(100), (TimeSpan)list.tasks[1].endTime);

            // Once the last task is ended, a new task starts at its requested 500 s.
            list.endTask(1);
            list.addTask(NewTask(3, 30), TimeSpan.FromSeconds(500));
            Assert.Equal(TimeSpan.FromSeconds(500), (TimeSpan)list.tasks[2].startTime);
        }

        [Fact]
        public void RecalculateTasksTimes_ChainsFromTheFirstUnfinishedTask()
        {
            var group = new Group("g", new System.Collections.Generic.List<int> { 1 });
            foreach (var seconds in new[] { 10, 20, 30 })
                group.task_list.addTask(NewTask(seconds, seconds), TimeSpan.Zero);

            // Starting 100 s ago puts the first task's start at about 100 s, the time elapsed.
            // Each next task starts where the one before ends.
            group.RecalculateTasksTimes(DateTime.Now - TimeSpan.FromSeconds(100));
            Assert.InRange(((TimeSpan)group.task_list.tasks[0].startTime).TotalSeconds, 100, 101);
            Assert.Equal((TimeSpan)group.task_list.tasks[0].endTime, (TimeSpan)group.task_list.tasks[1].startTime);
            Assert.Equal((TimeSpan)group.task_list.tasks[1].endTime, (TimeSpan)group.task_list.tasks[2].startTime);

            group.task_list.endTask(0);
            var firstEnd = (TimeSpan)group.task_list.tasks[0].endTime;
            // An ended task keeps its end time and the chain continues from it, so the last task
            // ends 20 + 30 = 50 s later.
            group.RecalculateTasksTimes(DateTime.Now);
            Assert.Equal(firstEnd, (TimeSpan)group.task_list.tasks[0].endTime);
            Assert.Equal(firstEnd, (TimeSpan)group.task_list.tasks[1].startTime);
            Assert.Equal(firstEnd + TimeSpan.FromSeconds(50), (TimeSpan)group.task_list.tasks[2].endTime);
        }
    }
}
