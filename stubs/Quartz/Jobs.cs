// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs (async jobs). Job details, the job
// execution context and the scheduler's exceptions.
using System;
using System.Collections.Generic;
using System.Globalization;

using Quartz.Spi;

namespace Quartz
{
    /// <summary>
    /// A job whose runs never overlap and whose JobDataMap changes are kept after each run.
    /// </summary>
    public interface IStatefulJob : IJob
    {
    }

    /// <summary>The scheduler never runs two instances of a job class so marked at once.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DisallowConcurrentExecutionAttribute : Attribute
    {
    }

    /// <summary>The JobDataMap changes of a job class so marked are kept after each run.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class PersistJobDataAfterExecutionAttribute : Attribute
    {
    }

    public interface IJobDetail : ICloneable
    {
        JobKey Key { get; }
        string Description { get; }
        Type JobType { get; }
        JobDataMap JobDataMap { get; }
        bool Durable { get; }
        bool PersistJobDataAfterExecution { get; }
        bool ConcurrentExecutionDisallowed { get; }
        bool RequestsRecovery { get; }
    }

    /// <summary>
    /// The job class and its settings and data, stored under a name in a group.
    /// </summary>
    [Serializable]
    public class JobDetail : IJobDetail
    {
        private string name;
        private string group = Trigger.DefaultGroup;
        private string description;
        private Type jobType;
        private JobDataMap jobDataMap;
        private bool isVolatile;
        private bool durability;
        private bool shouldRecover;
        private List<string> jobListenerNames = new List<string>();

        public JobDetail()
        {
        }

        public JobDetail(string name, string group, Type jobType)
        {
            Name = name;
            Group = group;
            JobType = jobType;
        }

