/*
 * Holds a start and end tick count and derives graph spacing and sample counts from the span
 * between them, which PQZTimeSpan converts to seconds.
 */
using System;
using TelroLor; 

namespace FENROBEX.Data.Common
{
    public class TimeRangeInTicks
    {
        public TimeRangeInTicks(long startTime, long endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TimeRangeInTicks)) { return false; }

            TimeRangeInTicks timeRange = (TimeRangeInTicks)obj;
            if (!StartTime.Equals(timeRange.StartTime)) { return false; }
            if (!EndTime.Equals(timeRange.EndTime)) { return false; }

            return true;
        }

        public override int GetHashCode()
        {
            // Equal ranges sum to equal hashes, so this agrees with Equals on both fields.
            return StartTime.GetHashCode() + EndTime.GetHashCode();
        }

        public long StartTime { get; set; }
        public long EndTime { get; set; }

        ///<returns>time in seconds</returns>
        public float TimeIntervalOfMsrPrm(int numPointsInGraph)
        {
            // Gives seconds per graph point. A numPointsInGraph of 0 makes the float division give
            // infinity, or NaN for an empty range.
            PQZTimeSpan ts = new PQZTimeSpan(EndTime - StartTime);
            return ((float)ts.TotalSeconds / numPointsInGraph);
        }

        public double MsrPrmNumOfPoints(double prmSyncInSec)
        {
            // Gives the number of samples across the range; for example, a 3600 s span with
            // prmSyncInSec 60 gives 60.
            PQZTimeSpan ts = new PQZTimeSpan(EndTime - StartTime);
            return ts.TotalSeconds / prmSyncInSec;
        }
    }
}
