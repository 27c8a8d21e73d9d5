/*
 * Extends an events request with a push session ID and a push command, both exposed read-only.
 * Each constructor forwards to a GetEventsRecord constructor and then changes the record type, and
 * the last one copies the fields of an existing events request. Equals and GetHashCode come from
 * GetEventsRecord, whose checks leave out the session ID and the command.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class GetPushEventsRecord : GetEventsRecord
    {
        private uint _sessionID;
        private PushEventCommand _command;

        public GetPushEventsRecord(Guid? objectID, long startTime, long endTime, uint sessionID, PushEventCommand command) : 
            base(objectID, startTime, endTime, 100000)
        {
            // The base constructor tags the record as GetEvents, so this assignment must come
            // after it to mark the record as GetPushEvents.
            _recordType = RecordType.GetPushEvents;
            this._sessionID = sessionID;
            this._command = command;
        }

        public GetPushEventsRecord(Guid? objectID, long startTime, long endTime, EventRequestTypeEnum eventRequestType, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, uint sessionID, PushEventCommand command)
            : base(objectID, startTime, endTime, eventRequestType, maxAllowedEvents, limitType, separationType)
        {
            _recordType = RecordType.GetPushEvents;
            this._sessionID = sessionID;
            this._command = command;
        }

        public GetPushEventsRecord(Guid? objectID, long startTime, long endTime, EventRequestTypeEnum eventRequestType, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, FiltersGroupContainer filters, uint sessionID, PushEventCommand command)
            : base(objectID, startTime, endTime, eventRequestType, maxAllowedEvents, limitType, separationType, filters)
        {
            _recordType = RecordType.GetPushEvents;
            this._sessionID = sessionID;
            this._command = command;
        }

        /// <summary>
        /// Takes the source's ID, times, request type, limits and filter container. The maximum
        /// passes through the cap again, so a source raised to 200000 through its setter yields
        /// 100000 here.
        /// </summary>
        public GetPushEventsRecord(GetEventsRecord getEventsRec, uint sessionID, PushEventCommand command)
        : base(getEventsRec.ObjectID, getEventsRec.StartTime, getEventsRec.EndTime, getEventsRec.EventRequestType, getEventsRec.MaxAllowedEvents, getEventsRec.LimitType, getEventsRec.SeparationType, getEventsRec.Filters)
        {
            _recordType = RecordType.GetPushEvents;
            this._sessionID = sessionID;
            this._command = command;
        }

        /// <summary>
        /// push session id
        /// </summary>
        public uint PushSessionID { get { return _sessionID; } }

        /// <summary>
        /// push session command
        /// </summary>
        public PushEventCommand Command { get { return _command; } }
    }
}
