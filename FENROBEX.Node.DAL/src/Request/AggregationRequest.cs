using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    /// <summary>
    /// Represents a request for summaries.
    /// </summary>
    public class AggregationRequest : DALRequest
    {
        private DateTime _StartTime;
        private DateTime _EndTime;
        /// <summary>
        /// The list holds no duplicates, because AddCode is the only way in and it skips codes
        /// already present.
        /// </summary>
        private List<ParameterCode> _Codes;
        private Common.Data.SummaryResolution _Resolution;
        /// <summary>
        /// The aggregation type is left at its default enum value, since the constructor never sets
        /// it.
        /// </summary>
        private CodesAggregationType _Aggregation;
        private bool _OptimizeQuery;

        /// <summary>
        /// Initialize a new instance of the AggregationRequest class.
        /// </summary>
        public AggregationRequest()
        {
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            _Codes = new List<ParameterCode>();
            // Unless it is changed, the resolution is five-minute summaries and query optimization
            // is off.
            _Resolution = Common.Data.SummaryResolution.Summary2;
            _OptimizeQuery = false;
        }

        /// <summary>
        /// Gets the summaries parameters codes to fetch.
        /// </summary>
        public ICollection<ParameterCode> Codes
        {
            // Callers get a read-only wrapper over the live list, so they see later AddCode calls
            // but cannot add or remove codes themselves.
            get { return _Codes.AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets the start time of the data to be fetched.
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        /// <summary>
        /// Gets or sets the end time of the data to be fetched.
        /// </summary>
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        /// <summary>
        /// Gets or sets the resolution of the data to be fetched.
        /// </summary>
        public Common.Data.SummaryResolution Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }

        /// <summary>
        /// Gets or sets the requested aggregation type of the match data.
        /// </summary>
        public Server.Common.Data.Codes.CodesAggregationType Aggregation
        {
            get { return _Aggregation; }
            set { _Aggregation = value; }
        }

        /// <summary>
        /// Gets and sets a value determining whether to optimize the query or not.
        /// </summary>
        public bool OptimizeQuery
        {
            get { return _OptimizeQuery; }
            set { _OptimizeQuery = value; }
        }

        /// <summary>
        /// Adds a summary parameter code to this summary request, in order to fetch it from the database.
        /// </summary>
        /// <param name="code">The code to fetch.</param>
        public void AddCode(ParameterCode code)
        {
            // Duplicates are found through Contains, which uses the ParameterCode equality; adding
            // the same code twice leaves one entry.
            if (!_Codes.Contains(code))
                _Codes.Add(code);
        }        
    }
}
