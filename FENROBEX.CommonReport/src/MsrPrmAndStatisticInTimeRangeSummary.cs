/*
 * Holds one measurement parameter together with its compliance statistic summary, the time range
 * it covers and a time-percent limit, and gives these records a natural sort order. The order
 * compares start time first, then the time-percent limit, then the parameter itself: network
 * feeder parameters sort ahead of any other parameter and compare by phase, and the rest compare
 * by channel number. All values are set only in the constructor, so a record's sort key cannot
 * change after it is built.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System;

namespace FENROBEX.CommonReport
{
    public class MsrPrmAndStatisticInTimeRangeSummary : IComparable<MsrPrmAndStatisticInTimeRangeSummary>
    {
        public MeasurementParameterBase MsrPrm { get; private set; }
        public StatisticSummary CompliancePrmSummary { get; private set; }
        public float TimePercentLimit { get; private set; }
        public PQZDateTime StartTime { get; private set; }
        public PQZDateTime EndTime { get; private set; }
        public MsrPrmAndStatisticInTimeRangeSummary(PQZDateTime startTime, PQZDateTime endTime, float timePercentLimit, MeasurementParameterBase msrPrm, StatisticSummary compliancePrmSummary)
        {
            TimePercentLimit = timePercentLimit;
            MsrPrm = msrPrm;
            StartTime = startTime;
            EndTime = endTime;
            CompliancePrmSummary = compliancePrmSummary;
        }
        /// <summary>
        /// Returns a negative, zero or positive value for sorting. For example, two records with
        /// equal start times and limits of 95 and 99 give -1, so the 95 record sorts first.
        /// </summary>
        public int CompareTo(MsrPrmAndStatisticInTimeRangeSummary other)
        {
            if (StartTime > other.StartTime)
            {
                return 1;
            }
            else if (StartTime < other.StartTime)
            {
                return -1;
            }
            if (TimePercentLimit > other.TimePercentLimit)
            {
                return 1;
            }
            else if (TimePercentLimit < other.TimePercentLimit)
            {
                return -1;
            }
            // When the kinds are mixed, a feeder parameter against any other kind returns -1.
            // Feeder rows therefore come before channel rows within the same start time and limit
            // group.
            if (MsrPrm is Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter && other.MsrPrm is Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter nfA = MsrPrm as Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter nfB = other.MsrPrm as Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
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
            else if (MsrPrm is Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                return -1;
            }
            else if (other.MsrPrm is Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                return 1;
            }

            // This point is reached only when neither parameter is a feeder parameter, and both
            // are expected to be channel parameters here.
            ChannelMeasurementParameter chA = MsrPrm as ChannelMeasurementParameter;
            ChannelMeasurementParameter chB = other.MsrPrm as ChannelMeasurementParameter;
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
