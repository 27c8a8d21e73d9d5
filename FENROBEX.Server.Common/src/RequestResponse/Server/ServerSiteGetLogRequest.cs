using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using FENROBEX.Logger;
using System.Xml.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// This class represent an instance of the data that will be sent as a contract to the server
    /// to request a specific Components log from server.
    /// The propoerties are extendable and the protocol between the server and this contract
    /// may be altered without the interface deed to explicitly defined.
    /// </summary>
    [DataContract]
    [KnownType(typeof(System.Collections.Generic.List<string>))]
    [KnownType(typeof(ServerSiteGetLogRequest))]
    public class ServerSiteGetLogRequest : ServerGetLogRequest
    {
        #region Ctor

        /// <summary>
        /// This is the object that hosts the request information that is needed to get the log from requested site
        /// </summary>
        public ServerSiteGetLogRequest(Guid ID)
            : base(ID)
        {

        }

        /// <summary>
        /// This is the overloaded Ctor declaration that accepts the log filter parameters.
        /// Only the ID is passed on; the remaining parameters are not used.
        /// </summary>
        public ServerSiteGetLogRequest(Guid ID, List<string> Components, DateTime? Start, DateTime? End, int? MaxResults
                                        , LogType MinimumSeverity, List<string> Keywords) :
            this(ID)
        {

        }
        #endregion

    }
}
