/*
 * Closes the generic set-parameters response over server parameters and adds no members of its own
 * to the data contract.
 */
namespace FENROBEX.Server.Common.RequestResponse.Server
{
    using System.Runtime.Serialization;

    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.Server;

    [DataContract]
    public class ServerSetParametersResponse : SetParametersResponse<ServerParameter>
    {
    }
}
