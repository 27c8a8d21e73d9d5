// Stand-in for Quartz.NET 2.x: the registry serves Quartz only from 3.x on, whose API differs.
// A job store that keeps jobs, triggers and calendars in memory.
using System;
using System.Collections.Generic;
using System.Linq;

using Quartz.Spi;

namespace Quartz.Simpl
{
    /// <summary>
    /// Keeps everything in memory (lost when the process ends). Hands out copies, so a caller's
    /// changes to a job or trigger only count once stored again. A trigger that missed its fire
    /// time by more than MisfireThreshold gets its misfire instruction applied when next acquired.
    /// The triggers of a job that disallows concurrent execution are blocked while it runs.
    /// </summary>
    public class RAMJobStore : IJobStore
    {
        private enum InternalState
        {
            Waiting,
            Acquired,
            Complete,
            Paused,
            Blocked,
            PausedBlocked,
            Error
        }

        private class TriggerWrapper
        {
            public Trigger Trigger;
            public InternalState State = InternalState.Waiting;
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, JobDetail> jobs = new Dictionary<string, JobDetail>();
        private readonly Dictionary<string, TriggerWrapper> triggers = new Dictionary<string, TriggerWrapper>();
        private readonly Dictionary<string, ICalendar> calendars = new Dictionary<string, ICalendar>();
        private readonly HashSet<string> pausedTriggerGroups = new HashSet<string>();
        private readonly HashSet<string> pausedJobGroups = new HashSet<string>();
        private readonly HashSet<string> blockedJobs = new HashSet<string>();
        private ISchedulerSignaler signaler;
        private TimeSpan misfireThreshold = TimeSpan.FromSeconds(5);

        public TimeSpan MisfireThreshold
        {
            get { return misfireThreshold; }
            set
            {
                if (value.TotalMilliseconds < 1)
                {
                    throw new ArgumentException("Misfire threshold must be larger than 0");
                }
                misfireThreshold = value;
            }
        }

        private static string KeyOf(string name, string group)
        {
            return (string.IsNullOrEmpty(group) ? Trigger.DefaultGroup : group) + "." + name;
        }

        public void Initialize(ITypeLoadHelper loadHelper, ISchedulerSignaler signaler)
        {
            this.signaler = signaler;
        }

        public void SchedulerStarted()
        {
        }

        public void Shutdown()
        {
        }

        #region jobs and triggers

        public void StoreJobAndTrigger(SchedulingContext ctxt, JobDetail newJob, Trigger newTrigger)
        {
            lock (sync)
            {
                StoreJob(ctxt, newJob, false);
                StoreTrigger(ctxt, newTrigger, false);
            }
        }

        public void StoreJob(SchedulingContext ctxt, JobDetail newJob, bool replaceExisting)
        {
            lock (sync)
            {
                string key = newJob.FullName;
                if (jobs.ContainsKey(key) && !replaceExisting)
                {
                    throw new ObjectAlreadyExistsException(newJob);
                }
                jobs[key] = (JobDetail)newJob.Clone();
            }
        }

        public bool RemoveJob(SchedulingContext ctxt, string jobName, string groupName)
        {
            lock (sync)
            {
                string key = KeyOf(jobName, groupName);
                bool found = false;
                foreach (TriggerWrapper tw in TriggersOfJob(key).ToList())
                {
                    triggers.Remove(tw.Trigger.FullName);
                    found = true;
                }
                found = jobs.Remove(key) || found;
                return found;
            }
        }

        public JobDetail RetrieveJob(SchedulingContext ctxt, string jobName, string groupName)
        {
            lock (sync)
            {
                JobDetail job;
                return jobs.TryGetValue(KeyOf(jobName, groupName), out job) ? (JobDetail)job.Clone() : null;
            }
        }

