/*
 * Holds the shared sizing defaults for the export, namely a point count, the DPI values, a grid
 * margin and image sizes in pixels. The fields that are not readonly can be changed at runtime by
 * any code.
 */
namespace FENROBEX.Tasks.ExportBasedOnTemplateTask
{
    public static class Globals
    {
        public const int DEFAULT_NUMBER_OF_WISHED_POINTS = 300;

        public static readonly float DEFAULT_DPI = 300;
        public static readonly float DEFAULT_DPI_RATIO = 25 / 8f;
        /// <summary>
        /// 25 / 8f is 3.125, and 15 * 3.125 gives 46.875, which the int cast truncates to 46.
        /// </summary>
        public static readonly int EXPORT_GRID_HEIGHT_MARGIN = (int)(15 * DEFAULT_DPI_RATIO);

        public static int ImageWidthInPx = 600;
        public static int ImageHeightInPx = 300;

        public static int ExportImageWidthInPx = 600;
        public static int ExportImageHeightInPx = 400;

        public static int ExportViewImageWidthInPx = 600;
        public static int ExportViewImageHeightInPx = 800;

        public static int ScatterParametersChartAggregationFactor = 10;
    }
}
