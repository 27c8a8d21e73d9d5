using System;

namespace Quartz
{
    /// <summary>
    /// Quartz cron expressions start with a seconds field. For example, "0 0 8 ? * MON-FRI" fires
    /// at 08:00 on weekdays, in TimeZone.
    /// </summary>
    public interface ICronTrigger : ITrigger
    {
        /// <summary>
        /// Gets or sets the cron expression string to base the schedule on.
        /// </summary>
        string CronExpressionString { get; set; }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        /// <remarks>
        /// If none is specified – the time zone of the scheduler is used
        /// (which in turn defaults to local time zone).
        /// </remarks>
        /// <value>The time zone.</value>
        TimeZoneInfo TimeZone { get; set; }
        
        /// <summary>
        /// Returns the readable text describing the given cron expression,
        /// e.g. "At 8:00am every Monday through Friday".
        /// </summary>
        /// <returns>The readable text describing the schedule for this trigger.</returns>
        string GetExpressionSummary();
    }
}
