// Stand-in for Quartz.NET 2.x: the registry serves Quartz only from 3.x on, whose API differs.
// Quartz cron expressions: "sec min hour day-of-month month day-of-week [year]".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Quartz
{
    /// <summary>
    /// Parses a cron expression and finds the times it matches in its time zone. Fields take
    /// values, ranges (wrapping, e.g. SAT-WED), lists and steps (*/5, 10/15); day-of-month also
    /// takes L, L-n, nW and LW, day-of-week takes names, nL (last n-day) and n#k (k-th n-day of the
    /// month). Day-of-week counts 1 = SUN to 7 = SAT. Exactly one of the two day fields is '?'.
    /// The parts of a list add up, so "1,15,L" is the 1st, the 15th and the last day.
    /// </summary>
    [Serializable]
    public class CronExpression : ICloneable
    {
        private static readonly string[] MonthNames = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };
        private static readonly string[] DayNames = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        private const int MaxYear = 2299;

        private readonly string expression;
        private TimeZoneInfo timeZone;

        private SortedSet<int> seconds, minutes, hours, months, years;
        private SortedSet<int> daysOfMonth = new SortedSet<int>();
        private bool anyDayOfMonth, noDayOfMonth, lastDayOfMonth, lastWeekdayOfMonth;
        private List<int> lastDayOffsets = new List<int>();
        private List<int> nearestWeekdays = new List<int>();
        private SortedSet<int> daysOfWeek = new SortedSet<int>();
        private bool anyDayOfWeek, noDayOfWeek;
        private List<int> lastDaysOfWeek = new List<int>();
        private List<KeyValuePair<int, int>> nthDaysOfWeek = new List<KeyValuePair<int, int>>();

        public CronExpression(string cronExpression)
        {
            if (cronExpression == null)
            {
                throw new ArgumentException("cronExpression cannot be null");
            }
            expression = cronExpression.ToUpperInvariant().Trim();
            Parse();
        }

        public string CronExpressionString
        {
            get { return expression; }
        }

        /// <summary>The zone the fields are read in; the local zone unless set.</summary>
        public TimeZoneInfo TimeZone
        {
            get { return timeZone ?? (timeZone = TimeZoneInfo.Local); }
            set { timeZone = value; }
        }

        public override string ToString()
        {
            return expression;
        }

        public object Clone()
        {
            CronExpression copy = new CronExpression(expression);
            copy.timeZone = timeZone;
            return copy;
        }

        #region parsing

        private void Parse()
        {
            string[] fields = expression.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 6 || fields.Length > 7)
            {
                throw new FormatException("Unexpected end of expression: '" + expression + "' needs 6 or 7 fields.");
            }
            seconds = ParseSimple(fields[0], 0, 59, null);
            minutes = ParseSimple(fields[1], 0, 59, null);
            hours = ParseSimple(fields[2], 0, 23, null);
            ParseDayOfMonth(fields[3]);
            months = ParseSimple(fields[4], 1, 12, MonthNames);
            ParseDayOfWeek(fields[5]);
            years = fields.Length == 7 ? ParseSimple(fields[6], 1970, MaxYear, null) : ParseSimple("*", 1970, MaxYear, null);

            if (noDayOfMonth == noDayOfWeek)
            {
                throw new FormatException(noDayOfMonth
                    ? "'?' can only be specified for Day-of-Month -OR- Day-of-Week."
                    : "Support for specifying both a day-of-week AND a day-of-month parameter is not implemented.");
            }
        }

        private static int ParseValue(string text, int min, int max, string[] names)
        {
            int value;
            if (names != null)
            {
                int index = Array.IndexOf(names, text);
                if (index >= 0)
                {
                    return index + min;
                }
            }
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) || value < min || value > max)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Invalid value '{0}': values must be between {1} and {2}.", text, min, max));
            }
            return value;
        }

        /// <summary>Values, ranges (wrapping when from &gt; to), '*' and steps of one part.</summary>
        private static void AddPart(SortedSet<int> set, string part, int min, int max, string[] names)
        {
            int step = 1;
            int slash = part.IndexOf('/');
            if (slash >= 0)
            {
                step = ParseValue(part.Substring(slash + 1), 1, max - min + 1, null);
                part = part.Substring(0, slash);
            }
            int from, to;
            if (part == "*" || part == "?")
            {
                from = min;
                to = max;
            }
            else
            {
                int dash = part.IndexOf('-');
                if (dash > 0)
                {
                    from = ParseValue(part.Substring(0, dash), min, max, names);
                    to = ParseValue(part.Substring(dash + 1), min, max, names);
                }
                else
                {
                    from = ParseValue(part, min, max, names);
                    to = slash >= 0 ? max : from;
                }
            }
            int span = max - min + 1;
            int count = (to >= from ? to - from : to + span - from) + 1;
            for (int i = 0; i < count; i += step)
            {
                int v = from + i;
                set.Add(v > max ? v - span : v);
            }
        }

        private static SortedSet<int> ParseSimple(string field, int min, int max, string[] names)
        {
            SortedSet<int> set = new SortedSet<int>();
            foreach (string part in field.Split(','))
            {
                if (part == "?")
                {
                    throw new FormatException("'?' can only be specified for Day-of-Month or Day-of-Week.");
                }
                AddPart(set, part, min, max, names);
            }
            return set;
        }

        private void ParseDayOfMonth(string field)
        {
            if (field == "?")
            {
                noDayOfMonth = true;
                return;
            }
            foreach (string part in field.Split(','))
            {
                if (part == "*")
                {
                    anyDayOfMonth = true;
                }
                else if (part == "LW")
                {
                    lastWeekdayOfMonth = true;
                }
                else if (part.StartsWith("L", StringComparison.Ordinal))
                {
                    lastDayOfMonth = true;
                    lastDayOffsets.Add(part.Length == 1 ? 0 : ParseValue(part.Substring(2), 0, 30, null));
                    if (part.Length > 1 && part[1] != '-')
                    {
                        throw new FormatException("Invalid day-of-month '" + part + "'.");
                    }
                }
                else if (part.EndsWith("W", StringComparison.Ordinal))
                {
                    nearestWeekdays.Add(ParseValue(part.Substring(0, part.Length - 1), 1, 31, null));
                }
                else
                {
                    AddPart(daysOfMonth, part, 1, 31, null);
                }
            }
        }

        private void ParseDayOfWeek(string field)
        {
            if (field == "?")
            {
                noDayOfWeek = true;
                return;
            }
            foreach (string part in field.Split(','))
            {
                if (part == "*")
                {
                    anyDayOfWeek = true;
                }
                else if (part == "L")
                {
                    daysOfWeek.Add(7);
                }
                else if (part.EndsWith("L", StringComparison.Ordinal))
                {
                    lastDaysOfWeek.Add(ParseValue(part.Substring(0, part.Length - 1), 1, 7, DayNames));
                }
                else if (part.Contains("#"))
                {
                    int hash = part.IndexOf('#');
                    nthDaysOfWeek.Add(new KeyValuePair<int, int>(
                        ParseValue(part.Substring(0, hash), 1, 7, DayNames),
                        ParseValue(part.Substring(hash + 1), 1, 5, null)));
                }
                else
                {
                    AddPart(daysOfWeek, part, 1, 7, DayNames);
                }
            }
        }

        #endregion

        #region matching

        private bool IsDayIncluded(int year, int month, int day)
        {
            int lastDay = DateTime.DaysInMonth(year, month);
            if (!noDayOfMonth)
            {
                if (anyDayOfMonth || daysOfMonth.Contains(day))
                {
                    return true;
                }
                if (lastDayOfMonth && lastDayOffsets.Any(o => lastDay - o == day))
                {
                    return true;
                }
                if (lastWeekdayOfMonth && NearestWeekday(year, month, lastDay) == day)
                {
                    return true;
                }
                return nearestWeekdays.Any(d => d <= lastDay && NearestWeekday(year, month, d) == day);
            }
            int dow = (int)new DateTime(year, month, day).DayOfWeek + 1;
            if (anyDayOfWeek || daysOfWeek.Contains(dow))
            {
                return true;
            }
            if (lastDaysOfWeek.Contains(dow) && day + 7 > lastDay)
            {
                return true;
            }
            return nthDaysOfWeek.Any(n => n.Key == dow && (day - 1) / 7 + 1 == n.Value);
        }

        /// <summary>The weekday nearest to the day, staying inside the month.</summary>
        private static int NearestWeekday(int year, int month, int day)
        {
            DayOfWeek dow = new DateTime(year, month, day).DayOfWeek;
            int lastDay = DateTime.DaysInMonth(year, month);
            if (dow == DayOfWeek.Saturday)
            {
                return day == 1 ? 3 : day - 1;
            }
            if (dow == DayOfWeek.Sunday)
            {
                return day == lastDay ? day - 2 : day + 1;
            }
            return day;
        }

        private static int? Next(SortedSet<int> set, int from)
        {
            foreach (int v in set.GetViewBetween(from, int.MaxValue))
            {
                return v;
            }
            return null;
        }

        /// <summary>The first matching wall-clock time at or after the given one, or null.</summary>
        private DateTime? NextLocal(DateTime t)
        {
            while (t.Year <= MaxYear)
            {
                int? y = Next(years, t.Year);
                if (y == null)
                {
                    return null;
                }
                if (y.Value != t.Year)
                {
                    t = new DateTime(y.Value, 1, 1);
                    continue;
                }
                int? mo = Next(months, t.Month);
                if (mo == null)
                {
                    t = new DateTime(t.Year + 1, 1, 1);
                    continue;
                }
                if (mo.Value != t.Month)
                {
                    t = new DateTime(t.Year, mo.Value, 1);
                    continue;
                }
                if (!IsDayIncluded(t.Year, t.Month, t.Day))
                {
                    t = t.Date.AddDays(1);
                    continue;
                }
                int? h = Next(hours, t.Hour);
                if (h == null)
                {
                    t = t.Date.AddDays(1);
                    continue;
                }
                if (h.Value != t.Hour)
                {
                    t = t.Date.AddHours(h.Value);
                    continue;
                }
                int? mi = Next(minutes, t.Minute);
                if (mi == null)
                {
                    t = t.Date.AddHours(t.Hour + 1);
                    continue;
                }
                if (mi.Value != t.Minute)
                {
                    t = t.Date.AddHours(t.Hour).AddMinutes(mi.Value);
                    continue;
                }
                int? s = Next(seconds, t.Second);
                if (s == null)
                {
                    t = t.Date.AddHours(t.Hour).AddMinutes(t.Minute + 1);
                    continue;
                }
                return t.Date.AddHours(t.Hour).AddMinutes(t.Minute).AddSeconds(s.Value);
            }
            return null;
        }

        /// <summary>The first time strictly after the given one that the expression matches, or null.</summary>
        public virtual DateTimeOffset? GetTimeAfter(DateTimeOffset afterTime)
        {
            TimeZoneInfo tz = TimeZone;
            // Whole seconds only: start at the next second after the given time.
            DateTimeOffset after = new DateTimeOffset(afterTime.UtcTicks - afterTime.UtcTicks % TimeSpan.TicksPerSecond, TimeSpan.Zero).AddSeconds(1);
            DateTime local = TimeZoneInfo.ConvertTimeFromUtc(after.UtcDateTime, tz);
            while (true)
            {
                DateTime? found = NextLocal(DateTime.SpecifyKind(local, DateTimeKind.Unspecified));
                if (found == null)
                {
                    return null;
                }
                DateTime candidate = found.Value;
                if (tz.IsInvalidTime(candidate))
                {
                    // Skipped by a daylight-saving change: that wall-clock time does not occur.
                    local = candidate.AddSeconds(1);
                    continue;
                }
                TimeSpan[] offsets = tz.IsAmbiguousTime(candidate)
                    ? tz.GetAmbiguousTimeOffsets(candidate).OrderByDescending(o => o).ToArray()
                    : new[] { tz.GetUtcOffset(candidate) };
                foreach (TimeSpan offset in offsets)
                {
                    DateTimeOffset time = new DateTimeOffset(candidate, offset);
                    if (time >= after)
                    {
                        return time.ToUniversalTime();
                    }
                }
                local = candidate.AddSeconds(1);
            }
        }

        /// <summary>The last matching time at or before the given one, or null.</summary>
        public virtual DateTimeOffset? GetTimeBefore(DateTimeOffset endTime)
        {
            DateTimeOffset lo = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
            DateTimeOffset? first = GetTimeAfter(lo);
            if (first == null || first.Value > endTime)
            {
                return null;
            }
            // GetTimeAfter(lo) stays at or before endTime, GetTimeAfter(hi) after it.
            DateTimeOffset hi = endTime;
            while ((hi - lo).TotalSeconds > 1)
            {
                DateTimeOffset mid = lo.AddSeconds(Math.Floor((hi - lo).TotalSeconds / 2));
                DateTimeOffset? t = GetTimeAfter(mid);
                if (t.HasValue && t.Value <= endTime)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            return GetTimeAfter(lo);
        }

        public virtual string GetExpressionSummary()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("seconds: ").AppendLine(string.Join(",", seconds));
            buf.Append("minutes: ").AppendLine(string.Join(",", minutes));
            buf.Append("hours: ").AppendLine(string.Join(",", hours));
            buf.Append("daysOfMonth: ").AppendLine(noDayOfMonth ? "?" : anyDayOfMonth ? "*" : string.Join(",", daysOfMonth));
            buf.Append("months: ").AppendLine(string.Join(",", months));
            buf.Append("daysOfWeek: ").AppendLine(noDayOfWeek ? "?" : anyDayOfWeek ? "*" : string.Join(",", daysOfWeek));
            buf.Append("lastdayOfMonth: ").AppendLine(lastDayOfMonth.ToString());
            buf.Append("nearestWeekday: ").AppendLine((nearestWeekdays.Count > 0 || lastWeekdayOfMonth).ToString());
            buf.Append("NthDayOfWeek: ").AppendLine(string.Join(",", nthDaysOfWeek.Select(n => n.Key + "#" + n.Value)));
            buf.Append("lastdayOfWeek: ").AppendLine((lastDaysOfWeek.Count > 0).ToString());
            buf.Append("years: ").AppendLine(years.Count == MaxYear - 1970 + 1 ? "*" : string.Join(",", years));
            return buf.ToString();
        }

        #endregion
    }
}
