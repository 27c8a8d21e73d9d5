// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.Scheduler calls): the registry serves
// Quartz only from 3.x on, whose API differs (async jobs). The scheduler: a thread that fires the
// job store's triggers on time and runs their jobs on the thread pool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Quartz.Spi;

namespace Quartz.Core
{
    /// <summary>
    /// Runs one job firing: makes the job, tells the trigger listeners, executes it (again at
    /// once when it asks to), and reports to the store what the trigger wants next.
    /// </summary>
    public class JobRunShell : IThreadRunnable
    {
        private readonly QuartzScheduler scheduler;
        private readonly TriggerFiredBundle firedBundle;
        private JobExecutionContext jec;

        public JobRunShell(QuartzScheduler scheduler, TriggerFiredBundle bundle)
        {
            this.scheduler = scheduler;
            firedBundle = bundle;
        }

        /// <summary>Makes the job instance (its class needs a public parameterless constructor).</summary>
        public virtual void Initialize()
        {
            IJob job;
            try
            {
                job = (IJob)Activator.CreateInstance(firedBundle.JobDetail.JobType);
            }
            catch (Exception e)
            {
                throw new SchedulerException("Problem instantiating class '" + firedBundle.JobDetail.JobType.FullName + "'", e);
            }
            jec = new JobExecutionContext(scheduler, firedBundle, job);
        }

        public void Run()
        {
            Trigger trigger = jec.Trigger;
            JobDetail jobDetail = jec.JobDetail;
            while (true)
            {
                if (scheduler.NotifyTriggerListenersFired(jec))
                {
                    scheduler.NotifyJobStoreJobComplete(trigger, jobDetail, trigger.ExecutionComplete(jec, null));
                    return;
                }

                JobExecutionException jobExEx = null;
                DateTime start = DateTime.UtcNow;
                scheduler.AddExecuting(jec);
                try
                {
                    jec.JobInstance.Execute(jec);
                }
                catch (JobExecutionException e)
                {
                    jobExEx = e;
                }
                catch (Exception e)
                {
                    jobExEx = new JobExecutionException("Job threw an unhandled exception.", e);
                }
                finally
                {
                    jec.JobRunTime = DateTime.UtcNow - start;
                    scheduler.RemoveExecuting(jec);
                }

                SchedulerInstruction instCode = trigger.ExecutionComplete(jec, jobExEx);
                scheduler.NotifyTriggerListenersComplete(jec, instCode);
                if (instCode == SchedulerInstruction.ReExecuteJob)
                {
                    jec.IncrementRefireCount();
                    continue;
                }
                scheduler.NotifyJobStoreJobComplete(trigger, jobDetail, instCode);
                return;
            }
        }
    }

    /// <summary>
    /// The scheduler behind every IScheduler here. Its thread takes the next trigger from the job
    /// store, waits for its fire time (starting over when the schedule changes meanwhile), fires it
    /// and hands the job to a pool thread.
    /// </summary>
    public class QuartzScheduler : IScheduler, ISchedulerSignaler
    {
        private static readonly TimeSpan IdleWaitTime = TimeSpan.FromSeconds(30);

        private readonly string name;
        private readonly string instanceId;
        private readonly IThreadPool threadPool;
        private readonly IJobStore jobStore;
        private readonly SchedulingContext ctxt = new SchedulingContext();
        private readonly List<ITriggerListener> triggerListeners = new List<ITriggerListener>();
        private readonly List<JobExecutionContext> executing = new List<JobExecutionContext>();
        private readonly object sigLock = new object();
        private readonly Thread schedThread;
        private bool paused = true;
        private bool halted;
        private bool signaled;
        private bool started;
        private bool shutdown;

