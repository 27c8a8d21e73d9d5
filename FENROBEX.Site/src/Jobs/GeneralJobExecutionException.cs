/*
 * Converts a job failure into the exception type of its execution context: each constructor always
 * throws, so callers receive an event-triggered or scheduler JobExecutionException and never this
 * type.
 */
using System;

namespace FENROBEX.Site.Jobs
{
    public class GeneralJobExecutionException : Exception
    {
        public GeneralJobExecutionException(ExecutionType Context, string Message,Exception ex)
            : base(Message,ex)
        {
            // Only EventTriggered selects the event-triggered exception; every other ExecutionType
            // falls to the scheduler exception.
            if (Context == ExecutionType.EventTriggered)
                throw new Server.Common.Jobs.EventTriggeredJobs.JobExecutionException(Message, ex);
            else
                throw new FENROBEX.Scheduler.JobExecutionException(Message, ex);

        }

        public GeneralJobExecutionException(ExecutionType Context, string Message)
            : base(Message)
        {
            // Same dispatch without an inner exception, passing null explicitly for the
            // event-triggered type.
            if (Context == ExecutionType.EventTriggered)
                throw new Server.Common.Jobs.EventTriggeredJobs.JobExecutionException(Message, null);
            else
                throw new FENROBEX.Scheduler.JobExecutionException(Message);
        }

    }

}
