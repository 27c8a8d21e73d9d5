// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. The trigger base: the 1.x members
// (names, groups, UTC DateTime times) are public, the 2.x ITrigger/IOperableTrigger view (keys,
// DateTimeOffset times) is implemented on the same object, so one scheduler runs both.
using System;
using System.Globalization;

using Quartz.Spi;

namespace Quartz
{
    /// <summary>
    /// Misfire instruction values. 0 lets each trigger kind choose; -1 ignores misfires.
    /// </summary>
    public static class MisfireInstruction
    {
        public const int InstructionNotSet = 0;
        public const int SmartPolicy = 0;
        public const int IgnoreMisfirePolicy = -1;

        public static class SimpleTrigger
        {
            public const int FireNow = 1;
            public const int RescheduleNowWithExistingRepeatCount = 2;
            public const int RescheduleNowWithRemainingRepeatCount = 3;
            public const int RescheduleNextWithRemainingCount = 4;
            public const int RescheduleNextWithExistingCount = 5;
        }

        public static class CronTrigger
        {
            public const int FireOnceNow = 1;
            public const int DoNothing = 2;
        }

        public static class CalendarIntervalTrigger
        {
            public const int FireOnceNow = 1;
            public const int DoNothing = 2;
        }
    }

    /// <summary>
    /// Base of every trigger. Times are UTC; a DateTime of unspecified kind is taken as UTC.
    /// </summary>
    [Serializable]
    public abstract class Trigger : IOperableTrigger, IComparable
    {
        public const string DefaultGroup = "DEFAULT";

        /// <summary>Fire times are not searched past this year (a calendar may exclude every time).</summary>
        protected const int YearToGiveUpSchedulingAt = 2299;

        private string name;
        private string group = DefaultGroup;
        private string jobName;
        private string jobGroup = DefaultGroup;
        private string description;
        private JobDataMap jobDataMap;
        private string calendarName;
        private string fireInstanceId;
        private int misfireInstruction = Quartz.MisfireInstruction.InstructionNotSet;
        private int priority = TriggerConstants.DefaultPriority;
        private bool isVolatile;
        private System.Collections.Generic.List<string> triggerListenerNames = new System.Collections.Generic.List<string>();

        protected Trigger()
        {
        }

        protected Trigger(string name, string group)
        {
            Name = name;
            Group = group;
        }

        protected Trigger(string name, string group, string jobName, string jobGroup)
            : this(name, group)
        {
            JobName = jobName;
            JobGroup = jobGroup;
        }

        #region names and settings

        public string Name
        {
            get { return name; }
            set
            {
                if (value == null || value.Trim().Length == 0)
                {
                    throw new ArgumentException("Trigger name cannot be null or empty.");
                }
                name = value;
            }
        }

        /// <summary>Null or empty sets the default group.</summary>
        public string Group
        {
            get { return group; }
            set { group = string.IsNullOrEmpty(value) ? DefaultGroup : value; }
        }

        public string JobName
        {
            get { return jobName; }
            set
            {
                if (value == null || value.Trim().Length == 0)
                {
                    throw new ArgumentException("Job name cannot be null or empty.");
                }
                jobName = value;
            }
        }

        public string JobGroup
        {
            get { return jobGroup; }
            set { jobGroup = string.IsNullOrEmpty(value) ? DefaultGroup : value; }
        }

        public string FullName
        {
            get { return group + "." + name; }
        }

        public string FullJobName
        {
            get { return jobGroup + "." + jobName; }
        }

        public TriggerKey Key
        {
            get { return name == null ? null : new TriggerKey(name, group); }
            set
            {
                Name = value.Name;
                Group = value.Group;
            }
        }