        public QuartzScheduler(string name, string instanceId, IThreadPool threadPool, IJobStore jobStore)
        {
            this.name = name;
            this.instanceId = instanceId;
            this.threadPool = threadPool;
            this.jobStore = jobStore;
            ctxt.InstanceId = instanceId;
            jobStore.Initialize(new Simpl.SimpleTypeLoadHelper(), this);
            schedThread = new Thread(SchedulerLoop);
            schedThread.Name = name + "_QuartzSchedulerThread";
            schedThread.IsBackground = true;
            schedThread.Start();
        }

        public string SchedulerName
        {
            get { return name; }
        }

        public string SchedulerInstanceId
        {
            get { return instanceId; }
        }

        #region scheduler thread

        private void SchedulerLoop()
        {
            while (true)
            {
                lock (sigLock)
                {
                    while (paused && !halted)
                    {
                        Monitor.Wait(sigLock, 1000);
                    }
                    if (halted)
                    {
                        return;
                    }
                    signaled = false;
                }

                if (threadPool.BlockForAvailableThreads() < 1)
                {
                    continue;
                }
                lock (sigLock)
                {
                    if (halted)
                    {
                        return;
                    }
                }

                Trigger trigger;
                try
                {
                    trigger = jobStore.AcquireNextTrigger(ctxt, DateTime.UtcNow + IdleWaitTime);
                }
                catch (Exception)
                {
                    WaitForSignal(TimeSpan.FromSeconds(1));
                    continue;
                }

                if (trigger == null)
                {
                    WaitForSignal(IdleWaitTime);
                    continue;
                }

                if (!WaitUntil(trigger.GetNextFireTimeUtc().Value))
                {
                    // The schedule changed (or the scheduler paused): take the next trigger again.
                    jobStore.ReleaseAcquiredTrigger(ctxt, trigger);
                    continue;
                }

                TriggerFiredBundle bundle;
                try
                {
                    bundle = jobStore.TriggerFired(ctxt, trigger);
                }
                catch (Exception)
                {
                    jobStore.ReleaseAcquiredTrigger(ctxt, trigger);
                    continue;
                }
                if (bundle == null)
                {
                    jobStore.ReleaseAcquiredTrigger(ctxt, trigger);
                    continue;
                }

                JobRunShell shell = new JobRunShell(this, bundle);
                try
                {
                    shell.Initialize();
                }
                catch (SchedulerException)
                {
                    jobStore.TriggeredJobComplete(ctxt, trigger, bundle.JobDetail, SchedulerInstruction.SetAllJobTriggersError);
                    continue;
                }
                if (!threadPool.RunInThread(shell))
                {
                    jobStore.TriggeredJobComplete(ctxt, trigger, bundle.JobDetail, SchedulerInstruction.SetAllJobTriggersError);
                }
            }
        }

        /// <summary>Waits for the fire time; false when the schedule changed or the scheduler stopped first.</summary>
        private bool WaitUntil(DateTime fireTimeUtc)
        {
            lock (sigLock)
            {
                while (true)
                {
                    if (halted || paused || signaled)
                    {
                        return false;
                    }
                    TimeSpan left = fireTimeUtc - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return true;
                    }
                    Monitor.Wait(sigLock, left > IdleWaitTime ? IdleWaitTime : left);
                }
            }
        }

        private void WaitForSignal(TimeSpan timeout)
        {
            lock (sigLock)
            {
                if (!signaled && !halted)
                {
                    Monitor.Wait(sigLock, timeout);
                }
            }
        }

        public void SignalSchedulingChange(DateTime? candidateNewNextFireTimeUtc)
        {
            lock (sigLock)
            {
                signaled = true;
                Monitor.PulseAll(sigLock);
            }
        }

        public void NotifyTriggerListenersMisfired(Trigger trigger)
        {
            foreach (ITriggerListener l in Listeners())
            {
                l.TriggerMisfired(trigger);
            }
        }

        public void NotifySchedulerListenersFinalized(Trigger trigger)
        {
        }

