namespace FENROBEX.Server.Common.Data.Event
{
    /// <summary>
    /// Values are spaced by tens so new sources can be placed between them.
    /// </summary>
    public enum EventSourceType
    {
        /// <summary> "G4K" </summary>
        G4K = 10,
        /// <summary> "FENROBEX Node" </summary>
        PNode = 20,
        /// <summary> "FENROBEX Virtual Node" </summary>
        VNode = 30,
        /// <summary> "FENROBEX Site" </summary>
        Site = 40
    }
}
