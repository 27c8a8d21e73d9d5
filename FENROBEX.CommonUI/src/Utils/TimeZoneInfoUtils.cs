using System;
using System.Linq;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Daylight saving transitions of a time zone in a given year.
    /// </summary>
    public static class TimeZoneInfoUtils
    {
        /// <summary>
        /// The adjustment rule in force during the year, or null when the zone has none then.
        /// </summary>
        public static TimeZoneInfo.AdjustmentRule GetAdjustmentRuleForYear(TimeZoneInfo timeZone, int year)
        {
            return timeZone.GetAdjustmentRules().FirstOrDefault(r => r.DateStart.Year <= year && r.DateEnd.Year >= year);
        }

        /// <summary>
        /// The local time daylight saving starts in that year; DateTime.MinValue without a rule.
        /// </summary>
        public static DateTime GetDaylightTransitionStartForYear(TimeZoneInfo.AdjustmentRule rule, int year)
        {
            return rule == null ? DateTime.MinValue : GetTransitionDate(rule.DaylightTransitionStart, year);
        }

        /// <summary>
        /// The local time daylight saving ends in that year; DateTime.MinValue without a rule.
        /// </summary>
        public static DateTime GetDaylightTransitionEndForYear(TimeZoneInfo.AdjustmentRule rule, int year)
        {
            return rule == null ? DateTime.MinValue : GetTransitionDate(rule.DaylightTransitionEnd, year);
        }

        /// <summary>
        /// A fixed rule gives its day of the month; a floating one the Week-th DayOfWeek of the
        /// month, where week 5 means the last one.
        /// </summary>
        private static DateTime GetTransitionDate(TimeZoneInfo.TransitionTime transition, int year)
        {
            TimeSpan timeOfDay = transition.TimeOfDay.TimeOfDay;
            if (transition.IsFixedDateRule)
            {
                int day = Math.Min(transition.Day, DateTime.DaysInMonth(year, transition.Month));
                return new DateTime(year, transition.Month, day) + timeOfDay;
            }

            DateTime first = new DateTime(year, transition.Month, 1);
            int offset = ((int)transition.DayOfWeek - (int)first.DayOfWeek + 7) % 7;
            DateTime date = first.AddDays(offset + (transition.Week - 1) * 7);
            while (date.Month != transition.Month)
            {
                date = date.AddDays(-7);
            }
            return date + timeOfDay;
        }
    }
}
