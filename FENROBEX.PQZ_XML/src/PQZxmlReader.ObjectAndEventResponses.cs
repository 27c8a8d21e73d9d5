/*
 * Turns PQZ XML response records into typed records: object responses, operation responses,
 * push-event session responses and event query responses, down to single PQ and system events.
 * Each reader expects the XmlReader to sit on a Data or Event start element and takes child
 * elements in a fixed order with ReadElementString, calling MoveToContent after every step so the
 * next element name can be tested. An element out of that order is not consumed and makes a later
 * read throw. Required values that are empty or unparsable mostly raise InvalidXmlFormatException.
 * Both event responses share one inner reader, which loops over Event elements through ReadEvent.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace FENROBEX.PQZxml
{
    public static partial class PQZxmlReader
    {

        #region Private Methods

         
     
        /// <summary>
        /// Reads an object response. Status, ObjectType and FilterType must come in that order
        /// right after the Data start tag, followed by the component payload. The objectID argument
        /// is passed through to the record and is not read from the XML. A missing or unparsable
        /// value throws InvalidXmlFormatException, except a bad filter type, which throws a plain
        /// Exception.
        /// </summary>
        private static ObjectsResponseRecord ReadXMLToObjectsResponse(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader is treated as a record without a Data element and is rejected before
            // any reading.
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            PQZStatus statusEnum = default(PQZStatus);

            Dictionary<Guid, ConfigurationParameterAndValueContainer> ObjectResultPayload = null;
            string objectTypeSTR = null;
            string objectFilterTypeSTR = null;

            // ReadStartElement throws XmlException unless the current element is named Data.
            // MoveToContent then skips whitespace and comments so the reader rests on the Status
            // element.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            // read status
            string statusSTR = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
            dataReader.MoveToContent();
            // An empty Status element yields an empty string, not null, and is rejected here. Any
            // other text goes on to the enum parse.
            if (string.IsNullOrEmpty(statusSTR))
            {
                throw new InvalidXmlFormatException("status is missing in the result");
            }
            // Parsing is case-sensitive because ignoreCase is false, so a value that differs only
            // in case is rejected. Like any Enum.TryParse, it also accepts a numeric string such
            // as "7", even when no member has that value.
            if (!Enum.TryParse(statusSTR, false, out statusEnum))
            {
                throw new InvalidXmlFormatException($"The status '{statusSTR}' not supported");
            }


            // ObjectType must directly follow Status; any other element here makes
            // ReadElementString throw XmlException.
            objectTypeSTR = dataReader.ReadElementString(PQZXMLAttributes.ObjectType.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(objectTypeSTR))
            {
                throw new InvalidXmlFormatException("object type value is missing");
            }
            ObjectType objectTypeEnum = default(ObjectType);
            if (!Enum.TryParse(objectTypeSTR, false, out objectTypeEnum))
            {
                throw new InvalidXmlFormatException($" the '{objectTypeSTR}' object type is not supported");
            }
            objectFilterTypeSTR = dataReader.ReadElementString(PQZXMLAttributes.FilterType.ToString());
            dataReader.MoveToContent();

            if (string.IsNullOrEmpty(objectFilterTypeSTR))
            {
                throw new InvalidXmlFormatException("filter type value is missing");
            }
            ObjectFilterType objectFilterTypeEnum = default(ObjectFilterType);
            // This overload is also case-sensitive.
            if (!Enum.TryParse(objectFilterTypeSTR, out objectFilterTypeEnum))
            {
                throw new Exception("cant convert " + objectFilterTypeSTR + " to RequestResponseObjectFilterType");
            }

            // Everything after FilterType is handed to ReadComponentAndConfiguration. It must
            // leave the reader on the closing Data tag, because ReadEndElement throws otherwise.
            ObjectResultPayload = ReadComponentAndConfiguration(dataReader, protocolMapping);
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            var objectInfo = new ObjectsResponseRecord(objectID, objectTypeEnum, objectFilterTypeEnum,
                ObjectResultPayload, statusEnum);
            return objectInfo;
        }

        /// <summary>
        /// Reads an operation response: Status, then OperationType, then a Parameters wrapper
        /// holding configuration values, all inside Data. Unlike the objects reader, it first calls
        /// MoveToContent, so a reader still on whitespace or a declaration is moved to the Data
        /// element. objectID again comes from the argument.
        /// </summary>
        private static OperationResponseRecord ReadXMLToOperationResponse(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            PQZStatus statusEnum = default(PQZStatus);

            string reqeuestOperationTypeSTR = null;
            ConfigurationParameterAndValueContainer configContainer = null;


            dataReader.MoveToContent();
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();
            dataReader.MoveToContent();

            // read status
            string statusSTR = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(statusSTR))
            {
                throw new InvalidXmlFormatException("status is missing in the result");
            }
            // Case-sensitive; a numeric string passes here as it does for the objects reader.
            if (!Enum.TryParse(statusSTR, false, out statusEnum))
            {
                throw new InvalidXmlFormatException($"The status '{statusSTR}' not supported");
            }

            // OperationType must directly follow Status.
            reqeuestOperationTypeSTR = dataReader.ReadElementString(PQZXMLAttributes.OperationType.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(reqeuestOperationTypeSTR))
            {
                throw new InvalidXmlFormatException("operation type value is missing");
            }
            OperationType opretionTypeEnum = default(OperationType);
            // Also case-sensitive. A failure here throws InvalidXmlFormatException, unlike the
            // filter-type failure in the objects reader.
            if (!Enum.TryParse(reqeuestOperationTypeSTR, out opretionTypeEnum))
            {
                throw new InvalidXmlFormatException("cant convert " + reqeuestOperationTypeSTR +
                                                    " to RequestResponseOperationType");
            }

            // get the configurations
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();
            // The Parameters wrapper is opened before this call and closed after it, so
            // ReadConfigurationAndValueContainer sees only the wrapper's contents and must stop on
            // its closing tag.
            configContainer = ReadConfigurationAndValueContainer(dataReader, protocolMapping, false);
            dataReader.ReadEndElement();
            dataReader.MoveToContent();


            //read end of object response
            dataReader.ReadEndElement();
            dataReader.MoveToContent();


            var operationResponse =
                new OperationResponseRecord(objectID, opretionTypeEnum, statusEnum, configContainer);
            return operationResponse;
        }

        /// <summary>
        /// Reads a push-events response. ResponseToCommand and SessionID come first, and the
        /// command decides whether anything else follows. Session acknowledgements and error
        /// notices carry nothing more. Session_Request_OK is followed by the same Status-to-Events
        /// block that a plain events response holds, and that block is read inside this same Data
        /// element.
        /// </summary>
        private static PushEventsRecord ReadXMLToPushEventsResponse(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            // The Data start tag is consumed here, which is why the inner event reader is called
            // directly below and not through ReadXMLToEventRecordResponse.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            string responseToCommandSTR = dataReader.ReadElementString(PQZXMLAttributes.ResponseToCommand.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(responseToCommandSTR))
            {
                throw new InvalidXmlFormatException("Response to Command element is missing");
            }

            PushEventsRecord rspRecord;
            // The command text is converted before the session ID is read; the switch below acts
            // on the result.
            PushEventCommand command = ConvertToCommand(responseToCommandSTR);

            // SessionID must directly follow ResponseToCommand.
            string sessionID = dataReader.ReadElementString(PQZXMLAttributes.SessionID.ToString());
            dataReader.MoveToContent();

            if (string.IsNullOrEmpty(sessionID))
            {
                throw new InvalidXmlFormatException("Session ID element is missing");
            }
            uint sessionIDInt;
            // uint.TryParse rejects negatives and values above 4294967295. For example, "-1" and
            // "4294967296" both throw here, while "42" gives 42.
            if (!uint.TryParse(sessionID, out sessionIDInt))
            {
                throw new InvalidXmlFormatException("sesstion id  is not valid uint");
            }

            // Commands without a payload give a record that holds only status OK, the session ID
            // and the command.
            switch (command)
            {
                case PushEventCommand.Session_Initiation_OK:
                case PushEventCommand.Session_Termination_OK:
                case PushEventCommand.Time_Out:
                case PushEventCommand.Unknown_Session_ID:
                case PushEventCommand.Unable_To_Allocate_Session:
                case PushEventCommand.No_ObjectID_Defined:
                    rspRecord = new PushEventsRecord(objectID, PQZStatus.OK, sessionIDInt, command);
                    break;
                case PushEventCommand.Session_Request_OK:

                    // The inner reader consumes everything from Status through the closing Events
                    // tag. Its start and end ticks, request type, filtered count and events are
                    // copied into the push record, whose status is set to OK.
                    EventsRecord inner =
                        ReadXMLToInnerEventRecordResponse(dataReader, objectID, protocolMapping);
                    rspRecord = new PushEventsRecord(objectID, PQZStatus.OK, inner.StartTime, inner.EndTime,
                        inner.EventRequestType, inner.NumberOfEntireEvents,
                        inner.GetEventsContainer(), sessionIDInt, command);
                    break;
                // Any other command value throws NotSupportedException before the closing Data tag
                // is read.
                default:
                    throw new NotSupportedException(command.ToString());
            }


            // Closes Data for both branches. For the commands without a payload, the reader must
            // already be on the closing tag, so any extra child element makes this throw.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return rspRecord;
        }

        /// <summary>
        /// Reads a plain events response by wrapping the shared inner reader in the Data start and
        /// end tags.
        /// </summary>
        private static EventsRecord ReadXMLToEventRecordResponse(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }

            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            // The inner reader stops after the closing Events tag, so the next node must be the
            // closing Data tag.
            EventsRecord rspRecord = ReadXMLToInnerEventRecordResponse(dataReader, objectID, protocolMapping);

            //read end of object response
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return rspRecord;
        }

        /// <summary>
        /// Reads the body that both events responses share: Status, EventRequestType, StartTime,
        /// EndTime, EventsFiltered, then an Events element holding NumOfEvents and any number of
        /// Event children. It neither opens nor closes the enclosing Data element; that is left to
        /// the caller. The request type read here decides the layout each Event is read with.
        /// </summary>
        private static EventsRecord ReadXMLToInnerEventRecordResponse(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }

            PQZStatus statusEnum = default(PQZStatus);

            // These defaults are always replaced before the record is built, because a missing or
            // empty time element throws first.
            PQZDateTime StartTime = PQZDateTime.MinValue;
            PQZDateTime EndTime = PQZDateTime.MaxValue;
            uint eventsFiltered = 0;
            EventsContainer events = new EventsContainer();


            dataReader.MoveToContent();

            // read status
            string statusSTR = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(statusSTR))
            {
                throw new InvalidXmlFormatException("status is missing in the result");
            }
            // Case-sensitive parse into PQZStatus.
            if (!Enum.TryParse(statusSTR, false, out statusEnum))
            {
                throw new InvalidXmlFormatException($"The status '{statusSTR}' not supported");
            }
            //type
            string requestEventTypeSTR = dataReader.ReadElementString(PQZXMLAttributes.EventRequestType.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(requestEventTypeSTR))
            {
                throw new InvalidXmlFormatException("RequestType element is missing");
            }
            EventRequestTypeEnum eventRequestTypeEnum = default(EventRequestTypeEnum);
            // The parsed request type is passed to every ReadEvent call below, so it must match
            // the layout of the Event elements in this response.
            if (!Enum.TryParse(requestEventTypeSTR, out eventRequestTypeEnum))
            {
                throw new InvalidXmlFormatException("cant convert " + requestEventTypeSTR +
                                                    " to EventRequestTypeEnum");
            }

            //Start time
            string startTimeSTR = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeSTR))
            {
                throw new InvalidXmlFormatException("StartTime element is missing");
            }

            // ConvertStringToPQZDateTime turns the text into a time value; its format rules are
            // defined in that call.
            StartTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeSTR);

            //End time
            string endTimeSTR = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeSTR))
            {
                throw new InvalidXmlFormatException("EndTime element is missing");
            }

            EndTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeSTR);


            // number of events
            string numberOfEventsSTR = dataReader.ReadElementString(PQZXMLAttributes.EventsFiltered.ToString());
            dataReader.MoveToContent();
            // Convert.ToUInt32 throws for empty, non-numeric or out-of-range text, and the catch
            // turns that into InvalidXmlFormatException. ReadElementString never returns null, so
            // an empty EventsFiltered element fails here. For example, "12" gives 12 and "-1"
            // fails.
            try
            {
                eventsFiltered = Convert.ToUInt32(numberOfEventsSTR);
            }
            catch
            {
                throw new InvalidXmlFormatException("cant convert EventsFiltered to UINT32 type");
            }


            //read events
            dataReader.ReadStartElement(PQZXMLAttributes.Events.ToString());
            dataReader.MoveToContent();
            //num of events
            dataReader.ReadElementString(PQZXMLAttributes.NumOfEvents.ToString());
            // NumOfEvents is read only to move past it; its value is discarded and not compared
            // with the Event elements that follow. The loop runs while the current element is
            // named Event, and each ReadEvent call consumes one whole Event element. If no Event
            // children follow, the container stays empty.
            dataReader.MoveToContent();
            //events
            while (dataReader.Name == PQZXMLAttributes.Event.ToString())
            {
                //reads the event
                EventBase eventInstance = ReadEvent(dataReader, eventRequestTypeEnum, protocolMapping);
                //add the event to container
                events.AddEvent(eventInstance);
            }


            // The loop stops at the first node not named Event. That node must be the closing
            // Events tag, or ReadEndElement throws.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();


            // Times are handed over as TicksTelroLor values. The record's objectID comes from the
            // argument, while each event keeps the one from its own element.
            var eventsInfo = new EventsRecord(objectID, statusEnum, StartTime.TicksTelroLor,
                EndTime.TicksTelroLor, eventRequestTypeEnum,
                eventsFiltered, events);
            return eventsInfo;
        }

        /// <summary>
        /// Reads one Event element, with a layout that depends on requestEventStructure. The three
        /// detailed structures start with ObjectID and Status. The two mask variants then add Mask
        /// and an optional IsAggregated. Optional GeneratedBy, Note and Attachments come after.
        /// StartTime, EndTime, DurationSecs, Class and Severity are required for every structure;
        /// the other elements are optional and are tested by name in a fixed order. The result is a
        /// PQEvent when a UserTag element is present, otherwise a SystemEvent.
        /// </summary>
        public static EventBase ReadEvent(XmlReader dataReader, EventRequestTypeEnum requestEventStructure,
            ProtocolMapping protocolMapping = null)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }
            EventBase eventBase;

            #region variables declaration

            // PQEvents 
            bool isPQEvent = false;
            long index = 0;
            long searchDepIndex = 0;
            // Stays Guid.Empty for non-detailed structures, which carry no ObjectID element. It is
            // separate from the objectID the response readers receive.
            Guid objectID = Guid.Empty;
            PQZDateTime fromTime = PQZDateTime.MinValue;
            PQZDateTime toTime = PQZDateTime.MaxValue;
            PQZTimeSpan duration = new PQZTimeSpan(0);
            int configID = 0;
            EventClass eventClass = EventClass.None;
            byte userTag = 0;
            byte eventSev = 0;
            float value = 0;
            float deviation = 0;
            HashSet<int> channels = new HashSet<int>();
            HashSet<uint> netowrks = new HashSet<uint>();
            HashSet<uint> feeders = new HashSet<uint>();
            EventPhases phases = new EventPhases(0);
            EventPhases currentPhases = new EventPhases(0);
            // NaN is kept when no ActivateThreshold element is present.
            float deviationThreshold = float.NaN;
            string additionalData = string.Empty;
            // Closed is kept for non-detailed structures, which have no Status element.
            EventStatusEnum state = EventStatusEnum.Closed;
            bool recordedEventMaskBit = false;
            // Kept when no GeneratedBy element is read.
            string generatedBySys = "System";
            bool isAggregatedEvent = false;
            string note = string.Empty;
            string attachments = string.Empty;
            string description = string.Empty;
            EventSourceEnum eventSource = EventSourceEnum.Unknown;
            #endregion

            // Throws XmlException unless the current element is Event. The while loop in the inner
            // reader checks this before each call.
            dataReader.ReadStartElement(PQZXMLAttributes.Event.ToString());
            dataReader.MoveToContent();


            if (requestEventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE ||
                requestEventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION ||
                requestEventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
            {
                string objectIDSTR = dataReader.ReadElementString(PQZXMLAttributes.ObjectID.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(objectIDSTR))
                {
                    throw new InvalidXmlFormatException("ObjectID element is missing");
                }
                try
                {
                    // new Guid accepts the standard forms, such as 32 hex digits with or without
                    // hyphens or braces. Anything else throws FormatException, which the catch
                    // turns into InvalidXmlFormatException.
                    objectID = new Guid(objectIDSTR);
                }
                catch
                {
                    throw new InvalidXmlFormatException("cont parse string to GUID type : " + objectIDSTR);
                }

                string statusSTR = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(statusSTR))
                {
                    throw new InvalidXmlFormatException("Status element is missing");
                }
                // Here Status is parsed into EventStatusEnum, the event's own state, and not into
                // PQZStatus as in the response readers.
                if (!Enum.TryParse(statusSTR, out state))
                {
                    throw new InvalidXmlFormatException("can't convert the statusSTR to EventStatusEnum");
                }
                if (requestEventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION ||
                    requestEventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                {
                    string maskSTR = dataReader.ReadElementString(PQZXMLAttributes.Mask.ToString());
                    dataReader.MoveToContent();
                    if (string.IsNullOrEmpty(maskSTR))
                    {
                        throw new InvalidXmlFormatException("Mask element is missing");
                    }
                    // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace; "1" and "0" are rejected.
                    if (!bool.TryParse(maskSTR, out recordedEventMaskBit))
                    {
                        throw new InvalidXmlFormatException("can't convert the maskSTR to bool");
                    }

                    // IsAggregated is optional. When it is present, bool.Parse throws
                    // FormatException for anything but true or false, and that exception is not
                    // turned into InvalidXmlFormatException.
                    if (dataReader.Name == PQZXMLAttributes.IsAggregated.ToString())
                    {
                        isAggregatedEvent = bool.Parse(dataReader.ReadElementString(PQZXMLAttributes.IsAggregated.ToString()));
                        dataReader.MoveToContent();

                    }
                }
                // GeneratedBy is optional. When the current element has another name,
                // ReadElementString throws XmlException, the catch swallows it and generatedBySys
                // keeps "System". A present but empty GeneratedBy gives an empty string. In both
                // cases the finally block moves on to the next content node.
                try
                {
                    generatedBySys = dataReader.ReadElementString(PQZXMLAttributes.GeneratedBy.ToString());
                }
                catch
                {
                    dataReader.MoveToElement();
                }
                finally
                {
                    dataReader.MoveToContent();
                }
                // get note

                if (dataReader.Name == PQZXMLAttributes.Note.ToString())
                {
                    // Note and Attachments are optional and keep empty strings when absent.
                    note = dataReader.ReadElementString(PQZXMLAttributes.Note.ToString());
                    dataReader.MoveToContent();
                }
                // get attachment string

                if (dataReader.Name == PQZXMLAttributes.Attachments.ToString())
                {
                    attachments = dataReader.ReadElementString(PQZXMLAttributes.Attachments.ToString());
                    dataReader.MoveToContent();
                }

            }



            // SystemIndex is optional, but when present it must hold a long; it is stored in
            // searchDepIndex.
            if (dataReader.Name == PQZXMLAttributes.SystemIndex.ToString())
            {
                string searchDepIndexSTR = dataReader.ReadElementString(PQZXMLAttributes.SystemIndex.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(searchDepIndexSTR))
                {
                    throw new InvalidXmlFormatException("The System index value is missing");
                }
                if (!long.TryParse(searchDepIndexSTR, out searchDepIndex))
                {
                    throw new InvalidXmlFormatException("The System index cant be converted to long");
                }
            }


            // DeviceIndex is optional and is stored in index, separately from the system index
            // above.
            if (dataReader.Name == PQZXMLAttributes.DeviceIndex.ToString())
            {
                string indexSTR = dataReader.ReadElementString(PQZXMLAttributes.DeviceIndex.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(indexSTR))
                {
                    throw new InvalidXmlFormatException("TheDevice index value is missing");
                }
                if (!long.TryParse(indexSTR, out index))
                {
                    throw new InvalidXmlFormatException("The Device index cant be converted to long");
                }
            }


            // From here on, StartTime, EndTime, DurationSecs, Class and Severity must appear in
            // this order, whatever the structure.
            string fromTimeSTR = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(fromTimeSTR))
            {
                throw new InvalidXmlFormatException("StartTime element is missing");
            }
            fromTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(fromTimeSTR);

            string toTimeSTR = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(toTimeSTR))
            {
                throw new InvalidXmlFormatException("EndTime element is missing");
            }
            toTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(toTimeSTR);


            string durationSTR = dataReader.ReadElementString(PQZXMLAttributes.DurationSecs.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(durationSTR))
            {
                throw new InvalidXmlFormatException("The DurationSec value is missing");
            }
            // The duration comes from its own element and is not computed from the start and end
            // times.
            duration = ConfigurationParametersUtils.ConvertStringInSecToPQZTimeSpan(durationSTR);

            string eventClassStr = dataReader.ReadElementString(PQZXMLAttributes.Class.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(eventClassStr))
            {
                throw new InvalidXmlFormatException("The Class value is missing");
            }

            // Class may be numeric or a member name. A numeric string that fits in a ushort is
            // cast directly, so "3" becomes (EventClass)3 whether or not a member has that value.
            // Text like "None" is parsed by name into EventClass.None.
            ushort eventClassUi;
            if (ushort.TryParse(eventClassStr, out eventClassUi))
            {
                eventClass = (EventClass)eventClassUi;
            }
            else
            {
                if (!Enum.TryParse(eventClassStr, out eventClass))
                {
                    throw new InvalidXmlFormatException("cant convert the class to EventClass type");
                }
            }


            string eventSevStr = dataReader.ReadElementString(PQZXMLAttributes.Severity.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(eventSevStr))
            {
                throw new InvalidXmlFormatException("The severity value is missing");
            }
            // Severity must fit in a byte, so "256" or "-1" throws.
            if (!byte.TryParse(eventSevStr, out eventSev))
            {
                throw new InvalidXmlFormatException("The severity cant be converted to byte");
            }

            // The presence of UserTag alone decides that the event is built as a PQEvent.
            if (dataReader.Name == PQZXMLAttributes.UserTag.ToString())
            {
                isPQEvent = true;
                string userTagSTR = dataReader.ReadElementString(PQZXMLAttributes.UserTag.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(userTagSTR))
                {
                    throw new InvalidXmlFormatException("The user tag value is missing");
                }
                if (!byte.TryParse(userTagSTR, out userTag))
                {
                    throw new InvalidXmlFormatException("The user tag cant be converted to byte");
                }
            }
            if (dataReader.Name == PQZXMLAttributes.ConfigID.ToString())
            {
                string configIDSTR = dataReader.ReadElementString(PQZXMLAttributes.ConfigID.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(configIDSTR))
                {
                    throw new InvalidXmlFormatException("The Config id value is missing");
                }
                // An empty ConfigID throws, but non-numeric text falls back to 0 instead of
                // failing.
                if (!int.TryParse(configIDSTR, out configID))
                {
                    configID = 0;
                }
            }
            if (dataReader.Name == PQZXMLAttributes.Value.ToString())
            {
                string packedValueStr = dataReader.ReadElementString(PQZXMLAttributes.Value.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(packedValueStr))
                {
                    throw new InvalidXmlFormatException("The value value is missing");
                }
                // With InvariantCulture and NumberStyles.Any, "1.5" gives 1.5 whatever the machine
                // culture. A comma is read as a thousands separator, so "1,5" gives 15.
                if (!float.TryParse(packedValueStr, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    throw new InvalidXmlFormatException("The value cant be converted to float");
                }
            }
            if (dataReader.Name == PQZXMLAttributes.Deviation.ToString())
            {
                string packedDeviationStr = dataReader.ReadElementString(PQZXMLAttributes.Deviation.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(packedDeviationStr))
                {
                    throw new InvalidXmlFormatException("The deviation value is missing");
                }
                if (!float.TryParse(packedDeviationStr, NumberStyles.Any, CultureInfo.InvariantCulture, out deviation))
                {
                    throw new InvalidXmlFormatException("The deviation cant be converted to float");
                }
            }


            // Channels is a comma-separated list of ints collected into a set, so "1,2,2" gives
            // {1, 2}. An empty item, as in "1,,2", fails int.TryParse and throws, and so does an
            // empty Channels element.
            if (dataReader.Name == PQZXMLAttributes.Channels.ToString())
            {
                string packedChannelsStr = dataReader.ReadElementString(PQZXMLAttributes.Channels.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(packedChannelsStr))
                {
                    throw new InvalidXmlFormatException("The channels value is missing");
                }
                foreach (string sChannel in packedChannelsStr.Split(','))
                {
                    int iChannel;
                    if (!int.TryParse(sChannel, out iChannel))
                    {
                        throw new InvalidXmlFormatException("cont convert channel to int type");
                    }
                    channels.Add(iChannel);
                }
            }
            // Unlike Channels, an empty Networks element is allowed and leaves the set empty. Each
            // item must parse as a uint.
            if (dataReader.Name == PQZXMLAttributes.Networks.ToString())
            {
                string netowrksSTR = dataReader.ReadElementString(PQZXMLAttributes.Networks.ToString());
                dataReader.MoveToContent();

                if (!string.IsNullOrEmpty(netowrksSTR))
                {
                    foreach (string sKey in netowrksSTR.Split(','))
                    {
                        uint key;
                        if (!uint.TryParse(sKey, out key))
                        {
                            throw new InvalidXmlFormatException("cont convert network to uint type");
                        }
                        netowrks.Add(key);
                    }
                }
            }
            // Feeders follows the same rules as Networks: an empty element is allowed, and each
            // item must be a uint.
            if (dataReader.Name == PQZXMLAttributes.Feeders.ToString())
            {
                string feederSTR = dataReader.ReadElementString(PQZXMLAttributes.Feeders.ToString());
                dataReader.MoveToContent();

                if (!string.IsNullOrEmpty(feederSTR))
                {
                    foreach (string sKey in feederSTR.Split(','))
                    {
                        uint key;
                        if (!uint.TryParse(sKey, out key))
                        {
                            throw new InvalidXmlFormatException("cont convert feederkSTR to uint type");
                        }
                        feeders.Add(key);
                    }
                }
            }

            // Each comma-separated item is parsed case-sensitively by name into EventsPhasesEnum.
            // An empty element keeps EventPhases(0).
            if (dataReader.Name == PQZXMLAttributes.VoltagePhases.ToString())
            {
                string packePhasesStr = dataReader.ReadElementString(PQZXMLAttributes.VoltagePhases.ToString());
                dataReader.MoveToContent();
                if (!string.IsNullOrEmpty(packePhasesStr))
                {
                    HashSet<EventsPhasesEnum> phasesSet = new HashSet<EventsPhasesEnum>();
                    foreach (string sFase in packePhasesStr.Split(','))
                    {
                        EventsPhasesEnum fase;
                        if (!Enum.TryParse(sFase, out fase))
                        {
                            throw new InvalidXmlFormatException("cont convert phase to EventsPhasesEnum type");
                        }
                        phasesSet.Add(fase);
                    }
                    phases = new EventPhases(phasesSet);
                }
            }
            // Current phases are parsed the same way as voltage phases and stored separately.
            if (dataReader.Name == PQZXMLAttributes.CurrentPhases.ToString())
            {
                string packedCurrentPhases =
                    dataReader.ReadElementString(PQZXMLAttributes.CurrentPhases.ToString());
                dataReader.MoveToContent();
                if (!string.IsNullOrEmpty(packedCurrentPhases))
                {
                    HashSet<EventsPhasesEnum> currentPhasesSet = new HashSet<EventsPhasesEnum>();
                    foreach (string sFase in packedCurrentPhases.Split(','))
                    {
                        EventsPhasesEnum fase;
                        if (!Enum.TryParse(sFase, out fase))
                        {
                            throw new InvalidXmlFormatException("cont convert phase to EventsPhasesEnum type");
                        }
                        currentPhasesSet.Add(fase);
                    }
                    currentPhases = new EventPhases(currentPhasesSet);
                }
            }
            // ActivateThreshold is parsed like Value; when it is absent, deviationThreshold stays
            // NaN.
            if (dataReader.Name == PQZXMLAttributes.ActivateThreshold.ToString())
            {
                string thsStr = dataReader.ReadElementString(PQZXMLAttributes.ActivateThreshold.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(thsStr))
                {
                    throw new InvalidXmlFormatException("The value value is missing");
                }
                if (!float.TryParse(thsStr, NumberStyles.Any, CultureInfo.InvariantCulture, out deviationThreshold))
                {
                    throw new InvalidXmlFormatException("The value cant be converted to float");
                }
            }
            eventSource = EventSourceEnum.Unknown;
            if (dataReader.Name == PQZXMLAttributes.EventSource.ToString())
            {
                string sourceStr = dataReader.ReadElementString(PQZXMLAttributes.EventSource.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(sourceStr))
                {
                    throw new InvalidXmlFormatException("The value value is missing");
                }
                byte sourceByte;
                // The byte is cast to EventSourceEnum without checking that a member has that
                // value.
                if (!byte.TryParse(sourceStr, out sourceByte))
                {
                    throw new InvalidXmlFormatException("The value cant be converted to byte");
                }
                eventSource = (EventSourceEnum)sourceByte;
            }

            // Description is optional; it is set on the PQEvent through the initializer below.
            if (dataReader.Name == PQZXMLAttributes.Description.ToString())
            {
                description = dataReader.ReadElementString(PQZXMLAttributes.Description.ToString());
                dataReader.MoveToContent();
            }

            //read additional data
            if (dataReader.Name == PQZXMLAttributes.AdditionalData.ToString())
            {
                //there is an additional
                additionalData = dataReader.ReadOuterXml();
            }

            // When AdditionalData was present, ReadOuterXml captured the whole element with its
            // tags and moved past it. The next node must be the closing Event tag, or
            // ReadEndElement throws.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            //create event
            if (isPQEvent)
            {
                // For a PQ event, the captured markup is re-read to pull out the element's text.
                string additionalDataSTR = string.Empty;
                if (!string.IsNullOrEmpty(additionalData))
                {
                    ParseAdditionalDataForPQEvent(additionalData, out additionalDataSTR);
                }

                eventBase = new PQEvent(searchDepIndex, objectID, eventClass, fromTime, toTime, duration, configID,
                    phases, value, userTag, eventSev, deviation, channels, netowrks, feeders,
                    additionalDataSTR, recordedEventMaskBit, index, generatedBySys, note, attachments, state,
                    currentPhases, deviationThreshold, isAggregatedEvent, null, eventSource)
                { Description = description };
            }
            else
            {
                // configArgs starts as an empty container, so a system event without
                // AdditionalData still gets a non-null ConfigurationArgs. When AdditionalData is
                // present, ParseAdditionalDataForSystemEvent replaces the container through its
                // out parameter.
                ConfigurationParameterAndValueContainer configArgs = new ConfigurationParameterAndValueContainer();
                string resultAfter = string.Empty;
                if (!string.IsNullOrEmpty(additionalData))
                {
                    ParseAdditionalDataForSystemEvent(additionalData, out resultAfter, out configArgs, protocolMapping);
                }

                eventBase = new SystemEvent(fromTime, toTime, duration, eventClass, eventSev, resultAfter, index, searchDepIndex, objectID, generatedBySys, note, attachments, state, null)
                {
                    ConfigurationArgs = configArgs
                };
            }

            return eventBase;
        }

        #endregion

        #region XML to Config and Value

      
        /// <summary>
        /// Extracts the text of an AdditionalData element from its markup; for example,
        /// "&lt;AdditionalData&gt;abc&lt;/AdditionalData&gt;" gives "abc". ReadElementString throws
        /// XmlException if the root element has another name or contains child elements.
        /// </summary>
        public static void ParseAdditionalDataForPQEvent(string additionalDataXML, out string additionalDataSTR)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(additionalDataXML)))
            {
                // Skips any XML declaration or leading whitespace so that the root element is
                // current.
                reader.MoveToContent();

                additionalDataSTR = reader.ReadElementString(PQZXMLAttributes.AdditionalData.ToString());
                reader.MoveToContent();
            }
        }

        #endregion
    }
}
