/*
 * Holds a schedule as a list of ScheduledTask lists, with a creation time string, a data object
 * and a DataPoint list; each ScheduledTask keeps one task's timing, value and flags.
 */
using System.Collections.Generic;

namespace ImplantController
{
    class ScheduledTask
    {
        public int time_seconds;
        public int value;
        public int sign;
        public bool focus;
        public bool done;
        public string full_time; // format 00:00 - 24:00 or is provided for the task summary
        public int group_index;  // which device/pump is to do the task.
        public string devices;
        public bool started;

        /// <summary>
        /// Focus is true only when c equals 1, so 0 or 2 give false; done and started always begin
        /// false.
        /// </summary>
        public ScheduledTask(int t, int v, int s, int c, string h, int g_n, string devs)
        {
            time_seconds = t;
            value = v;
            sign = s;
            focus = c == 1;
            done = false;
            full_time = h;
            group_index = g_n;
            devices = devs;
            started = false;
        }

        /// <summary>
        /// For t=90, v=5, s=1 and focus set, this yields T90V5S1FTrue.
        /// </summary>
        public string toString()
        {
            return $"T{time_seconds}V{value}S{sign}F{focus}";
        }

        /// <summary>
        /// Done, started, group_index and devices keep their current values.
        /// </summary>
        public void setValues(int t, int v, int s, int c, string h)
        {
            time_seconds = t;
            value = v;
            sign = s;
            focus = c == 1;
            full_time = h;
        }
    }
    class SerializationData
    {
        public System.Collections.Generic.List<System.Collections.Generic.List<ScheduledTask>> schedule;
        public string TimeOfCreation { get; set; }
        public data Pump { get; set; }
        public List<DataPoint> Data { get; set; }

        /// <summary>
        /// Schedule is left null until assigned.
        /// </summary>
        public SerializationData()
        {
            Pump = new data();
            Data = new List<DataPoint>();
        }
    }

}
