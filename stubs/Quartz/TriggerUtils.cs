// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.Scheduler calls): the registry serves
// Quartz only from 3.x on, whose API differs. Helpers that make triggers and list fire times.
using System;
using System.Collections.Generic;
using System.Globalization;

using Quartz.Spi;

namespace Quartz
{
    public static class TriggerUtils
    {
        /// <summary>Stands for the last day of the month in MakeMonthlyTrigger.</summary>
        public const int LastDayOfMonth = -1;

        private static void ValidateHourAndMinute(int hour, int minute)
        {
            if (hour < 0 || hour > 23)
            {
                throw new ArgumentException("Invalid hour (must be >= 0 and <= 23).");
            }
            if (minute < 0 || minute > 59)
            {
                throw new ArgumentException("Invalid minute (must be >= 0 and <= 59).");
            }
        }

        private static Trigger MakeCronTrigger(string format, params object[] args)
        {
            CronTrigger trigger = new CronTrigger();
            trigger.CronExpressionString = string.Format(CultureInfo.InvariantCulture, format, args);
            return trigger;
        }

        /// <summary>A cron trigger firing every day at the hour and minute (local time unless its TimeZone is changed).</summary>
        public static Trigger MakeDailyTrigger(int hour, int minute)
        {
            ValidateHourAndMinute(hour, minute);
            return MakeCronTrigger("0 {0} {1} ? * *", minute, hour);
        }

        /// <summary>A cron trigger firing every week on the day at the hour and minute.</summary>
        public static Trigger MakeWeeklyTrigger(DayOfWeek dayOfWeek, int hour, int minute)
        {
            ValidateHourAndMinute(hour, minute);
            return MakeCronTrigger("0 {0} {1} ? * {2}", minute, hour, (int)dayOfWeek + 1);
        }

        /// <summary>A cron trigger firing every month on the day (1-31, or LastDayOfMonth) at the hour and minute.</summary>
        public static Trigger MakeMonthlyTrigger(int dayOfMonth, int hour, int minute)
        {
            ValidateHourAndMinute(hour, minute);
            if ((dayOfMonth < 1 || dayOfMonth > 31) && dayOfMonth != LastDayOfMonth)
            {
                throw new ArgumentException("Invalid day of month (must be >= 1 and <= 31, or LastDayOfMonth).");
            }
            return MakeCronTrigger("0 {0} {1} {2} * ?", minute, hour, dayOfMonth == LastDayOfMonth ? "L" : dayOfMonth.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The fire times of the trigger from 'from' to 'to' (both included), leaving out the times
        /// the calendar excludes. It moves the trigger on: pass a clone to keep the original.
        /// </summary>
        public static IList<DateTimeOffset> ComputeFireTimesBetween(IOperableTrigger trigger, ICalendar calendar, DateTimeOffset from, DateTimeOffset to)
        {
            List<DateTimeOffset> times = new List<DateTimeOffset>();
            if (!trigger.GetNextFireTimeUtc().HasValue)
            {
                trigger.ComputeFirstFireTimeUtc(calendar);
            }
            DateTimeOffset? next = trigger.GetNextFireTimeUtc();
            if (next.HasValue && next.Value < from)
            {
                // Jumps to the first fire time at or after 'from' instead of firing through the past.
                next = trigger.GetFireTimeAfter(from.AddTicks(-1));
                while (next.HasValue && calendar != null && !calendar.IsTimeIncluded(next.Value))
                {
                    next = trigger.GetFireTimeAfter(next);
                }
                trigger.SetNextFireTimeUtc(next);
            }
            while (next.HasValue && next.Value <= to)
            {
                times.Add(next.Value);
                trigger.Triggered(calendar);
                DateTimeOffset? after = trigger.GetNextFireTimeUtc();
                if (after.HasValue && after.Value <= next.Value)
                {
                    break;
                }
                next = after;
            }
            return times;
        }
    }
}
