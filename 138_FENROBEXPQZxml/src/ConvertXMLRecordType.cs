using FENROBEX.Data.RecordsContainer;
using System;

namespace FENROBEX.PQZxml
{
    /// <summary>
    /// Maps each internal record kind to its XML protocol record kind and back. Only record kinds
    /// that have a counterpart in both enums can be converted. Any other value throws instead of
    /// producing a default.
    /// </summary>
    public static class ConvertXMLRecordType
    {
        #region convert methods

        /// <summary>
        /// Returns the XML kind for an internal record kind. Throws a plain Exception for any kind
        /// not listed, so callers must handle or avoid unsupported kinds.
        /// </summary>
        public static XMLRecordType ToXMLRecordType(RecordType type)
        {
            switch(type)
            {
                case (RecordType.RequestAllBasePQZFile):
                    return XMLRecordType.GET_BASE_PQZ;

                case (RecordType.RequestBaseConfiguration):
                    return XMLRecordType.GET_BASE_CONFIG;

                case (RecordType.RequestBaseData):
                    return XMLRecordType.GET_BASE_DATA;

                case (RecordType.RequestEvents):
                    return XMLRecordType.GET_EVENTS;

                case (RecordType.RequestStatistics):
                    return XMLRecordType.GET_STATISTICS;

                case (RecordType.RequestWrite_Events):
                    return XMLRecordType.PUSH_EVENTS;

                case (RecordType.Response_Write_Events):
                    return XMLRecordType.PUSH_EVENTS_RESPONSE;

                case (RecordType.RequestWrite_InstantConfiguration):
                    return XMLRecordType.SET_INSTANT_CONFIG;

                case (RecordType.RequestRead_InstantConfiguration):
                    return XMLRecordType.GET_INSTANT_CONFIG;

                case RecordType.RequestOperation:
                    return XMLRecordType.OPERATION_REQ;

                case RecordType.RequestObjects:
                    return XMLRecordType.OBJECTS_REQ;

                case RecordType.Response_InstantData:
                    return XMLRecordType.INSTANT_DATA;

                case RecordType.Response_BaseData:
                    return XMLRecordType.BASE_DATA;

                case RecordType.Response_Events:
                    return XMLRecordType.EVENTS;

                case RecordType.Response_Statistics:
                    return XMLRecordType.STATISTICS;

                case RecordType.Response_Configuration:
                    return XMLRecordType.INSTANT_CONFIG;

                case RecordType.Response_BaseConfig:
                    return XMLRecordType.BASE_CONFIG;

                case RecordType.Response_Objects:
                    return XMLRecordType.OBJECTS_RESP;

                case RecordType.Response_Operation:
                    return XMLRecordType.OPERATION_RESP;

                case RecordType.ErrorRecord:
                    return XMLRecordType.ERROR_RECORD;

                // A register read request goes out as GET_INSTANT_DATA. The reverse mapping in
                // ToRecordType turns GET_INSTANT_DATA back into RequestReadRegister, so the round
                // trip is preserved.
                case RecordType.RequestReadRegister:
                    return XMLRecordType.GET_INSTANT_DATA;

                case RecordType.RequestSetBaseData:
                    return XMLRecordType.SET_BASE_DATA;

                // Internal kinds with no protocol counterpart land here. Adding a new RecordType
                // needs a case here and a matching case in ToRecordType.
                default:
                    throw new Exception("not exists type of XMLRecordType to mach the RecorType");
            }
        }

        /// <summary>
        /// Inverse of ToXMLRecordType. Converting an XML kind to RecordType and back returns the
        /// same value for every case listed.
        /// </summary>
        public static RecordType ToRecordType(XMLRecordType type)
        {
            switch (type)
            {
                case (XMLRecordType.GET_BASE_PQZ):
                    return RecordType.RequestAllBasePQZFile;

                case (XMLRecordType.GET_BASE_CONFIG):
                    return RecordType.RequestBaseConfiguration;

                case (XMLRecordType.GET_BASE_DATA):
                    return RecordType.RequestBaseData;

                case (XMLRecordType.SET_BASE_DATA):
                    return RecordType.RequestSetBaseData;

                case (XMLRecordType.GET_EVENTS):
                    return RecordType.RequestEvents;

                case (XMLRecordType.GET_STATISTICS):
                    return RecordType.RequestStatistics;

                case (XMLRecordType.PUSH_EVENTS):
                    return RecordType.RequestWrite_Events;

                case (XMLRecordType.PUSH_EVENTS_RESPONSE):
                    return RecordType.Response_Write_Events;

                case (XMLRecordType.SET_INSTANT_CONFIG):
                    return RecordType.RequestWrite_InstantConfiguration;

                case (XMLRecordType.BASE_CONFIG):
                    return RecordType.Response_BaseConfig;

                case (XMLRecordType.GET_INSTANT_CONFIG):
                    return RecordType.RequestRead_InstantConfiguration;

                case XMLRecordType.OPERATION_REQ:
                    return RecordType.RequestOperation;

                case XMLRecordType.OBJECTS_REQ:
                    return RecordType.RequestObjects;

                case XMLRecordType.BASE_DATA:
                    return RecordType.Response_BaseData;

                case XMLRecordType.EVENTS:
                    return RecordType.Response_Events;

                case XMLRecordType.STATISTICS:
                    return RecordType.Response_Statistics;

                // INSTANT_CONFIG is the response kind and maps to Response_Configuration. The
                // request kind GET_INSTANT_CONFIG maps to RequestRead_InstantConfiguration
                // instead.
                case XMLRecordType.INSTANT_CONFIG:
                    return RecordType.Response_Configuration;

                case XMLRecordType.OBJECTS_RESP:
                    return RecordType.Response_Objects;

                case XMLRecordType.OPERATION_RESP:
                    return RecordType.Response_Operation;

                case XMLRecordType.ERROR_RECORD:
                    return RecordType.ErrorRecord;

                case XMLRecordType.GET_INSTANT_DATA:
                    return RecordType.RequestReadRegister;

                case XMLRecordType.INSTANT_DATA:
                    return RecordType.Response_InstantData;

                // OPEN_SESSION_ID_REQUEST and OPEN_SESSION_ID_RESPONSE have no case in either
                // method, so session-opening records always throw here. Any other value outside
                // the enum, such as a cast integer, also throws.
                default:
                    throw new Exception("type of XMLRecordType not exists");
            }
        }

        #endregion
    }
}
