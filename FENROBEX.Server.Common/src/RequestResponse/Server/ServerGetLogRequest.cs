using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Request message requesting log information page.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(ServerGetLogRequest))]
    public class ServerGetLogRequest : BaseRequest
    {
        private string _ParentPhysicalName;
        /// <summary>
        /// name of the parent component to retrieve logs for.
        /// </summary>
        [DataMember]
        public string ParentPhysicalName
        {
            get { return _ParentPhysicalName; }
            set { _ParentPhysicalName = value; }
        }

        private List<string> _PhysicalNames;
        /// <summary>
        /// Physical names of the components to retrieve logs for.
        /// </summary>
        [DataMember]
        public List<string> PhysicalNames
        {
            get { return _PhysicalNames; }
            set { _PhysicalNames = value; }
        }

        private Nullable<DateTime> _StartDateTime;
        /// <summary>
        /// First time string to retrieve logs for.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> StartDateTime
        {
            get { return _StartDateTime; }
            set { _StartDateTime = value; }
        }

        private Nullable<DateTime> _EndDateTime;
        /// <summary>
        /// Last time string to retrieve logs for.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> EndDateTime
        {
            get { return _EndDateTime; }
            set { _EndDateTime = value; }
        }

        private Nullable<int> _MaxNumOfResults;
        /// <summary>
        /// Initial maximum number of results from start.
        /// </summary>
        [DataMember]
        public Nullable<int> MaxNumOfResults
        {
            get { return _MaxNumOfResults; }
            set { _MaxNumOfResults = value; }
        }

        private LogType _MinimumSeverity;
        [DataMember]
        public LogType MinimumSeverity
        {
            get { return _MinimumSeverity; }
            set { _MinimumSeverity = value; }
        }

        private List<string> _Keywords;
        [DataMember]
        public List<string> Keywords
        {
            get { return _Keywords; }
            set { _Keywords = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ServerGetLogRequest class.
        /// </summary>
        /// <param name="ID">Unique message ID</param>
        public ServerGetLogRequest(Guid ID)
            : base(ID)
        {
            // Defaults: no components, no keywords, and Information as the minimum severity.
            _PhysicalNames = new List<string>();
            _MinimumSeverity = LogType.Info;
            _Keywords = new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the ServerGetLogRequest class.
        /// </summary>
        /// <param name="ID"></param>
        public ServerGetLogRequest(Guid ID, List<string> Components, Nullable<DateTime> Start,
                                Nullable<DateTime> End, Nullable<int> MaxResults, LogType MinimumSeverity,
                                List<string> Keywords)
            : this(ID)
        {
            // AddRange throws ArgumentNullException when Components is null, because unlike
            // Keywords it is not checked.
            _PhysicalNames.AddRange(Components);
            _StartDateTime = Start;
            _EndDateTime = End;
            _MaxNumOfResults = MaxResults;
            _MinimumSeverity = MinimumSeverity;
            if (Keywords != null)
                _Keywords.AddRange(Keywords);
        }
    }
}
