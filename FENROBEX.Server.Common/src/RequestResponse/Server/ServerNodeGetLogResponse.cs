/*
 * Subclasses the server log response without adding members. As a separate data contract it
 * serializes under its own type name, with the same known types as its base.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using FENROBEX.Logger;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(LogType))]
    [KnownType(typeof(LogTag))]
    [KnownType(typeof(ServerNodeGetLogResponse))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Server.Log.LogRecord>))]
    [KnownType(typeof(byte[]))]
    public class ServerNodeGetLogResponse : ServerGetLogResponse
    {
        public ServerNodeGetLogResponse()
            : base()
        {
        }
    }
}
