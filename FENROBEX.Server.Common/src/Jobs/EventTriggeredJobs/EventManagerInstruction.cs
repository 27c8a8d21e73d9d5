namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// What the event manager does with a job's triggers once the job has run.
    /// </summary>
    public enum EventManagerInstruction
    {
        NoInstruction,
        /// <summary> 
        /// Demand to delete trigger for current job and re execute this job
        /// </summary>
        ReExecuteJob,
        /// <summary> 
        /// Demand to delete trigger for current job
        /// </summary>
        DeleteTrigger,
        /// <summary> 
        /// Demand to delete all triggers for current job
        /// </summary>
        DeleteAllTriggersForJob
    }
}
