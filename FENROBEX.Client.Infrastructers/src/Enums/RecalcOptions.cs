namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Recalc options
    /// </summary>
    public enum RecalcOptions
    {
        /// <summary>
        /// Recalc all
        /// </summary>
        Overall,
        /// <summary>
        /// only compliance recalc
        /// </summary>
        Compliance,
        /// <summary>
        /// only events recalc
        /// </summary>
        Events,
        /// <summary>
        /// compliance and events recalc
        /// </summary>
        EventsAndCompliance,
        // Names the server and other parts use.
        ComplianceAndEvents
    }
}
