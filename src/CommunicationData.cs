/*
 * Holds one measurement sample and converts it to and from a line of eight fields joined by ", ":
 * time, channel, voltage, current, resistance, focus, supermode and state. CustomTimeSpan wraps
 * TimeSpan so that time is written as hours, minutes and seconds with days folded into hours, and
 * its TryParse reads that form back. CustomTimeSpanConverter uses the same text form for JSON.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;

namespace ImplantController
{
    public struct CommunicationData
    {
        public int voltage { get; set; }
        public float current { get; set; }
        public uint resistance { get; set; }
        public focus_type focus { get; set; }
        public supermode_state supermode { get; set; }
        public notification_type state { get; set; }
        public CustomTimeSpan time { get; set; }
        public int channel_ID { get; set; }

        public override string ToString()
        {
            return string.Join(", ", time == null ? "" : time.ToString(), channel_ID, voltage, current, resistance, focus, supermode, state);
        }

        public static CommunicationData FromString(string csv)
        {
            // Splitting on comma plus space, not on a bare comma, keeps a decimal comma such as
            // "1,5" inside its field; the current field later swaps it for a dot and parses it
            // with the invariant culture, giving 1.5.
            string[] values = csv.Split(new string[] { ", " }, StringSplitOptions.None).Select(p => p.Trim()).ToArray();
            Console.WriteLine(values.Count().ToString());

            if (values.Length != 8)
                throw new FormatException("Expected 8 comma-separated values.");
            Console.WriteLine($"Parsing current: {values[3]} to {float.Parse(values[3].Replace(',', '.'), CultureInfo.InvariantCulture)}");

            // Enum fields are matched by name, ignoring case, since ToString writes them by name;
            // the integer fields are parsed with the current culture.
            return new CommunicationData
            {
                time = CustomTimeSpan.Parse(values[0]),
                channel_ID = int.Parse(values[1]),
                voltage = int.Parse(values[2]),
                current = float.Parse(values[3].Replace(',', '.'), CultureInfo.InvariantCulture),
                resistance = uint.Parse(values[4]),
                focus = (focus_type)Enum.Parse(typeof(focus_type), values[5], true),
                supermode = (supermode_state)Enum.Parse(typeof(supermode_state), values[6], true),
                state = (notification_type)Enum.Parse(typeof(notification_type), values[7], true)
            };

        }
    }


    /// <summary>
    /// Reads and writes a CustomTimeSpan as a JSON string in the same "hh:mm:ss" form as ToString,
    /// throwing JsonException on any text TryParse rejects.
    /// </summary>
    public class CustomTimeSpanConverter : JsonConverter<CustomTimeSpan>
    {
        public override CustomTimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string timeSpanString = reader.GetString();
            if (CustomTimeSpan.TryParse(timeSpanString, out TimeSpan timeSpan))
            {
                return new CustomTimeSpan(timeSpan);
            }

            throw new JsonException($"Invalid TimeSpan format: {timeSpanString}");
        }

        public override void Write(Utf8JsonWriter writer, CustomTimeSpan value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }

    // Custom TimeSpan class with formatted ToString
    public class CustomTimeSpan
    {
        private TimeSpan span;

        public CustomTimeSpan(TimeSpan t)
        {
            span = t;
        }

        // Custom ToString method for HH:MM:SS format
        public override string ToString()
        {
            // Hours come from TotalHours, so days add to the hour count: 1 day 2 hours 3 minutes 4
            // seconds prints "26:03:04". Fractions of a second are dropped.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Uses TryParse below, so every string written by ToString reads back.
        /// </summary>
        public static CustomTimeSpan Parse(string s)
        {
            if (TryParse(s, out TimeSpan ts))
            {
                return new CustomTimeSpan(ts);
            }
            throw new FormatException($"Invalid TimeSpan format: {s}");
        }

        /// <summary>
        /// TimeSpan.TryParse with the current culture, except that "hh:mm:ss" with 24 or more hours,
        /// as ToString writes a day or more, is read as that many hours.
        /// </summary>
        public static bool TryParse(string s, out TimeSpan ts)
        {
            string[] parts = (s ?? "").Split(':');
            // Example: "25:30:15" gives three parts and 25 hours, "0:30:15" parses as 30 minutes
            // 15 seconds, and adding 25 hours gives 1.01:30:15. Hours of 23 or fewer skip this
            // path.
            if (parts.Length == 3 && int.TryParse(parts[0], out int hours) && hours > 23 && TimeSpan.TryParse("0:" + parts[1] + ":" + parts[2], out ts))
            {
                ts += TimeSpan.FromHours(hours);
                return true;
            }
            return TimeSpan.TryParse(s, out ts);
        }

        public static implicit operator CustomTimeSpan(TimeSpan t)
        {
            return new CustomTimeSpan(t);
        }

        public static implicit operator TimeSpan(CustomTimeSpan cts)
        {
            return cts.span;
        }

        /// <summary>
        /// These comparisons read the wrapped spans directly, so both operands must be non-null.
        /// </summary>
        public static bool operator <(CustomTimeSpan a, CustomTimeSpan b)
        {
            return a.span < b.span;
        }

        public static bool operator >(CustomTimeSpan a, CustomTimeSpan b)
        {
            return a.span > b.span;
        }

        public static bool operator <=(CustomTimeSpan a, CustomTimeSpan b)
        {
            return a.span <= b.span;
        }

        public static bool operator >=(CustomTimeSpan a, CustomTimeSpan b)
        {
            return a.span >= b.span;
        }
    }
}
