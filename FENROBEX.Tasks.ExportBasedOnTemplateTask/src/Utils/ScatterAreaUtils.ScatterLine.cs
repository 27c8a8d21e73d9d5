using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraCharts;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils
{
    public static partial class ScatterAreaUtils
    {
        /// <summary>
        /// Builds the line series that outlines a region: its points are joined in the order they are added, on the
        /// numerical tick-count scale the region areas use, in the given color (the chart's own when none) and dash
        /// style, and it stays out of the legend, tooltips, crosshair and labels like CreateRangeAreaSeries, without
        /// markers. (Written here: the part of the class that held it is missing.)
        /// </summary>
        private static Series CreateScatterLineSeries(string seriesName, Color? color = null, DashStyle dashStyle = DashStyle.Solid)
        {
            var lineSeries = new Series(seriesName, ViewType.Line);
            lineSeries.CrosshairLabelPattern = "";
            lineSeries.ArgumentScaleType = ScaleType.Numerical;
            lineSeries.ShowInLegend = false;
            lineSeries.ToolTipEnabled = DefaultBoolean.False;
            lineSeries.CrosshairEnabled = DefaultBoolean.False;
            lineSeries.LabelsVisibility = DefaultBoolean.False;

            LineSeriesView view = lineSeries.View as LineSeriesView;
            view.MarkerVisibility = DefaultBoolean.False;
            view.LineStyle.DashStyle = dashStyle;
            if (color.HasValue)
            {
                view.Color = color.Value;
            }
            return lineSeries;
        }
    }
}
