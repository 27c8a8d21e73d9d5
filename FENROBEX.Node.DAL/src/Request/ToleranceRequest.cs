using System;
using System.Collections.Generic;

using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DAL.Request
{
    ///<summary>
    /// Describes a tolerance request to database representation of binary data
    ///</summary>
    public class ToleranceRequest : DALRequest
    {

        private DateTime _StartTime;
        private DateTime _EndTime;
        private List<BinaryParameter> _Parameters;


        /// <summary>
        /// Creates a new request for the tolerance data 
        /// </summary>
        public ToleranceRequest ()
        {
            // DateTime.MinValue marks an unset time. Nothing here checks that StartTime comes
            // before EndTime.
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            _Parameters = new List<BinaryParameter>();
        }

        /// <summary>
        /// Gets the item End Time
        /// </summary>
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        /// <summary>
        /// Gets the item Start Time
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        /// <summary>
        /// Adds a parameter to the request if it is not already present
        /// </summary>
        public void AddParameter(BinaryParameter prmParam)
        {
            // Duplicates are ignored and first-insertion order is kept. Contains is a linear scan,
            // which is fine for short parameter lists.
            if (!_Parameters.Contains(prmParam))
            {
                _Parameters.Add(prmParam);
            }
        }


        /// <summary>
        /// Gets the requested parameters
        /// </summary>
        public ICollection<BinaryParameter> Parameters
        {
            // Callers cannot modify the list through this wrapper. The wrapper still shows
            // parameters added later through AddParameter.
            get { return _Parameters.AsReadOnly(); }
        }

    }

}
