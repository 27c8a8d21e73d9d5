/*
 * Draws live phasors, one magnitude-and-angle line per measurement parameter, on a DevExpress
 * polar chart hosted in a WPF Grid, and keeps that chart in step with its view model. When the
 * behavior attaches, it finds the named chart, tooltip and menu controls in the Grid, takes the
 * view model from the Grid's DataContext, and builds the diagram, axes, legend, title, series and
 * tools menu in that order before subscribing to view model events. Data, option and add/remove
 * events are posted to the Grid's dispatcher; each redraw first sets the radial axis range from
 * the visible sources and then rebuilds each series. The map from parameter source to series is
 * shared by redraws, visibility and colour sync, the menus and the tooltip. The same chart is also
 * exported as an image, to a file, a stream or the clipboard.
 */
using Point = System.Windows.Point;
namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    using DevExpress.Xpf.Charts;
    using Microsoft.Practices.Prism.Commands;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
    using FENROBEX.Client.Investigation;
    using FENROBEX.Client.Investigation.Data;
    using FENROBEX.Client.Investigation.Enums;
    using FENROBEX.Client.Investigation.Interfaces;
    using FENROBEX.Client.Investigation.ViewModels;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Data;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.LocalizationSettings;
    using FENROBEX.Data.LocalizationSettings.Enums;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Translator;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Behavior attached to the Grid that contains the chart; one instance serves one widget. The
    /// interfaces let export dialogs, image providers and layout code reach this chart through the
    /// pass-through properties and export methods near the end of the class.
    /// </summary>
    public class RealTimePhasorChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IExportChartToImage, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        #region Constants

        /// <summary>
        /// Relative pack URI of the module's style dictionary. InitInternals loads it once per
        /// attach, and CreateChartAxisX takes the angular label template from it by key.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// Multiplier that turns a value-to-nominal ratio into percent: 0.98 of nominal becomes 98.
        /// </summary>
        protected const float ONE_HUNDRED_PERCENTAGE = 100;
        #endregion

        #region Members

        /// <summary>
        /// Dispatcher of the Grid, captured on attach. View model event handlers post their work to
        /// it with BeginInvoke, and GetImage uses it with a blocking Invoke.
        /// </summary>
        protected Dispatcher _dispatcher;
        /// <summary>
        /// View model read from the Grid's DataContext. If the DataContext is not a
        /// ChartViewModelBase, InitBehaivior stops before any chart part is built or any event is
        /// subscribed.
        /// </summary>
        protected ChartViewModelBase _chartViewModel;
        protected ChartControl _chart;
        /// <summary>
        /// One series per parameter source. AddSeries fills the map, and RemoveSeries and a
        /// parameter update in the options handler empty it. Each key also holds a
        /// VisualStateUpdatedEvent subscription, which is removed whenever the key leaves the map.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, PolarLineScatterSeries2D> _paramSourceToSeries;
        /// <summary>
        /// Number of samples in the first workspace source, set by UpdateNumberOfPointsInChart. The
        /// tooltip passes it to the time sync object to turn a point's sample index into a time.
        /// </summary>
        protected double _chartNumberOfPoints;
        /// <summary>
        /// Last known diagram size, starting at 1000 by 1000. Half its height sets the point
        /// aggregation threshold in CreateSeries.
        /// </summary>
        private Size _diagramSize;
        /// <summary>
        /// Radial axis maximum from the last range calculation, 10% margin included. It changes
        /// only when at least one visible source has bounds, and CreateSeries uses it to size its
        /// aggregation threshold.
        /// </summary>
        private float _currentYMax;
        /// <summary>
        /// Text block inside the pointTooltip popup. The mouse move handler writes the point text
        /// here and paints it in the series colour.
        /// </summary>
        private TextBlock _ttContent;
        private Popup _pointTooltip;
        protected ResourceDictionary _resources;
        /// <summary>
        /// Orange circle drawn at the limit radius. It is null while no limit is shown, and its
        /// first point's value is read back as the radius when the axis range is set.
        /// </summary>
        protected PolarLineScatterSeries2D _limitSeries;
        /// <summary>
        /// Example: an angle of pi/2 radians times this factor gives 90 degrees.
        /// </summary>
        private readonly double RAD_TO_DEGREE_CONVERTER = 57.29577951308232;     // 180 degree / pi;
        #endregion

        #region Properties

        /// <summary>
        /// Root items of the tools menu, bound to the chartToolsMenu ItemsSource. The property
        /// stays null when no menu control is found, and SetToolsMenu then does nothing.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        /// <summary>
        /// Typed view of the same view model. It is null when the DataContext is some other
        /// ChartViewModelBase.
        /// </summary>
        protected RealTimePhasorChartViewModel PhasorChartVM => _chartViewModel as RealTimePhasorChartViewModel;

        #endregion

        #region Constructor

        public RealTimePhasorChartBehavior()
        {
            // The map is created here so that UnSubscribeFromEvents can loop over it even when
            // InitBehaivior returned early.
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, PolarLineScatterSeries2D>();
        }

        #endregion

        #region Internal Event Handlers

        /// <summary>
        /// This is execute by the framwork, when the behavior subscribe to the AssociatedObject.
        ///
        /// </summary>
        protected override void OnAttached()
        {
            // The dispatcher must be set before InitBehaivior subscribes handlers that post work
            // to it.
            _dispatcher = AssociatedObject.Dispatcher;

            InitBehaivior();

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Removes every handler added by SubscibeToEvents, plus the per-source visual state
            // handlers added by AddSeries.
            UnSubscribeFromEvents();

            base.OnDetaching();
        }

        /// <summary>
        /// Subscribe to events events of custom actions
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            // Without a view model, only the double-click and add/remove parameter handlers are
            // wired.
            if (_chartViewModel != null)
            {
                // Data may arrive on any thread; the handler only queues the redraw on the UI
                // dispatcher.
                _chartViewModel.ChartDataUpdatedEvent += new EventHandler<EventArgs>(ChartDataUpdatedEventHandler);
                _chartViewModel.ChartOptionsUpdatedEvent += new ChartViewModelBase.ChartOptionsUpdated(ChartOptionsUpdatedEventHandler);
                _chartViewModel.NotifyChartBehaviorQueryStartedEvent += new EventHandler<EventArgs>(NotifyChartBehaviorQueryStartedEventHandler);
                // Prism event aggregator subscription. The handler drops manipulation events that
                // belong to other investigation views.
                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            }

            // The double-click handler is a virtual hook that does nothing here; a derived
            // behavior can override it.
            _chart.MouseDoubleClick += new MouseButtonEventHandler(chart_MouseDoubleClick);

            // Add and remove requests come only from the phasor view model, which this line reads
            // without a null check.
            PhasorChartVM.ChartAddRemoveParameterEvent += new ParametersChartViewModel.ChartAddRemoveParameter(ChartAddRemoveParameterEventHandler);
        }

        /// <summary>
        /// Subscribe from events events of custom actions
        /// </summary>
        protected virtual void UnSubscribeFromEvents()
        {
            if (_chartViewModel != null)
            {
                // Removing a newly created delegate works because delegates compare equal when
                // their target and method match.
                _chartViewModel.ChartDataUpdatedEvent -= new EventHandler<EventArgs>(ChartDataUpdatedEventHandler);
                _chartViewModel.ChartOptionsUpdatedEvent -= new ChartViewModelBase.ChartOptionsUpdated(ChartOptionsUpdatedEventHandler);
                _chartViewModel.NotifyChartBehaviorQueryStartedEvent -= new EventHandler<EventArgs>(NotifyChartBehaviorQueryStartedEventHandler);
                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
            }

            if (PhasorChartVM != null)
            {
                PhasorChartVM.ChartAddRemoveParameterEvent -= new ParametersChartViewModel.ChartAddRemoveParameter(ChartAddRemoveParameterEventHandler);
            }

            // Every key was subscribed in AddSeries; the -= here drops that subscription so the
            // sources stop calling back.
            foreach (var paramSource in _paramSourceToSeries.Keys)
            {
                paramSource.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);
            }
        }

        /// <summary>
        /// Initializes the chart from the Associated Object.
        /// This Method is called in OnAttached().
        /// </summary>
        protected void InitBehaivior()
        {
            // The named controls and the view model are looked up in turn, and a missing one ends
            // the setup silently, so the chart stays empty and unsubscribed.
            Grid mainControl = this.AssociatedObject;
            if (mainControl == null)
            {
                // No Main control
                return;
            }

            // Get a reference to the chart control inside the widget.
            _chart = (ChartControl)AssociatedObject.FindName("chart");
            if (_chart == null)
            {
                return;
            }

            // Get a reference to the viewmodel
            _chartViewModel = mainControl.DataContext as ChartViewModelBase;
            if (_chartViewModel == null)
            {
                return;
            }

            // The order matters. InitInternals loads the resources that the X axis template reads,
            // SetChartDiagram creates the diagram that the axis methods and AddSeries cast, and
            // the series are added before the tools menu so that the split and colour items see
            // them. Events are subscribed last.
            this.InitInternals();
            this.SetChartDiagram();
            this.SetChartTitle(_chartViewModel.DisplayName);
            SetChartToolTip();
            SetChartLegend();

            this.CreateChartAxisX();
            this.CreateChartAxisY();
            SetAdditionalStructures();
            this.CreateChartToolsPanel();

            SubscibeToEvents();

            // Either ask the view model to fetch data, whose reply arrives later through
            // ChartDataUpdatedEvent, or draw at once from the data it already holds.
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
            {
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
            else
            {
                ChartDataUpdatedEventHandlerAsync();
            }
        }

        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            // BeginInvoke returns at once. Several updates in a row each queue a full redraw at
            // Normal priority.
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync), DispatcherPriority.Normal, null);

        }
        /// <summary>
        /// Full redraw on the UI thread. It clears derived items, recounts samples, sets the axis
        /// range, refreshes every mapped series, adds the limit circle when needed and tells the
        /// parent view loading has finished. Exceptions are logged and not rethrown.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            try
            {

                // Guards against redraws queued before the behavior was detached or before setup
                // finished.
                if (_chartViewModel == null || AssociatedObject == null)
                {
                    return;
                }

                var diagram = _chart.Diagram as PolarDiagram2D;
                // The chart stays disabled while its series are rebuilt and is enabled again only
                // after a redraw without errors.
                _chart.IsEnabled = false;

                ClearChartItems();

                // Counted before the series are refreshed, so the tooltip maps indexes against the
                // current data length.
                UpdateNumberOfPointsInChart();

                // Set before UpdateSeries so the range covers all visible sources and any existing
                // limit radius.
                SetMinMaxAxisYWholeRange();

                foreach (var kvp in _paramSourceToSeries)
                {
                    // Normalization is decided per source, from the display mode, the chart type
                    // and that source's units, so one chart can mix percent and absolute radii.
                    var isNormalized = CommonChartUtils.IsNorminalizationAllowed(this._chartViewModel.ChartDisplaySettings.DisplayMode, this._chartViewModel.ChartType, kvp.Key.GetUnitsCode());

                    // UpdateSeries keeps each series as a single spoke from the centre to the
                    // first sample.
                    UpdateSeries(kvp.Key, kvp.Value, isNormalized);
                }

                // The limit circle is created once per display. Later data updates keep the
                // existing _limitSeries, and SetMinMaxAxisYWholeRange above widens the axis to its
                // radius.
                if (_chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius != -1 && _limitSeries == null)
                {
                    _limitSeries = CreateLimitSeries(_chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius);
                    diagram.Series.Add(_limitSeries);

                    SetMinMaxAxisYWholeRange((float)_limitSeries.Points.First().Value);
                }
                _chart.IsEnabled = true;
                // Called only after a redraw that completed without an exception.
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            // The options object is passed through BeginInvoke so the thread-safe handler gets it
            // on the UI thread.
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), DispatcherPriority.Normal, chartOptions);
        }

        /// <summary>
        /// Each flag is checked on its own, so one event can change the legend, title, mode,
        /// background and parameters together. The tools menu is rebuilt at the end in every case.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                // The new state is read from the display settings; the event only says that it
                // changed.
                if (chartOptions.IsLegendBoxVisibilityChanged)
                {
                    if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible)
                    {
                        _chart.Legend.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _chart.Legend.Visibility = Visibility.Collapsed;
                    }
                }

                // Any value, true or false, rebuilds the title from the current display name.
                if (chartOptions.IsChartTitleUpdated.HasValue)
                {
                    SetChartTitle(_chartViewModel.DisplayName);
                }

                // Already on the UI thread, so the redraw runs directly and normalization is
                // decided again for each source.
                if (chartOptions.IsChartDisplayModeChanged)
                {
                    ChartDataUpdatedEventHandlerAsync();
                }


                if (chartOptions.IsBackgroundColorChanged)
                {
                    (_chart.Diagram as PolarDiagram2D).DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);
                }
                // Any non-null value drops every mapped series, with its subscription, and
                // re-creates them from the workspace. The limit circle is not in the map and
                // stays.
                if (chartOptions.IsChartParametersUpdated != null)
                {
                    var diagram = _chart.Diagram as PolarDiagram2D;
                    foreach (var paramSource in _paramSourceToSeries.Keys.ToList())
                    {
                        paramSource.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);
                        diagram.Series.Remove(_paramSourceToSeries[paramSource]);
                    }
                    _paramSourceToSeries.Clear();

                    // CreateSeries adds the full aggregated trail for each source, not just the
                    // first sample that a redraw keeps.
                    SetAdditionalStructures();

                }

                // Rebuilt so the split item, the colour list and the toggle titles follow the new
                // state.
                SetToolsMenu();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            // Manipulation events are published to all views; this one reacts only to events with
            // its own parent view ID.
            if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
            {
                return;
            }


        }

        /// <summary>
        /// Virtual hook with an empty body; a derived behavior can give double-clicks a meaning.
        /// </summary>
        protected virtual void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Adds or removes one parameter's series inside a diagram BeginInit/EndInit pair, so the
        /// chart redraws once. The title, legend names and tools menu are refreshed before EndInit.
        /// </summary>
        protected void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            var diagram = _chart.Diagram as PolarDiagram2D;
            diagram.BeginInit();

            // The range is taken from the workspace and the limit radius, not from the series map.
            SetMinMaxAxisYWholeRange();

            if (addRemoveParameterArgs.Action == AddRemoveParameterActionType.Add)
            {
                AddSeries(diagram, addRemoveParameterArgs.ParameterDataSource);
            }
            else
            {
                RemoveSeries(diagram, addRemoveParameterArgs.ParameterDataSource);
            }

            SetChartTitle(_chartViewModel.DisplayName);

            UpdateChartLegend();

            SetToolsMenu();
            diagram.EndInit();
        }

        /// <summary>
        /// Does nothing for a source that has no series. Otherwise it unsubscribes first, so the
        /// source can no longer call back into a series that has gone.
        /// </summary>
        protected void RemoveSeries(PolarDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            if (_paramSourceToSeries.ContainsKey(parameterDataSource))
            {
                parameterDataSource.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);
                diagram.Series.Remove(_paramSourceToSeries[parameterDataSource]);
                _paramSourceToSeries.Remove(parameterDataSource);
            }
        }

        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            // Calls the clear hook when a new query starts; it does nothing unless overridden.
            ClearChartItems();
        }


        #endregion

        #region Init and Setters

        /// <summary>
        /// This method called just once in the attached time
        /// The purpose of this method is to load some resources only once that can be used multiple time
        /// </summary>
        private void InitInternals()
        {
            // Loaded once per attach. Every later lookup of a template key reads this dictionary.
            Uri uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(uri) as ResourceDictionary;
        }

        protected virtual void SetChartDiagram()
        {
            // Leaves 5 units of space on the right edge of the chart.
            _chart.Padding = new Thickness(0, 0, 5, 0);
            var diagram = new PolarDiagram2D();
            // Size used before the first SizeChanged report. With a height of 1000, the
            // aggregation threshold divides by 500.
            _diagramSize = new Size(DEFAULT_DIAGRAM_SIZE, DEFAULT_DIAGRAM_SIZE);
            diagram.SizeChanged += diagram_SizeChanged;
            // The zero-angle position comes from the saved zero origin; ConvertZeroOriginToAngel
            // maps it to degrees.
            diagram.StartAngle = ConvertZeroOriginToAngel(_chartViewModel.ChartDisplaySettings.ZeroOrigin);
            diagram.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);
            _chart.Diagram = diagram;
        }

        private void diagram_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The flag is false only while CreateSeries or UpdateSeries build points, so sizes
            // reported then are ignored.
            if (_sizeChangedEnabled)
            {
                _diagramSize = e.NewSize;
            }
        }
        /// <summary>
        /// In a polar diagram the X axis is the angular one. Its labels use
        /// PhasorChartAxisXLabelDataTemplate from the loaded resources.
        /// </summary>
        private void CreateChartAxisX()
        {
            var diagram = _chart.Diagram as PolarDiagram2D;
            if (diagram == null)
            {
                return;
            }

            var axisX = new PolarAxisX2D();
            axisX.Label = new AxisLabel();

            axisX.Label.ElementTemplate = (DataTemplate)_resources["PhasorChartAxisXLabelDataTemplate"];
            axisX.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;

            diagram.AxisX = axisX;
        }

        /// <summary>
        /// The Y axis is the radial, magnitude axis. The "{V}" pattern shows the plain value.
        /// </summary>
        private void CreateChartAxisY()
        {
            var diagram = _chart.Diagram as PolarDiagram2D;
            if (diagram == null)
            {
                return;
            }

            var axisY = new PolarAxisY2D();
            axisY.Label = new AxisLabel();
            axisY.Label.TextPattern = "{V}";

            axisY.WholeRange = new Range();
            // Side margins are zero, so the axis ends exactly at the max set by
            // SetMinMaxAxisYWholeRange, which already adds its own 10% headroom.
            axisY.WholeRange.SideMarginsValue = 0;

            axisY.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;

            diagram.AxisY = axisY;
        }

        /// <summary>
        /// Field initializers run when the instance is created, so the time format and the nominal
        /// caption are read once per behavior.
        /// </summary>
        protected readonly string CROSSHAIR_DATE_TIME_FORMAT = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.VisionPlayer, true);
        protected readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");
        protected readonly double DEFAULT_DIAGRAM_SIZE = 1000;
        protected readonly double DEFAULT_START_ANGLE = 270;
        /// <summary>
        /// Headroom factor for the radial axis: a largest value of 100 gives an axis max of 110.
        /// </summary>
        protected readonly float DEFAULT_AXIX_Y_MAX_MARGIN = 1.1f;
        /// <summary>
        /// False only while CreateSeries and UpdateSeries build points; see diagram_SizeChanged.
        /// </summary>
        private bool _sizeChangedEnabled = true;

        /// <summary>
        /// Returns the lowest and highest of the source's per-sample maxima, or null when the
        /// source holds no SeriesData or no bounds are found.
        /// </summary>
        protected Tuple<float, float> CalculateYMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> yMinMax = null;
            var data = parameterDataSource.Data as SeriesData;

            if (data != null)
            {
                yMinMax = data.GetMinMaxOfMaxPointsValues();
            }

            if (isNormalized && yMinMax != null)
            {
                // Normalized bounds are percentages of nominal. Example: a max of 11500 with
                // nominal 11000 gives 104.55. A source whose Data is not SeriesData has no
                // bounds and skips this branch.
                var min = yMinMax.Item1 / data.Nominal * ONE_HUNDRED_PERCENTAGE;
                var max = yMinMax.Item2 / data.Nominal * ONE_HUNDRED_PERCENTAGE;

                yMinMax = new Tuple<float, float>(min, max);
            }

            return yMinMax;
        }

        /// <summary>
        /// Sets the radial range to run from 0 to the larger of the given max and the visible data
        /// max with 10% headroom. Example: limit radius 300 and data max 230 give 253, so 300 is
        /// used; a data max of 400 gives 440, which wins. The given max wins only when strictly
        /// larger.
        /// </summary>
        protected void SetMinMaxAxisYWholeRange(float? max = null)
        {
            // Without an explicit max, an existing limit circle still counts, so hiding a series
            // cannot shrink the axis inside the circle.
            if (!max.HasValue && _limitSeries != null)
            {
                max = (float)_limitSeries.Points.First().Value;
            }

            var totalMax = float.MinValue;
            // Loops over the workspace, not the series map, so the range follows the view model's
            // current parameter list.
            foreach (var paramDataSource in PhasorChartVM.Workspace)
            {
                var isNormalized = CommonChartUtils.IsNorminalizationAllowed(this._chartViewModel.ChartDisplaySettings.DisplayMode, this._chartViewModel.ChartType, paramDataSource.GetUnitsCode());
                Tuple<float, float> yMinMax = CalculateYMinMax(paramDataSource, isNormalized);

                // Only visible sources set the range, but CalculateYMinMax is still called for
                // hidden ones; a source with no series data yet gives null and is skipped.
                if (yMinMax != null && totalMax < yMinMax.Item2 && paramDataSource.IsVisible)
                {
                    totalMax = yMinMax.Item2;
                }
            }

            // A 10% margin keeps the largest phasor off the outer ring. Example: totalMax 230
            // becomes 253. If nothing is visible, totalMax stays float.MinValue and the range
            // is kept unless a max is requested.
            if (totalMax != float.MinValue)
            {
                totalMax *= DEFAULT_AXIX_Y_MAX_MARGIN;
                // Kept with the margin included; CreateSeries divides it by half the diagram
                // height.
                _currentYMax = totalMax;
            }
            else if (!max.HasValue)
            {
                return;
            }

            var diagram = this._chart.Diagram as PolarDiagram2D;

            // When nothing is visible and a max was given, totalMax is still float.MinValue, so
            // the given max is used.
            if (max.HasValue && max > totalMax)
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, max.Value);
            }
            else
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, totalMax);
            }
        }

        /// <summary>
        /// Virtual hook with an empty body, called before redraws and when a query starts.
        /// </summary>
        protected virtual void ClearChartItems()
        {

        }

        /// <summary>
        /// Creates and maps a series for the source, subscribes to its visual state changes, tags
        /// the series with the source for the tooltip, and adds it to the diagram.
        /// </summary>
        protected void AddSeries(PolarDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            var lineSeries = CreateSeries(parameterDataSource);
            // The indexer replaces any series already mapped to this source, but the old one stays
            // in the diagram.
            _paramSourceToSeries[parameterDataSource] = lineSeries;
            // Removing first keeps one subscription even if the same source is added twice.
            parameterDataSource.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);
            parameterDataSource.VisualStateUpdatedEvent += new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);

            lineSeries.Tag = parameterDataSource;
            diagram.Series.Add(lineSeries);

            // A source with no colour takes the palette entry at the new series' position. With a
            // limit circle and two series already drawn, the count is 4 and entry 3 is used.
            // SetColor is tagged with the Chart sender, so the visual state handler ignores the
            // event it raises.
            if (parameterDataSource.Color == null)
            {
                var color = _chart.Palette[_chart.Diagram.Series.Count - 1];
                lineSeries.Brush = new SolidColorBrush(color);
                parameterDataSource.SetColor(color, DataVisualStateUpdatedEventSender.Chart);
            }

            // Hidden sources still get a series so that turning them visible later needs only a
            // flag change.
            if (!parameterDataSource.IsVisible)
            {
                lineSeries.Visible = false;
            }
        }
        /// <summary>
        /// Builds a full phasor trail: an origin point, then one point per sample that has moved
        /// far enough on screen. Point angles come from data.Points[i].Y in radians and radii from
        /// data.MaxPoints[i].Y, indexed by the same i.
        /// </summary>
        private PolarLineScatterSeries2D CreateSeries(MeasurementParameterDataSource parameterDataSource)
        {

            var isNormalized = CommonChartUtils.IsNorminalizationAllowed(this._chartViewModel.ChartDisplaySettings.DisplayMode, this._chartViewModel.ChartType, parameterDataSource.GetUnitsCode());
            var lineSeries = new PolarLineScatterSeries2D();
            if (parameterDataSource.Color != null)
            {
                lineSeries.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
            }

            lineSeries.DisplayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            lineSeries.ArgumentScaleType = ScaleType.Numerical;

            // Add first point according to minY parameter.
            var point = new SeriesPoint(0, 0);
            lineSeries.Points.Add(point);

            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                if (isNormalized)
                {
                    // The nominal value is shown in the legend name so the percent radii can be
                    // read back.
                    lineSeries.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }

                _sizeChangedEnabled = false;

                // Scales how far a sample must move before it gets a point; larger factors keep
                // fewer points.
                float aggrigationFactor = Globals.PhasorChartAggregationFactor;

                float prevX = 0;
                float prevY = 0;
                var halfHegith = (float)(_diagramSize.Height) / 2;
                // Threshold in data units for about one screen unit times the factor. Example:
                // axis max 253, height 1000 and factor 2 give 253 / 500 * 2 = 1.012. Before any
                // range has been set, the axis max is 0, so the threshold is 0.
                var precentThreshold = _currentYMax / halfHegith * aggrigationFactor;
                for (int i = 0; i < data.Points.Count; i++)
                {
                    float radious;
                    if (isNormalized)
                    {
                        // Percent of nominal: 11 with a nominal of 10 gives a radius of 110.
                        radious = data.MaxPoints[i].Y / data.Nominal * ONE_HUNDRED_PERCENTAGE;
                    }
                    else
                    {
                        radious = data.MaxPoints[i].Y;
                    }

                    // The Cartesian x and y are used only to measure movement; the point itself is
                    // stored as angle and radius.
                    float x = (float)Math.Cos(data.Points[i].Y) * radious;
                    float y = (float)Math.Sin(data.Points[i].Y) * radious;

                    // The previous position starts at the origin, so a first sample within the
                    // threshold of the centre is skipped. The comparison is strict, so exact
                    // repeats are never added.
                    if (Math.Abs(prevX - x) > precentThreshold || Math.Abs(prevY - y) > precentThreshold)
                    {
                        // The argument is in degrees for the chart; the Tag keeps the sample index
                        // for the tooltip time.
                        point = new SeriesPoint(data.Points[i].Y * RAD_TO_DEGREE_CONVERTER, radious);
                        point.Tag = i;
                        lineSeries.Points.Add(point);
                        prevX = x;
                        prevY = y;
                    }

                }
                _sizeChangedEnabled = true;
            }

            return lineSeries;
        }

        /// <summary>
        /// Sets the legend name and replaces the points with the origin plus the first sample, one
        /// spoke per source. With no data or an empty sample list, the old points and a suffix-free
        /// name remain. The nested BeginInit/EndInit pairs batch the changes into one redraw.
        /// </summary>
        protected void UpdateSeries(MeasurementParameterDataSource parameterDataSource, PolarLineScatterSeries2D lineSeries, bool isNeedNormalize)
        {
            lineSeries.BeginInit();
            lineSeries.Points.BeginInit();

            lineSeries.DisplayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);

            var data = parameterDataSource.Data as SeriesData;
            if (data != null && data.Points.Count > 0)
            {
                lineSeries.Points.Clear();

                // Add first point according to minY parameter.
                var point = new SeriesPoint(0, 0);
                lineSeries.Points.Add(point);
                if (isNeedNormalize)
                {
                    lineSeries.DisplayName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                }

                _sizeChangedEnabled = false;

                float radious;
                if (isNeedNormalize)
                {
                    radious = data.MaxPoints[0].Y / data.Nominal * ONE_HUNDRED_PERCENTAGE;
                }
                else
                {
                    radious = data.MaxPoints[0].Y;
                }

                // Tag 0 makes the tooltip show the time of the first sample.
                point = new SeriesPoint(data.Points[0].Y * RAD_TO_DEGREE_CONVERTER, radious);
                point.Tag = 0;
                lineSeries.Points.Add(point);
                _sizeChangedEnabled = true;
            }

            lineSeries.Points.EndInit();

            lineSeries.EndInit();
        }
        /// <summary>
        /// Builds the limit ring as 61 points at 0, 6, ..., 360 degrees with the same radius;
        /// having both 0 and 360 closes the ring. Its points carry no Tag, so the tooltip shows no
        /// time for them and no units.
        /// </summary>
        private PolarLineScatterSeries2D CreateLimitSeries(double radius)
        {
            var lineSeries = new PolarLineScatterSeries2D();
            lineSeries.Brush = new SolidColorBrush(Colors.Orange);
            lineSeries.ShowInLegend = false;
            lineSeries.ArgumentScaleType = ScaleType.Numerical;
            lineSeries.MarkerVisible = false;

            for (int i = 0; i <= 360; i += 6)
            {
                var point = new SeriesPoint(i, radius);
                lineSeries.Points.Add(point);
            }

            return lineSeries;
        }

        /// <summary>
        /// Applies visibility and colour changes made elsewhere to the mapped series. Changes sent
        /// by the Chart itself, sources that are not measurement sources and sources without a
        /// series are ignored. A visibility change also resets the radial range.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {

            if (args.Source == DataVisualStateUpdatedEventSender.Chart)
            {
                return;
            }

            var parameterDataSource = (source as MeasurementParameterDataSource);
            if (parameterDataSource == null)
            {
                return;
            }

            PolarLineScatterSeries2D lineSeries;
            if (_paramSourceToSeries.TryGetValue(parameterDataSource, out lineSeries))
            {
                _chart.Diagram.BeginInit();
                if (args.IsVisibilityUpdated)
                {
                    lineSeries.Visible = parameterDataSource.IsVisible;
                    SetMinMaxAxisYWholeRange();
                }

                if (args.IsColorUpdated)
                {
                    // A cleared colour leaves the current brush as it is.
                    if (parameterDataSource.Color != null)
                    {
                        lineSeries.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
                    }
                }

                _chart.Diagram.EndInit();
            }
        }
        #endregion

        #region Chart Property Setters

        /// <summary>
        /// Renames every mapped series the same way UpdateSeries does, including the nominal suffix
        /// for normalized sources that hold SeriesData, without touching the points.
        /// </summary>
        private void UpdateChartLegend()
        {
            foreach (var paramSource in _paramSourceToSeries)
            {
                var legendName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramSource.Key, true, true, true, true);
                var isNormalized = CommonChartUtils.IsNorminalizationAllowed(this._chartViewModel.ChartDisplaySettings.DisplayMode, this._chartViewModel.ChartType, paramSource.Key.GetUnitsCode());

                if (isNormalized)
                {
                    var data = paramSource.Key.Data as SeriesData;
                    if (data != null)
                    {
                        legendName += " [" + NOMINAL_CAPTION + ": " + data.Nominal.ToString() + "]";
                    }
                }

                paramSource.Value.DisplayName = legendName;
            }
        }



        /// <summary>
        /// Adds tooltip with the crosshair values to each series
        /// </summary>
        private void SetChartToolTip()
        {
            // Make sure the default tooltip is disabled
            _chart.ToolTipEnabled = false;
            // Create a tooltip that will contain all the relevant information and display upon mouse move
            _chart.MouseMove += new MouseEventHandler(_chart_MouseMove);
            // Find the text block that will appear as the content of the tooltip
            _ttContent = (TextBlock)AssociatedObject.FindName("ttContent");
            // The popup follows the mouse and fades in; the mouse move handler sets its offsets
            // and opens or closes it.
            _pointTooltip = (Popup)AssociatedObject.FindName("pointTooltip");
            _pointTooltip.Placement = PlacementMode.Mouse;
            _pointTooltip.PopupAnimation = PopupAnimation.Fade;
        }
        /// <summary>
        /// Hit-tests the pointer and, on a series point, shows angle, magnitude with units, and the
        /// sample time in the popup; elsewhere it hides the popup and restores the arrow cursor.
        /// Errors are logged, and the popup stays as it was.
        /// </summary>
        private void _chart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                System.Windows.Point p = e.GetPosition(_chart);
                ChartHitInfo cHitInfo = _chart.CalcHitInfo(p);
                if (cHitInfo != null && cHitInfo.SeriesPoint != null)
                {
                    var argumentString = cHitInfo.SeriesPoint.Argument;
                    double argumentValue;
                    // Numeric arguments are reformatted for the current angle mode; the angle
                    // description is appended either way.
                    if (double.TryParse(cHitInfo.SeriesPoint.Argument.ToString(), out argumentValue))
                    {
                        argumentString = CommonChartUtils.ConvertAngleInDegreesToStringAccordingAngeMode(argumentValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode, LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat);
                    }

                    argumentString += CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);

                    var units = string.Empty;

                    var paramSource = cHitInfo.SeriesPoint.Series.Tag as MeasurementParameterDataSource;
                    if (paramSource != null)
                    {
                        // Normalized sources show percent of nominal. Otherwise voltage phases
                        // show volts, current phases show amperes, and every other phase, the
                        // limit ring included, shows no unit.
                        if (CommonChartUtils.IsNorminalizationAllowed(this._chartViewModel.ChartDisplaySettings.DisplayMode, this._chartViewModel.ChartType, paramSource.GetUnitsCode()))
                        {
                            units = UnitsEnum.PctOfNominal.Description();
                        }
                        else
                        {
                            var parameter = paramSource.Parameter as NetworkFeederMeasurementParameter;
                            if (parameter != null)
                            {
                                switch (parameter.Phase)
                                {
                                    case PhaseMeasurementEnum.UV1N:
                                    case PhaseMeasurementEnum.VAN:
                                    case PhaseMeasurementEnum.UV2N:
                                    case PhaseMeasurementEnum.VBN:
                                    case PhaseMeasurementEnum.UV3N:
                                    case PhaseMeasurementEnum.VCN:
                                    case PhaseMeasurementEnum.VA_VB:
                                    case PhaseMeasurementEnum.VC_VA:
                                    case PhaseMeasurementEnum.VB_VC:
                                    case PhaseMeasurementEnum.VSeq_Pos:
                                    case PhaseMeasurementEnum.V0:
                                        units = UnitsEnum.V.Description();
                                        break;

                                    case PhaseMeasurementEnum.IA:
                                    case PhaseMeasurementEnum.IB:
                                    case PhaseMeasurementEnum.IC:
                                    case PhaseMeasurementEnum.IAux:
                                    case PhaseMeasurementEnum.IN:
                                    case PhaseMeasurementEnum.ISeq_Pos:
                                    case PhaseMeasurementEnum.I0:
                                    case PhaseMeasurementEnum.ISeq_Neg:
                                    case PhaseMeasurementEnum.Avg_I3_Sys:
                                    case PhaseMeasurementEnum.I3_Sys:
                                    case PhaseMeasurementEnum.IA_IB:
                                    case PhaseMeasurementEnum.IC_IA:
                                    case PhaseMeasurementEnum.IB_IC:
                                    case PhaseMeasurementEnum.IAux2:
                                        units = UnitsEnum.A.Description();
                                        break;
                                    default:
                                        break;
                                }
                            }

                        }
                    }

                    // Percent values use the percentage decimal places; all others use the general
                    // number decimal places.
                    var decimalDigitsCount = units == UnitsEnum.PctOfNominal.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                                                                               : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                    var yValueString = NumericFormatUtils.Format(cHitInfo.SeriesPoint.Value, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalDigitsCount);
                    var dateTimeString = string.Empty;

                    if (cHitInfo.SeriesPoint.Tag != null)
                    {
                        // The Tag is the int sample index set in CreateSeries or UpdateSeries. It
                        // is mapped to a time between the local start and end times using the
                        // first source's sample count.
                        int index = (int)cHitInfo.SeriesPoint.Tag;
                        dateTimeString = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, _chartNumberOfPoints, index).DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);
                    }

                    var res = $"{argumentString} : {yValueString}";

                    if (!String.IsNullOrEmpty(dateTimeString))
                    {
                        res += $"  {dateTimeString}";
                    }

                    // Example of the text: angle and description, then " : ", the value, and two
                    // spaces before the time, with a blank line above and below.
                    _ttContent.Text = $"\n{res}\n";
                    var series = cHitInfo.SeriesPoint.Series as PolarLineSeries2D;
                    if (series != null)
                    {
                        // The text takes the hit series' brush when that series is a
                        // PolarLineSeries2D.
                        _ttContent.Foreground = series.Brush;
                    }

                    _pointTooltip.HorizontalOffset = -10;
                    // Offsets of -10 and -100 move the popup left of and above the pointer.
                    _pointTooltip.VerticalOffset = -100;
                    _pointTooltip.IsOpen = true;
                    _chart.Cursor = Cursors.Hand;
                }
                else
                {
                    _pointTooltip.IsOpen = false;
                    _chart.Cursor = Cursors.Arrow;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        /// <summary>
        /// The title will always be typed and not extracted from the selected sourceGroups
        /// We will first create a title and position it to be at the top/middle and then create a textbox that will be in runtime placed ontop of the title
        /// once double click is opening a new textbox exactly with the previous title name.
        /// </summary>
        /// <param name="titleName"></param>
        protected void SetChartTitle(string titleName)
        {
            // Replaces any title with a new one each call, so handlers attached to older titles go
            // away with them. Both the context menu item and a double-click open the inline
            // editor.
            _chart.Titles.Clear();
            var chartTitle = new Title();

            //Add the context menu to have an rename dialog option
            var cm = new ContextMenu();
            var mi = new MenuItem();
            mi.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditChartTitleMenuItemTitle", "Edit chart title");
            mi.Click += RenameMenuTitle_Clicked;
            cm.Items.Add(mi);
            chartTitle.ContextMenu = cm;
            //Title
            chartTitle.Content = titleName;
            chartTitle.PreviewMouseDoubleClick += new MouseButtonEventHandler(title_PreviewMouseDoubleClick);
            chartTitle.HorizontalAlignment = HorizontalAlignment.Left;
            chartTitle.FontSize = 12;
            chartTitle.FontWeight = FontWeights.Bold;
            chartTitle.Margin = new Thickness(30, 0, 0, 0);
            _chart.Titles.Add(chartTitle);
        }

        private void RenameMenuTitle_Clicked(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The rename menu path detaches the old title's double-click handler so it cannot
                // start a second edit.
                menuItem.Click -= RenameMenuTitle_Clicked;
            }

            if (_chart.Titles != null)
            {
                foreach (Title title in _chart.Titles)
                {
                    title.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;
                }
            }

            MakeTitleEditable();
        }

        private void title_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var chartTitle = sender as Title;
            if (chartTitle != null)
            {
                // The double-click path detaches the context menu handler for the same reason.
                chartTitle.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;

                if (chartTitle.ContextMenu != null)
                {
                    foreach (MenuItem item in chartTitle.ContextMenu.Items)
                    {
                        item.Click -= RenameMenuTitle_Clicked;
                    }
                }
            }

            MakeTitleEditable();
        }

        /// <summary>
        /// when the user double clicking the title we will clone the title and place on the same position an editable texbox
        /// The user will then editing and the title will be update once the textbox is not focused.
        /// </summary>
        private void MakeTitleEditable()
        {
            try
            {
                // Swaps the title for one whose template is a single TextBox parsed from XAML,
                // with at most 100 characters. Any exception here falls back to a plain title.
                _chart.Titles.Clear();
                var chartTitle = new Title();

                //we will edit this "textbox" later as requested by the type of the control i.e. Title class.
                MemoryStream stream = new System.IO.MemoryStream(ASCIIEncoding.ASCII.GetBytes("<ControlTemplate><TextBox Name=\"renameTitleTextBox\" MinWidth=\"300\" MaxLength=\"100\" Margin=\"30,0,0,0\" FontSize=\"12\" FontWeight = \"Bold\" /></ControlTemplate>"));
                System.Windows.Markup.ParserContext pc = new System.Windows.Markup.ParserContext();
                pc.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                ControlTemplate template = (ControlTemplate)System.Windows.Markup.XamlReader.Load(stream, pc);
                // The parsed template has no target type, so it is set here before the template is
                // assigned to a Title.
                template.TargetType = typeof(Title);

                //the final title control which adjust to the type of the control
                chartTitle.Template = (ControlTemplate)template;
                // The template must be applied before FindName can return the TextBox inside it.
                chartTitle.ApplyTemplate();
                var renameTitleTextBox = (TextBox)chartTitle.Template.FindName("renameTitleTextBox", chartTitle);

                //transfer settings to the new title control
                chartTitle.HorizontalAlignment = HorizontalAlignment.Left;

                _chart.Titles.Add(chartTitle);
                // The box starts with the current name fully selected, so typing replaces it.
                renameTitleTextBox.Text = _chartViewModel.DisplayName;
                renameTitleTextBox.SelectionStart = 0;
                renameTitleTextBox.SelectionLength = renameTitleTextBox.Text.Length;
                renameTitleTextBox.Focus();
                // Enter or Escape and focus loss end the edit; each ending detaches both handlers
                // before the title is rebuilt.
                renameTitleTextBox.PreviewKeyDown += new KeyEventHandler(renameTitleTextBox_PreviewKeyDown);
                renameTitleTextBox.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(renameTitleTextBox_PreviewLostKeyboardFocus);
            }
            catch
            {
                SetChartTitle(_chartViewModel.DisplayName);
            }
        }

        private void renameTitleTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape keeps the old name. Enter commits only non-blank text; on blank text it does
            // nothing and the box stays open. Other keys pass through.
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                if (e.Key == Key.Escape)
                {
                    var tb = sender as TextBox;
                    if (tb != null)
                    {
                        tb.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                        tb.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
                    }

                    SetChartTitle(_chartViewModel.DisplayName);
                }
                else if (e.Key == Key.Return)
                {
                    var tb = sender as TextBox;
                    if (tb != null && !String.IsNullOrEmpty(tb.Text.Trim()))
                    {
                        tb.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                        tb.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;

                        _chartViewModel.DisplayName = tb.Text;
                        SetChartTitle(_chartViewModel.DisplayName);
                    }
                }
            }
        }

        private void renameTitleTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus loss commits non-blank text; blank text keeps the old name. The plain title is
            // rebuilt in both cases.
            var tb = sender as TextBox;
            if (tb != null && !String.IsNullOrEmpty(tb.Text.Trim()))
            {
                tb.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                tb.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;

                _chartViewModel.DisplayName = tb.Text;
            }

            SetChartTitle(_chartViewModel.DisplayName);
        }

        #endregion
        #region Tools Panel

        /// <summary>
        /// Finds the menu inside the tools panel template, binds it to ToolsPanelMenuItems with one
        /// root "Tools" item, and fills that item. If the panel or menu is missing, no menu is
        /// built and later SetToolsMenu calls do nothing.
        /// </summary>
        protected virtual void CreateChartToolsPanel()
        {
            var chartToolsPanelContentControl = (ContentControl)this.AssociatedObject.FindName("chartToolsPanelContentControl");
            if (chartToolsPanelContentControl == null)
            {
                return;
            }

            Menu chartToolsMenu = (Menu)chartToolsPanelContentControl.Template.FindName("chartToolsMenu", chartToolsPanelContentControl);

            if (chartToolsMenu != null)
            {
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

                var toolsMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
                ToolsPanelMenuItems.Add(toolsMenu);

                var binding = new Binding("ToolsPanelMenuItems");
                // The DataContext is set to the behavior so the binding path resolves to
                // ToolsPanelMenuItems.
                chartToolsMenu.DataContext = this;
                chartToolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                this.SetToolsMenu();
            }
        }

        /// <summary>
        /// Clears and refills the Tools children, so it must be called after any state change a
        /// menu item shows. Toggle items take their title and command from the current settings.
        /// </summary>
        protected virtual void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
            {
                return;
            }

            var toolsMenu = ToolsPanelMenuItems.First();
            toolsMenu.Children.Clear();

            var isLegendBoxVisible = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible;

            var legendBoxVisibiliyMenuItemTitle = string.Empty;
            ICommand legendBoxVisibilityDelegateCommand = null;

            if (isLegendBoxVisible)
            {
                legendBoxVisibiliyMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
                legendBoxVisibilityDelegateCommand = new DelegateCommand(() => HideLegendBox(true));
            }
            else
            {
                legendBoxVisibiliyMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLegendMenuItemTitle", "Show legend box");
                legendBoxVisibilityDelegateCommand = new DelegateCommand(() => ShowLegendBox(true));
            }

            var legendBoxVisiblitiyMenuItem = new BaseMenuItemViewModel(legendBoxVisibiliyMenuItemTitle, legendBoxVisibilityDelegateCommand);
            toolsMenu.Children.Add(legendBoxVisiblitiyMenuItem);

            var changeBackgroundColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeBackgroundColorMenuItemTitle", "Change background color"), new DelegateCommand(ChangeBackgroundColor));
            toolsMenu.Children.Add(changeBackgroundColorMenuItem);

            var splitToChartsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts"), new DelegateCommand(SplitToCharts));
            // Splitting needs at least two series.
            splitToChartsMenuItem.IsEnabled = _paramSourceToSeries != null && _paramSourceToSeries.Count > 1;
            toolsMenu.Children.Add(splitToChartsMenuItem);

            var exportMenuItem = CreateExportMenuItem();
            toolsMenu.Children.Add(exportMenuItem);

            var title = string.Empty;
            // The lambda captures this local, so the command switches to the mode shown when the
            // menu was built.
            var newDisplayMode = ChartDisplayMode.Regular;
            if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
                newDisplayMode = ChartDisplayMode.Regular;
            }
            else
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
                newDisplayMode = ChartDisplayMode.Normalized;
            }
            var changeDisplayMode = new BaseMenuItemViewModel(title, new DelegateCommand(() => SetChartDisplayMode(newDisplayMode)));

            toolsMenu.Children.Add(changeDisplayMode);

            var changeParameterColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            toolsMenu.Children.Add(changeParameterColorMenuItem);

            var zeroOriginMenuItem = CreateZeroOriginMenuItem();
            toolsMenu.Children.Add(zeroOriginMenuItem);

            // A radius of -1 means no limit circle.
            var isLimitSeriesVisible = _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius != -1;

            var limitSeriesMenuItemTitle = string.Empty;
            ICommand limitSeriesDelegateCommand = null;

            if (isLimitSeriesVisible)
            {
                limitSeriesMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLimitSeriesItemTitle", "Hide limit series");
                limitSeriesDelegateCommand = new DelegateCommand(HideLimitSeries);
            }
            else
            {
                limitSeriesMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLimitSeriesMenuItemTitle", "Show limit series");
                limitSeriesDelegateCommand = new DelegateCommand(ShowLimitSeries);
            }

            var limitSeriesMenuItem = new BaseMenuItemViewModel(limitSeriesMenuItemTitle, limitSeriesDelegateCommand);
            toolsMenu.Children.Add(limitSeriesMenuItem);
        }

        /// <summary>
        /// Submenu with clipboard copy, image export and Excel export.
        /// </summary>
        private BaseMenuItemViewModel CreateExportMenuItem()
        {
            var exportMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export"), null);

            var copyChartMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard"), new DelegateCommand(CopyChartToClipboard));
            exportMenu.Children.Add(copyChartMenu);

            var exportChartToImageMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToImage", "Export chart to image"), new DelegateCommand(ExportChartToImage));
            exportMenu.Children.Add(exportChartToImageMenu);

            var exportChartMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"), new DelegateCommand(() => ExportChart(ExportDataType.Excel)));
            exportMenu.Children.Add(exportChartMenu);

            return exportMenu;
        }
        /// <summary>
        /// Renders through Export into memory, rewinds, and places the bitmap on the clipboard.
        /// Passing true to SetDataObject keeps the data after the application exits.
        /// </summary>
        private void CopyChartToClipboard()
        {
            using (var chartStream = new MemoryStream())
            {
                Export(chartStream);
                chartStream.Seek(0, SeekOrigin.Begin);

                var bitmap = new System.Drawing.Bitmap(chartStream);

                var dataObject = new DataObject();
                dataObject.SetData(DataFormats.Bitmap, bitmap, true);

                Clipboard.SetDataObject(dataObject, true);
            }
        }

        #region Export

        protected void ExportChartToImage()
        {
            // Passes the behavior itself, as IExportChartToImage, to the dialog controller.
            _chartViewModel.InvestigationDialogController.ExportChartToImageCommand.Invoke(this);
        }

        protected void ExportChart(ExportDataType exportDataType)
        {
            _chartViewModel.InvestigationDialogController.ExportChartDataCommand.Invoke(this, exportDataType);
        }
        #endregion

        /// <summary>
        /// One entry per mapped source. Each loop iteration has its own variable, so each command
        /// changes its own source.
        /// </summary>
        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            var changeDataSourceItemColorMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color"), null);

            foreach (var paramDataSource in _paramSourceToSeries.Keys)
            {
                var dataSourceMenu = new BaseMenuItemViewModel(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource, true, true, true, true), new DelegateCommand(() => ChangeColor(paramDataSource)));
                changeDataSourceItemColorMenu.Children.Add(dataSourceMenu);
            }

            return changeDataSourceItemColorMenu;
        }

        private void ChangeColor(IDataSourceBase dataSource)
        {
            // A null result leaves the colour unchanged. The Behavior sender makes the visual
            // state handler apply the new brush.
            var newColor = _chartViewModel.InvestigationDialogController.GetColorCommand.Invoke(dataSource.GetColor());

            if (newColor != null)
            {
                dataSource.SetColor(newColor, DataVisualStateUpdatedEventSender.Behavior);
            }
        }

        /// <summary>
        /// With saveState true the choice is stored in the display settings; the menu is rebuilt so
        /// the toggle shows the opposite action.
        /// </summary>
        protected void ShowLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = true;
            }

            _chart.Legend.Visibility = Visibility.Visible;
            SetToolsMenu();
        }

        protected void HideLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = false;
            }
            _chart.Legend.Visibility = Visibility.Collapsed;
            SetToolsMenu();
        }


        /// <summary>
        /// A null result leaves the background unchanged; otherwise it is applied to the diagram
        /// and stored.
        /// </summary>
        private void ChangeBackgroundColor()
        {
            var newColor = _chartViewModel.InvestigationDialogController.GetColorCommand.Invoke(_chartViewModel.ChartDisplaySettings.BackgroundColor);
            if (newColor != null)
            {
                (_chart.Diagram as PolarDiagram2D).DomainBrush = new SolidColorBrush(newColor.Value);
                _chartViewModel.ChartDisplaySettings.BackgroundColor = newColor.Value;
            }
        }

        /// <summary>
        /// Publishes a split request with the parent view and chart IDs on the shared event
        /// aggregator.
        /// </summary>
        protected void SplitToCharts()
        {
            var args = new SplitToChartsEventArgs();
            args.InvestigationViewID = _chartViewModel.ParentViewID;
            args.ChartID = _chartViewModel.ID;

            this._chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);
        }

        /// <summary>
        /// Stores the mode, rebuilds the menu and redraws at once, so each source's normalization
        /// is decided again.
        /// </summary>
        protected void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            this._chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;

            SetToolsMenu();
            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// One entry per ZeroOriginEnum value; the current value is disabled so it cannot be chosen
        /// again.
        /// </summary>
        private BaseMenuItemViewModel CreateZeroOriginMenuItem()
        {
            var zeroOriginMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SetZeroOrigin", "Set zero origin"), null);

            foreach (var item in EnumHelper.GetValues<ZeroOriginEnum>())
            {
                var zeroOriginMenuItem = new BaseMenuItemViewModel(item.Description(), new DelegateCommand(() => SetZeroOrigin(item)));
                if (this._chartViewModel.ChartDisplaySettings.ZeroOrigin == item)
                {
                    zeroOriginMenuItem.IsEnabled = false;
                }

                zeroOriginMenu.Children.Add(zeroOriginMenuItem);
            }

            return zeroOriginMenu;
        }

        /// <summary>
        /// Stores the origin, rotates the diagram and rebuilds the menu so the disabled entry
        /// follows the new origin.
        /// </summary>
        private void SetZeroOrigin(ZeroOriginEnum zeroOrigin)
        {
            this._chartViewModel.ChartDisplaySettings.ZeroOrigin = zeroOrigin;

            var angle = ConvertZeroOriginToAngel(zeroOrigin);

            (_chart.Diagram as PolarDiagram2D).StartAngle = angle;
            SetToolsMenu();
        }

        /// <summary>
        /// Top 270, Left 180, Bottom 90, Right 0 degrees; any other value gets the default of 270.
        /// </summary>
        private double ConvertZeroOriginToAngel(ZeroOriginEnum zeroOrigin)
        {
            var angle = DEFAULT_START_ANGLE;

            switch (zeroOrigin)
            {
                case ZeroOriginEnum.Top:
                    angle = 270;
                    break;
                case ZeroOriginEnum.Left:
                    angle = 180;
                    break;
                case ZeroOriginEnum.Bottom:
                    angle = 90;
                    break;
                case ZeroOriginEnum.Right:
                    angle = 0;
                    break;
                default:
                    break;
            }

            return angle;
        }

        /// <summary>
        /// NaN from the dialog means no value was set. Otherwise the radius is stored, the ring
        /// drawn and the axis widened to at least the radius.
        /// </summary>
        protected void ShowLimitSeries()
        {
            var radius = _chartViewModel.InvestigationDialogController.SetLimitValueCommand.Invoke();
            if (!float.IsNaN(radius))
            {
                _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius = radius;
                _limitSeries = CreateLimitSeries(radius);
                _chart.Diagram.Series.Add(_limitSeries);

                SetMinMaxAxisYWholeRange(radius);

                SetToolsMenu();
            }
        }

        /// <summary>
        /// Stores -1 first, so the next redraw does not re-create the ring, then removes it and
        /// resets the range from the data alone.
        /// </summary>
        protected void HideLimitSeries()
        {
            _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius = -1;

            if (_limitSeries != null && _chart.Diagram.Series.Contains(_limitSeries))
            {
                _chart.Diagram.Series.Remove(_limitSeries);
                _limitSeries = null;
            }

            SetMinMaxAxisYWholeRange();

            SetToolsMenu();
        }

        #endregion
        #region Chart Legend

        /// <summary>
        /// The legend sits outside below the diagram, left-aligned, in one horizontal row, with its
        /// own context menu item that hides it. Its starting visibility comes from the saved
        /// settings.
        /// </summary>
        protected void SetChartLegend()
        {
            var legend = new Legend();
            legend.HorizontalPosition = HorizontalPosition.Left;
            legend.VerticalPosition = VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);

            legend.Orientation = System.Windows.Controls.Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = FontWeights.Bold;

            var cm = new ContextMenu();
            var mi = new MenuItem();
            mi.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
            mi.Click += hideLegendMenuItem_Click;
            cm.Items.Add(mi);
            legend.ContextMenu = cm;

            _chart.Legend = legend;
            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the legend box when its context menu item is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void hideLegendMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HideLegendBox(true);
            SetToolsMenu();
        }

        #endregion

        /// <summary>
        /// Adds one series per workspace source. The options handler calls it again after emptying
        /// the map.
        /// </summary>
        protected virtual void SetAdditionalStructures()
        {
            PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
            foreach (var paramSource in PhasorChartVM.Workspace)
            {
                AddSeries(diagram, paramSource);
            }
        }



        /// <summary>
        /// The first workspace source's sample count is used for every series' tooltip times; it is
        /// 0 with no sources or no SeriesData.
        /// </summary>
        protected void UpdateNumberOfPointsInChart()
        {
            if (PhasorChartVM.Workspace == null || PhasorChartVM.Workspace.Count == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }

            var series = PhasorChartVM.Workspace[0].Data as SeriesData;
            if (series != null)
            {
                _chartNumberOfPoints = (double)series.Points.Count;
                return;
            }

            _chartNumberOfPoints = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means the null check and the call see the same delegate.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #region IExportChartToImage Members

        /// <summary>
        /// save the content of the associated chart to an image file at the given path.
        /// </summary>
        /// <param name="filePath">The save as location.</param>        
        public void SaveAs(string filePath)
        {
            // Resizes the parent Grid to the export size, exports to the file and restores the
            // size in finally. Errors are swallowed, so a failed export writes nothing and reports
            // nothing.
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double prevWidth = width;
            double prevHeight = height;

            Grid parent = null;

            try
            {
                parent = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parent != null)
                {
                    // An unset Grid size reads as NaN; restoring NaN returns the Grid to automatic
                    // sizing.
                    prevWidth = parent.Width;
                    prevHeight = parent.Height;

                    parent.Width = width;
                    parent.Height = height;
                    parent.UpdateLayout();
                }

                _chart.ExportToImage(filePath);
            }
            catch
            {

            }
            finally
            {
                if (parent != null)
                {
                    parent.Width = prevWidth;
                    parent.Height = prevHeight;
                    parent.UpdateLayout();
                }
            }
        }


        /// <summary>
        /// Exports this instance to the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void Export(Stream stream)
        {
            // Same resize, export and restore as SaveAs, but to the caller's stream, which is not
            // rewound.
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double prevWidth = width;
            double prevHeight = height;

            Grid parent = null;

            try
            {
                parent = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parent != null)
                {
                    prevWidth = parent.Width;
                    prevHeight = parent.Height;

                    parent.Width = width;
                    parent.Height = height;
                    parent.UpdateLayout();
                }
                _chart.ExportToImage(stream);
            }
            catch
            {

            }
            finally
            {
                if (parent != null)
                {
                    parent.Width = prevWidth;
                    parent.Height = prevHeight;
                    parent.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Gets the supported file types filter.
        /// </summary>
        /// <returns></returns>
        public string GetSupportedFileTypesFilter()
        {
            // Dialog filter written as description|pattern pairs, six formats.
            return "JPEG Image (.jpeg)|*.jpeg|Png Image (.png)|*.png|Bitmap Image (.bmp)|*.bmp|Gif Image (.gif)|*.gif|Tiff Image (.tiff)|*.tiff|Wmf Image (.wmf)|*.wmf";
        }

        /// <summary>
        /// Renders the chart to a PNG in the stream at the requested size, or at the settings size
        /// when a size is missing or not positive. A hidden view model is made visible for the
        /// render and hidden again in finally, and the Grid size is restored too.
        /// </summary>
        private void RenderChartToImage(Stream stream, int? width = null, int? height = null)
        {
            int originalWidth = (width.HasValue && width.Value > 0) ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int originalHeight = (height.HasValue && height.Value > 0) ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            int parentWidth = originalWidth;
            int parentHeight = originalHeight;

            double prevWidth = originalWidth;
            double prevHeight = originalHeight;

            Grid parent = null;
            var shouldHide = false;

            try
            {
                if (!_chartViewModel.IsVisible)
                {
                    _chartViewModel.IsVisible = true;
                    shouldHide = true;
                }

                parent = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parent != null)
                {
                    prevWidth = parent.Width;
                    prevHeight = parent.Height;

                    parent.Width = originalWidth;
                    parent.Height = originalHeight;
                    parent.UpdateLayout();
                }

                int scaledWidth = (int)(parentWidth * Globals.DEFAULT_DPI_RATIO);
                // Bitmap size is the export size times the DPI ratio, less a fixed height margin.
                // Example: with a ratio of 1.25 and a margin of 40, 800 by 600 becomes 1000 by
                // 710.
                int scaledHeight = (int)(parentHeight * Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN; // remove height of the grid.

                var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(scaledWidth, scaledHeight, Globals.DEFAULT_DPI, Globals.DEFAULT_DPI, PixelFormats.Pbgra32);

                rtb.Render(_chart);

                var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
                png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));

                png.Save(stream);
            }
            catch
            {

            }
            finally
            {
                if (shouldHide)
                {
                    _chartViewModel.IsVisible = false;
                }
                if (parent != null)
                {
                    parent.Width = prevWidth;
                    parent.Height = prevHeight;
                    parent.UpdateLayout();
                }
            }
        }
        #endregion

        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            // Blocking Invoke at Background priority: the caller waits, and the render runs after
            // higher-priority dispatcher work already queued.
            _dispatcher.Invoke(new Action<Stream, int?, int?>(RenderChartToImage), DispatcherPriority.Background, stream, width, height);
        }

        public ChartDisplayMode ChartDisplayMode => _chartViewModel.ChartDisplaySettings.DisplayMode;

        public ChartDataSourceBase ChartDataSource => _chartViewModel.ChartDataSource;

        public string ChartDisplayName => _chartViewModel.DisplayName;

        /// <summary>
        /// Has no await, so it completes synchronously. It returns the angle mode for AngleDataMode
        /// and null for any other type.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            if (additionalDataType == ExportAdditionalDataType.AngleDataMode)
            {
                return FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
            }

            return null;
        }
    }
}
