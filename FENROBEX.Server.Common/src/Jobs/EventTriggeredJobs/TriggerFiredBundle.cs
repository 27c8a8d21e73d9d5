using System;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// Everything needed to run an event triggered job: the job details, the trigger that fired, the
    /// event that fired it and the state the job starts in.
    /// </summary>
    public class TriggerFiredBundle
    {
        private JobDetails _JobDetails;
        private EventTrigger _Trigger;
        private bool _JobIsRecovering;
        private DateTime? _FireTimeUtc;
        private EventTriggeredJobStatus _JobStatus;
        private TriggeredEventInfo _TriggeredEventInfo;

        public TriggerFiredBundle(JobDetails jobDetail, EventTrigger trigger, bool JobIsRecovering, DateTime? JobFiredTimeUtc,
            EventTriggeredJobStatus JobStatus, TriggeredEventInfo TriggeredEventInfo)
        {
            _JobDetails = jobDetail;
            _Trigger = trigger;
            _JobIsRecovering = JobIsRecovering;
            _FireTimeUtc = JobFiredTimeUtc;
            _JobStatus = JobStatus;
            _TriggeredEventInfo = TriggeredEventInfo;
        }

        public JobDetails JobDetails { get { return _JobDetails; } }

        public EventTrigger Trigger { get { return _Trigger; } }

        public bool JobIsRecovering { get { return _JobIsRecovering; } }

        public DateTime? FireTimeUtc { get { return _FireTimeUtc; } }

        public EventTriggeredJobStatus JobStatus { get { return _JobStatus; } }

        public TriggeredEventInfo TriggeredEventInfo { get { return _TriggeredEventInfo; } }
    }
}
