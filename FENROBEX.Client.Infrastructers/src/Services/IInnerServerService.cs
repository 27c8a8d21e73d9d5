/*
 * Contract for sending identify requests and general requests to a server, each returning its
 * matching response type.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IInnerServerService 
    {
        IdentifyResponse IdentifyRequest(IdentifyRequest Request);
        FENROBEXResponse Request(FENROBEXRequest Request);
    }
}
