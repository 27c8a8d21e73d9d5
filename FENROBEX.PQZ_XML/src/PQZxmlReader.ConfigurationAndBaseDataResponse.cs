/*
 * Parses PQZ XML fragments for configuration and base data with a forward-only XmlReader. It
 * covers system-event additional data, base data records, component-to-configuration maps,
 * keep-alive and burst messages, parameter lists and unit configuration items. Most reader methods
 * expect the reader on their element, or just inside it, and read child elements in a fixed order
 * with ReadElementString and MoveToContent, leaving the reader on the next content node so callers
 * can chain them. Optional children are detected by comparing reader.Name before reading, and
 * absent ones keep their defaults. Item loops hand each parameter to ReadConfigurationAndValue,
 * which relies on ConfigurationParametersUtils to turn strings into typed objects and on a
 * ProtocolMapping to resolve codes to names.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TelroLor;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.PQZxml
{
    public static partial class PQZxmlReader 
    {


        #region Private Methods
     
        /// <summary>
        /// Splits an AdditionalData fragment into a message and optional configurations. Text
        /// without the substring CDATA is parsed as XML. Text that contains it, or whose parse
        /// throws, becomes a plain message after the AdditionalData tags and CDATA markers are
        /// stripped. Both outs are set first, so they hold a value on both the parsed path and the
        /// fallback path, with an empty container when no Configurations element was read.
        /// </summary>
        private static void ParseAdditionalDataForSystemEvent(string additionalDataXML, out string message, out ConfigurationParameterAndValueContainer configurations, ProtocolMapping protocolMapping) 
        {
            message = string.Empty;
            configurations = new ConfigurationParameterAndValueContainer();

            try
            {
                // Any occurrence of CDATA, even inside ordinary text, sends the input to the
                // string-stripping branch instead of the XML parser.
                if (!additionalDataXML.Contains("CDATA"))
                {
                    using (StringReader stringReader = new StringReader(additionalDataXML))
                    {
                        using (XmlReader additionalDataReader = XmlReader.Create(stringReader))
                        {
                            // The expected shape is an AdditionalData root holding an optional
                            // Message and then an optional Configurations element, in that order.
                            // ReadStartElement throws XmlException if the root has another name,
                            // and that exception lands in the catch fallback.
                            additionalDataReader.MoveToContent();
                            additionalDataReader.ReadStartElement(PQZXMLAttributes.AdditionalData.ToString());
                            additionalDataReader.MoveToContent();

                            // Message is optional; comparing Name first avoids the XmlException
                            // that ReadElementString with a name throws on a different element.
                            if (additionalDataReader.Name == PQZXMLAttributes.Message.ToString())
                            {
                                message = additionalDataReader.ReadElementString(PQZXMLAttributes.Message.ToString());
                                additionalDataReader.MoveToContent();
                            }

                            if (additionalDataReader.Name == PQZXMLAttributes.Configurations.ToString())
                            {
                                // ReadConfigurationAndValueContainer expects the reader just past
                                // the Configurations start tag, and the matching end tag is
                                // consumed here afterwards.
                                additionalDataReader.ReadStartElement(PQZXMLAttributes.Configurations.ToString());
                                additionalDataReader.MoveToContent();
                                configurations = ReadConfigurationAndValueContainer(additionalDataReader, protocolMapping);
                                additionalDataReader.ReadEndElement();
                                additionalDataReader.MoveToContent();
                            }


                            // Closes AdditionalData; any extra child after Configurations makes
                            // this throw and fall into the catch.
                            additionalDataReader.ReadEndElement();
                            additionalDataReader.MoveToContent();
                        }
                    }
                }
                else
                {
                    // Example: "<AdditionalData>\n<![CDATA[disk full]]></AdditionalData>" loses
                    // both tags, then the newline-plus-CDATA opener, then the closer, leaving
                    // "disk full". The opening marker is removed only when a newline directly
                    // precedes it; other whitespace around the text stays in the message.
                    additionalDataXML = additionalDataXML.Replace("<" + PQZXMLAttributes.AdditionalData.ToString() + ">", "");
                    additionalDataXML = additionalDataXML.Replace("</" + PQZXMLAttributes.AdditionalData.ToString() + ">", "");
                    additionalDataXML = additionalDataXML.Replace("\n<![CDATA[", "");
                    additionalDataXML = additionalDataXML.Replace("]]>", "");
                    message = additionalDataXML;
                }
            }
            catch
            {
                // Reached when parsing throws at any point. The message becomes the stripped raw
                // text, while configurations keeps whatever was assigned before the failure, so
                // parser exceptions do not leave this method.
                additionalDataXML = additionalDataXML.Replace("<" + PQZXMLAttributes.AdditionalData.ToString() + ">", "");
                additionalDataXML = additionalDataXML.Replace("</" + PQZXMLAttributes.AdditionalData.ToString() + ">", "");
                additionalDataXML = additionalDataXML.Replace("\n<![CDATA[", "");
                additionalDataXML = additionalDataXML.Replace("]]>", "");
                message = additionalDataXML;
            }
        }

        /// <summary>
        /// Builds a BaseDataRecord from a Data element whose children must appear in this order:
        /// Status, StartTime, EndTime, StartTimeDB, EndTimeDB, then optional Timestamps and
        /// Parameters. The reader must be on the Data start tag and is left after its end tag.
        /// Exceptions from ConvertStringToPQZDateTime reach the caller unchanged, and objectID is
        /// passed through as given, null included.
        /// </summary>
        private static BaseDataRecord ReadXMLToBaseDataRecordResponse(XmlReader dataReader, Guid? objectID, ProtocolMapping protocolMapping)
        {
            if (dataReader == null)
            {
                throw new Exception("There is no 'Data' tag in the record");
            }


            // When the optional elements are absent, the record gets no timestamps and an empty
            // measurement container. The time defaults never reach the record, because all four
            // times are required and are either overwritten or cause a throw.
            PQZStatus StatusValue = 0;
            PQZDateTime StartTimeValue = PQZDateTime.MinValue;
            PQZDateTime EndTimeValue = PQZDateTime.MaxValue;
            PQZDateTime StartTimeValueU = PQZDateTime.MinValue;
            PQZDateTime EndTimeValueU = PQZDateTime.MaxValue;
            List<PQZDateTime> TimestampValue = new List<PQZDateTime>();
            MeasurementParameterAndValuesContainer MeasurementContainer = new MeasurementParameterAndValuesContainer();

            dataReader.ReadStartElement(PQZXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            dataReader.MoveToContent();
            // ReadElementString with a name throws XmlException when the current element differs,
            // so a missing or misplaced Status fails here. The empty check below catches an empty
            // Status element.
            string Status = dataReader.ReadElementString(PQZXMLAttributes.Status.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(Status))
            {
                throw new InvalidXmlFormatException("status is missing in the result");
            }
            // Enum.TryParse accepts a member name or a numeric string, so "1" parses even without
            // a matching named member; other text is rejected.
            if (!Enum.TryParse(Status, out StatusValue))
            {
                throw new InvalidXmlFormatException("The status '" + Status + "' not supported");
            }

            // An empty StartTime or EndTime element raises InvalidXmlFormatException before any
            // conversion is tried.
            string StartTime = dataReader.ReadElementString(PQZXMLAttributes.StartTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(StartTime))
            {
                throw new InvalidXmlFormatException("StartTime element is missing");
            }
            else
            {
                try
                {
                    StartTimeValue = ConfigurationParametersUtils.ConvertStringToPQZDateTime(StartTime);
                }
                catch
                {
                    throw;
                }
            }


            string EndTime = dataReader.ReadElementString(PQZXMLAttributes.EndTime.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(EndTime))
            {
                throw new InvalidXmlFormatException("EndTime element is missing");
            }
            else
            {
                try
                {
                    EndTimeValue = ConfigurationParametersUtils.ConvertStringToPQZDateTime(EndTime);
                }
                catch
                {
                    throw;
                }
            }

            // StartTimeDB and EndTimeDB go into the U variables and reach the record as separate
            // arguments after StartTime and EndTime.
            string StartTimeUTC = dataReader.ReadElementString(PQZXMLAttributes.StartTimeDB.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(StartTimeUTC))
            {
                throw new InvalidXmlFormatException("StartTimeDB element is missing");
            }
            else
            {
                try
                {
                    StartTimeValueU = ConfigurationParametersUtils.ConvertStringToPQZDateTime(StartTimeUTC);
                }
                catch
                {
                    throw;
                }
            }

            string EndTimeUTC = dataReader.ReadElementString(PQZXMLAttributes.EndTimeDB.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(EndTimeUTC))
            {
                throw new InvalidXmlFormatException("EndTimeDB element is missing");
            }
            else
            {
                try
                {
                    EndTimeValueU = ConfigurationParametersUtils.ConvertStringToPQZDateTime(EndTimeUTC);
                }
                catch
                {
                    throw;
                }
            }
            // Timestamps and Parameters are optional but must keep this order. An unexpected
            // element here is left unread and makes the closing ReadEndElement throw.
            if (dataReader.Name == PQZXMLAttributes.Timestamps.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Timestamps.ToString());
                dataReader.MoveToContent();
                // ReadListOfTimeStamps must leave the reader on the Timestamps end tag for the
                // next ReadEndElement to succeed.
                TimestampValue = ReadListOfTimeStamps(dataReader);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            if (dataReader.Name == PQZXMLAttributes.Parameters.ToString())
            {
                dataReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                dataReader.MoveToContent();
                // ReadMeasurementParametersContainer starts just past the Parameters start tag;
                // its end tag is read here.
                MeasurementContainer = ReadMeasurementParametersContainer(dataReader, protocolMapping);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            // Consumes the Data end tag so the caller continues at the next sibling.
            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            return new BaseDataRecord(objectID, StatusValue, StartTimeValue, EndTimeValue, StartTimeValueU, EndTimeValueU, TimestampValue, MeasurementContainer);
        }

        /// <summary>
        /// Builds a map from component ID to that component's configuration container.
        /// NumOfParameters is read and discarded, and the loop runs while the next element is
        /// Component, so the count and the real number of components need not agree. An empty
        /// ComponentsAndConfigurations yields an empty dictionary.
        /// </summary>
        private static Dictionary<Guid, ConfigurationParameterAndValueContainer> ReadComponentAndConfiguration(XmlReader componentsReader, ProtocolMapping protocolMapping = null)
        {
            if (componentsReader == null)
            {
                throw new Exception("reader is null");
            }
            Dictionary<Guid, ConfigurationParameterAndValueContainer> componentsAndConfigurationsContainer = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();

            componentsReader.MoveToContent();
            componentsReader.ReadStartElement(PQZXMLAttributes.ComponentsAndConfigurations.ToString());
            componentsReader.MoveToContent();
            componentsReader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            componentsReader.MoveToContent();


            while (componentsReader.IsStartElement(PQZXMLAttributes.Component.ToString()))
            {
                componentsReader.ReadStartElement(PQZXMLAttributes.Component.ToString());
                componentsReader.MoveToContent();

                Guid componentID;
                ConfigurationParameterAndValueContainer componentContainer;
                ReadComponent(componentsReader, out componentID, out componentContainer, protocolMapping);
                // Dictionary.Add throws ArgumentException when two components share an ID, which
                // aborts the whole read.
                componentsAndConfigurationsContainer.Add(componentID, componentContainer);

                // Closes the Component element opened in this loop; ReadComponent reads only its
                // contents.
                componentsReader.ReadEndElement();
                componentsReader.MoveToContent();
            }

            componentsReader.ReadEndElement();
            componentsReader.MoveToContent();
            return componentsAndConfigurationsContainer;
        }

        /// <summary>
        /// Reads the inside of one Component: a required ComponentID GUID, then an optional
        /// Parameters element. Without Parameters the component gets a new empty container, so the
        /// caller does not store a null container.
        /// </summary>
        private static void ReadComponent(XmlReader componentReader, out Guid componentID, out ConfigurationParameterAndValueContainer componentContainer, ProtocolMapping protocolMapping = null)
        {
            if (componentReader == null)
            {
                throw new Exception("reader is null");
            }

            string componentIDStr = null;
            componentContainer = null;

            componentReader.MoveToContent();
            componentIDStr = componentReader.ReadElementString(PQZXMLAttributes.ComponentID.ToString());
            componentReader.MoveToContent();

            if (string.IsNullOrEmpty(componentIDStr))
            {
                throw new InvalidXmlFormatException("ComponentID is missing");
            }
            else
            {
                // new Guid throws FormatException for text that is not a GUID, such as "1234".
                componentID = new Guid(componentIDStr);
            }

            if (componentReader.Name == PQZXMLAttributes.Parameters.ToString())
            {
                componentReader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                componentReader.MoveToContent();
                // skipToNextParamInCaseOfError is left at false, so one bad Item aborts the
                // component.
                componentContainer = ReadConfigurationAndValueContainer(componentReader, protocolMapping);
                componentReader.ReadEndElement();
                componentReader.MoveToContent();
            }
            else
            {
                componentContainer = new ConfigurationParameterAndValueContainer();
            }
        }

        /// <summary>
        /// Builds a FENROBEXKeepAlive from a KeepAlive element holding TimeOut and then SenderID.
        /// The KeepAlive end tag is not consumed here, so the reader is left just before it.
        /// </summary>
        private static FENROBEXKeepAlive ReadKeepAliveXML(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }
            reader.ReadStartElement(PQZXMLAttributes.KeepAlive.ToString());
            reader.MoveToContent();
            string timeoutStr = reader.ReadElementString(PQZXMLAttributes.TimeOut.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(timeoutStr))
            {
                throw new InvalidXmlFormatException("Time Out value is missing");
            }
            // Int16.Parse accepts -32768 to 32767, so "40000" throws OverflowException and "5s"
            // throws FormatException.
            Int16 timeout = Int16.Parse(timeoutStr);
            string senderIDStr = reader.ReadElementString(PQZXMLAttributes.SenderID.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(senderIDStr))
            {
                throw new InvalidXmlFormatException("Sender ID value is missing");
            }
            // SenderID must parse as a GUID; new Guid throws FormatException otherwise.
            Guid senderID = new Guid(senderIDStr);
            FENROBEXKeepAlive keepAlive =  new FENROBEXKeepAlive(timeout, senderID);
            return keepAlive;
        }

        /// <summary>
        /// Reads a Burst element as a sequence of Record elements. Each record's contents go to
        /// ReadRecord, and the result is added to one FENROBEXBurstMessage in document order. A
        /// Burst with no Record children yields an empty message, and the Burst end tag is consumed
        /// before returning.
        /// </summary>
        private static FENROBEXBurstMessage ReadBurstXML(XmlReader reader, ProtocolMapping protocolMapping = null)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("the reader is null");
            }
            FENROBEXBurstMessage burstMessage = new FENROBEXBurstMessage();

            reader.ReadStartElement(PQZXMLAttributes.Burst.ToString());
            reader.MoveToContent();
            while (reader.IsStartElement(PQZXMLAttributes.Record.ToString()))
            {
                reader.ReadStartElement(PQZXMLAttributes.Record.ToString());
                reader.MoveToContent();
                // ReadRecord runs between the Record start and end tags read here, so it must
                // leave the reader on the Record end tag.
                FENROBEXRecordBase recordResult = ReadRecord(reader, protocolMapping, false);
                burstMessage.AddRecord(recordResult);
                
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
            reader.MoveToContent();
            
            return burstMessage;
        }

        /// <summary>
        /// the reader is set after the node start tag
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static ConfigurationParameterAndValueContainer ReadConfigurationAndValueContainer(XmlReader reader, ProtocolMapping protocolMapping = null, bool skipToNextParamInCaseOfError = false)
        {
            // Reads NumOfParameters only to move past it, then parses Item elements until a
            // non-Item node appears. Items for which ReadConfigurationAndValue returns null,
            // meaning no values were given, are left out of the container.
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

            reader.MoveToContent();
            reader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            reader.MoveToContent();

            ConfigurationParameterAndValue configurationMVP;
            while (reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {
                try
                {
                    reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                    reader.MoveToContent();
                    configurationMVP = ReadConfigurationAndValue(reader, protocolMapping);
                    if (configurationMVP != null)
                    {
                        container.Add(configurationMVP);
                    }
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                catch
                {
                    // With skipping on, a failed Item is abandoned. The reader moves past any
                    // NumOfValues and Values left unread, the Item end tag is consumed, and the
                    // loop continues. The original exception is rethrown unless the reader then
                    // sits on another Item or on Parameters.
                    if (skipToNextParamInCaseOfError)
                    {
                        if (reader.IsStartElement(PQZXMLAttributes.NumOfValues.ToString()))
                        {
                            // The first Skip passes the NumOfValues element, and the second passes
                            // the node after it, such as the whitespace between elements.
                            reader.Skip();
                            reader.Skip();
                        }
                        if (reader.IsStartElement(PQZXMLAttributes.Values.ToString()))
                        {
                            reader.Skip();
                            if (reader.NodeType == XmlNodeType.Whitespace)
                            {
                                reader.Skip();
                            }
                        }
                        // Closes the abandoned Item so the next loop check sees the following
                        // sibling.
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            reader.ReadEndElement();
                        }

                        reader.MoveToContent();
                        if (!reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
                        {
                            // The Parameters end tag closing the list also has the name
                            // Parameters, so reaching it ends the loop normally and the caller
                            // reads that tag.
                            if (reader.Name != PQZXMLAttributes.Parameters.ToString())
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        // Without skipping, any failure inside an Item propagates and the partly
                        // filled container is discarded.
                        throw;
                    }
                }
            }

            return container;
        }

        /// <summary>
        /// Collects parameter definitions from Item elements. Each Item holds one of three forms: a
        /// comma-separated Names list, a comma-separated Codes list, or a single Name or Code with
        /// an optional Type. Results go into a HashSet, so entries that compare equal under
        /// ConfigurationParameterBase equality are kept once.
        /// </summary>
        private static HashSet<ConfigurationParameterBase> ReadListOfConfigurationParameterBase(XmlReader parametersReader, ProtocolMapping protocolMapping = null)
        {
            if (parametersReader == null)
            {
                throw new Exception("The parameters reader is with null value.");
            }
            HashSet<ConfigurationParameterBase> listOfParams = new HashSet<ConfigurationParameterBase>();

            //read the number of codes\names and move to the first element
            parametersReader.MoveToContent();
            // The count is read only to move past it; the loop relies on Item elements instead.
            parametersReader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            parametersReader.MoveToContent();

            while (parametersReader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {
                parametersReader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                parametersReader.MoveToContent();
                if (parametersReader.Name == PQZXMLAttributes.Names.ToString())
                {
                    string names = parametersReader.ReadElementString(PQZXMLAttributes.Names.ToString());
                    parametersReader.MoveToContent();
                    if (string.IsNullOrEmpty(names))
                    {
                        throw new InvalidXmlFormatException("There are no parameter names in the 'Names' element ");
                    }
                    // Each name is resolved separately, and a name that GetConfigurationBase
                    // rejects is dropped without error, so one unknown name does not stop the
                    // others from being added.
                    foreach (string nameparam in names.Split(','))
                    {
                        try
                        {
                            ConfigurationParameterBase paramBase = ConfigurationParametersUtils.GetConfigurationBase(nameparam);
                            listOfParams.Add(paramBase);
                        }
                        catch
                        {
                        }
                    }
                }

                else if (parametersReader.Name == PQZXMLAttributes.Codes.ToString())
                {
                    string codes = parametersReader.ReadElementString(PQZXMLAttributes.Codes.ToString());
                    parametersReader.MoveToContent();
                    // Unlike Names, Codes is not checked for emptiness and a failed lookup
                    // propagates, ending the whole read. An empty Codes element splits into one
                    // empty string, which is still converted.
                    foreach (string codeparam in codes.Split(','))
                    {
                        ConfigurationParameterBase paramBase = ConfigurationParametersUtils.GetConfigurationBase(ConvertConfigurationCodeToConfigurationName(protocolMapping, codeparam));
                        listOfParams.Add(paramBase);
                    }
                }
                else
                {
                    // Any other first child is read as a single Name or Code plus an optional
                    // Type.
                    ConfigurationParameterBase paramDetailes = ReadConfigurationNameAndType(parametersReader, protocolMapping);
                    listOfParams.Add(paramDetailes);
                }

                // Consumes the Item end tag; an Item with more children after its Names, Codes or
                // Name and Type fails here.
                parametersReader.ReadEndElement();
                parametersReader.MoveToContent();
            }

            return listOfParams;
        }

        /// <summary>
        /// Resolves a parameter's identity and type. The identity is either a Code, translated to a
        /// name through protocolMapping, or a Name, and either one is followed by an optional Type
        /// string. Both strings go to ConfigurationParametersUtils.GetConfigurationBase, with a
        /// null type when Type is absent.
        /// </summary>
        private static ConfigurationParameterBase ReadConfigurationNameAndType(XmlReader paramReader, ProtocolMapping protocolMapping = null)
        {
            if (paramReader == null)
            {
                throw new Exception("The parameters reader is with null value.");
            }
            
            string configurationName = null;
            string configurationTypeAsString = null;
            paramReader.MoveToContent();

            if (paramReader.Name == PQZXMLAttributes.Code.ToString())
            {
                if (protocolMapping != null)
                {
                    string codeStr = paramReader.ReadElementString(PQZXMLAttributes.Code.ToString());
                    paramReader.MoveToContent();

                    uint code = 0;
                    try
                    {
                        // The code is tried as hexadecimal first, so "1A" gives 26 and "10" gives
                        // 16, not ten. The decimal parse is reached only when the hexadecimal one
                        // throws.
                        code = Convert.ToUInt32(codeStr, 16);
                    }
                    catch
                    {
                        code = Convert.ToUInt32(codeStr);
                    }
                    
                    configurationName = protocolMapping.GetConfigurationName(code);
                }
                else
                {
                    throw new Exception("no mapping exist : parameter with code.");
                }
            }
            else
            {
                // Without a Code element the current element must be Name, or ReadElementString
                // throws XmlException. An empty Name gives an empty string rather than null.
                configurationName = paramReader.ReadElementString(PQZXMLAttributes.Name.ToString());
                paramReader.MoveToContent();
            }

            // A null name can come only from the mapping lookup, since ReadElementString yields a
            // string here.
            if(configurationName == null)
            {
                throw new InvalidXmlFormatException("Missing element 'Name' or 'Code' in node 'Param'");
            }

            if (paramReader.Name == PQZXMLAttributes.Type.ToString())
            {
                configurationTypeAsString = paramReader.ReadElementString(PQZXMLAttributes.Type.ToString());
                paramReader.MoveToContent();
            }

            return ConfigurationParametersUtils.GetConfigurationBase(configurationName, configurationTypeAsString);
        }

        /// <summary>
        /// Reads one Item's contents into a ConfigurationParameterAndValue, in this order: Name or
        /// Code with Type, optional Timestamp, optional Details, optional Status, then optional
        /// NumOfValues and Values. Returns null when NumOfValues is zero or unparsable and Values
        /// is empty; ReadConfigurationAndValueContainer then leaves the item out. The value string,
        /// possibly null, is converted by the resolved parameter type.
        /// </summary>
        private static ConfigurationParameterAndValue ReadConfigurationAndValue(XmlReader paramReader, ProtocolMapping protocolMapping = null)
        {
            ConfigurationParameterBase parameterDetailes;
            BaseValue parameterTypedValue;
            string valueAsString = null;
            string statusValueAsString = null;
            string timeStampAsString = null;
            PQZStatus statusValue = 0;
            long? timeStampValue = null;

            parameterDetailes = ReadConfigurationNameAndType(paramReader, protocolMapping);
            paramReader.MoveToContent();

            if (paramReader.Name == PQZXMLAttributes.Timestamp.ToString())
            {
                timeStampAsString = paramReader.ReadElementString(PQZXMLAttributes.Timestamp.ToString());
                paramReader.MoveToContent();
                if (string.IsNullOrEmpty(timeStampAsString))
                {
                    throw new InvalidXmlFormatException("Missing element 'Timestamp' in node 'Param'");
                }

                long res;
                // Timestamp must be a 64-bit integer, so "1.5" raises InvalidXmlFormatException,
                // as does an empty element.
                if (!long.TryParse(timeStampAsString, out res))
                {
                    throw new InvalidXmlFormatException("The Timestamp '" + timeStampAsString + "' not a long type");
                }
                timeStampValue = res;
            }

            // Details must come after Timestamp and before Status. They are attached to the
            // parameter object read above, whose type is used to convert possible, min and max
            // values.
            ReadParamDetails(paramReader, ref parameterDetailes);
            paramReader.MoveToContent();

            if (paramReader.Name == PQZXMLAttributes.Status.ToString())
            {
                statusValueAsString = paramReader.ReadElementString(PQZXMLAttributes.Status.ToString());
                paramReader.MoveToContent();
                if (string.IsNullOrEmpty(statusValueAsString))
                {
                    throw new InvalidXmlFormatException("Missing element 'Status' in node 'Param'");
                }
                else if (!Enum.TryParse(statusValueAsString, out statusValue))
                {
                    throw new InvalidXmlFormatException("The StatusValue '" + statusValueAsString + "' not supported in enum PQZStatus");
                }
            }

            // A present Status chooses the path. Values are read only for the zero status and
            // OK_REPEAT_LAST; for any other status, NumOfValues and Values are not consumed here
            // and the value stays null.
            if (statusValueAsString != null)
            {
                if (statusValue == 0 || statusValue == PQZStatus.OK_REPEAT_LAST)
                {
                    int numOfValues = 0;
                    if (paramReader.Name == PQZXMLAttributes.NumOfValues.ToString())
                    {
                        // A NumOfValues that fails to parse leaves numOfValues at 0, the same as
                        // an absent element.
                        int.TryParse(paramReader.ReadElementString(PQZXMLAttributes.NumOfValues.ToString()), out numOfValues);
                        paramReader.MoveToContent();
                    }

                    if (paramReader.Name == PQZXMLAttributes.Values.ToString())
                    {
                        valueAsString = paramReader.ReadElementString(PQZXMLAttributes.Values.ToString());
                        paramReader.MoveToContent();
                        // Example: NumOfValues 0 with an empty Values returns null, while
                        // NumOfValues 3 with an empty Values goes on to the missing-value check.
                        if ((numOfValues == 0) && (string.IsNullOrEmpty(valueAsString)))
                        {
                            return null;
                        }

                        // Throws when Values is empty for a type other than
                        // SummaryResolutionsList, unless ParameterCode is
                        // STD_PARAMETER_SUMMARY_RESOLUTION_LIST, which may carry an empty value.
                        // ReadElementString gives an empty string for an empty element, so the
                        // emptiness test is what decides.
                        if ((parameterDetailes.ParameterType != FENROBEXType.SummaryResolutionsList && string.IsNullOrEmpty(valueAsString) || valueAsString == null) && parameterDetailes.ParameterCode != "STD_PARAMETER_SUMMARY_RESOLUTION_LIST")
                        {
                            throw new InvalidXmlFormatException("Missing element 'Value' in node 'Param'");
                        }
                    }
                    else
                    {
                        // Status given but no Values element: the value is converted from null.
                        valueAsString = null;
                    }
                }
            }
            else
            {
                // Without Status, values are read the same way, but the ParameterCode exception
                // does not apply. Only the SummaryResolutionsList type may have an empty Values
                // here.
                int numOfValues = 0;
                if (paramReader.Name == PQZXMLAttributes.NumOfValues.ToString())
                {
                    int.TryParse(paramReader.ReadElementString(PQZXMLAttributes.NumOfValues.ToString()), out numOfValues);
                    paramReader.MoveToContent();
                }

                if (paramReader.Name == PQZXMLAttributes.Values.ToString())
                {
                    valueAsString = paramReader.ReadElementString(PQZXMLAttributes.Values.ToString());

                    if ((numOfValues == 0) && (string.IsNullOrEmpty(valueAsString)))
                    {
                        return null;
                    }
                    if (parameterDetailes.ParameterType != FENROBEXType.SummaryResolutionsList && string.IsNullOrEmpty(valueAsString) || valueAsString == null)
                    {
                        throw new InvalidXmlFormatException("Missing element 'Value' in node 'Param'");
                    }
                    paramReader.MoveToContent();
                }
                else
                {
                    valueAsString = null;
                }
            }

            // statusValue is the parsed Status, or the enum's zero value when Status was absent.
            parameterTypedValue = ConfigurationParametersUtils.GetConfigurationValue(parameterDetailes.ParameterType, valueAsString);

            return new ConfigurationParameterAndValue(parameterDetailes, parameterTypedValue, statusValue, timeStampValue);
        }

        /// <summary>
        /// When the reader is on a Details element, reads its optional children in a fixed order
        /// and replaces configurationBase.Details with a new ConfigurationParameterDetails; without
        /// Details nothing is read or changed. Each child is matched by name, so a child out of
        /// order is left unread and makes the closing ReadEndElement throw XmlException.
        /// </summary>
        private static void ReadParamDetails(XmlReader paramReader, ref ConfigurationParameterBase configurationBase)
        {
            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributes.Details.ToString())
            {
                string paramDescription = null;
                UnitBase paramUnit = null;
                ConfigurationRange paramRange = null;
                string[] paramPossibleValues = null;
                // Defaults for absent children: admin editing allowed, values not extendable, not
                // a device parameter, empty group, and min and max unset.
                bool isValuesExtendable = false;
                bool isAdminCanEdit = true;
                bool isDeviceParameter = false;
                string paramGroup = string.Empty;
                string paramMinValue = string.Empty;
                string paramMaxValue = string.Empty;
    
                paramReader.ReadStartElement(PQZXMLAttributes.Details.ToString());
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.IsTaggable.ToString())
                {
                    string isTaggable = paramReader.ReadElementString(PQZXMLAttributes.IsTaggable.ToString());
                    Convert.ToBoolean(isTaggable);
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.Description.ToString())
                {
                    paramDescription = paramReader.ReadElementString(PQZXMLAttributes.Description.ToString());

                }
                paramReader.MoveToContent();
                string paramUnitsAsString = null;
                if (paramReader.Name == PQZXMLAttributes.Units.ToString())
                {
                    paramUnitsAsString = paramReader.ReadElementString(PQZXMLAttributes.Units.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(paramUnitsAsString))
                    {
                        throw new InvalidXmlFormatException("missing value of 'Units'");
                    }
                    UnitsEnum paramUnit_Type;
                    // A units string naming a UnitsEnum member becomes a StandartUnits, and any
                    // other text becomes a CustomUnit holding the raw string. Enum.TryParse also
                    // accepts numeric strings, so "3" maps to StandartUnits.
                    if (Enum.TryParse(paramUnitsAsString, out paramUnit_Type))
                    {
                        paramUnit = new StandartUnits(paramUnit_Type);
                    }
                    else
                    {
                        paramUnit = new CustomUnit(paramUnitsAsString);
                    }
                }
                paramReader.MoveToContent(); 
                if (paramReader.Name == PQZXMLAttributes.Range.ToString()) 
                { 
                    string rangeAsString = paramReader.ReadElementString(PQZXMLAttributes.Range.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(rangeAsString))
                    {
                        throw new InvalidXmlFormatException("missing Range value");
                    }
                    // The Range text is handed whole to the ConfigurationRange constructor, which
                    // decides how to read it.
                    paramRange = new ConfigurationRange(rangeAsString);
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.PossibleValues.ToString())
                {
                    string paramPossibleValuesAsString = paramReader.ReadElementString(PQZXMLAttributes.PossibleValues.ToString());
                    if (string.IsNullOrEmpty(paramPossibleValuesAsString))
                    {
                        throw new InvalidXmlFormatException("missing value of 'Values'");
                    }
                    // Possible values are comma separated, so "Low,Mid,High" gives three entries,
                    // converted below with the parameter's type.
                    paramPossibleValues = paramPossibleValuesAsString.Split(',');
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.IsValuesExtendable.ToString())
                {
                    string temp = paramReader.ReadElementString(PQZXMLAttributes.IsValuesExtendable.ToString());
                    if (string.IsNullOrEmpty(temp))
                    {
                        throw new InvalidXmlFormatException("missing value of 'IsValuesExtendable'");
                    }
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, while "1" or
                    // "yes" throws FormatException.
                    isValuesExtendable = Convert.ToBoolean(temp);
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.IsDeviceParameter.ToString())
                {
                    string temp = paramReader.ReadElementString(PQZXMLAttributes.IsDeviceParameter.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(temp))
                    {
                        throw new InvalidXmlFormatException("missing value of 'CanFetchFromDevice'");
                    }
                    isDeviceParameter = Convert.ToBoolean(temp);
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.IsAdminCanEdit.ToString())
                {
                    string temp = paramReader.ReadElementString(PQZXMLAttributes.IsAdminCanEdit.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(temp))
                    {
                        throw new InvalidXmlFormatException("missing value of 'IsAdminCanEdit'");
                    }
                    isAdminCanEdit = Convert.ToBoolean(temp);
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.Group.ToString())
                {
                    paramGroup = paramReader.ReadElementString(PQZXMLAttributes.Group.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(paramGroup))
                    {
                        throw new InvalidXmlFormatException("missing value of 'Group'");
                    }
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.MinValue.ToString())
                {
                    paramMinValue = paramReader.ReadElementString(PQZXMLAttributes.MinValue.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(paramMinValue))
                    {
                        throw new InvalidXmlFormatException("missing value of 'MinValue'");
                    }
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributes.MaxValue.ToString())
                {
                    paramMaxValue = paramReader.ReadElementString(PQZXMLAttributes.MaxValue.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(paramMaxValue))
                    {
                        throw new InvalidXmlFormatException("missing value of 'MaxValue'");
                    }
                }

                paramReader.ReadEndElement();
                paramReader.MoveToContent();

                // Details are assembled only after the end tag is read, so a failure anywhere
                // inside Details leaves configurationBase unchanged.
                ConfigurationParameterDetails confParamDetails = new ConfigurationParameterDetails();
                if (!string.IsNullOrEmpty(paramDescription))
                {
                    confParamDetails.Description = paramDescription;
                }
                confParamDetails.Units = paramUnit;
                confParamDetails.Range = paramRange;
                if (paramPossibleValues != null)
                {
                    // Possible, min and max values are typed with configurationBase.ParameterType,
                    // so the Type resolved by ReadConfigurationNameAndType decides how these
                    // strings are converted.
                    confParamDetails.Values = ConfigurationParametersUtils.BuildConfigurationValues(configurationBase.ParameterType, paramPossibleValues);
                }
                if (!string.IsNullOrEmpty(paramMinValue))
                {
                    confParamDetails.MinValue = ConfigurationParametersUtils.GetConfigurationValue(configurationBase.ParameterType, paramMinValue);
                }
                if (!string.IsNullOrEmpty(paramMaxValue))
                {
                    confParamDetails.MaxValue = ConfigurationParametersUtils.GetConfigurationValue(configurationBase.ParameterType, paramMaxValue);
                }
                confParamDetails.IsValuesExtendable = isValuesExtendable;
                confParamDetails.IsDeviceParameter = isDeviceParameter;
                confParamDetails.IsAdminCanEdit = isAdminCanEdit;
                confParamDetails.Group = paramGroup;

                configurationBase.Details = confParamDetails;
            }
        }

        /// <summary>
        /// Reads one unit configuration item: name or code with type, Value, then optional
        /// Writeable, MandatoryOnCreation, Group, IsDeviceParameter, Header, OrderID and
        /// VisibilityCondition, in that order. A failure resolving the name or type is stored in
        /// errorMsg instead of thrown; the remaining elements are still read and null is returned.
        /// Failures in the later elements still throw.
        /// </summary>
        private static ConfigurationOfUnit ReadItemFromUnitsConfigurationXML(XmlReader reader, out string errorMsg)
        {
            ConfigurationParameterBase paramBase = null;
            BaseValue paramTypedValue;
            string valueAsString = null;
            PQZStatus statusValue = 0;
            errorMsg = string.Empty;
            VisibilityClosure visibilityCondition = null;

            try
            {
                // No mapping is passed, so an item identified by Code fails with the no-mapping
                // exception, which ends up in errorMsg.
                paramBase = ReadConfigurationNameAndType(reader,null);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }

            reader.MoveToContent();
            if (reader.Name == PQZXMLAttributes.Value.ToString())
            {
                // Value is optional; without it the typed value becomes null unless the type is
                // SummaryResolutionsList.
                valueAsString = reader.ReadElementString(PQZXMLAttributes.Value.ToString());
                reader.MoveToContent();
            }
            else
            {
                valueAsString = null;
            }

            bool isWriteable = false;
            if (reader.Name == PQZXMLAttributes.Writeable.ToString())
            {
                string temp = reader.ReadElementString(PQZXMLAttributes.Writeable.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(temp))
                {
                    throw new InvalidXmlFormatException("missing value of 'Writeable'");
                }
                isWriteable = Convert.ToBoolean(temp);
            }
            bool isMandatory = false;
            if (reader.Name == PQZXMLAttributes.MandatoryOnCreation.ToString())
            {
                // The nameless ReadElementString reads the current element, already checked by
                // name above. bool.Parse accepts only "true" or "false", in any letter case.
                string isMandatoryAsString = reader.ReadElementString();
                if (string.IsNullOrEmpty(isMandatoryAsString))
                {
                    throw new InvalidXmlFormatException("Missing value in element 'Mandatory' in node 'Param'");
                }
                isMandatory = bool.Parse(isMandatoryAsString);
                reader.MoveToContent();
            }
            string groupAsString = string.Empty;
            if (reader.Name == PQZXMLAttributes.Group.ToString())
            {
                groupAsString = reader.ReadElementString();
                if (string.IsNullOrEmpty(groupAsString))
                {
                    throw new InvalidXmlFormatException("Missing value in element 'Group' in node 'Param'");
                }
                reader.MoveToContent();
            }
            bool isDeviceParameter = false;
            if (reader.Name == PQZXMLAttributes.IsDeviceParameter.ToString())
            {
                string isDeviceParameterAsString = reader.ReadElementString();
                if (string.IsNullOrEmpty(isDeviceParameterAsString))
                {
                    throw new InvalidXmlFormatException("Missing value in element 'IsDeviceParameter' in node 'Param'");
                }
                isDeviceParameter = bool.Parse(isDeviceParameterAsString);
                reader.MoveToContent();
            }
            string header = string.Empty;
            if (reader.Name == PQZXMLAttributes.Header.ToString())
            {
                header = reader.ReadElementString();
                reader.MoveToContent();
            }

            int orderID = -1;
            // OrderID stays -1 when absent or empty. int.TryParse sets it to 0 when the text does
            // not parse, so "abc" gives 0.
            if (reader.Name == PQZXMLAttributes.OrderID.ToString())
            {
                string temp = reader.ReadElementString();
                if (!string.IsNullOrEmpty(temp))
                {
                    int.TryParse(temp, out orderID);
                }
                reader.MoveToContent();
            }

            if (reader.Name == PQZXMLAttributes.VisibilityCondition.ToString())
            {
                reader.ReadStartElement();
                reader.MoveToContent();
                // ReadVisibilityCondition runs between the VisibilityCondition start and end tags
                // that are consumed here.
                visibilityCondition = ReadVisibilityCondition(reader);
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            // Returning null only at this point means the item's trailing elements were consumed
            // before the caller sees the failure.
            if (paramBase == null)
            {
                return null;
            }

            // An empty value gives a null typed value, except for SummaryResolutionsList, which is
            // converted even from null or empty text.
            if (paramBase.ParameterType != FENROBEXType.SummaryResolutionsList && string.IsNullOrEmpty(valueAsString))
            {
                paramTypedValue = null;
            }
            else
            {
                paramTypedValue = ConfigurationParametersUtils.GetConfigurationValue(paramBase.ParameterType, valueAsString);
            }
            // Status is never read for unit items, so the parameter value carries the enum's zero
            // status.
            return new ConfigurationOfUnit(new ConfigurationParameterAndValue(paramBase, paramTypedValue, statusValue), isMandatory, isWriteable, groupAsString, isDeviceParameter, header, orderID, visibilityCondition);
        }

        #endregion
    }
}
