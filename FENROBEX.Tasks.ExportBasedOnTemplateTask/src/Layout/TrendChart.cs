/*
 * Builds DevExpress trend series for measurement parameters and places each sample at its index on
 * a numeric X axis rather than at a time. The line and area overrides route to builders that pick
 * one Y transformation per parameter: percent of nominal, angle conversion, capacitive/inductive
 * power-factor normalization, or raw values. Helpers may insert duplicate points so short series
 * draw as steps. Most branches also append a closing point at X equal to the sample count.
 * BuildChart lets the base class assemble the chart, then adds dotted daylight-saving transition
 * lines to the X axis.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    public class TrendChart : ParametersChart
    {
        /// <summary>
        /// Duplicate points are inserted only while a series has fewer than this many samples. At
        /// 50 or more, samples are joined directly.
        /// </summary>
        private const int MAX_POINTS_COUNT_TO_DISABLED_CURVE = 50;
        /// <summary>
        /// A series with 1 to 19 non-NaN samples has its markers hidden. With zero valid samples,
        /// or 20 or more, the marker setting made when the series was built stays.
        /// </summary>
        private const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS = 20;
        public TrendChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations)
            : base(chartData, taskConfigurations)
        {

        }

        /// <summary>
        /// Both overrides hand off to the private builders below, passing the caller's
        /// normalization flag straight through.
        /// </summary>
        protected override Series CreateLineSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            return CreateLineSeriesResolutionAuto(parameterDataSource, isNeedNormalize);
        }

        protected override Series CreateAreaSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            return CreateAreaSeriesResolutionAuto(parameterDataSource, isNeedNormalize);
        }

        /// <summary>
        /// Any failure, including one thrown by the base build, is wrapped in a new Exception whose
        /// message carries the original's ToString text. The original is not attached as
        /// InnerException.
        /// </summary>
        protected override XRChart BuildChart()
        {
            try
            {
                XRChart chart = base.BuildChart();
                // A null chart from the base is returned as null, with no daylight-saving lines
                // added.
                if (this == null || chart == null)
                {
                    return null;
                }
                // The constant lines go on AxisX, which exists only on an XYDiagram, so any other
                // diagram type is treated as an error.
                XYDiagram xyDiagram = (chart.Diagram as XYDiagram);
                if (xyDiagram == null)
                {
                    throw new Exception("Type of diagram is not XYDiagram");
                }

                AddDayLightSavingLines(xyDiagram);

                return chart;
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to build Trend chart: " + "\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds one line series in which sample i becomes a point at X = i, optionally followed
        /// by a duplicate from LineSeriesDuplicatePoint. The Y value depends on the first branch
        /// below that matches, and normalization takes precedence over the unit checks.
        /// </summary>
        private Series CreateLineSeriesResolutionAuto(MeasurementParameterDataSource parameterDataSource,
            bool isNeedNormalize)
        {

            // A numerical argument scale makes each point's X the sample index rather than a date.
            Series series2D = new Series(InvestigationUtils.CreateParameterLegendName(this._chartDataSource, parameterDataSource, true, true, true, true, CalculationBaseMode.WaveformOrLastPeriodRMS), ViewType.Line)
            {
                ArgumentScaleType = ScaleType.Numerical
            };
            LineSeriesView view = (series2D.View as LineSeriesView);
            // Markers start visible and may be hidden at the end, once the valid sample count is
            // known.
            view.MarkerVisibility = DevExpress.Utils.DefaultBoolean.True;
            view.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Solid;

            // The parameter colour is a WPF Media colour, and its ARGB channels are copied into
            // the System.Drawing colour DevExpress uses. With no colour, the series keeps its
            // default.
            if (parameterDataSource.Color != null)
            {
                Color parameterColor = parameterDataSource.Color.Value;
                if (view != null)
                {
                    view.Color = System.Drawing.Color.FromArgb(parameterColor.A, parameterColor.R, parameterColor.G, parameterColor.B);
                }
            }

            // If Data is not SeriesData, the series is returned with its name and styling but no
            // points.
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                int i;
                // Values become percent of nominal: for example, Y = 11.5 with Nominal = 230 gives
                // 5. Unlike the other line branches, this one appends no closing point, and the
                // legend name gains the nominal value in brackets.
                if (isNeedNormalize)
                {
                    for (i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y / seriesData.Nominal * 100f);
                        series2D.Points.Add(point);
                        LineSeriesDuplicatePoint(series2D, seriesData.Points[i].Y / seriesData.Nominal * 100f, seriesData, i);
                    }
                    series2D.Name += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    // Angles are converted by InvestigationUtils according to AngleMode. The loop
                    // runs over the converted list, while the duplicate check still compares
                    // against the raw sample count.
                    List<float> anglePoints = InvestigationUtils.GetAnglePoints(seriesData.Points, AngleMode);
                    for (i = 0; i < anglePoints.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, anglePoints[i]);
                        series2D.Points.Add(point);
                        LineSeriesDuplicatePoint(series2D, anglePoints[i], seriesData, i);
                    }

                    // After the loop, i equals the count, so this repeats the last value one index
                    // further. Example with values a, b, c in curve mode: (0,a) (1,a) (1,b) (2,b)
                    // (2,c) (3,c), a step in which every sample spans one full index. A
                    // single-point series gets no closing point.
                    if (anglePoints.Count > 1)
                    {
                        SeriesPoint point = new SeriesPoint(i, anglePoints[i - 1]);
                        series2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    // Capacitive/inductive power-factor samples are normalized for display using
                    // PowerFactorDisplayMode and whether the parameter is an analog I/O.
                    List<FENROBEX.CommonUI.Data.Point> normPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    for (i = 0; i < normPoints.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, normPoints[i].Y);
                        series2D.Points.Add(point);
                        LineSeriesDuplicatePoint(series2D, normPoints[i].Y, seriesData, i);
                    }

                    if (normPoints.Count > 1)
                    {
                        SeriesPoint point = new SeriesPoint(i, normPoints[i - 1].Y);
                        series2D.Points.Add(point);
                    }
                }
                else
                {
                    for (i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y);
                        series2D.Points.Add(point);
                        LineSeriesDuplicatePoint(series2D, seriesData.Points[i].Y, seriesData, i);
                    }
                    if (seriesData.Points.Count > 1)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i - 1].Y);
                        series2D.Points.Add(point);
                    }
                }

                // Valid samples are counted on the raw Points, not on the transformed values.
                int cnt = seriesData.Points.Where(p => !float.IsNaN(p.Y)).Count();

                if (cnt > 0 && cnt < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                {
                    view.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
                }
            }
            return series2D;
        }

        /// <summary>
        /// Builds a range-area series in which point i spans two Y values: the sample from Points
        /// and the one at the same index in MaxPoints. MaxPoints must have at least as many entries
        /// as Points, or indexing fails. Branch order matches the line builder, but every branch
        /// here, including normalization, adds the closing point at X = count.
        /// </summary>
        private Series CreateAreaSeriesResolutionAuto(MeasurementParameterDataSource parameterDataSource,
            bool isNeedNormalize)
        {
            Series series2D = new Series(InvestigationUtils.CreateParameterLegendName(this._chartDataSource, parameterDataSource, true, true, true, true, CalculationBaseMode.WaveformOrLastPeriodRMS), ViewType.RangeArea);
            int i;
            SeriesPoint point;
            DevExpress.XtraCharts.RangeAreaSeriesView rangeAreaView = new DevExpress.XtraCharts.RangeAreaSeriesView();
            LineSeriesView view = (series2D.View as LineSeriesView);
            // Replacing the default view means the colour, waveform settings and marker changes
            // below act on rangeAreaView, the view that is drawn.
            series2D.View = rangeAreaView;

            if (parameterDataSource.Color != null)
            {
                Color parameterColor = parameterDataSource.Color.Value;
                if (rangeAreaView != null)
                {
                    rangeAreaView.Color = System.Drawing.Color.FromArgb(parameterColor.A, parameterColor.R, parameterColor.G, parameterColor.B);
                }
            }

            // Base-class waveform settings are applied to the range-area view before any points
            // are added.
            AddWaveformParameterSpecialSettings(parameterDataSource, rangeAreaView);

            series2D.Name = InvestigationUtils.CreateParameterLegendName(this._chartDataSource, parameterDataSource, true, true, true, true, CalculationBaseMode.WaveformOrLastPeriodRMS);
            series2D.CrosshairLabelPattern = "";
            series2D.ArgumentScaleType = ScaleType.Numerical;

            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (isNeedNormalize)
                {
                    for (i = 0; i < seriesData.Points.Count; i++)
                    {
                        // Both bounds are scaled by the same nominal. For example, a sample of 207
                        // and a maximum of 253 against 230 give a band from 90 to 110.
                        double yVal = seriesData.Points[i].Y / seriesData.Nominal * 100f;
                        double yVal2 = seriesData.MaxPoints[i].Y / seriesData.Nominal * 100f;
                        double[] yVals = new double[] { yVal, yVal2 };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                        AreaSeriesDuplicatePoint(series2D, seriesData, i, seriesData.Points[i].Y / seriesData.Nominal * 100f, seriesData.MaxPoints[i].Y / seriesData.Nominal * 100f);
                    }

                    if (seriesData.Points.Count > 1)
                    {
                        double yVal = seriesData.Points[i - 1].Y / seriesData.Nominal * 100f;
                        double yVal2 = seriesData.MaxPoints[i - 1].Y / seriesData.Nominal * 100f;
                        double[] yVals = new double[] { yVal, yVal2 };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                    }
                    series2D.Name += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    List<float> anglePoints = InvestigationUtils.GetAnglePoints(seriesData.Points, AngleMode);
                    // Minimum and maximum samples are converted separately, so anglePoints2 must
                    // be at least as long as anglePoints.
                    List<float> anglePoints2 = InvestigationUtils.GetAnglePoints(seriesData.MaxPoints, AngleMode);
                    for (i = 0; i < anglePoints.Count; i++)
                    {
                        double[] yVals = new double[] { anglePoints[i], anglePoints2[i] };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                        AreaSeriesDuplicatePoint(series2D, seriesData, i, anglePoints[i], anglePoints2[i]);
                    }
                    if (anglePoints.Count > 1)
                    {
                        double[] yVals = new double[] { anglePoints[i - 1], anglePoints2[i - 1] };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    List<FENROBEX.CommonUI.Data.Point> normPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    List<FENROBEX.CommonUI.Data.Point> normPoints2 = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                    for (i = 0; i < normPoints.Count; i++)
                    {
                        double[] yVals = new double[] { normPoints[i].Y, normPoints2[i].Y };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                        AreaSeriesDuplicatePoint(series2D, seriesData, i, normPoints[i].Y, normPoints2[i].Y);
                    }

                    if (normPoints.Count > 1)
                    {
                        double[] yVals = new double[] { normPoints[i - 1].Y, normPoints2[i - 1].Y };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                    }
                }
                else
                {
                    for (i = 0; i < seriesData.Points.Count; i++)
                    {
                        double[] yVals = new double[] { seriesData.Points[i].Y, seriesData.MaxPoints[i].Y };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                        AreaSeriesDuplicatePoint(series2D, seriesData, i, seriesData.Points[i].Y, seriesData.MaxPoints[i].Y);
                    }
                    if (seriesData.Points.Count > 1)
                    {
                        double[] yVals = new double[] { seriesData.Points[i - 1].Y, seriesData.MaxPoints[i - 1].Y };
                        point = new SeriesPoint(i, yVals);
                        series2D.Points.Add(point);
                    }
                }

                // The same valid-count rule as the line builder applies here, and it controls both
                // range markers.
                int cnt = seriesData.Points.Where(p => !float.IsNaN(p.Y)).Count();

                if (cnt > 0 && cnt < MAX_POINTS_COUNT_TO_DISPLAY_MARKERS)
                {
                    rangeAreaView.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
                    rangeAreaView.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
                }
            }
            return series2D;
        }

        /// <summary>
        /// Adds (pointIndex + 1, pointValue), which holds the current value until the next sample's
        /// X. This happens only for a non-final sample, when CurveMode is Curve, and for series
        /// under 50 samples. Example: sample 2 of 10 with value 5 adds (3, 5).
        /// </summary>
        private void LineSeriesDuplicatePoint(Series seriesXY2D, float pointValue, SeriesData seriesData, int pointIndex)
        {
            if ((pointIndex + 1 < seriesData.Points.Count) && _chartDataSource.ChartDisplaySettings.CurveMode == ChartCurveMode.Curve && seriesData.Points.Count < MAX_POINTS_COUNT_TO_DISABLED_CURVE)
            {
                SeriesPoint point = new SeriesPoint(pointIndex + 1, pointValue);
                seriesXY2D.Points.Add(point);
            }
        }
        /// <summary>
        /// Unlike the line helper, this copies the pair at pointIndex itself, not pointIndex + 1,
        /// and does not check CurveMode. The same last-sample and 50-sample limits apply.
        /// </summary>
        private void AreaSeriesDuplicatePoint(Series series, SeriesData seriesData, int pointIndex, float pointValue, float pointValue2)
        {
            if ((pointIndex + 1 < seriesData.Points.Count) && seriesData.Points.Count < MAX_POINTS_COUNT_TO_DISABLED_CURVE)
            {
                double[] yVals = new double[] { pointValue, pointValue2 };
                SeriesPoint point = new SeriesPoint(pointIndex, yVals);
                series.Points.Add(point);
            }
        }

        /// <summary>
        /// Draws one dotted vertical line per daylight-saving transition in the local time range.
        /// Each line is positioned by mapping its transition time onto the axis range from 0 to the
        /// axis maximum.
        /// </summary>
        private void AddDayLightSavingLines(XYDiagram diagram)
        {

            // The limit uses a strict greater-than, so a range of exactly 30 days still gets
            // lines.
            if (LocalEndTime - LocalStartTime > PQZTimeSpan.FromDays(30))
            {
                return; //work only for up to 30 Days
            }

            if (diagram == null)
            {
                return;
            }
            // When the point count is zero, the axis maximum comes from GetAxisXRangeMaxValue
            // instead.
            double axisXRangeMaxValue = _chartNumberOfPoints;
            if (_chartNumberOfPoints == 0)
            {
                axisXRangeMaxValue = GetAxisXRangeMaxValue();
            }

            foreach (Tuple<PQZDateTime, DayLightSavingType> transactDate in DateTimeUtils.GetTransactionDatesForTimeRange(LocalStartTime, LocalEndTime))
            {
                //get localBaseTime (LocalEndTime), 
                //so local start is 0, 
                //local end PQZdatetimeMax, 
                //and also start interval and end interval of view = current interval
                PQZDateTime localBaseTime = LocalEndTime;
                double numericTransactionPoint = DateTimeUtils.MapPQZDateTimeToNumeric(LocalStartTime, localBaseTime, transactDate.Item1, 0, axisXRangeMaxValue);

                // IncreasingOffset picks the summer-time title, and every other transition type
                // picks the winter-time title.
                ConstantLine annotation = new ConstantLine(transactDate.Item2 == DayLightSavingType.IncreasingOffset ? TranslationManager.Instance.TranslateOrSetDefault("Investigation_TrendChart_DayLightSavingTimeStartTitle", "Summer time +01:00:00") :
                   TranslationManager.Instance.TranslateOrSetDefault("Investigation_TrendChart_DayLightSavingTimeEndTitle", "Winter time -01:00:00"),
                   numericTransactionPoint);
                annotation.Title.Alignment = ConstantLineTitleAlignment.Far;
                annotation.Title.TextColor = System.Drawing.Color.Black;
                annotation.Color = System.Drawing.Color.Gray;
                annotation.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dot;
                annotation.LineStyle.Thickness = 1;

                // Because it sits on AxisX, each line is vertical at its mapped X position.
                diagram.AxisX.ConstantLines.Add(annotation);
            }
        }

    }

}
