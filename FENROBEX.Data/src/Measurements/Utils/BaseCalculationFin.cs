using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// Start and end times of calculated records in the form the summary builders give them
    /// (InstantDataSummaryBuilder.AddSample's startEndTimeList): one (start, end) pair, in ticks, per record.
    /// </summary>
    public static class BaseCalculationFin
    {
        public static List<Tuple<long, long>> GetStartAndEndTimeStamps(long startTimeTicks, long endTimeTicks)
        {
            return new List<Tuple<long, long>> { new Tuple<long, long>(startTimeTicks, endTimeTicks) };
        }
    }
}
