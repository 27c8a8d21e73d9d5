// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.Scheduler calls): the registry serves
// Quartz only from 3.x on, whose API differs (async jobs). The scheduler interface: the 1.x
// members take names and groups, the 2.x members keys.
using System;
using System.Collections;

namespace Quartz
{
    /// <summary>
    /// Runs jobs on their triggers. It starts in standby: no trigger fires before Start. Once shut
    /// down it cannot start again.
    /// </summary>
    public interface IScheduler
    {
        string SchedulerName { get; }
        string SchedulerInstanceId { get; }

        void Start();
        void StartDelayed(TimeSpan delay);
        bool IsStarted { get; }
        void Standby();
        bool InStandbyMode { get; }
        void Shutdown();
        void Shutdown(bool waitForJobsToComplete);
        bool IsShutdown { get; }

        DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger);
        DateTime ScheduleJob(Trigger trigger);
        bool UnscheduleJob(string triggerName, string groupName);
        DateTime? RescheduleJob(string triggerName, string groupName, Trigger newTrigger);
        void AddJob(JobDetail jobDetail, bool replace);
        bool DeleteJob(string jobName, string groupName);
        void TriggerJob(string jobName, string groupName);
        void TriggerJob(string jobName, string groupName, JobDataMap data);
        void TriggerJobWithVolatileTrigger(string jobName, string groupName);
        void TriggerJobWithVolatileTrigger(string jobName, string groupName, JobDataMap data);
        void AddCalendar(string calName, ICalendar calendar, bool replace, bool updateTriggers);

        void PauseJob(string jobName, string groupName);
        void PauseJobGroup(string groupName);
        void PauseTrigger(string triggerName, string groupName);
        void PauseTriggerGroup(string groupName);
        void ResumeJob(string jobName, string groupName);
        void ResumeJobGroup(string groupName);
        void ResumeTrigger(string triggerName, string groupName);
        void ResumeTriggerGroup(string groupName);
        void PauseAll();
        void ResumeAll();
        bool IsJobGroupPaused(string groupName);
        bool IsTriggerGroupPaused(string groupName);

        string[] JobGroupNames { get; }
        string[] TriggerGroupNames { get; }
        string[] GetJobNames(string groupName);
        string[] GetTriggerNames(string groupName);
        Trigger[] GetTriggersOfJob(string jobName, string groupName);
        JobDetail GetJobDetail(string jobName, string jobGroup);
        Trigger GetTrigger(string triggerName, string triggerGroup);
        TriggerState GetTriggerState(string triggerName, string triggerGroup);

        /// <summary>The contexts (JobExecutionContext) of the jobs running now.</summary>
        IList GetCurrentlyExecutingJobs();

        /// <summary>Interrupts the running instances of the job; false when none runs.</summary>
        bool Interrupt(string jobName, string groupName);

        void AddGlobalTriggerListener(ITriggerListener triggerListener);
        bool RemoveTriggerListener(string name);

        DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger);
        bool DeleteJob(JobKey jobKey);
        ITrigger GetTrigger(TriggerKey triggerKey);
        DateTimeOffset? RescheduleJob(TriggerKey triggerKey, ITrigger newTrigger);
    }
}
