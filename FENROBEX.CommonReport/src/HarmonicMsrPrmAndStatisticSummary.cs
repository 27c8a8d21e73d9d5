/*
 * Pairs a harmonic measurement parameter with its compliance statistic summary and time-percent
 * limit as a row for the event summary table, and defines the sort order of such rows. Both
 * comparers order rows by harmonic number first and, for the time-range variant, then by start
 * time. Next come the time-percent limit and the parameter kind: network feeder parameters go
 * ahead of others. Feeder rows are then ordered by phase and the rest by channel number.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System;

namespace FENROBEX.CommonReport
{
    //이벤트 요약의 표에서 사용할 데이터
    public class HarmonicMsrPrmAndStatisticSummary : IComparable<HarmonicMsrPrmAndStatisticSummary>
    {
        /// <summary>
        /// The parameter whose HarmonicNum is the first sort key; CompareTo also type-tests it to
        /// split feeder rows from channel rows.
        /// </summary>
        public MeasurementParameterBase MsrPrm { get; private set; }

        public StatisticSummary CompliancePrmSummary { get; private set; }
        /// <summary>
        /// Tie-breaker after harmonic number; e.g. two rows of harmonic 5 with limits 95 and 99
        /// sort with 95 first.
        /// </summary>
        public float TimePercentLimit { get; private set; }

        public HarmonicMsrPrmAndStatisticSummary(float timePercentLimit, MeasurementParameterBase msrPrm, StatisticSummary compliancePrmSummary)
        {
            this.TimePercentLimit = timePercentLimit;
            this.MsrPrm = msrPrm;

            this.CompliancePrmSummary = compliancePrmSummary;
        }

        /// <summary>
        /// Returns 1, -1 or 0 through a chain of keys, each checked only when all earlier ones are
        /// equal: harmonic number, time-percent limit, parameter kind, then phase or channel
        /// number.
        /// </summary>
        public int CompareTo(HarmonicMsrPrmAndStatisticSummary other)
        {
            if (MsrPrm.HarmonicNum > other.MsrPrm.HarmonicNum)
                return 1;
            if (MsrPrm.HarmonicNum < other.MsrPrm.HarmonicNum)
                return -1;

            if (TimePercentLimit > other.TimePercentLimit)
                return 1;
            else if (TimePercentLimit < other.TimePercentLimit)
                return -1;

            // Feeder pairs compare by Phase and return here, so channel number is never checked
            // for them; a feeder row sorts before a non-feeder row.
            if (MsrPrm is NetworkFeederMeasurementParameter && other.MsrPrm is NetworkFeederMeasurementParameter)
            {
                var prm1 = MsrPrm as NetworkFeederMeasurementParameter;
                var prm2 = other.MsrPrm as NetworkFeederMeasurementParameter;

                if (prm1.Phase > prm2.Phase)
                    return 1;
                else if (prm1.Phase < prm2.Phase)
                    return -1;
                return 0;
            }
            else if (MsrPrm is NetworkFeederMeasurementParameter)
                return -1;
            else if (other.MsrPrm is NetworkFeederMeasurementParameter)
                return 1;

            // Reached only when neither parameter is a network feeder one; both are then read as
            // channel parameters and ordered by ChannelNumber.
            var prmChart1 = MsrPrm as ChannelMeasurementParameter;
            var prmChart2 = other.MsrPrm as ChannelMeasurementParameter;

            if (prmChart1.ChannelNumber > prmChart2.ChannelNumber)
                return 1;
            else if (prmChart1.ChannelNumber < prmChart2.ChannelNumber)
                return -1;

            return 0;
        }

    }

    public class HarmonicMsrPrmInTimeRangeSummary : MsrPrmAndStatisticInTimeRangeSummary, IComparable<HarmonicMsrPrmInTimeRangeSummary>
    {
        public HarmonicMsrPrmInTimeRangeSummary(PQZDateTime startTime, PQZDateTime endTime, float timePercentLimit, MeasurementParameterBase msrPrm, StatisticSummary compliancePrmSummary)
            : base(startTime, endTime, timePercentLimit, msrPrm, compliancePrmSummary)
        {
        }

        /// <summary>
        /// Hides the base CompareTo and puts StartTime between harmonic number and time-percent
        /// limit, so rows of one harmonic list in time order; the other keys match the comparer
        /// above.
        /// </summary>
        public new int CompareTo(HarmonicMsrPrmInTimeRangeSummary other)
        {
            if (MsrPrm.HarmonicNum > other.MsrPrm.HarmonicNum)
                return 1;
            if (MsrPrm.HarmonicNum < other.MsrPrm.HarmonicNum)
                return -1;

            if (StartTime > other.StartTime)
                return 1;
            else if (StartTime < other.StartTime)
                return -1;

            if (TimePercentLimit > other.TimePercentLimit)
                return 1;
            else if (TimePercentLimit < other.TimePercentLimit)
                return -1;

            if (MsrPrm is NetworkFeederMeasurementParameter && other.MsrPrm is NetworkFeederMeasurementParameter)
            {
                var prm1 = MsrPrm as NetworkFeederMeasurementParameter;
                var prm2 = other.MsrPrm as NetworkFeederMeasurementParameter;

                if (prm1.Phase > prm2.Phase)
                    return 1;
                else if (prm1.Phase < prm2.Phase)
                    return -1;
                return 0;
            }
            else if (MsrPrm is NetworkFeederMeasurementParameter)
                return -1;
            else if (other.MsrPrm is NetworkFeederMeasurementParameter)
                return 1;

            var prmChart1 = MsrPrm as ChannelMeasurementParameter;
            var prmChart2 = other.MsrPrm as ChannelMeasurementParameter;

            if (prmChart1.ChannelNumber > prmChart2.ChannelNumber)
                return 1;
            else if (prmChart1.ChannelNumber < prmChart2.ChannelNumber)
                return -1;

            return 0;
        }
    }
}
