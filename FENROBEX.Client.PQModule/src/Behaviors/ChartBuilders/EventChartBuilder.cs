/*
 * Draws event counts as a 3D bar chart, one bar series for each event parameter in the datasource.
 * The constructor makes sure the chart holds an XYDiagram3D. BuildChart clears the previous series
 * and axes, adds a BarSeries3D with a point for each time range, and then fixes the Y axis from
 * zero up to the largest reported event maximum. Tooltips come from each series' point pattern, so
 * SetToolTip leaves the crosshair unchanged.
 */
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.PQModule.Controllers;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    public class EventChartBuilder : ChartBuilderBase
    {
        public EventChartBuilder(ChartControl chart)
            : base(chart)
        {
            _chart.Tag = Visibility.Collapsed;

            // Setup 3D diagram
            if (_chart.Diagram == null || !(_chart.Diagram is DevExpress.Xpf.Charts.XYDiagram3D))
            {
                _chart.Diagram = null;
                var diagram = new XYDiagram3D();
                _chart.Diagram = diagram;
                diagram.SeriesPadding = 0.5;
                diagram.SeriesDistance = 1;
                diagram.ZoomPercent = 120;
                diagram.RuntimeRotation = false;
                diagram.VerticalScrollPercent = 10;
            }

            // Reports EventSummary, while the factory creates this builder for the Event chart
            // type.
            this.DataSourceType = FENROBEX.PowerQuality.Enums.ChartTypeEnum.EventSummary;
        }

        /// <summary>
        /// Build event chart - 3D Bar chart
        /// </summary>
        /// <param name="complianceParameterDatasource"></param>
        public override void BuildChart(ComplianceParameterDatasource complianceParameterDatasource)
        {
            ClearCharts();

            int i = 1;
            XYDiagram3D diagram = _chart.Diagram as XYDiagram3D;
            try
            {
                // Collect all min and max values
                int allMax = 10;
                int allMin = 0;
                foreach (var parameter in complianceParameterDatasource.Parameters)
                {
                    PQEventDatasource parameterData = parameter as PQEventDatasource;
                    // Parameters of any other type are skipped and do not consume a series number,
                    // so names stay Series1, Series2 and so on.
                    if (parameterData == null)
                        continue;
                    BarSeries3D line = new BarSeries3D();
                    line.Tag = parameterData;
                    line.Name = "Series" + i.ToString();
                    line.DisplayName = parameterData.Legend;
                    // Qualitative scale places each TimeRange as a separate category, in insertion
                    // order.
                    line.ArgumentScaleType = DevExpress.Xpf.Charts.ScaleType.Qualitative;
                    i++;
                    var eventText = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_Charts_EventChart_Events", "event(s)");
                    // With legend L1, argument T and a count of 3, the tooltip reads "L1 T  3
                    // event(s)" when the translation falls back to its default.
                    line.ToolTipPointPattern = parameterData.Legend + " {A}  {V:0} " + eventText;
                    foreach (ComplianceSummaryEventPoint point in parameterData.Points)
                    {
                        SeriesPoint pnt = new SeriesPoint();
                        pnt.Argument = point.TimeRange;
                        // A zero count is stored as 0.001, so no point carries an exact zero
                        // value; the {V:0} tooltip format still shows it as 0.
                        pnt.Value = point.Count == 0 ? 0.001 : point.Count;
                        line.Points.Add(pnt);
                    }
                    diagram.Series.Add(line);
                    if (parameterData.MaxNumberOfEvents >0)
                    {
                        allMax = parameterData.MaxNumberOfEvents > allMax ? parameterData.MaxNumberOfEvents : allMax;
                    }
                }

                // Setup diagram
                if (_chart.Legend == null)
                {
                    _chart.Legend = new Legend();
                }
                if (diagram.AxisY == null)
                {
                    // ClearCharts set AxisY to null, so on each build a new axis is created here.
                    diagram.AxisY = new AxisY3D();
                }
                diagram.AxisY.WholeRange = new Range();
                diagram.AxisY.WholeRange.SetMinMaxValues(allMin, allMax);

                _chart.Legend.Visibility = Visibility.Visible;

                _chart.Legend.HorizontalPosition = HorizontalPosition.RightOutside;
                _chart.Legend.VerticalPosition = VerticalPosition.TopOutside;
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Removes all series and both axes from a 3D diagram; any other diagram type is left
        /// untouched.
        /// </summary>
        private void ClearCharts()
        {
            XYDiagram3D diagram = _chart.Diagram as XYDiagram3D;
            if (diagram != null)
            {
                diagram.Series.Clear();
                diagram.AxisX = null;
                diagram.AxisY = null;
            }
        }

        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {
        }
    }
}
