/*
 * Declares storage operations for event-triggered jobs, grouped into pending events, event
 * triggers, job details and triggered jobs. Triggers and jobs are each looked up by a name plus
 * group pair. Pending events and triggered jobs are addressed by an event ID together with a
 * component name. The last three methods are declared outside those groups.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.DAL
{
  public interface IEventTriggeredJobs
  {
    #region PENDING events

    List<PendingEvent> GetPendingEvents(int Count);

    int InsertPendingEvent(string CmponentName, int EventID, EventCode EventCode);

    /// <summary>
    /// There are two delete forms: this one takes a single ID, and the overload takes an event ID
    /// plus a component name.
    /// </summary>
    int DeletePendingEvent(int ID); 

    int DeletePendingEvent(int EventID, string ComponentName);

    int FlushPendingEvent();

    #endregion PENDING events

    #region EventTrigger

    int AddTrigger(EventTrigger Trigger);

    List<EventTrigger> GetEventTriggers();

    EventTrigger GetEventTrigger(string TriggerName, string TriggerGroup);

    List<EventTrigger> GetTriggersOfJob(string JobName, string JobGroup);

    int DeleteEventTrigger(string TriggerName, string TriggerGroup);

    int DeleteAllEventTriggersForJob(string JobName, string JobGroup);

    #endregion EventTrigger

    #region JobDetails

    int AddJobDetails(JobDetails JobDetails, bool Replace);

    /// <summary>
    /// JobParameters defaults to null, so callers may leave it out.
    /// </summary>
    JobDetails GetJobDetails(string JobName, string JobGroup, List<string> JobParameters = null);

    JobDetails GetJobBasicDetails(string JobName, string JobGroup);

    List<JobDetails> GetJobsDetails();

    List<string> GetJobGroupNames();

    List<string> GetJobNames(string JobGroup);

    #endregion JobDetails

    #region TriggeredJob

    int AddTriggeredJobs(List<EventTriggeredJob> TriggeredJobs);

    List<EventTriggeredJob> GetTriggeredJobs(int TriggeredEventID, string TriggeredEventComponentName);

    int ChangeTriggeredJobStatus(int TriggeredEventID, string TriggeredEventComponentName, EventTriggeredJobStatus NewStatus);

    int DeleteTriggeredJobs(int TriggeredEventID, string TriggeredEventComponentName);

    #endregion TriggeredJob

    void DeleteJob(string JobName, string JobGroup);

    /// <summary>
    /// Takes the same event ID and component name pair that the pending-event and triggered-job
    /// methods use.
    /// </summary>
    void DeletePendingEventAndTriggeredJobs(int EventID, string ComponentName);

    void AssignTriggerToJob(JobDetails Job, EventTrigger Trigger);
  }
}
