/*
 * Builds and maintains a trend chart. For each measurement parameter in the chart view model's
 * workspace, it turns SeriesData samples into DevExpress line or range-area series plotted against
 * a plain numeric index. It then adds custom X labels, min/max and daylight-saving constant lines,
 * and crosshair text that maps an index back to a local time. ChartDataUpdatedEventHandlerAsync is
 * the rebuild path, and it recounts points before building anything because later steps convert
 * between index and time through _chartNumberOfPoints. Tools-menu commands change curve or
 * crosshair settings and then either rebuild the chart or reapply the crosshair.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation.Behaviors;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using TelroLor;
using System.Windows.Input;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Inherits _chart, _chartViewModel, _chartNumberOfPoints and _navigationMode from
    /// ParametersChartBehavior, since none of them is declared here. It overrides the series
    /// factories, crosshair drawing, navigation switching and tools-menu construction. The view
    /// model is expected to be a TrendChartViewModel, because the series factories dereference
    /// TrendChartVM without a null check.
    /// </summary>
    public class TrendChartBehavior : ParametersChartBehavior
    {
        #region Consts
        /// <summary>
        /// Subtracted from a sample index to place a gap point just left of a NaN sample. For
        /// example, if index 7 holds NaN after a valid value at 6, an extra point at 6.999 repeats
        /// the value from 6.
        /// </summary>
        const double REDUCE_FROM_INDEX                          = 0.001;//should be closed to double.Epsilon
        /// <summary>
        /// A series gets markers only when it has between 1 and 19 non-NaN samples. With 0 or 20 or
        /// more, markers stay hidden.
        /// </summary>
        const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS           = 20;
        /// <summary>
        /// Step-shaped duplicate points are added only when a series has fewer than 50 samples. At
        /// 50 or more, samples are joined directly even when curve mode is off.
        /// </summary>
        const int MAX_POINTS_COUNT_TO_DISABLED_CURVE            = 50;

        #endregion//Consts

        #region Measures

        /// <summary>
        /// Stays null until the first switch into a non-Overview navigation mode. After that, the
        /// same instance is reused: Overview only stops its listening, and
        /// ChartDataUpdatedEventHandlerAsync calls it through ?. so it tolerates null.
        /// </summary>
        protected TimeRangeEvents _timeRangeEvents = null;

        #endregion//Measures

        private Thickness _oldThikness;
        private Visibility _oldVisibility;

        #region Ctor

        public TrendChartBehavior() : base() { }

        #endregion//Constructors

        #region Properties
        /// <summary>
        /// Assigned only in SetToolsMenu, and only when the crosshair is visible. Until then it is
        /// null.
        /// </summary>
        private BaseMenuItemViewModel _crosshairModeMenuItem = null;
        /// <summary>
        /// Both accessors dereference _crosshairModeMenuItem directly. SetToolsMenu must therefore
        /// have run with the crosshair visible first, or this throws NullReferenceException.
        /// </summary>
        public bool CrosshairModeMenuItemEnabled
        {
            get { return _crosshairModeMenuItem.IsEnabled; }
            set { _crosshairModeMenuItem.IsEnabled = value; }
        }
        /// <summary>
        /// Read once, when _timeRangeEvents is first created in SetChartNavigationMode. The same
        /// dictionary instance is handed over as StripsDict. Assigning a different dictionary here
        /// later does not reach an existing TimeRangeEvents.
        /// </summary>
        public Dictionary<Guid, RangeMeasurement> TimeRangesDict { get; set; }

        /// <summary>
        /// Is null when the view model is not a TrendChartViewModel. CreateLineSeries,
        /// CreateAreaSeries and GetAdditionalData use it without a check.
        /// </summary>
        protected TrendChartViewModel TrendChartVM => _chartViewModel as TrendChartViewModel;

        /// <summary>
        /// True only when CurveMode is exactly Curve. Every other mode counts as disabled, which
        /// lets the duplicate-point helpers draw steps.
        /// </summary>
        private bool IsCurveEnabled
        {
            get
            {
                if (_chartViewModel.ChartDisplaySettings.CurveMode != ChartCurveMode.Curve)
                    return false;
                return true;
            }
        }

        #endregion//Properties

        #region Private Methods

        /// <summary>
        /// Returns true when TrendHorizontalCrosshairMode equals Vertical. SetChartCrosshair turns
        /// on the crosshair value line in exactly that case.
        /// </summary>
        private bool IsHorizontalCrosshairEnabled
        {
            get
            {
                return _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode == TrendChartHorizontalCrosshairMode.Vertical;
            }
        }

        /// <summary>
        /// Gives read access to the lazily created TimeRangeEvents. It is null while the chart has
        /// never left Overview navigation.
        /// </summary>
        public TimeRangeEvents TimeRangeEvents
        {
            get
            {
                return _timeRangeEvents;
            }
        }

        #region Diagram Events
        /// <summary>
        /// Hooks the diagram's SizeChanged only when the chart's diagram is an XYDiagram2D. Any
        /// other diagram type gets no adorner resizing.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram == null)
            {
                return;
            }

            diagram.SizeChanged += Diagram_SizeChanged;
        }

        /// <summary>
        /// Recomputes the master/slave adorner when the diagram is resized. It acts only when the
        /// parent view is an InvestigationViewViewModel in single-view layout, the slave is visible
        /// and a master adorner exists.
        /// </summary>
        private void Diagram_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_chartViewModel.ParentInvestigationView is InvestigationViewViewModel view)
            {
                if (view.DualPaneViewType == DualPaneViewType.SingleView && view.ParentVM.IsSlaveVisible && view.ParentVM.IsMasterAdornerExist)
                {
                    // Master times come from this view's selected range and slave times from the
                    // slave view model, so ResizeAdorner gets both ranges as they are now.
                    PQZDateTime startMaster = new PQZDateTime(view.SelectedStartDate);
                    PQZDateTime endMaster = new PQZDateTime(view.SelectedEndDate);
                    PQZDateTime startSlave = new PQZDateTime(view.ParentVM.SlaveVM.SelectedStartDate);
                    PQZDateTime endSlave = new PQZDateTime(view.ParentVM.SlaveVM.SelectedEndDate);
                    ResizeAdorner(startMaster, endMaster, startSlave, endSlave);
            }
        }

        }

        /// <summary>
        /// Unhooks the SizeChanged handler added in OnAttached. The base detach runs first, and a
        /// null _chart or a non-XYDiagram2D diagram leaves nothing to unhook.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_chart == null)
                return;
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram == null)
            {
                return;
            }

            diagram.SizeChanged -= Diagram_SizeChanged;
        }
        #endregion

        /// <summary>
        /// Rebuilds the whole chart synchronously. Old items are cleared, the point count is
        /// recounted, one series is added per workspace data source, and then X labels, Y labels,
        /// constant lines, margins, visibility, time-range strips and the tools menu are rebuilt in
        /// that order. Any exception is logged and swallowed, and the finally block always
        /// re-enables the chart and reports loading as finished.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            if (_chartViewModel == null || AssociatedObject == null)
            {
                return;
            }

            try
            {
                // Disables the chart during the rebuild so user interaction cannot hit a
                // half-built diagram. The finally block re-enables it even after an exception.
                _chart.IsEnabled = false;

                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

                // Clears the daylight-saving constant lines as well as the base items. Without
                // this, every rebuild would stack new DST lines on top of the old ones.
                ClearChartItems();

                // Must run before the series and labels are built. The axis range, DST line
                // positions and crosshair time mapping all read _chartNumberOfPoints.
                UpdateNumberOfPointsInChart();

                foreach (MeasurementParameterDataSource dataSource in ParametersChartVM.Workspace)
                {
                    AddSeries(diagram, dataSource);
                }

                ((ChartDependencyObjectCollection<CustomAxisLabel>)diagram.AxisX.CustomLabels).Clear();

                // The X axis uses sample indexes, so custom labels from 0 to the range maximum
                // supply the readable time text.
                double maxAxisXValue = GetAxisXRangeMaxValue();
                List<CustomAxisLabel> axisLabels = CalculateAxisLabels(0, maxAxisXValue);
                // BeginInit/EndInit batch the label insertion so the diagram updates once rather
                // than once per label.
                diagram.BeginInit();
                ((ChartDependencyObjectCollection<CustomAxisLabel>)diagram.AxisX.CustomLabels).AddRange(axisLabels);
                diagram.EndInit();

                CalculateAxisYCustomLabels();

                // Only TimeRange navigation pins the whole X range to 0..max. Overview leaves the
                // range as the base class set it.
                if (_navigationMode == NavigationModeEnum.TimeRange)
                    diagram.AxisX.WholeRange.SetMinMaxValues(0, maxAxisXValue);

                // Min/max lines follow the display setting, and DST lines are always attempted.
                // AddDayLightSavingLines itself skips spans longer than 30 days.
                if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
                    AddMinMaxConstantLines();

                AddDayLightSavingLines();

                TestAndSetAxisXMargin(diagram);

                //keep initial state of visibilities
                if (ParametersChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.None)
                    SetSeriesVisibilityByMeasurementParameterSortingType(ParametersChartVM.SelectedMeasurementParameterSortingType);

                // Runs after series creation and sorting-based visibility so the final element
                // visibility reflects the new series.
                SetChartElementsVisibilityAccordingToChartStatus();

                // Time-range strips are resized after the axes are rebuilt so they match the new
                // scale. If TimeRange mode was never entered, _timeRangeEvents is null here and
                // the resize is skipped.
                _timeRangeEvents?.TimeRangeResizeAll();
                // Rebuilt last because the menu titles depend on the current curve and crosshair
                // settings.
                SetToolsMenu();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a bad data source leaves a partly built
                // chart instead of crashing the view.
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                // Always runs, so the loading indicator clears and the parent view is notified
                // whether or not the rebuild succeeded.
                _chart.IsEnabled = true;
                _chartViewModel.IsDataLoading = false;
				_chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Applies the base navigation change, then manages time-range measurement. Overview pauses
        /// the TimeRangeEvents listener. Any other mode creates the listener on first use, seeds it
        /// from TimeRangesDict, and starts it.
        /// </summary>
        protected override void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            base.SetChartNavigationMode(navigationMode);

            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                // BeginInit/EndInit wrap the listener start and stop so the diagram refreshes
                // once.
                diagram.BeginInit();
                if (navigationMode == NavigationModeEnum.Overview)
                {
                    if (_timeRangeEvents != null)
                        _timeRangeEvents.StopListening();
                }
                else // NavigationModeEnum.TimeRange
                {
                    // Created only once per behavior. Later switches reuse it, so strips added
                    // earlier survive leaving and re-entering TimeRange mode.
                    if (_timeRangeEvents == null)
                    {
                        _timeRangeEvents = new TimeRangeEvents(diagram);
                        _timeRangeEvents.ParentChart = _chart;
                        // Strips and their count are seeded only from a non-empty TimeRangesDict.
                        // A null or empty dictionary starts with no strips.
                        if (TimeRangesDict != null && TimeRangesDict.Count > 0)
                        {
                            _timeRangeEvents.StripsDict = TimeRangesDict;
                            _timeRangeEvents.SetCountTR(TimeRangesDict.Count);
                        }
                    }
                    _timeRangeEvents.StartListening();
                }
                diagram.EndInit();
        }
        }

        /// <summary>
        /// Returns early when the menu collection is null. Otherwise the base builds the menu, and
        /// trend items are appended to the first top-level item, which must exist because First()
        /// throws on an empty collection. It adds a curve toggle and, when the crosshair is
        /// visible, a crosshair-mode toggle.
        /// </summary>
        protected override void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
                return;
            base.SetToolsMenu();

            // Main Menu for Trend charts
            BaseMenuItemViewModel trendParentMenu = ToolsPanelMenuItems.First();

            // children inside Trend Menu
            ChartCurveMode trendCurveMode = _chartViewModel.ChartDisplaySettings.CurveMode;
            string curveMenuTitle = String.Empty;
            ICommand curveCommand = null;
            // The item's title describes the action, not the current state. In Curve mode it
            // offers "Disable curve chart" bound to DisableCurve, and in any other mode it offers
            // enabling.
            if (trendCurveMode == ChartCurveMode.Curve)
            {
                curveMenuTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_DisableCurveMenuItemTitle", "Disable curve chart");
                curveCommand = new DelegateCommand(() => DisableCurve(saveState: true));
            }
            else
            {
                curveMenuTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EnableCurveMenuItemTitle", "Enable curve chart");
                curveCommand = new DelegateCommand(() => EnableCurve(saveState: true));
            }
            BaseMenuItemViewModel trendCurveMenuItem = new BaseMenuItemViewModel(curveMenuTitle, curveCommand);
            trendParentMenu.Children.Add(trendCurveMenuItem);

            // The crosshair-mode item exists only while the crosshair is visible.
            // _crosshairModeMenuItem is left unchanged when it is hidden.
            if (_chartViewModel.ChartDisplaySettings.IsCrosshairVisible)
            {
                TrendChartHorizontalCrosshairMode crosshairMode = _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode;
                string modeTitle = String.Empty;
                ICommand command = null;
                // Each command switches to the other mode: Vertical offers VerticalAndHorizontal,
                // and anything else offers Vertical. The title is chosen per branch to match the
                // current mode.
                if (crosshairMode == TrendChartHorizontalCrosshairMode.Vertical)
                {
                    modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalCrosshairModeMenuItemTitle", "Vertical crosshair");
                    command = new DelegateCommand(() => ChangeCrosshairMode(saveState: true, crosshairMode: TrendChartHorizontalCrosshairMode.VerticalAndHorizontal));
                }
                else
                {
                    modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalAndHorizontalCrosshairModeMenuItemTitle", "Vertical + Horizontal crosshair");
                    command = new DelegateCommand(() => ChangeCrosshairMode(saveState: true, crosshairMode: TrendChartHorizontalCrosshairMode.Vertical));
                }

                BaseMenuItemViewModel trendMenuItem = new BaseMenuItemViewModel(modeTitle, command);
                // Kept so CrosshairModeMenuItemEnabled can enable or disable this item later.
                _crosshairModeMenuItem = trendMenuItem;
                trendParentMenu.Children.Add(trendMenuItem);


            }

        }

        /// <summary>
        /// Reapplies crosshair settings from ChartDisplaySettings. A fresh CrosshairOptions
        /// replaces any earlier one, so a value line left from a previous mode disappears when
        /// IsHorizontalCrosshairEnabled is false.
        /// </summary>
        protected override void SetChartCrosshair()
        {
            _chart.CrosshairEnabled = _chartViewModel.ChartDisplaySettings.IsCrosshairVisible;
            _chart.CrosshairOptions = new CrosshairOptions();
            if (IsHorizontalCrosshairEnabled)
                _chart.CrosshairOptions.ShowValueLine = true;
            // The common label follows the mouse, shifted 60 units vertically from the pointer.
            _chart.CrosshairOptions.CommonLabelPosition = new CrosshairMousePosition();
            _chart.CrosshairOptions.CommonLabelPosition.Offset = new System.Windows.Point(0, 60);

            // Attaches the custom label formatting that replaces the DevExpress defaults. The
            // series set CrosshairLabelPattern to empty for this handler to fill in.
            _chart.CustomDrawCrosshair += chart_CustomDrawCrosshair;
        }

        /// <summary>
        /// Rewrites crosshair labels. When the first group holds more than one element, the first
        /// element's header shows the shared time and every element shows "name : value". When it
        /// holds exactly one element, that label carries name, time and value together. Range-area
        /// series append their second value, and exceptions are logged so drawing continues.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // Time
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    // time
                    CrosshairElementGroup datetime = e.CrosshairElementGroups[0];
                    // The first element's argument is the sample index under the pointer. It is
                    // mapped back to local time using the chart's local start/end and
                    // _chartNumberOfPoints, so an outdated point count would show the wrong time.
                    CrosshairElement element = datetime.CrosshairElements[0];
                    PQZDateTime timeInPoint = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, this._chartNumberOfPoints, element.SeriesPoint.NumericalArgument);
                    // When the displayed period crosses a daylight-saving change, the mapped time
                    // is shifted according to whether the period starts inside DST.
                    if(DateTimeUtils.IsDayLightSavingPeriodChanged(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime))
                    {
                        bool isDayLightSaving = false;
                        timeInPoint = DateTimeUtils.AdjustTimeAccordingDLS(DateTimeUtils.IsDateTimeWithinDLS(_chartViewModel.LocalStartTime, out isDayLightSaving), timeInPoint);
                    }
                    element.LabelElement.HeaderText = timeInPoint.DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);

                    // Hides the group's own header because the time is shown through the first
                    // element's HeaderText.
                    if (datetime.HeaderElement != null)
                        datetime.HeaderElement.Visible = false;

                    foreach (var parameterCrosshairElement in datetime.CrosshairElements)
                    {
                        // Each series stores its unit string in Tag. A missing Tag yields an empty
                        // unit string.
                        string unitsString = (parameterCrosshairElement.Series.Tag != null ? parameterCrosshairElement.Series.Tag.ToString() : String.Empty);
                        double numberToDisplay = parameterCrosshairElement.SeriesPoint.Value;
                        // For power-factor display this may rewrite both the unit string and the
                        // value, so the later unit checks and formatting use the normalized pair.
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsString, ref numberToDisplay, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        // Percentage units use the percentage precision setting, and every other
                        // unit uses the general number precision.
                        ushort decimalPlaces = (unitsString == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        string parameterValue = NumericFormatUtils.Format(numberToDisplay, unitsString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null, false);
                        parameterCrosshairElement.LabelElement.Text = parameterCrosshairElement.Series.DisplayName+" : " +parameterValue;

                        // Range-area series carry a second value per point, which is formatted and
                        // appended after the first.
                        if (parameterCrosshairElement.Series is RangeAreaSeries2D)
                        {
                            string unitsString1 = (parameterCrosshairElement.Series.Tag != null ? parameterCrosshairElement.Series.Tag.ToString() : String.Empty);
                            double numberToDisplay1 = RangeAreaSeries2D.GetValue2(parameterCrosshairElement.SeriesPoint);
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsString1, ref numberToDisplay1, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            ushort decimalPlaces1 = (unitsString1 == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                            parameterValue = NumericFormatUtils.Format(numberToDisplay1, unitsString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces1, null, false);
                            parameterCrosshairElement.LabelElement.Text += " " + parameterValue;
                        }

                    }
                }
                // Series
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    // time & parameter
                    CrosshairElement element = e.CrosshairElementGroups[0].CrosshairElements[0];
                    // Rounds the pointer's argument to the nearest whole index before mapping it
                    // to time. Math.Round uses banker's rounding by default, so 3.6 gives 4 and
                    // 2.5 gives 2.
                    int index = (int)Math.Round(element.SeriesPoint.NumericalArgument);
                    PQZDateTime timeInPoint = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, this._chartNumberOfPoints, index);
                    if(DateTimeUtils.IsDayLightSavingPeriodChanged(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime))
                    {
                        bool isDayLightSaving = false;
                        timeInPoint = DateTimeUtils.AdjustTimeAccordingDLS(DateTimeUtils.IsDateTimeWithinDLS(_chartViewModel.LocalStartTime, out isDayLightSaving), timeInPoint);
                    }
                    string time = timeInPoint.DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);

                    string unitsString = (element.Series.Tag != null ? element.Series.Tag.ToString() : String.Empty);
                    Double numberToDisplay = element.SeriesPoint.Value;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsString, ref numberToDisplay, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                    ushort decimalPlaces = (unitsString == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                    string parameterValue = NumericFormatUtils.Format(numberToDisplay, unitsString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null, false);
                    // In the single-element case the time is embedded in the label itself, because
                    // no shared header is set.
                    element.LabelElement.Text = element.Series.DisplayName + " " + time + " : " + parameterValue;

                    if (element.Series is RangeAreaSeries2D)
                    {
                        string unitsString1 = (element.Series.Tag != null ? element.Series.Tag.ToString() : String.Empty);
                        Double numberToDisplay1 = RangeAreaSeries2D.GetValue2(element.SeriesPoint);
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsString1, ref numberToDisplay1, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        ushort decimalPlaces1 = (unitsString == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        parameterValue = NumericFormatUtils.Format(numberToDisplay1, unitsString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces1, null, false);
                        element.LabelElement.Text += " " + parameterValue;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds a dashed gray line on the X axis at each daylight-saving transition inside the
        /// chart period, titled as a summer or winter change. Transition times are mapped onto the
        /// 0..nLines index scale so the lines align with the series points.
        /// </summary>
        private void AddDayLightSavingLines()
        {
            if (_chartViewModel.LocalEndTime - _chartViewModel.LocalStartTime > PQZTimeSpan.FromDays(30))
                return; // Day Light Saving notification lines are displayed only if period is less than or equal to 30 days
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram == null)
                return;
            // Uses the sample count as the scale. When it is 0 (no data), the axis range maximum
            // is used instead so lines can still be placed.
            double nLines = _chartNumberOfPoints;
            if (_chartNumberOfPoints == 0)
                nLines = GetAxisXRangeMaxValue();

            // Returns the transition instants with their direction for the local period. An empty
            // list adds no lines.
            List<Tuple<PQZDateTime, DayLightSavingType>> transitions = DateTimeUtils.GetTransactionDatesForTimeRange(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime);
            foreach (Tuple<PQZDateTime, DayLightSavingType> t  in transitions)
            {
                PQZDateTime endTime = _chartViewModel.LocalEndTime;
                // The line's axis value is the transition time mapped between the period's start
                // and end onto 0..nLines. The empty string is the constant line's initial title
                // text, which is replaced just below.
                ConstantLine line = new ConstantLine(DateTimeUtils.MapPQZDateTimeToNumeric(_chartViewModel.LocalStartTime, endTime, t.Item1, 0, nLines), "");
                line.Title = new ConstantLineTitle();
                line.Title.Alignment = ConstantLineTitleAlignment.Far;
                // Start transitions get the summer label and every other transition the winter
                // label, each translatable with an English default.
                line.Title.Content = (t.Item2 == DayLightSavingType.Start ? TranslationManager.Instance.TranslateOrSetDefault("Investigation_TrendChart_DayLightSavingTimeStartTitle", "Summer time +01:00:00") : TranslationManager.Instance.TranslateOrSetDefault("Investigation_TrendChart_DayLightSavingTimeEndTitle", "Winter time -01:00:00"));
                line.Title.Foreground = System.Windows.Media.Brushes.Black;
                line.LineStyle = new DevExpress.Xpf.Charts.LineStyle();
                line.Brush = System.Windows.Media.Brushes.Gray;
                // A single dash length of 3 makes an evenly dashed line, which sets it apart from
                // data series.
                line.LineStyle.DashStyle = new System.Windows.Media.DashStyle() { Dashes = new DoubleCollection(new double[] { 3 })};
                line.LineStyle.Thickness = 1;
                diagram.AxisX.ConstantLinesInFront.Add(line);
        }
        }

        /// <summary>
        /// Removes every ConstantLinesInFront entry on the X axis, not only DST lines. Anything
        /// else placed in that collection is lost on each rebuild.
        /// </summary>
        private void ClearDayLightSavingLines()
        {
            if (_chart != null)
            {
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                if (diagram == null)
                    return;
                diagram.AxisX.ConstantLinesInFront.Clear();
            }
        }

        /// <summary>
        /// Clears the DST lines before base cleanup, so a rebuild never duplicates them.
        /// </summary>
        protected override void ClearChartItems()
        {
            ClearDayLightSavingLines();
            base.ClearChartItems();
        }

        /// <summary>
        /// Sets _chartNumberOfPoints to the largest sample count among workspace sources whose Data
        /// is SeriesData. It adds one when that count exceeds 1. For example, sources with 10 and 7
        /// samples give 11, a single-sample source gives 1, and an empty or null workspace gives 0.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            if (ParametersChartVM.Workspace == null || ParametersChartVM.Workspace.Count == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }
            int maxPointsCount = 0;
            foreach (MeasurementParameterDataSource dataSource in ParametersChartVM.Workspace)
            {
                SeriesData data = dataSource.Data as SeriesData;
                if (data != null)
                {
                    if (data.Points.Count > maxPointsCount)
                        maxPointsCount = data.Points.Count;
                }
            }
            _chartNumberOfPoints = maxPointsCount;
            // The extra slot matches the builders' trailing point at index Count, so the index
            // scale runs 0..Count. A single sample gets no trailing point, so it keeps a count of
            // 1.
            if (_chartNumberOfPoints > 1)
                _chartNumberOfPoints++;
        }

        #region Create Series

        /// <summary>
        /// A resolution with a value other than AUTO uses the NonAuto builder, which inserts gap
        /// points before NaN runs. A null resolution or AUTO uses the Auto builder.
        /// </summary>
        protected override XYSeries2D CreateLineSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            if (TrendChartVM.Resolution.HasValue)
            {
                if (TrendChartVM.Resolution.Value != IntervalSynchronized.AUTO)
                    return CreateLineSeriesResolutionNonAuto(parameterDataSource, isNeedNormalize);
            }
            return CreateLineSeriesResolutionAuto(parameterDataSource, isNeedNormalize);
        }

        /// <summary>
        /// Chooses the builder by the same rule as CreateLineSeries, but for min/max range-area
        /// series.
        /// </summary>
        protected override XYSeries2D CreateAreaSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            if (TrendChartVM.Resolution.HasValue)
            {
                if (TrendChartVM.Resolution.Value != IntervalSynchronized.AUTO)
                    return CreateAreaSeriesResolutionNonAuto(parameterDataSource, isNeedNormalize);
            }
            return CreateAreaSeriesResolutionAuto(parameterDataSource, isNeedNormalize);
        }

        /// <summary>
        /// Builds a line series with one point per sample at x = index. Normalized data is scaled
        /// to percent of nominal. Angles go through GetAnglePoints, and power-factor values are
        /// rounded and cap/ind-normalized. The other branches append a trailing copy of the last
        /// value at index Count, and markers are shown for small series.
        /// </summary>
        protected XYSeries2D CreateLineSeriesResolutionAuto(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            LineSeries2D series = new LineSeries2D();

            if (parameterDataSource.Color.HasValue)
                series.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            series.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            // An empty pattern leaves label text entirely to chart_CustomDrawCrosshair.
            series.CrosshairLabelPattern = "";

            series.ArgumentScaleType = ScaleType.Numerical;

            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                int i;
                // Values become percent of nominal. For example, Y = 253 with Nominal = 230 gives
                // 110, and the nominal is appended to the legend name.
                if (isNeedNormalize)
                {
                    for (i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                        // In step mode this adds a copy of the value at the next index, producing
                        // a flat segment followed by a vertical jump. For example, samples 2 then
                        // 5 give (0,2),(1,2),(1,5).
                        LineSeriesDuplicatePoint(series, (data.Points[i].Y / data.Nominal) * 100, data, i);
                    }
                    series.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    List<float> points = CommonInvestigationUtils.GetAnglePoints(data.Points, parameterDataSource.IsAnalogIO);
                    for (i = 0; i < points.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, points[i]);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, points[i], data, i);
                    }
                    // The trailing point at index Count extends the last value by one slot. With 3
                    // samples this adds (3, value of sample 2), matching the Count+1 scale from
                    // UpdateNumberOfPointsInChart.
                    if (points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, points[i - 1]);
                        series.Points.Add(seriesPoint);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PowerFactor.ToString())
                {
                    // Rounds each sample's Y to 6 decimals and writes it back into data.Points, so
                    // the data source itself holds the rounded values afterward.
                    for (int j = 0; j < data.Points.Count; j++)
                    {
                        FENROBEX.CommonUI.Data.Point tmp = data.Points[j];
                        tmp.Y = (float)Math.Round(data.Points[j].Y, 6);
                        data.Points[j] = tmp;
                    }

                    // Maps power-factor samples to the capacitive/inductive display mode chosen in
                    // the investigation settings before plotting.
                    var dataNormalized = CommonChartUtils.NormalizeCapIndPoints(data.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    for (i = 0; i < dataNormalized.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, Math.Round(dataNormalized[i].Y, 6));
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, dataNormalized[i].Y, data, i);
                    }
                    if (dataNormalized.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, dataNormalized[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                else
                {
                    for (i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i].Y);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, data.Points[i].Y, data, i);
                    }
                    if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                // Markers are decided from the raw samples, not the plotted points. For example,
                // 12 valid values among 100 samples turn markers on.
                int countOfNotNanValues = data.Points.Where(p => !float.IsNaN(p.Y)).Count();
                if (countOfNotNanValues > 0 && countOfNotNanValues < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                    series.MarkerVisible = true;
            }
            return series;
        }

        /// <summary>
        /// Builds a range-area series where each point's first value comes from data.Points and its
        /// second from data.MaxPoints at the same index. MaxPoints must therefore have at least as
        /// many entries as Points. The branches and trailing point follow the same pattern as the
        /// line builder.
        /// </summary>
        protected XYSeries2D CreateAreaSeriesResolutionAuto(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            RangeAreaSeries2D series = new RangeAreaSeries2D();
            series.Marker1Visible = false;
            series.Marker2Visible = false;

            if (parameterDataSource.Color.HasValue)
                series.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            series.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            series.CrosshairLabelPattern = "";

            // In UI debug mode the series gets a name built from parameter, units and component
            // ID, with '.', ':' and '-' replaced or removed so none of them appears in the name.
            if (FENROBEXClientWorkspace.Instance.UIDebug == true)
            {
                string unitsName = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(parameterDataSource.Units);
                series.Name = parameterDataSource.Parameter.ToString().Replace(".", "LLL").Replace(":", "MMM") + "NNN" + unitsName +"OOO" + parameterDataSource.ComponentID.ToString().Replace("-","");
            }

            series.ArgumentScaleType = ScaleType.Numerical;

            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                int i;
                if (isNeedNormalize)
                {
                    for (i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        // Both edges of the band are scaled by the same nominal. For example, min
                        // 230 and max 253 with nominal 230 give 100 and 110.
                        RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y / data.Nominal) * 100, (data.MaxPoints[i].Y / data.Nominal) * 100);
                    }
                    if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i - 1].Y / data.Nominal) * 100);
                        RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i - 1].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                    }
                    series.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }

                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    bool isAnalogIO;
                    if (parameterDataSource.ChannelType.Value == ChannelTypeEnum.CH_STATUS_MONITORING)
                        isAnalogIO = true;
                    else
                        isAnalogIO = (parameterDataSource.ChannelType.Value == ChannelTypeEnum.CH_ANALOG_INPUTS);

                    // Minimum and maximum sequences are converted independently and then paired by
                    // index, so both lists must have matching lengths.
                    List<float> pointsMin = CommonInvestigationUtils.GetAnglePoints(data.Points, parameterDataSource.IsAnalogIO);
                    List<float> pointsMax = CommonInvestigationUtils.GetAnglePoints(data.MaxPoints, parameterDataSource.IsAnalogIO);

                    for (i = 0; i < pointsMin.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, pointsMin[i]);
                        RangeAreaSeries2D.SetValue2(seriesPoint, pointsMax[i]);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (pointsMin[i]), (pointsMax[i]));
                    }
                    if (pointsMin.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, pointsMin[i - 1]);
                        RangeAreaSeries2D.SetValue2(seriesPoint, pointsMax[i - 1]);
                        series.Points.Add(seriesPoint);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PowerFactor.ToString())
                {
                    // Min and max are normalized separately with the same display mode. Unlike the
                    // line builder, the samples are not rounded first.
                    var dataMinNormalized = CommonChartUtils.NormalizeCapIndPoints(data.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    var dataMaxNormalized = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    for (i = 0; i < dataMinNormalized.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i].Y);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, dataMinNormalized[i].Y, dataMaxNormalized[i].Y);
                    }
                    if (dataMinNormalized.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i - 1].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                else
                {
                    for (i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i].Y);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y), (data.MaxPoints[i].Y));
                    }
                    if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i - 1].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                int countOfNotNanValues = data.Points.Where(p => !float.IsNaN(p.Y)).Count();
                if (countOfNotNanValues > 0 && countOfNotNanValues < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                {
                    series.Marker1Visible = true;
                    series.Marker2Visible = true;
                }
            }
            return series;
        }

        /// <summary>
        /// Builds a line series for an explicit resolution. Besides the Auto builder's steps, it
        /// inserts a gap point just before each transition from a valid value to NaN, so the line
        /// holds its last value up to the gap. A single sample yields exactly one point with no
        /// duplicate or trailing point.
        /// </summary>
        protected XYSeries2D CreateLineSeriesResolutionNonAuto(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            LineSeries2D series = new LineSeries2D();
            // Starts at index 0. The single-sample and first-point branches read index 0 before
            // the loop reuses i from 1.
            int i = 0;

            if (parameterDataSource.Color.HasValue)
                series.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            series.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            series.CrosshairLabelPattern = "";

            series.ArgumentScaleType = ScaleType.Numerical;

            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                if (isNeedNormalize)
                {
                    // A lone sample gets one point and nothing else. An empty series adds no
                    // points but still gets the nominal legend suffix.
                    if (data.Points.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                    }
                    else if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, (data.Points[i].Y / data.Nominal) * 100, data, i);

                        for (i = 1; i < data.Points.Count; i++)
                        {
                            if (!float.IsNaN(data.Points[i - 1].Y) && float.IsNaN(data.Points[i].Y))
                            {
                                // Placed at i - 0.001 with the previous value. For example, valid
                                // 5 at index 3 followed by NaN at 4 adds (3.999, 5), so the line
                                // ends right at the gap's edge.
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, (data.Points[i - 1].Y / data.Nominal) * 100);
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                            series.Points.Add(seriesPoint);
                            LineSeriesDuplicatePoint(series, (data.Points[i].Y / data.Nominal) * 100, data, i);
                        }
                        // After the loop, i equals Count, so this repeats the last value at index
                        // Count like the Auto builder's trailing point.
                        seriesPoint = new SeriesPoint((Double)i, (data.Points[i - 1].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                    }
                    series.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }
                // angle every part bigger then 180 then split
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    List<float> points = CommonInvestigationUtils.GetAnglePoints(data.Points, false);
                    if (points.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, points[i]);
                        series.Points.Add(seriesPoint);
                    }
                    else if (points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, points[i]);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, points[i], data, i);

                        for (i = 1; i < points.Count; i++)
                        {
                            if (!float.IsNaN(points[i - 1]) && float.IsNaN(points[i]))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, (points[i - 1]));
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint(i, points[i]);
                            series.Points.Add(seriesPoint);
                            LineSeriesDuplicatePoint(series, points[i], data, i);
                        }
                        seriesPoint = new SeriesPoint(i, points[i - 1]);
                        series.Points.Add(seriesPoint);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PowerFactor.ToString())
                {
                    // Power-factor samples are normalized to the configured cap/ind display but,
                    // unlike the Auto line builder, are not rounded first.
                    var dataNormalized = CommonChartUtils.NormalizeCapIndPoints(data.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    if (dataNormalized.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, dataNormalized[i].Y);
                        series.Points.Add(seriesPoint);
                    }
                    else if (dataNormalized.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, dataNormalized[i].Y);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, dataNormalized[i].Y, data, i);

                        for (i = 1; i < dataNormalized.Count; i++)
                        {
                            if (!float.IsNaN(dataNormalized[i - 1].Y) && float.IsNaN(dataNormalized[i].Y))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, (dataNormalized[i - 1].Y));
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint(i, dataNormalized[i].Y);
                            series.Points.Add(seriesPoint);
                            LineSeriesDuplicatePoint(series, dataNormalized[i].Y, data, i);
                        }
                        seriesPoint = new SeriesPoint(i, dataNormalized[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                else
                {
                    if (data.Points.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, data.Points[i].Y);
                        series.Points.Add(seriesPoint);
                    }
                    else if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(i, data.Points[i].Y);
                        series.Points.Add(seriesPoint);
                        LineSeriesDuplicatePoint(series, data.Points[i].Y, data, i);

                        for (i = 1; i < data.Points.Count; i++)
                        {
                            if (!float.IsNaN(data.Points[i - 1].Y) && float.IsNaN(data.Points[i].Y))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, (data.Points[i - 1].Y));
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint(i, data.Points[i].Y);
                            series.Points.Add(seriesPoint);
                            LineSeriesDuplicatePoint(series, data.Points[i].Y, data, i);
                        }
                        seriesPoint = new SeriesPoint(i, data.Points[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                int countOfNotNanValues = data.Points.Where(p => !float.IsNaN(p.Y)).Count();
                if (countOfNotNanValues > 0 && countOfNotNanValues < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                    series.MarkerVisible = true;
            }
            return series;
        }

        // point pointIndex
        // next point pointIndex+1
        // add copy of next point (from pointIndex+1)
        private void LineSeriesDuplicatePoint(LineSeries2D seriesXY2D, float pointValue, SeriesData seriesData, int pointIndex)
        {
            // Adds a point only when a next sample exists, curve mode is off and the series has
            // fewer than 50 samples. The point sits at pointIndex + 1 with the current value, and
            // the chart later draws the real next value at the same x, forming a step.
            if ((pointIndex + 1 < seriesData.Points.Count) && !IsCurveEnabled && seriesData.Points.Count < MAX_POINTS_COUNT_TO_DISABLED_CURVE)
            {
                SeriesPoint seriesPoint = new SeriesPoint(pointIndex + 1, (double)pointValue);
                seriesXY2D.Points.Add(seriesPoint);
            }
        }
        /// <summary>
        /// Range-area counterpart of LineSeriesDuplicatePoint. It copies both the min and max
        /// values to the next index under the same three conditions, so the band is drawn as flat
        /// steps.
        /// </summary>
        private void AreaSeriesDuplicatePoint(RangeAreaSeries2D seriesXY2D, SeriesData seriesData, int pointIndex, float pointValue, float pointValue2)
        {
            if ((pointIndex + 1 < seriesData.Points.Count) && !IsCurveEnabled && seriesData.Points.Count < MAX_POINTS_COUNT_TO_DISABLED_CURVE)
            {
                SeriesPoint seriesPoint = new SeriesPoint(pointIndex + 1, (double)pointValue);
                RangeAreaSeries2D.SetValue2(seriesPoint, (double)pointValue2);
                seriesXY2D.Points.Add(seriesPoint);
            }
        }

        /// <summary>
        /// Builds a min/max range-area series for an explicit resolution. It uses the same
        /// single-sample, gap-point and trailing-point rules as the NonAuto line builder, with each
        /// point's second value taken from MaxPoints or its converted counterpart at the same
        /// index.
        /// </summary>
        protected XYSeries2D CreateAreaSeriesResolutionNonAuto(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            RangeAreaSeries2D series = new RangeAreaSeries2D();
            series.Marker1Visible = false;
            series.Marker2Visible = false;
            int i = 0;

            if (parameterDataSource.Color.HasValue)
                series.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            series.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            series.CrosshairLabelPattern = "";

            if (FENROBEXClientWorkspace.Instance.UIDebug == true)
            {
                string unitsName = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(parameterDataSource.Units);
                series.Name = parameterDataSource.Parameter.ToString().Replace(".", "LLL").Replace(":", "MMM") + "NNN" + unitsName + "OOO" + parameterDataSource.ComponentID.ToString().Replace("-","");
            }

            series.ArgumentScaleType = ScaleType.Numerical;

            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                if (isNeedNormalize)
                {
                    // A single sample gives one band point. Counts above one get gap points keyed
                    // on NaN in the min sequence only, each carrying the previous max as its
                    // second value.
                    if (data.Points.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                    }
                    else if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                        RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y / data.Nominal) * 100, (data.MaxPoints[i].Y / data.Nominal) * 100);
                        for (i = 1; i < data.Points.Count; i++)
                        {
                            if (!float.IsNaN(data.Points[i - 1].Y) && float.IsNaN(data.Points[i].Y))
                            {
                                // Gap detection looks only at the min values. A NaN that appears
                                // only in MaxPoints adds no gap point.
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, (data.Points[i - 1].Y / data.Nominal) * 100);
                                RangeAreaSeries2D.SetValue2(gapPoint, (data.MaxPoints[i - 1].Y / data.Nominal) * 100);
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint((Double)i, (data.Points[i].Y / data.Nominal) * 100);
                            RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i].Y / data.Nominal) * 100);
                            series.Points.Add(seriesPoint);
                            AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y / data.Nominal) * 100, (data.MaxPoints[i].Y / data.Nominal) * 100);
                        }
                        seriesPoint = new SeriesPoint((Double)i, (data.Points[i - 1].Y / data.Nominal) * 100);
                        RangeAreaSeries2D.SetValue2(seriesPoint, (data.MaxPoints[i - 1].Y / data.Nominal) * 100);
                        series.Points.Add(seriesPoint);
                    }
                    series.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }

                // angle every part bigger then 180 then split
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    List<float> pointsMin = CommonInvestigationUtils.GetAnglePoints(data.Points, false);
                    List<float> pointsMax = CommonInvestigationUtils.GetAnglePoints(data.MaxPoints, false);
                    if (pointsMin.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, pointsMin[i]);
                        RangeAreaSeries2D.SetValue2(seriesPoint, pointsMax[i]);
                        series.Points.Add(seriesPoint);
                    }
                    else if (pointsMin.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, pointsMin[i]);
                        RangeAreaSeries2D.SetValue2(seriesPoint, (pointsMax[i]));
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (pointsMin[i]), (pointsMax[i]));
                        for (i = 1; i < pointsMin.Count; i++)
                        {
                            if (!float.IsNaN(pointsMin[i - 1]) && float.IsNaN(pointsMin[i]))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, pointsMin[i - 1]);
                                RangeAreaSeries2D.SetValue2(gapPoint, (pointsMax[i - 1]));
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint((Double)i, pointsMin[i]);
                            RangeAreaSeries2D.SetValue2(seriesPoint, (pointsMax[i]));
                            series.Points.Add(seriesPoint);
                            AreaSeriesDuplicatePoint(series, data, i, (pointsMin[i]), (pointsMax[i]));
                        }
                        seriesPoint = new SeriesPoint((Double)i, (pointsMin[i - 1]));
                        RangeAreaSeries2D.SetValue2(seriesPoint, (pointsMax[i - 1]));
                        series.Points.Add(seriesPoint);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PowerFactor.ToString())
                {
                    var dataMinNormalized = CommonChartUtils.NormalizeCapIndPoints(data.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    var dataMaxNormalized = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    if (dataMinNormalized.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i].Y);
                        series.Points.Add(seriesPoint);
                    }
                    else if (dataMinNormalized.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i].Y);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (dataMinNormalized[i].Y), (dataMaxNormalized[i].Y));
                        for (i = 1; i < dataMinNormalized.Count; i++)
                        {
                            if (!float.IsNaN(dataMinNormalized[i - 1].Y) && float.IsNaN(dataMinNormalized[i].Y))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, dataMinNormalized[i - 1].Y);
                                RangeAreaSeries2D.SetValue2(gapPoint, (dataMaxNormalized[i - 1].Y));
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i].Y);
                            RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i].Y);
                            series.Points.Add(seriesPoint);
                            AreaSeriesDuplicatePoint(series, data, i, (dataMinNormalized[i].Y), (dataMaxNormalized[i].Y));
                        }
                        seriesPoint = new SeriesPoint((Double)i, dataMinNormalized[i - 1].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, dataMaxNormalized[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                else
                {
                    if (data.Points.Count == 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i].Y);
                        series.Points.Add(seriesPoint);
                    }
                    if (data.Points.Count > 1)
                    {
                        SeriesPoint seriesPoint = new SeriesPoint((Double)i, data.Points[i].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i].Y);
                        series.Points.Add(seriesPoint);
                        AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y), (data.MaxPoints[i].Y));

                        for (i = 1; i < data.Points.Count; i++)
                        {
                            if (!float.IsNaN(data.Points[i - 1].Y) && float.IsNaN(data.Points[i].Y))
                            {
                                SeriesPoint gapPoint = new SeriesPoint(i - REDUCE_FROM_INDEX, data.Points[i - 1].Y);
                                RangeAreaSeries2D.SetValue2(gapPoint, data.MaxPoints[i - 1].Y);
                                series.Points.Add(gapPoint);
                            }
                            seriesPoint = new SeriesPoint((Double)i, data.Points[i].Y);
                            RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i].Y);
                            series.Points.Add(seriesPoint);
                            AreaSeriesDuplicatePoint(series, data, i, (data.Points[i].Y), (data.MaxPoints[i].Y));
                        }
                        seriesPoint = new SeriesPoint((Double)i, data.Points[i - 1].Y);
                        RangeAreaSeries2D.SetValue2(seriesPoint, data.MaxPoints[i - 1].Y);
                        series.Points.Add(seriesPoint);
                    }
                }
                int countOfNotNanValues = data.Points.Where(p => !float.IsNaN(p.Y)).Count();
                if (countOfNotNanValues > 0 && countOfNotNanValues < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                {
                    series.Marker1Visible = true;
                    series.Marker2Visible = true;
                }
            }
            return series;
        }

        /// <summary>
        /// With saveState, switching to Segment changes the stored mode and rebuilds the whole
        /// chart, because step duplicates are created only while the series are built. The menu is
        /// then rebuilt so the toggle offers enabling again.
        /// </summary>
        private void DisableCurve(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.CurveMode = ChartCurveMode.Segment;
                // The rebuild is synchronous and itself calls SetToolsMenu. The extra call after
                // it rebuilds the menu again even when saveState is false.
                ChartDataUpdatedEventHandlerAsync();
            }

            SetToolsMenu();
        }

        /// <summary>
        /// Mirror of DisableCurve: it stores Curve mode and rebuilds so duplicate step points are
        /// left out.
        /// </summary>
        private void EnableCurve(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.CurveMode = ChartCurveMode.Curve;
                ChartDataUpdatedEventHandlerAsync();
            }

            SetToolsMenu();
        }
        /// <summary>
        /// Stores the new horizontal-crosshair mode and reapplies crosshair options without
        /// rebuilding series, since only the value-line setting changes. The menu is refreshed so
        /// the toggle shows the other mode.
        /// </summary>
        public void ChangeCrosshairMode(bool saveState, TrendChartHorizontalCrosshairMode crosshairMode)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode = crosshairMode;
                SetChartCrosshair();
            }

            SetToolsMenu();
        }

        #endregion//Create Series

        #endregion//Private Methods

        #region IPQZExportChartBehavior Methods
        /// <summary>
        /// Supplies extra data for chart export. Summary awaits the trend view model's summary,
        /// angle and power-factor modes come from the global investigation settings, and any other
        /// request type returns null.
        /// </summary>
        public override async Task<Object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            switch (additionalDataType)
            {
                case ExportAdditionalDataType.Summary:
                    return  await TrendChartVM.GetTrendChartSummary();
                case ExportAdditionalDataType.AngleMode:
                    return  FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
                case ExportAdditionalDataType.PowerFactorDisplayMode:
                    return  FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                default:
                    return null;
            }
        }
        #endregion//IPQZExportChartBehavior Methods

        /// <summary>
        /// Subscribes to the view model's "set as last" notification only when it is a
        /// TrendChartViewModel. Otherwise legend and layout are never adjusted by Tcvm_SetLast.
        /// </summary>
        protected override void InitBehaivior()
        {
            base.InitBehaivior();

            TrendChartViewModel tcvm = this._chartViewModel as TrendChartViewModel;
            if (tcvm != null)
                tcvm.SetTrendChartAsLastEvent += Tcvm_SetLast;
        }

        /// <summary>
        /// Applies the legend and layout rules for whether this chart is the last in its view, and
        /// records the flag on the view model. The last chart shows its legend per settings and
        /// disables AutoLayout in Fill mode. Other charts hide the legend in Fill mode and keep
        /// AutoLayout on.
        /// </summary>
        private void Tcvm_SetLast(object sender, ShowHideAxisXArgs e)
        {
            try
            {
                TrendChartViewModel tcvm = this._chartViewModel as TrendChartViewModel;
                // For example, with Fill mode and the legend setting on, the last chart shows its
                // legend with AutoLayout off, while the others hide their legends with AutoLayout
                // on.
                if (e.IsLast)
                {
                    tcvm.IsLast = true;
                    _chart.Legend.Visibility = tcvm.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
                    if (tcvm.ParentInvestigationView.ViewDisplaySettings.BestFitMode == FitModeEnum.Fill)
                        _chart.AutoLayout = false;
                    else
                        _chart.AutoLayout = true;
                }
                else
                {
                    tcvm.IsLast = false;
                    // Outside Fill mode a non-last chart keeps its own legend setting, so every
                    // chart can show a legend.
                    if (tcvm.ParentInvestigationView.ViewDisplaySettings.BestFitMode == FitModeEnum.Fill)
                        _chart.Legend.Visibility = Visibility.Collapsed;
                    else
                        _chart.Legend.Visibility = tcvm.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
                    _chart.AutoLayout = true;
                }
            }

            catch (Exception ex)
            {
                // Failures are only logged, so a missing parent view or legend leaves the chart's
                // previous layout in place.
                UILoggerUtils.LogException(ex);
            }

        }
    }
}
