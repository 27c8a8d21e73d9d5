// Stand-in for Quartz.NET 2.x: the registry serves Quartz only from 3.x on, whose API differs.
// The fluent builders of triggers, schedules and jobs.
using System;

using Quartz.Impl;
using Quartz.Impl.Triggers;
using Quartz.Spi;

namespace Quartz
{
    /// <summary>
    /// Builds a trigger: identity (a new GUID name unless given), job, times (start now unless
    /// given), calendar, data, and the schedule (a one-shot simple schedule unless given).
    /// </summary>
    public class TriggerBuilder
    {
        private TriggerKey key;
        private string description;
        private DateTimeOffset startTime = DateTimeOffset.UtcNow;
        private DateTimeOffset? endTime;
        private int priority = TriggerConstants.DefaultPriority;
        private string calendarName;
        private JobKey jobKey;
        private JobDataMap jobDataMap = new JobDataMap();
        private IScheduleBuilder scheduleBuilder;

        private TriggerBuilder()
        {
        }

        public static TriggerBuilder Create()
        {
            return new TriggerBuilder();
        }

        public ITrigger Build()
        {
            IMutableTrigger trigger = (scheduleBuilder ?? SimpleScheduleBuilder.Create()).Build();
            trigger.CalendarName = calendarName;
            trigger.Description = description;
            trigger.StartTimeUtc = startTime;
            trigger.EndTimeUtc = endTime;
            trigger.Key = key ?? new TriggerKey(Guid.NewGuid().ToString(), null);
            if (jobKey != null)
            {
                trigger.JobKey = jobKey;
            }
            trigger.Priority = priority;
            if (jobDataMap.Count > 0)
            {
                trigger.JobDataMap = jobDataMap;
            }
            return trigger;
        }

        public TriggerBuilder WithIdentity(TriggerKey key)
        {
            this.key = key;
            return this;
        }

        public TriggerBuilder WithDescription(string description)
        {
            this.description = description;
            return this;
        }

        public TriggerBuilder WithPriority(int priority)
        {
            this.priority = priority;
            return this;
        }

        public TriggerBuilder ModifiedByCalendar(string calendarName)
        {
            this.calendarName = calendarName;
            return this;
        }

        public TriggerBuilder StartAt(DateTimeOffset startTimeUtc)
        {
            startTime = startTimeUtc;
            return this;
        }

        public TriggerBuilder EndAt(DateTimeOffset? endTimeUtc)
        {
            endTime = endTimeUtc;
            return this;
        }

        public TriggerBuilder WithSchedule(IScheduleBuilder scheduleBuilder)
        {
            this.scheduleBuilder = scheduleBuilder;
            return this;
        }

        public TriggerBuilder ForJob(JobKey jobKey)
        {
            this.jobKey = jobKey;
            return this;
        }

        public TriggerBuilder UsingJobData(JobDataMap newJobDataMap)
        {
            if (newJobDataMap != null)
            {
                jobDataMap.PutAll(newJobDataMap);
            }
            return this;
        }
    }

    /// <summary>A trigger that fires at its start and then RepeatCount more times every interval.</summary>
    public class SimpleScheduleBuilder : IScheduleBuilder
    {
        private TimeSpan interval = TimeSpan.Zero;
        private int repeatCount;
        private int misfireInstruction = MisfireInstruction.SmartPolicy;

        protected SimpleScheduleBuilder()
        {
        }

        public static SimpleScheduleBuilder Create()
        {
            return new SimpleScheduleBuilder();
        }

        public IMutableTrigger Build()
        {
            SimpleTriggerImpl trigger = new SimpleTriggerImpl();
            trigger.RepeatInterval = interval;
            trigger.RepeatCount = repeatCount;
            trigger.MisfireInstruction = misfireInstruction;
            return trigger;
        }

        public SimpleScheduleBuilder WithInterval(TimeSpan timeSpan)
        {
            interval = timeSpan;
            return this;
        }

