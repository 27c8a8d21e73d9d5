// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. A trigger that fires on the times of a
// cron expression.
using System;

namespace Quartz
{
    /// <summary>
    /// Fires at the times its cron expression matches, read in TimeZone (local unless set), between
    /// StartTimeUtc and EndTimeUtc.
    /// </summary>
    [Serializable]
    public class CronTrigger : Trigger, ICronTrigger
    {
        private CronExpression cronEx;
        private DateTime startTimeUtc;
        private DateTime? endTimeUtc;
        private DateTime? nextFireTimeUtc;
        private DateTime? previousFireTimeUtc;
        private TimeZoneInfo timeZone;

        public CronTrigger()
        {
            StartTimeUtc = DateTime.UtcNow;
        }

        public CronTrigger(string name, string group, string jobName, string jobGroup, DateTime startTimeUtc, DateTime? endTimeUtc, string cronExpression, TimeZoneInfo timeZone)
            : base(name, group, jobName, jobGroup)
        {
            TimeZone = timeZone;
            CronExpressionString = cronExpression;
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
        }

        /// <summary>Setting parses the expression; an invalid one throws FormatException.</summary>
        public string CronExpressionString
        {
            get { return cronEx == null ? null : cronEx.CronExpressionString; }
            set
            {
                cronEx = new CronExpression(value);
                cronEx.TimeZone = TimeZone;
            }
        }

        public CronExpression CronExpression
        {
            get { return cronEx; }
            set
            {
                cronEx = value;
                if (value != null)
                {
                    timeZone = value.TimeZone;
                }
            }
        }

        public TimeZoneInfo TimeZone
        {
            get { return timeZone ?? (timeZone = TimeZoneInfo.Local); }
            set
            {
                timeZone = value;
                if (cronEx != null)
                {
                    cronEx.TimeZone = TimeZone;
                }
            }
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
                // Cron fires on whole seconds.
                startTimeUtc = utc.AddTicks(-(utc.Ticks % TimeSpan.TicksPerSecond));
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
                if (cronEx == null || !endTimeUtc.HasValue)
                {
                    return null;
                }
                DateTime? last = ToUtc(cronEx.GetTimeBefore(ToOffset(endTimeUtc.Value)));
                return last.HasValue && last.Value >= startTimeUtc ? last : null;
            }
        }

        public override DateTime? GetFireTimeAfter(DateTime? afterTimeUtc)
        {
            if (cronEx == null)
            {
                return null;
            }
            DateTime after = afterTimeUtc ?? DateTime.UtcNow;
            if (startTimeUtc > after)
            {
                after = startTimeUtc.AddSeconds(-1);
            }
            if (endTimeUtc.HasValue && after >= endTimeUtc.Value)
            {
                return null;
            }
            DateTime? time = ToUtc(cronEx.GetTimeAfter(ToOffset(after)));
            if (time.HasValue && endTimeUtc.HasValue && time.Value > endTimeUtc.Value)
            {
                return null;
            }
            return time;
        }

        public override void Triggered(ICalendar calendar)
        {
            previousFireTimeUtc = nextFireTimeUtc;
            nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(nextFireTimeUtc), calendar);
        }

        public override DateTime? ComputeFirstFireTimeUtc(ICalendar calendar)
        {
            nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(startTimeUtc.AddSeconds(-1)), calendar);
            return nextFireTimeUtc;
        }

        public override void UpdateAfterMisfire(ICalendar calendar)
        {
            int instr = MisfireInstruction;
            if (instr == Quartz.MisfireInstruction.SmartPolicy)
            {
                instr = Quartz.MisfireInstruction.CronTrigger.FireOnceNow;
            }
            if (instr == Quartz.MisfireInstruction.CronTrigger.DoNothing)
            {
                nextFireTimeUtc = SkipExcluded(GetFireTimeAfter(DateTime.UtcNow), calendar);
            }
            else if (instr == Quartz.MisfireInstruction.CronTrigger.FireOnceNow)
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
            if (cronEx == null)
            {
                throw new SchedulerException("Trigger's cron expression cannot be null");
            }
        }

        protected override bool ValidateMisfireInstruction(int misfireInstruction)
        {
            return misfireInstruction >= Quartz.MisfireInstruction.IgnoreMisfirePolicy
                && misfireInstruction <= Quartz.MisfireInstruction.CronTrigger.DoNothing;
        }

        public string GetExpressionSummary()
        {
            return cronEx == null ? null : cronEx.GetExpressionSummary();
        }

        public override object Clone()
        {
            CronTrigger copy = (CronTrigger)base.Clone();
            if (cronEx != null)
            {
                copy.cronEx = (CronExpression)cronEx.Clone();
            }
            return copy;
        }

        public override IScheduleBuilder GetScheduleBuilder()
        {
            CronScheduleBuilder sb = CronScheduleBuilder.CronSchedule(CronExpressionString).InTimeZone(TimeZone);
            switch (MisfireInstruction)
            {
                case Quartz.MisfireInstruction.CronTrigger.DoNothing: sb.WithMisfireHandlingInstructionDoNothing(); break;
                case Quartz.MisfireInstruction.CronTrigger.FireOnceNow: sb.WithMisfireHandlingInstructionFireAndProceed(); break;
                case Quartz.MisfireInstruction.IgnoreMisfirePolicy: sb.WithMisfireHandlingInstructionIgnoreMisfires(); break;
            }
            return sb;
        }
    }
}

namespace Quartz.Impl.Triggers
{
    /// <summary>
    /// The 2.x name of the cron trigger: the same trigger, built with DateTimeOffset times.
    /// </summary>
    [Serializable]
    public class CronTriggerImpl : CronTrigger
    {
        public CronTriggerImpl()
        {
        }

        public CronTriggerImpl(string name, string group, string jobName, string jobGroup, DateTimeOffset startTimeUtc, DateTimeOffset? endTimeUtc, string cronExpression)
            : this(name, group, jobName, jobGroup, startTimeUtc, endTimeUtc, cronExpression, null)
        {
        }

        public CronTriggerImpl(string name, string group, string jobName, string jobGroup, DateTimeOffset startTimeUtc, DateTimeOffset? endTimeUtc, string cronExpression, TimeZoneInfo timeZone)
            : base(name, group, jobName, jobGroup, startTimeUtc.UtcDateTime, ToUtc(endTimeUtc), cronExpression, timeZone)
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
