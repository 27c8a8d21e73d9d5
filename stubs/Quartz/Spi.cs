// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. The service interfaces between the
// scheduler, its job store and its thread pool.
using System;

namespace Quartz.Spi
{
    /// <summary>The settable side of a trigger, filled by the builders.</summary>
    public interface IMutableTrigger : ITrigger
    {
        new TriggerKey Key { get; set; }
        new JobKey JobKey { get; set; }
        new string Description { get; set; }
        new string CalendarName { get; set; }
        new JobDataMap JobDataMap { get; set; }
        new int Priority { get; set; }
        new DateTimeOffset StartTimeUtc { get; set; }
        new DateTimeOffset? EndTimeUtc { get; set; }
        new int MisfireInstruction { get; set; }
    }

    /// <summary>The side of a trigger the scheduler and its store work with.</summary>
    public interface IOperableTrigger : IMutableTrigger
    {
        void Triggered(ICalendar calendar);
        DateTimeOffset? ComputeFirstFireTimeUtc(ICalendar calendar);
        SchedulerInstruction ExecutionComplete(IJobExecutionContext context, JobExecutionException result);
        void UpdateAfterMisfire(ICalendar calendar);
        void UpdateWithNewCalendar(ICalendar calendar, TimeSpan misfireThreshold);
        void Validate();
        string FireInstanceId { get; set; }
        void SetNextFireTimeUtc(DateTimeOffset? value);
        void SetPreviousFireTimeUtc(DateTimeOffset? value);
    }

    /// <summary>Finds job classes by name.</summary>
    public interface ITypeLoadHelper
    {
        void Initialize();
        Type LoadType(string name);
    }

    /// <summary>How the job store tells the scheduler about changes it made on its own.</summary>
    public interface ISchedulerSignaler
    {
        void NotifyTriggerListenersMisfired(Trigger trigger);
        void NotifySchedulerListenersFinalized(Trigger trigger);
        void SignalSchedulingChange(DateTime? candidateNewNextFireTimeUtc);
    }

    /// <summary>The worker threads jobs run on.</summary>
    public interface IThreadPool
    {
        /// <summary>Blocks until a worker takes the runnable; false when it could not be run.</summary>
        bool RunInThread(IThreadRunnable runnable);

        /// <summary>Blocks until at least one worker is free and returns how many are.</summary>
        int BlockForAvailableThreads();

        void Initialize();

        void Shutdown(bool waitForJobsToComplete);

        int PoolSize { get; }
    }

    /// <summary>
    /// Where jobs, triggers and calendars are kept (the 1.x contract: names and groups, UTC
    /// DateTime). The store also decides which trigger fires next.
    /// </summary>
    public interface IJobStore
    {
        void Initialize(ITypeLoadHelper loadHelper, ISchedulerSignaler signaler);
        void SchedulerStarted();
        void Shutdown();

        void StoreJobAndTrigger(SchedulingContext ctxt, JobDetail newJob, Trigger newTrigger);
        void StoreJob(SchedulingContext ctxt, JobDetail newJob, bool replaceExisting);
        bool RemoveJob(SchedulingContext ctxt, string jobName, string groupName);
        JobDetail RetrieveJob(SchedulingContext ctxt, string jobName, string groupName);
        void StoreTrigger(SchedulingContext ctxt, Trigger newTrigger, bool replaceExisting);
        bool RemoveTrigger(SchedulingContext ctxt, string triggerName, string groupName);
        bool ReplaceTrigger(SchedulingContext ctxt, string triggerName, string groupName, Trigger newTrigger);
        Trigger RetrieveTrigger(SchedulingContext ctxt, string triggerName, string groupName);
        void StoreCalendar(SchedulingContext ctxt, string name, ICalendar calendar, bool replaceExisting, bool updateTriggers);
        ICalendar RetrieveCalendar(SchedulingContext ctxt, string calName);

        string[] GetJobNames(SchedulingContext ctxt, string groupName);
        string[] GetTriggerNames(SchedulingContext ctxt, string groupName);
        string[] GetJobGroupNames(SchedulingContext ctxt);
        string[] GetTriggerGroupNames(SchedulingContext ctxt);
        Trigger[] GetTriggersForJob(SchedulingContext ctxt, string jobName, string groupName);
        TriggerState GetTriggerState(SchedulingContext ctxt, string triggerName, string triggerGroup);

