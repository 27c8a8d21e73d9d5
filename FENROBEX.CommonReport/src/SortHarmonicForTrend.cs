/*
 * Orders measurement parameters for trend output by harmonic number first, then by parameter kind
 * and position. Feeder parameters come first and compare by phase, and other parameters compare by
 * channel number.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Collections.Generic;

namespace FENROBEX.CommonReport
{
    public class SortHarmonicForTrend : IComparer<MeasurementParameterBase>
    {
        /// <summary>
        /// For example, harmonics 3 and 5 give -1 before any kind check. With equal harmonics, a
        /// feeder parameter against a channel parameter gives -1, and two channel parameters on
        /// channels 2 and 1 give 1.
        /// </summary>
        public int Compare(MeasurementParameterBase a, MeasurementParameterBase b)
        {
            if (a.HarmonicNum > b.HarmonicNum)
            {
                return 1;
            }
            else if (a.HarmonicNum < b.HarmonicNum)
            {
                return -1;
            }
            if (a is NetworkFeederMeasurementParameter && b is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter nfA = a as NetworkFeederMeasurementParameter;
                NetworkFeederMeasurementParameter nfB = b as NetworkFeederMeasurementParameter;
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
            else if (a is NetworkFeederMeasurementParameter)
            {
                return -1;
            }
            else if (b is NetworkFeederMeasurementParameter)
            {
                return 1;
            }

            // This point is reached only when neither parameter is a feeder parameter, and both
            // are expected to be channel parameters.
            ChannelMeasurementParameter chA = a as ChannelMeasurementParameter;
            ChannelMeasurementParameter chB = b as ChannelMeasurementParameter;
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