        public void StoreTrigger(SchedulingContext ctxt, Trigger newTrigger, bool replaceExisting)
        {
            lock (sync)
            {
                string key = newTrigger.FullName;
                if (triggers.ContainsKey(key) && !replaceExisting)
                {
                    throw new ObjectAlreadyExistsException(newTrigger);
                }
                if (!jobs.ContainsKey(newTrigger.FullJobName))
                {
                    throw new JobPersistenceException("The job (" + newTrigger.FullJobName + ") referenced by the trigger does not exist.");
                }
                TriggerWrapper tw = new TriggerWrapper();
                tw.Trigger = (Trigger)newTrigger.Clone();
                bool paused = pausedTriggerGroups.Contains(newTrigger.Group) || pausedJobGroups.Contains(newTrigger.JobGroup);
                bool blocked = blockedJobs.Contains(newTrigger.FullJobName);
                tw.State = paused ? (blocked ? InternalState.PausedBlocked : InternalState.Paused)
                                  : (blocked ? InternalState.Blocked : InternalState.Waiting);
                triggers[key] = tw;
            }
        }

        public bool RemoveTrigger(SchedulingContext ctxt, string triggerName, string groupName)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                string key = KeyOf(triggerName, groupName);
                if (!triggers.TryGetValue(key, out tw))
                {
                    return false;
                }
                triggers.Remove(key);
                string jobKey = tw.Trigger.FullJobName;
                JobDetail job;
                if (jobs.TryGetValue(jobKey, out job) && !job.Durable && !TriggersOfJob(jobKey).Any())
                {
                    jobs.Remove(jobKey);
                }
                return true;
            }
        }

