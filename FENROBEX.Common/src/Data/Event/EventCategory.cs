namespace FENROBEX.Common.Data.Event
{
    /// <summary>Enumeration of all available event categories</summary>
    public enum EventCategory
    {
        /// <summary>
        /// Zero is the default for an unset category.
        /// </summary>
        Unknwon = 0,    
        Cat1,
        Cat2,
        Cat3

    }
}
