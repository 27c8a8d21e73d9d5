/*
 * Holds statistics for one series: a list of unsigned values, a low and high range, a nominal, and
 * global and range summary info. Clone runs the protected copy constructor, which copies the list
 * and rebuilds each summary info by assigning eight properties. A new instance spans the full
 * float range. Clear sets both bounds to NaN, nulls the list and both infos, and resets Nominal to
 * 1.
 */
using System;
using FENROBEX.Data.Measurements.Statistics;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
   
    /// <summary>
    /// channels data holder
    /// </summary>
    public class StatisticsData : IItemData, System.ICloneable
    {
        /// <summary>
        /// Null until assigned; Clear sets it back to null.
        /// </summary>
        public List<uint> Values;

        public StatisticsData()
        {
            // These defaults cover every finite float, while Clear leaves NaN bounds, so code
            // reading the range must handle both.
            LowRange = Single.MinValue;
            HighRange = Single.MaxValue;
            Nominal = 1.0f;
        }

        protected StatisticsData(StatisticsData other)
        {
            LowRange = other.LowRange;
            HighRange = other.HighRange;
            Nominal = other.Nominal;
            // A new list, so changes to the copy's Values do not touch the source's list.
            Values = other.Values != null ? new List<uint>(other.Values) : null;
            // Null info stays null. Only the eight properties listed are copied into the new
            // object, and RangeStatistics below follows the same rule.
            if (other.GlobalStatistics != null)
            {
                GlobalStatistics = new StatisticsMeasurementInfo();
                GlobalStatistics.AvgValue = other.GlobalStatistics.AvgValue;
                GlobalStatistics.Count = other.GlobalStatistics.Count;
                GlobalStatistics.CountFlagged = other.GlobalStatistics.CountFlagged;
                GlobalStatistics.MinValue = other.GlobalStatistics.MinValue;
                GlobalStatistics.MaxValue = other.GlobalStatistics.MaxValue;
                GlobalStatistics.PercentageLowValue = other.GlobalStatistics.PercentageLowValue;
                GlobalStatistics.PercentageHighValue = other.GlobalStatistics.PercentageHighValue;
                GlobalStatistics.StdDeviation = other.GlobalStatistics.StdDeviation;
            }
            if (other.RangeStatistics != null)
            {
                RangeStatistics = new StatisticsMeasurementInfo();
                RangeStatistics.AvgValue = other.RangeStatistics.AvgValue;
                RangeStatistics.Count = other.RangeStatistics.Count;
                RangeStatistics.CountFlagged = other.RangeStatistics.CountFlagged;
                RangeStatistics.MinValue = other.RangeStatistics.MinValue;
                RangeStatistics.MaxValue = other.RangeStatistics.MaxValue;
                RangeStatistics.PercentageLowValue = other.RangeStatistics.PercentageLowValue;
                RangeStatistics.PercentageHighValue = other.RangeStatistics.PercentageHighValue;
                RangeStatistics.StdDeviation = other.RangeStatistics.StdDeviation;
            }
        }

        public float LowRange { get; set; }

        public float HighRange { get; set; }

        public StatisticsMeasurementInfo GlobalStatistics { get; set; }

        public StatisticsMeasurementInfo RangeStatistics { get; set; }

        public float Nominal { get; set; }

        public void Clear()
        {
            Values = null;
            LowRange = Single.NaN;
            HighRange = Single.NaN;
            GlobalStatistics = null;
            RangeStatistics = null;
            Nominal = 1.0f;
        }

        public object Clone()
        {
            return new StatisticsData(this);
        }
    }
}
