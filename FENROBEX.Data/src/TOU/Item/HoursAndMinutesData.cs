using System;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// A time of day to the minute, written and read as "HH:mm" (for example "07:30").
    /// First is 00:00 and Last is 23:59, the bounds of a day's parts.
    /// </summary>
    public class HoursAndMinutesData : IComparable, IComparable<HoursAndMinutesData>, IEquatable<HoursAndMinutesData>
    {
        private const int MINUTES_IN_HOUR = 60;
        private const int HOURS_IN_DAY = 24;

        public static HoursAndMinutesData First
        {
            get { return new HoursAndMinutesData(0, 0); }
        }

        public static HoursAndMinutesData Last
        {
            get { return new HoursAndMinutesData(HOURS_IN_DAY - 1, MINUTES_IN_HOUR - 1); }
        }

        public int Hours { get; set; }

        public int Minutes { get; set; }

        public HoursAndMinutesData(int hours, int minutes)
        {
            Set(hours, minutes);
        }

        /// <summary>
        /// Text in the form "HH:mm"; anything else throws FormatException.
        /// </summary>
        public HoursAndMinutesData(string hoursAndMinutes)
        {
            HoursAndMinutesData value;
            if (!TryParse(hoursAndMinutes, out value))
                throw new FormatException("Not valid hours and minutes value - " + hoursAndMinutes);
            Set(value.Hours, value.Minutes);
        }

        public static bool TryParse(string text, out HoursAndMinutesData value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string[] parts = text.Trim().Split(':');
            int hours, minutes;
            if (parts.Length != 2 || !int.TryParse(parts[0], out hours) || !int.TryParse(parts[1], out minutes))
                return false;
            if (hours < 0 || hours >= HOURS_IN_DAY || minutes < 0 || minutes >= MINUTES_IN_HOUR)
                return false;

            value = new HoursAndMinutesData(hours, minutes);
            return true;
        }

        public void Set(int hours, int minutes)
        {
            if (hours < 0 || hours >= HOURS_IN_DAY || minutes < 0 || minutes >= MINUTES_IN_HOUR)
                throw new ArgumentOutOfRangeException("hours", "Not valid hours and minutes value");
            Hours = hours;
            Minutes = minutes;
        }

        /// <summary>
        /// Moves forward by the given minutes and wraps past midnight: 23:59 plus 1 gives 00:00.
        /// </summary>
        public void AddMinutes(int minutes)
        {
            int total = (Hours * MINUTES_IN_HOUR + Minutes + minutes) % (HOURS_IN_DAY * MINUTES_IN_HOUR);
            if (total < 0)
                total += HOURS_IN_DAY * MINUTES_IN_HOUR;
            Set(total / MINUTES_IN_HOUR, total % MINUTES_IN_HOUR);
        }

        private int TotalMinutes
        {
            get { return Hours * MINUTES_IN_HOUR + Minutes; }
        }

        public int CompareTo(HoursAndMinutesData other)
        {
            return TotalMinutes.CompareTo(other.TotalMinutes);
        }

        public int CompareTo(object obj)
        {
            if (!(obj is HoursAndMinutesData))
                throw new ArgumentException("This is not a HoursAndMinutesData object, CompareTo().");
            return CompareTo((HoursAndMinutesData)obj);
        }

        public bool Equals(HoursAndMinutesData other)
        {
            return other != null && CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HoursAndMinutesData);
        }

        public override int GetHashCode()
        {
            return TotalMinutes;
        }

        public override string ToString()
        {
            return Hours.ToString("00") + ":" + Minutes.ToString("00");
        }
    }
}
