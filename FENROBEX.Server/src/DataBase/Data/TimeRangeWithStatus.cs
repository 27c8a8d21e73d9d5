/*
 * Holds a time span as start and end tick counts with a one-byte status; all three stay settable
 * after construction.
 */
namespace FENROBEX.Server.DataBase.Data
{
    public class TimeRangeWithStatus
    {
        public TimeRangeWithStatus(long startTimeInTicks, long endTimeInTicks, byte status)
        {
            StartTime = startTimeInTicks;
            EndTime = endTimeInTicks;
            Status = status; 
        }

        public long StartTime { get; set; }
        public long EndTime { get; set; }

        public byte Status { get; set; }
    }

}
