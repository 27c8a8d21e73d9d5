/*
 * Parses PQZ XML into request and record objects with a forward-only XmlReader. ReadRequestXML
 * reads a Req envelope: an optional ID, sender info, session ID and priority, then each Record
 * child. ReadRecordsContainerXML reads the Record children of a Records element the same way.
 * ReadRecord reads a record's Type, optional ObjectID and optional Username, then passes the
 * reader to the reader for that record type. The record readers in this file each consume a Data
 * element, and every step calls MoveToContent so the next step starts on a content node; child
 * elements must therefore appear in the fixed order the code reads them, and most bad or missing
 * values raise InvalidXmlFormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Configurations.Utilities;

namespace FENROBEX.PQZxml
{
    public static partial class PQZxmlReader
    {

        #region ReadXML functions
        /// <summary>
        /// Read the configuration details from the XML...
        /// </summary>
        /// <param name="paramReader">XMLReader of the specific configratuion containers</param>
        /// <param name="readDetailsFromStandardParameters">a flag which states if we need to read the detalied configuration or only the correlation ID</param>
        /// <returns>Configuration Parameter Base</returns>
        private static ConfigurationParameterBase ReadConfigurationParameterWithDetails(XmlReader paramReader, bool readDetailsFromStandardParameters)
        {
            //create the configuration...
            ConfigurationParameterBase configuration = ReadConfigurationNameAndType(paramReader);
            // MoveToContent skips whitespace and comments so the reader rests on the next content
            // node. When readDetailsFromStandardParameters is false and the object built from the
            // name and type is a StandardConfiguration, the method returns right after this,
            // without reading any detail elements. Otherwise ReadParamDetails fills the object,
            // and the ref argument lets it assign a different instance.
            paramReader.MoveToContent();
                        
            //for generalConfiguration config parameters we dont read their details from XML
            if (readDetailsFromStandardParameters == false && configuration is StandardConfiguration) return configuration;

            //read the config parameters
            ReadParamDetails(paramReader, ref configuration);

            return configuration;
        }

        /// <summary>
        /// Read RecordContainer from xml
        /// </summary>
        /// <param name="reader">XMLReader</param>
        /// <returns>recordsContainer</returns>
        private static FENROBEXRecordsContainer ReadRecordsContainerXML(XmlReader reader, ProtocolMapping protocolMapping = null)
        {
            // A null reader is rejected before any element is consumed.
            if (reader == null)  throw new ArgumentNullException("the reader is null");           

            // The container starts empty and collects the records in document order.
            FENROBEXRecordsContainer recordsConatainer = new FENROBEXRecordsContainer();

            // The reader must be on the Records start tag, or ReadStartElement throws
            // XmlException. The element needs separate start and end tags, because the method ends
            // with ReadEndElement even when no Record child was read.
            reader.ReadStartElement(PQZXMLAttributes.Records.ToString());
            reader.MoveToContent();

            // IsStartElement first moves to content and then compares the element name, so the
            // loop stops at the Records end tag or at any element not named Record. For example,
            // three Record siblings give three AddRecord calls in document order.
            while (reader.IsStartElement(PQZXMLAttributes.Record.ToString()))
            {
                // The Record wrapper is opened here and closed after ReadRecord returns.
                // ReadRecord must therefore leave the reader on the Record end tag, or
                // ReadEndElement throws.
                reader.ReadStartElement(PQZXMLAttributes.Record.ToString());
                reader.MoveToContent();
                // Only the mapping is forwarded, so skipToNextParamInCaseOfError keeps its default
                // of false for records read through a container.
                var record = ReadRecord(reader, protocolMapping);
                recordsConatainer.AddRecord(record);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Closes the Records element. MoveToContent leaves the caller on the next content
            // node.
            reader.ReadEndElement();
            reader.MoveToContent();

            return recordsConatainer;
        }

        /// <summary>
        /// Read FENROBEXRecordBase from xml
        /// </summary>
        /// <param name="protocolMapping">protocolMapping</param> 
        /// <returns>FENROBEXRecordBase</returns>
        private static FENROBEXRecordBase ReadRecord(XmlReader reader, ProtocolMapping protocolMapping = null, bool skipToNextParamInCaseOfError = false)
        {
            // Fails before anything is read when the reader is null.
            if (reader == null) throw new ArgumentNullException("the reader is null");
            Guid? objectID = null;
            string userName = string.Empty;

            //Read the Enum number of the record
            XMLRecordType recordXmlType;
            // This initial value is never used: the conversion below either assigns recordType or
            // throws before the switch runs.
            RecordType recordType = (RecordType)(-1);
            // Type must be the first child of Record. ReadElementString throws XmlException when
            // the current element has another name or contains child elements.
            string xmlRecordTypeString = reader.ReadElementString(PQZXMLAttributes.Type.ToString());
            reader.MoveToContent();
            // An empty Type element, such as <Type/>, yields an empty string and is rejected here.
            if (string.IsNullOrEmpty(xmlRecordTypeString)) throw new InvalidXmlFormatException("record type value is missing");

            //try to convert it...            
            if (!Enum.TryParse<XMLRecordType>(xmlRecordTypeString, false, out recordXmlType))
                throw new InvalidXmlFormatException(" the '" + xmlRecordTypeString + "' Request type is not supported");

            // The parse above is case-sensitive (ignoreCase is false), and Enum.TryParse also
            // accepts numeric text. Any exception from the mapping to RecordType is rethrown as
            // InvalidXmlFormatException with its message, so callers only need to catch one
            // exception type for bad type values.
            try
            {  recordType = ConvertXMLRecordType.ToRecordType(recordXmlType);}
            catch (Exception ex)
            {
                throw new InvalidXmlFormatException(ex.Message);
            }
            
            //there could be an ObjectID element
            if (reader.Name == PQZXMLAttributes.ObjectID.ToString())
            {
                // ObjectID is optional but, when present, must come straight after Type, because
                // only the current node's name is checked.
                string objectIDString = reader.ReadElementString(PQZXMLAttributes.ObjectID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(objectIDString)) throw new InvalidXmlFormatException("Object id value is missing");

                // The Guid constructor throws FormatException on malformed text. That exception is
                // replaced here by InvalidXmlFormatException.
                try
                { objectID = new Guid(objectIDString); }
                catch
                {
                    throw new InvalidXmlFormatException(" value is not a guid value");
                }
            }
            
            //there could be 'user name' element
            if (reader.Name == PQZXMLAttributes.Username.ToString())
            {
                // Username is optional and must follow ObjectID, if there is one. An empty element
                // gives an empty string, the same as when the element is absent.
                userName = reader.ReadElementString(PQZXMLAttributes.Username.ToString());
                reader.MoveToContent();
            }
            
            //Now determine which kind of record we will create
            FENROBEXRecordBase newRequestRecord = null;
            // At this point the reader is past Type, ObjectID and Username. Each case passes it to
            // a reader for that record type, which must consume the rest of the record content.
            // Request types come first and response types after.
            switch (recordType)
            {                
                case RecordType.GetBaseConfiguration:
                    newRequestRecord = ReadXMLToGetBaseConfigurationRequest(reader, objectID, protocolMapping);
                    break;

                case RecordType.GetInstantConfiguration:
                    newRequestRecord = ReadXMLToGetInstantConfigurationRequest(reader, objectID, protocolMapping);
                    break;

                case RecordType.SetInstantConfiguration:
                    // Only SetInstantConfiguration receives skipToNextParamInCaseOfError. The
                    // other readers run without it.
                    newRequestRecord = ReadXMLToSetInstantConfigurationRequest(reader, objectID, protocolMapping, skipToNextParamInCaseOfError);
                    break;

                case RecordType.ObjectsRequest:
                    newRequestRecord = ReadXMLToObjectsRequest(reader, objectID, protocolMapping);
                    break;

                case RecordType.OperationRequest:
                    newRequestRecord = ReadXMLToOperationRequest(reader, objectID, protocolMapping);
                    break;

                case RecordType.GetEvents:
                    newRequestRecord = ReadXMLToGetEventsRequest(reader, objectID, protocolMapping);
                    break;
                case RecordType.GetStatistics:
                    newRequestRecord = ReadXMLToGetStatisticsRequest(reader, objectID, protocolMapping);
                    break;

                case RecordType.GetBaseData:
                    newRequestRecord = ReadXMLToGetBaseDataRequest(reader, objectID, protocolMapping);
                    break;
                case RecordType.SetBaseData:
                    newRequestRecord = ReadXMLToSetBaseDataRequest(reader, objectID, protocolMapping);
                    break;
                case RecordType.GetBasePQZ:
                    // This reader takes no protocol mapping, because its Data holds only times and
                    // a flag.
                    newRequestRecord = ReadXMLToGetBasePQZRequest(reader, objectID);
                    break;
                case RecordType.GetPushEvents:
                    newRequestRecord = ReadXMLToPushEventsRequest(reader, objectID, protocolMapping);
                    break;   

                case RecordType.GetInstantData:
                    newRequestRecord = ReadXMLToGetInstantDataRequest(reader, objectID, protocolMapping);
                    break;

                    
                
// response records
   
                
                case RecordType.BaseConfiguration:
                    newRequestRecord = ReadXMLToBaseConfigurationResponse(reader, objectID, protocolMapping);
                    break;
                case RecordType.InstantConfiguration:
                    newRequestRecord = ReadXMLToInstantConfigurationResponse(reader, objectID, protocolMapping);
                    break;
                case RecordType.ObjectsResponse:
                    newRequestRecord = ReadXMLToObjectsResponse(reader, objectID, protocolMapping);
                    break;
                case RecordType.OperationResponse :
                    newRequestRecord = ReadXMLToOperationResponse(reader, objectID, protocolMapping);
                    break;

                case RecordType.Events :
                    newRequestRecord = ReadXMLToEventRecordResponse(reader, objectID, protocolMapping);
                    break;

                case RecordType.BaseData :
                    newRequestRecord = ReadXMLToBaseDataRecordResponse(reader, objectID, protocolMapping);
                    break;

                case RecordType.ErrorRecord :
                    // Error records are read without a protocol mapping.
                    newRequestRecord = ReadXMLToErrorRecordResponse(reader, objectID);
                    break;

                case RecordType.PushEvents :
                    newRequestRecord = ReadXMLToPushEventsResponse(reader, objectID, protocolMapping);
                    break;
                case RecordType.InstantData:
                    newRequestRecord = ReadXMLToInstantDataResponse(reader, objectID, protocolMapping);
                    break;
                case RecordType.Statistics:
                    newRequestRecord = ReadXMLToStatisticsResponse(reader, objectID, protocolMapping);
                    break;
                default:
                    // Any RecordType with no case here, including any value the conversion might
                    // return outside the listed cases, ends the read with
                    // InvalidXmlFormatException.
                    throw new InvalidXmlFormatException("Record type '" + recordType.ToString() +"' not implented");
            }

            // UserName is set on every record after it is built, so the type-specific readers
            // never need it. It stays empty when no Username element was present.
            newRequestRecord.UserName = userName;
            return newRequestRecord;
        }

        /// <summary>
        /// Read Request from xml
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <returns>FENROBEXRequest</returns>
        private static FENROBEXRequest ReadRequestXML(XmlReader reader, ProtocolMapping protocolMapping = null, bool skipToNextParamInCaseOfError = false)
        {
            
            // A null reader is rejected before any element is consumed.
            if (reader == null)  throw new ArgumentNullException("the reader is null");
            
            //new request to be returned
            FENROBEXRequest newRequest = new FENROBEXRequest();

            //read the starting 'Req' tag
            reader.ReadStartElement(PQZXMLAttributes.Req.ToString());
            // The optional header elements must appear in this order: ID, SenderInfo, SessionID,
            // Priority. Each check looks only at the current element's name. An element out of
            // order is not matched, the Record loop does not start on it, and the final
            // ReadEndElement then throws.
            reader.MoveToContent();

            //Read the request 'ID'
            if (reader.Name == PQZXMLAttributes.ID.ToString())
            {
                string IdStr = reader.ReadElementString(PQZXMLAttributes.ID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(IdStr)) throw new InvalidXmlFormatException("Request ID value is missing");
                // A malformed ID reaches the caller as the Guid constructor's FormatException, not
                // as InvalidXmlFormatException. When ID is absent, newRequest.ID keeps the value
                // set by the constructor.
                newRequest.ID = new Guid(IdStr);
            }

            //Sender Info
            if (reader.Name == PQZXMLAttributes.SenderInfo.ToString()) 
            {
                // ReadSenderInfo consumes the whole SenderInfo element, including its end tag.
                ReadSenderInfo(reader, newRequest);
            }

            //Read session ID (it is optional)
            if (reader.Name == PQZXMLAttributes.SessionID.ToString())
            {
                // The session ID is read before any record, so the loop below can copy it into
                // every record.
                ReadLogin(reader, newRequest);
            }

            //Request Priority
            if (reader.Name == PQZXMLAttributes.Priority.ToString())
            {
                // When no Priority element is present, the request falls back to
                // RequestPriority.Medium in the else branch. An empty Priority element is rejected
                // instead of defaulting.
                string requestPriorityString = reader.ReadElementString(PQZXMLAttributes.Priority.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(requestPriorityString)) throw new InvalidXmlFormatException("There is no value in the priority tag");
                // ConvertToRequestPriority turns the text into the enum value.
                RequestPriority requestPriority = ConvertToRequestPriority(requestPriorityString);
                newRequest.RequestPriority = requestPriority;
            }
            else newRequest.RequestPriority = RequestPriority.Medium;

            //read children records
            //theoratically it is actually a FenrobexRecordDocument
            while (reader.IsStartElement(PQZXMLAttributes.Record.ToString()))
            {
                // Uses the same Record wrapper pattern as ReadRecordsContainerXML, but also passes
                // skipToNextParamInCaseOfError on to ReadRecord.
                reader.ReadStartElement(PQZXMLAttributes.Record.ToString());
                reader.MoveToContent();
                FENROBEXRecordBase newRecord = ReadRecord(reader, protocolMapping, skipToNextParamInCaseOfError);
                // Every record gets the request's session ID. Without a SessionID element, this is
                // whatever value newRequest.SessionID held after construction.
                newRecord.SessionID = newRequest.SessionID;
                newRequest.AddRecord(newRecord); //newRequest is also the FenrobexRecordContainer object
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Closes the Req element. Any unread child, such as a misordered header element, makes
            // this call throw XmlException.
            reader.ReadEndElement();
            reader.MoveToContent();
            return newRequest;
        }
               
        /// <summary>
        /// Read the login to get the sessionID
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="newRequest">the request which gets the session ID</param>
        private static void ReadLogin(XmlReader reader, FENROBEXRequest newRequest)
        {
            // Both arguments are checked before the SessionID element is consumed.
            if (reader == null) throw new ArgumentNullException("the reader is null");
            if (newRequest == null) throw new ArgumentNullException("the newRequest is null");

            //read session ID
            string sessionID = reader.ReadElementString(PQZXMLAttributes.SessionID.ToString());
            // The reader must be on the SessionID element, which must hold only text. Surrounding
            // whitespace and comments are skipped afterwards.
            reader.MoveToContent();
            // An empty or missing value is rejected before the Guid parse.
            if (string.IsNullOrEmpty(sessionID))  throw new InvalidXmlFormatException("Missing 'session ID'");

            Guid sessionGuid;
            // Any parse failure from the Guid constructor becomes InvalidXmlFormatException, so a
            // malformed session ID fails the same way as a missing one.
            try
            {  sessionGuid = new Guid(sessionID); }
            catch
            {  throw new InvalidXmlFormatException("Not valid 'session ID'"); }
            
            // The request is changed only after the value has parsed.
            newRequest.SessionID = sessionGuid;
        }

        /// <summary>
        /// Read the Sender Info
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="newRequest">the request which gets the sender info</param>
        private static void ReadSenderInfo(XmlReader reader, FENROBEXRequest newRequest)
        {
            // Both arguments are checked before SenderInfo is opened.
            if (reader == null) throw new ArgumentNullException("the reader is null");
            if (newRequest == null) throw new ArgumentNullException("the newRequest is null");

           
            //Read sender info parameters
            //read start element
            reader.ReadStartElement(PQZXMLAttributes.SenderInfo.ToString());
            // SenderInfo must contain exactly Name, Vendor and ProductVersion, in that order. Each
            // is required and must not be empty.
            reader.MoveToContent();
            
            //Sender Name
            string senderName = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(senderName)) throw new InvalidXmlFormatException("Missing 'Name' in sender info");

            //Sender Vendor
            string senderVendor = reader.ReadElementString(PQZXMLAttributes.Vendor.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(senderVendor)) throw new InvalidXmlFormatException("Missing 'Vendor' in sender info");

            //Sender Version
            string senderVersion = reader.ReadElementString(PQZXMLAttributes.ProductVersion.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(senderVersion)) throw new InvalidXmlFormatException("Missing 'ProductVersion' in sender info");

            // The three values are assigned only after all of them pass validation, so a failure
            // leaves the request's sender fields unchanged.
            newRequest.SenderName = senderName;
            newRequest.SenderVendor = senderVendor;
            newRequest.SenderVersion = senderVersion;


            // Closes SenderInfo. An extra child after ProductVersion makes this throw
            // XmlException.
            reader.ReadEndElement();
            reader.MoveToContent();
        }


        /// <summary>
        /// Reads the GetBasePQZ Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetBasePQZRecord</returns>
        private static FENROBEXRecordBase ReadXMLToGetBasePQZRequest(XmlReader dataReader, Guid? objectID)
        {
            // A null reader stops here with a plain Exception before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");

            // Data must contain StartTime, EndTime and IsEventsOnly in that order, and all three
            // are required.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            //read the starttime
            string startTimeStr = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeStr)) throw new InvalidXmlFormatException("StartTime element is missing");
            // ConfigurationParametersUtils.ConvertStringToPQZDateTime turns the time text into a
            // PQZDateTime.
            PQZDateTime startTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeStr);

            //read the endtime
            string endTimeStr = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeStr)) throw new InvalidXmlFormatException("EndTime element is missing");
            PQZDateTime endTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeStr);

            //is Events Only
            string isEventsOnlyBoolStr = dataReader.ReadElementString(PQZXMLAttributes.IsEventsOnly.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(isEventsOnlyBoolStr)) throw new InvalidXmlFormatException("IsEventsOnly element is missing");
            bool isEventsOnly;
            // The TryParse result is ignored. Text other than true or false (case-insensitive,
            // whitespace allowed) leaves isEventsOnly false, so "1" reads as false.
            bool.TryParse(isEventsOnlyBoolStr, out isEventsOnly);

            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // The record is built from the tick values of both times. objectID may be null.
            GetBasePQZRecord recordToReturn = new GetBasePQZRecord(objectID, startTime.TicksTelroLor, endTime.TicksTelroLor);
            recordToReturn.IsEventsOnly = isEventsOnly;

            return recordToReturn;
        }

        /// <summary>
        /// Reads the GetInstantData Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetInstantDataRecord</returns>
        private static GetInstantDataRecord ReadXMLToGetInstantDataRequest(XmlReader dataReader, Guid? objectID, 
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
            // Data must hold a single Parameters element, and Parameters is required here.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            //MeasurementParametersID
            List<MeasurementParameterBase> mList = null;
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();
            // ReadListOfMeasurementParameterID reads the parameter IDs inside Parameters. The
            // mapping is passed on so the IDs can be resolved through it.
            mList = ReadListOfMeasurementParameterID(dataReader, protocolMapping);
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // Closes Data. Any extra element after Parameters makes this throw.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return new GetInstantDataRecord(objectID, mList);
        }

        /// <summary>
        /// Reads the GetBaseConfiguration Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetBaseConfigurationRecord</returns>
        private static GetBaseConfigurationRecord ReadXMLToGetBaseConfigurationRequest(XmlReader dataReader, Guid? objectID, 
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
            
            // The set starts empty so that, when Parameters is absent, the ToList call at the end
            // gives an empty list rather than failing on null.
            HashSet<ConfigurationParameterBase> configurationParametersList = new HashSet<ConfigurationParameterBase>();

            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            // The required order is StartTime, EndTime, IsAllConfiguration, then the optional
            // IsOnlyChangesNeeded and Parameters.
            dataReader.MoveToContent();

            //read the starttime
            string startTimeStr = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeStr)) throw new InvalidXmlFormatException("StartTime element is missing");
            PQZDateTime startTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeStr);

            //read the endtime
            string endTimeStr = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeStr)) throw new InvalidXmlFormatException("EndTime element is missing");
            PQZDateTime endTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeStr);

            //is All Configuration
            string isAllConfigBoolStr = dataReader.ReadElementString(PQZXMLAttributes.IsAllConfiguration.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(isAllConfigBoolStr)) throw new InvalidXmlFormatException("IsAllConfiguration element is missing");
            bool isAllConfigBool;
            // The parse result is ignored, so any text other than true or false gives false.
            bool.TryParse(isAllConfigBoolStr, out isAllConfigBool);

            // IsOnlyChangesNeeded defaults to false, and an empty or unparsable value also gives
            // false.
            bool isOnlyChangesBool = false;
            //Is Only Changes Needed
            if (dataReader.Name == PQZXMLAttributes.IsOnlyChangesNeeded.ToString())
            {
                string isOnlyChangesBoolStr = dataReader.ReadElementString(PQZXMLAttributes.IsOnlyChangesNeeded.ToString());
                dataReader.MoveToContent();
                bool.TryParse(isOnlyChangesBoolStr, out isOnlyChangesBool);
            }

            //Parameters
            if (dataReader.Name.Equals(PQZXMLAttributes.Parameters.ToString())) 
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                dataReader.MoveToContent();  
                configurationParametersList = ReadListOfConfigurationParameterBase(dataReader, protocolMapping);
                dataReader.ReadEndElement();
                dataReader.MoveToContent(); 
            }
         
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // The set is copied into a list in HashSet enumeration order, which is not guaranteed
            // to match the order of the elements in the document.
            return new GetBaseConfigurationRecord(objectID, startTime, endTime, configurationParametersList.ToList(), isAllConfigBool, isOnlyChangesBool);
        }

         /// <summary>
        /// Reads the GetInstantConfiguration Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetInstantConfigurationRecord</returns>
        private static GetInstantConfigurationRecord ReadXMLToGetInstantConfigurationRequest(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
            
            HashSet<ConfigurationParameterBase> configurationParametersList = null;
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            // Unlike the base-configuration request, this one requires Parameters. The set from
            // ReadListOfConfigurationParameterBase is passed to the record as it is.
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();  
            configurationParametersList = ReadListOfConfigurationParameterBase(dataReader, protocolMapping);
            dataReader.ReadEndElement();
            dataReader.MoveToContent(); 
         
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return new GetInstantConfigurationRecord(objectID, configurationParametersList);
        }

        /// <summary>
        /// Reads a SetInstantConfiguration Data element, whose only child is a required Parameters
        /// element of parameter-and-value pairs. skipToNextParamInCaseOfError is passed on to
        /// ReadConfigurationAndValueContainer, which decides how a bad parameter is handled.
        /// </summary>
        private static SetInstantConfigurationRecord ReadXMLToSetInstantConfigurationRequest(XmlReader dataReader, Guid? objectID,
             ProtocolMapping protocolMapping = null, bool skipToNextParamInCaseOfError = false)
        {
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");

            ConfigurationParameterAndValueContainer configurationParametersList = null;
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            dataReader.MoveToContent();
            // ReadConfigurationAndValueContainer reads the pairs inside Parameters, using the
            // protocol mapping.
            configurationParametersList = ReadConfigurationAndValueContainer(dataReader, protocolMapping, skipToNextParamInCaseOfError);
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            // Closes Data. Any element after Parameters makes this throw.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return new SetInstantConfigurationRecord(objectID, configurationParametersList);
        }

        /// <summary>
        /// Reads the Objects Request from XML
        /// </summary>
        /// <param name="dataReader">the data XmlReader object</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns><see cref="ObjectsRequestRecord"/></returns>
        private static ObjectsRequestRecord ReadXMLToObjectsRequest(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");

            string objectTypeStr = null;
            string filterTypeStr = null;
            
            // Both stay null unless their optional elements are read below, and the record
            // receives them as null in that case.
            ConfigurationParameterAndValueContainer objectsfilterConfiguration = null;
            List<ConfigurationParameterBase> objectsAditionalConfiguration = null;
                       
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            //read object type
            objectTypeStr = dataReader.ReadElementString(PQZXMLAttributes.ObjectType.ToString());
            dataReader.MoveToContent();
            // ObjectType is required and must be the first child of Data.
            if (string.IsNullOrEmpty(objectTypeStr)) throw new InvalidXmlFormatException("ObjectType element is missing");
            ObjectType objectType;
            // The parse is case-sensitive, and a numeric string is accepted by Enum.TryParse.
            if (!Enum.TryParse<ObjectType>(objectTypeStr, out objectType)) throw new InvalidXmlFormatException("cant convert " + objectTypeStr + " to RequestResponseObjectType");

            //read FilterType
            filterTypeStr = dataReader.ReadElementString(PQZXMLAttributes.FilterType.ToString());
            dataReader.MoveToContent();
            // FilterType must directly follow ObjectType.
            if (string.IsNullOrEmpty(filterTypeStr)) throw new InvalidXmlFormatException("FilterType element is missing");
            ObjectFilterType filterType;
            if (!Enum.TryParse<ObjectFilterType>(filterTypeStr, out filterType)) throw new InvalidXmlFormatException("cant convert " + filterTypeStr + " to RequestResponseObjectFilterType");


            //Read 'object filter configuration' in case that the filter type is NOT 'get all' or the object type is 'device' (device doestn use filters) 
            if (filterType != ObjectFilterType.NoFilter || objectType == ObjectType.physicalComponents)
            {
                // ObjectsFilterConfiguration is required whenever a filter is set, and also for
                // physicalComponents even with NoFilter. For example, NoFilter with any other
                // object type skips this element. If such a request includes it anyway, the name
                // check below does not match and the Data end tag read throws.
                dataReader.ReadStartElement(PQZXMLAttributes.ObjectsFilterConfiguration.ToString());
                dataReader.MoveToContent();
                // The filter values are read without skipToNextParamInCaseOfError, so its default
                // applies.
                objectsfilterConfiguration = ReadConfigurationAndValueContainer(dataReader, protocolMapping);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            //read 'aditional configurations' (tags)
            if (dataReader.Name == PQZXMLAttributes.ObjectsAditionalConfiguration.ToString())
            {
                // The optional ObjectsAditionalConfiguration element holds parameters without
                // values.
                dataReader.ReadStartElement(PQZXMLAttributes.ObjectsAditionalConfiguration.ToString());
                dataReader.MoveToContent();
                HashSet<ConfigurationParameterBase> configurationParametersList = ReadListOfConfigurationParameterBase(dataReader, protocolMapping);
                // The list stays null if the helper returns null. Otherwise the set's elements are
                // copied in enumeration order.
                if (configurationParametersList != null) objectsAditionalConfiguration = configurationParametersList.ToList();
                dataReader.ReadEndElement();
                dataReader.MoveToContent(); 
            }

            // Closes Data. An unexpected trailing element makes this throw.
            dataReader.ReadEndElement();
            dataReader.MoveToContent(); 

            return new ObjectsRequestRecord(objectID, objectType, filterType, objectsfilterConfiguration, objectsAditionalConfiguration);
        }



        /// <summary>
        /// Reads the Operation Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>OperationRequestRecord</returns>
        private static OperationRequestRecord ReadXMLToOperationRequest(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
                 
            string operationTypeStr = null;
            ConfigurationParameterAndValueContainer configurationParametersList = null;
            
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            //operation type
            operationTypeStr = dataReader.ReadElementString(PQZXMLAttributes.OperationType.ToString());
            dataReader.MoveToContent();
            // OperationType is required and must be the first child of Data.
            if (string.IsNullOrEmpty(operationTypeStr)) throw new InvalidXmlFormatException("OperationType element is missing");
            OperationType operationType;
            // The parse is case-sensitive. The same text is reported in the exception when it
            // fails.
            if (!Enum.TryParse<OperationType>(operationTypeStr, out operationType)) throw new InvalidXmlFormatException("cant convert " + operationTypeStr + " to ObjectFilterType");

           
            //aditional inputs
            dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            // Parameters is required even when the operation needs no inputs; an empty Parameters
            // element with start and end tags satisfies the reads.
            dataReader.MoveToContent();  
            // The inputs are read as parameter-and-value pairs through the protocol mapping,
            // without the skip flag.
            configurationParametersList = ReadConfigurationAndValueContainer(dataReader, protocolMapping);
            dataReader.ReadEndElement();
            dataReader.MoveToContent(); 

            // Closes Data. The reader then rests on the Record end tag for ReadRecord's caller.
            dataReader.ReadEndElement();
            dataReader.MoveToContent(); 

            return new OperationRequestRecord(objectID, operationType, configurationParametersList);
        }


        /// <summary>
        /// Reads the GetEvents Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetEventsRecord</returns>
        private static GetEventsRecord ReadXMLToGetEventsRequest(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");
          
            // Only the Data wrapper is handled here. ReadXMLToGetInnerEventsRequest reads the
            // contents without touching Data, so it needs the reader already inside the element.
            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            //get inner events data
            GetEventsRecord record = ReadXMLToGetInnerEventsRequest(dataReader, objectID, protocolMapping);

            // The inner reader stops after the optional Limiting element, so this call closes Data
            // and fails if anything else follows.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return record;
        }

        /// <summary>
        /// Reads the GetEvents Request from XML
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <param name="objectID">the record object ID (can be null)</param>
        /// <returns>GetEventsRecord</returns>
        private static GetEventsRecord ReadXMLToGetInnerEventsRequest(XmlReader dataReader, Guid? objectID,
            ProtocolMapping protocolMapping = null)
        {
            // A null reader stops here before anything is read.
            if (dataReader == null) throw new Exception("There is no 'Data' tag in the record");

            uint maxNumOfEvents;
            // These defaults apply when the Limiting element is absent: TIME_DESC limit type and
            // no segmentation.
            LimitTypeEnum limitType = LimitTypeEnum.TIME_DESC;
            SegmentationTypeEnum segmentationType = SegmentationTypeEnum.None;
            // An empty container is passed on when the request has no Filtering element.
            FiltersGroupContainer filtersGroupContainer = new FiltersGroupContainer();
            // These bounds are always replaced, because StartTime and EndTime are both required
            // below.
            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;


            //request type
            string requestTypeStr = dataReader.ReadElementString(PQZXMLAttributes.EventRequestType.ToString());
            dataReader.MoveToContent();
            // EventRequestType must come first, followed by StartTime and EndTime, then the
            // optional Filtering and Limiting elements.
            if (string.IsNullOrEmpty(requestTypeStr)) throw new InvalidXmlFormatException("RequestType element is missing");
            EventRequestTypeEnum requestType;
            // The parse is case-sensitive, and numeric text is accepted by Enum.TryParse.
            if (!Enum.TryParse<EventRequestTypeEnum>(requestTypeStr, out requestType))
                throw new InvalidXmlFormatException("cant convert " + requestTypeStr + " to EventRequestTypeEnum");


            //Read the starttime
            string startTimeStr = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(startTimeStr)) throw new InvalidXmlFormatException("StartTime element is missing");
            // The converted time is used only through its tick value when the record is built.
            startTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(startTimeStr);

            //read the endtime
            string endTimeStr = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(endTimeStr)) throw new InvalidXmlFormatException("EndTime element is missing");
            endTime = ConfigurationParametersUtils.ConvertStringToPQZDateTime(endTimeStr);

            //read filtering element (if exists)
            if (dataReader.Name == PQZXMLAttributes.Filtering.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Filtering.ToString());
                dataReader.MoveToContent();
                // NumOfFilterGroups must be the first Filtering child. The groups themselves are
                // counted by the loop below, one per FilterGroup element.
                string numOfFilterGroupsStr = dataReader.ReadElementString(PQZXMLAttributes.NumOfFilterGroups.ToString());
                dataReader.MoveToContent();

                // ReadFilterGroup consumes a whole FilterGroup, including its end tag, so each
                // pass moves forward. The loop stops at the Filtering end tag.
                while (dataReader.IsStartElement(PQZXMLAttributes.FilterGroup.ToString()))
                {
                    FiltersGroup newFiltersGroup = ReadFilterGroup(dataReader);
                    filtersGroupContainer.AddFilterGroup(newFiltersGroup);
                }
                // Closes Filtering. Any child other than FilterGroup after the count makes this
                // throw.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            //read LIMITS element (if exists)
            const uint defaultMaxEventNum = 1000;
            // 1000 events is the limit used when no Limiting element is present.
            maxNumOfEvents = defaultMaxEventNum;
            if (dataReader.Name == PQZXMLAttributes.Limiting.ToString())
            {
                // Inside Limiting, MaxNumOfEvents, Type and Segmentation are all required, in that
                // order.
                dataReader.ReadStartElement(PQZXMLAttributes.Limiting.ToString());
                dataReader.MoveToContent();
                
                //maxNumOfEvents
                string maxNumOfEventsStr = dataReader.ReadElementString(PQZXMLAttributes.MaxNumOfEvents.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(maxNumOfEventsStr)) throw new InvalidXmlFormatException("MaxNumOfEventsSTR element value is missing");
                // Convert.ToUInt32 throws FormatException on non-numeric text and
                // OverflowException outside the uint range. For example, "-1" and "4294967296"
                // both throw, while "0" is accepted.
                maxNumOfEvents = Convert.ToUInt32(maxNumOfEventsStr);

                //limit type
                string limitStr = dataReader.ReadElementString(PQZXMLAttributes.Type.ToString());
                // This is the same Type element name that identifies a record, reused here for the
                // limit type.
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(limitStr)) throw new InvalidXmlFormatException("Type element is missing");
                // The parse is case-sensitive and fails with InvalidXmlFormatException.
                if (!Enum.TryParse<LimitTypeEnum>(limitStr, out limitType))
                    throw new InvalidXmlFormatException("cant convert " + limitStr + " to LimitTypeEnum");

                //segmentationType
                string segmentationStr = dataReader.ReadElementString(PQZXMLAttributes.Segmentation.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(segmentationStr)) throw new InvalidXmlFormatException("Segmentation element is missing");
                // ConvertToSegmentation turns the text into a SegmentationTypeEnum value.
                segmentationType = ConvertToSegmentation(segmentationStr);

                // Closes Limiting. The Data end tag is left for the caller to read.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }



            // Both times are passed as ticks, along with the limit settings and the filter
            // container, which may be empty.
            return new GetEventsRecord(objectID, startTime.TicksTelroLor, endTime.TicksTelroLor, requestType, maxNumOfEvents, limitType, segmentationType, filtersGroupContainer);
        }

        /// <summary>
        /// Reads the FilterGroup part
        /// </summary>
        /// <param name="dataReader">XmlReader</param>
        /// <returns>FiltersGroup</returns>
        private static FiltersGroup ReadFilterGroup(XmlReader dataReader)
        {
            // Each call builds one group from the FilterGroup element at the current position.
            FiltersGroup newFilterGroup = new FiltersGroup();
            // The reader must be on a FilterGroup start tag, which the caller's loop guarantees.
            dataReader.ReadStartElement(PQZXMLAttributes.FilterGroup.ToString());
            dataReader.MoveToContent();

            // NumOfFilters must be present as the group's first child. The filters themselves are
            // read one per Filter element by the loop below.
            dataReader.ReadElementString(PQZXMLAttributes.NumOfFilters.ToString());
            dataReader.MoveToContent();

            // Each Filter must hold Type, then Values. The loop ends at the FilterGroup end tag.
            while (dataReader.IsStartElement(PQZXMLAttributes.Filter.ToString()))
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Filter.ToString());
                dataReader.MoveToContent();

                string typeStr = dataReader.ReadElementString(PQZXMLAttributes.Type.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(typeStr)) throw new InvalidXmlFormatException("Type element is missing");
                FilterTypeEnum type;
                // The parse is case-sensitive and fails with InvalidXmlFormatException.
                if (!Enum.TryParse<FilterTypeEnum>(typeStr, out type))
                    throw new InvalidXmlFormatException("cant convert " + typeStr + " to FilterTypeEnum");

                // An empty Values element is rejected on the next line. The ReadEndElement below
                // moves past any whitespace left after it.
                string valuesCommaSperated = dataReader.ReadElementString(PQZXMLAttributes.Values.ToString());
                if (string.IsNullOrEmpty(valuesCommaSperated)) throw new InvalidXmlFormatException("Values element is missing");
                // The split neither trims nor drops empty entries: "1, 2" gives "1" and " 2", and
                // "a,,b" gives three items, the middle one empty.
                string[] values = valuesCommaSperated.Split(',');

                // CreateEventsFilter builds the concrete filter from the type and the raw value
                // strings.
                FilterBase newFilter = CreateEventsFilter(type, values);
                newFilterGroup.AddFilter(newFilter);

                // Closes the Filter element. An extra child after Values makes this throw.
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            // Closes FilterGroup and moves to the next content node, so the caller's
            // IsStartElement check sees either the next group or the Filtering end tag.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();

            return newFilterGroup;
        }
        #endregion
    }
}
