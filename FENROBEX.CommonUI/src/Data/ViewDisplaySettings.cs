/*
 * Holds view-wide chart display options as public fields, with defaults set in the constructor;
 * StartOfRealTimeData stays null until assigned.
 */
using FENROBEX.CommonUI.Enums;
using TelroLor;
using System;
using System.Windows.Media;

namespace FENROBEX.CommonUI.Data
{
    public class ViewDisplaySettings : ICloneable
    {
        public Boolean IsLegendBoxVisible;
        public Boolean IsSlaveRangeAdornerVisible;
        public NavigationModeEnum NavigationMode;
        public ChartDisplayMode ChartDisplayMode;
        public Color ChartsBackgroundColor;
        public FitModeEnum BestFitMode;
        public ChartCurveMode CurveMode;
        public TrendChartHorizontalCrosshairMode TrendChartHorizontalCrosshairMode;
        public UInt32 NumberOfRanges;
        public PQZDateTime? StartOfRealTimeData;

        /// <summary>
        /// Defaults: legend and slave range adorner shown, curve mode enabled, horizontal crosshair
        /// disabled, drill navigation, regular display, white background, best fit with scrolling,
        /// and 20 ranges.
        /// </summary>
        public ViewDisplaySettings()
        {
            IsLegendBoxVisible = true;
            IsSlaveRangeAdornerVisible = true;
            CurveMode = ChartCurveMode.Enable;
            TrendChartHorizontalCrosshairMode = TrendChartHorizontalCrosshairMode.Disable;
            NavigationMode = NavigationModeEnum.Drill;
            ChartDisplayMode = ChartDisplayMode.Regular;
            ChartsBackgroundColor = Colors.White;
            BestFitMode = FitModeEnum.BestFitAndEnableScrolling;
            NumberOfRanges = 20;
        }

        /// <summary>
        /// Shallow copy; every field is an enum, bool, number, Color struct or nullable value, so
        /// the copy shares no state with the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
