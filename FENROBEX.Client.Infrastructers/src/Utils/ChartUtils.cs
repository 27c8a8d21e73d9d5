/*
 * Converts quantity values between the measurement enum and the chart quantity type, in both
 * directions, as extension methods. The class also holds a static export delegate property.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Client.Infrastructers.Utils
{
    public static class ChartUtils
    {
        #region Quantity To QuantityType
        /// <summary>
        /// Maps each of the five measurement quantities onto the chart quantity of the same name.
        /// Any other value throws NotSupportedException, so callers may pass only these five.
        /// </summary>
        public static QuantityType ConvertQuantityEnumToQuantityType(this QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.Voltage:
                    return QuantityType.Voltage;
                case QuantityEnum.Current:
                    return QuantityType.Current;
                case QuantityEnum.Power:
                    return QuantityType.Power;
                case QuantityEnum.Energy:
                    return QuantityType.Energy;
                case QuantityEnum.PowerFactor:
                    return QuantityType.PowerFactor;
                default:
                    throw new NotSupportedException("ComponentParameterContainer.ConverQuantityEnumToQuantityType:Not supported quantityEnum");
            }
        }

        /// <summary>
        /// VoltageAndCurrent has no measurement counterpart of its own and becomes Power.
        /// Converting the result back with ConvertQuantityEnumToQuantityType therefore yields
        /// Power, not VoltageAndCurrent. Unlisted values throw NotSupportedException.
        /// </summary>
        public static QuantityEnum ConvertQuantityEnumFromQuantityType(this QuantityType quantity)
        {
            switch (quantity)
            {
                case QuantityType.Voltage:
                    return QuantityEnum.Voltage;
                case QuantityType.Current:
                    return QuantityEnum.Current;
                case QuantityType.Power:
                    return QuantityEnum.Power;
                case QuantityType.Energy:
                    return QuantityEnum.Energy;
                case QuantityType.VoltageAndCurrent:
                    return QuantityEnum.Power;
                case QuantityType.PowerFactor:
                    return QuantityEnum.PowerFactor;
                default:
                    throw new NotSupportedException("ComponentParameterContainer.ConverQuantityEnumToQuantityType:Not supported quantityEnum");
            }
        }
        #endregion

        /// <summary>
        /// Takes a layout provider and an export type and returns a status. The setter is private,
        /// so only code inside this class can assign the delegate.
        /// </summary>
        public static Func<IChartLayoutProvider, ExportDataType, PQZStatus> ExportChartDataCommand { get; private set; }
    }
}
