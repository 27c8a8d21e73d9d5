/*
 * Lets a user mark time ranges as shaded strips on a chart diagram's X axis, and keeps the same
 * ranges in step across sibling charts of one view. A middle-button drag creates a strip and a
 * RangeMeasurement, stored by Guid in _stripsDict. A middle click inside a range deletes it, a
 * left click publishes a selection, and a left double click asks for a cloned view of the range.
 * Most changes are published on the shared Prism event aggregator, and instances on other charts
 * of the same view, chart type and pane type mirror them. Ranges hold both times and numeric x
 * values, converted with DateTimeUtils against the chart window and the last point's x value, and
 * the legend is rebuilt from _stripsDict after changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Investigation.ViewModels;
using System.Reflection;
using FENROBEX.CommonUI.Utils;
using TelroLor;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using FENROBEX.Client.Investigation.Utils;
using Microsoft.Practices.Prism.Events;
using System.Windows;
// ReSharper disable CompareOfFloatsByEqualityOperator
namespace FENROBEX.Client.Investigation.Behaviors
{
    public class TimeRangeEvents
    {
        #region members
        /// <summary>
        /// Press-to-release time under which a middle-button release counts as a click rather than
        /// the end of a drag.
        /// </summary>
        private const int MOUSE_SHORT_CLICK_MS = 200; // in ms
        /// <summary>
        /// Smallest span, in x-axis numerical argument units, that a quickly released strip must
        /// cover to be kept; narrower ones are discarded.
        /// </summary>
        private const int MIN_PIXELS_TO_DRAW = 5;
        /// <summary>
        /// Must match the length of GREEN_SHADES, since color indexes are taken modulo this value.
        /// </summary>
        private const int NUM_COLOR_SHADES = 6;
        private XYDiagram2D _diagram;
        /// <summary>
        /// Strip colors, picked in rotation: a counter of 7 gives 7 % 6 = 1, the second shade. Fill
        /// brushes use the color at 0.1 opacity while the border uses it solid.
        /// </summary>
        private readonly Color[] GREEN_SHADES = new Color[] { Color.FromRgb(0, 255, 0), Color.FromRgb(0, 100, 0), Color.FromRgb(154, 205, 50), Color.FromRgb(0, 255, 127), Color.FromRgb(143, 188, 143), Color.FromRgb(128, 128, 0) };
        private ChartViewModelBase _chartViewModel = null;
        private InvestigationViewViewModel _investigationViewVM = null;
        private RealTimeInvestigationViewViewModel _rtInvestigaionViewVM = null;
        /// <summary>
        /// The range being drawn between a middle-button press and its release; null at other
        /// times, which MouseUp reads as no drag in progress.
        /// </summary>
        private RangeMeasurement _currentRange = null;
        /// <summary>
        /// All ranges shown on this chart, keyed by range ID; each strip's Tag holds the same Guid,
        /// which is how strips on the axis are matched back to entries.
        /// </summary>
        private Dictionary<Guid, RangeMeasurement> _stripsDict;
        /// <summary>
        /// Times the middle-button press; replaced with a new instance on each middle press that
        /// passes the query check.
        /// </summary>
        private Stopwatch _stopwatch;
        /// <summary>
        /// Set when a middle press creates a new strip and cleared on release; MouseMove widens the
        /// strip only while it is set.
        /// </summary>
        private bool _isValid = false;
        /// <summary>
        /// Rotation index for the next strip color; advanced for each strip created by a press here
        /// and settable through SetCountTR.
        /// </summary>
        private int _countTR = 0;
        /// <summary>
        /// Date-time pattern without milliseconds, read once from localization settings, used for
        /// the From and To parts of legend labels.
        /// </summary>
        protected readonly string DATE_TIME_FORMAT_WITHOUT_MILLISECONDS
            = LocalizationSettings.Instance.TimeFormatProvider
                .GetDateTimeFormat(DateTimeFormatOptionEnum.Custom_DD_MM_YYYY_HH_mm_ss);
        public ChartControl ParentChart { get; set; }

        public Dictionary<Guid, RangeMeasurement> StripsDict
        {
            get { return _stripsDict; }
            set 
            { 
                _stripsDict = value; 
                // Replacing the whole dictionary rebuilds the legend at once; strips are not added
                // to the axis here, DrawTimeRanges or TimeRangeResizeAll does that.
                RedrawChartLegend();
            }
        }

        /// <summary>
        /// Start of the chart's visible time window: the selected start date of an investigation
        /// view, otherwise the start of the real-time view's synchronized data. Paired with
        /// ChartEndTime in every time-to-x conversion here.
        /// </summary>
        public PQZDateTime ChartStartTime
        {
            get
            {
                if (null != _investigationViewVM)
                {
                    return new PQZDateTime( _investigationViewVM.SelectedStartDate);
                }
                return  _rtInvestigaionViewVM.TimeSyncObj.StartTimeOfData;
            }
        }

        public PQZDateTime ChartEndTime
        {
            get
            {
                if (null != _investigationViewVM)
                {
                    return new PQZDateTime (_investigationViewVM.SelectedEndDate);
                }
                return _rtInvestigaionViewVM.TimeSyncObj.EndTimeOfData;
            }
        }

        /// <summary>
        /// Identifies the parent view, investigation or real-time; event payloads carry it so only
        /// charts of the same view react.
        /// </summary>
        public Guid _investigationViewID
        {
            get
            {
                if (null != _investigationViewVM)
                {
                    return _investigationViewVM.ID;
                }
                return _rtInvestigaionViewVM.ID;
            }
        }

        /// <summary>
        /// Real-time views always report NormalView, so their ranges only match sources that report
        /// that pane type.
        /// </summary>
        public DualPaneViewType SourceViewDualPaneType
        {
            get
            {
                if (null != _investigationViewVM)
                {
                    return _investigationViewVM.DualPaneViewType;
                }
                return DualPaneViewType.NormalView;
            }
        }
        #endregion
        #region ctor
        public TimeRangeEvents(XYDiagram2D diagram)
        {
            _diagram = diagram;
            _stripsDict = new Dictionary<Guid, RangeMeasurement>();
            _stopwatch = new Stopwatch();
            _isValid = false;
            _countTR = 0;
            // The diagram's DataContext decides everything else; if it is not a ChartViewModelBase
            // the constructor stops here with no parent view model and no event subscriptions.
            _chartViewModel = _diagram.DataContext as ChartViewModelBase;

            if (null == _chartViewModel) return;

            // Real-time trend charts reach their parent through ParentRTInvestigationView; all
            // other chart view models are treated as investigation views, and the as-cast gives
            // null when the parent is of another type.
            if (_chartViewModel is RealTimeTrendChartViewModel)
            {
                RealTimeTrendChartViewModel rtVM = _chartViewModel as RealTimeTrendChartViewModel;
                _rtInvestigaionViewVM = rtVM.ParentRTInvestigationView;
            }
            else
            {
                _investigationViewVM = _chartViewModel.ParentInvestigationView as InvestigationViewViewModel;
            }
            // Every instance subscribes to the same events, so each handler checks IDs in the
            // payload to decide whether the event concerns this chart.
            _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureEvent>().Subscribe(TimeRangeMeasureOnDifferentChart);
            _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureDrewLegendEvent>().Subscribe(OnRedrawChartLegend);
            _chartViewModel.EventAggregator.GetEvent<TimeRangesClearedEvent>().Subscribe(TimeRangesClearedEventHandler);
            _chartViewModel.EventAggregator.GetEvent<TimeRangeRemovedEvent>().Subscribe(TimeRangeRemovedEventHadler);
        }
        #endregion
        #region methods
        public void StartListening()
        {
            // Detaching first makes repeated calls harmless, since removing a handler that is not
            // attached does nothing; each handler ends up attached once.
            _diagram.MouseDown -= _diagram_MouseDown;
            _diagram.MouseMove -= _diagram_MouseMove;
            _diagram.MouseUp -= _diagram_MouseUp;
            _diagram.MouseDoubleClick -= _diagram_MouseDoubleClick;

            _diagram.MouseDown += _diagram_MouseDown;
            _diagram.MouseMove += _diagram_MouseMove;
            _diagram.MouseUp += _diagram_MouseUp;
            _diagram.MouseDoubleClick += _diagram_MouseDoubleClick;
        }

        public void StopListening()
        {
            // Only the diagram mouse handlers are detached; the aggregator subscriptions made in
            // the constructor keep updating this chart from other charts.
            _diagram.MouseDown -= _diagram_MouseDown;
            _diagram.MouseMove -= _diagram_MouseMove;
            _diagram.MouseUp -= _diagram_MouseUp;
            _diagram.MouseDoubleClick -= _diagram_MouseDoubleClick;
            
        }
        public void SetCountTR(int count)
        {
            // Sets the rotation index for the next strip color, e.g. 0 restarts at the first
            // shade.
            _countTR = count;
        }

        public void DrawTimeRanges()
        {
            // Puts back on the axis any range in _stripsDict whose strip is not already there,
            // matched by Tag; used after the axis was emptied or when an update arrives for a
            // known range.
            if ((null != _stripsDict) && (_stripsDict.Count > 0))
            {
                foreach (var tr in _stripsDict.Values)
                {
                    if (!IsStripExist(tr.ID))
                    {
                        _diagram.AxisX.Strips.Add(tr.Strip);
                    }
                }
            }
        }

        private bool IsStripExist(Guid id)
        {
            // Scans the axis strips for one whose Tag equals the Tag of the strip stored under id;
            // id must be a key of _stripsDict or the indexer throws.
            for (int i = 0; i < _diagram.AxisX.Strips.Count; i++)
            {
                if (_diagram.AxisX.Strips[i].Tag == _stripsDict[id].Strip.Tag)
                {
                    return true;
                }
            }
            return false;
        }
        private void _diagram_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_chartViewModel.IsQueryRunningOnView)
            {
                return; //..we don't allow clone view while a query is still running or populating it's chart
            }
            // Chart types that cannot be cloned ignore double clicks.
            if (!CommonInvestigationUtils.IsCanCloneView(_chartViewModel.ChartType))
            {
                return;
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                // Only a double click inside an existing range does anything; the first range
                // whose time span contains the clicked time is used.
                DiagramCoordinates pointXCoords = GetMousePositionX();
                var range = IsInside(pointXCoords.NumericalArgument);
                if (null == range)
                {
                    return;
                }
                // Converts the range's times back to x values against the current chart window,
                // with 0 and the last point's x value as bounds, so the clone request covers
                // exactly that range.
                double startNumeric = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime,this.ChartEndTime,
                    range.StartTime, 0, GetMaxPointNumericalArgument(0));
                double endNumeric = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime,this.ChartEndTime,
                    range.EndTime, 0, GetMaxPointNumericalArgument(0));
                DrillInAndCloneViewEventArgs args = new DrillInAndCloneViewEventArgs();
                args.SourceChartID = _chartViewModel.ID;
                args.SourceViewID = _chartViewModel.ParentViewID;
                args.ChartType = _chartViewModel.ChartType;
                args.Action = DrillInAndCloneViewAction.CloneView;
                // The start/current pair and the diagram start/current pair get the same range
                // bounds, while XEndIntervalValue carries the chart's last x value.
                args.XStartValue = startNumeric;
                args.XCurrentValue = endNumeric;
                args.XDiagramStartValue = startNumeric;
                args.XDiagramCurrentValue = endNumeric;
                args.XEndIntervalValue = this.GetMaxPointNumericalArgument(0);
                args.IsMiddleClick = true;
                _chartViewModel.EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Publish(args);
            }
        }
        private void _diagram_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stopped on every release, so ElapsedMilliseconds holds the time since the last
                // middle press that restarted it.
                _stopwatch.Stop();
                if (e.ChangedButton != MouseButton.Middle)
                {
                    return;
                }

                DiagramCoordinates pointXCoords = GetMousePositionX();
                // No drag in progress: MouseDown leaves _currentRange null when the press landed
                // inside an existing range, so a middle click on a range deletes every range
                // containing that point.
                if (null == _currentRange)
                {
                    if (IsInsideExistingTimeRange(pointXCoords.NumericalArgument))
                    {
                        RemoveTimeRangesAroundThePoint(pointXCoords.NumericalArgument);
                    }
                    return;
                }

                // A quick release ends the drag without publishing; the strip is dropped only if
                // it is also narrow. Pressing at x 10.0 and releasing within 200 ms at x 12.0
                // gives abs(10 - 12) = 2 < 5, so it is removed; one already dragged to x 20 stays
                // with the span set by the last mouse move.
                if (_stopwatch.ElapsedMilliseconds < MOUSE_SHORT_CLICK_MS)
                {
                    if (Math.Abs(_currentRange.Start - _currentRange.End) < MIN_PIXELS_TO_DRAW)
                    {
                        RemoveCurrentStrip();
                    }
                    _currentRange = null;
                    _isValid = false;
                     return;
                }

                // MinLimit stays at the press point and MaxLimit follows the release point, so
                // MaxLimit may lie left of MinLimit; the times taken from both limits are ordered
                // below so StartTime is never later than EndTime.
                _currentRange.End = pointXCoords.NumericalArgument;
                _currentRange.Strip.MaxLimit = pointXCoords.NumericalArgument;
                var start = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime, 
                    GetMaxPointNumericalArgument(0), (double)_currentRange.Strip.MaxLimit);
                var end = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime,
                    GetMaxPointNumericalArgument(0), (double)_currentRange.Strip.MinLimit);

                if (start.DateTime > end.DateTime) //..switch..
                {
                    _currentRange.StartTime = end;
                    _currentRange.EndTime = start;
                }
                else
                {
                    _currentRange.StartTime = start;
                    _currentRange.EndTime = end;
                }

                // StopMouseOver gives the other charts the final times of the finished drag;
                // _currentRange is cleared before publishing and the legend redrawn after.
                TimeRangeMeasureEventArgs args = new TimeRangeMeasureEventArgs(_currentRange.ID);
                args.SourceDualPaneType = this.SourceViewDualPaneType;
                args.SourceID = _chartViewModel.ID;
                args.InvestigationViewID = _investigationViewID;
                args.ChartType = _chartViewModel.ChartType;
                args.Action = TimeRangeMeasureAction.StopMouseOver;
                args.RangeStartTime = _currentRange.StartTime;
                args.RangeEndTime = _currentRange.EndTime;
                _currentRange = null;
                _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureEvent>().Publish(args);
                RedrawChartLegend();
                _isValid = false;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void RemoveTimeRangesAroundThePoint(double point)
        {
            // Removes every range whose time span contains the time at point, bounds inclusive, so
            // overlapping ranges go together. Any exception is swallowed without logging.
            try
            {
                var isFound = false;
                List<Guid> listToRemove = new List<Guid>();
                // The x value is converted to a time and compared by ticks, so the test uses the
                // ranges' stored times rather than their numeric x values.
                PQZDateTime numericX = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime, 
                    GetMaxPointNumericalArgument(0), point);
                var rangesCollection = _stripsDict.Values;
                foreach (var tr in rangesCollection)
                {
                    if (numericX.TicksTelroLor < tr.StartTime.TicksTelroLor) continue;
                    if (numericX.TicksTelroLor > tr.EndTime.TicksTelroLor) continue;
                    listToRemove.Add(tr.ID);
                    isFound = true;
                }

                if (isFound)
                {
                    RemoveTimeRanges(listToRemove);
                }
                // The legend is rebuilt even when nothing matched.
                RedrawChartLegend();

                // Other charts of this view and chart type remove the same IDs through
                // TimeRangeRemovedEventHadler; this instance receives the event too, but its IDs
                // are already gone and are skipped.
                if (listToRemove.Count > 0) //..publish time range removal
                {
                    FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.TimeRangeRemovedEventArgs args = new TimeRangeRemovedEventArgs();
                    args.ChartType = _chartViewModel.ChartType; 
                    args.SourceID = _investigationViewID;
                    args.TimeRangesToRemove = listToRemove;
                    args.TimeRangesDict = _stripsDict;
                    args.XEndIntervalValue = GetMaxPointNumericalArgument(0);
                    _chartViewModel.EventAggregator.GetEvent<TimeRangeRemovedEvent>().Publish(args);
                }
            }
            catch (Exception)
            {
            }
        }

        private void _diagram_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var pointXCoords = GetMousePositionX();
                // A left press only selects: it publishes the range under the pointer, if any, and
                // never starts a drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    SetCurrentTimeRange(pointXCoords.NumericalArgument);
                    return;
                }
                // Beyond that, only a press whose changed button is the middle one, still held
                // down, can start a range.
                if (e.ChangedButton != MouseButton.Middle || e.MiddleButton != MouseButtonState.Pressed)
                {
                    return;
                }
                if (_chartViewModel.IsQueryRunningOnView) return; //..we don't allow to add time range while a query is still running or populating it's chart

                // The stopwatch starts before the inside-range check, so a middle click on an
                // existing range is timed too, even though no strip is created.
                _stopwatch = new Stopwatch();
                _stopwatch.Start();
                // Pressing inside an existing range starts no new one; _currentRange stays null
                // and the release removes that range.
                if (IsInsideExistingTimeRange(pointXCoords.NumericalArgument))
                {
                    return;
                }

                // The new range starts with zero width: both limits, both numeric ends and both
                // times are the press point, and MouseMove then widens it.
                if (!pointXCoords.IsEmpty)
                {
                    _isValid = true;
                    Guid id = Guid.NewGuid();
                    // The color comes from the rotating counter, which is advanced only after the
                    // strip is added.
                    SolidColorBrush brush = new SolidColorBrush(GREEN_SHADES[_countTR % NUM_COLOR_SHADES]);
                    brush.Opacity = 0.1;
                    var start = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime,
                        GetMaxPointNumericalArgument(0), pointXCoords.NumericalArgument);
                    _currentRange = new RangeMeasurement(start, start);
                    _currentRange.Strip = new Strip(pointXCoords.NumericalArgument, pointXCoords.NumericalArgument);
                    _currentRange.Strip.Brush = brush;
                    _currentRange.Strip.BorderColor = GREEN_SHADES[_countTR % NUM_COLOR_SHADES];
                    _currentRange.Start = pointXCoords.NumericalArgument;
                    _currentRange.End = pointXCoords.NumericalArgument;
                    _currentRange.ID = id;
                    _currentRange.Strip.Tag = id;
                    // The entry and the strip are added together and share the new Guid as key and
                    // Tag.
                    _stripsDict.Add(_currentRange.ID, _currentRange);
                    _diagram.AxisX.Strips.Add(_currentRange.Strip);
                    ++_countTR;

                    // StartMouseOver carries the whole dictionary so receivers can copy this
                    // strip's brush.
                    TimeRangeMeasureEventArgs args = new TimeRangeMeasureEventArgs(id);
                    args.SourceDualPaneType = this.SourceViewDualPaneType;
                    args.SourceID = _chartViewModel.ID;
                    args.InvestigationViewID = _investigationViewID;
                    args.ChartType = _chartViewModel.ChartType;
                    args.Action = TimeRangeMeasureAction.StartMouseOver;
                    args.TimeRangesDict = _stripsDict;
                    args.RangeStartTime = start;
                    args.RangeEndTime = start;
                    _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureEvent>().Publish(args);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private DiagramCoordinates GetMousePositionX()
        {
            // Converts the pointer to diagram coordinates; callers use only the numerical
            // argument. The chart's left padding is added to X first, e.g. pointer X 120 with
            // Padding.Left 10 is looked up at 130, while Y is left as is.
            var mouseRelativeToDiagram = Mouse.GetPosition(_diagram);
            double adjustXIndex = 0;
            var padding = ParentChart.Padding;
            adjustXIndex = ParentChart.Padding.Left;
            Point mouseRelativeToDiagramAdjusted = new Point(mouseRelativeToDiagram.X + adjustXIndex, mouseRelativeToDiagram.Y);

            DiagramCoordinates coordinate = _diagram.PointToDiagram(mouseRelativeToDiagramAdjusted);
            return coordinate;
        }

        private void _diagram_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Widens the range being drawn while the middle button stays down; _isValid
                // ignores moves after a press that created nothing.
                if (e.MiddleButton != MouseButtonState.Pressed || !_isValid)
                {
                    return;
                }

                DiagramCoordinates coordinates = GetMousePositionX();
                // Only the moving edge changes: MaxLimit, End and DiagramEnd follow the pointer
                // while MinLimit stays at the press point.
                _currentRange.Strip.MaxLimit = coordinates.NumericalArgument;
                _currentRange.End = coordinates.NumericalArgument;
                _currentRange.DiagramEnd = coordinates.NumericalArgument;

                // Each limit is converted to a time and whichever is earlier becomes StartTime, so
                // dragging left of the press point still yields an ordered range.
                var start = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime, 
                    GetMaxPointNumericalArgument(0), (double)_currentRange.Strip.MaxLimit);
                var end = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime,
                    GetMaxPointNumericalArgument(0), (double)_currentRange.Strip.MinLimit);

                if (start.DateTime > end.DateTime) //..switch..
                {
                    _currentRange.StartTime = end;
                    _currentRange.EndTime = start;
                }
                else
                {
                    _currentRange.StartTime = start;
                    _currentRange.EndTime = end;
                }

                // If the range was removed meanwhile, nothing is published and the legend is not
                // redrawn.
                if (!_stripsDict.ContainsKey(_currentRange.ID))
                    return;
                TimeRangeMeasureEventArgs args = new TimeRangeMeasureEventArgs(_currentRange.ID);
                args.SourceDualPaneType = this.SourceViewDualPaneType;
                args.Action = TimeRangeMeasureAction.MouseMove;
                args.SourceID = _chartViewModel.ID;
                args.InvestigationViewID = _investigationViewID;
                args.ChartType = _chartViewModel.ChartType;
                args.TimeRangesDict = _stripsDict;
                args.RangeStartTime = _currentRange.StartTime;
                args.RangeEndTime = _currentRange.EndTime;
                // MouseMove updates let other charts resize their copy while the drag goes on; the
                // legend here is rebuilt on every move.
                _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureEvent>().Publish(args);

                //..redraw legend..
                RedrawChartLegend();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        //..remove current selected strip..
        private void RemoveCurrentStrip()
        {
            // Takes the strip of the range being drawn off the axis and out of the dictionary and
            // rebuilds the legend; does nothing if its ID is no longer a key.
            if (!_stripsDict.ContainsKey(_currentRange.ID)) return;
            for (int i = 0; i < _diagram.AxisX.Strips.Count; i++)
            {
                if (_diagram.AxisX.Strips[i].Tag == _stripsDict[_currentRange.ID].Strip.Tag)
                {
                    _diagram.AxisX.Strips.RemoveAt(i);
                }
            }
            _stripsDict.Remove(_currentRange.ID);
            RedrawChartLegend();
        }

        private void SetStripsBrush()
        {
            // Reassigns strip colors in the dictionary's enumeration order, restarting at the
            // first shade, e.g. the seventh range gets index 6 % 6 = 0.
            int i = 0;
            foreach (var tr in _stripsDict.Values)
            {
                SolidColorBrush brush = new SolidColorBrush(GREEN_SHADES[i % NUM_COLOR_SHADES]);
                brush.Opacity = 0.1;
                tr.Strip.Brush = brush;
                tr.Strip.BorderColor = GREEN_SHADES[i % NUM_COLOR_SHADES];
                ++i;
            }
        }

        private RangeMeasurement IsInside(double point) //..check if x index is in the range..
        {
            // Returns the first range, in dictionary order, whose time span contains the time at
            // point, bounds inclusive, or null when none does.
            PQZDateTime numericX = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,
                this.ChartEndTime, GetMaxPointNumericalArgument(0), point);
            var rangesCollection = _stripsDict.Values;
            foreach (var tr in rangesCollection)
            {
                if (numericX.TicksTelroLor < tr.StartTime.TicksTelroLor) continue;
                if (numericX.TicksTelroLor > tr.EndTime.TicksTelroLor) continue;
                return tr;
            }
            return null;
        }

        //..check if x index is in the range..
        private bool IsInsideExistingTimeRange(double point)
        {
            // Reports whether the time at point falls inside any range, bounds inclusive; on an
            // exception it logs and answers false, which lets a middle press go on to create a
            // range.
            try
            {
                var isFound = false;

                PQZDateTime numericX = DateTimeUtils.MapPointIndexToPQZDateTime(this.ChartStartTime,this.ChartEndTime, 
                    GetMaxPointNumericalArgument(0), point);

                List<Guid> listToRemove = new List<Guid>();
                var rangesCollection = _stripsDict.Values;
                foreach (var tr in rangesCollection)
                {
                    if (numericX.TicksTelroLor < tr.StartTime.TicksTelroLor) continue;
                    if (numericX.TicksTelroLor > tr.EndTime.TicksTelroLor) continue;
                    listToRemove.Add(tr.ID);
                    isFound = true;
                }
                return isFound;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return false;
            }
        }
        public void RemoveTimeRanges(List<Guid> listToRemove)
        {
            // Removes each listed ID's strip from the axis together with its dictionary entry.
            // Unknown IDs are skipped, and an entry is removed only when its strip is found on the
            // axis. The legend is not redrawn here; callers do that.
            foreach (Guid id in listToRemove)
            {
                if (!_stripsDict.ContainsKey(id))
                {
                    continue;
                }
                for (int j = 0; j < _diagram.AxisX.Strips.Count; j++)
                {
                    if (_diagram.AxisX.Strips[j].Tag == _stripsDict[id].Strip.Tag)
                    {
                        _diagram.AxisX.Strips.RemoveAt(j);
                        _stripsDict.Remove(id);
                        break;
                    }
                }
            }
        }

        public  void RemoveAllTimeRanges()
        {
            // Clears every strip on the axis and every entry; the legend is left as it was.
            _diagram.AxisX.Strips.Clear();
            _stripsDict.Clear();
        }
        private void SetCurrentTimeRange(double point) //..check if x index is in the range..
        {
            try
            {
                // Publishes SelectTimeRange for the first range whose numeric Start to End
                // contains point, bounds inclusive; isFound stops later matches from publishing.
                // Handlers in this class ignore that action.
                var isFound = false;
                RangeMeasurement tempRange;
                foreach (var current in _stripsDict)
                {
                    tempRange = current.Value;
                    if (point >= tempRange.Start && point <= tempRange.End && !isFound)
                    {
                        isFound = true;
                        TimeRangeMeasureEventArgs args = new TimeRangeMeasureEventArgs(tempRange.ID);
                        args.SourceDualPaneType = this.SourceViewDualPaneType;
                        args.SourceID = _chartViewModel.ID;
                        args.InvestigationViewID = _investigationViewID;
                        args.ChartType = _chartViewModel.ChartType;
                        args.Action = TimeRangeMeasureAction.SelectTimeRange; //..we just publish for other chart(s) to highlight it..
                        args.RangeStartTime  = (tempRange.StartTime);
                        args.RangeEndTime = tempRange.EndTime;
                        _chartViewModel.EventAggregator.GetEvent<TimeRangeMeasureEvent>().Publish(args);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public double GetMaxPointNumericalArgument(double defaultValue)
        {
            // Returns the numerical argument of the last point of the first series that has
            // points, or defaultValue when no series has any. E.g. an empty first series and a
            // second whose last point is at 499 give 499. It serves as the upper x bound in every
            // conversion here.
            double maxPointNumericalArgument = defaultValue;
            foreach (Series series in _diagram.Series)
            {
                if (series.Points.Count > 0)
                {
                    maxPointNumericalArgument =
                       series.Points[series.Points.Count - 1].NumericalArgument;
                    break;
                }
            }
            return maxPointNumericalArgument;
        }

        public void TimeRangeResizeAll()
        {
            // Refits every range to the current chart window, keeping only those strictly inside
            // it. For a window of 10:00 to 11:00, a range of 10:05 to 10:30 is remapped, while
            // 09:55 to 10:10, or one starting exactly at 10:00, is deleted. An empty axis is
            // refilled first, so kept ranges show again after the strips were cleared.
            if (_diagram.AxisX.Strips.Count == 0)
            {
                DrawTimeRanges();
            }
            List<Guid> listToDelete = new List<Guid>();
            foreach (KeyValuePair<Guid, RangeMeasurement> curTR in _stripsDict)
            {
                RangeMeasurement tr = curTR.Value;
                Guid id = curTR.Key;
                if (tr.StartTime > this.ChartStartTime && tr.EndTime < this.ChartEndTime)
				{
                    double numericStart = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime, 
                        this.ChartEndTime, tr.StartTime, 0, GetMaxPointNumericalArgument(0));
                    double numericEnd = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime,
                        this.ChartEndTime, tr.EndTime, 0, GetMaxPointNumericalArgument(0));
                    curTR.Value.Start = numericStart;
                    curTR.Value.End = numericEnd;
                    tr.Strip.MinLimit = numericStart;
                    tr.Strip.MaxLimit = numericEnd;
                    // Stamps when the range was last refitted.
                    tr.LastTimeResized = DateTime.Now;
                }
                else
                {
                    listToDelete.Add(id);
                }
            }
            // Deletions run after the loop because a dictionary cannot be changed while it is
            // being enumerated.
            foreach (Guid id in listToDelete)
            {
                for (int j = 0; j < _diagram.AxisX.Strips.Count; j++)
                {
                    if (_diagram.AxisX.Strips[j].Tag == _stripsDict[id].Strip.Tag)
                    {
                        _diagram.AxisX.Strips.RemoveAt(j);
                        _stripsDict.Remove(id);
                        break;
                    }
                }
            }
            RedrawChartLegend();
        }

        private void TimeRangeMeasureOnDifferentChart(TimeRangeMeasureEventArgs trmEventArgs)
        {
            try
            {
                // Only ranges that pass every check are mirrored: not a selection, not from this
                // chart, the same view, the same chart type, not an overview trend chart and the
                // same dual-pane type.
                if (trmEventArgs.Action == TimeRangeMeasureAction.SelectTimeRange)
                {
                    return;
                }
                if (trmEventArgs.SourceID == _chartViewModel.ID)
                {
                    return;
                }
                if (trmEventArgs.InvestigationViewID != _investigationViewID)
                {
                    return;
                }
                if (trmEventArgs.ChartType != _chartViewModel.ChartType)
                {
                    return;
                }
                //..we don't apply time range to overview chart withing the view since the time range brush is white and will not be visible on such chart..
                if (_chartViewModel.ChartType == ChartDisplayType.TrendOverview)
                {
                    return; 
                }
                //..finally, make sure that these are two views of the same pane type - normal view or overview view on dual graph pane..
                if (this.SourceViewDualPaneType != trmEventArgs.SourceDualPaneType)
                {
                    return;
                }
                // The times are mapped against this chart's own window, so one range can sit at
                // different x values on each chart.
                double numericStart = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime,
                    this.ChartEndTime, trmEventArgs.RangeStartTime, 0, GetMaxPointNumericalArgument(0));
                double numericEnd = DateTimeUtils.MapPQZDateTimeToNumeric(this.ChartStartTime,
                    this.ChartEndTime, trmEventArgs.RangeEndTime, 0, GetMaxPointNumericalArgument(0));
                // A range not yet known is created under the sender's ID, so later moves and
                // removals find it by the same key.
                if (!_stripsDict.ContainsKey(trmEventArgs.CurrentTimeRangeID))
                {
                    RangeMeasurement rangeMeasurenemnt = new RangeMeasurement(trmEventArgs.RangeStartTime,trmEventArgs.RangeEndTime);

                    rangeMeasurenemnt.ID = trmEventArgs.CurrentTimeRangeID;
                    rangeMeasurenemnt.Strip = new Strip(numericStart, numericEnd);
                    rangeMeasurenemnt.Strip.Tag = trmEventArgs.CurrentTimeRangeID;
                    RangeMeasurement trm;
                    // The sender's brush is cloned rather than shared, and both charts show the
                    // same color; without the sender's entry the rotating shade is used and the
                    // counter is not advanced.
                    if (trmEventArgs.TimeRangesDict.TryGetValue(trmEventArgs.CurrentTimeRangeID, out trm))
                    {
                        SolidColorBrush brush = trm.Strip.Brush.Clone() as SolidColorBrush;
                        rangeMeasurenemnt.Strip.Brush = brush;
                        rangeMeasurenemnt.Strip.BorderColor = trm.Strip.BorderColor;
                    }
                    else
                    {
                        SolidColorBrush brush = new SolidColorBrush(GREEN_SHADES[_countTR % NUM_COLOR_SHADES]);
                        brush.Opacity = 0.1;
                        rangeMeasurenemnt.Strip.Brush = brush;
                        rangeMeasurenemnt.Strip.BorderColor = GREEN_SHADES[_countTR % NUM_COLOR_SHADES];
                    }
                    rangeMeasurenemnt.Strip.Tag = rangeMeasurenemnt.ID;
                    _stripsDict.Add(trmEventArgs.CurrentTimeRangeID, rangeMeasurenemnt);
                    _diagram.AxisX.Strips.Add(rangeMeasurenemnt.Strip);
                }
                else
                {
                    // A known range gets new limits and times; DrawTimeRanges re-adds its strip if
                    // it had been taken off the axis.
                    _stripsDict[trmEventArgs.CurrentTimeRangeID].Strip.MinLimit = numericStart;
                    _stripsDict[trmEventArgs.CurrentTimeRangeID].Strip.MaxLimit = numericEnd;
                    _stripsDict[trmEventArgs.CurrentTimeRangeID].StartTime = trmEventArgs.RangeStartTime;
                    _stripsDict[trmEventArgs.CurrentTimeRangeID].EndTime = trmEventArgs.RangeEndTime;
                    DrawTimeRanges();
                }

                RedrawChartLegend();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private string CreateTimeRangeMeasureText(TimeRangeMeasureEventArgs args)
        {
            // Builds a legend label of the form From, To and Duration, or returns an empty string
            // when the end is before the start or formatting fails, so callers skip that range.
            string label = string.Empty;

            try
            {
                PQZDateTime newStartTime = args.RangeStartTime;
                PQZDateTime newEndTime = args.RangeEndTime;

                PQZDateTime displayedStartTime = newStartTime;
                PQZDateTime displayedEndTime = newEndTime;
                // When the chart window spans a daylight saving change, both displayed times are
                // shifted by the rule chosen for the chart's start time; the duration uses the
                // unshifted times.
                if (DateTimeUtils.IsDayLightSavingPeriodChanged(this.ChartStartTime, this.ChartEndTime))
                {
                    // Determine whether the date falls within DST.
                    Boolean isDateMayFallWithInDst = false;
                    Boolean isDateFallWithInDst
                        = DateTimeUtils.IsDateTimeWithinDLS(this.ChartStartTime, out isDateMayFallWithInDst);

                    // Apply DST adjustment only for the displayed text.
                    // Following the documentation, add one hour while the local clock moves to
                    // deylight saving (spring). Deduct one hour when local clock moves to
                    // standard time (fall).
                    displayedStartTime = DateTimeUtils.AdjustTimeAccordingDLS(isDateFallWithInDst, displayedStartTime);
                    displayedEndTime = DateTimeUtils.AdjustTimeAccordingDLS(isDateFallWithInDst, displayedEndTime);
                }

                // Equal start and end still produce a label.
                if (newEndTime.DateTime >= newStartTime.DateTime)
                {
                    const string fromLabel = "From: ";
                    const string toLabel = " To: ";
                    const string durationLabel = " Duration: ";

                    // Display start and end marks with rounded seconds.
                    label = String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}{5}",
                        fromLabel,
                        displayedStartTime.DateTime.ToString(this.DATE_TIME_FORMAT_WITHOUT_MILLISECONDS),
                        toLabel,
                        displayedEndTime.DateTime.ToString(this.DATE_TIME_FORMAT_WITHOUT_MILLISECONDS),
                        durationLabel,
                        DateTimeUtils.PQZTimeSpanToStringLiteral(newEndTime - newStartTime));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            
            return label;
        }

        protected void RedrawChartLegend()
        {
            try
            {
                // Rebuilds the legend from _stripsDict: one item per range, ordered by start
                // ticks, with the strip's border color as marker and the range itself as Tag.
                var list = new List<Tuple<PQZDateTime, PQZDateTime, Color, RangeMeasurement, string>>();
                foreach (var tr in _stripsDict.Values)
                {
                    list.Add(new Tuple<PQZDateTime, PQZDateTime, Color, RangeMeasurement, string>(tr.StartTime, tr.EndTime, tr.Strip.BorderColor, tr, tr.CustomName));
                }
                list.Sort((x, y) => x.Item1.TicksTelroLor.CompareTo(y.Item1.TicksTelroLor));
                ParentChart.Legend.CustomItems.Clear();
                foreach (var item in list)
                {
                    TimeRangeMeasureEventArgs args = new TimeRangeMeasureEventArgs(Guid.NewGuid()); 
                    // Range times are ordered before formatting so a reversed range still gets a
                    // label.
                    if (item.Item1.DateTime > item.Item2.DateTime)
                    {
                        args.RangeStartTime = item.Item2;
                        args.RangeEndTime = item.Item1;
                    }
                    else
                    {
                        args.RangeStartTime = item.Item1;
                        args.RangeEndTime = item.Item2;
                    }
                    // OriginalName always holds the generated text, even when a custom name is
                    // displayed instead.
                    item.Item4.OriginalName = CreateTimeRangeMeasureText(args);
                    
                    string label;
                    if (string.IsNullOrEmpty(item.Item5))
                    {
                        label = CreateTimeRangeMeasureText(args);
                    }
                    else
                    {
                        label = item.Item5;
                    }
                    if (!string.IsNullOrEmpty(label))
                    {
                        CustomLegendItem cli = new CustomLegendItem();
                        cli.Tag = item.Item4;
                        ParentChart.Legend.CustomItems.Add(cli);
                        var brush = new SolidColorBrush(item.Item3);
                        cli.MarkerBrush = brush;
                        cli.Text = label;
                        ParentChart.Legend.ItemVisibilityMode = LegendItemVisibilityMode.Auto;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void OnRedrawChartLegend(TimeRangeMeasureDrewChartLEgendEventArgs args)
        {
            try
            {
                // Rebuilds this chart's legend from ranges in the payload, and only when the
                // payload names this chart as its source.
                if (args.SourceID != _chartViewModel.ID)
                {
                    return;   
                }
                if (null == args.TimeRangesDict )
                {
                    return;
                }
                // Unlike RedrawChartLegend, items get no Tag, custom names are not used and times
                // are not reordered, so an entry whose end is before its start gets no item.
                var list = new List<Tuple<PQZDateTime, PQZDateTime, Color>>();
                foreach (var tr in args.TimeRangesDict)
                {
                    list.Add(new Tuple<PQZDateTime, PQZDateTime, Color>(tr.StartTime, tr.EndTime, tr.Strip.BorderColor));
                }
                list.Sort((x, y) => x.Item1.TicksTelroLor.CompareTo(y.Item1.TicksTelroLor));
                ParentChart.Legend.CustomItems.Clear();
                foreach (var item in list)
                {
                    TimeRangeMeasureEventArgs tempArgs = new TimeRangeMeasureEventArgs(Guid.NewGuid());
                    tempArgs.RangeStartTime = item.Item1;
                    tempArgs.RangeEndTime = item.Item2;
                    string label = CreateTimeRangeMeasureText(tempArgs);
                    if (!string.IsNullOrEmpty(label))
                    {
                        CustomLegendItem cli = new CustomLegendItem();
                        ParentChart.Legend.CustomItems.Add(cli);
                        cli.Text = label;
                        var brush = new SolidColorBrush(item.Item3);
                        cli.MarkerBrush = brush;
                        ParentChart.Legend.ItemVisibilityMode = LegendItemVisibilityMode.Auto;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }

        protected void TimeRangesClearedEventHandler(EventArgs args)
        {
            //..do nothing..
        }

        protected void TimeRangeRemovedEventHadler(TimeRangeRemovedEventArgs args)
        {
            try
            {
                // Removes ranges another chart deleted when the payload names this view and chart
                // type; IDs no longer present here are skipped, so the publishing chart is left as
                // it is.
                if ((args.SourceID == _investigationViewID) &&
                    (args.ChartType == _chartViewModel.ChartType))
                {
                    RemoveTimeRanges(args.TimeRangesToRemove);
                    RedrawChartLegend();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        public void ResizeTimeRanges(PQZDateTime newStartTime, PQZDateTime newEndTime, PQZDateTime oldStartTime, PQZDateTime oldEndTime, double maxPoints)
        {
            // Maps the new selection's bounds to x values of the old window, with 0 and maxPoints
            // as x bounds, and publishes them for all charts to refit; strips here are not
            // changed. E.g. narrowing 10:00 to 11:00 down to 10:15 to 10:45 sends the x values
            // where 10:15 and 10:45 lay on the old chart.
            TimeRangeResizeAllEventArgs trrEventArgs = new TimeRangeResizeAllEventArgs();
            trrEventArgs.StartSelectedTime = newStartTime;
            trrEventArgs.EndSelectedTime = newEndTime;

            // Nothing is published when no diagram is attached.
            if (null != _diagram)
            {
                double startPoint = DateTimeUtils.MapPQZDateTimeToNumeric(oldStartTime, oldEndTime, newStartTime, 0, maxPoints);
                double endPoint = DateTimeUtils.MapPQZDateTimeToNumeric(oldStartTime, oldEndTime, newEndTime, 0, maxPoints);
                trrEventArgs.StartPoint = startPoint;
                trrEventArgs.EndPoint = endPoint;
                trrEventArgs.EndOldInterval = maxPoints;
                _chartViewModel.EventAggregator.GetEvent<TimeRangeResizeAllEvent>().Publish(trrEventArgs);
            }
        }
        #endregion
    }
}
