/*
 * Holds the display options of one chart as public fields, gives each its starting value in the
 * constructor, and copies the whole set through Clone. The class is [Serializable], but the fields
 * marked [NonSerialized] are left out when a formatter that honours that attribute writes the
 * object, so they are not saved with the settings. Those fields are the trend crosshair mode, both
 * scatter axis settings, and the filter and delta-Y flags. Clone copies every field shallowly and
 * then gives the copy its own units-to-axis map, so keys added to or removed from one map do not
 * show up in the other.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data.Investigation;
using System.Windows.Media;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// A class representing changeable display settings for charts
    /// </summary>
    [Serializable]
    public class ChartDisplaySettings : ICloneable
    {
        #region PUBLIC field
        public bool IsLegendBoxVisible;
        public bool IsRegressionLineVisible;
        public ChartCurveMode CurveMode;
        [NonSerialized]
        public TrendChartHorizontalCrosshairMode TrendHorizontalCrosshairMode;
        public bool IsCrosshairVisible;
        public bool IsGridLinesVisible;
        public ChartDisplayMode DisplayMode;
        public bool IsMinMaxValuesVisible;
        public bool IsChartVisible;
        public MeasurementParameterSortingType ParametersSortingType;
        /// <summary>
        /// Dictionary between units name and each unit axis settings
        /// </summary>
        public Dictionary<string, AxisSettings> UnitsToAxisSettingsMap;
        public Color BackgroundColor;
        public double ChartHeight;
        public double ChartWidth;
        public double SelectedDataAvailabilityPercentageToShowEvents;
        public bool ShowValuesStatus;
        public bool IsDisplayTotal;
        public bool IsFundamentalEnabled;
        public bool IsNeedToExcludeFlaggedData;
        public float PhasorLimitSeriesRadius; // percentaage of the maximum - straight up is 0, for example 90 would be straight to the left and to the right
        public ZeroOriginEnum ZeroOrigin;
        public bool IsStatisticsDataVisible;
        public bool IsPQEventsAggregated;
        /// <summary>
        /// The only field set by an initializer rather than by the constructor; it starts true.
        /// </summary>
        public bool HideMaskedEvents = true;
        public EventsOrderType EventsOrder;
        public int MaximumNumberOfEvents;
        public Color GridLinesColor;
        public CyclicHistogramGridLinesSpacingEnum GridLinesSpacing;
        public CyclicHistogramAxisYScalingType AxisYScalingType;
        [NonSerialized]
        public AxisSettings? ScatterParmAxisXSettings;
        [NonSerialized]
        public AxisSettings? ScatterParmAxisYSettings;
        [NonSerialized]
        public bool IsFilterOn;
        [NonSerialized]
        public bool IsDeltaYOn;
        public Guid? SessionID;
        public bool ShowPercentileValues { get; set; }
        public double EventAggregatedDuration;
        public float SummaryDataPercentageLow;
        public float SummaryDataPercentageHigh;
        public bool IncludeFlaggedData;
        public PercentileSettings PercentileSettings;

        #endregion

        #region PUBLIC Constructors
        /// <summary>
        /// CTor
        /// </summary>
        public ChartDisplaySettings()
        {
            IsLegendBoxVisible = true;
            CurveMode = ChartCurveMode.Enable;
            TrendHorizontalCrosshairMode = TrendChartHorizontalCrosshairMode.Disable;
            IsCrosshairVisible = true;
            IsGridLinesVisible = true;
            DisplayMode = ChartDisplayMode.Regular;
            IsMinMaxValuesVisible = false;
            IsDisplayTotal = false;
            IsFundamentalEnabled = true;
            // Starts at -1, below the zero-is-straight-up scale described on the field.
            PhasorLimitSeriesRadius = -1;
            IsChartVisible = true;
            ParametersSortingType = MeasurementParameterSortingType.All;
            IsStatisticsDataVisible = true;
            ZeroOrigin = ZeroOriginEnum.ThreeOclock;
            UnitsToAxisSettingsMap = new Dictionary<string, AxisSettings>();
            IsNeedToExcludeFlaggedData = false;
            ShowValuesStatus = false;
            IsRegressionLineVisible = false;
            ScatterParmAxisXSettings = null;
            ScatterParmAxisYSettings = null;
            IsDeltaYOn = false;
            IsPQEventsAggregated = true;
            EventsOrder = EventsOrderType.NewestFirst;
            MaximumNumberOfEvents = 2000;
            SelectedDataAvailabilityPercentageToShowEvents = 0;
            BackgroundColor = Colors.White;
            GridLinesColor = Colors.Black;
            GridLinesSpacing = CyclicHistogramGridLinesSpacingEnum.Percentage_20;
            AxisYScalingType = CyclicHistogramAxisYScalingType.BinsCount_1024;
            // Every new instance gets a fresh SessionID, but Clone keeps the source's value, so a
            // copy shares its session ID.
            SessionID = Guid.NewGuid();
            EventAggregatedDuration = 0;
            IncludeFlaggedData = true;
            // The low and high summary percentages start at 5 and 95.
            SummaryDataPercentageLow = 5;
            SummaryDataPercentageHigh = 95;

        }
        #endregion

        /// <summary>
        /// Returns the copy typed as object, so callers cast it back. Apart from the map, every
        /// field comes over exactly as MemberwiseClone copies it, and only the map is rebuilt.
        /// </summary>
        public object Clone()
        {
            ChartDisplaySettings chartDisplaySettings = (ChartDisplaySettings)this.MemberwiseClone();
            // Replaces the reference that MemberwiseClone shared with the source, so the clone's
            // map is a separate dictionary.
            chartDisplaySettings.UnitsToAxisSettingsMap = new Dictionary<string, AxisSettings>();

            // The field is public and may have been set to null; in that case the clone still ends
            // up with an empty map rather than null.
            if (this.UnitsToAxisSettingsMap != null)
                foreach (KeyValuePair<string, AxisSettings> item in this.UnitsToAxisSettingsMap)
                {
                    // Entries are copied key by key, and each value is stored in the new map
                    // exactly as it was held in the old one.
                    chartDisplaySettings.UnitsToAxisSettingsMap[item.Key] = item.Value;
                }

            return chartDisplaySettings;
        }
    }
}
