/*
 * Defines a response that carries a list of log records. The KnownType entries let the serializer
 * resolve the record list, the logger enums, string lists and byte arrays that may appear in it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using FENROBEX.Logger;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
    [KnownType(typeof(ServerGetLogResponse))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(LogType))]
    [KnownType(typeof(LogTag))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Server.Log.LogRecord>))]
    [KnownType(typeof(byte[]))]
    public class ServerGetLogResponse : IResponse
    {
        private List<FENROBEX.Server.Common.Server.Log.LogRecord> _LogRecords;


        [DataMember]
        public List<FENROBEX.Server.Common.Server.Log.LogRecord> LogRecords
        {
            get { return _LogRecords; }
            private set { _LogRecords = value; }
        }

        public ServerGetLogResponse()
            : base()
        {
            // A response built in code starts with an empty list, not null, and callers add
            // records through the getter because the setter is private.
            _LogRecords = new List<FENROBEX.Server.Common.Server.Log.LogRecord>();
        }
    }
}
