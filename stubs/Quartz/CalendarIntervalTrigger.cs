// Stand-in for Quartz.NET 2.x: the registry serves Quartz only from 3.x on, whose API differs.
// A trigger that repeats at a calendar interval (days, weeks, months ...).
using System;

namespace Quartz
{
    public enum IntervalUnit
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}

namespace Quartz.Impl.Triggers
{
    /// <summary>
    /// Fires at StartTimeUtc and then every RepeatInterval RepeatIntervalUnits. Days, weeks, months
    /// and years are counted from the start's wall-clock time in TimeZone (local unless set) at the
    /// start's UTC offset, so the hour of day moves with a daylight-saving change; with
    /// PreserveHourOfDayAcrossDaylightSavings the hour of day is kept instead, and a wall-clock time
    /// the change skips moves on by the skipped span (or the day is left out when
    /// SkipDayIfHourDoesNotExist).
    /// </summary>
    [Serializable]
    public class CalendarIntervalTriggerImpl : Trigger, ICalendarIntervalTrigger
    {
        private DateTime startTimeUtc;
        private DateTime? endTimeUtc;
        private DateTime? nextFireTimeUtc;
        private DateTime? previousFireTimeUtc;
        private int repeatInterval = 1;
        private IntervalUnit repeatIntervalUnit = IntervalUnit.Day;
        private TimeZoneInfo timeZone;
        private int timesTriggered;
        private bool preserveHourOfDayAcrossDaylightSavings;
        private bool skipDayIfHourDoesNotExist;

        public CalendarIntervalTriggerImpl()
        {
        }

        public CalendarIntervalTriggerImpl(string name, string group, DateTimeOffset startTimeUtc, DateTimeOffset? endTimeUtc, IntervalUnit triggerIntervalUnit, int repeatInterval)
            : base(name, group)
        {
            StartTimeUtc = startTimeUtc.UtcDateTime;
            EndTimeUtc = ToUtc(endTimeUtc);
            RepeatIntervalUnit = triggerIntervalUnit;
            RepeatInterval = repeatInterval;
        }

        public int RepeatInterval
        {
            get { return repeatInterval; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Repeat interval must be >= 1");
                }
                repeatInterval = value;
            }
        }

        public IntervalUnit RepeatIntervalUnit
        {
            get { return repeatIntervalUnit; }
            set { repeatIntervalUnit = value; }
        }

        public int TimesTriggered
        {
            get { return timesTriggered; }
            set { timesTriggered = value; }
        }

        public TimeZoneInfo TimeZone
        {
            get { return timeZone ?? (timeZone = TimeZoneInfo.Local); }
            set { timeZone = value; }
        }

        public bool PreserveHourOfDayAcrossDaylightSavings
        {
            get { return preserveHourOfDayAcrossDaylightSavings; }
            set { preserveHourOfDayAcrossDaylightSavings = value; }
        }

        public bool SkipDayIfHourDoesNotExist
        {
            get { return skipDayIfHourDoesNotExist; }
            set { skipDayIfHourDoesNotExist = value; }
        }

        public override bool HasMillisecondPrecision
        {
            get { return true; }
        }

        public override DateTime StartTimeUtc
        {
            get { return startTimeUtc; }
            set
            {
                DateTime utc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                if (endTimeUtc.HasValue && endTimeUtc.Value < utc)
                {
                    throw new ArgumentException("End time cannot be before start time");
                }
                startTimeUtc = utc;
            }
        }

