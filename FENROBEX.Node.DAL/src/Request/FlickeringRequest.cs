using System;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    /// <summary>
    /// Represents a request for flickering data.
    /// </summary>
    public class FlickeringRequest : DALRequest
    {
        private DateTime _StartTime;
        private DateTime _EndTime;
        private EventTimeOption _EventTimeOption;
        private Server.Common.Data.Enums.FlickeringType _FlickeringType;
        private Server.Common.Data.Codes.CodesPhase[] _Phases;

        /// <summary>
        /// Initialize the instance of the FlickeringRequest class.
        /// </summary>
        public FlickeringRequest ()
        {
            // Both times start at DateTime.MinValue, so a request with no times set still carries
            // that value rather than a null.
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            // The flickering type is left at its default enum value, since this constructor never
            // sets it.
            _EventTimeOption = EventTimeOption.EventOverlapsTimeRange;
            // A null phase array means no phases were chosen, which differs from an empty array;
            // readers of this request must check for null.
            _Phases = null;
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
        /// Gets or sets the flickering type of the data to be fetched.
        /// </summary>
        public Server.Common.Data.Enums.FlickeringType FlickeringType
        {
            get { return _FlickeringType; }
            set { _FlickeringType = value; }
        }

        /// <summary>
        /// Gets or sets the phases of the data to be fetched.
        /// </summary>
        public Server.Common.Data.Codes.CodesPhase[] Phases
        {
            get { return _Phases; }
            set { _Phases = value; }
        }

    }
}
