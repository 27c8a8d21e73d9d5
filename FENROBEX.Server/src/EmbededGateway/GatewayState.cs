namespace FENROBEX.Server.EmbededGateway
{
    /// <summary>
    /// Represents possible states of the gateway
    /// </summary>
    public enum GatewayState
    {
        /// <summary>
        /// Running comes first, so an unassigned state reads as Running.
        /// </summary>
        Running,
        Suspended,
        Closed,
        Error
    }
}
