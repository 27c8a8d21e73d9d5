/*
 * Translates record kinds between the RecordType enum and the XMLRecordType enum, with one switch
 * for each direction, no shared state and no required call order. Both switches list the same 22
 * pairs, so converting a value one way and back returns the value it started from. Any member that
 * a switch does not list raises a plain Exception rather than falling back to a default. A member
 * added to either enum must be added to both switches to keep that round trip.
 */
using FENROBEX.Data.RecordsContainer;
using System;

namespace FENROBEX.PQZxml
{
    public static class ConvertXMLRecordType
    {
        #region convert methods

        /// <summary>
        /// Maps a RecordType to its XMLRecordType counterpart by direct case matching. Each case
        /// returns at once, so only the default branch reaches the end of the switch.
        /// </summary>
        public static XMLRecordType ToXMLRecordType(RecordType type)
        {
            switch(type)
            {
                case (RecordType.GetBasePQZ):
                    return XMLRecordType.GET_BASE_PQZ;

                case (RecordType.GetBaseConfiguration):
                    return XMLRecordType.GET_BASE_CONFIG;

                case (RecordType.GetBaseData):
                    return XMLRecordType.GET_BASE_DATA;

                case (RecordType.GetEvents):
                    return XMLRecordType.GET_EVENTS;

                case (RecordType.GetStatistics):
                    return XMLRecordType.GET_STATISTICS;

                // The push pair crosses names: GetPushEvents becomes PUSH_EVENTS, while PushEvents
                // becomes PUSH_EVENTS_RESPONSE. The reverse switch mirrors this exactly, so the
                // crossing must be kept in both places.
                case (RecordType.GetPushEvents):
                    return XMLRecordType.PUSH_EVENTS;

                case (RecordType.PushEvents):
                    return XMLRecordType.PUSH_EVENTS_RESPONSE;

                case (RecordType.SetInstantConfiguration):
                    return XMLRecordType.SET_INSTANT_CONFIG;

                case (RecordType.GetInstantConfiguration):
                    return XMLRecordType.GET_INSTANT_CONFIG;

                case RecordType.OperationRequest:
                    return XMLRecordType.OPERATION_REQ;

                case RecordType.ObjectsRequest:
                    return XMLRecordType.OBJECTS_REQ;

                case RecordType.InstantData:
                    return XMLRecordType.INSTANT_DATA;

                case RecordType.BaseData:
                    return XMLRecordType.BASE_DATA;

                case RecordType.Events:
                    return XMLRecordType.EVENTS;

                case RecordType.Statistics:
                    return XMLRecordType.STATISTICS;

                case RecordType.InstantConfiguration:
                    return XMLRecordType.INSTANT_CONFIG;

                case RecordType.BaseConfiguration:
                    return XMLRecordType.BASE_CONFIG;

                case RecordType.ObjectsResponse:
                    return XMLRecordType.OBJECTS_RESP;

                case RecordType.OperationResponse:
                    return XMLRecordType.OPERATION_RESP;

                case RecordType.ErrorRecord:
                    return XMLRecordType.ERROR_RECORD;

                case RecordType.GetInstantData:
                    return XMLRecordType.GET_INSTANT_DATA;

                case RecordType.SetBaseData:
                    return XMLRecordType.SET_BASE_DATA;

                // Reached for any RecordType value outside the 22 listed, including an integer
                // cast to the enum that names no member. Callers receive System.Exception, not
                // ArgumentException, so they must catch the general type to handle it.
                default:
                    throw new Exception("not exists type of XMLRecordType to mach the RecorType");
            }
        }

        /// <summary>
        /// Inverse of ToXMLRecordType: for example, XMLRecordType.OBJECTS_RESP yields
        /// RecordType.ObjectsResponse, and passing that back into ToXMLRecordType gives
        /// OBJECTS_RESP again. The cases are in a different order from the forward switch, which
        /// changes nothing because each value matches only one case.
        /// </summary>
        public static RecordType ToRecordType(XMLRecordType type)
        {
            switch (type)
            {
                case (XMLRecordType.GET_BASE_PQZ):
                    return RecordType.GetBasePQZ;

                case (XMLRecordType.GET_BASE_CONFIG):
                    return RecordType.GetBaseConfiguration;

                case (XMLRecordType.GET_BASE_DATA):
                    return RecordType.GetBaseData;

                case (XMLRecordType.SET_BASE_DATA):
                    return RecordType.SetBaseData;

                case (XMLRecordType.GET_EVENTS):
                    return RecordType.GetEvents;

                case (XMLRecordType.GET_STATISTICS):
                    return RecordType.GetStatistics;

                // PUSH_EVENTS maps back to GetPushEvents, not PushEvents, which matches the
                // forward mapping.
                case (XMLRecordType.PUSH_EVENTS):
                    return RecordType.GetPushEvents;

                case (XMLRecordType.PUSH_EVENTS_RESPONSE):
                    return RecordType.PushEvents;

                case (XMLRecordType.SET_INSTANT_CONFIG):
                    return RecordType.SetInstantConfiguration;

                case (XMLRecordType.BASE_CONFIG):
                    return RecordType.BaseConfiguration;

                case (XMLRecordType.GET_INSTANT_CONFIG):
                    return RecordType.GetInstantConfiguration;

                case XMLRecordType.OPERATION_REQ:
                    return RecordType.OperationRequest;

                case XMLRecordType.OBJECTS_REQ:
                    return RecordType.ObjectsRequest;

                case XMLRecordType.BASE_DATA:
                    return RecordType.BaseData;

                case XMLRecordType.EVENTS:
                    return RecordType.Events;

                case XMLRecordType.STATISTICS:
                    return RecordType.Statistics;

                case XMLRecordType.INSTANT_CONFIG:
                    return RecordType.InstantConfiguration;

                case XMLRecordType.OBJECTS_RESP:
                    return RecordType.ObjectsResponse;

                case XMLRecordType.OPERATION_RESP:
                    return RecordType.OperationResponse;

                case XMLRecordType.ERROR_RECORD:
                    return RecordType.ErrorRecord;

                case XMLRecordType.GET_INSTANT_DATA:
                    return RecordType.GetInstantData;

                case XMLRecordType.INSTANT_DATA:
                    return RecordType.InstantData;

                // Any XMLRecordType the switch does not list, or an undefined numeric value cast
                // to the enum, ends here with a general Exception.
                default:
                    throw new Exception("type of XMLRecordType not exists");
            }
        }

        #endregion
    }
}
