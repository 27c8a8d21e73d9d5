namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Dual pane ViewType
    /// </summary>
    public enum DualPaneViewType
    {
        /// <summary>
        /// Role of each view in a dual-pane layout.
        /// </summary>
        Master,
        Slave,
        // Names the server and other parts use.
        SingleView,
        NormalView,
        TimeSynch,
        PositionSynch,
        Regular,
        Inverted
    }
}
