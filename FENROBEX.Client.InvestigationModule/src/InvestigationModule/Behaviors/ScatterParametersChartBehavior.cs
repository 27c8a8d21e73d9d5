/*
 * Draws scatter charts in which each series plots one measured parameter against another, and adds
 * regression lines, a value filter, a delta Y comparison and axis settings on top.
 * ChartDataUpdatedEventHandlerAsync rebuilds every series from the view model's X/Y list, and
 * ChartAddRemoveParameterEventHandler adds or removes one pair. Both paths go through AddSeries,
 * which gets ranges from CalculateMinMax, stores regression parameters on the chart data source
 * and thins points in CreatePointSeries. _xyDSToSeriesMap links each pair to its point series for
 * color updates and removal, and the units-keyed axis maps let the label and axis settings methods
 * find axes. Most changes end by rebuilding the tools menu through SetToolsMenu; its commands
 * toggle the filter, regression line and delta Y grid and then reload or redraw the chart.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.CustomControls.Filter;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Data.Common;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Items;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.Windows.Controls;
using System.Text;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Behavior for parameters scatter view
    /// </summary>
    public class ScatterParametersChartBehavior : ChartBehaviorBase
    {
        private const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// Translated once per behavior instance, with "Channel" as the default text passed to the
        /// translator; GetParameterTitle puts it in front of the channel number in channel axis
        /// titles.
        /// </summary>
        private readonly string CHANNEL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");
        /// <summary>
        /// The default size of the diagram
        /// </summary>
        protected readonly double DEFAULT_DIAGRAM_SIZE = 1000;

        /// <summary>
        /// The default number of bins
        /// </summary>
        protected readonly int DEFAULT_NUBMER_BINS = 10;
        /// <summary>
        /// Set to false only while CreatePointSeries or CreateRegressionLineSeries fills its
        /// thinning grid, and set back to true afterwards; while it is false, Diagram_SizeChanged
        /// leaves _diagramSize as it is.
        /// </summary>
        private bool _sizeChangedEnabled = true;
        /// <summary>
        /// Last diagram size recorded by Diagram_SizeChanged, seeded with 1000 x 1000 in
        /// SetChartDiagram. Only CreateRegressionLineSeries reads it, to size its grid in diagram
        /// pixels; the point series use the fixed default size instead.
        /// </summary>
        private Size _diagramSize;

        /// <summary>
        /// Links each X/Y data source to the point series drawn for it. AddSeries fills it,
        /// RemoveSeries and ClearChartItems empty it, the visual state handler looks up series in
        /// it to recolor them, and SetToolsMenu counts it to enable splitting. Regression line
        /// series are never stored here.
        /// </summary>
        private Dictionary<MeasurementParametersXYDataSource, XYSeries2D> _xyDSToSeriesMap;
        private GridControl _deltaYDataGrid;
        /// <summary>
        /// The resources
        /// </summary>
        protected ResourceDictionary _resources;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScatterParametersChartBehavior"/> class.
        /// </summary>
        public ScatterParametersChartBehavior()
        {
            // Created in the constructor so AddSeries, RemoveSeries, ClearChartItems and
            // SetToolsMenu can use the map before any chart data arrives.
            _xyDSToSeriesMap = new Dictionary<MeasurementParametersXYDataSource, XYSeries2D>();
        }

        /// <summary>
        /// The base view model cast to the scatter type; the as cast gives null for any other view
        /// model type. Most methods here dereference it directly, so a
        /// ScatterParametersChartViewModel has to be attached for them to work.
        /// </summary>
        protected ScatterParametersChartViewModel ScatterParametersChartVM
        {
            get
            {
                return _chartViewModel as ScatterParametersChartViewModel;
            }
        }

        #region Methods

        /// <summary>
        /// Adds the add/remove parameter handler after the base subscriptions. The scatter view
        /// model is used here without a null check, so it has to be set before subscribing.
        /// </summary>
        protected override void SubscibeToEvents()
        {
            base.SubscibeToEvents();
            ScatterParametersChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
        }


        protected override void UnSubscribeFromEvents()
        {
            base.UnSubscribeFromEvents();
            // Unlike subscription, unsubscription tolerates a missing scatter view model and then
            // only runs the base unsubscription.
            if (ScatterParametersChartVM != null)
            {
                ScatterParametersChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
            }
        }

        /// <summary>
        /// Rebuilds the whole chart from the view model's X/Y list. SetChartDisplayMode also calls
        /// it directly after a mode change, so the rebuild reruns normalization and the regression
        /// line decision.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // Nothing is rebuilt until both a view model and an attached chart exist.
            if (_chartViewModel == null || AssociatedObject == null)
            {
                return;
            }
            // The chart must use an XYDiagram2D; the cast result is used below without a null
            // check.
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            _chart.IsEnabled = false;
            // Old series data sources are kept so their colors can be copied to matching new X/Y
            // pairs after the chart is cleared.
            List<MeasurementParametersXYDataSource> removedSeries = new List<MeasurementParametersXYDataSource>();
            // Only series whose Tag holds an X/Y data source are kept. CreateRegressionLineSeries
            // sets no tag, so regression lines are not collected for color matching.
            if (diagram.Series.Count != 0)
            {
                foreach (Series series in diagram.Series)
                {                    
                    MeasurementParametersXYDataSource oldDataSource = series.Tag as MeasurementParametersXYDataSource;
                    if (oldDataSource != null)
                    {
                        removedSeries.Add(oldDataSource);
                    }
                }
            }
            // Clearing removes point and regression line series alike and empties the series map
            // and both axis maps, so each AddSeries call below registers its axes again.
            ClearChartItems();
            // The override in this class is empty, so for scatter charts this call does no work.
            UpdateNumberOfPointsInChart();
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList)
            {
                //set color accordingly removed series
                foreach (var removedDataSource in removedSeries)
                {
                    // Pairs match only when both X and Y data sources are equal.
                    if (removedDataSource.XDataSource.Equals(xyDataSource.XDataSource) && removedDataSource.YDataSource.Equals(xyDataSource.YDataSource))
                    {
                        // The old color is copied to the X data source of the new pair, with the
                        // grid state manager as sender, which is the sender
                        // seriesDataSource_VisualStateUpdatedEvent skips.
                        xyDataSource.XDataSource.SetColor(removedDataSource.Color, DataVisualStateUpdatedEventSender.GridSelectedDataStateManager, true);
                        // Only the first old pair that matches is used.
                        break;
                    }
                }
                // Pairs are added in list order, so the axis titles and label patterns end up as
                // the last pair sets them.
                AddSeries(diagram, xyDataSource);
            }
            // Runs after the axis maps are filled again, so a failed status can hide every X axis
            // that AddSeries just registered.
            SetChartElementsVisibilityAccordingToChartStatus();

            if (ScatterParametersChartVM != null && ScatterParametersChartVM.ScatterParametersChartDataSource != null)
            {
                // The default display mode removes any regression line; other modes add it again
                // only if the data source says it is visible.
                if (_chartViewModel.ChartDisplaySettings.DisplayMode == default(ChartDisplayMode))
                {
                    AddRemoveRegressionLineSeries(false);
                }
                else if (ScatterParametersChartVM.ScatterParametersChartDataSource.IsRegressionLineVisible)
                {
                    AddRemoveRegressionLineSeries(true);
                }
            }
            // The menu is rebuilt after the regression line state is final, so the add/remove item
            // caption and the regression color entries match what is drawn.
            SetToolsMenu();
            // The chart stays disabled while series are rebuilt and is enabled again only at the
            // end.
            _chart.IsEnabled = true;
            // Loading is marked finished only after the chart is enabled again, and the parent
            // view is told last.
            _chartViewModel.IsDataLoading = false;
            _chartViewModel.NotifyParentViewLoadingDataFinished();
        }

        /// <summary>
        /// Handles a single pair being added or removed without rebuilding the other series.
        /// </summary>
        protected virtual void ChartAddRemoveParameterEventHandler(AddRemoveScatterParameterArgs addRemoveParameterArgs)
        {
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            // BeginInit and EndInit bracket the change so the diagram applies series and axis
            // updates together.
            diagram.BeginInit();
            // Adding builds the pair's series and then recomputes Y labels for the pair's own
            // units code. Removing drops only the point series; axes and any regression line stay
            // as they are.
            if (addRemoveParameterArgs.Action == AddRemoveParameterActionType.Add)
            {
                AddSeries(diagram, addRemoveParameterArgs.XYParameterDS);
                CalculateAxisYCustomLabels(addRemoveParameterArgs.XYParameterDS.YDataSource.GetUnitsCode());
            }
            else
            {
                RemoveSeries(diagram, addRemoveParameterArgs.XYParameterDS);
            }
            // The title is reset from the view model's display name after every add or remove.
            SetChartTitle(_chartViewModel.DisplayName);
            SetToolsMenu();
            diagram.EndInit();
        }

        protected override void SetChartDiagram()
        {
            base.SetChartDiagram();
            // Hooking SizeChanged here keeps _diagramSize following the real diagram size, which
            // CreateRegressionLineSeries uses for its grid.
            _chart.Diagram.SizeChanged += Diagram_SizeChanged;
            // A starting size of 1000 x 1000 is set because the diagram resizes while the chart
            // loads.
            _diagramSize = new Size(DEFAULT_DIAGRAM_SIZE, DEFAULT_DIAGRAM_SIZE); // have to set defauil value because there is a resize when chart load
        }

        private void Diagram_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes are ignored while a series is thinned, so the grid dimensions stay
            // fixed during the loop.
            if (_sizeChangedEnabled == true)
            {
                _diagramSize = e.NewSize;
            }
        }
        /// <summary>
        /// Adds the series.
        /// </summary>
        /// <param name="diagram">The diagram.</param>
        /// <param name="xyDataSource">The xy data source.</param>
        private void AddSeries(XYDiagram2D diagram, MeasurementParametersXYDataSource xyDataSource)
        {
            // check which parameters (x, y or both) to normalize according to chart display mode
            bool isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, xyDataSource.XDataSource.GetUnitsCode());
            // Normalization is decided per axis from display mode, chart type and that axis's
            // units code, so X can be shown in percent while Y keeps its own units.
            bool isYDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, xyDataSource.YDataSource.GetUnitsCode());
            // calculate min max values of data sources
            var xMinMax = CalculateMinMax(xyDataSource.XDataSource, isXDataSourceNormalized);
            // CalculateMinMax applies the same power factor and angle conversions that
            // CreatePointSeries uses, and scales to percent of nominal when the flag is set.
            var yMinMax = CalculateMinMax(xyDataSource.YDataSource, isYDataSourceNormalized);
            // Each added series resets the regression flag; the line is added again later by
            // ChartDataUpdatedEventHandlerAsync when the data source keeps it visible.
            _chartViewModel.ChartDisplaySettings.IsRegressionLineVisible = false;
            // The menu is rebuilt now, while the regression flag is off, so its regression item
            // reads as an add action.
            SetToolsMenu();
            // create series from xy data sources
            double m = 0;
            double b = 0;
            double r = 0;
            // Exceptions that escape the regression calculation are dropped here, so the point
            // series is still built and drawn.
            try
            {
                CalculateRegressionEquationParameters(xyDataSource, out m, out b, out r);
            }
            catch 
            {
            }

            // The regression parameters are stored on the chart data source, so with several
            // series the last one added wins and the line title shows its equation.
            ScatterParametersChartDataSource scatterDataSource = ChartDataSource as ScatterParametersChartDataSource;
            if (scatterDataSource != null)
            {
                scatterDataSource.regressionLineBParameter = b;
                scatterDataSource.regressionLineMParameter = m;
                scatterDataSource.regressionLineRParameter = r;
            }

            // The normalization flags and ranges passed in must be the ones computed above,
            // because the thinning grid indexes are derived from those ranges.
            XYSeries2D series = CreatePointSeries(xyDataSource, isXDataSourceNormalized, isYDataSourceNormalized, xMinMax, yMinMax);
            // The tag lets ChartDataUpdatedEventHandlerAsync and ClearChartItems get the data
            // source back from a diagram series.
            series.Tag = xyDataSource;
            // Dictionary.Add throws if the same data source is added twice; RemoveSeries or
            // ClearChartItems must run first.
            _xyDSToSeriesMap.Add(xyDataSource, series);
            // The handler copies later color changes of this pair onto the series brush;
            // RemoveSeries detaches it again.
            xyDataSource.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;


            if (!xyDataSource.Color.HasValue)
            {
                // A data source without color takes the first palette color and stores it back so
                // later redraws keep it.
                Color color = _chart.Palette[0];
                series.Brush = new SolidColorBrush(color);
                xyDataSource.SetColor(color, DataVisualStateUpdatedEventSender.GridSelectedDataStateManager, true);
            }
            // add series to current diagram
            diagram.Series.Add(series);

            // X
            // set axis X attributes
            string unitsCodeX = string.Empty;
            string unitsX = string.Empty;
            // When normalized, the axis uses the PRCT code and its description in place of the
            // parameter's own units, and the axis maps store it under PRCT.
            if (isXDataSourceNormalized)
            {
                unitsCodeX = UnitsEnum.PRCT.ToString();
                unitsX = EnumHelper.Description(UnitsEnum.PRCT);
            }
            else
            {
                unitsCodeX = xyDataSource.XDataSource.GetUnitsCode();
                unitsX = xyDataSource.XDataSource.Units;
            }
            diagram.AxisX.Visible = true;
            diagram.AxisX.Label = new AxisLabel();
            // {V} is the value placeholder and the units text follows it, so a value of 50 with
            // units Hz is shown as 50Hz.
            diagram.AxisX.Label.TextPattern = "{V}" + unitsX;
            // set lable according to parameters amount
            if (ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList.Count == 1)
            {
                // The check counts pairs in the view model list, not series already drawn. With
                // one pair the range is set exactly to its min and max; with several, even the
                // first pair of a rebuild goes through the base helper SetAxis2DMinMax.
                diagram.AxisX.WholeRange.SetMinMaxValues(xMinMax.Item1, xMinMax.Item2);
                diagram.AxisX.VisualRange.SetMinMaxValues(xMinMax.Item1, xMinMax.Item2);
            }
            else
            {
                SetAxis2DMinMax(diagram.AxisX, xMinMax.Item1, xMinMax.Item2);
            }
            // border between series
            if (diagram.AxisX.WholeRange.MinValue != null && diagram.AxisX.WholeRange.MaxValue != null)
            {
                // The margin is derived from the range now on the axis after the branch above,
                // which with several pairs may differ from this pair's own range.
                float minX = Convert.ToSingle(diagram.AxisX.WholeRange.MinValue);
                float maxX = Convert.ToSingle(diagram.AxisX.WholeRange.MaxValue);
                float xMargin = CommonInvestigationUtils.CalculateMargin(minX, maxX);
                // Whole and visual ranges get the same margin, so the first view shows the full
                // padded range.
                diagram.AxisX.WholeRange.SideMarginsValue = xMargin;
                diagram.AxisX.VisualRange.SideMarginsValue = xMargin;
            }
            diagram.AxisX.Title = new AxisTitle();
            // The title names only this pair's X parameter, so with several pairs the last pair
            // added names the axis.
            diagram.AxisX.Title.Content = GetParameterTitle(xyDataSource.XDataSource);

            // Axes are keyed by units code, PRCT when normalized; CalculateAxisXCustomLabels looks
            // the axis up under that same key.
            _unitsToXAxisMap[unitsCodeX] = diagram.AxisX;
            CalculateAxisXCustomLabels(unitsCodeX);

            // Y
            string unitsCodeY = string.Empty;
            string unitsY = string.Empty;
            // The Y axis gets the same PRCT substitution as X, decided independently from its own
            // normalization flag.
            if (isYDataSourceNormalized) 
            {
                unitsCodeY = UnitsEnum.PRCT.ToString();
                unitsY = EnumHelper.Description(UnitsEnum.PRCT);
            }
            else
            {
                unitsCodeY = xyDataSource.YDataSource.GetUnitsCode();
                unitsY = xyDataSource.YDataSource.Units;
            }
            // set axis Y attributes
            diagram.AxisY.Visible = true;
            diagram.AxisY.Label = new AxisLabel();
            diagram.AxisY.Label.TextPattern = "{V}" + unitsY;
            // set lable according to parameters amount
            if (ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList.Count == 1)
            {
                // The Y range follows the same rule as X: exact bounds for a single pair,
                // SetAxis2DMinMax when the list holds several.
                diagram.AxisY.WholeRange.SetMinMaxValues(yMinMax.Item1, yMinMax.Item2);
                diagram.AxisY.VisualRange.SetMinMaxValues(yMinMax.Item1, yMinMax.Item2);
            }
            else
            {
                SetAxis2DMinMax(diagram.AxisY, yMinMax.Item1, yMinMax.Item2);
            }
            // border between series
            if (diagram.AxisY.WholeRange.MinValue != null && diagram.AxisY.WholeRange.MaxValue != null)
            {
                float minY = Convert.ToSingle(diagram.AxisY.WholeRange.MinValue);
                float maxY = Convert.ToSingle(diagram.AxisY.WholeRange.MaxValue);
                float yMargin = CommonInvestigationUtils.CalculateMargin(minY, maxY);
                diagram.AxisY.WholeRange.SideMarginsValue = yMargin;
                diagram.AxisY.VisualRange.SideMarginsValue = yMargin;
            }
            diagram.AxisY.Title = new AxisTitle();
            diagram.AxisY.Title.Content = GetParameterTitle(xyDataSource.YDataSource);

            // Y axes are keyed the same way as X axes, so CalculateAxisYCustomLabels and
            // CreateAxisSettingsMenuItem find them by units code or by PRCT.
            _unitsToYAxisMap[unitsCodeY] = diagram.AxisY;
            CalculateAxisYCustomLabels(unitsCodeY);
        }

        /// <summary>
        /// Computes the Pearson coefficient r and the least-squares slope m and intercept b from
        /// the NaN-free samples of one pair. AddSeries stores the results on the chart data source
        /// for the regression line title and points.
        /// </summary>
        private void CalculateRegressionEquationParameters(MeasurementParametersXYDataSource xyDataSource, out double m, out double b, out double r)
        {
            // Outputs stay 0 when the data is missing, not SeriesData, unequal after NaN removal
            // or shorter than two points.
            m = 0;
            b = 0;
            r = 0;
            try
            {
                // Both data sources and their data must exist before anything is read.
                if (xyDataSource.XDataSource != null && xyDataSource.XDataSource.Data != null && xyDataSource.YDataSource != null && xyDataSource.YDataSource.Data != null)
                {
                    var currentXSerie = xyDataSource.XDataSource;
                    var currentYSerie = xyDataSource.YDataSource;
                    if (currentXSerie != null && currentYSerie != null)
                    {
                        // Only SeriesData payloads are used; any other data type leaves all three
                        // outputs at zero.
                        if (currentXSerie.Data as SeriesData != null && currentYSerie.Data as SeriesData != null)
                        {
                            var currentXSeries = currentXSerie.Data as SeriesData;
                            var currentYSeries = currentYSerie.Data as SeriesData;
                            if (currentXSeries != null && currentYSeries != null)
                            {
                                // NaN samples are removed from X and Y separately, so the lists
                                // are paired by position only when both series have NaN at the
                                // same samples; the count check below requires equal lengths and
                                // at least two points.
                                var currentXSeriesPoints = currentXSeries.Points.Where(x => !double.IsNaN(x.Y)).ToList();
                                var currentYSeriesPoints = currentYSeries.Points.Where(x => !double.IsNaN(x.Y)).ToList();
                                int currentXSeriesPointsCount = currentXSeriesPoints.Count;
                                int currentYSeriesPointsCount = currentYSeriesPoints.Count;
                                if (currentXSeriesPointsCount == currentYSeriesPointsCount && currentXSeriesPointsCount > 1)
                                {
                                    //*** Pearson coefficient calculation ***
                                    //arithmetic mean 
                                    double xAritmeticMean = currentXSeriesPoints.Sum(x => x.Y);
                                    double yAritmeticMean = currentYSeriesPoints.Sum(y => y.Y);
                                    // The sums are divided by the counts to give the means, e.g.
                                    // values 1, 2 and 3 give 6 / 3 = 2.
                                    xAritmeticMean /= currentXSeriesPointsCount;
                                    yAritmeticMean /= currentYSeriesPointsCount;

                                    //mean square deviation

                                    double nominatorShort = 0;
                                    // nominatorShort collects the sum of squared X deviations and
                                    // denominatorShort that of Y; both feed the standard
                                    // deviations and the denominator of r.
                                    double denominatorShort = 0;
                                    double xmYm_2 = 0;

                                    foreach (var point in currentXSeriesPoints)
                                    {
                                        if (double.IsNaN(point.Y))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            nominatorShort = nominatorShort + Math.Pow(point.Y - xAritmeticMean, 2);
                                        }
                                    }

                                    foreach (var point in currentYSeriesPoints)
                                    {
                                        if (double.IsNaN(point.Y))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            denominatorShort = denominatorShort + Math.Pow(point.Y - yAritmeticMean, 2);
                                        }
                                    }

                                    // Sample standard deviations use n - 1, e.g. squares summing
                                    // to 8 over 5 points give sqrt(8 / 4) ≈ 1.414.
                                    double xMeanSquareDeviation = Math.Sqrt(nominatorShort / (currentXSeriesPointsCount - 1));
                                    // If every X value is equal, the X deviation is 0, and because
                                    // double division does not throw, r, m and b come out as NaN.
                                    double yMeanSquareDeviation = Math.Sqrt(denominatorShort / (currentYSeriesPointsCount - 1));


                                    // Products of deviations are summed by position, pairing the
                                    // i-th remaining X sample with the i-th remaining Y sample.
                                    for (int i = 0; i < currentXSeriesPoints.Count; i++)
                                    {
                                        if (double.IsNaN(currentXSeriesPoints[i].Y) || double.IsNaN(currentYSeriesPoints[i].Y))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            double xm = currentXSeriesPoints[i].Y - xAritmeticMean;
                                            double ym = currentYSeriesPoints[i].Y - yAritmeticMean;
                                           
                                            xmYm_2 = xmYm_2 + xm * ym;
                                        }
                                    }
                                    //Pearson coefficient
                                    r = xmYm_2 / Math.Sqrt(nominatorShort * denominatorShort);
                                    //*** /Pearson coefficient calculation ***

                                    m = r * (yMeanSquareDeviation / xMeanSquareDeviation);
                                    // With m = r * sy / sx the line passes through both means,
                                    // e.g. means (2, 5) and m = 1.5 give b = 5 - 1.5 * 2 = 2.
                                    b = yAritmeticMean - m * xAritmeticMean;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not rethrown, so the caller keeps whatever outputs
                // were set before the failure.
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Creates the scatter series.
        /// </summary>
        /// <param name="xyDataSource">The xy data source.</param>
        /// <returns></returns>
        private XYSeries2D CreatePointSeries(MeasurementParametersXYDataSource xyDataSource, bool isXDataSourceNormalized, bool isYDataSourceNormalized,
            Tuple<float, float> xMinMax, Tuple<float, float> yMinMax)
        {
            // Only a PointSeries2D is built here. Regression lines are LineSeries2D, and legend
            // renaming, crosshair text, color change and removal tell the two apart by that type.
            XYSeries2D series = new PointSeries2D();

            // Both payloads must be SeriesData; otherwise the guard below returns the series with
            // no points.
            SeriesData xSeries = xyDataSource.XDataSource.Data as SeriesData;
            SeriesData ySeries = xyDataSource.YDataSource.Data as SeriesData;
            SeriesData seriesFilter = null;

            // The filter series is the data of the chart's filter parameter, and only IsPointShow
            // reads it, by sample index.
            if (ScatterParametersChartVM.ScatterParametersChartDataSource.FilterDataSourceList != null)
            {
                seriesFilter = ScatterParametersChartVM.ScatterParametersChartDataSource.FilterDataSourceList.Data as SeriesData;
            }

            // Unequal point counts also give an empty series, because X and Y samples are paired
            // by index.
            if (xSeries != null && ySeries != null && xSeries.Points.Count == ySeries.Points.Count)
            {
                // Without a color the brush is left unset here, and AddSeries assigns the first
                // palette color afterwards.
                if (xyDataSource.Color != null)
                {
                    series.Brush = new SolidColorBrush((Color)xyDataSource.Color);
                }
                // The legend name is built from the chart data source and the pair, and nominal
                // suffixes are then added for normalized axes.
                series.DisplayName = CommonInvestigationUtils.CreateScatterParameterLegendName(_chartViewModel.ChartDataSource, xyDataSource);
                if (isXDataSourceNormalized)
                {
                    // Normalized series show the nominal in the legend, e.g. " [X Nominal:230]"; a
                    // custom name replaces the whole text.
                    series.DisplayName += " [X " + NOMINAL_CAPTION + ":" + xSeries.Nominal.ToString() + "]";
                }
                if (isYDataSourceNormalized)
                {
                    series.DisplayName += " [Y " + NOMINAL_CAPTION + ":" + ySeries.Nominal.ToString() + "]";
                }
                if (!string.IsNullOrEmpty(xyDataSource.CustomName))
                {
                    series.DisplayName = xyDataSource.CustomName;
                }
                // Crosshair label text for these points is written by chart_CustomDrawCrosshair.
                series.CrosshairLabelPattern = "";

                // WA for visualization sorting issue
                series.ArgumentScaleType = ScaleType.Numerical;


                // *** This code calculates only one point representing the X samples values that belong to the range.
                _sizeChangedEnabled = false; // disable change diagaram size, before calculation array indexes
                // Points are thinned on a grid of cells; the cell side is
                // Globals.ScatterParametersChartAggregationFactor pixels of a fixed 1000-pixel
                // diagram. With a range of 0..500 and a factor of 4, one cell spans 0.5 * 4 = 2
                // units, so only the first point falling into each 2x2 unit cell is plotted.
                float factor = Globals.ScatterParametersChartAggregationFactor;
                float xUnitsInPixel = (xMinMax.Item2 - xMinMax.Item1) / (float)DEFAULT_DIAGRAM_SIZE;
                float yUnitsInPixel = (yMinMax.Item2 - yMinMax.Item1) / (float)DEFAULT_DIAGRAM_SIZE;
                float xUnitsInFactor = xUnitsInPixel * factor;
                float yUnitsInFactor = yUnitsInPixel * factor;
                // A zero width (all values equal) would make every index a division by zero; using
                // 1 maps all such points into cell 0.
                if (xUnitsInFactor == 0)
                {
                    xUnitsInFactor = 1;
                }
                if (yUnitsInFactor == 0)
                {
                    yUnitsInFactor = 1;
                }
                // Power factor values go through NormalizeCapIndPoints and angles through
                // GetAnglePoints, matching CalculateMinMax; other units use the raw points
                // unchanged.
                List<Point> xNormSeries;
                if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.PF.ToString())
                {
                    xNormSeries = CommonChartUtils.NormalizeCapIndPoints(xSeries.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, xyDataSource.XDataSource.IsAnalogIO);
                }
                else if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    // Converted angle values are wrapped as new Point objects with Measured
                    // status, so all three branches give the same list type.
                    xNormSeries = new List<Point>(CommonInvestigationUtils.GetAnglePoints(xSeries.Points, false).Select(v => new Point(v, DataValueStatus.Measured, null)));
                }
                else
                {
                    xNormSeries = xSeries.Points;
                }
                List<Point> yNormSeries;
                if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.PF.ToString())
                {
                    yNormSeries = CommonChartUtils.NormalizeCapIndPoints(ySeries.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, xyDataSource.YDataSource.IsAnalogIO);
                }
                else if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    yNormSeries = new List<Point>(CommonInvestigationUtils.GetAnglePoints(ySeries.Points, false).Select(v => new Point(v, DataValueStatus.Measured, null)));
                }
                else
                {
                    yNormSeries = ySeries.Points;
                }
                // Grid size is DEFAULT_DIAGRAM_SIZE / factor + 1 per side, e.g. 1000 / 4 + 1 =
                // 251; the +1 holds points equal to the maximum, whose index is exactly 1000 /
                // factor.
                int[,] matrix = new int[(int)(DEFAULT_DIAGRAM_SIZE / factor) + 1, (int)(DEFAULT_DIAGRAM_SIZE / factor) + 1];
                // Every cell starts at 0, meaning no point has been plotted in it yet.
                Array.Clear(matrix, 0, matrix.Length);
                // The loop runs over the raw X point count; the normalized lists must keep the
                // same length and order so index i pairs the same sample in X, Y and the filter
                // series.
                for (int i = 0; i < xSeries.Points.Count; i++)
                {
                    // Filtered-out samples are skipped before any cell is marked, so they never
                    // take a cell away from a later visible point.
                    bool isShow = IsPointShow(i, seriesFilter);
                    // A sample is dropped when either its X or its Y value is NaN.
                    if ((!float.IsNaN(xNormSeries[i].Y) && !float.IsNaN(yNormSeries[i].Y)) && isShow)
                    {
                        float xVal = float.NaN;
                        float yVal = float.NaN;
                        if (isXDataSourceNormalized)
                        {
                            // Normalized values are percent of the series nominal, e.g. 253 with a
                            // nominal of 230 gives 110.
                            xVal = (xNormSeries[i].Y / xSeries.Nominal) * 100;
                        }
                        else
                        {
                            xVal = xNormSeries[i].Y;
                        }
                        if (isYDataSourceNormalized)
                        {
                            yVal = (yNormSeries[i].Y / ySeries.Nominal) * 100;
                        }
                        else
                        {
                            yVal = yNormSeries[i].Y;
                        }



                        // Indexes assume xVal and yVal lie within the min/max passed in; that
                        // holds because both come from the same normalized series used by
                        // CalculateMinMax.
                        int xIndex = (int)((xVal - xMinMax.Item1) / xUnitsInFactor);
                        // For a Y range of 90..110 and a factor of 4, a cell is 20 / 1000 * 4 =
                        // 0.08 units high, so a value of 110 gives about (110 - 90) / 0.08 = 250,
                        // the last row of the 251-row grid.
                        int yIndex = (int)((yVal - yMinMax.Item1) / yUnitsInFactor);
                        // First point per cell wins; later points in the same cell are dropped, so
                        // the plotted set depends on sample order.
                        if (matrix[xIndex, yIndex] == 0)
                        {
                            matrix[xIndex, yIndex] = 1;
                            // The X value is stored as the point argument and Y as its value;
                            // chart_CustomDrawCrosshair and GetDeltaY read them back from there.
                            SeriesPoint point = new SeriesPoint(xVal, yVal);
                            series.Points.Add(point);
                        }
                    }
                }
                // Size tracking is turned on again once every sample has been processed.
                _sizeChangedEnabled = true; // enable back
            }
            return series;
        }

        /// <summary>
        /// Stores a legend rename on the matching pair, either as its point series custom name or
        /// as its regression line custom name.
        /// </summary>
        protected override void CreateCustomNameForLegendItem(LegendItemDisplayName legendDisplayName, Series item)
        {
            // Renaming applies only to scatter data sources; each pair in the list is checked
            // against the renamed legend item.
            if (ChartDataSource is ScatterParametersChartDataSource)
            {
                var currentScatterParamDS = ChartDataSource as ScatterParametersChartDataSource;
                if (currentScatterParamDS != null)
                {
                    foreach (var paramDS in currentScatterParamDS.XYDataSourceList)
                    {
                        // A line series only updates regression line names; the continue keeps it
                        // from touching point series names.
                        if (item is LineSeries2D)
                        {
                            // A regression line name already set is replaced only when it matches
                            // the renamed item. A pair with no regression name yet takes the new
                            // name directly, so each such pair in the list gets it.
                            if (!string.IsNullOrEmpty(paramDS.RegressionLineCustomName))
                            {
                                if (item.DisplayName.Equals(paramDS.RegressionLineCustomName))
                                {
                                    paramDS.RegressionLineCustomName = legendDisplayName.NewLegendName;
                                }
                            }
                            else
                            {
                                paramDS.RegressionLineCustomName = legendDisplayName.NewLegendName;
                            }
                            continue;
                        }
                        // For point series, a pair with a custom name is matched by that name;
                        // otherwise it is matched by the generated legend name with nominal
                        // suffixes.
                        if (!string.IsNullOrEmpty(paramDS.CustomName))
                        {
                            if (item.DisplayName.Equals(paramDS.CustomName))
                            {
                                paramDS.CustomName = legendDisplayName.NewLegendName;
                            }
                        }
                        else
                        {
                            // The generated name has to equal what CreatePointSeries shows for the
                            // match to succeed, which is why the same nominal suffixes are added
                            // there and here.
                            string legendName = GetScatterParameterChartLegendNameFromDS(ChartDataSource, paramDS);
                            if (!string.IsNullOrEmpty(paramDS.CustomName))
                            {
                                if (item.DisplayName.Equals(paramDS.CustomName))
                                {
                                    paramDS.CustomName = legendDisplayName.NewLegendName;
                                }
                            }
                            else if (item.DisplayName.Equals(legendName))
                            {
                                paramDS.CustomName = legendDisplayName.NewLegendName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the default legend text of a pair: the base scatter legend name plus an X
        /// and/or Y nominal suffix for each normalized axis.
        /// </summary>
        public string GetScatterParameterChartLegendNameFromDS(FENROBEX.CommonUI.Data.ChartDataSourceBase ds, MeasurementParametersXYDataSource paramDS)
        {
            // Null inputs give an empty string.
            string name = string.Empty;
            string nominalCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");
            if (ds != null && paramDS != null)
            {
                name = CommonInvestigationUtils.CreateScatterParameterLegendName(ds, paramDS);
                // Normalization is judged from the display settings and chart type of the data
                // source passed in, not from the view model.
                bool isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(ds.ChartDisplaySettings.DisplayMode, ds.ChartType, paramDS.XDataSource.GetUnitsCode());
                bool isYDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(ds.ChartDisplaySettings.DisplayMode, ds.ChartType, paramDS.YDataSource.GetUnitsCode());
                // Nominal is read from these payloads only when an axis is normalized, so those
                // payloads have to be SeriesData.
                SeriesData xSeries = paramDS.XDataSource.Data as SeriesData;
                SeriesData ySeries = paramDS.YDataSource.Data as SeriesData;
                if (isXDataSourceNormalized)
                {
                    name += " [X " + nominalCaption + ":" + xSeries.Nominal.ToString() + "]";
                }
                if (isYDataSourceNormalized)
                {
                    name += " [Y " + nominalCaption + ":" + ySeries.Nominal.ToString() + "]";
                }
            }
            return name;
        }

        /// <summary>
        /// Creates the regression line series.
        /// </summary>
        /// <param name="xyDataSource">The xy data source.</param>
        /// <returns></returns>
        private XYSeries2D CreateRegressionLineSeries(MeasurementParametersXYDataSource xyDataSource, bool isXDataSourceNormalized, bool isYDataSourceNormalized,
            Tuple<float, float> xMinMax, Tuple<float, float> yMinMax)
        {
            // The LineSeries2D type is what marks the regression line for legend renaming,
            // crosshair text, color change and removal.
            XYSeries2D series = new LineSeries2D();
            SeriesData xSeries = xyDataSource.XDataSource.Data as SeriesData;
            SeriesData ySeries = xyDataSource.YDataSource.Data as SeriesData;
            SeriesData seriesFilter = null;
            if (ScatterParametersChartVM.ScatterParametersChartDataSource.FilterDataSourceList != null)
            {
                seriesFilter = ScatterParametersChartVM.ScatterParametersChartDataSource.FilterDataSourceList.Data as SeriesData;
            }
            Color color = default(Color);
            if (xSeries != null && ySeries != null && xSeries.Points.Count == ySeries.Points.Count)
            {
                // A regression line color stored in the color manager is used when it has one;
                // otherwise the line is aqua.
                if (ParameterColorManager.Instance.TryGetColorOfRegressionLine(out color))
                {
                    series.Brush = new SolidColorBrush(color);
                }
                else
                {
                    series.Brush = new SolidColorBrush(Colors.Aqua);
                }
                // The equation shown uses the m, b and r stored on the chart data source by the
                // last AddSeries call; nothing is computed again for this pair.
                ScatterParametersChartDataSource ds = ScatterParametersChartVM.ScatterParametersChartDataSource;
                series.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RegressionLineTitle", "Regression line");
                // A positive intercept gets an explicit "+"; a negative one already carries its
                // own minus sign.
                if (ds.regressionLineBParameter > 0)
                {
                    // Values are shown with three decimals, e.g. m 1.5, b 2 and r 0.98 give "
                    // (Y=1.500X +2.000 , R=0.980)".
                    series.DisplayName += " (Y=" + ds.regressionLineMParameter.ToString("0.000") + "X" + " +" + ds.regressionLineBParameter.ToString("0.000") + " , R=" + ds.regressionLineRParameter.ToString("0.000") + ")";
                }
                else
                {
                    series.DisplayName += " (Y=" + ds.regressionLineMParameter.ToString("0.000") + "X" + " " + ds.regressionLineBParameter.ToString("0.000") + " , R=" + ds.regressionLineRParameter.ToString("0.000") + ")";
                }
                series.CrosshairLabelPattern = "";

                // WA for visualization sorting issue
                series.ArgumentScaleType = ScaleType.Numerical;

                // *** This code calculates only one point representing the X samples values that belong to the range.
                _sizeChangedEnabled = false; // disable change diagaram size, before calculation array indexes
                float factor = Globals.ScatterParametersChartAggregationFactor;
                // Unlike the point series, the regression line is thinned against the current
                // diagram pixel size, captured by Diagram_SizeChanged.
                float xUnitsInPixel = (xMinMax.Item2 - xMinMax.Item1) / (float)_diagramSize.Width;
                float yUnitsInPixel = (yMinMax.Item2 - yMinMax.Item1) / (float)_diagramSize.Height;
                float xUnitsInFactor = xUnitsInPixel * factor;
                float yUnitsInFactor = yUnitsInPixel * factor;
                if (xUnitsInFactor == 0)
                {
                    xUnitsInFactor = 1;
                }
                if (yUnitsInFactor == 0)
                {
                    yUnitsInFactor = 1;
                }
                List<Point> xNormSeries;
                if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.PF.ToString())
                {
                    xNormSeries = CommonChartUtils.NormalizeCapIndPoints(xSeries.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, xyDataSource.XDataSource.IsAnalogIO);
                }
                else if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    xNormSeries = new List<Point>(CommonInvestigationUtils.GetAnglePoints(xSeries.Points, false).Select(v => new Point(v, DataValueStatus.Measured, null)));
                }
                else
                {
                    xNormSeries = xSeries.Points;
                }
                List<Point> yNormSeries;
                if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.PF.ToString())
                {
                    yNormSeries = CommonChartUtils.NormalizeCapIndPoints(ySeries.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, xyDataSource.YDataSource.IsAnalogIO);
                }
                else if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    yNormSeries = new List<Point>(CommonInvestigationUtils.GetAnglePoints(ySeries.Points, false).Select(v => new Point(v, DataValueStatus.Measured, null)));
                }
                else
                {
                    yNormSeries = ySeries.Points;
                }

                // Grid is sized from _diagramSize; the bounds check below repeats the same
                // expression so the two must stay in step.
                int[,] matrix = new int[(int)(_diagramSize.Width / factor) + 1, (int)(_diagramSize.Height / factor) + 1];
                Array.Clear(matrix, 0, matrix.Length);

                // The loop and the conversions match CreatePointSeries; the differences are the
                // line Y value and the explicit grid bounds check.
                for (int i = 0; i < xSeries.Points.Count; i++)
                {
                    bool isShow = IsPointShow(i, seriesFilter);
                    if ((!float.IsNaN(xNormSeries[i].Y) && !float.IsNaN(yNormSeries[i].Y)) && isShow)
                    {
                        float xVal = float.NaN;
                        float yVal = float.NaN;
                        // AddRemoveRegressionLineSeries always passes false for both flags, so the
                        // percent branches are not taken from that caller.
                        if (isXDataSourceNormalized)
                        {
                            xVal = (xNormSeries[i].Y / xSeries.Nominal) * 100;
                        }
                        else
                        {
                            xVal = xNormSeries[i].Y;
                        }
                        if (isYDataSourceNormalized)
                        {
                            yVal = (yNormSeries[i].Y / ySeries.Nominal) * 100;
                        }
                        else
                        {
                            yVal = yNormSeries[i].Y;
                        }
                        // The measured Y is replaced by the line value m * x + b; the NaN check
                        // only keeps points whose Y sample exists, so the line covers only X
                        // values with a valid pair.
                        if (!double.IsNaN(yVal))
                        {
                            yVal = (float)(ds.regressionLineMParameter * xVal + ds.regressionLineBParameter);
                        }
                        // For a Y range of 0..100 on a diagram 500 pixels high with a factor of 4,
                        // a cell is 0.8 units; a line value of 120 gives index 150, past the 126
                        // rows, so that point is skipped.
                        int xIndex = (int)((xVal - xMinMax.Item1) / xUnitsInFactor);
                        int yIndex = (int)((yVal - yMinMax.Item1) / yUnitsInFactor);
                        // Anything the grid access throws is swallowed, and that point is left
                        // out.
                        try
                        {
                            // Line values can fall outside the Y range of the measured data, so
                            // out-of-grid indexes are skipped rather than stored.
                            if (!(xIndex < 0 || yIndex < 0 || xIndex >= (int)(_diagramSize.Width / factor) + 1 || yIndex >= (int)(_diagramSize.Height / factor) + 1) && matrix[xIndex, yIndex] == 0)
                            {
                                matrix[xIndex, yIndex] = 1;
                                SeriesPoint point = new SeriesPoint(xVal, yVal);
                                series.Points.Add(point);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Size tracking is turned on again after the last sample.
                _sizeChangedEnabled = true; // enable back
            }
            return series;
        }
        /// <summary>
        /// Determines whether [is point show] [the specified point index].
        /// </summary>
        /// <param name="pointIndex">Index of the point.</param>
        /// <param name="seriesFilter">The series filter.</param>
        /// <returns>
        ///   <c>true</c> if [is point show] [the specified point index]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsPointShow(int pointIndex, SeriesData seriesFilter)
        {
            // With no filter series or the filter off, every point is shown.
            if (seriesFilter == null || _chartViewModel.ChartDisplaySettings.IsFilterOn == false)
            {
                return true;
            }
            // The filter series is indexed by the same sample index, so it must be at least as
            // long as the X series.
            float val = seriesFilter.Points[pointIndex].Y;
            // The operator and both deviation limits come from the scatter data source's filter
            // settings, not from the series passed in.
            FilterParameterDataSource filterParamSource = ScatterParametersChartVM.ScatterParametersChartDataSource.FilterParamSource;
            // A NaN filter value, or an operator not listed, hides the point.
            if (!float.IsNaN(val))
            {
                // Each case compares against DeviationA, and the range cases also against
                // DeviationB; e.g. Between with 10 and 20 shows 15 and hides 10.
                switch (filterParamSource.Operator)
                {
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.LessThan:
                        if (val < filterParamSource.DeviationA)
                        {
                            return true;
                        }
                        break;
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.GreaterThen:
                        if (val > filterParamSource.DeviationA)
                        {
                            return true;
                        }
                        break;
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.LessThanOrEqual:
                        if (val <= filterParamSource.DeviationA)
                        {
                            return true;
                        }
                        break;
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.GreaterThenOrEqual:
                        if (val >= filterParamSource.DeviationA)
                        {
                            return true;
                        }
                        break;
                    // Between excludes both bounds; BetweenIncludes includes them.
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.Between:
                        if (val > filterParamSource.DeviationA && val < filterParamSource.DeviationB)
                        {
                            return true;
                        }
                        break;
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.BetweenIncludes:
                        if (val >= filterParamSource.DeviationA && val <= filterParamSource.DeviationB)
                        {
                            return true;
                        }
                        break;
                    // NotBetween shows values strictly outside the range, so values equal to
                    // either bound are hidden.
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.NotBetween:
                        if (val < filterParamSource.DeviationA || val > filterParamSource.DeviationB)
                        {
                            return true;
                        }
                        break;
                    // NotIncludingBetween also hides nothing at the bounds, showing values equal
                    // to DeviationA or DeviationB.
                    case FENROBEX.Data.Events.Enums.CustomEventOperatorEnum.NotIncludingBetween:
                        if (val <= filterParamSource.DeviationA || val >= filterParamSource.DeviationB)
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the series.
        /// </summary>
        /// <param name="diagram">The diagram.</param>
        /// <param name="xyDS">The xy data source.</param>
        protected void RemoveSeries(XYDiagram2D diagram, MeasurementParametersXYDataSource xyDS)
        {
            // Data sources that are not in the map are ignored; axes and any regression line are
            // left as they are.
            if (_xyDSToSeriesMap.ContainsKey(xyDS))
            {
            diagram.Series.Remove(_xyDSToSeriesMap[xyDS]);
            _xyDSToSeriesMap.Remove(xyDS);
            // Detaching the handler stops color updates from reaching the removed series.
            xyDS.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
        }
        }

        /// <summary>
        /// Applies a pair's new color to its point series brush when the pair reports a color
        /// change.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Updates raised by the grid state manager are ignored, since this behavior sets
            // colors with that sender itself.
            if (args.Source == DataVisualStateUpdatedEventSender.GridSelectedDataStateManager)
                return;
            // Only X/Y pair sources are handled here.
            MeasurementParametersXYDataSource xyDS = source as MeasurementParametersXYDataSource;
            if (xyDS == null)
                return;

            // Visual state changes other than color are ignored.
            if (args.IsColorUpdated)
            {
                if (xyDS.Color != null)
                {
                    if (_xyDSToSeriesMap.ContainsKey(xyDS))
                    {
                        // The new color is applied to the series of this data source.
                        var series = _xyDSToSeriesMap[xyDS];
                        if (series != null)
                        {
                            series.Brush = new SolidColorBrush(xyDS.Color.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the chart items.
        /// </summary>
        protected override void ClearChartItems()
        {
            // Without a chart only the dictionaries are cleared.
            if (_chart != null)
            {
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                if (diagram != null)
                {
                    if (diagram.Series.Count > 0)
                    {
                        // Only the first series has its handler detached here; the map and axis
                        // dictionaries are cleared afterwards.
                        var datasource = diagram.Series[0].Tag as MeasurementParametersXYDataSource;
                        if (datasource != null)
                        {
                            datasource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
                        }
                    }
                    // Clearing removes point and regression line series alike.
                    diagram.Series.Clear();
                }
            }
            // The maps are emptied even when there is no chart, so later lookups cannot return
            // axes or series from the previous chart.
            _xyDSToSeriesMap.Clear();
            _unitsToXAxisMap.Clear();
            _unitsToYAxisMap.Clear();
        }
        /// <summary>
        /// The override is empty: here axis visibility is set by AddSeries and by
        /// SetChartElementsVisibilityAccordingToChartStatus.
        /// </summary>
        protected override void SetAxisVisibility(string unitsCode)
        {
        }

        /// <summary>
        /// Puts the Y axis back to the automatic range over all pairs; ApplyAxisSettings calls it
        /// when the Y axis returns to auto.
        /// </summary>
        protected override void RecalculateAxisYMinMax(string unitsCode)
        {
            AxisSettings axisSettings = GetAxisAutoSettings(unitsCode);
            float minY = axisSettings.Min;
            float maxY = axisSettings.Max;

            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            AxisY2D axisY = diagram.AxisY;

            // float.MaxValue and float.MinValue are the empty-list start values of
            // GetParametersYMinMax, so they mean no data and leave the axis unchanged.
            if (minY != float.MaxValue && !float.IsNaN(minY) && maxY != float.MinValue && !float.IsNaN(maxY))
            {
                axisY.WholeRange.SetMinMaxValues(minY, maxY);
                axisY.VisualRange.SetMinMaxValues(minY, maxY);
            }
        }

        /// <summary>
        /// Same as the Y version, with false asking GetAxisAutoSettings for the combined X range.
        /// </summary>
        protected override void RecalculateAxisXMinMax(string unitsCode)
        {
            AxisSettings axisSettings = GetAxisAutoSettings(unitsCode, false);
            float minX = axisSettings.Min;
            float maxX = axisSettings.Max;

            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            AxisX2D axisX = diagram.AxisX;

            if (minX != float.MaxValue && !float.IsNaN(minX) && maxX != float.MinValue && !float.IsNaN(maxX))
            {
                axisX.WholeRange.SetMinMaxValues(minX, maxX);
                axisX.VisualRange.SetMinMaxValues(minX, maxX);
            }
        }

        protected Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> minmax = null;
            SeriesData chartSeries = parameterDataSource.Data as SeriesData;
            if (chartSeries != null)
            {
                List<Point> resNormPointsValues;
                if (parameterDataSource.GetUnitsCode() == UnitsEnum.PF.ToString())
                {
                    resNormPointsValues = CommonChartUtils.NormalizeCapIndPoints(chartSeries.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {

                    resNormPointsValues = new List<Point>(CommonInvestigationUtils.GetAnglePoints(chartSeries.Points, false).Select(v => new Point(v, DataValueStatus.Measured, null)));

                }
                else
                {
                    resNormPointsValues = chartSeries.Points;
                }
                // The range is computed after conversion, so power factor and angle axes span the
                // values actually plotted.
                minmax = CalculateMinMaxAxisValues(resNormPointsValues);
            }
            // Normalized ranges are percent of nominal, e.g. 207..253 with nominal 230 gives
            // 90..110.
            if (isNormalized)
            {
                float normMin = (minmax.Item1 / chartSeries.Nominal) * 100;
                float normMax = (minmax.Item2 / chartSeries.Nominal) * 100;
                minmax = new Tuple<float, float>(normMin, normMax);
            }
            return minmax;
        }

        protected override void CalculateAxisYCustomLabels(string unitsCode, bool forceTakeWholeRange = false)
        {
            string unitsCode2 = unitsCode;
            // Normalized units are looked up under PRCT because AddSeries stores the axis under
            // that key.
            if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode2))
            {
                unitsCode2 = UnitsEnum.PRCT.ToString();
            }
            // The indexer throws when no axis is stored under the key, so AddSeries must have
            // registered these units first.
            AxisY2D axisY = _unitsToYAxisMap[unitsCode2];
            float minValue;
            float maxValue;
            float? step = null;
            // A null visibility counts as visible; only an axis explicitly hidden skips label
            // work.
            if (axisY.Visible == null || axisY.Visible == true)
            {
                // Saved user settings apply only in axis-control navigation mode; otherwise the
                // current axis range is used.
                if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings != null &&
                    _navigationMode == NavigationModeEnum.AxisControl)
                {
                    // Saved settings also overwrite both axis ranges before the labels are
                    // computed from them.
                    AxisSettings axisSetting = _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings.Value;
                    minValue = axisSetting.Min;
                    maxValue = axisSetting.Max;
                    step = axisSetting.Step;
                    if (axisY.WholeRange != null)
                    {
                        axisY.WholeRange.SetMinMaxValues(minValue, maxValue);
                    }
                    if (axisY.VisualRange != null)
                    {
                        axisY.VisualRange.SetMinMaxValues(minValue, maxValue);
                    }
                }
                else
                {
                    // Otherwise the range comes from GetAxisMinMax on the axis, with
                    // forceTakeWholeRange passed through.
                    GetAxisMinMax(axisY, forceTakeWholeRange, out minValue, out maxValue);
                }

                // Step stays null unless saved settings supplied one.
                List<CustomAxisLabel> labels = CalculateYXAxisLabels(unitsCode2, minValue, maxValue, step);
                // Old labels are cleared first, so each call replaces the labels instead of adding
                // to them.
                axisY.CustomLabels.Clear();
                axisY.CustomLabels.AddRange(labels);
            }
        }

        /// <summary>
        /// Used by ResetZoom to build X labels; the units key is taken from the axis map, not from
        /// an argument.
        /// </summary>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            // The X units come from the first entry in the X axis map, so the map must not be
            // empty.
            string unitsCode = _unitsToXAxisMap.First().Key;
            // Doubles are narrowed to float for the shared label helper.
            float minValue2 = (float)minValue;
            float maxValue2 = (float)maxValue;
            List<CustomAxisLabel> axisLabels = CalculateYXAxisLabels(unitsCode, minValue2, maxValue2);
            return axisLabels;
        }

        /// <summary>
        /// Calculates the axis labels.
        /// </summary>
        protected void CalculateAxisXCustomLabels(string unitsCode, bool forceTakeWholeRange = false, bool? isAutoSettings = null)
        {
            // Mirrors CalculateAxisYCustomLabels for the X axis: PRCT lookup, saved settings in
            // axis-control mode, then labels, with optional margin handling at the end.
            string unitsCode2 = unitsCode;
            if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode2))
            {
                unitsCode2 = UnitsEnum.PRCT.ToString();
            }
            AxisX2D axisX = _unitsToXAxisMap[unitsCode2];
            float minValue;
            float maxValue;
            float? step = null;
            if (axisX.Visible == null || axisX.Visible == true)
            {
                if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings != null &&
                    _navigationMode == NavigationModeEnum.AxisControl)
                {
                    AxisSettings axisSetting = _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings.Value;
                    minValue = axisSetting.Min;
                    maxValue = axisSetting.Max;
                    step = axisSetting.Step;
                    if (axisX.WholeRange != null)
                    {
                        axisX.WholeRange.SetMinMaxValues(minValue, maxValue);
                    }
                    if (axisX.VisualRange != null)
                    {
                        axisX.VisualRange.SetMinMaxValues(minValue, maxValue);
                    }
                }
                else
                {
                    GetAxisMinMax(axisX, forceTakeWholeRange, out minValue, out maxValue);
                }
                List<CustomAxisLabel> labels = CalculateYXAxisLabels(unitsCode2, minValue, maxValue, step);
                axisX.CustomLabels.Clear();
                axisX.CustomLabels.AddRange(labels);
                // A null isAutoSettings leaves the margins untouched; true recomputes them and
                // false removes them.
                if (isAutoSettings != null)
                {
                    if (isAutoSettings.Value)
                    {
                        // The margin is computed from the same range the labels use, which may be
                        // saved manual bounds.
                        float margin = CommonInvestigationUtils.CalculateMargin(minValue, maxValue);
                        axisX.WholeRange.SideMarginsValue = margin;
                        axisX.VisualRange.SideMarginsValue = margin;
                    }
                    else
                    {
                        axisX.WholeRange.SideMarginsValue = 0;
                        axisX.VisualRange.SideMarginsValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites crosshair label text so each point shows parameter names and formatted values
        /// with the units chosen below.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            // Exceptions, for example from First() on an empty pair list, are logged instead of
            // reaching the chart.
            try
            {
                // Units and names in the crosshair always come from the first X/Y pair, even when
                // another series is hovered.
                var currentXySeries = ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList.First();
                bool isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.XDataSource.GetUnitsCode());
                bool isYDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.YDataSource.GetUnitsCode());

                // The units text for each axis is percent when normalized, the configured angle
                // description for angles, and otherwise the parameter's own units.
                string unitX;
                if (isXDataSourceNormalized)
                {
                    unitX = EnumHelper.Description(UnitsEnum.PRCT);
                }
                else if (currentXySeries.XDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    unitX= CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                }
                else
                {
                    unitX = currentXySeries.XDataSource.Units;
                }

                string unitY;
                if (isYDataSourceNormalized)
                {
                    unitY = EnumHelper.Description(UnitsEnum.PRCT);
                }
                else if (currentXySeries.YDataSource.GetUnitsCode() == UnitsEnum.ANG.ToString())
                {
                    unitY = CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                }
                else
                {
                    unitY = currentXySeries.YDataSource.Units;
                }
                // WA for num symbols for analog IO for now %
                ushort digitX = unitX == EnumHelper.Description(UnitsEnum.PRCT) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                // Percent values use the percentage decimal places setting and all others the
                // general number setting.
                ushort digitY = unitY == EnumHelper.Description(UnitsEnum.PRCT) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;


                // Several elements or groups are relabeled one by one, with headers hidden;
                // otherwise only the first element is relabeled.
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1 ||
                    e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 1)
                {
                    // Each group's first element loses its header text and the group header is
                    // hidden, so every label carries its own names.
                    foreach (var crosshairElementGroup in e.CrosshairElementGroups)
                    {
                        crosshairElementGroup.CrosshairElements[0].LabelElement.HeaderText = string.Empty;
                        if (crosshairElementGroup.HeaderElement != null)
                        {
                            crosshairElementGroup.HeaderElement.Visible = false;
                        }
                        foreach (var crosshairElement in crosshairElementGroup.CrosshairElements)
                        {
                            string newText = string.Empty;

                            // NumericalArgument is the plotted X value, already converted or
                            // normalized as it was plotted.
                            double argValue = crosshairElement.SeriesPoint.NumericalArgument;
                            // Units and value are passed by reference, so a power factor
                            // conversion may change the units used for later elements.
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitX, ref argValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            string argrepresentationValue = "";
                            argrepresentationValue = Data.Common.NumericFormatUtils.Format(argValue, unitX, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digitX);


                            double yValue = crosshairElement.SeriesPoint.Value;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitY, ref yValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            string yRepresentationValue = "";
                            yRepresentationValue = Data.Common.NumericFormatUtils.Format(yValue, unitY, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digitY);
                            
                            // Regression line labels show the line title and both values; point
                            // labels show both parameter names with their values on two lines.
                            if (crosshairElement.Series is LineSeries2D)
                            {
                                newText += TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RegressionLineTitle", "Regression line");
                                newText += ": " + argrepresentationValue;
                                newText += ": " + yRepresentationValue;
                            }
                            else
                            {
                                newText += CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, currentXySeries.XDataSource);

                                newText += ": " + argrepresentationValue+"\n";

                                newText += CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, currentXySeries.YDataSource);

                                newText += ": " + yRepresentationValue;
                            }
                            crosshairElement.LabelElement.Text = newText;
                        }                        
                    }
                }
                else
                {
                    // A single element gets the same two-line text, and headers are left as they
                    // are.
                    if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                    {
                        string newText = string.Empty;

                        double argValue = e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint.NumericalArgument;
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitX, ref argValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        string argrepresentationValue = Data.Common.NumericFormatUtils.Format(argValue, unitX, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digitX);

                        double yValue = e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint.Value;
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitY, ref yValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        string yRepresentationValue = Data.Common.NumericFormatUtils.Format(yValue, unitY, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), digitY);

                        newText += CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, currentXySeries.XDataSource);

                        newText += ": " + argrepresentationValue + "\n";

                        newText += CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, currentXySeries.YDataSource);

                        newText += ": " + yRepresentationValue;
                        e.CrosshairElementGroups[0].CrosshairElements[0].LabelElement.Text = newText;
                    }
                }
            }
            catch (Exception e1)
            {
                UILoggerUtils.LogException(e1);
            }
        }

        /// <summary>
        /// Adds the scatter items to the first top-level menu entry after the base items: color,
        /// regression line, split, filter and delta Y.
        /// </summary>
        protected override void SetToolsMenu()
        {
            // Without a menu collection nothing is built and the base menu is not called either.
            if (ToolsPanelMenuItems == null)
            {
                return;
            }
            base.SetToolsMenu();
            BaseMenuItemViewModel changeScatterPointItemColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            ToolsPanelMenuItems.First().Children.Add(changeScatterPointItemColorMenuItem);
            // The regression line toggle is offered only in regular display mode.
            if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Regular)
            {
                BaseMenuItemViewModel addRemoveRegressionLine = CreateRegressionLineMenuItem();
                ToolsPanelMenuItems.First().Children.Add(addRemoveRegressionLine);
            }
            if (CommonInvestigationUtils.IsCanBeSplitted(_chartViewModel.ChartType))
            {
                string splitCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
                ICommand splitCommand = new DelegateCommand(SplitToCharts);
                BaseMenuItemViewModel splitMenuItem = new BaseMenuItemViewModel(splitCaption, splitCommand);

                // Splitting is enabled only when more than one point series exists.
                splitMenuItem.IsEnabled = this._xyDSToSeriesMap != null && this._xyDSToSeriesMap.Count > 1;
                ToolsPanelMenuItems.First().Children.Add(splitMenuItem);
            }

            //Filter 
            string filterHeaderText = string.Empty;
            // newFilterFlag holds the state the filter item switches to.
            bool newFilterFlag = false;
            if (_chartViewModel.ChartDisplaySettings.IsFilterOn)
            {
                filterHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_FilterOffMenuItemTitle", "Filter off");
                string editFilterCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditFilterMenuItemTitle", "Edit filter");
                // The edit filter item appears only while the filter is on.
                ICommand editFilterCommand = new DelegateCommand(() => EditFilterCommand());
                BaseMenuItemViewModel editFilterMenuItem = new BaseMenuItemViewModel(editFilterCaption, editFilterCommand);
                ToolsPanelMenuItems.First().Children.Add(editFilterMenuItem);
            }
            else
            {
                filterHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_FilterOnMenuItemTitle", "Filter on");
                newFilterFlag = true;
            }

            // The closure captures the flag chosen above, so the item turns the filter on when it
            // is off and off when it is on.
            ICommand filterCommand = new DelegateCommand(() => FilterCommand(newFilterFlag));
            BaseMenuItemViewModel filterMenuItem = new BaseMenuItemViewModel(filterHeaderText, filterCommand);


            string deltaYHeaderText = string.Empty;
            // The filter item is added after the edit filter item, so it follows it in the menu.
            ToolsPanelMenuItems.First().Children.Add(filterMenuItem);
            if (_chart != null)
            {
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                // Delta Y is offered only when the diagram holds exactly two series.
                if (diagram != null && diagram.Series.Count == 2)
                {
                    if (_chartViewModel.ChartDisplaySettings.IsDeltaYOn)
                    {
                        deltaYHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideDeltaYMenuItemTitle", "Hide delta Y");
                    }
                    else
                    {
                        deltaYHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowDeltaYMenuItemTitle", "Calculate delta Y");
                    }
                    // The command captures the diagram's series collection, so it uses the series
                    // present when it is clicked; two series may also be a point series and a
                    // regression line.
                    ICommand deltaYCommand = new DelegateCommand(() =>
                    {
                        DeltaYCommand(diagram.Series);
                    });
                    BaseMenuItemViewModel deltaYMenuItem = new BaseMenuItemViewModel(deltaYHeaderText, deltaYCommand);
                    ToolsPanelMenuItems.First().Children.Add(deltaYMenuItem);
                }
            }
        }

        /// <summary>
        /// Computes delta Y for the two diagram series and shows the bin count and result in the
        /// view model's delta Y grid, then rebuilds the menu.
        /// </summary>
        private void DeltaYCommand(SeriesCollection series)
        {
            // When delta Y is already on, nothing is computed and only the menu is rebuilt.
            if (_chartViewModel.ChartDisplaySettings.IsDeltaYOn == false)
            {
                // A negative bin count from the dialog falls back to 10 bins.
                int numBarsParam = _chartViewModel.InvestigationDialogController.SetNumberBins.Invoke();
                if (numBarsParam < 0)
                {
                    numBarsParam = DEFAULT_NUBMER_BINS;
                }
                int numCalculatedSamples = 0;
                // GetDeltaY compares the first two diagram series in bins over X.
                double deltaY = GetDeltaY(series, numBarsParam, out numCalculatedSamples);
                ScatterParametersChartViewModel scatterParamViewModel = _chartViewModel as ScatterParametersChartViewModel;
                if (scatterParamViewModel != null)
                {
                    // The grid is cleared first, so it shows only this run's bin count and result.
                    scatterParamViewModel.DeltaYDataSource.Clear();
                    string caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterParameterDataGrid_DeltaY", "Delta Y");
                    string captionBins = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScatterParameterDataGrid_Bins", "Bins");
                    // A NaN result gets no percent sign.
                    int isPercent = double.IsNaN(deltaY) ? 0 : 1;
                    // Up to three decimals are kept, e.g. 2.5 shows as "2.5%", while NaN shows the
                    // culture's NaN text with no percent sign.
                    string stringVal = deltaY.ToString("0.###");
                    if (isPercent != 0)
                    {
                        stringVal += "%";
                    }
                    scatterParamViewModel.DeltaYDataSource.Add(new ParamAndValueItem(captionBins, numBarsParam.ToString()));
                    scatterParamViewModel.DeltaYDataSource.Add(new ParamAndValueItem(caption, stringVal));
                    scatterParamViewModel.ShowGrid();
                }
            }
            SetToolsMenu();
        }

        /// <summary>
        /// Splits the shared X range of two series into bins, averages each series' Y per bin, and
        /// returns the mean relative difference of series two over series one in percent;
        /// numCalculatedSamples counts the bins that held both series.
        /// </summary>
        private double GetDeltaY(SeriesCollection series, int numBins, out int numCalculatedSamples)
        {
            int calcSamples = 0;
            double res = 0;
            double sum1 = 0;
            double sum2 = 0;
            double y2y1 = 0;
            try
            {
                // Diagram order decides the reference: each bin ratio divides the second series'
                // mean by the first.
                Series series1 = series[0];//xDS
                Series series2 = series[1];//yDS
                // GetMinArgument and GetMaxArgument parse the string arguments, so the bins span
                // the X values of both series.
                double minArg = Math.Min(GetMinArgument(series1), GetMinArgument(series2));
                double maxArg = Math.Max(GetMaxArgument(series1), GetMaxArgument(series2));
                // Bins divide the shared X range evenly, e.g. 0..100 with 10 bins gives width 10.
                double numBinsLength = (maxArg - minArg) / numBins;
                double minBin = minArg;
                double maxBin = minArg + numBinsLength;
                // With zero bins the array is empty, the first bin lookup throws and is logged,
                // and the result is NaN.
                ScatterParameterBin[] bins = new ScatterParameterBin[numBins];
                for (int i = 0; i < numBins; i++)
                {
                    // Bin edges are built by repeated addition, so the last edge can differ
                    // slightly from maxArg; the clamp below still catches the points at the top.
                    bins[i] = new ScatterParameterBin(minBin, maxBin);
                    minBin += numBinsLength;
                    maxBin += numBinsLength;
                }
                foreach (SeriesPoint x in series[0].Points) //calculate sumY1, countPoints1
                {
                    double xArgument;
                    if (double.TryParse(x.Argument, out xArgument))
                    {
                        // The index counts whole bin widths from the minimum, e.g. x = 35 with a
                        // minimum of 0 and a width of 10 gives bin 3.
                        int binInd = (int)Math.Truncate((xArgument - minArg) / numBinsLength);
                        // A point at the maximum gives index numBins, so it joins the last bin.
                        if (binInd >= bins.Length)//last bin - inclusive
                        {
                            binInd = bins.Length - 1;
                        }
                        bins[binInd].CountPointsSeries1++;
                        bins[binInd].SumY1 += x.Value;

                    }
                }
                foreach (SeriesPoint x in series[1].Points) //calculate sumY2, countPoints2
                {
                    double xArgument;
                    if (double.TryParse(x.Argument, out xArgument))
                    {
                        int binInd = (int)Math.Truncate((xArgument - minArg) / numBinsLength);
                        if (binInd >= bins.Length)//last bin - inclusive
                        {
                            binInd = bins.Length - 1;
                        }
                        bins[binInd].CountPointsSeries2++;
                        bins[binInd].SumY2 += x.Value;
                    }
                }
                for (int i = 0; i < numBins; i++)
                {
                    // Only bins holding points from both series count; each gives mean2 / mean1 -
                    // 1.
                    if (bins[i].CountPointsSeries1 > 0 && bins[i].CountPointsSeries2 > 0)
                    {
                        calcSamples++;
                        // For example, bin means of 200 and 220 give 220 / 200 - 1 = 0.1.
                        sum1 = bins[i].SumY1 / bins[i].CountPointsSeries1;
                        sum2 = (bins[i].SumY2 / bins[i].CountPointsSeries2) / sum1;
                        y2y1 = sum2 - 1;
                        res += y2y1;
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            numCalculatedSamples = calcSamples;
            // The result is the average relative difference in percent, e.g. bin ratios 1.1 and
            // 0.9 give (0.1 - 0.1) / 2 * 100 = 0. With no shared bins it is 0 / 0, so NaN.
            return (res / calcSamples) * 100;
        }
        private bool IsPointInsideBin(SeriesPoint x, TelroLor.PQZDateTime currentBinStartTime, TelroLor.PQZDateTime currentBinEndTime)
        {
            TelroLor.PQZDateTime currentTime = default(TelroLor.PQZDateTime);

            if (currentTime >= currentBinStartTime && currentTime < currentBinEndTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns double.MaxValue when no argument parses, as for an empty series.
        /// </summary>
        private double GetMinArgument(Series series)
        {
            double min = double.MaxValue;
            foreach (SeriesPoint x in series.Points)
            {
                double xArgument;
                if (double.TryParse(x.Argument, out xArgument))
                {
                    if (xArgument < min)
                    {
                        min = xArgument;
                    }
                }
            }
            return min;
        }
        /// <summary>
        /// Returns double.MinValue when no argument parses.
        /// </summary>
        private double GetMaxArgument(Series series)
        {
            double max = double.MinValue;
            foreach (SeriesPoint x in series.Points)
            {
                double xArgument;
                if (double.TryParse(x.Argument, out xArgument))
                {
                    if (xArgument > max)
                    {
                        max = xArgument;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Lets the user change the active filter and reloads the chart data when the dialog is
        /// accepted.
        /// </summary>
        private void EditFilterCommand()
        {
            // The dialog is shown modally, so the code after ShowDialog runs only once it closes.
            AddFilterView filterView = new AddFilterView();
            AddFilterViewModel filterViewModel = new AddFilterViewModel(_chartViewModel);
            filterView.DataContext = filterViewModel;
            filterView.ShowDialog();
            // The filter source is replaced only when a parameter was chosen, but the chart data
            // is reloaded on any accepted dialog.
            if (filterViewModel.Result)
            {
                if (filterViewModel != null && filterViewModel.SelectedParameter != null)
                {
                    // The new filter takes the chosen parameter, operator, both deviations and the
                    // ID of the first component node, so at least one component node has to exist.
                    ScatterParametersChartVM.ScatterParametersChartDataSource.FilterParamSource = new
                        FENROBEX.CommonUI.Data.Investigation.DataSource.Items.FilterParameterDataSource(filterViewModel.SelectedParameter,
                        filterViewModel.OperatorA.OperatorEnum,
                        filterViewModel.DeviationA,
                        filterViewModel.DeviationB,
                        _chartViewModel.ComponentsNodes.FirstOrDefault().CompID);
                }
                // The chart data is requested again so the new filter applies to the redrawn
                // points.
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
        }

        /// <summary>
        /// Switches the filter on through the filter dialog, or off directly, and reloads the chart
        /// data in both cases except when the dialog is cancelled.
        /// </summary>
        private void FilterCommand(bool newFilterFlag)
        {
            // The flag is set before the dialog and reset to off if the dialog is cancelled.
            _chartViewModel.ChartDisplaySettings.IsFilterOn = newFilterFlag;
            if (newFilterFlag)
            {
                AddFilterView filterView = new AddFilterView();
                AddFilterViewModel filterViewModel = new AddFilterViewModel(_chartViewModel);
                filterView.DataContext = filterViewModel;
                filterView.ShowDialog();
                if (filterViewModel.Result)
                {
                    if (filterViewModel != null && filterViewModel.SelectedParameter != null)
                    {
                        ScatterParametersChartVM.ScatterParametersChartDataSource.FilterParamSource = new
                            FENROBEX.CommonUI.Data.Investigation.DataSource.Items.FilterParameterDataSource(filterViewModel.SelectedParameter,
                            filterViewModel.OperatorA.OperatorEnum,
                            filterViewModel.DeviationA,
                            filterViewModel.DeviationB,
                            _chartViewModel.ComponentsNodes.FirstOrDefault().CompID);
                    }
                    _chartViewModel.GetInvestigationViewChartData(true, false);
                }
                else
                {
                    _chartViewModel.ChartDisplaySettings.IsFilterOn = false;
                }
            }
            else
            {
                // Turning the filter off reloads the data so every point can appear again.
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
            SetToolsMenu();
        }
        /// <summary>
        /// Builds the color submenu with one child per pair and, while the regression line is
        /// visible, one regression line entry per pair.
        /// </summary>
        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            string caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle", "Change color");
            // The parent item has no command; only its children act.
            BaseMenuItemViewModel res = new BaseMenuItemViewModel(caption, null);
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList)
            {
                // Each lambda captures its own loop variable, so every child recolors its own
                // pair.
                BaseMenuItemViewModel childItem = new BaseMenuItemViewModel(CommonInvestigationUtils.CreateScatterParameterLegendName(_chartViewModel.ChartDataSource, xyDataSource),
                    new DelegateCommand(() => ChangeColor(xyDataSource)));
                res.Children.Add(childItem);
                // Regression entries follow the data source's visibility flag, and each of them
                // recolors the first line series found in the diagram.
                if (ScatterParametersChartVM.ScatterParametersChartDataSource.ChartDisplaySettings.IsRegressionLineVisible)
                {
                    StringBuilder regresionLineColor = new StringBuilder(CommonInvestigationUtils.CreateScatterParameterLegendName(_chartViewModel.ChartDataSource, xyDataSource));
                    regresionLineColor.Append(" - ");
                    regresionLineColor.Append(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RegressionLineTitle", "Regression line"));
                    BaseMenuItemViewModel regresionChildItem = new BaseMenuItemViewModel(regresionLineColor.ToString(),
                        new DelegateCommand(() => ChangeColor(xyDataSource, true)));
                    res.Children.Add(regresionChildItem);
                }
            }
            return res;
        }
        private BaseMenuItemViewModel CreateRegressionLineMenuItem()
        {
            string caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AddRegressionLineMenuItemTitle", "Add regression line");
            // Caption and command follow the current visibility flag: add when the line is hidden,
            // remove when it is shown.
            bool isvisible = _chartViewModel.ChartDisplaySettings.IsRegressionLineVisible;
            ICommand command = null;
            if (isvisible == false)
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AddRegressionLineMenuItemTitle", "Add regression line");
                command = new DelegateCommand(() => AddRemoveRegressionLineSeries(true));
            }
            else
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RemoveRegressionLineMenuItemTitle", "Remove regression line");
                command = new DelegateCommand(() => AddRemoveRegressionLineSeries(false));
            }
            BaseMenuItemViewModel item = new BaseMenuItemViewModel(caption, command);
            return item;
        }

        /// <summary>
        /// Adds one regression line per pair or removes a line series, keeps the visibility flags
        /// in step and rebuilds the menu; failures are logged.
        /// </summary>
        private void AddRemoveRegressionLineSeries(bool needToAdd)
        {
            try
            {
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                if (needToAdd == true)
                {
                    // Both flags are set: the display settings flag drives the menu toggle, and
                    // the data source flag is read by ChartDataUpdatedEventHandlerAsync after a
                    // rebuild.
                    _chartViewModel.ChartDisplaySettings.IsRegressionLineVisible = true;
                    ScatterParametersChartVM.ScatterParametersChartDataSource.IsRegressionLineVisible = true;
                    // Each pair gets a line, and every line uses the same stored m, b and r.
                    foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList)
                    {
                        // the regression line needs no normalization
                        Tuple<float, float> xMinMax = CalculateMinMax(xyDataSource.XDataSource, false);
                        Tuple<float, float> yMinMax = CalculateMinMax(xyDataSource.YDataSource, false);

                        // Unnormalized ranges match the unnormalized values computed inside, so
                        // the grid indexes line up.
                        XYSeries2D series = CreateRegressionLineSeries(xyDataSource, false, false, xMinMax, yMinMax);
                        if (!string.IsNullOrEmpty(xyDataSource.RegressionLineCustomName))
                        {
                            series.DisplayName = xyDataSource.RegressionLineCustomName;
                        }
                        // A line with no points inside the grid is not added.
                        if (series != null && series.Points != null && series.Points.Count > 0)
                        {
                            diagram.Series.Add(series);
                        }
                    }
                }
                else
                {
                    _chartViewModel.ChartDisplaySettings.IsRegressionLineVisible = false;
                    ScatterParametersChartVM.ScatterParametersChartDataSource.IsRegressionLineVisible = false;
                    // Only the first line series is removed even if several were added.
                    Series reagessionSeries = diagram.Series.FirstOrDefault(x => x is LineSeries2D);
                    if (reagessionSeries != null)
                    {
                        diagram.Series.Remove(reagessionSeries);
                    }
                }
                // The menu is rebuilt so the toggle caption flips.
                SetToolsMenu();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Recolors a pair through its data source, or with isRegressionLine set recolors the first
        /// regression line series directly.
        /// </summary>
        private void ChangeColor(IDataSourceBase dataSource, bool isRegressionLine = false)
        {
            if (isRegressionLine == false)
            {
                // The picker starts from the current color; a null result leaves the color
                // unchanged.
                Color? newColor = _chartViewModel.InvestigationDialogController.GetColorCommand.Invoke(dataSource.GetColor());
                if (newColor != null)
                {
                    // Only the data source color is set here; the series brush changes when the
                    // resulting visual state update reaches
                    // seriesDataSource_VisualStateUpdatedEvent.
                    dataSource.SetColor(newColor, default(DataVisualStateUpdatedEventSender), true);
                }
            }
            else
            {
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                Series reagessionSeries = diagram.Series.FirstOrDefault(x => x is LineSeries2D);
                if (reagessionSeries != null)
                {
                    LineSeries2D currentSeries = reagessionSeries as LineSeries2D;
                    // The brush is cast to SolidColorBrush, which is what
                    // CreateRegressionLineSeries assigns.
                    Color? newColor = _chartViewModel.InvestigationDialogController.GetColorCommand.Invoke(((SolidColorBrush)currentSeries.Brush).Color);
                    if (newColor != null)
                    {
                        currentSeries.Brush = new SolidColorBrush((Color)newColor);
                    }
                }
            }
        }
        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            // Changing mode rebuilds every series, because normalization and the regression line
            // handling both depend on the mode.
            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Builds the axis settings submenu with one item per visible X axis and then one per
        /// visible Y axis.
        /// </summary>
        protected override BaseMenuItemViewModel CreateAxisSettingsMenuItem()
        {
            string caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ScaterParametersChart_AxisSettings_AxisSettingsTitle", "Axis settings");
            string captionX = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_AxisXCaption", "Axis X");
            string captionY = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_AxisYCaption", "Axis Y");

            BaseMenuItemViewModel item = new BaseMenuItemViewModel(caption, null);
            bool isAnalogPresent = false;
            // X axes are listed first, then Y axes, each labeled with its units description in
            // brackets.
            foreach (string unitsCodeInList in _unitsToXAxisMap.Keys)
            {
                string unitsCode = unitsCodeInList;
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCodeInList))
                {
                    unitsCode = UnitsEnum.PRCT.ToString();
                }
                string unitsDescription = unitsCode;
                UnitsEnum unitEnum = UnitsEnum.STD_NONE;
                // When the code is not a UnitsEnum name, the raw code is kept as the description.
                if (Enum.TryParse(unitsCode, out unitEnum))
                {
                    unitsDescription = EnumHelper.Description(unitEnum);
                }
                // After one PRCT axis item is added, later PRCT axes are skipped so percent
                // appears once.
                if (unitEnum != UnitsEnum.PRCT || (unitEnum == UnitsEnum.PRCT && isAnalogPresent == false))
                {
                    // The lookup uses the PRCT key when the units are normalized, matching how
                    // AddSeries stored the axis; hidden axes get no item.
                    if (_unitsToXAxisMap[unitsCode].Visible != null && _unitsToXAxisMap[unitsCode].Visible == false)
                    {
                        continue;
                    }
                    string unitsDescriptionString = string.Empty;
                    if (!string.IsNullOrWhiteSpace(unitsDescription))
                    {
                        unitsDescriptionString = " [" + unitsDescription + "]";
                    }
                    BaseMenuItemViewModel setingsItem = new BaseMenuItemViewModel(captionX + unitsDescriptionString, new DelegateCommand(() =>
                                {
                                    // false selects the X axis for the axis settings dialog, and
                                    // the Y loop below passes true.
                                    _chartViewModel.InvestigationDialogController.AxisSettingsCommand.Invoke(unitsCode, this, false);
                                }));
                    item.Children.Add(setingsItem);
                    // Power factor axes are listed but their settings item is disabled.
                    if (unitEnum == UnitsEnum.PF)
                    {
                        setingsItem.IsEnabled = false;
                    }
                    if (unitEnum == UnitsEnum.PRCT)
                    {
                        // isAnalogPresent is shared by both loops, so a PRCT item for X also
                        // suppresses a PRCT item for Y.
                        isAnalogPresent = true;
                    }
                }
            }
            foreach (string unitsCodeInList in _unitsToYAxisMap.Keys)
            {
                string unitsCode = unitsCodeInList;
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCodeInList))
                {
                    unitsCode = UnitsEnum.PRCT.ToString();
                }
                string unitsDescription = unitsCode;
                UnitsEnum unitEnum = UnitsEnum.STD_NONE;
                if (Enum.TryParse(unitsCode, out unitEnum))
                {
                    unitsDescription = EnumHelper.Description(unitEnum);
                }
                if (unitEnum != UnitsEnum.PRCT || (unitEnum == UnitsEnum.PRCT && isAnalogPresent == false))
                {
                    if (_unitsToYAxisMap[unitsCode].Visible != null && _unitsToYAxisMap[unitsCode].Visible == false)
                    {
                        continue;
                    }
                    string unitsDescriptionString = string.Empty;
                    if (!string.IsNullOrWhiteSpace(unitsDescription))
                    {
                        unitsDescriptionString = " [" + unitsDescription + "]";
                    }
                    BaseMenuItemViewModel setingsItem = new BaseMenuItemViewModel(captionY + unitsDescriptionString, new DelegateCommand(() =>
                                {
                                    _chartViewModel.InvestigationDialogController.AxisSettingsCommand.Invoke(unitsCode, this, true);
                                }));
                    item.Children.Add(setingsItem);
                    if (unitEnum == UnitsEnum.PF)
                    {
                        setingsItem.IsEnabled = false;
                    }
                    if (unitEnum == UnitsEnum.PRCT)
                    {
                        isAnalogPresent = true;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Restores both axes to the combined range of all pairs and recomputes their labels.
        /// </summary>
        protected override void ResetZoom(XYDiagram2D diagram)
        {
            MeasurementParametersXYDataSource currentXySeries = ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList.First();
            bool isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.XDataSource.GetUnitsCode());
            bool isYDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.YDataSource.GetUnitsCode());
            if (diagram.AxisX != null)
            {
                // Ranges are set to auto first and then to the combined min and max.
                diagram.AxisX.WholeRange.SetAuto();
                diagram.AxisX.VisualRange.SetAuto();
                diagram.AxisX.CustomLabels.Clear();
                float minValue;
                float maxValue;
                // Reset ranges span every pair, normalized by the first pair's rule.
                GetParametersXMinMax(isXDataSourceNormalized, out minValue, out maxValue);
                diagram.AxisX.WholeRange.SetMinMaxValues(minValue, maxValue);
                diagram.AxisX.VisualRange.SetMinMaxValues(minValue, maxValue);

                // CalculateAxisLabels takes its units from the first key of the X axis map.
                List<CustomAxisLabel> labels = CalculateAxisLabels(minValue, maxValue);
                diagram.AxisX.CustomLabels.AddRange(labels);
            }

            if (diagram.AxisY != null)
            {
                diagram.AxisY.WholeRange.SetAuto();
                diagram.AxisY.VisualRange.SetAuto();
                float minValue;
                float maxValue;
                GetParametersYMinMax(isYDataSourceNormalized, out minValue, out maxValue);
                diagram.AxisY.WholeRange.SetMinMaxValues(minValue, maxValue);
                diagram.AxisY.VisualRange.SetMinMaxValues(minValue, maxValue);
                // The parameterless overload comes from the base behavior, not the units-code
                // override in this class.
                CalculateAxisYCustomLabels();
            }
        }
        /// <summary>
        /// After the base handling, sets axis visibility from the chart status.
        /// </summary>
        protected override void SetChartElementsVisibilityAccordingToChartStatus()
        {
            base.SetChartElementsVisibilityAccordingToChartStatus();
            // A failed status hides only the X axes; otherwise any hidden X or Y axis is shown
            // again.
            if (_chartViewModel.Status == ChartDataStatus.Fail)
            {
                foreach (AxisX2D axxis in _unitsToXAxisMap.Values)
                {
                    axxis.Visible = false;
                }
            }
            else
            {
                foreach (AxisX2D axxis in _unitsToXAxisMap.Values)
                {
                    if (axxis.Visible == false)
                    {
                        axxis.Visible = true;
                    }
                }
                foreach (AxisY2D axxis in _unitsToYAxisMap.Values)
                {
                    if (axxis.Visible == false)
                    {
                        axxis.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the title of the parameter.
        /// </summary>
        /// <param name="paramDataSource">The parameter data source.</param>
        /// <returns></returns>
        private string GetParameterTitle(MeasurementParameterDataSource paramDataSource)
        {
            string name = string.Empty;
            // Feeder parameters are titled "group, phase" and channel parameters "caption number,
            // group"; any other parameter uses its translated group name.
            NetworkFeederMeasurementParameter feederParam = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
            if (feederParam != null)
            {
                name = EnumHelper.Description(feederParam.Group);
                name = name + ", " + EnumHelper.Description(feederParam.Phase);
            }
            else if (paramDataSource.Parameter as ChannelMeasurementParameter != null)
            {
                ChannelMeasurementParameter channelParam = paramDataSource.Parameter as ChannelMeasurementParameter;
                name = CHANNEL_CAPTION + " " + channelParam.ChannelNumber.ToString() + ", " + EnumHelper.Description(channelParam.Group);
            }
            else
            {
                // Other parameter types fall back to the translated group name.
                name = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }
            return name;
        }

        /// <summary>
        /// The override is empty, because the point count is set by thinning inside each series.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
        }

        /// <summary>
        /// Combines the X ranges of every pair into one minimum and maximum.
        /// </summary>
        private void GetParametersXMinMax(bool isXDataSourceNormalized, out float xMin, out float xMax)
        {
            // Start values stay as float.MaxValue and float.MinValue when the list is empty.
            xMin = float.MaxValue;
            xMax = float.MinValue;
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList)
            {
                // Each pair's range comes from CalculateMinMax with the single normalization flag
                // passed in.
                Tuple<float, float> xMinMaxSource = CalculateMinMax(xyDataSource.XDataSource, isXDataSourceNormalized);
                if (xMinMaxSource.Item1 < xMin)
                {
                    xMin = xMinMaxSource.Item1;
                }
                if (xMinMaxSource.Item2 > xMax)
                {
                    xMax = xMinMaxSource.Item2;
                }
            }
        }
        private void GetParametersYMinMax(bool isYDataSourceNormalized, out float yMin, out float yMax)
        {
            yMin = float.MaxValue;
            yMax = float.MinValue;
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList)
            {
                Tuple<float, float> yMinMaxSource = CalculateMinMax(xyDataSource.YDataSource, isYDataSourceNormalized);
                if (yMinMaxSource.Item1 < yMin)
                {
                    yMin = yMinMaxSource.Item1;
                }
                if (yMinMaxSource.Item2 > yMax)
                {
                    yMax = yMinMaxSource.Item2;
                }
            }
        }

        /// <summary>
        /// Returns the automatic range over all pairs for the requested axis, plus a step computed
        /// by CommonChartUtils.CalculateStep.
        /// </summary>
        public override AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true)
        {
            // Normalization is decided from the first pair's units for the requested axis and then
            // applied to every pair's range.
            var currentXySeries = ScatterParametersChartVM.ScatterParametersChartDataSource.XYDataSourceList.First();

            float minValue;
            float maxValue;
            bool isXDataSourceNormalized = false;
            if (isAxisY)
            {
                isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.YDataSource.GetUnitsCode());
                GetParametersYMinMax(isXDataSourceNormalized, out minValue, out maxValue);
            }
            else
            {
                isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, currentXySeries.XDataSource.GetUnitsCode());
                GetParametersXMinMax(isXDataSourceNormalized, out minValue, out maxValue);
            }

            float step = CommonChartUtils.CalculateStep(minValue, maxValue, 8);
            AxisSettings result = new AxisSettings()
            {
                Min = minValue,
                Max = maxValue,
                Step = step
            };
            return result;
        }

        /// <summary>
        /// Reports saved manual settings when they exist; otherwise the range now shown on the
        /// axis, marked as automatic.
        /// </summary>
        public override AxisSettings GetAxisCurrentSettings(string unitsCode, bool isAxisY = true)
        {
            Axis2D axis = null;
            if (isAxisY)
            {
                // Saved Y settings are returned as they are, without reading the axis.
                if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings != null)
                {
                    return _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings.Value;
                }
                axis = (_chart.Diagram as XYDiagram2D).AxisY;
            }
            else
            {
                if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings != null)
                {
                    return _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings.Value;
                }
                axis = (_chart.Diagram as XYDiagram2D).AxisX;
            }

            float minValue;
            float maxValue;
            GetAxisMinMax(axis, false, out minValue, out maxValue);
            float step = CommonChartUtils.CalculateStep(minValue, maxValue, 8);
            AxisSettings res = new AxisSettings()
            {
                Min = minValue,
                Max = maxValue,
                Step = step,
                IsAutoSettings = true
            };
            return res;
        }

        /// <summary>
        /// Applies settings from the axis settings dialog, storing manual values in the chart
        /// display settings or clearing them for auto.
        /// </summary>
        public override void ApplyAxisSettings(string unitsCode, AxisSettings axisSettings, bool isAxisY = true)
        {
            if (isAxisY)
            {
                // Switching to auto clears the saved settings and recomputes the range only if
                // manual settings were set before.
                if (axisSettings.IsAutoSettings)
                {
                    if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings != null)
                    {
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings = null;
                        RecalculateAxisYMinMax(unitsCode);
                        CalculateAxisYCustomLabels(unitsCode);
                    }
                }
                else
                {
                    // Manual settings are stored and labels recalculated only when min, max or
                    // step differ from the saved ones.
                    if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings == null ||
                        (_chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings.Value.Max != axisSettings.Max ||
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings.Value.Min != axisSettings.Min || _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings.Value.Step != axisSettings.Step))
                    {
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisYSettings = axisSettings;
                        CalculateAxisYCustomLabels(unitsCode);
                    }
                }
            }
            else
            {
                if (axisSettings.IsAutoSettings)
                {
                    if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings != null)
                    {
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings = null;
                        RecalculateAxisXMinMax(unitsCode);
                        // For X, going back to auto recomputes the side margins and manual
                        // settings remove them, through the isAutoSettings argument.
                        CalculateAxisXCustomLabels(unitsCode,false,true);
                    }
                }
                else
                {
                    if (_chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings == null ||
                        (_chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings.Value.Max != axisSettings.Max ||
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings.Value.Min != axisSettings.Min || _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings.Value.Step != axisSettings.Step))
                    {
                        _chartViewModel.ChartDisplaySettings.ScatterParmAxisXSettings = axisSettings;
                        CalculateAxisXCustomLabels(unitsCode,false,false);
                    }
                }
            }
        }
        #endregion
    }
}
