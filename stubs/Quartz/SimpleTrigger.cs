// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. A trigger that fires at a start time
// and then repeats at a fixed interval.
using System;

using Quartz.Spi;

namespace Quartz
{
    /// <summary>
    /// Fires at StartTimeUtc, then RepeatCount more times (-1: without end) every RepeatInterval,
    /// never at or after EndTimeUtc.
    /// </summary>
    [Serializable]
    public class SimpleTrigger : Trigger, ISimpleTrigger
    {
        public const int RepeatIndefinitely = -1;

        private DateTime startTimeUtc;
        private DateTime? endTimeUtc;
        private DateTime? nextFireTimeUtc;
        private DateTime? previousFireTimeUtc;
        private int repeatCount;
        private TimeSpan repeatInterval = TimeSpan.Zero;
        private int timesTriggered;

        public SimpleTrigger()
        {
        }

        public SimpleTrigger(string name, string group)
            : this(name, group, DateTime.UtcNow, null, 0, TimeSpan.Zero)
        {
        }

        public SimpleTrigger(string name, string group, int repeatCount, TimeSpan repeatInterval)
            : this(name, group, DateTime.UtcNow, null, repeatCount, repeatInterval)
        {
        }

        public SimpleTrigger(string name, string group, DateTime startTimeUtc)
            : this(name, group, startTimeUtc, null, 0, TimeSpan.Zero)
        {
        }

        public SimpleTrigger(string name, string group, DateTime startTimeUtc, DateTime? endTimeUtc, int repeatCount, TimeSpan repeatInterval)
            : base(name, group)
        {
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
            RepeatCount = repeatCount;
            RepeatInterval = repeatInterval;
        }

        public SimpleTrigger(string name, string group, string jobName, string jobGroup, DateTime startTimeUtc, DateTime? endTimeUtc, int repeatCount, TimeSpan repeatInterval)
            : base(name, group, jobName, jobGroup)
        {
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
            RepeatCount = repeatCount;
            RepeatInterval = repeatInterval;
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

        /// <summary>Repeats after the first firing; -1 repeats without end.</summary>
        public int RepeatCount
        {
            get { return repeatCount; }
            set
            {
                if (value < 0 && value != RepeatIndefinitely)
                {
                    throw new ArgumentException("Repeat count must be >= 0, use the constant RepeatIndefinitely for infinite.");
                }
                repeatCount = value;
            }
        }

        public TimeSpan RepeatInterval
        {
            get { return repeatInterval; }
            set
            {
                if (value < TimeSpan.Zero)
                {
                    throw new ArgumentException("Repeat interval must be >= 0");
                }
                repeatInterval = value;
            }
        }

        public int TimesTriggered
        {
            get { return timesTriggered; }
            set { timesTriggered = value; }
        }

        public override bool HasMillisecondPrecision
        {
            get { return true; }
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
                if (repeatCount == 0)
                {
                    return startTimeUtc;
                }
                if (repeatCount == RepeatIndefinitely)
                {
                    return endTimeUtc.HasValue ? GetFireTimeBefore(endTimeUtc) : null;
                }
                DateTime last = startTimeUtc.AddTicks(repeatCount * repeatInterval.Ticks);
                if (!endTimeUtc.HasValue || last < endTimeUtc.Value)
                {
                    return last;
                }
                return GetFireTimeBefore(endTimeUtc);
            }
        }

