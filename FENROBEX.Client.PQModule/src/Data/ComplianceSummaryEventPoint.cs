/*
 * Represents one band of an event-duration summary: how many events fell in it and its duration
 * bounds in milliseconds. TimeRange prints the band, treating a NaN minimum as an open lower
 * bound. For example, min NaN and max 20 give " t ≤ 20 ", while min 10 and max 20 give " 10 < t ≤
 * 20 ".
 */
using FENROBEX.PowerQuality.Enums;
using System;

namespace FENROBEX.Client.PQModule.Data
{
    public class ComplianceSummaryEventPoint : ICloneable
    {
        public ComplianceSummaryEventPoint()
        {
        }

        public string TimeRange
        {
            get
            {
                if (float.IsNaN(MinDurationMilliSec))
                {
                    return string.Format(" t ≤ {0} ", MaxDurationMilliSec);
                }
                return string.Format(" {0} < t ≤ {1} ", MinDurationMilliSec, MaxDurationMilliSec);
            }
        }

        public Double Count { get; set; }

        /// <summary>
        /// in msec
        /// </summary>
        public float MaxDurationMilliSec { get; set; }

        public float MinDurationMilliSec { get; set; }

        public object Clone()
        {
            // A shallow copy is enough because every field is a value type.
            return (ComplianceSummaryEventPoint)MemberwiseClone();
        }
    }
}
