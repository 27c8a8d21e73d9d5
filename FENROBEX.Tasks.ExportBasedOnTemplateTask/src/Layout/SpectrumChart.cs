/*
 * Builds a harmonic spectrum chart on top of the common parameters chart. BuildChart takes the
 * base chart, pads the X axis and replaces its labels with harmonic numbers at a step picked from
 * the visible range, while CalculateAxisLabels returns no labels so CreateAxisXCustomLabels places
 * all X labels. UpdateNumberOfPointsInChart sizes the chart from the highest harmonic number found
 * among the parameter data sources, and IsDataExist decides whether any points exist at all.
 */
using System.Collections.Generic;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Translator;
using System.Linq;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    /// <summary>
    /// Describes Spectrum chart type
    /// </summary>
    public class SpectrumChart : ParametersChart
    {
        #region Constructors/Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SpectrumChart"/> class.
        /// </summary>
        /// <param name="chartData">Chart data source</param>
        /// <param name="taskConfigurations">Task configurations</param>
        public SpectrumChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations)
            : base(chartData, taskConfigurations)
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Builds Xtra chart
        /// </summary>
        /// <returns>XRChart With data</returns>
        protected override XRChart BuildChart()
        {
            XRChart chart = base.BuildChart();
            // A missing chart or diagram yields null, so callers get no chart.
            if (chart == null || chart.Diagram == null)
            {
                return null;
            }

            XYDiagram diagram = chart.Diagram as XYDiagram;
            if (diagram.AxisX != null)
            {
                if (diagram.AxisX.WholeRange != null)
                {
                    // A fixed side margin of 0.4 axis units on both ranges keeps the first and
                    // last harmonic from sitting on the axis edge.
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.4;
                }

                if (diagram.AxisX.VisualRange != null)
                {
                    diagram.AxisX.VisualRange.SideMarginsValue = 0.4;
                    // Labels are computed from the visual range, so they are only created when a
                    // visual range exists.
                    CreateAxisXCustomLabels(diagram);
                }
            }

            return chart;
        }

        /// <summary>
        /// Calculates axis labels.
        /// Used only for SPECTRUM CHART type.
        /// </summary>
        /// <param name="minValue">Min value of the axis</param>
        /// <param name="maxValue">Max value of the axis</param>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            // see CreateAxisXCustomLabels
            return new List<CustomAxisLabel>();
        }

        /// <summary>
        /// Calculates value of the maximum number of points in chart based on current resolution
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            // With no points in any source the chart is sized to zero points.
            if (IsDataExist())
            {
                int maxHarmonicNum = 0;
                foreach (MeasurementParameterDataSource pDataSource in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
                {
                    // For each source MaximumHarmonicNum is used when present, otherwise
                    // HarmonicNum; a source with neither does not change the maximum.
                    if (pDataSource.Parameter.MaximumHarmonicNum != null)
                    {
                        maxHarmonicNum = pDataSource.Parameter.MaximumHarmonicNum.Value > maxHarmonicNum ? pDataSource.Parameter.MaximumHarmonicNum.Value : maxHarmonicNum;
                    }
                    else if (pDataSource.Parameter.HarmonicNum != null)
                    {
                        maxHarmonicNum = pDataSource.Parameter.HarmonicNum.Value > maxHarmonicNum ? pDataSource.Parameter.HarmonicNum.Value : maxHarmonicNum;
                    }
                }

                // One extra point makes room for harmonic 0 next to harmonics 1 to N; for example
                // a highest harmonic of 50 gives 51 points.
                _chartNumberOfPoints = maxHarmonicNum + 1;
            }
            else
            {
                _chartNumberOfPoints = 0;
            }
        }

        /// <summary>
        /// Creates custom axis X labels.
        /// Every 1 Harmonic need to be displayed.
        /// </summary>
        /// <param name="Diagram">Diagram axis</param>
        private void CreateAxisXCustomLabels(XYDiagram Diagram)
        {
            Diagram.AxisX.CustomLabels.Clear();
            double max;
            // The range values are parsed from their text form; a failed parse leaves the bound at
            // 0.
            double.TryParse(Diagram.AxisX.VisualRange.MaxValue.ToString(), out max);
            double min;
            double.TryParse(Diagram.AxisX.VisualRange.MinValue.ToString(), out min);

            // One tenth of the visible span is the label spacing that gives about ten labels; it
            // is rounded to the nearest of 1, 2, 3, 5, 10, 20 or 50.
            double rez = (max - min) / 10.0d;

            int step = 1;
            if (rez < 1.5)
            {
                step = 1;
            }
            else if (rez < 2.5)
            {
                step = 2;
            }
            else if (rez < 3.5)
            {
                step = 3;
            }
            else if (rez < 7.5)
            {
                step = 5;
            }
            else if (rez < 15)
            {
                step = 10;
            }
            else if (rez < 40)
            {
                step = 20;
            }
            else
            {
                step = 50;
            }

            // Labels start at harmonic 0 whatever the axis minimum is, and the loop stops below
            // max; for example a range of 0 to 50 gives rez 5, step 5 and labels 0, 5 up to 45.
            for (int i = 0; i < max; i = i + step)
            {
                Diagram.AxisX.CustomLabels.Add(new CustomAxisLabel(i.ToString(), i));
            }
        }

        /// <summary>
        /// Determines whether X or Y data exists for the specified parameter
        /// </summary>
        /// <returns>True if exists, otherwise false.</returns>
        protected bool IsDataExist()
        {
            bool isExist = false;

            // A null data source or an empty source list means no data.
            if (ParameterChartDataSource == null || ParameterChartDataSource.GetAllParameterSeriesDataSourceList().Count() == 0)
            {
                return isExist;
            }

            // True as soon as one source has SeriesData with at least one point; sources whose
            // Data is another type are not counted.
            foreach (MeasurementParameterDataSource pDataSource in ParameterChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                SeriesData pData = pDataSource.Data as SeriesData;
                if (pData != null && pData.Points.Count > 0)
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }
        #endregion
    }
}
