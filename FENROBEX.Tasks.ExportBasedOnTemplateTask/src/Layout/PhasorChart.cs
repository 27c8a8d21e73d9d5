/*
 * Builds a polar phasor chart in which each point's angle comes from a series' Points Y value in
 * radians and its radius from the matching MaxPoints Y value, optionally as a percent of the
 * nominal. BuildChart first computes _currentYMax across all parameter series, then builds the
 * chart through the base class, rotates the diagram to the configured zero origin and fixes the
 * radial axis to run from 0 to _currentYMax. CreateSeries also reads _currentYMax to drop points
 * that would land too close together, so that field must be set before any series is built.
 */
using System;
using System.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using DevExpress.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using DrawingColor = System.Drawing.Color;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    public class PhasorChart : ParametersChart
    {
        private const int MAX_POINTS_COUNT_TO_DISABLED_CURVE = 50;
        private const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS = 20;
        /// <summary>
        /// Multiplies the data-per-pixel step to give the thinning threshold, so a point is kept
        /// only if it moves more than about two of these pixels along either Cartesian axis.
        /// </summary>
        private const float PhasorChartAggregationFactor = 2f;

        /// <summary>
        /// Radial axis maximum including the headroom margin, shared by BuildChart, CreateSeries
        /// and SetMinMaxAxisYWholeRange.
        /// </summary>
        private float _currentYMax;

        /// <summary>
        /// 180 divided by pi, turning the radian angles in the data into the degrees the polar
        /// series expects.
        /// </summary>
        private readonly double RAD_TO_DEGREE_CONVERTER = 57.29577951308232;
        /// <summary>
        /// Nominal diagram size in pixels; half of it is taken as the radius when CreateSeries
        /// converts data units to pixels.
        /// </summary>
        protected readonly double DEFAULT_DIAGRAM_SIZE = 1000.0;
        /// <summary>
        /// Adds 10% headroom above the largest value, so a maximum of 100 gives an axis top of 110.
        /// </summary>
        protected readonly float DEFAULT_AXIX_Y_MAX_MARGIN = 1.100f;
        protected readonly double DEFAULT_START_ANGLE = 270;


        public PhasorChart(ChartDataSourceBase chartData,TaskConfigurationData taskConfigurations) : base (chartData,taskConfigurations)
        {
        }

        protected override XRChart BuildChart()
        {
            try
            {
                // Runs before the chart is built because point thinning and the axis range both
                // depend on _currentYMax.
                calculatCurrentAxisYMax();

                var layout =  ParentBuildChart();
                if (layout == null || layout.Diagram == null)
                {
                    return null;
                }
                var polarDiagram = layout.Diagram as PolarDiagram;
                if (polarDiagram == null)
                {
                    throw new Exception("Type of diagram is not Polar Diagram");
                }
                polarDiagram.StartAngleInDegrees = ConvertZeroOriginToAngel(ParameterChartDataSource.ChartDisplaySettings.ZeroOrigin);
                
                SetMinMaxAxisYWholeRange(polarDiagram);

                return layout;
            }
            catch (Exception ex)
            {
                // Every failure, including the non-polar diagram case above, is rethrown wrapped
                // with the full inner exception text.
                throw new Exception("Faild to build Phasor chart: \n" + ex.ToString());
            }
        }

        /// <summary>
        /// Maps the compass origin to the diagram's start angle; any value not listed keeps the 270
        /// default, the same as North.
        /// </summary>
        private double ConvertZeroOriginToAngel(ZeroOriginEnum zeroOrigin)
        {
            double ret = DEFAULT_START_ANGLE;
            switch(zeroOrigin)
            {
                case ZeroOriginEnum.North:
                    ret = 270;
                    break;
                case ZeroOriginEnum.East:
                    ret = 180;
                    break;
                case ZeroOriginEnum.South:
                    ret = 90;
                    break;
                case ZeroOriginEnum.West:
                    ret = 0;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Adds one series per parameter data source, keeping the data source in Tag so later code
        /// can reach it from the series.
        /// </summary>
        protected override void AddSeries(XRChart chart)
        {
            foreach (var parameterDataSource in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                var serie = CreateSeries(parameterDataSource);
                serie.LabelsVisibility = DefaultBoolean.True;
                serie.Tag = parameterDataSource;
                chart.Series.Add(serie);
            }
            
            // A lone series is always drawn dark blue, replacing any color taken from its
            // parameter.
            if (chart.Series.Count == 1)
            {
                var lineSeriesView = chart.Series[0].View as ScatterPolarLineSeriesView;
                lineSeriesView.Color = DrawingColor.DarkBlue;
            }
        }

        private Series CreateSeries(MeasurementParameterDataSource parameterDataSource)
        {
            bool isNortmalizationAllowed = CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode, _chartDataSource.ChartType, parameterDataSource.GetUnitsCode());
            Series serie = new Series(InvestigationUtils.CreateParameterLegendName(_chartDataSource, parameterDataSource), ViewType.PolarScatterLine);
            var serieView = serie.View as ScatterPolarLineSeriesView;
            if (parameterDataSource.Color.HasValue && serieView != null)
            {
                serieView.Color = parameterDataSource.Color.Value.ConvertMediaColorToDrawingColor();
            }
            serie.ArgumentScaleType = ScaleType.Numerical;
            // Every series starts with a point at the center.
            SeriesPoint point = new SeriesPoint(0, 0);
            serie.Points.Add(point);
            SeriesData seriesData = parameterDataSource.Data as SeriesData;

            if (seriesData != null)
            {
                if (isNortmalizationAllowed)
                {
                    serie.Name += " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                float aggregateFactor = PhasorChartAggregationFactor;
                float lastY = 0;
                float lastX = 0;
                float xAxisMaxPix = (float)(DEFAULT_DIAGRAM_SIZE / 2);
                // Example: _currentYMax 110 over a radius of 500 pixels, times factor 2, gives a
                // threshold of 0.44 data units.
                float chartDiff = _currentYMax / xAxisMaxPix * aggregateFactor;
                for (int i = 0; i < seriesData.Points.Count; i++)
                {
                    float y;
                    if (isNortmalizationAllowed)
                    {
                        // Normalized magnitude is a percent of nominal, for example 115 with
                        // nominal 230 becomes 50.
                        y = (float)seriesData.MaxPoints[i].Y / (float)seriesData.Nominal * 100f; ;
                    }
                    else
                    {
                        y = seriesData.MaxPoints[i].Y;
                    }
                    // The point is projected to Cartesian x and z only to measure how far it
                    // moved; the stored point stays polar.
                    float x = (float)Math.Cos(seriesData.Points[i].Y) * y;
                    float z = (float)Math.Sin(seriesData.Points[i].Y) * y;

                    // lastX and lastY start at the origin, so the first sample is kept only if it
                    // lies beyond the threshold from the center.
                    if (Math.Abs(lastX - x) > (chartDiff) || Math.Abs(lastY - z) > (chartDiff))
                    {
                        // The argument is the angle in degrees and the value is the magnitude; Tag
                        // keeps the index of the source sample.
                        var point2 = new SeriesPoint((seriesData.Points[i].Y) * RAD_TO_DEGREE_CONVERTER, y);
                        point2.Tag = i;
                        serie.Points.Add(point2);
                        lastX = x;
                        lastY = z;
                    }
                }
            }
          
            return serie;
        }

        protected override void CreateAxisX(Diagram diagram)
        {
            //Try get polar diagram
            var polarDiagram = diagram as PolarDiagram;
            if (polarDiagram == null)
            {
                return;
            }
            // Angular axis only gets its grid lines toggled; a non-polar diagram is left
            // untouched.
            polarDiagram.AxisX.GridLines.Visible = _chartDataSource.ChartDisplaySettings.IsGridLinesVisible;

        }

        protected override void CreateAxisY(Diagram diagram)
        {
            PolarDiagram polarDiagram = diagram as PolarDiagram;             
            if (polarDiagram == null)
            {
                return;
            }
            
            var axisY = polarDiagram.AxisY;
            axisY.GridLines.Visible = _chartDataSource.ChartDisplaySettings.IsGridLinesVisible;
            // No side margin, so the radial range ends exactly at the values set in
            // SetMinMaxAxisYWholeRange.
            axisY.WholeRange.SideMarginsValue = 0.000;
            

        }

        /// <summary>
        /// Reports the raw sample count of the first parameter series only, before any thinning; it
        /// is 0 when there are no series or that series has no SeriesData.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            if (ParameterChartDataSource == null || ParameterChartDataSource.GetAllParameterSeriesDataSourceList().Count() == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }
            SeriesData seriesData = ParameterChartDataSource.GetAllParameterSeriesDataSourceList().First().Data as SeriesData;
            if (seriesData != null)
            {
                _chartNumberOfPoints = seriesData.Points.Count;
                return;
            }
            _chartNumberOfPoints = 0;
        }

        /// <summary>
        /// Takes the largest maximum across all series, each normalized when allowed; if no series
        /// yields a range, the maximum falls back to 0, so the axis becomes 0 to 0.
        /// </summary>
        private void calculatCurrentAxisYMax()
        {
            float maxValue = float.MinValue;
            foreach (var parameterDataSource in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                bool isNortmalizationAllowed = CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode, _chartDataSource.ChartType, parameterDataSource.GetUnitsCode());
                Tuple<float, float> minmaxValue = CalculateYMinMax(parameterDataSource, isNortmalizationAllowed);
                if (minmaxValue != null && maxValue < minmaxValue.Item2)
                {
                    maxValue = minmaxValue.Item2;
                }
            }
            if (maxValue == float.MinValue)
            {
                maxValue = 0;
            }

            maxValue = maxValue * DEFAULT_AXIX_Y_MAX_MARGIN;
            _currentYMax = maxValue;
        }

        /// <summary>
        /// A supplied max replaces _currentYMax only when it is larger; otherwise the axis runs
        /// from 0 to _currentYMax.
        /// </summary>
        protected void SetMinMaxAxisYWholeRange(PolarDiagram diagram, float? max = null)
        {
            if (max.HasValue && max.Value > _currentYMax)
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, max.Value);
            }
            else
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(0, _currentYMax);
            }
        }

        /// <summary>
        /// Returns null when the data is not SeriesData; when normalized, both ends are rescaled to
        /// percent of nominal, for example 0 to 460 with nominal 230 becomes 0 to 200.
        /// </summary>
        protected Tuple<float, float> CalculateYMinMax(MeasurementParameterDataSource parameterDataSource, bool isNormalized)
        {
            Tuple<float, float> result = null;

            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                result = seriesData.GetMinMaxOfMaxPointsValues();
            }

            if (isNormalized && result != null)
            {
                var oldMin = result.Item1;
                var oldMax = result.Item2;
                var newMin = oldMin / seriesData.Nominal * 100f;
                var newMax = oldMax / seriesData.Nominal * 100f;

                result = new Tuple<float, float>(newMin, newMax);
            }

            return result;
        }

        /// <summary>
        /// Chart status is derived from the whole list of parameter series data sources.
        /// </summary>
        protected override ChartDataStatus SetChartStatus()
        {
            var ret = this.ParameterChartDataSource.GetAllParameterSeriesDataSourceList().SetChartStatus();
            return ret;
        }

    }
}
