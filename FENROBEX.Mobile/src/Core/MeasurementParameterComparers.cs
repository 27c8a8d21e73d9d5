/*
 * Provides two comparers for sorting MeasurementParameterAndValues entries. Both put network
 * feeder parameters ahead of all other entries. Feeder entries are then ordered by phase and other
 * entries by channel number. SortHarmonicMsrPrm adds harmonic number as a second key, while
 * SortRegularMsrPrmAndData goes straight to quantity. In both, the last key only separates QMAX
 * from QAVG and puts QMAX first; any other pair of quantities counts as equal.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Core
{
    /// <summary>
    /// Harmonic number is never checked here, so two entries that differ only in harmonic order
    /// compare as equal unless their quantities are QMAX and QAVG.
    /// </summary>
    public class SortRegularMsrPrmAndData : IComparer<MeasurementParameterAndValues>
    {
        public int Compare(MeasurementParameterAndValues a, MeasurementParameterAndValues b)
        {
            // Phases are compared only when both sides are feeder parameters; mixed pairs are
            // settled by the type checks below.
            if (a.MeasurementParameter is NetworkFeederMeasurementParameter && b.MeasurementParameter is NetworkFeederMeasurementParameter)
            {
                var measuremntParameterA = a.MeasurementParameter as NetworkFeederMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as NetworkFeederMeasurementParameter;
                //first check the phase
                if (measuremntParameterA.Phase > measuremntParameterB.Phase)
                    return 1;
                if (measuremntParameterA.Phase < measuremntParameterB.Phase)
                    return -1;
                //then check the Quantity
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX)
                    return 1;
                // With equal phases, a QMAX entry a against a QAVG entry b returns -1, and the
                // reverse pair above returns 1, so the two results stay opposite.
                if (a.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX
                    && b.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG)
                    return -1;

                // Reached for equal phases with any quantity pair other than QAVG and QMAX,
                // including two entries with the same quantity.
                return 0;

            }
            else if (a.MeasurementParameter is NetworkFeederMeasurementParameter)
                return -1;
            else if (b.MeasurementParameter is NetworkFeederMeasurementParameter)
                return 1;
            else
            {
                // Every entry that is not a feeder parameter is taken to be a
                // ChannelMeasurementParameter; for any other type the as casts give null and
                // reading ChannelNumber throws.
                var measuremntParameterA = a.MeasurementParameter as ChannelMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as ChannelMeasurementParameter;
                //first check the ChannelID
                if (measuremntParameterA.ChannelNumber > measuremntParameterB.ChannelNumber)
                    return 1;
                if (measuremntParameterA.ChannelNumber < measuremntParameterB.ChannelNumber)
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
        }
    }

    /// <summary>
    /// Uses the same ordering as SortRegularMsrPrmAndData, with harmonic number added between the
    /// phase or channel key and the quantity key.
    /// </summary>
    public class SortHarmonicMsrPrm : IComparer<MeasurementParameterAndValues>
    {

        public int Compare(MeasurementParameterAndValues a, MeasurementParameterAndValues b)
        {

            // The mixed-type branches below return before any harmonic check, so a feeder entry
            // comes before a channel entry whatever their harmonic numbers.
            if (a.MeasurementParameter is NetworkFeederMeasurementParameter && b.MeasurementParameter is NetworkFeederMeasurementParameter)
            {
                var measuremntParameterA = a.MeasurementParameter as NetworkFeederMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as NetworkFeederMeasurementParameter;
                //first check the phase
                if (measuremntParameterA.Phase > measuremntParameterB.Phase)
                    return 1;
                if (measuremntParameterA.Phase < measuremntParameterB.Phase)
                    return -1;
                //then check the Harmonic order
                if (a.MeasurementParameter.HarmonicNum > b.MeasurementParameter.HarmonicNum)
                    return 1;
                // Example: two feeder entries with equal phases and HarmonicNum 3 and 5 return -1,
                // so the third harmonic sorts before the fifth whatever their quantities.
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
            else if (a.MeasurementParameter is NetworkFeederMeasurementParameter)
                return -1;
            else if (b.MeasurementParameter is NetworkFeederMeasurementParameter)
                return 1;
            else
            {
                // Channel entries come after feeder entries, and the same cast precondition
                // applies as in the regular comparer.
                var measuremntParameterA = a.MeasurementParameter as ChannelMeasurementParameter;
                var measuremntParameterB = b.MeasurementParameter as ChannelMeasurementParameter;
                //first check the ChannelID
                if (measuremntParameterA.ChannelNumber > measuremntParameterB.ChannelNumber)
                    return 1;
                if (measuremntParameterA.ChannelNumber < measuremntParameterB.ChannelNumber)
                    return -1;
                //then check the Harmonic order
                if (a.MeasurementParameter.HarmonicNum > b.MeasurementParameter.HarmonicNum)
                    return 1;
                // Example: channel 2 harmonic 7 QMAX against channel 2 harmonic 7 QAVG passes both
                // harmonic checks and returns -1 at the quantity step.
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
        }
    }
}
