using System;

namespace FENROBEX.Scheduler
{
    /// <summary>
    /// Thrown by a scheduled job that failed. The flags tell the scheduler what to do next: run the
    /// job again at once, or unschedule the trigger that fired it or all the job's triggers. All
    /// three start false.
    /// </summary>
    public class JobExecutionException : Exception
    {
        public JobExecutionException(string Message)
            : base(Message)
        {
        }

        public JobExecutionException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }

        public bool RefireImmediately { get; set; }

        public bool UnscheduleFiringTrigger { get; set; }

        public bool UnscheduleAllTriggers { get; set; }
    }
}
