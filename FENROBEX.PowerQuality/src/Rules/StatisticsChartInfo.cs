/*
 * Holds chart settings: the number of ranges, the minimum and maximum, percentage bounds, the
 * mode, and flags for flagged data, automatic min/max detection and rounding.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class StatisticsChartInfo
    {
        /// <summary>
        /// A plain public field that defaults to 20.
        /// </summary>
        public uint NumberOFRanges = 20;

        public bool AutoDetecetMinMax
        {
            get;
            internal set;
        }

        public float MinimumValue { get; set; }

        public float MaximumValue { get; set; }

        public bool IncludeFlaggedData { get; set;}

        public float PercentageLow { get; set; }

        public float PercentageHigh { get; set; }

        public StatisticsModeEnum Mode { get; set; }

        public bool AutoRound
        {
            get;
            internal set;
        }


        /// <summary>
        /// Returns Auto whatever the settings are.
        /// </summary>
        public StatisticsValueEnum GetStatisticValueType()
        {
            return FENROBEX.PowerQuality.Enums.StatisticsValueEnum.Auto;
        }

        /// <summary>
        /// Returns MinimumValue as stored, and GetMaxRange likewise returns MaximumValue, even when
        /// AutoDetecetMinMax is true.
        /// </summary>
        public float GetMinRange()
        {
            return MinimumValue;
        }

        public float GetMaxRange()
        {
            return MaximumValue;
        }
    }
}
