using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Polar chart screen fit mode
    /// </summary>
    public enum FitModeEnum
    {
        /// <summary>
        /// Charts will be adjusted according to the available screen size
        /// </summary>
        FitChartsToScreen = 0,

        /// <summary>
        /// Charts will be adjusted according to its size, scroll will be enabled
        /// </summary>
        BestFitAndEnableScrolling = 1,
        // Names the server and other parts use.
        Preview = 2,
        Full = 3,
        Fill = 4,
        Fit = 5,
        Normal = 6,
        Show_All = 7,
        Best_Fit = 8,
    }

    /// <summary>
    /// Indicates of the zero origin options
    /// </summary>
    public enum ZeroOriginEnum
    {
        /// <summary>
        /// 3 clock
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ZeroOriginEnum_ThreeOclock", "3 o'clock")]
        ThreeOclock = 0,

        /// <summary>
        /// 6 .clock
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ZeroOriginEnum_SixOClock", "6 o'clock")]
        SixOClock = 1,

        /// <summary>
        /// 9 clock
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ZeroOriginEnum_NineOclock", "9 o'clock")]
        NineOclock = 2,

        /// <summary>
        /// 12 clock.
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_ZeroOriginEnum_TwelveOclock", "12 o'clock")]
        TwelveOclock = 3,
        // Names the server and other parts use.
        North = 4,
        East = 5,
        South = 6,
        West = 7,
        Top = 8,
        Left = 9,
        Bottom = 10,
        Right = 11,
    }
}
