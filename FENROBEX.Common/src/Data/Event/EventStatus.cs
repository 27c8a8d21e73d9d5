namespace FENROBEX.Common.Data.Event
{
    /// <summary>Enumeration of all available event validation</summary>
    public enum EventStatus
    {
        /// <summary>
        /// Valid is zero, so an event with an unset status counts as valid.
        /// </summary>
        Valid  = 0,
        Ignore = 1
    }
}
