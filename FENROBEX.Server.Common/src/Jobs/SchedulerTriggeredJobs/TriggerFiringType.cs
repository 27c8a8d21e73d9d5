namespace FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs
{
    /// <summary>
    /// Daily has no preset note. Cron uses an expression rather than fixed intervals.
    /// </summary>
    public enum TriggerFiringType
    {
        Simple,                 // no presets, all properties need to be specified
        Immediate,              // single execution right after its added to the scheduler                
        Secondly,               // fixed amount of seconds
        Minutely,               // fixed amount of minutes
        Hourly,                 // fixed amount of hours
        Daily,
        Weekly,                 // a day in the week at a give time
        Monthly,                // a date in the month on a given time
        Cron
    }
}