        public override DateTime? EndTimeUtc
        {
            get { return endTimeUtc; }
            set
            {
                DateTime? utc = value.HasValue ? DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) : (DateTime?)null;
                if (utc.HasValue && utc.Value < startTimeUtc)
                {
                    throw new ArgumentException("End time cannot be before start time");
                }
                endTimeUtc = utc;
            }
        }

        public override DateTime? GetNextFireTimeUtc()
        {
            return nextFireTimeUtc;
        }

        public override DateTime? GetPreviousFireTimeUtc()
        {
            return previousFireTimeUtc;
        }

        public override void SetNextFireTime(DateTime? value)
        {
            nextFireTimeUtc = value;
        }

        public override void SetPreviousFireTime(DateTime? value)
        {
            previousFireTimeUtc = value;
        }

        public override DateTime? FinalFireTimeUtc
        {
            get
            {
                if (!endTimeUtc.HasValue)
                {
                    return null;
                }
                long n = EstimateIntervals(endTimeUtc.Value);
                DateTime? last = null;
                for (DateTime? t = FireTime(n); t.HasValue && t.Value <= endTimeUtc.Value; t = FireTime(++n))
                {
                    if (t.Value != SkippedDay)
                    {
                        last = t;
                    }
                }
                return last;
            }
        }

        /// <summary>Stands for a repeat whose day is left out.</summary>
        private static readonly DateTime SkippedDay = DateTime.MinValue;

        /// <summary>The time of the n-th repeat after the start (0 is the start); null past the calendar's range.</summary>
        private DateTime? FireTime(long n)
        {
            long amount = n * repeatInterval;
            switch (repeatIntervalUnit)
            {
                case IntervalUnit.Millisecond: return startTimeUtc.AddTicks(amount * TimeSpan.TicksPerMillisecond);
                case IntervalUnit.Second: return startTimeUtc.AddTicks(amount * TimeSpan.TicksPerSecond);
                case IntervalUnit.Minute: return startTimeUtc.AddTicks(amount * TimeSpan.TicksPerMinute);
                case IntervalUnit.Hour: return startTimeUtc.AddTicks(amount * TimeSpan.TicksPerHour);
            }
            DateTime localStart = TimeZoneInfo.ConvertTimeFromUtc(startTimeUtc, TimeZone);
            DateTime local;
            try
            {
                switch (repeatIntervalUnit)
                {
                    case IntervalUnit.Day: local = localStart.AddDays(amount); break;
                    case IntervalUnit.Week: local = localStart.AddDays(amount * 7); break;
                    case IntervalUnit.Month: local = localStart.AddMonths((int)amount); break;
                    default: local = localStart.AddYears((int)amount); break;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
            if (!preserveHourOfDayAcrossDaylightSavings)
            {
                // Fixed span in the start's offset: the hour of day moves with daylight saving.
                return DateTime.SpecifyKind(local - TimeZone.GetUtcOffset(startTimeUtc), DateTimeKind.Utc);
            }
            local = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
            if (TimeZone.IsInvalidTime(local))
            {
                if (skipDayIfHourDoesNotExist)
                {
                    return SkippedDay;
                }
                TimeSpan gap = TimeZone.GetUtcOffset(local.AddDays(1)) - TimeZone.GetUtcOffset(local.AddDays(-1));
                local = local.Add(gap.Duration());
            }
            return TimeZoneInfo.ConvertTimeToUtc(local, TimeZone);
        }

        /// <summary>About how many intervals lie between the start and the given time (never too many).</summary>
        private long EstimateIntervals(DateTime timeUtc)
        {
            if (repeatInterval <= 0 || timeUtc <= startTimeUtc)
            {
                return 0;
            }
            double days = (timeUtc - startTimeUtc).TotalDays;
            double unitDays;
            switch (repeatIntervalUnit)
            {
                case IntervalUnit.Millisecond: unitDays = 1.0 / 86400000; break;
                case IntervalUnit.Second: unitDays = 1.0 / 86400; break;
                case IntervalUnit.Minute: unitDays = 1.0 / 1440; break;
                case IntervalUnit.Hour: unitDays = 1.0 / 24; break;
                case IntervalUnit.Day: unitDays = 1; break;
                case IntervalUnit.Week: unitDays = 7; break;
                case IntervalUnit.Month: unitDays = 31; break;
                default: unitDays = 366; break;
            }
            return Math.Max(0, (long)(days / (unitDays * repeatInterval)) - 1);
        }

        public override DateTime? GetFireTimeAfter(DateTime? afterTimeUtc)
        {
            DateTime after = afterTimeUtc ?? DateTime.UtcNow;
            if (after < startTimeUtc)
            {
                return startTimeUtc;
            }
            if (repeatInterval <= 0)
            {
                return null;
            }
            long n = EstimateIntervals(after);
            DateTime? t = FireTime(n);
            while (t.HasValue && t.Value <= after)
            {
                t = FireTime(++n);
                if (t.HasValue && t.Value.Year > YearToGiveUpSchedulingAt)
                {
                    return null;
                }
            }
            if (t.HasValue && endTimeUtc.HasValue && t.Value > endTimeUtc.Value)
            {
                return null;
            }
            return t;
        }

        public override void Triggered(ICalendar calendar)
        {
            timesTriggered++;
            previousFireTimeUtc = nextFireTimeUtc;
            nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(nextFireTimeUtc), calendar);
        }

        public override DateTime? ComputeFirstFireTimeUtc(ICalendar calendar)
        {
            nextFireTimeUtc = SkipExcluded(startTimeUtc, calendar);
            return nextFireTimeUtc;
        }

        public override void UpdateAfterMisfire(ICalendar calendar)
        {
            int instr = MisfireInstruction;
            if (instr == Quartz.MisfireInstruction.SmartPolicy)
            {
                instr = Quartz.MisfireInstruction.CalendarIntervalTrigger.FireOnceNow;
            }
            if (instr == Quartz.MisfireInstruction.CalendarIntervalTrigger.DoNothing)
            {
                nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(DateTime.UtcNow), calendar);
            }
            else if (instr == Quartz.MisfireInstruction.CalendarIntervalTrigger.FireOnceNow)
            {
                nextFireTimeUtc = DateTime.UtcNow;
            }
        }

        public override void UpdateWithNewCalendar(ICalendar calendar, TimeSpan misfireThreshold)
        {
            nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(previousFireTimeUtc), calendar);
            DateTime now = DateTime.UtcNow;
            if (nextFireTimeUtc.HasValue && nextFireTimeUtc.Value < now && now - nextFireTimeUtc.Value >= misfireThreshold)
            {
                nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(nextFireTimeUtc), calendar);
            }
        }

        public override void Validate()
        {
            base.Validate();
            if (repeatInterval < 1)
            {
                throw new SchedulerException("Repeat Interval cannot be zero.");
            }
        }

        protected override bool ValidateMisfireInstruction(int misfireInstruction)
        {
            return misfireInstruction >= Quartz.MisfireInstruction.IgnoreMisfirePolicy
                && misfireInstruction <= Quartz.MisfireInstruction.CalendarIntervalTrigger.DoNothing;
        }

        public override IScheduleBuilder GetScheduleBuilder()
        {
            CalendarIntervalScheduleBuilder sb = CalendarIntervalScheduleBuilder.Create()
                .WithInterval(repeatInterval, repeatIntervalUnit)
                .InTimeZone(TimeZone)
                .PreserveHourOfDayAcrossDaylightSavings(preserveHourOfDayAcrossDaylightSavings)
                .SkipDayIfHourDoesNotExist(skipDayIfHourDoesNotExist);
            switch (MisfireInstruction)
            {
                case Quartz.MisfireInstruction.CalendarIntervalTrigger.DoNothing: sb.WithMisfireHandlingInstructionDoNothing(); break;
                case Quartz.MisfireInstruction.CalendarIntervalTrigger.FireOnceNow: sb.WithMisfireHandlingInstructionFireAndProceed(); break;
                case Quartz.MisfireInstruction.IgnoreMisfirePolicy: sb.WithMisfireHandlingInstructionIgnoreMisfires(); break;
            }
            return sb;
        }
    }
}
