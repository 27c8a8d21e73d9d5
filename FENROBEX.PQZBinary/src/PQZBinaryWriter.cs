/*
 * Serializes a records container into one binary message, either returned as a byte array or
 * appended to a caller's stream. Each static entry point creates a writer over its own
 * MemoryStream, sets the optional ProtocolMapping, and dispatches on the container kind. Requests
 * and responses first get a short text header. Every record is then framed by a start signature,
 * version byte, record type, header indicator, optional object id and user name, a type-specific
 * body and an end signature. Body writers share helpers for one-byte-or-escaped integers,
 * zero-terminated UTF-8 strings, statuses, parameter ids and typed values, and the internal stream
 * is disposed after one message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;

using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.StandardParameter;

using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Compression.Zlib;
using FENROBEX.Data.Common;
using System.Runtime.CompilerServices;

namespace FENROBEX.PQZBinary
{
    /// <summary>
    /// Implements FENROBEX Binary specification.
    /// </summary>
    public class PQZBinaryWriter : BinaryWriter
    {
        #region Private members
        /// <summary>
        /// Number of four-byte channel slots every configurable event carries. Fewer channels are
        /// padded with zeros and extra ones are dropped, so changing this value changes the event
        /// layout.
        /// </summary>
        private const int MAX_NUMBER_OF_CHANNELS = 4;
        /// <summary>
        /// Network and feeder slot counts are used the same way by WriteEventNetworksFeeders:
        /// exactly this many four-byte slots are written per event.
        /// </summary>
        private const int MAX_NUMBER_OF_NETWORKS = 3;
        private const int MAX_NUMBER_OF_FEEDERS = 3;

        #endregion

        #region Outer classes handling

        /// <summary>
        /// The Constructor
        /// </summary>
        public PQZBinaryWriter() :
            base(new MemoryStream())
        {
        }

        /// <summary>
        /// The protocol mapping that is used for converting parameters, configurations, etc' to codes (uint)
        /// </summary>
        public ProtocolMapping ProtocolMapping { get; set; }

        /// <summary>
        /// static function that is use to convert FENROBEXRecordsContainer to byte stream
        /// </summary>
        /// <param name="container">The container to be converted</param>
        /// <param name="protocolMapping">The protocol mapping that is used for converting parameters, configurations, etc' to codes (uint)</param>
        /// <returns></returns>
        public static byte[] WriteMessage(FENROBEXRecordsContainer container, ProtocolMapping protocolMapping = null)
        {
            // Filled by the instance WriteMessage, which reads the MemoryStream created in the
            // constructor and disposes it; the using block then disposes the writer itself.
            byte[] toRet = null;

            using (PQZBinaryWriter writer = new PQZBinaryWriter())
            {
                // Must be set before writing. Every parameter and configuration id consults it,
                // and a null mapping makes each id fall back to its string form.
                writer.ProtocolMapping = protocolMapping;
                toRet = writer.WriteMessage(container);
            }

            return toRet;
        }

        /// <summary>
        /// static function that is use to convert FENROBEXRecordsContainer to byte stream
        /// </summary>
        /// <param name="container">The container to be converted</param>
        /// <param name="stream">output stream</param>
        /// <param name="protocolMapping">The protocol mapping that is used for converting parameters, configurations, etc' to codes (uint)</param>
        /// <returns></returns>
        public static void WriteMessage(FENROBEXRecordsContainer container, Stream stream, ProtocolMapping protocolMapping = null)
        {
            // The writer still builds the whole message in its own MemoryStream; only at the end
            // is that buffer copied onto the caller's stream.
            using (PQZBinaryWriter binaryWriter = new PQZBinaryWriter())
            {
                binaryWriter.ProtocolMapping = protocolMapping;
                // The caller's stream must support Position and Length, because the instance
                // method moves to its end before copying.
                binaryWriter.WriteMessage(container, ref stream);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// writes FENROBEXRecordsContainer to byte stream
        /// </summary>
        /// <param name="container">The container object</param>
        private byte[] WriteMessage(FENROBEXRecordsContainer container)
        {
            // A null container is rejected before anything is written, so the buffer stays empty.
            if (container == null)
            {
                throw new ArgumentNullException("RecordsContainer");
            }

            // Requests get a text header starting with Req and responses one starting with Resp.
            // Any other container is written as bare records with no header.
            if (container is FENROBEXRequest)
            {
                FENROBEXRequest request = container as FENROBEXRequest;
                WriteRequest(request);
            }
            else if (container is FENROBEXResponse)
            {
                FENROBEXResponse response = container as FENROBEXResponse;
                WriteResponse(response);
            }
            else
            {
                WriteRecords(container);
            }

            // ToArray copies the whole buffer regardless of the current position. The stream is
            // then disposed, so this instance cannot write a second message.
            byte[] result = (this.OutStream as MemoryStream).ToArray();
            this.OutStream.Dispose();

            return result;
        }

        /// <summary>
        /// writes FENROBEXRecordsContainer to byte stream
        /// </summary>
        /// <param name="container">The container object</param>
        /// <param name="stream">output stream</param>
        private void WriteMessage(FENROBEXRecordsContainer container, ref Stream stream)
        {
            // Same dispatch as the byte-array variant; only the way the finished buffer leaves the
            // writer differs.
            if (container == null)
            {
                throw new ArgumentNullException("RecordsContainer");
            }

            if (container is FENROBEXRequest)
            {
                FENROBEXRequest request = container as FENROBEXRequest;
                WriteRequest(request);
            }
            else if (container is FENROBEXResponse)
            {
                FENROBEXResponse response = container as FENROBEXResponse;
                WriteResponse(response);
            }
            else
            {
                WriteRecords(container);
            }

            // Moving to the end appends the message after any bytes already in the stream instead
            // of overwriting them. A stream that cannot seek throws here.
            stream.Position = stream.Length;
            // Writing left the internal position at the end, and CopyTo starts from the current
            // position, so the buffer is rewound first.
            this.OutStream.Position = 0;
            this.OutStream.CopyTo(stream);
            this.OutStream.Dispose();
        }


        /// <summary>
        /// writes FENROBEXRequest container to byte stream
        /// </summary>
        /// <param name="requestObject">request object to be converted to message as byte stream</param>
        private void WriteRequest(FENROBEXRequest requestObject)
        {
            // The header is written ahead of the records, so the text prefix up to its colon comes
            // before the first record signature.
            WriteRequestHeader(requestObject);
            WriteRecords(requestObject);
        }

        /// <summary>
        /// writes FENROBEXResponse container to byte stream
        /// </summary>
        /// <param name="responseObject">response object to be converted to message as byte stream</param>
        private void WriteResponse(FENROBEXResponse responseObject)
        {
            WriteResponseHeader(responseObject);
            WriteRecords(responseObject);
        }

        /// <summary>
        /// writes FENROBEXRecordsContainer to byte stream
        /// </summary>
        /// <param name="container">The container object</param>
        private void WriteRecords(FENROBEXRecordsContainer container)
        {
            // Records are written back to back in the order GetRecords yields them, with no count
            // in front; only each record's own start and end signatures separate them.
            foreach (FENROBEXRecordBase record in container.GetRecords())
            {
                WriteRecord(record);
            }
        }

        /// <summary>
        /// write message's header string (request):
        /// "Req:" + 
        /// optional extra header (session id and request if)
        /// <sid:<SessionID>><rid:<RequestID>>
        /// GUIDs are always in ‘N’ format.
        /// </summary>
        /// <param name="requestObject"></param>
        private void WriteRequestHeader(FENROBEXRequest requestObject)
        {
            // Builds Req, then <sid:...> if a session id is set, then <rid:...> if a request id is
            // set, then a colon. With only a request id the header reads Req<rid:...>: with the id
            // as 32 hex digits.
            string header = "Req";
            string extraHeader = string.Empty;

            if (requestObject.SessionID != System.Guid.Empty)
            {
                // Guid.ToString() without a format argument gives the 36-character hyphenated
                // form, while the request id below uses N, 32 hex digits without hyphens.
                extraHeader = "<sid:" + requestObject.SessionID.ToString() + ">";
                header += extraHeader;
            }

            _ = requestObject.ID;
            if (requestObject.ID != System.Guid.Empty)
            {
                extraHeader = "<rid:" + requestObject.ID.ToString("N") + ">";
                header += extraHeader;
            }

            header += ":";

            // Written without a terminator or length prefix; the trailing colon marks where the
            // header ends.
            this.WriteString(header, false);
        }

        /// <summary>
        /// write message's header string (response):
        /// "Resp:" + optional extra header <rid:<RequestID>>"
        /// </summary>
        /// <param name="requestObject">responseObject</param>
        private void WriteResponseHeader(FENROBEXResponse responseObject)
        {
            // Same scheme as the request header but with only an optional request id, giving
            // Resp<rid:...>: or just Resp: when the id is empty.
            string header = "Resp";
            string extraHeader = string.Empty;

            _ = responseObject.ID;
            if (responseObject.ID != System.Guid.Empty)
            {
                extraHeader = "<rid:" + responseObject.ID.ToString("N") + ">";
                header += extraHeader;
            }

            header += ":";
          

            WriteString(header, false);
        }

        /// <summary>
        /// For every record writes Header and Data (if header.Length more then 0)
        /// </summary>
        /// <param name="record">The record</param>
        private void WriteRecord(FENROBEXRecordBase record)
        {
           
            // Every record has the same frame: eight signature bytes, a version byte, a two-byte
            // type, an indicator byte, the header strings the indicator announces, the
            // type-specific body and eight end bytes. The indicator and the header fields use the
            // same conditions, so the flags and the strings agree.
            WriteRecordStartSignuture();
            WriteRecordHeaderVersion();
            WriteRecordType(record);
            WriteLengthAndExtraHeaderIndicator(record);
            WriteHeaderFields(record);
            WriteRecordData(record);
            WriteRecordEndSignuture();
            
        }

        /// <summary>
        /// Writes the record start signuture.
        /// </summary>
        void WriteRecordStartSignuture()
        {
            byte currentByte;
            // Four ASCII letters followed by four fixed bytes. The end signature writes those four
            // fixed bytes in reverse order and then the letters with E in place of S.
            currentByte = Convert.ToByte('P'); Write(currentByte);
            currentByte = Convert.ToByte('Q'); Write(currentByte);
            currentByte = Convert.ToByte('Z'); Write(currentByte);
            currentByte = Convert.ToByte('S'); Write(currentByte);
            currentByte = Convert.ToByte((byte)0xAA); Write(currentByte);
            currentByte = Convert.ToByte((byte)0x99); Write(currentByte);
            currentByte = Convert.ToByte((byte)0xBB); Write(currentByte);
            currentByte = Convert.ToByte((byte)0x88); Write(currentByte);
        }

        /// <summary>
        /// Writes the record end signuture.
        /// </summary>
        void WriteRecordEndSignuture()
        {
            byte currentByte;
            // Both signature sequences are written literally, so any change here alters the frame
            // of every record.
            currentByte = Convert.ToByte((byte)0x88); Write(currentByte);
            currentByte = Convert.ToByte((byte)0xBB); Write(currentByte);
            currentByte = Convert.ToByte((byte)0x99); Write(currentByte);
            currentByte = Convert.ToByte((byte)0xAA); Write(currentByte);
            currentByte = Convert.ToByte('P'); Write(currentByte);
            currentByte = Convert.ToByte('Q'); Write(currentByte);
            currentByte = Convert.ToByte('Z'); Write(currentByte);
            currentByte = Convert.ToByte('E'); Write(currentByte);
        }


        /// <summary>
        /// Writes the record header version.
        /// </summary>
        void WriteRecordHeaderVersion()
        {
            byte currentByte;
            // The header version byte is always 1; nothing in this writer varies it.
            currentByte = Convert.ToByte(1);
            Write(currentByte);
        }

        /// <summary>
        /// writes the record type.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteRecordType(FENROBEXRecordBase record)
        {
            // The enum value is narrowed to ushort, so the type takes two bytes, little-endian as
            // BinaryWriter writes them.
            ushort recordType = (ushort)record.RecordType;
            Write(recordType);
        }

        /// <summary>
        /// Writes the length and extra header indicator.
        /// </summary>
        private void WriteLengthAndExtraHeaderIndicator(FENROBEXRecordBase record)
        {
            // Bit 1 (0x02) says an object id string follows and bit 2 (0x04) says a user name
            // follows; bit 0 and the upper bits stay clear. Example: a record with an object id
            // and no user name gives 0x02, and one with both gives 0x06.
            byte lengthAndExtraHeaderIndicator = Convert.ToByte(0);
            // check bit 1:
            if (record.ObjectID != null && record.ObjectID != Guid.Empty)
            {
                lengthAndExtraHeaderIndicator |= Convert.ToByte(2);
            }
            // check bit 2:
            if (!string.IsNullOrEmpty(record.UserName))
            {
                lengthAndExtraHeaderIndicator |= Convert.ToByte(4);
            }

            Write(lengthAndExtraHeaderIndicator);
        }

        /// <summary>
        /// Writes the header fields.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteHeaderFields(FENROBEXRecordBase record)
        {
            // Tests the same two conditions as the indicator byte, in the same order (object id,
            // then user name). The object id goes out as 32 hex digits plus a zero byte.
            if (record.ObjectID != null && record.ObjectID != Guid.Empty)
            {
                // write object id as null terminated string
                WriteString(record.ObjectID.Value.ToString("N"), true);
            }
            // write user name 
            if (!string.IsNullOrEmpty(record.UserName))
            {
                // User names are written as UTF-8 with one trailing zero; any zero characters
                // already at the end are trimmed first by GetBytesFromString.
                WriteString(record.UserName, true);
            }
        }

        /// <summary>
        /// Writes the record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteRecordData(FENROBEXRecordBase record)
        {
            // Chooses the body writer by RecordType. Each writer re-casts the record and throws
            // InvalidDataException if the object is not the matching class. A type with no case
            // gets the frame with an empty body.
            switch (record.RecordType)
            {
                case RecordType.GetInstantData:
                    WriteGetInstantData(record);
                    break;
                case RecordType.GetBaseData:
                    WriteGetBaseData(record);
                    break;
                case RecordType.SetBaseData:
                    WriteSetBaseData(record);
                    break;
                case RecordType.GetEvents:
                    WriteGetEvents(record);
                    break;
                case RecordType.GetPushEvents:
                    WriteGetPushEvents(record);
                    break;
                case RecordType.GetStatistics:
                    WriteGetStatisticsRecord(record);
                    break;
                case RecordType.GetBasePQZ:
                    WriteGetBasePQZRecord(record);
                    break;
                case RecordType.SetInstantConfiguration:
                    WriteSetInstantConfiguration(record);
                    break;
                case RecordType.GetInstantConfiguration:
                    WriteGetInstantConfiguration(record);
                    break;
                case RecordType.GetBaseConfiguration:
                    WriteGetBaseConfiguration(record);
                    break;
                case RecordType.OperationRequest:
                    WriteOperationRequest(record);
                    break;
                case RecordType.ObjectsRequest:
                    WriteObjectsRequest(record);
                    break;
                case RecordType.InstantConfiguration:
                    WriteInstantConfiguration(record);
                    break;
                case RecordType.BaseConfiguration:
                    WriteBaseConfiguration(record);
                    break;
                case RecordType.ObjectsResponse:
                    WriteObjectsResponse(record);
                    break;
                case RecordType.OperationResponse:
                    WriteOperationResponse(record);
                    break;
                case RecordType.InstantData:
                    WriteInstantData(record);
                    break;
                case RecordType.BaseData:
                    WriteBaseData(record);
                    break;
                case RecordType.ErrorRecord:
                    WriteErrorRecord(record);
                    break;
                case RecordType.Events:
                    WriteEventsRecord(record);
                    break;
                case RecordType.PushEvents:
                    WritePushEvents(record);
                    break;
                case RecordType.Statistics:
                    WriteStatisticsRecord(record);
                    break;
                case RecordType.PQZFileRecord:
                    WritePQZFileRecord(record);
                    break;
                case RecordType.BasePQZ:
                    WriteBasePQZRecord(record);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Writes a getInstant data record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetInstantData(FENROBEXRecordBase record)
        {
            // The body is a uint count followed by one parameter id per parameter. Count() and the
            // loop enumerate Parameters separately, so both must see the same items.
            GetInstantDataRecord getInstantDataRecord = record as GetInstantDataRecord;
            if (getInstantDataRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write((uint)getInstantDataRecord.Parameters.Count());
            // loop over all parameters.
            foreach (MeasurementParameterBase measurementParameter in getInstantDataRecord.Parameters)
            {
                WriteMeasurementParamID(measurementParameter);
            }
        }

        /// <summary>
        /// Writes a getBasePQZ record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetBasePQZRecord(FENROBEXRecordBase record)
        {
            GetBasePQZRecord getBasePQZRecord = record as GetBasePQZRecord;
            if (getBasePQZRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // Start and end times, then a single flags byte.
            this.Write(getBasePQZRecord.StartTime);
            this.Write(getBasePQZRecord.EndTime);

            WriteGetBasePQZRecordFlags(getBasePQZRecord);
        }

        /// <summary>
        /// Writes the IsEventsOnly flag as a byte.
        /// </summary>
        /// <param name="getBasePQZRecord">The get base pqz record.</param>
        void WriteGetBasePQZRecordFlags(GetBasePQZRecord getBasePQZRecord)
        {
            // Convert.ToByte on a bool gives 1 for true and 0 for false, so the flags byte holds
            // only the IsEventsOnly bit.
            byte getBasePQZRecordFlags = Convert.ToByte(getBasePQZRecord.IsEventsOnly);
            Write(getBasePQZRecordFlags);
        }

        /// <summary>
        /// Writes the SetConfiguration record.
        /// </summary>
        private void WriteSetInstantConfiguration(FENROBEXRecordBase record)
        {
            SetInstantConfigurationRecord setInstantConfiguration = record as SetInstantConfigurationRecord;
            if (setInstantConfiguration == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // The body is one parameter-and-value container: a uint count and, per entry, status,
            // id, optional timestamp and value.
            this.WriteConfigurationParameterAndValueContainer(setInstantConfiguration.ConfigurationParameters);
        }

        /// <summary>
        /// Writes the GetConfiguration record.
        /// </summary>
        private void WriteGetInstantConfiguration(FENROBEXRecordBase record)
        {
            GetInstantConfigurationRecord getInstantConfiguration = record as GetInstantConfigurationRecord;
            if (getInstantConfiguration == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // Only ids are sent here and no timestamp is passed, so each id flag byte has bit 0x80
            // clear.
            Write((uint)getInstantConfiguration.RequestedParameters.Count());
            // loop over all parameters.
            foreach (ConfigurationParameterBase confParam in getInstantConfiguration.RequestedParameters)
            {
                this.WriteConfigurationParamID(confParam);
            }
        }

        /// <summary>
        /// Body: start and end ticks, a flags byte, then a uint count and one entry per requested
        /// configuration. Each entry goes through the ConfigurationParameterBase overload of
        /// WriteConfigurationParamStructure, which writes only the id, with no status or value.
        /// </summary>
        private void WriteGetBaseConfiguration(FENROBEXRecordBase record)
        {
            GetBaseConfigurationRecord getBaseConfigurationRecord = record as GetBaseConfigurationRecord;
            if (getBaseConfigurationRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(getBaseConfigurationRecord.StartTime.TicksTelroLor);
            Write(getBaseConfigurationRecord.EndTime.TicksTelroLor);
            WriteGetBaseConfigurationFlags(getBaseConfigurationRecord);

            //flush param list:.
            Write((uint)getBaseConfigurationRecord.Parameters.Count());
            // loop over all parameters.
            foreach (ConfigurationParameterBase measurementParameter in getBaseConfigurationRecord.Parameters)
            {
                WriteConfigurationParamStructure(measurementParameter);
            }
        }

        private void WriteGetBaseConfigurationFlags(GetBaseConfigurationRecord getBaseConfigurationRecord)
        {
            // Only bits 0x04 (all configuration) and 0x08 (only changes) are used, and the low two
            // bits stay zero. Both options set give 0x0C.
            byte getBaseConfigurationFlags = 0;
            if (getBaseConfigurationRecord.IsAllConfigurationNeeded)
            {
                getBaseConfigurationFlags |= 0x04;
            }

            if (getBaseConfigurationRecord.IsOnlyChangesNeeded)
            {
                getBaseConfigurationFlags |= 0x08;
            }

            Write(getBaseConfigurationFlags);
        }

        /// <summary>
        /// Writes a configuration id without status or timestamp: 0x01 plus a uint code when
        /// ProtocolMapping knows the name, otherwise 0x02 plus the name for a standard
        /// configuration, or 0x03 plus name and parameter type for a custom one. Unlike
        /// WriteConfigurationParamID, it writes no details block for custom parameters.
        /// </summary>
        private void WriteConfigurationParamStructure(ConfigurationParameterBase configurationParameter)
        {
            uint configurationParameterCode = 0;
            // The lookup key is the parameter's ToString() text; a null mapping or a failed lookup
            // falls through to the string forms.
            if (ProtocolMapping != null &&
                ProtocolMapping.TryGetConfigurationCode(configurationParameter.ToString(), out configurationParameterCode))
            {
                Write((byte)0x01);
                Write(configurationParameterCode);
            }
            else
            {
                if (configurationParameter is StandardConfiguration)
                {
                    Write((byte)0x02);
                    WriteString(configurationParameter.ToString(), true);
                }
                else if (configurationParameter is CustomConfiguration)
                {
                    Write((byte)0x03);
                    WriteString(configurationParameter.ToString(), true);
                    WriteString(configurationParameter.ParameterType.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Each entry is a ConfigurationParameterAndValue, so the call in the loop resolves to the
        /// overload that writes status, id, timestamp and value, not to the id-only overload above.
        /// </summary>
        private void WriteInstantConfiguration(FENROBEXRecordBase record)
        {
            InstantConfigurationRecord instantConfigurationRecord = record as InstantConfigurationRecord;
            if (instantConfigurationRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write((uint)instantConfigurationRecord.Configuration.Count);
            // loop over all parameters.
            foreach (ConfigurationParameterAndValue confParam in instantConfigurationRecord.Configuration)
            {
                WriteConfigurationParamStructure(confParam);
            }
        }

        private void WriteBaseConfiguration(FENROBEXRecordBase record)
        {
            BaseConfigurationRecord baseConfigurationRecord = record as BaseConfigurationRecord;
            if (baseConfigurationRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(baseConfigurationRecord.StartTime.TicksTelroLor);
            Write(baseConfigurationRecord.EndTime.TicksTelroLor);

            // The count is the number of timestamps. Each snapshot is written as its timestamp
            // ticks followed by a full parameter-and-value container.
            uint timeToConfigDictCount = (uint)baseConfigurationRecord.TimeToConfigurationContainerDictionary.Keys.Count();
            Write((uint)timeToConfigDictCount);
            // loop over all time stamps:
            foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> pair in baseConfigurationRecord.TimeToConfigurationContainerDictionary)
            {
                Write(pair.Key.TicksTelroLor);
                WriteConfigurationParameterAndValueContainer(pair.Value);
            }
        }

        /// <summary>
        /// Writes a getBase data record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetBaseData(FENROBEXRecordBase record)
        {
            // Layout: start, end, flags byte, optional extension byte, then the optional fields
            // the flags announce in fixed order (wished points, UTC offset, time zone id, filter),
            // then the parameter list. Each optional field below is guarded by the same condition
            // that set its flag bit, and the two have to stay in step.
            GetBaseDataRecord getBaseDataRecord = record as GetBaseDataRecord;
            if (getBaseDataRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(getBaseDataRecord.StartTime);
            Write(getBaseDataRecord.EndTime);
            WriteGetBaseDataFlags(getBaseDataRecord);
            //flags extension:
            WriteGetBaseDataFlagsExtension(getBaseDataRecord);

            // A WhishedPoints of zero or less leaves bit 0x10 clear and writes nothing; a positive
            // value is written as a uint.
            if (getBaseDataRecord.WhishedPoints > 0) // (flags & 0x10 > 0)
            {
                Write((uint)getBaseDataRecord.WhishedPoints);
            }
            // Int64.MinValue marks a missing UTC offset. Any other value, including 0, is written
            // as eight bytes.
            if (getBaseDataRecord.UTCOffset != Int64.MinValue) // (flags & 0x20 > 0)
            {
                Write((Int64)getBaseDataRecord.UTCOffset);
            }

            // The time zone id has no bit in the main flags; its presence is shown by bit 0x02 of
            // the extension byte.
            if (getBaseDataRecord.TimeZoneID != null)
            {
                Write((UInt32)getBaseDataRecord.TimeZoneID.Value);
            }

            //filters:
            if (getBaseDataRecord.Filter != null && getBaseDataRecord.Filter.FiltersCount > 0)
            {
                if (getBaseDataRecord.SupportGroupFilters) //(flags & 0x80 > 0)
                {
                    // Writes just this one group, as a filter count and the filters, without the
                    // group count that WriteGetEventsRecodFiltersGroupsContainer puts in front.
                    WriteGroupFilter(getBaseDataRecord.Filter);
                }
                else if (getBaseDataRecord.Filter.GetAllFilters().First() is ClassFilter)
                {
                    // In this mode only the first filter is sent; further filters in the group are
                    // not written.
                    WriteClassFilter(getBaseDataRecord.Filter.GetAllFilters().First() as ClassFilter);
                }
            }


            //flush param list:
            Write((uint)getBaseDataRecord.Parameters.Count());
            // loop over all parameters.
            foreach (MeasurementParameterBase measurementParameter in getBaseDataRecord.Parameters)
            {
                // Parameter ids come last, after their uint count.
                WriteMeasurementParamID(measurementParameter);
            }
        }

        /// <summary>
        /// Body of a config-id filter: a uint pair count, then each min and max cast to ushort, two
        /// bytes apiece.
        /// </summary>
        private void WriteConfigIDFilter(ConfigIDFilter configIDFilter)
        {
            Write((uint)configIDFilter.MinMaxValueList.Count); // flush number of Min-Max pairs.
            foreach (MinMaxPair<int> minMaxPair in configIDFilter.MinMaxValueList)
            {
                Write((ushort)minMaxPair.MinValue);
                Write((ushort)minMaxPair.MaxValue);
            }
        }

        /// <summary>
        /// Writes the get base data flags:
        /// (flags & 0x07 = calculationType
        /// ) flags & 0x08  > 0 = isRTA
        /// ) flags & 0x10 > 0 = isMaxPoints
        /// ) flags & 0x20 > 0 = has UTC offset(long 8 bytes) to flush it.
        /// ) flags & 0x40 > 0 = haveFilter:
        /// ) flags & 0x80 > 0 = if flags & 0x40 > 0 == true, and bwFlagsExtentionNeeded = true; flags & 0x80 > 0 = supportGroupFilters else (flags & 0x40 > 0 == true and bwFlagsExtentionNeeded = false) flags & 0x80 > 0 = ClassIDFilter
        ///   if flags & 0x40 == false, flags & 0x80 > 0 = isFlagsExtentionNeeded, if true, read second flags data, else (flags == false) read as parameter meaning
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetBaseDataFlags(GetBaseDataRecord getBaseDataRecord)
        {
            // The calculation type sits in the low three bits, and each further option is shifted
            // into its own bit. Example: CalculationType 2, IsRTA true and 100 wished points give
            // 2 | 0x08 | 0x10 = 0x1A.
            CalculationTypeEnum flags = getBaseDataRecord.CalculationType;
            int tmpFlags = 0;
            if (getBaseDataRecord.IsRTA)
            {
                tmpFlags |= 0x01;
            }

            tmpFlags <<= 3;
            int whishedPoints = 0;
            if (getBaseDataRecord.WhishedPoints > 0)
            {
                whishedPoints |= 0x01;
            }

            whishedPoints <<= 4;
            int haveUTCOffset = 0;
            if (getBaseDataRecord.UTCOffset != Int64.MinValue)
            {
                haveUTCOffset |= 0x01;
            }

            haveUTCOffset <<= 5;
            int haveFilter = 0;
            if (getBaseDataRecord.Filter != null && getBaseDataRecord.Filter.FiltersCount > 0)
            {
                haveFilter = 0x01;
                // Bit 0x40 is cleared again when filters exist but cannot be sent (no group
                // support and a first filter that is not a ClassFilter), so the flag matches what
                // WriteGetBaseData writes.
                if (!getBaseDataRecord.SupportGroupFilters && !(getBaseDataRecord.Filter.GetAllFilters().First() is ClassFilter))
                {
                    haveFilter = 0x00;
                }
            }

            haveFilter <<= 6;
            int bwFlagsExtentionNeeded = 0;
            // Bit 0x80 uses the same five-way test as WriteGetBaseDataFlagsExtension. If one test
            // changes without the other, this bit and the presence of the extension byte disagree.
            if (getBaseDataRecord.IsMaxNumOfPoints ||
                getBaseDataRecord.TimeZoneID != null ||
                getBaseDataRecord.IsMondayStartOfWeek ||
                getBaseDataRecord.FlaggingApproach == FlaggingApproachEnum.ByChannel ||
                getBaseDataRecord.SupportGroupFilters)
            {
                bwFlagsExtentionNeeded |= 0x01;
            }

            bwFlagsExtentionNeeded <<= 7;

            // Convert.ToByte throws OverflowException if the combined value exceeds 255; the
            // shifted bits never pass 0x80, so only a CalculationType above 255 could cause that.
            byte flagsByte = Convert.ToByte((int)flags | tmpFlags | whishedPoints | haveUTCOffset | haveFilter | bwFlagsExtentionNeeded);

            Write(flagsByte);
        }
             
        /// <summary>
        /// Writes nothing when no extended option is set, so the byte is present exactly when bit
        /// 0x80 of the main flags is set.
        /// </summary>
        private void WriteGetBaseDataFlagsExtension(GetBaseDataRecord getBaseDataRecord)
        {
            if (getBaseDataRecord.IsMaxNumOfPoints ||
                                getBaseDataRecord.TimeZoneID != null ||
                                getBaseDataRecord.IsMondayStartOfWeek || getBaseDataRecord.FlaggingApproach == FlaggingApproachEnum.ByChannel ||
                                getBaseDataRecord.SupportGroupFilters)
            {
                // Bits from low to high: max number of points, time zone id present, Monday start
                // of week, flagging by channel, group filters. Example: a time zone id plus group
                // filters gives 0x02 | 0x10 = 0x12.
                int maxNumOfPointsToFlush = 0;
                if (getBaseDataRecord.IsMaxNumOfPoints)
                {
                    maxNumOfPointsToFlush |= 0x01;
                }

                int haveTimeZoneOffset = 0;
                if (getBaseDataRecord.TimeZoneID != null)
                {
                    haveTimeZoneOffset |= 0x01;
                }

                haveTimeZoneOffset <<= 1;
                int mondayStartOfWeek = 0;
                if (getBaseDataRecord.IsMondayStartOfWeek)
                {
                    mondayStartOfWeek |= 0x01;
                }

                mondayStartOfWeek <<= 2;
                int flaggingApproach = 0;
                if (getBaseDataRecord.FlaggingApproach == FlaggingApproachEnum.ByChannel)
                {
                    flaggingApproach |= 0x01;
                }

                flaggingApproach <<= 3;
                int supportGroupFilters = 0;
                if (getBaseDataRecord.SupportGroupFilters)
                {
                    supportGroupFilters |= 0x01;
                }

                supportGroupFilters <<= 4;
                byte flagsExtensionByte = Convert.ToByte(maxNumOfPointsToFlush | haveTimeZoneOffset | mondayStartOfWeek | flaggingApproach | supportGroupFilters);

                Write(flagsExtensionByte);
            }
        }

        /// <summary>
        /// Writes a uint pair count and then each ushort min and max, so three pairs take 4 + 3 × 4
        /// = 16 bytes.
        /// </summary>
        private void WriteClassFilter(ClassFilter classFilter)
        {

            Write((uint)classFilter.MinMaxValueList.Count);
            foreach (MinMaxPair<ushort> pair in classFilter.MinMaxValueList)
            {
                Write(pair.MinValue);
                Write(pair.MaxValue);
            }
        }

        /// <summary>
        /// Writes a type of the measurement id.
        /// ) (flags & 0x1F) == 0x01 --> The Measurement id is a uint code (measurement parameter code)
        /// ) (flags & 0x1F) == 0x02 --> The Measurement id is a string - standard measurement parameter as string (not the code).
        /// ) (flags & 0x1F) == 0x06 --> The Measurement id is full custom measurement parameter udf parameter)
        /// </summary>
        /// <param name="measurementParameter">The measurement parameter.</param>
        private void WriteMeasurementParamID(MeasurementParameterBase measurementParameter)
        {
            // The flag byte combines the id kind in the low bits with 0x80 for a timestamp and
            // 0x40 for a nominal. Example: a mapped code with a nominal and no timestamp gives
            // 0x41, followed by the uint code and then the nominal.
            byte isTimeStampSetFlag = 0;
            byte isNominalSetFlag = 0;
            if (measurementParameter.TimeStamp != null)
            {
                isTimeStampSetFlag = 0x80;
            }

            if (measurementParameter.Nominal != null)
            {
                isNominalSetFlag = 0x40;
            }

            uint measurementParameterCode = 0;
            // The mapping key is BuidCodeFromParameter(). When the mapping is null or lacks the
            // key, the string form is used instead.
            if (ProtocolMapping != null && 
                ProtocolMapping.TryGetParameterCode(measurementParameter.BuidCodeFromParameter(), out measurementParameterCode))
            {
                Write((byte)(0x01 | isTimeStampSetFlag | isNominalSetFlag));
                Write(measurementParameterCode);
            }
            else
            {

                // Standard parameters send their code string. Custom ones (kind 0x06) also send
                // type, unit name, description and name, each as a zero-terminated string in that
                // order.
                if (measurementParameter is StandardMeasurementParameter)
                {
                    Write((byte)(0x02 | isTimeStampSetFlag | isNominalSetFlag));
                    WriteString(measurementParameter.BuidCodeFromParameter(), true);

                }
                else if (measurementParameter is CustomMeasurementParameter)
                {

                    CustomMeasurementParameter customParam = measurementParameter as CustomMeasurementParameter;

                    Write((byte)(0x06 | isTimeStampSetFlag | isNominalSetFlag));
                    WriteString(customParam.BuidCodeFromParameter(), true);
                    WriteString(customParam.Type.ToString(), true);
                    WriteString(customParam.Details.Units.Name, true);
                    WriteString(customParam.Details.Description, true);
                    WriteString(customParam.Details.Name, true);
                }
            }

            // The nominal is written before the timestamp, even though the timestamp has the
            // higher flag bit; a reader has to follow this order.
            if (measurementParameter.Nominal != null)
            {
                Write(measurementParameter.Nominal.Value);
            }


            if (measurementParameter.TimeStamp != null)
            {
                Write(measurementParameter.TimeStamp.Value);
            }
        }

        /// <summary>
        /// Writes a setBaseData record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteSetBaseData(FENROBEXRecordBase record)
        {
            // Body: start and end ticks, a uint count of timestamps with their ticks, then a uint
            // count of parameters, each with its status, id and value list.
            SetBaseDataRecord setBaseDataRecord = record as SetBaseDataRecord;
            if (setBaseDataRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(setBaseDataRecord.StartTime.TicksTelroLor);
            Write(setBaseDataRecord.EndTime.TicksTelroLor);

            //flush param list:
            Write((uint)setBaseDataRecord.DataTimeStamps.Count);
            // loop over all parameters.
            foreach (PQZDateTime timeStamp in setBaseDataRecord.DataTimeStamps)
            {
                Write(timeStamp.TicksTelroLor);
            }

            //flush param list:
            Write((uint)setBaseDataRecord.MeasurementContainer.Count);
            // loop over all parameters.

            foreach (MeasurementParameterAndValues measurementParameterAndValues in setBaseDataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                // Each entry uses the same status, width byte, value-status and value layout that
                // BaseData uses.
                WriteMeasurementParameterAndValues(measurementParameterAndValues);
            }
        }

        private void WriteGetPushEvents(FENROBEXRecordBase record)
        {
            // Push requests put the command byte and session id ahead of an ordinary GetEvents
            // body. WriteGetEvents casts the same record to GetEventsRecord, so a push request
            // must also be one, or that call throws.
            GetPushEventsRecord getPushEventsRecord = record as GetPushEventsRecord;
            if (getPushEventsRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // write PushEvent command - byte 1;
            Write((byte)getPushEventsRecord.Command);
            // write PushSession ID - guid - 16 bytes!
            Write(getPushEventsRecord.PushSessionID);

            WriteGetEvents(record);
        }

        /// <summary>
        /// Writes a getEvents record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetEvents(FENROBEXRecordBase record)
        {
            // Body: request type byte, start, end, filter groups, the maximum event count, and a
            // final byte holding limit and separation type.
            GetEventsRecord getEventsRecord = record as GetEventsRecord;
            if (getEventsRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // write RequestType - byte 1;
            Write((byte)getEventsRecord.EventRequestType);
            Write(getEventsRecord.StartTime);
            Write(getEventsRecord.EndTime);
            WriteGetEventsRecodFiltersGroupsContainer(getEventsRecord.Filters);
            Write(getEventsRecord.MaxAllowedEvents);
            // limittype and separation type!
            this.WriteLimitTypeBits(getEventsRecord);
        }

        /// <summary>
        /// Writes the get events record'd FiltersContainer (per format).
        /// </summary>
        /// <param name="filters">The filter groups container.</param>
        void WriteGetEventsRecodFiltersGroupsContainer(FiltersGroupContainer filters)
        {

            // flush num of filter Groups:
            this.WriteByteOrUint((uint)filters.FilterGroups.Count);

            // The group count goes first as one byte, or as 255 plus a uint for 255 groups or
            // more. Each group then writes its own filter count and filters.
            foreach (FiltersGroup filterGroup in filters.FilterGroups)
            {
                WriteGroupFilter(filterGroup);
            }
        }

        /// <summary>
        /// Writes the filter count in the same one-byte-or-escape form, then each filter with its
        /// type, length, flags and field bytes.
        /// </summary>
        private void WriteGroupFilter(FiltersGroup filtersGroup)
        {
            // flush num of filters in group:
            this.WriteByteOrUint((uint)filtersGroup.FiltersCount);

            foreach (FilterBase fltr in filtersGroup.GetAllFilters())
            {
                WriteFilter(fltr);
            }
        }

        /// <summary>
        /// Writes the filter.
        /// fromat of filter:
        /// 1) FilterType as byte
        /// 2) length of the FilterFieldsBytes(as byte) or if isFlag255Set==true, (length of the FilterFieldsBytes + 5) as UINT (if = 255 (will be 260 +) then ==> UINT is also in use
        /// 3) flag as byte if isFlag255Set==true
        /// 4) length of the FilterFieldsBytes written as UINT if isFlag255Set==true,  or as byte if isFlag255Set==false
        /// (No need for flush filte length in case of FiltersGroupAnd, this info is already hosted in first byte of FiltersGroupAnd.(the flag is set)
        /// </summary>
        /// <param name="filter">The filter.</param>
        private void WriteFilter(FilterBase filter)
        {
            // write type.
            Write((byte)filter.FilterType);

            // flush filter data:
            int flags;
            // The filter is written as a type byte, a length, the flags and then the field bytes.
            // The length is the field byte count plus 1, or plus 5 when the flags are 255 or more.
            // So 10 field bytes with flags 3 give 11, written as one byte.
            List<byte> bytes = filter.GetFilterFieldsBytes(out flags);

            //flush length: flush uint if flags equal - 255, otherwise flush as byte.
            uint bytesCountPlus1 = (uint)(flags >= 255 ? bytes.Count + 5 : bytes.Count + 1);
            // The length counts the flag bytes plus the field bytes, matching what the next two
            // writes emit. Example: 300 field bytes with flags 3 give 301, which is 255 or more
            // and so is written as byte 255 followed by the uint 301.
            this.WriteByteOrUint(bytesCountPlus1);

            //flush flags:
            this.WriteByteOrUint((uint)flags);

            //flush data as array of bytes:
            Write(bytes.ToArray());
        }


        /// <summary>
        /// Writes the limit type bits.
        /// (flags & 0x01) > 0:  limitTypeEnum: Number of events = 0, for the period = 1
        /// (flags & 0x02) > 0:  separationTypeEnum: separationMillisec = 0, separationSec = 2
        /// </summary>
        /// <param name="getEventsRecord">The get events record.</param>
        void WriteLimitTypeBits(GetEventsRecord getEventsRecord)
        {
            // Limit type fills bit 0 and separation type is shifted into bit 1. Example: LimitType
            // 1 and SeparationType 1 give 0x03; both 0 give 0x00.
            LimitTypeEnum limitType = getEventsRecord.LimitType;
            byte separationType = (byte)((int)getEventsRecord.SeparationType << 1);
            byte flagsByteToFlush = (byte)((int)limitType | separationType);
            Write(flagsByteToFlush);
        }

        /// <summary>
        /// Writes a Events record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteEventsRecord(FENROBEXRecordBase record)
        {
            // The status is always written. When it is not OK, the body ends there with no times
            // or events.
            EventsRecord eventsRecord = record as EventsRecord;

            WritePQZStatus(eventsRecord.Status);

            if (eventsRecord.Status != PQZStatus.OK)
            {
                return;
            }

            // write RequestType - byte 1;
            byte requestType = (byte)eventsRecord.EventRequestType;
            Write(requestType);
            Write(eventsRecord.StartTime);
            Write(eventsRecord.EndTime);
            // NumberOfEntireEvents comes from the record itself and is separate from the uint
            // event count that WriteEventsRecords writes next.
            Write(eventsRecord.NumberOfEntireEvents);
            WriteEventsRecords(eventsRecord);
        }

        private void WritePushEvents(FENROBEXRecordBase record)
        {
            // The command byte and session id are always written. The events body follows only for
            // Session_Request_OK, and then it goes through WriteEventsRecord, starting with its
            // status.
            PushEventsRecord pushEventsRecord = record as PushEventsRecord;
            // write PushEvent command - byte 1;
            byte _pushEventCommand = (byte)pushEventsRecord.Command;
            Write(_pushEventCommand);
            // write PushSession ID - guid - 16 bytes!
            Write(pushEventsRecord.sessionID);
            if (pushEventsRecord.Command == PushEventCommand.Session_Request_OK)
            { 
                WriteEventsRecord(pushEventsRecord);
            }
        }

        /// <summary>
        /// Writes the events records.
        /// </summary>
        /// <param name="eventRec">The event record.</param>
        void WriteEventsRecords(EventsRecord eventRec)
        {
            //flush number of events:
            EventsContainer eventsContainer = eventRec.GetEventsContainer();

            // A uint count followed by each event as a length-prefixed block. Every event is
            // written with the record's request type, which decides whether the detailed fields
            // appear.
            uint numOfEvents = (uint)eventsContainer.Count;
            Write(numOfEvents);

            foreach (EventBase eventBase in eventsContainer)
            {
                WriteEventRecord(eventBase, eventRec.EventRequestType);
            }
        }

        /// <summary>
        /// Writes the event record.
        /// </summary>
        /// <param name="eventBase">The event base to be writen.</param>
        /// <param name="eventRequestTypeEnum"></param>
        void WriteEventRecord(EventBase eventBase, EventRequestTypeEnum eventRequestTypeEnum)
        {
            // The event is assembled in a list first, so its total length can be written ahead of
            // it at the end.
            List<byte> eventData = new List<byte>();            //flush event information
            switch (eventRequestTypeEnum)
            {
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE:
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION:
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE:

                    // Only the three detailed request types add object id, status byte,
                    // generated-by, note and attachments, with each string zero-terminated. Other
                    // types start directly with the index control byte.
                    byte[] objectIDBytes = GetBytesFromString(eventBase.ObjectID.ToString(), true);
                    eventData.AddRange(objectIDBytes);


                    // The status sits in the low bits. Only the mask-aggregation types add 0x04
                    // for a mask and 0x08 for an aggregated PQEvent. Example: status 1 on an
                    // aggregated, masked event gives 0x0D.
                    byte eventStatusWithMaskBitField = (byte)eventBase.Status;
                    if (eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION || eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                    {
                        if (eventBase.IsMask)
                        {
                            eventStatusWithMaskBitField |= 0x04;
                        }

                        PQEvent aggEvent = eventBase as PQEvent;
                        if (aggEvent != null && aggEvent.IsAggregated)
                        {
                            eventStatusWithMaskBitField |= 0x08;
                        }

                    }

                    eventData.Add(eventStatusWithMaskBitField);

                    byte[] generatedByEventFieldBytes = GetBytesFromString(eventBase.GeneratedBy, true);
                    eventData.AddRange(generatedByEventFieldBytes);

                    byte[] noteBytes = GetBytesFromString(eventBase.Note, true);
                    eventData.AddRange(noteBytes);

                    byte[] attachmentBytes = GetBytesFromString(eventBase.Attachments, true);
                    eventData.AddRange(attachmentBytes);

                    break;
                default:
                    break;
            }

            // 1. add "see structure spec" byte:
            EvenIndexControl evenIndex;
            // Zero or negative indexes count as absent. Example: DeviceIndex 5 and SystemIndex 0
            // choose DeviceIndex (1), so only the four device index bytes follow the control byte.
            if (eventBase.DeviceIndex > 0)
            {
                if (eventBase.SystemIndex > 0)
                {
                    evenIndex = EvenIndexControl.SystemAndDeviceIndex;
                }
                else
                {
                    evenIndex = EvenIndexControl.DeviceIndex;
                }
            }
            else if (eventBase.SystemIndex > 0)
            {
                evenIndex = EvenIndexControl.SystemIndex;
            }
            else
            {
                evenIndex = EvenIndexControl.NoneOfDeviceNorSystem;
            }

            eventData.Add((byte)evenIndex);

            byte[] deviceIdx = BitConverter.GetBytes(eventBase.DeviceIndex);
            byte[] systemIdx = BitConverter.GetBytes(eventBase.SystemIndex);

            switch (evenIndex)
            {
                case EvenIndexControl.DeviceIndex:
                    eventData.AddRange(deviceIdx);
                    break;
                case EvenIndexControl.SystemIndex:
                    eventData.AddRange(systemIdx);
                    break;
                // With both indexes present, the system index comes before the device index.
                case EvenIndexControl.SystemAndDeviceIndex:
                    eventData.AddRange(systemIdx);
                    eventData.AddRange(deviceIdx);
                    break;
                case EvenIndexControl.NoneOfDeviceNorSystem:
                    break;
                default:
                    throw new InvalidDataException("Even Index Control" + evenIndex.ToString());
            }

            // Start, end and duration each add their tick bytes, followed by two bytes of class
            // and one byte of severity.
            byte[] start = BitConverter.GetBytes(eventBase.StartTime.TicksTelroLor);
            eventData.AddRange(start);
            byte[] end = BitConverter.GetBytes(eventBase.EndTime.TicksTelroLor);
            eventData.AddRange(end);
            byte[] duration = BitConverter.GetBytes(eventBase.Duration.TicksTelroLor);
            eventData.AddRange(duration);
            byte[] eventClass = BitConverter.GetBytes((ushort)eventBase.Class);
            eventData.AddRange(eventClass);
            eventData.Add(eventBase.Severity);

            // The inner structure byte shows which optional pieces follow: a description when it
            // is non-empty, and an event source for the ..._AND_WITH_EVENT_SOURCE request type.
            // WriteConfigurableEventAdditionalData appends those pieces on the same two
            // conditions, so the byte and the data agree.
            if (eventBase is PQEvent)
            {
                if (!string.IsNullOrEmpty(((PQEvent)eventBase).Description))  //PQEventWithActivateThresholdAndDescription
                {
                    if (eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                    {
                        eventData.Add((byte)EventInnerStructureType.ConfigurableEventWithActivateThresholdAndDescriptionAndEventSource);
                    }
                    else
                    {
                        eventData.Add((byte)EventInnerStructureType.ConfigurableEventWithActivateThresholdAndDescription);
                    }
                }
                else if (eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)  //PQEventWithActivateThresholdAndEventSource
                {
                    eventData.Add((byte)EventInnerStructureType.ConfigurableEventWithActivateThresholdAndEventSource);
                }
                else //PQEventWithActivateThreshold
                {
                    eventData.Add((byte)EventInnerStructureType.ConfigurableEventWithActivateThreshold);
                }

                PQEvent pqevent = eventBase as PQEvent;
                this.WriteConfigurableEventAdditionalData(pqevent, eventData, eventRequestTypeEnum);
            }
            else
            {
                string additionalData = string.Empty;
                // If a system event is built with actions.
                // convert these actions to string to send them together with the regular data (i.e Message property).
                string actionsAsString = ((SystemEvent)eventBase).ConvertConfigurationsToString(true);
                // Actions text, when present, replaces Message entirely; only one of the two is
                // sent.
                if (!string.IsNullOrEmpty(actionsAsString))
                {
                    additionalData = actionsAsString;
                }
                else
                {
                    additionalData = ((SystemEvent)eventBase).Message;
                }

                eventData.Add((byte)EventInnerStructureType.NonConfigurableEvent);

                this.WriteAdditionalDataString(additionalData, eventData);
            }

            // Length prefix: one byte under 255, otherwise byte 255 followed by the uint length.
            // Example: a 300-byte event writes 0xFF, then 300 as four bytes, then the data.
            uint eventDataLength = (uint)eventData.Count;
            if (eventDataLength < 255)
            {
                Write((byte)eventDataLength);
            }
            else
            {
                Write((byte)255);
                Write(eventDataLength);
            }

            byte[] eventDataBytes = eventData.ToArray();
            Write(eventDataBytes);
        }
        
        /// <summary>
        /// Writes the configurable event additional data.
        /// </summary>
        /// <param name="pqevent">The pq event.</param>
        /// <param name="eventData">The event data.</param>
        /// <param name="eventRequestTypeEnum">The event request type enum.</param>
        private void WriteConfigurableEventAdditionalData(PQEvent pqevent, List<byte> eventData, EventRequestTypeEnum eventRequestTypeEnum)
        {
            // Appends in fixed order: user tag, configuration id, value, deviation, four channel
            // slots, voltage and current phase bytes, activate threshold, optional event source,
            // optional description, three network and three feeder slots, and finally the
            // additional data string.
            eventData.Add(pqevent.UserTag);
            byte[] configurationIDBytes = BitConverter.GetBytes(pqevent.ConfigurationID);
            eventData.AddRange(configurationIDBytes);
            byte[] value = BitConverter.GetBytes(pqevent.Value);
            eventData.AddRange(value);
            byte[] deviation = BitConverter.GetBytes(pqevent.Deviation);
            eventData.AddRange(deviation);
            this.WriteEventChannels(pqevent.Channels, eventData, MAX_NUMBER_OF_CHANNELS);
            eventData.Add(pqevent.VoltagePhases.BytePhases);
            eventData.Add(pqevent.CurrentPhases.BytePhases);
            byte[] activateThreshold = BitConverter.GetBytes(pqevent.ActivateThreshold);
            eventData.AddRange(activateThreshold);
            if (eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
            {
                // Only the ..._WITH_EVENT_SOURCE request type adds the event source byte.
                eventData.Add((byte)pqevent.EventSource.Value);
            }

            if (!string.IsNullOrEmpty(pqevent.Description))
            {
                // The description is zero-terminated rather than length-prefixed, unlike the
                // additional data string written last.
                byte[] description = new System.Text.UTF8Encoding().GetBytes(pqevent.Description + "\0");
                eventData.AddRange(description);
            }

            this.WriteEventNetworksFeeders(pqevent.Networks, eventData, MAX_NUMBER_OF_NETWORKS);
            this.WriteEventNetworksFeeders(pqevent.Feeders, eventData, MAX_NUMBER_OF_FEEDERS);
            this.WriteAdditionalDataString(pqevent.AdditionalData, eventData);
        }

        /// <summary>
        /// Writes the additional data string.
        /// </summary>
        /// <param name="data">The data string.</param>
        /// <param name="eventData">The event data.</param>
        private void WriteAdditionalDataString(string data, List<byte> eventData)
        {
            // Null or empty data becomes a single 0 byte. Otherwise the UTF-8 bytes follow a
            // length that is one byte under 255, or byte 255 and a four-byte int. Example: 10
            // bytes of data give 0x0A and then the 10 bytes, with no terminator added.
            if (data != null && data.Length > 0)
            {
                byte[] additionalDataBytes = new System.Text.UTF8Encoding().GetBytes(data);
                if (additionalDataBytes.Length >= 255)
                {
                    byte tmpb = 255;
                    eventData.Add(tmpb);
                    byte[] tmp = System.BitConverter.GetBytes(additionalDataBytes.Length);
                    eventData.AddRange(tmp);
                }
                else
                {
                    byte length = (byte)additionalDataBytes.Length;
                    eventData.Add(length);
                }

                eventData.AddRange(additionalDataBytes);
            }
            else
            {
                byte tmp = 0;
                eventData.Add(tmp);
            }
        }

        /// <summary>
        /// Writes the event channels.
        /// </summary>
        /// <param name="channels">The event channels to be writen.</param>
        /// <param name="eventData">The event data to append to.</param>
        /// <param name="maxNumber">Number of channels to write.</param>
        private void WriteEventChannels(HashSet<int> channels, List<byte> eventData, int maxNumber)
        {
            // Writes exactly maxNumber four-byte slots: channels in HashSet enumeration order up
            // to the limit, then zeros. Example: channels {1, 3} with a limit of 4 give four ints,
            // the two channels and two zeros, 16 bytes in all.
            int numChannels = 0;
            foreach (int channel in channels)
            {
                if (numChannels >= maxNumber)
                {
                    break;
                }

                byte[] channelBytes = BitConverter.GetBytes((int)channel);
                eventData.AddRange(channelBytes);
                numChannels++;
            }

            if (numChannels < maxNumber)
            {
                byte[] emptyBytes = BitConverter.GetBytes((int)0);

                for (int i = numChannels; i < maxNumber; i++)
                {
                    eventData.AddRange(emptyBytes);
                }
            }
        }

        /// <summary>
        /// Same fixed-slot scheme as WriteEventChannels, used for networks and feeders. Each uint
        /// is converted to int before its four bytes are taken.
        /// </summary>
        private void WriteEventNetworksFeeders(HashSet<uint> networkFeeders, List<byte> eventData, int maxNumber)
        {
            int count = 0;
            foreach (uint networkOrFeeder in networkFeeders)
            {
                int networkOrFeederIndex = (int)networkOrFeeder;
                if (count >= maxNumber)
                {
                    break;
                }

                byte[] networkOrFeederIndexBytes = BitConverter.GetBytes((int)networkOrFeederIndex);
                eventData.AddRange(networkOrFeederIndexBytes);
                count++;
            }

            if (count < maxNumber)
            {
                byte[] emptyBytes = BitConverter.GetBytes((int)0);

                for (int i = count; i < maxNumber; i++)
                {
                    eventData.AddRange(emptyBytes);
                }
            }
        }

        /// <summary>
        /// Writes a getStatistic data record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteGetStatisticsRecord(FENROBEXRecordBase record)
        {
            // Body: start and end ticks, flags, NumOfRanges, the low and high percentages, then a
            // uint count and each parameter with its id and its low and high range.
            GetStatisticsRecord getStatisticsRecord = record as GetStatisticsRecord;
            if (getStatisticsRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(getStatisticsRecord.StartTime.TicksTelroLor);
            Write(getStatisticsRecord.EndTime.TicksTelroLor);
            WriteGetStatisticsFlags(getStatisticsRecord.CalculationType, getStatisticsRecord.StatisticMode, getStatisticsRecord.AutoDetectRange, getStatisticsRecord.AutoRoundRange, getStatisticsRecord.IncludeFlaggedData);
            Write(getStatisticsRecord.NumOfRanges);
            Write(getStatisticsRecord.PercentageLow);
            Write(getStatisticsRecord.PercentageHigh);

            //flush param list:
            Write((uint)getStatisticsRecord.Parameters.Count());
            // loop over all parameters.
            foreach (StatisticsMeasurementParameter statisticsParameter in getStatisticsRecord.Parameters)
            {
                WriteStatisticsParameter(statisticsParameter);
            }
        }

        /// <summary>
        /// Writes the getStatistics flags:
        /// flags & 0x03 = CalculationTypeEnum
        /// flags & 0x0C = StatisticModeEnum
        /// (flags & 0x10) > 0 = AutoDetectRange    (AutoRange)
        /// (flags & 0x20) > 0 = AutoRoundRange  (RoundRange)
        /// (flags & 0x40) > 0 = IncludeFlaggedData
        /// flags & 0x80 = reserved!
        /// </summary>
        /// <param name="calculationType">The calculation type.</param>
        /// <param name="statisticMode">The statistic mode.</param>
        /// <param name="autoDetectRange">Auto detect range.</param>
        /// <param name="autoRoundRange">Auto round range.</param>
        /// <param name="includeFlaggedData">Include flagged data.</param>
        private void WriteGetStatisticsFlags(CalculationTypeEnum calculationType, GetStatisticModeEnum statisticMode, bool autoDetectRange, bool autoRoundRange, bool includeFlaggedData)
        {
            // Calculation type uses bits 0-1 and statistic mode bits 2-3; the three booleans go to
            // 0x10, 0x20 and 0x40. Example: CalculationType 1, StatisticMode 2 and AutoDetectRange
            // give 1 | 0x08 | 0x10 = 0x19.
            CalculationTypeEnum flags = calculationType;

            int tmpStatisticMode = (int)statisticMode;
            tmpStatisticMode <<= 2;

            int autoRng = 0;
            if (autoDetectRange)
            {
                autoRng = 0x01;
            }

            autoRng <<= 4;
            int roundRng = 0;
            if (autoRoundRange)
            {
                roundRng = 0x01;
            }

            roundRng <<= 5;
            int includeFlgdData = 0;
            if (includeFlaggedData)
            {
                includeFlgdData = 0x01;
            }

            includeFlgdData <<= 6;
            byte flagsByte = Convert.ToByte((int)flags | tmpStatisticMode | autoRng | roundRng | includeFlgdData);

            Write(flagsByte);
        }

        /// <summary>
        /// Writes the statistic parameter.
        /// </summary>
        /// <param name="statisticsParameter"></param>
        private void WriteStatisticsParameter(StatisticsMeasurementParameter statisticsParameter)
        {
            this.WriteMeasurementParamID(statisticsParameter.Parameter);
            Write(statisticsParameter.LowRange);
            Write(statisticsParameter.HighRange);
        }

        /// <summary>
        /// Writes a Statistics record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteStatisticsRecord(FENROBEXRecordBase record)
        {
            // Unlike the request, the response carries no percentages after NumOfRanges. Each
            // value then writes its status and id, and a kind byte and data only when the status
            // is OK.
            StatisticsRecord statisticsRecord = record as StatisticsRecord;
            if (statisticsRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            Write(statisticsRecord.StartTime.TicksTelroLor);
            Write(statisticsRecord.EndTime.TicksTelroLor);
            WriteGetStatisticsFlags(statisticsRecord.CalculationType, statisticsRecord.StatisticMode, statisticsRecord.AutoDetectRange, statisticsRecord.AutoRoundRange, statisticsRecord.IncludeFlaggedData);
            Write(statisticsRecord.NumOfRanges);

            //flush param list:
            Write((uint)statisticsRecord.StatisticsValues.Count);
            // loop over all parameters.
            foreach (StatisticsParameterValue statisticParameter in statisticsRecord.StatisticsValues)
            {
                // The kind byte written inside each branch (0 for regular, 1 for wave cycle) shows
                // which layout follows the id.
                if (statisticParameter is RegularStatisticParameterValue)
                {
                    WriteRegularStatisticParameterValue(statisticParameter as RegularStatisticParameterValue);
                }
                else if (statisticParameter is WaveCycleStatisticParameterValue)
                {
                    WriteWaveCycleStatisticParameterValue(statisticParameter as WaveCycleStatisticParameterValue);
                }
            }
        }

        private void WriteWaveCycleStatisticParameterValue(WaveCycleStatisticParameterValue waveCycleStatisticParameterValue)
        {
            WritePQZStatus(waveCycleStatisticParameterValue.Status);
            WriteMeasurementParamID(waveCycleStatisticParameterValue.Parameter);


            if (waveCycleStatisticParameterValue.Status != PQZStatus.OK)
            {
                return;
            }

            // Kind byte 1 marks the wave-cycle layout. It is followed by the info block and, for
            // each data entry, a pair count and uint key-value pairs. The number of entries itself
            // is not written.
            Write((byte)1);
            WriteWaveCycleStatisticMeasurmentInfo(waveCycleStatisticParameterValue.Info);
            foreach (WaveCycStatValueSampleData data in waveCycleStatisticParameterValue.Data)
            {
                WriteByteOrUint((uint)data.SampleData.Count);
                foreach (KeyValuePair<uint, uint> pair in data.SampleData)
                {
                    Write(pair.Key);
                    Write(pair.Value);
                }
            }
        }

        private void WriteWaveCycleStatisticMeasurmentInfo(WaveCycleStatisticMeasurmentInfo waveCycleStatisticMeasurmentInfo)
        {
            Write((byte)waveCycleStatisticMeasurmentInfo.Format);
            // The block size is 4 + 8 + 4 + 4 = 20 bytes, which WriteByteOrUint writes as a single
            // byte; it has to match the five fields written after it.
            uint size = sizeof(float) + sizeof(uint) * 2 + sizeof(int) + sizeof(uint); //cause the SparkPQSettings-->_wavecyclecount is a INT and not uint32_t

            WriteByteOrUint(size);
            Write(waveCycleStatisticMeasurmentInfo.Nominal);
            Write(waveCycleStatisticMeasurmentInfo.MaxPossibleBucketIndex);
            Write(waveCycleStatisticMeasurmentInfo.MinRange);
            Write(waveCycleStatisticMeasurmentInfo.MaxRange);
            Write(waveCycleStatisticMeasurmentInfo.NumOfWaveSamples);
        }
        /// <summary>
        /// Writes the regilar statistic parameter value.
        /// </summary>
        /// <param name="statisticParameterValue"></param>
        private void WriteRegularStatisticParameterValue(RegularStatisticParameterValue statisticParameterValue)
        {
            WritePQZStatus(statisticParameterValue.Status);
            WriteMeasurementParamID(statisticParameterValue.Parameter);


            if (statisticParameterValue.Status != PQZStatus.OK)
            {
                return;
            }

            // Kind byte 0 marks the regular layout: two info blocks, the low and high range, then
            // the sample values with no count in front.
            Write((byte)0);
            WriteRegularStatisticsMeasurementInfo(statisticParameterValue.GlobalStatistics);
            WriteRegularStatisticsMeasurementInfo(statisticParameterValue.RangeStatistics);
            Write(statisticParameterValue.LowRange);
            Write(statisticParameterValue.HighRange);
            foreach (uint sampleToFlush in statisticParameterValue.Values)
            {
                Write(sampleToFlush);
            }
        }

        private void WriteRegularStatisticsMeasurementInfo(StatisticsMeasurementInfo statisticsInfo)
        {
            // The 32 is a declared block size written before nine fields. It has to equal their
            // combined byte sizes, so changing a field type means changing this constant.
            WriteByteOrUint(32);  // size!! of StatisticsMeasurementInfo = 32 bytes
            Write(statisticsInfo.Count);
            Write(statisticsInfo.AvgValue);
            Write(statisticsInfo.MinValue);
            Write(statisticsInfo.MaxValue);
            Write(statisticsInfo.StdDeviation);
            Write(statisticsInfo.PercentageLowValue);
            Write(statisticsInfo.PercentageHighValue);
            Write(statisticsInfo.CountFlagged);
            Write(statisticsInfo.CountPreviousValues);
        }

        /// <summary>
        /// Writes a getInstant data record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteInstantData(FENROBEXRecordBase record)
        {
            InstantDataRecord instantDataRecord = record as InstantDataRecord;
            if (instantDataRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // Each entry writes its status and id, and writes its value with a length only when
            // the status is OK.
            Write((uint)instantDataRecord.MeasurementContainer.Count);
            // loop over all parameters.
            foreach (MeasurementParameterAndValue measurementParameterAndValue in instantDataRecord.MeasurementContainer)
            {
                WriteMeasurementParamStructure(measurementParameterAndValue);
            }
        }

        private void WriteMeasurementParamStructure(MeasurementParameterAndValue measurementParameterAndValue)
        {
            WritePQZStatus(measurementParameterAndValue.Status);
            WriteMeasurementParamID(measurementParameterAndValue.MeasurementParameter);
            if (measurementParameterAndValue.Status == PQZStatus.OK)
            {
                WriteBaseValueLengthAndValue(measurementParameterAndValue.MeasurementValue);
            }
        }

        /// <summary>
        /// Writes a baseData record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteBaseData(FENROBEXRecordBase record)
        {
            BaseDataRecord baseDataRecord = record as BaseDataRecord;

            if (baseDataRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // The status and the four times (request start and end, then database start and end)
            // come first in every case.
            WritePQZStatus(baseDataRecord.Status);
            Write(baseDataRecord.StartTime.TicksTelroLor);
            Write(baseDataRecord.EndTime.TicksTelroLor);
            Write(baseDataRecord.DBStartTime.TicksTelroLor);
            Write(baseDataRecord.DBEndTime.TicksTelroLor);

            // For these two statuses, a uint 0 stands where the timestamp count would be and the
            // body ends. Any other status, including other errors, still writes the timestamp and
            // parameter lists.
            if (baseDataRecord.Status == PQZStatus.UNKNOWN_PARAMETERS ||
                baseDataRecord.Status == PQZStatus.DB_OUT_OF_RANGE)
            { 
                Write((uint)0);

                // in this case there is no data returned
                return;
            }

            //flush param list:
            Write((uint)baseDataRecord.DataTimeStamps.Count);
            // loop over all parameters.
            foreach (PQZDateTime timeStamp in baseDataRecord.DataTimeStamps)
            {
                Write(timeStamp.TicksTelroLor);
            }

            //flush param list:
            Write((uint)baseDataRecord.MeasurementContainer.Count);
            // loop over all parameters.
            foreach (MeasurementParameterAndValues measurementParameterAndValues in baseDataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                WriteMeasurementParameterAndValues(measurementParameterAndValues);
            }
        }

        /// <summary>
        /// Writes a parameter and its list of values
        /// </summary>
        /// <param name="measurementParameterAndValues"></param>
        private void WriteMeasurementParameterAndValues(MeasurementParameterAndValues measurementParameterAndValues)
        {
            // Layout per parameter: status, id, then, for OK with values, a width byte, one status
            // byte per value and the value bytes. A non-OK status or an empty list stops right
            // after the id.
            WritePQZStatus(measurementParameterAndValues.Status);
            WriteMeasurementParamID(measurementParameterAndValues.MeasurementParameter);
            if (measurementParameterAndValues.Status != PQZStatus.OK)
            {
                return;
            }

            if (measurementParameterAndValues.MeasurementValues.Count == 0)
            {
                return;
            }

            // The type and width come from the first value alone, so all values in the list are
            // expected to share its type.
            FENROBEXType parameterValuesType = measurementParameterAndValues.MeasurementValues[0].Type;
            BaseValueStructure example = GetValueAsByteArrayGetStatusAndCheckIfFENROBEXTypeIsVector(measurementParameterAndValues.MeasurementValues[0], true);

            // Width byte: 0 for strings, 255 for vectors or values of 255 bytes or more, otherwise
            // the byte size of one value. Example: REAL8 values give 8, and three of them then
            // take three status bytes and 24 value bytes.
            if (parameterValuesType == FENROBEXType.STRING)
            {
                Write((byte)0);
            }
            else if (example.ValueBytes.Length >= 255 || example.IsVector)
            {
                Write((byte)255);
            }
            else
            {
                Write((byte)example.ValueBytes.Length);
            }


            // Values are converted with isBaseData true, so each must be a BaseDataValue of the
            // matching type. Otherwise Status stays null and the .Value below throws
            // InvalidOperationException.
            List<BaseValueStructure> valuesTypesList = new List<BaseValueStructure>();
            foreach (BaseValue baseDataValueObj in measurementParameterAndValues.MeasurementValues)
            {
                valuesTypesList.Add(GetValueAsByteArrayGetStatusAndCheckIfFENROBEXTypeIsVector(baseDataValueObj, true));
            }

            // All status bytes are written before any value bytes.
            foreach (BaseValueStructure baseValueStructure in valuesTypesList)
            {
                var t = baseValueStructure;
                Write((byte)t.Status.Value);
            }


            foreach (BaseValueStructure baseValueStructure in valuesTypesList)
            {
                // Vectors get a uint byte length before each value. Scalars and strings do not,
                // since the width byte or the zero terminator bounds them.
                if (baseValueStructure.IsVector)
                {
                    Write((uint)baseValueStructure.ValueBytes.Length);

                }
                Write(baseValueStructure.ValueBytes);

            }


        }

        /// <summary>
        /// Writes a basePQZ record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WriteBasePQZRecord(FENROBEXRecordBase record)
        {
            BasePQZRecord basePQZRecord = record as BasePQZRecord;

            if (basePQZRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }


            // Same status and four times as BaseData, then a uint chunk count and each chunk
            // written with zlib compression.
            WritePQZStatus(basePQZRecord.Status);
            long requestStartTicks = basePQZRecord.StartTime.TicksTelroLor;
            Write(requestStartTicks);
            long requestEndTicks = basePQZRecord.EndTime.TicksTelroLor;
            Write(requestEndTicks);
            long dbStart = basePQZRecord.DBStartTime.TicksTelroLor;
            Write(dbStart);
            long dbEnd = basePQZRecord.DBEndTime.TicksTelroLor;
            Write(dbEnd);

            uint chunksCount = (uint)basePQZRecord.Chunks.Count;
            Write(chunksCount);

            foreach (ChunkData chunk in basePQZRecord.Chunks)
            {
                WriteChunkData(chunk, BinaryCompressionType.Zlib);
            }
        }


        /// <summary>
        /// Writes a PQZFile record data.
        /// </summary>
        /// <param name="record">The record.</param>
        private void WritePQZFileRecord(FENROBEXRecordBase record)
        {
            PQZFileRecord pqzFileRecord = record as PQZFileRecord;
            if (!(record is PQZFileRecord))
            {
                throw new InvalidDataException("Invalid record type");
            }


            // Chunks are written with no count in front, unlike BasePQZ.
            foreach (ChunkData chunk in pqzFileRecord.Chunks)
            {
                WriteChunkData(chunk, BinaryCompressionType.Zlib);
            }
        }

        private void WriteOperationRequest(FENROBEXRecordBase record)
        {
            OperationRequestRecord operationRequestRecord = record as OperationRequestRecord;
            if (operationRequestRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // The operation type goes out as one byte, or as 255 plus a uint. Then come a uint
            // count and each configuration with its status, id and value.
            this.WriteByteOrUint((uint)operationRequestRecord.OperationType);
            Write((uint)operationRequestRecord.OperationConfiguration.Count);
            foreach (ConfigurationParameterAndValue confParam in operationRequestRecord.OperationConfiguration)
            {
                WriteConfigurationParamStructure(confParam);
            }
        }

        private void WriteOperationResponse(FENROBEXRecordBase record)
        {
            OperationResponseRecord operationResponseRecord = record as OperationResponseRecord;
            if (operationResponseRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // Response order: status, operation type, then the result container.
            this.WritePQZStatus(operationResponseRecord.Status);
            this.WriteByteOrUint((uint)operationResponseRecord.OperationType);
            this.WriteConfigurationParameterAndValueContainer(operationResponseRecord.OperationConfigurationResult);
        }

        private void WriteObjectsRequest(FENROBEXRecordBase record)
        {
            ObjectsRequestRecord objectsRequestRecord = record as ObjectsRequestRecord;
            if (objectsRequestRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }

            // Objects type and filter type take one byte each. A filter container follows only for
            // ConfigurationOnly and ConfigurationAndValue.
            Write((byte)objectsRequestRecord.ObjectsType);
            Write((byte)objectsRequestRecord.FilterType);

            if (objectsRequestRecord.FilterType == ObjectFilterType.ConfigurationOnly || objectsRequestRecord.FilterType == ObjectFilterType.ConfigurationAndValue)
            {
                this.WriteConfigurationParameterAndValueContainer(objectsRequestRecord.ObjectsFilterConfiguration);
            }

            // The requested configurations are bare ids with no status, value or timestamp.
            Write((uint)objectsRequestRecord.RequestedConfigurationsForFilteredObjects.Count);
            // loop over all parameters.
            foreach (ConfigurationParameterBase confParam in objectsRequestRecord.RequestedConfigurationsForFilteredObjects)
            {
                WriteConfigurationParamID(confParam);
            }
        }

        private void WriteObjectsResponse(FENROBEXRecordBase record)
        {
            ObjectsResponseRecord objectsResponseRecord = record as ObjectsResponseRecord;
            if (objectsResponseRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }


            // Status first, then the two type bytes, a uint object count, and for each object its
            // id string and configuration container.
            this.WritePQZStatus(objectsResponseRecord.Status);

            Write((byte)objectsResponseRecord.ObjectsType);
            Write((byte)objectsResponseRecord.FilterType);

            Write((uint)objectsResponseRecord.ObjectsAndConfigurations.Count());
            foreach (Guid guid in objectsResponseRecord.ObjectsAndConfigurations.Keys)
            {
                // Guid.ToString() without a format gives the hyphenated form here, unlike the N
                // format used for record object ids; a zero byte ends it.
                WriteString(guid.ToString(), true);
                ConfigurationParameterAndValueContainer container = objectsResponseRecord.ObjectsAndConfigurations[guid];
                WriteConfigurationParameterAndValueContainer(container);
            }
        }

        private void WriteErrorRecord(FENROBEXRecordBase record)
        {
            ErrorRecord errorRecord = record as ErrorRecord;
            if (errorRecord == null)
            {
                throw new InvalidDataException("Invalid record type");
            }


            // An error record's body is only its status.
            WritePQZStatus(errorRecord.Status);
        }

        private void WriteChunkData(ChunkData chunkData, BinaryCompressionType compressionType)
        {
            // Flag byte: the compression type in the low bits, plus 0x08 when the file has a
            // summary.
            byte flags = (byte)compressionType;
            if (chunkData.IsSummaryExistsInFile)
            {
                flags |= 0x08;
            }

            Write(flags);
            // Everything after the flag byte, including all channel data, is gathered in this list
            // so it can be compressed and length-prefixed as one block.
            List<byte> header = new List<byte>();
            byte[] requestStartTicks = BitConverter.GetBytes(chunkData.StartTime.TicksTelroLor);
            header.AddRange(requestStartTicks);
            byte[] requestEndTicks = BitConverter.GetBytes(chunkData.EndTime.TicksTelroLor);
            header.AddRange(requestEndTicks);

            uint cycles = chunkData.NumOfCycles;
            byte[] cyclesToWriteBytes = BitConverter.GetBytes((uint)cycles);
            // Cycle count: two bytes below 65535, otherwise 0xFFFF followed by the four-byte
            // count. Example: 100 cycles give two bytes; 70000 give FF FF and then four bytes.
            if (cycles >= 65535)
            {
                byte[] ff_byte = BitConverter.GetBytes((ushort)0xFFFF);
                header.AddRange(ff_byte);
                header.AddRange(cyclesToWriteBytes);
            }
            else
            {
                cyclesToWriteBytes = BitConverter.GetBytes((ushort)cycles);
                header.AddRange(cyclesToWriteBytes);
            }


            // Second flags byte: sync quality in the low bits, 0x10 when generated by the server,
            // and 0x80 when an extra data section follows.
            byte flags_1 = (byte)chunkData.SyncQuality;
            if(chunkData.IsGeneratedByServer == true)
            {
                flags_1 |= 0x10;
            }

            bool hasExtraDataField = false;
            if (chunkData.ConfigurationID != null || chunkData.PresetCodes != null || chunkData.A2DNormalizationFactor != null)
            {
                flags_1 |= 0x80;
                hasExtraDataField = true;
            }
            header.Add(flags_1);

            if (hasExtraDataField)
            {
                // The extra data byte lists which optional fields follow, in fixed order: 0x01
                // configuration id (four bytes), 0x02 preset codes, 0x04 normalization factor.
                // Example: preset codes alone give 0x02.
                byte extraAdataConst = Convert.ToByte(0);
                List<byte> extraDataBytes = new List<byte>();
                if (chunkData.ConfigurationID != null)
                {
                    //first bit
                    extraAdataConst |= 0x01;
                    byte[] confGuidASString = BitConverter.GetBytes((uint)chunkData.ConfigurationID.Value);
                    extraDataBytes.AddRange(confGuidASString);
                }

                if (chunkData.PresetCodes != null)
                {
                    //second bit
                    extraAdataConst |= 0x02;
                    List<byte> presetsBytes = new List<byte>();
                    presetsBytes.Add(chunkData.PresetCodes.ChannelsCode);
                    presetsBytes.Add(chunkData.PresetCodes.VoltageNominalCode);
                    presetsBytes.Add(chunkData.PresetCodes.CurrentNominalCode);
                    // The frequency nominal byte carries 0x10 for show-preset-window and 0x20 when
                    // a two-byte frequency channel follows, which happens only when
                    // FrequencyChannel differs from 209.
                    byte frqNomByte = chunkData.PresetCodes.FrequencyNominal;

                    if (chunkData.PresetCodes.ShowPresetWindow)
                    {
                        frqNomByte |= 0x10;
                    }

                    if (chunkData.PresetCodes.FrequencyChannel != 209)
                    {
                        frqNomByte |= 0x20;
                        presetsBytes.Add(frqNomByte);
                        ushort frqChan = (ushort)chunkData.PresetCodes.FrequencyChannel;
                        presetsBytes.AddRange(BitConverter.GetBytes(frqChan));
                    }
                    else
                    {
                        presetsBytes.Add(frqNomByte);
                    }

                    extraDataBytes.AddRange(presetsBytes);
                }

                if (chunkData.A2DNormalizationFactor != null)
                {
                    //third bit
                    extraAdataConst |= 0x04;
                    byte[] normFactWhich = BitConverter.GetBytes(chunkData.A2DNormalizationFactor.Value);
                    extraDataBytes.AddRange(normFactWhich);
                }


                header.Add(extraAdataConst);
                header.AddRange(extraDataBytes.ToArray());
            }




            // Channel count: one byte below 255, otherwise byte 255 and the four-byte int.
            int numOfChannels = chunkData.ChannelBaseDataContainer.NumOfChannels;
            byte[] numOfChannelsBytes = BitConverter.GetBytes(numOfChannels);

            if (numOfChannels >= 255)
            {
                header.Add((byte)255);
                header.AddRange(numOfChannelsBytes);
            }
            else
            {
                byte tmpnum = (byte)chunkData.ChannelBaseDataContainer.NumOfChannels;
                header.Add(tmpnum);
            }

            ChannelDataBase chan = null;
            // Every index the container lists must resolve to a channel; one it cannot return
            // throws and stops the chunk.
            foreach (Tuple<uint, Guid> index in chunkData.ChannelBaseDataContainer.GetChannelIndexes())
            {
                if (chunkData.ChannelBaseDataContainer.TryGetChannel(index.Item1, out chan, index.Item2) == true)
                {
                    byte[] chanBytes = ConvertChannelDataBaseToBytes(index.Item1, chan);
                    header.AddRange(chanBytes);
                }
                else
                {
                    throw new Exception("Invalid Channel Index");
                }
            }

            // The block length is one byte under 255, or byte 255 plus a uint; for zlib it is the
            // compressed length. Any other compression type writes nothing after the flag byte.
            switch (compressionType)
            {
                case BinaryCompressionType.NoCompression:
                    uint sizeWithoutZip = (uint)header.Count;
                    if (sizeWithoutZip >= 255)
                    {
                        Write((byte)255);
                        byte[] bheader = BitConverter.GetBytes(sizeWithoutZip);
                        Write(bheader);
                    }
                    else
                    {
                        byte bheader = (byte)sizeWithoutZip;
                        Write(bheader);
                    }

                    Write(header.ToArray());
                    break;
                case BinaryCompressionType.Zlib:

                    //header zip:
                    byte[] headerZip = ZLibWrapper.Compress(header.ToArray());
                    uint size = (uint)headerZip.Length;

                    if (size >= 255)
                    {
                        Write((byte)255);
                        byte[] bheader = BitConverter.GetBytes(size);
                        Write(bheader);
                    }
                    else
                    {
                        byte bheader = (byte)size;
                        Write(bheader);
                    }

                    //data
                    Write(headerZip);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The channel index uses the same one-byte-or-255-escape form, followed by the channel's
        /// own header bytes and its data.
        /// </summary>
        private byte[] ConvertChannelDataBaseToBytes(uint channelIndex, ChannelDataBase channel)
        {
            List<byte> toRet = new List<byte>();

            if (channelIndex < 255)
            {
                toRet.Add((byte)channelIndex);
            }
            else
            {
                toRet.Add((byte)255);
                byte[] index = BitConverter.GetBytes(channelIndex);
                toRet.AddRange(index);
            }



            toRet.AddRange(WriteChannelHeaderAndData(channel));

            return toRet.ToArray();
        }

        private List<byte> WriteChannelHeaderAndData(ChannelDataBase channel)
        {
            List<byte> toRet = new List<byte>();

            // A null header adds nothing. The data length follows as one byte or 255 plus a uint,
            // and the data bytes are added only when the length is nonzero.
            byte[] headerData = channel.GetChannelHeaderRawData();
            if (headerData != null)
            {
                toRet.AddRange(headerData);
            }

            uint size = (uint)channel.Data.Length;
            if (size >= 255)
            {
                toRet.Add((byte)255);
                toRet.AddRange(BitConverter.GetBytes(size));
            }
            else
            {
                toRet.Add((byte)size);
            }

            if (size > 0)
            {
                toRet.AddRange(channel.Data);
            }

            return toRet;

        }

        /// <summary>
        /// Writes the configuration parameter and value container.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        private void WriteConfigurationParameterAndValueContainer(ConfigurationParameterAndValueContainer configurations)
        {
            // Body of every parameter-and-value container: a uint count, then each entry's full
            // structure.
            this.Write((uint)configurations.Count);
            foreach (ConfigurationParameterAndValue configurationParameterAndValue in configurations)
            {
                WriteConfigurationParamStructure(configurationParameterAndValue);
            }
        }

        private void WriteConfigurationParamStructure(ConfigurationParameterAndValue configurationParameterAndValue)
        {
            // Writes status, id, optional timestamp, then the value with its length only for OK or
            // OK_REPEAT_LAST. Passing the timestamp to the id writer sets bit 0x80, which
            // announces the timestamp written right after the id.
            this.WritePQZStatus(configurationParameterAndValue.Status);
            this.WriteConfigurationParamID(configurationParameterAndValue.ConfigurationParameter, configurationParameterAndValue.Timestamp);
            if (configurationParameterAndValue.Timestamp != null)
            {
                Write(configurationParameterAndValue.Timestamp.Value);
            }

            if (configurationParameterAndValue.Status == PQZStatus.OK || configurationParameterAndValue.Status == PQZStatus.OK_REPEAT_LAST)
            {
                WriteBaseValueLengthAndValue(configurationParameterAndValue.ConfigurationValue);
            }
        }

        /// <summary>
        /// (flags & 0x1F) == 0x01 --> The configuration id is a uint code (configuration parameter code)
        /// (flags & 0x1F) == 0x02 --> The configuration id is a string - Standard configuration parameter.
        /// (flags & 0x1F) == 0x03 --> The configuration id is a string() - Custom configuration parameter - with details.
        /// (flags & 0x80) > 0 indicates if timeStamp is iset
        /// if true - write it.
        /// </summary>
        /// <param name="configurationParameter">configurationParameter</param>
        private void WriteConfigurationParamID(ConfigurationParameterBase configurationParameter, long? timeStamp = default(Int64?))
        {
            // The id kind occupies the low bits and 0x80 marks a timestamp. Example: a mapped code
            // with a timestamp gives 0x81 and the uint code; a custom parameter without one gives
            // 0x03, then name, type and a details block.
            byte isTimeStampSetFlag = 0;
            if (timeStamp != null)
            {
                isTimeStampSetFlag = 0x80;
            }

            uint configurationParameterCode = 0;
            if (ProtocolMapping != null && 
                ProtocolMapping.TryGetConfigurationCode(configurationParameter.ToString(), out configurationParameterCode))
            {
                Write((byte)(0x01 | isTimeStampSetFlag));
                Write(configurationParameterCode);
            }
            else
            {
                if (configurationParameter is StandardConfiguration)
                {
                    Write((byte)(0x02 | isTimeStampSetFlag));
                    WriteString(configurationParameter.ToString(), true);
                }
                else if (configurationParameter is CustomConfiguration)
                {
                    Write((byte)(0x03 | isTimeStampSetFlag));
                    WriteString(configurationParameter.ToString(), true);
                    WriteString(configurationParameter.ParameterType.ToString(), true);
                    WriteConfigurationParameterDetails(configurationParameter.Details);
                }
            }
        }

        /// <summary>
        /// Writes the configuration parameter details.
        ///struct StatisticsID
        ///[
        ///  In ConfigurationCode: UInt;
        ///]
        ///else
        ///{ 
        ///  In ConfigurationCode: String[-1];
        ///}
        /// Values: Container<Value<TypeEnum>[-1]>;
        ///ExtendedValues: UInt8;
        ///Range: String[-1];
        ///Units: String[-1];
        ///Description: String[-1];
        ///IsSystemParameter: UInt8;
        ///IsRaadOnly: UInt8;
        ///Group: String[-1];
        ///MinValue: Value<TypeEnum>[-1];
        ///MaxValue: Value<TypeEnum>[-1];
        /// </summary>
        /// <param name="details">The details.</param>
        void WriteConfigurationParameterDetails(ConfigurationParameterDetails details)
        {
            // A bool byte first says whether details follow; absent details are just that one
            // false byte.
            if (details == null)
            {
                Write(false);
                return;
            }

            Write(true);

            // Values are written as a uint count and, per value, its type byte and length-prefixed
            // bytes. Null and empty lists both give a count of 0.
            if (details.Values == null || details.Values.Count == 0)
            {
                Write((uint)0);
            }
            else
            {
                Write((uint)details.Values.Count);
                foreach (BaseValue value in details.Values)
                {
                    Write((byte)value.Type);
                    WriteBaseValueLengthAndValue(value);
                }
            }

            Write(details.IsValuesExtendable);

            if (details.Range != null)
            {
                WriteString(details.Range.ToString(), true);
            }
            else
            {
                // Missing strings are written as an empty string, which is just its zero
                // terminator, so every later field keeps its place.
                WriteString("", true);
            }

            if (details.Units != null)
            {
                WriteString(details.Units.Name, true);
            }
            else
            {
                WriteString("", true);
            }

            if (details.Description != null)
            {
                WriteString(details.Description, true);
            }
            else
            {
                WriteString("", true);
            }

            // Two bool bytes in this order: device parameter, then admin edit.
            Write(details.IsDeviceParameter);

            Write(details.IsAdminCanEdit);
            if (details.Group != null)
            {
                WriteString(details.Group, true);
            }
            else
            {
                WriteString("", true);
            }

            if (details.MinValue != null)
            {
                Write((byte)(details.MinValue.Type));
                WriteBaseValueLengthAndValue(details.MinValue);
            }
            else
            {
                // A missing bound keeps its place as type byte 0 and a NoValue, which
                // WriteBaseValueLengthAndValue turns into a single 0 length byte.
                Write((byte)0);
                WriteBaseValueLengthAndValue(new NoValue((FENROBEXType)0));//default PQZStatus - ok
            }

            if (details.MaxValue != null)
            {
                Write((byte)(details.MaxValue.Type));
                WriteBaseValueLengthAndValue(details.MaxValue);
            }
            else
            {
                Write((byte)0);
                WriteBaseValueLengthAndValue(new NoValue((FENROBEXType)0));//default PQZStatus - ok
            }
        }

        /// <summary>
        /// Writes the base value length and the value itself.
        /// </summary>
        /// <param name="configurationBaseValue">The configuration base value.</param>
        private void WriteBaseValueLengthAndValue(BaseValue configurationBaseValue)
        {
            // Uses isBaseData false, so the value must be an FENROBEXValue of its type; other
            // values yield no bytes. Example: an INT4 value writes 0x04 and four bytes, while a
            // null or NoValue writes only 0x00.
            BaseValueStructure baseValueStracture = GetValueAsByteArrayGetStatusAndCheckIfFENROBEXTypeIsVector(configurationBaseValue, false);
            if (baseValueStracture.ValueBytes == null || baseValueStracture.ValueBytes.Length == 0)
            {
                Write((byte)0);
            }
            else
            {
                this.WriteByteOrUint((uint)baseValueStracture.ValueBytes.Length);
                Write(baseValueStracture.ValueBytes);
            }
        }

        /// <summary>
        /// Gets the value as byte array get status and check if the FENROBEXType is Vector
        /// </summary>
        /// <param name="baseValue">The base data value.</param>
        /// <param name="isBaseData">if true includes the data value status.</param>
        /// <returns>TypeValueStructure</returns>
        private BaseValueStructure GetValueAsByteArrayGetStatusAndCheckIfFENROBEXTypeIsVector(BaseValue baseValue, bool isBaseData)
        {
            // Starts from the default structure (null bytes, not a vector, no status), which is
            // also what null, NoValue and unlisted types return.
            BaseValueStructure toRet = new BaseValueStructure();

            //for the case that the value is null
            if (baseValue == null || baseValue is NoValue)
            {
                return toRet;
            }

            //for the case that the value is valid
            switch (baseValue.Type)
            {
                case FENROBEXType.UINT1:
                case FENROBEXType.INT1:
                    {
                        // UINT1 and INT1 both expect a byte value and write it as one byte.
                        toRet = GetBaseValueStructure<byte>(baseValue, delegate (byte a) { return new byte[] { a }; }, isBaseData);
                    }

                    break;
                case FENROBEXType.INT2:
                    {
                        toRet = GetBaseValueStructure<short>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.UINT2:
                    {
                        toRet = GetBaseValueStructure<ushort>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.INT4:
                    {
                        toRet = GetBaseValueStructure<int>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.UINT4:
                    {
                        toRet = GetBaseValueStructure<uint>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.INT8:
                    {
                        toRet = GetBaseValueStructure<long>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.UINT8:
                    {
                        toRet = GetBaseValueStructure<ulong>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.REAL4:
                    {
                        toRet = GetBaseValueStructure<float>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.REAL8:
                    {
                        toRet = GetBaseValueStructure<double>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.STRING:
                    {
                        // Strings go through the overload whose converter takes a bool, and that
                        // overload passes true, so a zero terminator is always appended.
                        toRet = GetBaseValueStructure<string>(baseValue, GetBytesFromString, isBaseData);
                    }

                    break;
                case FENROBEXType.BOOL:
                // BOOL and Bool both convert through BitConverter to a single byte.
                case FENROBEXType.Bool:
                    {

                        toRet = GetBaseValueStructure<bool>(baseValue, BitConverter.GetBytes, isBaseData);
                    }

                    break;
                case FENROBEXType.PQZTIME:
                    {
                        // Time values are converted here and not through GetBaseValueStructure.
                        // They go through TicksTelroLor, which gives eight bytes.
                        if (isBaseData)
                        {
                            BaseDataValue<PQZDateTime> specificBaseDataValue = baseValue as BaseDataValue<PQZDateTime>;
                            if (specificBaseDataValue != null)
                            {
                                toRet.ValueBytes = BitConverter.GetBytes(specificBaseDataValue.Value.TicksTelroLor);
                                toRet.Status = specificBaseDataValue.Status;
                            }
                        }
                        else
                        {
                            FENROBEXValue<PQZDateTime> specificBaseValue = baseValue as FENROBEXValue<PQZDateTime>;
                            if (specificBaseValue != null)
                            {
                                toRet.ValueBytes = BitConverter.GetBytes(specificBaseValue.Value.TicksTelroLor);
                            }
                        }
                    }

                    break;
                case FENROBEXType.VSTRING:
                    {
                        // Vector types join their elements into one byte array and set IsVector,
                        // which makes callers add a uint length. Each string in a VSTRING keeps
                        // its own zero terminator.
                        toRet = GetBaseValueStructure<ListValuesContainer<string>>(baseValue, delegate (ListValuesContainer<string> values)
                        {
                            List<byte> toRet1 = new List<byte>();
                            foreach (object v in values)
                            {
                                byte[] value = GetBytesFromString((string)v, true);
                                toRet1.AddRange(value);
                            }

                            return toRet1.ToArray();
                        }
                            , isBaseData);

                        // IsVector is set even when the value did not match the expected class, in
                        // which case ValueBytes stays null.
                        toRet.IsVector = true;
                    }

                    break;
                case FENROBEXType.VREAL4:
                    {
                        toRet = GetBaseValueStructure<ListValuesContainer<float>>(baseValue, delegate (ListValuesContainer<float> values)
                        {
                            List<byte> toRet1 = new List<byte>();
                            foreach (object v in values)
                            {
                                byte[] value = BitConverter.GetBytes((float)v);
                                toRet1.AddRange(value);
                            }

                            return toRet1.ToArray<byte>();
                        }
                            , isBaseData);
                        toRet.IsVector = true;
                    }

                    break;
                case FENROBEXType.VINT1:
                    {
                        // VINT1 elements are copied directly as bytes, one per element.
                        toRet = GetBaseValueStructure<ListValuesContainer<byte>>(baseValue, delegate (ListValuesContainer<byte> values)
                        {
                            return values.ToArray();
                        }

                            , isBaseData);
                        toRet.IsVector = true;
                    }

                    break;
                case FENROBEXType.VREAL8:
                    {
                        toRet = GetBaseValueStructure<ListValuesContainer<double>>(baseValue, delegate (ListValuesContainer<double> values)
                        {
                            List<byte> toRet1 = new List<byte>();
                            foreach (object v in values)
                            {
                                byte[] value = BitConverter.GetBytes((double)v);
                                toRet1.AddRange(value);
                            }

                            return toRet1.ToArray();
                        }

                            , isBaseData);
                        toRet.IsVector = true;
                    }

                    break;
                case FENROBEXType.VUINT4:
                    {
                        toRet = GetBaseValueStructure<ListValuesContainer<uint>>(baseValue, delegate (ListValuesContainer<uint> values)
                        {
                            List<byte> toRet1 = new List<byte>();
                            foreach (object v in values)
                            {
                                byte[] value = BitConverter.GetBytes((uint)v);
                                toRet1.AddRange(value);
                            }

                            return toRet1.ToArray();
                        }
                            , isBaseData);
                        toRet.IsVector = true;
                    }

                    break;
                case FENROBEXType.VINT8:
                    {
                        toRet = GetBaseValueStructure<ListValuesContainer<long>>(baseValue, delegate (ListValuesContainer<long> values)
                        {
                            List<byte> toRet1 = new List<byte>();
                            foreach (object v in values)
                            {
                                byte[] value = BitConverter.GetBytes((long)v);
                                toRet1.AddRange(value);
                            }

                            return toRet1.ToArray();
                        }
                            , isBaseData);
                        toRet.IsVector = true;
                    }

                    break;
                default:
                    break;
            }

            return toRet;
        }

        private static BaseValueStructure GetBaseValueStructure<T>(BaseValue baseValue, Func<T, byte[]> converter, bool isBaseData)
        {
            BaseValueStructure toRet = new BaseValueStructure();
            // With isBaseData the value must be a BaseDataValue, and its status is copied too.
            // Otherwise an FENROBEXValue is expected. If the type does not match, the result holds
            // null bytes, which are written as a zero length.
            if (isBaseData)
            {
                BaseDataValue<T> specificBaseDataValue = baseValue as BaseDataValue<T>;
                if (specificBaseDataValue != null)
                {
                    toRet.ValueBytes = converter(specificBaseDataValue.Value);
                    toRet.Status = specificBaseDataValue.Status;
                }
            }
            else
            {
                FENROBEXValue<T> specificBaseValue = baseValue as FENROBEXValue<T>;
                if (specificBaseValue != null)
                {
                    toRet.ValueBytes = converter(specificBaseValue.Value);
                }
            }

            return toRet;
        }

        /// <summary>
        /// Same as the overload above, but for converters that take a flag. It always passes true,
        /// which for GetBytesFromString means a zero terminator.
        /// </summary>
        private static BaseValueStructure GetBaseValueStructure<T>(BaseValue baseValue, Func<T, bool, byte[]> converter, bool isBaseData)
        {
            BaseValueStructure toRet = new BaseValueStructure();
            if (isBaseData)
            {
                BaseDataValue<T> specificBaseDataValue = baseValue as BaseDataValue<T>;
                if (specificBaseDataValue != null)
                {
                    toRet.ValueBytes = converter(specificBaseDataValue.Value, true);
                    toRet.Status = specificBaseDataValue.Status;
                }
            }
            else
            {
                FENROBEXValue<T> specificBaseValue = baseValue as FENROBEXValue<T>;
                if (specificBaseValue != null)
                {
                    toRet.ValueBytes = converter(specificBaseValue.Value, true);
                }
            }

            return toRet;
        }

        //helper methd:
        /// <summary>
        /// Converts the string to byte array. 
        /// used when writing a string
        /// </summary>
        /// <param name="value">The value as string.</param>
        /// <param name="isNullTerminatedString">if true: the string will be added with null terminator</param>
        /// <returns></returns>
        private static byte[] GetBytesFromString(string value, bool isNullTerminatedString)
        {
            // Trailing zero characters are removed before at most one is appended, so a value
            // never ends with two terminators. Example: ab plus two zero characters, with the flag
            // set, becomes the three bytes 0x61 0x62 0x00. A null value throws here.
            value = value.TrimEnd('\0');
            if (isNullTerminatedString == true)
            {
                value += "\0";
            }

            List<byte> toRet = new List<byte>();

            toRet.AddRange(Encoding.UTF8.GetBytes(value));

            return toRet.ToArray();
        }

        /// <summary>
        /// Writes a string
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="isNullTerminatedString">if true: the string will be added with null terminator</param>
        private void WriteString(string value, bool isNullTerminatedString)
        {
            // Writes raw bytes with no length prefix; the terminator, when requested, is the only
            // boundary.
            byte[] parameterIDBytes = GetBytesFromString(value, isNullTerminatedString);
            Write(parameterIDBytes);
        }

        /// <summary>
        /// Writes the pqz status.
        /// if <255 status is serialized as byte
        /// >=255 as byte(255) + status value as uint.
        /// </summary>
        /// <param name="status">The status.</param>
        void WritePQZStatus(PQZStatus status)
        {
            // Example: status 3 is the single byte 0x03, while status 300 is 0xFF followed by the
            // uint 300, five bytes in all.
            uint statusValue = (uint)status;
            if (statusValue < 255)
            {
                this.Write((byte)statusValue);
            }
            else
            {
                this.Write((byte)255);
                this.Write(statusValue);
            }
        }

        /// <summary>
        /// Writes the byte or uint according to the value that is going to be writned
        /// if <255 status is serialized as byte
        /// >=255 as byte(255) + status value as uint.
        /// </summary>
        /// <param name="value">The byte/uint to be writen.</param>
        void WriteByteOrUint(uint value)
        {
            // 255 works as an escape marker, so a value of exactly 255 also takes five bytes: 0xFF
            // and then the uint 255. A value of 254 fits in one byte.
            if (value < 255)
            {
                this.Write((byte)value);
            }
            else
            {
                this.Write((byte)255);
                this.Write(value);
            }
        }
        #endregion

        #region nested types

        /// <summary>
        /// Result of a value conversion: null ValueBytes means nothing to write, IsVector asks for
        /// a uint length before the bytes, and Status is filled only for base-data values.
        /// </summary>
        private struct BaseValueStructure
        {
            public byte[] ValueBytes;
            public bool IsVector;
            public DataValueStatus? Status;
        }

        /// <summary>
        /// The control byte written ahead of an event's indexes; its value shows which of the
        /// system and device indexes follow.
        /// </summary>
        private enum EvenIndexControl : byte
        {
            NoneOfDeviceNorSystem = 0,
            DeviceIndex = 1,
            SystemIndex = 2,
            SystemAndDeviceIndex = 3,
        }

        /// <summary>
        /// Inner structure byte written before an event's additional data. WriteEventRecord picks 0
        /// for events that are not PQEvents and 2 to 5 for PQEvents, depending on description and
        /// event source.
        /// </summary>
        private enum EventInnerStructureType : byte
        {
            NonConfigurableEvent = 0,
            ConfigurableEvent = 1,
            ConfigurableEventWithActivateThreshold = 2,
            ConfigurableEventWithActivateThresholdAndDescription = 3,
            ConfigurableEventWithActivateThresholdAndEventSource = 4,
            ConfigurableEventWithActivateThresholdAndDescriptionAndEventSource = 5,
        }
        #endregion
    }
}
