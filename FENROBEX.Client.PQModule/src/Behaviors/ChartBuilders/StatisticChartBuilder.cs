/*
 * Draws a statistics chart and a summary grid for a set of power-quality parameters. For each
 * parameter, BuildChart adds two series: bars with the share of samples that fall in each value
 * bin, and a line with the running total of those shares, plotted against a secondary Y axis fixed
 * at 0–100%. Parameters with the same units code share one X axis, and each further units code
 * gets a secondary X axis whose custom labels come from the value spans of the visible parameters'
 * bins. ClearCharts empties the per-build dictionaries keyed by parameter source before each
 * build, but the units-to-X-axis map is kept across builds. The grid gets one row per parameter,
 * and rows of hidden parameters are filtered out.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    /// <summary>
    /// The data source passed to the constructor must carry a StatisticsChartSummaryInfo as its
    /// ChartSummary. Its NumberOfRanges, percentiles and statistics mode are read by the series,
    /// axis, grid-column and tooltip code.
    /// </summary>
    public class StatisticChartBuilder : ChartBuilderBase
    {
        #region Locals


        /// <summary>
        /// Turns a count ratio into a percentage, and is also the value a cumulative total is
        /// snapped to when it overshoots slightly.
        /// </summary>
        protected const float ONE_HUNDRED_PERCENTAGE = 100;

        /// <summary>
        /// Pack-relative resource dictionary. CreateTableView reads the grid's header and row
        /// styles from it.
        /// </summary>
        private const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// Raw LowRange/HighRange for each parameter. AddSeries writes it and
        /// CalculateParametersListMinMax reads it when X axis labels are built.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax;
        /// <summary>
        /// The relative bar series and cumulative line series of each parameter. Its keys, hidden
        /// parameters included, tell the later build steps which parameters were charted in this
        /// pass.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<XYSeries2D, XYSeries2D>> _paramSourceToSeries;
        /// <summary>
        /// CreateAxisY recreates it on every build. AddSeries binds the cumulative line of each
        /// visible parameter to it.
        /// </summary>
        protected SecondaryAxisY2D _cumulativeAxisY;

        /// <summary>
        /// Stays null when the chart's parent is not a Grid or that Grid has no element named
        /// "statisticsDataGrid". The grid steps check for null before using it.
        /// </summary>
        protected DevExpress.Xpf.Grid.GridControl _statisticsDataGrid;

        private ComplianceParameterDatasource _ds;
        /// <summary>
        /// Null if the summary is of another type, because the constructor uses an "as" cast.
        /// </summary>
        private StatisticsChartSummaryInfo _info;

        /// <summary>
        /// Kept so UpdatePercentageLowHighColumnHeaders can rewrite these headers on each build
        /// without searching the column list.
        /// </summary>
        protected DevExpress.Xpf.Grid.GridColumn _percentageLowColumn;
        protected DevExpress.Xpf.Grid.GridColumn _percentageHighColumn;

        /// <summary>
        /// Translated once, when the builder is created. These captions appear in the axis titles
        /// and in the series display names.
        /// </summary>
        private readonly string RELATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_RelativeCaption", "Relative");
        private readonly string CUMULATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_CumulativeCaption", "Cumulative");
        private readonly string PERCENTAGE_HIGH_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_HighCaption", "High");
        private readonly string PERCENTAGE_LOW_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_LowCaption", "Low");

        /// <summary>
        /// Target number of custom labels on an X axis. The label step is NumberOfRanges divided by
        /// this value.
        /// </summary>
        private const int DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT = 5;
        /// <summary>
        /// Index of the first bin that gets a custom X axis label.
        /// </summary>
        private const int DEFAULT_AXIS_X_START_INDEX = 2;



        /// <summary>
        /// Stays null when the constructor returns before loading the styles.
        /// </summary>
        protected System.Windows.ResourceDictionary _resources;
        protected Dictionary<string, AxisY2D> _unitsToYAxisMap;
        /// <summary>
        /// Maps a units code to the X axis that its parameters share. ClearCharts does not empty
        /// this map, so an axis mapped in an earlier build is reused, and shown again, when its
        /// units code returns.
        /// </summary>
        protected Dictionary<string, AxisX2D> _unitsToXAxisMap;

        #endregion //Locals

        #region Ctor

        /// <summary>
        /// The diagram is created first, so ClearCharts and CreateAxisY always find an XYDiagram2D.
        /// Grid setup runs only when the chart sits in a Grid that contains the named grid control.
        /// Otherwise the builder draws the chart alone.
        /// </summary>
        public StatisticChartBuilder(ChartControl chart, ComplianceParameterDatasource ds) : base(chart)
        {
            _paramSourceWithMinMax = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, Tuple<XYSeries2D, XYSeries2D>>();
            this.DataSourceType = PowerQuality.Enums.ChartTypeEnum.Statistics;
            chart.Tag = Visibility.Visible;
            _unitsToYAxisMap = new Dictionary<string, AxisY2D>();
            _unitsToXAxisMap = new Dictionary<string, AxisX2D>();
            CreateDiagram();

            _ds = ds;

            this._info = ds.ChartSummary as StatisticsChartSummaryInfo;

            // The summary grid is looked up by name in the chart's own parent panel, so both
            // controls must share one Grid.
            var grid = chart.Parent as System.Windows.Controls.Grid;
            if (grid == null)
            {
                return;
            }
            this._statisticsDataGrid = (DevExpress.Xpf.Grid.GridControl)grid.FindName("statisticsDataGrid");
            if (_statisticsDataGrid == null)
            {
                return;
            }
            if (this._statisticsDataGrid != null)
            {
                _statisticsDataGrid.Visibility = Visibility.Visible;
            }

            // The styles must load before InitGrid, because CreateTableView indexes _resources to
            // get them.
            Uri uri = new Uri(LOCAL_STYLE_PATH, System.UriKind.Relative);
            _resources = System.Windows.Application.LoadComponent(uri) as ResourceDictionary;

            InitGrid();
        }

        #endregion //Ctor

        #region Methods

        /// <summary>
        /// The base cleanup runs first. The grid is hidden only when both a view model and the grid
        /// exist.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            if (ViewModel != null && _statisticsDataGrid != null)
            {
                _statisticsDataGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets ShowGrid on the view model without a null check, so it may run only after ViewModel
        /// is assigned.
        /// </summary>
        private void ClearCharts()
        {
            ViewModel.ShowGrid = false;
            var diagram = _chart.Diagram as XYDiagram2D;
            this._unitsToYAxisMap.Clear();
            this._paramSourceToSeries.Clear();
            this._paramSourceWithMinMax.Clear();
            if (diagram != null)
            {
                diagram.Series.Clear();
                diagram.SecondaryAxesY.Clear();
                // Constant lines are removed from the old primary Y axis before the axis is
                // dropped. CreateAxisY supplies the next one.
                if (diagram.AxisY != null)
                {
                    diagram.AxisY.ConstantLinesInFront.Clear();
                }
                diagram.AxisY = null;
            }
            if (this._statisticsDataGrid != null)
            {
                // The collection is cleared rather than replaced, so it stays the grid's
                // ItemsSource and AddStatisticsData refills that same instance.
                var source = this._statisticsDataGrid.ItemsSource as System.Collections.ObjectModel.ObservableCollection<StatisticsDataItemViewModel>;
                if (source != null)
                {
                    source.Clear();
                }
            }
        }

        /// <summary>
        /// Builds the primary Y axis for the relative bars and a far-aligned secondary Y axis for
        /// the cumulative lines. Both axes label their values as percentages.
        /// </summary>
        protected void CreateAxisY()
        {
            var diagram = _chart.Diagram as XYDiagram2D;
            AxisY2D axisY = new AxisY2D();
            axisY.GridLinesVisible = true;
            axisY.TickmarksMinorVisible = false;
            axisY.Label = new AxisLabel();
            axisY.Label.TextPattern = "{V}%";
            axisY.Title = new AxisTitle();
            axisY.Title.Content = RELATIVE_STATISTICS_CAPTION;
            axisY.WholeRange = new Range();
            // Zero side margins make the axis start exactly at 0% with no padding below.
            axisY.WholeRange.SideMarginsValue = 0;
            axisY.VisualRange = new Range();
            axisY.VisualRange.SideMarginsValue = 0;

            diagram.AxisY = axisY;

            SecondaryAxisY2D secondaryAxisY = new SecondaryAxisY2D();
            secondaryAxisY.GridLinesVisible = false;
            secondaryAxisY.TickmarksMinorVisible = false;
            secondaryAxisY.Alignment = AxisAlignment.Far;
            secondaryAxisY.Label = new AxisLabel();
            secondaryAxisY.Label.TextPattern = "{V}%";
            secondaryAxisY.Title = new AxisTitle();
            secondaryAxisY.Title.Content = CUMULATIVE_STATISTICS_CAPTION;
            secondaryAxisY.WholeRange = new Range();
            secondaryAxisY.WholeRange.SideMarginsValue = 0;
            // The secondary axis is fixed at 0–100 because a cumulative share ends at 100%.
            // SetStatisticsMaxAxisY rescales only the primary axis.
            secondaryAxisY.WholeRange.SetMinMaxValues(0, 100);
            secondaryAxisY.VisualRange = new Range();
            secondaryAxisY.VisualRange.SideMarginsValue = 0;
            diagram.SecondaryAxesY.Add(secondaryAxisY);
            _cumulativeAxisY = secondaryAxisY;
        }

        /// <summary>
        /// Hooks the row filter, then builds the columns and then the view. Any exception is
        /// swallowed, so a failure here leaves the grid partly configured without stopping
        /// construction.
        /// </summary>
        private void InitGrid()
        {
            try
            {
                _statisticsDataGrid.CustomRowFilter += new DevExpress.Xpf.Grid.RowFilterEventHandler(_statisticsDataGrid_CustomRowFilter);
                _statisticsDataGrid.Visibility = Visibility.Visible;
                CreateGridColumns();
                CreateTableView();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The view is read-only and has sorting, grouping, filtering and column moving turned off.
        /// Rows therefore stay in the order in which parameters were added.
        /// </summary>
        private void CreateTableView()
        {
            var view = new DevExpress.Xpf.Grid.TableView();
            view.IsColumnMenuEnabled = false;
            view.AllowBestFit = true;
            view.AllowGrouping = false;
            view.AllowColumnMoving = false;
            view.AllowColumnFiltering = false;
            view.AllowMoveColumnToDropArea = false;
            view.ShowGroupPanel = false;
            view.BestFitMode = DevExpress.Xpf.Core.BestFitMode.Smart;
            view.ShowSearchPanelFindButton = false;
            view.ShowSearchPanelMode = DevExpress.Xpf.Grid.ShowSearchPanelMode.Never;
            view.AllowEditing = false;

            view.AllowSorting = false;
            view.ColumnHeaderContentStyle = (Style) _resources["tableHeaderContentStyle"];
            view.RowStyle =(Style) _resources["optimizedTableRowContentStyle"];
            view.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.None;

            _statisticsDataGrid.View = view;
        }

        /// <summary>
        /// Each FieldName is the name of a StatisticsDataGridColumnType member, which ties the
        /// column to the row property of that name. Headers come from the enum descriptions, except
        /// the two percentile columns.
        /// </summary>
        private void CreateGridColumns()
        {
            // Clearing first means a repeated call does not duplicate the columns.
            _statisticsDataGrid.Columns.Clear();
            DevExpress.Xpf.Grid.GridColumn column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 200;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Parameter.ToString();
            column.Header = StatisticsDataGridColumnType.Parameter.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Units.ToString();
            column.Header = StatisticsDataGridColumnType.Units.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 50;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Phase.ToString();
            column.Header = StatisticsDataGridColumnType.Phase.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 120;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.LowRange.ToString();
            column.Header = StatisticsDataGridColumnType.LowRange.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.HighRange.ToString();
            column.Header = StatisticsDataGridColumnType.HighRange.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.NumberOfRanges.ToString();
            column.Header = StatisticsDataGridColumnType.NumberOfRanges.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 80;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.Nominal.ToString();
            column.Header = StatisticsDataGridColumnType.Nominal.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 150;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.TotalItems.ToString();
            column.Header = StatisticsDataGridColumnType.TotalItems.Description();
            _statisticsDataGrid.Columns.Add(column);
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 100;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.PercentageLow.ToString();
            // The header is the percentile number followed by the caption. For example,
            // PercentileLow 5 gives "5% Low".
            column.Header = _info.PercentileLow.ToString() + PERCENTAGE_LOW_CAPTION;
            _statisticsDataGrid.Columns.Add(column);
            this._percentageLowColumn = column;
            column = new DevExpress.Xpf.Grid.GridColumn();
            column.Width = 100;
            column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Left;
            column.FieldName = StatisticsDataGridColumnType.PercentageHigh.ToString();
            column.Header = _info.PercentileHigh.ToString() + PERCENTAGE_HIGH_CAPTION;
            _statisticsDataGrid.Columns.Add(column);
            this._percentageHighColumn = column;
        }

        /// <summary>
        /// Hides the grid rows of parameters that are currently not visible, so the table follows
        /// the chart.
        /// </summary>
        void _statisticsDataGrid_CustomRowFilter(object sender, DevExpress.Xpf.Grid.RowFilterEventArgs e)
        {
            StatisticsDataItemViewModel item = _statisticsDataGrid.GetRowByListIndex(e.ListSourceRowIndex) as StatisticsDataItemViewModel;
            if (item != null)
            {
                // Setting Handled makes the grid apply this visibility. Rows that are not
                // StatisticsDataItemViewModel fall back to the grid's normal filtering.
                e.Visible = item.ParameterDataSource.IsVisible;
                e.Handled = true;
            }
        }

        private void CreateDiagram()
        {
            // Leaves 5 units of room on the right edge of the chart.
            _chart.Padding = new Thickness(0, 0, 5, 0);

            var diagram = new XYDiagram2D();
            _chart.Diagram = diagram;
        }

        /// <summary>
        /// Returns the parameter's legend name followed by the relative or cumulative caption.
        /// </summary>
        public string CreateStatisticParameterLegendName(MeasurementParameterDataSource paramDS, Series series, bool isRelativeSeries)
        {
            // A series that is not XYSeries2D gets an empty string, and the callers then keep the
            // display name they already set.
            if (!(series is XYSeries2D))
            {
                return string.Empty;
            }
            string legendName = string.Empty;
            legendName = paramDS.GetLegendName();
            if (isRelativeSeries)
            {
                legendName += " " + RELATIVE_STATISTICS_CAPTION;
            }
            else
            {
                legendName += " " + CUMULATIVE_STATISTICS_CAPTION;
            }
            return legendName;
        }

        /// <summary>
        /// Builds one overlapped range bar per bin. Each bar runs from 0 to the bin's share of the
        /// samples, in percent. The qualitative argument scale treats each bin index as a category.
        /// </summary>
        protected XYSeries2D CreateRelativeSeries(MeasurementParameterDataSource parameterDataSource)
        {
            var rangeBarSeries = new RangeBarOverlappedSeries2D();
            if (parameterDataSource.Color.HasValue)
            {
                rangeBarSeries.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            }
            string legendName = parameterDataSource.GetLegendName();
            rangeBarSeries.DisplayName = legendName + " " + RELATIVE_STATISTICS_CAPTION;
            rangeBarSeries.CrosshairLabelPattern = "";
            rangeBarSeries.ArgumentScaleType = ScaleType.Qualitative;

            // If Data is not StatisticsData, or Values is null, the series is returned with no
            // points.
            var statisticsData = parameterDataSource.Data as StatisticsData;

            if (statisticsData != null && statisticsData.Values != null)
            {
                for (int i = 0; i < statisticsData.Values.Count; i++)
                {
                    SeriesPoint point;
                    // A NaN bin gets NaN for both ends of its bar, so index i stays empty and the
                    // later bins keep their positions.
                    if (float.IsNaN((float)(statisticsData.Values[i])))
                    {
                        point = new SeriesPoint(i, double.NaN);
                        RangeBarSeries2D.SetValue2(point, double.NaN);
                    }
                    else
                    {
                        float percentageValue = float.MinValue;
                        // In Global mode the share is taken against GlobalStatistics.Count,
                        // otherwise against RangeStatistics.Count. For example, 25 samples out of
                        // 200 gives 12.5. Because the division is a float division, a zero count
                        // gives infinity or NaN rather than an exception.
                        if (_info.StatisticsMode == StatisticsModeEnum.Global)
                        {
                            percentageValue = (float)statisticsData.Values[i] / (float)statisticsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        else
                        {
                            percentageValue = (float)statisticsData.Values[i] / (float)statisticsData.RangeStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        // The bar's top is stored as Value2, and SetToolTip reads it back from
                        // there to show the percentage.
                        point = new SeriesPoint(i, 0);
                        RangeBarSeries2D.SetValue2(point, percentageValue);
                    }
                    rangeBarSeries.Points.Add(point);
                }
            }
            // This name matches the one set above. A non-empty custom legend name on the parameter
            // replaces it last.
            legendName = CreateStatisticParameterLegendName(parameterDataSource, rangeBarSeries, true);
            if (!string.IsNullOrEmpty(legendName))
            {
                rangeBarSeries.DisplayName = legendName;
            }
            if (!string.IsNullOrEmpty(parameterDataSource.RelativeSeriesCustomLegendName))
            {
                rangeBarSeries.DisplayName = parameterDataSource.RelativeSeriesCustomLegendName;
            }

            return rangeBarSeries;
        }

        /// <summary>
        /// Returns the parameter's bin span, either raw or as a percentage of Nominal. For example,
        /// LowRange 207, HighRange 253 and Nominal 230 give 90 and 110 when normalized. Returns
        /// null if Data is not StatisticsData.
        /// </summary>
        protected Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> minMax = null;
            var statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNormalized)
                {
                    minMax = new Tuple<float, float>(statisticsData.LowRange / statisticsData.Nominal * 100, statisticsData.HighRange / statisticsData.Nominal * 100);
                }
                else
                {
                    minMax = new Tuple<float, float>(statisticsData.LowRange, statisticsData.HighRange);
                }
            }
            return minMax;
        }

        /// <summary>
        /// Builds a line whose point at bin i is the running total of the shares of bins 0 to i, in
        /// percent.
        /// </summary>
        protected XYSeries2D CreateCumulativeSeries(MeasurementParameterDataSource parameterDataSource)
        {
            var spline2DSeries = new LineSeries2D();
            if (parameterDataSource.Color.HasValue)
            {
                spline2DSeries.Brush = new System.Windows.Media.SolidColorBrush(parameterDataSource.Color.Value);
            }
            string legendName = parameterDataSource.GetLegendName();
            spline2DSeries.DisplayName = legendName + " " + CUMULATIVE_STATISTICS_CAPTION;
            spline2DSeries.CrosshairLabelPattern = "";
            spline2DSeries.ArgumentScaleType = ScaleType.Qualitative;
            var statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null && statisticsData.Values != null)
            {
                var globalMode = false;
                // The running total starts at 0, and each bin's share is taken against
                // RangeStatistics.Count.
                float cumulativePercentage = globalMode ? (float)statisticsData.RangeStatistics.CountPreviousValues / (float)statisticsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE : 0;

                for (int i = 0; i < statisticsData.Values.Count; i++)
                {
                    float percentageValue = float.MinValue;
                    if (globalMode)
                    {
                        percentageValue = (float)statisticsData.Values[i] / (float)statisticsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                    }
                    else
                    {
                        percentageValue = (float)statisticsData.Values[i] / (float)statisticsData.RangeStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                    }

                    // For example, bins of 50, 30 and 20 samples out of 100 give the points 50, 80
                    // and 100.
                    cumulativePercentage += percentageValue;
                    // A total just above 100, caused by float rounding, is snapped to 100 so the
                    // line ends on the secondary axis maximum. Totals of 101 or more are left as
                    // they are.
                    if (cumulativePercentage > ONE_HUNDRED_PERCENTAGE && cumulativePercentage < (ONE_HUNDRED_PERCENTAGE + 1))
                    {
                        cumulativePercentage = ONE_HUNDRED_PERCENTAGE;
                    }

                    SeriesPoint point = new SeriesPoint(i, cumulativePercentage);
                    spline2DSeries.Points.Add(point);
                }
            }
            legendName = CreateStatisticParameterLegendName(parameterDataSource, spline2DSeries, false);
            if (!string.IsNullOrEmpty(legendName))
            {
                spline2DSeries.DisplayName = legendName;
            }
            if (!string.IsNullOrEmpty(parameterDataSource.CumulativeSeriesCustomLegendName))
            {
                spline2DSeries.DisplayName = parameterDataSource.CumulativeSeriesCustomLegendName;
            }
            return spline2DSeries;
        }

        /// <summary>
        /// Adds one parameter's bar and line series, records its span and its series pair, and
        /// binds both series to an X axis for its units code.
        /// </summary>
        protected void AddSeries(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource, ComplianceParameterDatasource complianceParameterDatasource)
        {
            var relativeSeries = CreateRelativeSeries(parameterDataSource);
            var minMax = CalculateMinMax(parameterDataSource, false);
            // The raw span is stored, not the normalized one, so parameters that share a units
            // code are compared in those units when labels are built.
            _paramSourceWithMinMax[parameterDataSource] = minMax;

            relativeSeries.Tag = parameterDataSource;
            diagram.Series.Add(relativeSeries);

            if (!parameterDataSource.Color.HasValue)
            {
                // The palette index is the series count minus one, taken right after the bar is
                // added. Each parameter adds two series, so the first parameter gets palette entry
                // 0 and the second gets entry 2. The chosen color is then written back to the
                // parameter.
                var color = _chart.Palette[_chart.Diagram.Series.Count - 1];
                relativeSeries.Brush = new System.Windows.Media.SolidColorBrush(color);
                parameterDataSource.SetColor(color, DataVisualStateUpdatedEventSender.ResultsDataWindow, true);
            }

            // The line is created after the color step, so it reads the parameter's color at that
            // point. If the parameter still has none, the line copies the bar's brush.
            var cumulativeSeries = CreateCumulativeSeries(parameterDataSource);
            cumulativeSeries.Tag = parameterDataSource;
            if (!parameterDataSource.Color.HasValue)
            {
                cumulativeSeries.Brush = relativeSeries.Brush;
            }

            diagram.Series.Add(cumulativeSeries);

            _paramSourceToSeries[parameterDataSource] = new Tuple<XYSeries2D, XYSeries2D>(relativeSeries, cumulativeSeries);

            // A hidden parameter keeps its series, span and series-pair entries, but it skips the
            // axis binding. Its units code therefore enters the X axis map only through a visible
            // parameter.
            if (!parameterDataSource.IsVisible)
            {
                relativeSeries.Visible = false;
                cumulativeSeries.Visible = false;
                return;
            }

            // Only the cumulative line goes to the secondary 0–100 axis. The bars stay on the
            // primary Y axis.
            XYDiagram2D.SetSeriesAxisY(cumulativeSeries, _cumulativeAxisY);

            string unitsCode = string.Empty;
            string units = string.Empty;

            unitsCode = parameterDataSource.GetUnitsCode();
            units = parameterDataSource.Units;

            // The first units code takes the primary X axis, which is created if none exists. Each
            // further code gets its own near-aligned secondary X axis. Every axis spans
            // 0..NumberOfRanges because the arguments are bin indexes.
            AxisX2D axis;
            if (!_unitsToXAxisMap.TryGetValue(unitsCode, out axis))
            {
                if (diagram.AxisX == null)
                {
                    axis = new AxisX2D();
                    axis.GridLinesVisible = true;
                    axis.TickmarksMinorVisible = false;
                    axis.WholeRange = new Range();
                    axis.WholeRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    axis.VisualRange = new Range();
                    axis.VisualRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    axis.Label = new AxisLabel();
                    axis.Label.TextPattern = "{V}" + units;
                    diagram.AxisX = axis;
                }
                else if (!_unitsToXAxisMap.ContainsValue(diagram.AxisX))
                {
                    axis = diagram.AxisX;
                    axis.WholeRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    axis.VisualRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    axis.Label.TextPattern = "{V}" + units;
                    axis.Visible = true;
                }
                else
                {
                    SecondaryAxisX2D sax = new SecondaryAxisX2D();
                    sax.Alignment = AxisAlignment.Near;
                    sax.GridLinesVisible = false;
                    sax.TickmarksMinorVisible = false;
                    sax.WholeRange = new Range();
                    sax.WholeRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    sax.VisualRange = new Range();
                    sax.VisualRange.SetMinMaxValues(0, _info.NumberOfRanges);
                    sax.Label = new AxisLabel();
                    sax.Label.TextPattern = "{V}" + units;
                    diagram.SecondaryAxesX.Add(sax);

                    // Series use the primary X axis by default, so only a secondary axis needs
                    // this explicit binding for both series.
                    XYDiagram2D.SetSeriesAxisX(relativeSeries, sax);
                    XYDiagram2D.SetSeriesAxisX(cumulativeSeries, sax);
                    axis = sax;
                }

                _unitsToXAxisMap[unitsCode] = axis;
            }
            else
            {
                SecondaryAxisX2D sax;
                // For a reused secondary axis, the new series must be bound to it. A reused
                // primary axis needs no binding.
                if (axis is SecondaryAxisX2D)
                {
                    sax = axis as SecondaryAxisX2D;
                    XYDiagram2D.SetSeriesAxisX(relativeSeries, sax);
                    XYDiagram2D.SetSeriesAxisX(cumulativeSeries, sax);
                }

                // The axis may have been hidden before, so it is shown again whenever a visible
                // parameter uses it.
                if (axis.Visible == false)
                {
                    axis.Visible = true;
                }
            }
            // A margin of 0.4 at both ends keeps the first and last bins from being drawn against
            // the axis edges.
            axis.WholeRange.SideMarginsValue = 0.4;
            axis.VisualRange.SideMarginsValue = 0.4;
        }

        public override void BuildChart(ComplianceParameterDatasource complianceParameterDatasource)
        {
            try
            {
                // Each build starts from an empty diagram and grid, then fills both from the
                // current parameters. Any exception leaves the chart partly built, and the
                // exception is logged.
                ClearCharts();

                // ClearCharts dropped both Y axes, so they are recreated here, before AddSeries
                // binds the cumulative lines to _cumulativeAxisY.
                CreateAxisY();
                _chart.Legend = new Legend();

                foreach (SingleSourceDataSourceBase item in complianceParameterDatasource.Parameters)
                {
                    AddSeries(_chart.Diagram as XYDiagram2D, item as MeasurementParameterDataSource, complianceParameterDatasource);
                    AddStatisticsData(item as MeasurementParameterDataSource, complianceParameterDatasource);
                }

                // These steps read the dictionaries that AddSeries filled, so they must come after
                // the loop.
                UpdatePercentageLowHighColumnHeaders(complianceParameterDatasource);
                SetStatisticsMaxAxisY(complianceParameterDatasource);

                CalculateAxisLabels();
                SetChartElementsVisibilityAccordingToChartStatus();
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the custom labels of each mapped X axis from the parameters charted in this
        /// build. A code carried over from an earlier build with no parameters now is skipped and
        /// keeps its old labels.
        /// </summary>
        private void CalculateAxisLabels()
        {
            foreach (var unitsCode in _unitsToXAxisMap.Keys)
            {
                var parameters = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                SetCustomLabelsByUnit(unitsCode, parameters);
            }
        }

        /// <summary>
        /// Combines the stored spans of the visible parameters in the list. If every parameter is
        /// hidden, min stays float.MaxValue and max stays float.MinValue.
        /// </summary>
        private void CalculateParametersListMinMax(IEnumerable<MeasurementParameterDataSource> axisXParams, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var param in axisXParams)
            {
                if (param.IsVisible)
                {
                    var minVal = _paramSourceWithMinMax[param].Item1;
                    var maxVal = _paramSourceWithMinMax[param].Item2;
                    if (minVal < min)
                    {
                        min = minVal;
                    }
                    if (maxVal > max)
                    {
                        max = maxVal;
                    }
                }
            }
        }

        /// <summary>
        /// Places a custom label about every NumberOfRanges/5 bins, starting at bin 2. Each label
        /// shows the midpoint of that bin's span, where the bins divide the combined span of the
        /// visible parameters that share this units code.
        /// </summary>
        private void SetCustomLabelsByUnit(string unitsCode, IEnumerable<MeasurementParameterDataSource> axisXParams)
        {
            if (axisXParams == null || axisXParams.Count() == 0)
            {
                return;
            }
            float min = float.MaxValue, max = float.MinValue;
            CalculateParametersListMinMax(axisXParams, out min, out max);

            // The step uses integer division and is at least 1. For example, NumberOfRanges 20
            // gives a step of 4 and labels at bins 2, 6, 10, 14 and 18.
            int mult = (int)_info.NumberOfRanges / DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT;
            if (mult < 1)
            {
                mult = 1;
            }
            string valueUnits = unitsCode.Trim();

            UnitsEnum units;
            // A code that does not parse as UnitsEnum is shown as its trimmed text.
            if (Enum.TryParse<UnitsEnum>(unitsCode, out units))
            {
                valueUnits = units.Description();
            }
            // Percent units use the percentage decimal-place setting. All other units use the
            // general number setting.
            ushort number = units == FENROBEX.Data.Common.Units.UnitsEnum.STD_PERCENT?  FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces:FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            double smallValue;
            string labelText;
            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
            for (int val = DEFAULT_AXIS_X_START_INDEX; val < (int)_info.NumberOfRanges; val += mult)
            {
                // For example, a combined span of 200–260 over 20 bins gives a width of 3, so bin
                // 2 covers 206–209 and is labelled 207.5.
                var indexes = MapPointIndexToRange(min, max, _info.NumberOfRanges, val);
                smallValue = (indexes.Item1 + indexes.Item2) / 2;
                // Power-factor values and unit text go through the power-factor display-mode
                // normalization before formatting.
                if (unitsCode == UnitsEnum.PowerFactor.ToString())
                {
                    valueUnits = units.Description();
                    var mode = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref valueUnits, ref smallValue, mode);
                }
                else if (unitsCode == UnitsEnum.Angle.ToString())
                {
                    // Angle values go through the conversion for the current angle mode, and the
                    // unit text becomes that mode's description.
                    smallValue = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode((float)smallValue, Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    valueUnits = CommonChartUtils.GetAngleDescription(Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                }
                labelText = FENROBEX.Data.Common.NumericFormatUtils.Format(smallValue, valueUnits, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), number);
                labels.Add(new CustomAxisLabel(val, labelText));
            }

            // The label swap is wrapped in BeginInit and EndInit, so the diagram takes the cleared
            // and refilled collection as one change.
            this._chart.Diagram.BeginInit();
            _unitsToXAxisMap[unitsCode].CustomLabels.Clear();
            _unitsToXAxisMap[unitsCode].CustomLabels.AddRange(labels);
            this._chart.Diagram.EndInit();
        }

        /// <summary>
        /// Shows both Y axes again. CreateAxisY must already have run, because neither axis is
        /// checked for null.
        /// </summary>
        protected void SetChartElementsVisibilityAccordingToChartStatus()
        {
            var diagram = _chart.Diagram as XYDiagram2D;
           
            if (_cumulativeAxisY.Visible == false)
            {
                _cumulativeAxisY.Visible = true;
            }
            if (diagram.AxisY.Visible == false)
            {
                diagram.AxisY.Visible = true;
            }
        }

        /// <summary>
        /// Sets the primary Y range from 0 to the tallest bar among the visible parameters, plus
        /// headroom. If no visible parameter has values, the range set by CreateAxisY is left as it
        /// is.
        /// </summary>
        private void SetStatisticsMaxAxisY(ComplianceParameterDatasource complianceParameterDatasource)
        {
            float maxPercentage = float.MinValue;

            foreach (MeasurementParameterDataSource paramDS in this._paramSourceToSeries.Keys)
            {
                if (!paramDS.IsVisible)
                    continue;
                var statisticsData = paramDS.Data as StatisticsData;
                if (statisticsData != null && statisticsData.Values != null && statisticsData.Values.Count > 0)
                {
                    float percentage = float.MinValue;
                    float spotMaximum = (float)statisticsData.Values.Max();
                    // Only Range mode uses RangeStatistics.Count. Every other mode divides by
                    // GlobalStatistics.Count.
                    FENROBEX.CommonUI.Enums.StatisticsChartStateEnum chartState = StatisticsChartStateEnum.Global;
                    if (_info.StatisticsMode == StatisticsModeEnum.Range)
                    {
                        chartState = StatisticsChartStateEnum.Relative;
                    }

                    if (chartState == StatisticsChartStateEnum.Global)
                    {
                        percentage = (float)spotMaximum / (float)statisticsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                    }
                    else
                    {
                        percentage = (float)spotMaximum / (float)statisticsData.RangeStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                    }

                    if (percentage > maxPercentage)
                    {
                        maxPercentage = percentage;
                    }
                }
            }

            // The sentinel is still float.MinValue only when no parameter contributed, and then
            // the axis is left untouched.
            if (maxPercentage != float.MinValue)
            {
                var diagram = _chart.Diagram as XYDiagram2D;
                if (diagram != null)
                {
                    if (maxPercentage == 0)
                    {
                        // When every bar is zero, the range becomes 0–0.5 so it does not collapse
                        // to a single value.
                        maxPercentage = 0.5f;
                    }
                    else
                    {
                        // This adds 3% headroom. For example, a tallest bin of 40 samples out of
                        // 160 is 25%, so the axis ends at 25.75.
                        maxPercentage += maxPercentage * 0.03f;
                    }
                    if (diagram.AxisY == null)
                    {
                        diagram.AxisY = new AxisY2D();
                    }
                    if (diagram.AxisY.WholeRange == null)
                    {
                        diagram.AxisY.WholeRange = new Range();
                    }
                    diagram.AxisY.WholeRange.SetMinMaxValues(0, maxPercentage);

                    if (diagram.AxisY.VisualRange == null)
                    {
                        diagram.AxisY.VisualRange = new Range();
                    }
                    diagram.AxisY.VisualRange.SetMinMaxValues(0, maxPercentage);
                }
            }
        }

        /// <summary>
        /// Re-reads the percentiles from the summary captured at construction, so the headers
        /// follow any change to them between builds.
        /// </summary>
        private void UpdatePercentageLowHighColumnHeaders(ComplianceParameterDatasource complianceParameterDatasource)
        {
            if (this._percentageLowColumn != null && this._percentageHighColumn != null)
            {
                _percentageLowColumn.Header = _info.PercentileLow.ToString() + PERCENTAGE_LOW_CAPTION;
                _percentageHighColumn.Header = _info.PercentileHigh.ToString() + PERCENTAGE_HIGH_CAPTION;
            }
        }

        /// <summary>
        /// Adds the parameter's row to the grid. The collection is created on first use and stays
        /// the grid's ItemsSource after that.
        /// </summary>
        private void AddStatisticsData(MeasurementParameterDataSource parameterDataSource, ComplianceParameterDatasource complianceParameterDatasource)
        {

            if (_statisticsDataGrid == null)
            {
                return;
            }
            var item = new StatisticsDataItemViewModel(parameterDataSource,
                _info.StatisticsMode);
            var collection = _statisticsDataGrid.ItemsSource as System.Collections.ObjectModel.ObservableCollection<StatisticsDataItemViewModel>;
            if (collection == null)
            {
                collection = new System.Collections.ObjectModel.ObservableCollection<StatisticsDataItemViewModel>();
                _statisticsDataGrid.ItemsSource = collection;
            }
            collection.Add(item);
        }

        /// <summary>
        /// Splits the span from minValue to maxValue into numberOfRanges equal bins and returns the
        /// bounds of the bin at index. For example, 0–100 over 10 bins gives 30–40 for index 3.
        /// </summary>
        private Tuple<float, float> MapPointIndexToRange(float minValue, float maxValue, float numberOfRanges, float index)
        {
            float range = (maxValue - minValue) / numberOfRanges;
            float startRange = minValue + range * index;
            float endRange = startRange + range;
            return new Tuple<float, float>(startRange, endRange);
        }

        /// <summary>
        /// Fills the crosshair labels. Each series element shows its value span as header text and
        /// its percentage as label text.
        /// </summary>
        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {
            bool shouldShowParameterNameTogether = false;
            try
            {
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
                {
                    // Only the first crosshair group is handled, and its header element is hidden.
                    var crosshairElement = (e.CrosshairElementGroups[0]);
                    if (crosshairElement.HeaderElement != null)
                    {
                        crosshairElement.HeaderElement.Visible = false;
                    }
                    for (int i = 0; i < crosshairElement.CrosshairElements.Count; i++)
                    {
                        var elem = (crosshairElement.CrosshairElements[i]);
                        MeasurementParameterDataSource paramDS = elem.Series.Tag as MeasurementParameterDataSource;
                        if (paramDS != null)
                        {
                            var statisticsData = paramDS.Data as StatisticsData;
                            if (statisticsData != null)
                            {
                                // The span comes from this parameter's own LowRange and HighRange.
                                // The axis labels instead use the combined span of all visible
                                // parameters with the same units.
                                var indexes = MapPointIndexToRange(statisticsData.LowRange, statisticsData.HighRange, _info.NumberOfRanges, (float)elem.SeriesPoint.NumericalArgument);
                                string units = string.Empty;
                                string relativeSeriesSuffix = string.Empty;
                                ushort digits;
                                string percentageForamt = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;
                                units = paramDS.Units;
                                relativeSeriesSuffix = string.Empty;
                                digits =  FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                                double pointLow = indexes.Item1;
                                string unitsLow = units;
                                double pointHigh = indexes.Item2;
                                string unitsHigh = units;
                                // Both bounds, together with their unit text, go through the
                                // power-factor display-mode normalization before formatting.
                                var mode = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsLow, ref pointLow, mode);
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsHigh, ref pointHigh, mode);
                                string value = string.Empty;
                                double percentage = 0;
                                string legendName = paramDS.GetLegendName();
                                // A bar shows its bin as "low - high" and its Value2 as the
                                // percentage. The first element with a header sets the header
                                // text, and later bars append a new line with their own span.
                                if (elem.Series is RangeBarOverlappedSeries2D)
                                {
                                    string smallValue = FENROBEX.Data.Common.NumericFormatUtils.Format(pointLow, unitsLow, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digits);
                                    string bigValue = FENROBEX.Data.Common.NumericFormatUtils.Format(pointHigh, unitsHigh, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digits);
                                    value = smallValue + " - " + bigValue;
                                    percentage = RangeBarSeries2D.GetValue2(elem.SeriesPoint);
                                    if (!shouldShowParameterNameTogether)
                                    {
                                        elem.LabelElement.HeaderText = legendName + relativeSeriesSuffix + " " + value;
                                        shouldShowParameterNameTogether = true;
                                    }
                                    else
                                    {
                                        elem.LabelElement.HeaderText += "\n" + legendName + relativeSeriesSuffix + " " + value;
                                    }
                                    elem.LabelElement.Text = elem.Series.DisplayName + " : " + string.Format(percentageForamt, percentage) + "%";
                                }
                                // A line point shows only the bin's upper bound, because its total
                                // covers every bin up to this one. It sets the header text only
                                // when no element has set it yet.
                                if (elem.Series is LineSeries2D)
                                {
                                    value = FENROBEX.Data.Common.NumericFormatUtils.Format(pointHigh, unitsHigh, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digits);
                                    percentage = elem.SeriesPoint.Value;
                                    if (!shouldShowParameterNameTogether)
                                    {
                                        elem.LabelElement.HeaderText = legendName + relativeSeriesSuffix + " " + value;
                                        shouldShowParameterNameTogether = true;
                                    }
                                    elem.LabelElement.Text = elem.Series.DisplayName + " : " + string.Format(percentageForamt, percentage) + "%";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        #endregion //Methods

    }
}
