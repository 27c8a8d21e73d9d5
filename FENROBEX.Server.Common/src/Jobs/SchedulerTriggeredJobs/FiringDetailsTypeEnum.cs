namespace FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs
{
    /// <summary>
    /// Describes which kind of firing details a trigger holds, one for each non-immediate firing
    /// type.
    /// </summary>
    public enum FiringDetailsTypeEnum
    {
        Simple,
        Daily,
        Weekly,
        Monthly,
        Cron,        
        // Names the server and other parts use.
        StartJobAt,
        DoNotStartJobAt
    }
}
