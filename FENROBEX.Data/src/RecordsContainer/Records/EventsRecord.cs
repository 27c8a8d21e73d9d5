/*
 * Carries a set of events together with the time range, request type, status and a reported count
 * of entire events that describe them. AddEvent, RemoveEvent and isEventExists all hand off to the
 * held EventsContainer, while GetEventsContainer and GetEvent read from it. Equals checks the
 * scalar fields first, then the event containers, and then defers to the base record check.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class EventsRecord : FENROBEXRecordBase
    {
        private EventRequestTypeEnum _eventRequestType;
        private long _startTime;
        private long _endTime;
        /// <summary>
        /// Stored as given and changed only through its property; nothing in this class ties it to
        /// how many events the container actually holds.
        /// </summary>
        private UInt32 _numberOfEntireEvents;
        private EventsContainer _events;
        private PQZStatus _status;

        /// <summary>
        /// Status-only form: the times and the entire-events count start at 0, the request type at
        /// BASIC_EVENT_STRUCTURE, and the event container empty.
        /// </summary>
        public EventsRecord(Guid? objectID, PQZStatus status) : base (objectID, RecordType.Events)
        {
            this._startTime = 0;
            this._endTime = 0;
            this._numberOfEntireEvents = 0;
            this._eventRequestType = EventRequestTypeEnum.BASIC_EVENT_STRUCTURE;
            this._events = new EventsContainer();
            this._status = status;
        }

        /// <summary>
        /// Uses the same request type and empty container as the status-only form, but takes the
        /// caller's time range and count.
        /// </summary>
        public EventsRecord(Guid? objectID, PQZStatus status, long startTime, long endTime, UInt32 numberOfEntireEvents) : base(objectID, RecordType.Events)
        {
            this._startTime = startTime;
            this._endTime = endTime;
            this._numberOfEntireEvents = numberOfEntireEvents;
            this._eventRequestType = EventRequestTypeEnum.BASIC_EVENT_STRUCTURE;
            this._events = new EventsContainer();
            this._status = status;
        }

        /// <summary>
        /// This is the only constructor that lets the caller choose the request type and supply an
        /// existing event container instead of an empty one.
        /// </summary>
        public EventsRecord(Guid? objectID, PQZStatus status, long startTime, long endTime, EventRequestTypeEnum eventRequestType, UInt32 numberOfEntireEvents, EventsContainer events)
            : base(objectID, RecordType.Events)
        {
            this._startTime = startTime;
            this._endTime = endTime;
            this._numberOfEntireEvents = numberOfEntireEvents;
            this._events = events;
            this._eventRequestType = eventRequestType;
            this._status = status;
        }

        #region Property

        /// <summary>
        /// Get/Set _eventRequestType value
        /// </summary>
        public EventRequestTypeEnum EventRequestType
        {
            get { return _eventRequestType; }
            set { _eventRequestType = value; }
        }

        /// <summary>
        /// Gt/Set _startTime value
        /// </summary>
        public long StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Gt/Set _endTime value
        /// </summary>
        public long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// Gt/Set _numberOfEntireEvents value
        /// </summary>
        public uint NumberOfEntireEvents
        {
            get { return _numberOfEntireEvents; }
            set { _numberOfEntireEvents = value; }
        }

        /// <summary>
        /// Gt/Set _status value
        /// </summary>
        public PQZStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }



        #endregion //Property

        #region Methods

        /// <summary>
        /// Add event to container. return false if event already exist.
        /// </summary>
        /// <param name="newEvent"></param>
        /// <returns></returns>
        public bool AddEvent(EventBase newEvent)
        {
            return this._events.AddEvent(newEvent);
        }


        /// <summary>
        /// Remove event. return true if success.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public bool RemoveEvent(EventBase ev)
        {
            return this._events.RemoveEvent(ev);
        }

        /// <summary>
        /// Check if event is exists. return true if exists.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public bool isEventExists(EventBase ev)
        {
            return this._events.isEventExists(ev);
        }

        /// <summary>
        /// Get the EventsContainer base object.
        /// </summary>
        /// <returns></returns>
        public EventsContainer GetEventsContainer()
        {
            // Hands back a new EventsContainer constructed from the held one rather than the held
            // instance itself. Equals relies on this too, comparing the held container against
            // such a container taken from the other record.
            return new EventsContainer(this._events);
        }

        /// <summary>
        /// Get event by index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public EventBase GetEvent(int index)
        {
            // The index lookup goes straight to the container's indexer, so that indexer's bounds
            // behaviour applies.
            return this._events[index];
        }

        #endregion //Methods

        /// <summary>
        /// Compares the request type, both times, the entire-events count and the status, then the
        /// event containers through EventsContainer.Equals, and finally the base record; the first
        /// mismatch returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            EventsRecord other = obj as EventsRecord;
            if (other == null)
                return false;

            if (!this._eventRequestType.Equals(other.EventRequestType))
                return false;

            if (!this._startTime.Equals(other.StartTime))
                return false;

            if (!this._endTime.Equals(other.EndTime))
                return false;

            if (!this._numberOfEntireEvents.Equals(other.NumberOfEntireEvents))
                return false;

            if (!this._status.Equals(other.Status))
                return false;

            if (!this._events.Equals(other.GetEventsContainer()))
                return false;

            return base.Equals(obj);
        }

        /// <summary>
        /// Uses only the base record's hash, so none of the fields Equals compares here can change
        /// it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
