/*
 * Selects the chart builder that matches a compliance datasource's chart type. Creating a builder
 * already touches the chart, because every builder subscribes to its crosshair event and some
 * constructors change its diagram. The caller must therefore clean up the previous builder first.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.PQModule.Data;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    public static class ChartBuilderFactory
    {
        /// <summary>
        /// ds and ds.ChartSummary must be non-null, because the switch reads ChartType from them
        /// directly.
        /// </summary>
        public static ChartBuilderBase CreateBuilder(ComplianceParameterDatasource ds,
            DevExpress.Xpf.Charts.ChartControl chart)
        {
            switch (ds.ChartSummary.ChartType)
            {
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ComplianceStatisticChart:
                    // Only the statistic builder receives the datasource at construction; the
                    // others get it later through BuildChart.
                    return new StatisticChartBuilder(chart, ds);
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.MeasurementParameters:
                    return new MeasurementParametersChartBuilder(chart);
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.Harmonic:
                    return new HarmonicChartBuilder(chart);
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.Event:
                    return new EventChartBuilder(chart);
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.SlidingWindow:
                    return new SlidingWindowChartBuilder(chart);
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotMagnitude:
                // All seven scatter variants share one builder class, which is told the exact type
                // so it can tell them apart.
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotSeverity:
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotDuration:
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotDurationOverMagnitude:
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotDurationOverSeverity:
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotSeverityOverDuration:
                case FENROBEX.PowerQuality.Enums.ChartTypeEnum.ScatterPlotSeveritySquareOverDuration:
                    return new ScatterChartBuilder(chart, ds.ChartSummary.ChartType, 3);
                default:
                    // Null means the type has no builder; ChartBehavior then simply draws nothing.
                    return null;
            }

        }
    }
}
