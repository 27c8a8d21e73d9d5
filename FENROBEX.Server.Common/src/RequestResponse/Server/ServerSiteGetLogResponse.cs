/*
 * Serializable log response that adds no members to ServerGetLogResponse. Its KnownType attributes
 * declare log records, LogType, LogTag, string lists and byte arrays to the serializer.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;
using FENROBEX.Server.Common.Server.Log;
using FENROBEX.Logger;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
    [KnownType(typeof(List<LogRecord>))]
    [KnownType(typeof(LogType))]
    [KnownType(typeof(LogTag))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(byte[]))]
    [KnownType(typeof(ServerSiteGetLogResponse))]
    public class ServerSiteGetLogResponse : ServerGetLogResponse
    {        
        public ServerSiteGetLogResponse()
        {
        }
    }
}
