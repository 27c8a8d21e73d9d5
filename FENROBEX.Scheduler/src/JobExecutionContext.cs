/*
 * Wraps a Quartz job execution context for jobs, forwarding timing, result and refire data to it
 * and carrying the owning scheduler's global-object map. The constructor takes the job's
 * parameters from the merged data map key "JobParameters" and sets them on the wrapped JobDetail.
 * Progress and a stop request are kept as "Progress" and "JobInterrupted" entries in the merged
 * data map, and StopJob sets the flag that JobInterrupted reads.
 */
using System;
using System.Collections.Generic;
using Quartz;
using Quartz.Util;

namespace FENROBEX.Scheduler
{
  public class JobExecutionContext
  {
    /// <summary>
    /// Internal, and built by Scheduler.GetCurrentlyExecutingJobs, which passes its own
    /// global-object map.
    /// </summary>
    internal JobExecutionContext(Quartz.JobExecutionContext Context, Dictionary<string, WeakReference> GlobalObjects) 
    {
      _JobExecutionContext = Context;
      _GlobalObjects = GlobalObjects;
      _JobDetails = new JobDetail(_JobExecutionContext.JobDetail);
      _JobDetails.JobParameters = (FENROBEX.Server.Common.Jobs.JobParametersBase)_JobExecutionContext.MergedJobDataMap.Get("JobParameters");
    }

    Quartz.JobExecutionContext _JobExecutionContext;
    Dictionary<string, WeakReference> _GlobalObjects;
    public Dictionary<string, WeakReference> GlobalObjects { get { return _GlobalObjects; } }

    /// <summary>
    /// Held by this wrapper rather than by Quartz, so each newly built wrapper starts at 0.
    /// </summary>
    int _JobInstanceID; 
    public int JobInstanceID { get { return _JobInstanceID; } set { _JobInstanceID = value; } }
    public Trigger Trigger { get { return new Trigger(_JobExecutionContext.Trigger); } }
    public bool Recovering { get { return _JobExecutionContext.Recovering; } }
    public int RefireCount { get { return _JobExecutionContext.RefireCount; } }
    /// <summary>
    /// Each read builds a new wrapper around the merged Quartz map, which Progress, JobInterrupted
    /// and StopJob all go through.
    /// </summary>
    public JobDataMap MergedJobDataMap { get { return new JobDataMap(_JobExecutionContext.MergedJobDataMap); } }
    JobDetail _JobDetails;
    public JobDetail JobDetail { get { return _JobDetails; } }
    public DateTime? FireTimeUtc { get { return _JobExecutionContext.FireTimeUtc; } }
    public DateTime? ScheduledFireTimeUtc { get { return _JobExecutionContext.ScheduledFireTimeUtc; } }
    public DateTime? PreviousFireTimeUtc { get { return _JobExecutionContext.PreviousFireTimeUtc; } }
    public DateTime? NextFireTimeUtc { get { return _JobExecutionContext.NextFireTimeUtc; } }
    public object Result { get { return _JobExecutionContext.Result; } set { _JobExecutionContext.Result = value; } }
    public double Progress 
    { 
      get 
      {
        double progress;
        // Falls back to 0 when the lookup fails, for example before any progress has been put.
        if (MergedJobDataMap.TryGet<double>("Progress", out progress))
        {
          return progress;
        }

        return 0;
      }
      set { MergedJobDataMap.Put("Progress", value); } 
    }

    public bool JobInterrupted
    {
      get
      {
        bool jobInterrupted;
        // Reads false until StopJob has put the flag.
        if (MergedJobDataMap.TryGet<bool>("JobInterrupted", out jobInterrupted))
        {
          return jobInterrupted;
        }

        return false;
      }
    }

    public void StopJob()
    {
      MergedJobDataMap.Put("JobInterrupted", true);
    }

    public TimeSpan JobRunTime { get { return _JobExecutionContext.JobRunTime; } set { _JobExecutionContext.JobRunTime = value; } }

    public void IncrementRefireCount()
    {
      _JobExecutionContext.IncrementRefireCount();
    }

    public override string ToString()
    {
      return _JobExecutionContext.ToString();
    }

    public void Put(Object key, Object objectValue)
    {
      _JobExecutionContext.Put(key, objectValue);
    }

    public virtual Object Get(Object key)
    {
      return _JobExecutionContext.Get(key);
    }
  }
}
