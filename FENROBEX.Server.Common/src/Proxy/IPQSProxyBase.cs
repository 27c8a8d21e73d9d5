namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// Common type of every FENROBEX proxy (FENROBEXProxyBase, FENROBEXManagerProxy, the
    /// IPQSManager and IPQSServerProxyBase contracts), so a proxy factory can hand back any of
    /// them and the caller tests for the contract it needs.
    /// </summary>
    public interface IPQSProxyBase
    {
    }
}