        /// <summary>Tells the listeners the trigger fired; true when one of them vetoes the run.</summary>
        internal bool NotifyTriggerListenersFired(JobExecutionContext jec)
        {
            bool vetoed = false;
            foreach (ITriggerListener l in Listeners())
            {
                l.TriggerFired(jec.Trigger, jec);
                vetoed |= l.VetoJobExecution(jec.Trigger, jec);
            }
            return vetoed;
        }

        internal void NotifyTriggerListenersComplete(JobExecutionContext jec, SchedulerInstruction instCode)
        {
            foreach (ITriggerListener l in Listeners())
            {
                l.TriggerComplete(jec.Trigger, jec, instCode);
            }
        }

        internal void NotifyJobStoreJobComplete(Trigger trigger, JobDetail jobDetail, SchedulerInstruction instCode)
        {
            jobStore.TriggeredJobComplete(ctxt, trigger, jobDetail, instCode);
        }

        private ITriggerListener[] Listeners()
        {
            lock (triggerListeners)
            {
                return triggerListeners.ToArray();
            }
        }

        internal void AddExecuting(JobExecutionContext jec)
        {
            lock (executing)
            {
                executing.Add(jec);
            }
        }

        internal void RemoveExecuting(JobExecutionContext jec)
        {
            lock (executing)
            {
                executing.Remove(jec);
                Monitor.PulseAll(executing);
            }
        }

        #endregion

        #region life cycle

        public void Start()
        {
            if (shutdown)
            {
                throw new SchedulerException("The Scheduler cannot be restarted after Shutdown() has been called.");
            }
            if (!started)
            {
                jobStore.SchedulerStarted();
                started = true;
            }
            lock (sigLock)
            {
                paused = false;
                Monitor.PulseAll(sigLock);
            }
        }

