using System;
using System.ServiceModel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// The part of the manager contract that any manager version answers: its version and its
    /// server descriptor. FENROBEXProxyVersion uses it to learn which proxy version to build.
    /// </summary>
    [ServiceContractAttribute(Namespace = "FENROBEXManager")]
    public interface IPQSProxyManager
    {
        /// <summary>
        /// Called to Get the Version of the Manager
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        Version GetVersion();

        /// <summary>
        /// Called to Get Server Descriptor Information
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor GetServerDescriptor();
    }
}