        public SimpleScheduleBuilder WithRepeatCount(int repeatCount)
        {
            this.repeatCount = repeatCount;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionIgnoreMisfires()
        {
            misfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionFireNow()
        {
            misfireInstruction = MisfireInstruction.SimpleTrigger.FireNow;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionNextWithExistingCount()
        {
            misfireInstruction = MisfireInstruction.SimpleTrigger.RescheduleNextWithExistingCount;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionNextWithRemainingCount()
        {
            misfireInstruction = MisfireInstruction.SimpleTrigger.RescheduleNextWithRemainingCount;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionNowWithExistingCount()
        {
            misfireInstruction = MisfireInstruction.SimpleTrigger.RescheduleNowWithExistingRepeatCount;
            return this;
        }

        public SimpleScheduleBuilder WithMisfireHandlingInstructionNowWithRemainingCount()
        {
            misfireInstruction = MisfireInstruction.SimpleTrigger.RescheduleNowWithRemainingRepeatCount;
            return this;
        }
    }

    /// <summary>A trigger that fires on the times of a cron expression.</summary>
    public class CronScheduleBuilder : IScheduleBuilder
    {
        private readonly CronExpression cronExpression;
        private int misfireInstruction = MisfireInstruction.SmartPolicy;

        protected CronScheduleBuilder(CronExpression cronExpression)
        {
            if (cronExpression == null)
            {
                throw new ArgumentNullException("cronExpression", "cronExpression cannot be null");
            }
            this.cronExpression = cronExpression;
        }

        /// <summary>An invalid expression throws FormatException.</summary>
        public static CronScheduleBuilder CronSchedule(string cronExpression)
        {
            return new CronScheduleBuilder(new CronExpression(cronExpression));
        }

        public static CronScheduleBuilder CronSchedule(CronExpression cronExpression)
        {
            return new CronScheduleBuilder(cronExpression);
        }

        public IMutableTrigger Build()
        {
            CronTriggerImpl trigger = new CronTriggerImpl();
            trigger.CronExpression = (CronExpression)cronExpression.Clone();
            trigger.MisfireInstruction = misfireInstruction;
            return trigger;
        }

        public CronScheduleBuilder InTimeZone(TimeZoneInfo timezone)
        {
            cronExpression.TimeZone = timezone;
            return this;
        }

        public CronScheduleBuilder WithMisfireHandlingInstructionIgnoreMisfires()
        {
            misfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;
            return this;
        }

        public CronScheduleBuilder WithMisfireHandlingInstructionDoNothing()
        {
            misfireInstruction = MisfireInstruction.CronTrigger.DoNothing;
            return this;
        }

        public CronScheduleBuilder WithMisfireHandlingInstructionFireAndProceed()
        {
            misfireInstruction = MisfireInstruction.CronTrigger.FireOnceNow;
            return this;
        }
    }

    /// <summary>A trigger that repeats every so many calendar units.</summary>
    public class CalendarIntervalScheduleBuilder : IScheduleBuilder
    {
        private int interval = 1;
        private IntervalUnit intervalUnit = IntervalUnit.Day;
        private TimeZoneInfo timeZone;
        private bool preserveHourOfDay;
        private bool skipDayIfHourDoesNotExist;
        private int misfireInstruction = MisfireInstruction.SmartPolicy;

        protected CalendarIntervalScheduleBuilder()
        {
        }

        public static CalendarIntervalScheduleBuilder Create()
        {
            return new CalendarIntervalScheduleBuilder();
        }

        public IMutableTrigger Build()
        {
            CalendarIntervalTriggerImpl trigger = new CalendarIntervalTriggerImpl();
            trigger.RepeatInterval = interval;
            trigger.RepeatIntervalUnit = intervalUnit;
            trigger.MisfireInstruction = misfireInstruction;
            trigger.TimeZone = timeZone;
            trigger.PreserveHourOfDayAcrossDaylightSavings = preserveHourOfDay;
            trigger.SkipDayIfHourDoesNotExist = skipDayIfHourDoesNotExist;
            return trigger;
        }

        public CalendarIntervalScheduleBuilder WithInterval(int interval, IntervalUnit unit)
        {
            if (interval <= 0)
            {
                throw new ArgumentException("Interval must be a positive value.");
            }
            this.interval = interval;
            intervalUnit = unit;
            return this;
        }

        public CalendarIntervalScheduleBuilder InTimeZone(TimeZoneInfo timezone)
        {
            timeZone = timezone;
            return this;
        }

        public CalendarIntervalScheduleBuilder PreserveHourOfDayAcrossDaylightSavings(bool preserveHourOfDay)
        {
            this.preserveHourOfDay = preserveHourOfDay;
            return this;
        }

        public CalendarIntervalScheduleBuilder SkipDayIfHourDoesNotExist(bool skipDay)
        {
            skipDayIfHourDoesNotExist = skipDay;
            return this;
        }

        public CalendarIntervalScheduleBuilder WithMisfireHandlingInstructionIgnoreMisfires()
        {
            misfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;
            return this;
        }

        public CalendarIntervalScheduleBuilder WithMisfireHandlingInstructionDoNothing()
        {
            misfireInstruction = MisfireInstruction.CalendarIntervalTrigger.DoNothing;
            return this;
        }

        public CalendarIntervalScheduleBuilder WithMisfireHandlingInstructionFireAndProceed()
        {
            misfireInstruction = MisfireInstruction.CalendarIntervalTrigger.FireOnceNow;
            return this;
        }
    }

    /// <summary>Builds a job detail: identity (a new GUID name unless given) and job class.</summary>
    public class JobBuilder
    {
        private JobKey key;
        private Type jobType;

        protected JobBuilder()
        {
        }

        public static JobBuilder Create<T>() where T : IJob
        {
            JobBuilder b = new JobBuilder();
            b.jobType = typeof(T);
            return b;
        }

        public IJobDetail Build()
        {
            JobDetailImpl job = new JobDetailImpl();
            job.JobType = jobType;
            job.Key = key ?? new JobKey(Guid.NewGuid().ToString(), null);
            return job;
        }

        public JobBuilder WithIdentity(string name, string group)
        {
            key = new JobKey(name, group);
            return this;
        }
    }
}
