/*
 * Describes an events request: a time window, a request type, a filter container, a cap on
 * returned events, and limit and segmentation types. Three constructors cover an unfiltered
 * request, a filtered one and a limit-only one. Each of them clamps the requested maximum to
 * 100000, while the MaxAllowedEvents setter stores whatever it is given. Equals compares every
 * field, including the filter container, and GetPushEventsRecord builds on this class.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class GetEventsRecord : FENROBEXRecordBase
    {
        private EventRequestTypeEnum _eventRequestType;
        private long _startTime;
        private long _endTime;
        /// <summary>
        /// Holds the filter groups the request applies; the two constructors that take no filters
        /// set it to an empty container.
        /// </summary>
        private FiltersGroupContainer _filters; 
        /// <summary>
        /// This is at most 100000 after construction, since every constructor clamps it; only the
        /// MaxAllowedEvents setter can raise it above that.
        /// </summary>
        private uint _maxAllowedEvents;
        private LimitTypeEnum _limitType;
        private SegmentationTypeEnum _separationType;

        /// <summary>
        /// Upper bound for the event count, and also the default maximum in the unfiltered
        /// constructor.
        /// </summary>
        private const int DEFAULT_MAX_NUM_OF_EVENTS = 100000;

        /// <summary>
        /// GetEventsRecord cunstructor to get all the events without any filter.
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="maxAllowedEvents"></param>
        public GetEventsRecord(Guid? objectID, long startTime, long endTime, uint maxAllowedEvents = DEFAULT_MAX_NUM_OF_EVENTS) : base(objectID, RecordType.GetEvents)
        {
            this._startTime = startTime;
            this._endTime = endTime;
            // When no request type is given, the basic event structure is used, and no filter
            // groups are set.
            this._eventRequestType = EventRequestTypeEnum.BASIC_EVENT_STRUCTURE;
            this._filters = new FiltersGroupContainer();
            // Values above the cap are cut down to it: asking for 250000 stores 100000, while 500
            // stays 500.
            if (maxAllowedEvents <= DEFAULT_MAX_NUM_OF_EVENTS)
                this._maxAllowedEvents = maxAllowedEvents;
            else
                this._maxAllowedEvents = DEFAULT_MAX_NUM_OF_EVENTS;
            // Without limit or segmentation choices, both start as None.
            this._limitType = LimitTypeEnum.None;
            this._separationType = SegmentationTypeEnum.None;
        }
        
        /// <summary>
        /// Get event with filters
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="eventRequestType"></param>
        /// <param name="maxAllowedEvents"></param>
        /// <param name="limitType"></param>
        /// <param name="separationType"></param>
        /// <param name="filters"></param>
        public GetEventsRecord(Guid? objectID, long startTime, long endTime, EventRequestTypeEnum eventRequestType, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, FiltersGroupContainer filters) : base(objectID, RecordType.GetEvents)
        {
            this._eventRequestType = eventRequestType;
            this._startTime = startTime;
            this._endTime = endTime;
            // This is the same cap as DEFAULT_MAX_NUM_OF_EVENTS, but written as a number here, so
            // changing the constant does not change this constructor.
            if (maxAllowedEvents <= 100000)
                this._maxAllowedEvents = maxAllowedEvents;
            else
                this._maxAllowedEvents = 100000;
            this._limitType = limitType;
            // The container is stored as passed. A null one makes FiltersGroupCount and Equals
            // throw, since both read it without a null check.
            this._filters = filters;
            this._separationType = separationType;
        }
        
        /// <summary>
        /// Get event with limit filters
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="eventRequestType"></param>
        /// <param name="maxAllowedEvents"></param>
        /// <param name="limitType"></param>
        /// <param name="separationType"></param>
        public GetEventsRecord(Guid? objectID, long startTime, long endTime, EventRequestTypeEnum eventRequestType, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType)
            : base(objectID, RecordType.GetEvents)
        {
            this._eventRequestType = eventRequestType;
            this._startTime = startTime;
            this._endTime = endTime;
            this._limitType = limitType;
            // This form takes no filters, so it starts with an empty filter container.
            this._filters = new FiltersGroupContainer();
            this._separationType = separationType;

            if (maxAllowedEvents <= DEFAULT_MAX_NUM_OF_EVENTS)
                this._maxAllowedEvents = maxAllowedEvents;
            else
                this._maxAllowedEvents = DEFAULT_MAX_NUM_OF_EVENTS;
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
        /// Get the _filterGroups internal list
        /// </summary>
        public FiltersGroupContainer Filters
        {
            // There is no setter, so the filter container is chosen only by the constructors.
            get { return _filters; }
        }

        /// <summary>
        /// Get the _filterGroups internal list count
        /// </summary>
        public int FiltersGroupCount
        {
            get { return _filters.FilterGroups.Count; }
        }

        /// <summary>
        /// Gt/Set _maxAllowedEvents value
        /// </summary>
        public uint MaxAllowedEvents
        {
            // Unlike the constructors, assignment here skips the 100000 cap, so a larger value is
            // kept as set.
            get { return _maxAllowedEvents; }
            set { _maxAllowedEvents = value; }
        }

        /// <summary>
        /// Gt/Set _limitType value
        /// </summary>
        public LimitTypeEnum LimitType
        {
            get { return _limitType; }
            set { _limitType = value; }
        }

        public SegmentationTypeEnum SeparationType { get { return _separationType; } set { _separationType = value; } }
        #endregion //Property


        /// <summary>
        /// Checks the request type, times, filters, maximum, limit type and segmentation type in
        /// that order, then the base record. The filter check uses FiltersGroupContainer.Equals on
        /// the held container.
        /// </summary>
        public override bool Equals(object obj)
        {
            GetEventsRecord other = obj as GetEventsRecord;
            if (other == null)
                return false;

            if(!this._eventRequestType.Equals(other.EventRequestType))
                return false;

            if (!this._startTime.Equals(other.StartTime))
                return false;

            if (!this._endTime.Equals(other.EndTime))
                return false;

            if (!this._filters.Equals(other.Filters))
                return false;

            if (!this._maxAllowedEvents.Equals(other.MaxAllowedEvents))
                return false;

            if (!this._limitType.Equals(other.LimitType))
                return false;

            if (!this._separationType.Equals(other.SeparationType))
                return false;


            return base.Equals(obj);
        }

        /// <summary>
        /// The hash comes from the base record alone, so none of the fields Equals compares here
        /// affect it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
