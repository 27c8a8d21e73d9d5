using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Enums.Investigation
{
    /// <summary>
    /// Specifies different view display type.
    /// </summary>
    public enum ViewDisplayType
    {
        /// <summary>
        /// For display time based waveform.
        /// </summary>
        TimeBased = 0,

        /// <summary>
        /// For realtime display.
        /// </summary>
        RealTime,
        // Names the server and other parts use.
        ContinuesData,
        MasterSlave,
        Comtrade,
        None,
        Investigation,
        Table,
        Detailed,
        Regular,
        Profile,
        RTChart,
        Historical,
        Normal,
    }
}
