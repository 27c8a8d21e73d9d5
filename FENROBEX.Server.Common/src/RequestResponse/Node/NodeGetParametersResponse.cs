/*
 * Response type for node parameter queries, carrying NodeParameter items; all behaviour comes from
 * the generic GetParametersResponse base.
 */
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Site;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    [DataContract()]
    public class NodeGetParametersResponse : RequestResponse.Common.GetParametersResponse<NodeParameter>
    {
        #region Constructors

        public NodeGetParametersResponse() : base() { }

        #endregion Constructors
    }
}
