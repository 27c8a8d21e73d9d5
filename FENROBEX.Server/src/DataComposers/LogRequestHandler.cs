/*
 * Answers a server log request by passing its physical names, time range, result limit, minimum
 * severity and keywords to the server's GetLogEntries and adding every returned record to a new
 * response.
 */
using FENROBEX.Server.Common.RequestResponse.Server;
using FENROBEX.Server.Common.Server.Log;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using System.Collections.Generic;

namespace FENROBEX.Server.DataComposers
{
    public static class LogRequestHandler
    {
        public static ServerGetLogResponse GetLogEntries(ServerGetLogRequest Request, FENROBEXServer Server)
        {
            ServerGetLogResponse Response = new ServerGetLogResponse();

            Response.LogRecords.AddRange( Server.GetLogEntries(Request.PhysicalNames, Request.StartDateTime,
                Request.EndDateTime, Request.MaxNumOfResults, Request.MinimumSeverity, Request.Keywords) );
            
            return Response;
        }
    }
}