        void PauseTrigger(SchedulingContext ctxt, string triggerName, string groupName);
        void PauseTriggerGroup(SchedulingContext ctxt, string groupName);
        void PauseJob(SchedulingContext ctxt, string jobName, string groupName);
        void PauseJobGroup(SchedulingContext ctxt, string groupName);
        void ResumeTrigger(SchedulingContext ctxt, string triggerName, string groupName);
        void ResumeTriggerGroup(SchedulingContext ctxt, string groupName);
        void ResumeJob(SchedulingContext ctxt, string jobName, string groupName);
        void ResumeJobGroup(SchedulingContext ctxt, string groupName);
        void PauseAll(SchedulingContext ctxt);
        void ResumeAll(SchedulingContext ctxt);
        bool IsJobGroupPaused(SchedulingContext ctxt, string groupName);
        bool IsTriggerGroupPaused(SchedulingContext ctxt, string groupName);

        /// <summary>The trigger to fire next, no later than the given time; it is acquired until fired or released.</summary>
        Trigger AcquireNextTrigger(SchedulingContext ctxt, DateTime noLaterThan);
        void ReleaseAcquiredTrigger(SchedulingContext ctxt, Trigger trigger);

        /// <summary>Marks the acquired trigger fired and moves it on; null when it may not fire any more.</summary>
        TriggerFiredBundle TriggerFired(SchedulingContext ctxt, Trigger trigger);

        /// <summary>Applies what the trigger asked for once its job ran.</summary>
        void TriggeredJobComplete(SchedulingContext ctxt, Trigger trigger, JobDetail jobDetail, SchedulerInstruction triggerInstCode);
    }

    /// <summary>What the store hands the scheduler for one firing.</summary>
    [Serializable]
    public class TriggerFiredBundle
    {
        private readonly JobDetail job;
        private readonly Trigger trigger;
        private readonly ICalendar cal;
        private readonly bool jobIsRecovering;
        private readonly DateTime? fireTimeUtc;
        private readonly DateTime? scheduledFireTimeUtc;
        private readonly DateTime? prevFireTimeUtc;
        private readonly DateTime? nextFireTimeUtc;

        public TriggerFiredBundle(JobDetail job, Trigger trigger, ICalendar cal, bool jobIsRecovering,
            DateTime? fireTimeUtc, DateTime? scheduledFireTimeUtc, DateTime? prevFireTimeUtc, DateTime? nextFireTimeUtc)
        {
            this.job = job;
            this.trigger = trigger;
            this.cal = cal;
            this.jobIsRecovering = jobIsRecovering;
            this.fireTimeUtc = fireTimeUtc;
            this.scheduledFireTimeUtc = scheduledFireTimeUtc;
            this.prevFireTimeUtc = prevFireTimeUtc;
            this.nextFireTimeUtc = nextFireTimeUtc;
        }

        public JobDetail JobDetail
        {
            get { return job; }
        }

        public Trigger Trigger
        {
            get { return trigger; }
        }

        public ICalendar Calendar
        {
            get { return cal; }
        }

        public bool Recovering
        {
            get { return jobIsRecovering; }
        }

        public DateTime? FireTimeUtc
        {
            get { return fireTimeUtc; }
        }

        public DateTime? ScheduledFireTimeUtc
        {
            get { return scheduledFireTimeUtc; }
        }

        public DateTime? PrevFireTimeUtc
        {
            get { return prevFireTimeUtc; }
        }

        public DateTime? NextFireTimeUtc
        {
            get { return nextFireTimeUtc; }
        }
    }
}

namespace Quartz
{
    /// <summary>Identifies the scheduler a job store call comes from.</summary>
    [Serializable]
    public class SchedulingContext
    {
        public string InstanceId { get; set; }
    }

