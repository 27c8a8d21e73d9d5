/*
 * Settings for a statistics chart on ChartSummaryInfo. They give how many ranges to split values
 * into, the low and high percentiles, whether flagged data is included, a statistics mode,
 * rounding, and either fixed range bounds or automatic min/max detection. The bounds are private
 * and can only be read through GetLowRange and GetHighRange, which ignore them when
 * AutoDetectMinMax is on.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    public class StatisticsChartSummaryInfo : ChartSummaryInfo
    {
        /// <summary>
        /// These initializers (20 ranges, full float span, Global mode) run before the constructor
        /// body. The only shown constructor then overwrites every one of them with its arguments.
        /// </summary>
        public uint NumberOfRanges { get; private set; } = 20;
        private float LowRange { get; set; } = float.MinValue;
        private float HighRange { get; set; } = float.MaxValue;
        public StatisticsModeEnum StatisticsMode { get; private set; } = StatisticsModeEnum.Global;
        public List<MeasurementParameterBase> MsrPrmsList { get; set; }
        public bool IncludeFlaggedData { get; private set; }
        public float PercentileLow { get; private set; }
        public float PercentileHigh { get; private set; }
        public bool AutoDetectMinMax { get; private set; }
        public bool AutoRound { get; private set; }

        public float GetLowRange()
        {
            // With auto-detection on, this returns float.MinValue whatever was passed. For
            // example, lowRange 10 still gives float.MinValue. GetHighRange mirrors this with
            // float.MaxValue.
            return AutoDetectMinMax ? float.MinValue : LowRange;
        }

        public float GetHighRange()
        {
            return AutoDetectMinMax ? float.MaxValue : HighRange;
        }

        public StatisticsChartSummaryInfo(ChartTypeEnum chartType, bool isOnlyForReport, uint numberOfRanges,
            float percentileLow, float percentileHigh, 
            bool autoDetectMinMax, float lowRange, float highRange, 
            bool autoRound, StatisticsModeEnum statisticsMode, bool includeFlaggedData)
            : base(chartType, isOnlyForReport)
        {
            this.NumberOfRanges = numberOfRanges;
            this.PercentileHigh = percentileHigh;
            this.PercentileLow = percentileLow;
            this.IncludeFlaggedData = includeFlaggedData;
            this.AutoDetectMinMax = autoDetectMinMax;
            this.HighRange = highRange;
            this.LowRange = lowRange;
            this.StatisticsMode = statisticsMode;
            this.AutoRound = autoRound;
        }
    }
}
