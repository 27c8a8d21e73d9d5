using System;
using System.ServiceModel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Proxy;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Minimal server contract with a string request and a version query, in the same FENROBEXServer
    /// namespace as IPQSServer.
    /// </summary>
    [ServiceContractAttribute(Namespace = "FENROBEXServer")]
    public interface IPQSServerProxyBase
        : IPQSProxyBase
    {
        /// <summary>
        /// Called to Make Request of FENROBEXServer Service
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string Request(string Request);

        /// <summary>
        /// Called to Get the Version of the Source
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        Version GetVersion();
    }
}