        public void StartDelayed(TimeSpan delay)
        {
            if (shutdown)
            {
                throw new SchedulerException("The Scheduler cannot be restarted after Shutdown() has been called.");
            }
            Thread t = new Thread(() =>
            {
                Thread.Sleep(delay);
                if (!shutdown)
                {
                    Start();
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        public bool IsStarted
        {
            get { return started; }
        }

        public void Standby()
        {
            lock (sigLock)
            {
                paused = true;
                Monitor.PulseAll(sigLock);
            }
        }

        public bool InStandbyMode
        {
            get { return paused; }
        }

        public void Shutdown()
        {
            Shutdown(false);
        }

        /// <summary>Stops firing triggers; with waitForJobsToComplete, returns once the running jobs ended.</summary>
        public void Shutdown(bool waitForJobsToComplete)
        {
            lock (sigLock)
            {
                if (shutdown)
                {
                    return;
                }
                shutdown = true;
                paused = true;
                halted = true;
                Monitor.PulseAll(sigLock);
            }
            // Wakes the scheduler thread should it wait for a free worker.
            threadPool.Shutdown(false);
            if (Thread.CurrentThread != schedThread)
            {
                schedThread.Join();
            }
            if (waitForJobsToComplete)
            {
                threadPool.Shutdown(true);
            }
            if (waitForJobsToComplete)
            {
                lock (executing)
                {
                    while (executing.Count > 0)
                    {
                        Monitor.Wait(executing, 500);
                    }
                }
            }
            jobStore.Shutdown();
            Impl.SchedulerRepository.Instance.Remove(name);
        }

        public bool IsShutdown
        {
            get { return shutdown; }
        }

        #endregion

        #region scheduling (1.x)

        private ICalendar CalendarOf(Trigger trigger)
        {
            if (trigger.CalendarName == null)
            {
                return null;
            }
            ICalendar cal = jobStore.RetrieveCalendar(ctxt, trigger.CalendarName);
            if (cal == null)
            {
                throw new SchedulerException("Calendar not found: " + trigger.CalendarName);
            }
            return cal;
        }

        private DateTime FirstFireTime(Trigger trigger)
        {
            trigger.Validate();
            DateTime? ft = trigger.ComputeFirstFireTimeUtc(CalendarOf(trigger));
            if (!ft.HasValue)
            {
                throw new SchedulerException("Based on configured schedule, the given trigger will never fire.");
            }
            return ft.Value;
        }

        private void ValidateState()
        {
            if (shutdown)
            {
                throw new SchedulerException("The Scheduler has been shutdown.");
            }
        }

        public DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger)
        {
            ValidateState();
            jobDetail.Validate();
            if (trigger.JobName == null)
            {
                trigger.JobName = jobDetail.Name;
                trigger.JobGroup = jobDetail.Group;
            }
            else if (trigger.FullJobName != jobDetail.FullName)
            {
                throw new SchedulerException("Trigger does not reference given job!");
            }
            DateTime ft = FirstFireTime(trigger);
            jobStore.StoreJobAndTrigger(ctxt, jobDetail, trigger);
            SignalSchedulingChange(ft);
            return ft;
        }

        public DateTime ScheduleJob(Trigger trigger)
        {
            ValidateState();
            DateTime ft = FirstFireTime(trigger);
            jobStore.StoreTrigger(ctxt, trigger, false);
            SignalSchedulingChange(ft);
            return ft;
        }

        public bool UnscheduleJob(string triggerName, string groupName)
        {
            ValidateState();
            bool removed = jobStore.RemoveTrigger(ctxt, triggerName, groupName);
            SignalSchedulingChange(null);
            return removed;
        }

        public DateTime? RescheduleJob(string triggerName, string groupName, Trigger newTrigger)
        {
            ValidateState();
            Trigger old = jobStore.RetrieveTrigger(ctxt, triggerName, groupName);
            if (old == null)
            {
                return null;
            }
            newTrigger.JobName = old.JobName;
            newTrigger.JobGroup = old.JobGroup;
            DateTime ft = FirstFireTime(newTrigger);
            if (!jobStore.ReplaceTrigger(ctxt, triggerName, groupName, newTrigger))
            {
                return null;
            }
            SignalSchedulingChange(ft);
            return ft;
        }

        public void AddJob(JobDetail jobDetail, bool replace)
        {
            ValidateState();
            if (!jobDetail.Durable && !replace)
            {
                throw new SchedulerException("Jobs added with no trigger must be durable.");
            }
            jobDetail.Validate();
            jobStore.StoreJob(ctxt, jobDetail, replace);
        }

        public bool DeleteJob(string jobName, string groupName)
        {
            ValidateState();
            bool result = false;
            foreach (Trigger t in jobStore.GetTriggersForJob(ctxt, jobName, groupName))
            {
                result |= jobStore.RemoveTrigger(ctxt, t.Name, t.Group);
            }
            result = jobStore.RemoveJob(ctxt, jobName, groupName) || result;
            SignalSchedulingChange(null);
            return result;
        }

        public void TriggerJob(string jobName, string groupName)
        {
            TriggerJob(jobName, groupName, null);
        }

        public void TriggerJob(string jobName, string groupName, JobDataMap data)
        {
            FireNow(jobName, groupName, data, false);
        }

        public void TriggerJobWithVolatileTrigger(string jobName, string groupName)
        {
            TriggerJobWithVolatileTrigger(jobName, groupName, null);
        }

        public void TriggerJobWithVolatileTrigger(string jobName, string groupName, JobDataMap data)
        {
            FireNow(jobName, groupName, data, true);
        }

        /// <summary>Stores a one-shot trigger for the stored job that fires now.</summary>
        private void FireNow(string jobName, string groupName, JobDataMap data, bool isVolatile)
        {
            ValidateState();
            SimpleTrigger trigger = new SimpleTrigger("MT_" + Guid.NewGuid().ToString("N"), "MANUAL_TRIGGER",
                jobName, groupName, DateTime.UtcNow, null, 0, TimeSpan.Zero);
            trigger.Volatile = isVolatile;
            if (data != null)
            {
                trigger.JobDataMap = data;
            }
            trigger.ComputeFirstFireTimeUtc(null);
            jobStore.StoreTrigger(ctxt, trigger, false);
            SignalSchedulingChange(trigger.GetNextFireTimeUtc());
        }

        public void AddCalendar(string calName, ICalendar calendar, bool replace, bool updateTriggers)
        {
            ValidateState();
            jobStore.StoreCalendar(ctxt, calName, calendar, replace, updateTriggers);
            SignalSchedulingChange(null);
        }

        public void PauseJob(string jobName, string groupName)
        {
            jobStore.PauseJob(ctxt, jobName, groupName);
            SignalSchedulingChange(null);
        }

        public void PauseJobGroup(string groupName)
        {
            jobStore.PauseJobGroup(ctxt, groupName);
            SignalSchedulingChange(null);
        }

        public void PauseTrigger(string triggerName, string groupName)
        {
            jobStore.PauseTrigger(ctxt, triggerName, groupName);
            SignalSchedulingChange(null);
        }

        public void PauseTriggerGroup(string groupName)
        {
            jobStore.PauseTriggerGroup(ctxt, groupName);
            SignalSchedulingChange(null);
        }

        public void ResumeJob(string jobName, string groupName)
        {
            jobStore.ResumeJob(ctxt, jobName, groupName);
            SignalSchedulingChange(null);
        }

        public void ResumeJobGroup(string groupName)
        {
            jobStore.ResumeJobGroup(ctxt, groupName);
            SignalSchedulingChange(null);
        }

        public void ResumeTrigger(string triggerName, string groupName)
        {
            jobStore.ResumeTrigger(ctxt, triggerName, groupName);
            SignalSchedulingChange(null);
        }

        public void ResumeTriggerGroup(string groupName)
        {
            jobStore.ResumeTriggerGroup(ctxt, groupName);
            SignalSchedulingChange(null);
        }

        public void PauseAll()
        {
            jobStore.PauseAll(ctxt);
            SignalSchedulingChange(null);
        }

        public void ResumeAll()
        {
            jobStore.ResumeAll(ctxt);
            SignalSchedulingChange(null);
        }

        public bool IsJobGroupPaused(string groupName)
        {
            return jobStore.IsJobGroupPaused(ctxt, groupName);
        }

        public bool IsTriggerGroupPaused(string groupName)
        {
            return jobStore.IsTriggerGroupPaused(ctxt, groupName);
        }

        public string[] JobGroupNames
        {
            get { return jobStore.GetJobGroupNames(ctxt); }
        }

        public string[] TriggerGroupNames
        {
            get { return jobStore.GetTriggerGroupNames(ctxt); }
        }

        public string[] GetJobNames(string groupName)
        {
            return jobStore.GetJobNames(ctxt, groupName);
        }

        public string[] GetTriggerNames(string groupName)
        {
            return jobStore.GetTriggerNames(ctxt, groupName);
        }

        public Trigger[] GetTriggersOfJob(string jobName, string groupName)
        {
            return jobStore.GetTriggersForJob(ctxt, jobName, groupName);
        }

        public JobDetail GetJobDetail(string jobName, string jobGroup)
        {
            return jobStore.RetrieveJob(ctxt, jobName, jobGroup);
        }

        public Trigger GetTrigger(string triggerName, string triggerGroup)
        {
            return jobStore.RetrieveTrigger(ctxt, triggerName, triggerGroup);
        }

        public TriggerState GetTriggerState(string triggerName, string triggerGroup)
        {
            return jobStore.GetTriggerState(ctxt, triggerName, triggerGroup);
        }

        public IList GetCurrentlyExecutingJobs()
        {
            lock (executing)
            {
                return new ArrayList(executing);
            }
        }

        public bool Interrupt(string jobName, string groupName)
        {
            bool interrupted = false;
            foreach (JobExecutionContext jec in GetCurrentlyExecutingJobs())
            {
                if (jec.JobDetail.Name == jobName && jec.JobDetail.Group == (groupName ?? Trigger.DefaultGroup))
                {
                    IInterruptableJob job = jec.JobInstance as IInterruptableJob;
                    if (job == null)
                    {
                        throw new UnableToInterruptJobException("Job '" + jec.JobDetail.FullName + "' can not be interrupted, since it does not implement " + typeof(IInterruptableJob).FullName);
                    }
                    job.Interrupt();
                    interrupted = true;
                }
            }
            return interrupted;
        }

        public void AddGlobalTriggerListener(ITriggerListener triggerListener)
        {
            lock (triggerListeners)
            {
                triggerListeners.Add(triggerListener);
            }
        }

        public bool RemoveTriggerListener(string listenerName)
        {
            lock (triggerListeners)
            {
                return triggerListeners.RemoveAll(l => l.Name == listenerName) > 0;
            }
        }

        #endregion

        #region scheduling (2.x)

        private static Trigger AsTrigger(ITrigger trigger)
        {
            Trigger t = trigger as Trigger;
            if (t == null)
            {
                throw new SchedulerException("Trigger type " + trigger.GetType().FullName + " is not supported by this scheduler.");
            }
            return t;
        }

        private static JobDetail AsJobDetail(IJobDetail jobDetail)
        {
            JobDetail job = jobDetail as JobDetail;
            if (job != null)
            {
                return job;
            }
            job = new JobDetail(jobDetail.Key.Name, jobDetail.Key.Group, jobDetail.JobType);
            job.Description = jobDetail.Description;
            job.Durable = jobDetail.Durable;
            job.RequestsRecovery = jobDetail.RequestsRecovery;
            job.JobDataMap = jobDetail.JobDataMap;
            return job;
        }

        public DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger)
        {
            return Trigger.ToOffset(ScheduleJob(AsJobDetail(jobDetail), AsTrigger(trigger)));
        }

        public bool DeleteJob(JobKey jobKey)
        {
            return DeleteJob(jobKey.Name, jobKey.Group);
        }

        public ITrigger GetTrigger(TriggerKey triggerKey)
        {
            return GetTrigger(triggerKey.Name, triggerKey.Group);
        }

        public DateTimeOffset? RescheduleJob(TriggerKey triggerKey, ITrigger newTrigger)
        {
            return Trigger.ToOffset(RescheduleJob(triggerKey.Name, triggerKey.Group, AsTrigger(newTrigger)));
        }

        #endregion
    }
}

namespace Quartz.Impl
{
    using Quartz.Core;

