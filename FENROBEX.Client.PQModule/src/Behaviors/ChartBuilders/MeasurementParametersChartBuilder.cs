/*
 * Builds a DevExpress WPF trend chart of measurement parameters, with the point index on the X
 * axis and the values on one or more Y axes. BuildChart clears the previous build and gives
 * distinct palette colours to parameters that share a colour. It then calls AddSeries for each
 * MeasurementParameterDataSource, which picks a bar, line or area series, computes a padded
 * min/max and attaches the series to one Y axis per units code. BuildChart then sets time-based X
 * labels, draws limit constant lines, adds at most one flagged-data marker series and adds a
 * legend entry for limits. SetToolTip and FormatValue later rebuild crosshair labels using the
 * same index-to-time mapping and the data source stored in each series Tag.
 */
#region Referenced Assemblies

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid.TreeList;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using Point = FENROBEX.CommonUI.Data.Point;
using FENROBEX.Client.PQModule.Data;

#endregion

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    /// <summary>
    /// Chart builder for measurement trends. The constructor installs an empty XYDiagram2D, and
    /// every BuildChart call rebuilds all series, axes and limit lines on that diagram.
    /// </summary>
    public class MeasurementParametersChartBuilder : ChartBuilderBase
    {
        #region fields

        /// <summary>
        /// Holds the series created for each data source in AddSeries; adding the same source again
        /// overwrites its entry.
        /// </summary>
        private Dictionary<MeasurementParameterDataSource, XYSeries2D> _paramSourceToSeries =
            new Dictionary<MeasurementParameterDataSource, XYSeries2D>();
        /// <summary>
        /// Holds the padded Y range that CalculateMinMax produced for each data source.
        /// </summary>
        private Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax =
            new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
        /// <summary>
        /// Keyed by units code. The first code seen gets the diagram's primary AxisY and each later
        /// code gets its own SecondaryAxisY2D, so series with the same units share an axis.
        /// ClearCharts empties the map before each build.
        /// </summary>
        private Dictionary<string, AxisY2D> _unitsToYAxisMap = new Dictionary<string, AxisY2D>();

        private const int NUMBER_OF_DISPLAYING_POINTS_ON_AXIS_X = 6;
        /// <summary>
        /// AddMarginToMinMax picks one of these three fractions from the data span: up to 10 gives
        /// 0.5%, up to 100 gives 5%, and anything larger gives 10%.
        /// </summary>
        private const float CHART_AXISY_HALF_PERCENTAGE_THRESHOLD = 0.005f;
        private const float CHART_AXISY_FIVE_PERCENTAGE_THRESHOLD = 0.05f;
        private const float CHART_AXISY_TEN_PERCENTAGE_THRESHOLD = 0.1f;
        /// <summary>
        /// Limits each build to one flagged-data series, even if several parameters contain flagged
        /// data; ClearCharts resets it.
        /// </summary>
        private bool _hasFlagged = false;

        #endregion

        #region constructor

        public MeasurementParametersChartBuilder(ChartControl chart)
            : base(chart)
        {
            DataSourceType = ChartTypeEnum.Measurements;
            chart.Tag = Visibility.Visible;
            // BuildChart casts _chart.Diagram to XYDiagram2D and does nothing if the cast fails,
            // so the diagram must exist before the first build.
            CreateDiagram();
        }

        private void CreateDiagram()
        {
            _chart.Padding = new Thickness(0, 0, 5, 0);
            XYDiagram2D diagram2D = new XYDiagram2D();
            _chart.Diagram = diagram2D;
        }

        /// <summary>
        /// Creates the series for one parameter, records it and its padded range, gives it a
        /// palette colour if the source has none, marks the source visible, and attaches it to the
        /// Y axis for its units. Any exception is logged and swallowed, so a failing parameter can
        /// leave its series already added to the diagram without an axis range update.
        /// </summary>
        private void AddSeries(XYDiagram2D diagram, MeasurementParameterDataSource prm)
        {
            try
            {
                XYSeries2D newSeries = CreateXYSeries2D(prm);
                _paramSourceToSeries[prm] = newSeries;
                Tuple<float, float> minMaxValues = CalculateMinMax(prm);
                _paramSourceWithMinMax[prm] = minMaxValues;
                diagram.Series.Add(newSeries);

                if (prm.Color == null)
                {
                    // The series was added just above, so the count is at least 1. The first
                    // series takes palette entry 0, the second takes entry 1, and so on.
                    var color = _chart.Palette[_chart.Diagram.Series.Count - 1];
                    newSeries.Brush = new SolidColorBrush(color);
                    prm.SetColor(color, DataVisualStateUpdatedEventSender.OtherSender, true);
                }

                prm.SetIsVisible(true, DataVisualStateUpdatedEventSender.OtherSender, true);

                AxisY2D axisY2D;
                // A null AxisY means ClearCharts has just run, so the first units code of a build
                // always lands on the primary axis and later codes get secondary axes.
                if (!_unitsToYAxisMap.TryGetValue(prm.GetUnitsCode(), out axisY2D))
                {
                    if (diagram.AxisY == null)
                    {
                        axisY2D = new AxisY2D();
                        axisY2D.Label = new AxisLabel();
                        // The label shows the value followed by the parameter's display units,
                        // while the map below is keyed by the units code.
                        axisY2D.Label.TextPattern = @"{V} " + prm.Units;
                        diagram.AxisY = axisY2D;
                    }
                    else
                    {
                        SecondaryAxisY2D secondaryAxis2D = new SecondaryAxisY2D();
                        secondaryAxis2D.Alignment = AxisAlignment.Near;
                        secondaryAxis2D.Label = new AxisLabel();
                        secondaryAxis2D.Label.TextPattern = @"{V} " + prm.Units;
                        diagram.SecondaryAxesY.Add(secondaryAxis2D);
                        // A secondary axis must be assigned to the series explicitly; a series
                        // with no assignment stays on the primary axis.
                        XYDiagram2D.SetSeriesAxisY(newSeries, secondaryAxis2D);
                        axisY2D = secondaryAxis2D;
                    }
                    _unitsToYAxisMap[prm.GetUnitsCode()] = axisY2D;
                }
                else
                {
                    // Only secondary axes need an explicit link. A reused primary axis is already
                    // the default for the new series.
                    if (axisY2D is SecondaryAxisY2D)
                    {
                        var secondaryAxisY2D = axisY2D as SecondaryAxisY2D;
                        XYDiagram2D.SetSeriesAxisY(newSeries, secondaryAxisY2D);
                    }

                    // An axis found hidden is shown again because a series is now plotted against
                    // it.
                    if (axisY2D.Visible == false)
                    {
                        axisY2D.Visible = true;
                    }
                }

                // This only widens the axis, so after several parameters share an axis its range
                // covers all of their padded ranges.
                SetAxisY2DMinMax(axisY2D, minMaxValues.Item1, minMaxValues.Item2);
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
        }

        /// <summary>
        /// Widens an axis so it covers minP..maxP and never narrows it. Inputs equal to
        /// float.MaxValue, float.MinValue or NaN are ignored entirely. Missing ranges are created
        /// first. For example, with an existing range of 0..100 and input -5..80, the result is
        /// -5..100. The whole range and the visual range are reset only when a bound moved, but the
        /// 1% side margin is reapplied on every valid call.
        /// </summary>
        protected void SetAxisY2DMinMax(AxisY2D axisY2D, float minP, float maxP)
        {
            if (axisY2D.WholeRange == null)
            {
                axisY2D.WholeRange = new Range();
            }

            if (axisY2D.VisualRange == null)
            {
                axisY2D.VisualRange = new Range();
            }

            var create = false;
            // Calls with a NaN bound, such as the NaN pair that CalculateMinMaxAxisYValues returns
            // for empty data, leave the axis untouched.
            if (minP != float.MaxValue && !float.IsNaN(minP) && maxP != float.MinValue && !float.IsNaN(maxP))
            {
                float min;
                float max;
                if (axisY2D.WholeRange.MinValue != null)
                {
                    min = (float)axisY2D.WholeRange.MinValue;
                    if (minP < min)
                    {
                        min = minP;
                        create = true;
                    }
                }
                else
                {
                    min = minP;
                    create = true;
                }
                if (axisY2D.WholeRange.MaxValue != null)
                {
                    max = (float)axisY2D.WholeRange.MaxValue;
                    if (maxP > max)
                    {
                        max = maxP;
                        create = true;
                    }
                }
                else
                {
                    max = maxP;
                    create = true;
                }
                if (create)
                {
                    // Both ranges get the same bounds so the visible window shows the full widened
                    // range rather than keeping a previous zoom.
                    axisY2D.WholeRange.SetMinMaxValues(min, max);
                    axisY2D.VisualRange.SetMinMaxValues(min, max);
                }
                // The side margin is 1% of the span. For the range -5..100 this is 1.05 on each
                // side.
                var sideMargin = Math.Abs(max - min) * 0.01f;

                // Automatic margins are turned off so the chart uses the computed margin instead
                // of its own.
                axisY2D.WholeRange.AutoSideMargins = false;
                axisY2D.WholeRange.SideMarginsValue = sideMargin;

                axisY2D.VisualRange.AutoSideMargins = false;
                axisY2D.VisualRange.SideMarginsValue = sideMargin;
            }
        }
        
        /// <summary>
        /// Chooses the series type from the SeriesData gallery: Bar gives a range bar, Line gives a
        /// line and Area gives a range area. The data source is stored in Tag so that FormatValue
        /// can find the units later.
        /// </summary>
        protected XYSeries2D CreateXYSeries2D(MeasurementParameterDataSource seriesDataSource)
        {
            XYSeries2D newSeries = null;
            // A Data value that is not SeriesData makes this cast throw. A gallery outside the
            // three cases leaves newSeries null, so the Tag assignment throws, and AddSeries
            // catches and logs it.
            switch (((SeriesData)seriesDataSource.Data).Gallery)
            {
                case GalleryType.Bar:
                    newSeries = CreateBarSeries(seriesDataSource);
                    break;
                case GalleryType.Line:
                    newSeries = CreateLineSeries(seriesDataSource);
                    break;
                case GalleryType.Area:
                    newSeries = CreateAreaSeries(seriesDataSource);
                    break;
            }

            newSeries.Tag = seriesDataSource;
            return newSeries;
        }


        /// <summary>
        /// Builds a point series with red triangle markers that has one point per source point
        /// index. Points whose status is Invalid are drawn at 99.7% of max, and all other points
        /// get NaN so they are not drawn.
        /// </summary>
        private XYSeries2D CreateFlaggedSeries(MeasurementParameterDataSource parameterDataSource, double max)
        {
            PointSeries2D newSeries = new PointSeries2D();
            // The red brush is applied only when the source has a colour; otherwise the series
            // keeps the chart default.
            if (parameterDataSource.Color != null)
            {
                newSeries.Brush = new SolidColorBrush(Colors.Red);
            }

            newSeries.MarkerSize = 10;
            newSeries.MarkerModel = new TriangleMarker2DModel();

            newSeries.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_Flagged_Data", "Flagged data");
            newSeries.CrosshairLabelPattern = "";
            // Tag holds true rather than a data source, and SetToolTip shows only the display name
            // for point series, so flagged markers never show a value in the multi-element
            // crosshair.
            newSeries.Tag = true;
            newSeries.ArgumentScaleType = ScaleType.Numerical;
            newSeries.LegendMarkerTemplate = CreateFlaggedDT();
            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                for (int i = 0; i < data.Points.Count; i++)
                {
                    SeriesPoint point;
                    if (data.Points[i].Status == DataValueStatus.Invalid)
                    {
                        // For example, a max of 100 places the marker at 99.7, just below the top
                        // of the axis range passed in by BuildChart.
                        point = new SeriesPoint(i, max * 0.997);
                    }
                    else
                    {
                        point = new SeriesPoint(i, double.NaN);
                    }
                    newSeries.Points.Add(point);
                }
            }
            return newSeries;
        }

        /// <summary>
        /// Builds the legend marker for flagged data: a red triangle 14 wide and 10 tall. Because
        /// WPF's Y axis points down, the apex at (7,10) is at the bottom.
        /// </summary>
        private DataTemplate CreateFlaggedDT()
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Polygon));
            factory.SetValue(Polygon.FillProperty, new SolidColorBrush(Colors.Red));
            PointCollection points = new PointCollection
            {
                new System.Windows.Point(0, 0),
                new System.Windows.Point(14, 0),
                new System.Windows.Point(7, 10),
                new System.Windows.Point(0, 0)
            };
            factory.SetValue(Polygon.PointsProperty, points);
            DataTemplate template = new DataTemplate();
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Builds a range bar series with one bar per point index. For a Min quantity each bar
        /// spans from 0 to the value. For a Max quantity it spans from the Points value to the
        /// matching MaxPoints value. For any other quantity only the first value is set.
        /// </summary>
        protected XYSeries2D CreateBarSeries(MeasurementParameterDataSource parameterDataSource)
        {
            RangeBarSideBySideSeries2D newSeries = new RangeBarSideBySideSeries2D();
            if (parameterDataSource.Color != null)
            {
                newSeries.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }

            newSeries.DisplayName = parameterDataSource.GetLegendName();
            newSeries.CrosshairLabelPattern = "";
            newSeries.ArgumentScaleType = ScaleType.Numerical;

            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                for (int i = 0; i < data.Points.Count; i++)
                {
                    SeriesPoint point;
                    // A NaN sample gets NaN for both ends, so no bar is drawn at that index.
                    if (float.IsNaN(data.Points[i].Y))
                    {
                        point = new SeriesPoint(i, double.NaN);
                        RangeBarSeries2D.SetValue2(point, double.NaN);
                    }
                    else
                    {
                        point = new SeriesPoint(i, data.Points[i].Y);
                        //There is no regular chart type for handling High Low values so we need to define min or max value in case of High Low bars.
                        if (parameterDataSource.Quantity == QuantityType.Min)
                        {
                            RangeBarSeries2D.SetValue2(point, 0);
                        }
                        else if (parameterDataSource.Quantity == QuantityType.Max)
                        {
                            // Indexes MaxPoints with the Points index, so MaxPoints must have at
                            // least as many entries as Points for Max quantities.
                            RangeBarSeries2D.SetValue2(point, data.MaxPoints[i].Y);
                        }
                    }
                    newSeries.Points.Add(point);
                }
            }
           
            return newSeries;
        }

        /// <summary>
        /// Builds a range area series whose lower edge comes from Points and upper edge from
        /// MaxPoints. Power-factor data (IndCapPF) is first normalised to the current display mode,
        /// and markers are hidden so only the band is drawn.
        /// </summary>
        protected XYSeries2D CreateAreaSeries(MeasurementParameterDataSource parameterDataSource)
        {
            RangeAreaSeries2D newSeries = new RangeAreaSeries2D();
            newSeries.Marker1Visible = false;
            newSeries.Marker2Visible = false;
            if (parameterDataSource.Color != null)
            {
                newSeries.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }

            newSeries.DisplayName = parameterDataSource.GetLegendName();
            newSeries.CrosshairLabelPattern = "";
            newSeries.ArgumentScaleType = ScaleType.Numerical;

            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                // Power-factor values go through CommonChartUtils.NormalizeCapIndPoints using the
                // workspace's display mode and the analog-IO flag. All other units are plotted as
                // they are.
                if (parameterDataSource.GetUnitsCode() == UnitsEnum.IndCapPF.ToString())
                {
                    for (int j = 0; j < data.Points.Count; j++)
                    {
                        Point point = data.Points[j];
                        // The rounded value is written back into data.Points, so the source data
                        // keeps the 6-decimal values for later calls such as CalculateMinMax.
                        point.Y = (float)Math.Round(data.Points[j].Y, 6);
                        data.Points[j] = point;
                    }

                    List<Point> systemDisplayModePoints = CommonChartUtils.NormalizeCapIndPoints(data.Points, 
                                                                FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, 
                                                                parameterDataSource.IsAnalogIO);

                    List<Point> systemDisplayModeMax = CommonChartUtils.NormalizeCapIndPoints(data.MaxPoints, 
                                                                FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, 
                                                                parameterDataSource.IsAnalogIO);

                    int i;
                    for (i = 0; i < systemDisplayModePoints.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, Math.Round(systemDisplayModePoints[i].Y, 6));
                        newSeries.Points.Add(point);
                        // systemDisplayModeMax is indexed with the Points index, so the normalised
                        // max list must be at least as long as the normalised points list.
                        RangeAreaSeries2D.SetValue2(point, systemDisplayModeMax[i].Y);
                    }
                    // After the loop i equals the point count, so the extra point sits one index
                    // past the last real point and repeats its lower value with no upper value
                    // set.
                    if (systemDisplayModePoints.Count > 1)
                    {
                        //It is ok. Due to bug on the chart. Points are less than 0.5 and chart sees as bad data
                        SeriesPoint lastP = new SeriesPoint(i, systemDisplayModePoints[(i - 1)].Y);
                        newSeries.Points.Add(lastP);
                    }
                }
                else
                {
                    for (int i = 0; i < data.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, data.Points[i].Y);
                        RangeAreaSeries2D.SetValue2(point, data.MaxPoints[i].Y);
                        newSeries.Points.Add(point);
                    }
                }
            }
            return newSeries;
        }

        /// <summary>
        /// Builds a plain line series with one point per index using only Points. NaN values are
        /// passed through as they are.
        /// </summary>
        protected XYSeries2D CreateLineSeries(MeasurementParameterDataSource parameterDataSource)
        {
            XYSeries2D newSeries = new LineSeries2D();
            if (parameterDataSource.Color != null)
            {
                newSeries.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }

            newSeries.DisplayName = parameterDataSource.GetLegendName();
            newSeries.CrosshairLabelPattern = "";
            newSeries.ArgumentScaleType = ScaleType.Numerical;

            var data = parameterDataSource.Data as SeriesData;
            if (data != null)
            {
                for (int i = 0; i < data.Points.Count; i++)
                {
                    SeriesPoint point = new SeriesPoint(i, data.Points[i].Y);
                    newSeries.Points.Add(point);
                }
            }

            return newSeries;
        }



        /// <summary>
        /// Returns the padded Y range for a parameter. Line uses Points only, and a Bar with Min
        /// quantity also uses Points only because its bars start at 0. A Max bar or an area takes
        /// the minimum of Points and the maximum of MaxPoints. A Data value that is not SeriesData
        /// returns null, and AddSeries then throws when it reads the tuple, which its catch logs.
        /// </summary>
        protected Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> minMaxToReturn = null;

            var seriesData = parameterDataSource.Data as SeriesData;

            if (seriesData != null)
            {
                switch (seriesData.Gallery)
                {
                    case GalleryType.Bar:
                        if (parameterDataSource.Quantity == QuantityType.Min)
                        {
                            minMaxToReturn = CalculateMinMaxAxisYValues(seriesData.Points);
                        }
                        else
                        {
                            var point = seriesData.Points;
                            var minMax = CalculateMinMaxAxisYValues(point);
                            var maxPoint = seriesData.MaxPoints;
                            var maxMax = CalculateMinMaxAxisYValues(maxPoint);
                            minMaxToReturn = new Tuple<float, float>(minMax.Item1, maxMax.Item2);
                        }
                        break;
                    case GalleryType.Line:
                        minMaxToReturn = CalculateMinMaxAxisYValues(seriesData.Points);
                        break;
                    case GalleryType.Area:
                        {
                            var minMax = CalculateMinMaxAxisYValues(seriesData.Points);
                            var maxMax = CalculateMinMaxAxisYValues(seriesData.MaxPoints);
                            minMaxToReturn = new Tuple<float, float>(minMax.Item1, maxMax.Item2);
                            break;
                        }
                }


                minMaxToReturn = AddMarginToMinMax(minMaxToReturn);
            }

            return minMaxToReturn;
        }


        /// <summary>
        /// Pads each end by a fraction of its own magnitude, not of the span. For example, 200..260
        /// has a span of 60, so 5% applies, giving 190..273. A bound of 0 gets no padding. A NaN
        /// input fails both comparisons, takes the 10% branch and stays NaN.
        /// </summary>
        protected static Tuple<float, float> AddMarginToMinMax(Tuple<float, float> minMax)
        {
            float min = minMax.Item1;
            float max = minMax.Item2;
            float dif = max - min;
            float marginPercentage = 0;

            if (dif <= 10f)
            {
                marginPercentage = CHART_AXISY_HALF_PERCENTAGE_THRESHOLD;
            }
            else if (dif <= 100f)
            {
                marginPercentage = CHART_AXISY_FIVE_PERCENTAGE_THRESHOLD;
            }
            else
            {
                marginPercentage = CHART_AXISY_TEN_PERCENTAGE_THRESHOLD;
            }

            min -= Math.Abs(min * marginPercentage);
            max += Math.Abs(max * marginPercentage);
            return new Tuple<float, float>(min, max);
        }

        /// <summary>
        /// Returns the min and max Y of the non-NaN points, or a NaN pair when the input is null,
        /// empty or entirely NaN. Both cases can be spotted by the NaN checks in SetAxisY2DMinMax.
        /// </summary>
        protected static Tuple<float, float> CalculateMinMaxAxisYValues(IEnumerable<Point> points)
        {
            if (points == null || points.Count() == 0)
            {
                return new Tuple<float, float>(float.NaN, float.NaN);
            }
            var validPoints = points.Where(p => !float.IsNaN(p.Y));
            if (validPoints == null || validPoints.Count() == 0)
            {
                return new Tuple<float, float>(float.NaN, float.NaN);
            }
            var min = validPoints.Min(p => p.Y);
            var max = validPoints.Max(p => p.Y);
            return new Tuple<float, float>(min, max);
        }

        #endregion

        #region ChartBuilderBase implementation


        /// <summary>
        /// Rebuilds the whole chart for the given data source. Nothing is drawn when the diagram is
        /// not an XYDiagram2D or there are no parameters. All changes run between BeginInit and
        /// EndInit, and EndInit runs in the finally block even when an exception makes the method
        /// return early.
        /// </summary>
        public override void BuildChart(ComplianceParameterDatasource complianceParameterDatasource)
        {
            ClearCharts();
            var diagram2D = _chart.Diagram as XYDiagram2D;
            _chart.Legend = new Legend();
            if (diagram2D != null && complianceParameterDatasource.Parameters != null)
            {

                try
                {
                    diagram2D.Margin = new Thickness(0);
                    diagram2D.BeginInit();
                    MeasurementParameterDataSource first = null;
                    //I'm doing this for in most stupid way.  Sorry anyone who have to deal with
                    //this workaround, that chart control is far from perfect
                    Dictionary<Color, List<MeasurementParameterDataSource>> groups = new Dictionary<Color, List<MeasurementParameterDataSource>>();
                    foreach (var parameter in complianceParameterDatasource.Parameters)
                    {
                        var dataSource = parameter as MeasurementParameterDataSource;
                        if (dataSource != null)
                        {

                            if (dataSource.Color != null)
                            {
                                List<MeasurementParameterDataSource> parameters;
                                if (!groups.TryGetValue((Color)dataSource.Color, out parameters))
                                {
                                    parameters = new List<MeasurementParameterDataSource>();
                                    groups[(Color)dataSource.Color] = parameters;
                                }
                                parameters.Add(dataSource);
                            }
                        }
                    }
                    // Recolouring starts at the palette index equal to the parameter count minus
                    // one, and every parameter is counted, including ones that are not measurement
                    // sources. For example, with three parameters of which two are red, the second
                    // red one gets palette entry 2. The first member of each group keeps its
                    // colour.
                    int distance = complianceParameterDatasource.Parameters.Count() - 1;
                    foreach (var @group in groups)
                    {
                        if (group.Value.Count > 1)
                        {
                            for (int current = 1; current < group.Value.Count; current++)
                            {
                                group.Value[current].Color = _chart.Palette[distance];
                                distance++;
                            }
                        }
                    }


                    foreach (var parameter in complianceParameterDatasource.Parameters)
                    {
                        var dataSource = parameter as MeasurementParameterDataSource;
                        if (dataSource != null)
                        {
                            // Assigned on every match, so after the loop this holds the last
                            // measurement source, not the first.
                            first = dataSource;
                            AddSeries(diagram2D, dataSource);
                        }
                    }

                    // Labels cover index 0 up to NumberOfRequestedPoints, while the axis range set
                    // below ends one index earlier.
                    var axisLabels = CalculateAxisLabels(0, complianceParameterDatasource.NumberOfRequestedPoints, complianceParameterDatasource);

                    if (diagram2D.AxisX == null)
                    {
                        diagram2D.AxisX = new AxisX2D();
                    }

                    diagram2D.AxisX.CustomLabels.Clear();
                    diagram2D.AxisX.CustomLabels.AddRange(axisLabels);
                    diagram2D.AxisX.WholeRange = new Range();
                    SetXAxisMinMaxValues(complianceParameterDatasource, diagram2D);
                    // Side margins are turned off so the first and last point indices sit exactly
                    // on the plot edges.
                    diagram2D.AxisX.WholeRange.AutoSideMargins = false;
                    diagram2D.AxisX.WholeRange.SideMarginsValue = 0;
                    if (diagram2D.AxisX.VisualRange == null)
                    {
                        diagram2D.AxisX.VisualRange = new Range();
                    }
                    diagram2D.AxisX.VisualRange.AutoSideMargins = false;
                    diagram2D.AxisX.VisualRange.SideMarginsValue = 0;
                    diagram2D.AxisX.TickmarksMinorVisible = false;

                    float minP = float.NaN;
                    float maxP = float.NaN;

                    if (diagram2D.Series.Count > 0)
                    {
                        // This is a direct `as` cast followed by a member access. A ChartSummary
                        // of another type throws here, and the catch below returns quietly with
                        // the chart partly built.
                        var scsi = complianceParameterDatasource.ChartSummary as StatisticChartSummaryInfo;
                        if (scsi.IsIncludeAllRulesLimits)
                        {
                            // With all rule limits included, every limit line is drawn and each
                            // units axis then gets custom labels that span the widened range.
                            BuildThresholds(complianceParameterDatasource, diagram2D, first, out minP, out maxP);
                            CalculateAxisYCustomLabels(minP, maxP);
                        }
                        else
                        {
                            // Otherwise only the limits of the rules in RuleIDList are drawn. When
                            // RuleIDList is not empty, minP and maxP come back unchanged as NaN.
                            BuildThrescholds(complianceParameterDatasource, diagram2D, first, ref minP, ref maxP, scsi);
                        }

                        // NaN bounds are ignored, so this only affects the primary axis when the
                        // threshold step returned real values.
                        SetAxisY2DMinMax(diagram2D.AxisY, minP, maxP);

                        XYSeries2D flaggedSeries = null;
                        foreach (var parameter in complianceParameterDatasource.Parameters)
                        {
                            var parDataSource = parameter as MeasurementParameterDataSource;
                            // Only the first parameter with flagged data gets a marker series,
                            // because _hasFlagged blocks the rest. The cast to SeriesData is used
                            // without a null check.
                            if (parDataSource != null
                                && (parDataSource.Data as SeriesData).HasFlagedData()
                                && !_hasFlagged)
                            {
                                _hasFlagged = true;
                                // Markers are placed relative to maxP. If maxP is NaN, the primary
                                // axis whole-range maximum is used instead, and if that is also
                                // unset the markers end up at NaN.
                                flaggedSeries = CreateFlaggedSeries(parDataSource,
                                    float.IsNaN(maxP) && diagram2D.AxisY.WholeRange.MaxValue != null
                                        ? Convert.ToDouble(diagram2D.AxisY.WholeRange.MaxValue)
                                        : maxP);
                                diagram2D.Series.Add(flaggedSeries);
                            }

                        }

                    }

                    // The legend was replaced at the start of this method, so this branch only
                    // runs if something in between cleared it.
                    if (_chart.Legend == null)
                    {
                        _chart.Legend = new Legend();
                        _chart.Legend.MarkerMode = LegendMarkerMode.Marker;
                    }

                    if (diagram2D.Series.Count > 0)
                    {
                        BuildLegend(complianceParameterDatasource);
                    }

                    _chart.Legend.Visibility = Visibility.Visible;
                    _chart.Legend.HorizontalPosition = HorizontalPosition.Center;
                    _chart.Legend.VerticalPosition = VerticalPosition.BottomOutside;

                }
                catch (Exception)
                {

                    // Exceptions from the build are dropped without logging, and the finally block
                    // still ends the diagram's init.
                    return;
                }
                finally
                {
                    diagram2D.EndInit();
                }
            }
        }

        /// <summary>
        /// Adds a single "Limits" legend entry, drawn as a red 6 by 1.5 bar, when the compliance
        /// parameter has any measurement limits, and switches the legend to custom item visibility.
        /// </summary>
        protected virtual void BuildLegend(ComplianceParameterDatasource complianceParameterDatasource)
        {
            var limits = complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits();
            if (limits != null && limits.Count() > 0)
            {
                CustomLegendItem item = new CustomLegendItem();
                var template = new DataTemplate();
                var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
                textBlockFactory.SetValue(TextBlock.WidthProperty, 6d);
                textBlockFactory.SetValue(TextBlock.HeightProperty, (1.5d));
                textBlockFactory.SetValue(TextBlock.BackgroundProperty, Brushes.Red);
                template.VisualTree = textBlockFactory;

                var text = TranslationManager.Instance.TranslateOrSetDefault(
                                        "PQ_Chart_LegendBox_Limit", "Limits");
                item.MarkerTemplate = template;
                item.Text = text;
                item.MarkerBrush = Brushes.Red;
                _chart.Legend.CustomItems.Add(item);
                _chart.Legend.ItemVisibilityMode = LegendItemVisibilityMode.Custom;
            }
        }

        /// <summary>
        /// Draws only the limits of the rules in scsi.RuleIDList. With no rule IDs and a fully set
        /// primary range, it copies that range into min and max and reapplies it, which only
        /// refreshes the side margins. With no rule IDs and no range, it leaves min and max
        /// untouched. With rule IDs, it widens the axis to include those limit lines but does not
        /// write back to min and max.
        /// </summary>
        protected virtual void BuildThrescholds(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram, MeasurementParameterDataSource first, ref float min, ref float max, StatisticChartSummaryInfo scsi)
        {
            // Old limit lines are removed first so lines from a previous rule selection do not
            // remain.
            diagram.AxisY.ConstantLinesInFront.Clear();
            if (scsi.RuleIDList == null || scsi.RuleIDList.Count == 0)
            {
                if (diagram.AxisY.WholeRange.MinValue != null
                    && diagram.AxisY.WholeRange.MaxValue != null)
                {
                    min = (float)diagram.AxisY.WholeRange.MinValue;
                    max = (float)diagram.AxisY.WholeRange.MaxValue;
                    SetAxisY2DMinMax(diagram.AxisY, (float)min, (float)max);
                    return;
                }
            }
            else
            {
                double minD = double.NaN;
                double maxD = double.NaN;
                SetLimits(diagram, ref minD, ref maxD, complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits(scsi.RuleIDList));
                SetAxisY2DMinMax(diagram.AxisY, (float)minD, (float)maxD);
            }
        }

        /// <summary>
        /// The X range runs over point indices 0 to N-1. For example, 100 requested points give a
        /// range of 0..99.
        /// </summary>
        protected virtual void SetXAxisMinMaxValues(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram)
        {
            diagram.AxisX.WholeRange.MinValue = 0;
            diagram.AxisX.WholeRange.MaxValue = complianceParameterDatasource.NumberOfRequestedPoints - 1;
        }

        /// <summary>
        /// Draws every measurement limit and widens the primary axis to include them, starting from
        /// its current whole range or from NaN if either bound is unset. The resulting bounds are
        /// returned, and they are NaN only if there is no primary axis.
        /// </summary>
        protected virtual void BuildThresholds(ComplianceParameterDatasource complianceParameterDatasource, XYDiagram2D diagram,
            MeasurementParameterDataSource first, out float fmin, out float fmax)
        {
            fmin = float.NaN;
            fmax = float.NaN;
            if (diagram.AxisY != null)
            {
                double min = double.NaN;
                double max = double.NaN;
                if (diagram.AxisY.WholeRange.MinValue != null
                    && diagram.AxisY.WholeRange.MaxValue != null)
                {
                    min = (float)diagram.AxisY.WholeRange.MinValue;
                    max = (float)diagram.AxisY.WholeRange.MaxValue;
                }
                diagram.AxisY.ConstantLinesInFront.Clear();
                var limits = complianceParameterDatasource.ComplianceParameter.GetMeasurementsLimits();
                // SetLimits widens min and max to include every limit value and may add 5%
                // headroom above the highest high limit.
                SetLimits(diagram, ref min, ref max, limits);
                SetAxisY2DMinMax(diagram.AxisY, (float)min, (float)max);
                fmax = (float)max;
                fmin = (float)min;
            }
        }

        /// <summary>
        /// Creates one constant line per distinct limit value, in dark orange for Rule62 limits and
        /// red for all others. It widens min and max to include every limit, then adds headroom at
        /// the top when the highest high limit lies close to max.
        /// </summary>
        private static void SetLimits(XYDiagram2D diagram, ref double min, ref double max, IEnumerable<HighLowLimits> limits)
        {
            var dict = new Dictionary<double, ConstantLine>();
            double maxFromLimits = double.MinValue;
            foreach (var limit in limits)
            {
                bool isAnotherColorNeeded = limit.RuleType == StatisticRuleEnum.Rule62 ? true : false;
                Brush color = isAnotherColorNeeded ? Brushes.DarkOrange : Brushes.Red;
                if (limit.HighLimit != null)
                {
                    // Note the parameter order of CreateLine: showBelow is passed as isNear and
                    // sets the title alignment, while isLimitInTop is passed as showBelowLine.
                    bool showBelow = limit.HighLimit.Percentage < 100;
                    //describe if this limit near of x axis or near of max value of axis.
                    bool isLimitInTop = max <= limit.HighLimit.AbsoluteValue;
                    if (maxFromLimits < limit.HighLimit.AbsoluteValue)
                    {
                        maxFromLimits = limit.HighLimit.AbsoluteValue;
                    }

                    CreateLine(ref min, ref max, dict, limit.HighLimit, color, showBelow, isLimitInTop);
                }

                if (limit.LowLimit != null)
                {
                    bool showBelow = limit.LowLimit.Percentage < 100;
                    // For low limits, the title goes below the line unless the percentage is
                    // exactly 100. Rule62 limits always put it below.
                    bool isLimitInTop = limit.LowLimit.Percentage != 100 || isAnotherColorNeeded;
                    CreateLine(ref min, ref max, dict, limit.LowLimit, color, showBelow, isLimitInTop);
                }
            }

            foreach (var item in dict.Values)
            {
                diagram.AxisY.ConstantLinesInFront.Add(item);
            }


            //if max is close to the highest limit value then we increase max a little for smothing transition on chart.
            if (maxFromLimits > double.MinValue)
            {
                // max already includes every limit by this point, so the delta measures how far
                // the top of the range sits above the highest high limit. Low limits do not take
                // part.
                var deltaBetMaxAndLimitClosestToIt = Math.Abs(maxFromLimits - max);
                // For example, with min 0, max 100 and a highest limit of 98, the ratio rounds to
                // 0.02, which is below 0.05, so max becomes 105. A limit exactly at max also gives
                // 105.
                if (max - min > 0.000001 && Math.Round(deltaBetMaxAndLimitClosestToIt / (max - min), 2) < 0.05)
                {
                    max = max + (max - min) * 0.05;
                }
            }
        }

        /// <summary>
        /// Adds or merges the line for one limit value in limitsMap. When a line already exists at
        /// this value, it is replaced by one whose title joins both descriptions as "first;
        /// second". The merged line gets alignment and ShowBelowLine but no brush or Tag. Because
        /// it has no Tag, a third limit at the same value leaves it unchanged.
        /// </summary>
        private static void CreateLine(ref double min, ref double max, Dictionary<double, ConstantLine> limitsMap,
                                    MeasurementComplianceLimit limit, Brush color, bool isNear = true, bool showBelowLine = false)
        {
            ConstantLine value;
            if (limitsMap.TryGetValue(limit.AbsoluteValue, out value))
            {
                MeasurementComplianceLimit limitTag = value.Tag as MeasurementComplianceLimit;
                if (limitTag != null)
                {
                    ConstantLine newConstantLine = new ConstantLine(limit.AbsoluteValue, string.Format("{0}; {1}", limitTag.GetLimitDescription(), limit.GetLimitDescription()));
                    limitsMap[limit.AbsoluteValue] = newConstantLine;
                    newConstantLine.Title.Alignment = (isNear == true)
                        ? ConstantLineTitleAlignment.Near
                        : ConstantLineTitleAlignment.Far;
                    newConstantLine.Title.ShowBelowLine = showBelowLine;
                }
            }
            else
            {


                // Only new values widen min and max; a value already in the map was included when
                // its first line was made.
                var constantLine = CreateLimitLine(ref min, ref max, limit);
                constantLine.Title.Alignment = (isNear == true) ? ConstantLineTitleAlignment.Near : ConstantLineTitleAlignment.Far;
                constantLine.Brush = color;
                limitsMap[limit.AbsoluteValue] = constantLine;
                constantLine.Tag = limit;
                constantLine.Title.ShowBelowLine = showBelowLine;
            }

        }

        /// <summary>
        /// Makes a constant line at the limit's absolute value, titled with the limit description,
        /// and widens min and max to include that value. A NaN bound is replaced by the value, so
        /// the first limit seeds both bounds.
        /// </summary>
        private static ConstantLine CreateLimitLine(ref double min, ref double max, MeasurementComplianceLimit limit)
        {
            ConstantLine constantLine = new ConstantLine(limit.AbsoluteValue, limit.GetLimitDescription());
            if (double.IsNaN(min))
            {
                min = limit.AbsoluteValue;
            }
            else if (min > limit.AbsoluteValue)
            {
                min = limit.AbsoluteValue;
            }
            if (double.IsNaN(max))
            {
                max = limit.AbsoluteValue;
            }
            else if (max < limit.AbsoluteValue)
            {
                max = limit.AbsoluteValue;
            }
            return constantLine;
        }

        /// <summary>
        /// Makes X-axis labels at time positions. The start and end times are converted from UTC
        /// with the configured offset, the index range minValue..maxValue is mapped to timestamps,
        /// and DateTimeUtils chooses the label positions. Each result becomes a label at its index
        /// value with its formatted time text.
        /// </summary>
        protected virtual List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue, ComplianceParameterDatasource complianceParameterDatasource)
        {
            var axisLabels = new List<CustomAxisLabel>();
            PQZDateTime chartStartTimePQZ = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(complianceParameterDatasource.StartTime);
            PQZDateTime chartEndTimePQZ = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(complianceParameterDatasource.EndTime);
            // NumberOfRequestedPoints is passed as the point count here, as SetToolTip does for
            // the same mapping.
            PQZDateTime chartMinTimeStamp = DateTimeUtils.MapPointIndexToPQZDateTime(chartStartTimePQZ, chartEndTimePQZ, (double)complianceParameterDatasource.NumberOfRequestedPoints, minValue);
            PQZDateTime chartMaxTimeStamp = DateTimeUtils.MapPointIndexToPQZDateTime(chartStartTimePQZ, chartEndTimePQZ, (double)complianceParameterDatasource.NumberOfRequestedPoints, maxValue);
            var axisPoints = DateTimeUtils.CalculateAxisLabelsForTrendPQModule(chartMinTimeStamp, minValue, chartMaxTimeStamp, maxValue);
            foreach (var point in axisPoints)
            {
                var axisLabel = new CustomAxisLabel(point.Value, point.FormattedTime);
                axisLabels.Add(axisLabel);
            }
            return axisLabels;
        }

        /// <summary>
        /// Resets the per-build state. Series, secondary axes and limit lines are removed and AxisY
        /// is set to null, so the next AddSeries creates a fresh primary axis and the units map
        /// does not point at discarded axes.
        /// </summary>
        private void ClearCharts()
        {
            var diagram2D = _chart.Diagram as XYDiagram2D;
            _unitsToYAxisMap.Clear();
            _hasFlagged = false;
            if (diagram2D != null)
            {
                diagram2D.Series.Clear();
                diagram2D.SecondaryAxesY.Clear();
                if (diagram2D.AxisY != null)
                {
                    diagram2D.AxisY.ConstantLinesInFront.Clear();
                }
                diagram2D.AxisY = null;
            }
        }

        /// <summary>
        /// Rewrites crosshair labels for the first element group only. With several elements, the
        /// first element's header shows the long time, the group header is hidden, and each series
        /// shows "name : value", with range areas adding their upper value and point series showing
        /// only their name. With one element, its label gets the name, the short time and the
        /// value. Errors are logged rather than rethrown.
        /// </summary>
        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups != null
                    && e.CrosshairElementGroups.Count > 0
                    && e.CrosshairElementGroups[0].CrosshairElements != null
                    && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    var crossHairElementGroup = e.CrosshairElementGroups[0];
                    var first = crossHairElementGroup.CrosshairElements[0];
                    // Maps the point index back to a local time using the same start, end and
                    // NumberOfRequestedPoints mapping as the X-axis labels, so tooltip times match
                    // the axis.
                    PQZDateTime time = DateTimeUtils.MapPointIndexToPQZDateTime(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(ViewModel.Datasource.StartTime),
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(ViewModel.Datasource.EndTime), (double)ViewModel.Datasource.NumberOfRequestedPoints, first.SeriesPoint.NumericalArgument);
                    var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.LongSimpleTime, true);
                    first.LabelElement.HeaderText = time.DateTime.ToString(dateFormat);
                    if (crossHairElementGroup.HeaderElement != null)
                    {
                        crossHairElementGroup.HeaderElement.Visible = false;
                    }

                    foreach (var element in crossHairElementGroup.CrosshairElements)
                    {
                        if (element.Series is PointSeries2D)
                        {
                            element.LabelElement.Text = element.Series.DisplayName;
                        }
                        else
                        {
                            string formattedValue = FormatValue(element, element.SeriesPoint.Value);
                            element.LabelElement.Text = element.Series.DisplayName + " : " + formattedValue;
                            if (element.Series is RangeAreaSeries2D)
                            {
                                double range = RangeAreaSeries2D.GetValue2(element.SeriesPoint);
                                string formattedRange = FormatValue(element, range);
                                element.LabelElement.Text += " " + formattedRange;
                            }
                        }
                    }
                }
                else if (e.CrosshairElementGroups != null
                   && e.CrosshairElementGroups.Count > 0
                   && e.CrosshairElementGroups[0].CrosshairElements != null
                   && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    var first = e.CrosshairElementGroups[0].CrosshairElements[0];
                    PQZDateTime time = DateTimeUtils.MapPointIndexToPQZDateTime(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(ViewModel.Datasource.StartTime),
                        LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(ViewModel.Datasource.EndTime), (double)ViewModel.Datasource.NumberOfRequestedPoints, first.SeriesPoint.NumericalArgument);
                    var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDefaultTime, true);
                    // The single-element branch formats through PQZDateTime.ToString, while the
                    // multi-element branch formats the inner DateTime.
                    var dateTime = time.ToString(dateFormat, 0);
                    var formattedValue = FormatValue(first, first.SeriesPoint.Value);

                    first.LabelElement.Text = first.Series.DisplayName + " " + dateTime + " : " + formattedValue;
                    if (first.Series is RangeAreaSeries2D)
                    {
                        double range = RangeAreaSeries2D.GetValue2(first.SeriesPoint);
                        string formattedRange = FormatValue(first, range);
                        first.LabelElement.Text += " " + formattedRange;
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
        }

        /// <summary>
        /// Formats a crosshair value with the units of the data source found in the series Tag.
        /// Series without a data source, such as the flagged series whose Tag is true, are
        /// formatted as a percentage. Percent units use the percentage decimal places and all
        /// others use the number decimal places.
        /// </summary>
        protected static string FormatValue(CrosshairElement crossHairElement, double value2)
        {
            string units = string.Empty;
            MeasurementParameterDataSource dataSource = null;
            if (crossHairElement.Series.Tag is Tuple<MeasurementParameterDataSource>)
            {
                dataSource = (crossHairElement.Series.Tag as Tuple<MeasurementParameterDataSource, bool>).Item1;
            }
            else
            {
                dataSource = crossHairElement.Series.Tag as MeasurementParameterDataSource;
            }

            if (dataSource != null)
            {
                units = dataSource.Units;
            }
            else
            {// we need to format protection events and other synth channels percentage
                units = "%";
            }

            double value = value2;
            // "ind" units, compared case-insensitively, go through NormalizeToCapIndIfNeeded,
            // which can change both the units text and the value for the current power-factor
            // display mode.
            if (units.ToLower().Equals("ind"))
            {
                CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref value,
                                                        FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
            }
            ushort decimalPlaces = (units.Contains(@"%")) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                        : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            return NumericFormatUtils.Format(value, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
        }

        /// <summary>
        /// Rebuilds custom labels on every Y axis in the units map, widening each axis's visible
        /// range to include min..max. BuildChart calls this only when all rule limits are included.
        /// </summary>
        protected void CalculateAxisYCustomLabels(float min, float max)
        {
            foreach (var pair in _unitsToYAxisMap)
            {
                CalculateAxisYCustomLabels(pair.Key, min, max);
            }
        }

        /// <summary>
        /// Reads the axis's actual visible range. When min and max are both valid it takes the
        /// union with them, then replaces the axis labels in one BeginInit/EndInit batch. The step
        /// is left null so CalculateYXAxisLabels computes it.
        /// </summary>
        protected void CalculateAxisYCustomLabels(string unitsCode, float min, float max)
        {
            var allUnits = _unitsToYAxisMap;
            var units = unitsCode;
            // The units code must already be in the map; an unknown code throws
            // KeyNotFoundException.
            var axisY2D = allUnits[units];

            float minPrm;
            float maxPrm;
            float? stepPrm = null;
            if (float.IsNaN(min) || float.IsNaN(max))
            {

                GetAxisMinMax(axisY2D, out minPrm, out maxPrm);
            }
            else
            {
                GetAxisMinMax(axisY2D, out minPrm, out maxPrm);
                minPrm = minPrm < min ? minPrm : min;
                maxPrm = maxPrm > max ? maxPrm : max;
            }

            var labels = CalculateYXAxisLabels(units, minPrm, maxPrm, stepPrm);

            axisY2D.CustomLabels.BeginInit();
            axisY2D.CustomLabels.Clear();
            axisY2D.CustomLabels.AddRange(labels);
            axisY2D.CustomLabels.EndInit();
        }

        /// <summary>
        /// Returns the actual visible bounds of the axis, or NaN for a bound that is not available.
        /// The axis must have a VisualRange, and SetAxisY2DMinMax creates one for every axis
        /// AddSeries handles.
        /// </summary>
        protected static void GetAxisMinMax(Axis2D axis, out float minRange, out float maxRange)
        {
            minRange = axis.VisualRange.ActualMinValue != null ? Convert.ToSingle(axis.VisualRange.ActualMinValue) : float.NaN;
            maxRange = axis.VisualRange.ActualMaxValue != null ? Convert.ToSingle(axis.VisualRange.ActualMaxValue) : float.NaN;
        }

        /// <summary>
        /// Walks down from maxPoint by step while the value is above min, adding a power-factor
        /// label at each position. Cap mode labels 1-|v|, so v=0.8 becomes "0.2 CAP" and v=-0.5
        /// becomes "0.5 IND". Ind mode shifts by 2 first, so v=1.5 becomes "0.5 IND" and v=-1.5
        /// becomes "0.5 CAP". Other display modes add no labels. The walk relies on step being
        /// positive.
        /// </summary>
        protected virtual void CreateCapIndLabels(float min, float step, float maxPoint, List<CustomAxisLabel> labels)
        {

            var unitCaption = string.Empty;

            float pA = maxPoint;
            double curValue = pA;
            float pVArrMin;

            int decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            CultureInfo systemCulture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            PowerFactorDisplayModeEnum powerFactorMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
            switch (powerFactorMode)
            {
                case PowerFactorDisplayModeEnum.Cap:
                    {
                        while (curValue > min)
                        {
                            float value1 = (float)curValue;
                            pVArrMin = 1 - Math.Abs(value1);
                            pVArrMin = (float)Math.Round(pVArrMin, 6); // it is required to remove rounding issue on calculation of value
                            // The caption is CAP for values at or below -1 or strictly between 0
                            // and 1, and IND otherwise, including exactly 0 and 1.
                            if (value1 <= -1f || (value1 < 1f && value1 > 0))
                            {
                                unitCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                            }
                            else
                            {
                                unitCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                            }

                            var value11 = (float)Math.Round(curValue, 6);// it is required to remove rounding issue on calculation of value
                            string title = Math.Round(pVArrMin, decimalPlaces).ToString(systemCulture) + @" " + unitCaption;
                            CustomAxisLabel label = new CustomAxisLabel(value11, title);
                            labels.Add(label);
                            curValue -= step;
                        }
                        break;
                    }
                case PowerFactorDisplayModeEnum.Ind:
                    {
                        while (curValue > min)
                        {
                            // For v=1.5 the shifted value is -0.5, so pA becomes 0.5. For v=-1.5
                            // the shifted value is 0.5, so pA becomes 1-0.5=0.5.
                            if (curValue < 0)
                            {
                                pVArrMin = (float)curValue + 2f;
                            }
                            else
                            {
                                pVArrMin = (float)curValue - 2f;
                            }
                            if (curValue < 0)
                            {
                                pA = 1 - pVArrMin;
                            }
                            else
                            {
                                pA = pVArrMin + 1;
                            }
                            pA = (float)Math.Round(pA, 6); //in order to remove the precision issues of the multipication by -1
                            if (pVArrMin <= -1f || (pVArrMin < 1f && pVArrMin > 0))
                            {
                                unitCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                            }
                            else
                            {
                                unitCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                            }

                            var f = (float)Math.Round(curValue, 6);//in order to remove the precision issues of the multipication by -1
                            var title = Math.Round(pA, decimalPlaces).ToString(systemCulture) + @" " + unitCaption;
                            CustomAxisLabel label = new CustomAxisLabel(f, title);
                            labels.Add(label);
                            curValue -= step;
                        }
                        break;
                    }
            }
        }


        /// <summary>
        /// Builds Y labels from the top rounded point down to just above min. The units code is
        /// turned into display text when it parses as UnitsEnum. The step comes from manualStep or
        /// from CommonChartUtils.CalculateStep with a target of 8. Power-factor units are sent to
        /// CreateCapIndLabels, and count axes with only 0/1 values get fixed labels.
        /// </summary>
        protected List<CustomAxisLabel> CalculateYXAxisLabels(string units, float min, float max, float? manualStep = null)
        {
            var units1 = units;
            UnitsEnum unitsParsed;
            if (Enum.TryParse(units, out unitsParsed))
            {
                units1 = EnumHelper.Description(unitsParsed);
            }
            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
            float step;
            if (manualStep != null)
            {
                step = (float)manualStep;
            }
            else
            {
                step = CommonChartUtils.CalculateStep(min, max, 8);
            }

            float fmaxPoint = CommonChartUtils.FindFirstRoundedPoint(max, step);
            // The top label must not sit below max, so one step is added when the rounded point
            // falls short.
            if (fmaxPoint < max)
            {
                fmaxPoint += step;
            }
            float maxPoint = fmaxPoint;

            if (unitsParsed == UnitsEnum.IndCapPF)
            {
                CreateCapIndLabels(min, step, fmaxPoint, labels);
            }
            else if (unitsParsed == UnitsEnum.Count && min == 0 && max == 0 ||
                        unitsParsed == UnitsEnum.Count && min == 0 && max == 1 ||
                        unitsParsed == UnitsEnum.Count && min == 1 && max == 1)
            {
                var absoluteValue = 0;
                CustomAxisLabel label = new CustomAxisLabel(absoluteValue, absoluteValue.ToString());
                labels.Add(label);
                absoluteValue = 1;
                label = new CustomAxisLabel(absoluteValue, absoluteValue.ToString());
                labels.Add(label);
            }
            else
            {
                ushort decimalPlaces = unitsParsed == UnitsEnum.Percentage ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces :
                                                                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                // A span under 1e-6 would give no usable step, so it is handled separately: only
                // Ratio units get a single label at min, and other units get none.
                if (Math.Abs((double)max - min) >= 0.000001)
                {
                    // The loop labels a value, subtracts step, then rounds to 7 decimals to stop
                    // float drift. If the top point is 100 with step 20 and min 0, the labels are
                    // 100, 80, 60, 40 and 20, because 0 fails the value > min test.
                    for (double value = maxPoint; value > min; value = Math.Round(value, 7))
                    {
                        var title =
                            FENROBEX.Data.Common.NumericFormatUtils.Format(value, (string)units1,
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null, true);
                        CustomAxisLabel label = new CustomAxisLabel(value, title);
                        labels.Add(label);
                        value -= step;
                    }
                }
                else if (unitsParsed == UnitsEnum.Ratio)
                {
                    var title =
                        FENROBEX.Data.Common.NumericFormatUtils.Format(min, (string)units1,
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null, true);
                    CustomAxisLabel label = new CustomAxisLabel(min, title);
                    labels.Add(label);
                }
            }
            return labels;
        }

        #endregion
    }
}
