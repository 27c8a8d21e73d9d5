/*
 * Draws statistics histograms on a DevExpress chart. For each measurement parameter in the view
 * model's workspace it builds a bar series of bucket percentages against the primary Y axis, a
 * cumulative line against a secondary 0..100 Y axis, and a row in a statistics grid. Two
 * dictionaries keyed by parameter track these. One holds the series pair and the other the min/max
 * in axis units. AddSeries fills them, RemoveSeries and ClearChartItems empty them, and axis
 * labels, drill-in and shared-range recalculation read them. X positions are bar indexes on axes
 * shared per units code, with one percentage axis for normalised parameters, and custom labels
 * turn those indexes back into values. Full rebuilds run through
 * ChartDataUpdatedEventHandlerAsync, single changes through ChartAddRemoveParameterEventHandler,
 * and tools-menu commands change data-source settings and then rebuild or request new data.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Extends ChartBehaviorBase and overrides its hooks for axis creation, legend renaming,
    /// crosshair drawing, zoom, scroll, display mode and image export. The fields _chart,
    /// _chartViewModel, the units-to-axis maps and NOMINAL_CAPTION are inherited from that base
    /// rather than declared here.
    /// </summary>
    public class StatisticsChartBehavior : ChartBehaviorBase
    {
        /// <summary>
        /// Target number of custom labels per X axis. SetCustomLabelsByUnit divides NumOfRanges by
        /// this value to get the label step, so it sets how sparse the value labels are.
        /// </summary>
        private const int DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT = 5;
        /// <summary>
        /// Index of the first X axis custom label; labels start at this bar instead of 0.
        /// </summary>
        private const int DEFAULT_AXIS_X_START_INDEX = 2; // the index of the second point in the axisY
        /// <summary>
        /// These translated captions are instance fields initialised at construction, so each
        /// behavior keeps the texts that were current when it was created. They feed series names,
        /// axis titles and grid headers.
        /// </summary>
        private readonly string CUMULATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_CumulativeCaption", "Cumulative");
        private readonly string RELATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_RelativeCaption", "Relative");
        private readonly string PERCENTAGE_HIGH_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_HighCaption", "High");
        private readonly string PERCENTAGE_LOW_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_LowCaption", "Low");
        /// <summary>
        /// Relative pack URI of the module's style dictionary, loaded in SetAdditionalStructures.
        /// CreateTableView reads the tableHeaderContentStyle and optimizedTableRowContentStyle
        /// entries from it.
        /// </summary>
        private const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        #region Fields

        /// <summary>
        /// Secondary Y axis shared by every cumulative line. CreateAxisY creates it with a fixed
        /// 0..100 whole range. AddSeries binds each visible cumulative series to it, so CreateAxisY
        /// has to run before visible parameters are added.
        /// </summary>
        protected SecondaryAxisY2D _cumulativeAxisY;
        /// <summary>
        /// Each parameter owns exactly one relative (bar) series and one cumulative (line) series;
        /// both are added and removed together.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<XYSeries2D, XYSeries2D>> _paramSourceToSeries; // ds - <relative series, cumulative series>
        /// <summary>
        /// The min/max is stored in the same form the axis uses: percent of nominal when
        /// normalised, raw values otherwise.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax; // ds - <min, max> min max of relative serien before normalize

        /// <summary>
        /// Grid found by name in the associated view. While it is null, AddStatisticsData and
        /// RemoveStatisticsData return at once and no rows are kept.
        /// </summary>
        protected GridControl _statisticsDataGrid;
        /// <summary>
        /// Kept so UpdatePercentageLowHighColumnHeaders can rewrite the percentile headers after
        /// the low/high percentages change. Both are set in CreateGridColumns.
        /// </summary>
        protected GridColumn _percentageLowColumn;
        protected GridColumn _percentageHighColumn;
        /// <summary>
        /// Style dictionary loaded from LOCAL_STYLE_PATH. CreateTableView reads its row and header
        /// styles from here.
        /// </summary>
        protected ResourceDictionary _resources;

        #endregion

        #region Constructors

        public StatisticsChartBehavior()
            : base()
        {
            // Both maps exist from construction on. ClearChartItems, the menu builders and the
            // label code can therefore iterate them before any data has arrived.
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, Tuple<XYSeries2D, XYSeries2D>>();
            _paramSourceWithMinMax = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
        }

        #endregion

        #region Poperties

        protected StatisticsChartViewModel StatisticsChartVM
        {
            // Casts the base view model. The result is null when a different view model type is
            // attached. Most members here use it directly, so they assume a
            // StatisticsChartViewModel.
            get { return _chartViewModel as StatisticsChartViewModel; }
        }

        #endregion

        /// <summary>
        /// Resets chart and bookkeeping to empty. It removes all series and secondary X axes, hides
        /// the primary X axis, unhooks every tracked parameter and empties the axis maps, parameter
        /// maps and grid rows. ChartDataUpdatedEventHandlerAsync calls it before each full rebuild,
        /// and the query-started handler calls it when a new query begins.
        /// </summary>
        protected override void ClearChartItems()
        {
            if (_chart != null)
            {
                var diagram = _chart.Diagram as XYDiagram2D;
                if (diagram != null)
                {
                    diagram.Series.Clear();
                    diagram.SecondaryAxesX.Clear();
                    if (diagram.AxisX != null)
                    {
                        // The primary X axis is hidden, not removed. With the X map emptied below,
                        // the next AddSeries sees it as unclaimed and rewrites its range and label
                        // pattern for the first units code.
                        diagram.AxisX.Visible = false;
                    }
                }
            }

            // Handlers are detached before the map is cleared; otherwise they could not be reached
            // again and would stay attached.
            foreach (var ds in _paramSourceToSeries.Keys.ToList())
            {
                ds.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
            }

            // Emptying the X map is what frees the primary axis for reuse and lets AddSeries
            // create fresh secondary axes on the next rebuild.
            _unitsToYAxisMap.Clear();
            _unitsToXAxisMap.Clear();
            _paramSourceToSeries.Clear();
            _paramSourceWithMinMax.Clear();

            if (_statisticsDataGrid != null)
            {
                // Dropping ItemsSource makes AddStatisticsData start a new ObservableCollection on
                // the next add instead of appending to old rows.
                _statisticsDataGrid.ItemsSource = null;
            }
        }

        protected override void SubscibeToEvents()
        {
            // The base subscriptions come first. Then the add/remove and query-started events of
            // the view model and the drill-in event from the aggregator are hooked.
            // StatisticsChartVM must be non-null at this point.
            base.SubscibeToEvents();

            StatisticsChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
            StatisticsChartVM.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            StatisticsChartVM.EventAggregator.GetEvent<InvestigationDrillInEvent>().Subscribe(InvestigationDrillInEventHandler);
        }

        protected override void UnSubscribeFromEvents()
        {
            // The add/remove and drill-in handlers are unhooked only when the view model is still
            // there. The null check lets this run after the view model has been detached.
            base.UnSubscribeFromEvents();

            if (StatisticsChartVM != null)
            {
                StatisticsChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
                StatisticsChartVM.EventAggregator.GetEvent<InvestigationDrillInEvent>().Unsubscribe(InvestigationDrillInEventHandler);
            }
        }

        /// <summary>
        /// Runs when a legend item is renamed. It walks every selected parameter of every component
        /// and decides whether the renamed series is that parameter's relative or cumulative
        /// series. The new name is stored in the matching custom-name property only when the series
        /// currently shows the expected default name or the custom name stored before. The
        /// display-name comparison ties the rename to the right parameter.
        /// </summary>
        protected override void CreateCustomNameForLegendItem(LegendItemDisplayName legendDisplayName, Series item)
        {
            StatisticsChartDataSource statisticsChartDataSource = ChartDataSource as StatisticsChartDataSource;
            HashSet<MeasurementParameterDataSource> paramsSource = null;
            if (statisticsChartDataSource != null)
            {
                ComponentsWithSelectedParametersContainer componetParamContainer = statisticsChartDataSource.GetComponentsWithSelectedParametersContainer();
                foreach (var componentID in componetParamContainer.GetAllComponents())
                {
                    // The bool result is ignored and paramsSource is taken as returned. Every
                    // component listed by GetAllComponents is therefore expected to be found in
                    // the container.
                    componetParamContainer.TryGetComponentSelectedParameters(componentID, out paramsSource);
                    foreach (var paramDataSource in paramsSource)
                    {
                        // For a known parameter, the item counts as relative when it is that
                        // parameter's relative series. For any other parameter it is judged by
                        // series type, where bars mean relative.
                        var flag = true;
                        if ((_paramSourceToSeries != null) && (_paramSourceToSeries.ContainsKey(paramDataSource)))
                        {
                            flag = _paramSourceToSeries[paramDataSource].Item1 == item;
                        }
                        else
                        {
                            flag = item is RangeBarOverlappedSeries2D;
                        }

                        // check if the item is from relative statistic or cumulative statistic series
                        var dispalyName = CreateStatisticParameterLegendName(ChartDataSource, paramDataSource, item, flag);

                        if (string.IsNullOrEmpty(dispalyName))
                        {
                            dispalyName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource);
                        }

                        // relative series
                        if (flag)
                        {
                            // custom name is created only once
                            if (string.IsNullOrEmpty(paramDataSource.RelativeSeriesCustomLegendName))
                            {
                                // A custom name is taken over only when the series still shows the
                                // default name, or the custom name it was given before.
                                if (item.DisplayName.Equals(dispalyName))
                                {
                                    paramDataSource.RelativeSeriesCustomLegendName = legendDisplayName.NewLegendName;
                                }
                            }
                            else
                            {
                                if (item.DisplayName.Equals(paramDataSource.RelativeSeriesCustomLegendName))
                                {
                                    paramDataSource.RelativeSeriesCustomLegendName = legendDisplayName.NewLegendName;
                                }
                            }
                        }
                        // cumulative series
                        else
                        {
                            // custom name is created only once
                            if (string.IsNullOrEmpty(paramDataSource.CumulativeSeriesCustomLegendName))
                            {
                                if (item.DisplayName.Equals(dispalyName))
                                {
                                    // The cumulative name follows the same rule as the relative
                                    // name: it is set from the generated name the first time and
                                    // afterwards only when the series still shows the stored
                                    // custom name.
                                    paramDataSource.CumulativeSeriesCustomLegendName = legendDisplayName.NewLegendName;
                                }
                            }
                            else
                            {
                                if (item.DisplayName.Equals(paramDataSource.CumulativeSeriesCustomLegendName))
                                {
                                    paramDataSource.CumulativeSeriesCustomLegendName = legendDisplayName.NewLegendName;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create cumulative/relative statistic parameter legend name
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="paramDS"></param>
        /// <param name="series"></param>
        /// <param name="isRelativeSeries"></param>
        /// <returns></returns>
        public string CreateStatisticParameterLegendName(ChartDataSourceBase dataSource, MeasurementParameterDataSource paramDS, Series series, bool isRelativeSeries)
        {
            // Only XY series get a statistics name. The empty result tells callers to keep
            // whatever name they already have or to fall back to the plain legend name.
            if (!(series is XYSeries2D))
            {
                return string.Empty;
            }

            var displayName = string.Empty;
            // Normalisation depends on display mode, chart type and the parameter's own units.
            // Parameters on one chart can therefore differ: one name gets a nominal suffix while
            // another does not.
            var isNormalized = CommonChartUtils.IsNorminalizationAllowed(dataSource.ChartDisplaySettings.DisplayMode, dataSource.ChartType, paramDS.GetUnitsCode());
            displayName = CommonChartUtils.CreateParameterLegendName(dataSource, paramDS);
            
            if (isRelativeSeries)
            {
                displayName += " " + RELATIVE_STATISTICS_CAPTION;
                var statisticsData = paramDS.Data as StatisticsData;
                if (statisticsData != null)
                {
                    if (isNormalized)
                    {
                        // Example: base name "U L1", normalised, nominal 230 gives "U L1 Relative
                        // [" + nominal caption + ":230]". Without normalisation the name ends
                        // after the caption.
                        displayName += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal + "]";
                    }
                }
            }
            else
            {
                displayName += " " + CUMULATIVE_STATISTICS_CAPTION;
                var statisticsData = paramDS.Data as StatisticsData;
                if (statisticsData != null)
                {
                    if (isNormalized)
                    {
                        displayName += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal + "]";
                    }
                }
            }
            return displayName;
        }

        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // The chart is disabled during the rebuild, and all series, axes and grid rows are
            // cleared and recreated from the workspace.
            if (_chartViewModel == null || AssociatedObject == null)
                return;

            var diagram = _chart.Diagram as XYDiagram2D;
            _chart.IsEnabled = false;
            ClearChartItems();
            // The point count is taken from the first workspace item before any series is built,
            // so it reflects the new data.
            UpdateNumberOfPointsInChart();

            // Series and grid rows follow workspace order, and so do the palette indexes that
            // parameters without a colour receive in AddSeries.
            foreach (var item in StatisticsChartVM.Workspace)
            {
                // The normalisation flag is decided per parameter. The same flag goes to the
                // series and to its grid row, so both show the same units.
                var IsNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, item.GetUnitsCode());
                AddSeries(diagram, item, IsNormalized);
                AddStatisticsData(item, IsNormalized);
            }

            // The percentile headers are refreshed because the percentages may have changed since
            // the grid was built.
            UpdatePercentageLowHighColumnHeaders();

            // Order matters here. The Y maximum and the X labels read the maps AddSeries just
            // filled, and the sorting-type filter can only switch series that already exist.
            SetStatisticsMaxAxisY();
            CalculateAxisLabels();
            // With Undefined sorting the filter is skipped, and every series keeps the visibility
            // AddSeries gave it from the parameter's IsVisible.
            if (StatisticsChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.Undefined)
            {
                SetSeriesVisibilityByMeasurementParameterSortingType(StatisticsChartVM.SelectedMeasurementParameterSortingType);
            }
            SetChartElementsVisibilityAccordingToChartStatus();
            SetToolsMenu();

            // The chart is enabled again and loading is reported finished only after series, axes,
            // labels and menu have been rebuilt.
            _chart.IsEnabled = true;
            _chartViewModel.IsDataLoading = false;
            _chartViewModel.NotifyParentViewLoadingDataFinished();
        }

        protected override void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            // A sorting-type change is applied first. Any failure in it is logged and swallowed so
            // the base options handling below still runs.
            try
            {
                if (chartOptions.ParameterSortingType.HasValue)
                {
                    this.SetSeriesVisibilityByMeasurementParameterSortingType(chartOptions.ParameterSortingType.Value);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            base.ChartOptionsUpdatedEventHandlerThredSafe(chartOptions);
        }

        /// <summary>
        /// Adds or removes a single parameter without rebuilding the rest of the chart. It keeps
        /// both maps, the axes, the grid rows, the title, legend names and menu in step.
        /// </summary>
        protected void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            var diagram = _chart.Diagram as XYDiagram2D;
            // The whole add or remove happens between BeginInit and EndInit, so the diagram
            // redraws once.
            diagram.BeginInit();

            // Normalisation is checked for the parameter in the event with the current display
            // mode and chart type. The check decides which X axis key it uses.
            var isNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, addRemoveParameterArgs.ParameterDataSource.GetUnitsCode());
            if (addRemoveParameterArgs.Action == AddRemoveParameterActionType.Add)
            {
                AddSeries(diagram, addRemoveParameterArgs.ParameterDataSource, isNormalized);
                AddStatisticsData(addRemoveParameterArgs.ParameterDataSource, isNormalized);

                // After an add, all parameters that share units get a common range, and the data
                // is requested again with it.
                RecalculateParametersMinMax();
                // Only an add requests new data, because the shared range just changed
                // LowRange/HighRange of the parameters on the axis. A removal requests nothing and
                // leaves the other parameters' ranges as they are.
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
            else
            {
                RemoveSeries(diagram, addRemoveParameterArgs.ParameterDataSource);
                RemoveStatisticsData(addRemoveParameterArgs.ParameterDataSource);
            }

            // Title, legend names and tools menu are refreshed after both actions. The
            // bring-to-front and colour submenus list parameters by name and would otherwise be
            // out of date.
            SetChartTitle(_chartViewModel.DisplayName);
            UpdateChartLegend();
            SetToolsMenu();
            diagram.EndInit();
        }

        #region Add/remove series

        /// <summary>
        /// Creates both series for a parameter and records them and its min/max in the maps. It
        /// hooks the parameter's visual-state event, binds the cumulative line to the secondary Y
        /// axis and attaches the bars and line to an X axis for their units key, reusing,
        /// repurposing or creating one.
        /// </summary>
        protected void AddSeries(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            var relativeSeries = CreateRelativeSeries(parameterDataSource, isNeedNormalize);
            var parameterMinMax = CalculateMinMax(parameterDataSource, isNeedNormalize);
            // This is an indexer write, so adding the same parameter twice overwrites its entry
            // instead of throwing. The stored value is null when the parameter's data is not
            // StatisticsData.
            _paramSourceWithMinMax[parameterDataSource] = parameterMinMax;

            // The tag lets chart_CustomDrawCrosshair get from a hovered series back to its
            // parameter and statistics.
            relativeSeries.Tag = parameterDataSource;
            diagram.Series.Add(relativeSeries);

            ///// Add cumulative series
            if (!parameterDataSource.Color.HasValue)
            {
                // Only when the parameter has no color yet, it takes the palette entry at the
                // index of the relative series just added. It is written back with the
                // StatisticsChart sender so our own VisualStateUpdated handler ignores it.
                var color = _chart.Palette[_chart.Diagram.Series.Count - 1];
                // Example on a fresh rebuild: the first uncoloured parameter gets palette entry 0
                // and the second gets entry 2, because each earlier parameter already added two
                // series.
                relativeSeries.Brush = new SolidColorBrush(color);
                parameterDataSource.SetColor(color, DataVisualStateUpdatedEventSender.StatisticsChart, true);
            }

            var cumulativeSeries = CreateCumulativeSeries(parameterDataSource, isNeedNormalize);
            cumulativeSeries.Tag = parameterDataSource;
            if (!parameterDataSource.Color.HasValue)
            {
                cumulativeSeries.Brush = relativeSeries.Brush;
            }

            diagram.Series.Add(cumulativeSeries);
            // The handler is attached once per add. ClearChartItems detaches it from every key in
            // the map before clearing.
            parameterDataSource.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;
            // The tuple order is relative bars first and cumulative line second. Every lookup in
            // this class relies on that order.
            _paramSourceToSeries[parameterDataSource] = new Tuple<XYSeries2D, XYSeries2D>(relativeSeries, cumulativeSeries);

            // Hidden parameters keep their series and map entries but get no X axis assignment;
            // the method returns before any axis is created.
            if (!parameterDataSource.IsVisible)
            {
                relativeSeries.Visible = false;
                cumulativeSeries.Visible = false;
                return;
            }

            // The cumulative series is plotted against the fixed 0..100 secondary axis, and the
            // relative bars against the primary axis.
            XYDiagram2D.SetSeriesAxisY(cumulativeSeries, _cumulativeAxisY);

            /// create axis x for relative series
            var unitsCode = string.Empty;
            var units = string.Empty;
            // Normalised parameters all share the percentage axis, keyed by the Percentage units
            // code.
            if (isNeedNormalize)
            {
                // Example: two normalisable voltage parameters in normalised mode both use the
                // Percentage key and share one X axis, whatever their nominals.
                unitsCode = UnitsEnum.Percentage.ToString();
                units = EnumHelper.Description(UnitsEnum.Percentage);
            }
            else
            {
                unitsCode = parameterDataSource.GetUnitsCode();
                units = parameterDataSource.Units;
            }

            AxisX2D unitAxisX = null;
            // With no axis yet for this key there are three outcomes. The primary axis is created
            // if the diagram has none. It is reused if no units key claims it. Otherwise a
            // near-side secondary axis is added and both series are bound to it.
            if (!_unitsToXAxisMap.TryGetValue(unitsCode, out unitAxisX))
            {
                // First units axisX
                if (diagram.AxisX == null)
                {
                    unitAxisX = new AxisX2D();
                    unitAxisX.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
                    unitAxisX.TickmarksMinorVisible = false;
                    unitAxisX.WholeRange = new Range();
                    // The X axis runs over bar indexes 0..NumOfRanges. Real values appear only
                    // through the custom labels.
                    unitAxisX.WholeRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                    unitAxisX.VisualRange = new Range();
                    unitAxisX.VisualRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                    unitAxisX.Label = new AxisLabel();
                    // The label pattern appends the unit text to the axis value, for example
                    // "{V}V" for volts.
                    unitAxisX.Label.TextPattern = "{V}" + units;
                    diagram.AxisX = unitAxisX;
                }
                else
                {
                    // if axisX is not used, just rewrite config
                    if (!_unitsToXAxisMap.ContainsValue(diagram.AxisX))
                    {
                        unitAxisX = diagram.AxisX as AxisX2D;
                        unitAxisX.WholeRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                        unitAxisX.VisualRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                        unitAxisX.Label.TextPattern = "{V}" + units;
                        unitAxisX.Visible = true;
                    }
                    else
                    {
                        var secondaryAxisX = new SecondaryAxisX2D();
                        secondaryAxisX.Alignment = AxisAlignment.Near;
                        secondaryAxisX.GridLinesVisible = false;
                        secondaryAxisX.TickmarksMinorVisible = false;
                        secondaryAxisX.WholeRange = new Range();
                        secondaryAxisX.WholeRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                        secondaryAxisX.VisualRange = new Range();
                        secondaryAxisX.VisualRange.SetMinMaxValues(0, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                        secondaryAxisX.Label = new AxisLabel();
                        secondaryAxisX.Label.TextPattern = "{V}" + units;
                        diagram.SecondaryAxesX.Add(secondaryAxisX);

                        XYDiagram2D.SetSeriesAxisX(relativeSeries, secondaryAxisX);
                        XYDiagram2D.SetSeriesAxisX(cumulativeSeries, secondaryAxisX);
                        unitAxisX = secondaryAxisX;
                    }
                }
                // The axis must be registered for these units before points are added to the
                // series, or the series added later cannot be assigned to this X axis.
                _unitsToXAxisMap[unitsCode] = unitAxisX;//要在Point被添加到Ser进去前设置相关的AxisX,否者添加的Series无法指定XAxisX
            }
            else
            {
                // Series fall back to the primary X axis when none is set, so only a secondary
                // axis has to be bound to the new series explicitly.
                if (unitAxisX is SecondaryAxisX2D)
                {
                    var axis = unitAxisX as SecondaryAxisX2D;
                    XYDiagram2D.SetSeriesAxisX(relativeSeries, axis);
                    XYDiagram2D.SetSeriesAxisX(cumulativeSeries, axis);
                }

                // An axis that SetAxisVisibility hid because all its parameters were hidden
                // becomes visible again for the new parameter.
                if (unitAxisX.Visible == false)
                {
                    unitAxisX.Visible = true;
                }
            }

            // A 0.4 side margin keeps the first and last bars from being cut by the axis ends.
            unitAxisX.WholeRange.SideMarginsValue = 0.4;
            unitAxisX.VisualRange.SideMarginsValue = 0.4;
        }

        /// <summary>
        /// Gives every parameter on the same units axis the same LowRange/HighRange (the union of
        /// their min/max), so their bars line up index by index on the shared axis.
        /// </summary>
        private void RecalculateParametersMinMax()
        {
            // Only units keys with a registered X axis are processed. Within each key,
            // CalculateParametersListMinMax counts visible parameters only.
            foreach (var unitsCode in _unitsToXAxisMap.Keys)
            {
                // A normalised parameter sits on the percentage axis, as AddSeries keys it.
                var axisXParams = _paramSourceToSeries.Keys.Where(x => (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, x.GetUnitsCode()) ? UnitsEnum.Percentage.ToString() : x.GetUnitsCode()) == unitsCode);

                float minValue, maxValue;
                CalculateParametersListMinMax(axisXParams, out minValue, out maxValue);

                foreach (var param in axisXParams)
                {
                    var statisticsData = param.Data as StatisticsData;
                    if (statisticsData != null)
                    {
                        // Example: visible non-normalised parameters stored as 10..50 and 20..80
                        // both get LowRange 10 and HighRange 80, so bar i covers the same values
                        // for both.
                        var lowRange = minValue;
                        var highRange = maxValue;
                        if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, param.GetUnitsCode()))
                        {
                            // The shared min/max is in percent of nominal, so it is converted per
                            // parameter back into real values of that parameter.
                            lowRange = minValue * statisticsData.Nominal / 100f;
                            // Example: a shared 90..110 percent with nominal 400 gives this
                            // parameter 360..440, while a nominal of 230 on the same axis gives
                            // 207..253.
                            highRange = maxValue * statisticsData.Nominal / 100f;
                        }

                        statisticsData.LowRange = lowRange;
                        statisticsData.HighRange = highRange;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parameter's stored range in the units of its X axis, or null when its data
        /// is not StatisticsData. A nominal of 0 gives infinity, or NaN for a zero bound, through
        /// float division.
        /// </summary>
        protected Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> parameterMinMax = null;
            var statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNormalized)
                {
                    // In normalised mode the range is stored as percent of nominal. Example:
                    // 207..253 with nominal 230 gives 90..110.
                    parameterMinMax = new Tuple<float, float>((statisticsData.LowRange / statisticsData.Nominal) * 100, (statisticsData.HighRange / statisticsData.Nominal) * 100);
                }
                else
                {
                    parameterMinMax = new Tuple<float, float>(statisticsData.LowRange, statisticsData.HighRange);
                }
            }

            return parameterMinMax;
        }

        /// <summary>
        /// Takes the parameter's two series off the diagram and out of both maps. It then checks
        /// whether any remaining parameter still uses its X axis. An unused secondary axis is
        /// removed and unmapped. A still-used axis has its visibility recomputed.
        /// </summary>
        protected void RemoveSeries(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            if (_paramSourceToSeries.ContainsKey(parameterDataSource))
            {
                diagram.Series.Remove(_paramSourceToSeries[parameterDataSource].Item1);
                diagram.Series.Remove(_paramSourceToSeries[parameterDataSource].Item2);
                _paramSourceToSeries.Remove(parameterDataSource);
                _paramSourceWithMinMax.Remove(parameterDataSource);
                // With no parameters left, both Y axes are hidden.
                if (_paramSourceToSeries.Count == 0)
                {
                    diagram.AxisY.Visible = false;
                    _cumulativeAxisY.Visible = false;
                }

                // This is the parameter's own units code, not the Percentage key AddSeries may
                // have used. canAxisBeMerged maps it back to that shared key.
                string unitsCode = parameterDataSource.GetUnitsCode();
                // Normalisable units share the percentage axis, so that axis is kept while any
                // normalisable or percentage parameter remains.
                var canAxisBeMerged = CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode);

                bool flag = false;
                if (canAxisBeMerged)
                {
                    foreach (var ds in _paramSourceToSeries.Keys)
                    {
                        var dsUnitsCode = ds.GetUnitsCode();
                        if (CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitsCode) || (dsUnitsCode == UnitsEnum.Percentage.ToString()))
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var ds in _paramSourceToSeries.Keys)
                    {
                        if (ds.GetUnitsCode() == unitsCode)
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                if (!flag)
                {
                    // Example: removing the last normalisable or percentage parameter looks up the
                    // Percentage key, not the parameter's own units code.
                    var mergedCode = canAxisBeMerged ? UnitsEnum.Percentage.ToString() : unitsCode;
                    AxisX2D unitAxisX;
                    // The lookup can fail, for instance when the parameter was hidden when it was
                    // added and no axis was registered for the key. unitAxisX is then null and
                    // neither branch below runs.
                    _unitsToXAxisMap.TryGetValue(mergedCode, out unitAxisX);
                    if (unitAxisX is SecondaryAxisX2D)
                    {
                        var secondAxisX = unitAxisX as SecondaryAxisX2D;
                        // Unmapping the key lets the next parameter with these units create a
                        // fresh axis in AddSeries.
                        _unitsToXAxisMap.Remove(mergedCode);
                        diagram.SecondaryAxesX.Remove(secondAxisX);
                    }
                    else if (unitAxisX != null)   // AxisX2D
                    {
                        // If the freed axis is the primary X axis, it is not removed; this branch
                        // hides the primary Y axis instead.
                        diagram.AxisY.Visible = false;
                    }
                }
                else
                {
                    /// if axisX has more than one series,just hide the deleted series
                    SetAxisVisibility(unitsCode);
                    RecalculateAxisXMinMax(unitsCode);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the primary Y range to 0 up to the tallest visible bar plus headroom. It uses the
        /// same percentage formula as the bars, so bars stay inside the axis. Hidden parameters and
        /// empty data are skipped.
        /// </summary>
        private void SetStatisticsMaxAxisY()
        {
            // float.MinValue marks "no visible data". In that case the Y range is left untouched.
            var max = float.MinValue;
            foreach (var ds in _paramSourceToSeries.Keys)
            {
                if (!ds.IsVisible)
                {
                    continue;
                }

                var statisticsData = ds.Data as StatisticsData;
                if ((statisticsData != null) && (statisticsData.Values != null) && (statisticsData.Values.Count > 0))
                {
                    var seriesMax = float.MinValue;
                    // The maximum is taken over raw bucket counts. Dividing afterwards gives the
                    // same result as the largest percentage, because each parameter has a single
                    // positive divisor.
                    var seriesDataMax = (float)statisticsData.Values.Max();
                    if (StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                    {
                        // The tallest bar as a percentage of the sample count gives the top of the
                        // relative axis.
                        seriesMax = (float)seriesDataMax / (float)statisticsData.GlobalStatistics.Count * 100;
                    }
                    else
                    {
                        // Range state divides by the range sample count instead of the global
                        // count, matching CreateRelativeSeries.
                        seriesMax = (float)seriesDataMax / (float)statisticsData.RangeStatistics.Count * 100;
                    }

                    if (seriesMax > max)
                    {
                        max = seriesMax;
                    }
                }
            }

            if (max != float.MinValue)
            {
                var diagram = _chart.Diagram as XYDiagram2D;
                if (diagram != null)
                {
                    // An all-zero histogram still gets a small visible axis span of 0.5. Otherwise
                    // 3% headroom is added; for example a 40% peak gives a 41.2% axis top.
                    if (max == 0)
                    {
                        max = 0.5f;
                    }
                    else
                    {
                        max += max * 0.03f;
                    }

                    // Whole and visual ranges are both set, so an earlier zoom does not keep
                    // showing an old Y window.
                    diagram.AxisY.WholeRange.SetMinMaxValues(0, max);
                    diagram.AxisY.VisualRange.SetMinMaxValues(0, max);
                }
            }
        }

        /// <summary>
        /// The header is the percentile value followed by the caption, in the same way
        /// CreateGridColumns builds it. Both columns must exist, which needs the grid.
        /// </summary>
        private void UpdatePercentageLowHighColumnHeaders()
        {
            if ((_percentageLowColumn != null) && (_percentageHighColumn != null))
            {
                _percentageLowColumn.Header = StatisticsChartVM.StatisticsChartDataSource.PercentageLow + PERCENTAGE_LOW_CAPTION;
                _percentageHighColumn.Header = StatisticsChartVM.StatisticsChartDataSource.PercentageHigh + PERCENTAGE_HIGH_CAPTION;
            }
        }

        /// <summary>
        /// Handles a mouse-wheel drill-in on this chart in zoom mode. It orders the two X positions
        /// and clamps them at zero, turns them into new LowRange/HighRange values per axis, and
        /// requests new data.
        /// </summary>
        private void InvestigationDrillInEventHandler(InvestigationDrillInEventArgs drillEventArgs)
        {
            // The event comes through the aggregator to every chart that subscribes, so the ID
            // check keeps selections made on other charts from changing this one.
            if (StatisticsChartVM.ID != drillEventArgs.SourceChartID)
            {
                return;
            }

            // Check if magnifier is attached to mouse
            if (StatisticsChartVM.NavigationMode != NavigationModeEnum.Zoom)
            {
                return;
            }

            if (drillEventArgs.Action != DrillInAction.MouseWheel)
            {
                return;
            }

            // A zero-width selection, or one lying entirely at or below zero, has nothing to drill
            // into.
            if (drillEventArgs.XDiagramCurrentValue == drillEventArgs.XDiagramStartValue)
            {
                return;
            }

            if ((drillEventArgs.XDiagramCurrentValue <= 0) && (drillEventArgs.XDiagramStartValue <= 0))
            {
                return;
            }

            float startPoint = 0;
            float endPoint = 0;
            // Example: a drag from 7 back to 3 gives startPoint 3 and endPoint 7, so the range
            // code always receives start ≤ end.
            if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
            {
                startPoint = (float)drillEventArgs.XDiagramStartValue;
                endPoint = (float)drillEventArgs.XDiagramCurrentValue;
            }
            else
            {
                startPoint = (float)drillEventArgs.XDiagramCurrentValue;
                endPoint = (float)drillEventArgs.XDiagramStartValue;
            }

            // Negative positions are clamped so the selection starts no earlier than the first
            // bar.
            if (startPoint < 0)
            {
                startPoint = 0;
            }

            if (endPoint < 0)
            {
                endPoint = 0;
            }

            DrillInCalculateMinMaxRange(startPoint, endPoint);
            // The new ranges are already stored in each parameter's StatisticsData when the data
            // is requested again.
            _chartViewModel.GetInvestigationViewChartData(true, true);
        }

        private void DrillInCalculateMinMaxRange(float startPoint, float endPoint)
        {
            // Clearing the manual min/max lets the new LowRange/HighRange set below decide the
            // range of the next query.
            StatisticsChartVM.StatisticsChartDataSource.MinRange = null;
            StatisticsChartVM.StatisticsChartDataSource.MaxRange = null;

            // Each registered X axis is mapped separately, so parameters in different units each
            // get their own value window from the same drag positions.
            foreach (var unitsCode in _unitsToXAxisMap.Keys)
            {
                // In normalised mode the percentage axis is shared by every parameter that can be
                // normalised, so those are selected by normalisability instead of by their own
                // units code.
                var axisXParams = _chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized && unitsCode == UnitsEnum.Percentage.ToString()
                    ? _paramSourceToSeries.Keys.Where(x => CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, x.GetUnitsCode()))
                    : _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);

                // The combined min/max is built from the stored axis-unit ranges of the visible
                // parameters, the same values the X labels were drawn from. Drag positions and
                // labels therefore agree.
                float minValue, maxValue;
                CalculateParametersListMinMax(axisXParams, out minValue, out maxValue);

                var delta = maxValue - minValue;
                // The drag positions are bar indexes on an axis running 0..NumOfRanges, so they
                // are mapped proportionally onto the combined min..max of the parameters on this
                // axis. Example: min 200, max 260, 10 ranges, drag 2..5 gives 212..230.
                var min = minValue + delta * ((float)startPoint / (float)StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
                var max = minValue + delta * ((float)endPoint / (float)StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);

                foreach (var unit in axisXParams)
                {
                    var statisticsData = unit.Data as StatisticsData;
                    if (statisticsData != null)
                    {
                        var lowRange = min;
                        var highRange = max;
                        // For normalised parameters the axis values are percent of nominal, so
                        // they are converted back to real values. Example: 105% of a 230 nominal
                        // gives 241.5.
                        if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unit.GetUnitsCode()))
                        {
                            lowRange = min * statisticsData.Nominal / 100f;
                            highRange = max * statisticsData.Nominal / 100f;
                        }

                        statisticsData.LowRange = lowRange;
                        statisticsData.HighRange = highRange;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all series, maps and grid rows when a query starts. The data-updated handler
        /// rebuilds them when results arrive.
        /// </summary>
        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            this.ClearChartItems();
        }

        protected override void SetChartDiagram()
        {
            base.SetChartDiagram();
        }

        /// <summary>
        /// Builds the two Y axes. The primary axis holds bar heights in percent, and
        /// SetStatisticsMaxAxisY sets its range later. The far-side secondary axis is fixed at
        /// 0..100 for the cumulative lines.
        /// </summary>
        protected override void CreateAxisY()
        {
            var diagram = _chart.Diagram as XYDiagram2D;
            // Create primary axis y
            var axisY = new AxisY2D();
            axisY.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
            axisY.TickmarksMinorVisible = false;
            axisY.Label = new AxisLabel();
            axisY.Label.TextPattern = "{V}%";
            axisY.Title = new AxisTitle();
            axisY.Title.Content = RELATIVE_STATISTICS_CAPTION;
            axisY.WholeRange = new Range();
            // Zero side margins put 0 at the bottom edge of the plot, so bars rise from the X axis
            // line with no gap.
            axisY.WholeRange.SideMarginsValue = 0d;
            axisY.VisualRange = new Range();
            axisY.VisualRange.SideMarginsValue = 0d;
            diagram.AxisY = axisY;

            // Create secondary axis y - for cumulative series
            var secondaryAxisY = new SecondaryAxisY2D();
            secondaryAxisY.GridLinesVisible = false;
            secondaryAxisY.TickmarksMinorVisible = false;
            secondaryAxisY.Alignment = AxisAlignment.Far;
            secondaryAxisY.Label = new AxisLabel();
            secondaryAxisY.Label.TextPattern = "{V}%";
            secondaryAxisY.Title = new AxisTitle();
            secondaryAxisY.Title.Content = CUMULATIVE_STATISTICS_CAPTION;
            secondaryAxisY.WholeRange = new Range();
            secondaryAxisY.WholeRange.SideMarginsValue = 0d;
            // Only the whole range is fixed at 0..100 here. The visual range keeps its default.
            secondaryAxisY.WholeRange.SetMinMaxValues(0, 100);
            secondaryAxisY.VisualRange = new Range();
            secondaryAxisY.VisualRange.SideMarginsValue = 0d;
            diagram.SecondaryAxesY.Add(secondaryAxisY);
            // Kept in a field because AddSeries, RemoveSeries, ResetZoom and the status handler
            // address this axis directly.
            _cumulativeAxisY = secondaryAxisY;

            SetAxisYInterlaced();
        }

        protected override void RecalculateAxisXMinMax(string unitsCode)
        {
            //do nothing
        }

        protected override void RecalculateAxisYMinMax(string unitsCode)
        {
            //do nothing
        }

        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            return new List<CustomAxisLabel>();
        }

        /// <summary>
        /// Shows an X axis while at least one parameter on it is visible. For normalisable or
        /// percentage units the check covers every such parameter and targets the Percentage axis.
        /// Otherwise it covers only parameters with exactly these units and their own axis.
        /// </summary>
        protected override void SetAxisVisibility(string unitsCode)
        {
            var canAxisBeMerged = CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode);
            if (canAxisBeMerged)
            {
                var visible = false;
                foreach (var ds in _paramSourceToSeries.Keys)
                {
                    var dsUnitsCode = ds.GetUnitsCode();
                    if (CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitsCode) || (dsUnitsCode == UnitsEnum.Percentage.ToString()))
                    {
                        if (ds.IsVisible)
                        {
                            visible = true;
                            break;
                        }
                    }
                }
                AxisX2D percentageAxisX;
                // Nothing is changed when the key is absent, for example when every parameter with
                // these units was hidden when it was added.
                if (_unitsToXAxisMap.TryGetValue(UnitsEnum.Percentage.ToString(), out percentageAxisX))
                {
                    percentageAxisX.Visible = visible;
                }
            }
            else
            {
                var current = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);

                var visible = false;
                foreach (var ds in current)
                {
                    if (ds.IsVisible)
                    {
                        visible = true;
                        break;
                    }
                }
                AxisX2D unitsAxisX;
                if (_unitsToXAxisMap.TryGetValue(unitsCode, out unitsAxisX))
                {
                    unitsAxisX.Visible = visible;
                }
            }
        }

        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Changes this behavior raised itself are ignored so they are not applied twice.
            if (args.Source == DataVisualStateUpdatedEventSender.StatisticsChart)
            {
                return;
            }

            // Only parameter data sources have series in this chart, so other sources are ignored.
            var parameterDataSource = source as MeasurementParameterDataSource;
            if (parameterDataSource == null)
            {
                return;
            }

            Tuple<XYSeries2D, XYSeries2D> series;
            if (_paramSourceToSeries.TryGetValue(parameterDataSource, out series))
            {
                if (args.IsVisibilityUpdated)
                {
                    series.Item1.Visible = parameterDataSource.IsVisible;
                    series.Item2.Visible = parameterDataSource.IsVisible;
                    string unitsCode = parameterDataSource.GetUnitsCode();
                    // Axis visibility and the Y maximum are recomputed because both consider only
                    // visible parameters. Hiding the tallest histogram lowers the Y axis, and
                    // showing it raises the axis again.
                    SetAxisVisibility(unitsCode);
                    RecalculateAxisXMinMax(unitsCode);
                    SetStatisticsMaxAxisY();

                    // The grid is refreshed so CustomRowFilter applies the new visibility to the
                    // statistics rows.
                    _statisticsDataGrid.RefreshData();
                }

                if (args.IsColorUpdated)
                {
                    // A cleared colour leaves the current brushes as they are.
                    if (parameterDataSource.Color != null)
                    {
                        // Each series gets its own brush built from the same colour, so bars and
                        // line always match.
                        series.Item1.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
                        series.Item2.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cumulative line for a parameter. There is one point per bucket, with X as the
        /// bucket index and Y as the running sum of bucket percentages. It is then named by the
        /// same rules as the relative series.
        /// </summary>
        protected XYSeries2D CreateCumulativeSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            var series = new LineSeries2D();
            if (parameterDataSource.Color != null)
            {
                series.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
            }

            var displayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource);
            series.DisplayName = displayName + " " + CUMULATIVE_STATISTICS_CAPTION;
            // The empty pattern is used because chart_CustomDrawCrosshair writes the label text
            // itself.
            series.CrosshairLabelPattern = string.Empty;
            // A numerical argument scale keeps bucket indexes as numbers, so the points sit on the
            // 0..NumOfRanges X axis.
            series.ArgumentScaleType = ScaleType.Numerical;

            var statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNeedNormalize)
                {
                    series.DisplayName += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal + "]";
                }

                if (statisticsData.Values != null)
                {
                    float cumulativeValue;
                    // take in account to have in the graph what was before last point
                    if (StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                    {
                        // In Global state the curve starts from the share of samples that lie
                        // before the first shown range, so the cumulative line reflects everything
                        // below the visible window instead of starting at zero.
                        cumulativeValue = (float)statisticsData.RangeStatistics.CountPreviousValues / (float)statisticsData.GlobalStatistics.Count * 100;
                    }
                    else
                    {
                        cumulativeValue = 0;
                    }

                    for (int i = 0; i < statisticsData.Values.Count; ++i)
                    {
                        float value = float.MinValue;
                        if (StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                        {
                            // Each bucket count is turned into a percentage of all samples.
                            // Example: 30 of 600 samples gives 5%. The divisor is the global count
                            // in Global state and the range count otherwise.
                            value = (float)statisticsData.Values[i] / (float)statisticsData.GlobalStatistics.Count * 100;
                        }
                        else
                        {
                            value = (float)statisticsData.Values[i] / (float)statisticsData.RangeStatistics.Count * 100;
                        }

                        cumulativeValue += value;

                        // Float sums of many percentages can overshoot 100 slightly; anything
                        // between 100 and 101 is clamped to 100 so the curve ends on the
                        // cumulative axis maximum. Values of 101 or more are left as they are.
                        if ((cumulativeValue > 100) && (cumulativeValue < 101))
                        {
                            cumulativeValue = 100;
                        }

                        // Example in Global state: 600 samples, 60 of them before the window, and
                        // buckets of 30 and 90 give a start of 10% and points 15 at index 0 and 30
                        // at index 1.
                        var point = new SeriesPoint(i, cumulativeValue);
                        series.Points.Add(point);
                    }
                }
            }

            // A non-empty generated statistics name replaces the plain name built above, and a
            // stored custom name applied next has the last word.
            displayName = CreateStatisticParameterLegendName(ChartDataSource, parameterDataSource, series, false);
            if (!string.IsNullOrEmpty(displayName))
            {
                series.DisplayName = displayName;
            }

            // custom name is used
            if (!string.IsNullOrEmpty(parameterDataSource.CumulativeSeriesCustomLegendName))
            {
                series.DisplayName = parameterDataSource.CumulativeSeriesCustomLegendName;
            }

            return series;
        }

        /// <summary>
        /// Builds the bar series for a parameter. Each bucket becomes a range bar from 0 up to its
        /// percentage at X equal to the bucket index. It is named with the same order of plain
        /// name, generated name and custom name as the cumulative line.
        /// </summary>
        protected XYSeries2D CreateRelativeSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            var series = new RangeBarOverlappedSeries2D();
            if (parameterDataSource.Color != null)
            {
                series.Brush = new SolidColorBrush((Color)parameterDataSource.Color);
            }

            var displayName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource);
            series.DisplayName = displayName + " " + RELATIVE_STATISTICS_CAPTION;
            series.CrosshairLabelPattern = string.Empty;
            series.ArgumentScaleType = ScaleType.Numerical;

            var statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNeedNormalize)
                {
                    series.DisplayName += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal + "]";
                }

                if (statisticsData.Values != null)
                {
                    for (int i = 0; i < statisticsData.Values.Count; i++)
                    {
                        SeriesPoint point = null;
                        // NaN buckets become points with NaN for both coordinates so the chart
                        // leaves a gap instead of drawing a bar.
                        if (float.IsNaN(statisticsData.Values[i]))
                        {
                            point = new SeriesPoint(i, double.NaN);
                            RangeBarSeries2D.SetValue2(point, double.NaN);

                        }
                        else
                        {
                            var value = float.MinValue;
                            if (StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                            {
                                // Example: 45 of 900 samples gives a 5% bar in Global state. In
                                // Range state the same 45 is divided by the range count.
                                value = (float)statisticsData.Values[i] / (float)statisticsData.GlobalStatistics.Count * 100;
                            }
                            else
                            {
                                value = (float)statisticsData.Values[i] / (float)statisticsData.RangeStatistics.Count * 100;
                            }
                            // Each bar spans 0..value, with value set as the second coordinate of
                            // the range bar.
                            point = new SeriesPoint(i, 0d);
                            RangeBarSeries2D.SetValue2(point, value);
                        }

                        series.Points.Add(point);
                    }
                }
            }

            // create default name. should was calucalte before
            displayName = CreateStatisticParameterLegendName(ChartDataSource, parameterDataSource, series, true);
            if (!string.IsNullOrEmpty(displayName))
            {
                series.DisplayName = displayName;
            }

            // custom name is used
            if (!string.IsNullOrEmpty(parameterDataSource.RelativeSeriesCustomLegendName))
            {
                series.DisplayName = parameterDataSource.RelativeSeriesCustomLegendName;
            }

            return series;
        }

        #region


        /// <summary>
        /// Applies a parameter sorting type to every component that has a parameter container.
        /// Series of the selected group are switched on when their parameter is visible, and series
        /// of the other groups are switched off. Only series visibility changes.
        /// </summary>
        protected void SetSeriesVisibilityByMeasurementParameterSortingType(MeasurementParameterSortingType parameterSortingType)
        {
            var componentIDs = _chartViewModel.ChartDataSource.GetAllComponentsIDs();
            if (componentIDs == null || componentIDs.Count() == 0)
            {
                return;
            }

            foreach (var componentID in componentIDs)
            {
                ComponentParametersContainer paramContainer;
                // Components without a parameter container in the parameters data source are
                // skipped.
                if (StatisticsChartVM.ParametersChartDataSource.TryGetParameterContainer(componentID, out paramContainer))
                {
                    // Each case hides the series of the other two groups in that component.
                    // Undefined hides nothing and shows every visible parameter.
                    switch (parameterSortingType)
                    {
                        case MeasurementParameterSortingType.ParamByChannels:
                            DisplayChannelParameterSeries(paramContainer);
                            break;
                        case MeasurementParameterSortingType.ParamByFeeders:
                            DisplayNetworkFeederParameterSeries(paramContainer);
                            break;
                        case MeasurementParameterSortingType.ParamCustom:
                            DisplayCustomParameterSereis(paramContainer);
                            break;
                        case MeasurementParameterSortingType.Undefined:
                            DisplayAllParameterSeriers(paramContainer);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Switches on both series of every visible parameter in the channel, feeder and custom
        /// groups. Series of hidden parameters are left unchanged.
        /// </summary>
        protected void DisplayAllParameterSeriers(ComponentParametersContainer paramsContainer)
        {
            Tuple<XYSeries2D, XYSeries2D> seriesTuple = null;
            foreach (var param in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }

            foreach (var param in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }

            foreach (var param in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hides channel and feeder series and shows custom series whose parameter is visible.
        /// </summary>
        protected void DisplayCustomParameterSereis(ComponentParametersContainer paramsContainer)
        {
            Tuple<XYSeries2D, XYSeries2D> seriesTuple = null;
            foreach (var param in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }

            foreach (var param in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }

            foreach (var param in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hides channel and custom series and shows feeder series whose parameter is visible.
        /// </summary>
        protected void DisplayNetworkFeederParameterSeries(ComponentParametersContainer paramsContainer)
        {
            Tuple<XYSeries2D, XYSeries2D> seriesTuple = null;
            foreach (var param in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }
            foreach (var param in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }

            foreach (var param in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows channel series whose parameter is visible and hides feeder and custom series.
        /// </summary>
        protected void DisplayChannelParameterSeries(ComponentParametersContainer paramsContainer)
        {
            Tuple<XYSeries2D, XYSeries2D> seriesTuple = null;
            foreach (var param in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple) && param.IsVisible)
                {
                    seriesTuple.Item1.Visible = true;
                    seriesTuple.Item2.Visible = true;
                }
            }
            foreach (var param in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }

            foreach (var param in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(param, out seriesTuple))
                {
                    seriesTuple.Item1.Visible = false;
                    seriesTuple.Item2.Visible = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// to support old version legend update attribute
        /// </summary>
        private void UpdateChartLegend()
        {
            // For each parameter a stored custom name wins over the generated statistics name.
            // Relative and cumulative names are decided independently.
            foreach (var relPair in _paramSourceToSeries)
            {
                var relSeries = relPair.Value.Item1;
                var relDisplayName = CreateStatisticParameterLegendName(ChartDataSource, relPair.Key, relSeries, true);
                if (!string.IsNullOrEmpty(relPair.Key.RelativeSeriesCustomLegendName))
                {
                    relSeries.DisplayName = relPair.Key.RelativeSeriesCustomLegendName;
                }
                else
                {
                    // Map values are XYSeries2D, so CreateStatisticParameterLegendName never takes
                    // its empty-string branch here.
                    relSeries.DisplayName = relDisplayName;
                }

                var cumSeries = relPair.Value.Item2;
                var cumDisplayName = CreateStatisticParameterLegendName(ChartDataSource, relPair.Key, cumSeries, false);
                if (!string.IsNullOrEmpty(relPair.Key.CumulativeSeriesCustomLegendName))
                {
                    cumSeries.DisplayName = relPair.Key.CumulativeSeriesCustomLegendName;
                }
                else
                {
                    cumSeries.DisplayName = cumDisplayName;
                }
            }
        }

        /// <summary>
        /// Just calculate labels to make sure it will be available which points are displayed
        /// </summary>
        protected void CalculateAxisLabels()
        {
            // In normalised mode on a chart type that allows it, all normalisable and percentage
            // parameters are labelled together on the Percentage axis and the rest by their own
            // units. Otherwise each registered units key is labelled from its own parameters.
            if ((_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized) && CommonChartUtils.IsChartNorminalizationAllowed(_chartViewModel.ChartType))
            {
                var axisXParams = new List<MeasurementParameterDataSource>();
                foreach (var ds in _paramSourceToSeries.Keys)
                {
                    if (!CommonChartUtils.IsUnitNorminalizationAllowed(ds.GetUnitsCode()) && (ds.GetUnitsCode() != UnitsEnum.Percentage.ToString()))
                    {
                        continue;
                    }
                    axisXParams.Add(ds);
                }
                SetCustomLabelsByUnit(UnitsEnum.Percentage.ToString(), axisXParams);
                // Except never returns null, so the labels for the non-percentage axes are always
                // rebuilt.
                if (_paramSourceToSeries.Keys.Except(axisXParams) != null)
                {
                    foreach (var unitsCode in _unitsToXAxisMap.Keys)
                    {
                        if (unitsCode != UnitsEnum.Percentage.ToString())
                        {
                            var truncateAxisXParams = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                            SetCustomLabelsByUnit(unitsCode, truncateAxisXParams);
                        }
                    }
                }
            }
            else
            {
                foreach (var unitsCode in _unitsToXAxisMap.Keys)
                {
                    // Outside normalised mode a parameter's units code is its axis key, so
                    // matching on the code finds every parameter on that axis.
                    var axisXParams = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                    SetCustomLabelsByUnit(unitsCode, axisXParams);
                }
            }
        }

        /// <summary>
        /// Replaces the custom labels of one X axis. A label goes on every stepSize-th bar from
        /// index 2, and each shows the midpoint of that bar's interval in the combined range of the
        /// given parameters. An empty or null list leaves the axis unchanged.
        /// </summary>
        private void SetCustomLabelsByUnit(string unitsCode, IEnumerable<MeasurementParameterDataSource> axisXParams)
        {
            if ((axisXParams == null) || (axisXParams.Count() == 0))
            {
                return;
            }

            float min = float.MaxValue;
            float max = float.MinValue;
            CalculateParametersListMinMax(axisXParams, out min, out max);
            // Roughly DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT labels are shown. Example: 50 ranges
            // gives a label every 10 bars starting at index 2. Fewer than 5 ranges would give a
            // step of 0, so it is forced to 1 to keep the loop moving.
            var stepSize = (int)StatisticsChartVM.StatisticsChartDataSource.NumOfRanges / DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT;
            if (stepSize <= 0)
            {
                stepSize = 1;
            }

            var units = unitsCode;
            var unitsEnumValue = UnitsEnum.Undefined;
            // A units code that parses as UnitsEnum is shown by its description. Any other code is
            // shown as it is.
            if (Enum.TryParse<UnitsEnum>(unitsCode, out unitsEnumValue))
            {
                units = EnumHelper.Description(unitsEnumValue);
            }

            // Percentage axes use the percentage decimal places and all others the general number
            // decimal places. A failed parse leaves Undefined and takes the general setting.
            var decimalPlaces = unitsEnumValue == UnitsEnum.Percentage ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            var customLabels = new List<CustomAxisLabel>();
            // Example: 10 ranges gives step 2 and labels at bars 2, 4, 6 and 8.
            for (int i = DEFAULT_AXIS_X_START_INDEX; i < StatisticsChartVM.StatisticsChartDataSource.NumOfRanges; i += stepSize)
            {
                // Example: a combined range of 200..260 with 10 ranges puts bar 2 at 212..218, so
                // its label reads 215.
                var range = MapPointIndexToRange(min, max, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges, i);
                // Each label shows the midpoint value of its bar instead of the bar index.
                double opa = (range.Item1 + range.Item2) / 2;
                if (unitsCode == UnitsEnum.PowerFactor.ToString())
                {
                    units = EnumHelper.Description(unitsEnumValue);
                    var mode = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    // units is reset on each pass because this call takes it by ref and can change
                    // it, which would otherwise carry over to the next label. The mode comes from
                    // the workspace investigation settings.
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref opa, mode);
                }
                else if (unitsCode == UnitsEnum.Angle.ToString())
                {
                    // Angle values are converted for the configured angle mode, and the unit text
                    // is replaced to match that mode.
                    opa = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(opa, FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    units = CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                }

                string pointValue = NumericFormatUtils.Format(opa, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                customLabels.Add(new CustomAxisLabel(i, pointValue));
            }

            // Labels are swapped inside one BeginInit/EndInit so the axis redraws once.
            _chart.Diagram.BeginInit();
            // The indexer needs unitsCode to be a registered key. CalculateAxisLabels passes map
            // keys or the Percentage key.
            _unitsToXAxisMap[unitsCode].CustomLabels.Clear();
            _unitsToXAxisMap[unitsCode].CustomLabels.AddRange(customLabels);
            _chart.Diagram.EndInit();
        }

        /// <summary>
        /// Rewrites the crosshair text for each hovered series. The header names the parameter and
        /// the value interval of the bar under the cursor, and the label shows the series value in
        /// percent. The default group header is hidden. Exceptions are logged and swallowed so
        /// drawing continues.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            Tuple<float, float> range;
            var headerTextTemplate = string.Empty;

            bool headerTextSet = false;

            try
            {
                if ((e.CrosshairElementGroups != null) && (e.CrosshairElementGroups.Count > 0))
                {
                    var crosshairElementGroup = e.CrosshairElementGroups[0];
                    if (crosshairElementGroup.HeaderElement != null)
                    {
                        crosshairElementGroup.HeaderElement.Visible = false;
                    }

                    for (var i = 0; i < crosshairElementGroup.CrosshairElements.Count; i++)
                    {
                        var crosshairElement = crosshairElementGroup.CrosshairElements[i];
                        // Series without a parameter tag keep their default crosshair text.
                        var parameter = crosshairElement.Series.Tag as MeasurementParameterDataSource;
                        if (parameter != null)
                        {
                            var statisticsData = parameter.Data as StatisticsData;
                            if (statisticsData != null)
                            {
                                // The crosshair argument is the bar index, so the index is turned
                                // back into the value interval of that bar from the current
                                // LowRange/HighRange.
                                range = MapPointIndexToRange(statisticsData.LowRange, statisticsData.HighRange, StatisticsChartVM.StatisticsChartDataSource.NumOfRanges, (float)crosshairElement.SeriesPoint.NumericalArgument);
                                var units = string.Empty;
                                ushort decimalPlaces;
                                var percentagePercigionFormat = LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;
                                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameter.GetUnitsCode()))
                                {
                                    units = EnumHelper.Description(UnitsEnum.Percentage);
                                    headerTextTemplate = " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal + "]";

                                    // Example: an interval of 207..230 with nominal 230 becomes
                                    // 90..100 percent, matching the normalised axis.
                                    var currentMinRange = range.Item1 / statisticsData.Nominal * 100;
                                    var currentMaxRange = range.Item2 / statisticsData.Nominal * 100;
                                    range = new Tuple<float, float>(currentMinRange, currentMaxRange);
                                    decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                                    percentagePercigionFormat = LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;

                                }
                                else
                                {
                                    units = parameter.Units;
                                    headerTextTemplate = string.Empty;
                                    decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                                }

                                double min = range.Item1;
                                var currentUnit = units;
                                double max = range.Item2;
                                var currentUnit2 = units;
                                var mode = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                                // Each end goes through the power factor conversion with its own
                                // copy of the unit, because the call can change the unit text per
                                // value.
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref currentUnit, ref min, mode);
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref currentUnit2, ref max, mode);
                                var labelElementText = string.Empty;
                                var seriesValue = 0d;
                                var dispalyName = CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameter);

                                // Bars show a "min - max" interval. The first bar sets the header
                                // and later bars append a line, so several parameters share one
                                // header.
                                if (crosshairElement.Series is RangeBarOverlappedSeries2D)
                                {
                                    var minString = NumericFormatUtils.Format(min, currentUnit, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                                    var maxString = NumericFormatUtils.Format(max, currentUnit2, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                                    labelElementText = minString + " - " + maxString;
                                    // Value2 holds the bar top, which is the bucket percentage set
                                    // in CreateRelativeSeries.
                                    seriesValue = RangeBarSeries2D.GetValue2(crosshairElement.SeriesPoint);
                                    if (!headerTextSet)
                                    {
                                        crosshairElement.LabelElement.HeaderText = dispalyName + headerTextTemplate + " " + labelElementText;
                                        headerTextSet = true;
                                    }
                                    else
                                    {
                                        crosshairElement.LabelElement.HeaderText += "\n" + dispalyName + headerTextTemplate + " " + labelElementText;
                                    }
                                    crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + string.Format(percentagePercigionFormat, seriesValue) + "%";
                                }
                                // A line point shows only the upper end of the interval, because
                                // its cumulative value counts everything up to the end of that
                                // bar.
                                if (crosshairElement.Series is LineSeries2D)
                                {
                                    labelElementText = NumericFormatUtils.Format(max, currentUnit2, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                                    seriesValue = crosshairElement.SeriesPoint.Value;
                                    // The line sets the header only when no bar in this group set
                                    // it before.
                                    if (!headerTextSet)
                                    {
                                        crosshairElement.LabelElement.HeaderText = dispalyName + headerTextTemplate + " " + labelElementText;
                                        headerTextSet = true;
                                    }
                                    crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + string.Format(percentagePercigionFormat, seriesValue) + "%";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        #region Additional

        /// <summary>
        /// create statistics data grid 
        /// </summary>
        protected override void SetAdditionalStructures()
        {
            // The grid and its resources are set up only when the behavior is attached to a view
            // containing a grid named statisticsDataGrid.
            var grid = AssociatedObject;
            if (grid == null)
            {
                return;
            }

            _statisticsDataGrid = (GridControl)grid.FindName("statisticsDataGrid");
            if (_statisticsDataGrid == null)
            {
                return;
            }

            Uri uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            // LoadComponent resolves the relative pack URI inside the module assembly.
            _resources = Application.LoadComponent(uri) as ResourceDictionary;

            InitGrid();
        }

        /// <summary>
        /// Hooks the row filter, sets the initial visibility from the saved display setting, then
        /// builds the columns and the table view.
        /// </summary>
        private void InitGrid()
        {
            _statisticsDataGrid.CustomRowFilter += _statisticsDataGrid_CustomRowFilter;
            _statisticsDataGrid.Visibility = StatisticsChartVM.ChartDisplaySettings.IsStatisticsDataVisible == true ? Visibility.Visible : Visibility.Collapsed;

            CreateGridColumns();
            CreateTableView();
        }

        /// <summary>
        /// Rows that are not StatisticsDataItemViewModel are left unhandled, so the grid's own
        /// filtering applies to them.
        /// </summary>
        private void _statisticsDataGrid_CustomRowFilter(object sender, DevExpress.Xpf.Grid.RowFilterEventArgs e)
        {
            var item = _statisticsDataGrid.GetRowByListIndex(e.ListSourceRowIndex) as StatisticsDataItemViewModel;
            if (item != null)
            {
                // A grid row is shown only while its parameter is visible on the chart.
                e.Visible = item.ParameterDataSource.IsVisible;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds ten columns whose field names are the StatisticsDataGridColumnType names, so each
        /// binds to the row property with that name. Headers come from the enum descriptions,
        /// except the two percentile columns, which also keep references for later header updates.
        /// </summary>
        private void CreateGridColumns()
        {
            var column = new GridColumn();
            column.Width = 200;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.ParameterDisplayName.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.ParameterDisplayName);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Nominal.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Nominal);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 50;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Count.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Count);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 120;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Mean.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Mean);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Median.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Median);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.StdDeviation.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.StdDeviation);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Min.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Min);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 150;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Max.ToString();
            column.Header = EnumHelper.Description(StatisticsDataGridColumnType.Max);
            _statisticsDataGrid.Columns.Add(column);

            column = new GridColumn();
            column.Width = 100;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.NetworkCategoryLow.ToString();
            // Example: PercentageLow 5 with the default caption gives the header "5% Low".
            column.Header = StatisticsChartVM.StatisticsChartDataSource.PercentageLow + PERCENTAGE_LOW_CAPTION;
            _statisticsDataGrid.Columns.Add(column);
            _percentageLowColumn = column;

            column = new GridColumn();
            column.Width = 100;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.NetworkCategoryHigh.ToString();
            column.Header = StatisticsChartVM.StatisticsChartDataSource.PercentageHigh + PERCENTAGE_HIGH_CAPTION;
            _statisticsDataGrid.Columns.Add(column);
            _percentageHighColumn = column;
        }

        /// <summary>
        /// Builds a read-only table view. Editing, sorting, grouping, filtering, column moving, the
        /// column menu and the search panel are off, navigation selects whole rows, and styles come
        /// from the module resources.
        /// </summary>
        private void CreateTableView()
        {
            var tableView = new TableView();
            tableView.IsColumnMenuEnabled = false;
            tableView.AllowBestFit = true;
            tableView.AllowGrouping = false;
            tableView.AllowColumnMoving = false;
            tableView.AllowColumnFiltering = false;
            tableView.AllowMoveColumnToDropArea = false;
            tableView.ShowGroupPanel = false;
            tableView.BestFitMode = DevExpress.Xpf.Core.BestFitMode.Smart;
            tableView.ShowSearchPanelFindButton = false;
            tableView.ShowSearchPanelMode = ShowSearchPanelMode.Never;
            tableView.AllowEditing = false;
            tableView.AllowSorting = false;
            // Both styles come from the dictionary loaded in SetAdditionalStructures.
            tableView.ColumnHeaderContentStyle = (Style)_resources["tableHeaderContentStyle"];
            tableView.RowStyle = (Style)_resources["optimizedTableRowContentStyle"];
            tableView.NavigationStyle = GridViewNavigationStyle.Row;
            _statisticsDataGrid.View = tableView;
        }

        /// <summary>
        /// Appends one grid row for a parameter. The row is told whether the parameter's component
        /// has at least two feeders. A missing view model, data source or container counts as no.
        /// </summary>
        private void AddStatisticsData(MeasurementParameterDataSource parameterDataSource, bool isNormalizedMode)
        {
            if (_statisticsDataGrid == null)
            {
                return;
            }

            var isComponentHasNetworkLineSelector = false;
            ComponentParametersContainer componentParametersContainer = null;
            if ((StatisticsChartVM != null) && (StatisticsChartVM.ParametersChartDataSource != null) && StatisticsChartVM.ParametersChartDataSource.TryGetParameterContainer(parameterDataSource.ComponentID, out componentParametersContainer) && (componentParametersContainer.ComponentHasAtLeastTwoFeeders))
            {
                isComponentHasNetworkLineSelector = true;
            }

            var item = new StatisticsDataItemViewModel(parameterDataSource, StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState, isNormalizedMode, isComponentHasNetworkLineSelector, true);
            var dataSource = _statisticsDataGrid.ItemsSource as ObservableCollection<StatisticsDataItemViewModel>;
            if (dataSource == null)
            {
                dataSource = new ObservableCollection<StatisticsDataItemViewModel>();
            }
            // Rows are appended to the existing collection; a new collection is made only when
            // there is none yet.
            dataSource.Add(item);
            // The assignment matters the first time, when the collection is new. Afterwards the
            // same instance is reassigned.
            _statisticsDataGrid.ItemsSource = dataSource;
        }

        /// <summary>
        /// Rows are matched with Equals on the parameter data source, and the collection is changed
        /// in place.
        /// </summary>
        private void RemoveStatisticsData(MeasurementParameterDataSource parameterDataSource)
        {
            if (_statisticsDataGrid == null)
            {
                return;
            }

            var dataSource = _statisticsDataGrid.ItemsSource as ObservableCollection<StatisticsDataItemViewModel>;
            if (dataSource != null)
            {
                for (int j = 0; j < dataSource.Count; j++)
                {
                    // Only the first matching row is removed.
                    if (dataSource[j].ParameterDataSource.Equals(parameterDataSource))
                    {
                        dataSource.RemoveAt(j);
                        break;
                    }
                }
                _statisticsDataGrid.ItemsSource = dataSource;
            }
        }

        protected override void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null)
                return;

            // After the base builds its entries, all statistics entries go under the first of
            // them. First() throws when that list is empty.
            base.SetToolsMenu();

            // Statistics-specific entries go under the first tools menu item that the base class
            // builds.
            var menuItem = ToolsPanelMenuItems.First();

            #region Split to Charts

            if( CommonInvestigationUtils.IsCanBeSplitted(_chartViewModel.ChartType))
            {
                var splitToChartsMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
                ICommand menuCommand = new DelegateCommand(SplitToCharts);
                var mi = new BaseMenuItemViewModel(splitToChartsMenuItemTitle, menuCommand);
                // Splitting needs at least two parameters.
                mi.IsEnabled = (_paramSourceToSeries != null) && (_paramSourceToSeries.Count > 1);
                menuItem.Children.Add(mi);
            }

            #endregion

            #region Show/Hide Statistics Data

            var menuItemTitle = string.Empty;
            ICommand command = null;
            // This entry always offers the opposite of the current grid state, and its command
            // rebuilds the menu so the text flips.
            if (StatisticsChartVM.ChartDisplaySettings.IsStatisticsDataVisible == true)
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_HideStatisticsData", "Hide statistics data");
                command = new DelegateCommand(HideStatisticsData);
            }
            else
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_ShowStatisticsData", "Show statistics data");
                command = new DelegateCommand(ShowStatisticsData);
            }

            var itemStatisticsData = new BaseMenuItemViewModel(menuItemTitle, command);
            menuItem.Children.Add(itemStatisticsData);

            #endregion

            #region Range Zoom / Global Zoom

            menuItemTitle = string.Empty;
            command = null;
            // The same toggle pattern applies to Range and Global state: the entry names the state
            // the chart would switch to.
            if (StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Range)
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_GlobalMode", "Global mode");
                command = new DelegateCommand(SetGlobalMode);
            }
            else
            {
                menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_RangeMode", "Range mode");
                command = new DelegateCommand(SetRangeMode);
            }
            var itemZoomMode = new BaseMenuItemViewModel(menuItemTitle, command);
            menuItem.Children.Add(itemZoomMode);


            menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_BackToDefaultRange", "Back to default range");
            // Unlike the state toggle, going back to the default range clears the stored min/max
            // and requests new data.
            command = new DelegateCommand(ZoomOutToGlobalRange);
            var itemZoomOut = new BaseMenuItemViewModel(menuItemTitle, command);
            menuItem.Children.Add(itemZoomOut);

            #endregion

            #region Set range number

            menuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_SetNumberOfRanges", "Set number of ranges");
            // The count is asked for in a dialog, and a new query runs only when the count
            // changes.
            command = new DelegateCommand(ChangeNumberOfRanges);
            var itemSetNumberOfRanges = new BaseMenuItemViewModel(menuItemTitle, command);
            menuItem.Children.Add(itemSetNumberOfRanges);
            #endregion

            #region Bring parameter to front

            // These submenus are built from the parameter map as it is now. They list exactly the
            // parameters present when the menu was last rebuilt.
            var bringToFrontMenuItem = CreateBringSereiesToFrontMenuItem();
            menuItem.Children.Add(bringToFrontMenuItem);

            #endregion // Bring parameter to front

            #region Change series color

            var changeColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            menuItem.Children.Add(changeColorMenuItem);

            #endregion // Change series color

            #region Set percentile values

            var itemPercentileValues = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_ChangePercentageValues", "Change percentage values"), new DelegateCommand(ChangePercentageLowHigh));
            menuItem.Children.Add(itemPercentileValues);

            #endregion

            #region Set min max manualy

            var setMinMaxMI = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_SetRangesMinMaxValues", "Set Min/Max range values"), new DelegateCommand(SetRangesMinMax));
            menuItem.Children.Add(setMinMaxMI);

            #endregion

            #region Include/Exclude Flagged Data

            var includeFlaggedDataMI = this.CreateIncludeExcludeFlaggedDataMenuItem();
            menuItem.Children.Add(includeFlaggedDataMI);

            #endregion // Include/Exclude Flagged Data
        }

        /// <summary>
        /// Shows the grid, stores the choice in the display settings and rebuilds the menu so the
        /// entry becomes "Hide".
        /// </summary>
        protected void ShowStatisticsData()
        {
            _statisticsDataGrid.Visibility = Visibility.Visible;
            StatisticsChartVM.ChartDisplaySettings.IsStatisticsDataVisible = true;
            this.SetToolsMenu();
        }

        /// <summary>
        /// Hides the grid, stores the choice and rebuilds the menu so the entry becomes "Show".
        /// </summary>
        protected void HideStatisticsData()
        {
            _statisticsDataGrid.Visibility = Visibility.Collapsed;
            StatisticsChartVM.ChartDisplaySettings.IsStatisticsDataVisible = false;
            this.SetToolsMenu();
        }

        /// <summary>
        /// In this class the state changes the percentage divisor and the start of the cumulative
        /// curve. The rebuild therefore recomputes series from the workspace data already loaded,
        /// without a new query.
        /// </summary>
        protected void SetRangeMode()
        {
            StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState = StatisticsChartStateEnum.Range;
            this.ChartDataUpdatedEventHandlerAsync();
            this.SetToolsMenu();
        }

        protected void SetGlobalMode()
        {
            StatisticsChartVM.StatisticsChartDataSource.StatisticsChartState = StatisticsChartStateEnum.Global;
            this.ChartDataUpdatedEventHandlerAsync();
            this.SetToolsMenu();
        }

        /// <summary>
        /// Clears the manual range and turns auto-detection back on, so the next request runs
        /// without the drilled-in or entered limits.
        /// </summary>
        protected void ZoomOutToGlobalRange()
        {
            StatisticsChartVM.StatisticsChartDataSource.MinRange = null;
            StatisticsChartVM.StatisticsChartDataSource.MaxRange = null;
            StatisticsChartVM.AutoDetectRange = true;

            _chartViewModel.GetInvestigationViewChartData(true, true);
        }

        protected void ChangeNumberOfRanges()
        {
            var currentNumberOfRanges = StatisticsChartVM.StatisticsChartDataSource.NumOfRanges;
            // A changed range count requires a new query, because the buckets are computed by the
            // data source.
            StatisticsChartVM.StatisticsChartDataSource.NumOfRanges = _chartViewModel.InvestigationDialogController.GetChangeNumberOfRangesCommand(StatisticsChartVM.StatisticsChartDataSource.NumOfRanges);
            // Nothing else happens when the dialog returns the same count.
            if (currentNumberOfRanges != StatisticsChartVM.StatisticsChartDataSource.NumOfRanges)
            {
                StatisticsChartVM.ParentInvestigationView.IsQueryRunning = true;
                // The parent view's query command runs here, with IsQueryRunning set first,
                // instead of the chart-level data request used elsewhere.
                StatisticsChartVM.ParentInvestigationView.QueryCommand.Execute();

                this.SetToolsMenu();
            }
        }

        /// <summary>
        /// Builds a parent entry with one child per parameter. With fewer than two parameters it is
        /// disabled, because reordering a single series changes nothing.
        /// </summary>
        private BaseMenuItemViewModel CreateBringSereiesToFrontMenuItem()
        {
            var bringToFrontMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_BringParameterToFrontMenuItemTitle", "Bring parameter to front"), null);
            if (_paramSourceToSeries.Count < 2)
            {
                bringToFrontMenuItem.IsEnabled = false;
            }
            else
            {
                foreach (var param in _paramSourceToSeries.Keys)
                {
                    // Each lambda captures its own local copy of the parameter.
                    var paramDataSource = param;
                    var bringSeriesToFrontItem = new BaseMenuItemViewModel(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource), new DelegateCommand(() =>
                    {
                        // Each menu command looks up the series tuple from the map when it runs,
                        // so a removed parameter throws KeyNotFoundException here.
                        BringParameterToFrontCommandHandler(_paramSourceToSeries[paramDataSource]);
                    }));
                    bringToFrontMenuItem.Children.Add(bringSeriesToFrontItem);
                }
            }

            return bringToFrontMenuItem;
        }

        private void BringParameterToFrontCommandHandler(Tuple<XYSeries2D, XYSeries2D> tuple)
        {
            var diagram = _chart.Diagram as XYDiagram2D;

            // BeginInit/EndInit wrap the removal and re-adding, so the diagram redraws once.
            diagram.BeginInit();
            diagram.Series.Remove(tuple.Item1);
            diagram.Series.Remove(tuple.Item2);

            // Removing and adding again puts both series last in the collection, so they are drawn
            // on top.
            diagram.Series.Add(tuple.Item1);
            // The cumulative line is added after its bars, so it stays drawn over them, as in
            // AddSeries.
            diagram.Series.Add(tuple.Item2);
            diagram.EndInit();
        }

        #region Change series color implementation

        /// <summary>
        /// Lists every parameter, even a single one. Each child opens the colour dialog for its
        /// parameter.
        /// </summary>
        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            var changeSeriesColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color"), null);
            foreach (var param in _paramSourceToSeries.Keys)
            {
                var paramDataSource = param;
                var changeSeriesColor = new BaseMenuItemViewModel(CommonChartUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource), new DelegateCommand(() =>
                {
                    ChangeColor(paramDataSource);
                }));
                changeSeriesColorMenuItem.Children.Add(changeSeriesColor);
            }
            return changeSeriesColorMenuItem;
        }

        /// <summary>
        /// Change series color
        /// </summary>
        /// <param name="dataSource"></param>
        private void ChangeColor(IDataSourceBase dataSource)
        {
            // The dialog starts from the current colour, and a null result leaves the colour
            // unchanged.
            var newColor = _chartViewModel.InvestigationDialogController.GetColorCommand(dataSource.GetColor());
            if (newColor != null)
            {
                // With the Undefined sender, this behavior's visual-state handler does not skip
                // the resulting event, so the brushes are updated through it.
                dataSource.SetColor(newColor, DataVisualStateUpdatedEventSender.Undefined, true);
            }
        }

        #endregion // Change series color implementation

        private void ChangePercentageLowHigh()
        {
            // The dialog receives the current low and high percentages and returns a (low, high)
            // pair.
            var values = _chartViewModel.InvestigationDialogController.ChangePercentageLowHighCommand(StatisticsChartVM.StatisticsChartDataSource.PercentageLow, StatisticsChartVM.StatisticsChartDataSource.PercentageHigh);
            // The new values are applied when either value changed and lies within 0..100. Both
            // values are then written, including one that failed the check.
            if ((((values.Item1 != StatisticsChartVM.StatisticsChartDataSource.PercentageLow) && (values.Item1 >= 0) && (values.Item1 <= 100)) || ((values.Item2 != StatisticsChartVM.StatisticsChartDataSource.PercentageHigh) && (values.Item2 >= 0) && (values.Item2 <= 100))))
            {
                StatisticsChartVM.StatisticsChartDataSource.PercentageLow = values.Item1;
                StatisticsChartVM.StatisticsChartDataSource.PercentageHigh = values.Item2;
                // Example: current 5/95 and a returned 10/95 are applied and data is requested
                // again. A returned 5/150 is not applied, because its only change is out of range.
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
        }

        /// <summary>
        /// Lets the user edit the stored min/max. In Regular mode the values are shown and stored
        /// unchanged. In other modes they are shown and entered as percent of a nominal and
        /// converted back to real values before storing.
        /// </summary>
        private void SetRangesMinMax()
        {
            float? min = null;
            float? max = null;
            if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Regular)
            {
                min = StatisticsChartVM.StatisticsChartDataSource.MinRange;
                max = StatisticsChartVM.StatisticsChartDataSource.MaxRange;
            }
            else
            {
                // With no stored minimum, min and max stay null when passed to the dialog.
                if (StatisticsChartVM.StatisticsChartDataSource.MinRange.HasValue)
                {
                    foreach (var ds in ((MeasurementParametersChartDataSource)StatisticsChartVM.StatisticsChartDataSource).GetAllParameterSeriesDataSourceList())
                    {
                        try
                        {
                            var stat = ds.Data as StatisticsData;
                            // Nominal-based values are converted using the first parameter whose
                            // nominal is non-zero. Parameters that fail, for example with no
                            // statistics data, are skipped.
                            if (stat.Nominal != 0)
                            {
                                // Example: a stored 207..253 with nominal 230 is shown as 90..110.
                                min = StatisticsChartVM.StatisticsChartDataSource.MinRange / stat.Nominal * 100;
                                max = StatisticsChartVM.StatisticsChartDataSource.MaxRange / stat.Nominal * 100;
                                break;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }

            var minMax = _chartViewModel.InvestigationDialogController.SetMinMaxValuesCommand(min, max);
            // Nothing is stored or requested when the returned pair equals the stored values.
            if ((minMax.Item1 != StatisticsChartVM.StatisticsChartDataSource.MinRange) || (minMax.Item2 != StatisticsChartVM.StatisticsChartDataSource.MaxRange))
            {
                if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Regular)
                {
                    StatisticsChartVM.StatisticsChartDataSource.MinRange = minMax.Item1;
                    StatisticsChartVM.StatisticsChartDataSource.MaxRange = minMax.Item2;
                }
                else
                {
                    foreach (var ds in ((MeasurementParametersChartDataSource)StatisticsChartVM.StatisticsChartDataSource).GetAllParameterSeriesDataSourceList())
                    {
                        try
                        {
                            var stat = ds.Data as StatisticsData;
                            // In normalised mode the entered percentages are converted to real
                            // values using the first parameter's nominal.
                            StatisticsChartVM.StatisticsChartDataSource.MinRange = minMax.Item1 * stat.Nominal / 100;
                            // Example: entering 90..110 with nominal 230 stores 207..253.
                            StatisticsChartVM.StatisticsChartDataSource.MaxRange = minMax.Item2 * stat.Nominal / 100;
                            break;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
        }

        /// <summary>
        /// The entry names the opposite of the current flagged-data setting.
        /// </summary>
        private BaseMenuItemViewModel CreateIncludeExcludeFlaggedDataMenuItem()
        {
            string header = string.Empty;
            if (StatisticsChartVM.StatisticsChartDataSource.IncludeFlaggedData == true)
            {
                header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_ExcludeFlaggedData", "Exclude flagged data");
            }
            else
            {
                header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_IncludeFlaggedData", "Include flagged data");
            }

            return new BaseMenuItemViewModel(header, new DelegateCommand(IncludeExcludeFlaggedDataCommandHandler));
        }

        /// <summary>
        /// Toggles flagged-data inclusion and drops every range limit: the manual min/max and each
        /// parameter's stored range. It then turns auto-detection on and requests new data.
        /// </summary>
        private void IncludeExcludeFlaggedDataCommandHandler()
        {
            StatisticsChartVM.StatisticsChartDataSource.IncludeFlaggedData = !StatisticsChartVM.StatisticsChartDataSource.IncludeFlaggedData;
            StatisticsChartVM.StatisticsChartDataSource.MinRange = null;
            StatisticsChartVM.StatisticsChartDataSource.MaxRange = null;
            StatisticsChartVM.StatisticsChartDataSource.AutoDetectRange = true;
            foreach (var ds in ((MeasurementParametersChartDataSource)StatisticsChartVM.StatisticsChartDataSource).GetAllParameterSeriesDataSourceList())
            {
                var stat = ds.Data as StatisticsData;
                // The stored ranges are reset to the widest float span, and
                // IgnoreVMAutoDetectSettings is set before the query is requested.
                if (stat != null)
                {
                    stat.LowRange = float.MinValue;
                    stat.HighRange = float.MaxValue;
                }
            }
            StatisticsChartVM.IgnoreVMAutoDetectSettings = true;
            _chartViewModel.GetInvestigationViewChartData(true, true);
        }

        /// <summary>
        /// A display-mode change rebuilds everything locally, because normalisation, axis keys,
        /// labels and legend names all depend on the mode.
        /// </summary>
        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            this.ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Returns both Y axes and every registered X axis to automatic ranges. Explicit ranges are
        /// set again by the next SetStatisticsMaxAxisY or AddSeries.
        /// </summary>
        protected override void ResetZoom(XYDiagram2D diagram)
        {
            if (diagram.AxisY != null)
            {
                diagram.AxisY.WholeRange.SetAuto();
                diagram.AxisY.VisualRange.SetAuto();
            }

            if (_cumulativeAxisY != null)
            {
                _cumulativeAxisY.WholeRange.SetAuto();
                _cumulativeAxisY.VisualRange.SetAuto();
            }

            foreach (var unitsCode in _unitsToXAxisMap.Keys)
            {
                if (_unitsToXAxisMap[unitsCode].WholeRange != null)
                {
                    _unitsToXAxisMap[unitsCode].WholeRange.SetAuto();
                    _unitsToXAxisMap[unitsCode].VisualRange.SetAuto();
                }

                RecalculateAxisXMinMax(unitsCode);
            }
        }

        /// <summary>
        /// Labels are rebuilt only when the X window actually changed. They come from stored
        /// parameter ranges and bar indexes, not from the window, so zooming keeps each label on
        /// its bar.
        /// </summary>
        protected override void ZoomOnAxisX(object sender, XYDiagram2DZoomEventArgs e)
        {
            double oldMinValue = (double)e.OldXRange.MinValue;
            double oldMaxValue = (double)e.OldXRange.MaxValue;
            double newMinValue = (double)e.NewXRange.MinValue;
            double newMaxValue = (double)e.NewXRange.MaxValue;

            if ((oldMinValue == newMinValue) && (oldMaxValue == newMaxValue))
            {
                return;
            }
            this.CalculateAxisLabels();
        }

        protected override void ScrollOnAxisX(object sender, XYDiagram2DScrollEventArgs e)
        {
            double oldMinValue = (double)e.OldXRange.MinValue;
            double oldMaxValue = (double)e.OldXRange.MaxValue;
            double newMinValue = (double)e.NewXRange.MinValue;
            double newMaxValue = (double)e.NewXRange.MaxValue;

            // An unchanged window is ignored, as in ZoomOnAxisX.
            if ((oldMinValue == newMinValue) && (oldMaxValue == newMaxValue))
            {
                return;
            }

            // Both overloads are called. The one with a range returns an empty list and its result
            // is discarded.
            this.CalculateAxisLabels(newMinValue, newMaxValue);
            this.CalculateAxisLabels();
        }

        /// <summary>
        /// After the base handling, both Y axes are hidden when loading failed and shown in every
        /// other status.
        /// </summary>
        protected override void SetChartElementsVisibilityAccordingToChartStatus()
        {
            base.SetChartElementsVisibilityAccordingToChartStatus();

            var diagram = _chart.Diagram as XYDiagram2D;

            if (_chartViewModel.Status == ChartDataStatus.Fail)
            {
                _cumulativeAxisY.Visible = false;
                diagram.AxisY.Visible = false;
            }
            else
            {
                if (_cumulativeAxisY.Visible == false)
                {
                    _cumulativeAxisY.Visible = true;
                }
                if (diagram.AxisY.Visible == false)
                {
                    diagram.AxisY.Visible = true;
                }
            }
        }

        /// <summary>
        /// The count comes from the first workspace item only, and only when its data is
        /// SeriesData. An empty workspace or other data counts as 0.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            if ((StatisticsChartVM.Workspace == null) || (StatisticsChartVM.Workspace.Count == 0))
            {
                this._chartNumberOfPoints = 0;
                return;
            }

            var statsSeriesData = StatisticsChartVM.Workspace[0].Data as SeriesData;
            if (statsSeriesData != null)
            {
                _chartNumberOfPoints = statsSeriesData.Points.Count;
            }
            else
            {
                this._chartNumberOfPoints = 0;
            }

        }

        /// <summary>
        /// Only visible parameters count. If none are visible, min stays float.MaxValue and max
        /// stays float.MinValue, and callers then compute from those extremes.
        /// </summary>
        private void CalculateParametersListMinMax(IEnumerable<MeasurementParameterDataSource> axisXParams, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var ds in axisXParams)
            {
                if (!ds.IsVisible)
                {
                    continue;
                }

                // Every key passed in must also be in _paramSourceWithMinMax; AddSeries fills both
                // maps together, and a missing key throws here.
                var minOriginal = _paramSourceWithMinMax[ds].Item1;
                var maxOriginal = _paramSourceWithMinMax[ds].Item2;

                // Example: visible parameters stored as 10..50 and 20..80 give min 10 and max 80.
                // A hidden parameter stored as 0..200 is ignored.
                if (minOriginal < min)
                {
                    min = minOriginal;
                }

                if (maxOriginal > max)
                {
                    max = maxOriginal;
                }
            }
        }

        /// <summary>
        /// Maps a bar index to the value interval it covers: the span min..max is split into
        /// numberOfRanges equal slices. Example: min 0, max 100, 20 ranges, index 3 gives delta 5
        /// and the interval 15..20.
        /// </summary>
        private Tuple<float, float> MapPointIndexToRange(float minValue, float maxValue, float numberOfRanges, float index)
        {
            var delta = (maxValue - minValue) / numberOfRanges;
            var min = minValue + delta * index;
            var max = min + delta;
            return new Tuple<float, float>(min, max);
        }

        public override AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true)
        {
            float minRange, maxRange;
            // The value range is read from the Y axis registered for this units code, and the step
            // is calculated for about 8 intervals.
            GetAxisMinMax(_unitsToYAxisMap[unitsCode], false, out minRange, out maxRange);
            var step = CommonChartUtils.CalculateStep(minRange, maxRange, 8);
            return new AxisSettings() { Min = minRange, Max = maxRange, Step = step, IsAutoSettings = true };
        }

        /// <summary>
        /// Renders the chart as a PNG onto the given stream. It uses the requested size, or the
        /// export size from the investigation settings when a size is missing or not positive.
        /// Visibility, crosshair and parent size are changed for the render and restored in
        /// finally.
        /// </summary>
        protected override void RenderChartToImage(Stream stream, int? width = null, int? height = null)
        {
            int currentWidth = width.HasValue && width.Value > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int currentHeight = height.HasValue && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
            var oldParentWidth = (double)currentWidth;
            var oldParentHeight = (double)currentHeight;
            Grid parentGrid = null;
            var isChartCreated = false;
            try
            {
                // A hidden chart is made visible so it can be rendered, then hidden again in
                // finally.
                if (_chartViewModel.IsVisible == false)
                {
                    _chartViewModel.IsVisible = true;
                    isChartCreated = true;
                }

                // The crosshair is turned off so it does not show in the image. It comes back in
                // finally only if the display settings have it on.
                _chart.CrosshairEnabled = false;
                _chart.CrosshairOptions.ShowArgumentLine = false;
                // The parent grid is resized to the export size so the chart lays out at that size
                // before rendering. Its old size is restored in finally.
                parentGrid = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parentGrid != null)
                {
                    oldParentWidth = parentGrid.Width;
                    oldParentHeight = parentGrid.Height;
                    parentGrid.Width = currentWidth;
                    parentGrid.Height = currentHeight;
                    parentGrid.UpdateLayout();
                }

                // The bitmap is scaled by the DPI ratio so the pixel size matches the DPI passed
                // to RenderTargetBitmap.
                currentWidth = (int)(currentWidth * Globals.DEFAULT_DPI_RATIO);
                currentHeight = (int)(currentHeight * Globals.DEFAULT_DPI_RATIO);
                var bitmap = new RenderTargetBitmap(currentWidth, currentHeight, Globals.DEFAULT_DPI, Globals.DEFAULT_DPI, PixelFormats.Pbgra32);
                bitmap.Render(_chart);

                // A single PNG frame is written to the caller's stream.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }
            catch
            {
                /// do nothing
            }
            finally
            {
                // isChartCreated records that the chart was made visible for this render, so only
                // then is it hidden again.
                if (isChartCreated)
                {
                    _chartViewModel.IsVisible = false;
                }

                if (_chartViewModel.ChartDisplaySettings.IsCrosshairVisible)
                {
                    _chart.CrosshairEnabled = true;
                }

                // The argument line is switched back on whatever the settings say, while the
                // crosshair itself depends on IsCrosshairVisible.
                _chart.CrosshairOptions.ShowArgumentLine = true;

                if (parentGrid != null)
                {
                    parentGrid.Width = oldParentWidth;
                    parentGrid.Height = oldParentHeight;
                    parentGrid.UpdateLayout();
                }
            }
        }

        #endregion

    }
}
