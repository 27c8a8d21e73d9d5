using System.ServiceModel;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// The contract the manager's service host serves: the whole IPQSManager contract, whose GetVersion and
    /// GetServerDescriptor FENROBEXProxyVersion uses to learn which proxy version to build and whose other operations
    /// FENROBEXManagerProxy calls.
    /// </summary>
    [ServiceContractAttribute(Namespace = "FENROBEXManager")]
    public interface IPQSProxyManager : IPQSManager
    {
    }
}
