/*
 * Sorts harmonic summaries in ascending order for day-based output through a nested comparer, and
 * the outer class only hosts that comparer. The key is start time, then harmonic number, then
 * time-percent limit, and finally the parameter. Feeder parameters come before others and compare
 * by phase, while the rest compare by channel number.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Collections.Generic;

namespace FENROBEX.CommonReport
{
    public class SortHarmonicInDays
    {
        public class SortHarmonicInDaysAsc : IComparer<HarmonicMsrPrmInTimeRangeSummary>
        {
            /// <summary>
            /// Harmonic number ranks above the time-percent limit here, unlike
            /// MsrPrmAndStatisticInTimeRangeSummary.CompareTo, which has no harmonic step. For
            /// example, on the same start time, harmonic 3 at limit 99 sorts before harmonic 5 at
            /// limit 95.
            /// </summary>
            public int Compare(HarmonicMsrPrmInTimeRangeSummary a, HarmonicMsrPrmInTimeRangeSummary b)
            {
                if (a.StartTime > b.StartTime)
                {
                    return 1;
                }
                else if (a.StartTime < b.StartTime)
                {
                    return -1;
                }
                if (a.MsrPrm.HarmonicNum > b.MsrPrm.HarmonicNum)
                {
                    return 1;
                }
                else if (a.MsrPrm.HarmonicNum < b.MsrPrm.HarmonicNum)
                {
                    return -1;
                }
                if (a.TimePercentLimit > b.TimePercentLimit)
                {
                    return 1;
                }
                else if (a.TimePercentLimit < b.TimePercentLimit)
                {
                    return -1;
                }
                // A feeder parameter against any other kind returns -1, so feeder rows come first
                // within each start, harmonic and limit group.
                if (a.MsrPrm is NetworkFeederMeasurementParameter && b.MsrPrm is NetworkFeederMeasurementParameter)
                {
                    NetworkFeederMeasurementParameter nfA = a.MsrPrm as NetworkFeederMeasurementParameter;
                    NetworkFeederMeasurementParameter nfB = b.MsrPrm as NetworkFeederMeasurementParameter;
                    if (nfA.Phase > nfB.Phase)
                    {
                        return 1;
                    }
                    else if (nfA.Phase < nfB.Phase)
                    {
                        return -1;
                    }
                    return 0;
                }
                else if (a.MsrPrm is NetworkFeederMeasurementParameter)
                {
                    return -1;
                }
                else if (b.MsrPrm is NetworkFeederMeasurementParameter)
                {
                    return 1;
                }

                // Both parameters are expected to be channel parameters at this point.
                ChannelMeasurementParameter chA = a.MsrPrm as ChannelMeasurementParameter;
                ChannelMeasurementParameter chB = b.MsrPrm as ChannelMeasurementParameter;
                if (chA.ChannelNumber > chB.ChannelNumber)
                {
                    return 1;
                }
                else if (chA.ChannelNumber < chB.ChannelNumber)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}
