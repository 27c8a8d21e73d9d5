/*
 * Orders MeasurementParameterAndValue entries for sorting harmonic data. Feeder parameters come
 * before every other entry. Feeder pairs are ranked by phase and channel pairs by channel number,
 * then both by harmonic number, and finally QMAX is placed before QAVG. Quantity pairs other than
 * QMAX with QAVG compare as equal.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Core
{
    /// <summary>
    /// Uses the same keys in the same order as SortHarmonicMsrPrm, but for the single-entry type,
    /// so a change to one ordering needs the same change in the other to keep them consistent.
    /// </summary>
    public class SortHarmonicMsrPrmAndValue : IComparer<MeasurementParameterAndValue>
    {
        public int Compare(MeasurementParameterAndValue a, MeasurementParameterAndValue b)
        {
            // This branch runs only when both sides are feeder parameters. A feeder entry against
            // a channel entry is settled by the type checks below, without reading phase or
            // harmonic number.
            if (a.MeasurementParameter is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter && b.MeasurementParameter is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                var measuremntParameterA = a.MeasurementParameter as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                //first check the phase
                if (measuremntParameterA.Phase > measuremntParameterB.Phase)
                    return 1;
                if (measuremntParameterA.Phase < measuremntParameterB.Phase)
                    return -1;
                //then check the Harmonic order
                if (a.MeasurementParameter.HarmonicNum > b.MeasurementParameter.HarmonicNum)
                    return 1;
                // Example: feeder entries with equal phases and HarmonicNum 2 and 4 return -1,
                // while 2 and 2 fall through to the quantity step.
                if (a.MeasurementParameter.HarmonicNum < b.MeasurementParameter.HarmonicNum)
                    return -1;
                //then check the Quantity
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX)
                    return 1;
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG)
                    return -1;

                return 0;

            }
            else if (a.MeasurementParameter is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
                return -1;
            else if (b.MeasurementParameter is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
                return 1;
            else
            {
                // Entries that are not feeder parameters are taken to be
                // ChannelMeasurementParameter; for any other type the as casts give null and
                // reading ChannelNumber throws.
                var measuremntParameterA = a.MeasurementParameter as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                //first check the ChannelID
                if (measuremntParameterA.ChannelNumber > measuremntParameterB.ChannelNumber)
                    return 1;
                if (measuremntParameterA.ChannelNumber < measuremntParameterB.ChannelNumber)
                    return -1;
                //then check the Harmonic order
                if (a.MeasurementParameter.HarmonicNum > b.MeasurementParameter.HarmonicNum)
                    return 1;
                if (a.MeasurementParameter.HarmonicNum < b.MeasurementParameter.HarmonicNum)
                    return -1;
                //then check the Quantity
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX)
                    return 1;
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG)
                    return -1;

                // Returned when channel and harmonic number both tie and the quantities are
                // anything other than a QMAX and QAVG pair.
                return 0;
            }
        }
    }
}
