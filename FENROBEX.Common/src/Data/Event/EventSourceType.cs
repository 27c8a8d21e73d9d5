namespace FENROBEX.Common.Data.Event
{
    /// <summary>Enumeration of all available event sources</summary>
    public enum EventSourceType
    {
        /// <summary>
        /// The values are spaced in tens, so they are stored numbers, not positions.
        /// </summary>
        G4K = 10,
        PNode = 20,
        VNode = 30,
        Site = 40
    }
}
