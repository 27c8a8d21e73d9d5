namespace FENROBEX.CommonUI
{
    /// <summary>
    /// Translation keys the chart tools panels use (each constant is its own key).
    /// </summary>
    public static class LanguageToken
    {
        public const string Investigation_Chart_ToolsPanel_Export = "Investigation_Chart_ToolsPanel_Export";
        public const string Investigation_Chart_ToolsPanel_ExportChartToWord = "Investigation_Chart_ToolsPanel_ExportChartToWord";
        public const string Investigation_Chart_ToolsPanel_ExportChartToExcel = "Investigation_Chart_ToolsPanel_ExportChartToExcel";
        public const string Investigation_Chart_ToolsPanel_CopyChartToClipboard = "Investigation_Chart_ToolsPanel_CopyChartToClipboard";
    }
}
