/*
 * Binds the generic set-parameters request to node parameter keys and passes the ID straight to
 * the base constructor.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace FENROBEX.Server.Common.RequestResponse.Node
{
    [DataContract]
    public class NodeSetParametersRequest: Common.SetParametersRequest<FENROBEX.Server.Common.Node.NodeParameter>
    {
        public NodeSetParametersRequest(Guid ID) : base(ID) { }
    }
}
