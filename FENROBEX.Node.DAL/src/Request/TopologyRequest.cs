/*
 * Request that extends DALRequest and adds only a public Time field.
 */
#region Imports

using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.Codes;
#endregion

namespace FENROBEX.Node.DAL.Request
{
    public class TopologyRequest : DALRequest
    {
        public long Time;
    }
}
