/*
 * Builds a DevExpress report chart of energy parameters in one of four layouts (stacked bars,
 * side-by-side bars, trend line or pie), chosen by the data source's EnergyChartLayout. AddSeries
 * turns each parameter's points into a series whose arguments are the point indices. It records
 * each parameter's Y range in _seriesMinMaxTupleMapping and, outside the pie layout, binds the
 * series to a Y axis with that range. In the pie layout, parameters sharing a group name become
 * slices of one pie whose labels show the formatted value and a percentage. For stacked bars,
 * BuildChart then widens each unit's Y axis to the largest summed stack, and the axis overrides
 * skip the pie layout or set margins by layout.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    public class EnergyChart : ParametersChart
    {
        private const int MAX_POINTS_COUNT_TO_DISABLED_CURVE = 50;
        private const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS = 20;
        /// <summary>
        /// Scales both ends of the stacked-bar Y range, so a stack total of 30 gives an axis
        /// maximum of 30.3 and the top segment does not touch the frame.
        /// </summary>
        protected const float AXIS_Y_MAX_MARGIN_FACTOR = 1.01f;

        protected double _currentMinX;
        protected double _currentMaxX;

        /// <summary>
        /// One pie series per parameter group name, so every parameter of the same group lands as a
        /// slice of the same pie rather than in its own series.
        /// </summary>
        protected Dictionary<string, Series> _groupToPieSeriesMap;

        public EnergyParametersChartDataSource EnergyChartDataSource
        {
            get { return _chartDataSource as EnergyParametersChartDataSource; }
        }

        public EnergyChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations) :
            base(chartData, taskConfigurations)
        {
            _groupToPieSeriesMap = new Dictionary<string, Series>();
        }

        /// <summary>
        /// Returns null when the base produces no chart. The stacked-bar rescale runs after the
        /// base build, so its axis ranges replace the per-series ranges set earlier in AddSeries.
        /// </summary>
        protected override XRChart BuildChart()
        {
            try
            {
                XRChart chart = base.BuildChart();
                if (chart == null)
                {
                    return null;
                }

                RecalculateStackedBarAxisYMinMax();

                return chart;
            }
            catch (Exception ex)
            {
                // The failure is rethrown as a new exception whose message embeds the full text of
                // the original, including its stack trace, rather than chaining it as an inner
                // exception.
                throw new Exception("Faild to build Energy chart: \n" + ex.ToString());
            }
        }

        protected override void AddSeries(XRChart chart)
        {
            // Per parameter: build a series for the active layout, record its Y range, then
            // register and configure the series. The switch has no default, so an unlisted layout
            // leaves parameterSeries null, and only the range is recorded.
            foreach (MeasurementParameterDataSource parameterDataSource in
                (_chartDataSource as MeasurementParametersChartDataSource).GetAllParameterSeriesDataSourceList())
            {
                Series parameterSeries = null;
                switch (EnergyChartDataSource.EnergyChartLayout)
                {
                    case EnergyChartLayoutType.StackedBars:
                        parameterSeries = CreateStackedBarSeries(parameterDataSource);
                        break;

                    case EnergyChartLayoutType.SideBySideBars:
                        parameterSeries = CreateSideBySideBarSeries(parameterDataSource);
                        break;

                    case EnergyChartLayoutType.Trend:
                        parameterSeries = CreateTrendSeries(parameterDataSource);
                        break;

                    case EnergyChartLayoutType.Pie:
                        parameterSeries = AddPieSeriesParameter(chart, parameterDataSource);
                        break;
                }

                // The range is stored even when no series was created, because the stacked-bar
                // rescale later reads every entry in this map.
                SeriesData data = parameterDataSource.Data as SeriesData;
                var axisMinMax = CalculateMinMaxAxisValues(data.Points);
                _seriesMinMaxTupleMapping[parameterDataSource] = axisMinMax;

                // In the pie layout the same group series comes back for each parameter in that
                // group, so its Tag and Name end up set by the last parameter of the group.
                if (parameterSeries != null)
                {
                    _seriesMapping.Add(parameterDataSource, parameterSeries);
                    parameterSeries.Tag = parameterDataSource;
                    parameterSeries.Name = CommonChartUtils.CreateParameterLegendName(
                        _chartDataSource, parameterDataSource, true, true, false, false);
                    parameterSeries.CrosshairLabelPattern = string.Empty;
                    // Pie series were already added to the chart by AddPieSeriesParameter and have
                    // no XY axes, so only XY series are added here and bound to an axis.
                    if (!(parameterSeries.View is PieSeriesView))
                    {
                        chart.Series.Add(parameterSeries);
                        parameterSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                        parameterSeries.ArgumentScaleType = ScaleType.Numerical;

                        Axis axisY = SetAxisY(chart.Diagram as XYDiagram,
                            parameterDataSource, parameterSeries, false);
                        SetAxisMinMax(axisY, axisMinMax.Item1, axisMinMax.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Arguments are point indices, not the points' X values, so all series in the chart line
        /// up by position.
        /// </summary>
        protected Series CreateTrendSeries(MeasurementParameterDataSource parameterDataSource)
        {
            Series lineSeries = new Series(string.Empty, ViewType.Line);
            SeriesData data = parameterDataSource.Data as SeriesData;

            for (int i = 0; i < data.Points.Count; i++)
            {
                SeriesPoint point = new SeriesPoint(i, new double[] { data.Points[i].Y });
                lineSeries.Points.Add(point);
            }

            (lineSeries.View as LineSeriesView).MarkerVisibility = data.Points.Where(p => !float.IsNaN(p.Y)).Count() == 1
                                                ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;

            return lineSeries;
        }

        /// <summary>
        /// NaN values are kept as NaN points at their index, so gaps stay empty while later bars
        /// keep their positions.
        /// </summary>
        protected Series CreateStackedBarSeries(MeasurementParameterDataSource parameterDataSource)
        {
            Series barSeries = new Series(string.Empty, ViewType.SideBySideStackedBar);
            SeriesData data = parameterDataSource.Data as SeriesData;

            for (int i = 0; i < data.Points.Count; i++)
            {
                SeriesPoint point;
                if (float.IsNaN(data.Points[i].Y))
                {
                    point = new SeriesPoint(i, new[] { double.NaN });
                }
                else
                {
                    point = new SeriesPoint(i, new double[] { data.Points[i].Y });
                }

                barSeries.Points.Add(point);
            }

            return barSeries;
        }

        /// <summary>
        /// A range bar drawn from Y down to 0 gives each parameter its own bar next to the others
        /// at the same argument. For example, Y = 7 becomes the range (7, 0), and NaN becomes an
        /// empty (NaN, NaN) point.
        /// </summary>
        protected Series CreateSideBySideBarSeries(MeasurementParameterDataSource parameterDataSource)
        {
            Series sideBySideSeries = new Series(string.Empty, ViewType.SideBySideRangeBar);
            SeriesData data = parameterDataSource.Data as SeriesData;

            for (int i = 0; i < data.Points.Count; i++)
            {
                SeriesPoint point;
                if (float.IsNaN(data.Points[i].Y))
                {
                    point = new SeriesPoint(i, new[] { double.NaN, double.NaN });
                }
                else
                {
                    point = new SeriesPoint(i, new[] { data.Points[i].Y, 0.0 });
                }

                sideBySideSeries.Points.Add(point);
            }

            return sideBySideSeries;
        }

        /// <summary>
        /// Finds or creates the pie for the parameter's group and adds one slice valued by the
        /// first data point only. Parameters with null or empty data add no slice but still get the
        /// group's pie returned.
        /// </summary>
        private Series AddPieSeriesParameter(XRChart chart, MeasurementParameterDataSource parameterDataSource)
        {
            Series pieSeries = null;
            if (!_groupToPieSeriesMap.TryGetValue(parameterDataSource.Parameter.GetGroupName(), out pieSeries))
            {
                pieSeries = CreatePieSeries(
                    parameterDataSource.Parameter.GetGroupName(), parameterDataSource.Units);

                chart.Series.Add(pieSeries);
                _groupToPieSeriesMap.Add(parameterDataSource.Parameter.GetGroupName(), pieSeries);
            }

            SeriesData data = parameterDataSource.Data as SeriesData;
            if (data != null && data.Points.Count() > 0)
            {
                string pointName = CommonChartUtils.CreateParameterLegendName(EnergyChartDataSource,
                    parameterDataSource, true, true, false, false);
                SeriesPoint point = new SeriesPoint(pointName, new double[] { data.Points[0].Y });
                if (parameterDataSource.Color.HasValue)
                {
                    Color color = parameterDataSource.Color.Value;
                    // The parameter colour is a WPF colour, so it is copied channel by channel
                    // into the System.Drawing colour the chart point uses.
                    point.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                pieSeries.Points.Add(point);
                // Removing the handler before adding it keeps exactly one subscription no matter
                // how many slices are added.
                chart.CustomDrawSeriesPoint -= OnPieSeriesPointCustomDraw;
                chart.CustomDrawSeriesPoint += OnPieSeriesPointCustomDraw;

                string seriesPointValueString = NumericFormatUtils.Format(
                point.Values.First(),
                parameterDataSource.Units,
                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces,
                null,
                true);

                // The Tag carries the formatted value with units so the custom-draw handler can
                // put it in front of the percentage. With the " ({VP:P2})" pattern, a slice worth
                // a quarter of its pie shows the value text followed by " (25.00%)".
                point.Tag = seriesPointValueString;
                pieSeries.Label.TextPattern = " ({VP:P2})";
            }

            return pieSeries;
        }

        private void OnPieSeriesPointCustomDraw(object sender, CustomDrawSeriesPointEventArgs e)
        {
            // Only points tagged with a value string in pie views are changed. Other points keep
            // the label text the chart produced.
            string valueString = e.SeriesPoint.Tag as string;
            if (valueString != null && e.Series.View is PieSeriesView)
            {
                e.LabelText = valueString + e.LabelText;
            }
        }

        private Series CreatePieSeries(string seriesName, string units)
        {
            Series pieSeries = new Series(seriesName, ViewType.Pie);
            // The legend shows each slice's argument, which is the parameter legend name given to
            // the point.
            pieSeries.LegendTextPattern = "{A}";
            pieSeries.Label.LineVisibility = DevExpress.Utils.DefaultBoolean.True;
            pieSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;

            return pieSeries;
        }

        protected override void CalculateAxisXCustomLabels(XRChart chart, double maxValue)
        {
            // A pie chart has no X axis to label.
            if (EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            // The point count is passed in place of maxValue, so the labels span the index range 0
            // to _chartNumberOfPoints set by UpdateNumberOfPointsInChart.
            base.CalculateAxisXCustomLabels(chart, _chartNumberOfPoints);
        }

        protected override void UpdateAxisXMinMax(XRChart chart, double maxValue)
        {
            if (EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            base.UpdateAxisXMinMax(chart, maxValue);
        }

        private void SetAxisXMargin(XYDiagram diagram)
        {
            switch (EnergyChartDataSource.EnergyChartLayout)
            {
                default:
                    return;
                case EnergyChartLayoutType.StackedBars:
                case EnergyChartLayoutType.SideBySideBars:
                    // Bars sit at whole-number arguments from 0 to n-1, and a side margin of 0.4
                    // keeps the first and last bars from being cut off at the axis ends.
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.4;
                    diagram.AxisX.VisualRange.SideMarginsValue = 0.4;
                    break;
                case EnergyChartLayoutType.Trend:
                    // With no margin the trend line starts and ends exactly at the axis edges.
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.0;
                    diagram.AxisX.VisualRange.SideMarginsValue = 0.0;
                    break;
                case EnergyChartLayoutType.Pie:
                    break;
            }
        }

        private void SetAxisYMargin(XYDiagram diagram)
        {
            if (EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.Pie)
            {
                return;
            }

            // Trend lines keep automatic Y margins. Bar layouts get none, so the ranges set from
            // the data (bars start at 0) are used as given.
            bool isTrend = EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.Trend;
            diagram.AxisY.WholeRange.AutoSideMargins = isTrend;
            if (!isTrend)
            {
                diagram.AxisY.WholeRange.SideMarginsValue = 0.0;
            }

            // The same rule is applied to every secondary Y axis, since parameters with different
            // units are plotted on separate axes.
            foreach (SecondaryAxisY secondaryYAxis in diagram.SecondaryAxesY)
            {
                secondaryYAxis.WholeRange.AutoSideMargins = isTrend;
                if (!isTrend)
                {
                    secondaryYAxis.WholeRange.SideMarginsValue = 0.0;
                }
            }
        }

        protected override void TestAndSetAxesMargin(XRChart chart)
        {
            // Only XY diagrams have axes to adjust, so a pie diagram is left unchanged.
            if (chart.Diagram is XYDiagram)
            {
                SetAxisXMargin(chart.Diagram as XYDiagram);
                SetAxisYMargin(chart.Diagram as XYDiagram);
            }
        }

        /// <summary>
        /// Returns (min, max) of the non-NaN Y values, or (NaN, NaN) when the input is null, empty
        /// or all NaN. Bar layouts pin the minimum at 0, so Y values {-3, 5, NaN} give (0, 5) for
        /// bars and (-3, 5) for a trend.
        /// </summary>
        protected override Tuple<float, float> CalculateMinMaxAxisValues(
           IEnumerable<Point> points)
        {
            Tuple<float, float> minMax = new Tuple<float, float>(
                float.NaN, float.NaN);

            if (points == null || points.Count() == 0)
            {
                return minMax;
            }

            var filterdPoints = points.Where(p => !float.IsNaN(p.Y));

            if (filterdPoints == null || filterdPoints.Count() == 0)
            {
                return minMax;
            }

            float min = filterdPoints.Min(p => p.Y);
            if(
                EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.StackedBars ||
                EnergyChartDataSource.EnergyChartLayout == EnergyChartLayoutType.SideBySideBars
                )
            {
                min = 0;
            }
            else
            {
                min = filterdPoints.Min(p => p.Y);
            }
            float max = filterdPoints.Max(p => p.Y);

            minMax = new Tuple<float, float>(min, max);

            return minMax;
        }

        /// <summary>
        /// For stacked bars only, each group's stack height is the sum of the maxima (and minima)
        /// of its visible series that have data. Groups are then merged per unit by taking the
        /// largest maximum and smallest minimum. Example: one group's series maxima 10 and 20 sum
        /// to 30, and another group with the same unit sums to 25. That unit's axis becomes 0 to
        /// 30.3.
        /// </summary>
        private void RecalculateStackedBarAxisYMinMax()
        {
            if (EnergyChartDataSource.EnergyChartLayout != EnergyChartLayoutType.StackedBars)
            {
                return;
            }

            Dictionary<string, float> unitsToMaxMap = new Dictionary<string, float>();
            Dictionary<string, float> unitsToMinMap = new Dictionary<string, float>();
            var groups = _seriesMinMaxTupleMapping.GroupBy(p => p.Key.Parameter.GetGroupName());

            foreach (var group in groups)
            {
                // A group's unit is taken from its first parameter, so all parameters in a group
                // are assumed to share that unit.
                string units = group.First().Key.GetUnitsCode();
                float groupMaxValue = 0.0f;
                float groupMinValue = 0.0f;
                foreach (KeyValuePair<MeasurementParameterDataSource, Tuple<float, float>> item in group)
                {
                    // Hidden series, and series whose range is NaN because they have no values,
                    // add nothing. A group with none left contributes 0 to both sums.
                    if (((SingleSourceDataSourceBase)item.Key).IsVisible && !float.IsNaN(item.Value.Item1))
                    {
                        groupMaxValue += item.Value.Item2;
                        groupMinValue += item.Value.Item1;
                    }
                }

                if (unitsToMaxMap.ContainsKey(units))
                {
                    if (unitsToMaxMap[units] < groupMaxValue)
                    {
                        unitsToMaxMap[units] = groupMaxValue;
                    }
                    if (unitsToMinMap[units] > groupMinValue)
                    {
                        unitsToMinMap[units] = groupMinValue;
                    }
                }
                else
                {
                    unitsToMaxMap[units] = groupMaxValue;
                    unitsToMinMap[units] = groupMinValue;
                }
            }

            foreach (string units in unitsToMaxMap.Keys)
            {
                // Units with no registered Y axis are skipped.
                if (_unitsToYAxisMap.ContainsKey(units))
                {
                    _unitsToYAxisMap[units].WholeRange.SetMinMaxValues(unitsToMinMap[units] * AXIS_Y_MAX_MARGIN_FACTOR, unitsToMaxMap[units] * AXIS_Y_MAX_MARGIN_FACTOR);
                    _unitsToYAxisMap[units].VisualRange.SetMinMaxValues(unitsToMinMap[units] * AXIS_Y_MAX_MARGIN_FACTOR, unitsToMaxMap[units] * AXIS_Y_MAX_MARGIN_FACTOR);
                }
            }
        }

        /// <summary>
        /// Sets _chartNumberOfPoints to the smallest non-empty point count among the parameters.
        /// For example, counts 12, 0 and 8 give 8. No parameters, all-empty data or no SeriesData
        /// gives 0.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            if (EnergyChartDataSource == null || EnergyChartDataSource.GetAllParameterSeriesDataSourceList().Count() == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }

            // Int32.MaxValue acts as a "none found yet" mark, so any real count replaces it and an
            // unchanged value means no usable series was seen.
            int numberOfPoints = Int32.MaxValue;
            foreach (MeasurementParameterDataSource sourceItem in
                EnergyChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                SeriesData data = sourceItem.Data as SeriesData;
                if (data != null)
                {
                    if (data.Points.Count > 0 && data.Points.Count < numberOfPoints)
                    {
                        numberOfPoints = data.Points.Count;
                    }
                }
            }

            _chartNumberOfPoints = numberOfPoints != Int32.MaxValue ? numberOfPoints : 0;
        }
    }
}