        public override DateTime? GetFireTimeAfter(DateTime? afterTimeUtc)
        {
            if (timesTriggered > repeatCount && repeatCount != RepeatIndefinitely)
            {
                return null;
            }
            DateTime after = afterTimeUtc ?? DateTime.UtcNow;
            if (repeatCount == 0 && after.CompareTo(startTimeUtc) >= 0)
            {
                return null;
            }
            if (endTimeUtc.HasValue && endTimeUtc.Value.CompareTo(after) <= 0)
            {
                return null;
            }
            if (after < startTimeUtc)
            {
                return startTimeUtc;
            }
            if (repeatInterval.Ticks <= 0)
            {
                return null;
            }
            long timesExecuted = (after - startTimeUtc).Ticks / repeatInterval.Ticks + 1;
            if (timesExecuted > repeatCount && repeatCount != RepeatIndefinitely)
            {
                return null;
            }
            DateTime time = startTimeUtc.AddTicks(timesExecuted * repeatInterval.Ticks);
            if (endTimeUtc.HasValue && endTimeUtc.Value <= time)
            {
                return null;
            }
            return time;
        }

        /// <summary>The last fire time at or before the given time, or null before the start.</summary>
        public virtual DateTime? GetFireTimeBefore(DateTime? endUtc)
        {
            if (!endUtc.HasValue || endUtc.Value < startTimeUtc)
            {
                return null;
            }
            int fires = ComputeNumTimesFiredBetween(startTimeUtc, endUtc);
            return startTimeUtc.AddTicks(fires * repeatInterval.Ticks);
        }

        /// <summary>Whole intervals in the span, e.g. one hour at ten minutes gives 6.</summary>
        public virtual int ComputeNumTimesFiredBetween(DateTime? startTimeUtc, DateTime? endTimeUtc)
        {
            if (repeatInterval.Ticks <= 0 || !startTimeUtc.HasValue || !endTimeUtc.HasValue)
            {
                return 0;
            }
            return (int)((endTimeUtc.Value - startTimeUtc.Value).Ticks / repeatInterval.Ticks);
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
                if (repeatCount == 0)
                {
                    instr = Quartz.MisfireInstruction.SimpleTrigger.FireNow;
                }
                else if (repeatCount == RepeatIndefinitely)
                {
                    instr = Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithRemainingCount;
                }
                else
                {
                    instr = Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithExistingRepeatCount;
                }
            }
            else if (instr == Quartz.MisfireInstruction.SimpleTrigger.FireNow && repeatCount != 0)
            {
                instr = Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithRemainingRepeatCount;
            }

