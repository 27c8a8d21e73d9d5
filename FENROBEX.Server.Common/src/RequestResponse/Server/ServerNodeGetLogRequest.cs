using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.Server;


namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Request message requesting log information page.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(ServerNodeGetLogRequest))]
    public class ServerNodeGetLogRequest : ServerGetLogRequest
    {
        /// <summary>
        /// Initializes a new instance of the ServerNodeGetLogRequest class.
        /// </summary>
        /// <param name="ID"></param>
        public ServerNodeGetLogRequest(Guid ID)
            : base(ID) 
        {
        }
        /// <summary>
        /// Initializes a new instance of the ServerNodeGetLogRequest class.
        /// </summary>
        /// <param name="ID"></param>
        public ServerNodeGetLogRequest(Guid ID, List<string> Components, Nullable<DateTime> Start,
                                Nullable<DateTime> End, Nullable<int> MaxResults, LogType MinimumSeverity,
                                List<string> Keywords)
            : this(ID)
        {
            // Here a null Components list is skipped, unlike the base constructor. This
            // constructor chains to this(ID), so the base constructor that takes a list is not
            // called.
            if (Components != null)
                PhysicalNames.AddRange(Components);
            StartDateTime = Start;
            EndDateTime = End;
            MaxNumOfResults = MaxResults;
            this.MinimumSeverity = MinimumSeverity;
            if (Keywords != null)
                this.Keywords.AddRange(Keywords);
        }
    }
}