    /// <summary>The schedulers of this process by name.</summary>
    public class SchedulerRepository
    {
        private static readonly SchedulerRepository instance = new SchedulerRepository();
        private readonly Dictionary<string, IScheduler> schedulers = new Dictionary<string, IScheduler>();

        public static SchedulerRepository Instance
        {
            get { return instance; }
        }

        public void Bind(IScheduler scheduler)
        {
            lock (schedulers)
            {
                if (schedulers.ContainsKey(scheduler.SchedulerName))
                {
                    throw new SchedulerException("Scheduler with name '" + scheduler.SchedulerName + "' already exists.");
                }
                schedulers[scheduler.SchedulerName] = scheduler;
            }
        }

        public bool Remove(string schedName)
        {
            lock (schedulers)
            {
                return schedulers.Remove(schedName);
            }
        }

        public IScheduler Lookup(string schedName)
        {
            lock (schedulers)
            {
                IScheduler s;
                return schedName != null && schedulers.TryGetValue(schedName, out s) ? s : null;
            }
        }

        public ICollection<IScheduler> LookupAll()
        {
            lock (schedulers)
            {
                return schedulers.Values.ToList();
            }
        }
    }

    /// <summary>Makes schedulers from a thread pool and a job store the caller supplies.</summary>
    public class DirectSchedulerFactory
    {
        private static readonly DirectSchedulerFactory instance = new DirectSchedulerFactory();