        public JobKey JobKey
        {
            get { return jobName == null ? null : new JobKey(jobName, jobGroup); }
            set
            {
                JobName = value.Name;
                JobGroup = value.Group;
            }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string CalendarName
        {
            get { return calendarName; }
            set { calendarName = value; }
        }

        public JobDataMap JobDataMap
        {
            get { return jobDataMap ?? (jobDataMap = new JobDataMap()); }
            set { jobDataMap = value; }
        }

        public string FireInstanceId
        {
            get { return fireInstanceId; }
            set { fireInstanceId = value; }
        }

        public int MisfireInstruction
        {
            get { return misfireInstruction; }
            set
            {
                if (!ValidateMisfireInstruction(value))
                {
                    throw new ArgumentException("The misfire instruction code is invalid for this type of trigger.");
                }
                misfireInstruction = value;
            }
        }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        /// <summary>A volatile trigger is not kept across scheduler restarts.</summary>
        public bool Volatile
        {
            get { return isVolatile; }
            set { isVolatile = value; }
        }

        public virtual bool HasMillisecondPrecision
        {
            get { return false; }
        }

        /// <summary>Whether a subclass keeps settings beyond those of its trigger kind.</summary>
        public virtual bool HasAdditionalProperties
        {
            get { return false; }
        }

        /// <summary>The names of the (non-global) trigger listeners this trigger reports to.</summary>
        public string[] TriggerListenerNames
        {
            get { return triggerListenerNames.ToArray(); }
        }

        public void AddTriggerListener(string name)
        {
            if (!triggerListenerNames.Contains(name))
            {
                triggerListenerNames.Add(name);
            }
        }

        public bool RemoveTriggerListener(string name)
        {
            return triggerListenerNames.Remove(name);
        }

        public void ClearAllTriggerListeners()
        {
            triggerListenerNames.Clear();
        }

        #endregion

        #region schedule (1.x, UTC DateTime)

        public abstract DateTime StartTimeUtc { get; set; }

        public abstract DateTime? EndTimeUtc { get; set; }

        public abstract DateTime? FinalFireTimeUtc { get; }

        public abstract DateTime? GetNextFireTimeUtc();

        public abstract DateTime? GetPreviousFireTimeUtc();

        public abstract void SetNextFireTime(DateTime? value);

        public abstract void SetPreviousFireTime(DateTime? value);

        /// <summary>The first fire time strictly after the given time (now when null), or null.</summary>
        public abstract DateTime? GetFireTimeAfter(DateTime? afterTimeUtc);

        public virtual bool GetMayFireAgain()
        {
            return GetNextFireTimeUtc().HasValue;
        }

        /// <summary>Called when the scheduler fires the trigger: moves the next fire time on.</summary>
        public abstract void Triggered(ICalendar calendar);

        /// <summary>Called when the trigger is first scheduled; returns the first fire time the calendar allows.</summary>
        public abstract DateTime? ComputeFirstFireTimeUtc(ICalendar calendar);

        /// <summary>Applies the misfire instruction after the scheduler missed a fire time.</summary>
        public abstract void UpdateAfterMisfire(ICalendar calendar);

        /// <summary>Recomputes the next fire time after the trigger's calendar changed.</summary>
        public abstract void UpdateWithNewCalendar(ICalendar calendar, TimeSpan misfireThreshold);

        protected abstract bool ValidateMisfireInstruction(int misfireInstruction);

        /// <summary>
        /// What the scheduler does with the trigger once its job ran: the job's exception may ask to
        /// run it again or to unschedule; a trigger that cannot fire again is deleted.
        /// </summary>
        public virtual SchedulerInstruction ExecutionComplete(JobExecutionContext context, JobExecutionException result)
        {
            if (result != null && result.RefireImmediately)
            {
                return SchedulerInstruction.ReExecuteJob;
            }
            if (result != null && result.UnscheduleFiringTrigger)
            {
                return SchedulerInstruction.SetTriggerComplete;
            }
            if (result != null && result.UnscheduleAllTriggers)
            {
                return SchedulerInstruction.SetAllJobTriggersComplete;
            }
            if (!GetMayFireAgain())
            {
                return SchedulerInstruction.DeleteTrigger;
            }
            return SchedulerInstruction.NoInstruction;
        }

        public virtual void Validate()
        {
            if (name == null)
            {
                throw new SchedulerException("Trigger's name cannot be null");
            }
            if (jobName == null)
            {
                throw new SchedulerException("Trigger's related Job's name cannot be null");
            }
        }

        /// <summary>
        /// Steps past the times the calendar excludes, starting at the given time (included).
        /// </summary>
        protected DateTime? SkipExcluded(DateTime? time, ICalendar calendar)
        {
            while (time.HasValue && calendar != null && !calendar.IsTimeIncluded(ToOffset(time.Value)))
            {
                time = GetFireTimeAfter(time);
                if (time.HasValue && time.Value.Year > YearToGiveUpSchedulingAt)
                {
                    return null;
                }
            }
            return time;
        }

        #endregion

        #region object

        public int CompareTo(object obj)
        {
            Trigger other = obj as Trigger;
            if (other == null)
            {
                return -1;
            }
            DateTime? t1 = GetNextFireTimeUtc();
            DateTime? t2 = other.GetNextFireTimeUtc();
            if (t1.HasValue || t2.HasValue)
            {
                if (!t1.HasValue)
                {
                    return 1;
                }
                if (!t2.HasValue)
                {
                    return -1;
                }
                int c = t1.Value.CompareTo(t2.Value);
                if (c != 0)
                {
                    return c;
                }
            }
            int p = other.Priority - Priority;
            if (p != 0)
            {
                return p;
            }
            return string.CompareOrdinal(FullName, other.FullName);
        }

        public int CompareTo(ITrigger other)
        {
            return CompareTo((object)other);
        }

        public override bool Equals(object obj)
        {
            Trigger other = obj as Trigger;
            return other != null && other.name == name && other.group == group;
        }

        public override int GetHashCode()
        {
            return FullName.GetHashCode();
        }

        public virtual object Clone()
        {
            Trigger copy = (Trigger)MemberwiseClone();
            copy.triggerListenerNames = new System.Collections.Generic.List<string>(triggerListenerNames);
            if (jobDataMap != null)
            {
                copy.jobDataMap = jobDataMap.Clone();
            }
            return copy;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Trigger '{0}':  triggerClass: '{1}' isVolatile: {2} calendar: '{3}' misfireInstruction: {4} nextFireTime: {5}",
                FullName, GetType().FullName, Volatile, CalendarName, MisfireInstruction, GetNextFireTimeUtc());
        }

