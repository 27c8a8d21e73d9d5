/*
 * Compares two measurement parameters so a sort can put them in a fixed order, picking one of
 * three paths by type check: both are feeders, exactly one is a feeder, or neither is. The neither
 * path falls through to channel comparison, and both keyed paths break ties with the same quantity
 * rule.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Collections.Generic;



namespace FENROBEX.Mobile.Core
{
    /// <summary>
    /// Orders network feeder parameters first, by phase, and then channel parameters by channel
    /// number. Within an equal key, rms sorts before cumulative_rms, and every other quantity pair
    /// compares equal.
    /// </summary>
    public class SortRegularMsrPrm : IComparer<MeasurementParameterBase>
    {
        /// <summary>
        /// Returns -1, 0 or 1 as x should precede, tie with or follow y. Ties return 0, so an
        /// unstable sort such as List.Sort may reorder tied items.
        /// </summary>
        public int Compare(MeasurementParameterBase x, MeasurementParameterBase y)
        {
            if (x is NetworkFeederMeasurementParameter && y is NetworkFeederMeasurementParameter)
            {
                var nfX = x as NetworkFeederMeasurementParameter;
                var nfY = y as NetworkFeederMeasurementParameter;
                // A smaller phase value sorts first; for example, phase 1 against phase 2 returns
                // -1.
                if (nfX.Phase > nfY.Phase)
                {
                    return 1;
                }
                else if (nfX.Phase < nfY.Phase)
                {
                    return -1;
                }
                else
                {

                    // This tie rule is applied only when the phases match, so quantity never
                    // overrides phase.
                    if (x.Quantity == QuantityEnum.cumulative_rms && y.Quantity == QuantityEnum.RMS)
                    {
                        return 1;
                    }
                    else if (x.Quantity == QuantityEnum.RMS && y.Quantity == QuantityEnum.cumulative_rms)
                    {
                        return -1;
                    }

                    return 0;
                }
            }
            else if (x is NetworkFeederMeasurementParameter)
            {
                // Exactly one side is a feeder here, so it ranks first whatever its phase is.
                return -1;
            }
            else if (y is NetworkFeederMeasurementParameter)
            {
                // This mirrors the case above, so that swapping x and y flips the sign.
                return 1;
            }

            // Both arguments are assumed to be channel parameters here; any other type makes these
            // null and throws below.
            var chxMSRprm = x as ChannelMeasurementParameter;
            var chyMSRprm = y as ChannelMeasurementParameter;
            // Channel numbers sort ascending; for example, channel 3 against channel 5 gives -1.
            if (chxMSRprm.ChannelNumber > chyMSRprm.ChannelNumber)
            {
                return 1;
            }
            else if (chxMSRprm.ChannelNumber < chyMSRprm.ChannelNumber)
            {
                return -1;
            }
            else
            {

                if (x.Quantity == QuantityEnum.cumulative_rms && y.Quantity == QuantityEnum.RMS)
                {
                    return 1;
                }
                else if (x.Quantity == QuantityEnum.RMS && y.Quantity == QuantityEnum.cumulative_rms)
                {
                    return -1;
                }

                // Equal quantities, or any pair other than RMS with cumulative_rms, compare equal.
                return 0;
            }

        }
    }
}