        protected DirectSchedulerFactory()
        {
        }

        public static DirectSchedulerFactory Instance
        {
            get { return instance; }
        }

        /// <summary>Makes and registers the scheduler, in standby until started.</summary>
        public virtual void CreateScheduler(string schedulerName, string schedulerInstanceId, IThreadPool threadPool, IJobStore jobStore)
        {
            threadPool.Initialize();
            QuartzScheduler scheduler = new QuartzScheduler(schedulerName, schedulerInstanceId, threadPool, jobStore);
            SchedulerRepository.Instance.Bind(scheduler);
        }

        /// <summary>The registered scheduler of that name, or null.</summary>
        public virtual IScheduler GetScheduler(string schedName)
        {
            return SchedulerRepository.Instance.Lookup(schedName);
        }
    }

    /// <summary>
    /// Makes a scheduler from quartz.* properties: quartz.scheduler.instanceName and instanceId,
    /// quartz.threadPool.threadCount and threadPriority, quartz.jobStore.misfireThreshold (ms).
    /// Jobs and triggers are kept in memory (RAMJobStore) whatever quartz.jobStore.type names: no
    /// ADO job store is carried here.
    /// </summary>
    public class StdSchedulerFactory : ISchedulerFactory
    {
        public const string PropertySchedulerInstanceName = "quartz.scheduler.instanceName";
        public const string PropertySchedulerInstanceId = "quartz.scheduler.instanceId";
        public const string PropertyThreadPoolThreadCount = "quartz.threadPool.threadCount";
        public const string PropertyThreadPoolThreadPriority = "quartz.threadPool.threadPriority";
        public const string PropertyJobStoreMisfireThreshold = "quartz.jobStore.misfireThreshold";

