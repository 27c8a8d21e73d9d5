/*
 * Pairs a measurement parameter with its statistic summary and defines a sort order for these
 * pairs. Pairs are ordered first by harmonic number. At equal harmonic numbers, network feeder
 * parameters come before all others; two feeder parameters are ordered by Phase, and two other
 * parameters are compared as channel parameters by ChannelNumber.
 */
using System;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Tasks.ExportNRSTask
{
    public class HarmonicMsrPrmAndStatisticSummary : IComparable<HarmonicMsrPrmAndStatisticSummary>
    {
        public MeasurementParameterBase MsrPrm { get; private set; }
        public StatisticSummary CompliancePrmSummary { get; private set; }

        public HarmonicMsrPrmAndStatisticSummary(MeasurementParameterBase msrPrm, StatisticSummary compliancePrmSummary)
        {
            MsrPrm = msrPrm;
            CompliancePrmSummary = compliancePrmSummary;
        }

        /// <summary>
        /// Example: harmonic 3 sorts before harmonic 5. At harmonic 5, a feeder parameter sorts
        /// before a channel parameter, two feeders are ordered by Phase, and two channels by
        /// ChannelNumber. Equal keys return 0.
        /// </summary>
        public int CompareTo(HarmonicMsrPrmAndStatisticSummary other)
        {
            if (MsrPrm.HarmonicNum > other.MsrPrm.HarmonicNum)
            {
                return 1;
            }
            if (MsrPrm.HarmonicNum < other.MsrPrm.HarmonicNum)
            {
                return -1;
            }
            if (MsrPrm is NetworkFeederMeasurementParameter  && other.MsrPrm is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter msrPrmNetwork = MsrPrm as NetworkFeederMeasurementParameter;
                NetworkFeederMeasurementParameter otherMsrPrmNetwork = other.MsrPrm as NetworkFeederMeasurementParameter;
                if (msrPrmNetwork.Phase > otherMsrPrmNetwork.Phase)
                {
                    return 1;
                }
                if (msrPrmNetwork.Phase < otherMsrPrmNetwork.Phase)
                {
                    return -1;
                }
                return 0;
            }
            else if (MsrPrm is NetworkFeederMeasurementParameter)
            {
                return -1;
            }
            else if (other.MsrPrm is NetworkFeederMeasurementParameter)
            {
                return 1;
            }

            // Only reached when neither parameter is a network feeder parameter.
            ChannelMeasurementParameter msrPrmChannel = MsrPrm as ChannelMeasurementParameter;
            ChannelMeasurementParameter otherMsrPrmChannel = other.MsrPrm as ChannelMeasurementParameter;
            if (msrPrmChannel.ChannelNumber > otherMsrPrmChannel.ChannelNumber)
            {
                return 1;
            }
            if (msrPrmChannel.ChannelNumber < otherMsrPrmChannel.ChannelNumber)
            {
                return -1;
            }
            return 0;
        }
    }
}
