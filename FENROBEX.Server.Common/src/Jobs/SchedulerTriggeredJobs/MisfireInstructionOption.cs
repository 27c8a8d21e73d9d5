namespace FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs
{
    /// <summary>
    /// InstructionNotSet is the first member and so the default, meaning no misfire instruction is
    /// chosen.
    /// </summary>
    public enum MisfireInstructionOption
    {
        InstructionNotSet,
        /// <summary>
        /// Instructs the Scheduler that upon a mis-fire situation, 
        /// the Trigger wants to be fired now by Scheduler.
        /// </summary>
        FireNow,
        
        /// <summary>
        ///  Instructs the Scheduler that upon a mis-fire situation, 
        /// the Trigger wants to be re-scheduled to 
        /// 'now' (even if the associated Calendar excludes 'now') with the repeat count left as-is.
        /// This does obey the Trigger end-time however, so if 'now' is after the end-time the
        /// Trigger will not fire again.
        /// </summary>
        RescheduleNowWithExistingRepeatCount,
        /// <summary>
        /// The remaining options reschedule either now or at the next fire time, keeping either the
        /// remaining or the existing repeat count.
        /// </summary>
        RescheduleNowWithRemainingRepeatCount,
        RescheduleNextWithRemainingCount,
        RescheduleNextWithExistingCount        
    }
}
