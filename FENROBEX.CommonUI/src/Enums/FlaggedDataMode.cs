using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies whether flagged data is included in the chart
    /// </summary>
    public enum FlaggedDataMode
    {
        /// <summary>
        /// Include flagged data
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_Chart_ToolsPanel_IncludeFlaggedDataMenuItemTitle", "Include flagged data")]
        IncludeFlaggedData = 0,

        /// <summary>
        /// Exclude flagged data
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_Chart_ToolsPanel_ExcludeFlaggedDataMenuItemTitle", "Exclude flagged data")]
        ExcludeFlaggedData = 1,
        // Names the server and other parts use.
        Mark = 2,
        IncludeFlags = 3,
        Bypassed = 4,
        SHOW = 5,
    }
}
