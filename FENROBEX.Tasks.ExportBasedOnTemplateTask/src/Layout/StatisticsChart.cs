/*
 * Draws a report chart of per-parameter statistics distributions. For each parameter it adds a
 * range-bar series of per-bucket percentages on the primary Y axis and a line series of running
 * percentage totals on a secondary Y axis fixed at 0 to 100. AddSeries fills the
 * parameter-to-series and parameter-to-range dictionaries and shares X axes among parameters with
 * the same units code through the inherited _unitsToXAxisMap. CalculateAxisXCustomLabels and
 * SetStatisticsMaxAxisY read those maps, so they only produce labels or a Y range once AddSeries
 * has run. Several inherited hooks are overridden with empty bodies.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpressChartColor = System.Drawing.Color;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    public class StatisticsChart : ParametersChart
    {
        /// <summary>
        /// Divisor that spaces the X labels: NumOfRanges / 5 buckets apart, so 50 ranges give a
        /// label every 10 buckets.
        /// </summary>
        private const int DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT = 5;
        /// <summary>
        /// First bucket index that gets an X label, so buckets 0 and 1 never carry one.
        /// </summary>
        private const int DEFAULT_AXIS_X_START_INDEX = 2;
        private const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        /// <summary>
        /// Yields null when the data source is another type, and the members below dereference it
        /// without a check, so this chart needs a StatisticsChartDataSource.
        /// </summary>
        protected StatisticsChartDataSource StatisticsChartDataSource
        {
            get { return _chartDataSource as StatisticsChartDataSource; }
        }

        /// <summary>
        /// Translated once per instance and used both in series names and in the Y axis titles.
        /// </summary>
        private readonly string CUMULATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_CumulativeCaption", "Cumulative");
        private readonly string RELATIVE_STATISTICS_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_RelativeCaption", "Relative");

        private readonly string PERCENTAGE_HIGH_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_HighCaption", "High");

        private readonly string PERCENTAGE_LOW_CAPTION = "% " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_LowCaption", "Low");


        /// <summary>
        /// Pairs each parameter with its relative range-bar series and its cumulative line series;
        /// the keys decide which parameters take part in X labelling and in Y scaling.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<Series, Series>> _paramSourceToSeries;
        /// <summary>
        /// Low and high X values per parameter from CalculateMinMax, which are percentages of
        /// nominal when normalized; the tuple is null when the parameter's Data isn't
        /// StatisticsData.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax;
        /// <summary>
        /// Created on the first visible parameter and shared by every later cumulative series.
        /// </summary>
        protected SecondaryAxisY _cumulativeAxisY;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="chartData"></param>
        public StatisticsChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations) :
            base(chartData, taskConfigurations)
        {
            _paramSourceWithMinMax = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, Tuple<Series, Series>>();
        }

        /// <summary>
        /// Returns null when the base build yields no chart or no diagram; only an XYDiagram gets
        /// its primary Y range rescaled.
        /// </summary>
        protected override XRChart BuildChart()
        {
            XRChart chart = base.BuildChart();
            if (chart == null || chart.Diagram == null)
            {
                return null;
            }
            XYDiagram diagram = chart.Diagram as XYDiagram;
            if (diagram != null)
            {
                // Runs after the base build because it reads _paramSourceToSeries, which AddSeries
                // fills.
                SetStatisticsMaxAxisY(diagram);
            }

            return chart;
        }

        /// <summary>
        /// Create axis Y, assumes that paraneter appliction started just cvoncerning statistics chart
        /// </summary>
        protected override void CreateAxisY(Diagram diagram)
        {
            XYDiagram xyDiagram = diagram as XYDiagram;
            if (xyDiagram == null)
            {
                return;
            }
            //Primary Y axis controls just the range bar series
            base.CreateAxisY(diagram);

            AxisY axis = xyDiagram.AxisY;
            // The primary Y axis carries the relative percentages; zero side margins keep its
            // range exactly at the 0 to maxY set by SetStatisticsMaxAxisY.
            axis.Label.TextPattern = "{V}%";
            axis.Title.Text = RELATIVE_STATISTICS_CAPTION;
            axis.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

            axis.WholeRange.SideMarginsValue = 0;
            axis.VisualRange.SideMarginsValue = 0;
        }

        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            // An empty list means no labels are computed from the value range; the X labels come
            // from SetCustomLabelsByUnit instead.
            return new List<CustomAxisLabel>();
        }

        /// <summary>
        /// For each parameter it builds both series, records its X range, stores the series pair,
        /// and only for visible parameters attaches the series to axes. Hidden parameters keep
        /// their series, hidden, but never claim an X axis or enter _unitsToXAxisMap.
        /// </summary>
        protected override void AddSeries(XRChart chart)
        {
            foreach (MeasurementParameterDataSource paramDataSource in StatisticsChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                // Normalization depends on display mode, chart type and the parameter's unit, and
                // it decides both the series names and whether the X range is in percent of
                // nominal.
                bool normalize = CommonChartUtils.IsNorminalizationAllowed(StatisticsChartDataSource.ChartDisplaySettings.DisplayMode, StatisticsChartDataSource.ChartType, paramDataSource.GetUnitsCode());
                Series relativeSeries = CreateRelativeSeries(paramDataSource, normalize);
                RangeBarSeriesView view = relativeSeries.View as RangeBarSeriesView;
                Tuple<float, float> minMax = CalculateMinMax(paramDataSource, normalize);
                // Stored before the visibility check, so hidden parameters have a range too;
                // CalculateParametersListMinMax then skips them.
                _paramSourceWithMinMax[paramDataSource] = minMax;
                relativeSeries.Tag = paramDataSource;
                chart.Series.Add(relativeSeries);

                if (!paramDataSource.Color.HasValue)
                {
                    // The palette is requested for the current series count and its last entry
                    // taken, giving the colour of the series just added; with 3 series that is
                    // entry 2. The cumulative series is created after this step, so it can take
                    // the colour stored by SetColor.
                    DevExpressChartColor newColor = chart.GetPaletteEntries(chart.Series.Count)[chart.Series.Count - 1].Color;
                    view.Color = newColor;
                    System.Windows.Media.Color mediaNewColor = BasedOnTemplateTaskUtils.ConvertDrawingColorToMediaColor(newColor);
                    paramDataSource.SetColor(mediaNewColor, DataVisualStateUpdatedEventSender.AutomaticDefinition, true);
                }
                Series cumulativeSeries = CreateCumulativeSeries(paramDataSource, normalize);
                cumulativeSeries.Tag = paramDataSource;
                chart.Series.Add(cumulativeSeries);

                _paramSourceToSeries[paramDataSource] = new Tuple<Series, Series>(relativeSeries, cumulativeSeries);

                // Hidden parameters stop here, before any Y or X axis binding.
                if (!paramDataSource.IsVisible)
                {
                    relativeSeries.Visible = false;
                    cumulativeSeries.Visible = false;
                    continue;
                }

                XYDiagram diagram = chart.Diagram as XYDiagram;
                //Secondary Y axis controls just the cumulative series
                if (_cumulativeAxisY == null && cumulativeSeries.View is XYDiagramSeriesViewBase)
                {
                    // One secondary Y axis serves all cumulative series, since they share the same
                    // 0 to 100 scale.
                    _cumulativeAxisY = CreateSecondaryAxisY();
                    diagram.SecondaryAxesY.Add(_cumulativeAxisY);
                }
                (cumulativeSeries.View as XYDiagramSeriesViewBase).AxisY = _cumulativeAxisY;

                //Create axis X
                string unitsCode = string.Empty;
                string unitsStr = string.Empty;
                // Normalized parameters all share the PRCNT axis key; others are keyed by their
                // own units code, so two parameters with the same units share one X axis.
                if (normalize)
                {
                    unitsCode = UnitsEnum.PRCNT.ToString();
                    unitsStr = EnumHelper.Description(UnitsEnum.PRCNT);
                }
                else
                {
                    unitsCode = paramDataSource.GetUnitsCode();
                    unitsStr = paramDataSource.Units;
                }

                AxisXBase axisX;
                // The first units code takes the primary X axis, each later new units code gets
                // its own secondary X axis, and a repeated units code reuses the axis already
                // mapped.
                if (!_unitsToXAxisMap.TryGetValue(unitsCode, out axisX))
                {
                    //In first time, we use the primary axis
                    if (diagram.AxisX == null)
                    {
                        //no primary axis was created. In this case I will take the defined by the CreateAxisX function
                        axisX.GridLines.Visible = _chartDataSource.ChartDisplaySettings.IsGridLinesVisible;
                        axisX.Tickmarks.MinorVisible = false;
                        axisX.WholeRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axisX.VisualRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axisX.Label.TextPattern = "{V}" + unitsStr;

                        diagram.AxisX.Assign(axisX);
                    }
                    else if (!_unitsToXAxisMap.ContainsValue(diagram.AxisX))
                    {
                        //In this case we use primary axis X, which was created by the CreateAxisX function
                        axisX = diagram.AxisX;
                        // Reached when the primary X axis isn't yet mapped to any units code; its
                        // range 0 to NumOfRanges covers the bucket indices used as point
                        // arguments.
                        axisX.WholeRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axisX.VisualRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axisX.Label.TextPattern = "{V}" + unitsStr;
                        axisX.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    }
                    //In this case we creat a new axisX secundry.
                    else
                    {
                        // Grid lines are off on this axis, so only the primary X axis can draw
                        // them.
                        SecondaryAxisX axis = new SecondaryAxisX();
                        axis.Alignment = AxisAlignment.Near;
                        axis.GridLines.Visible = false;
                        axis.Tickmarks.MinorVisible = false;
                        axis.WholeRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axis.VisualRange.SetMinMaxValues(0, StatisticsChartDataSource.NumOfRanges);
                        axis.Label.TextPattern = "{V}" + unitsStr;
                        diagram.SecondaryAxesX.Add(axis);
                        // Both series of this parameter are bound to the new axis; without this
                        // they would plot against the primary X axis.
                        if (relativeSeries.View is XYDiagramSeriesViewBase)
                        {
                            (relativeSeries.View as XYDiagramSeriesViewBase).AxisX = axis;
                        }
                        if (cumulativeSeries.View is XYDiagramSeriesViewBase)
                        {
                            (cumulativeSeries.View as XYDiagramSeriesViewBase).AxisX = axis;
                        }

                        axisX = axis;
                    }
                    // Recorded so later parameters with the same units code reuse this axis and so
                    // label placement can find it.
                    _unitsToXAxisMap[unitsCode] = axisX;
                }
                else
                {
                    // Series of a parameter reusing a secondary axis must be bound to it as well,
                    // as each new series starts on the primary axis.
                    if (axisX is SecondaryAxisX)
                    {
                        SecondaryAxisX secAxix = axisX as SecondaryAxisX;
                        //Set the secondary Axis X out side
                        if (relativeSeries.View is XYDiagramSeriesViewBase)
                        {
                            (relativeSeries.View as XYDiagramSeriesViewBase).AxisX = secAxix;
                        }
                        if (cumulativeSeries.View is XYDiagramSeriesViewBase)
                        {
                            (cumulativeSeries.View as XYDiagramSeriesViewBase).AxisX = secAxix;
                        }
                    }
                    // A reused axis is made visible again if it was hidden.
                    if (axisX.Visibility == DevExpress.Utils.DefaultBoolean.False)
                    {
                        axisX.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    }
                }
                // Margins of 0.4 of an argument step are set on every X axis used by a visible
                // parameter, keeping the outer bars inside the plot.
                axisX.WholeRange.SideMarginsValue = 0.4;
                axisX.VisualRange.SideMarginsValue = 0.4;

            }
        }

        /// <summary>
        /// Creates one range bar per bucket from 0 up to that bucket's share of the count, with the
        /// bucket index as argument; a NaN value becomes a NaN pair and draws no bar.
        /// </summary>
        protected Series CreateRelativeSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            Series series = new Series(CommonChartUtils.CreateParameterLegendName(_chartDataSource, parameterDataSource) + " " + RELATIVE_STATISTICS_CAPTION, ViewType.RangeBar);
            RangeBarSeriesView relativeSeriesView = series.View as RangeBarSeriesView;
            if (parameterDataSource.Color.HasValue && relativeSeriesView != null)
            {
                relativeSeriesView.Color = BasedOnTemplateTaskUtils.ConvertMediaColorToDrawingColor(parameterDataSource.Color.Value);
            }

            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            series.CrosshairLabelPattern = "";
            series.ArgumentScaleType = ScaleType.Numerical;

            StatisticsData statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNeedNormalize)
                {
                    // Normalized series carry the nominal value in their name, since their X
                    // values are percentages of it.
                    series.Name += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal.ToString() + "]";
                }

                if (statisticsData.Values != null)
                {
                    for (int i = 0; i < statisticsData.Values.Count; i++)
                    {
                        SeriesPoint point;
                        if (float.IsNaN(statisticsData.Values[i]))
                        {
                            double[] values = new[] { double.NaN, double.NaN };
                            point = new SeriesPoint(i, values);
                        }
                        else
                        {
                            // The bar's low end stays at 0; the float.MinValue high end is only a
                            // placeholder that is always replaced below.
                            double[] values = new double[] { 0, float.MinValue };
                            float percentage = float.MinValue;
                            if (StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Cumulative)
                            {
                                // In Cumulative state the share is taken of the global count,
                                // otherwise of the range count; for example 5 of 200 gives 2.5. A
                                // zero count yields Infinity or NaN, not an exception, because the
                                // division is done in float.
                                percentage = ((float)statisticsData.Values[i] / statisticsData.GlobalStatistics.Count) * 100;
                            }
                            else
                            {
                                percentage = ((float)statisticsData.Values[i] / statisticsData.RangeStatistics.Count) * 100;
                            }
                            values.SetValue(percentage, 1);

                            point = new SeriesPoint(i, values);
                        }
                        series.Points.Add(point);
                    }
                }
            }

            return series;
        }

        /// <summary>
        /// Builds a line of running percentage totals over the buckets. In Cumulative state it
        /// starts at the share of values below the range, so with a global count of 1000, 100
        /// previous values and bucket values 50 and 30 the points are 15 and 18. In the other state
        /// it starts at 0.
        /// </summary>
        protected Series CreateCumulativeSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            Series series = new Series(CommonChartUtils.CreateParameterLegendName(_chartDataSource, parameterDataSource) + " " + CUMULATIVE_STATISTICS_CAPTION, ViewType.Line);
            LineSeriesView lineSeriesView = series.View as LineSeriesView;
            if (parameterDataSource.Color.HasValue && lineSeriesView != null)
            {
                lineSeriesView.Color = BasedOnTemplateTaskUtils.ConvertMediaColorToDrawingColor(parameterDataSource.Color.Value);
            }
            lineSeriesView.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            lineSeriesView.LineStyle.DashStyle = DashStyle.Solid;
            series.CrosshairLabelPattern = "";
            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            series.ArgumentScaleType=  ScaleType.Numerical;


            StatisticsData statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNeedNormalize)
                {
                    series.Name += " [" + NOMINAL_CAPTION + ":" + statisticsData.Nominal.ToString() + "]";
                }
                if (statisticsData.Values != null)
                {
                    float cumulativeValue;

                    if (StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Cumulative)
                    {
                        cumulativeValue = ((float)statisticsData.RangeStatistics.CountPreviousValues / statisticsData.GlobalStatistics.Count) * 100;
                    }
                    else
                    {
                        cumulativeValue = 0;
                    }

                    // Each step adds the same percentage the relative series shows for that
                    // bucket, so the last point reaches about 100 when all values fall in the
                    // range.
                    for (int i = 0; i < statisticsData.Values.Count; i++)
                    {
                        float percentage = float.MinValue;
                        if (StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Cumulative)
                        {
                            percentage = ((float)statisticsData.Values[i] / statisticsData.GlobalStatistics.Count) * 100;

                        }
                        else
                        {
                            percentage = ((float)statisticsData.Values[i] / statisticsData.RangeStatistics.Count) * 100;

                        }
                        cumulativeValue += percentage;

                        // Only totals in the open interval from 100 to 101 are snapped down, for
                        // example 100.00002 becomes 100; a total of 101 or more is kept as it is.
                        if ((cumulativeValue > 100) && (cumulativeValue < 101))//101 because of problem of Telerik system.
                        {
                            //the cumulative has a problem becasue of the add of float point num. 
                            // For Example: 0.96 +0.04 = 1.00000023
                            cumulativeValue = 100;
                        }
                        // A line point needs one value, unlike the two-value range bars.
                        SeriesPoint point = new SeriesPoint(i, new double[] { cumulativeValue });
                        series.Points.Add(point);
                    } 
                }
            }

            return series;
        }

        /// <summary>
        /// In percentage mode with a chart type that allows normalization, parameters whose units
        /// allow normalization or are already PRCNT are labelled together on the PRCNT axis from
        /// their combined range, then each other units code is labelled from its own parameters.
        /// Otherwise every mapped units code is labelled from the parameters with that code.
        /// </summary>
        protected override void CalculateAxisXCustomLabels(XRChart chart, double maxValue = 0)
        {
            if (_chartDataSource.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Percentage && CommonChartUtils.IsChartNorminalizationAllowed(_chartDataSource.ChartType))
            {
                var paramsWithNoNormalization = new List<MeasurementParameterDataSource>();
                foreach (var paramDS in _paramSourceToSeries.Keys)
                {
                    if (CommonChartUtils.IsUnitNorminalizationAllowed(paramDS.GetUnitsCode()) || paramDS.GetUnitsCode() == UnitsEnum.PRCNT.ToString())
                    {
                        paramsWithNoNormalization.Add(paramDS);
                    }
                }
                SetCustomLabelsByUnit(UnitsEnum.PRCNT.ToString(), paramsWithNoNormalization);
                //In this case, meaning that we have units that aren't PRCNT. - we need to assigm them as well.
                if (_paramSourceToSeries.Keys.Except(paramsWithNoNormalization) != null)
                {
                    foreach (var unitsCode in _unitsToXAxisMap.Keys)
                    {
                        if (unitsCode != UnitsEnum.PRCNT.ToString())
                        {
                            // The query is lazy and is enumerated inside SetCustomLabelsByUnit;
                            // hidden parameters in it are skipped there when the range is
                            // computed.
                            var paramDataSource = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                            SetCustomLabelsByUnit(unitsCode, paramDataSource);
                        }
                    }
                }
            }
            else
            {
                foreach (var unitsCode in _unitsToXAxisMap.Keys)
                {
                    var paramDataSource = _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                    SetCustomLabelsByUnit(unitsCode, paramDataSource);
                }

            }
        }

        /// <summary>
        /// Left empty: the Y labels come from the "{V}%" patterns set in CreateAxisY and
        /// CreateSecondaryAxisY.
        /// </summary>
        protected override void CalculateAxisYCustomLabels()
        {

        }

        protected override void UpdateNumberOfPointsInChart()
        {

        }

        /// <summary>
        /// Left empty: AddSeries already sets every X axis to 0 to NumOfRanges.
        /// </summary>
        protected override void UpdateAxisXMinMax(XRChart chart, double maxValue)
        {

        }

        protected override void TestAndSetAxesMargin(XRChart chart)
        {
            //We want to calculate the margin of the statistics by the labels we have. so i override this fucntion not to do anything
        }

        /// <summary>
        /// The axis sits on the far side, and its whole range is fixed at 0 to 100 because the
        /// cumulative line is a percentage total.
        /// </summary>
        private SecondaryAxisY CreateSecondaryAxisY()
        {
            SecondaryAxisY axisY = new SecondaryAxisY();

            //We want the grids of the primary y axis will be shown
            axisY.GridLines.Visible = false;
            axisY.Tickmarks.MinorVisible = false;
            axisY.Alignment = AxisAlignment.Far;
            axisY.Label.TextPattern = "{V}%";

            axisY.Title.Text = CUMULATIVE_STATISTICS_CAPTION;
            axisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            axisY.WholeRange.SideMarginsValue = 0;
            axisY.WholeRange.SetMinMaxValues(0, 100);
            axisY.VisualRange.SideMarginsValue = 0;
            return axisY;
        }

        /// <summary>
        /// Set custom labels
        /// </summary>
        /// <param name="unitsCode"></param>
        /// <param name="axisXParams"></param>
        private void SetCustomLabelsByUnit(string unitsCode, IEnumerable<MeasurementParameterDataSource> axisXParams)
        {
            // Returns with no change for an empty list or for a units code that has no X axis,
            // which is the case when all its parameters are hidden.
            if (axisXParams == null || axisXParams.Count() == 0 || !_unitsToXAxisMap.ContainsKey(unitsCode))
            {
                return;
            }
            float minVal;
            float maxVal;
            CalculateParametersListMinMax(axisXParams, out minVal, out maxVal);
            // Integer spacing of at least 1: with 50 ranges jump is 10 and labels fall on buckets
            // 2, 12, 22, 32 and 42; with fewer than 5 ranges every bucket from 2 on is labelled.
            int jump = Math.Max(1, (int)StatisticsChartDataSource.NumOfRanges / DEFAULT_AXIS_X_CUSTOM_LABELS_COUNT);
            string unitsStr = unitsCode;
            UnitsEnum unit;
            // A units code that isn't a UnitsEnum name is shown as its raw text.
            if (Enum.TryParse<UnitsEnum>(unitsCode, out unit))
            {
                unitsStr = EnumHelper.Description(unit);
            }

            // Percentages use the percentage decimal setting, every other unit uses the general
            // number setting.
            ushort decimalDigits = unit == UnitsEnum.PRCNT ?
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces :
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            double rangeCenter;
            string formattedValue;

            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
            for (int i = DEFAULT_AXIS_X_START_INDEX; i < StatisticsChartDataSource.NumOfRanges; i += jump)
            {
                //Below, we want to take the range center as the base for the mili-volt. So that's why we do teh calculation.
                Tuple<float, float> byMinMax = MapPointIndexToRange(minVal, maxVal, StatisticsChartDataSource.NumOfRanges, i);

                // The label shows the centre of bucket i; with a range of 0 to 100 over 50 ranges,
                // bucket 2 spans 4 to 6 and is labelled 5.
                rangeCenter = (((float)byMinMax.Item1) + (byMinMax.Item2)) / 2;

                // Power factor centres may be rewritten with their unit text by the power factor
                // display mode, and angle centres are converted from radians to the current angle
                // mode.
                if (unitsCode == UnitsEnum.PF.ToString())
                {
                    unitsStr = EnumHelper.Description(UnitsEnum.PF);

                    PowerFactorDisplayModeEnum powerFactorDisplayMode = PowerFactorDisplayMode;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsStr, ref rangeCenter, powerFactorDisplayMode);
                }
                else if (unitsCode == UnitsEnum.DEG.ToString())
                {
                    rangeCenter = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(rangeCenter, AngleMode);
                    unitsStr = CommonChartUtils.GetAngleDescription(AngleMode);
                }

                formattedValue = FENROBEX.Data.Common.NumericFormatUtils.Format(rangeCenter, unitsStr, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalDigits);
                // The label is placed at argument i, so it sits on bucket i's bar.
                labels.Add(new CustomAxisLabel(formattedValue, i));
            }

            ((Axis2D)_unitsToXAxisMap[unitsCode]).CustomLabels.Clear();
            ((Axis2D)_unitsToXAxisMap[unitsCode]).CustomLabels.AddRange(labels.ToArray());
        }
     
        /// <summary>
        /// When normalized, the range becomes a percentage of nominal: low 220 and high 240 with
        /// nominal 230 give about 95.65 and 104.35. The result is null when Data isn't
        /// StatisticsData.
        /// </summary>
        private Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> minMax = null;
            StatisticsData statisticsData = parameterDataSource.Data as StatisticsData;
            if (statisticsData != null)
            {
                if (isNormalized)
                {
                    minMax = new Tuple<float, float>((statisticsData.LowRange / statisticsData.Nominal) * 100, (statisticsData.HighRange / statisticsData.Nominal) * 100);
                }
                else
                {
                    minMax = new Tuple<float, float>(statisticsData.LowRange, statisticsData.HighRange);
                }
            }

            return minMax;
        }

        /// <summary>
        /// Widest low and high over visible parameters only; the start values mean the first
        /// visible parameter always replaces them.
        /// </summary>
        private void CalculateParametersListMinMax(IEnumerable<MeasurementParameterDataSource> axisXParams, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;

            foreach (MeasurementParameterDataSource parameterDataSource in axisXParams)
            {
                if (parameterDataSource.IsVisible)
                {
                    float paramMin = _paramSourceWithMinMax[parameterDataSource].Item1;
                    float paramMax = _paramSourceWithMinMax[parameterDataSource].Item2;
                    if (paramMin < min)
                    {
                        min = paramMin;
                    }
                    if (paramMax > max)
                    {
                        max = paramMax;
                    }
                }
            }
        }
        /// <summary>
        /// Splits the range into equal buckets and returns the bounds of bucket index; for example
        /// 0 to 100 with 50 ranges gives bucket 3 as 6 to 8.
        /// </summary>
        private Tuple<float, float> MapPointIndexToRange(float minValue, float maxValue, float numberOfRanges, float index)
        {
            float bucketSize = (maxValue - minValue) / numberOfRanges;

            float pointRangeStartValue = minValue + (bucketSize * index);
            float pointRangeEndValue = pointRangeStartValue + bucketSize;

            return new Tuple<float, float>(pointRangeStartValue, pointRangeEndValue);
        }

        /// <summary>
        /// Takes the largest bucket count among visible parameters with data, converts it with the
        /// same denominator the relative series uses, and sets the primary Y range to that value
        /// plus 3 percent, so a peak of 20 gives 20.6. A peak of 0 gives a range of 0.5, and
        /// without any visible data the axis is left unchanged.
        /// </summary>
        private void SetStatisticsMaxAxisY(XYDiagram diagram)
        {
            float maxY = float.MinValue;
            foreach (MeasurementParameterDataSource parameterDataSource in _paramSourceToSeries.Keys)
            {
                if (parameterDataSource.IsVisible)
                {
                    StatisticsData parameterData = parameterDataSource.Data as StatisticsData;
                    if (parameterData != null && parameterData.Values != null && parameterData.Values.Count > 0)
                    {
                        float currentMaxY = float.MinValue;
                        float maxBit = (float)parameterData.Values.Max();
                        if (StatisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Cumulative)
                        {
                            currentMaxY = ((float)maxBit / parameterData.GlobalStatistics.Count) * 100;
                        }
                        else
                        {
                            currentMaxY = ((float)maxBit / parameterData.RangeStatistics.Count) * 100;
                        }
                        if (currentMaxY > maxY)
                        {
                            maxY = currentMaxY;
                        }
                    }
                }
            }
            //Decoration on the chart range
            if (maxY != float.MinValue && diagram != null)
            {
                if (maxY == 0)
                {
                    maxY = 0.5f;
                }
                else
                {
                    maxY += (maxY * 0.03f);
                }
                diagram.AxisY.WholeRange.SetMinMaxValues(0, maxY);
                diagram.AxisY.VisualRange.SetMinMaxValues(0, maxY);
            }
        }
    }
}
