using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Behaviors;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Synchronize;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using TelroLor;
using System.Threading.Tasks;
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Translator;
using System.IO;
using System.Text;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Implements the export, layout and image-provider interfaces by handing out its own chart,
    /// view model data and rendering, so dialog and export code can work with the chart through
    /// this behavior.
    /// </summary>
    public class EnergyChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IExportChartToImage, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Used as the point count when no data is loaded: the X axis then spans 0 to 9 (this value
        /// minus one) and time labels are spread over ten slots.
        /// </summary>
        private const double MAX_X_RANGE_CHART_HAS_NO_POINTS = 10;

        /// <summary>
        /// Target number of value-axis labels handed to CommonChartUtils.CalculateStep when spacing
        /// Y labels.
        /// </summary>
        protected const int DEFAULT_NUMBER_OF_LABELS = 8;
        /// <summary>
        /// Quiet period after the last zoom or scroll event before the Y axis labels are
        /// recalculated; each new event restarts the wait.
        /// </summary>
        protected const int DEFAULT_ZOOMING_TIME_IN_MILLISECONDS = 200;
        protected const int DEFAULT_SCROLING_TIME_IN_MILLISECONDS = 200;

        /// <summary>
        /// Scales both ends of the value range in bar and total layouts; a largest sum of 200 gives
        /// an axis maximum of 202, and a smallest sum of -50 gives -50.5.
        /// </summary>
        protected const float AXIS_Y_MAX_MARGIN_FACTOR = 1.01f;

        /// <summary>
        /// UI dispatcher captured on attach; handlers raised on other threads marshal through it.
        /// </summary>
        protected Dispatcher _dispatcher;
        protected ChartViewModelBase _chartViewModel;
        protected ChartControl _chart;
        /// <summary>
        /// Diagram used only for the pie layout; it and the XY diagram both live for the behavior's
        /// lifetime, and SetChartLayout swaps which one the chart shows.
        /// </summary>
        private SimpleDiagram2D _pieSeriesDiagram = null;
        /// <summary>
        /// Diagram for the stacked bar, side-by-side bar and trend layouts; the axes, secondary
        /// axes, zoom and scroll handlers and the adorners all hang off it.
        /// </summary>
        private XYDiagram2D _barTrendDiagram = null;
        protected NavigationModeEnum _navigationMode = NavigationModeEnum.Advanced;
        protected ResourceDictionary _resources;
        /// <summary>
        /// XY series per data source, filled only in bar and trend layouts; series.Tag points back
        /// to the same key.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, XYSeries2D> _paramSourceToSeries;
        /// <summary>
        /// Pie slice per data source; a slice is stored here even while its source is hidden, so
        /// showing it again can re-add the same SeriesPoint.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, SeriesPoint> _paramSourceToPieSeriesPoints;
        /// <summary>
        /// One pie per parameter group name, so parameters of the same group share a pie and each
        /// group gets its own.
        /// </summary>
        protected Dictionary<string, PieSeries2D> _groupToPieSeriesMap;
        /// <summary>
        /// Y axis per units code: the first units code registered while no code holds the primary
        /// axis takes it, each further one gets a secondary axis, and every series with the same
        /// units code shares that axis.
        /// </summary>
        protected Dictionary<string, AxisY2D> _unitsToYAxisMap;
        /// <summary>
        /// Minimum and maximum of each source's resampled points, or a NaN pair when it has no
        /// valid value; filled in every layout and read by the range calculations.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax;
        /// <summary>
        /// Common X point count: the smallest non-empty point count in the workspace, or 0; series
        /// arguments are the indexes 0 to this value minus one, and the index-to-time mapping uses
        /// it.
        /// </summary>
        protected double _chartNumberOfPoints;
        /// <summary>
        /// Drill-in adorner over the XY diagram, recreated each time Advanced navigation is
        /// applied.
        /// </summary>
        protected DrillInDiagramAdorner _diagramAdoner;
        /// <summary>
        /// Clone-view adorner over the XY diagram, created once and afterwards only started and
        /// stopped.
        /// </summary>
        protected DrillInAndCloneViewDiagramAdorner _cloneViewAdoner;
        /// <summary>
        /// Debounce timer for Y relabelling after zoom; replaced on every zoom event so only the
        /// latest one reaches its handler.
        /// </summary>
        protected System.Timers.Timer _zoomingTimer = null;
        protected System.Timers.Timer _scrolingTimer = null;

        /// <summary>
        /// Total line series per parameter group name, present only in the trend layout while
        /// totals are shown; kept so RemoveTotalSeries can take them out again.
        /// </summary>
        private Dictionary<string, XYSeries2D> _groupCodeToTrendTotalSeriesMap;

        /// <summary>
        /// Text block and popup defined in the Grid's XAML under the names ttContent and
        /// pointTooltip, used instead of the chart's own tooltip.
        /// </summary>
        private TextBlock _ttContent;
        private Popup _pointTooltip;

        /// <summary>
        /// Date-time pattern for crosshair headers, read once from the localization settings when
        /// the behavior is constructed.
        /// </summary>
        protected readonly string CROSSHAIR_DATE_TIME_FORMAT = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DayMonthYearHourMinuteSeconds, true);

        /// <summary>
        /// All maps are created here so clearing and lookups work even before any data arrives.
        /// </summary>
        public EnergyChartBehavior()
        {
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, XYSeries2D>();
            _paramSourceToPieSeriesPoints = new Dictionary<MeasurementParameterDataSource, SeriesPoint>();
            _groupToPieSeriesMap = new Dictionary<string, PieSeries2D>();

            _paramSourceWithMinMax = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
            _unitsToYAxisMap = new Dictionary<string, AxisY2D>();

            _groupCodeToTrendTotalSeriesMap = new Dictionary<string, XYSeries2D>();
        }

        #region Toolsmenu

        /// <summary>
        /// Bound as the tools menu's ItemsSource by CreateChartToolsPanel; its single root item is
        /// the Tools entry, whose children SetToolsMenu rebuilds. Stays null when the menu is not
        /// found.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        #endregion

        /// <summary>
        /// The data context as the energy chart view model, or null when it is another
        /// ChartViewModelBase; most methods below dereference it without a check.
        /// </summary>
        protected EnergyChartViewModel EnergyChartVM
        {
            get { return _chartViewModel as EnergyChartViewModel; }
        }

        #region Events
        /// <summary>
        /// Captured before InitBehaivior so the handlers subscribed there can marshal through it.
        /// </summary>
        protected override void OnAttached()
        {
            _dispatcher = AssociatedObject.Dispatcher;
            InitBehaivior();

            base.OnAttached();
        }

        /// <summary>
        /// Only the view model and event aggregator subscriptions are removed here.
        /// </summary>
        protected override void OnDetaching()
        {
            UnSubscribeFromEvents();
            base.OnDetaching();
        }

        /// <summary>
        /// Runs once at the end of InitBehaivior, after _chart and _chartViewModel are known to be
        /// non-null.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            _chart.MouseDoubleClick += chart_MouseDoubleClick;

            EnergyChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
        }

        /// <summary>
        /// The null checks let detaching succeed when InitBehaivior returned early and nothing was
        /// subscribed.
        /// </summary>
        protected virtual void UnSubscribeFromEvents()
        {
            if (_chartViewModel != null)
            {
                _chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                _chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
                _chartViewModel.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
            }

            if (EnergyChartVM != null)
            {
                EnergyChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
            }
        }

        /// <summary>
        /// Builds the chart once per attach. It returns silently, leaving the behavior inert, when
        /// the Grid, its element named chart or a ChartViewModelBase data context is missing. The
        /// steps run in order: resources before diagrams, the XY diagram before its axes, and event
        /// subscription before the first data request so the response is not missed.
        /// </summary>
        protected void InitBehaivior()
        {
            var chartContainer = this.AssociatedObject;
            if (chartContainer == null)
            {
                return;
            }
            // The cast throws if the element named chart is not a ChartControl.
            _chart = (ChartControl)this.AssociatedObject.FindName("chart");
            if (_chart == null)
            {
                return;
            }
            _chartViewModel = chartContainer.DataContext as ChartViewModelBase;
            if (_chartViewModel == null)
            {
                return;
            }

            // Resources must load first, because CreatePieSeries reads a label template from them.
            InitInternals();

            SetChartDiagram();
            SetChartTitle(_chartViewModel.DisplayName);
            SetChartCrosshair();
            SetChartNavigationMode(_chartViewModel.NavigationMode);
            SetChartToolTip();
            SetChartLegend();
            // Axes are created on the XY diagram even in the pie layout, so switching to a bar or
            // trend layout later finds them in place.
            CreateBarTrendAxisX();
            CreateBarTrendAxisY();

            CreateChartToolsPanel();

            SubscibeToEvents();
            // Either ask the view model to query data or render the data it already holds right
            // away.
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
            {
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
            else
            {
                ChartDataUpdatedEventHandlerAsync();
            }


        }

        /// <summary>
        /// The event may come from a worker thread, so the rebuild is queued on the UI dispatcher
        /// at Normal priority.
        /// </summary>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            _dispatcher.BeginInvoke((Action)ChartDataUpdatedEventHandlerAsync, System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Rebuilds the whole chart from the view model's workspace. The order matters: the point
        /// count is fixed before AddSeries resamples to it, series min/max values are stored before
        /// any range is derived from them, total series are built after the axis ranges because
        /// they overwrite them, and Y labels come last so they read the final ranges. The chart is
        /// disabled meanwhile, and the finally block re-enables it and clears the loading state
        /// even when a step throws.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            // Skips the rebuild when the behavior never initialised or has been detached.
            if (_chartViewModel == null || this.AssociatedObject == null)
            {
                return;
            }

            try
            {
                _chart.IsEnabled = false;

                // Removes every series, slice, secondary axis and map entry and unsubscribes the
                // old sources, so the loop below starts from empty state.
                ClearChartItems();

                UpdateNumberOfPointsInChart();

                // Sources are added in workspace order, which decides the palette colour each
                // uncoloured series receives.
                foreach (var paramDS in EnergyChartVM.Workspace)
                {
                    AddSeries(paramDS);
                }

                CalculateAxisXCustomLabels();
                UpdateAxisXMinMax();
                SetAxisXMargin();
                SetAxisYMargin();
                // Has effect only in the two bar layouts, where it replaces the per-series ranges
                // with group sums.
                RecalculateStackedBarAxisYMinMax();

                // Create total series for trend if needed
                TestAndSetTotalTrendSeries();

                CalculateAxisYCustomLabels();

                SetChartElementsVisibilityAccordingToChartStatus();

                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                // Runs after success or failure, so the chart never stays disabled and the parent
                // view always learns that loading finished.
                _chart.IsEnabled = true;

                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Queued on the UI dispatcher for the same reason as data updates.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            _dispatcher.BeginInvoke((Action<ChartOptionsEventArgs>)ChartOptionsUpdatedEventHandlerThredSafe, System.Windows.Threading.DispatcherPriority.Normal, chartOptions);
        }

        /// <summary>
        /// Applies only the options the event flags as changed; each flag is handled on its own,
        /// and a display mode change triggers a full rebuild. The tools menu is rebuilt every time
        /// because its item titles depend on these settings.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                if (chartOptions.IsLegendBoxVisibilityChanged)
                {
                    if (this._chartViewModel.ChartDisplaySettings.IsLegendBoxVisible)
                    {
                        this._chart.Legend.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this._chart.Legend.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                if (chartOptions.NavigationMode.HasValue)
                {
                    SetChartNavigationMode(chartOptions.NavigationMode.Value);
                }

                // The title is refreshed whenever the flag carries any value, true or false.
                if (chartOptions.IsChartTitleUpdated.HasValue)
                {
                    this.SetChartTitle(_chartViewModel.DisplayName);
                }
                if (chartOptions.IsChartDisplayModeChanged)
                {
                    ChartDataUpdatedEventHandlerAsync();
                }
                if (chartOptions.IsBackgroundColorChanged)
                {
                    // Only the XY diagram's pane receives the background colour; interlacing is
                    // re-evaluated because it depends on that colour.
                    this._barTrendDiagram.DefaultPane.DomainBrush = new SolidColorBrush(this._chartViewModel.ChartDisplaySettings.BackgroundColor);
                    this.SetAxisYInterlaced();
                }

                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Manipulation events are shared by all charts, so events for another investigation view
        /// are dropped; of the argument types, only chart offset requests are acted on here.
        /// </summary>
        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (chartManipulationEventArgs.InvestigationViewID != this._chartViewModel.ParentViewID)
            {
                return;
            }

            if ((object)chartManipulationEventArgs is SetChartOffsetEventArgs)
            {
                var setChartOffsetArgs = (object)chartManipulationEventArgs as SetChartOffsetEventArgs;
                SetChartOffsetEventArgsHandler(setChartOffsetArgs);
            }
        }

        protected virtual void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles one parameter being added or removed, between BeginInit and EndInit on the
        /// current diagram so the chart updates once. Addition draws the series locally and then
        /// asks the view model for data again; removal is handled locally with no new request.
        /// Afterwards the title, legend names, bar ranges, trend totals, Y labels and tools menu
        /// are brought up to date.
        /// </summary>
        protected void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            (_chart.Diagram).BeginInit();

            if (addRemoveParameterArgs.Action == AddRemoveParameterActionType.Add)
            {
                // When adding, all series points and min/max values must be refreshed
                AddSeries(addRemoveParameterArgs.ParameterDataSource);
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
            else
            {
                RemoveSeries(addRemoveParameterArgs.ParameterDataSource);
            }

            SetChartTitle(_chartViewModel.DisplayName);
            // Regenerates every XY series' display name from its data source.
            UpdateChartLegend();
            RecalculateStackedBarAxisYMinMax();

            TestAndSetTotalTrendSeries();

            CalculateAxisYCustomLabels();

            SetToolsMenu();

            (_chart.Diagram).EndInit();
        }

        /// <summary>
        /// Empties the chart as soon as a query starts, so stale series are not shown while new
        /// data loads.
        /// </summary>
        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }

        #endregion

        /// <summary>
        /// Exposes this chart's left plot offset in pixels, or NaN when no XY diagram is shown.
        /// </summary>
        internal double GetChartOffset()
        {
            return CalculateChartOffset();
        }

        /// <summary>
        /// Pads the chart on the left so its plot area lines up with the widest offset among
        /// synchronised charts. With a maximum of 60 and an own offset of 45 the padding becomes
        /// 15; an own offset above 60 gives 0; a NaN own offset (pie) takes the full 60. The other
        /// padding sides are set to 0.
        /// </summary>
        internal void SetChartOffSet(double maxOffset)
        {
            double currentUserOffset = CalculateChartOffset();

            double offsetValue = 0;
            if (double.IsNaN(currentUserOffset))
            {
                offsetValue = maxOffset;
            }
            else
            {
                offsetValue = maxOffset - currentUserOffset;
                if (offsetValue < 0)
                {
                    offsetValue = 0;
                }
            }

            var currentPadding = _chart.Padding;

            // No change when the left padding already matches, avoiding another layout pass.
            if (_chart.Padding.Left == offsetValue)
            {
                return;
            }

            if (offsetValue >= 0)
            {
                _chart.Padding = new Thickness(offsetValue, 0, 0, 0);
            }
        }

        #region Diagram Init

        /// <summary>
        /// Loads the style dictionary at LOCAL_STYLE_PATH; the as-cast leaves _resources null if
        /// the loaded root is not a ResourceDictionary.
        /// </summary>
        private void InitInternals()
        {
            var styleUri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(styleUri) as ResourceDictionary;
        }

        /// <summary>
        /// Creates both diagrams once and shows the one that fits the current layout. The XY
        /// diagram gets zoom and scroll handlers and a pane brush from the saved background colour;
        /// the chart starts with 5 pixels of right padding.
        /// </summary>
        protected virtual void SetChartDiagram()
        {
            _chart.Padding = new Thickness(0, 0, 5, 0);

            _barTrendDiagram = new XYDiagram2D();
            _barTrendDiagram.NavigationOptions = new NavigationOptions();
            _barTrendDiagram.Zoom += diagram_Zoom;
            _barTrendDiagram.Scroll += diagram_Scroll;

            _barTrendDiagram.DefaultPane = new Pane();
            _barTrendDiagram.DefaultPane.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);

            _pieSeriesDiagram = new SimpleDiagram2D();

            // Any layout value other than Pie uses the XY diagram.
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.Pie:
                    _chart.Diagram = _pieSeriesDiagram;
                    break;
                default:
                    _chart.Diagram = _barTrendDiagram;
                    break;
            }
        }
        #endregion

        #region Axes Init

        /// <summary>
        /// Time axis on the XY diagram: zero side margins, no minor ticks, and labels that
        /// CalculateAxisXCustomLabels and the zoom and scroll handlers later replace with custom
        /// labels.
        /// </summary>
        protected void CreateBarTrendAxisX()
        {
            var xAxis2D = new AxisX2D();
            xAxis2D.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
            xAxis2D.TickmarksMinorVisible = false;
            xAxis2D.WholeRange = new Range();
            xAxis2D.WholeRange.SideMarginsValue = 0;
            xAxis2D.VisualRange = new Range();
            xAxis2D.VisualRange.SideMarginsValue = 0;
            xAxis2D.Label = new AxisLabel();

            _barTrendDiagram.AxisX = xAxis2D;
        }

        /// <summary>
        /// Primary value axis. Its LayoutUpdated handler drives offset synchronisation with other
        /// charts, and interlacing follows the background colour.
        /// </summary>
        protected void CreateBarTrendAxisY()
        {
            var yAxis2D = new AxisY2D();
            yAxis2D.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
            yAxis2D.TickmarksMinorVisible = false;
            yAxis2D.LayoutUpdated += axisY2D_LayoutUpdated;
            yAxis2D.WholeRange = new Range();
            yAxis2D.VisualRange = new Range();
            yAxis2D.Label = new AxisLabel();

            _barTrendDiagram.AxisY = yAxis2D;

            SetAxisYInterlaced();
        }

        /// <summary>
        /// Returns the Y axis for the source's units code and binds the series to it. Known units
        /// reuse their axis, binding the series explicitly only when that axis is secondary, since
        /// series use the primary axis by default. New units take the primary axis if no units code
        /// holds it yet, otherwise a new secondary axis is added on the near side. Label patterns
        /// append the units, so "kWh" gives "{V}kWh". A new axis for a hidden source starts hidden.
        /// </summary>
        private AxisY2D SetAxisY(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D)
        {
            AxisY2D axisY2D = null;
            if (!_unitsToYAxisMap.TryGetValue(parameterDataSource.GetUnitsCode(), out axisY2D))
            {
                // Normally false, because CreateBarTrendAxisY runs during init; otherwise an
                // equivalent primary axis is built here.
                if (_barTrendDiagram.AxisY == null)
                {
                    axisY2D = new AxisY2D();
                    axisY2D.WholeRange = new Range();
                    axisY2D.VisualRange = new Range();
                    axisY2D.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
                    axisY2D.TickmarksMinorVisible = false;
                    axisY2D.Label = new AxisLabel();
                    axisY2D.LayoutUpdated += axisY2D_LayoutUpdated;

                    axisY2D.Label.TextPattern = "{V}" + parameterDataSource.Units;

                    _barTrendDiagram.AxisY = axisY2D;
                }

                // After ClearChartItems empties the map the primary axis is unclaimed again, so
                // the first units code of each rebuild takes it.
                if (!_unitsToYAxisMap.ContainsValue(_barTrendDiagram.AxisY))
                {
                    axisY2D = _barTrendDiagram.AxisY;
                    axisY2D.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    axisY2D.Visible = true;
                }
                else
                {
                    SecondaryAxisY2D secondAxisY2D = new SecondaryAxisY2D();
                    secondAxisY2D.WholeRange = new Range();
                    secondAxisY2D.VisualRange = new Range();
                    secondAxisY2D.GridLinesVisible = false;
                    secondAxisY2D.TickmarksMinorVisible = false;
                    secondAxisY2D.LayoutUpdated += axisY2D_LayoutUpdated;
                    secondAxisY2D.Alignment = AxisAlignment.Near;
                    secondAxisY2D.Label = new AxisLabel();

                    secondAxisY2D.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    _barTrendDiagram.SecondaryAxesY.Add(secondAxisY2D);

                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, secondAxisY2D);
                    axisY2D = secondAxisY2D;
                }

                // Registering under the units code makes later sources with the same units reuse
                // this axis.
                _unitsToYAxisMap[parameterDataSource.GetUnitsCode()] = axisY2D;

                if (!parameterDataSource.IsVisible)
                {
                    axisY2D.Visible = false;
                }
            }
            else
            {
                // We already have this axis now we need to Attach series to that axis
                if (axisY2D is SecondaryAxisY2D)
                {
                    SecondaryAxisY2D secondaryAxis = axisY2D as SecondaryAxisY2D;
                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, secondaryAxis);
                }

                // A reused axis is made visible once a visible series joins it; hiding is left to
                // SetAxisYVisibility.
                if (axisY2D.Visible == false && parameterDataSource.IsVisible)
                {
                    axisY2D.Visible = true;
                }
            }

            return axisY2D;
        }
        #endregion

        /// <summary>
        /// Sets the whole X range to 0 through the last point index; the pie layout has no X axis
        /// to update.
        /// </summary>
        protected void UpdateAxisXMinMax()
        {
            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }
            double rangeMax = GetAxisXRangeMaxValue();

            _barTrendDiagram.AxisX.WholeRange.SetMinMaxValues(0, rangeMax);
        }

        /// <summary>
        /// Bars are centred on integer indexes, so margins of 0.4 leave room beyond index 0 and the
        /// last index; the trend line uses none, and the pie layout leaves the axis as it is.
        /// </summary>
        protected void SetAxisXMargin()
        {
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                    _barTrendDiagram.AxisX.WholeRange.SideMarginsValue = 0.4;
                    _barTrendDiagram.AxisX.VisualRange.SideMarginsValue = 0.4;

                    break;

                case EnergyChartLayoutType.Trend:
                    _barTrendDiagram.AxisX.WholeRange.SideMarginsValue = 0;
                    _barTrendDiagram.AxisX.VisualRange.SideMarginsValue = 0;
                    break;

                case EnergyChartLayoutType.Pie:
                default:
                    break;
            }
        }

        /// <summary>
        /// Trend axes use automatic side margins; bar axes use none, so the explicit ranges set for
        /// bars are drawn as given. Secondary axes get the same setting as the primary one.
        /// </summary>
        private void SetAxisYMargin()
        {
            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            var useAuto = EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Trend;

            _barTrendDiagram.AxisY.WholeRange.AutoSideMargins = useAuto;
            if (useAuto == false)
            {
                _barTrendDiagram.AxisY.WholeRange.SideMarginsValue = 0;
            }

            // The collection holds only secondary axes added by SetAxisY, so the typed foreach
            // cast holds.
            foreach (SecondaryAxisY2D item in _barTrendDiagram.SecondaryAxesY)
            {
                item.WholeRange.AutoSideMargins = useAuto;
                if (useAuto == false)
                {
                    item.WholeRange.SideMarginsValue = 0;
                }
            }
        }

        /// <summary>
        /// Widens an axis's whole range so it includes minP to maxP; it only extends, never
        /// narrows. NaN, or the empty-set markers float.MaxValue and float.MinValue, reset both
        /// ranges to automatic instead. When widened, equal ends are padded 3% each way (50 to 50
        /// becomes 48.5 to 51.5), otherwise 10% is added above (0 to 200 becomes 0 to 220). The
        /// visible range is then set from 0 to the new maximum.
        /// </summary>
        protected void SetAxis2DMinMax(Axis2D axis2D, float minP, float maxP)
        {
            bool needUpdate = false;

            if (minP != float.MaxValue && !float.IsNaN(minP) && maxP != float.MinValue && !float.IsNaN(maxP))
            {
                float min;
                if (axis2D.WholeRange.MinValue != null)
                {
                    min = Convert.ToSingle(axis2D.WholeRange.MinValue);
                    if (minP < min)
                    {
                        min = minP;
                        needUpdate = true;
                    }
                }
                else
                {
                    min = minP;
                    needUpdate = true;
                }

                float max;
                if (axis2D.WholeRange.MaxValue != null)
                {
                    max = (float)(object)axis2D.WholeRange.MaxValue;
                    if (maxP > max)
                    {
                        max = maxP;
                        needUpdate = true;
                    }
                }
                else
                {
                    max = maxP;
                    needUpdate = true;
                }

                if (needUpdate)
                {
                    // Pushing both ends apart gives the axis a non-zero span when every value is
                    // the same.
                    if (min == max)
                    {
                        max += Math.Abs(max) * 0.03f;
                        min -= Math.Abs(min) * 0.03f;
                    }
                    else
                    {
                        max += Math.Abs(max) * 0.1f;
                    }

                    axis2D.WholeRange.SetAuto();
                    axis2D.WholeRange.SetMinMaxValues(min, max);
                    axis2D.VisualRange.SideMarginsValue = 0;
                    axis2D.VisualRange.AutoSideMargins = false;
                    axis2D.VisualRange.SetAuto();
                    axis2D.VisualRange.SetMinMaxValues(0, max);
                }
            }
            else
            {
                axis2D.WholeRange.SetAuto();
                axis2D.VisualRange.SetAuto();
            }
        }

        /// <summary>
        /// Shows the units' axis when at least one of its sources is visible and hides it
        /// otherwise. The units code must already be in _unitsToYAxisMap, or the indexer throws.
        /// </summary>
        protected void SetAxisYVisibility(string unitsCode)
        {
            bool hasAtleastOneVisibleSeries = false;

            foreach (var paramSource in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
            {
                if (paramSource.IsVisible)
                {
                    hasAtleastOneVisibleSeries = true;
                    break;
                }
            }

            _unitsToYAxisMap[unitsCode].Visible = hasAtleastOneVisibleSeries;
        }

        /// <summary>
        /// Sets both ranges of the units' axis to the exact span of its visible sources' stored
        /// min/max, with no margin: visible ranges 0 to 120 and -5 to 80 give -5 to 120. When no
        /// visible source has a value, the axis keeps its current range.
        /// </summary>
        protected void RecalculateAxisYMinMax(string unitsCode)
        {
            float minFinal = float.MaxValue;
            float maxFinal = float.MinValue;

            foreach (var paramSource in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
            {
                if (paramSource.IsVisible)
                {
                    var min = _paramSourceWithMinMax[paramSource].Item1;
                    var max = _paramSourceWithMinMax[paramSource].Item2;

                    if (min < minFinal)
                    {
                        minFinal = min;
                    }
                    if (max > maxFinal)
                    {
                        maxFinal = max;
                    }
                }
            }

            if (minFinal != float.MaxValue && !float.IsNaN(minFinal) && maxFinal != float.MinValue && !float.IsNaN(maxFinal))
            {
                _unitsToYAxisMap[unitsCode].WholeRange.SetMinMaxValues(minFinal, maxFinal);
                _unitsToYAxisMap[unitsCode].VisualRange.SetMinMaxValues(minFinal, maxFinal);
            }
        }

        /// <summary>
        /// Bar layouts only. Sources are grouped by parameter group name; within a group the
        /// visible sources' maxima and minima are summed, because bars of one group stack up, and
        /// across groups the largest and smallest sums are kept per units code. Group A with maxima
        /// 100 and 50 and group B with 120, all in one unit, give 150, and the axis becomes 0 to
        /// 151.5 after the margin factor. Hidden sources add nothing.
        /// </summary>
        private void RecalculateStackedBarAxisYMinMax()
        {
            if (EnergyChartVM.EnergyChartLayout != EnergyChartLayoutType.StackedBar && EnergyChartVM.EnergyChartLayout != EnergyChartLayoutType.SideBySideBar)
            {
                return;
            }
            Dictionary<string, float> unitsCodeToMaxValue = new Dictionary<string, float>();
            Dictionary<string, float> unitsCodeToMinValue = new Dictionary<string, float>();

            var groupByUnits = _paramSourceWithMinMax.GroupBy(p => p.Key.Parameter.GetGroupName());

            foreach (var groupHour in groupByUnits)
            {
                // The group's units code is taken from its first entry.
                string unitsCode = groupHour.First().Key.GetUnitsCode();
                float sumOfMax = 0;
                float sumOfMin = 0;

                foreach (var item in groupHour)
                {
                    if (item.Key.IsVisible)
                    {
                        sumOfMax += item.Value.Item2;
                        sumOfMin += item.Value.Item1;
                    }
                }
                if (unitsCodeToMaxValue.ContainsKey(unitsCode))
                {
                    if (unitsCodeToMaxValue[unitsCode] < sumOfMax)
                    {
                        unitsCodeToMaxValue[unitsCode] = sumOfMax;
                    }
                    if (unitsCodeToMinValue[unitsCode] > sumOfMin)
                    {
                        unitsCodeToMinValue[unitsCode] = sumOfMin;
                    }
                }
                else
                {
                    unitsCodeToMaxValue[unitsCode] = sumOfMax;
                    unitsCodeToMinValue[unitsCode] = sumOfMin;
                }
            }

            foreach (var unitsCode in unitsCodeToMaxValue.Keys)
            {
                // Units whose axis is not registered are skipped.
                if (_unitsToYAxisMap.ContainsKey(unitsCode))
                {
                    _unitsToYAxisMap[unitsCode].WholeRange.SetMinMaxValues(unitsCodeToMinValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR, unitsCodeToMaxValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR);
                    _unitsToYAxisMap[unitsCode].VisualRange.SetMinMaxValues(unitsCodeToMinValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR, unitsCodeToMaxValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR);
                }
            }
        }

        /// <summary>
        /// Last index on the X axis: no points gives 9, one point gives 1 so the range 0 to 1 is
        /// not zero-wide, and 24 points give 23.
        /// </summary>
        private double GetAxisXRangeMaxValue()
        {
            double rangeMax = 0;
            if (_chartNumberOfPoints == 0)
            {
                rangeMax = EnergyChartBehavior.MAX_X_RANGE_CHART_HAS_NO_POINTS - 1;
            }
            else
            {
                if (_chartNumberOfPoints == 1)
                {
                    rangeMax = 1;
                }
                else
                {
                    rangeMax = _chartNumberOfPoints - 1;
                }
            }
            return rangeMax;
        }

        /// <summary>
        /// Interlaced bands are drawn only on a white background.
        /// </summary>
        protected void SetAxisYInterlaced()
        {
            if (_chartViewModel.ChartDisplaySettings.BackgroundColor == Colors.White && this._barTrendDiagram.AxisY != null)
            {
                this._barTrendDiagram.AxisY.Interlaced = true;
            }
            else
            {
                this._barTrendDiagram.AxisY.Interlaced = false;
            }
        }

        #region Series Methods

        /// <summary>
        /// Returns the chart to empty state for a rebuild: both diagrams lose their series,
        /// secondary axes are dropped, the primary axis is hidden with an automatic range until
        /// SetAxisY claims it again, and every map is cleared. Sources listed in the current
        /// layout's map are unsubscribed before both maps are cleared.
        /// </summary>
        protected virtual void ClearChartItems()
        {
            _pieSeriesDiagram.Series.Clear();
            _groupToPieSeriesMap.Clear();

            _barTrendDiagram.Series.Clear();
            _barTrendDiagram.SecondaryAxesY.Clear();
            if (_barTrendDiagram.AxisY != null)
            {
                _barTrendDiagram.AxisY.Visible = false;
                _barTrendDiagram.AxisY.WholeRange.SetAuto();
            }
            _groupCodeToTrendTotalSeriesMap.Clear();

            _paramSourceWithMinMax.Clear();
            _unitsToYAxisMap.Clear();

            List<MeasurementParameterDataSource> parameterDataSources = null;

            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    parameterDataSources = _paramSourceToSeries.Keys.ToList();
                    break;
                case EnergyChartLayoutType.Pie:
                    parameterDataSources = _paramSourceToPieSeriesPoints.Keys.ToList();
                    break;
                default:
                    break;
            }

            if (parameterDataSources != null)
            {
                foreach (var seriesData in parameterDataSources)
                {
                    seriesData.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
                }
            }
            _paramSourceToSeries.Clear();
            _paramSourceToPieSeriesPoints.Clear();
        }

        /// <summary>
        /// Resamples one source to the common point count, stores its min/max and subscribes to its
        /// visual state changes. In bar and trend layouts it builds the XY series, registers it,
        /// colours it, names it and binds it to a Y axis; in the pie layout AddPieSeriesParameter
        /// adds a slice instead and series stays null.
        /// </summary>
        protected void AddSeries(MeasurementParameterDataSource paramDS)
        {
            List<FENROBEX.CommonUI.Data.Point> syncPoints = GetSyncPoints(paramDS);

            XYSeries2D series = null;
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                    series = CreateStackedBarSeries(paramDS, syncPoints);
                    break;
                case EnergyChartLayoutType.SideBySideBar:
                    series = CreateSideBySideBarSeries(paramDS, syncPoints);
                    break;
                case EnergyChartLayoutType.Trend:
                    series = CreateTrendSeries(paramDS, syncPoints);
                    break;
                case EnergyChartLayoutType.Pie:
                    AddPieSeriesParameter(paramDS);
                    break;
            }
            paramDS.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;
            Tuple<float, float> minMax = CalculateMinMaxAxisValues(syncPoints);
            // Stored in every layout, pie included, so range and total calculations can read it
            // later.
            _paramSourceWithMinMax[paramDS] = minMax;
            
            if (series != null)
            {
                _paramSourceToSeries.Add(paramDS, series);
                // The series is added to the diagram before the palette lookup below, which relies
                // on the new series count.
                _barTrendDiagram.Series.Add(series);

                // The crosshair, total and rename code read the data source back from Tag.
                series.Tag = paramDS;
                if (paramDS.Color.HasValue)
                {
                    series.Brush = new SolidColorBrush(paramDS.Color.Value);
                }
                else
                {
                    // Series count minus one is the index of the series just added, so the n-th
                    // uncoloured series gets the n-th palette colour.
                    var color = _chart.Palette[_chart.Diagram.Series.Count - 1];
                    series.Brush = new SolidColorBrush(color);
                    // The colour is written back so it stays stable; marking the sender as
                    // SeriesDataSource makes seriesDataSource_VisualStateUpdatedEvent ignore this
                    // change.
                    paramDS.SetColor(color, DataVisualStateUpdatedEventSender.SeriesDataSource, true);
                }

                if (paramDS != null && !string.IsNullOrEmpty(paramDS.CustomName))
                {
                    series.DisplayName = paramDS.CustomName;
                }
                else
                {
                    series.DisplayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDS);
                }
                // Empty because chart_CustomDrawCrosshair writes the crosshair text itself.
                series.CrosshairLabelPattern = "";

                // In UI debug mode the series gets a name built from parameter, units and
                // component id, with dots, colons and dashes replaced so none of them remain.
                if (FENROBEXClientWorkspace.Instance.UIDebug)
                {
                    string unitsSTR = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(paramDS.Units);
                    series.Name = paramDS.Parameter.ToString().Replace(".", ("LLL")).Replace(":", ("MMM")) + "NNN" + unitsSTR + "OOO" + paramDS.ComponentID.ToString().Replace("-", "");
                }

                series.ArgumentScaleType = ScaleType.Numerical;
                if (!paramDS.IsVisible)
                {
                    series.Visible = false;
                }

                // Axis binding comes after the series is in the diagram; hidden sources do not
                // widen the axis range.
                var axisY = SetAxisY(paramDS, series);
                if (paramDS.IsVisible)
                {
                    SetAxis2DMinMax(axisY, minMax.Item1, minMax.Item2);
                }
            }
        }

        /// <summary>
        /// Returns the source's Y values aligned to _chartNumberOfPoints. Equal counts are copied
        /// as they are. Otherwise a time grid for the source and one for the chart are built over
        /// the view model's start and end times, and each chart slot takes the overall average of
        /// the source values whose intervals overlap it; 48 source points on a 24-point chart give
        /// each slot roughly the mean of two. Any exception falls back to the raw values, whose
        /// count may then differ. A source with no SeriesData or no points yields an empty list.
        /// </summary>
        private List<FENROBEX.CommonUI.Data.Point> GetSyncPoints(MeasurementParameterDataSource paramDS)
        {
            bool isSyncAllTimeRange = false;
            var originalData = paramDS.Data as SeriesData;
            List<FENROBEX.CommonUI.Data.Point> syncPoints = new List<FENROBEX.CommonUI.Data.Point>();
            if (originalData != null && originalData.Points.Count > 0)
            {
                try
                {
                    if (originalData.Points.Count == _chartNumberOfPoints)
                    {
                        foreach (var oldPoint in originalData.Points)
                        {
                            syncPoints.Add(new FENROBEX.CommonUI.Data.Point(oldPoint.Y));
                        }
                    }
                    else
                    {
                        // Gap between source samples in ticks: the time span divided by the
                        // source's point count, minus one tick.
                        long dev = ((_chartViewModel.EndTime.TicksTelroLor - _chartViewModel.StartTime.TicksTelroLor) / originalData.Points.Count) - 1;
                        PQZTimeSpan srcDataGapBeetweenTwoSamples = new PQZTimeSpan(dev);
                        long syncTicks = 0;
                        List<long> originalTimes2 = new List<long>();

                        List<long> originalTimes = SynchronizeUtils.BuildFinalTimeListForISX(_chartViewModel.StartTime.TicksTelroLor, _chartViewModel.EndTime.TicksTelroLor,
                            srcDataGapBeetweenTwoSamples, out originalTimes2, out syncTicks);
                        // The last grid entry is dropped so the list holds interval starts; the
                        // copy shifted by one place and ended with syncTicks holds the matching
                        // interval ends.
                        originalTimes.RemoveAt(originalTimes.Count - 1);
                        List<long> sourceTimes2 = new List<long>(originalTimes);
                        sourceTimes2.RemoveAt(0);
                        sourceTimes2.Add(syncTicks);

                        // Same construction for the chart's grid, using the common point count.
                        long dev2 = ((_chartViewModel.EndTime.TicksTelroLor - _chartViewModel.StartTime.TicksTelroLor) / (long)_chartNumberOfPoints) - 1;
                        PQZTimeSpan syncDataGapBetweenTwoSamples = new PQZTimeSpan(dev2);
                        long syncTicks2 = 0;
                        List<long> syncTimes2 = new List<long>();

                        List<long> syncTimes = SynchronizeUtils.BuildFinalTimeListForISX(_chartViewModel.StartTime.TicksTelroLor, _chartViewModel.EndTime.TicksTelroLor,
                            syncDataGapBetweenTwoSamples, out syncTimes2, out syncTicks2);
                        syncTimes.RemoveAt(syncTimes.Count - 1);
                        List<long> finalSyncTimes2 = new List<long>(syncTimes);
                        finalSyncTimes2.RemoveAt(0);
                        finalSyncTimes2.Add(syncTicks2);
                        List<BaseValue> baseValues = new List<BaseValue>();
                        foreach (var point in originalData.Points)
                        {
                            baseValues.Add(new BaseDataValue<double>(point.Y, FENROBEXType.REAL8));
                        }
                        List<SyncValue> syncValues = new List<SyncValue>();
                        // One accumulator per chart slot, set to overall averaging over the
                        // chart's sample gap in seconds; SyncDataOverlapCase fills them through
                        // ref.
                        for (int i = 0; i < syncTimes.Count; i++)
                        {
                            syncValues.Add(new SyncValue(new List<SyncAction>() { SyncAction.OverallAvg }, syncDataGapBetweenTwoSamples.TotalSeconds));
                        }

                        SynchronizeUtils.SyncDataOverlapCase(baseValues, originalTimes, sourceTimes2, syncDataGapBetweenTwoSamples, syncTimes, finalSyncTimes2, ref syncValues, out isSyncAllTimeRange);

                        foreach (var syncValue in syncValues)
                        {
                            // Slots whose final value is not a BaseDataValue<double> are skipped,
                            // so the result can hold fewer points than the chart count.
                            var syncBase = syncValue.FinalValue(SyncAction.OverallAvg) as BaseDataValue<double>;
                            if (syncBase != null)
                            {
                                syncPoints.Add(new FENROBEX.CommonUI.Data.Point((float)syncBase.Value));
                            }
                        }
                    }

                }
                catch
                {
                    foreach (var oldPoint in originalData.Points)
                    {
                        syncPoints.Add(new FENROBEX.CommonUI.Data.Point(oldPoint.Y));
                    }
                }
            }
            return syncPoints;
        }

        /// <summary>
        /// Takes one source off the chart for the current layout. For XY layouts the series and its
        /// min/max go; if no remaining source shares its units, a secondary axis is removed and
        /// unhooked, while the primary axis is only hidden and stays mapped to that units code;
        /// otherwise the axis visibility and exact range are recomputed from the rest. For pie the
        /// slice leaves its group pie, and a pie left with no points is removed. A source not on
        /// the chart is ignored.
        /// </summary>
        protected void RemoveSeries(MeasurementParameterDataSource parameterDataSource)
        {
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    if (_paramSourceToSeries.ContainsKey(parameterDataSource))
                    {
                        _barTrendDiagram.Series.Remove(_paramSourceToSeries[parameterDataSource]);

                        _paramSourceToSeries.Remove(parameterDataSource);
                        _paramSourceWithMinMax.Remove(parameterDataSource);

                        string parameterUnits = parameterDataSource.GetUnitsCode();

                        bool moreSeriesWithSameUnits = false;
                        foreach (var paramSource in _paramSourceToSeries.Keys)
                        {
                            if (paramSource.GetUnitsCode() == parameterUnits)
                            {
                                moreSeriesWithSameUnits = true;
                                break;
                            }
                        }

                        if (!moreSeriesWithSameUnits)
                        {
                            var axisY = _unitsToYAxisMap[parameterUnits];

                            if (axisY is SecondaryAxisY2D)
                            {
                                SecondaryAxisY2D secondAxisY = axisY as SecondaryAxisY2D;
                                _unitsToYAxisMap.Remove(parameterUnits);
                                secondAxisY.LayoutUpdated -= axisY2D_LayoutUpdated;
                                _barTrendDiagram.SecondaryAxesY.Remove(secondAxisY);
                            }
                            else
                            {
                                _barTrendDiagram.AxisY.Visible = false;
                            }
                        }
                        else
                        {
                            SetAxisYVisibility(parameterUnits);
                            RecalculateAxisYMinMax(parameterUnits);
                        }
                    }
                    break;
                case EnergyChartLayoutType.Pie:

                    if (_paramSourceToPieSeriesPoints.ContainsKey(parameterDataSource))
                    {
                        PieSeries2D pieSeries = null;
                        if (_groupToPieSeriesMap.TryGetValue(parameterDataSource.Parameter.GetGroupName(), out pieSeries))
                        {
                            pieSeries.Points.Remove(_paramSourceToPieSeriesPoints[parameterDataSource]);

                            _paramSourceToPieSeriesPoints.Remove(parameterDataSource);
                            _paramSourceWithMinMax.Remove(parameterDataSource);

                            if (pieSeries.Points.Count == 0)
                            {
                                _groupToPieSeriesMap.Remove(parameterDataSource.Parameter.GetGroupName());
                                _pieSeriesDiagram.Series.Remove(pieSeries);
                            }
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds one pie slice per source, valued at the source's first point, so each parameter
        /// contributes a single value. Sources with no points add nothing. The slice is registered
        /// and coloured even when the source is hidden, but only visible slices join the group's
        /// pie, which lets the visibility handler add it later.
        /// </summary>
        private void AddPieSeriesParameter(MeasurementParameterDataSource parameterDataSource)
        {
            var seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null && seriesData.Points.Count() > 0)
            {
                PieSeries2D pieSeries = null;
                if (!_groupToPieSeriesMap.TryGetValue(parameterDataSource.Parameter.GetGroupName(), out pieSeries))
                {
                    pieSeries = CreatePieSeries(parameterDataSource.Units);
                    _pieSeriesDiagram.Series.Add(pieSeries);
                    _groupToPieSeriesMap.Add(parameterDataSource.Parameter.GetGroupName(), pieSeries);
                }

                // The argument is the legend name, which the pie legend shows through its {A}
                // pattern.
                var seriesPoint = new SeriesPoint(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource), seriesData.Points[0].Y);
                _paramSourceToPieSeriesPoints.Add(parameterDataSource, seriesPoint);

                if (parameterDataSource.Color.HasValue)
                {
                    seriesPoint.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
                }
                else
                {
                    // The slice was registered above, so the registered point count minus one
                    // is this slice's own palette index.
                    var color = _chart.Palette[_paramSourceToPieSeriesPoints.Count - 1];
                    seriesPoint.Brush = new SolidColorBrush(color);
                    parameterDataSource.SetColor(color, DataVisualStateUpdatedEventSender.SeriesDataSource, true);
                }
                if (!parameterDataSource.IsVisible)
                {
                    return;
                }

                pieSeries.Points.Add(seriesPoint);
                // The label pattern is rewritten on each visible slice added, so the pie shows the
                // units of the last source added: the value with two decimals, then the slice's
                // share as a percentage.
                var formattedValue = "{V:N2} " + parameterDataSource.Units;
                pieSeries.Label.TextPattern = formattedValue + " ({VP:P2})";
            }
        }

        /// <summary>
        /// Builds a full pie (no hole) whose tooltip and outside labels show the value with units
        /// and percentage, whose legend shows each slice's argument, and whose label template comes
        /// from the loaded style resources.
        /// </summary>
        private PieSeries2D CreatePieSeries(string units)
        {
            PieSeries2D series = new PieSeries2D();

            series.HoleRadiusPercent = 0;

            series.ToolTipPointPattern = "{V:N2} " + units + " ({VP:P2})";

            series.LegendTextPattern = "{A}";

            series.LabelsVisibility = true;
            series.Label = new SeriesLabel();
            PieSeries.SetLabelPosition(series.Label, PieLabelPosition.Outside);

            series.Label.ElementTemplate = (DataTemplate)_resources["EnergyChartSeriesLabelDataTemplate"];
            return series;
        }

        /// <summary>
        /// Side-by-side bars are drawn as range bars from 0 to the value, one per index, so
        /// negative values hang below zero; a NaN value sets both ends to NaN and leaves a gap.
        /// </summary>
        protected XYSeries2D CreateSideBySideBarSeries(MeasurementParameterDataSource parameterDataSource, List<FENROBEX.CommonUI.Data.Point> syncPoints)
        {
            var series = new RangeBarSideBySideSeries2D();

            for (int i = 0; i < syncPoints.Count; i++)
            {
                SeriesPoint seriesPoint;

                if (float.IsNaN(syncPoints[i].Y))
                {
                    seriesPoint = new SeriesPoint(i, double.NaN);
                    RangeBarSeries2D.SetValue2(seriesPoint, double.NaN);
                }
                else
                {
                    seriesPoint = new SeriesPoint(i, syncPoints[i].Y);
                    RangeBarSeries2D.SetValue2(seriesPoint, 0);
                }

                series.Points.Add(seriesPoint);
            }
            return series;
        }

        /// <summary>
        /// Setting StackedGroup to the parameter group name stacks series of the same group and
        /// places different groups side by side. NaN values leave gaps at their index.
        /// </summary>
        protected XYSeries2D CreateStackedBarSeries(MeasurementParameterDataSource parameterDataSource, List<FENROBEX.CommonUI.Data.Point> syncPoints)
        {
            var series = new BarSideBySideStackedSeries2D();

            series.StackedGroup = parameterDataSource.Parameter.GetGroupName();

            for (int i = 0; i < syncPoints.Count; i++)
            {
                SeriesPoint seriesPoint;

                if (float.IsNaN(syncPoints[i].Y))
                {
                    seriesPoint = new SeriesPoint(i, double.NaN);
                }
                else
                {
                    seriesPoint = new SeriesPoint(i, syncPoints[i].Y);
                }

                series.Points.Add(seriesPoint);
            }
            return series;
        }

        /// <summary>
        /// One point per index; NaN values stay in the series and break the line.
        /// </summary>
        protected XYSeries2D CreateTrendSeries(MeasurementParameterDataSource parameterDataSource, List<FENROBEX.CommonUI.Data.Point> syncPoints)
        {
            var series = new LineSeries2D();
            for (int i = 0; i < syncPoints.Count; i++)
            {
                var seriesPoint = new SeriesPoint(i, syncPoints[i].Y);

                series.Points.Add(seriesPoint);
            }

            // Markers are shown only when exactly one value is valid, because a single point has
            // no line segment to draw.
            series.MarkerVisible = syncPoints.Where(p => !float.IsNaN(p.Y)).Count() == 1;
            return series;
        }

        /// <summary>
        /// Returns the min and max of the non-NaN values, or a NaN pair for an empty or all-NaN
        /// list. In bar layouts the range is stretched to include zero, where bars start: 20 to 80
        /// becomes 0 to 80, -30 to -5 becomes -30 to 0, and -10 to 40 stays as it is.
        /// </summary>
        protected Tuple<float, float> CalculateMinMaxAxisValues(List<FENROBEX.CommonUI.Data.Point> syncPoints)
        {
            Tuple<float, float> minmax = new Tuple<float, float>(float.NaN, float.NaN);

            if (syncPoints == null || syncPoints.Count() == 0)
            {
                return minmax;
            }

            var syncPointsWithoutNaN = syncPoints.Where(p => !float.IsNaN(p.Y));

            if (syncPointsWithoutNaN == null || syncPointsWithoutNaN.Count() == 0)
            {
                return minmax;
            }

            float min = syncPointsWithoutNaN.Min(p => p.Y);
            float max = syncPointsWithoutNaN.Max(p => p.Y);

            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.SideBySideBar || EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.StackedBar)
            {
                if (min > 0 && max > 0)
                {
                    min = 0;
                }
                else if (min < 0 && max < 0)
                {
                    max = 0;
                }
            }

            minmax = new Tuple<float, float>(min, max);
            return minmax;
        }

        /// <summary>
        /// Reacts to visibility or colour changes made outside this behavior; changes raised with
        /// the SeriesDataSource sender, which AddSeries and AddPieSeriesParameter use, are ignored.
        /// For XY layouts the series is shown or hidden and its Y axis updated; for pie the slice
        /// is added back or removed. Sources with no series or slice here are ignored.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            if (args.Source == DataVisualStateUpdatedEventSender.SeriesDataSource)
            {
                return;
            }

            var parameterDataSource = source as MeasurementParameterDataSource;

            if (parameterDataSource == null)
            {
                return;
            }

            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    XYSeries2D typedSeries;
                    if (_paramSourceToSeries.TryGetValue(parameterDataSource, out typedSeries))
                    {
                        (_chart.Diagram).BeginInit();
                        if (args.IsVisibilityUpdated)
                        {
                            typedSeries.Visible = parameterDataSource.IsVisible;

                            var paramUnits = parameterDataSource.GetUnitsCode();

                            // When the trend totals are rebuilt they already set the axis range,
                            // so the per-units visibility and range are recomputed only when no
                            // rebuild happened.
                            if (TestAndSetTotalTrendSeries() == false)
                            {
                                SetAxisYVisibility(paramUnits);
                                RecalculateAxisYMinMax(paramUnits);
                            }
                            RecalculateStackedBarAxisYMinMax();
                            // Only the affected units axis is relabelled, using its visible range.
                            CalculateAxisYCustomLabels(paramUnits, false);
                        }
                        if (args.IsColorUpdated)
                        {
                            if (parameterDataSource.Color.HasValue)
                            {
                                typedSeries.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
                            }
                        }
                        _chart.Diagram.EndInit();
                    }
                    break;
                case EnergyChartLayoutType.Pie:

                    SeriesPoint pieSeriesPoint = null;

                    if (_paramSourceToPieSeriesPoints.TryGetValue(parameterDataSource, out pieSeriesPoint))
                    {
                        // The slice's position among all registered slices, hidden ones included,
                        // in the map's enumeration order.
                        int index = _paramSourceToPieSeriesPoints.Values.ToList().IndexOf(pieSeriesPoint);

                        PieSeries2D pieSeries = null;
                        _groupToPieSeriesMap.TryGetValue(parameterDataSource.Parameter.GetGroupName(), out pieSeries);

                        _chart.Diagram.BeginInit();
                        if (args.IsVisibilityUpdated)
                        {
                            if (parameterDataSource.IsVisible)
                            {
                                if (!pieSeries.Points.Contains(pieSeriesPoint))
                                {
                                    // Inserting at the registered position keeps slice order
                                    // stable: with A, B and C registered and B hidden, the pie
                                    // holds A and C, and showing B inserts it at index 1. Since
                                    // the index also counts slices of other group pies, it can
                                    // exceed this pie's count, in which case the slice is
                                    // appended.
                                    if (pieSeries.Points.Count >= index)
                                    {
                                        pieSeries.Points.Insert(index, pieSeriesPoint);
                                    }
                                    else
                                    {
                                        pieSeries.Points.Add(pieSeriesPoint);
                                    }
                                }
                            }
                            else if (pieSeries.Points.Contains(pieSeriesPoint))
                            {
                                pieSeries.Points.Remove(pieSeriesPoint);
                            }
                        }
                        if (args.IsColorUpdated)
                        {
                            if (parameterDataSource.Color.HasValue)
                            {
                                pieSeriesPoint.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
                            }
                        }
                        _chart.Diagram.EndInit();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Axis Points/Labels

        /// <summary>
        /// Replaces the time axis labels with ones computed for the full index range; the pie
        /// layout has no time axis.
        /// </summary>
        protected void CalculateAxisXCustomLabels()
        {
            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            _barTrendDiagram.AxisX.CustomLabels.Clear();

            double rangeMax = GetAxisXRangeMaxValue();
            rangeMax = _chartNumberOfPoints;

            // Labels cover indexes 0 through _chartNumberOfPoints.
            List<CustomAxisLabel> customLabels = CalculateAxisLabels(0, rangeMax);

            _barTrendDiagram.BeginInit();
            _barTrendDiagram.AxisX.CustomLabels.AddRange(customLabels);
            _barTrendDiagram.EndInit();
        }

        /// <summary>
        /// Turns an index range into time labels: both ends are mapped to local date-times from the
        /// data's local start and end and the point count (10 when there are no points), and
        /// DateTimeUtils.CalculateAxisLabels picks the label positions and their text.
        /// </summary>
        protected List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            List<CustomAxisLabel> resultCustomLabels = new List<CustomAxisLabel>();

            double count = (_chartNumberOfPoints != 0) ? _chartNumberOfPoints : MAX_X_RANGE_CHART_HAS_NO_POINTS;

            var minZoomRangeTime = FENROBEX.CommonUI.Utils.DateTimeUtils.MapPointIndexToPQZDateTime(
                                                                                                _chartViewModel.TimeSyncObj.LocalStartTimeOfData,
                                                                                                _chartViewModel.TimeSyncObj.LocalEndTimeOfData,
                                                                                                 count, minValue);

            var maxZoomRangeTime = FENROBEX.CommonUI.Utils.DateTimeUtils.MapPointIndexToPQZDateTime(
                                                                                               _chartViewModel.TimeSyncObj.LocalStartTimeOfData,
                                                                                                _chartViewModel.TimeSyncObj.LocalEndTimeOfData,
                                                                                                count, maxValue);

            var axisLabels = FENROBEX.CommonUI.Utils.DateTimeUtils.CalculateAxisLabels(minZoomRangeTime, minValue, maxZoomRangeTime, maxValue);
            foreach (var label in axisLabels)
            {
                var newCustomLabel = new CustomAxisLabel(label.Value, label.FormattedTime);

                resultCustomLabels.Add(newCustomLabel);
            }

            return resultCustomLabels;
        }
        #endregion

        #region Tooltips
        /// <summary>
        /// Turns off the chart's own tooltip and shows a popup on mouse move instead, placed at the
        /// mouse and fading in.
        /// </summary>
        private void SetChartToolTip()
        {
            _chart.ToolTipEnabled = false;
            _chart.MouseMove += _chart_MouseMove;

            // Find content and popup;
            _ttContent = (TextBlock)AssociatedObject.FindName("ttContent");
            _pointTooltip = (Popup)AssociatedObject.FindName("pointTooltip");
            _pointTooltip.Placement = PlacementMode.Mouse;
            _pointTooltip.PopupAnimation = PopupAnimation.Fade;
        }

        /// <summary>
        /// Hit-tests the mouse position and opens the popup over any series that has label items,
        /// such as pie slices with outside labels. The first label item's text is split on spaces;
        /// if the first token parses as a number it is reformatted with the localized number
        /// settings and tokens 1 and 2 are appended. Text that does not parse, or has fewer tokens,
        /// is shown as it is because the inner catch keeps it.
        /// </summary>
        private void _chart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                System.Windows.Point p = e.GetPosition(_chart);
                ChartHitInfo hitInfo = _chart.CalcHitInfo(p);
                if (hitInfo != null && hitInfo.Series != null && hitInfo.Series.Label != null && hitInfo.Series.Label.Items != null && hitInfo.Series.Label.Items.Count > 0)
                {
                    string tipText = hitInfo.Series.Label.Items[0].Text;

                    try
                    {
                        string[] sections = tipText.ToString().Split(' ');
                        double value;
                        if (double.TryParse(sections[0], out value))
                        {
                            tipText = NumericFormatUtils.Format(value, "", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, true) +
                                        sections[1] + " " +
                                        sections[2];
                        }
                    }
                    catch
                    {
                    }

                    // Blank lines above and below the text pad the popup; the offsets place it to
                    // the left of and above the pointer.
                    _ttContent.Text = "\n" + tipText + "\n";
                    _pointTooltip.HorizontalOffset = -10;
                    _pointTooltip.VerticalOffset = -100;
                    _pointTooltip.IsOpen = true;
                    _chart.Cursor = Cursors.Hand;
                }
                else
                {
                    // Off any labelled series the popup closes and the arrow cursor returns.
                    _pointTooltip.IsOpen = false;
                    _chart.Cursor = Cursors.Arrow;
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }
        #endregion

        #region Crosshair

        /// <summary>
        /// The crosshair follows the saved visibility setting, puts its shared label 60 pixels
        /// below the mouse, and gets its text from chart_CustomDrawCrosshair.
        /// </summary>
        private void SetChartCrosshair()
        {
            _chart.CrosshairEnabled = _chartViewModel.ChartDisplaySettings.IsCrosshairVisible;
            _chart.CrosshairOptions = new CrosshairOptions();

            _chart.CrosshairOptions.CommonLabelPosition = new CrosshairMousePosition();
            _chart.CrosshairOptions.CommonLabelPosition.Offset = new System.Windows.Point(0, 60);

            _chart.CustomDrawCrosshair += chart_CustomDrawCrosshair;
        }

        /// <summary>
        /// Writes the crosshair text. With several elements, the first element's index becomes a
        /// time header, each element shows its name and value or is hidden when its value is NaN,
        /// and in some layouts per-group totals go into the last element's footer. With one element
        /// the time goes into that element's own label, the index being rounded to the nearest
        /// point. Exceptions are logged, leaving the default text.
        /// </summary>
        private void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                TelroLor.PQZDateTime crosshairTime;
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    CrosshairElementGroup elementGroup = e.CrosshairElementGroups[0];
                    CrosshairElement element = elementGroup.CrosshairElements[0];
                    // The header time comes from the first element's argument, mapped through the
                    // view model's local start and end times and the point count.
                    crosshairTime = FENROBEX.CommonUI.Utils.DateTimeUtils.MapPointIndexToPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, _chartNumberOfPoints, element.SeriesPoint.NumericalArgument);
                    element.LabelElement.HeaderText = crosshairTime.DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);

                    if (elementGroup.HeaderElement != null)
                    {
                        // The chart's own group header is hidden because the first element carries
                        // the time header instead.
                        elementGroup.HeaderElement.Visible = false;
                    }

                    foreach (var crosshairElement in elementGroup.CrosshairElements)
                    {
                        var parameterDataSource = (MeasurementParameterDataSource)crosshairElement.Series.Tag;
                        var value = crosshairElement.SeriesPoint.Value;

                        if (double.IsNaN(value))
                        {
                            crosshairElement.LabelElement.Visible = false;
                        }
                        else
                        {
                            var formattedValue = NumericFormatUtils.Format(value, parameterDataSource.Units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, false);
                            crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + formattedValue;
                        }
                    }

                    // Totals are added for bar layouts, and for trend only while the total lines
                    // are off.
                    if (IsChartCanDisplayTotal() && (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.StackedBar ||
                                                    EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.SideBySideBar ||
                                                    (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Trend && !EnergyChartVM.ChartDisplaySettings.IsDisplayTotal)))
                    {
                        Dictionary<string, double> totalPerGroup = new Dictionary<string, double>();
                        Dictionary<string, string> unitsPerGroup = new Dictionary<string, string>();


                        foreach (var crosshairElement in elementGroup.CrosshairElements)
                        {
                            var parameterDataSource = (MeasurementParameterDataSource)crosshairElement.Series.Tag;
                            var key = parameterDataSource.Parameter.GetGroupName();

                            var value = crosshairElement.SeriesPoint.Value;
                            // A NaN value counts as zero, so a parameter without data at this
                            // index does not blank the group total.
                            if (double.IsNaN(value))
                            {
                                value = 0;
                            }

                            double currentTotal = 0;
                            if (!totalPerGroup.TryGetValue(key, out currentTotal))
                            {
                                currentTotal = 0;
                            }

                            currentTotal += value;
                            totalPerGroup[key] = currentTotal;

                            if (!unitsPerGroup.ContainsKey(key))
                            {
                                // The group's units come from the first element seen for it.
                                unitsPerGroup[key] = parameterDataSource.Units;
                            }
                        }

                        // One footer line per group, appended to any footer already there: groups
                        // with totals 30 and 12 give two lines, each the group description, the
                        // translated word total and the formatted value, separated by a newline.
                        for (int i = 0; i < totalPerGroup.Count; i++)
                        {
                            var singleTotalItem = totalPerGroup.ElementAt(i);

                            var totalValue = NumericFormatUtils.Format(singleTotalItem.Value, unitsPerGroup[singleTotalItem.Key], LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, false);

                            FENROBEX.Data.Measurements.Enums.Group groupEnum;
                            var groupStr = singleTotalItem.Key;
                            // Group names that parse as the Group enum are shown by their
                            // description; others are shown as they are.
                            if (Enum.TryParse<FENROBEX.Data.Measurements.Enums.Group>(singleTotalItem.Key, out groupEnum))
                            {
                                groupStr = EnumHelper.Description(groupEnum);
                            }

                            elementGroup.CrosshairElements.Last().LabelElement.FooterText += groupStr + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_EnergyChart_Str_Total", "total") + ": " + totalValue;
                            if (i != totalPerGroup.Count - 1)
                            {
                                elementGroup.CrosshairElements.Last().LabelElement.FooterText += "\n";
                            }
                        }
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    var element = e.CrosshairElementGroups[0].CrosshairElements[0];

                    // Rounds the argument to the nearest point index before mapping it to time.
                    var pointIndex = (int)Math.Round(element.SeriesPoint.NumericalArgument);

                    crosshairTime = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(
                                                                                        _chartViewModel.LocalStartTime,
                                                                                        _chartViewModel.LocalEndTime,
                                                                                        _chartNumberOfPoints, pointIndex);

                    string timeStr = crosshairTime.DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);
                    var parameterDataSource = (MeasurementParameterDataSource)element.Series.Tag;
                    var value = element.SeriesPoint.Value;
                    // A NaN value leaves the element's label as the chart drew it.
                    if (!double.IsNaN(value))
                    {
                        var units = string.Empty;
                        if (parameterDataSource != null)
                        {
                            units = parameterDataSource.Units;
                        }

                        var formattedValue = NumericFormatUtils.Format(value, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, false);
                        element.LabelElement.Text = element.Series.DisplayName + " " + timeStr + " : " + formattedValue;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion

        #region Title and Titlebox
        /// <summary>
        /// Replaces every chart title with one plain title showing the given name. Its context menu
        /// and double click both switch to edit mode; each call creates new handlers on a new
        /// title.
        /// </summary>
        protected void SetChartTitle(string titleName)
        {
            _chart.Titles.Clear();

            var title = new Title();
            ContextMenu titleContextMenu = new System.Windows.Controls.ContextMenu();
            MenuItem renameMenuItem = new MenuItem();
            renameMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditChartTitleMenuItemTitle", "Edit chart title");

            renameMenuItem.Click += RenameMenuTitle_Clicked;
            titleContextMenu.Items.Add(renameMenuItem);

            title.ContextMenu = titleContextMenu;
            title.Content = titleName;
            title.PreviewMouseDoubleClick += title_PreviewMouseDoubleClick;
            title.HorizontalAlignment = HorizontalAlignment.Left;
            title.FontSize = 12;
            title.FontWeight = FontWeights.Bold;
            title.Margin = new Thickness(30, 0, 0, 0);
            _chart.Titles.Add(title);
        }

        /// <summary>
        /// Detaches the handlers of the title about to be replaced before switching to edit mode.
        /// </summary>
        private void RenameMenuTitle_Clicked(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                menuItem.Click -= RenameMenuTitle_Clicked;
            }
            if (_chart.Titles != null)
            {
                foreach (var title in _chart.Titles)
                {
                    title.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;
                }
            }

            MakeTitleEditable();
        }

        /// <summary>
        /// Double click enters edit mode after detaching the double-click and menu handlers of this
        /// title.
        /// </summary>
        private void title_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var title = sender as Title;
            if (title != null)
            {
                title.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;

                if (title.ContextMenu != null)
                {
                    foreach (MenuItem item in title.ContextMenu.Items)
                    {
                        item.Click -= RenameMenuTitle_Clicked;
                    }
                }
            }

            MakeTitleEditable();
        }

        /// <summary>
        /// Swaps the plain title for one whose template is a single TextBox, built at runtime from
        /// XAML with the WPF presentation namespace as default. The template must be applied before
        /// FindName can find the box. The current name is pre-selected and focused, and the key and
        /// focus-loss handlers decide whether to commit or cancel.
        /// </summary>
        private void MakeTitleEditable()
        {
            try
            {
                _chart.Titles.Clear();
                var title = new Title();

                string xaml = @"<ControlTemplate><TextBox Name=""renameTitleTextBox"" MinWidth=""300"" MaxLength=""100"" Margin=""30,0,0,0"" FontSize=""12"" FontWeight = ""Bold"" /></ControlTemplate>";
                var stream = new MemoryStream(ASCIIEncoding.ASCII.GetBytes(xaml));
                var parserContext = new System.Windows.Markup.ParserContext();
                parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");

                ControlTemplate template = (ControlTemplate)System.Windows.Markup.XamlReader.Load(stream, parserContext);
                template.TargetType = typeof(Title);

                title.Template = template;
                title.ApplyTemplate();

                var titleTextBox = (TextBox)title.Template.FindName("renameTitleTextBox", title);
                title.HorizontalAlignment = HorizontalAlignment.Left;
                _chart.Titles.Add(title);

                titleTextBox.Text = _chartViewModel.DisplayName != null ? _chartViewModel.DisplayName : string.Empty;
                titleTextBox.SelectionStart = 0;
                titleTextBox.SelectionLength = (titleTextBox.Text != null) ? titleTextBox.Text.Length : 0;
                titleTextBox.Focus();
                titleTextBox.PreviewKeyDown += renameTitleTextBox_PreviewKeyDown;
                titleTextBox.PreviewLostKeyboardFocus += renameTitleTextBox_PreviewLostKeyboardFocus;
            }
            // If the editable title cannot be built, fall back to the plain title.
            catch
            {
                SetChartTitle(_chartViewModel.DisplayName);
            }

        }

        /// <summary>
        /// Escape restores the old title; Enter with non-blank text commits the text as typed and
        /// restores the plain title. Enter on blank text does nothing and leaves the editor open,
        /// and every other key passes through.
        /// </summary>
        private void renameTitleTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape && e.Key != Key.Return)
            {
                return;
            }

            if (e.Key == Key.Escape)
            {
                var titleTextBox = sender as TextBox;
                var titleText = string.Empty;
                if (titleTextBox != null)
                {
                    // Handlers come off first so the box's later focus loss cannot run the commit
                    // handler.
                    titleTextBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                    titleTextBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
                }

                SetChartTitle(_chartViewModel.DisplayName);

                return;
            }
            else if (e.Key == Key.Return)
            {
                var titleTextBox = sender as TextBox;

                if (titleTextBox != null && !string.IsNullOrEmpty(titleTextBox.Text.Trim()))
                {
                    titleTextBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                    titleTextBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;

                    _chartViewModel.DisplayName = titleTextBox.Text;
                    SetChartTitle(_chartViewModel.DisplayName);
                }
            }
        }

        /// <summary>
        /// Commits non-blank text when focus leaves the box and always restores the plain title;
        /// blank text keeps the old name.
        /// </summary>
        private void renameTitleTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var titleTextBox = sender as TextBox;

            if (titleTextBox != null && !string.IsNullOrEmpty(titleTextBox.Text.Trim()))
            {
                titleTextBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                titleTextBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;

                _chartViewModel.DisplayName = titleTextBox.Text;
            }

            SetChartTitle(_chartViewModel.DisplayName);
        }


        #endregion

        /// <summary>
        /// Looks up the ContentControl named chartToolsPanelContentControl and the menu named
        /// chartToolsMenu in its template, then binds the menu to ToolsPanelMenuItems on this
        /// behavior. If either is not found, ToolsPanelMenuItems stays null and SetToolsMenu does
        /// nothing.
        /// </summary>
        protected virtual void CreateChartToolsPanel()
        {

            ContentControl contentControlMenu = (ContentControl)this.AssociatedObject.FindName("chartToolsPanelContentControl");

            if (contentControlMenu == null)
            {
                return;
            }

            var menu = (Menu)contentControlMenu.Template.FindName("chartToolsMenu", contentControlMenu);

            if (menu != null)
            {
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

                var itemMain = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
                ToolsPanelMenuItems.Add(itemMain);

                var t = new System.Windows.Data.Binding("ToolsPanelMenuItems");

                // With the behavior as DataContext, the binding path ToolsPanelMenuItems resolves
                // to the property above.
                menu.DataContext = this;
                menu.SetBinding(Menu.ItemsSourceProperty, t);

                SetToolsMenu();
            }
        }

        /// <summary>
        /// Rebuilds the children of the Tools item from current state: the legend toggle,
        /// background colour (not for pie), split, export, a layout submenu, per-source colour
        /// choices and the total toggle. It runs after data, option, legend and total changes so
        /// titles and enabled states stay current.
        /// </summary>
        protected virtual void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
            {
                return;
            }

            var toolsMainItem = ToolsPanelMenuItems.First();
            toolsMainItem.Children.Clear();

            bool legendBoxVisible = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible;
            string hideShowLegendTitle = string.Empty;
            ICommand hideShowLegendCommand = null;
            if (legendBoxVisible)
            {
                hideShowLegendTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
                hideShowLegendCommand = new DelegateCommand(() => HideLegendBox(true));
            }
            else
            {
                hideShowLegendTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLegendMenuItemTitle", "Show legend box");
                hideShowLegendCommand = new DelegateCommand(() => ShowLegendBox(true));
            }
            var hideShowLegendMenuItem = new BaseMenuItemViewModel(hideShowLegendTitle, hideShowLegendCommand);
            toolsMainItem.Children.Add(hideShowLegendMenuItem);

            // Change background Color
            if (EnergyChartVM.EnergyChartLayout != EnergyChartLayoutType.Pie)
            {
                var changeBackgroundColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeBackgroundColorMenuItemTitle", "Change background color"),
                                                                        new DelegateCommand(ChangeBackgroundColor));
                toolsMainItem.Children.Add(changeBackgroundColorMenuItem);
            }

            // Split charts
            var splitChartsTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
            var splitChartsCommand = new DelegateCommand(SplitToCharts);
            var splitChartsMenuItem = new BaseMenuItemViewModel(splitChartsTitle, splitChartsCommand);
            splitChartsMenuItem.IsEnabled = _paramSourceToSeries != null && _paramSourceToSeries.Count > 1;
            // Split needs more than one series or pie slice, counted in the map of the current
            // layout.
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    splitChartsMenuItem.IsEnabled = _paramSourceToSeries != null && _paramSourceToSeries.Count > 1;
                    break;
                case EnergyChartLayoutType.Pie:
                    splitChartsMenuItem.IsEnabled = _paramSourceToPieSeriesPoints != null && _paramSourceToPieSeriesPoints.Count > 1;
                    break;
                default:
                    break;
            }
            toolsMainItem.Children.Add(splitChartsMenuItem);

            var exportChartMenuItem = CreateExportMenuItem();
            toolsMainItem.Children.Add(exportChartMenuItem);

            var chartLayoutMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_EnergyChartLayout", "Chart layout"), null);

            // The layout submenu lists every layout type except the current one.
            var layoutTypeList = Enum.GetValues(typeof(EnergyChartLayoutType)).Cast<EnergyChartLayoutType>().ToList();
            layoutTypeList.Remove(EnergyChartVM.EnergyChartLayout);

            // Each iteration has its own layoutType variable, so each command sets its own layout.
            foreach (var layoutType in layoutTypeList)
            {
                var layoutMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(layoutType),
                                                                            new DelegateCommand(() =>
                                                                            {
                                                                                SetChartLayout(layoutType);
                                                                            }));
                chartLayoutMenuItem.Children.Add(layoutMenuItem);
            }

            toolsMainItem.Children.Add(chartLayoutMenuItem);

            var changeDataSourceItemColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            toolsMainItem.Children.Add(changeDataSourceItemColorMenuItem);

            CreateShowTrendTotalMenuItem(toolsMainItem);

        }

        /// <summary>
        /// Adds the show/hide total item, titled after the current setting and enabled only in the
        /// trend layout when IsChartCanDisplayTotal holds.
        /// </summary>
        private void CreateShowTrendTotalMenuItem(BaseMenuItemViewModel toolsMainItem)
        {
            string totalMenuItemText = string.Empty;

            if (!_chartViewModel.ChartDisplaySettings.IsDisplayTotal)
            {
                totalMenuItemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowTotalMenuItemTitle", "Show total series");
            }
            else
            {
                totalMenuItemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideTotalMenuItemTitle", "Hide total series");
            }

            var showHideTotalTrendSeries = new BaseMenuItemViewModel(totalMenuItemText,
                                                             new DelegateCommand(ShowHideTotalCommandHandler));
            showHideTotalTrendSeries.IsEnabled = (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Trend && IsChartCanDisplayTotal());
            toolsMainItem.Children.Add(showHideTotalTrendSeries);
        }

        /// <summary>
        /// True when the workspace spans more than one component id and at least one parameter
        /// group contains more than one source. Two components that each have a parameter of the
        /// same group give true; one component with two parameters gives false.
        /// </summary>
        private bool IsChartCanDisplayTotal()
        {
            bool isCanDisplayTotal = false;

            var serieUUIdCount = EnergyChartVM.Workspace.GroupBy(p => p.ComponentID).Count();
            if (serieUUIdCount > 1)
            {
                foreach (var parametersWithTheSameGroup in EnergyChartVM.Workspace.GroupBy(p => p.Parameter.GetGroupName()))
                {
                    if (parametersWithTheSameGroup.Count() > 1)
                    {
                        isCanDisplayTotal = true;
                        break;
                    }
                }
            }

            return isCanDisplayTotal;
        }

        /// <summary>
        /// Toggles the saved total setting. Hiding removes the total lines and resets every units
        /// axis to the exact span of its visible sources; showing builds the totals, which set
        /// their own ranges. Labels and the menu follow either way.
        /// </summary>
        private void ShowHideTotalCommandHandler()
        {
            if (_chartViewModel.ChartDisplaySettings.IsDisplayTotal == true)
            {
                _chartViewModel.ChartDisplaySettings.IsDisplayTotal = false;

                // Remove total series
                RemoveTotalSeries();

                // Recalculate MinMax
                foreach (var unitsCode in _unitsToYAxisMap.Keys)
                {
                    RecalculateAxisYMinMax(unitsCode);
                }
            }
            else
            {
                _chartViewModel.ChartDisplaySettings.IsDisplayTotal = true;

                // Add total series
                AddTotalSeries();
            }

            CalculateAxisYCustomLabels();
            SetToolsMenu();
        }

        /// <summary>
        /// Rebuilds the total lines in the trend layout when totals are on and the workspace holds
        /// more than one source, and returns true when it did, which tells callers the Y ranges
        /// were already set.
        /// </summary>
        private bool TestAndSetTotalTrendSeries()
        {
            bool removed_Added = false;
            // Parameters may have changed, so the total series are rebuilt
            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Trend && EnergyChartVM.ChartDisplaySettings.IsDisplayTotal && EnergyChartVM.Workspace.Count > 1)
            {
                removed_Added = true;
                RemoveTotalSeries();
                AddTotalSeries();

            }
            return removed_Added;
        }

        /// <summary>
        /// Adds one total line per parameter group with more than one series, summing the series
        /// index by index. An index stays NaN only when every series is NaN there: series 1, NaN, 3
        /// and 2, NaN, NaN sum to 3, NaN, 3. Each total is bound to its units' axis, and each units
        /// axis is then ranged up to its largest total times the margin factor. Nothing is added
        /// when there are no points.
        /// </summary>
        private void AddTotalSeries()
        {
            if (this._chartNumberOfPoints == 0)
            {
                return;
            }
            var groupByGroupNAme = _paramSourceToSeries.GroupBy(p => p.Key.Parameter.GetGroupName());

            Dictionary<string, float> unitsCodeToMaxValue = new Dictionary<string, float>();
            Dictionary<string, float> unitsCodeToMinValue = new Dictionary<string, float>();

            // For all groups
            foreach (var item in groupByGroupNAme)
            {
                // Only groups with more than one parameter get a total
                if (item.Count() > 1)
                {
                    // One slot per chart point, starting at NaN so a slot with no data stays
                    // empty.
                    List<float> pointsSum = Enumerable.Repeat(float.NaN, (int)this._chartNumberOfPoints).ToList();
                    string unitsCode = item.First().Key.GetUnitsCode();

                    // Iterate all series of with specific group and sum values for every series, getting sum of points  
                    foreach (var pair in item)
                    {
                        for (int i = 0; i < this._chartNumberOfPoints && i < pair.Value.Points.Count; i++)
                        {
                            // A series shorter than _chartNumberOfPoints adds only the points it has.
                            var currentPoint = pair.Value.Points[i];
                            if (!double.IsNaN(currentPoint.Value))
                            {
                                if (float.IsNaN(pointsSum[i]))
                                {
                                    pointsSum[i] = (float)currentPoint.Value;
                                }
                                else
                                {
                                    pointsSum[i] += (float)currentPoint.Value;

                                }
                            }
                        }
                    }

                    // If no points just leave the sum to equal 0

                    float sumMax = 0;
                    // Calaulate max accros points - maximum from series
                    if (pointsSum.Count != 0)
                    {
                        // Enumerable.Max on floats skips NaN unless every slot is NaN.
                        sumMax = pointsSum.Max();
                        if (unitsCodeToMaxValue.ContainsKey(unitsCode))
                        {
                            if (unitsCodeToMaxValue[unitsCode] < sumMax)
                            {
                                unitsCodeToMaxValue[unitsCode] = sumMax;
                            }
                        }
                        else
                        {
                            unitsCodeToMaxValue[unitsCode] = sumMax;
                        }
                    }

                    float sumMin = float.MaxValue;
                    if (pointsSum.Count != 0)
                    {
                        // The minimum is found by a loop that skips NaN slots; if every slot is
                        // NaN it stays float.MaxValue.
                        foreach (var pointS in pointsSum)
                        {
                            if (!float.IsNaN(pointS) && pointS < sumMin)
                            {
                                sumMin = pointS;
                            }
                        }

                        if (unitsCodeToMinValue.ContainsKey(unitsCode))
                        {
                            if (unitsCodeToMinValue[unitsCode] > sumMin)
                            {
                                unitsCodeToMinValue[unitsCode] = sumMin;
                            }
                        }
                        else
                        {
                            unitsCodeToMinValue[unitsCode] = sumMin;
                        }
                    }
                    else
                    {
                        sumMin = 0;
                    }

                    // Create the series, series point and axis
                    var seriesTotal = new LineSeries2D();
                    // The first source of the group serves as Tag, so the crosshair reads its
                    // group and units.
                    seriesTotal.Tag = item.First().Key;
                    // The palette index is the current series count minus one, taken before the
                    // total is added.
                    var color = _chart.Palette[_barTrendDiagram.Series.Count - 1];
                    seriesTotal.Brush = new SolidColorBrush(color);
                    seriesTotal.CrosshairLabelPattern = "";
                    seriesTotal.ArgumentScaleType = ScaleType.Numerical;

                    string groupStr = item.Key;
                    FENROBEX.Data.Measurements.Enums.Group groupEnum;
                    if (Enum.TryParse<FENROBEX.Data.Measurements.Enums.Group>(item.Key, out groupEnum))
                    {
                        groupStr = EnumHelper.Description(groupEnum);
                    }

                    seriesTotal.DisplayName = groupStr + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_EnergyChart_Str_Total", "total");

                    for (int i = 0; i < pointsSum.Count; i++)
                    {
                        SeriesPoint sPoint = new SeriesPoint(i, pointsSum[i]);
                        seriesTotal.Points.Add(sPoint);
                    }

                    // A total for units held by a secondary axis is bound to it; otherwise it uses
                    // the primary axis by default.
                    if (_unitsToYAxisMap.ContainsKey(unitsCode) && _unitsToYAxisMap[unitsCode] is SecondaryAxisY2D)
                    {
                        var secondAxisY = _unitsToYAxisMap[unitsCode] as SecondaryAxisY2D;
                        XYDiagram2D.SetSeriesAxisY(seriesTotal, secondAxisY);
                    }

                    _groupCodeToTrendTotalSeriesMap.Add(item.Key, seriesTotal);

                    _barTrendDiagram.Series.Add(seriesTotal);
                }
            }

            // Now we need to change the Yaxis Min Max, because of added data.
            foreach (var unitsCode in unitsCodeToMaxValue.Keys)
            {
                if (_unitsToYAxisMap.ContainsKey(unitsCode))
                {
                    float cacheMinValue = 0;
                    // When no source of these units is visible, the lowest total sets the axis
                    // minimum; otherwise the lowest stored minimum of all sources with these
                    // units, hidden ones included. The maximum is the largest total times the
                    // margin factor, so totals peaking at 150 give 151.5.
                    if (!IsAtleastOneParameterVisibleForAxis(unitsCode))
                    {
                        cacheMinValue = unitsCodeToMinValue[unitsCode];
                    }
                    else
                    {
                        cacheMinValue = (float)GetMinMaxByUnits(unitsCode).Item1;
                    }

                    _unitsToYAxisMap[unitsCode].WholeRange.SetMinMaxValues(cacheMinValue, unitsCodeToMaxValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR);
                    _unitsToYAxisMap[unitsCode].VisualRange.SetMinMaxValues(cacheMinValue, unitsCodeToMaxValue[unitsCode] * AXIS_Y_MAX_MARGIN_FACTOR);
                }
            }
        }

        /// <summary>
        /// True when any charted source with these units is visible.
        /// </summary>
        private bool IsAtleastOneParameterVisibleForAxis(string unitsCode)
        {
            bool hasAtleastOneVisibleSeries = false;
            foreach (var paramSource in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
            {
                if (paramSource.IsVisible)
                {
                    hasAtleastOneVisibleSeries = true;
                    break;
                }
            }

            return hasAtleastOneVisibleSeries;
        }

        /// <summary>
        /// Lowest min and highest max over every stored source with these units, visible or not;
        /// float.MaxValue and float.MinValue come back when none match.
        /// </summary>
        private Tuple<float, float> GetMinMaxByUnits(string unitsCode)
        {
            float minFinal = float.MaxValue;
            float maxFinal = float.MinValue;

            foreach (var paramSource in _paramSourceWithMinMax.Keys)
            {
                if (paramSource.GetUnitsCode() == unitsCode)
                {
                    var minMax = _paramSourceWithMinMax[paramSource];
                    if (minMax.Item1 < minFinal)
                    {
                        minFinal = minMax.Item1;
                    }
                    if (minMax.Item2 > maxFinal)
                    {
                        maxFinal = minMax.Item2;
                    }
                }
            }
            return new Tuple<float, float>(minFinal, maxFinal);
        }

        /// <summary>
        /// Removes every total line from the diagram and forgets them.
        /// </summary>
        private void RemoveTotalSeries()
        {
            foreach (var item in _groupCodeToTrendTotalSeriesMap.Values)
            {
                _barTrendDiagram.Series.Remove(item);
            }
            _groupCodeToTrendTotalSeriesMap.Clear();
        }

        /// <summary>
        /// Builds the Change color submenu with one item per source in the current layout's map,
        /// each command bound to its own source.
        /// </summary>
        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            BaseMenuItemViewModel changeSeriesColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color"), null);
            IEnumerable<MeasurementParameterDataSource> parameterDataSources = null;
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    parameterDataSources = _paramSourceToSeries.Keys.ToList();
                    break;
                case EnergyChartLayoutType.Pie:
                    parameterDataSources = _paramSourceToPieSeriesPoints.Keys.ToList();
                    break;
                default:
                    break;
            }
            if (parameterDataSources != null)
            {
                foreach (var paramDataSource in parameterDataSources)
                {
                    var changeSeriesColorItem = new BaseMenuItemViewModel(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource), new DelegateCommand(() => { ChangeColor(paramDataSource); }));
                    changeSeriesColorMenuItem.Children.Add(changeSeriesColorItem);
                }
            }

            return changeSeriesColorMenuItem;
        }

        /// <summary>
        /// Asks the dialog controller for a colour starting from the source's current one and
        /// applies it when one is returned; the Chart sender lets
        /// seriesDataSource_VisualStateUpdatedEvent repaint the series or slice.
        /// </summary>
        private void ChangeColor(IDataSourceBase dataSource)
        {
            var color = _chartViewModel.InvestigationDialogController.GetColorCommand(dataSource.GetColor());
            if (color != null)
            {
                dataSource.SetColor(color, DataVisualStateUpdatedEventSender.Chart, true);
            }
        }

        /// <summary>
        /// Shows the legend; saveState also stores the choice in the display settings, while false
        /// leaves the saved preference untouched, as after a failed load.
        /// </summary>
        protected void ShowLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = true;
            }

            if (_chart.Legend != null)
            {
                _chart.Legend.Visibility = System.Windows.Visibility.Visible;
            }

            SetToolsMenu();
        }

        /// <summary>
        /// Hides the legend; saveState also stores the choice, while false hides it for now without
        /// changing the saved preference.
        /// </summary>
        protected void HideLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = false;
            }

            if (_chart.Legend != null)
            {
                _chart.Legend.Visibility = System.Windows.Visibility.Collapsed;
            }

            SetToolsMenu();
        }

        /// <summary>
        /// Applies and saves a background colour chosen in the dialog; cancelling leaves everything
        /// as it was. Interlacing is re-evaluated because it depends on a white background.
        /// </summary>
        private void ChangeBackgroundColor()
        {
            var newColor = _chartViewModel.InvestigationDialogController.GetColorCommand(_chartViewModel.ChartDisplaySettings.BackgroundColor);
            if (newColor != null)
            {
                _barTrendDiagram.DefaultPane.DomainBrush = new SolidColorBrush(newColor.Value);
                _chartViewModel.ChartDisplaySettings.BackgroundColor = newColor.Value;
                SetAxisYInterlaced();
            }
        }

        /// <summary>
        /// Publishes a split request for this chart on the shared manipulation event; this
        /// behavior's own handler ignores it because it is not an offset request.
        /// </summary>
        protected void SplitToCharts()
        {
            SplitToChartsEventArgs args = new SplitToChartsEventArgs();
            args.InvestigationViewID = _chartViewModel.ParentViewID;
            args.ChartID = _chartViewModel.ID;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);
        }

        //Export
        private FENROBEX.CommonUI.ViewModels.BaseMenuItemViewModel CreateExportMenuItem()
        {
            // Export submenu with copy to clipboard, image file export and Excel export.
            string exportTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export");
            var exportMenuItem = new BaseMenuItemViewModel(exportTitle, null);

            string copyChartToClipboardTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard");
            var copyChartToClipboardMenuItem = new BaseMenuItemViewModel(copyChartToClipboardTitle, new DelegateCommand(CopyChartToClipboard));
            exportMenuItem.Children.Add(copyChartToClipboardMenuItem);

            string exportChartToImageTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToImage", "Export chart to image");
            var exportChartToImageMenuItem = new BaseMenuItemViewModel(exportChartToImageTitle, new DelegateCommand(ExportChartToImage));
            exportMenuItem.Children.Add(exportChartToImageMenuItem);

            string exportChartToExcelTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel");
            var exportChartToExcelMenuItem = new BaseMenuItemViewModel(exportChartToExcelTitle, new DelegateCommand(() => { ExportChart(ExportDataType.Excel); }));
            exportMenuItem.Children.Add(exportChartToExcelMenuItem);

            return exportMenuItem;
        }

        /// <summary>
        /// Renders the chart into memory through Export, rewinds the stream, loads it as a bitmap
        /// and places it on the clipboard; SetDataObject's true argument keeps the data there after
        /// the application exits.
        /// </summary>
        private void CopyChartToClipboard()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                Export(memStream);
                memStream.Seek(0, System.IO.SeekOrigin.Begin);
                var bitmap = new System.Drawing.Bitmap(memStream);

                DataObject data = new DataObject();
                //use any of the supported Windows Clipboard image formats i.e. Bitmap or DIB
                data.SetData(DataFormats.Bitmap, bitmap, true);
                Clipboard.SetDataObject(data, true);
            }
        }

        /// <summary>
        /// The dialog controller receives this behavior as the image exporter.
        /// </summary>
        protected void ExportChartToImage()
        {
            _chartViewModel.InvestigationDialogController.ExportChartToImageCommand(this);
        }

        protected void ExportChart(ExportDataType exportDataType)
        {
            _chartViewModel.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
        }

        /// <summary>
        /// The layout is stored on the view model before the data request, so code reading
        /// EnergyChartLayout afterwards sees the new layout. Navigation is re-applied with the
        /// stored mode, which for pie stops the adorners and otherwise restores Quick or Advanced
        /// behaviour.
        /// </summary>
        protected void SetChartLayout(EnergyChartLayoutType chartLayout)
        {
            // Switch chart type
            EnergyChartVM.EnergyChartLayout = chartLayout;
            switch (EnergyChartVM.EnergyChartLayout)
            {
                case EnergyChartLayoutType.StackedBar:
                case EnergyChartLayoutType.SideBySideBar:
                case EnergyChartLayoutType.Trend:
                    _chart.Diagram = _barTrendDiagram;
                    break;
                case EnergyChartLayoutType.Pie:
                    _chart.Diagram = _pieSeriesDiagram;
                    break;
                default:
                    break;
            }

            //Send query to reload all data from request with new chart layout
            _chartViewModel.GetInvestigationViewChartData(true, false);

            SetChartNavigationMode(_navigationMode);
        }

        #region Legend

        /// <summary>
        /// Resets each XY series' display name to the generated legend name of its source.
        /// </summary>
        private void UpdateChartLegend()
        {
            foreach (var pair in _paramSourceToSeries)
            {
                var parameterName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, pair.Key);
                pair.Value.DisplayName = parameterName;
            }
        }

        /// <summary>
        /// Creates a horizontal legend at the bottom left below the diagram, with a context menu to
        /// hide it or rename items; double click also opens the rename dialog, and visibility
        /// follows the saved setting.
        /// </summary>
        protected void SetChartLegend()
        {
            Legend legend = new Legend();
            legend.HorizontalPosition = HorizontalPosition.Left;
            legend.VerticalPosition = VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);
            legend.Orientation = System.Windows.Controls.Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = FontWeights.Bold;

            var contexMenu = new System.Windows.Controls.ContextMenu();
            MenuItem hideLegendMenuItem = new MenuItem();
            hideLegendMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
            hideLegendMenuItem.Click += hideLegendMenuItem_Click;
            contexMenu.Items.Add(hideLegendMenuItem);

            MenuItem renameLegendItemsMenuItem = new MenuItem();
            renameLegendItemsMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RenameLegendItemsMenuItemTitle", "Rename legend items");
            renameLegendItemsMenuItem.Click += renameLegendItemsMenuItem_Click;
            contexMenu.Items.Add(renameLegendItemsMenuItem);

            legend.ContextMenu = contexMenu;


            _chart.Legend = legend;

            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
            _chart.Legend.PreviewMouseDoubleClick += Legend_PreviewMouseDoubleClick;
        }

        private void Legend_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            renameLegendItemsMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Opens the rename dialog with the display names of the XY diagram's series. On save,
        /// dialog items are matched to series by index; where a series still has the old name and a
        /// non-empty new name was given, every selected source whose generated legend name equals
        /// the series name gets the new name as CustomName, and the series is renamed. The dialog
        /// must return its items in series order. Errors are logged.
        /// </summary>
        protected void renameLegendItemsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HashSet<MeasurementParameterDataSource> im = null;

            try
            {
                var legendItemsList = new List<string>();
                //Add names of chart series
                var legendItemsOldNamesPairs = new List<Tuple<string, string>>();
                var allLegendItems = new List<string>();

                var diagram2D = _chart.Diagram as XYDiagram2D;
                if (diagram2D != null)
                {
                    foreach (var serie in diagram2D.Series)
                    {
                        legendItemsList.Add(serie.DisplayName);
                    }
                }


                //Add old legend item name and new legend item name pairs
                //if new name is "";it means that we don't want to rename this item
                FENROBEX.Client.Infrastructers.CustomControls.RenameLegendItemsView view = new FENROBEX.Client.Infrastructers.CustomControls.RenameLegendItemsView();
                var diagContext = new FENROBEX.Client.Infrastructers.CustomControls.RenameLegendItemsViewModel(legendItemsList, legendItemsOldNamesPairs, null);
                view.DataContext = diagContext;
                view.ShowDialog();
                // SaveChanges must be non-null and true, and at least one item returned, for any
                // change to apply.
                if (diagContext.SaveChanges != null && (bool)diagContext.SaveChanges && diagContext.LegendItems != null && diagContext.LegendItems.Count > 0)
                {
                    var diagContextLegendItems = diagContext.LegendItems;

                    for (int i = 0; i < diagram2D.Series.Count; i++)
                    {
                        var series = diagram2D.Series[i];
                        if (series.DisplayName.Equals(diagContextLegendItems[i].OldLegendName))
                        {
                            if (!string.IsNullOrEmpty(diagContextLegendItems[i].NewLegendName))
                            {
                                if (ChartDataSource is MeasurementParametersChartDataSource)
                                {
                                    var prtDataSource = ChartDataSource as MeasurementParametersChartDataSource;
                                    if (prtDataSource != null)
                                    {
                                        var componentsContainer = prtDataSource.GetComponentsWithSelectedParametersContainer();
                                        foreach (var componentId in componentsContainer.GetAllComponents())
                                        {
                                            componentsContainer.TryGetComponentSelectedParameters(componentId, out im);
                                            foreach (var dataSource in im)
                                            {
                                                var parameterName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, dataSource);
                                                if (series.DisplayName.Equals(parameterName))
                                                {
                                                    dataSource.CustomName = diagContextLegendItems[i].NewLegendName;
                                                }

                                            }
                                        }
                                    }
                                }

                                series.DisplayName = diagContextLegendItems[i].NewLegendName;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }



        protected void hideLegendMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HideLegendBox(true);
            SetToolsMenu();
        }
        #endregion

        #region Navigation


        /// <summary>
        /// Applies navigation for the current layout. In pie, wheel events are swallowed, both
        /// adorners stop listening and the stored mode is kept. Quick enables the chart's own axis
        /// zoom and scroll and stops the adorners. Advanced resets zoom, turns the built-in
        /// navigation off, replaces the drill-in adorner and restarts the clone-view adorner. The
        /// mouse wheel is swallowed in every case; each handler is removed before it is added so
        /// handlers do not stack up.
        /// </summary>
        protected void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            var energyChartVM = EnergyChartVM;

            if (energyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                _barTrendDiagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
                _barTrendDiagram.PreviewMouseWheel += diagram_PreviewMouseWheel;

                if (_diagramAdoner != null)
                {
                    _diagramAdoner.StopLisining();
                }

                if (_cloneViewAdoner != null)
                {
                    _cloneViewAdoner.StopLisining();
                }
                return;
            }

            _barTrendDiagram.BeginInit();

            if (navigationMode == NavigationModeEnum.Quick)
            {
                _navigationMode = NavigationModeEnum.Quick;

                _barTrendDiagram.EnableAxisXNavigation = true;
                _barTrendDiagram.EnableAxisYNavigation = true;

                _barTrendDiagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
                _barTrendDiagram.PreviewMouseWheel += diagram_PreviewMouseWheel;

                if (_diagramAdoner != null)
                {
                    _diagramAdoner.StopLisining();
                }

                if (_cloneViewAdoner != null)
                {
                    _cloneViewAdoner.StopLisining();
                }
            }
            else
            {
                _navigationMode = NavigationModeEnum.Advanced;

                // Any zoom from Quick mode is undone before Advanced navigation takes over.
                ResetZoom(_barTrendDiagram);

                _barTrendDiagram.EnableAxisXNavigation = false;
                _barTrendDiagram.EnableAxisYNavigation = false;

                _barTrendDiagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
                _barTrendDiagram.PreviewMouseWheel += diagram_PreviewMouseWheel;

                if (_diagramAdoner != null)
                {
                    _diagramAdoner.StopLisining();
                    // The previous drill-in adorner is stopped and removed so only one listens on
                    // the diagram.
                    AdornerLayer.GetAdornerLayer(_barTrendDiagram).Remove(_diagramAdoner);
                }
                _diagramAdoner = new DrillInDiagramAdorner(_barTrendDiagram);
                _diagramAdoner.ParentChart = _chart;
                AdornerLayer.GetAdornerLayer(_barTrendDiagram).Add(_diagramAdoner);

                _diagramAdoner.StartLisining();

                if (_cloneViewAdoner == null)
                {
                    _cloneViewAdoner = new DrillInAndCloneViewDiagramAdorner(_barTrendDiagram);
                    _cloneViewAdoner.ParentChart = _chart;
                    AdornerLayer.GetAdornerLayer(_barTrendDiagram).Add(_cloneViewAdoner);
                }
                _cloneViewAdoner.StartLisining();
            }
            _barTrendDiagram.EndInit();
        }

        /// <summary>
        /// Restores the full view: the X visible range goes automatic with labels for 0 through the
        /// last index, and every Y axis goes automatic and is relabelled from its whole range.
        /// </summary>
        protected virtual void ResetZoom(XYDiagram2D diagram)
        {
            if (diagram.AxisX != null)
            {
                diagram.AxisX.VisualRange.SetAuto();
                diagram.AxisX.CustomLabels.Clear();
                double rangeMax = GetAxisXRangeMaxValue();
                var customLabels = CalculateAxisLabels(0, rangeMax);
                diagram.AxisX.CustomLabels.AddRange(customLabels);
            }

            foreach (var unitsCode in _unitsToYAxisMap.Keys)
            {
                _unitsToYAxisMap[unitsCode].VisualRange.SetAuto();

                CalculateAxisYCustomLabels(unitsCode, true);
            }
        }

        /// <summary>
        /// Marks every wheel event handled so the diagram does not react to it.
        /// </summary>
        protected void diagram_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Ignores events that change no range. Otherwise the time labels follow the new X range
        /// right away, and Y relabelling is debounced: the previous timer is stopped and disposed
        /// and a new one started, so zooms 50 ms apart produce one relabel 200 ms after the last.
        /// </summary>
        protected virtual void diagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            if (e.OldXRange.Min == e.NewXRange.Min &&
                e.OldXRange.Max == e.NewXRange.Max &&
                e.OldYRange.Min == e.NewYRange.Min &&
                e.OldYRange.Max == e.NewYRange.Max)
            {
                return;
            }

            if (_zoomingTimer != null)
            {
                _zoomingTimer.Stop();
                _zoomingTimer.Elapsed -= _zoomingTimer_Elapsed;
                _zoomingTimer.Dispose();
            }
            _zoomingTimer = new System.Timers.Timer(DEFAULT_ZOOMING_TIME_IN_MILLISECONDS);
            _zoomingTimer.Elapsed += _zoomingTimer_Elapsed;
            _zoomingTimer.Start();

            ZoomOnAxisX(sender, e);
        }

        /// <summary>
        /// Runs on a thread-pool thread; detaching the handler on the first tick makes the
        /// auto-repeating timer act once. The relabel runs synchronously on the UI thread at
        /// Background priority, and errors are logged.
        /// </summary>
        void _zoomingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _zoomingTimer.Elapsed -= _zoomingTimer_Elapsed;

            _dispatcher.Invoke((Action)(() => { try { CalculateAxisYCustomLabels(); } catch (Exception ex) { UILoggerUtils.LogException(ex); } }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Relabels the time axis for the new index range; equal old and new X ends need no work.
        /// The sender is the XY diagram that raised the zoom.
        /// </summary>
        private void ZoomOnAxisX(object sender, XYDiagram2DZoomEventArgs e)
        {
            double prevZoomRangeMinValue = (double)e.OldXRange.MinValue;
            double prevZoomRangeMaxValue = (double)e.OldXRange.MaxValue;
            double minZoomRangeValue = (double)e.NewXRange.MinValue;
            double maxZoomRangeValue = (double)e.NewXRange.MaxValue;

            if (prevZoomRangeMinValue == minZoomRangeValue && prevZoomRangeMaxValue == maxZoomRangeValue)
            {
                return;
            }

            var customLabels = CalculateAxisLabels(minZoomRangeValue, maxZoomRangeValue);

            XYDiagram2D diagram = sender as XYDiagram2D;
            diagram.AxisX.CustomLabels.Clear();

            if (customLabels.Count > 0)
            {
                diagram.BeginInit();
                diagram.AxisX.CustomLabels.AddRange(customLabels);
                diagram.EndInit();
            }
        }

        /// <summary>
        /// Scrolling follows the same pattern as zooming: time labels at once, Y labels after the
        /// debounce timer.
        /// </summary>
        protected virtual void diagram_Scroll(object sender, XYDiagram2DScrollEventArgs e)
        {
            if (e.OldXRange.Min == e.NewXRange.Min &&
                e.OldXRange.Max == e.NewXRange.Max &&
                e.OldYRange.Min == e.NewYRange.Min &&
                e.OldYRange.Min == e.NewYRange.Min)
            {
                return;
            }

            if (_scrolingTimer != null)
            {
                _scrolingTimer.Stop();
                _scrolingTimer.Elapsed -= _scrolingTimer_Elapsed;
                _scrolingTimer.Dispose();
            }
            _scrolingTimer = new System.Timers.Timer(DEFAULT_SCROLING_TIME_IN_MILLISECONDS);
            _scrolingTimer.Elapsed += _scrolingTimer_Elapsed;
            _scrolingTimer.Start();

            ScrollOnAxisX(sender, e);
        }

        private void _scrolingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _scrolingTimer.Elapsed -= _scrolingTimer_Elapsed;

            _dispatcher.Invoke((Action)(() => { try { CalculateAxisYCustomLabels(); } catch (Exception ex) { UILoggerUtils.LogException(ex); } }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Same relabelling as ZoomOnAxisX for the scrolled X range.
        /// </summary>
        private void ScrollOnAxisX(object sender, XYDiagram2DScrollEventArgs e)
        {
            double prevZoomRangeMinValue = (double)e.OldXRange.MinValue;
            double prevZoomRangeMaxValue = (double)e.OldXRange.MaxValue;
            double minZoomRangeValue = (double)e.NewXRange.MinValue;
            double maxZoomRangeValue = (double)e.NewXRange.MaxValue;

            if (prevZoomRangeMinValue == minZoomRangeValue && prevZoomRangeMaxValue == maxZoomRangeValue)
            {
                return;
            }

            var customLabels = CalculateAxisLabels(minZoomRangeValue, maxZoomRangeValue);

            XYDiagram2D diagram = sender as XYDiagram2D;
            diagram.AxisX.CustomLabels.Clear();
            if (customLabels.Count > 0)
            {
                diagram.BeginInit();
                diagram.AxisX.CustomLabels.AddRange(customLabels);
                diagram.EndInit();
            }
        }

        /// <summary>
        /// Relabels every units axis; the pie layout has none.
        /// </summary>
        protected void CalculateAxisYCustomLabels()
        {
            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }
            foreach (var unitsCode in _unitsToYAxisMap.Keys)
            {
                CalculateAxisYCustomLabels(unitsCode);
            }
        }

        /// <summary>
        /// Relabels one units axis when it is visible or its visibility is unset; hidden axes keep
        /// their labels. The units code must be in the map. forceTakeWholeRange reads the whole
        /// range instead of the visible one.
        /// </summary>
        protected void CalculateAxisYCustomLabels(string unitsCode, bool forceTakeWholeRange = false)
        {
            AxisY2D axisY = _unitsToYAxisMap[unitsCode];
            if (axisY.Visible == null || axisY.Visible == true)
            {
                float minRange;
                float maxRange;
                GetAxisMinMax(axisY, forceTakeWholeRange, out minRange, out maxRange);

                //Get labels
                List<CustomAxisLabel> customLabels = CalculateYAxisLabels(unitsCode, minRange, maxRange);

                //Update ui
                axisY.CustomLabels.Clear();
                axisY.CustomLabels.AddRange(customLabels);
            }
        }

        /// <summary>
        /// Reads the visible range, falling back to the whole range when a visible end is missing,
        /// NaN or infinite, when the ends are exactly 0 and 1, or when forced; 0 to 1 is treated
        /// like a range not yet set.
        /// </summary>
        protected static void GetAxisMinMax(AxisY2D axisY, bool forceTakeWholeRange, out float minRange, out float maxRange)
        {
            minRange = axisY.VisualRange.ActualMinValue != null ? Convert.ToSingle(axisY.VisualRange.ActualMinValue) : float.NaN;
            maxRange = axisY.VisualRange.ActualMaxValue != null ? Convert.ToSingle(axisY.VisualRange.ActualMaxValue) : float.NaN;

            if (float.IsNaN(minRange) || float.IsInfinity(minRange) || float.IsNaN(maxRange) || float.IsInfinity(maxRange) || (minRange == 0 && maxRange == 1) || forceTakeWholeRange)
            {
                minRange = Convert.ToSingle(axisY.WholeRange.ActualMinValue);
                maxRange = Convert.ToSingle(axisY.WholeRange.ActualMaxValue);
            }
        }

        /// <summary>
        /// Builds labels downward from a rounded starting point: the step comes from
        /// CommonChartUtils.CalculateStep with a target of eight labels, and labels are added while
        /// above min, so min itself gets none. If the step were 20 and the first point 100 on a 0
        /// to 100 range, labels would read 100, 80, 60, 40, 20. A zero-width range gets one label.
        /// Units text that names a UnitsEnum value is shown by its description.
        /// </summary>
        protected List<CustomAxisLabel> CalculateYAxisLabels(string units, float min, float max)
        {
            var unitsStr = units;
            FENROBEX.Data.Common.Units.UnitsEnum unitsEnum;
            if (Enum.TryParse<FENROBEX.Data.Common.Units.UnitsEnum>(units, out unitsEnum))
            {
                unitsStr = FENROBEX.Translator.EnumHelper.Description(unitsEnum);
            }

            List<CustomAxisLabel> resultCustomLabels = new List<CustomAxisLabel>();

            float step = CommonChartUtils.CalculateStep(min, max, DEFAULT_NUMBER_OF_LABELS);
            float currentLabel = CommonChartUtils.FindFirstRoundedPoint(max, step);

            if (Math.Abs(max - min) > 0)
            {
                while (currentLabel > min)
                {
                    var formattedValue = NumericFormatUtils.Format(currentLabel, unitsStr, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, true);
                    CustomAxisLabel newCustomLabel = new CustomAxisLabel(currentLabel, formattedValue);
                    resultCustomLabels.Add(newCustomLabel);

                    currentLabel -= step;
                }
            }
            else
            {
                var formattedValue = NumericFormatUtils.Format(currentLabel, unitsStr, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, true);
                CustomAxisLabel newCustomLabel = new CustomAxisLabel(currentLabel, formattedValue);
                resultCustomLabels.Add(newCustomLabel);
            }

            return resultCustomLabels;
        }

        #endregion

        /// <summary>
        /// A failed load hides the legend without changing the saved setting and hides every Y
        /// axis; otherwise a legend hidden that way is shown again when the setting wants it.
        /// </summary>
        protected void SetChartElementsVisibilityAccordingToChartStatus()
        {
            if (_chartViewModel.Status == ChartDataStatus.Fail)
            {
                this.HideLegendBox(false);

                foreach (var axis in _unitsToYAxisMap.Values)
                {
                    axis.Visible = false;
                }
            }
            else
            {
                if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible == true &&
                    this._chart.Legend.Visibility == System.Windows.Visibility.Collapsed)
                {
                    this.ShowLegendBox(false);
                }
            }
        }

        #region SyncronizationYAxis

        /// <summary>
        /// Publishes this chart's offset after Y axis layout changes, which can move the plot's
        /// left edge, but only in the trend layout with Advanced navigation, for chart types that
        /// can sync, and while the chart is visible and not loading.
        /// </summary>
        protected void axisY2D_LayoutUpdated(object sender, EventArgs e)
        {
            if (this._navigationMode == NavigationModeEnum.Quick)
            {
                return;
            }

            if (this.EnergyChartVM.EnergyChartLayout != EnergyChartLayoutType.Trend)
            {
                return;
            }

            if (!CommonInvestigationUtils.IsCanSyncWithOtherCharts(this._chartViewModel.ChartType))
            {
                return;
            }

            if (_chartViewModel.IsVisible == false || _chartViewModel.IsChartsDataLoading == true)
            {
                return;
            }

            CalculateAndUpdateChartOffset();
        }


        /// <summary>
        /// Applies an offset request with the same padding rule as SetChartOffSet; hidden charts,
        /// non-syncing chart types and the pie layout skip it.
        /// </summary>
        private void SetChartOffsetEventArgsHandler(SetChartOffsetEventArgs setChartOffsetArgs)
        {
            if (_chartViewModel.IsVisible == false)
            {
                return;
            }

            if (CommonInvestigationUtils.IsCanSyncWithOtherCharts(_chartViewModel.ChartType) == false)
            {
                return;
            }

            if (EnergyChartVM.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            double maxOffset = setChartOffsetArgs.MaxOffset;

            //max offset can be infinity or NaN at start beacuse of connection to layout updated event.
            //In this case just do nothing
            if (Double.IsInfinity(maxOffset) || Double.IsNaN(maxOffset))
            {
                return;
            }

            double currentUserOffset = CalculateChartOffset();

            double offsetValue = 0;
            if (double.IsNaN(currentUserOffset))
            {
                offsetValue = maxOffset;
            }
            else
            {
                offsetValue = maxOffset - currentUserOffset;
                if (offsetValue < 0)
                {
                    offsetValue = 0;
                }
            }

            if (offsetValue >= 0)
            {
                _chart.Padding = new Thickness(offsetValue, 0, 0, 0);
            }
        }

        /// <summary>
        /// Stores and publishes this chart's offset when it differs from the stored one by more
        /// than one pixel, so tiny layout jitter does not start another round of events.
        /// </summary>
        protected void CalculateAndUpdateChartOffset()
        {
            var prevChartOffset = CalculateChartOffset();
            if (Math.Abs(_chartViewModel.ChartOffset - prevChartOffset) <= 1)
            {
                return;
            }

            _chartViewModel.ChartOffset = prevChartOffset;

            ChartOffsetUpdatedEventArgs args = new ChartOffsetUpdatedEventArgs();
            args.InvestigationViewID = _chartViewModel.ParentViewID;
            args.ChartID = _chartViewModel.ID;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);
        }

        /// <summary>
        /// Finds the pixel X of the plot's left edge (argument 0 minus the side margin) and
        /// subtracts the current left padding, so the result does not depend on padding already
        /// applied; negative results become 0. With the edge at 85 pixels and padding 20 the offset
        /// is 65. NaN comes back for a non-XY diagram or when the edge cannot be located.
        /// </summary>
        protected double CalculateChartOffset()
        {
            XYDiagram2D xyDgrm = _chart.Diagram as XYDiagram2D;
            if (xyDgrm == null)
            {
                return double.NaN;
            }

            var minRange = (double)xyDgrm.AxisX.VisualRange.ActualMinValue;
            var coord = xyDgrm.DiagramToPoint(0 - (double)xyDgrm.AxisX.VisualRange.ActualSideMarginsValue, 0);

            if (double.IsNaN(coord.Point.X) || double.IsInfinity(coord.Point.X))
            {
                return double.NaN;
            }

            var currentPadding = _chart.Padding;

            var userOffsetValue = coord.Point.X - _chart.Padding.Left;

            if (userOffsetValue < 0)
            {
                userOffsetValue = 0;
            }

            return userOffsetValue;
        }


        /// <summary>
        /// Sets the common point count to the smallest non-empty point count in the workspace: 96,
        /// 96 and 48 points give 48. An empty workspace, or one where no source has points, gives
        /// 0.
        /// </summary>
        protected void UpdateNumberOfPointsInChart()
        {
            if (EnergyChartVM.Workspace == null || EnergyChartVM.Workspace.Count == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }

            int minCount = int.MaxValue;
            foreach (var paramDS in EnergyChartVM.Workspace)
            {
                var seriesData = paramDS.Data as SeriesData;
                if (seriesData != null && seriesData.Points.Count > 0)
                {
                    if (seriesData.Points.Count < minCount)
                    {
                        minCount = seriesData.Points.Count;
                    }
                }
            }

            _chartNumberOfPoints = (minCount != int.MaxValue) ? (_chartNumberOfPoints = minCount) : (_chartNumberOfPoints = 0);
        }
        #endregion

        #region Impelemntation of INotifyPropertyChanged

        /// <summary>
        /// Change notification for bindings that target this behavior, such as the tools menu.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion

        #region Implementation of IExportChartToImage

        /// <summary>
        /// Exports the chart to a file at the configured pixel size: the parent Grid is resized and
        /// laid out, the chart exports, and the finally block restores the old size. A Width or
        /// Height of NaN (auto) is restored as NaN, which returns the Grid to automatic sizing.
        /// Export exceptions are caught without being reported.
        /// </summary>
        public void SaveAs(string filePath)
        {
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double widthCache = width;
            double heightCache = height;

            Grid chartContainer = null;

            try
            {
                chartContainer = VisualTreeHelper.GetParent(_chart) as Grid;

                if (chartContainer != null)
                {
                    widthCache = chartContainer.Width;
                    heightCache = chartContainer.Height;

                    chartContainer.Width = width;
                    chartContainer.Height = height;

                    chartContainer.UpdateLayout();
                }

                _chart.ExportToImage(filePath);
            }
            catch
            {
            }
            finally
            {
                if (chartContainer != null)
                {
                    chartContainer.Width = widthCache;
                    chartContainer.Height = heightCache;

                    chartContainer.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Same resize, export and restore as SaveAs, writing into the given stream.
        /// </summary>
        public void Export(System.IO.Stream stream)
        {
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double widthCache = width;
            double heightCache = height;

            Grid chartContainer = null;

            try
            {
                chartContainer = VisualTreeHelper.GetParent(_chart) as Grid;

                if (chartContainer != null)
                {
                    widthCache = chartContainer.Width;
                    heightCache = chartContainer.Height;

                    chartContainer.Width = width;
                    chartContainer.Height = height;

                    chartContainer.UpdateLayout();
                }

                _chart.ExportToImage(stream);
            }
            catch
            {

            }
            finally
            {
                if (chartContainer != null)
                {
                    chartContainer.Width = widthCache;
                    chartContainer.Height = heightCache;

                    chartContainer.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Save dialog filter: description and pattern pairs separated by bars.
        /// </summary>
        public string GetSupportedFileTypesFilter()
        {
            return "JPEG Image (.jpeg)|*.jpeg|Png Image (.png)|*.png|Bitmap Image (.bmp)|*.bmp|Gif Image (.gif)|*.gif|Tiff Image (.tiff)|*.tiff|Wmf Image (.wmf)|*.wmf";
        }

        /// <summary>
        /// Renders the chart to a PNG at the requested size, or the configured size when width or
        /// height is null or not positive. The view model is marked visible for the render and
        /// hidden again afterwards if it was hidden, and the parent Grid size is restored in the
        /// finally block; exceptions are caught without being reported.
        /// </summary>
        private void RenderChartToImage(System.IO.Stream stream, int? width = null, int? height = null)
        {
            int widthSetting = width != null && width > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int heightSetting = height != null && height > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double widthCache = widthSetting;
            double heightCache = heightSetting;

            Grid chartContainer = null;

            bool isItNotVisible = false;

            try
            {
                if (_chartViewModel.IsVisible == false)
                {
                    _chartViewModel.IsVisible = true;
                    isItNotVisible = true;
                }

                chartContainer = VisualTreeHelper.GetParent(_chart) as Grid;

                if (chartContainer != null)
                {
                    widthCache = chartContainer.Width;
                    heightCache = chartContainer.Height;

                    chartContainer.Width = widthSetting;
                    chartContainer.Height = heightSetting;

                    chartContainer.UpdateLayout();
                }

                // Render the chart image at the export DPI
                widthSetting = (int)((double)widthSetting * (double)Globals.DEFAULT_DPI_RATIO);
                // The bitmap's pixel size is the layout size scaled by the DPI ratio, with the
                // export grid margin taken off the height.
                heightSetting = (int)((double)heightSetting * (double)Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN;

                RenderTargetBitmap doubleDPIImage = new RenderTargetBitmap(widthSetting, heightSetting, (double)Globals.DEFAULT_DPI, (double)Globals.DEFAULT_DPI, PixelFormats.Pbgra32);
                doubleDPIImage.Render(_chart);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(doubleDPIImage));
                encoder.Save(stream);

            }
            catch
            {
            }
            finally
            {
                if (isItNotVisible)
                {
                    _chartViewModel.IsVisible = false;
                }

                if (chartContainer != null)
                {
                    chartContainer.Width = widthCache;
                    chartContainer.Height = heightCache;

                    chartContainer.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Renders synchronously on the UI thread at Background priority, so callers on other
        /// threads can use it; width and height pass through to RenderChartToImage.
        /// </summary>
        public void GetImage(System.IO.Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            _dispatcher.Invoke((Action)(() => RenderChartToImage(stream, width, height)), System.Windows.Threading.DispatcherPriority.Background);
        }
        #endregion

        #region Implementation of IChartLayoutProvider

        /// <summary>
        /// The saved display mode from the chart settings.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get
            {
                return _chartViewModel.ChartDisplaySettings.DisplayMode;
            }
        }

        /// <summary>
        /// The view model's chart data source; renameLegendItemsMenuItem_Click checks whether it is
        /// a MeasurementParametersChartDataSource.
        /// </summary>
        public ChartDataSourceBase ChartDataSource
        {
            get { return _chartViewModel.ChartDataSource; }
        }
        #endregion

        #region Implementation of IImageProvider

        public string ChartDisplayName
        {
            get { return _chartViewModel.DisplayName; }
        }

        #endregion

        /// <summary>
        /// Supplies no additional export data: the result is null for every type.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }


        #region Constants

        /// <summary>
        /// Component path of the style dictionary loaded by InitInternals; it must contain
        /// EnergyChartSeriesLabelDataTemplate for CreatePieSeries.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        #endregion

    }
}
