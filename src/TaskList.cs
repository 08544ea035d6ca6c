using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SD = System.Drawing;


namespace ImplantController
{
    public class TaskList
    {
        public List<Task> tasks;

        public TaskList()
        {
            tasks = new List<Task>();
        }

        /// <summary>
        /// A task added behind an unfinished last task starts when that task ends, and otherwise it
        /// starts at startTime, so a 60 s task queued after one ending at 02:00 runs from 02:00 to
        /// 03:00.
        /// </summary>
        public void addTask(Task t, TimeSpan startTime)
        {
            if (tasks.Count == 0 || tasks.Last().hasTaskEnded())
            {
                t.setStartTime(startTime);
                t.calculateEndTime(t.startTime);
            }
            else
            {
                t.setStartTime(tasks.Last().endTime);
                t.calculateEndTime(t.startTime);
            }

            tasks.Add(t);
        }

        public void removeTask(int index) {
            tasks.RemoveAt(index);
        }

        /// <summary>
        /// This removes the first index tasks, and an index above Count throws.
        /// </summary>
        public void skipTo(int index) {
            tasks.RemoveRange(0, index);
        }

        /// <summary>
        /// An index out of range is ignored, and the stored copy keeps the ended state, as the copy
        /// constructor describes.
        /// </summary>
        public void setItem(int index, Task t) { //index and task you want to change
            if (index >= 0 && index < tasks.Count) {
                tasks[index] = new Task(t);
            }
        }

        /// <summary>
        /// The list must not be empty, and the returned copy keeps the ended state.
        /// </summary>
        public Task popTask() {
            Task t = new Task(tasks[0]);
            tasks.RemoveAt(0);
            return t;
        }

        /// <summary>
        /// The copy that comes back is detached, so changes to it do not reach the list, and
        /// getAllTasks returns the live list.
        /// </summary>
        public Task getTaskAt(int index) { //gets task at index or returns null, simartor to this[i] in Matlab
            if (index < 0 || index >= tasks.Count)
                return null;
            return new Task(tasks[index]);
        }

        public int Count() {
            return tasks.Count;
        }

        public List<Task> getAllTasks() {
            return tasks;
        }

        public void clear()
        {
            tasks.Clear();
        }

        public void endTask(int index)
        {
            if (index >= 0 && index < tasks.Count) {
                tasks[index].endTask();
            }
        }

        /// <summary>
        /// Unlike getTaskAt, this returns the stored instance itself, or null when every task has
        /// ended.
        /// </summary>
        public Task GetCurrentTask() {
            foreach (Task t in tasks) {
                if (!t.hasTaskEnded()) {
                    return t;
                }
            }
            return null; 
        }

        /// <summary>
        /// This returns -1 when the list is empty or every task has ended.
        /// </summary>
        public int GetFirstUnfinishedTaskIndex()
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                if (!tasks[i].hasTaskEnded())
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetNumUnfinishedTasks()
        {
            int numUnfinishedTasks = 0;
            foreach(Task t in tasks)
            {
                if (!t.hasTaskEnded())
                {
                    numUnfinishedTasks++;
                }
            }
            return numUnfinishedTasks;
        }

    }
}
