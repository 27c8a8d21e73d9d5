/*
 * Pairs two PQZDateTime values as a start and an end, and treats two ranges as equal when both
 * ends match by PQZDateTime.Equals.
 */
using System;
using TelroLor;

namespace FENROBEX.Data
{
    /// <summary>
    /// Contains a start and end time
    /// </summary>
    public class TimeRange
    {
        public TimeRange(PQZDateTime startTime, PQZDateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is TimeRange))
                return false;
            TimeRange compareWith = (TimeRange)obj;
            if (StartTime.Equals(compareWith.StartTime))
                return EndTime.Equals(compareWith.EndTime);
            return false;
        }
        public override int GetHashCode()
        {
            // Summing both hashes keeps equal ranges on equal hash codes, as Equals requires.
            return StartTime.GetHashCode() + EndTime.GetHashCode();
        }
    }
}
