/*
 * Builds a DevExpress report chart that plots measurement parameters against point index, as range
 * bars, lines or range areas. AddSeries walks the parameters from the data source and creates one
 * series for each. Each series holds values that are either raw, a percent of the nominal,
 * converted angles or normalized capacitive/inductive values. AddSeries records each series and
 * its min/max in two dictionaries and puts it on a Y axis chosen by units code through the shared
 * _unitsToYAxisMap. BuildChart then sets the X custom labels, the Y custom labels for every mapped
 * unit, the X range from the point count, and the side margins. The remaining members build the
 * chart caption from the parameter containers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using TelroLor;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    /// <summary>
    /// ParameterChartDataSource views the inherited _chartDataSource as a
    /// MeasurementParametersChartDataSource. _unitsToYAxisMap and _chartNumberOfPoints are
    /// inherited and are read and written here.
    /// </summary>
    public class ParametersChart : CommonAxesChart
    {
        /// <summary>
        /// The captions are resolved once, when the instance is built. Each uses its translation
        /// key with an English default, and they are reused in every display name this chart
        /// builds.
        /// </summary>
        protected readonly string VOLTAGE = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Voltage", "Voltage");
        protected readonly string CURRENT = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Current", "Current");
        protected readonly string HARMONIC = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
        /// <summary>
        /// The leading space and trailing " - " let these messages sit directly between other text
        /// fragments without extra padding.
        /// </summary>
        protected readonly string CONNECTION_FAILURE = " " + Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_ConnectionFailure", "Connection failure") + " - ";
        protected readonly string GENERAL_ERROR = " " + Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GeneralError", "General error") + " - ";
        protected readonly string DATA_ARRIVED_MSG = Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");

        /// <summary>
        /// The `as` cast gives null when the data source is of another type.
        /// SetChartElementsVisibilityAccordingToChartStatus checks for that, while SetChartStatus,
        /// AddSeries, UpdateNumberOfPointsInChart and the display-name helpers use it directly.
        /// </summary>
        protected MeasurementParametersChartDataSource ParameterChartDataSource => _chartDataSource as MeasurementParametersChartDataSource;

        /// <summary>
        /// Maps each parameter to the series made for it. AddSeries fills it only when CreateSeries
        /// returns a series. Its indexer means a repeated parameter replaces the earlier entry.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Series> _seriesMapping;
        /// <summary>
        /// Holds the axis range computed for each parameter: Item1 is the minimum and Item2 the
        /// maximum. Both are in percent when the parameter is shown normalized.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _seriesMinMaxTupleMapping;

        public ParametersChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations)
            : base(chartData, taskConfigurations)
        {
            // Both maps start empty and are filled one parameter at a time as series are added.
            _seriesMapping = new Dictionary<MeasurementParameterDataSource, Series>();
            _seriesMinMaxTupleMapping = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
        }

        /// <summary>
        /// Runs the base build, then tunes the axes of the resulting XYDiagram. The X steps use
        /// maxValue, which comes from _chartNumberOfPoints. The Y labels loop over the units
        /// registered while series were put on axes.
        /// </summary>
        protected override XRChart BuildChart()
        {
            try
            {
                var chart = base.BuildChart();

                var maxValue = GetAxisXRangeMaxValue();
                // A chart without a diagram is returned as null rather than half-configured,
                // because every later step casts Diagram to XYDiagram.
                if (chart.Diagram == null) return null;

                // X labels are made for the range 0..maxValue, the same range UpdateAxisXMinMax
                // sets, so labels and range line up.
                CalculateAxisXCustomLabels(chart, maxValue);
                CalculateAxisYCustomLabels();
                UpdateAxisXMinMax(chart, maxValue);
                // Margins are applied last so they act on the range just set.
                TestAndSetAxesMargin(chart);
                return chart;
            }
            catch (Exception e)
            {
                // The message carries the chart type and the full text of the caught exception,
                // including its stack trace. The caught exception is not attached as
                // InnerException.
                throw new Exception("Failed to build " + _chartDataSource.ChartType + ":\n" + e);
            }
        }

        /// <summary>
        /// Lets derived charts get the base chart without the axis label, range and margin steps of
        /// this class's BuildChart.
        /// </summary>
        protected XRChart ParentBuildChart()
        {
            return base.BuildChart();
        }

        protected override void SetChartElementsVisibilityAccordingToChartStatus(XRChart chart)
        {
            base.SetChartElementsVisibilityAccordingToChartStatus(chart);

            // The legend is hidden when there are more than ten parameter series: ten still show
            // it, eleven hide it.
            if (ParameterChartDataSource != null && ParameterChartDataSource.GetAllParameterSeriesDataSourceList().Count() > 10)
            {
                chart.Legend.Visibility = DefaultBoolean.False;
            }
        }

        protected override ChartDataStatus SetChartStatus()
        {
            var list = ParameterChartDataSource.GetAllParameterSeriesDataSourceList();
            // The chart status is worked out from the whole list of parameter series by the shared
            // utility, so one parameter can affect the status of the chart.
            return BasedOnTemplateTaskUtils.SetChartStatus(list);
        }

        protected override void AddSeries(XRChart chart)
        {
            foreach (var parameter in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
            {
              // Normalization is decided for each parameter from the display mode, chart type and
              // units code. The same flag then chooses the series values, the view Tag and whether
              // a units-specific Y axis is used.
              bool isNormalizedMode = CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode,
                    _chartDataSource.ChartType, parameter.GetUnitsCode());

                var series = CreateSeries(parameter, isNormalizedMode);
                if (series != null)
                {
                    // Only series that were actually created are recorded and added; a parameter
                    // with an unsupported gallery type is skipped entirely.
                    _seriesMapping[parameter] = series;
                    var min_max = CalculateMinMax(parameter);
                    _seriesMinMaxTupleMapping[parameter] = min_max;
                    // Point labels are turned off, so values are read from the axes only.
                    series.LabelsVisibility = DefaultBoolean.False;

                    var viewbase = series.View;
                    if (isNormalizedMode)
                    {
                        // The view Tag holds the unit text for the series: percent in normalized
                        // mode, the angle description for the current AngleMode, or the
                        // parameter's own Units string otherwise.
                        viewbase.Tag = EnumHelper.Description(UnitsEnum.STD_PERCENT);
                    }
                    else if (parameter.GetUnitsCode() == UnitsEnum.Angle.ToString())
                    {
                        viewbase.Tag = CommonChartUtils.GetAngleDescription(AngleMode);
                    }
                    else
                    {
                        viewbase.Tag = parameter.Units;
                    }

                    chart.Series.Add(series);

                    var diagram = chart.Diagram as XYDiagram;
                    // SetAxisY returns null in normalized mode, so normalized series share the
                    // primary Y axis with each other.
                    var scaleRangeControl = SetAxisY(diagram, parameter, series, isNormalizedMode) ?? diagram.AxisY;
                    // Count is read after the Add, so it is 1 only for the first series on the
                    // chart. That series sets both ranges outright, and later series go through
                    // the inherited SetAxisMinMax instead.
                    if (chart.Series.Count == 1)
                    {
                        scaleRangeControl.WholeRange.SetMinMaxValues(min_max.Item1, min_max.Item2);
                        scaleRangeControl.VisualRange.SetMinMaxValues(min_max.Item1, min_max.Item2);
                    }
                    else
                    {
                        SetAxisMinMax(scaleRangeControl, min_max.Item1, min_max.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// The direct cast needs Data to be a SeriesData. A gallery other than Bars, Line or Area
        /// leaves series null, and AddSeries then skips the parameter.
        /// </summary>
        public Series CreateSeries(MeasurementParameterDataSource seriesDataSource, bool isNeedNormalize)
        {
            Series series = null;
            switch (((SeriesData)seriesDataSource.Data).Gallery)
            {
                case GalleryType.Bars:
                    series = CreateBarSeries(seriesDataSource, isNeedNormalize);
                    break;
                case GalleryType.Line:
                    series = CreateLineSeries(seriesDataSource, isNeedNormalize);
                    break;
                case GalleryType.Area:
                    series = CreateAreaSeries(seriesDataSource, isNeedNormalize);
                    break;
            }

            return series;
        }

        /// <summary>
        /// Creates a Bar <see cref="Series"/> for the given parameter.
        /// </summary>
        protected virtual Series CreateBarSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // The legend name includes the calculation base. A RangeBar view draws each bar
            // between the two values given for a point.
            Series series = new Series(
                               InvestigationUtils.CreateParameterLegendName(
                                    _chartDataSource,
                                    parameterDataSource,
                                    displayCalcBase: true),
                               ViewType.RangeBar);

            // The colour is applied only when the parameter has one and the view really is a
            // RangeBarSeriesView; otherwise the DevExpress default colour stays.
            var viewBase = series.View as RangeBarSeriesView;

            if (parameterDataSource.Color.HasValue && viewBase != null)
            {
                viewBase.Color = parameterDataSource.Color.Value.ConvertMediaColorToDrawingColor();
            }

            // An empty pattern removes the crosshair label text for these bars.
            series.CrosshairLabelPattern = string.Empty;
            // Arguments are the point indices 0, 1, 2 and so on, read as numbers, so they match
            // the X range of 0..maxValue.
            series.ArgumentScaleType = ScaleType.Numerical;

            if (parameterDataSource.Data is SeriesData data)
            {
                // Normalized values are percent of the nominal. For example Y = 115 with Nominal =
                // 230 gives 50.
                if (isNeedNormalize)
                {
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint point;
                        // A missing value becomes a point with both values NaN, so no bar is drawn
                        // at that index but the index stays in place.
                        if (float.IsNaN(data.Points[i].Y))
                        {
                            var dataValues = new double[] { double.NaN, double.NaN };
                            point = new SeriesPoint(i, dataValues);
                        }
                        else
                        {
                            // The second value defaults to 0. Only a Maximum quantity uses the
                            // matching MaxPoints value, so Minimum and any other quantity draw
                            // bars from the value down or up to 0.
                            var xValue = data.Points[i].Y / data.Nominal * 100;
                            var yValue = 0.0;
                            double[] values = new double[2];
                            if (parameterDataSource.Quantity == QuantityType.Minimum)
                            {
                                yValue = 0;
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Maximum)
                            {
                                yValue = data.MaxPoints[i].Y / data.Nominal * 100;
                            }
                            values = new double[] { xValue, yValue };
                            point = new SeriesPoint(i, values);
                        }

                        series.Points.Add(point);
                    }

                    // The nominal is added to the series name so the percent scale can be read
                    // back to real units.
                    series.Name += " [" + NOMINAL_CAPTION + ": " + data.Nominal + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    // Angles are converted for the current AngleMode before plotting. The loop
                    // follows the converted list, and MaxPoints is converted the same way so that
                    // indices match.
                    var anglePoints = InvestigationUtils.GetAnglePoints(data.Points, AngleMode);
                    var angleMaxPoints = InvestigationUtils.GetAnglePoints(data.MaxPoints, AngleMode);
                    for (int i = 0; i < anglePoints.Count; i++)
                    {
                        SeriesPoint point;
                        if (float.IsNaN(anglePoints[i]))
                        {
                            var dataValues = new double[] { double.NaN, double.NaN };
                            point = new SeriesPoint(i, dataValues);
                        }
                        else
                        {
                            var xValue = (double)anglePoints[i];
                            var yValue = 0.0;
                            point = new SeriesPoint(i, new [] { (double)anglePoints[i] });
                            if (parameterDataSource.Quantity == QuantityType.Minimum)
                            {
                                yValue = 0;
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Maximum)
                            {
                                yValue = angleMaxPoints[i];
                            }

                            var values = new double[] { xValue, yValue };
                            point = new SeriesPoint(i, values);
                        }

                        series.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.CapacitiveInductive.ToString())
                {
                    // Capacitive/inductive values are normalized using PowerFactorDisplayMode and
                    // whether the parameter is analog I/O. The same conversion is applied to both
                    // the value list and the max list.
                    var normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(data.Points, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);
                    var normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);

                    for (int i = 0; i < normalizedPoints.Count; i++)
                    {
                        SeriesPoint point;
                        if (float.IsNaN(normalizedPoints[i].Y))
                        {
                            var dataValues = new double[] { double.NaN, double.NaN };
                            point = new SeriesPoint(i, dataValues);
                        }
                        else
                        {
                            var xValue = (double)normalizedPoints[i].Y;
                            var yValue = 0.0;
                            if (parameterDataSource.Quantity == QuantityType.Minimum)
                            {
                                yValue = 0;
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Maximum)
                            {
                                yValue = normalizedMaxPoints[i].Y;
                            }

                            var values = new [] { xValue, yValue };
                            point = new SeriesPoint(i, values);
                        }

                        series.Points.Add(point);
                    }
                }
                else
                {
                    // Plain units use the raw Y values, with the same NaN gap handling and the
                    // same 0-or-max second value as the other branches.
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint point;
                        if (float.IsNaN(data.Points[i].Y))
                        {
                            var dataValues = new double[] { double.NaN, double.NaN };
                            point = new SeriesPoint(i, dataValues);
                        }
                        else
                        {
                            var xValue = (double)data.Points[i].Y;
                            var yValue = 0.0;
                            point = new SeriesPoint(i, new[] { (double)data.Points[i].Y });
                            if (parameterDataSource.Quantity == QuantityType.Minimum)
                            {
                                yValue = 0;
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Maximum)
                            {
                                yValue = data.MaxPoints[i].Y;
                            }

                           var values = new [] { xValue, yValue };
                            point = new SeriesPoint(i, values);
                        }

                        series.Points.Add(point);
                    }
                }
            }

            return series;
        }

        /// <summary>
        /// Creates a Line <see cref="Series"/> for the given parameter.
        /// </summary>
        protected virtual Series CreateLineSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // A Line view takes a single value per point, so MaxPoints is never used here.
            Series series = new Series(
                                InvestigationUtils.CreateParameterLegendName(
                                    _chartDataSource,
                                    parameterDataSource,
                                    displayCalcBase: true),
                                ViewType.Line);

            var viewBase = series.View as LineSeriesView;

            if (parameterDataSource.Color.HasValue && viewBase != null)
            {
                viewBase.Color = parameterDataSource.Color.Value.ConvertMediaColorToDrawingColor();
            }

            series.ArgumentScaleType = ScaleType.Numerical;

            if (parameterDataSource.Data is SeriesData data)
            {
                if (isNeedNormalize)
                {
                    // Unlike the bar builder, no NaN check is made here; NaN values are passed on
                    // as they are.
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        var point = new SeriesPoint(i, new double[] { data.Points[i].Y / data.Nominal * 100 });
                        series.Points.Add(point);
                    }

                    series.Name += " [" + NOMINAL_CAPTION + ": " + data.Nominal + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    // Angle values are converted for AngleMode so the line matches the angle
                    // description set as the Tag in AddSeries.
                    var anglePoints = InvestigationUtils.GetAnglePoints(data.Points, AngleMode);
                    for (int i = 0; i < anglePoints.Count; i++)
                    {
                        var point = new SeriesPoint(i, new[] { (double)anglePoints[i] });
                        series.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.CapacitiveInductive.ToString())
                {
                    var normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(data.Points, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);

                    for (int i = 0; i < normalizedPoints.Count; i++)
                    {
                        var point = new SeriesPoint(i, new[] { (double)normalizedPoints[i].Y });
                        series.Points.Add(point);
                    }
                }
                else
                {
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        var point = new SeriesPoint(i, new[] { (double)data.Points[i].Y });
                        series.Points.Add(point);
                    }
                }

                // Markers are shown only when exactly one raw point is not NaN. A single value
                // draws no line segment, so the marker is what makes it visible.
                viewBase.MarkerVisibility = data.Points.Where(p => !float.IsNaN(p.Y)).Count() == 1 ? DefaultBoolean.True : DefaultBoolean.False;
            }

            return series;
        }

        /// <summary>
        /// Creates a Area <see cref="Series"/> for the given parameter.
        /// </summary>
        protected virtual Series CreateAreaSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // A RangeArea view fills the band between two values per point. Here those are always
            // the value from Points and the value from MaxPoints, whatever the Quantity.
            Series series = new Series(
                                InvestigationUtils.CreateParameterLegendName(
                                    _chartDataSource,
                                    parameterDataSource,
                                    displayCalcBase: true),
                                ViewType.RangeArea);

            var viewBase = series.View as RangeAreaSeriesView;

            if (parameterDataSource.Color.HasValue && viewBase != null)
            {
                viewBase.Color = parameterDataSource.Color.Value.ConvertMediaColorToDrawingColor();
            }

            // Waveform border settings are applied before the points are added; they look only at
            // the raw data, not at the converted values.
            AddWaveformParameterSpecialSettings(parameterDataSource, viewBase);

            // As for bars, the crosshair label text is cleared.
            series.CrosshairLabelPattern = string.Empty;
            series.ArgumentScaleType = ScaleType.Numerical;

            if (parameterDataSource.Data is SeriesData data)
            {
                if (isNeedNormalize)
                {
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        // Both edges of the band are scaled by the same nominal. For example 207
                        // and 253 with Nominal = 230 give 90 and 110.
                        var x = data.Points[i].Y / data.Nominal * 100;
                        var y = data.MaxPoints[i].Y / data.Nominal * 100;
                        var values = new double[] { x, y };

                        var point = new SeriesPoint(i, values);
                        series.Points.Add(point);
                    }

                    series.Name += " [" + NOMINAL_CAPTION + ": " + data.Nominal + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    var anglePoints = InvestigationUtils.GetAnglePoints(data.Points, AngleMode);
                    var angleMaxPoints = InvestigationUtils.GetAnglePoints(data.MaxPoints, AngleMode);
                    for (int i = 0; i < anglePoints.Count; i++)
                    {
                        var values = new double[] { anglePoints[i], angleMaxPoints[i] };
                        var point = new SeriesPoint(i, values);
                        series.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.CapacitiveInductive.ToString())
                {
                    var normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(data.Points, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);
                     var normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);

                    for (int i = 0; i < normalizedPoints.Count; i++)
                    {
                        var values = new double[] { normalizedPoints[i].Y, normalizedMaxPoints[i].Y };
                        var point = new SeriesPoint(i, values);
                        series.Points.Add(point);
                    }
                }
                else
                {
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        // The lower edge comes from Points and the upper edge from MaxPoints at
                        // the same index, so MaxPoints must be at least as long as Points.
                        var values = new double[] { data.Points[i].Y, data.MaxPoints[i].Y };
                        var point = new SeriesPoint(i, values);
                        series.Points.Add(point);
                    }
                }
            }

            // Markers on both edges of the area are hidden.
            viewBase.Marker1Visibility = DefaultBoolean.False;
            viewBase.Marker2Visibility = DefaultBoolean.False;

            return series;
        }

        /// <summary>
        /// Works out the axis range for one parameter from the same converted values that the
        /// series builders plot, so the axis fits what is drawn. Returns null when Data is not
        /// SeriesData or the gallery is none of the three handled.
        /// </summary>
        protected virtual Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> result = null;
            if (parameterDataSource.Data is SeriesData data)
            {
                List<Point> pointsList = null,
                    maxPointsList = null;
                if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    // Angle points come back as plain numbers and are wrapped in Point so every
                    // branch feeds the same list type into CalculateMinMaxAxisValues.
                    pointsList = new List<Point>(InvestigationUtils.GetAnglePoints(data.Points, AngleMode)
                        .Select(p => new Point(p)));

                    maxPointsList = new List<Point>(InvestigationUtils.GetAnglePoints(data.MaxPoints, AngleMode)
                        .Select(p => new Point(p)));
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.CapacitiveInductive.ToString())
                {
                    pointsList = CommonChartUtils.NormalizeCapIndPoints(data.Points, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);
                    maxPointsList = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, PowerFactorDisplayMode,
                        parameterDataSource.IsAnalogIO);
                }
                else
                {
                    // Plain units use the raw lists directly, without copying them.
                    pointsList = data.Points;
                    maxPointsList = data.MaxPoints;
                }

                switch (data.Gallery)
                {
                    case GalleryType.Bars:
                        // A Minimum bar only spans from the value to 0, so only Points sets its
                        // range. Any other quantity takes the minimum from Points and the maximum
                        // from MaxPoints.
                        if (parameterDataSource.Quantity == QuantityType.Minimum)
                        {
                            result = CalculateMinMaxAxisValues(pointsList);
                        }
                        else
                        {
                            var minMax1 = CalculateMinMaxAxisValues(pointsList);
                            var minMax2 = CalculateMinMaxAxisValues(maxPointsList);
                            result = new Tuple<float, float>(minMax1.Item1, minMax2.Item2);
                        }

                        break;
                    case GalleryType.Line:
                        // Lines plot only Points, so MaxPoints is ignored.
                        result = CalculateMinMaxAxisValues(pointsList);
                        break;
                    case GalleryType.Area:
                        var minMaxA = CalculateMinMaxAxisValues(pointsList);
                        var minMaxA2 = CalculateMinMaxAxisValues(maxPointsList);
                        // For capacitive/inductive areas the true lowest and highest of both lists
                        // are taken, since either edge may hold the extreme once converted. Other
                        // areas take the minimum from Points and the maximum from MaxPoints.
                        if (parameterDataSource.GetUnitsCode() == UnitsEnum.CapacitiveInductive.ToString())
                        {
                            var minA = minMaxA.Item1 < minMaxA2.Item1 ? minMaxA.Item1 : minMaxA2.Item1;
                            var maxA = minMaxA.Item2 > minMaxA2.Item2 ? minMaxA.Item2 : minMaxA2.Item2;
                            result = new Tuple<float, float>(minA, maxA);
                        }
                        else
                            result = new Tuple<float, float>(minMaxA.Item1, minMaxA2.Item2);

                        break;
                }

                // Normalization is applied last, to the finished range, with the same nominal as
                // the series. For example a range of 0..460 with Nominal = 230 becomes 0..200.
                if (CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode,
                    _chartDataSource.ChartType, parameterDataSource.GetUnitsCode()))
                {
                    var min = (result.Item1 / data.Nominal) * 100;
                    var max = (result.Item2 / data.Nominal) * 100;
                    result = new Tuple<float, float>(min, max);
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the X axis min-max range.
        /// </summary> 
        protected virtual void UpdateAxisXMinMax(XRChart chart, double maxValue)
        {
            var diagram = chart.Diagram as XYDiagram;
            // The whole X range starts at 0 because the series arguments are point indices.
            diagram.AxisX.WholeRange.SetMinMaxValues(0, maxValue);
        }

        /// <summary>
        /// Normalized series get no units-specific axis: null is returned and AddSeries falls back
        /// to the diagram's primary Y axis.
        /// </summary>
        protected AxisYBase SetAxisY(XYDiagram diagram, MeasurementParameterDataSource parameterDataSource,
            Series series, bool isNeedNormalize = false)
        {
            AxisYBase secAxisY;
            if (isNeedNormalize)
            {
                secAxisY = null;
            }
            else
            {
                secAxisY = SetAxisYRegularMode(diagram, parameterDataSource, series);
            }

            return secAxisY;
        }

        /// <summary>
        /// Keeps one Y axis per units code in _unitsToYAxisMap. The first unit seen takes the
        /// primary AxisY, each later new unit gets a SecondaryAxisY on the near side, and the
        /// series is bound to that axis. Series with a unit already mapped reuse its axis.
        /// </summary>
        private AxisYBase SetAxisYRegularMode(XYDiagram diagram, MeasurementParameterDataSource parameterDataSource,
            Series series)
        {
            AxisYBase secAxisY;
            if (!_unitsToYAxisMap.TryGetValue(parameterDataSource.GetUnitsCode(), out secAxisY))
            {
                if (diagram.AxisY == null)
                {
                    diagram.AxisY.Label.TextPattern = "{V}" + parameterDataSource.Units;
                }

                // The primary axis is taken for this unit only while no other unit holds it. Its
                // label pattern puts the unit text after the DevExpress value placeholder {V}.
                if (!_unitsToYAxisMap.ContainsValue(diagram.AxisY))
                {
                    secAxisY = diagram.AxisY;
                    secAxisY.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    secAxisY.Visibility = DefaultBoolean.True;
                }
                else
                {
                    // New secondary axes are added to the diagram and set on the series view.
                    // Without this the series would be drawn against the primary axis scale.
                    var newAxisY = new SecondaryAxisY();
                    newAxisY.Alignment = AxisAlignment.Near;
                    newAxisY.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    diagram.SecondaryAxesY.Add(newAxisY);
                    ((XYDiagramSeriesViewBase)series.View).AxisY = newAxisY;
                    secAxisY = newAxisY;
                }

                // The chosen axis is recorded so later series with the same units code share it,
                // and so CalculateAxisYCustomLabels makes labels for it.
                _unitsToYAxisMap[parameterDataSource.GetUnitsCode()] = secAxisY;
            }
            else
            {
                // A unit mapped to the primary axis needs no binding, since series views use the
                // primary Y axis by default. Only secondary axes are set on the view.
                if (secAxisY is SecondaryAxisY)
                {
                    SecondaryAxisY sectY = secAxisY as SecondaryAxisY;
                    diagram.SecondaryAxesY.Add(sectY);
                    ((XYDiagramSeriesViewBase)series.View).AxisY = sectY;
                }
            }

            return secAxisY;
        }

        protected virtual void TestAndSetAxesMargin(XRChart chart)
        {
            var diagram = chart.Diagram as XYDiagram;
            // A 0.1 side margin on both the whole and the visual X range leaves room beyond index
            // 0 and beyond maxValue, so the first and last points are not drawn on the axis edge.
            diagram.AxisX.WholeRange.SideMarginsValue = 0.1;
            diagram.AxisX.VisualRange.SideMarginsValue = 0.1;
        }

        /// <summary>
        /// Only applies to WAVE-group parameters when timeSpan is at most 12 seconds. There Border1
        /// is made transparent. When timeSpan is also at least 1.5 seconds, Border2 is hidden too,
        /// unless at least half the points have min equal to max.
        /// </summary>
        protected void AddWaveformParameterSpecialSettings(MeasurementParameterDataSource parameterDataSource, RangeAreaSeriesView seriesView)
        {
            var timeSpan = UtcStartTime - UtcEndTime;

            if (parameterDataSource.Parameter.GroupCode == Group.WAVE.ToString() && timeSpan <= PQZTimeSpan.FromSeconds(12))
            {
                seriesView.Border1.Color = Color.Transparent;

                if (timeSpan >= PQZTimeSpan.FromSeconds(1.5))
                {
                    var doubledPointsCounter = 0;
                    if (parameterDataSource.Data is SeriesData data)
                    {
                        for (int i = 0; i < data.Points.Count; i++)
                        {
                            // NaN never equals NaN, so points missing on both edges need the
                            // separate IsNaN test to be counted.
                            if ((float.IsNaN(data.Points[i].Y) && float.IsNaN(data.MaxPoints[i].Y)) || data.Points[i].Y == data.MaxPoints[i].Y)
                            {
                                doubledPointsCounter++;
                            }
                        }

                        // Integer division sets the threshold. With 100 points, 40 such points
                        // hide Border2 and 60 keep it; with 7 points the threshold is 3.
                        if (doubledPointsCounter < data.Points.Count / 2)
                        {
                            seriesView.Border2.Color = Color.Transparent;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// An explicit DisplayName always wins. Otherwise the chart type description is used,
        /// followed by a detailed name when there is exactly one component with exactly one
        /// parameter, or a grouped summary in every other case.
        /// </summary>
        protected override string CreateDisplayName()
        {
            var name = _chartDataSource.DisplayName;
            if (!String.IsNullOrEmpty(name)) return name;

            name = EnumHelper.Description(_chartDataSource.ChartType);

            var compIDs = _chartDataSource.GetAllComponentsIDs();
            // With no components the caption is just the chart type description.
            if (compIDs == null || compIDs.Count() == 0)
            {
                return name;
            }

            // Only the first component's container is looked up. It decides the single-parameter
            // case together with the component count.
            ParameterChartDataSource.TryGetParameterContainer(compIDs.ElementAt(0), out var paramContainer);
            if (compIDs.Count() == 1 && paramContainer.Count() == 1)//Only one parameter with one component
            {
                name = name + ": " + CreateDisplayNameForSingleParameter(paramContainer);
            }
            else
            {
                name = name + ": " + CreateDisplayNameForMultiParameters(compIDs);
            }
            return name;
        }

        /// <summary>
        /// Same naming rules as CreateDisplayName but for any data source passed in. It returns the
        /// chart type description when that source is not a parameters source, and also handles a
        /// missing container. The multi-parameter text is still built through this chart's own
        /// ParameterChartDataSource.
        /// </summary>
        protected string CreateParameterChartName(ChartDataSourceBase chartDataSource)
        {

            var name = chartDataSource.DisplayName;
            if (!String.IsNullOrEmpty(name)) return name;

            name = EnumHelper.Description(chartDataSource.ChartType);

            var compIDs = chartDataSource.GetAllComponentsIDs();
            if (compIDs == null || compIDs.Count() == 0)
            {
                return name;
            }

            if (!(chartDataSource is MeasurementParametersChartDataSource paramDataSource)) return name;

            paramDataSource.TryGetParameterContainer(compIDs.ElementAt(0), out var paramContainer);
            if (compIDs.Count() == 1 && paramContainer != null && paramContainer.Count() == 1)//Only one parameter with one component
            {
                name = name + ": " + CreateDisplayNameForSingleParameter(paramContainer);
            }
            else
            {
                name = name + ": " + CreateDisplayNameForMultiParameters(compIDs);
            }
            return name;
        }

        /// <summary>
        /// Uses only the first non-empty category, checked in this order: channel, network feeder,
        /// custom. Within it only the first entry is used. If all three are empty the result is
        /// empty.
        /// </summary>
        private string CreateDisplayNameForSingleParameter(ComponentParametersContainer paramContainer)
        {
            string result = String.Empty;
            if (paramContainer.ChannelsParams.Count > 0)
            {
                var parameter = paramContainer.ChannelsParams.First();
                ChannelMeasurementParameter channelParameter = parameter.Key;
                MeasurementParameterDataSource parameterDataSource = parameter.Value;

                // The text is built in a fixed order: group description, channel name, voltage or
                // current word, harmonic, calculation base in brackets, quantity, then ": " and
                // the component name.
                result += EnumHelper.Description(channelParameter.Group);

                result = result + " " + parameterDataSource.GetChannelNameOrSetDefault();

                if (parameterDataSource.ChannelType.HasValue)
                {
                    if (parameterDataSource.ChannelType.Value == FENROBEX.Data.Configurations.Enums.ChannelTypeEnum.Voltage)
                    {
                        result = result + " " + VOLTAGE;
                    }
                    else if (parameterDataSource.ChannelType.Value ==
                             FENROBEX.Data.Configurations.Enums.ChannelTypeEnum.Current)
                    {
                        result = result + " " + CURRENT;
                    }
                }

                // A single harmonic number wins. A range is written as min-max only when both
                // bounds exist; with just a minimum, no harmonic text is added.
                if (channelParameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + channelParameter.HarmonicNum.Value;
                }
                else if (channelParameter.MinimumHarmonicNum.HasValue)
                {
                    if (channelParameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 channelParameter.MinimumHarmonicNum.Value +
                                 "-" + channelParameter.MaximumHarmonicNum.Value;
                    }
                }

                result += " (" + EnumHelper.Description(channelParameter.CalcultionBase) + ")";

                result = result + " " + EnumHelper.Description(parameterDataSource.Quantity);
                result = result + ": " + GetComponentName(paramContainer.ComponentID);
            }
            else if (paramContainer.NetworkFeedersParams.Count > 0)
            {
                var parameter = paramContainer.NetworkFeedersParams.First();
                NetworkFeederMeasurementParameter networkFeederParameter = parameter.Key;
                MeasurementParameterDataSource parameterDataSource = parameter.Value;

                result += EnumHelper.Description(networkFeederParameter.Group);

                // The phase is written unless it is None. Whether the voltage or current word
                // follows comes from the PhaseTypeEnum attribute on the phase, not from a channel
                // type.
                if (networkFeederParameter.Phase != FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.None)
                {
                    result = result + " " + EnumHelper.Description(networkFeederParameter.Phase);
                }

                var phaseType = AttributeHelper.GetType<PhaseTypeEnum>(networkFeederParameter.Phase);

                if (phaseType == PhaseTypeEnum.Voltage)
                {
                    result = result + " " + VOLTAGE;
                }
                else if (phaseType == PhaseTypeEnum.Current)
                {
                    result = result + " " + CURRENT;
                }

                if (networkFeederParameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + networkFeederParameter.HarmonicNum.Value;
                }
                else if (networkFeederParameter.MinimumHarmonicNum.HasValue)
                {
                    if (networkFeederParameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 networkFeederParameter.MinimumHarmonicNum.Value +
                                 "-" + networkFeederParameter.MaximumHarmonicNum.Value;
                    }
                }

                result += " (" + EnumHelper.Description(networkFeederParameter.CalcultionBase) + ")";
                result = result + " " + EnumHelper.Description(parameterDataSource.Quantity);
                // Feeder and custom names put the component after ", ", where channel names use ":
                // ".
                result = result + ", " + GetComponentName(paramContainer.ComponentID);


                var isNeedToDisplayFeeder = false;
                // The feeder name is added only when the component's electrical map is found and
                // lists more than one feeder. With a single feeder it would add nothing useful.
                _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent
                    .TryGetValue(parameterDataSource.ComponentID, out var systemElectricalMap);
                if (systemElectricalMap != null && systemElectricalMap.FeedersCount > 1)
                {
                    isNeedToDisplayFeeder = true;
                }

                if (isNeedToDisplayFeeder)
                {
                    result = result + " - " + parameterDataSource.GetFeederNameOrSetDefault();
                }
            }
            else if (paramContainer.CustomParams.Count > 0)
            {
                var parameter = paramContainer.CustomParams.First();
                CustomMeasurementParameter customParameter = parameter.Key;
                MeasurementParameterDataSource parameterDataSource = parameter.Value;

                string groupCode = customParameter.GetGroupName();
                // Group codes that parse as a Group value use its description. Any other code is
                // passed to the translator as a key.
                if (Enum.TryParse(groupCode, out Group parsedGroup))
                {
                    result += EnumHelper.Description(parsedGroup);
                }
                else
                {
                    result += TranslationManager.Instance.Translate(groupCode);
                }

                if (customParameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + customParameter.HarmonicNum.Value;
                }
                else if (customParameter.MinimumHarmonicNum.HasValue)
                {
                    if (customParameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 customParameter.MinimumHarmonicNum.Value +
                                 "-" + customParameter.MaximumHarmonicNum.Value;
                    }
                }

                result += " (" + EnumHelper.Description(customParameter.CalcultionBase) + ")";
                result = result + " " + EnumHelper.Description(parameterDataSource.Quantity);
                result = result + ", " + GetComponentName(paramContainer.ComponentID);
            }

            return result;
        }

        private string CreateDisplayNameForMultiParameters(IEnumerable<Guid> compIDs)
        {
            string result = String.Empty;
            // Components without a container are skipped. With two or more IDs a ';' follows every
            // entry, the last one included, and entries run together with no space between them.
            foreach (var id in compIDs)
            {
                if (ParameterChartDataSource.TryGetParameterContainer(id, out var paramContainer))
                {
                    var parameters = paramContainer.GetParameterDataSourceList();

                    result += CreateParametersDisplayName(parameters);

                    result = result + ", " + GetComponentName(paramContainer.ComponentID);

                    if (compIDs.Count() > 1)
                    {
                        result += ";";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one segment per distinct group name: the group caption, then "Voltage", "Current"
        /// or "Voltage, Current" when any parameter in that group is of that kind.
        /// </summary>
        private string CreateParametersDisplayName(IEnumerable<MeasurementParameterDataSource> parameters)
        {
            string result = String.Empty;
            var distinctGroups = parameters.GroupBy(x => x.Parameter.GetGroupName());
            foreach (var group in distinctGroups)
            {
                string code = group.Key;

                if (Enum.TryParse(code, out Group parsedGroup))
                {
                    result = result + " " + EnumHelper.Description(parsedGroup);
                }
                else
                {
                    result = result + " " + TranslationManager.Instance.Translate(code);
                }

                var isVoltage = false;
                var isCurrent = false;
                foreach (var param in group)
                {
                    // The flags are passed by ref and only ever set to true, so they collect
                    // across the whole group.
                    GetParameterVoltageOrCurrent(ref isVoltage, ref isCurrent, param);
                }

                if (isVoltage)
                {
                    result = result + " " + VOLTAGE;

                    if (isCurrent)
                    {
                        result += ",";
                    }
                }

                if (isCurrent)
                {
                    result = result + " " + CURRENT;
                }

                result += " ";
            }

            // Each segment starts and ends with a space, so trimming removes only the outer
            // padding.
            result = result.TrimStart();
            result = result.TrimEnd();

            return result;
        }

        /// <summary>
        /// Channel parameters are classified by ChannelType and network feeder parameters by the
        /// phase type attribute. Custom parameters, and channels without a channel type, leave both
        /// flags unchanged.
        /// </summary>
        private void GetParameterVoltageOrCurrent(ref bool isVoltage, ref bool isCurrent, MeasurementParameterDataSource parameterDataSource)
        {
            if (parameterDataSource.Parameter is ChannelMeasurementParameter)
            {
                if (parameterDataSource.ChannelType.HasValue)
                {
                    if (parameterDataSource.ChannelType.Value == FENROBEX.Data.Configurations.Enums.ChannelTypeEnum.Voltage)
                    {
                        isVoltage = true;
                        return;
                    }

                    if (parameterDataSource.ChannelType.Value == FENROBEX.Data.Configurations.Enums.ChannelTypeEnum.Current)
                    {
                        isCurrent = true;
                        return;
                    }
                }
            }
            else if (parameterDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                PhaseTypeEnum phaseType = AttributeHelper
                    .GetType<PhaseTypeEnum>((parameterDataSource.Parameter as NetworkFeederMeasurementParameter).Phase);

                if (phaseType == PhaseTypeEnum.Voltage)
                {
                    isVoltage = true;
                    return;
                }

                if (phaseType == PhaseTypeEnum.Current)
                {
                    isCurrent = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Non-XY diagrams are rejected with an exception, because custom axis labels exist only on
        /// XYDiagram axes.
        /// </summary>
        protected virtual void CalculateAxisXCustomLabels(XRChart chart, double maxValue = 0)
        {
            if (!(chart.Diagram is XYDiagram))
            {
                throw new Exception("Diagram is not of XYDiagram type");
            }

            var diagram = chart.Diagram as XYDiagram;
            // Old labels are cleared first so that building again does not stack a second set of
            // labels.
            diagram.AxisX.CustomLabels.Clear();

            var labelList = CalculateAxisLabels(0.0, maxValue);
            diagram.AxisX.CustomLabels.AddRange(labelList.ToArray());
        }

        protected virtual void CalculateAxisYCustomLabels()
        {
            //The ParametersChart needs to create labels for every unit.
            foreach (var unit in _unitsToYAxisMap.Keys)
            {
                // Each units code registered by SetAxisYRegularMode gets its own labels.
                // Normalized series, which add no entry to the map, get none from this loop.
                CalculateAxisYCustomLabels(unit, false);
            }
        }

        protected override double GetAxisXRangeMaxValue()
        {
            double maxValue = 0;
            // With no points a fixed range of 300 is returned, so the axis still has a width.
            if (_chartNumberOfPoints == 0)
                return 300;

            if (_chartNumberOfPoints == 1)
            {
                // One point would give a zero-width range of 0..0, so 1 is used. Otherwise the
                // last index is used: 50 points give 49.
                maxValue = 1;
            }
            else
            {
                maxValue = _chartNumberOfPoints - 1;
            }

            return maxValue;
        }

        /// <summary>
        /// Stores the longest Points list among all parameters as the chart's point count.
        /// Parameters whose Data is not SeriesData are ignored, and with none the count is 0.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            int max = 0;
            foreach (var param in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                if (param.Data is SeriesData data && data.Points.Count > max)
                {
                    max = data.Points.Count;
                }
            }

            this._chartNumberOfPoints = max;
        }
    }
}
