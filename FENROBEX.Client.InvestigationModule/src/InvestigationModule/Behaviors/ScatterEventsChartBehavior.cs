/*
 * Fills a DevExpress 2D scatter diagram with power-quality events and overlays a tolerance-area
 * layer chosen by the chart type setting. Each point plots an event's duration in ticks against
 * its deviation in percent, with one point series per feeder of a component, or one per component
 * when it has no feeders. A full rebuild (ChartDataUpdatedEventHandlerAsync) or an add/remove from
 * the view model clears the diagram and calls AddSeries, which builds the series, sets both axis
 * ranges from their min/max and then draws the area layer. _componentSeriesToSeriesDataSource maps
 * each events container to its drawn series, and its entries are subscribed to
 * VisualStateUpdatedEvent so that color and visibility changes reach the right series. Events
 * close in both duration and deviation share one point, whose Tag lists all of them for the
 * crosshair text and for double-click navigation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Data;

using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;

using System.Linq;
using FENROBEX.CommonUI.Utils;
using System.Windows.Media;
using TelroLor;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels;
using System.Windows.Input;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.CustomControls;
using System.Text;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Windows.Media.Effects;
using FENROBEX.CommonUI.Data.Investigation;
using Point = System.Windows.Point;


namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ScatterEventsChartBehavior : ChartBehaviorBase
    {
        #region Constants

        /// <summary>
        /// IsSameEvent multiplies this directly by the event's own duration, so 0.01 allows a 1%
        /// difference: an event of 1,000,000 ticks merges with a key up to 10,000 ticks away.
        /// AddSeries also uses it as the X axis side margin.
        /// </summary>
        private const double DURATION_TOLERANCE_PERCENTAGE = 0.01;   // value representes percentage
        /// <summary>
        /// IsSameEvent multiplies this by the event's own deviation, so an event at 50 merges with
        /// a key between 49.5 and 50.5.
        /// </summary>
        private const double DEVIATION_TOLERANCE_PERCENTAGE = 0.01;  // value representes percentage

        #endregion

        #region Fields

        /// <summary>
        /// X range that AddSeries sets on the axis, kept so that the custom labels built in
        /// ChartDataUpdatedEventHandlerAsync and ResetZoom span the same range as the axis.
        /// </summary>
        protected double _currentMinX;
        protected double _currentMaxX;

        /// <summary>
        /// Null until the first CreatePointSeries call, which replaces it on every build. A
        /// container is subscribed to seriesDataSource_VisualStateUpdatedEvent for as long as it is
        /// a key here, and each path that drops keys unsubscribes them first. The color submenu
        /// also lists these keys.
        /// </summary>
        protected Dictionary<EventsSeriesDataSource, XYSeries2D> _componentSeriesToSeriesDataSource = null;

        /// <summary>
        /// Translated once per behavior instance and used as the prefix of channel parameter
        /// titles.
        /// </summary>
        private readonly string CHANNEL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");

        #endregion

        #region Properties

        /// <summary>
        /// Null when the base view model is of another type, which is why UnSubscribeFromEvents
        /// checks it.
        /// </summary>
        protected ScatterEventsChartViewModel ScatterEventsChartVM
        {
            get
            {
                return _chartViewModel as ScatterEventsChartViewModel;
            }
        }

        #endregion

        #region Constructor
        public ScatterEventsChartBehavior() : base()
        {
        }
        #endregion

        #region Chart Events

        /// <summary>
        /// Rebuilds the series after the view model adds or removes event containers. Add clears
        /// the diagram and rebuilds from the data source. Remove drops the listed containers from
        /// the map and then rebuilds. The BeginInit/EndInit pair makes the diagram apply all
        /// changes in one update.
        /// </summary>
        protected virtual void ChartAddRemoveScatterEventHandler(AddRemoveScatterEventsArgs addRemoveScatterEventsArgs)
        {
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

            diagram.BeginInit();

            // Don't remove series, because name's will be lost.
            if (addRemoveScatterEventsArgs.Action == FENROBEX.Client.Investigation.Enums.AddRemoveParameterActionType.Add)
            {
                // AddSeries only appends, and CreatePointSeries recreates every series from the
                // data source, so without this clear each existing series would be drawn twice.
                diagram.Series.Clear();
                AddSeries(diagram);
            }
            else
            {
                RemoveSeries(diagram, addRemoveScatterEventsArgs.EventsSeriesDataSource);
            }

            SetChartTitle(_chartViewModel.DisplayName);

            // The color submenu is built from the map keys, so the menu has to be rebuilt after
            // the series are.
            SetToolsMenu();

            diagram.EndInit();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The automatic range of an axis is the one AddSeries set from the events' durations and depths.
        /// </summary>
        public override AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true)
        {
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            Range range = isAxisY ? diagram.AxisY.WholeRange : diagram.AxisX.WholeRange;
            // WholeRange holds what AddSeries set, so the returned range is the range from the
            // event data; unitsCode plays no part in the result.
            float minRange = Convert.ToSingle(range.MinValue);
            float maxRange = Convert.ToSingle(range.MaxValue);
            // The step comes from CommonChartUtils.CalculateStep over the same min and max that
            // are returned, and the settings are flagged as automatic.
            var step = CommonChartUtils.CalculateStep(minRange, maxRange, 8);
            return new AxisSettings() { Min = minRange, Max = maxRange, Step = step, IsAutoSettings = true };
        }

        protected override void SubscibeToEvents()
        {
            // The base subscriptions come first; the add/remove event is then routed to
            // ChartAddRemoveScatterEventHandler.
            base.SubscibeToEvents();

            ScatterEventsChartVM.ChartAddRemoveEventsSeriesEvent += ChartAddRemoveScatterEventHandler;
        }

        protected override void UnSubscribeFromEvents()
        {
            base.UnSubscribeFromEvents();
            // The cast property returns null when the view model is not a
            // ScatterEventsChartViewModel, so there is nothing to detach in that case.
            if (ScatterEventsChartVM != null)
            {
                ScatterEventsChartVM.ChartAddRemoveEventsSeriesEvent -= ChartAddRemoveScatterEventHandler;
            }
        }

        protected override void SetAdditionalStructures()
        {
            // Tooltips show for whole series only, not for single points, and appear with zero
            // delay; the per-point text is written into the crosshair by
            // chart_CustomDrawCrosshair.
            _chart.ToolTipOptions = new ToolTipOptions();
            _chart.ToolTipOptions.ShowForPoints = false;
            _chart.ToolTipOptions.ShowForSeries = true;

            _chart.ToolTipController = new ChartToolTipController();
            _chart.ToolTipController.InitialDelay = TimeSpan.FromTicks(0L);
        }


        /// <summary>
        /// Full rebuild of the chart. It clears the old series and their subscriptions, builds new
        /// series, which also stores _currentMinX and _currentMaxX, refreshes the visibility state
        /// and the menu, and replaces the X axis labels. It then clears the loading flag and tells
        /// the parent view that loading has finished. The chart stays disabled between the first
        /// and last steps.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // With no view model or no attached control, nothing is rebuilt and the loading flag
            // is left as it is.
            if (_chartViewModel == null || AssociatedObject == null)
            {
                return;
            }

            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

            _chart.IsEnabled = false;

            ClearChartItems();

            UpdateNumberOfPointsInChart();

            AddSeries(diagram);

            SetChartElementsVisibilityAccordingToChartStatus();

            SetToolsMenu();

            // Must follow AddSeries, which sets the X range these labels cover.
            List<CustomAxisLabel> labels = CalculateAxisLabels(_currentMinX, _currentMaxX);
            diagram.BeginInit();

            diagram.AxisX.CustomLabels.Clear();
            diagram.AxisX.CustomLabels.AddRange(labels);

            diagram.EndInit();

            _chart.IsEnabled = true;

            _chartViewModel.IsDataLoading = false;

            _chartViewModel.NotifyParentViewLoadingDataFinished();
        }

        /// <summary>
        /// Double-clicking a point publishes an EventsActionButtonEvent through the view model's
        /// event aggregator for the first event merged into that point, tagged with the parent
        /// investigation view ID and the ScatterEvents chart type. Clicks that miss a point, or
        /// points whose Tag is not an event list, do nothing.
        /// </summary>
        protected override void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point hitPoint = e.GetPosition(_chart);
            ChartHitInfo info = _chart.CalcHitInfo(hitPoint);
            if (info != null && info.SeriesPoint != null)
            {
                // GetPointsToEventsDSList stores the merged events as a List<EventDataSource> in
                // each point's Tag.
                List<EventDataSource> eventDS = info.SeriesPoint.Tag as List<EventDataSource>;

                if (eventDS != null)
                {
                    var ed = eventDS.FirstOrDefault();

                    if (ed != null)
                    {
                        Infrastructers.Events.InvestigationEvents.EventsActionButtonEventArgs args = new Infrastructers.Events.InvestigationEvents.EventsActionButtonEventArgs();
                        args.InvestigationViewID = ScatterEventsChartVM.ChartDataSource.ParentViewDataSource.ID;
                        args.EventDataSource = ed;
                        args.ChartType = ChartDisplayType.ScatterEvents;

                        ScatterEventsChartVM.EventAggregator.GetEvent<Infrastructers.Events.InvestigationEvents.EventsActionButtonEvent>().Publish(args);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the current legend texts and shows them in a modal rename dialog. For each
        /// legend item whose text matches a returned old name that has a non-empty new name, it
        /// renames the first PointSeries2D with that DisplayName. It also stores the new name as
        /// CustomName on ChartDataSource, which both series builders read on later rebuilds.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        protected override void renameLegendItemsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> newLegendItemsName = new List<string>();
                List<Tuple<string, string>> defaultLegendItemsNames = new List<Tuple<string, string>>();
                List<string> containerNames = new List<string>();

                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                if (_chart != null && _chart.Legends != null && _chart.Legends.Count > 0)
                {
                    foreach (var legend in _chart.Legends)
                    {
                        foreach (var legendItem in legend.Items)
                        {
                            newLegendItemsName.Add(legendItem.Text);
                        }
                    }
                }

                RenameLegendItemsView view = new RenameLegendItemsView();
                RenameLegendItemsViewModel viewModel = new RenameLegendItemsViewModel(newLegendItemsName, defaultLegendItemsNames, null);
                view.DataContext = viewModel;
                view.ShowDialog();

                // SaveChanges is a nullable bool; only an explicit true with at least one returned
                // item applies any names.
                if (viewModel.SaveChanges != null
                    && (bool)viewModel.SaveChanges
                    && viewModel.LegendItems != null
                    && viewModel.LegendItems.Count > 0)
                {
                    List<LegendItemDisplayName> displayNames = viewModel.LegendItems;

                    if (_chart != null && _chart.Legends != null && _chart.Legends.Count > 0)
                    {
                        foreach (var legend in _chart.Legends)
                        {
                            for (int i = 0; i < legend.Items.Count; i++)
                            {
                                var item = legend.Items[i];

                                // Matches by the legend text as it was before the dialog; when
                                // several entries share an old name, the first one wins.
                                var legendDisplayName = displayNames.FirstOrDefault(x => x.OldLegendName.Equals(item.Text));

                                if (legendDisplayName != null && !String.IsNullOrEmpty(legendDisplayName.NewLegendName))
                                {
                                    if (diagram != null && diagram.Series != null)
                                    {
                                        Series series = diagram.Series.FirstOrDefault(x =>
                                        {
                                            return x.DisplayName.Equals(legendDisplayName.OldLegendName) && x is PointSeries2D;
                                        });

                                        if (series != null)
                                        {
                                            var scatterEventsChartDataSource = ChartDataSource as ScatterEventsChartDataSource;
                                            if (scatterEventsChartDataSource != null)
                                            {
                                                scatterEventsChartDataSource.CustomName = legendDisplayName.NewLegendName;
                                            }

                                            series.DisplayName = legendDisplayName.NewLegendName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the point series, appends them to the diagram and combines their per-series
        /// ranges through ScatterEventsChartUtils according to the chart settings. It then
        /// configures both axes: X as numeric duration with custom labels added later, logarithmic
        /// except for SEMI_F47_0706, and Y as a percentage. Last, it draws the area layer over the
        /// combined range.
        /// </summary>
        private void AddSeries(XYDiagram2D diagram)
        {
            List<SeriesDataMinMax> pointSeries = CreatePointSeries();

            
            for (int i = 0; i < pointSeries.Count; i++)
            {
                SeriesDataMinMax seriesData = pointSeries[i];
                diagram.Series.Add(seriesData.Series);
            }
            // Series without points add null XminMax and YminMax entries, because their builders
            // only set the tuples when points exist.
            var minMaxXValues = ScatterEventsChartUtils.GetAxisXMinMaxByType(ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings, 
                pointSeries.Select(x => x.XminMax).ToList());

            // Stored for CalculateAxisLabels, which ChartDataUpdatedEventHandlerAsync and
            // ResetZoom call after this method.
            _currentMinX = minMaxXValues.Item1;
            _currentMaxX = minMaxXValues.Item2;

            diagram.AxisX.Label = new AxisLabel();
            diagram.AxisX.Label.TextPattern = "{V}";
            diagram.AxisX.WholeRange.SetMinMaxValues(minMaxXValues.Item1, minMaxXValues.Item2);
            // The same 0.01 margin is applied to the whole range and the visual range, so the
            // visible area starts with the same padding as the full axis.
            diagram.AxisX.WholeRange.SideMarginsValue = DURATION_TOLERANCE_PERCENTAGE;
            diagram.AxisX.VisualRange.SideMarginsValue = DURATION_TOLERANCE_PERCENTAGE;

            // SEMI_F47_0706 keeps a linear X axis; every other type gets a logarithmic one.
            // AddAreaLayerToChart sets the same rule again on ActualAxisX.
            if (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType != ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                diagram.AxisX.Logarithmic = true;
            }
            var minMaxYValues = ScatterEventsChartUtils.GetAxisYMinMaxByType(ScatterEventsChartVM.
                ScatterEventsChartDataSource.ScatterEventsChartSettings, pointSeries.Select(x => x.YminMax).ToList());

            diagram.AxisY.Label = new AxisLabel();
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisY.WholeRange.SetMinMaxValues(minMaxYValues.Item1, minMaxYValues.Item2);
            // Automatic side margins are turned off so the Y axis stays exactly at the computed
            // min and max.
            diagram.AxisY.WholeRange.AutoSideMargins = false;

            // The area layer receives the combined axis ranges, not the range of any single
            // series, so it is drawn across the full plot.
            SeriesDataMinMax data = new SeriesDataMinMax()
            {
                XminMax = minMaxXValues,
                YminMax = minMaxYValues
            };

            AddAreaLayerToChart(diagram, data);
        }

        /// <summary>
        /// Unsubscribes and removes each listed container that is in the map, then clears and
        /// rebuilds. CreatePointSeries replaces the map with one built from GetEventsSeriesValues,
        /// so the series that come back are whatever the data source now returns.
        /// </summary>
        private void RemoveSeries(XYDiagram2D diagram, IEnumerable<EventsSeriesDataSource> eventsSeriesDS)
        {
            foreach (EventsSeriesDataSource eventsSeriesDataSource in eventsSeriesDS)
            {
                if (_componentSeriesToSeriesDataSource.ContainsKey(eventsSeriesDataSource))
                {
                    _componentSeriesToSeriesDataSource.Remove(eventsSeriesDataSource);
                    eventsSeriesDataSource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
                }
            }

            // Because of the name clashes, after removing the series only way to retain the names is to remove them all and then re-create the series
            diagram.Series.Clear();

            AddSeries(diagram);
        }
        private void AddAreaLayerToChart(XYDiagram2D diagram, SeriesDataMinMax seriesData)
        {
            // Logarithmic is set first, and only the SEMI_F47_0706 case turns it off. Chart types
            // and custom area types with no case below add no area layer.
            diagram.ActualAxisX.Logarithmic = true;

            switch (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    ScatterAreaUtils.AddCBEMAreaLayerToChart(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    ScatterAreaUtils.AddITICAreaLayerToChart(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_LVD:
                    ScatterAreaUtils.AddAS61000AreaLayerToChartUnder1KV(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_MVD_1KV:
                case ScatterEventChartTypeEnum.AS61000_MVD_6_6KV:
                case ScatterEventChartTypeEnum.AS61000_MVD_11KV:
                    ScatterAreaUtils.AddAS61000AreaLayerToChart1To22KV(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_MVD_66KV:
                    ScatterAreaUtils.AddAS61000AreaLayerToChart66KV(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.IEEE_P1668:
                    // The IEEE layer also receives the whole scatter data source, not only the
                    // axis ranges.
                    ScatterAreaUtils.AddIEEE1668AreaLayerToChart(diagram, seriesData, ScatterEventsChartVM.ScatterEventsChartDataSource);
                    break;
                case ScatterEventChartTypeEnum.NRS048:
                    // The NRS048 layer is given a five-minute span; the custom NRS048 option below
                    // passes the same value.
                    ScatterAreaUtils.AddNRSAreaLayerToChart(diagram, seriesData, PQZTimeSpan.FromMinutes(5));
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    diagram.ActualAxisX.Logarithmic = false;
                    ScatterAreaUtils.AddSEMI_F47_0706AreaLayerToChart(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.CustomOption:
                    // The custom option requires CustomScatterEventAreaType to hold a value, since
                    // reading Value on an empty nullable throws InvalidOperationException.
                    switch (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEMA:
                            ScatterAreaUtils.AddCBEMAreaLayerToChart(diagram, seriesData);
                            break;
                        case ChartAreaLayerType.NRS048:
                            ScatterAreaUtils.AddNRSAreaLayerToChart(diagram, seriesData, PQZTimeSpan.FromMinutes(5));
                            break;
                        case ChartAreaLayerType.ITIC:
                            ScatterAreaUtils.AddITICAreaLayerToChart(diagram, seriesData);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Drops the previous subscriptions, creates a fresh map and builds series for each events
        /// container. A component that has feeder groupings gets one series per feeder, and
        /// otherwise it gets a single series. Both builders fill the new map.
        /// </summary>
        private List<SeriesDataMinMax> CreatePointSeries()
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();

            if (_componentSeriesToSeriesDataSource != null)
            {
                foreach (EventsSeriesDataSource oldSeriesDataSource in _componentSeriesToSeriesDataSource.Keys)
                {
                    // Unsubscribing before the map is replaced means containers from the previous
                    // build stop raising into this behavior once they leave the map.
                    oldSeriesDataSource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
                }
            }

            _componentSeriesToSeriesDataSource = new Dictionary<EventsSeriesDataSource, XYSeries2D>();

            IEnumerable<EventsSeriesDataSource> eventsSeriesValues = ScatterEventsChartVM.ScatterEventsChartDataSource.GetEventsSeriesValues();

            // The color index is passed by ref through both builders, so palette colors continue
            // across components: with two components of three feeders each, the indexes run from 0
            // to 5.
            int i = 0;
            foreach (EventsSeriesDataSource eventsSeries in eventsSeriesValues)
            {
                Dictionary<uint, IEnumerable<EventDataSource>> feederToEvetsDic = ScatterEventsChartVM.ScatterEventsChartDataSource.GetFeederToEvetsByComponent(eventsSeries.ComponentID);

                if (feederToEvetsDic.Count > 0)
                {
                    List<SeriesDataMinMax> pointSeries = CreatePointsByFeeder(eventsSeries, feederToEvetsDic, ref i);

                    result.AddRange(pointSeries);
                }
                else
                {
                    List<SeriesDataMinMax> pointSeries = CreatePointsByComponent(eventsSeries, ref i);

                    result.AddRange(pointSeries);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one point series per feeder of a component. It applies aggregation, masking and
        /// SEMI filtering to each feeder's events, merges close events into single points and
        /// records the min/max of each axis. Only feeders for which the data source has an events
        /// container are returned, mapped and colored.
        /// </summary>
        private List<SeriesDataMinMax> CreatePointsByFeeder(EventsSeriesDataSource eventsSeries, Dictionary<uint, IEnumerable<EventDataSource>> eventsByFeeders, ref int colorIndex)
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();
            eventsSeries.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
            // The component-level container is subscribed exactly once here but is not put in the
            // map. When its visibility changes, seriesDataSource_VisualStateUpdatedEvent takes its
            // else branch and passes the new visibility to every mapped feeder container of the
            // same component and server.
            eventsSeries.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;

            var compSystem = ScatterEventsChartVM.GetComponentSystemElectricalMap(eventsSeries.ServerURL, eventsSeries.ComponentID);

            // Every feeder key in eventsByFeeders must be present in this map, because the indexer
            // used for the series name throws KeyNotFoundException for a missing key.
            Dictionary<uint, string> feederPQZIDToName = EventsChartUtils.GetFeedersWithNames(eventsSeries, compSystem);

            foreach (var pair in eventsByFeeders)
            {
                SeriesDataMinMax seriesData = new SeriesDataMinMax();

                List<long> xValues = new List<long>();
                List<float> yValues = new List<float>();

                IEnumerable<EventDataSource> list = pair.Value;

                // Aggregation runs before the mask and SEMI filters, using a window of
                // EventAggregatedDuration seconds.
                if (_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
                {
                    list = InvestigationUtils.AggregatePQEvents(list, PQZTimeSpan.FromSeconds(_chartViewModel.ChartDisplaySettings.EventAggregatedDuration));
                }

                XYSeries2D series = new PointSeries2D();
                series.DisplayName = _chartViewModel.InvestigationService.GetComponentName(eventsSeries.ServerURL, eventsSeries.ComponentID) + " " + feederPQZIDToName[pair.Key];

                var scatterEventsChartDataSource = ChartDataSource as ScatterEventsChartDataSource;
                if (scatterEventsChartDataSource != null && !String.IsNullOrEmpty(scatterEventsChartDataSource.CustomName))
                {
                    series.DisplayName = scatterEventsChartDataSource.CustomName;
                }

                series.CrosshairLabelPattern = "";
                series.ArgumentScaleType = ScaleType.Numerical;
                if (ScatterEventsChartVM.ChartDisplaySettings.HideMaskedEvents)
                {
                    // This filter also drops entries whose event is not a PQEvent, and ToList
                    // evaluates it at once.
                    list = list.Where(eDS => eDS.Event is PQEvent && !eDS.Event.IsMask).ToList();
                }

                if (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.SEMI_F47_0706)
                {
                    // SEMI_F47_0706 charts keep only events lasting up to one second. This filter
                    // is lazy and runs while the points are read below.
                    list = list.Where(eDS => eDS.Event is PQEvent && (eDS.Event as PQEvent).Duration.TotalSeconds <= 1.0);
                }

                // Retrieving points and tooltip texts
                foreach (var pointAndEventDS in GetPointsToEventsDSList(list))
                {
                    // X is the duration in ticks and Y the deviation, both taken from the key of
                    // the merged group, that is, from its first event.
                    SeriesPoint point = new SeriesPoint(pointAndEventDS.Key.Item1, pointAndEventDS.Key.Item2);

                    point.Tag = pointAndEventDS.Value;

                    series.Points.Add(point);

                    xValues.Add(pointAndEventDS.Key.Item1);
                    yValues.Add(pointAndEventDS.Key.Item2);
                }

                // These sentinels never reach the result; with no points, XminMax and YminMax stay
                // unset.
                long minDurationTicks = long.MaxValue;
                long maxDurationTicks = long.MinValue;

                float minDeviation = float.MaxValue;
                float maxDeviation = float.MinValue;

                // Getting min max duration ticks minDuration and maxDuration
                if (series.Points.Count > 0)
                {
                    minDurationTicks = xValues.Min();
                    maxDurationTicks = xValues.Max();

                    minDeviation = yValues.Min();
                    maxDeviation = yValues.Max();

                    seriesData.XminMax = new Tuple<long, long>(minDurationTicks, maxDurationTicks);
                    seriesData.YminMax = new Tuple<float, float>(minDeviation, maxDeviation);
                }

                // Adding color to series
                var seriesColor = _chart.Palette[colorIndex % 10];

                EventsSeriesDataSource color = null;
                // The out variable is the feeder's events container, despite its name. A feeder
                // without one has its series built but discarded.
                if (ScatterEventsChartVM.ScatterEventsChartDataSource.TryGetEventsContainer(eventsSeries.ComponentID, pair.Key, out color))
                {
                    seriesData.Series = series;

                    result.Add(seriesData);

                    // The container takes the series name so the color submenu can show it.
                    color.ComponentName = series.DisplayName;

                    // here subscribe
                    _componentSeriesToSeriesDataSource[color] = series;

                    // A single += is enough because CreatePointSeries has already unsubscribed
                    // every container from the previous map.
                    color.VisualStateUpdatedEvent += new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);

                    // On the first build the palette color is written back to the container; later
                    // builds reuse the stored color, so a series keeps its color across rebuilds.
                    if (!color.Color.HasValue)
                    {
                        series.Brush = new SolidColorBrush(seriesColor);

                        color.SetColor(seriesColor, DataVisualStateUpdatedEventSender.ComponentSeriesDataSource);
                    }
                    else
                    {
                        series.Brush = new SolidColorBrush(color.Color.Value);
                    }
                }

                colorIndex++;
            }

            return result;
        }

        /// <summary>
        /// Same pipeline as CreatePointsByFeeder, but for all of a component's events in one
        /// series. It returns exactly one entry even when every event is filtered out, and maps the
        /// container passed in to its series.
        /// </summary>
        private List<SeriesDataMinMax> CreatePointsByComponent(EventsSeriesDataSource eventsSeries, ref int colorIndex)
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();

            SeriesDataMinMax seriesData = new SeriesDataMinMax();


            List<long> xValues = new List<long>();
            List<float> yValues = new List<float>();

            XYSeries2D series = new PointSeries2D();
            series.DisplayName = _chartViewModel.InvestigationService.GetComponentName(eventsSeries.ServerURL, eventsSeries.ComponentID);

            var scatterEventsChartDataSource = ChartDataSource as ScatterEventsChartDataSource;
            if (scatterEventsChartDataSource != null && !String.IsNullOrEmpty(scatterEventsChartDataSource.CustomName))
            {
                series.DisplayName = scatterEventsChartDataSource.CustomName;
            }

            series.CrosshairLabelPattern = "";
            // The container takes the series name, including any custom name, so the color submenu
            // can show it.
            eventsSeries.ComponentName = series.DisplayName;
            series.ArgumentScaleType = ScaleType.Numerical;

            IEnumerable<EventDataSource> list = eventsSeries.GetEventsDataSourceList();

            if (_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
            {
                list = InvestigationUtils.AggregatePQEvents(list, PQZTimeSpan.FromSeconds(_chartViewModel.ChartDisplaySettings.EventAggregatedDuration));
            }

            if (ScatterEventsChartVM.ChartDisplaySettings.HideMaskedEvents)
            {
                list = list.Where(eDS => eDS.Event is PQEvent && !eDS.Event.IsMask).ToList();
            }

            if (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                list = list.Where(eDS => eDS.Event is PQEvent && (eDS.Event as PQEvent).Duration.TotalSeconds <= 1.0);
            }

            // Retrieving points and tooltip texts
            foreach (var pointAndEventDS in GetPointsToEventsDSList(list))
            {
                SeriesPoint point = new SeriesPoint(pointAndEventDS.Key.Item1, pointAndEventDS.Key.Item2);

                point.Tag = pointAndEventDS.Value;

                series.Points.Add(point);

                xValues.Add(pointAndEventDS.Key.Item1);
                yValues.Add(pointAndEventDS.Key.Item2);
            }

            long minDuration = long.MaxValue;
            long maxDuration = long.MinValue;

            float minDeviation = float.MaxValue;
            float maxDeviation = float.MinValue;

            // Getting min max duration ticks minDuration and maxDuration
            if (series.Points.Count > 0)
            {
                minDuration = xValues.Min();
                maxDuration = xValues.Max();

                minDeviation = yValues.Min();
                maxDeviation = yValues.Max();

                seriesData.XminMax = new Tuple<long, long>(minDuration, maxDuration);
                seriesData.YminMax = new Tuple<float, float>(minDeviation, maxDeviation);
            }


            seriesData.Series = series;
            result.Add(seriesData);


            // Adding color to series
            var seriesColor = _chart.Palette[colorIndex % 10];

            // The container passed in is the map key here, so its visibility and color updates
            // reach this series directly.
            _componentSeriesToSeriesDataSource[eventsSeries] = series;

            eventsSeries.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;

            // A missing color takes the next palette entry and is stored back. A color already
            // stored, for example one picked through ChangeColor, is reused.
            if (!eventsSeries.Color.HasValue)
            {
                series.Brush = new SolidColorBrush(seriesColor);

                eventsSeries.SetColor(seriesColor, DataVisualStateUpdatedEventSender.ComponentSeriesDataSource);
            }
            else
            {
                series.Brush = new SolidColorBrush(eventsSeries.Color.Value);
            }

            colorIndex++;

            return result;
        }

        /// <summary>
        /// Two events match when both the duration and the deviation differ from the key by no more
        /// than 1% of this event's own values. Example: an event of 2,000,000 ticks at 80 against a
        /// key of (2,015,000, 80.5) differs by 15,000, which is within 20,000, and by 0.5, which is
        /// within 0.8, so it matches. Against a key at 79 the deviation difference of 1 exceeds
        /// 0.8, so it does not. The tolerance uses the event's values, not the key's.
        /// </summary>
        private bool IsSameEvent(PQEvent pqEvent, Tuple<long, float> key)
        {
            long duration = pqEvent.Duration.TicksTelroLor;
            float deviation = pqEvent.Deviation;

            long durationDifference = Math.Abs(duration - key.Item1);
            // An exact match passes through the zero check, even for a zero duration, where the 1%
            // tolerance would also be zero.
            if (durationDifference != 0 && durationDifference > duration * DURATION_TOLERANCE_PERCENTAGE)
            {
                return false;
            }

            float deviationDifference = Math.Abs(deviation - key.Item2);
            // When the deviation is zero or negative, the allowed difference is zero or below, so
            // only an exact deviation matches.
            if (deviationDifference != 0 && deviationDifference > deviation * DEVIATION_TOLERANCE_PERCENTAGE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Groups events into points with a greedy pass. Each PQEvent is compared against the keys
        /// created so far, in HashSet order, and joins the first matching group; otherwise its own
        /// duration and deviation start a new key. A key never moves after creation, so every group
        /// is measured against its first event. Non-PQEvent entries and entries that fail the NaN
        /// checks get no point.
        /// </summary>
        private Dictionary<Tuple<long, float>, List<EventDataSource>> GetPointsToEventsDSList(IEnumerable<EventDataSource> events)
        {
            var result = new Dictionary<Tuple<long, float>, List<EventDataSource>>();
            HashSet<Tuple<long, float>> addedKeys = new HashSet<Tuple<long, float>>();
            
            foreach (var eventDS in events)
            {
                var pqEvent = eventDS.Event as PQEvent;

                if (pqEvent != null)
                {
                    if (!Single.IsNaN(pqEvent.Duration.TicksTelroLor) && !Single.IsNaN(pqEvent.Deviation))
                    {
                        List<EventDataSource> sameEventsList = null;
                        foreach (var key in addedKeys)
                        {
                            if (IsSameEvent(pqEvent, key))
                            {
                                // Tuple equality compares values, so the key taken from the set
                                // finds its list in the dictionary.
                                result.TryGetValue(key, out sameEventsList);
                                break;
                            }
                        }

                        if (sameEventsList == null)
                        {
                            sameEventsList = new List<EventDataSource>();
                            // The same (duration, deviation) pair is added to the set used for
                            // matching and to the result that holds the events.
                            addedKeys.Add(new Tuple<long, float>(pqEvent.Duration.TicksTelroLor, pqEvent.Deviation));
                            result.Add(new Tuple<long, float>(pqEvent.Duration.TicksTelroLor, pqEvent.Deviation), sameEventsList);
                        }

                        sameEventsList.Add(eventDS);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies color and visibility changes from a container to its series. Updates sent by
        /// ScatterChart are ignored. A mapped container sets its series' brush and/or Visible
        /// directly. An unmapped container, such as a component-level container in feeder mode,
        /// passes only its visibility to the mapped containers with the same ComponentID and
        /// ServerURL, tagging the change as sent by ComponentSeriesDataSource.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            if (args.Source == DataVisualStateUpdatedEventSender.ScatterChart)
                return;

            EventsSeriesDataSource eventSeriesDataSource = source as EventsSeriesDataSource;
            if (eventSeriesDataSource == null)
                return;

            XYSeries2D series;
            if (_componentSeriesToSeriesDataSource.TryGetValue(eventSeriesDataSource, out series))
            {
                if (args.IsColorUpdated)
                {
                    // A color update without a stored color leaves the brush unchanged.
                    if (eventSeriesDataSource.Color.HasValue && series != null)
                    {
                        series.Brush = new SolidColorBrush(eventSeriesDataSource.Color.Value);
                    }
                }

                if (args.IsVisibilityUpdated)
                {
                    series.Visible = eventSeriesDataSource.IsVisible;
                }
            }
            else if (args.IsVisibilityUpdated && _componentSeriesToSeriesDataSource.Keys.Count > 0)
            {
                var sameComponentSeries = _componentSeriesToSeriesDataSource.Where(pair =>
                    pair.Key.ComponentID == eventSeriesDataSource.ComponentID && pair.Key.ServerURL == eventSeriesDataSource.ServerURL);

                if (sameComponentSeries != null && sameComponentSeries.Count() > 0)
                {
                    foreach (var pair in sameComponentSeries)
                    {
                        pair.Key.SetIsVisible(eventSeriesDataSource.IsVisible, DataVisualStateUpdatedEventSender.ComponentSeriesDataSource);
                    }
                }
            }
        }

       


        /// <summary>
        /// Axis visibility stays as AddSeries configured it.
        /// </summary>
        protected override void SetAxisVisibility(string unitsCode)
        {
          // do nothing
        }

        /// <summary>
        /// The Y range is set only by AddSeries from the event data.
        /// </summary>
        protected override void RecalculateAxisYMinMax(string unitsCode)
        {
          // do nothing
        }

        /// <summary>
        /// The X range is set only by AddSeries, which also stores it for the labels.
        /// </summary>
        protected override void RecalculateAxisXMinMax(string unitsCode)
        {
          // do nothing
        }

        /// <summary>
        /// Builds the X axis custom labels. For all types except SEMI_F47_0706,
        /// ScatterEventsChartUtils derives the labels from the given min and max; SEMI_F47_0706
        /// uses its own label set, which does not depend on the range. Each label pairs a numeric
        /// position with its formatted time text.
        /// </summary>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();

            List<AxisLabelPoint> axisLabels = null;

            if (ScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType !=
                ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                axisLabels = ScatterEventsChartUtils.CalculateAxisLabels(minValue, maxValue);
            }
            else
            {
                axisLabels = ScatterEventsChartUtils.CalculateSEMI_F47_0706AxisXLabels();
            }

            foreach (AxisLabelPoint axisLabel in axisLabels)
            {
                CustomAxisLabel customLabel = new CustomAxisLabel(axisLabel.Value, axisLabel.FormattedTime);
                customLabels.Add(customLabel);
            }

            return customLabels;
        }

        /// <summary>
        /// Replaces the crosshair text: it clears each group header and gives every element one
        /// line per event merged into its point. Each line shows the event's SystemIndex, or 0 when
        /// the entry or its event is null, together with the point's duration and value. Events in
        /// the same point therefore show the same duration and value and differ only by ID.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
                {
                    foreach (var crosshairElementGroup in e.CrosshairElementGroups)
                    {
                        if (crosshairElementGroup != null && crosshairElementGroup.CrosshairElements != null &&
                            crosshairElementGroup.CrosshairElements.Count > 0)
                        {
                            if (crosshairElementGroup.HeaderElement != null &&
                                !String.IsNullOrEmpty(crosshairElementGroup.HeaderElement.Text))
                            {
                                crosshairElementGroup.HeaderElement.Text = String.Empty;
                            }

                            foreach (var crosshairElement in crosshairElementGroup.CrosshairElements)
                            {
                                if (crosshairElement != null)
                                {
                                    string valueText = String.Empty;

                                    // The point's numeric X is the duration in ticks, so it is
                                    // cast back to long to build the time span.
                                    PQZTimeSpan duration = new PQZTimeSpan((long)(crosshairElement.SeriesPoint.NumericalArgument));

                                    string idCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_IDCaption", "ID");
                                    string durationCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_DurationCaption", "Duration");
                                    string deviationCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_DeviationCaption", "Value (% from ref.)");

                                    List<EventDataSource> eventDS = crosshairElement.SeriesPoint.Tag as List<EventDataSource>;

                                    StringBuilder stringBuilder = new StringBuilder();
                                    foreach (var evntDS in eventDS)
                                    {
                                        long systemIndex = 0;
                                        if (evntDS != null && evntDS.Event != null)
                                        {
                                            systemIndex = evntDS.Event.SystemIndex;
                                        }

                                        valueText = idCaption + " :" + systemIndex + " " + durationCaption + ": " + DateTimeUtils.PQZTimeSpanToStringLiteral(duration) +
                                            deviationCaption + ": " + String.Format(LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat, crosshairElement.SeriesPoint.Value) + "%";

                                        stringBuilder.AppendLine(valueText);
                                    }

                                    crosshairElement.LabelElement.Text = stringBuilder.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Skips everything when there are no tools menu items. After the base menu is built, three
        /// entries are added under its first item: the aggregation toggle, the color submenu and
        /// the masked-events toggle. Each toggle title names the action that a click would perform
        /// in the current state.
        /// </summary>
        protected override void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
            {
                return;
            }

            base.SetToolsMenu();

            var childMenuItem = ToolsPanelMenuItems.First();

            string title = String.Empty;
            if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AggregatePQEventsMenuItemTitle", "Aggregate PQ events");
            }
            else
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SeparatePQEventsMenuItemTitle", "Separate PQ events");
            }
            BaseMenuItemViewModel aggregatePQItemsMenuItem = new BaseMenuItemViewModel(title, new DelegateCommand(AggregateSeparatePQEventsCommandHandler));
            childMenuItem.Children.Add(aggregatePQItemsMenuItem);

            BaseMenuItemViewModel changeDataSourceColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            childMenuItem.Children.Add(changeDataSourceColorMenuItem);

            title = String.Empty;
            if (!_chartViewModel.ChartDisplaySettings.HideMaskedEvents)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideMaskedPQEventsMenuItemTitle", "Hide masked events");
            }
            else
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowMaskedPQEventsMenuItemTitle", "Show masked events");
            }
            BaseMenuItemViewModel showHideMaskedPQEventsMenuItem;
            showHideMaskedPQEventsMenuItem = new BaseMenuItemViewModel(title, new DelegateCommand(ShowHideMakedPQEventsCommandHandler));
            childMenuItem.Children.Add(showHideMaskedPQEventsMenuItem);
        }

        /// <summary>
        /// Turning aggregation on first asks for the aggregation duration; cancelling the dialog
        /// leaves both settings unchanged and skips the rebuild. Turning it off needs no dialog.
        /// Either way the flag flips and the chart is rebuilt, which re-reads it in both series
        /// builders.
        /// </summary>
        private void AggregateSeparatePQEventsCommandHandler()
        {
            if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
            {
                double newValue;
                if (_chartViewModel.DialogController.OpenEventAggregationDuration(_chartViewModel.ChartDisplaySettings.EventAggregatedDuration, out newValue))
                {
                    _chartViewModel.ChartDisplaySettings.EventAggregatedDuration = newValue;
                }
                else
                {
                    return;
                }
            }

            _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = !_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;

            ChartDataUpdatedEventHandlerAsync();
        }

        private void ShowHideMakedPQEventsCommandHandler()
        {
            // Both series builders read this flag, so the rebuild after it applies or removes the
            // mask filter.
            _chartViewModel.ChartDisplaySettings.HideMaskedEvents = !_chartViewModel.ChartDisplaySettings.HideMaskedEvents;

            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Builds the color submenu with one entry per mapped container, captioned with the
        /// ComponentName the builders set. Since C# 5 each foreach iteration has its own variable,
        /// so each lambda targets its own container. Before the first build the map is null and the
        /// submenu has no entries.
        /// </summary>
        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            BaseMenuItemViewModel changeColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color"), null);

            if (_componentSeriesToSeriesDataSource != null)
            {
                foreach (EventsSeriesDataSource series in _componentSeriesToSeriesDataSource.Keys)
                {
                    BaseMenuItemViewModel seriesSelectColorItem = new BaseMenuItemViewModel(series.ComponentName, new DelegateCommand(() => ChangeColor(series)));
                    changeColorMenuItem.Children.Add(seriesSelectColorItem);
                }
            }

            return changeColorMenuItem;
        }

        private void ChangeColor(IDataSourceBase dataSource)
        {
            // The color dialog opens with the current color; a null result means no color was
            // chosen and nothing changes.
            Color? color = _chartViewModel.InvestigationDialogController.GetColorCommand(dataSource.GetColor());

            if (color != null)
            {
                // The ComponentSeriesDataSource sender is not one that
                // seriesDataSource_VisualStateUpdatedEvent ignores.
                dataSource.SetColor(color, DataVisualStateUpdatedEventSender.ComponentSeriesDataSource);
            }
        }

        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
        }



        /// <summary>
        /// Returns the visible X range to automatic and rebuilds the custom labels from the stored
        /// range; the Y axis is not touched here.
        /// </summary>
        protected override void ResetZoom(XYDiagram2D diagram)
        {
            if (diagram.AxisX != null)
            {
                if (diagram.AxisX.VisualRange != null)
                {
                    diagram.AxisX.VisualRange.SetAuto();
                }

                List<CustomAxisLabel> labels = CalculateAxisLabels(_currentMinX, _currentMaxX);
                diagram.AxisX.CustomLabels.Clear();
                diagram.AxisX.CustomLabels.AddRange(labels);
            }
        }

        /// <summary>
        /// Unsubscribes every mapped container before the map is cleared, so none of them keeps
        /// calling the handler after its series is gone, and then removes all series from the
        /// diagram.
        /// </summary>
        protected override void ClearChartItems()
        {
            if (_chart != null)
            {
                if (_componentSeriesToSeriesDataSource != null)
                {
                    foreach (EventsSeriesDataSource eventsSeries in _componentSeriesToSeriesDataSource.Keys)
                    {
                        eventsSeries.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
                    }

                    _componentSeriesToSeriesDataSource.Clear();
                }

                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

                if (diagram != null)
                {
                    diagram.Series.Clear();
                }
            }
        }

        protected override void UpdateNumberOfPointsInChart()
        {
        }

        /// <summary>
        /// Builds a comma-separated group title that depends on the parameter kind. A network
        /// feeder parameter gives the group and phase descriptions, a channel parameter gives the
        /// channel caption with its number followed by the group description, and any other
        /// parameter gives its translated group name. For example, channel 3 yields the translated
        /// channel caption, then " 3, ", then the group description.
        /// </summary>
        private string GetParameterTitle(MeasurementParameterDataSource paramDataSource)
        {
            string eventGroup = String.Empty;
            string param = null;

            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter nFparam = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                eventGroup = EnumHelper.Description(nFparam.Group);
                eventGroup = eventGroup + ", " + EnumHelper.Description(nFparam.Phase);
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParam = paramDataSource.Parameter as ChannelMeasurementParameter;
                eventGroup = CHANNEL_CAPTION + " " + channelParam.ChannelNumber.ToString() + ", " + EnumHelper.Description(channelParam.Group);
            }
            else
            {
                // The group name is used as the translation key, with null as the default text.
                eventGroup = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }

            eventGroup = eventGroup + ", " + param;
            
            return eventGroup;
        }

        /// <summary>
        /// Same as GetParameterTitle, except that parts are joined with spaces instead of commas,
        /// for use in crosshair text.
        /// </summary>
        private string GetParameterCrosshairTitle(MeasurementParameterDataSource paramDataSource)
        {
            string eventGroup = String.Empty;
            string param = null;

            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter nFparam = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                eventGroup = EnumHelper.Description(nFparam.Group);
                eventGroup = eventGroup + " " + EnumHelper.Description(nFparam.Phase);
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParam = paramDataSource.Parameter as ChannelMeasurementParameter;
                eventGroup = CHANNEL_CAPTION + " " + channelParam.ChannelNumber.ToString() + " " + EnumHelper.Description(channelParam.Group);
            }
            else
            {
                eventGroup = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }
            
            eventGroup = eventGroup + " " + param;
            
            return eventGroup;
        }
        #endregion
    }
}
