/*
 * Tracks one timed step: a duration, a start and an end time, a value, a focus and a group name,
 * plus flags for whether it has started and ended. startTask records the start and derives the end
 * as start plus duration. endTask sets the ended flag and RestartTask clears it. The copy
 * constructor carries all of this state over.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;



namespace ImplantController
{
    public class Task
    {

        private CustomTimeSpan duration;
        public CustomTimeSpan startTime;
        public CustomTimeSpan endTime;
        public int value { get; set; }
        public focus_type focus { get; set; }
        private bool hasStarted = false;
        private bool hasEnded = false;

        public string groupName { get; set; } = string.Empty;

        /// <summary>
        /// The copy keeps the started and ended state, so a copy of an ended task counts as
        /// finished.
        /// </summary>
        public Task(Task t) //getmethod for clone()
        {
            duration = t.getDuration();
            startTime = t.startTime;
            endTime = t.endTime;
            hasStarted = t.hasStarted;
            hasEnded = t.hasEnded;
            value = t.value;
            focus = t.focus;
            groupName = t.groupName;
        }

        public Task()
        {
        }

        public TimeSpan getDuration()
        {
            return duration;
        }
        /// <summary>
        /// Changing the duration clears the started flag, so the task must be started again; the
        /// ended flag is left as it is.
        /// </summary>
        public void setDuration(int seconds)
        {
            this.duration = TimeSpan.FromSeconds(seconds);
            hasStarted = false;
        }

        /// <summary>
        /// With a start of 10 s and a duration of 30 s, the end becomes 40 s.
        /// </summary>
        public void calculateEndTime(TimeSpan startTime) //relativizes start time to when the entirety of tasks started
        {
            endTime = startTime + duration;
        }

        public void setStartTime(TimeSpan t)
        {
            startTime = t;
        }

        /// <summary>
        /// The start is stored first because calculateEndTime is passed the stored value.
        /// </summary>
        public void startTask(TimeSpan t)
        {
            hasStarted = true;
            setStartTime(t);
            calculateEndTime(startTime);
        }

        public bool hasTaskStarted()
        {
            return hasStarted;
        }

        public void endTask()
        {
            hasEnded = true;
        }

        public bool hasTaskEnded() {
            return hasEnded;
        }

        //method for JSON serialization
        public override string ToString()
        {
            // System.Text.Json writes only public properties by default, so the output holds
            // value, focus and groupName but not the startTime and endTime fields or the private
            // state.
            return JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
        }

        public void RestartTask()
        {
            // Only the ended flag is cleared; the start and end times stay as they were.
            this.hasEnded = false;
        }
    }
}
