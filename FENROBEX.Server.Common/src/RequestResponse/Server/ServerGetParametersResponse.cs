/*
 * Data contract response types that fix the generic parameter response to ServerParameter. The
 * default-parameters type adds no members of its own.
 */
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
    public class ServerGetParametersResponse : GetParametersResponse<ServerParameter>
    {
    }

    [DataContract]
    public class ServerGetDefaultParametersResponse : ServerGetParametersResponse
    {
    }
}
