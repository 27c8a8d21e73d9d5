using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;

namespace FENROBEX.PQZIP.Records
{
    /// <summary>
    /// This is the parent class for the the three types of events
    /// that can be stored in an event record:  Metering,
    /// PQ, and System.
    /// </summary>
    public class EventRecord : Record
    {
        #region Constants
        /// <summary>
        /// Only the parameterless constructor assigns this type; the other constructors leave
        /// RecordType at 0.
        /// </summary>
        public const int RECORD_TYPE = 5;
        public const int EVENT_HEADER_LENGTH = 10;
        #endregion
        #region Private and Protected Members
        private EventBase _RawEventData;
        protected EventCode _EventCode;
        protected long _StartTime;
        protected long _EndTime;
        #endregion

        #region Public Properties
        public EventBase RawEventData
        {
            get { return _RawEventData; }
        }

        public EventCode EventCode
        {
            get { return _EventCode; }
        }

        public long StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public long EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        #endregion

        #region Constructors

        public EventRecord()
        {
            _RecordType = RECORD_TYPE;
        }

        /// <summary>
        /// Does not set RecordType or the times; callers fill StartTime and EndTime afterwards.
        /// </summary>
        public EventRecord(EventCode code)
            : this()
        {
            _EventCode = code;
        }

        /// <summary>
        /// Keeps the stored event as RawEventData; an index outside the collection fails in the
        /// indexer.
        /// </summary>
        public EventRecord(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, int eventIndex)
            : this()
        {
            _RawEventData = events[eventIndex];
            _EventCode = events[eventIndex].Code;
        }

        #endregion
    }

    /// <summary>
    /// This class is used to record Metering Events in the
    /// PQZIP format.
    /// 
    /// This is the parent class for all the different
    /// Metering types that are fixed length.
    /// </summary>
    public class MeteringEventRecord : EventRecord
    {
        #region Private and Protected Members
        /// <summary>
        /// A ushort metering code, kept apart from the EventCode enum held by the base class.
        /// </summary>
        protected ushort _MeteringEventCode;
        #endregion

        #region Properties
        public ushort MeteringEventCode
        {
            get { return _MeteringEventCode; }
        }
        #endregion

        #region Constructors
        public MeteringEventRecord()
        {
        }

        public MeteringEventRecord(ushort code)
        {
            _MeteringEventCode = code;
        }
        #endregion
    }
}
