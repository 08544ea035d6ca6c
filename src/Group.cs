using ImplantController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

/// <summary>
/// A Group contains a name a device_array and a tasklist
/// the device array is a list of devices corresponding to the indexes of the devices in the total device list 
/// the task list contains tasks that are specific to the devices in the group. 
/// groups save and load from / to json
/// </summary>
namespace ImplantController
{
    public class Group
    {

         /// <summary>
         /// Indices into the application's full device list, not device objects; they become stale
         /// if that list is reordered.
         /// </summary>
         public List<int> device_array { get; set; }

         public TaskList task_list { get; set; }

        public string name { get; set; } = String.Empty;

        /// <summary>
        /// If this constructor is used, it creates a new group
        /// </summary>
        public Group()
        {
            name = String.Empty;
            device_array = new List<int>();
            task_list = new TaskList();
        }

        /// <summary>
        /// If this constructor is used, it turns a copy of a group
        /// </summary>
        /// <param name="g"></param>
        public Group(Group g)
        {
            name = g.name;
            device_array = new List<int>(g.device_array);
            // The copy constructor does not carry over tasks; the copy starts with an empty task
            // list.
            task_list = new TaskList();
        }

        /// <summary>
        /// Create a new group if name and array is passed
        /// </summary>
        /// <param name="n"></param>
        /// <param name="arr"></param>
        public Group(string n, List<int> arr)
        {
            name = n;
            device_array = new List<int>(arr);
            task_list = new TaskList();
        }

        public void Add(int k)
        {
           // Duplicates are not checked, so the same index can appear twice.
           device_array.Add(k);
        }

        private void setTaskTime(int index, TimeSpan time)
        {
            // Builds a new Task from the stored one and writes it back, so the task list holds the
            // updated copy.
            Task t = new Task(task_list.getTaskAt(index));
            t.setStartTime(time);
            t.calculateEndTime(time);
            task_list.setItem(index, t);
        }

        public void RecalculateTasksTimes(DateTime startTime)
        {
            if (task_list.Count() > 0)
            {
                int firstUnfinishedTaskIndex = task_list.GetFirstUnfinishedTaskIndex();

                if (firstUnfinishedTaskIndex == -1)
                    return;

                //calculate time of first unfinished task
                if (firstUnfinishedTaskIndex == 0)
                {
                    // The first task starts at the time elapsed since startTime. For example, a
                    // start 90 s ago gives 00:01:30.
                    setTaskTime(task_list.GetFirstUnfinishedTaskIndex(), DateTime.Now - startTime);
                    // Index 0 is now handled, so the loop begins at 1 and can read task i-1.
                    firstUnfinishedTaskIndex = 1;
                }

                for (int i = firstUnfinishedTaskIndex; i < task_list.Count(); i++)
                {
                    // Chains each task to the end of the one before it. This relies on endTime
                    // being set; a null endTime throws. Tasks before an unfinished task at
                    // index k>0 keep their times, and tasks from k onward are chained from the end
                    // of task k-1.
                    setTaskTime(i, task_list.getTaskAt(i-1).endTime);
                }
                
            }
        }
    }
}