        private System.Collections.Specialized.NameValueCollection properties = new System.Collections.Specialized.NameValueCollection();

        public StdSchedulerFactory(System.Collections.Specialized.NameValueCollection props)
        {
            Initialize(props);
        }

        public void Initialize(System.Collections.Specialized.NameValueCollection props)
        {
            properties = new System.Collections.Specialized.NameValueCollection(props);
        }

        public ICollection<IScheduler> AllSchedulers
        {
            get { return SchedulerRepository.Instance.LookupAll(); }
        }

        /// <summary>The scheduler named by the properties; made (in standby) on first use.</summary>
        public IScheduler GetScheduler()
        {
            string schedName = properties[PropertySchedulerInstanceName] ?? "QuartzScheduler";
            lock (SchedulerRepository.Instance)
            {
                IScheduler sched = SchedulerRepository.Instance.Lookup(schedName);
                if (sched != null && !sched.IsShutdown)
                {
                    return sched;
                }
                string instanceId = properties[PropertySchedulerInstanceId] ?? "NON_CLUSTERED";
                if (instanceId == "AUTO")
                {
                    instanceId = Environment.MachineName + DateTime.UtcNow.Ticks;
                }
                Simpl.SimpleThreadPool pool = new Simpl.SimpleThreadPool(
                    int.Parse(properties[PropertyThreadPoolThreadCount] ?? "10", System.Globalization.CultureInfo.InvariantCulture),
                    (ThreadPriority)Enum.Parse(typeof(ThreadPriority), properties[PropertyThreadPoolThreadPriority] ?? "Normal", true));
                pool.Initialize();
                Simpl.RAMJobStore store = new Simpl.RAMJobStore();
                if (properties[PropertyJobStoreMisfireThreshold] != null)
                {
                    store.MisfireThreshold = TimeSpan.FromMilliseconds(double.Parse(properties[PropertyJobStoreMisfireThreshold], System.Globalization.CultureInfo.InvariantCulture));
                }
                sched = new QuartzScheduler(schedName, instanceId, pool, store);
                SchedulerRepository.Instance.Bind(sched);
                return sched;
            }
        }

        public IScheduler GetScheduler(string schedName)
        {
            return SchedulerRepository.Instance.Lookup(schedName);
        }
    }
}
