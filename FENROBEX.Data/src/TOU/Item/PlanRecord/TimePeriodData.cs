using System;

namespace FENROBEX.Data.TOU.Item.PlanRecord
{
    /// <summary>
    /// Start and end of a plan record. For a season by calendar date only the month and day of
    /// each are used.
    /// </summary>
    public class TimePeriodData
    {
        public TimePeriodData()
        {
        }

        public TimePeriodData(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
