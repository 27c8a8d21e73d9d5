namespace FENROBEX.Server.Components.Enums
{
    /// <summary>
    /// Represents the possible states of the report:
    /// <list type="BULLET">
    /// <item><description>unknown,</description></item>
    /// <item><description>enabled,</description></item> 
    /// <item><description>disabled,</description></item> 
    /// <item><description>not supported.</description></item> 
    /// </list>
    /// </summary>
    public enum ReportEnum
    {
        /// <summary>
        /// UnknownState comes first, so an unassigned report state reads as unknown. The later
        /// codes follow declaration order.
        /// </summary>
        UnknownState,
        ReportEnabled,
        ReportDisabled,
        NotSupported
    }
}
