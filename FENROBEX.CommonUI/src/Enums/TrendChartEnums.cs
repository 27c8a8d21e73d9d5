using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies different gallery types.
    /// </summary>
    public enum GalleryType
    {
        /// <summary>
        /// For graph with bar type gallery.
        /// </summary>
        Bar = 0,

        /// <summary>
        /// For graph with line type gallery.
        /// </summary>
        Line = 1,

        /// <summary>
        /// For graph with area type gallery.
        /// </summary>
        Area = 2,
        // Names the server and other parts use.
        Bars = 3,
        SteppedLine = 4,
        SteppedArea = 5,
        RANGEAREA = 6,
    }

    /// <summary>
    /// Specifies list of the trend chart horizontal crosshair mode
    /// </summary>
    public enum TrendChartHorizontalCrosshairMode
    {
        /// <summary>
        /// Enable shows both crosshair lines. It is 0, so it is the default mode.
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_TrendChartHorizontalCrosshairMode_Enable", "Vertical + Horizontal")]
        Enable = 0,

        /// <summary>
        /// Disable drops only the horizontal line. The vertical crosshair is shown in both modes.
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_TrendChartHorizontalCursorMode_Disable", "Vertical")]
        Disable = 1,
        ShowCurrentPointBorder,
        // Names the server and other parts use.
        HORIZONTAL,
        VERTICAL,
        Vertical,
        VerticalAndHorizontal,
        VerticalWithHorizontal
    }
}
