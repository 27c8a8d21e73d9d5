/*
 * Drives a DevExpress polar chart as a phasor diagram for a WPF Grid that holds a ChartControl
 * named "chart" and whose DataContext is the chart view model. When attached, it builds the
 * diagram, axes, title, legend, tooltip popup and tools menu, subscribes to view model events, and
 * then either asks the view model for data or draws the workspace already loaded. A full redraw
 * clears every series, recomputes the radial range from the workspace, and adds one polar line
 * series per parameter data source, plus an optional orange circle at a limit radius. A dictionary
 * ties each data source to its series, and the sources in it are the ones whose
 * VisualStateUpdatedEvent this behavior listens to. The class also edits the title and legend
 * names in place and renders the chart to a file, stream, clipboard or PNG for the export
 * interfaces it implements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using static FENROBEX.Client.Investigation.Globals;
using Window = System.Windows.Window;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class PhasorChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IExportChartToImage, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Multiplying radians by this gives degrees, e.g. π/2 × 180/π = 90; CreateSeries uses it
        /// to turn sample angles into point arguments in degrees.
        /// </summary>
        private readonly double RAD_TO_DEGREE_CONVERTER = 180 / Math.PI;
        /// <summary>
        /// Pack URI of the resource dictionary that InitInternals loads; the axis label templates
        /// are looked up in it by key.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        /// <summary>
        /// Scale factor for normalized values: value / Nominal × 100, so 253 against a nominal of
        /// 230 becomes 110.
        /// </summary>
        protected const float ONE_HUNDRED_PERCENTAGE = 100;

        /// <summary>
        /// Dispatcher of the associated grid, captured in OnAttached; the view model event handlers
        /// post their work to it with BeginInvoke so that chart objects are changed on the grid's
        /// thread.
        /// </summary>
        protected System.Windows.Threading.Dispatcher _dispatcher;
        protected ChartViewModelBase _chartViewModel;
        protected ChartControl _chart;
        /// <summary>
        /// One entry per parameter series currently drawn, keyed by its data source; the limit
        /// circle is never in here. AddSeries adds entries and subscribes to the source,
        /// RemoveSeries removes them, and ClearChartItems unsubscribes every key before emptying
        /// the map.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, CircularSeries2D> _paramSourceToSeries;
        /// <summary>
        /// Read once when the behavior is constructed; used to format the time shown in the point
        /// tooltip.
        /// </summary>
        protected readonly string CROSSHAIR_DATE_TIME_FORMAT = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTimeExtended, true);

        /// <summary>
        /// Sample count of the first workspace source; the tooltip passes it to the time mapping as
        /// the total number of points for every series.
        /// </summary>
        protected double _chartNumberOfPoints;
        /// <summary>
        /// Last known diagram size, starting at DEFAULT_DIAGRAM_SIZE square; CreateSeries uses half
        /// its height as the radius in pixels when converting the aggregation factor into value
        /// units.
        /// </summary>
        private Size _diagramSize;
        /// <summary>
        /// Radial maximum including the 10% headroom, from the last SetMinMaxAxisYWholeRange call;
        /// CreateSeries reads it, so the range must be computed before series are built.
        /// </summary>
        private float _currentYMax;

        protected readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");

        private TextBlock _ttContent;
        private Popup _pointTooltip;
        protected ResourceDictionary _resources;

        /// <summary>
        /// Initial diagram size, used until the first SizeChanged reports the real one.
        /// </summary>
        protected readonly double DEFAULT_DIAGRAM_SIZE = 1000;
        /// <summary>
        /// Start angle used by ConvertZeroOriginToAngel when the ZeroOrigin value matches none of
        /// its cases.
        /// </summary>
        protected readonly double DEFAULT_START_ANGLE = 270;

        /// <summary>
        /// Headroom on the radial axis: a data maximum of 200 gives an axis maximum of 220.
        /// </summary>
        protected readonly float DEFAULT_AXIX_Y_MAX_MARGIN = 1.1f;

        /// <summary>
        /// Cleared around the point loop in CreateSeries; diagram_SizeChanged records a new size
        /// only while this is true.
        /// </summary>
        private bool _sizeChangedEnabled = true;
        /// <summary>
        /// The limit circle, or null when none is shown; a PhasorLimitSeriesRadius of -1 in the
        /// display settings means no limit circle.
        /// </summary>
        protected PolarLineScatterSeries2D _limitSeries;

        #region Properties

        /// <summary>
        /// Bound as ItemsSource of the tools menu, with this behavior as its DataContext. It holds
        /// a single root "Tools" item whose Children SetToolsMenu rebuilds, and it stays null when
        /// no tools panel is found, which makes SetToolsMenu do nothing.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        /// <summary>
        /// Null when the DataContext is a ChartViewModelBase of another kind; the Workspace and the
        /// add/remove parameter event are reached only through this cast.
        /// </summary>
        protected PhasorChartViewModel PhasorChartVM
        {
            get { return _chartViewModel as PhasorChartViewModel; }
        }

        #endregion Properties

        /// <summary>
        /// Only the map is created here; everything else needs the associated grid and waits for
        /// OnAttached.
        /// </summary>
        public PhasorChartBehavior()
        {
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, CircularSeries2D>();

        }

        /// <summary>
        /// Called last in InitBehaivior, once the chart and the view model are known. Data and
        /// option events go through the dispatcher, while the query-started and add/remove events
        /// run their handlers directly on the thread that raises them.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            _chart.MouseDoubleClick += chart_MouseDoubleClick;
            PhasorChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
        }
  
        /// <summary>
        /// Null checks are needed because InitBehaivior can return before _chartViewModel is set,
        /// and OnDetaching calls this in every case.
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
            if (PhasorChartVM != null)
            {
                PhasorChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
            }

        }


        #region Override Methods

        protected override void OnAttached()
        {
            // Captured first, because InitBehaivior may already draw, and later events post work
            // to this dispatcher.
            _dispatcher = this.AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            UnSubscribeFromEvents();
            base.OnDetaching();
        }

        #endregion Override Methods

        #region UI Initialiation

        /// <summary>
        /// Returns quietly, leaving the behavior inert, if the grid, the chart or the view model is
        /// missing. The order matters: resources are loaded before the axes read their label
        /// templates, the polar diagram exists before the axes are attached to it, and the tools
        /// menu exists before events can trigger SetToolsMenu. Finally it either requests data,
        /// which arrives later through ChartDataUpdatedEvent, or draws the current workspace at
        /// once on this thread.
        /// </summary>
        protected void InitBehaivior()
        {
            Grid grid = AssociatedObject;
            if (grid == null)
            {
                return;
            }
            _chart = (ChartControl)AssociatedObject.FindName("chart");
            if (_chart == null)
            {
                return;
            }
            _chartViewModel = grid.DataContext as ChartViewModelBase;
            if (_chartViewModel == null)
            {
                return;
            }
            InitInternals();
            SetChartDiagram();
            SetChartTitle(_chartViewModel.DisplayName);
            SetChartToolTip();
            SetChartLegend();
            CreateChartAxisX();
            CreateChartAxisY();
            SetAdditionalStructures();
            CreateChartToolsPanel();
            SubscibeToEvents();
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
            {
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
            else
            {
                ChartDataUpdatedEventHandlerAsync();
            }
        }

        private void InitInternals()
        {
            var uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            // LoadComponent parses the XAML at the pack URI; the "as" cast leaves _resources null
            // if the root is not a ResourceDictionary.
            _resources = Application.LoadComponent(uri) as ResourceDictionary;
        }

        #endregion

        #region Initialization region

        /// <summary>
        /// Replaces the chart's diagram with a new polar diagram whose start angle comes from the
        /// ZeroOrigin setting and whose domain brush comes from the background color setting.
        /// </summary>
        protected virtual void SetChartDiagram()
        {
            _chart.Padding = new Thickness(0, 0, 5, 0); // Right padding
            PolarDiagram2D diagram = new PolarDiagram2D();
            _diagramSize = new Size(DEFAULT_DIAGRAM_SIZE, DEFAULT_DIAGRAM_SIZE);
            diagram.SizeChanged += diagram_SizeChanged;
            diagram.StartAngle = ConvertZeroOriginToAngel(_chartViewModel.ChartDisplaySettings.ZeroOrigin);
            diagram.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);  
            _chart.Diagram = diagram;
        }

        /// <summary>
        /// Keeps _diagramSize current so that point thinning in CreateSeries follows the size at
        /// which the diagram is shown.
        /// </summary>
        void diagram_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_sizeChangedEnabled)
            {
                _diagramSize = e.NewSize;
            }
        }    

        /// <summary>
        /// The X axis of the polar diagram is the angle axis; both axis builders return without
        /// doing anything if the chart's diagram is not a PolarDiagram2D.
        /// </summary>
        private void CreateChartAxisX()
        {
            var diagram = _chart.Diagram as PolarDiagram2D;
            if (diagram == null)
            {
                return;
            }
            var axisX = new PolarAxisX2D()
            {
                Label = new AxisLabel()
                {
                    ElementTemplate = _resources["PhasorChartAxisXLabelDataTemplate"] as DataTemplate
                },
                GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible
            };

            diagram.AxisX = axisX;
        }

        private void CreateChartAxisY()
        {       
            var diagram = _chart.Diagram as PolarDiagram2D;
            if (diagram == null)
            {
                return;
            }
            // The radial axis adds no side margins, so the range set by SetMinMaxAxisYWholeRange,
            // which already includes its own headroom, is used as it is.
            var axisY = new PolarAxisY2D()
                        {
                            Label = new AxisLabel()
                                    {
                                       ElementTemplate = _resources["PhasorChartAxisYLabelDataTemplate"] as DataTemplate
                                    },
                            WholeRange = new Range()
                            {
                                SideMarginsValue = 0
                            },
                            GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible
                        };
            diagram.AxisY = axisY;
        }

        /// <summary>
        /// Returns the minimum and maximum of the source's MaxPoints values as reported by
        /// SeriesData, converted to percent of Nominal when isNormalized is set, e.g. a maximum of
        /// 253 against 230 becomes 110. The result stays null when Data is not SeriesData and
        /// isNormalized is false.
        /// </summary>
        protected Tuple<float, float> CalculateYMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> result = null;
            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                result = data.GetMinMaxOfMaxPointsValues(); 
            }
            if (isNormalized)
            {
                float min = result.Item1 / data.Nominal * ONE_HUNDRED_PERCENTAGE;
                float max = result.Item2 / data.Nominal * ONE_HUNDRED_PERCENTAGE;
                result = new Tuple<float, float>(min, max);
            }
            return result;
        }

        /// <summary>
        /// Sets the radial range to 0..upper, where upper is the larger of the given max and the
        /// largest workspace maximum × 1.1. With no max given and a limit circle shown, the limit
        /// radius is used instead, taken from the circle's first point since every point shares it.
        /// Example: a data maximum of 200 gives 220; a limit of 250 makes the range 0..250, and a
        /// limit of 150 leaves it at 0..220.
        /// </summary>
        protected void SetMinMaxAxisYWholeRange(float? max = null)
        {
            if (!max.HasValue && _limitSeries != null && _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius != -1)
            {
                max = (float)_limitSeries.Points.First().Value;
            }

            // With an empty workspace yMax stays at 0 and the margin is then applied to that
            // value.
            float yMax = 0;
            foreach (var parameterDataSource in PhasorChartVM.Workspace)
            {
                // Normalization is decided per source from the display mode, the chart type and
                // the source's units, so one chart can show some sources in percent and others in
                // raw values.
                bool isNorminalizationAllowed = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode());
                var minMax = CalculateYMinMax(parameterDataSource, isNorminalizationAllowed);
                if (yMax < minMax.Item2)
                {
                    yMax = minMax.Item2;
                }
            }
            yMax = yMax * DEFAULT_AXIX_Y_MAX_MARGIN;
            // Stored before the limit is applied, so the point thinning in CreateSeries depends
            // only on the data, not on the limit radius.
            _currentYMax = yMax;
            var diagram = _chart.Diagram as PolarDiagram2D;
            if (max != null && max.Value > yMax)
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, max.Value);
            }
            else
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, yMax);
            }
        }

        #endregion

        #region Chart Data Updates

        /// <summary>
        /// BeginInvoke returns at once; the redraw runs later on the grid's dispatcher.
        /// </summary>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync));
        }

        /// <summary>
        /// Runs synchronously on the calling thread; initialization and the display mode change
        /// call it directly. The rebuild order matters: clear, count points, compute the radial
        /// range (CreateSeries reads _currentYMax), add one series per workspace source, then the
        /// limit circle. The chart is disabled during the rebuild, and any exception is logged, in
        /// which case IsDataLoading is not reset and the parent view is not notified.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            try
            {
                if (_chartViewModel == null || AssociatedObject == null)
                {
                    return;
                }
                PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
                _chart.IsEnabled = false;
                ClearChartItems();
                UpdateNumberOfPointsInChart();
                SetMinMaxAxisYWholeRange();
                foreach (var parameterDataSource in PhasorChartVM.Workspace)
                {
                    AddSeries(diagram, parameterDataSource);
                }
                // ClearChartItems took the limit circle off the diagram but _limitSeries still
                // holds it, so the existing circle is added again and a new one is built only when
                // none exists.
                if (_chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius != -1)
                {
                    if (_limitSeries == null)
                    {
                        _limitSeries = CreateLimitSeries(_chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius);
                    }
                    diagram.Series.Add(_limitSeries);
                    // Run again with the limit radius so that the range reaches the circle when it
                    // lies beyond the data maximum with headroom.
                    SetMinMaxAxisYWholeRange((float)_limitSeries.Points.First().Value);
                }

                SetChartElementsVisibilityAccordingToChartStatus();
                SetToolsMenu();
                _chart.IsEnabled = true;
                _chartViewModel.IsDataLoading = false;
                // Reached only when the rebuild finishes without an exception; the parent view
                // hears that loading ended only then.
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            // The options are passed through BeginInvoke as an argument, so the handler below
            // receives the same object later on the dispatcher thread.
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), chartOptions);
        }

        /// <summary>
        /// Applies only the changes flagged in the options, in this order: legend visibility from
        /// the settings, title text, a full redraw for a display mode change, and the domain brush
        /// for a background change. The tools menu is rebuilt each time because its labels depend
        /// on these settings.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                if (chartOptions.IsLegendBoxVisibilityChanged)
                {
                    if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible == true)
                    {
                        _chart.Legend.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        _chart.Legend.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                // The flag is compared with null, so any value it carries, false included,
                // refreshes the title.
                if (chartOptions.IsChartTitleUpdated != null)
                {
                    SetChartTitle(_chartViewModel.DisplayName);
                }
                if (chartOptions.IsChartDisplayModeChanged)
                {
                    ChartDataUpdatedEventHandlerAsync();                   
                }
                if (chartOptions.IsBackgroundColorChanged)
                {
                    PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
                    diagram.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);
                 
                }
                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
            {
                return;

            }

        }

        protected virtual void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Updates a single source without a full redraw; BeginInit/EndInit batch the diagram
        /// changes. The range is computed from the current Workspace before the series is added, so
        /// the new series is thinned with that range's maximum. Title, legend names and tools menu
        /// are refreshed afterwards, since "Split to charts" depends on how many series are mapped.
        /// </summary>
        protected void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
            ((ISupportInitialize)diagram).BeginInit();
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
            ((ISupportInitialize)diagram).EndInit();
        }   

        /// <summary>
        /// Does nothing for a source that has no series in the map.
        /// </summary>
        protected void RemoveSeries(PolarDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            if (_paramSourceToSeries.ContainsKey(parameterDataSource))
            {

                diagram.Series.Remove(_paramSourceToSeries[parameterDataSource]);
                _paramSourceToSeries.Remove(parameterDataSource);
            }
        }

        /// <summary>
        /// Empties the diagram and the map when the view model signals that a query has started.
        /// </summary>
        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }
    
    
        #endregion


        #region Behavior functionlity

        /// <summary>
        /// Removes every series from the diagram, the limit circle included, while _limitSeries
        /// keeps its reference. Each mapped source is unsubscribed before the map is cleared, so
        /// afterwards no source is tracked or listened to.
        /// </summary>
        protected virtual void ClearChartItems()
        {
            PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
            if (diagram != null)
            {
                diagram.Series.Clear();
            }
            var series = new List<MeasurementParameterDataSource>(_paramSourceToSeries.Keys);
            foreach (var measurementParameterDataSource in series)
            {

                measurementParameterDataSource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
            }
            _paramSourceToSeries.Clear();
           
        }

        /// <summary>
        /// Builds the series, maps it to the source (the indexer replaces the entry for a source
        /// that is already present), subscribes to the source's visual state changes and tags the
        /// series with the source so that the tooltip can find it. A CustomName, when set, replaces
        /// the generated legend name.
        /// </summary>
        protected void AddSeries(PolarDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            CircularSeries2D series = CreateSeries(parameterDataSource);
            _paramSourceToSeries[parameterDataSource] = series;

            parameterDataSource.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;

            series.Tag = parameterDataSource;
            if (parameterDataSource != null && !string.IsNullOrEmpty(parameterDataSource.CustomName))
            {
                series.DisplayName = parameterDataSource.CustomName;
            }
            diagram.Series.Add(series);
  
            // A source without a color takes the palette color at the new series' position, e.g.
            // the third series in the diagram gets palette entry 2. The color is written back with
            // sender Curve, which seriesDataSource_VisualStateUpdatedEvent skips, so the brush is
            // not set twice.
            if (!parameterDataSource.Color.HasValue)
            {
                var brush = _chart.Palette[_chart.Diagram.Series.Count - 1];
                series.Brush = new SolidColorBrush(brush);
                parameterDataSource.SetColor(brush, DataVisualStateUpdatedEventSender.Curve);
            }
            if (!parameterDataSource.IsVisible)
            {
                series.Visible = false;
            }
        }

        /// <summary>
        /// Draws one phasor trace. The first point is (0, 0), so the line starts at the centre;
        /// each sample then gives a point whose angle is Points[i].Y in radians, converted to
        /// degrees, and whose radius is MaxPoints[i].Y, as percent of Nominal when normalized.
        /// MaxPoints must have at least as many entries as Points. The index i is kept in the
        /// point's Tag so the tooltip can map it to a time.
        /// </summary>
        private PolarLineScatterSeries2D CreateSeries(MeasurementParameterDataSource parameterDataSource)
        {
            bool isNorminalizationAllowed = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode());
            PolarLineScatterSeries2D series = new PolarLineScatterSeries2D();
            if (parameterDataSource.Color != null)
            {
                series.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
            }
            series.DisplayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource);
            series.ArgumentScaleType = ScaleType.Numerical;
            SeriesPoint measureSeriesPoint = new SeriesPoint(0, 0);
            series.Points.Add(measureSeriesPoint);
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (isNorminalizationAllowed)
                {
                    // The nominal value goes into the legend name so that percent values can be
                    // read back as absolute ones.
                    series.DisplayName += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                _sizeChangedEnabled = false;
                float eps = PhasorChartAggregationFactor;
                float previousX = 0;
                float previousY = 0;
                // eps is a distance on screen: dividing the axis maximum by the radius in pixels
                // gives value units per pixel. For example, with _currentYMax 220 and a diagram
                // 400 pixels high (radius 200), a factor of 2 gives epsForY = 220 / 200 × 2 = 2.2.
                float height = (float)(_diagramSize.Height / 2);
                float epsForY = _currentYMax / height * eps;
                for (int i = 0; i < seriesData.Points.Count; i++)
                {
                        float y = isNorminalizationAllowed ? seriesData.MaxPoints[i].Y / seriesData.Nominal * ONE_HUNDRED_PERCENTAGE : seriesData.MaxPoints[i].Y;
                        // The tip is converted to Cartesian x/z only to measure how far it moved;
                        // the series point itself stays polar.
                        float x = (float)Math.Cos(seriesData.Points[i].Y) * y;
                        float z = (float)Math.Sin(seriesData.Points[i].Y) * y;

                       // A sample is kept only if its tip moved more than epsForY along x or along
                       // z since the last kept sample. Because previousX/previousY start at 0, a
                       // first sample within epsForY of the centre is dropped, and runs of nearly
                       // equal phasors collapse into one point.
                       if (Math.Abs(previousX - x) > epsForY || Math.Abs(previousY - z) > epsForY)
                        {
                            measureSeriesPoint = new SeriesPoint(seriesData.Points[i].Y * RAD_TO_DEGREE_CONVERTER, y);
                            measureSeriesPoint.Tag = i;
                            series.Points.Add(measureSeriesPoint);
                            previousX = x;
                            previousY = z;
                        }
                }
                _sizeChangedEnabled = true;
            }
            return series;
        }

        /// <summary>
        /// Builds a closed circle of 61 points at 0, 6, …, 360 degrees, all at the given radius;
        /// the point at 360 repeats 0 and closes the line. The circle is orange, has no markers and
        /// no legend entry, and its points carry no Tag, so the tooltip shows no time for them.
        /// </summary>
        private PolarLineScatterSeries2D CreateLimitSeries(double radius)
        {
            PolarLineScatterSeries2D limitSeries = new PolarLineScatterSeries2D();
            limitSeries.Brush = new SolidColorBrush(Colors.Orange);
            limitSeries.ShowInLegend = false;
            limitSeries.ArgumentScaleType = ScaleType.Numerical;
            limitSeries.MarkerVisible = false;
            SeriesPoint measureSeriesPoint;
            for (int i = 0; i <= 360; i = i + 6)
            {
                measureSeriesPoint = new SeriesPoint(i, radius);
                limitSeries.Points.Add(measureSeriesPoint);
            }
            return limitSeries;
        }
        #endregion

        /// <summary>
        /// Mirrors changes made to a mapped source onto its series: visibility when
        /// IsVisibilityUpdated is set, and the brush when IsColorUpdated is set and a color exists.
        /// Changes sent by the Curve sender are ignored, and so are sources that have no series
        /// here.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {

            if (args.Source == DataVisualStateUpdatedEventSender.Curve)
            {
                return;
            }

            MeasurementParameterDataSource parameterDataSource = source as MeasurementParameterDataSource;
            if (parameterDataSource == null)
            {
                return;
            }
            
            CircularSeries2D series;
            if (_paramSourceToSeries.TryGetValue(parameterDataSource, out series))
            {
                ((ISupportInitialize)_chart.Diagram).BeginInit();
                if (args.IsVisibilityUpdated)
                {
                    series.Visible = parameterDataSource.IsVisible;
                }
                if (args.IsColorUpdated)
                {
                    if (parameterDataSource.Color != null)
                    {
                        series.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
                    }
                }
                ((ISupportInitialize)_chart.Diagram).EndInit();
            }
        }

        /// <summary>
        /// Recomputes each mapped series' legend name from CreateParameterLegendName and adds the
        /// nominal suffix when the source is normalized, the same way CreateSeries builds it.
        /// </summary>
        private void UpdateChartLegend()
        {
            foreach (var entry in _paramSourceToSeries)
            {
                string displayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, entry.Key);
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, entry.Key.GetUnitsCode()))
                {
                    SeriesData seriesData = entry.Key.Data as SeriesData;
                    if (seriesData != null)
                    {
                        displayName = displayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                    }
                }
                entry.Value.DisplayName = displayName;

            }
        }
        #region Tooltip
        /// <summary>
        /// Turns off the chart's own tooltip and uses the "pointTooltip" popup and "ttContent" text
        /// block from the grid's XAML instead, shown by the mouse-move handler at the mouse
        /// position with a fade.
        /// </summary>
        private void SetChartToolTip()
        {
            _chart.ToolTipEnabled = false;
            this._chart.MouseMove += this._chart_MouseMove;

            _ttContent = (TextBlock)AssociatedObject.FindName("ttContent");
            _pointTooltip = (Popup)AssociatedObject.FindName("pointTooltip");
            _pointTooltip.Placement = PlacementMode.Mouse;
            _pointTooltip.PopupAnimation = PopupAnimation.Fade;
        }

        /// <summary>
        /// Hit-tests the mouse position; over a series point it opens the popup with "angle :
        /// value", followed by the sample's time when the point carries a sample index. Otherwise
        /// the popup is closed and the cursor set back to the arrow. Exceptions are logged and
        /// leave the popup as it was.
        /// </summary>
        private void _chart_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                System.Windows.Point point = e.GetPosition(this._chart);
                ChartHitInfo hitInfo = this._chart.CalcHitInfo(point);

                if (hitInfo != null && hitInfo.SeriesPoint != null)
                {
                    string argument = hitInfo.SeriesPoint.Argument;
                    double angleValue;
                    // Arguments that parse as numbers are degrees and are re-formatted for the
                    // configured angle mode; the mode's description is appended in every case.
                    if (double.TryParse(hitInfo.SeriesPoint.Argument.ToString(), out angleValue))
                    {
                        argument = CommonChartUtils.ConvertAngleInDegreesToStringAccordingAngeMode(angleValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode, LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat);
                    }
                    argument = argument + CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    string unit = string.Empty;
                    MeasurementParameterDataSource dataSource = hitInfo.SeriesPoint.Series.Tag as MeasurementParameterDataSource;
                    if (dataSource != null)
                    {
                        // Units: percent for a normalized source; for a network feeder parameter,
                        // volts for phases 1–10, Positive and Zero, and degrees for the angle and
                        // phase-pair values. Any other phase or parameter type gets no unit.
                        if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, dataSource.GetUnitsCode()))
                        {
                            unit = EnumHelper.Description(UnitsEnum.Percentage);
                        }
                        else
                        {
                            var param = dataSource.Parameter as NetworkFeederMeasurementParameter;
                            if (param != null)
                            {
                                switch (param.Phase)
                                {
                                    case PhaseMeasurementEnum.Phase1:
                                    case PhaseMeasurementEnum.Phase2:
                                    case PhaseMeasurementEnum.Phase3:
                                    case PhaseMeasurementEnum.Phase4:
                                    case PhaseMeasurementEnum.Phase5:
                                    case PhaseMeasurementEnum.Phase6:
                                    case PhaseMeasurementEnum.Phase7:
                                    case PhaseMeasurementEnum.Phase8:
                                    case PhaseMeasurementEnum.Phase9:
                                    case PhaseMeasurementEnum.Phase10:
                                    case PhaseMeasurementEnum.Positive:
                                    case PhaseMeasurementEnum.Zero:
                                        {
                                            unit = EnumHelper.Description(UnitsEnum.STD_VOLT);
                                            break;
                                        }
                                    case PhaseMeasurementEnum.ResidualAngle:
                                    case PhaseMeasurementEnum.AngelPhase12:
                                    case PhaseMeasurementEnum.AngelPhase22:
                                    case PhaseMeasurementEnum.AngelPhase31:
                                    case PhaseMeasurementEnum.AngelPhase23:
                                    case PhaseMeasurementEnum.AngelPhase33:
                                    case PhaseMeasurementEnum.AngelPhase13:
                                    case PhaseMeasurementEnum.Phase12:
                                    case PhaseMeasurementEnum.Phase23:
                                    case PhaseMeasurementEnum.Phase31:
                                    case PhaseMeasurementEnum.Phase12Component:
                                    case PhaseMeasurementEnum.Phase23Component:
                                    case PhaseMeasurementEnum.Phase31Component:
                                        {
                                            unit = EnumHelper.Description(UnitsEnum.STD_DEGREES);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                    // Percent values use the percentage decimal places from the localization
                    // settings, all other values use the general number setting.
                    UInt16 decimalPlaces = unit == EnumHelper.Description(UnitsEnum.Percentage) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                    string strValue = NumericFormatUtils.Format(hitInfo.SeriesPoint.Value, unit, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                    string tooltipDateTimeRepresentation = string.Empty;
                    // Only sample points carry an index in their Tag; the centre point and the
                    // limit circle have none, so they show no time.
                    if (hitInfo.SeriesPoint.Tag != null)
                    {
                        int pointIndex = (int)hitInfo.SeriesPoint.Tag;
                        // The index is mapped onto the time span between LocalStartTime and
                        // LocalEndTime, using _chartNumberOfPoints as the total number of samples.
                        tooltipDateTimeRepresentation = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, _chartNumberOfPoints, pointIndex).DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);
                    }
                    string strTooltipContent = string.Format("{0} : {1}", argument, strValue);
                    if (!string.IsNullOrEmpty(tooltipDateTimeRepresentation))
                    {
                        strTooltipContent = string.Format("{0}  {1}", strTooltipContent, tooltipDateTimeRepresentation);
                    }
                    _ttContent.Text = string.Format("\n{0}\n", strTooltipContent);
                    // The text takes the series color when the hit series is a PolarLineSeries2D.
                    PolarLineSeries2D series = hitInfo.SeriesPoint.Series as PolarLineSeries2D;
                    if (series != null)
                    {
                        _ttContent.Foreground = series.Brush;
                    }
                    // Offsets are relative to the mouse, since Placement is Mouse: 10 pixels left
                    // and 100 pixels up.
                    _pointTooltip.HorizontalOffset = -10;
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

        #endregion Tooltip

        #region Set chart Title

        /// <summary>
        /// Replaces all titles with one new Title and attaches both edit triggers to it: a context
        /// menu item and a double click, each leading to MakeTitleEditable. Because a fresh Title
        /// is built each time, handlers from earlier titles go away with those objects.
        /// </summary>
        protected void SetChartTitle(string titleName)
        {
            _chart.Titles.Clear();
            Title title = new Title();

            ContextMenu contextMenuTitle = new ContextMenu();
            MenuItem renameMenuTitle = new MenuItem();
            renameMenuTitle.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditChartTitleMenuItemTitle", "Edit chart title");
            renameMenuTitle.Click += RenameMenuTitle_Clicked;
            contextMenuTitle.Items.Add(renameMenuTitle);
            title.ContextMenu = contextMenuTitle;
            title.Content = titleName;
            title.PreviewMouseDoubleClick += title_PreviewMouseDoubleClick;
            title.HorizontalAlignment = HorizontalAlignment.Left;
            title.FontSize = 12;
            title.FontWeight = System.Windows.FontWeights.Bold;
            title.Margin = new Thickness(30, 0, 0, 0);
            _chart.Titles.Add(title);
        }

        /// <summary>
        /// Detaches the menu item and every title's double-click handler, so that a title starts
        /// editing only once, then swaps in the edit box.
        /// </summary>
        private void RenameMenuTitle_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                mi.Click -= RenameMenuTitle_Clicked;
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

        /// <summary>
        /// The double-click path mirrors the menu path: it detaches this title's double-click
        /// handler and its menu items' click handlers before editing starts.
        /// </summary>
        private void title_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Title title = sender as Title;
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
        /// Replaces the title with one whose template is a TextBox (at most 100 characters) parsed
        /// at run time from a XAML string. It applies the template to reach the box, fills it with
        /// the current name, selects all of it, focuses it and wires Enter/Escape and focus loss.
        /// Any failure along the way puts back the normal read-only title.
        /// </summary>
        private void MakeTitleEditable()
        {
            try
            {
                _chart.Titles.Clear();
                Title title = new Title();
                Stream memStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("<ControlTemplate><TextBox Name=\"renameTitleTextBox\" MinWidth=\"300\" MaxLength=\"100\" Margin=\"30,0,0,0\" FontSize=\"12\" FontWeight = \"Bold\" /></ControlTemplate>"));
                // The XAML string declares no namespaces, so the default WPF and x namespaces are
                // supplied through the ParserContext.
                ParserContext context = new ParserContext();
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                ControlTemplate template = (ControlTemplate)XamlReader.Load(memStream, context);
                template.TargetType = typeof(Title);
                title.Template = template;
                title.ApplyTemplate();
                TextBox textBox = (TextBox)title.Template.FindName("renameTitleTextBox", title);
                title.HorizontalAlignment = HorizontalAlignment.Left;
                _chart.Titles.Add(title);
                textBox.Text = _chartViewModel.DisplayName;
                textBox.SelectionStart = 0;
                textBox.SelectionLength = textBox.Text.Length;
                textBox.Focus();
                textBox.PreviewKeyDown += renameTitleTextBox_PreviewKeyDown;
                textBox.PreviewLostKeyboardFocus += renameTitleTextBox_PreviewLostKeyboardFocus;
            }
            catch
            {
                SetChartTitle(_chartViewModel.DisplayName);
            }
        }

        /// <summary>
        /// Only Escape and Enter are handled. Escape detaches the handlers and restores the old
        /// name. Enter commits the text, untrimmed, only when it is not blank; a blank Enter leaves
        /// the editor open.
        /// </summary>
        private void renameTitleTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key != Key.Escape) && (e.Key != Key.Return))
                return;

            if (e.Key == Key.Escape)
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    textBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                    textBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
                }
                SetChartTitle(_chartViewModel.DisplayName);
                return;
            }

            if (e.Key == Key.Return)
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null && !string.IsNullOrEmpty(textBox.Text.Trim()))
                {
                    textBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                    textBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
                    _chartViewModel.DisplayName = textBox.Text;
                    SetChartTitle(_chartViewModel.DisplayName);
                }
            }
        }

        /// <summary>
        /// Commits the text when it is not blank; in every case the read-only title is rebuilt with
        /// the view model's current name, so blank input reverts. After Escape or Enter these
        /// handlers are already detached, so the later focus loss does not commit again.
        /// </summary>
        private void renameTitleTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                textBox.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
                textBox.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
                _chartViewModel.DisplayName = textBox.Text;
            }
            SetChartTitle(_chartViewModel.DisplayName);
        }

        #endregion

        #region Chart Tools Panel

        /// <summary>
        /// Finds the "chartToolsMenu" in the tools panel's template, gives it a single "Tools" root
        /// item and binds its ItemsSource to ToolsPanelMenuItems on this behavior. Returns without
        /// building the menu when the panel or the menu is not found.
        /// </summary>
        protected virtual void CreateChartToolsPanel()
        {
            ContentControl toolsPanel = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (toolsPanel == null)
            {
                return;
            }
            Menu toolsMenu = (Menu)toolsPanel.Template.FindName("chartToolsMenu", toolsPanel);
            if (toolsMenu != null)
            {
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
                BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
                ToolsPanelMenuItems.Add(menuItem);

                Binding binding = new Binding("ToolsPanelMenuItems");
                toolsMenu.DataContext = this;
                toolsMenu.SetBinding(Menu.ItemsSourceProperty, binding);
                SetToolsMenu();
            }
        }

        /// <summary>
        /// Rebuilds the root's children from the current state on every call, with new commands
        /// each time: legend toggle, background color, split, export submenu, display mode toggle,
        /// per-series color submenu, zero origin submenu and limit toggle. Labels flip between
        /// show/hide and regular/normalized to match the current settings.
        /// </summary>
        protected virtual void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
            {
                return;
            }
            BaseMenuItemViewModel root = ToolsPanelMenuItems.First();
            root.Children.Clear();
            bool legendVisibilityState = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible;
            string menuItemTitle = string.Empty;
            ICommand command = null;
            if (legendVisibilityState)
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
                command = new DelegateCommand(() => { HideLegendBox(true); });
            }
            else
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLegendMenuItemTitle", "Show legend box");
                command = new DelegateCommand(() => { ShowLegendBox(true); });
            }
            BaseMenuItemViewModel item = new BaseMenuItemViewModel(menuItemTitle, command);
            root.Children.Add(item);
            item = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeBackgroundColorMenuItemTitle", "Change background color"), new DelegateCommand(ChangeBackgroundColor));
            root.Children.Add(item);
            string title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
            ICommand splitToChartsCommand = new DelegateCommand(SplitToCharts);
            BaseMenuItemViewModel splitToCharts = new BaseMenuItemViewModel(title, splitToChartsCommand);
            // Enabled only with at least two mapped series; the limit circle is not in the map, so
            // it does not count.
            splitToCharts.IsEnabled = _paramSourceToSeries != null && _paramSourceToSeries.Count > 1;
            root.Children.Add(splitToCharts);

            BaseMenuItemViewModel exportImageItem = CreateExportMenuItem();
            root.Children.Add(exportImageItem);

            string chartDisplayModeTitle = string.Empty;
            // newDisplayMode always holds the mode other than the current one, so the item toggles
            // between the two modes.
            ChartDisplayMode newDisplayMode = ChartDisplayMode.Regular;
            if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
            {
                chartDisplayModeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
                newDisplayMode = ChartDisplayMode.Regular;
            }
            else
            {
                chartDisplayModeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
                newDisplayMode = ChartDisplayMode.Normalized;
            }
            BaseMenuItemViewModel changeDisplayModeItem = new BaseMenuItemViewModel(chartDisplayModeTitle, new DelegateCommand(() => { SetChartDisplayMode(newDisplayMode); }));
            root.Children.Add(changeDisplayModeItem);
            BaseMenuItemViewModel changeDataSourceItemColorItem = CreateChangeDataSourceItemColorMenuItem();
            root.Children.Add(changeDataSourceItemColorItem);
            BaseMenuItemViewModel zeroOriginItem = CreateZeroOriginMenuItem();
            root.Children.Add(zeroOriginItem);
            bool isLimitVisible = _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius != -1;
            string menuItemLimitTitle = string.Empty;
            ICommand limitCommand = null;
            if (isLimitVisible)
            {
                menuItemLimitTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLimitSeriesItemTitle", "Hide limit series");
                limitCommand = new DelegateCommand(() => { HideLimitSeries(); });
            }
            else
            {
                menuItemLimitTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLimitSeriesMenuItemTitle", "Show limit series");
                limitCommand = new DelegateCommand(() => { ShowLimitSeries(); });
            }
            BaseMenuItemViewModel limitSeriesItem = new BaseMenuItemViewModel(menuItemLimitTitle, limitCommand);
            root.Children.Add(limitSeriesItem);
        }

        /// <summary>
        /// Groups three export actions under one "Export" item: clipboard copy, image export and
        /// Excel export.
        /// </summary>
        private BaseMenuItemViewModel CreateExportMenuItem()
        {
            BaseMenuItemViewModel exportMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export"), null);

            BaseMenuItemViewModel copyMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard"), new DelegateCommand(CopyChartToClipboard));
            exportMenuItem.Children.Add(copyMenuItem);

            BaseMenuItemViewModel exportChartToImageMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToImage", "Export chart to image"), new DelegateCommand(ExportChartToImage));
            exportMenuItem.Children.Add(exportChartToImageMenuItem);

            BaseMenuItemViewModel exportChartViewModelExcel = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"), new DelegateCommand(() => { ExportChart(ExportDataType.Excel); }));
            exportMenuItem.Children.Add(exportChartViewModelExcel);
            return exportMenuItem;
        }

        /// <summary>
        /// Renders the chart into memory with Export, rewinds the stream, loads it as a GDI+ bitmap
        /// and places it on the clipboard; passing true to SetDataObject keeps the data there after
        /// the application exits.
        /// </summary>
        private void CopyChartToClipboard()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Export(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(memoryStream);
 
                DataObject clpoardData = new DataObject();
                clpoardData.SetData(DataFormats.Bitmap, bmp, true);
                Clipboard.SetDataObject(clpoardData, true);

            }
        }

        /// <summary>
        /// Both export commands pass this behavior to the dialog controller, which uses it through
        /// the export interfaces this class implements.
        /// </summary>
        protected void ExportChartToImage()
        {
            _chartViewModel.InvestigationDialogController.ExportChartToImageCommand(this);
        }

        protected void ExportChart(ExportDataType exportDataType)
        {
            _chartViewModel.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
        }

        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            BaseMenuItemViewModel item = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color"), null);
            // One item per mapped source, labeled with the generated legend name; each command
            // captures its own source from the foreach variable.
            foreach (MeasurementParameterDataSource paramDataSource in _paramSourceToSeries.Keys)
            {
                BaseMenuItemViewModel dataSourceItem = new BaseMenuItemViewModel(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource), new DelegateCommand(() => { ChangeColor(paramDataSource); }));
                item.Children.Add(dataSourceItem);
            }
            return item;
        }

        /// <summary>
        /// A null color means the dialog was cancelled. The new color is set with sender Chart,
        /// which seriesDataSource_VisualStateUpdatedEvent does not skip, so the series brush
        /// follows when the source reports the change.
        /// </summary>
        private void ChangeColor(IDataSourceBase dataSource)
        {
            Color? newColor = _chartViewModel.InvestigationDialogController.GetColorCommand(dataSource.GetColor());
            if (newColor != null)
            {
                dataSource.SetColor(newColor, DataVisualStateUpdatedEventSender.Chart);       
            }
        }

        /// <summary>
        /// saveState true stores the choice in the display settings (user actions); false changes
        /// only what is shown (status-driven changes), so the stored preference is kept.
        /// </summary>
        protected void ShowLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = true;
            }
            _chart.Legend.Visibility = System.Windows.Visibility.Visible;
            SetToolsMenu();
        }

        protected void HideLegendBox(bool saveState)
        {
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = false;
            }
            _chart.Legend.Visibility = System.Windows.Visibility.Collapsed;
            SetToolsMenu();
        }

        /// <summary>
        /// The chosen color is applied to the diagram domain and saved in the display settings;
        /// cancelling the dialog changes nothing.
        /// </summary>
        private void ChangeBackgroundColor()
        {
            Color? newColor = _chartViewModel.InvestigationDialogController.GetColorCommand(_chartViewModel.ChartDisplaySettings.BackgroundColor);
            if (newColor != null)
            {
                PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
                diagram.DomainBrush = new SolidColorBrush((Color)newColor);  
                _chartViewModel.ChartDisplaySettings.BackgroundColor = (Color)newColor;
            }
        }

        /// <summary>
        /// Publishes a split request tagged with the parent view ID and this chart's ID on the
        /// shared event aggregator.
        /// </summary>
        protected void SplitToCharts()
        {
            SplitToChartsEventArgs splitToChartsEventArgs = new SplitToChartsEventArgs();
            splitToChartsEventArgs.InvestigationViewID = _chartViewModel.ParentViewID;
            splitToChartsEventArgs.ChartID = _chartViewModel.ID;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(splitToChartsEventArgs);
        }

        /// <summary>
        /// Saves the mode and redraws at once on this thread; the redraw also rebuilds the tools
        /// menu.
        /// </summary>
        protected void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// One submenu item per ZeroOriginEnum value; the value currently set is disabled so it
        /// cannot be chosen again.
        /// </summary>
        private BaseMenuItemViewModel CreateZeroOriginMenuItem()
        {
            BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SetZeroOrigin", "Set zero origin"), null);
            foreach (ZeroOriginEnum item in EnumHelper.GetValues<ZeroOriginEnum>())
            {
                BaseMenuItemViewModel subMenu = new BaseMenuItemViewModel(EnumHelper.Description(item), new DelegateCommand(() => { SetZeroOrigin(item); }));
                if (_chartViewModel.ChartDisplaySettings.ZeroOrigin == item)
                {
                    subMenu.IsEnabled = false;
                }
                menuItem.Children.Add(subMenu);
            }
            return menuItem;
        }

        /// <summary>
        /// Saves the setting, rotates the existing diagram without a redraw, and rebuilds the menu
        /// so that the newly current value becomes the disabled one.
        /// </summary>
        private void SetZeroOrigin(ZeroOriginEnum zeroOrigin)
        {
            _chartViewModel.ChartDisplaySettings.ZeroOrigin = zeroOrigin;
            double startAngle = ConvertZeroOriginToAngel(zeroOrigin);
            PolarDiagram2D diagram = _chart.Diagram as PolarDiagram2D;
            diagram.StartAngle = startAngle;
            SetToolsMenu();
        }

        /// <summary>
        /// Maps each origin to the polar diagram's StartAngle: North 270, East 180, South 90, West
        /// 0; any other value keeps DEFAULT_START_ANGLE.
        /// </summary>
        private double ConvertZeroOriginToAngel(ZeroOriginEnum zeroOrigin)
        {
            double startAngle = DEFAULT_START_ANGLE;
            switch (zeroOrigin)
            {
                case ZeroOriginEnum.North:
                    {
                        startAngle = 270;
                        break;
                    }
                case ZeroOriginEnum.East:
                    {
                        startAngle = 180;
                        break;
                    }
                case ZeroOriginEnum.South:
                    {
                        startAngle = 90;
                        break;
                    }
                case ZeroOriginEnum.West:
                    {
                        startAngle = 0;
                        break;
                    }
            }
            return startAngle;
        }

        protected void ShowLimitSeries()
        {
            // The dialog returns NaN when no value is given, and then nothing changes.
            float limitRadius = _chartViewModel.InvestigationDialogController.SetLimitValueCommand();
            if(!float.IsNaN(limitRadius))
            {
                _chartViewModel.ChartDisplaySettings.PhasorLimitSeriesRadius = limitRadius;
                // A new circle is built for the new radius, and SetMinMaxAxisYWholeRange takes the
                // larger of that radius and the data maximum with headroom.
                _limitSeries = CreateLimitSeries(limitRadius);
                _chart.Diagram.Series.Add(_limitSeries);
                SetMinMaxAxisYWholeRange(limitRadius);
                SetToolsMenu();
            } 
        }

        /// <summary>
        /// -1 is the setting meaning "no limit"; the circle is removed only if it is in the
        /// diagram, and the range goes back to the data alone.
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
        #region Legend

        /// <summary>
        /// Builds a horizontal legend below the diagram on the left, with a context menu offering
        /// "Hide" and "Rename legend items"; a double click also opens the rename dialog. Its
        /// starting visibility comes from the display settings.
        /// </summary>
        protected void SetChartLegend()
        {
            Legend legend = new Legend();
            legend.HorizontalPosition = DevExpress.Xpf.Charts.HorizontalPosition.Left;
            legend.VerticalPosition = DevExpress.Xpf.Charts.VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);
            legend.Orientation = Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = System.Windows.FontWeights.Bold;
            ContextMenu contextMenuItem = new ContextMenu();
            MenuItem mi = new MenuItem();
            mi.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
            mi.Click += hideLegendMenuItem_Click;
            contextMenuItem.Items.Add(mi);
            MenuItem mi1 = new MenuItem();
            mi1.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RenameLegendItemsMenuItemTitle", "Rename legend items");
            mi1.Click += renameLegendItemsMenuItem_Click;
            contextMenuItem.Items.Add(mi1);
            legend.ContextMenu = contextMenuItem;
            _chart.Legend = legend;
            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
            _chart.Legend.PreviewMouseDoubleClick += Legend_PreviewMouseDoubleClick;
        }

        private void Legend_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            renameLegendItemsMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Collects the display name of every diagram series, the limit circle included when it is
        /// shown, and opens the modal rename dialog. On save, the returned item i is applied to
        /// Series[i] only when the series still has the item's old name and a new name was given.
        /// LegendItems therefore needs at least as many entries as there are series. Exceptions are
        /// logged.
        /// </summary>
        protected void renameLegendItemsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var legendSeriesName = new List<string>();
                var renamedLegendSeries = new List<Tuple<string, string>>();
                PolarDiagram2D polarLineDiagram2D = _chart.Diagram as PolarDiagram2D;
                if (polarLineDiagram2D != null)
                {
                    foreach (var series in polarLineDiagram2D.Series)
                    {
                        legendSeriesName.Add(series.DisplayName);
                    }
                }
                var RenameLegendItems = new RenameLegendItemsView();
                var viewModel = new RenameLegendItemsViewModel(legendSeriesName, renamedLegendSeries);
                RenameLegendItems.DataContext = viewModel;
                RenameLegendItems.ShowDialog();
                if (viewModel.SaveChanges != null && (bool)viewModel.SaveChanges && viewModel.LegendItems != null && viewModel.LegendItems.Count > 0)
                {
                    var legendItems = viewModel.LegendItems;
                    for (int i = 0; i < polarLineDiagram2D.Series.Count; i++)
                    {
                        var series = polarLineDiagram2D.Series[i];
                        if (series.DisplayName.Equals(legendItems[i].OldLegendName) && !string.IsNullOrEmpty(legendItems[i].NewLegendName))
                        {
                            // For measurement parameter charts, the new name is also stored as
                            // CustomName on every selected parameter, across all components, whose
                            // current name matches: its CustomName, or its generated name when it
                            // has none. AddSeries prefers CustomName, so the rename survives later
                            // redraws.
                            if (ChartDataSource is MeasurementParametersChartDataSource)
                            {
                                var componentSource = ChartDataSource as MeasurementParametersChartDataSource;
                                if (componentSource != null)
                                {
                                    ComponentsWithSelectedParametersContainer components = componentSource.GetComponentsWithSelectedParametersContainer();
                                    foreach (Guid id in components.GetAllComponents())
                                    {
                                        HashSet<MeasurementParameterDataSource> selectedParameters;
                                        components.TryGetComponentSelectedParameters(id, out selectedParameters);
                                        foreach (var parameter in selectedParameters)
                                        {
                                            string defaultDisplayName = FENROBEX.CommonUI.Utils.CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameter);
                                            if (string.IsNullOrEmpty(parameter.CustomName))
                                            {
                                                if (series.DisplayName.Equals(defaultDisplayName))
                                                {
                                                    parameter.CustomName = legendItems[i].NewLegendName;
                                                }
                                            }
                                            else
                                            {
                                                if (series.DisplayName.Equals(parameter.CustomName))
                                                {
                                                    parameter.CustomName = legendItems[i].NewLegendName;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            series.DisplayName = legendItems[i].NewLegendName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void hideLegendMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HideLegendBox(true);
            SetToolsMenu();
        }
        #endregion

        #region Common Functions For Child Invesigation Types
      
        /// <summary>
        /// Hook for derived behaviors, called during initialization after the axes and before the
        /// tools panel.
        /// </summary>
        protected virtual void SetAdditionalStructures()
        {
             
        }

        /// <summary>
        /// A failed load hides the legend without saving; otherwise a legend that the settings want
        /// visible but that is collapsed is shown again, also without saving, so the stored
        /// preference is never changed here.
        /// </summary>
        protected virtual void SetChartElementsVisibilityAccordingToChartStatus()
        {
            if (_chartViewModel.Status == ChartDataStatus.Fail)
            {
                HideLegendBox(saveState: false);
            }
            else
            {
                if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible == true)
                {
                    if (_chart.Legend.Visibility == Visibility.Collapsed)
                    {
                        ShowLegendBox(saveState: false);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Takes the sample count of the first workspace source as the chart's point count; it is 0
        /// for a null or empty workspace, or when that source's Data is not SeriesData.
        /// </summary>
        protected void UpdateNumberOfPointsInChart()
        {
            if (PhasorChartVM.Workspace == null || PhasorChartVM.Workspace.Count == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }
            var param0SeriesData = PhasorChartVM.Workspace[0].Data as SeriesData;

            if (param0SeriesData != null)
            {
                _chartNumberOfPoints = param0SeriesData.Points.Count;
                return;
            }
            _chartNumberOfPoints = 0;
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread cannot make the
            // invocation see null between the check and the call.
            PropertyChangedEventHandler propChanges = PropertyChanged;
            if (propChanges != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                propChanges(this, e);
            }
        }
        #endregion

        #region Chart export methods

        /// <summary>
        /// Temporarily resizes the parent grid to the export size from the settings, forces a
        /// layout pass, exports to the file, and restores the old size in finally. A Width or
        /// Height of NaN, meaning auto size, is restored as NaN. Any failure is swallowed; without
        /// a parent Grid the chart is exported at its current size.
        /// </summary>
        public void SaveAs(string filePath)
        {
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double oldGridWidth = width;
            double oldGridHeight = height;

            Grid grid = null;
            try
            {
                grid = VisualTreeHelper.GetParent(_chart) as Grid;
                if (grid != null)
                {
                    oldGridWidth = grid.Width;
                    oldGridHeight = grid.Height;
                    grid.Width = width;
                    grid.Height = height;
                    grid.UpdateLayout();
                }

                _chart.ExportToImage(filePath);
                return;
            }
            catch
            {
                return;
            }
            finally
            {
                if (grid != null)
                {
                    grid.Width = oldGridWidth;
                    grid.Height = oldGridHeight;
                    grid.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Same resizing and restoring as SaveAs, but the image is written to the given stream;
        /// CopyChartToClipboard reads its output back from there.
        /// </summary>
        public void Export(Stream stream)
        {
            int width = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int height = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double oldGridWidth = width;
            double oldGridHeight = height;

            Grid grid = null;
            try
            {
                grid = VisualTreeHelper.GetParent(_chart) as Grid;
                if (grid != null)
                {
                    oldGridWidth = grid.Width;
                    oldGridHeight = grid.Height;
                    grid.Width = width;
                    grid.Height = height;
                    grid.UpdateLayout();
                }

                _chart.ExportToImage(stream);
                return;
            }
            catch
            {
                return;
            }
            finally
            {
                if (grid != null)
                {
                    grid.Width = oldGridWidth;
                    grid.Height = oldGridHeight;
                    grid.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Save dialog filter made of description|pattern pairs, one pair per supported image
        /// format.
        /// </summary>
        public string GetSupportedFileTypesFilter()
        {
            return "JPEG Image (.jpeg)|*.jpeg|Png Image (.png)|*.png|Bitmap Image (.bmp)|*.bmp|Gif Image (.gif)|*.gif|Tiff Image (.tiff)|*.tiff|Wmf Image (.wmf)|*.wmf";
        }

        /// <summary>
        /// A null or non-positive width or height falls back to the settings. A hidden chart is
        /// made visible for the render and hidden again in finally, and the parent grid is resized
        /// and restored as in SaveAs. The chart is rendered into a PNG on the stream; any failure
        /// is swallowed.
        /// </summary>
        private void RenderChartToImage(Stream stream, int? width = null, int? height = null)
        {
            int chartExportImageWidth = width == null || width.Value <= 0 ? FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx : width.Value;
            int chartExportImageHeight = height == null || height.Value <= 0 ? FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx : height.Value;

            double oldGridWidth = chartExportImageWidth;
            double oldGridHeight = chartExportImageHeight;

            Grid grid = null;
            bool resetIsVisible = false;
            try
            {
                if (!_chartViewModel.IsVisible)
                {
                    _chartViewModel.IsVisible = true;
                    resetIsVisible = true;
                }
                grid = VisualTreeHelper.GetParent(_chart) as Grid;
                if (grid != null)
                {
                    oldGridWidth = grid.Width;
                    oldGridHeight = grid.Height;
                    grid.Width = chartExportImageWidth;
                    grid.Height = chartExportImageHeight;
                    grid.UpdateLayout();
                }

                // The bitmap size is scaled by DEFAULT_DPI_RATIO, and the height is then reduced
                // by EXPORT_GRID_HEIGHT_MARGIN; for example, a ratio of 1.25 turns an 800-pixel
                // width into 1000.
                chartExportImageWidth = (int)(chartExportImageWidth * DEFAULT_DPI_RATIO);
                chartExportImageHeight = (int)(chartExportImageHeight * DEFAULT_DPI_RATIO) - EXPORT_GRID_HEIGHT_MARGIN;

                RenderTargetBitmap bmpCopied = new RenderTargetBitmap(chartExportImageWidth, chartExportImageHeight, DEFAULT_DPI, DEFAULT_DPI, PixelFormats.Pbgra32);
                bmpCopied.Render(_chart);

                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();

                pngEncoder.Frames.Add(BitmapFrame.Create(bmpCopied));

                pngEncoder.Save(stream);

                return;
            }
            catch
            {
                return;
            }
            finally
            {
                if (resetIsVisible)
                {
                    _chartViewModel.IsVisible = false;
                }
                if (grid != null)
                {
                    grid.Width = oldGridWidth;
                    grid.Height = oldGridHeight;
                    grid.UpdateLayout();
                }
            }
        }

        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            // Invoke blocks until the render is done; Background priority lets higher-priority
            // dispatcher work, such as pending layout, run first.
            _dispatcher.Invoke(new Action<Stream, int?, int?>(RenderChartToImage), DispatcherPriority.Background, stream, width, height);
        }

        /// <summary>
        /// Export properties read straight from the view model; they are valid only after
        /// initialization has set _chartViewModel.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get
            {
                return _chartViewModel.ChartDisplaySettings.DisplayMode;
            }
        }

        public ChartDataSourceBase ChartDataSource
        {
            get
            {
                return _chartViewModel.ChartDataSource;
            }
        }

        public string ChartDisplayName
        {
            get
            {
                return _chartViewModel.DisplayName;
            }
        }

        /// <summary>
        /// Returns the configured angle mode for an Angle request and null for anything else; the
        /// method has no await, so the returned task is already complete.
        /// </summary>
        public async System.Threading.Tasks.Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            if (additionalDataType == ExportAdditionalDataType.Angle)
            {
                return FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
            }
            return null;
        }

        #endregion


    }
}
