/*
 * Builds a scatter chart that plots one measured parameter against another, one point series for
 * each X/Y pair in the scatter data source. AddSeries drives the work for each pair:
 * CalculateMinMax finds the value range of each side, CreatePointSeries bins the paired samples
 * into a grid sized from the chart pixels and keeps one point per cell, and SetAxisX and SetAxisY
 * then label and range the diagram's shared axes. A side is shown as a percentage of its nominal
 * value when display mode, chart type and units allow it. The same power-factor and angle
 * conversions are applied in range calculation and point creation, so points and axis ranges use
 * one scale.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    /// <summary>
    /// Describes Scatter parameters chart type
    /// </summary>
    public class ScatterParametersChart : CommonAxesChart
    {
        #region Private fields
        private const int MAX_POINTS_COUNT_TO_DISABLED_CURVE = 50;
        private const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS = 20;
        /// <summary>
        /// The chart data source cast to the scatter type with an as-cast, so this is null when the
        /// chart was built from any other data source type.
        /// </summary>
        protected ScatterParametersChartDataSource ScatterParametersChartDataSource { get { return _chartDataSource as ScatterParametersChartDataSource; } }

        /// <summary>
        /// minimum value of current displayed diagram on X axis
        /// </summary>
        protected double _currentMinX;

        /// <summary>
        /// maximum value of current displayed diagram on X axis
        /// </summary>
        protected double _currentMaxX;

        /// <summary>
        /// Translated once per chart instance and used by GetParameterTitle as the prefix of
        /// channel parameter titles.
        /// </summary>
        private readonly string CHANNEL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");

        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ScatterParametersChart"/> class.
        /// </summary>
        /// <param name="chartData">Chart data source</param>
        /// <param name="taskConfigurations">Task configurations</param>
        public ScatterParametersChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations)
            : base(chartData, taskConfigurations)
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Builds Xtra chart
        /// </summary>
        /// <returns>Xtra chart with data</returns>
        protected override XRChart BuildChart()
        {
            // The base class creates the chart; a result without a diagram is turned into null, so
            // callers get no chart rather than an empty one.
            XRChart chart = base.BuildChart();
            if (chart.Diagram == null)
            {
                return null;
            }

            return chart;
        }

        /// <summary>
        /// Add all series into chart
        /// </summary>
        /// <param name="chart">Chart object</param>
        protected override void AddSeries(XRChart chart)
        {
            // Each X/Y pair becomes its own series, but all pairs share the diagram's single X and
            // Y axes, so the axis title and label pattern left after the loop come from the last
            // pair.
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartDataSource.XYDataSourceList)
            {
                // Normalization is decided per side from display mode, chart type and that side's
                // units, so X may be shown in percent while Y keeps its own units.
                bool isXDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode,
                    _chartDataSource.ChartType, xyDataSource.XDataSource.GetUnitsCode());
                bool isYDataSourceNormalized = CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode,
                   _chartDataSource.ChartType, xyDataSource.YDataSource.GetUnitsCode());

                // Ranges are computed before the series because CreatePointSeries uses them to map
                // each value to a grid cell.
                Tuple<float, float> xMinMax = CalculateMinMax(xyDataSource.XDataSource);
                Tuple<float, float> yMinMax = CalculateMinMax(xyDataSource.YDataSource);

                Series series = CreatePointSeries(xyDataSource, isXDataSourceNormalized, isYDataSourceNormalized, xMinMax, yMinMax);
                if (series.View is LineSeriesView lineView && xyDataSource.Color != null && xyDataSource.Color.HasValue)
                {
                    var color = xyDataSource.Color.Value;
                    lineView.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                chart.Series.Add(series);

                // Axes are configured after the series is added; SetAxisX and SetAxisY read
                // XYDataSourceList.Count to choose between setting the range directly and calling
                // SetAxisMinMax.
                XYDiagram diag = chart.Diagram as XYDiagram;
                if (diag != null)
                {
                    SetAxisX(diag, xyDataSource, xMinMax, isXDataSourceNormalized);
                    SetAxisY(diag, xyDataSource, yMinMax, isYDataSourceNormalized);
                }
                else
                {
                    throw new Exception("");
                }
            }
        }

        /// <summary>
        /// Calculates the minimal and maximal values on axis Y. This values represent range of values which will be displayed on Chart 
        /// </summary>
        /// <param name="parameterDataSource">Measurement parameter data</param>
        /// <returns>Min and Max values</returns>
        protected virtual Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            // Stays null when Data is not SeriesData, and that null is what the method returns.
            Tuple<float, float> currentMinMax = null;
            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                List<Point> normalizedPointsList;
                // Power-factor (capacitive/inductive) and angle values are converted the same way
                // as in CreatePointSeries, so the range matches the plotted values.
                if (parameterDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    normalizedPointsList = CommonChartUtils.NormalizeCapIndPoints(data.Points, PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    normalizedPointsList = new List<Point>(InvestigationUtils.GetAnglePoints(data.Points, AngleMode).Select(v => new Point(v, DataValueStatus.Normal, null)));
                }
                else
                {
                    normalizedPointsList = data.Points;
                }

                // The range is taken from the converted points, not from the raw data points.
                currentMinMax = CalculateMinMaxAxisValues(normalizedPointsList);
            }

            // This runs only when the data is SeriesData; otherwise currentMinMax and data
            // are null.
            if (data != null && CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode,
                                                          _chartDataSource.ChartType,
                                                          parameterDataSource.GetUnitsCode()))
            {
                // Converts the range to percent of nominal; for example min 207, max 253 and
                // Nominal 230 give 90 and 110.
                float minNormalized = currentMinMax.Item1 / data.Nominal * 100f;
                float maxNormalized = currentMinMax.Item2 / data.Nominal * 100f;
                currentMinMax = new Tuple<float, float>(minNormalized, maxNormalized);
            }

            return currentMinMax;
        }

        /// <summary>
        /// Updates not used in this chart
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
        }


        /// <summary>
        /// Sets axis X
        /// </summary>
        /// <param name="diagram">Diagram object</param>
        /// <param name="xyDataSource">X - Y datasource</param>
        /// <param name="xMinMax">Min and Max values</param>
        /// <param name="isXDataSourceNormalized">True if data source for X data is normalized</param>
        protected void SetAxisX(XYDiagram diagram, MeasurementParametersXYDataSource xyDataSource, Tuple<float, float> xMinMax, bool isXDataSourceNormalized)
        {
            // When normalized the axis is keyed and titled as Percentage; otherwise it uses the X
            // parameter's own units code and units text.
            string xUnits = string.Empty;
            string xTitle = string.Empty;
            if (isXDataSourceNormalized)
            {
                xUnits = UnitsEnum.Percentage.ToString();
                xTitle = EnumHelper.Description(UnitsEnum.Percentage);
            }
            else
            {
                xUnits = xyDataSource.XDataSource.GetUnitsCode();
                xTitle = xyDataSource.XDataSource.Units;
            }

            // The units text is appended after each value, so with a title of "V" a value of 230
            // is labeled "230V".
            diagram.AxisX.Label.TextPattern = "{V}" + xTitle;
            diagram.AxisX.Label.Visible = true;

            // With a single pair the range is set exactly to that pair's min and max; with several
            // pairs SetAxisMinMax is given the range instead.
            if (ScatterParametersChartDataSource.XYDataSourceList.Count == 1)
            {
                diagram.AxisX.WholeRange.SetMinMaxValues(xMinMax.Item1, xMinMax.Item2);
                diagram.AxisX.VisualRange.SetMinMaxValues(xMinMax.Item1, xMinMax.Item2);
            }
            else
            {
                SetAxisMinMax(diagram.AxisX, xMinMax.Item1, xMinMax.Item2);
            }
            // The side margin is derived from the range now on the axis and written to both the
            // whole and the visual range, so they keep the same padding.
            if (diagram.AxisX.WholeRange.MinValue != null && diagram.AxisX.WholeRange.MaxValue != null)
            {
                float axisMin = Convert.ToSingle(diagram.AxisX.WholeRange.MinValue);
                float axisMax = Convert.ToSingle(diagram.AxisX.WholeRange.MaxValue);
                float margin = InvestigationUtils.CalculateMargin(axisMin, axisMax);
                diagram.AxisX.WholeRange.SideMarginsValue = margin;
                diagram.AxisX.VisualRange.SideMarginsValue = margin;
            }

            diagram.AxisX.Title.Text = GetParameterTitle(xyDataSource.XDataSource);
            diagram.AxisX.Title.Visibility = DefaultBoolean.True;

            // The axis must be registered under its units key before CalculateAxisXCustomLabels,
            // which looks the axis up in this map by the same key.
            _unitsToXAxisMap[xUnits] = diagram.AxisX;
            CalculateAxisXCustomLabels(xUnits);

        }

        /// <summary>
        /// Rebuilds the X axis custom labels from either the user's stored axis settings for the
        /// units or the axis' current range.
        /// </summary>
        private void CalculateAxisXCustomLabels(string xUnits, bool forceTakeWholeRange = false)
        {
            string axisUnits = xUnits;
            // Applies the same normalization test AddSeries used, so a normalizable units code is
            // mapped to Percentage and matches the key SetAxisX stored.
            if (CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode, _chartDataSource.ChartType, axisUnits))
            {
                axisUnits = UnitsEnum.Percentage.ToString();
            }
            AxisXBase axis = _unitsToXAxisMap[axisUnits];
            // Hidden axes keep their existing labels and ranges.
            if (axis.Visibility == DefaultBoolean.True)
            {
                float axisMin;
                float axisMax;
                float? step = null;
                AxisSettings axisSettings;
                // Stored settings for these units override the range SetAxisX computed, on both
                // the whole and the visual range.
                if (_chartDataSource.ChartDisplaySettings.UnitsToAxisSettingsMap.TryGetValue(axisUnits, out axisSettings))
                {
                    axisMin = axisSettings.Min;
                    axisMax = axisSettings.Max;
                    step = axisSettings.Step;

                    if (axis.WholeRange != null)
                    {
                        axis.WholeRange.SetMinMaxValues(axisMin, axisMax);
                    }

                    if (axis.VisualRange != null)
                    {
                        axis.VisualRange.SetMinMaxValues(axisMin, axisMax);
                    }

                    // For manual settings the side margins set earlier are removed, so the axis
                    // spans exactly the stored Min to Max.
                    if (!axisSettings.IsAutoSettings)
                    {
                        axis.WholeRange.AutoSideMargins = false;
                        axis.WholeRange.SideMarginsValue = 0.0d;
                        axis.VisualRange.AutoSideMargins = false;
                        axis.VisualRange.SideMarginsValue = 0.0d;
                    }
                }
                else
                {
                    // Without stored settings the range is read back from the axis, and step stays
                    // null for the label calculation.
                    GetAxisMinMax(axis, forceTakeWholeRange, out axisMin, out axisMax);
                }

                List<CustomAxisLabel> axisLabels = CalculateYXAxisLabels(axisUnits, axisMin, axisMax, step);
                // Old labels are cleared so that repeated calls for later pairs replace the labels
                // instead of adding to them.
                axis.CustomLabels.Clear();
                axis.CustomLabels.AddRange(axisLabels.ToArray());
            }
        }

        /// <summary>
        /// Sets axis Y
        /// </summary>
        /// <param name="diagram">Diagram object</param>
        /// <param name="xyDataSource">X - Y datasource</param>
        /// <param name="yMinMax">Min and Max values</param>
        /// <param name="isYDataSourceNormalized">True if data source for Y data is normalized </param>
        private void SetAxisY(XYDiagram diagram, MeasurementParametersXYDataSource xyDataSource, Tuple<float, float> yMinMax, bool isYDataSourceNormalized)
        {
            // Same as SetAxisX for the Y side: Percentage when normalized, otherwise the Y
            // parameter's units code and units text.
            string yUnits = string.Empty;
            string yTitle = string.Empty;
            if (isYDataSourceNormalized)
            {
                yUnits = UnitsEnum.Percentage.ToString();
                yTitle = EnumHelper.Description(UnitsEnum.Percentage);
            }
            else
            {
                yUnits = xyDataSource.YDataSource.GetUnitsCode();
                yTitle = xyDataSource.YDataSource.Units;
            }

            diagram.AxisY.Label.TextPattern = "{V}" + yTitle;
            diagram.AxisY.Label.Visible = true;

            // Exact range for a single pair; SetAxisMinMax for several pairs.
            if (ScatterParametersChartDataSource.XYDataSourceList.Count == 1)
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(yMinMax.Item1, yMinMax.Item2);
                diagram.AxisY.VisualRange.SetMinMaxValues(yMinMax.Item1, yMinMax.Item2);
            }
            else
            {
                SetAxisMinMax(diagram.AxisY, yMinMax.Item1, yMinMax.Item2);
            }
            // Margin derived from the current Y range and applied to both ranges, as for the X
            // axis.
            if (diagram.AxisY.WholeRange.MinValue != null && diagram.AxisY.WholeRange.MaxValue != null)
            {
                float axisMin = Convert.ToSingle(diagram.AxisY.WholeRange.MinValue);
                float axisMax = Convert.ToSingle(diagram.AxisY.WholeRange.MaxValue);
                float margin = InvestigationUtils.CalculateMargin(axisMin, axisMax);
                diagram.AxisY.WholeRange.SideMarginsValue = margin;
                diagram.AxisY.VisualRange.SideMarginsValue = margin;
            }

            diagram.AxisY.Title.Text = GetParameterTitle(xyDataSource.YDataSource);
            diagram.AxisY.Title.Visibility = DefaultBoolean.True;

            // Registered before CalculateAxisYCustomLabels, which receives the same units key.
            _unitsToYAxisMap[yUnits] = diagram.AxisY;
            CalculateAxisYCustomLabels(yUnits);
        }

        /// <summary>
        /// Create display name based on chart type, Measurement parameters and components
        /// </summary>
        /// <returns>Chart name</returns>
        protected override string CreateDisplayName()
        {
            // An explicit display name always wins over the generated one.
            string displayName = _chartDataSource.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            // The generated name is the chart type description followed by one text per pair,
            // appended in list order.
            displayName = EnumHelper.Description(_chartDataSource.ChartType) + ": ";
            foreach (MeasurementParametersXYDataSource xyDataSource in ScatterParametersChartDataSource.XYDataSourceList)
            {
                // When both sides come from the same component its name is written once, giving "X
                // details, Y details, component"; otherwise each side has its own component name.
                if (xyDataSource.XDataSource.ComponentID == xyDataSource.YDataSource.ComponentID)
                {
                    string componentName = GetComponentName(xyDataSource.XDataSource.ComponentID);
                    displayName += MeasurementParametersChartCommonUtils.GetParameterDetails(xyDataSource.XDataSource) + ", " +
                                    MeasurementParametersChartCommonUtils.GetParameterDetails(xyDataSource.YDataSource) + ", " + componentName;
                }
                else
                {
                    string xComponentName = MeasurementParametersChartCommonUtils.GetParameterDetails(xyDataSource.XDataSource);
                    xComponentName += ", " + GetComponentName(xyDataSource.XDataSource.ComponentID);

                    string yComponentName = MeasurementParametersChartCommonUtils.GetParameterDetails(xyDataSource.YDataSource);
                    yComponentName += ", " + GetComponentName(xyDataSource.YDataSource.ComponentID);

                    displayName += xComponentName + ", " + yComponentName;
                }
            }

            return displayName;
        }

        /// <summary>
        /// Creates the scatter point series.
        /// </summary>
        /// <param name="xyDataSource">The XY dataSource.</param>
        /// <param name="isXDataSourceNormalized"></param>
        /// <param name="isYDataSourceNormalized"></param>
        /// <param name="xMinMax"></param>
        /// <param name="yMinMax"></param>
        /// <returns></returns>
        private Series CreatePointSeries(MeasurementParametersXYDataSource xyDataSource, bool isXDataSourceNormalized, bool isYDataSourceNormalized, Tuple<float, float> xMinMax, Tuple<float, float> yMinMax)
        {
            // The series is named by the legend helper and drawn as separate points.
            Series series = new Series(InvestigationUtils.CreateScatterParameterLegendName(_chartDataSource, xyDataSource, true, true, true, true), ViewType.Point);

            SeriesData xData = xyDataSource.XDataSource.Data as SeriesData;
            SeriesData yData = xyDataSource.YDataSource.Data as SeriesData;
            PointSeriesView pointSeriesView = series.View as PointSeriesView;
            // Points are only added when both sides are SeriesData with equal counts, because
            // samples are paired by index; otherwise the series is returned empty.
            if (xData != null && yData != null && xData.Points.Count == yData.Points.Count)
            {
                if (xyDataSource.Color != null)
                {
                    pointSeriesView.Color = BasedOnTemplateTaskUtils.ConvertMediaColorToDrawingColor(xyDataSource.Color.Value);
                }
                if (isXDataSourceNormalized)
                {
                    // Normalized sides add their nominal to the series name so the percent values
                    // can be read back, for example " [X <caption>:230]".
                    series.Name += " [X " + NOMINAL_CAPTION + ":" + xData.Nominal.ToString() + "]";
                }

                if (isYDataSourceNormalized)
                {
                    series.Name += " [Y " + NOMINAL_CAPTION + ":" + yData.Nominal.ToString() + "]";
                }

                // An empty crosshair pattern and a numerical argument scale treat X as a number,
                // not as a category or time.
                series.CrosshairLabelPattern = "";
                series.ArgumentScaleType = ScaleType.Numerical;

                // Binning divides the plot into cells of filterFactor by filterFactor pixels;
                // values per pixel are the axis span divided by the chart size in pixels.
                float filterFactor = Globals.ScatterParametersChartAggregationFactor;
                float numberOfPointsPerPixelX = (xMinMax.Item2 - xMinMax.Item1) / _chartSize.Width;
                float numberOfPointsPerPixelY = (yMinMax.Item2 - yMinMax.Item1) / _chartSize.Height;

                //numberOfPoints for aggregation is decimated by filterFactor
                float numberOfPointsPerPixelAfterXDecimation = numberOfPointsPerPixelX * filterFactor;
                float numberOfPointsPerPixelAfterYDecimation = numberOfPointsPerPixelY * filterFactor;

                // A zero span (min equals max) gives a zero cell size, which is replaced by 1 so
                // the index division below stays finite and all values land in cell 0.
                if (numberOfPointsPerPixelAfterXDecimation == 0)
                {
                    numberOfPointsPerPixelAfterXDecimation = 1f;
                }

                if (numberOfPointsPerPixelAfterYDecimation == 0)
                {
                    numberOfPointsPerPixelAfterYDecimation = 1f;
                }

                // X values are converted like in CalculateMinMax so that cell indexes are computed
                // against the same range.
                List<Point> normalizedPointsListX;
                if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    normalizedPointsListX = CommonChartUtils.NormalizeCapIndPoints(xData.Points, PowerFactorDisplayMode, xyDataSource.XDataSource.IsAnalogIO);
                }
                else if (xyDataSource.XDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    normalizedPointsListX = new List<Point>(InvestigationUtils.GetAnglePoints(xData.Points, AngleMode).Select(v => new Point(v, DataValueStatus.Normal, null)));
                }
                else
                {
                    normalizedPointsListX = xData.Points;
                }

                List<Point> normalizedPointsListY;
                if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    normalizedPointsListY = CommonChartUtils.NormalizeCapIndPoints(yData.Points, PowerFactorDisplayMode, xyDataSource.YDataSource.IsAnalogIO);
                }
                else if (xyDataSource.YDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    normalizedPointsListY = new List<Point>(InvestigationUtils.GetAnglePoints(yData.Points, AngleMode).Select(v => new Point(v, DataValueStatus.Normal, null)));
                }
                else
                {
                    normalizedPointsListY = yData.Points;
                }

                // The grid has one more cell than the pixel count divided by the factor on each
                // side, so a value equal to the maximum still has a cell: in the example above
                // 400/2 + 1 = 201 columns and x = 100 maps to index 200.
                int[,] arrayPoints = new int[(int)(_chartSize.Width / filterFactor) + 1, (int)(_chartSize.Height / filterFactor) + 1];
                Array.Clear(arrayPoints, 0, arrayPoints.Length);
                // Samples where either side is NaN are skipped, so missing values on one side drop
                // the whole pair.
                for (int i = 0; i < xData.Points.Count; i++)
                {
                    if (!float.IsNaN(normalizedPointsListX[i].Y) && !float.IsNaN(normalizedPointsListY[i].Y))
                    {
                        float x = float.NaN;
                        float y = float.NaN;

                        if (isXDataSourceNormalized)
                        {
                            // Normalized values use the same percent-of-nominal formula as
                            // CalculateMinMax.
                            x = normalizedPointsListX[i].Y / xData.Nominal * 100f;
                        }
                        else
                        {
                            x = normalizedPointsListX[i].Y;
                        }

                        if (isYDataSourceNormalized)
                        {
                            y = normalizedPointsListY[i].Y / yData.Nominal * 100f;
                        }
                        else
                        {
                            y = normalizedPointsListY[i].Y;
                        }

                        // Cell index of the value; with min 0 and cell 0.5, x = 37.3 gives column
                        // 74.
                        int xIndex = (int)((x - xMinMax.Item1) / numberOfPointsPerPixelAfterXDecimation);
                        int yIndex = (int)((y - yMinMax.Item1) / numberOfPointsPerPixelAfterYDecimation);

                        // Only the first sample to reach a cell is plotted and later samples in
                        // that cell are dropped, which caps the point count at the grid size
                        // however many samples there are.
                        if (arrayPoints[xIndex, yIndex] == 0)
                        {
                            arrayPoints[xIndex, yIndex] = 1;
                            SeriesPoint pointSeries = new SeriesPoint(x, new double[] { y });
                            series.Points.Add(pointSeries);
                        }
                    }
                }
            }

            // Point value labels are turned off on every series, including empty ones.
            series.LabelsVisibility = DefaultBoolean.False;

            return series;
        }

        /// <summary>
        /// Builds an axis title from the parameter: group and phase for network feeder parameters,
        /// the channel caption with the channel number and group for channel parameters, and the
        /// translated group name for any other parameter.
        /// </summary>
        private string GetParameterTitle(MeasurementParameterDataSource paramDataSource)
        {
            string title = string.Empty;
            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter networkFeederMeasurementParameter = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                title = EnumHelper.Description(networkFeederMeasurementParameter.Group);
                title = title + ", " + EnumHelper.Description(networkFeederMeasurementParameter.Phase);
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParameter = paramDataSource.Parameter as ChannelMeasurementParameter;
                title = CHANNEL_CAPTION + " " + channelParameter.ChannelNumber.ToString() + ", " + EnumHelper.Description(channelParameter.Group);
            }
            else
            {
                // Passes null as the default, so the result for an untranslated group name depends
                // on TranslateOrSetDefault.
                title = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }
            return title;
        }
        #endregion
    }
}