            DateTime now = DateTime.UtcNow;
            switch (instr)
            {
                case Quartz.MisfireInstruction.SimpleTrigger.FireNow:
                    nextFireTimeUtc = now;
                    break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithExistingCount:
                    nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(now), calendar);
                    break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithRemainingCount:
                    {
                        DateTime? newFire = SkipExcluded(GetFireTimeAfter(now), calendar);
                        if (newFire.HasValue)
                        {
                            timesTriggered += ComputeNumTimesFiredBetween(nextFireTimeUtc, newFire);
                        }
                        nextFireTimeUtc = newFire;
                        break;
                    }
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithExistingRepeatCount:
                    if (repeatCount != 0 && repeatCount != RepeatIndefinitely)
                    {
                        repeatCount = repeatCount - timesTriggered;
                        timesTriggered = 0;
                    }
                    RescheduleNow(now);
                    break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithRemainingRepeatCount:
                    if (repeatCount != 0 && repeatCount != RepeatIndefinitely)
                    {
                        int missed = ComputeNumTimesFiredBetween(nextFireTimeUtc, now);
                        repeatCount = Math.Max(0, repeatCount - (timesTriggered + missed));
                        timesTriggered = 0;
                    }
                    RescheduleNow(now);
                    break;
            }
        }

        private void RescheduleNow(DateTime now)
        {
            if (endTimeUtc.HasValue && endTimeUtc.Value < now)
            {
                nextFireTimeUtc = null;
            }
            else
            {
                startTimeUtc = now;
                nextFireTimeUtc = now;
            }
        }

        public override void UpdateWithNewCalendar(ICalendar calendar, TimeSpan misfireThreshold)
        {
            nextFireTimeUtc = GetFireTimeAfter(previousFireTimeUtc);
            if (!nextFireTimeUtc.HasValue || calendar == null)
            {
                return;
            }
            nextFireTimeUtc = SkipExcluded(nextFireTimeUtc, calendar);
            DateTime now = DateTime.UtcNow;
            if (nextFireTimeUtc.HasValue && nextFireTimeUtc.Value < now && now - nextFireTimeUtc.Value >= misfireThreshold)
            {
                nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(nextFireTimeUtc), calendar);
            }
        }

        public override void Validate()
        {
            base.Validate();
            if (repeatCount != 0 && repeatInterval.Ticks < 1)
            {
                throw new SchedulerException("Repeat Interval cannot be zero.");
            }
        }

        protected override bool ValidateMisfireInstruction(int misfireInstruction)
        {
            return misfireInstruction >= Quartz.MisfireInstruction.IgnoreMisfirePolicy
                && misfireInstruction <= Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithExistingCount;
        }

        public override IScheduleBuilder GetScheduleBuilder()
        {
            SimpleScheduleBuilder sb = SimpleScheduleBuilder.Create()
                .WithInterval(repeatInterval)
                .WithRepeatCount(repeatCount);
            switch (MisfireInstruction)
            {
                case Quartz.MisfireInstruction.SimpleTrigger.FireNow: sb.WithMisfireHandlingInstructionFireNow(); break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithExistingCount: sb.WithMisfireHandlingInstructionNextWithExistingCount(); break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNextWithRemainingCount: sb.WithMisfireHandlingInstructionNextWithRemainingCount(); break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithExistingRepeatCount: sb.WithMisfireHandlingInstructionNowWithExistingCount(); break;
                case Quartz.MisfireInstruction.SimpleTrigger.RescheduleNowWithRemainingRepeatCount: sb.WithMisfireHandlingInstructionNowWithRemainingCount(); break;
                case Quartz.MisfireInstruction.IgnoreMisfirePolicy: sb.WithMisfireHandlingInstructionIgnoreMisfires(); break;
            }
            return sb;
        }
    }
}

namespace Quartz.Impl.Triggers
{
    /// <summary>
    /// The 2.x name of the simple trigger: the same trigger, built with keys and DateTimeOffset times.
    /// </summary>
    [Serializable]
    public class SimpleTriggerImpl : SimpleTrigger
    {
        public SimpleTriggerImpl()
        {
        }

        public SimpleTriggerImpl(string name, string group)
            : this(name, group, DateTimeOffset.UtcNow, null, 0, TimeSpan.Zero)
        {
        }

        public SimpleTriggerImpl(string name, DateTimeOffset startTimeUtc)
            : this(name, null, startTimeUtc, null, 0, TimeSpan.Zero)
        {
        }

        public SimpleTriggerImpl(string name, string group, DateTimeOffset startTimeUtc)
            : this(name, group, startTimeUtc, null, 0, TimeSpan.Zero)
        {
        }

        public SimpleTriggerImpl(string name, string group, DateTimeOffset startTimeUtc, DateTimeOffset? endTimeUtc, int repeatCount, TimeSpan repeatInterval)
            : base(name, group, startTimeUtc.UtcDateTime, ToUtc(endTimeUtc), repeatCount, repeatInterval)
        {
        }

        public new DateTimeOffset StartTimeUtc
        {
            get { return ToOffset(base.StartTimeUtc); }
            set { base.StartTimeUtc = value.UtcDateTime; }
        }

        public new DateTimeOffset? EndTimeUtc
        {
            get { return ToOffset(base.EndTimeUtc); }
            set { base.EndTimeUtc = ToUtc(value); }
        }

        public new DateTimeOffset? FinalFireTimeUtc
        {
            get { return ToOffset(base.FinalFireTimeUtc); }
        }

        public new DateTimeOffset? GetNextFireTimeUtc()
        {
            return ToOffset(base.GetNextFireTimeUtc());
        }

        public new DateTimeOffset? GetPreviousFireTimeUtc()
        {
            return ToOffset(base.GetPreviousFireTimeUtc());
        }
    }
}
