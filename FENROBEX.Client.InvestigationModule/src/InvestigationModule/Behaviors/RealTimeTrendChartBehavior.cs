/*
 * Draws a time-based trend chart of measurement parameters in a DevExpress chart, building on
 * ParametersChartBehavior by overriding its legend, crosshair, navigation, series and refresh
 * hooks. A data update flows through ChartDataUpdatedEventHandlerAsync, which refills each series
 * in _paramSourceToSeries, sets its Y axis and stores its min/max, and then rebuilds the X axis
 * time labels, the Y axis ranges and labels, the optional min/max lines and the tools menu.
 * GetSeriesDataPoints trims or pads every point list to a count derived from the primary screen
 * width. GetXValueFromPoint places each point on the X axis by mapping its timestamp into the
 * chart's local start/end window. Time-range strips live in a TimeRangeEvents object that is
 * created the first time SetChartNavigationMode runs in a mode other than zoom and scroll.
 * Display-mode changes clear the shared _unitsToYAxisMap and secondary axes before the series and
 * axes are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using System.Windows.Threading;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Client.Investigation.Views;
using FENROBEX.Client.Investigation.Utils;
using TelroLor;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common.Units;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation.Behaviors;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Adds trend-specific drawing on top of ParametersChartBehavior: point padding and trimming,
    /// timestamp-based X values, power-factor CAP/IND labels, crosshair mode switching and
    /// time-range strips.
    /// </summary>
    public class RealTimeTrendChartBehavior : ParametersChartBehavior
    {
        private const double REDUCE_FROM_INDEX = 0.001;

        /// <summary>
        /// Only read when TimeRangeEvents is first created, where the same dictionary reference
        /// becomes its StripsDict. Assigning a new dictionary afterwards does not reach an existing
        /// TimeRangeEvents.
        /// </summary>
        public Dictionary<Guid, RangeMeasurement> TimeRangesDict { get; set; }

        /// <summary>
        /// Evaluates to null when the chart view model is of another type, and callers such as
        /// CalculateAxisLabels and CreateHeader dereference it without a check.
        /// </summary>
        protected RealTimeTrendChartViewModel RealTimeTrendChartVM
        {
            get { return _chartViewModel as RealTimeTrendChartViewModel; }
        }

        /// <summary>
        /// Null until SetChartNavigationMode has run once with a mode other than ZoomAndScroll.
        /// After that it is reused and never recreated.
        /// </summary>
        protected TimeRangeEvents _timeRangeEvents;

        /// <summary>
        /// True only for the HORIZONTAL trend crosshair mode. SetChartCrosshair uses it to turn on
        /// the horizontal value line.
        /// </summary>
        private bool IsHorizontalCrosshairEnabled
        {
            get { return _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode == TrendChartHorizontalCrosshairMode.HORIZONTAL ? true : false; }
        }

        public TimeRangeEvents TimeRangeEvents
        {
            get { return _timeRangeEvents; }
        }

        public RealTimeTrendChartBehavior()
        {
        }

        /// <summary>
        /// Builds a horizontal legend under the diagram at the bottom left, with a context menu
        /// holding one translated item.
        /// </summary>
        protected override void SetChartLegend()
        {
            // Set Legend
            Legend legend = new Legend();
            legend.HorizontalPosition = HorizontalPosition.Left;
            legend.VerticalPosition = VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);
            legend.Orientation = Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = FontWeights.Bold;

            var contextMenu = new ContextMenu();
            var miHideLegendBox = new MenuItem();
            miHideLegendBox.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
            // The menu item's click is wired to hideLegendMenuItem_Click.
            miHideLegendBox.Click += new RoutedEventHandler(hideLegendMenuItem_Click);
            contextMenu.Items.Add(miHideLegendBox);
            legend.ContextMenu = contextMenu;

            _chart.Legend = legend;
            // The initial visibility follows the stored IsLegendBoxVisible setting.
            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Lets the base class apply the mode first, then turns time-range handling on or off to
        /// match it.
        /// </summary>
        protected override void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            base.SetChartNavigationMode(navigationMode);
            
            XYDiagram2D xyDiagr = _chart.Diagram as XYDiagram2D;
            if (xyDiagr != null)
            {
                (xyDiagr).BeginInit();
                if (navigationMode == NavigationModeEnum.ZoomAndScroll)
                {
                    // Zoom and scroll only stops listening. The TimeRangeEvents object and its
                    // strips are kept, so switching back to another mode reuses them.
                    _timeRangeEvents?.StopListening();
                }
                else
                {
                    // Created once. Later calls in non-zoom modes neither recreate it nor call
                    // StartListening, so listening must be resumed through
                    // EnableDisableTimeRanges.
                    if (_timeRangeEvents == null)
                    {                        
                        _timeRangeEvents = new TimeRangeEvents(xyDiagr);
                        _timeRangeEvents.ParentChart = _chart;
                        // Strips are preloaded only when a non-empty TimeRangesDict was supplied
                        // before this first creation.
                        if (TimeRangesDict != null && TimeRangesDict.Count > 0)
                        {
                            _timeRangeEvents.StripsDict = TimeRangesDict;
                            _timeRangeEvents.SetCountTR(TimeRangesDict.Count);
                        }
                    }
                }
                (xyDiagr).EndInit();
            }
        }

        /// <summary>
        /// Adds one series for each parameter source in the workspace through AddSeries. A diagram
        /// that is not XYDiagram2D reaches AddSeries as null.
        /// </summary>
        protected override void SetAdditionalStructures()
        {
            XYDiagram2D xyDiagram = _chart.Diagram as XYDiagram2D;
            foreach (MeasurementParameterDataSource paramSource in ParametersChartVM.Workspace)
            {
                AddSeries(xyDiagram, paramSource);
            }
        }

        /// <summary>
        /// Reapplies crosshair settings from the stored display settings. ChangeCrosshairMode calls
        /// it again after the user switches mode.
        /// </summary>
        protected override void SetChartCrosshair()
        {
            _chart.CrosshairEnabled = _chartViewModel.ChartDisplaySettings.IsCrosshairVisible;

            // A fresh CrosshairOptions object is created on each call, so switching away from
            // HORIZONTAL leaves ShowValueLine at its default instead of keeping the old true
            // value.
            _chart.CrosshairOptions = new CrosshairOptions();
            if (IsHorizontalCrosshairEnabled)
            {
                _chart.CrosshairOptions.ShowValueLine = true;
            }

            _chart.CrosshairOptions.CommonLabelPosition = new CrosshairMousePosition();
            // Moves the common crosshair label 60 units vertically away from the mouse position.
            _chart.CrosshairOptions.CommonLabelPosition.Offset = new System.Windows.Point(0, 60);

            // Crosshair drawing is customised by chart_CustomDrawCrosshair.
            _chart.CustomDrawCrosshair += new CustomDrawCrosshairEventHandler(chart_CustomDrawCrosshair);
        }

        /// <summary>
        /// Clears only the min/max constant lines. Series stay in place and are refilled by
        /// UpdateSeries on the next refresh.
        /// </summary>
        protected override void ClearChartItems()
        {
            ClearMinMaxConstantLines();
        }

        /// <summary>
        /// Full refresh: series first, then X axis, then Y axis ranges and labels, then extras. The
        /// order matters because the Y ranges are recalculated from the min/max values stored in
        /// the series loop.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // Does nothing until both the view model and the attached chart exist.
            if (_chartViewModel == null || this.AssociatedObject == null)
                return;

            try
            {
                // The chart stays disabled while it is rebuilt. The finally block re-enables it
                // and notifies the parent view even when a step throws, because the exception is
                // only logged.
                _chart.IsEnabled = false;
                
                XYDiagram2D xyDiagr = _chart.Diagram as XYDiagram2D;
                ClearChartItems();
                // Sets _chartNumberOfPoints before any series or crosshair header uses it.
                UpdateNumberOfPointsInChart();

                // Slagane na seriite, AxisYa, kato v tezi funkcii se presmqtat Min/Max AxisYa  a ne se ogranichava samo z vidimata chast ot krivata
                foreach (KeyValuePair<MeasurementParameterDataSource, XYSeries2D> pair in _paramSourceToSeries)
                {
                    // Normalisation is decided per series from the display mode, the chart type
                    // and that series' units, so percent and absolute series can coexist.
                    var needToNormilize = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, pair.Key.GetUnitsCode());
                    UpdateSeries(pair.Key, pair.Value, needToNormilize);
                    SetAxisY(xyDiagr, pair.Key, pair.Value, needToNormilize);
                    // The stored min/max is later read by RecalculateAxisYMinMax for the units
                    // group of this series.
                    Tuple<float, float> minMaxTuple = CalculateMinMax(pair.Key);
                    _paramSourceWithMinMax[pair.Key] = minMaxTuple;
                }

                // Slagane na AxisX - daden e TimeStamp, namira CustomLabels za AxisX
                double axisXMaxValue = GetAxisXRangeMaxValue();
                List<CustomAxisLabel> axisXLabelsList = CalculateAxisLabels(0, axisXMaxValue);
                xyDiagr.BeginInit();
                xyDiagr.AxisX.CustomLabels.BeginInit();
                xyDiagr.AxisX.CustomLabels.Clear();
                xyDiagr.AxisX.CustomLabels.AddRange(axisXLabelsList);
                xyDiagr.AxisX.CustomLabels.EndInit();
                xyDiagr.EndInit();

                // Y ranges are recalculated per units group only after every series has stored its
                // min/max.
                foreach (string units in _unitsToYAxisMap.Keys)
                {
                    RecalculateAxisYMinMax(units);
                }

                // Slagane na CustomLabels za AxisY
                CalculateAxisYCustomLabels();

                // Min/max constant lines are added only when the display settings ask for them.
                // ClearChartItems removed the old ones at the start of this refresh.
                if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
                {
                    AddMinMaxConstantLines();
                }

                TestAndSetAxisXMargin(xyDiagr);
                
                // Series visibility is touched only when a sorting type other than DontSort is
                // selected.
                if (ParametersChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.DontSort)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(ParametersChartVM.SelectedMeasurementParameterSortingType);
                }

                // _timeRangeEvents exists only once SetChartNavigationMode has run in a mode other
                // than zoom and scroll, so the resize is skipped until then.
                _timeRangeEvents?.TimeRangeResizeAll();
                // The tools menu is rebuilt so the crosshair-mode item matches the current mode.
                SetToolsMenu();
                
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                _chart.IsEnabled = true;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Converts the synced start and end times from UTC to local time and asks DateTimeUtils
        /// for label positions between minValue and maxValue. Real-time resolution uses a separate
        /// label calculation.
        /// </summary>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            var axisXLabelsList = new List<CustomAxisLabel>();

            PQZDateTime startTimeSync = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(RealTimeTrendChartVM.TimeSyncObj.StartTimeOfData);
            PQZDateTime endTimeSync = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(RealTimeTrendChartVM.TimeSyncObj.EndTimeOfData);

            // Stays false if any link in the ChartDataSource → ParentViewDataSource → Resolution
            // chain is null, so such charts use the non-real-time labelling.
            var isRealTime = false;
            if (ChartDataSource != null && ChartDataSource.ParentViewDataSource != null &&
                ChartDataSource.ParentViewDataSource.Resolution != null &&
                ChartDataSource.ParentViewDataSource.Resolution.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.RealTime)
            {
                isRealTime = true;
            }

            List<AxisLabelPoint> axisLabelPoints;
            if (isRealTime)
                axisLabelPoints = DateTimeUtils.CalculateAxisLabelsForRealTimeChart(startTimeSync, minValue, endTimeSync, maxValue);
            else
                axisLabelPoints = DateTimeUtils.CalculateAxisLabels(startTimeSync, minValue, endTimeSync, maxValue);
            
            foreach (AxisLabelPoint point in axisLabelPoints)
            {
                // Each label is placed at the numeric X position given by the helper and shows
                // that point's formatted time.
                var customAxisLabel = new CustomAxisLabel(point.Value, point.FormattedTime);
                axisXLabelsList.Add(customAxisLabel);
            }
            

            return axisXLabelsList;
        }

        /// <summary>
        /// Requires _timeRangeEvents to exist, so SetChartNavigationMode must have run in a
        /// non-zoom mode before this is called.
        /// </summary>
        internal void EnableDisableTimeRanges(bool enable)
        {
            if (enable)
            {
                _timeRangeEvents.StartListening();
            }
            else
            {
                // Disabling removes every time range before it stops listening, so re-enabling
                // starts with no ranges.
                _timeRangeEvents.RemoveAllTimeRanges();
                _timeRangeEvents.StopListening();
            }
        }

        /// <summary>
        /// Walks down from maxPoint in steps of step while the position is still above min, adding
        /// one CAP/IND label per position. step must be positive, or the loop never ends. Example
        /// in Normalized mode with maxPoint 1, step 0.5 and min -1: positions 1, 0.5, 0 and -0.5
        /// get "0 IND", "0.5 CAP", "1 IND" and "0.5 IND". -1 is not reached because the loop needs
        /// a position greater than min.
        /// </summary>
        protected override void CreateCapIndLabels(float min, float step, float maxPoint, List<CustomAxisLabel> labels)
        {
            float localMax = maxPoint;
            // Both walkers start at maxPoint. Only the one for the active power-factor mode is
            // used.
            double normCapCoef = localMax, normIndCoef = localMax;
            string label = String.Empty;
            double newStep;
            double newValue;
            // The label number is rounded to the user's configured decimal places and formatted
            // with the user's culture.
            int decimalToComma = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            switch (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.Normalized:
                    while (normCapCoef > min)
                    {
                        newValue = (float)normCapCoef;
                        // In Normalized mode the shown number is 1 minus the absolute position,
                        // rounded to 6 decimals. Position 0.8 gives 0.2 and position -0.8 gives
                        // 0.2.
                        newStep = 1 - Math.Abs(newValue);
                        newStep = (float)Math.Round(newStep, 6);
                        // CAP for positions at or below -1 and for positions strictly between 0
                        // and 1. Everything else, including 0 and 1, is IND.
                        if (newValue <= -1 || (newValue < 1 && newValue > 0))
                        {
                            label =
                                TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            label =
                                TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }

                        // The label position is rounded to 6 decimals so that error built up by
                        // repeatedly subtracting step does not end up in the label positions.
                        float some = (float) Math.Round(normCapCoef, 6);
                        
                        string xCapLabel = $"{Math.Round(newStep, decimalToComma).ToString(culture)} {label}";
                        CustomAxisLabel capLabel = new CustomAxisLabel(some, xCapLabel);
                        labels.Add(capLabel);
                        
                        normCapCoef -= step;
                    }
                    break;
                case PowerFactorDisplayModeEnum.Default:
                default:
                    while (normIndCoef > min)
                    {
                        // In the default mode the shown value and number come from
                        // CommonChartUtils.NormalizeSourceToCapInd. The CAP test here uses a
                        // strict value < -1, unlike the Normalized branch.
                        CommonChartUtils.NormalizeSourceToCapInd(normIndCoef, out newValue, out newStep);
                        if (newValue < -1 || (newValue < 1 && newValue > 0))
                        {
                            label =
                                TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            label =
                                TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }

                        float some = (float)Math.Round(normIndCoef, 6);
                        string xCapLabel = $"{Math.Round(newStep, decimalToComma).ToString(culture)} {label}";
                        CustomAxisLabel capLabel = new CustomAxisLabel(some, xCapLabel);
                        labels.Add(capLabel);

                        normIndCoef -= step;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the Y range of a parameter's data in the same units the series is drawn in:
        /// angles, normalised power factor, percent of nominal or raw values. Returns null when
        /// Data is not SeriesData.
        /// </summary>
        protected override Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> minMax = null;

            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            // nominal is only read when normalisation applies.
            float nominal = 1;
            if (seriesData != null)
            {
                nominal = seriesData.Nominal;

                List<Point> points = null;
                List<Point> maxPoints = null;

                if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    // Angle values are rewrapped as Okay points without timestamps. Only their Y
                    // values matter for the range.
                    points = new List<Point>(CommonInvestigationUtils.GetAnglePoints(seriesData.Points, false).Select(p => new Point(p, DataValueStatus.Okay, null)));
                    maxPoints = new List<Point>(CommonInvestigationUtils.GetAnglePoints(seriesData.MaxPoints, false).Select(p => new Point(p, DataValueStatus.Okay, null)));
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Ratio_CapInd.ToString())
                {
                    // Power-factor points are normalised exactly as UpdateLineSeries and
                    // UpdateAreaSeries do, so the range matches the drawn curve.
                    points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    maxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                }
                else
                {
                    // Other units go through the same trim/pad step as the drawn series. The NaN
                    // padding becomes part of the list passed to CalculateMinMaxAxisValues.
                    points = GetSeriesDataPoints(seriesData.Points);
                    maxPoints = GetSeriesDataPoints(seriesData.MaxPoints);
                }

                // The range source depends on the gallery. Only Area, Line and RANGEAREA set
                // minMax.
                switch(seriesData.Gallery)
                {
                    case GalleryType.Area:
                        // For Plot quantities an Area series takes both bounds from points.
                        // Otherwise the lower bound comes from points and the upper bound from
                        // maxPoints.
                        if (parameterDataSource.Quantity == QuantityType.Plot)
                        {
                            minMax = CalculateMinMaxAxisValues(points);
                        }
                        else
                        {
                            var minMaxTmp = CalculateMinMaxAxisValues(points);
                            var minMaxTmpMax = CalculateMinMaxAxisValues(maxPoints);
                            minMax = new Tuple<float, float>(minMaxTmp.Item1, minMaxTmpMax.Item2);
                        }
                        break;
                    case GalleryType.Line:
                        minMax = CalculateMinMaxAxisValues(points);
                        break;
                    case GalleryType.RANGEAREA:
                        var minMaxTmp1 = CalculateMinMaxAxisValues(points);
                        var minMaxTmpMax1 = CalculateMinMaxAxisValues(maxPoints);


                        // For power factor, min and max are taken across both lists, because after
                        // normalisation either list may hold the extreme. Example: ranges (-0.9,
                        // 0.95) and (-0.7, 0.99) give (-0.9, 0.99).
                        if (parameterDataSource.GetUnitsCode() == UnitsEnum.Ratio_CapInd.ToString())
                        {
                            float min = minMaxTmp1.Item1 < minMaxTmpMax1.Item1 ? minMaxTmp1.Item1 : minMaxTmpMax1.Item1;
                            float max = minMaxTmp1.Item2 > minMaxTmpMax1.Item2 ? minMaxTmp1.Item2 : minMaxTmpMax1.Item2;
                            minMax = new Tuple<float, float>(min, max);
                        }
                        else
                        {
                            // Other units take the lower bound from points and the upper bound
                            // from maxPoints.
                            minMax = new Tuple<float, float>(minMaxTmp1.Item1, minMaxTmpMax1.Item2);
                        }

                      
                        break;
                }

                // The range becomes percent of nominal, matching the normalised series points.
                // Example: 207 and 253 with nominal 230 become 90 and 110.
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode()))
                {
                    var xxMin = minMax.Item1 / nominal * 100;
                    var xxMax = minMax.Item2 / nominal * 100;
                    minMax = new Tuple<float, float>(xxMin, xxMax);
                }
            }

            return minMax;
        }

        /// <summary>
        /// Stores the new mode, removes all secondary Y axes, hides and auto-ranges the primary Y
        /// axis and empties the units-to-axis map. It then runs a full refresh, so SetAxisY
        /// rebuilds the axes for the new mode.
        /// </summary>
        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;

            XYDiagram2D xyDiagr = _chart.Diagram as XYDiagram2D;
            if (xyDiagr != null)
            {
                // Remove all Seconadary Axes
                xyDiagr.SecondaryAxesY.Clear();

                // Hide standard AxisY
                if (((XYDiagram2D)_chart.Diagram).AxisY != null)
                {
                    ((XYDiagram2D)_chart.Diagram).AxisY.Visible = false;
                    ((XYDiagram2D)_chart.Diagram).AxisY.WholeRange.SetAuto();
                }
            }

            // Clear units to axis mapping
            _unitsToYAxisMap.Clear();

            // Slagane na seriite, AxisYa, kato v tezi funkcii se presmqtat Min/Max AxisYa  a ne se ogranichava samo z vidimata chast ot krivata
            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Performs the same axis reset as SetChartDisplayMode but does not store a mode and leaves
        /// the refresh to the base handler.
        /// </summary>
        protected override void ChartDisplayModeChangedByParentEventHandler()
        {
            XYDiagram2D xyDiagr = _chart.Diagram as XYDiagram2D;
            if (xyDiagr != null)
            {
                // Remove all Seconadary Axes
                xyDiagr.SecondaryAxesY.Clear();

                // Hide standard AxisY
                if (((XYDiagram2D)_chart.Diagram).AxisY != null)
                {
                    ((XYDiagram2D)_chart.Diagram).AxisY.Visible = false;
                    ((XYDiagram2D)_chart.Diagram).AxisY.WholeRange.SetAuto();
                }
            }

            // Clear units to axis mapping
            _unitsToYAxisMap.Clear();

            base.ChartDisplayModeChangedByParentEventHandler();
        }

        /// <summary>
        /// When IsChartParametersUpdated holds any value, the series set is rebuilt from the
        /// workspace. Failures are logged so the base handler still runs afterwards.
        /// </summary>
        protected override void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                if (chartOptions.IsChartParametersUpdated != null)
                {
                    // Calls the base ClearChartItems rather than this class's override, which
                    // clears only the min/max lines.
                    base.ClearChartItems();
                    SetAdditionalStructures();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            
            base.ChartOptionsUpdatedEventHandlerThredSafe(chartOptions);
        }

        /// <summary>
        /// The point count depends only on the primary screen width, so GetSeriesDataPoints yields
        /// the same count for every series.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            _chartNumberOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
        }

        /// <summary>
        /// After the base menu is built, adds a child to the first tools-panel item that switches
        /// to the crosshair mode not currently in use. Does nothing when there are no menu items,
        /// and First throws if the collection is empty.
        /// </summary>
        protected override void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
                return;

            base.SetToolsMenu();
            BaseMenuItemViewModel mainCrosshare = ToolsPanelMenuItems.First();
            
            TrendChartHorizontalCrosshairMode mode = _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode;
            string crosshairModeMenuItemTitle = String.Empty;
            DelegateCommand cmd = null;
            // The item is named after the mode it switches to. HORIZONTAL offers vertical only,
            // and any other mode offers vertical plus horizontal.
            if (mode == TrendChartHorizontalCrosshairMode.HORIZONTAL)
            {
                crosshairModeMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalCrosshairModeMenuItemTitle", "Vertical crosshair");
                // The command passes saveState true, so choosing it stores the mode, reapplies the
                // crosshair and rebuilds this menu.
                cmd = new DelegateCommand(() => { ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode.VERTICAL); });
            }
            else
            {
                crosshairModeMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalAndHorizontalCrosshairModeMenuItemTitle", "Vertical + Horizontal crosshair");
                cmd = new DelegateCommand(() => { ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode.HORIZONTAL); });
            }
            var trendCrosshairModeMenuItem = new BaseMenuItemViewModel(crosshairModeMenuItemTitle, cmd);
            mainCrosshare.Children.Add(trendCrosshairModeMenuItem);
        }

        /// <summary>
        /// Returns a new list exactly wishedNumOfPoints long. Longer input keeps only its newest
        /// points, and shorter input is front-padded with NaN points. Example with a wished count
        /// of 1000: 1200 points drop the first 200. 700 points whose first timestamp is T, with
        /// step s, get 300 NaN points at T-300s through T-s followed by the 700 copies.
        /// </summary>
        private List<Point> GetSeriesDataPoints(List<Point> points)
        {
            var pointsList = new List<Point>();
            int wishedNumOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
            int localPointsCount = 0;
            if (points.Count > wishedNumOfPoints)
            {
                // Skips the oldest surplus points so the end of the series is kept.
                localPointsCount = points.Count - wishedNumOfPoints;
            }
            else
            {
                int addCount = wishedNumOfPoints - points.Count;
                var timeSteps = _chartViewModel.TimeSyncObj.Step.TicksTelroLor;
                PQZDateTime? startTimeStamp = null;
                if (points.Count > 0)
                {
                    // Only the first point's timestamp is used as the anchor. The Count check
                    // makes FirstOrDefault return a real element.
                    startTimeStamp = points.FirstOrDefault().UtcTimeStamp;
                }

                if (startTimeStamp.HasValue)
                {
                    // Starts addCount steps before the first real timestamp, so the padding ends
                    // one step before the first real point.
                    var tStamp = startTimeStamp.Value.AddPQZDateTimeTicks(-1 * timeSteps * addCount);
                    for (int i = 0; i < addCount; i++)
                    {
                        // NaN values keep the list at the wished length without adding a measured
                        // value, and their timestamps give them positions in GetXValueFromPoint.
                        pointsList.Add(new Point(float.NaN, DataValueStatus.Okay, tStamp));
                        tStamp = tStamp.AddPQZDateTimeTicks(timeSteps);
                    }
                }
                else
                {
                    // With no points there is no anchor, so the padding has no timestamps and gets
                    // its X value from its index.
                    for (int i = 0; i < addCount; i++)
                    {
                        pointsList.Add(new Point(float.NaN, DataValueStatus.Okay));
                    }
                }
            }
            for (int i = localPointsCount; i < points.Count; i++)
            {
                // Points are copied into new objects, so the caller's list and its points are left
                // unchanged.
                pointsList.Add(new Point(points[i].Y, points[i].Status, points[i].UtcTimeStamp));
            }
            
            return pointsList;
        }

        /// <summary>
        /// Refreshes only Line and RANGEAREA series. Other galleries keep their current points. The
        /// direct cast throws if Data is not SeriesData.
        /// </summary>
        private void UpdateSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            switch (((SeriesData) parameterDataSource.Data).Gallery)
            {
                case GalleryType.Line:
                    UpdateLineSeries(parameterDataSource, seriesXY2D, isNeedNormalize);
                    break;
                case GalleryType.RANGEAREA:
                    UpdateAreaSeries(parameterDataSource, seriesXY2D, isNeedNormalize);
                    break;
            }
        }

        /// <summary>
        /// Refills a line series from trimmed or padded points, converting Y to percent of nominal,
        /// unwrapped angles, normalised power factor or raw values. Each point's Tag is its index.
        /// </summary>
        private void UpdateLineSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            seriesXY2D.BeginInit();
            seriesXY2D.Points.BeginInit();

            // The display name is rebuilt on every refresh, so the nominal suffix added below
            // appears only once.
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);

            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if(seriesData != null)
            {
                List<Point> pointsList = GetSeriesDataPoints(seriesData.Points);
                seriesXY2D.Points.Clear();
                if (isNeedNormalize)
                {
                    for (int j = 0; j < pointsList.Count; j++)
                    {
                        // Y is percent of nominal. Example: 240 with nominal 230 plots at about
                        // 104.35.
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double)(pointsList[j].Y / seriesData.Nominal * 100)) {Tag = j};
                        seriesXY2D.Points.Add(point);
                    }
                    seriesXY2D.DisplayName += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal + "]";
                }
                else if(parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    // The loop runs over the angle list, but the X positions still come from the
                    // matching entries of pointsList.
                    List<float> anglePoints = CommonInvestigationUtils.GetAnglePoints(pointsList, false);
                    for (int j = 0; j < anglePoints.Count; j++)
                    {
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double)anglePoints[j]) {Tag = j};
                        seriesXY2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Ratio_CapInd.ToString())
                {
                    var normalized = CommonChartUtils.NormalizeCapIndPoints(pointsList, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    for (int i1 = 0; i1 < normalized.Count; i1++)
                    {
                        // X values here come from the normalised points' own timestamps. The area
                        // version takes them from pointsList.
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(normalized[i1], i1, pointsList.Count - 1), (double)normalized[i1].Y) { Tag = i1 };
                        seriesXY2D.Points.Add(point);
                    }
                }
                else
                {
                    for (int j = 0; j < pointsList.Count; j++)
                    {
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double) pointsList[j].Y) {Tag = j};
                        seriesXY2D.Points.Add(point);
                    }
                }
            }

            seriesXY2D.Points.EndInit();
            seriesXY2D.EndInit();
        }

        /// <summary>
        /// Points without a timestamp use their index. Otherwise the UTC timestamp is converted to
        /// local time and mapped between the local data start and end onto 0..maxVal, where maxVal
        /// is the last point index.
        /// </summary>
        private double GetXValueFromPoint(Point point, int pointIndex, double maxVal)
        {
            if (!point.UtcTimeStamp.HasValue)
            {
                return pointIndex;
            }
            PQZDateTime localtime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(point.UtcTimeStamp.Value);
            return DateTimeUtils.MapPQZDateTimeToNumeric(_chartViewModel.TimeSyncObj.LocalStartTimeOfData, _chartViewModel.TimeSyncObj.LocalEndTimeOfData, localtime, 0, maxVal);
        }

        /// <summary>
        /// Builds the crosshair header time. By default it maps the X value back to a time using
        /// the synced start/end and _chartNumberOfPoints. If the point carries an (index,
        /// timestamp) Tag with a timestamp, that timestamp is shown in local time instead.
        /// </summary>
        protected override string CreateHeader(CrosshairElement firstCroshairElementInGroup)
        {
            double valOnXAxis = firstCroshairElementInGroup.SeriesPoint.NumericalArgument;
            PQZDateTime timeStamp = DateTimeUtils.MapPointIndexToPQZDateTime(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(RealTimeTrendChartVM.TimeSyncObj.StartTimeOfData), LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(RealTimeTrendChartVM.TimeSyncObj.EndTimeOfData), _chartNumberOfPoints, valOnXAxis);

            // Only the plain-units branch of UpdateAreaSeries stores such tuples. Other series tag
            // points with a bare index, so they keep the mapped time.
            if (firstCroshairElementInGroup.SeriesPoint.Tag is Tuple<int, PQZDateTime?>)
            {
                Tuple<int, PQZDateTime?> pointTag = (Tuple<int, PQZDateTime?>)firstCroshairElementInGroup.SeriesPoint.Tag;
                if (pointTag.Item2 != null)
                {
                    timeStamp = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC((PQZDateTime)pointTag.Item2);
                }
            }
            // The header is the local time formatted with CROSSHAIR_DATE_TIME_FORMAT.
            string crosshairHeader = timeStamp.DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);
            return crosshairHeader;
        }

        /// <summary>
        /// Refills a range-area series with a lower value from Points and an upper value from
        /// MaxPoints, using the same unit-specific conversions as the line version.
        /// </summary>
        private void UpdateAreaSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);

            seriesXY2D.BeginInit();
            seriesXY2D.Points.BeginInit();

            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (parameterDataSource.ChannelType == ChannelTypeEnum.DigitalIO)
                {
                    // Digital IO data is rewritten in place to 0/1 before trimming, which changes
                    // the shared SeriesData as well as this series.
                    ChangeDigitalInputValueIfNeeded(seriesData);
                }
                List<Point> pointsList = GetSeriesDataPoints(seriesData.Points);
                // Both lists come back with the same wished length, so indexing maxPointsList with
                // the index of pointsList stays in range.
                List<Point> maxPointsList = GetSeriesDataPoints(seriesData.MaxPoints);

                seriesXY2D.Points.Clear();
                if (isNeedNormalize)
                {
                    for (int j = 0; j < pointsList.Count; j++)
                    {
                        SeriesPoint normPoint = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double)(pointsList[j].Y / seriesData.Nominal * 100)) { Tag = j };
                        // SetValue2 gives the point its upper value, also in percent of nominal.
                        RangeAreaSeries2D.SetValue2(normPoint, (double)(maxPointsList[j].Y / seriesData.Nominal * 100));
                        seriesXY2D.Points.Add(normPoint);

                        // The series Tag records the shown units: percent here and the parameter's
                        // Units in the plain branch. The angle and power-factor branches leave it
                        // unchanged.
                        seriesXY2D.Tag = EnumHelper.Description(UnitsEnum.STD_PERCENT);
                    }
                    seriesXY2D.DisplayName += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    List<float> anglePoints = CommonInvestigationUtils.GetAnglePoints(pointsList, false);
                    List<float> maxAnglePoints = CommonInvestigationUtils.GetAnglePoints(maxPointsList, false);
                    for (int j = 0; j < anglePoints.Count; j++)
                    {
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double)anglePoints[j]) { Tag = j };
                        // The upper bound is unwrapped separately from the lower one, through its
                        // own GetAnglePoints call.
                        RangeAreaSeries2D.SetValue2(point, (double)maxAnglePoints[j]);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Ratio_CapInd.ToString())
                {
                    var added = CommonChartUtils.NormalizeCapIndPoints(pointsList, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    var addedMax = CommonChartUtils.NormalizeCapIndPoints(maxPointsList, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    for (int i1 = 0; i1 < added.Count; i1++)
                    {
                        // X comes from pointsList while Y comes from the normalised lists, and the
                        // two are matched by index.
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[i1], i1, pointsList.Count - 1), (double)added[i1].Y) { Tag = i1 };
                        RangeAreaSeries2D.SetValue2(point, (double)addedMax[i1].Y);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else
                {
                    for (int j = 0; j < pointsList.Count; j++)
                    {
                        // The timestamp stored in the Tag lets CreateHeader show the point's exact
                        // time.
                        SeriesPoint point = new SeriesPoint(GetXValueFromPoint(pointsList[j], j, pointsList.Count - 1), (double) pointsList[j].Y ) { Tag = new Tuple<int, PQZDateTime?>(j, pointsList[j].UtcTimeStamp) };
                        RangeAreaSeries2D.SetValue2(point, (double)maxPointsList[j].Y);
                        seriesXY2D.Points.Add(point);
                    }

                    seriesXY2D.Tag = parameterDataSource.Units;
                }
            }

            seriesXY2D.Points.EndInit();
            seriesXY2D.EndInit();
        }

        /// <summary>
        /// Replaces every non-NaN, non-zero value with 1, keeping its status and timestamp. NaN and
        /// 0 stay as they are. Example: 0, 5, NaN, -2 become 0, 1, NaN, 1. MaxPoints is handled in
        /// the same loop, so only its first Points.Count entries are checked.
        /// </summary>
        private void ChangeDigitalInputValueIfNeeded(SeriesData seriesData)
        {
            if (seriesData.Points != null)
            {
                for (int i = 0; i < seriesData.Points.Count; i++)
                {
                    if (!Double.IsNaN(seriesData.Points[i].Y) && seriesData.Points[i].Y != 0f)
                    {
                        Point point = new Point(1, seriesData.Points[i].Status, seriesData.Points[i].UtcTimeStamp);
                        seriesData.Points[i] = point;
                    }
                    if (seriesData.MaxPoints != null && i < seriesData.MaxPoints.Count)
                    {
                        if (!Double.IsNaN(seriesData.MaxPoints[i].Y) && seriesData.MaxPoints[i].Y != 0f)
                        {
                            Point point = new Point(1, seriesData.MaxPoints[i].Status, seriesData.MaxPoints[i].UtcTimeStamp);
                            seriesData.MaxPoints[i] = point;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// saveState true stores the mode and reapplies the crosshair. false only rebuilds the
        /// tools menu from the stored mode.
        /// </summary>
        public void ChangeCrosshairMode(bool saveState, TrendChartHorizontalCrosshairMode crosshairMode)
        {
            if (saveState) //user change
            {
                _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode = crosshairMode;
                SetChartCrosshair();
            }
            SetToolsMenu();
        }

        /// <summary>
        /// Does nothing before the chart exists. Enabling switches to zoom-and-scroll with
        /// navigation on both axes. Disabling first resets the zoom and then turns axis navigation
        /// off.
        /// </summary>
        public void EnableDisableChartNavigationZoom(bool enable)
        {
            if (_chart == null)
                return;
            var diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                diagram.BeginInit();
                if (enable)
                {
                    // _navigationMode is set only when enabling. Disabling leaves its previous
                    // value.
                    _navigationMode = NavigationModeEnum.ZoomAndScroll;
                    diagram.EnableAxisXNavigation = true;
                    diagram.EnableAxisYNavigation = true;

                    // Removing before adding keeps a single subscription of
                    // diagram_PreviewMouseWheel however often this is called.
                    diagram.PreviewMouseWheel -= new MouseWheelEventHandler(diagram_PreviewMouseWheel);
                    diagram.PreviewMouseWheel += new MouseWheelEventHandler(diagram_PreviewMouseWheel);
                }
                else
                {
                    ResetZoom(diagram);

                    diagram.EnableAxisXNavigation = false;
                    diagram.EnableAxisYNavigation = false;

                    diagram.PreviewMouseWheel -= new MouseWheelEventHandler(diagram_PreviewMouseWheel);
                    diagram.PreviewMouseWheel += new MouseWheelEventHandler(diagram_PreviewMouseWheel);
                    
                }
                diagram.EndInit();
            }
        }
        
        /// <summary>
        /// Returns null for every additional data type.
        /// </summary>
        public override async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }
    }
}