        public bool ReplaceTrigger(SchedulingContext ctxt, string triggerName, string groupName, Trigger newTrigger)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                string key = KeyOf(triggerName, groupName);
                if (!triggers.TryGetValue(key, out tw))
                {
                    return false;
                }
                if (newTrigger.FullJobName != tw.Trigger.FullJobName)
                {
                    throw new JobPersistenceException("New trigger is not related to the same job as the old trigger.");
                }
                triggers.Remove(key);
                StoreTrigger(ctxt, newTrigger, false);
                return true;
            }
        }

        public Trigger RetrieveTrigger(SchedulingContext ctxt, string triggerName, string groupName)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                return triggers.TryGetValue(KeyOf(triggerName, groupName), out tw) ? (Trigger)tw.Trigger.Clone() : null;
            }
        }

        public void StoreCalendar(SchedulingContext ctxt, string name, ICalendar calendar, bool replaceExisting, bool updateTriggers)
        {
            lock (sync)
            {
                if (calendars.ContainsKey(name) && !replaceExisting)
                {
                    throw new ObjectAlreadyExistsException("Calendar with name '" + name + "' already exists.");
                }
                calendars[name] = (ICalendar)calendar.Clone();
                if (updateTriggers)
                {
                    foreach (TriggerWrapper tw in triggers.Values.Where(t => t.Trigger.CalendarName == name))
                    {
                        tw.Trigger.UpdateWithNewCalendar(calendar, misfireThreshold);
                    }
                }
            }
        }

        public ICalendar RetrieveCalendar(SchedulingContext ctxt, string calName)
        {
            lock (sync)
            {
                ICalendar cal;
                return calName != null && calendars.TryGetValue(calName, out cal) ? (ICalendar)cal.Clone() : null;
            }
        }

        private IEnumerable<TriggerWrapper> TriggersOfJob(string jobKey)
        {
            return triggers.Values.Where(t => t.Trigger.FullJobName == jobKey);
        }

        public string[] GetJobNames(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                return jobs.Values.Where(j => j.Group == groupName).Select(j => j.Name).ToArray();
            }
        }

        public string[] GetTriggerNames(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                return triggers.Values.Where(t => t.Trigger.Group == groupName).Select(t => t.Trigger.Name).ToArray();
            }
        }

        public string[] GetJobGroupNames(SchedulingContext ctxt)
        {
            lock (sync)
            {
                return jobs.Values.Select(j => j.Group).Distinct().ToArray();
            }
        }

        public string[] GetTriggerGroupNames(SchedulingContext ctxt)
        {
            lock (sync)
            {
                return triggers.Values.Select(t => t.Trigger.Group).Distinct().ToArray();
            }
        }

        public Trigger[] GetTriggersForJob(SchedulingContext ctxt, string jobName, string groupName)
        {
            lock (sync)
            {
                return TriggersOfJob(KeyOf(jobName, groupName)).Select(t => (Trigger)t.Trigger.Clone()).ToArray();
            }
        }

        public TriggerState GetTriggerState(SchedulingContext ctxt, string triggerName, string triggerGroup)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                if (!triggers.TryGetValue(KeyOf(triggerName, triggerGroup), out tw))
                {
                    return TriggerState.None;
                }
                switch (tw.State)
                {
                    case InternalState.Complete: return TriggerState.Complete;
                    case InternalState.Paused:
                    case InternalState.PausedBlocked: return TriggerState.Paused;
                    case InternalState.Blocked: return TriggerState.Blocked;
                    case InternalState.Error: return TriggerState.Error;
                    default: return TriggerState.Normal;
                }
            }
        }

        #endregion

        #region pause and resume

        private void Pause(TriggerWrapper tw)
        {
            if (tw.State == InternalState.Waiting || tw.State == InternalState.Acquired)
            {
                tw.State = InternalState.Paused;
            }
            else if (tw.State == InternalState.Blocked)
            {
                tw.State = InternalState.PausedBlocked;
            }
        }

        private void Resume(TriggerWrapper tw)
        {
            if (tw.State == InternalState.Paused)
            {
                tw.State = blockedJobs.Contains(tw.Trigger.FullJobName) ? InternalState.Blocked : InternalState.Waiting;
                ApplyMisfire(tw, DateTime.UtcNow);
            }
            else if (tw.State == InternalState.PausedBlocked)
            {
                tw.State = blockedJobs.Contains(tw.Trigger.FullJobName) ? InternalState.Blocked : InternalState.Waiting;
            }
        }

        public void PauseTrigger(SchedulingContext ctxt, string triggerName, string groupName)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                if (triggers.TryGetValue(KeyOf(triggerName, groupName), out tw))
                {
                    Pause(tw);
                }
            }
        }

        public void PauseTriggerGroup(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                pausedTriggerGroups.Add(groupName);
                foreach (TriggerWrapper tw in triggers.Values.Where(t => t.Trigger.Group == groupName))
                {
                    Pause(tw);
                }
            }
        }

        public void PauseJob(SchedulingContext ctxt, string jobName, string groupName)
        {
            lock (sync)
            {
                foreach (TriggerWrapper tw in TriggersOfJob(KeyOf(jobName, groupName)))
                {
                    Pause(tw);
                }
            }
        }

        public void PauseJobGroup(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                pausedJobGroups.Add(groupName);
                foreach (TriggerWrapper tw in triggers.Values.Where(t => t.Trigger.JobGroup == groupName))
                {
                    Pause(tw);
                }
            }
        }

        public void ResumeTrigger(SchedulingContext ctxt, string triggerName, string groupName)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                if (triggers.TryGetValue(KeyOf(triggerName, groupName), out tw))
                {
                    Resume(tw);
                }
            }
        }

        public void ResumeTriggerGroup(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                pausedTriggerGroups.Remove(groupName);
                foreach (TriggerWrapper tw in triggers.Values.Where(t => t.Trigger.Group == groupName))
                {
                    if (!pausedJobGroups.Contains(tw.Trigger.JobGroup))
                    {
                        Resume(tw);
                    }
                }
            }
        }

        public void ResumeJob(SchedulingContext ctxt, string jobName, string groupName)
        {
            lock (sync)
            {
                foreach (TriggerWrapper tw in TriggersOfJob(KeyOf(jobName, groupName)))
                {
                    Resume(tw);
                }
            }
        }

        public void ResumeJobGroup(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                pausedJobGroups.Remove(groupName);
                foreach (TriggerWrapper tw in triggers.Values.Where(t => t.Trigger.JobGroup == groupName))
                {
                    if (!pausedTriggerGroups.Contains(tw.Trigger.Group))
                    {
                        Resume(tw);
                    }
                }
            }
        }

        public void PauseAll(SchedulingContext ctxt)
        {
            lock (sync)
            {
                foreach (string group in GetTriggerGroupNames(ctxt))
                {
                    PauseTriggerGroup(ctxt, group);
                }
            }
        }

        public void ResumeAll(SchedulingContext ctxt)
        {
            lock (sync)
            {
                pausedJobGroups.Clear();
                foreach (string group in GetTriggerGroupNames(ctxt).Union(pausedTriggerGroups).ToList())
                {
                    ResumeTriggerGroup(ctxt, group);
                }
            }
        }

        public bool IsJobGroupPaused(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                return pausedJobGroups.Contains(groupName);
            }
        }

        public bool IsTriggerGroupPaused(SchedulingContext ctxt, string groupName)
        {
            lock (sync)
            {
                return pausedTriggerGroups.Contains(groupName);
            }
        }

        #endregion

        #region firing

        /// <summary>
        /// Applies the trigger's misfire instruction when its fire time lies more than
        /// MisfireThreshold in the past; true when it did.
        /// </summary>
        private bool ApplyMisfire(TriggerWrapper tw, DateTime now)
        {
            DateTime? next = tw.Trigger.GetNextFireTimeUtc();
            if (!next.HasValue || next.Value > now - misfireThreshold
                || tw.Trigger.MisfireInstruction == MisfireInstruction.IgnoreMisfirePolicy)
            {
                return false;
            }
            ICalendar cal = null;
            if (tw.Trigger.CalendarName != null)
            {
                calendars.TryGetValue(tw.Trigger.CalendarName, out cal);
            }
            if (signaler != null)
            {
                signaler.NotifyTriggerListenersMisfired((Trigger)tw.Trigger.Clone());
            }
            tw.Trigger.UpdateAfterMisfire(cal);
            if (!tw.Trigger.GetNextFireTimeUtc().HasValue)
            {
                tw.State = InternalState.Complete;
                if (signaler != null)
                {
                    signaler.NotifySchedulerListenersFinalized(tw.Trigger);
                }
            }
            return true;
        }

        public Trigger AcquireNextTrigger(SchedulingContext ctxt, DateTime noLaterThan)
        {
            lock (sync)
            {
                DateTime now = DateTime.UtcNow;
                TriggerWrapper best = null;
                foreach (TriggerWrapper tw in triggers.Values.Where(t => t.State == InternalState.Waiting).ToList())
                {
                    ApplyMisfire(tw, now);
                    if (tw.State != InternalState.Waiting || !tw.Trigger.GetNextFireTimeUtc().HasValue)
                    {
                        continue;
                    }
                    if (best == null || tw.Trigger.CompareTo(best.Trigger) < 0)
                    {
                        best = tw;
                    }
                }
                if (best == null || best.Trigger.GetNextFireTimeUtc().Value > noLaterThan)
                {
                    return null;
                }
                best.State = InternalState.Acquired;
                best.Trigger.FireInstanceId = Guid.NewGuid().ToString("N");
                return (Trigger)best.Trigger.Clone();
            }
        }

        public void ReleaseAcquiredTrigger(SchedulingContext ctxt, Trigger trigger)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                if (triggers.TryGetValue(trigger.FullName, out tw) && tw.State == InternalState.Acquired)
                {
                    tw.State = InternalState.Waiting;
                }
            }
        }

        public TriggerFiredBundle TriggerFired(SchedulingContext ctxt, Trigger trigger)
        {
            lock (sync)
            {
                TriggerWrapper tw;
                if (!triggers.TryGetValue(trigger.FullName, out tw) || tw.State != InternalState.Acquired)
                {
                    return null;
                }
                ICalendar cal = null;
                if (tw.Trigger.CalendarName != null && !calendars.TryGetValue(tw.Trigger.CalendarName, out cal))
                {
                    return null;
                }
                JobDetail job;
                if (!jobs.TryGetValue(tw.Trigger.FullJobName, out job))
                {
                    return null;
                }
                DateTime? prevFireTime = tw.Trigger.GetPreviousFireTimeUtc();
                tw.Trigger.Triggered(cal);
                tw.State = InternalState.Waiting;
                TriggerFiredBundle bundle = new TriggerFiredBundle((JobDetail)job.Clone(), (Trigger)tw.Trigger.Clone(), cal, false,
                    DateTime.UtcNow, tw.Trigger.GetPreviousFireTimeUtc(), prevFireTime, tw.Trigger.GetNextFireTimeUtc());

                if (job.ConcurrentExecutionDisallowed)
                {
                    foreach (TriggerWrapper t in TriggersOfJob(job.FullName))
                    {
                        if (t.State == InternalState.Waiting)
                        {
                            t.State = InternalState.Blocked;
                        }
                        else if (t.State == InternalState.Paused)
                        {
                            t.State = InternalState.PausedBlocked;
                        }
                    }
                    blockedJobs.Add(job.FullName);
                }
                return bundle;
            }
        }

        public void TriggeredJobComplete(SchedulingContext ctxt, Trigger trigger, JobDetail jobDetail, SchedulerInstruction triggerInstCode)
        {
            lock (sync)
            {
                JobDetail job;
                if (jobs.TryGetValue(jobDetail.FullName, out job) && job.ConcurrentExecutionDisallowed)
                {
                    if (job.PersistJobDataAfterExecution)
                    {
                        job.JobDataMap = jobDetail.JobDataMap.Clone();
                    }
                    blockedJobs.Remove(job.FullName);
                    foreach (TriggerWrapper t in TriggersOfJob(job.FullName))
                    {
                        if (t.State == InternalState.Blocked)
                        {
                            t.State = InternalState.Waiting;
                        }
                        else if (t.State == InternalState.PausedBlocked)
                        {
                            t.State = InternalState.Paused;
                        }
                    }
                }

                TriggerWrapper tw;
                triggers.TryGetValue(trigger.FullName, out tw);
                switch (triggerInstCode)
                {
                    case SchedulerInstruction.DeleteTrigger:
                        // Only when the stored trigger has no fire time left either (it may have
                        // been rescheduled while the job ran).
                        if (tw != null && !tw.Trigger.GetNextFireTimeUtc().HasValue)
                        {
                            RemoveTrigger(ctxt, trigger.Name, trigger.Group);
                        }
                        break;
                    case SchedulerInstruction.SetTriggerComplete:
                        if (tw != null)
                        {
                            tw.State = InternalState.Complete;
                        }
                        break;
                    case SchedulerInstruction.SetTriggerError:
                        if (tw != null)
                        {
                            tw.State = InternalState.Error;
                        }
                        break;
                    case SchedulerInstruction.SetAllJobTriggersComplete:
                        foreach (TriggerWrapper t in TriggersOfJob(trigger.FullJobName))
                        {
                            t.State = InternalState.Complete;
                        }
                        break;
                    case SchedulerInstruction.SetAllJobTriggersError:
                        foreach (TriggerWrapper t in TriggersOfJob(trigger.FullJobName))
                        {
                            t.State = InternalState.Error;
                        }
                        break;
                }
            }
            if (signaler != null)
            {
                signaler.SignalSchedulingChange(null);
            }
        }

        #endregion
    }
}
