using System;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    /// <summary>
    /// Represents a request for compliance data.
    /// </summary>
    public class ComplianceRequest : DALRequest
    {
        private DateTime _StartTime;
        private DateTime _EndTime;
        private EventTimeOption _EventTimeOption;
        private CodeComplianceStandard _Standard;

        /// <summary>
        /// Initialize the instance of the ComplianceRequest class.
        /// </summary>
        public ComplianceRequest ()
        {
            // Both times start at DateTime.MinValue, so a request with no times set still carries
            // that value rather than a null.
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            // The standard is left at its default enum value, since this constructor never sets
            // it.
            _EventTimeOption = EventTimeOption.EventOverlapsTimeRange;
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
        /// Gets or sets the event time option of the data to be fetched.
        /// </summary>
        public EventTimeOption EventTimeOption
        {
            get { return _EventTimeOption; }
            set { _EventTimeOption = value; }
        }

        /// <summary>
        /// Gets or sets the compliance standard of the data to be fetched.
        /// </summary>
        public CodeComplianceStandard Standard
        {
            get { return _Standard; }
            set { _Standard = value; }
        }
    }
}