        public JobDetail(string name, string group, Type jobType, bool isVolatile, bool isDurable, bool requestsRecovery)
            : this(name, group, jobType)
        {
            this.isVolatile = isVolatile;
            durability = isDurable;
            shouldRecover = requestsRecovery;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value == null || value.Trim().Length == 0)
                {
                    throw new ArgumentException("Job name cannot be empty.");
                }
                name = value;
            }
        }

        /// <summary>Null or empty sets the default group.</summary>
        public string Group
        {
            get { return group; }
            set { group = string.IsNullOrEmpty(value) ? Trigger.DefaultGroup : value; }
        }

        public string FullName
        {
            get { return group + "." + name; }
        }

        public JobKey Key
        {
            get { return name == null ? null : new JobKey(name, group); }
            set
            {
                Name = value.Name;
                Group = value.Group;
            }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>Must implement IJob.</summary>
        public Type JobType
        {
            get { return jobType; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Job class cannot be null.");
                }
                if (!typeof(IJob).IsAssignableFrom(value))
                {
                    throw new ArgumentException("Job class must implement the Job interface.");
                }
                jobType = value;
            }
        }

        public JobDataMap JobDataMap
        {
            get { return jobDataMap ?? (jobDataMap = new JobDataMap()); }
            set { jobDataMap = value; }
        }

        public bool Volatile
        {
            get { return isVolatile; }
            set { isVolatile = value; }
        }

        /// <summary>A durable job stays stored when no trigger refers to it any more.</summary>
        public bool Durable
        {
            get { return durability; }
            set { durability = value; }
        }

        public bool RequestsRecovery
        {
            get { return shouldRecover; }
            set { shouldRecover = value; }
        }

        /// <summary>The names of the (non-global) job listeners this job reports to.</summary>
        public string[] JobListenerNames
        {
            get { return jobListenerNames.ToArray(); }
        }

        public void AddJobListener(string name)
        {
            if (!jobListenerNames.Contains(name))
            {
                jobListenerNames.Add(name);
            }
        }

        public bool RemoveJobListener(string name)
        {
            return jobListenerNames.Remove(name);
        }

        public bool Stateful
        {
            get { return jobType != null && typeof(IStatefulJob).IsAssignableFrom(jobType); }
        }

        public bool ConcurrentExecutionDisallowed
        {
            get { return Stateful || (jobType != null && jobType.IsDefined(typeof(DisallowConcurrentExecutionAttribute), true)); }
        }

        public bool PersistJobDataAfterExecution
        {
            get { return Stateful || (jobType != null && jobType.IsDefined(typeof(PersistJobDataAfterExecutionAttribute), true)); }
        }

        public virtual void Validate()
        {
            if (name == null)
            {
                throw new SchedulerException("Job's name cannot be null");
            }
            if (jobType == null)
            {
                throw new SchedulerException("Job's class cannot be null");
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "JobDetail '{0}':  jobType: '{1}' isVolatile: {2} isStateful: {3} isDurable: {4} requestsRecovers: {5}",
                FullName, jobType == null ? null : jobType.FullName, Volatile, Stateful, Durable, RequestsRecovery);
        }

        public override bool Equals(object obj)
        {
            JobDetail other = obj as JobDetail;
            return other != null && other.name == name && other.group == group;
        }

        public override int GetHashCode()
        {
            return FullName.GetHashCode();
        }

        public virtual object Clone()
        {
            JobDetail copy = (JobDetail)MemberwiseClone();
            copy.jobListenerNames = new List<string>(jobListenerNames);
            if (jobDataMap != null)
            {
                copy.jobDataMap = jobDataMap.Clone();
            }
            return copy;
        }
    }

    public interface IJobExecutionContext
    {
        IScheduler Scheduler { get; }
        ITrigger Trigger { get; }
        ICalendar Calendar { get; }
        bool Recovering { get; }
        int RefireCount { get; }
        JobDataMap MergedJobDataMap { get; }
        IJobDetail JobDetail { get; }
        IJob JobInstance { get; }
        DateTimeOffset? FireTimeUtc { get; }
        DateTimeOffset? ScheduledFireTimeUtc { get; }
        DateTimeOffset? PreviousFireTimeUtc { get; }
        DateTimeOffset? NextFireTimeUtc { get; }
        string FireInstanceId { get; }
        object Result { get; set; }
        TimeSpan JobRunTime { get; }
        void Put(object key, object objectValue);
        object Get(object key);
    }

    /// <summary>
    /// What a running job sees: its detail, the trigger that fired it, the fire times and the
    /// merged data (the job's data overlaid by the trigger's).
    /// </summary>
    public class JobExecutionContext : IJobExecutionContext
    {
        private readonly IScheduler scheduler;
        private readonly Trigger trigger;
        private readonly JobDetail jobDetail;
        private readonly JobDataMap jobDataMap;
        private readonly IJob jobInstance;
        private readonly ICalendar calendar;
        private readonly bool recovering;
        private readonly DateTime? fireTimeUtc;
        private readonly DateTime? scheduledFireTimeUtc;
        private readonly DateTime? previousFireTimeUtc;
        private readonly DateTime? nextFireTimeUtc;
        private int numRefires;
        private object result;
        private TimeSpan jobRunTime = TimeSpan.MinValue;
        private readonly Dictionary<object, object> data = new Dictionary<object, object>();

        public JobExecutionContext(IScheduler scheduler, TriggerFiredBundle firedBundle, IJob job)
        {
            this.scheduler = scheduler;
            trigger = firedBundle.Trigger;
            calendar = firedBundle.Calendar;
            jobDetail = firedBundle.JobDetail;
            jobInstance = job;
            recovering = firedBundle.Recovering;
            fireTimeUtc = firedBundle.FireTimeUtc;
            scheduledFireTimeUtc = firedBundle.ScheduledFireTimeUtc;
            previousFireTimeUtc = firedBundle.PrevFireTimeUtc;
            nextFireTimeUtc = firedBundle.NextFireTimeUtc;

            jobDataMap = new JobDataMap();
            jobDataMap.PutAll(jobDetail.JobDataMap);
            jobDataMap.PutAll(trigger.JobDataMap);
        }

        public IScheduler Scheduler
        {
            get { return scheduler; }
        }

        public Trigger Trigger
        {
            get { return trigger; }
        }

        public ICalendar Calendar
        {
            get { return calendar; }
        }

        public bool Recovering
        {
            get { return recovering; }
        }

        public int RefireCount
        {
            get { return numRefires; }
        }

        public void IncrementRefireCount()
        {
            numRefires++;
        }

        public JobDataMap MergedJobDataMap
        {
            get { return jobDataMap; }
        }

        public JobDetail JobDetail
        {
            get { return jobDetail; }
        }

        public IJob JobInstance
        {
            get { return jobInstance; }
        }

        public DateTime? FireTimeUtc
        {
            get { return fireTimeUtc; }
        }

        public DateTime? ScheduledFireTimeUtc
        {
            get { return scheduledFireTimeUtc; }
        }

        public DateTime? PreviousFireTimeUtc
        {
            get { return previousFireTimeUtc; }
        }

        public DateTime? NextFireTimeUtc
        {
            get { return nextFireTimeUtc; }
        }

        public string FireInstanceId
        {
            get { return trigger.FireInstanceId; }
        }

        public object Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>How long the job ran; TimeSpan.MinValue while it runs.</summary>
        public TimeSpan JobRunTime
        {
            get { return jobRunTime; }
            set { jobRunTime = value; }
        }

        public void Put(object key, object objectValue)
        {
            lock (data)
            {
                data[key] = objectValue;
            }
        }

        public object Get(object key)
        {
            object value;
            lock (data)
            {
                return data.TryGetValue(key, out value) ? value : null;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "JobExecutionContext: trigger: '{0}' job: '{1}' fireTimeUtc: '{2}' scheduledFireTimeUtc: '{3}' previousFireTimeUtc: '{4}' nextFireTimeUtc: '{5}' recovering: {6} refireCount: {7}",
                trigger.FullName, jobDetail.FullName, fireTimeUtc, scheduledFireTimeUtc, previousFireTimeUtc, nextFireTimeUtc, recovering, numRefires);
        }

        ITrigger IJobExecutionContext.Trigger
        {
            get { return trigger; }
        }

        IJobDetail IJobExecutionContext.JobDetail
        {
            get { return jobDetail; }
        }

        DateTimeOffset? IJobExecutionContext.FireTimeUtc
        {
            get { return Trigger.ToOffset(fireTimeUtc); }
        }

        DateTimeOffset? IJobExecutionContext.ScheduledFireTimeUtc
        {
            get { return Trigger.ToOffset(scheduledFireTimeUtc); }
        }

        DateTimeOffset? IJobExecutionContext.PreviousFireTimeUtc
        {
            get { return Trigger.ToOffset(previousFireTimeUtc); }
        }

        DateTimeOffset? IJobExecutionContext.NextFireTimeUtc
        {
            get { return Trigger.ToOffset(nextFireTimeUtc); }
        }
    }

    [Serializable]
    public class SchedulerException : Exception
    {
        public SchedulerException(string message) : base(message)
        {
        }

        public SchedulerException(string message, Exception cause) : base(message, cause)
        {
        }

        public SchedulerException(string message, Exception cause, int errorCode) : base(message, cause)
        {
            ErrorCode = errorCode;
        }

        /// <summary>A number telling the kind of failure; 0 unless set.</summary>
        public int ErrorCode { get; set; }
    }

    [Serializable]
    public class SchedulerConfigException : SchedulerException
    {
        public SchedulerConfigException(string message) : base(message)
        {
        }
    }

    /// <summary>The job store could not keep or read its data.</summary>
    [Serializable]
    public class JobPersistenceException : SchedulerException
    {
        public JobPersistenceException(string message) : base(message)
        {
        }

        public JobPersistenceException(string message, Exception cause) : base(message, cause)
        {
        }

        public JobPersistenceException(string message, Exception cause, int errorCode) : base(message, cause, errorCode)
        {
        }
    }

    /// <summary>A job, trigger or calendar of that name is already stored.</summary>
    [Serializable]
    public class ObjectAlreadyExistsException : JobPersistenceException
    {
        public ObjectAlreadyExistsException(string message) : base(message)
        {
        }

        public ObjectAlreadyExistsException(JobDetail offendingJob)
            : base("Unable to store Job with name: '" + offendingJob.Name + "' and group: '" + offendingJob.Group + "', because one already exists with this identification.")
        {
        }

        public ObjectAlreadyExistsException(Trigger offendingTrigger)
            : base("Unable to store Trigger with name: '" + offendingTrigger.Name + "' and group: '" + offendingTrigger.Group + "', because one already exists with this identification.")
        {
        }
    }

    /// <summary>
    /// Thrown by a job to tell the scheduler what to do next: run it again at once, or unschedule
    /// the firing trigger or all the job's triggers.
    /// </summary>
    [Serializable]
    public class JobExecutionException : SchedulerException
    {
        public JobExecutionException(string message, Exception cause) : base(message, cause)
        {
        }

        public bool RefireImmediately { get; set; }

        public bool UnscheduleFiringTrigger { get; set; }

        public bool UnscheduleAllTriggers { get; set; }
    }

    [Serializable]
    public class UnableToInterruptJobException : SchedulerException
    {
        public UnableToInterruptJobException(string message) : base(message)
        {
        }
    }
}

namespace Quartz.Impl
{
    /// <summary>The 2.x name of the job detail.</summary>
    [Serializable]
    public class JobDetailImpl : JobDetail
    {
    }
}