    /// <summary>
    /// Told by the scheduler about each firing; may veto a run. Global listeners hear every trigger.
    /// </summary>
    public interface ITriggerListener
    {
        string Name { get; }
        void TriggerFired(Trigger trigger, JobExecutionContext context);
        bool VetoJobExecution(Trigger trigger, JobExecutionContext context);
        void TriggerMisfired(Trigger trigger);
        void TriggerComplete(Trigger trigger, JobExecutionContext context, SchedulerInstruction triggerInstructionCode);
    }

    /// <summary>
    /// A thread whose work is its Run method, for classes that extend it.
    /// </summary>
    public abstract class QuartzThread : IThreadRunnable
    {
        private readonly System.Threading.Thread thread;

        protected QuartzThread()
        {
            thread = new System.Threading.Thread(Run);
        }

        public string Name
        {
            get { return thread.Name; }
            set { thread.Name = value; }
        }

        public bool IsBackground
        {
            get { return thread.IsBackground; }
            set { thread.IsBackground = value; }
        }

        public virtual void Run()
        {
        }

        public void Start()
        {
            thread.Start();
        }

        public void Interrupt()
        {
            thread.Interrupt();
        }
    }
}

namespace Quartz.Util
{
    /// <summary>Two values kept together.</summary>
    [Serializable]
    public class Pair
    {
        public object First { get; set; }
        public object Second { get; set; }
    }

    /// <summary>Tells in which unit a configured number for a TimeSpan property is given.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TimeSpanParseRuleAttribute : Attribute
    {
        private readonly TimeSpanParseRule rule;

        public TimeSpanParseRuleAttribute(TimeSpanParseRule rule)
        {
            this.rule = rule;
        }

        public TimeSpanParseRule Rule
        {
            get { return rule; }
        }
    }
}

namespace Quartz.Collection
{
    /// <summary>A collection without repeats (1.x, untyped).</summary>
    public interface ISet : System.Collections.ICollection
    {
        bool Add(object item);
        bool Contains(object item);
        bool Remove(object item);
    }

    [Serializable]
    public class HashSet : ISet
    {
        private readonly System.Collections.Generic.HashSet<object> items = new System.Collections.Generic.HashSet<object>();

        public HashSet()
        {
        }

        public HashSet(System.Collections.ICollection items)
        {
            foreach (object item in items)
            {
                Add(item);
            }
        }

        public bool Add(object item) { return items.Add(item); }
        public bool Contains(object item) { return items.Contains(item); }
        public bool Remove(object item) { return items.Remove(item); }
        public int Count { get { return items.Count; } }
        public object SyncRoot { get { return items; } }
        public bool IsSynchronized { get { return false; } }
        public System.Collections.IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        public void CopyTo(Array array, int index)
        {
            foreach (object item in items)
            {
                array.SetValue(item, index++);
            }
        }
    }

    /// <summary>A typed collection without repeats (2.x).</summary>
    public interface ISet<T> : System.Collections.Generic.ISet<T>
    {
    }

    [Serializable]
    public class HashSet<T> : System.Collections.Generic.HashSet<T>, ISet<T>
    {
        public HashSet()
        {
        }

        public HashSet(System.Collections.Generic.IEnumerable<T> collection) : base(collection)
        {
        }

        protected HashSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace Quartz.Util
{
    /// <summary>Sets an object's properties by name.</summary>
    public static class ObjectUtils
    {
        /// <summary>
        /// Sets each named property (the name's first letter in either case) to the value at the
        /// same index, converted to the property's type.
        /// </summary>
        public static void SetObjectProperties(object obj, string[] propertyNames, object[] propertyValues)
        {
            for (int i = 0; i < propertyNames.Length; i++)
            {
                string name = propertyNames[i];
                System.Reflection.PropertyInfo prop = obj.GetType().GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1))
                    ?? obj.GetType().GetProperty(name);
                if (prop == null || !prop.CanWrite)
                {
                    throw new MemberAccessException("No writable property '" + name + "' on " + obj.GetType().FullName);
                }
                object value = propertyValues[i];
                if (value != null && !prop.PropertyType.IsInstanceOfType(value))
                {
                    Type target = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    value = target.IsEnum
                        ? Enum.Parse(target, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))
                        : Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                }
                prop.SetValue(obj, value, null);
            }
        }
    }
}
