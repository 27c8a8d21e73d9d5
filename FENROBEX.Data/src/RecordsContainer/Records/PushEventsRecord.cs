/*
 * An EventsRecord variant that also carries a numeric session number and a PushEventCommand. Each
 * constructor forwards its event arguments to EventsRecord and then overwrites _recordType with
 * PushEvents. That way RecordType reports PushEvents whichever type the base constructor set.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Events;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class PushEventsRecord : EventsRecord
    {
        /// <summary>
        /// A uint kept separately from the inherited Guid SessionID. The lowercase sessionID
        /// property reads this value, not the inherited one.
        /// </summary>
        private uint _sessionID;
        private PushEventCommand _command;

        public PushEventsRecord(Guid? objectID, PQZStatus status, uint sessionID, PushEventCommand command) : base(objectID, status)
        {
            // The overwrite must follow the base constructor, since that constructor runs first
            // and sets its own type.
            _recordType = RecordType.PushEvents;
            _sessionID = sessionID;
            _command = command;
        }

        public PushEventsRecord(Guid? objectID, PQZStatus status, long startTime, long endTime, uint numOfEventsFiltered, uint sessionID, PushEventCommand command) : base(objectID, status, startTime, endTime, numOfEventsFiltered)
        {
            _recordType = RecordType.PushEvents;
            _sessionID = sessionID;
            _command = command;
        }

        public PushEventsRecord(Guid? objectID, PQZStatus status, long startTime, long endTime, EventRequestTypeEnum eventRequestType, uint numOfEventsFiltered, EventsContainer events, uint sessionID, PushEventCommand command) : base(objectID, status, startTime, endTime, eventRequestType, numOfEventsFiltered, events)
        {
            _recordType = RecordType.PushEvents;
            _sessionID = sessionID;
            _command = command;
        }
        public uint sessionID
        {
            get { return _sessionID; }
        }
        public PushEventCommand Command
        {
            get { return _command; }
        }
    }
}
