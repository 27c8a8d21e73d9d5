/*
 * Wraps a named Quartz.NET scheduler and exposes its job, trigger, group and lifecycle operations,
 * mostly as direct delegations that unwrap or wrap the project's JobDetail, Trigger and JobDataMap
 * types. The constructor builds a private map of weakly referenced global objects, adds the DAL
 * and logger to it, and then looks up or creates the Quartz scheduler. That scheduler runs on a
 * single thread pool held in a static field and on a job store taken from the DAL. A global
 * trigger listener then puts the map into each firing job's merged data map under "GlobalObjects".
 * Job parameters travel inside each job's data map under "JobParameters".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Quartz;
using Quartz.Impl;
using Quartz.Simpl;
using Quartz.Util;
using Quartz.Spi;
using FENROBEX.Logger;
using FENROBEX.DAL;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.DAL.Database;
using IScheduler = Quartz.IScheduler;

namespace FENROBEX.Scheduler
{
  public class Scheduler
  {
    #region Private Fields
    /// <summary>
    /// Size of the shared pool, so it bounds how many jobs can run at once across all Scheduler
    /// instances in the process.
    /// </summary>
    private const int DEFAULT_NUMBER_OF_THREADS = 10;
    /// <summary>
    /// Created once, lazily in InitScheduler under _GlobalThreadPoolLock, and handed to every
    /// Quartz scheduler this class creates.
    /// </summary>
    private static SimpleThreadPool _GlobalThreadPool;
    private string _SchedulerName;
    private IScheduler _Scheduler;
    private readonly SolsaVelLog _Logger;
    private readonly IDAL _DAL;
    /// <summary>
    /// Per-instance copy of the caller's map plus "DAL" and "Logger" entries; the WeakReference
    /// values do not keep those objects alive.
    /// </summary>
    private Dictionary<string, WeakReference> _GlobalObjects;
    private GlobalObjectsAdder_TriggerListener _GlobalObjectsAdder;
    #endregion

    public Scheduler(string prmName, SolsaVelLog Logger, 
      IDAL prmDAL, Dictionary<string, WeakReference> prmGlobalObjects)
    {
      _SchedulerName = prmName;
      _Logger = Logger;
      _DAL = prmDAL;
      // A new dictionary, so the "DAL" and "Logger" entries added below never change the caller's
      // map.
      _GlobalObjects = new Dictionary<string, WeakReference>();

      //Copy objects
      if (prmGlobalObjects != null && prmGlobalObjects.Count > 0)
      {
        foreach (KeyValuePair<string, WeakReference> wr in prmGlobalObjects)
        {
          _GlobalObjects.Add(wr.Key, wr.Value);
        }
      }

      // Indexer assignment rather than Add, so a caller entry already named "DAL" or "Logger" is
      // replaced instead of throwing.
      _GlobalObjects["DAL"] = new WeakReference(_DAL);
      _GlobalObjects["Logger"] = new WeakReference(Logger);

      InitScheduler();
    }

    private static object _GlobalThreadPoolLock = new Object();

    /// <summary>
    /// Called by the constructor and by Start after a shutdown: ensures the process-wide pool
    /// exists, names the DAL's job store after this scheduler, gets or creates the named Quartz
    /// scheduler, and registers the global-objects listener on it.
    /// </summary>
    private void InitScheduler()
    {
      DirectSchedulerFactory schedulerFactory = DirectSchedulerFactory.Instance;

      // The lock makes the null check and the creation one step, so concurrent constructors build
      // at most one pool.
      lock (_GlobalThreadPoolLock)
      {
        if (_GlobalThreadPool == null)
        {
          _GlobalThreadPool = new SimpleThreadPool(DEFAULT_NUMBER_OF_THREADS, ThreadPriority.BelowNormal);
          _GlobalThreadPool.Initialize();

        }
      }

      // The store is cast to SchedulerJobStore, so a DAL returning any other IJobStore fails here
      // with InvalidCastException; its instance ID and instance name are both set to the scheduler
      // name.
      IJobStore jobStore = _DAL.Scheduler.GetJobStore();
      ((SchedulerJobStore)jobStore).InstanceID = _SchedulerName;
      ((SchedulerJobStore)jobStore).InstanceName = _SchedulerName;

      try
      {
        // The factory is asked for an existing scheduler of this name first; when it returns null
        // or throws, a new one is created with the shared pool and this job store and then fetched
        // back by name.
        _Scheduler = schedulerFactory.GetScheduler(_SchedulerName);
        if (_Scheduler == null)
        {
          schedulerFactory.CreateScheduler(_SchedulerName, _SchedulerName, _GlobalThreadPool, jobStore);
          _Scheduler = schedulerFactory.GetScheduler(_SchedulerName);
        }
      }
      catch
      {
        schedulerFactory.CreateScheduler(_SchedulerName, _SchedulerName, _GlobalThreadPool, jobStore);
        _Scheduler = schedulerFactory.GetScheduler(_SchedulerName);
      }

      // A new listener is created and added on every call, including the one Start makes after a
      // shutdown.
      _GlobalObjectsAdder = new GlobalObjectsAdder_TriggerListener(this);
      _Scheduler.AddGlobalTriggerListener(_GlobalObjectsAdder);
    }

    /// <summary>
    /// Trigger listener that puts the owning Scheduler's global-object map into each firing job's
    /// merged data map; it never vetoes a job and does nothing on misfire or completion.
    /// </summary>
    public class GlobalObjectsAdder_TriggerListener : ITriggerListener
    {
      FENROBEX.Server.Common.WeakReference<Scheduler> _Scheduler;

      public GlobalObjectsAdder_TriggerListener(Scheduler Scheduler)
      {
        _Scheduler = (FENROBEX.Server.Common.WeakReference<Scheduler>)Scheduler;
      }

      #region ITriggerListener Members

      /// <summary>
      /// Shutdown() removes the listener by this exact string, so the two must stay equal.
      /// </summary>
      public string Name
      {
        get { return "GlobalObjectsAdder_TriggerListener"; }
      }

      public void TriggerFired(Quartz.Trigger trigger, Quartz.JobExecutionContext context)
      {
        // When IsAlive is false nothing is put, and the job gets no "GlobalObjects" entry from
        // this listener.
        if (_Scheduler.IsAlive)
          context.MergedJobDataMap.Put("GlobalObjects", _Scheduler.Target._GlobalObjects);
      }

      public bool VetoJobExecution(Quartz.Trigger trigger, Quartz.JobExecutionContext context)
      {
        // Returning false lets every fired job go on to run.
        return false;
      }

      public void TriggerMisfired(Quartz.Trigger trigger)
      {
      }

      public void TriggerComplete(Quartz.Trigger trigger, Quartz.JobExecutionContext context, Quartz.SchedulerInstruction triggerInstructionCode)
      {
      }

      #endregion
    }

    public bool IsJobGroupPaused(string prmGroupName)
    {
      return _Scheduler.IsJobGroupPaused(prmGroupName);
    }

    public bool IsTriggerGroupPaused(string prmGroupName)
    {
      return _Scheduler.IsTriggerGroupPaused(prmGroupName);
    }

    public bool InStandbyMode
    {
      get
      {
        return _Scheduler.InStandbyMode;
      }
    }

    public bool IsShutdown
    {
      get { return _Scheduler.IsShutdown; }
    }

    public string[] JobGroupNames
    {
      get { return _Scheduler.JobGroupNames; }
    }

    public string[] TriggerGroupNames
    {
      get { return _Scheduler.TriggerGroupNames; }
    }

    public void Start()
    {
      // A shut-down scheduler cannot be restarted, so a fresh one is built and registered with the
      // factory instead, and then started.
      if (_Scheduler.IsShutdown)
      {
        InitScheduler();
        _Scheduler.Start();
      }
      else
      {
        _Scheduler.Start();
      }
    }

    public void StartDelayed(TimeSpan prmDelay)
    {
      _Scheduler.StartDelayed(prmDelay);
    }

    public bool IsStarted
    {
      get { return _Scheduler.IsStarted; }
    }

    public void Standby()
    {
      _Scheduler.Standby();
    }

    /// <summary>
    /// Removes the listener after shutting down; the overload below shuts down without removing it.
    /// </summary>
    public void Shutdown()
    {
      _Scheduler.Shutdown();
      _Scheduler.RemoveTriggerListener("GlobalObjectsAdder_TriggerListener");
    }

    public void Shutdown(bool prmWaitForJobsToComplete)
    {
      _Scheduler.Shutdown(prmWaitForJobsToComplete);
    }

    public DateTime ScheduleJob(JobDetail prmJobDetail, Trigger prmTrigger)
    {
      // Stored under "JobParameters", the key that the JobExecutionContext constructor and
      // GetJobDetail read back; AddJob does the same.
      prmJobDetail.InnerObject.JobDataMap.Add("JobParameters", prmJobDetail.JobParameters);
      return _Scheduler.ScheduleJob(prmJobDetail.InnerObject, prmTrigger.InnerObject);
    }

    /// <summary>
    /// The trigger must name a job that is already stored, for example one added with AddJob; no
    /// parameters are attached here.
    /// </summary>
    public DateTime ScheduleJob(Trigger prmTrigger)
    {
      return _Scheduler.ScheduleJob(prmTrigger.InnerObject);
    }

    public bool UnscheduleJob(string prmTriggerName, string prmGroupName)
    {
      return _Scheduler.UnscheduleJob(prmTriggerName, prmGroupName);
    }

    public DateTime? RescheduleJob(string prmTriggerName, string prmGroupName, Trigger prmNewTrigger)
    {
      return _Scheduler.RescheduleJob(prmTriggerName, prmGroupName, prmNewTrigger.InnerObject);
    }

    public void AddJob(JobDetail prmJobDetail, bool prmReplace)
    {
      prmJobDetail.InnerObject.JobDataMap.Add("JobParameters", prmJobDetail.JobParameters);
      _Scheduler.AddJob(prmJobDetail.InnerObject, prmReplace);
    }

    public bool DeleteJob(string prmJobName, string prmGroupName)
    {
      return _Scheduler.DeleteJob(prmJobName, prmGroupName);
    }

    public void TriggerJob(string prmJobName, string prmGroupName)
    {
      _Scheduler.TriggerJob(prmJobName, prmGroupName);
    }

    public void TriggerJobWithVolatileTrigger(string prmJobName, string prmGroupName)
    {
      _Scheduler.TriggerJobWithVolatileTrigger(prmJobName, prmGroupName);
    }

    /// <summary>
    /// prmData is unwrapped to its inner Quartz map, so a null prmData throws
    /// NullReferenceException here.
    /// </summary>
    public void TriggerJob(string prmJobName, string prmGroupName, JobDataMap prmData)
    {
      _Scheduler.TriggerJob(prmJobName, prmGroupName, prmData.InnerObject);
    }

    public void TriggerJobWithVolatileTrigger(string prmJobName, string prmGroupName, JobDataMap prmData)
    {
      _Scheduler.TriggerJobWithVolatileTrigger(prmJobName, prmGroupName, prmData.InnerObject);
    }

    public void PauseJob(string prmJobName, string prmGroupName)
    {
      _Scheduler.PauseJob(prmJobName, prmGroupName);
    }

    public void PauseJobGroup(string prmGroupName)
    {
      _Scheduler.PauseJobGroup(prmGroupName);
    }

    public void PauseTrigger(string prmTriggerName, string prmGroupName)
    {
      _Scheduler.PauseTrigger(prmTriggerName, prmGroupName);
    }

    public void PauseTriggerGroup(string prmGroupName)
    {
      _Scheduler.PauseTriggerGroup(prmGroupName);
    }

    public void ResumeJob(string prmJobName, string prmGroupName)
    {
      _Scheduler.ResumeJob(prmJobName, prmGroupName);
    }

    public void ResumeJobGroup(string prmGroupName)
    {
      _Scheduler.ResumeJobGroup(prmGroupName);
    }

    public void ResumeTrigger(string prmTriggerName, string prmGroupName)
    {
      _Scheduler.ResumeTrigger(prmTriggerName, prmGroupName);
    }

    public void ResumeTriggerGroup(string prmGroupName)
    {
      _Scheduler.ResumeTriggerGroup(prmGroupName);
    }

    public void PauseAll()
    {
      _Scheduler.PauseAll();
    }

    public void ResumeAll()
    {
      _Scheduler.ResumeAll();
    }

    public string[] GetJobNames(string prmGroupName)
    {
      return _Scheduler.GetJobNames(prmGroupName);
    }

    /// <summary>
    /// Each running Quartz context is wrapped with this scheduler's global-object map.
    /// </summary>
    public List<JobExecutionContext> GetCurrentlyExecutingJobs()
    {
      List<JobExecutionContext> l = new List<JobExecutionContext>();
      IList list = _Scheduler.GetCurrentlyExecutingJobs();
      JobExecutionContext jobCntx;
      foreach (Quartz.JobExecutionContext context in list)
      {
        jobCntx = new JobExecutionContext(context, _GlobalObjects);
        l.Add(jobCntx);
      }

      return l;
    }

    public Trigger[] GetTriggersOfJob(string prmJobName, string prmGroupName)
    {
      Quartz.Trigger[] trigGroup = _Scheduler.GetTriggersOfJob(prmJobName, prmGroupName);

      // A null result from Quartz stays null, while a job with no triggers gives an empty array.
      if (trigGroup == null)
        return null;

      Trigger[] outTriggers = new Trigger[trigGroup.Length];
      if (trigGroup.Length > 0)
      {
        for (int i = 0; i < trigGroup.Length; i++)
        {
          outTriggers[i] = new Trigger(trigGroup[i]);
        }
      }

      return outTriggers;
    }

    public string[] GetTriggerNames(string prmGroupName)
    {
      return _Scheduler.GetTriggerNames(prmGroupName);
    }

    /// <summary>
    /// Two paths: with no name list, the job is read through the Quartz scheduler and its
    /// parameters are unpacked; with a list, even an empty one, it is read straight from the DAL
    /// job store with RetrieveJob and returned without unpacking JobParameters.
    /// </summary>
    public JobDetail GetJobDetail(string prmJobName, string prmJobGroup, List<string> JobParametersNeedd = null)
    {
      Quartz.JobDetail jobDetail = null;
      JobDetail jd = null;

      if (JobParametersNeedd == null)
      {
        jobDetail = _Scheduler.GetJobDetail(prmJobName, prmJobGroup);
        jd = new JobDetail(jobDetail);

        object jp = null;
        // Moves the parameters from the data map to the typed JobParameters property and removes
        // the key from the wrapper's data map.
        if (jd.JobDataMap.TryGet("JobParameters", out jp))
        {
          jd.JobParameters = (JobParametersBase)jp;
          jd.JobDataMap.InnerObject.Remove("JobParameters");
        }
      }
      else
      {
        jobDetail = ((FENROBEX.DAL.Database.Scheduler)_DAL.Scheduler).GetJobStore().RetrieveJob(prmJobName, prmJobGroup, JobParametersNeedd);
        jd = new JobDetail(jobDetail);
        return jd;
      }

      return jd;
    }

    public JobDetail GetJobBasicDetail(string prmJobName, string prmJobGroup)
    {
      // Reads from the DAL job store with RetrieveBasicJob instead of through the Quartz
      // scheduler; the cast requires the DAL's Scheduler to be the database implementation.
      Quartz.JobDetail jobDetail = ((FENROBEX.DAL.Database.Scheduler)_DAL.Scheduler).GetJobStore().RetrieveBasicJob(prmJobName, prmJobGroup);
      JobDetail jd = new JobDetail(jobDetail);
      return jd;
    }

    public Trigger GetTrigger(string prmTriggerName, string prmTriggerGroup)
    {
      // Wraps whatever Quartz returns, including null when no such trigger exists.
      Quartz.Trigger _trigger = _Scheduler.GetTrigger(prmTriggerName, prmTriggerGroup);
      return new Trigger(_trigger);
    }

    public TriggerState GetTriggerState(string prmTriggerName, string prmTriggerGroup)
    {
      // Converts by enum name: Quartz's Paused becomes the string "Paused" and parses to
      // TriggerState.Paused, so any Quartz state whose name has no member here makes Enum.Parse
      // throw ArgumentException.
      return (TriggerState)Enum.Parse(typeof(TriggerState),
                              _Scheduler.GetTriggerState(prmTriggerName, prmTriggerGroup).ToString());
    }

    public bool Interrupt(string prmJobName, string prmGroupName)
    {
      return _Scheduler.Interrupt(prmJobName, prmGroupName);
    }

    /// <summary>
    /// Gives assembly-internal code the raw Quartz scheduler; after Start rebuilds it, this can
    /// return a different object than before.
    /// </summary>
    internal IScheduler InnerObject 
    { 
      get { return _Scheduler; } 
    }
  }
}
