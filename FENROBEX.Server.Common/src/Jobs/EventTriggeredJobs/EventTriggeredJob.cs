using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// A job fired by an event trigger, as kept in EvTrig_TriggeredJobs: the trigger that fired, the
    /// event that fired it, the IDs of the matched event templates and the job's status.
    /// </summary>
    public class EventTriggeredJob
    {
        public string TriggerName;
        public string TriggerGroup;
        public int TriggeredEventID;
        public string TriggeredEventComponentName;
        public List<int> TriggeredTemplates;
        public EventTriggeredJobStatus Status;
        public int Priority;
        public DateTime FiredTime;

        public EventTriggeredJob(string TriggerName, string TriggerGroup, int TriggeredEventID, string TriggeredEventComponentName,
                                 List<int> TriggeredTemplates, EventTriggeredJobStatus Status)
        {
            this.TriggerName = TriggerName;
            this.TriggerGroup = TriggerGroup;
            this.TriggeredEventID = TriggeredEventID;
            this.TriggeredEventComponentName = TriggeredEventComponentName;
            this.TriggeredTemplates = TriggeredTemplates;
            this.Status = Status;
        }
    }
}
