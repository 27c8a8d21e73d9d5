/*
 * Defines a job that can be started either by the scheduler or by an event trigger. Each entry
 * point has its own Configure overload. Both overloads read the DAL and Site from the context's
 * global objects, copy the job name, description and instance ID, and load notification info from
 * the job parameters. The event overload also fetches the event that triggered the run. Execute
 * and Interrupt from both interfaces forward to the same base methods.
 */
namespace FENROBEX.Site.Jobs
{
    using FENROBEX.DAL;
    using FENROBEX.Logger;
    using FENROBEX.Scheduler;
    using FENROBEX.Server.Common.Data.Event;
    using FENROBEX.Server.Common.Jobs;
    using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
    using FENROBEX.Server.Common.SolsaVel;
    using System;

    public class NotificationGeneratorJob : SiteJob, IEventTriggeredJob, IScheduledJob
    {
        public NotificationGeneratorJob()
        {
        }

        public NotificationGeneratorJob(string ComponentName, SolsaVelLog Logger) : base(ComponentName, Logger)
        {
        }

        /// <summary>
        /// Progress goes from 0.1 to 0.15 across this setup.
        /// </summary>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext Context)
        {
            this.SchedulerContext = Context;
            base.Progress = 0.1;
            // The cast throws if the entry's Target is not an IDAL.
            this.DAL = (IDAL) Context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEXSite) Context.GlobalObjects["Site"].Target;
            base.JobName = Context.JobDetail.Name;
            base.JobDescription = Context.JobDetail.Description;
            base.JobInstanceID = Context.JobInstanceID;
            this.Info = base.GetFullNotificationInfo((JobNotificationParameters) Context.JobDetail.JobParameters);
            base.Progress = 0.15;
        }

        /// <summary>
        /// JobName, JobDescription and JobInstanceID are set before the event is fetched because
        /// the error path in RetrieveTriggeringEvent reports them. If the fetch throws, Info is
        /// never assigned.
        /// </summary>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext Context)
        {
            this.EventContext = Context;
            base.Progress = 0.1;
            this.DAL = (IDAL) Context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEXSite) Context.GlobalObjects["Site"].Target;
            base.JobName = Context.JobDetails.JobName;
            base.JobDescription = Context.JobDetails.Description;
            base.JobInstanceID = Context.JobInstanceID;
            this.BaseEvent = this.RetrieveTriggeringEvent(this.Site, Context.TriggeredEventInfo.EventID, base.ComponentPhysicalName);
            this.Info = base.GetFullNotificationInfo((JobNotificationParameters) Context.JobDetails.JobParameters);
            base.Progress = 0.15;
        }

        protected override void OnExecute()
        {
        }

        protected EventBase RetrieveTriggeringEvent(FENROBEXSite site, int eventID, string sourceComponentName)
        {
            // This call is outside the try, so a failure to find the node propagates as is and is
            // not logged here.
            IPQSNode node = this.RetrieveTriggeringNode(sourceComponentName);
            try
            {
                return ((ISolsaVelBase) node).GetEvent(eventID);
            }
            catch (Exception exception)
            {
                string text = "Could not export to PQZIP event no. " + eventID + " that originated at '" + sourceComponentName + "'. Event could not be retrieved.";
                base.Logger.Report(LogType.Error, text, SolsaVelLog.TagList(new LogTag[] { LogTag.System }), exception, "system");
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(base.JobName, base.JobDescription, base.JobInstanceID, sourceComponentName, text, this.DAL);
                base.HasError = true;
                throw new GeneralJobExecutionException(base.ExecutionContext, text, exception);
            }
        }

        /// <summary>
        /// Explicit implementations let both interfaces share one base Execute and Interrupt.
        /// </summary>
        void IEventTriggeredJob.Execute()
        {
            base.Execute();
        }

        void IEventTriggeredJob.Interrupt()
        {
            base.Interrupt();
        }

        void IScheduledJob.Execute()
        {
            base.Execute();
        }

        void IScheduledJob.Interrupt()
        {
            base.Interrupt();
        }
    }
}