        #endregion

        #region 2.x view (DateTimeOffset)

        internal static DateTimeOffset ToOffset(DateTime utc)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified), TimeSpan.Zero);
        }

        internal static DateTimeOffset? ToOffset(DateTime? utc)
        {
            return utc.HasValue ? ToOffset(utc.Value) : (DateTimeOffset?)null;
        }

        internal static DateTime ToUtc(DateTimeOffset time)
        {
            return time.UtcDateTime;
        }

        internal static DateTime? ToUtc(DateTimeOffset? time)
        {
            return time.HasValue ? time.Value.UtcDateTime : (DateTime?)null;
        }

        public virtual TriggerBuilder GetTriggerBuilder()
        {
            return TriggerBuilder.Create()
                .ForJob(JobKey)
                .ModifiedByCalendar(CalendarName)
                .UsingJobData(JobDataMap)
                .WithDescription(Description)
                .EndAt(ToOffset(EndTimeUtc))
                .WithIdentity(Key)
                .WithPriority(Priority)
                .StartAt(ToOffset(StartTimeUtc))
                .WithSchedule(GetScheduleBuilder());
        }

        public abstract IScheduleBuilder GetScheduleBuilder();

        DateTimeOffset ITrigger.StartTimeUtc
        {
            get { return ToOffset(StartTimeUtc); }
        }

        DateTimeOffset? ITrigger.EndTimeUtc
        {
            get { return ToOffset(EndTimeUtc); }
        }

        DateTimeOffset IMutableTrigger.StartTimeUtc
        {
            get { return ToOffset(StartTimeUtc); }
            set { StartTimeUtc = ToUtc(value); }
        }

        DateTimeOffset? IMutableTrigger.EndTimeUtc
        {
            get { return ToOffset(EndTimeUtc); }
            set { EndTimeUtc = ToUtc(value); }
        }

        DateTimeOffset? ITrigger.FinalFireTimeUtc
        {
            get { return ToOffset(FinalFireTimeUtc); }
        }

        DateTimeOffset? ITrigger.GetNextFireTimeUtc()
        {
            return ToOffset(GetNextFireTimeUtc());
        }

        DateTimeOffset? ITrigger.GetPreviousFireTimeUtc()
        {
            return ToOffset(GetPreviousFireTimeUtc());
        }

        DateTimeOffset? ITrigger.GetFireTimeAfter(DateTimeOffset? afterTime)
        {
            return ToOffset(GetFireTimeAfter(ToUtc(afterTime)));
        }

        void IOperableTrigger.SetNextFireTimeUtc(DateTimeOffset? value)
        {
            SetNextFireTime(ToUtc(value));
        }

        void IOperableTrigger.SetPreviousFireTimeUtc(DateTimeOffset? value)
        {
            SetPreviousFireTime(ToUtc(value));
        }

        DateTimeOffset? IOperableTrigger.ComputeFirstFireTimeUtc(ICalendar calendar)
        {
            return ToOffset(ComputeFirstFireTimeUtc(calendar));
        }

        SchedulerInstruction IOperableTrigger.ExecutionComplete(IJobExecutionContext context, JobExecutionException result)
        {
            return ExecutionComplete(context as JobExecutionContext, result);
        }

        #endregion
    }
}
