/*
 * Turns the FENROBEX message model into XML text: requests, responses, bursts, keep-alives,
 * identify messages, configuration parameters, measurements, events, statistics and PQDIF record
 * summaries. Element names come from the names of PQZXMLAttributes enum members. Each public
 * method that returns a string builds an XmlTextWriter over a MemoryStream, picks UTF-8 or UTF-16
 * from isUTF8, passes the writer to private writers that add elements in a fixed order, and then
 * decodes the bytes back into a string. Message writers send each record, by its runtime type, to
 * a per-record writer that emits a Data element. Those writers share converters for parameter
 * lists, parameter/value containers and value formatting. When a ProtocolMapping is supplied,
 * parameter names are replaced by codes looked up in that mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Gateway;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using TelroLor;
using System.Text;

using System.Xml;

namespace FENROBEX.PQZxml
{
    /// <summary>
    /// The class holds no mutable static state. Every method works only on its arguments and on a
    /// writer it creates or receives, so the output depends only on the objects passed in.
    /// </summary>
    public static class PQZxmlWriter
    {

        /// <summary>
        /// Entry point for any records container: picks one document writer by the container's
        /// runtime type and returns the whole XML document as a string. changeBoolToNumber and
        /// protocolMapping are passed through to the record writers; the keep-alive and nothing
        /// writers ignore them.
        /// </summary>
        public static string WriteMessage(FENROBEXRecordsContainer ContainerObject, bool isUTF8, ProtocolMapping protocolMapping = null,  bool changeBoolToNumber = false)
        {
            string ret = null;
            // The type tests run top to bottom and the first match wins, so a container type that
            // derived from one of the listed types would be written by that earlier branch.
            if (ContainerObject is FENROBEXRequest)
            {
                ret = WriteRequestTo_XML(ContainerObject as FENROBEXRequest, isUTF8, changeBoolToNumber,protocolMapping);
            }
            else if (ContainerObject is FENROBEXKeepAlive)
            {
                ret = WriteMessageKeepAlive(ContainerObject as FENROBEXKeepAlive, isUTF8);

            }
            else if (ContainerObject is FENROBEXNotingMessage)
            {
                ret = WriteNothingMessage(isUTF8);
            }
            else if (ContainerObject is FENROBEXBurstMessage)
            {
                ret = WriteBurstTo_XML(ContainerObject as FENROBEXBurstMessage, isUTF8, changeBoolToNumber,protocolMapping);
            }
            else if (ContainerObject is FENROBEXResponse)
            {
                ret = WriteResponseTo_XML(ContainerObject as FENROBEXResponse, isUTF8, changeBoolToNumber,protocolMapping);
            }
            else
            {
                // Fallback for every other FENROBEXRecordsContainer. A new container subtype added
                // without its own branch is silently written as a plain Records document.
                ret = WriteRecordsContainerTo_XML(ContainerObject, isUTF8, changeBoolToNumber,protocolMapping);
            }
            return ret;
        }


        /// <summary>
        /// Identify messages have their own entry point because they are not records containers;
        /// each of the two kinds produces a small standalone document holding only a few scalar
        /// fields.
        /// </summary>
        public static string WriteMessageIdentify(IdentifyBase identifyObject, bool isUTF8)
        {
            string ret;
            if (identifyObject is IdentifyRequest)
            {
                ret = WriteIdentifyRequestToXML(identifyObject as IdentifyRequest, isUTF8);
            }
            else if (identifyObject is IdentifyResponse)
            {
                ret = WriteIdentifyResponseToXML(identifyObject as IdentifyResponse, isUTF8);
            }
            else
            {
                // Any IdentifyBase that is neither a request nor a response, including null, ends
                // up here, because both type tests fail.
                throw new Exception("This function can handle only Identify Request or Response");
            }
            return ret;
        }


        /// <summary>
        /// Produces a complete document with an XML declaration, whose KeepAlive root holds the
        /// timeout in milliseconds and the sender id, each written with its default ToString.
        /// </summary>
        public static string WriteMessageKeepAlive(FENROBEXKeepAlive keepAlive, bool isUTF8)
        {

            if (keepAlive != null)
            {
                Encoding encoding;
                // The stream is not disposed explicitly; disposing the XmlTextWriter below closes
                // it, and the bytes are then taken with ToArray.
                var stream = new MemoryStream();
                if (isUTF8)
                {
                    encoding = new UTF8Encoding();
                }
                else
                {
                    encoding = new UnicodeEncoding();

                }
                // Disposing the writer flushes and closes the MemoryStream; MemoryStream.ToArray
                // still returns the buffered bytes after the stream is closed, which is why every
                // method here reads the result only after the using block.
                using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
                {
                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.KeepAlive.ToString());
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.TimeOut.ToString(), keepAlive.TimeOutInMilliseconds.ToString());
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.SenderID.ToString(), keepAlive.SenderID.ToString());
                    
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndDocument();
                }
                // StreamReader defaults to UTF-8 and recognises the byte order mark that a default
                // UnicodeEncoding writes, so both choices of isUTF8 decode to the same characters.
                // The flag mainly changes the encoding name in the XML declaration.
                return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();

            }
            // Only a null keepAlive reaches this line, because any non-null instance returns
            // inside the block above.
            throw new Exception("This function can handle only FENROBEXKeepAlive message");
        }


        /// <summary>
        /// Produces a document with an XML declaration and an empty Nothing root element; nothing
        /// from the message object is needed.
        /// </summary>
        public static string WriteNothingMessage(bool isUTF8)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();

            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Nothing.ToString());
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }

            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }


        /// <summary>
        /// Produces an XML fragment with no declaration: one Item element holding the parameter's
        /// name or mapped code, its type for non-standard parameters, and details for custom
        /// parameters only.
        /// </summary>
        public static string WriteConfigurationParameterBase(ConfigurationParameterBase param, bool isUTF8, ProtocolMapping protocolMapping = null)
        {

            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();

            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {

                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Item.ToString());
                // The false/true arguments skip details on standard parameters but allow them on
                // custom ones; no timestamp is written because null is passed.
                ConvertParameterNameAndTypeToXml(param, xmlTextWriter, null, false,true, protocolMapping);
                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Produces a single Item fragment with the parameter name or code, then the status and,
        /// for OK statuses, the value count and values.
        /// </summary>
        public static string WriteConfigurationParameterAndValue(ConfigurationParameterAndValue paramValue, bool isUTF8, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                WriteConfigurationParamterAndValue(xmlTextWriter, paramValue, protocolMapping);
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Produces a Parameters fragment with NumOfParameters followed by one Item per entry in
        /// container order. No configuration timestamps are written, and details appear only for
        /// standard parameters when writeDetails is true.
        /// </summary>
        public static string WriteParameterAndValueContainer(ConfigurationParameterAndValueContainer container, bool isUTF8 = false, bool writeDetails = false, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                ConvertConfiugrationParameterAndValueContainerWithStatusToXML(container, false, xmlTextWriter, writeDetails,protocolMapping);
                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Merges the parameters of container into an existing task configuration XML string by
        /// text editing instead of parsing. It raises the task's NumOfParameters count by
        /// container.Count and appends the container's Item elements. It relies on taskConfigXML
        /// having the exact layout this class writes; no other layout is recognised.
        /// </summary>
        public static string UpdateTaskConfigurations(string taskConfigXML, ConfigurationParameterAndValueContainer container, bool isUTF8, bool writeDetails, ProtocolMapping protocolMapping = null)
        {
            // The container is serialized with the same encoding flag, so the appended text
            // matches the form that WriteParameterAndValueContainer produces on its own.
            string configContainerXML = WriteParameterAndValueContainer(container, isUTF8, writeDetails, protocolMapping);

            // The final 13 characters of the task XML are dropped before any index is searched, so
            // all the positions below refer to this shortened text.
            taskConfigXML = taskConfigXML.Remove(taskConfigXML.Length - 13, 13);

            int numOfParser = 0;
            // The count text is taken to start 17 characters past the index of the opening
            // NumOfParameters tag and to end at the closing tag. If the opening tag is missing,
            // IndexOf gives -1 and the start becomes 16.
            var indexOfSTR = taskConfigXML.IndexOf("<" + PQZXMLAttributes.NumOfParameters.ToString() + ">") + 17;
            var indexOfNum = taskConfigXML.IndexOf("</" + PQZXMLAttributes.NumOfParameters.ToString() + ">");
            // If the text between the tags is not an integer, int.TryParse sets numOfParser to 0,
            // so the new count becomes just container.Count.
            int.TryParse(taskConfigXML.Substring(indexOfSTR, indexOfNum - indexOfSTR), out numOfParser);

            // Example: a task XML with NumOfParameters 3 and a container of 2 parameters gives a
            // count of 5 after this line.
            numOfParser += container.Count;

            // The old digits are removed and the new count is inserted at the same start index, so
            // the text around the number keeps its position.
            taskConfigXML = taskConfigXML.Remove(indexOfSTR, indexOfNum - indexOfSTR);
            taskConfigXML = taskConfigXML.Insert(indexOfSTR, numOfParser.ToString());
            string numOfParamsEndTag = "</" + PQZXMLAttributes.NumOfParameters.ToString() + ">";
            // Everything in the container XML up to and including its own closing NumOfParameters
            // tag is cut. This leaves its Item elements and whatever follows them, so the
            // container's own count is never copied.
            configContainerXML = configContainerXML.Remove(0, configContainerXML.IndexOf(numOfParamsEndTag) + numOfParamsEndTag.Length);
            // The remaining container text, including its closing Parameters tag, is appended to
            // the shortened task XML, and that text becomes the result.
            taskConfigXML = taskConfigXML + configContainerXML;

            return taskConfigXML;
        }

        /// <summary>
        /// Produces a GatewayConfiguration fragment with two sections, GatewayCommon and
        /// GatewayComponent. Each section starts with its own NumOfParameters count, followed by
        /// one Item per parameter with name or code and type, in collection order.
        /// </summary>
        public static string WriteGatewayConfiguration(GatewayConfiguration gatewayconfiguration, bool isUTF8, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {

                xmlTextWriter.WriteStartElement(PQZXMLAttributes.GatewayConfiguration.ToString());
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.GatewayCommon.ToString());
                // Each section's count comes from its own collection's Count, so a reader can size
                // each list before reading its items.
                xmlTextWriter.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), gatewayconfiguration.CommonConfiguration.Count.ToString());
                foreach (ConfigurationParameterBase param in gatewayconfiguration.CommonConfiguration)
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    ConvertParameterNameAndTypeToXml(param, xmlTextWriter, null, false,true, protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement(PQZXMLAttributes.GatewayComponent.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), gatewayconfiguration.ComponentConfiguration.Count.ToString());
                foreach (ConfigurationParameterBase param in gatewayconfiguration.ComponentConfiguration)
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    ConvertParameterNameAndTypeToXml(param, xmlTextWriter, null, false,true, protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Builds the list into an in-memory stream with custom-parameter details always on. The
        /// stream is then read back as a string, which works after the stream has been closed.
        /// </summary>
        public static string WriteConfigurationParametersList(IEnumerable<ConfigurationParameterBase> configurations, bool writeDetalisOnStandrdParameters, bool isUTF8)
        {
            MemoryStream stream = new MemoryStream();
            WriteConfigurationParametersListToStream(configurations, stream, writeDetalisOnStandrdParameters, true,isUTF8);
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        

        /// <summary>
        /// Writes a Parameters fragment straight into a caller-supplied stream. Disposing the
        /// writer at the end closes sm, so the caller cannot write more to it afterwards. It can
        /// still read a MemoryStream's bytes with ToArray.
        /// </summary>
        public static void WriteConfigurationParametersListToStream(
            IEnumerable<ConfigurationParameterBase> configurations,
            Stream sm,
            bool writeDetalisOnStandrdParameters,
            bool writeDetalisOnCustomParameters,
            bool isUTF8)
        {
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            // No XML declaration is written; the writer starts at the stream's current position
            // with the Parameters element.
            using (var writer = new XmlTextWriter(sm, encoding))
            {

                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                // configurations is enumerated twice, once for Count() and once for the loop, so a
                // lazily generated sequence must yield the same items both times for the count to
                // match the Items written.
                writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), configurations.Count().ToString());
                foreach (ConfigurationParameterBase param in configurations)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    // No protocolMapping is passed, so every parameter is written by name, never
                    // by code.
                    ConvertParameterNameAndTypeToXml(param, writer, null, writeDetalisOnStandrdParameters, writeDetalisOnCustomParameters);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Produces a Parameters fragment with one Item per dictionary entry, in dictionary order.
        /// Each Item carries the parameter's name and type and a Values element holding the key's
        /// list of values joined by commas. There is no NumOfParameters element here.
        /// </summary>
        public static string WriteConfigurationAndValues(Dictionary<ConfigurationParameterBase, List<BaseValue>> configurationAndValues, bool isUTF8)
        {
            var stream = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (var writer = new XmlTextWriter(stream, encoding))
            {

                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                foreach (var keyValuePair in configurationAndValues)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Item.ToString());

                    ConvertParameterNameAndTypeToXml(keyValuePair.Key, writer, null, false, true);

                    // Null entries are skipped and each other value is followed by a comma.
                    // Example: values 1, null, 3 give "1,3," and the trailing comma is trimmed
                    // below, leaving "1,3".
                    StringBuilder sb = new StringBuilder();
                    foreach (BaseValue val in keyValuePair.Value)
                    {
                        if (val != null)
                        {
                            sb.Append(val.ToString());
                            sb.Append(",");
                        }
                    }
                    // The length check keeps the trim from running on an empty builder. An empty
                    // or all-null list writes an empty Values element.
                    if (sb.Length > 0)
                        sb.Remove(sb.Length - 1, 1);

                    writer.WriteElementString(PQZXMLAttributes.Values.ToString(), sb.ToString());

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }


        /// <summary>
        /// Produces a single Item fragment naming one measurement parameter, always by its built
        /// code because no mapping is passed.
        /// </summary>
        public static string WriteMeasurementsParameter(MeasurementParameterBase parameter, bool isUTF8)
        {
            var stream = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (var writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                WriteMeasurementParameterID(writer, parameter);
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }


        /// <summary>
        /// Produces only a Details fragment with units name, description and name, written through
        /// WriteMesurmenParameterDetails.
        /// </summary>
        public static string WriteMeasurementsParameterDetails(MeasurmentsParameterDetails parameterDetails, bool isUTF8)
        {
            var stream = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var writer = new XmlTextWriter(stream, encoding))
            {
                WriteMesurmenParameterDetails(writer, parameterDetails);
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Produces a full document with a declaration and an Items root holding one Item per
        /// custom measurement parameter. It calls the private writer overload of the same name,
        /// which takes an XmlWriter.
        /// </summary>
        public static string WriteCustomMeasurmentsParameters(List<CustomMeasurementParameter> customParameters, bool isUTF8)
        {
            MemoryStream stream = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Items.ToString());

                // This call resolves to the private overload that takes an XmlWriter, not to this
                // string-returning method.
                WriteCustomMeasurmentsParameters(xmlTextWriter, customParameters);

                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();

        }

        /// <summary>
        /// Produces the AdditionalData fragment for a system event. It returns an empty string for
        /// PQ events, and also for system events that have no message and no configuration
        /// arguments.
        /// </summary>
        public static string WriteEventAdditionalData(EventBase ev, bool isUTF8, ProtocolMapping protocolMapping = null)
        {

            string ret = string.Empty;
            // PQ events are excluded here, so a PQ event's AdditionalData text is only written
            // inside a full event element by WriteEventToXML.
            if (ev is PQEvent)
            {
                return ret;
            }
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                // Any event that is not a PQEvent is treated as a SystemEvent; the early return
                // inside the using block still disposes the writer.
                SystemEvent evT = ev as SystemEvent;
                if (string.IsNullOrEmpty(evT.Message) && evT.ConfigurationArgs.Count == 0)
                {
                    return ret;
                }
                // Calls the private overload, which for a SystemEvent wraps the message and
                // configuration arguments in an AdditionalData element.
                WriteEventAdditionalData(ev, xmlTextWriter, protocolMapping);
            }

            ret = new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
            return ret;
        }

        /// <summary>
        /// Wraps a plain string in an AdditionalData element. A null or empty input produces an
        /// empty result string, because nothing is written to the stream.
        /// </summary>
        public static string WriteEventAdditionalData(string pqAdditionalData, bool isUTF8, ProtocolMapping protocolMapping = null)
        {
            string ret = string.Empty;
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
              
                // Nothing is written for empty input, so the stream stays empty and the reader
                // below returns an empty string.
                if (!string.IsNullOrEmpty(pqAdditionalData))
                {
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.AdditionalData.ToString(), pqAdditionalData);
                }

            }

            ret = new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
            return ret;
        }



        /// <summary>
        /// Produces an Event fragment in the basic structure, which leaves out the detailed fields
        /// (object id, status, mask, generated-by, note, attachments) and writes timing, class,
        /// severity and, for PQ events, their measurement fields.
        /// </summary>
        public static string WriteEvent(EventBase eventBase, bool isUTF8)
        {

            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Event.ToString());
                // No protocolMapping is passed, so system-event configuration arguments inside
                // additional data are written by name.
                WriteEventToXML(eventBase, EventRequestTypeEnum.BASIC_EVENT_STRUCTURE, xmlTextWriter);
                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Produces an Events fragment with one Event per configuration struct, each holding id,
        /// name and the required measurement parameters, in list order.
        /// </summary>
        public static string WriteEventConfigurationStruct(List<EventConfigurationStruct> eventsConfigs, bool isUTF8)
        {

            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Events.ToString());

                foreach (EventConfigurationStruct ev in eventsConfigs)
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Event.ToString());
                    ConvertListOfEventConfigurationStructToXml(ev, xmlTextWriter);
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the unit configuration list into a caller-supplied stream, always as UTF-16.
        /// Disposing the writer closes sm.
        /// </summary>
        public static void WriteUnitConfigurations(List<ConfigurationOfUnit> unitConfigurations, Stream sm)
        {
            // Unlike most writers here, this one has no encoding flag; the stream always receives
            // UTF-16 bytes.
            var encoding = new UnicodeEncoding();

            using (var writer = new XmlTextWriter(sm, encoding))
            {

                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                foreach (ConfigurationOfUnit unitConfiguration in unitConfigurations)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    // Both detail flags are false, so no Details element is written for any
                    // parameter, standard or custom.
                    ConvertParameterNameAndTypeToXml(unitConfiguration.configurationAndValue.ConfigurationParameter, writer, null, false,false);
                    // Missing values and NoValue instances both leave out the Value element
                    // entirely, instead of writing an empty one.
                    if (unitConfiguration.configurationAndValue.ConfigurationValue != null && !(unitConfiguration.configurationAndValue.ConfigurationValue is NoValue))
                    {
                        string strVal = unitConfiguration.configurationAndValue.ConfigurationValue.ToString();
                        writer.WriteElementString(PQZXMLAttributes.Value.ToString(), strVal);
                    }
                    writer.WriteElementString(PQZXMLAttributes.Writeable.ToString(), unitConfiguration.IsWriteable.ToString());
                    writer.WriteElementString(PQZXMLAttributes.MandatoryOnCreation.ToString(), unitConfiguration.IsMandatoryOnCreations.ToString());
                    // Group is optional and is written only when it is non-empty; the three
                    // boolean fields are always written as True or False.
                    if (!string.IsNullOrEmpty(unitConfiguration.Group))
                        writer.WriteElementString(PQZXMLAttributes.Group.ToString(), unitConfiguration.Group);
                    writer.WriteElementString(PQZXMLAttributes.IsDeviceParameter.ToString(), unitConfiguration.IsDeviceParameter.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Produces a PQDIFRecordsInfo fragment, always as UTF-16, with the file name, the error
        /// flag under Status, the error message, and then one PQDIFRecordInfo element per record.
        /// </summary>
        public static string PQDIFRecordsToXML(PQDifRecordIfoContainer PQDIFRecords)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            encoding = new UnicodeEncoding();

            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.PQDIFRecordsInfo.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.Name.ToString(), PQDIFRecords.PQDIFName);
                // Status holds the isError boolean as True or False, so True here means an error,
                // not success.
                xmlTextWriter.WriteElementString(PQZXMLAttributes.Status.ToString(), PQDIFRecords.isError.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.Message.ToString(), PQDIFRecords.ErrorMessage);
                foreach (var record in PQDIFRecords.Records)
                {
                    WritePQDIFRecord(xmlTextWriter, record);
                }
                xmlTextWriter.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }
        #region internal functions

        /// <summary>
        /// Writes one PQDIF record with its name, start and end time (default ToString formatting),
        /// its parameters and whether it contains events.
        /// </summary>
        public static void WritePQDIFRecord(XmlWriter writer, PQDifRecordInfo record)
        {
            writer.WriteStartElement(PQZXMLAttributes.PQDIFRecordInfo.ToString());
            writer.WriteElementString(PQZXMLAttributes.Name.ToString(), record.Name);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), record.StartTime.ToString());
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), record.EndTime.ToString());
            // A null mapping makes the parameter list use names, not codes.
            ConvertListOfMeasurementParameterBaseToXml(record.Parameters, writer, null);
            writer.WriteElementString(PQZXMLAttributes.PQDIFEventsRecord.ToString(), record.IsContainsEvents.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a document whose Records root holds one Record per container record. It is the
        /// fallback for container types that WriteMessage does not recognise, and it writes no id,
        /// sender or priority.
        /// </summary>
        private static string WriteRecordsContainerTo_XML(FENROBEXRecordsContainer ContainerObject, bool isUTF8,bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();

            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Records.ToString());
                foreach (FENROBEXRecordBase record in ContainerObject.GetRecords())
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Record.ToString());
                    WriteRecordToXML(record, xmlTextWriter, changeBoolToNumber,protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }


        /// <summary>
        /// Writes the common header of every record (Type, optional ObjectID and Username) into the
        /// Record element that the caller opened, then passes the record to the one writer that
        /// matches its runtime type.
        /// </summary>
        private static void WriteRecordToXML(FENROBEXRecordBase record, XmlWriter writer, bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            // The record's own type enum is mapped to the XML record type first, so the Type
            // element holds the XML name, not the internal one.
            XMLRecordType xmlType = ConvertXMLRecordType.ToXMLRecordType(record.RecordType);
            writer.WriteElementString(PQZXMLAttributes.Type.ToString(), xmlType.ToString());


            // The id is written only when it has a value other than Guid.Empty, in "N" format,
            // which is 32 hex digits with no hyphens.
            if (record.ObjectID != null && record.ObjectID != Guid.Empty)
            {
                if (record.ObjectID != null)
                {
                    writer.WriteElementString(PQZXMLAttributes.ObjectID.ToString(), record.ObjectID.Value.ToString("N"));
                }

            }

            if (!string.IsNullOrEmpty(record.UserName))
            {
                writer.WriteElementString(PQZXMLAttributes.Username.ToString(), record.UserName);
            }

            // The first matching branch wins, so where one record type is also another (a
            // push-events record cast to the events type below, for example), the more specific
            // test has to stay above the general one.
            if (record is GetBaseConfigurationRecord)
            {
                WriteGetBaseConfigurationRequestToXML(record as GetBaseConfigurationRecord, writer, protocolMapping);
            }
            else if (record is GetInstantConfigurationRecord)
            {
                WriteGetInstantConfigurationRequestToXML(record as GetInstantConfigurationRecord, writer,protocolMapping);
            }
            else if (record is SetInstantConfigurationRecord)
            {
                WriteSetInstantConfigurationRequestToXML(record as SetInstantConfigurationRecord, writer,changeBoolToNumber, protocolMapping);
            }
            else if (record is GetInstantDataRecord)
            {
                WriteGetInstantDataRecordRequestToXML(record as GetInstantDataRecord, writer,protocolMapping);
            }
            else if (record is ObjectsRequestRecord)
            {
                WriteObjectsRequestToXML(record as ObjectsRequestRecord, writer,protocolMapping);
            }
            else if (record is OperationRequestRecord)
            {
                WriteOperationRequestToXML(record as OperationRequestRecord, writer,changeBoolToNumber,protocolMapping);
            }
            else if (record is GetPushEventsRecord)
            {
                WriteGetPushEventsRecordToXML(record as GetPushEventsRecord, writer,protocolMapping);
            }
            else if (record is GetEventsRecord)
            {
                WriteGetEventRecordToXML(record as GetEventsRecord, writer,protocolMapping);
            }
            else if (record is GetStatisticsRecord)
            {
                WriteGetStatisticsRecordToXML(record as GetStatisticsRecord, writer,protocolMapping);
            }
            else if (record is GetBaseDataRecord)
            {
                WriteGetBaseDataRecordToXML(record as GetBaseDataRecord, writer, protocolMapping);
            }
            else if (record is SetBaseDataRecord)
            {
                WriteSetBaseDataRecord(record as SetBaseDataRecord, writer, protocolMapping);
            }
            else if (record is GetBasePQZRecord)
            {
                WriteGetBasePQZRecord(record as GetBasePQZRecord, writer);
            }

            //responses
            else if (record is BaseConfigurationRecord)
            {
                WriteBaseConfigurationRecordToXML(record as BaseConfigurationRecord, writer,protocolMapping);
            }
            else if (record is InstantConfigurationRecord)
            {
                WriteInstantConfigurationResponseToXML(record as InstantConfigurationRecord, writer,protocolMapping);
            }
            else if (record is ObjectsResponseRecord)
            {
                WriteObjectsResponseToXML(record as ObjectsResponseRecord, writer,protocolMapping);
            }
            else if (record is OperationResponseRecord)
            {
                WriteOperationResponseToXML(record as OperationResponseRecord, writer,protocolMapping);
            }
            else if (record is PushEventsRecord)
            {
                WritePushEventsRecordToXML(record as PushEventsRecord, writer,protocolMapping);
            }
            else if (record is EventsRecord)
            {
                WriteEventsRecordToXML(record as EventsRecord, writer,protocolMapping);
            }
            else if (record is StatisticsRecord)
            {
                WriteStatisticsRecord(record as StatisticsRecord, writer,protocolMapping);
            }
            else if (record is BaseDataRecord)
            {
                WriteBaseDataRecordToXML(record as BaseDataRecord, writer,protocolMapping);
            }
            else if (record is InstantDataRecord)
            {
                WriteInstantDataRecordToXML(record as InstantDataRecord, writer,protocolMapping);
            }
            else if (record is ErrorRecord)
            {
                WriteErrorRecordToXML(record as ErrorRecord, writer);
            }
            else
            {
                // A record whose type is in none of the branches stops the whole message with an
                // exception; the document built so far is discarded because the exception leaves
                // the using block.
                throw new Exception("Not implemented record type");
            }
        }

        /// <summary>
        /// Produces a Req document holding only the identify id, written with its default ToString.
        /// </summary>
        private static string WriteIdentifyRequestToXML(IdentifyRequest identifyRequest, bool isUTF8)
        {

            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Req.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.ID.ToString(), identifyRequest.ID.ToString());
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }
        /// <summary>
        /// Writes a full request document: optional ID and SenderInfo, optional SessionID, the
        /// upper-cased Priority, and then one Record per record in the order GetRecords returns
        /// them.
        /// </summary>
        private static string WriteRequestTo_XML(FENROBEXRequest Req, bool isUTF8,bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Req.ToString());
                // An empty request id is left out entirely; a non-empty one uses the 32-hex-digit
                // "N" format, while SessionID below uses the default hyphenated format.
                if (Req.ID != Guid.Empty)
                {
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.ID.ToString(), Req.ID.ToString("N"));
                }
                // SenderInfo is written when any one of the three sender fields is set, and then
                // all three child elements appear, even those whose value is null.
                if (Req.SenderName != null || Req.SenderVendor != null || Req.SenderVersion != null)
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.SenderInfo.ToString());
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.Name.ToString(), Req.SenderName);
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.Vendor.ToString(), Req.SenderVendor);
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.ProductVersion.ToString(), Req.SenderVersion);
                    xmlTextWriter.WriteEndElement();
                }
                if (Req.SessionID != Guid.Empty)
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.SessionID.ToString(), Req.SessionID.ToString());

                // Priority is always written, in upper case. Example: a priority enum member named
                // High is written as HIGH.
                xmlTextWriter.WriteElementString(PQZXMLAttributes.Priority.ToString(), Req.RequestPriority.ToString().ToUpper());
                foreach (FENROBEXRecordBase record in Req.GetRecords())
                {

                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Record.ToString());
                    WriteRecordToXML(record, xmlTextWriter, changeBoolToNumber, protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes a Data element with a start time, an end time and the events-only flag. The
        /// record's raw times are wrapped in PQZDateTime values before they are converted to
        /// strings.
        /// </summary>
        private static void WriteGetBasePQZRecord(GetBasePQZRecord record, XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());

            // Unlike SetBaseDataRecord, which already holds PQZDateTime values, this record's
            // times have to be wrapped in the PQZDateTime constructor first.
            TelroLor.PQZDateTime st = new TelroLor.PQZDateTime(record.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(st));

            TelroLor.PQZDateTime et = new TelroLor.PQZDateTime(record.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(et));

            writer.WriteElementString(PQZXMLAttributes.IsEventsOnly.ToString(), record.IsEventsOnly.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the same Data layout as a base data response, but with no Status and no database
        /// time range: start and end time, then timestamps and parameters only when their lists are
        /// non-empty.
        /// </summary>
        private static void WriteSetBaseDataRecord(SetBaseDataRecord record, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());

            TelroLor.PQZDateTime st = record.StartTime;
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(st));

            TelroLor.PQZDateTime et = record.EndTime;
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(et));



            // Empty timestamp or measurement lists leave out their whole wrapper element, so a
            // reader must treat Timestamps and Parameters as optional.
            if (record.DataTimeStamps.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Timestamps.ToString());
                ConvertListOfPQZDateTimeToXml(record.DataTimeStamps, writer);
                writer.WriteEndElement();
            }

            if (record.MeasurementContainer.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                WriteMesurmenParameterAndValuestContainerOfBaseDataToXML(record.MeasurementContainer, writer, protocolMapping);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the list of measurement parameters requested for instant data inside
        /// Data/Parameters, with codes when a mapping is supplied.
        /// </summary>
        private static void WriteGetInstantDataRecordRequestToXML(GetInstantDataRecord requestRecord, XmlWriter writer,ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertListOfMeasurementParameterBaseToXml(requestRecord.Parameters, writer, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a push-events session command. Every command carries its upper-cased name and the
        /// push session id; only a session request adds the full event query (type, time range,
        /// filters and limits).
        /// </summary>
        private static void WriteGetPushEventsRecordToXML(GetPushEventsRecord requestRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.Command.ToString(), requestRecord.Command.ToString().ToUpper());
            writer.WriteElementString(PQZXMLAttributes.SessionID.ToString(), requestRecord.PushSessionID.ToString());
            // The casts below treat the push record as a GetEventsRecord, so for a session request
            // the record must be a GetEventsRecord instance or the cast throws.
            if (requestRecord.Command == PushEventCommand.Session_Request)
            {
                writer.WriteElementString(PQZXMLAttributes.EventRequestType.ToString(), ((GetEventsRecord)requestRecord).EventRequestType.ToString());

                string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(((GetEventsRecord)requestRecord).StartTime);
                writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);

                string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(((GetEventsRecord)requestRecord).EndTime);
                writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);

                if (((GetEventsRecord)requestRecord).FiltersGroupCount > 0)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Filtering.ToString());
                    writer.WriteElementString(PQZXMLAttributes.NumOfFilterGroups.ToString(), ((GetEventsRecord)requestRecord).FiltersGroupCount.ToString());
                    foreach (FiltersGroup filterGroup in ((GetEventsRecord)requestRecord).Filters.FilterGroups)
                    {
                        WriteFilterGroup(writer, filterGroup);
                    }
                    writer.WriteEndElement();
                }
                // Limiting is written only when MaxAllowedEvents is positive. A value of 0 means
                // no limit element at all, not a limit of zero events.
                if (((GetEventsRecord)requestRecord).MaxAllowedEvents > 0)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Limiting.ToString());
                    writer.WriteElementString(PQZXMLAttributes.MaxNumOfEvents.ToString(), ((GetEventsRecord)requestRecord).MaxAllowedEvents.ToString());
                    writer.WriteElementString(PQZXMLAttributes.Type.ToString(), ((GetEventsRecord)requestRecord).LimitType.ToString());
                    writer.WriteElementString(PQZXMLAttributes.Segmentation.ToString(), ((GetEventsRecord)requestRecord).SeparationType.ToString().ToUpper());
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes one FilterGroup with its filter count, followed by one Filter element per filter,
        /// each holding a type and a values string.
        /// </summary>
        private static void WriteFilterGroup(XmlWriter writer, FiltersGroup filterGroup)
        {
            writer.WriteStartElement(PQZXMLAttributes.FilterGroup.ToString());
            writer.WriteElementString(PQZXMLAttributes.NumOfFilters.ToString(), filterGroup.FiltersCount.ToString());
            foreach (var filter in filterGroup.GetAllFilters())
            {
                writer.WriteStartElement(PQZXMLAttributes.Filter.ToString());
                WriteFilterEvent(writer, filter);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an event query in the same layout as a push session request, minus the command
        /// and session id. Filtering and limiting are optional and depend on their counts.
        /// </summary>
        private static void WriteGetEventRecordToXML(GetEventsRecord requestRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {

            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.EventRequestType.ToString(), requestRecord.EventRequestType.ToString());

            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);

            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);

            // Filtering is left out when there are no filter groups. The group loop here writes
            // the same elements as WriteFilterGroup, just inline.
            if (requestRecord.FiltersGroupCount > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Filtering.ToString());
                writer.WriteElementString(PQZXMLAttributes.NumOfFilterGroups.ToString(), requestRecord.FiltersGroupCount.ToString());
                foreach (FiltersGroup filterGroup in requestRecord.Filters.FilterGroups)
                {
                    writer.WriteStartElement(PQZXMLAttributes.FilterGroup.ToString());
                    writer.WriteElementString(PQZXMLAttributes.NumOfFilters.ToString(), filterGroup.FiltersCount.ToString());
                    foreach (var filter in filterGroup.GetAllFilters())
                    {
                        writer.WriteStartElement(PQZXMLAttributes.Filter.ToString());
                        WriteFilterEvent(writer, filter);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

            }
            // The segmentation type is upper-cased while the limit type is not, so readers have to
            // match each one in its own case.
            if (requestRecord.MaxAllowedEvents > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Limiting.ToString());
                writer.WriteElementString(PQZXMLAttributes.MaxNumOfEvents.ToString(), requestRecord.MaxAllowedEvents.ToString());
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), requestRecord.LimitType.ToString());
                writer.WriteElementString(PQZXMLAttributes.Segmentation.ToString(), requestRecord.SeparationType.ToString().ToUpper());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each filter contributes its type and a values string; the format of that string is left
        /// to the filter's own ValuesToString.
        /// </summary>
        private static void WriteFilterEvent(XmlWriter writer, FilterBase filter)
        {
            writer.WriteElementString(PQZXMLAttributes.Type.ToString(), filter.FilterType.ToString());
            writer.WriteElementString(PQZXMLAttributes.Values.ToString(), filter.ValuesToString());
        }
        /// <summary>
        /// Writes a statistics request: time range, the shared statistics flags, the range count,
        /// the low and high percentages, and then each parameter with its own low and high range.
        /// </summary>
        private static void WriteGetStatisticsRecordToXML(GetStatisticsRecord requestRecord, XmlWriter writer,ProtocolMapping protocolMapping)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);

            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);

            // The request and StatisticsRecord both use WriteStatisticsFlags, so the five flag
            // elements appear in the same order in both.
            WriteStatisticsFlags(requestRecord.CalculationType, requestRecord.StatisticMode, requestRecord.AutoDetectRange, requestRecord.AutoRoundRange, requestRecord.IncludeFlaggedData, writer);
            writer.WriteElementString(PQZXMLAttributes.NumOfRanges.ToString(), requestRecord.NumOfRanges.ToString());
            // Invariant culture keeps '.' as the decimal mark whatever the machine's locale.
            // Example: 95.5 is written as "95.5", never "95,5".
            writer.WriteElementString(PQZXMLAttributes.PercentageLow.ToString(), requestRecord.PercentageLow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.PercentageHigh.ToString(), requestRecord.PercentageHigh.ToString(System.Globalization.CultureInfo.InvariantCulture));

            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), requestRecord.Parameters.Count.ToString());
            foreach (StatisticsMeasurementParameter param in requestRecord.Parameters)
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameter.ToString());
                WriteMeasurementParameterID(writer, param.Parameter,protocolMapping);
                writer.WriteElementString(PQZXMLAttributes.LowRange.ToString(), param.LowRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString(PQZXMLAttributes.HighRange.ToString(), param.HighRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }



        /// <summary>
        /// Writes an operation request: its type, then the operation's parameters with their values
        /// but without statuses, converting booleans to 0/1 when changeBoolToNumber is set.
        /// </summary>
        private static void WriteOperationRequestToXML(OperationRequestRecord requestRecord, XmlWriter writer,bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.OperationType.ToString(), requestRecord.OperationType.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertParameterAndValueContainerWithoutStatusToXML(requestRecord.OperationConfiguration, writer,changeBoolToNumber, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an objects query: object type and filter type, an optional filter configuration,
        /// and an optional list of extra configurations to return for each object that matches.
        /// </summary>
        private static void WriteObjectsRequestToXML(ObjectsRequestRecord requestRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.ObjectType.ToString(), requestRecord.ObjectsType.ToString());
            writer.WriteElementString(PQZXMLAttributes.FilterType.ToString(), requestRecord.FilterType.ToString());
            // The filter configuration is written when a filter is chosen, and also for physical
            // components even with NoFilter, so those requests always carry the element.
            if (requestRecord.FilterType != ObjectFilterType.NoFilter || requestRecord.ObjectsType == ObjectType.physicalComponents)
            {
                writer.WriteStartElement(PQZXMLAttributes.ObjectsFilterConfiguration.ToString());
                ConvertParameterAndValueContainerWithoutStatusToXML(requestRecord.ObjectsFilterConfiguration, writer,false, protocolMapping);
                writer.WriteEndElement();
            }
            // Extra configurations are written only when some were requested, so an empty list
            // leaves out the whole ObjectsAditionalConfiguration element.
            if (requestRecord.RequestedConfigurationsForFilteredObjects.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.ObjectsAditionalConfiguration.ToString());
                ConvertListOfConfigurationParameterBaseToXml(requestRecord.RequestedConfigurationsForFilteredObjects, writer, protocolMapping);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes the parameters and values to set, without statuses; changeBoolToNumber controls
        /// whether BOOL values go out as 0/1.
        /// </summary>
        private static void WriteSetInstantConfigurationRequestToXML(SetInstantConfigurationRecord requestRecord, XmlWriter writer,bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertParameterAndValueContainerWithoutStatusToXML(requestRecord.ConfigurationParameters, writer,changeBoolToNumber, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a base configuration query: time range, the all-configuration and only-changes
        /// flags, and a list of parameters only when not every configuration is requested.
        /// </summary>
        private static void WriteGetBaseConfigurationRequestToXML(GetBaseConfigurationRecord requestRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.StartTime));
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(requestRecord.EndTime));
            writer.WriteElementString(PQZXMLAttributes.IsAllConfiguration.ToString(), requestRecord.IsAllConfigurationNeeded.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsOnlyChangesNeeded.ToString(), requestRecord.IsOnlyChangesNeeded.ToString());
            // When IsAllConfigurationNeeded is true the Parameters element is left out, so any
            // parameters stored on the record are not sent.
            if (!requestRecord.IsAllConfigurationNeeded)
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                ConvertListOfConfigurationParameterBaseToXml(requestRecord.Parameters.ToList(), writer, protocolMapping);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

        }
        /// <summary>
        /// Writes the configuration parameters whose instant values are requested; standard ones
        /// are joined into one Item and custom ones get one Item each.
        /// </summary>
        private static void WriteGetInstantConfigurationRequestToXML(GetInstantConfigurationRecord requestRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertListOfConfigurationParameterBaseToXml(requestRecord.RequestedParameters.ToList(), writer, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a base data query. Time range, calculation type, IsRTA and FlaggingApproach are
        /// always present. Most other fields appear only when they differ from a "not set" value,
        /// and the parameter list comes last.
        /// </summary>
        private static void WriteGetBaseDataRecordToXML(GetBaseDataRecord record, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());

            PQZDateTime st = new PQZDateTime(record.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(st));

            PQZDateTime et = new PQZDateTime(record.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(et));

            writer.WriteElementString(PQZXMLAttributes.CalculationType.ToString(), record.CalculationType.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsRTA.ToString(), record.IsRTA.ToString());


            // 0 means no wished number of points, so the element is left out.
            if (record.WhishedPoints != 0)
            {
                writer.WriteElementString(PQZXMLAttributes.WishedNumOfPoints.ToString(), record.WhishedPoints.ToString());
            }
            // long.MinValue works as the "no UTC offset" marker; any other value, including 0, is
            // written.
            if (record.UTCOffset != long.MinValue)
            {
                writer.WriteElementString(PQZXMLAttributes.UTCOffset.ToString(), record.UTCOffset.ToString());
            }

            // Flagged influencing events are written only when a filter exists and holds at least
            // one filter.
            if (record.Filter != null && record.Filter.FiltersCount > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.FlaggedInfluencingEvents.ToString());
                // With group filters the whole group goes out through WriteFilterGroup. Without
                // them only class ranges are sent, taken from the group's first filter.
                if (record.SupportGroupFilters)
                {
                    writer.WriteElementString(PQZXMLAttributes.IsGroupEventFilter.ToString(), true.ToString());
                    WriteFilterGroup(writer, record.Filter);
                }
                else
                {
                    // FiltersCount > 0 was checked above, and First() relies on GetAllFilters
                    // having an element. If that first filter is not a ClassFilter, no Ranges
                    // element is written.
                    ClassFilter filter = record.Filter.GetAllFilters().First() as ClassFilter;
                    if (filter != null)
                    {
                        writer.WriteStartElement(PQZXMLAttributes.Ranges.ToString());
                        var l = filter.MinMaxValueList;
                        writer.WriteElementString(PQZXMLAttributes.NumOfRanges.ToString(), l.Count.ToString());
                        foreach (var item in l)
                        {
                            var paItem = item as MinMaxPair<ushort>;
                            // Each range is written as a separate ClassRange element, and
                            // NumOfRanges above gives how many to expect.
                            writer.WriteElementString(PQZXMLAttributes.ClassRange.ToString(), paItem.ToString());
                        }
                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }
            // Only a true value is written, so a reader has to take a missing IsMaxNumOfPoints as
            // false. IsMondayFirstDay below follows the same rule.
            if (record.IsMaxNumOfPoints)
            {
                writer.WriteElementString(PQZXMLAttributes.IsMaxNumOfPoints.ToString(), record.IsMaxNumOfPoints.ToString());
            }
            if (record.TimeZoneID.HasValue)
            {
                writer.WriteElementString(PQZXMLAttributes.TimeZoneID.ToString(), record.TimeZoneID.Value.ToString());
            }
            if (record.IsMondayStartOfWeek)
            {
                writer.WriteElementString(PQZXMLAttributes.IsMondayFirstDay.ToString(), record.IsMondayStartOfWeek.ToString());
            }

            writer.WriteElementString(PQZXMLAttributes.FlaggingApproach.ToString(), record.FlaggingApproach.ToString());

            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertListOfMeasurementParameterBaseToXml(record.Parameters, writer, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Produces a Resp document with the identify id, product version, server guid and status,
        /// all with default ToString formatting.
        /// </summary>
        private static string WriteIdentifyResponseToXML(IdentifyResponse identifyResponse, bool isUTF8)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Resp.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.ID.ToString(), identifyResponse.ID.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.ProductVersion.ToString(), identifyResponse.ProductVersion.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.ServerGuid.ToString(), identifyResponse.ServerGuid.ToString());
                xmlTextWriter.WriteElementString(PQZXMLAttributes.Status.ToString(), identifyResponse.Status.ToString());
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }
        /// <summary>
        /// Writes a full response document: an optional ID in "N" format, then one Record per
        /// record. Unlike requests, responses carry no sender, session or priority.
        /// </summary>
        private static string WriteResponseTo_XML(FENROBEXResponse Resp, bool isUTF8,bool changeBoolToNumber,ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Resp.ToString());
                if (Resp.ID != Guid.Empty)
                {
                    xmlTextWriter.WriteElementString(PQZXMLAttributes.ID.ToString(), Resp.ID.ToString("N"));
                }
                
                foreach (FENROBEXRecordBase record in Resp.GetRecords())
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Record.ToString());
                    WriteRecordToXML(record, xmlTextWriter, changeBoolToNumber, protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes a Burst document that holds only Record elements, in GetRecords order, with no id
        /// or header fields.
        /// </summary>
        private static string WriteBurstTo_XML(FENROBEXBurstMessage Burst, bool isUTF8, bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            Encoding encoding;
            var stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }     
            using (var xmlTextWriter = new XmlTextWriter(stream, encoding))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(PQZXMLAttributes.Burst.ToString());
                foreach (FENROBEXRecordBase record in Burst.GetRecords())
                {
                    xmlTextWriter.WriteStartElement(PQZXMLAttributes.Record.ToString());
                    WriteRecordToXML(record, xmlTextWriter, changeBoolToNumber, protocolMapping);
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// An error record holds only its status inside Data.
        /// </summary>
        private static void WriteErrorRecordToXML(ErrorRecord responseRecord, XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.ErrorStatus.ToString(), responseRecord.Status.ToString());
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes instant measurement values, or an empty Data element when the container is null
        /// or empty.
        /// </summary>
        private static void WriteInstantDataRecordToXML(InstantDataRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            // A null container is allowed here and gives an empty Data element; base data records
            // check only Count.
            if (responseRecord.MeasurementContainer != null && responseRecord.MeasurementContainer.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                WriteMesurmenParameterAndValuetContainerForInstantDataToXML(responseRecord.MeasurementContainer, writer, protocolMapping);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }



        /// <summary>
        /// Writes a push-events response. Every command carries its upper-cased name and session
        /// id; only Session_Request_OK adds the status, query echo, counts and events.
        /// </summary>
        private static void WritePushEventsRecordToXML(PushEventsRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.ResponseToCommand.ToString(), responseRecord.Command.ToString().ToUpper());
            writer.WriteElementString(PQZXMLAttributes.SessionID.ToString(), responseRecord.sessionID.ToString());
            // The casts below treat the push response as an EventsRecord, so an OK session
            // response must be an EventsRecord instance.
            if (responseRecord.Command == PushEventCommand.Session_Request_OK)
            {
                writer.WriteElementString(PQZXMLAttributes.Status.ToString(), ((EventsRecord)responseRecord).Status.ToString());
                writer.WriteElementString(PQZXMLAttributes.EventRequestType.ToString(), ((EventsRecord)responseRecord).EventRequestType.ToString());
                string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(((EventsRecord)responseRecord).StartTime);
                writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
                string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(((EventsRecord)responseRecord).EndTime);
                writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);
                // EventsFiltered carries NumberOfEntireEvents, while NumOfEvents below counts only
                // the events in this record, so the two can differ.
                writer.WriteElementString(PQZXMLAttributes.EventsFiltered.ToString(), ((EventsRecord)responseRecord).NumberOfEntireEvents.ToString());

                var eventsContainer = ((EventsRecord)responseRecord).GetEventsContainer();
                writer.WriteStartElement(PQZXMLAttributes.Events.ToString());
                writer.WriteElementString(PQZXMLAttributes.NumOfEvents.ToString(), eventsContainer.Count.ToString());
                if (eventsContainer.Count > 0)
                {
                    foreach (EventBase currEvent in eventsContainer.GetAllEvents())
                    {
                        writer.WriteStartElement(PQZXMLAttributes.Event.ToString());
                        WriteEventToXML(currEvent, ((EventsRecord)responseRecord).EventRequestType, writer, protocolMapping);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an events response: status, request type, time range, the total count, then the
        /// events in the structure given by the record's EventRequestType.
        /// </summary>
        private static void WriteEventsRecordToXML(EventsRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), responseRecord.Status.ToString());
            writer.WriteElementString(PQZXMLAttributes.EventRequestType.ToString(), responseRecord.EventRequestType.ToString());

            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);
            writer.WriteElementString(PQZXMLAttributes.EventsFiltered.ToString(), responseRecord.NumberOfEntireEvents.ToString());

            // Every event in the record is written using the same requested structure, so one
            // record cannot mix basic and detailed events.
            var eventsContainer = responseRecord.GetEventsContainer();
            writer.WriteStartElement(PQZXMLAttributes.Events.ToString());
            writer.WriteElementString(PQZXMLAttributes.NumOfEvents.ToString(), eventsContainer.Count.ToString());
            if (eventsContainer.Count > 0)
            {
                foreach (EventBase currEvent in eventsContainer.GetAllEvents())
                {
                    writer.WriteStartElement(PQZXMLAttributes.Event.ToString());
                    WriteEventToXML(currEvent, responseRecord.EventRequestType, writer, protocolMapping);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Writes the child elements of one event into an Event element that the caller opened.
        /// Which fields appear depends on the requested structure and on whether the event is a
        /// PQEvent. Additional data always comes last.
        /// </summary>
        public static void WriteEventToXML(EventBase currEvent, EventRequestTypeEnum eventStructure, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            // All three detailed structures add the object id, status, GeneratedBy and, when
            // non-empty, Note and Attachments; the basic structure skips these.
            if (eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE || eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION || eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
            {
                writer.WriteElementString(PQZXMLAttributes.ObjectID.ToString(), currEvent.ObjectID.ToString());
                writer.WriteElementString(PQZXMLAttributes.Status.ToString(), currEvent.Status.ToString());
                // The two mask-aggregation variants add the Mask flag, and IsAggregated is added
                // only for PQ events.
                if (eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION || eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                {
                    writer.WriteElementString(PQZXMLAttributes.Mask.ToString(), currEvent.IsMask.ToString());
                    if (currEvent is PQEvent)
                    {
                        PQEvent pqEvT = currEvent as PQEvent;
                        writer.WriteElementString(PQZXMLAttributes.IsAggregated.ToString(), pqEvT.IsAggregated.ToString());
                    }
                }
                writer.WriteElementString(PQZXMLAttributes.GeneratedBy.ToString(), currEvent.GeneratedBy);
                if ( !string.IsNullOrEmpty(currEvent.Note) )
                {
                    writer.WriteElementString(PQZXMLAttributes.Note.ToString(), currEvent.Note);
                }
                if (!string.IsNullOrEmpty(currEvent.Attachments))
                {
                    writer.WriteElementString(PQZXMLAttributes.Attachments.ToString(), currEvent.Attachments);
                }
                
            }
            // A zero system or device index is taken as unset and left out.
            if (currEvent.SystemIndex != 0)
            {
                writer.WriteElementString(PQZXMLAttributes.SystemIndex.ToString(), currEvent.SystemIndex.ToString());
            }
            if (currEvent.DeviceIndex != 0)
            {
                writer.WriteElementString(PQZXMLAttributes.DeviceIndex.ToString(), currEvent.DeviceIndex.ToString());
            }

            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(currEvent.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(currEvent.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);

            // Duration is written as total seconds with invariant culture. Example: a TimeSpan of
            // 1.5 seconds gives "1.5".
            double tmpD = currEvent.Duration.TotalSeconds;

            writer.WriteElementString(PQZXMLAttributes.DurationSecs.ToString(), tmpD.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.Class.ToString(), currEvent.Class.ToString());
            writer.WriteElementString(PQZXMLAttributes.Severity.ToString(), currEvent.Severity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (currEvent is PQEvent)
            {
                PQEvent pqEvT = currEvent as PQEvent;
                writer.WriteElementString(PQZXMLAttributes.UserTag.ToString(), pqEvT.UserTag.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString(PQZXMLAttributes.ConfigID.ToString(), pqEvT.ConfigurationID.ToString());
                writer.WriteElementString(PQZXMLAttributes.Value.ToString(), pqEvT.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString(PQZXMLAttributes.Deviation.ToString(), pqEvT.Deviation.ToString(System.Globalization.CultureInfo.InvariantCulture));

                string tmp = pqEvT.ChannelsToString();
                if (!String.IsNullOrEmpty(tmp))
                {
                    writer.WriteElementString(PQZXMLAttributes.Channels.ToString(), tmp);
                }

                tmp = pqEvT.NetworksToString();
                if (!string.IsNullOrEmpty(tmp))
                {
                    writer.WriteElementString(PQZXMLAttributes.Networks.ToString(), tmp);
                }

                tmp = pqEvT.FeedersToString();
                if (!string.IsNullOrEmpty(tmp))
                {
                    writer.WriteElementString(PQZXMLAttributes.Feeders.ToString(), tmp);
                }

                // Null phase values still produce an element, but an empty one, so VoltagePhases
                // and CurrentPhases are always present for PQ events.
                if (pqEvT.VoltagePhases == null)
                {
                    writer.WriteElementString(PQZXMLAttributes.VoltagePhases.ToString(), string.Empty);
                }
                else
                {
                    writer.WriteElementString(PQZXMLAttributes.VoltagePhases.ToString(), pqEvT.VoltagePhases.ToString());
                }

                if (pqEvT.CurrentPhases == null)
                {
                    writer.WriteElementString(PQZXMLAttributes.CurrentPhases.ToString(), string.Empty);
                }
                else
                {
                    writer.WriteElementString(PQZXMLAttributes.CurrentPhases.ToString(), pqEvT.CurrentPhases.ToString());
                }

                writer.WriteElementString(PQZXMLAttributes.ActivateThreshold.ToString(), pqEvT.ActivateThreshold.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // EventSource is written only for the structure that asks for it, as the byte
                // value of its enum. .Value means a nullable EventSource must have a value at this
                // point.
                if (eventStructure == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                {
                    writer.WriteElementString(PQZXMLAttributes.EventSource.ToString(), ((byte)pqEvT.EventSource.Value).ToString());
                }

                writer.WriteElementString(PQZXMLAttributes.Description.ToString(), pqEvT.Description.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // Additional data is added after all other fields for every structure.
            WriteEventAdditionalData(currEvent, writer, protocolMapping);
            
        }

        /// <summary>
        /// PQ events contribute their AdditionalData string as plain text when it is non-empty. Any
        /// other event is treated as a SystemEvent and gets a structured AdditionalData element
        /// only when it has a message or configuration arguments.
        /// </summary>
        private static void WriteEventAdditionalData(EventBase currEvent, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            if (currEvent is PQEvent)
            {
                PQEvent tmp = currEvent as PQEvent;
                if (!string.IsNullOrEmpty(tmp.AdditionalData))
                {
                    writer.WriteElementString(PQZXMLAttributes.AdditionalData.ToString(), tmp.AdditionalData.ToString());
                }
            }
            else
            {
                // The `as` cast yields null for an event that is neither a PQEvent nor a
                // SystemEvent.
                SystemEvent se = currEvent as SystemEvent;
                if ( !string.IsNullOrEmpty(se.Message) || se.ConfigurationArgs.Count > 0)
                {
                    WriteSystemEventAditionalData(writer, se, protocolMapping);
                }
            }
        }
        /// <summary>
        /// Opens the AdditionalData wrapper in every case. Callers check first that there is a
        /// message or arguments, so an empty wrapper is not written.
        /// </summary>
        private static void WriteSystemEventAditionalData(XmlWriter writer, SystemEvent ev, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.AdditionalData.ToString());
      
                if (!string.IsNullOrEmpty(ev.Message))
                {
                    writer.WriteElementString(PQZXMLAttributes.Message.ToString(), ev.Message);
                }
         
                // Configuration arguments are written without statuses and without bool-to-number
                // conversion.
                if (ev.ConfigurationArgs.Count > 0)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Configurations.ToString());
                    ConvertParameterAndValueContainerWithoutStatusToXML(ev.ConfigurationArgs, writer,false, protocolMapping);
                    writer.WriteEndElement();
                }
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes a statistics response: time range, the shared flags, the range count, then a
        /// Values element. Each result in it is written in regular or wave-cycle format, chosen by
        /// its runtime type.
        /// </summary>
        private static void WriteStatisticsRecord(StatisticsRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);
            WriteStatisticsFlags(responseRecord.CalculationType, responseRecord.StatisticMode, responseRecord.AutoDetectRange,
                responseRecord.AutoRoundRange, responseRecord.IncludeFlaggedData, writer);
            writer.WriteElementString(PQZXMLAttributes.NumOfRanges.ToString(), responseRecord.NumOfRanges.ToString());

            writer.WriteStartElement(PQZXMLAttributes.Values.ToString());
            // NumOfValues counts every entry in StatisticsValues, including any that match neither
            // type below and therefore produce no Value element.
            writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), responseRecord.StatisticsValues.Count.ToString());

            // Results of any other runtime type are skipped without output.
            foreach (var statisticValues in responseRecord.StatisticsValues)
            {
                RegularStatisticParameterValue regulars = statisticValues as RegularStatisticParameterValue;

                if (regulars != null)
                {
                    WriteRegularStatisticParameter(regulars, protocolMapping, ref writer);
                }
                else
                {
                    WaveCycleStatisticParameterValue waveCycleValue = statisticValues as WaveCycleStatisticParameterValue;
                    if (waveCycleValue != null)
                    {
                        WriteWaveCycStatisticsParameter(waveCycleValue, protocolMapping, ref writer);
                    }
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one wave-cycle result. Status, parameter id and format tag are always written.
        /// Info and data follow only for an OK status.
        /// </summary>
        private static void WriteWaveCycStatisticsParameter(WaveCycleStatisticParameterValue waveCycStatVal, ProtocolMapping protocolMapping, ref XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.Value.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), waveCycStatVal.Status.ToString());
            WriteMeasurementParameterID(writer, waveCycStatVal.Parameter, protocolMapping);
            writer.WriteElementString(PQZXMLAttributes.StatisticsDataFormat.ToString(), StatisticsDataFormat.WaveCyc.ToString());
            // A status other than OK closes the Value element right here, so failed results carry
            // no info or data.
            if (waveCycStatVal.Status != PQZStatus.OK)
            {
                writer.WriteEndElement();
                return;
            }
            WriteWaveCycStatParamInfo(waveCycStatVal.Info, ref writer);
            // The data is joined with commas and no comma after the last item. Example: [1.5, 2,
            // 3] gives "1.5,2,3". At least one item is assumed, because the last one is read by
            // index.
            List<float> data = waveCycStatVal.ConvertDataToListFormat();
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < data.Count - 1; i++)
            {
                builder.Append(data[i].ToString());
                builder.Append(",");
            }
            builder.Append(data[data.Count - 1].ToString());
            writer.WriteElementString(PQZXMLAttributes.Data.ToString(), builder.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the wave-cycle info block: format, nominal, the largest bucket index, the min and
        /// max range, and the number of wave samples, each with default formatting.
        /// </summary>
        private static void WriteWaveCycStatParamInfo(WaveCycleStatisticMeasurmentInfo waveCycleStatisticMeasurmentInfo, ref XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.WaveCycStatInfo.ToString());

            writer.WriteElementString(PQZXMLAttributes.Format.ToString(), waveCycleStatisticMeasurmentInfo.Format.ToString());
            writer.WriteElementString(PQZXMLAttributes.Nominal.ToString(), waveCycleStatisticMeasurmentInfo.Nominal.ToString());
            writer.WriteElementString(PQZXMLAttributes.MaxPossibleBucketIndex.ToString(), waveCycleStatisticMeasurmentInfo.MaxPossibleBucketIndex.ToString());
            writer.WriteElementString(PQZXMLAttributes.MaxRange.ToString(), waveCycleStatisticMeasurmentInfo.MaxRange.ToString());
            writer.WriteElementString(PQZXMLAttributes.MinRange.ToString(), waveCycleStatisticMeasurmentInfo.MinRange.ToString());
            writer.WriteElementString(PQZXMLAttributes.NumOfWaveSamples.ToString(), waveCycleStatisticMeasurmentInfo.NumOfWaveSamples.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one regular statistics result. For an OK status it adds global and range
        /// summaries, the low and high range, and the sub-range counts as a comma-joined list.
        /// </summary>
        private static void WriteRegularStatisticParameter(RegularStatisticParameterValue statisticParam, ProtocolMapping protocolMapping, ref XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.Value.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), statisticParam.Status.ToString());
            WriteMeasurementParameterID(writer, statisticParam.Parameter, protocolMapping);
            writer.WriteElementString(PQZXMLAttributes.StatisticsDataFormat.ToString(), StatisticsDataFormat.Regular.ToString());
            // As with wave-cycle results, any status other than OK ends the Value element after
            // the format tag.
            if (statisticParam.Status != PQZStatus.OK)
            {
                writer.WriteEndElement();
                return;
            }
            WriteStaticsticInfo(statisticParam.GlobalStatistics, writer, PQZXMLAttributes.GlobalStatisticsInfo);
            WriteStaticsticInfo(statisticParam.RangeStatistics, writer, PQZXMLAttributes.RangeStatisticsInfo);
            writer.WriteElementString(PQZXMLAttributes.LowRange.ToString(), statisticParam.LowRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.HighRange.ToString(), statisticParam.HighRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
            StringBuilder sb = new StringBuilder();
            // Each value except the last is cast to float and formatted with invariant culture.
            // Example: counts 10, 20, 5 give "10,20,5". A null or empty list writes an empty
            // CountSubRanges element.
            if (statisticParam.Values != null && statisticParam.Values.Count > 0)
            {
                for (int i = 0; i < statisticParam.Values.Count - 1; i++)
                {
                    float tmpFloat = (float)statisticParam.Values[i];
                    sb.Append(tmpFloat.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append(",");
                }
                sb.Append(statisticParam.Values[statisticParam.Values.Count - 1]);
            }
            writer.WriteElementString(PQZXMLAttributes.CountSubRanges.ToString(), sb.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one statistics summary under the element name passed in, so the same layout
        /// serves both GlobalStatisticsInfo and RangeStatisticsInfo.
        /// </summary>
        private static void WriteStaticsticInfo(StatisticsMeasurementInfo statisticInfo, XmlWriter writer, PQZXMLAttributes attribute)
        {
            writer.WriteStartElement(attribute.ToString());
            writer.WriteElementString(PQZXMLAttributes.Count.ToString(), statisticInfo.Count.ToString());
            writer.WriteElementString(PQZXMLAttributes.AvgValue.ToString(), statisticInfo.AvgValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.MinValue.ToString(), statisticInfo.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.MaxValue.ToString(), statisticInfo.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.StandardDeviation.ToString(), statisticInfo.StdDeviation.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.PercentageLowValue.ToString(), statisticInfo.PercentageLowValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.PercentageHighValue.ToString(), statisticInfo.PercentageHighValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(PQZXMLAttributes.CountFlagged.ToString(), statisticInfo.CountFlagged.ToString());
            writer.WriteElementString(PQZXMLAttributes.CountPreviousValues.ToString(), statisticInfo.CountPreviousValues.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The five flags shared by the statistics request and response, written in a fixed order
        /// with enum names and True/False values.
        /// </summary>
        private static void WriteStatisticsFlags(CalculationTypeEnum calculationType, GetStatisticModeEnum statisticMode, bool autoDetectRange, bool autoRoundRange
            ,bool includeFlaggedData, XmlWriter writer)
        {
            writer.WriteElementString(PQZXMLAttributes.CalculationType.ToString(), calculationType.ToString());
            writer.WriteElementString(PQZXMLAttributes.Mode.ToString(), statisticMode.ToString());
            writer.WriteElementString(PQZXMLAttributes.AutoRange.ToString(), autoDetectRange.ToString());
            writer.WriteElementString(PQZXMLAttributes.AutoRound.ToString(), autoRoundRange.ToString());
            writer.WriteElementString(PQZXMLAttributes.IncludeFlaggedData.ToString(), includeFlaggedData.ToString());
        }


        /// <summary>
        /// Writes an operation result: status, operation type, then each resulting parameter with
        /// its status. Details come from the record's own flag, and configuration timestamps are
        /// never written.
        /// </summary>
        private static void WriteOperationResponseToXML(OperationResponseRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), responseRecord.Status.ToString());
            writer.WriteElementString(PQZXMLAttributes.OperationType.ToString(), responseRecord.OperationType.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertConfiugrationParameterAndValueContainerWithStatusToXML(responseRecord.OperationConfigurationResult, false, writer,responseRecord.IsWirteParameterDetailes, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an objects response: status, object type and filter type, then one Component per
        /// object with its id and, if there are any, its parameters with statuses.
        /// </summary>
        private static void WriteObjectsResponseToXML(ObjectsResponseRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), responseRecord.Status.ToString());
            writer.WriteElementString(PQZXMLAttributes.ObjectType.ToString(), responseRecord.ObjectsType.ToString());
            writer.WriteElementString(PQZXMLAttributes.FilterType.ToString(), responseRecord.FilterType.ToString());
            writer.WriteStartElement(PQZXMLAttributes.ComponentsAndConfigurations.ToString());
            // Although named NumOfParameters, this element holds the number of components
            // (dictionary entries), not the number of parameters.
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), responseRecord.ObjectsAndConfigurations.Count.ToString());
            foreach (var pair in responseRecord.ObjectsAndConfigurations)
            {
                writer.WriteStartElement(PQZXMLAttributes.Component.ToString());
                writer.WriteElementString(PQZXMLAttributes.ComponentID.ToString(), pair.Key.ToString());
                // A component with no configurations gets only its ComponentID, without an empty
                // Parameters element.
                if(pair.Value.Count > 0)
                {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                ConvertConfiugrationParameterAndValueContainerWithStatusToXML(pair.Value, false, writer,false, protocolMapping);
                writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a base configuration response: time range, then one ConfigByTime per timestamp
        /// key, each holding that moment's parameters with statuses.
        /// </summary>
        private static void WriteBaseConfigurationRecordToXML(BaseConfigurationRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());

            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(responseRecord.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);
            writer.WriteStartElement(PQZXMLAttributes.ConfigsByTime.ToString());
            // The count is the number of distinct timestamps in the dictionary, and the loop
            // writes exactly one ConfigByTime for each.
            var numOfConfigs = responseRecord.TimeToConfigurationContainerDictionary.Keys.Count;
            writer.WriteElementString(PQZXMLAttributes.NumOfConfigsByTime.ToString(), numOfConfigs.ToString());
            foreach (var keyValuePairConfigPerTime in responseRecord.TimeToConfigurationContainerDictionary)
            {
                writer.WriteStartElement(PQZXMLAttributes.ConfigByTime.ToString());
                writer.WriteElementString(PQZXMLAttributes.Timestamp.ToString(), ConfigurationParametersUtils.ConvertPQZDateTimeToString(keyValuePairConfigPerTime.Key));
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                ConvertConfiugrationParameterAndValueContainerWithStatusToXML(keyValuePairConfigPerTime.Value, false, writer,false, protocolMapping);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Instant configuration is the one response that passes true for writeTimeStampOfConfig,
        /// so each Item carries its own configuration timestamp.
        /// </summary>
        private static void WriteInstantConfigurationResponseToXML(InstantConfigurationRecord responseRecord, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertConfiugrationParameterAndValueContainerWithStatusToXML(responseRecord.Configuration, true, writer,false, protocolMapping);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a base data response: status, requested and database time ranges, then timestamps
        /// and parameters when present.
        /// </summary>
        private static void WriteBaseDataRecordToXML(BaseDataRecord record, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteStartElement(PQZXMLAttributes.Data.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), record.Status.ToString());

            string startTime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(record.StartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTime.ToString(), startTime);
            string endtime = ConfigurationParametersUtils.ConvertPQZDateTimeToString(record.EndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTime.ToString(), endtime);

            // The database range is written next to the requested range, so a reader can compare
            // what was asked for with what the store holds.
            string startTimeDb = ConfigurationParametersUtils.ConvertPQZDateTimeToString(record.DBStartTime);
            writer.WriteElementString(PQZXMLAttributes.StartTimeDB.ToString(), startTimeDb);
            string endtimeDb = ConfigurationParametersUtils.ConvertPQZDateTimeToString(record.DBEndTime);
            writer.WriteElementString(PQZXMLAttributes.EndTimeDB.ToString(), endtimeDb);

            if (record.DataTimeStamps.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Timestamps.ToString());
                ConvertListOfPQZDateTimeToXml(record.DataTimeStamps, writer);
                writer.WriteEndElement();
            }

            if (record.MeasurementContainer.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
                WriteMesurmenParameterAndValuestContainerOfBaseDataToXML(record.MeasurementContainer, writer, protocolMapping);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a ResultStatus element that holds only a Status.
        /// </summary>
        private static void WriteResponseResultToXML(PQZStatus status, XmlWriter writer)
        {
            writer.WriteStartElement(PQZXMLAttributes.ResultStatus.ToString());
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), status.ToString());
            writer.WriteEndElement();
        }

        #region Converters

        /// <summary>
        /// Writes NumOfParameters and then one Item per parameter, holding its name or code, its
        /// timestamp when set, and its values without any status. Parameters with a null value, or
        /// with zero values, get an Item with no value elements.
        /// </summary>
        private static void ConvertParameterAndValueContainerWithoutStatusToXML(ConfigurationParameterAndValueContainer container, XmlWriter writer,bool changeBoolToNumber, ProtocolMapping protocolMapping = null)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), container.Count.ToString());
            foreach (ConfigurationParameterAndValue paramVal in container)
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                ConvertParameterNameAndTypeToXml(paramVal.ConfigurationParameter, writer, paramVal.Timestamp, false, true, protocolMapping);
                // NumOfValues is written only for a non-null value with at least one value, so a
                // reader cannot assume every Item has it.
                if (paramVal.ConfigurationValue != null)
                {
                    int numOfVal = paramVal.ConfigurationValue.GetNumOfValues();

                    if (numOfVal != 0)
                    {
                        writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), numOfVal.ToString());
                        string valuesAsStr;
                        // With changeBoolToNumber, a BOOL value whose text is "false" in any
                        // letter case becomes "0" and any other text becomes "1". Example: "True"
                        // gives "1".
                        if (paramVal.ConfigurationParameter.ParameterType == FENROBEXType.BOOL && changeBoolToNumber)
                        {
                            if (paramVal.ConfigurationValue.ToString().ToLower() == "false")
                            {
                                valuesAsStr = "0";
                            }
                            else
                            {
                                valuesAsStr = "1";
                            }

                        }
                        else
                        {
                            valuesAsStr = paramVal.ConfigurationValue.ToString();
                        }
                        
                        // An empty value string keeps NumOfValues but leaves out Values.
                        if (!string.IsNullOrEmpty(valuesAsStr))
                        {
                            writer.WriteElementString(PQZXMLAttributes.Values.ToString(), valuesAsStr);
                        }
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the Details block for a configuration parameter, or nothing when Details is null.
        /// Description, units, range, possible values, group and min/max are optional; the three
        /// boolean flags are always present.
        /// </summary>
        private static void WriteParametersDetailsToXML(ConfigurationParameterBase CurrParameter, XmlWriter writer)
        {
            if (CurrParameter.Details == null)
            {
                return;
            }
            writer.WriteStartElement(PQZXMLAttributes.Details.ToString());
            if (!string.IsNullOrEmpty(CurrParameter.Details.Description))
            {
                writer.WriteElementString(PQZXMLAttributes.Description.ToString(), CurrParameter.Details.Description.ToString());
            }
            if (CurrParameter.Details.Units != null)
            {
                writer.WriteElementString(PQZXMLAttributes.Units.ToString(), CurrParameter.Details.Units.Name);
            }
            if (CurrParameter.Details.Range != null)
            {
                writer.WriteElementString(PQZXMLAttributes.Range.ToString(), CurrParameter.Details.Range.ToString());
            }
            // Possible values are joined with commas. Example: values 1, 2, 3 give "1,2,3". The
            // list must be non-empty, because Last() is called after the loop.
            if (CurrParameter.Details.Values != null && CurrParameter.Details.Values.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < CurrParameter.Details.Values.Count - 1; i++)
                {
                    BaseValue val = CurrParameter.Details.Values[i];
                    sb.Append(val.ToString());
                    sb.Append(",");
                }
                sb.Append(CurrParameter.Details.Values.Last().ToString());
                writer.WriteElementString(PQZXMLAttributes.PossibleValues.ToString(), sb.ToString());
            }
            writer.WriteElementString(PQZXMLAttributes.IsValuesExtendable.ToString(), CurrParameter.Details.IsValuesExtendable.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsDeviceParameter.ToString(), CurrParameter.Details.IsDeviceParameter.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsAdminCanEdit.ToString(), CurrParameter.Details.IsAdminCanEdit.ToString());
            if (!string.IsNullOrEmpty(CurrParameter.Details.Group))
            {
                writer.WriteElementString(PQZXMLAttributes.Group.ToString(), CurrParameter.Details.Group);
            }
            if (CurrParameter.Details.MinValue != null)
            {
                writer.WriteElementString(PQZXMLAttributes.MinValue.ToString(), CurrParameter.Details.MinValue.ToString());
            }
            if (CurrParameter.Details.MaxValue != null)
            {
                writer.WriteElementString(PQZXMLAttributes.MaxValue.ToString(), CurrParameter.Details.MaxValue.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes NumOfParameters and then one Item per parameter with its name or code, an
        /// optional timestamp, optional details, and its status with values.
        /// </summary>
        private static void ConvertConfiugrationParameterAndValueContainerWithStatusToXML(ConfigurationParameterAndValueContainer container, bool writeTimeStampOfConfig, XmlWriter writer,bool withDetails, ProtocolMapping protocolMapping = null)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), container.Count.ToString());
            foreach (ConfigurationParameterAndValue paramVal in container)
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                long? confTime = null;
                if (writeTimeStampOfConfig)
                {
                    confTime = paramVal.Timestamp;
                }
                ConvertParameterNameAndTypeToXml(paramVal.ConfigurationParameter, writer, confTime, false, true, protocolMapping);

                // Details are written here only for standard parameters. Custom parameters may
                // already have had theirs written by ConvertParameterNameAndTypeToXml, because it
                // is called with true for custom details.
                if (withDetails && paramVal.ConfigurationParameter is StandardConfiguration)
                {
                    WriteParametersDetailsToXML(paramVal.ConfigurationParameter, writer);
                }

                WriteConfigurationValueWithStatus(writer, paramVal);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Standard parameters are collapsed into one Item holding a comma list of names, or of
        /// codes when a mapping is given. Each custom parameter gets its own Item with name and
        /// type.
        /// </summary>
        private static void ConvertListOfConfigurationParameterBaseToXml(IEnumerable<ConfigurationParameterBase> list, XmlWriter writer, ProtocolMapping protocolMapping = null)
        {
            // NumOfParameters counts every parameter, not every Item. Example: three standard and
            // one custom give NumOfParameters 4 but only two Item elements.
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), list.Count().ToString());
            List<ConfigurationParameterBase> standard = new List<ConfigurationParameterBase>();
            List<ConfigurationParameterBase> custom = new List<ConfigurationParameterBase>();
            // Anything that is not a StandardConfiguration is treated as custom, and the split
            // keeps the input order within each group.
            foreach (var parameter in list)
            {
                if (parameter is StandardConfiguration)
                {
                    standard.Add(parameter);
                }
                else
                {
                    custom.Add(parameter);
                }
            }
            StringBuilder names = new StringBuilder();
            // When a mapping is given, a failed code lookup is not caught here, so one unmapped
            // standard parameter stops the whole list with an exception.
            if (standard.Count > 0)
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                string attributeName;
                if (protocolMapping != null)
                {
                    attributeName = PQZXMLAttributes.Codes.ToString();
                    for (int i = 0; i < standard.Count - 1; i++)
                    {
                        string currName = GetConfigurationCodeFromMap(protocolMapping, standard[i].ToString());
                        names.Append(currName);
                        names.Append(",");
                    }
                    var currLastName = GetConfigurationCodeFromMap(protocolMapping, standard.Last().ToString());
                    names.Append(currLastName);
                }
                else
                {
                    attributeName = PQZXMLAttributes.Names.ToString();
                    for (int i = 0; i < standard.Count - 1; i++)
                    {
                        names.Append(standard[i].ToString());
                        names.Append(",");
                    }
                    names.Append(standard.Last().ToString());
                }
                if (names.Length > 0)
                {
                    writer.WriteElementString(attributeName, names.ToString());
                }
                writer.WriteEndElement();
            }

            // Custom parameters are never looked up in the mapping; they always go out by name
            // with their type.
            foreach (ConfigurationParameterBase param in custom)
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                writer.WriteElementString(PQZXMLAttributes.Name.ToString(), param.ToString());
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), param.ParameterType.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the identifying elements of one configuration parameter (Name or Code, Type for
        /// non-standard parameters, optional Timestamp) and then decides whether a Details block
        /// follows.
        /// </summary>
        private static void ConvertParameterNameAndTypeToXml(ConfigurationParameterBase currParameter, XmlWriter writer, long? timeStamp,
            bool writeDetalisOnStandrdParameters, bool writeDetalisOnCustomParameters = true, ProtocolMapping protocolMapping = null)
        {

            string parameterName = currParameter.ToString();
            bool isCustomWithType = true;
            bool writeName = true;

            // With a mapping, a code found for the name replaces Name and Type and turns off
            // custom details; any exception from the lookup falls back to writing the name.
            if (protocolMapping != null)
            {
                try
                {
                    var currName = GetConfigurationCodeFromMap(protocolMapping, parameterName);
                    writer.WriteElementString(PQZXMLAttributes.Code.ToString(), currName);
                    writeName = false;
                    writeDetalisOnCustomParameters = false;
                }
                catch
                {
                    writer.WriteElementString(PQZXMLAttributes.Name.ToString(), parameterName);
                }
            }
            else
            {
                writer.WriteElementString(PQZXMLAttributes.Name.ToString(), parameterName);
            }

            // Type is written only when the name was written and the parameter is not standard.
            // isCustomWithType then turns false, which marks that a type element was written.
            if (writeName && !(currParameter is StandardConfiguration))
            {
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), currParameter.ParameterType.ToString());
                isCustomWithType = false;
            }
            // The timestamp is written as the raw long value, not converted to a date string.
            if (timeStamp.HasValue && timeStamp != null)
            {
                writer.WriteElementString(PQZXMLAttributes.Timestamp.ToString(), timeStamp.Value.ToString());
            }

            // Examples: a custom parameter with no mapping and custom details on gives Name, Type
            // and Details. A standard parameter with standard details off gives only Name. A
            // standard parameter that gets a mapped code, with standard details on, gives Code and
            // Details through the else branch.
            if (!isCustomWithType & writeDetalisOnCustomParameters)
            {
                WriteParametersDetailsToXML(currParameter, writer);
            }
            else if (writeDetalisOnStandrdParameters)
            {
                WriteParametersDetailsToXML(currParameter, writer);
            }
        }

        /// <summary>
        /// Writes one Item with the parameter identity and its status plus values, leaving out the
        /// timestamp and details.
        /// </summary>
        private static void WriteConfigurationParamterAndValue(XmlWriter writer, ConfigurationParameterAndValue valueParameter, ProtocolMapping protocolMapping = null)
        {
            writer.WriteStartElement(PQZXMLAttributes.Item.ToString());

            ConvertParameterNameAndTypeToXml(valueParameter.ConfigurationParameter, writer, null, false, true, protocolMapping);

            WriteConfigurationValueWithStatus(writer, valueParameter);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Status is always written, and values follow only for OK or OK_REPEAT_LAST. A null value
        /// writes nothing after Status, while zero values, empty text or the NoValue marker write
        /// NumOfValues 0.
        /// </summary>
        private static void WriteConfigurationValueWithStatus(XmlWriter writer, ConfigurationParameterAndValue value)
        {
            writer.WriteElementString(PQZXMLAttributes.Status.ToString(), value.Status.ToString());
            if (value.Status == PQZStatus.OK || value.Status == PQZStatus.OK_REPEAT_LAST)
            {
                if (value.ConfigurationValue != null)
                {
                    int numOfVal = value.ConfigurationValue.GetNumOfValues();
                    if (numOfVal != 0)
                    {
                        string valueSTR = value.ConfigurationValue.ToString();
                        // The NoValue marker string counts as no value, so it is never sent as
                        // literal Values text.
                        if (!string.IsNullOrEmpty(valueSTR) && valueSTR != NoValue.NoValueString)
                        {
                            writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), numOfVal.ToString());
                            writer.WriteElementString(PQZXMLAttributes.Values.ToString(), valueSTR);
                        }
                        else
                        {
                            writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), "0");
                        }
                    }
                    else
                    {
                        writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), "0");
                    }
                }
            }
        }

        /// <summary>
        /// Writes a measurement parameter's identity: its built code under Name, or its mapped code
        /// under Code. Then Type for custom parameters, the optional Nominal and Timestamp, and the
        /// details when present.
        /// </summary>
        public static void WriteMeasurementParameterID(XmlWriter writer,
            MeasurementParameterBase param, ProtocolMapping protocolMapping = null)
        {

            // The built code is used for both the name and the mapping key, so the mapping has to
            // be keyed by that same string.
            var id = param.BuidCodeFromParameter();
            if (protocolMapping != null)
            {
                // Unlike the configuration writer, a failed code lookup is not caught here, so an
                // unmapped parameter throws.
                string currName = GetParameterCodeFromMap(protocolMapping, id);
                writer.WriteElementString(PQZXMLAttributes.Code.ToString(), currName);
            }
            else
            {
                writer.WriteElementString(PQZXMLAttributes.Name.ToString(), id);
            }
            var customParam = param as CustomMeasurementParameter;

            if (customParam != null)
            {
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), customParam.Type.ToString());
            }

            // Nominal and TimeStamp are nullable; each is written only when it has a value, using
            // default ToString formatting.
            if (param.Nominal != null && param.Nominal.HasValue)
            {
                writer.WriteElementString(PQZXMLAttributes.Nominal.ToString(), param.Nominal.Value.ToString());
            }

            if (param.TimeStamp != null && param.TimeStamp.HasValue)
            {
                writer.WriteElementString(PQZXMLAttributes.Timestamp.ToString(), param.TimeStamp.Value.ToString());
            }

            if (param.Details != null)
            {
                WriteMeasurmentsParameterDetails(writer, param.Details);
            }
        }

        /// <summary>
        /// Writes NumOfParameters (counting all parameters), then one Item that joins the standard
        /// parameters' names or codes, then one Item per custom parameter with name, type and
        /// details.
        /// </summary>
        public static void ConvertListOfMeasurementParameterBaseToXml(IEnumerable<MeasurementParameterBase> list,
            XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), list.Count().ToString());
            List<MeasurementParameterBase> standard = new List<MeasurementParameterBase>();
            List<CustomMeasurementParameter> custom = new List<CustomMeasurementParameter>();
            foreach (var parameter in list)
            {
                if (parameter is StandardMeasurementParameter)
                {
                    standard.Add(parameter);
                }
                else
                {
                    custom.Add(parameter as CustomMeasurementParameter);
                }
            }
            if (standard.Count > 0)
            {

                StringBuilder names = new StringBuilder();
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                string attributeName = "";
                if (protocolMapping != null)
                {
                    attributeName = PQZXMLAttributes.Codes.ToString();
                    // Each code lookup is wrapped in its own try, so a standard parameter with no
                    // mapping is left out of the Codes list instead of stopping the whole message.
                    for (int i = 0; i < standard.Count - 1; i++)
                    {
                        try
                        {
                            var currName = GetParameterCodeFromMap(protocolMapping, standard[i].BuidCodeFromParameter());
                            names.Append(currName);
                            names.Append(",");
                        }
                        catch
                        {
                        }

                    }
                    try
                    {
                        var currLastName = GetParameterCodeFromMap(protocolMapping, standard.Last().BuidCodeFromParameter());
                        names.Append(currLastName);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    attributeName = PQZXMLAttributes.Names.ToString();
                    for (int i = 0; i < standard.Count - 1; i++)
                    {
                        names.Append(standard[i].BuidCodeFromParameter());
                        names.Append(",");
                    }
                    names.Append(standard.Last().BuidCodeFromParameter());
                }
                // The Names or Codes element is written even when every lookup failed and the
                // string is empty.
                writer.WriteElementString(attributeName, names.ToString());
                writer.WriteEndElement();
            }
            // Custom parameters are written by name and never looked up in the mapping, even when
            // one is supplied.
            if (custom.Count > 0)
            {
                WriteCustomMeasurmentsParameters(writer, custom);
            }
        }

        /// <summary>
        /// One Item per custom measurement parameter, holding its built code as Name, its type, and
        /// Details when present.
        /// </summary>
        private static void WriteCustomMeasurmentsParameters(XmlWriter writer, List<CustomMeasurementParameter> customParameters)
        {
            foreach (var customParam in customParameters)
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                writer.WriteElementString(PQZXMLAttributes.Name.ToString(), customParam.BuidCodeFromParameter());
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), customParam.Type.ToString());
                if (customParam.Details != null)
                {
                    WriteMeasurmentsParameterDetails(writer, customParam.Details);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes units name, description and name; Units must be non-null, because its Name is
        /// read without a check.
        /// </summary>
        private static void WriteMeasurmentsParameterDetails(XmlWriter writer, MeasurmentsParameterDetails details)
        {
            writer.WriteStartElement(PQZXMLAttributes.Details.ToString());
            writer.WriteElementString(PQZXMLAttributes.Units.ToString(), details.Units.Name);
            writer.WriteElementString(PQZXMLAttributes.Description.ToString(), details.Description);
            writer.WriteElementString(PQZXMLAttributes.Name.ToString(), details.Name);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes NumOfParameters and then one Item per measurement: its identity, its status, and
        /// an ItemValues block only for OK or REPLACEMENT_OK.
        /// </summary>
        private static void WriteMesurmenParameterAndValuestContainerOfBaseDataToXML(
            MeasurementParameterAndValuesContainer measurementContainer, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), measurementContainer.Count.ToString());
            foreach (var item in measurementContainer.GetAllMeasurementsParameterAndValues())
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());

                WriteMeasurementParameterID(writer, item.MeasurementParameter, protocolMapping);

                writer.WriteElementString(PQZXMLAttributes.Status.ToString(), item.Status.ToString());

                // Base data also accepts REPLACEMENT_OK as carrying values, while instant data
                // below writes values only for OK.
                if (item.Status == PQZStatus.OK || item.Status == PQZStatus.REPLACEMENT_OK)
                {
                    WriteMeasurementParameterStatusAndValuesForBaseData(writer, item.MeasurementValues);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the values of one measurement. Scalar values are gathered into two comma lists in
        /// the same order, Availabilities (one status per value) and Values. Each array value gets
        /// its own ItemValue element.
        /// </summary>
        private static void WriteMeasurementParameterStatusAndValuesForBaseData(XmlWriter writer, List<BaseValue> valuesList)
        {
            writer.WriteStartElement(PQZXMLAttributes.ItemValues.ToString());
            writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), valuesList.Count.ToString());
            StringBuilder backupAvailabilityBuilder = new StringBuilder();
            StringBuilder valueBuilder = new StringBuilder();
            // isArray is reassigned for every value, so after the loop it reflects only the last
            // value in the list.
            bool isArray = false;
            foreach (BaseValue val in valuesList)
            {
                DataValueStatus currStatus;
                string valueSTR;
                int numOfVal;
                GetStatusAndValueFromBaseValueForBaseData(val, out currStatus, out valueSTR,
                    out numOfVal, out isArray);

                // Array values are written at once with their own status, count and comma-joined
                // text, instead of being added to the shared lists.
                if (isArray)
                {
                    writer.WriteStartElement(PQZXMLAttributes.ItemValue.ToString());
                    writer.WriteElementString(PQZXMLAttributes.Availabilities.ToString(), currStatus.ToString());
                    writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), numOfVal.ToString());
                    writer.WriteElementString(PQZXMLAttributes.Values.ToString(), valueSTR);
                    writer.WriteEndElement();
                }
                else
                {
                    backupAvailabilityBuilder.Append(currStatus);
                    backupAvailabilityBuilder.Append(",");
                    valueBuilder.Append(valueSTR);
                    valueBuilder.Append(",");
                }
            }
            // The shared lists are written only when the last value was scalar and at least one
            // scalar was added. Example: values 1.5 and a hole give Values "1.5,NaN" and an
            // Availabilities entry per value, the second being HOLE.
            if (!isArray && valueBuilder.Length > 0)
            {
                backupAvailabilityBuilder = backupAvailabilityBuilder.Remove(backupAvailabilityBuilder.Length - 1, 1);
                valueBuilder = valueBuilder.Remove(valueBuilder.Length - 1, 1);
                writer.WriteElementString(PQZXMLAttributes.Availabilities.ToString(), backupAvailabilityBuilder.ToString());
                writer.WriteElementString(PQZXMLAttributes.Values.ToString(), valueBuilder.ToString());
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Text written in place of the value when a base data value's status is HOLE.
        /// </summary>
        private const string HOLE_DATA_VALUE = "NaN";

        /// <summary>
        /// Writes NumOfParameters and then one Item per instant measurement, with its identity, its
        /// status and, only for OK, its count and value text.
        /// </summary>
        private static void WriteMesurmenParameterAndValuetContainerForInstantDataToXML(MeasurementParameterAndValueContainer measurementContainer, XmlWriter writer, ProtocolMapping protocolMapping)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), measurementContainer.Count.ToString());
            foreach (var item in measurementContainer.GetAllMeasurementsParameterAndValues())
            {
                writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                WriteMeasurementParameterID(writer, item.MeasurementParameter, protocolMapping);
                writer.WriteElementString(PQZXMLAttributes.Status.ToString(), item.Status.ToString());
                // Instant data writes values only for OK, not for REPLACEMENT_OK.
                if (item.Status == PQZStatus.OK)
                {
                    WriteMeasurementParameterStatusAndValueForInstantData(writer, item.MeasurementValue);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Instant values carry no per-value status, so only NumOfValues and Values are written;
        /// the array flag is read but does not change the layout.
        /// </summary>
        private static void WriteMeasurementParameterStatusAndValueForInstantData(XmlWriter writer, BaseValue value)
        {

            bool isArray = false;
            string valuesSTR;
            int numOfVal;

            GetStatusAndValueFromBaseValueForInstantData(value, out valuesSTR, out numOfVal, out isArray);


            writer.WriteElementString(PQZXMLAttributes.NumOfValues.ToString(), numOfVal.ToString());
            writer.WriteElementString(PQZXMLAttributes.Values.ToString(), valuesSTR);
        }

        #endregion

        #region Utilitwes

        /// <summary>
        /// Converts a measurement parameter name to its code through the mapping. Any exception
        /// from the lookup reaches the caller, and some callers catch it while others do not.
        /// </summary>
        private static string GetParameterCodeFromMap(ProtocolMapping protocolMapping, string paramName)
        {
            return protocolMapping.GetParameterCode(paramName).ToString();
        }

        /// <summary>
        /// Same as the parameter lookup above, but against the mapping's configuration codes.
        /// </summary>
        private static string GetConfigurationCodeFromMap(ProtocolMapping protocolMapping, string paramName)
        {
            return protocolMapping.GetConfiguraionCode(paramName).ToString();
        }

        /// <summary>
        /// Writes the same three Details fields as WriteMeasurmentsParameterDetails; it is the one
        /// used by the public WriteMeasurementsParameterDetails.
        /// </summary>
        private static void WriteMesurmenParameterDetails(XmlWriter writer, MeasurmentsParameterDetails parameterDetails)
        {
            writer.WriteStartElement(PQZXMLAttributes.Details.ToString());
            writer.WriteElementString(PQZXMLAttributes.Units.ToString(), parameterDetails.Units.Name);
            writer.WriteElementString(PQZXMLAttributes.Description.ToString(), parameterDetails.Description);
            writer.WriteElementString(PQZXMLAttributes.Name.ToString(), parameterDetails.Name);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the fields of one event configuration into an Event element that the caller
        /// opened. The required measurement parameters are always listed by name, because no
        /// mapping is passed.
        /// </summary>
        public static void ConvertListOfEventConfigurationStructToXml(EventConfigurationStruct ev, XmlWriter writer)
        {
            writer.WriteElementString(PQZXMLAttributes.ID.ToString(), ev.ID.ToString());
            writer.WriteElementString(PQZXMLAttributes.Name.ToString(), ev.Name);
            writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());
            ConvertListOfMeasurementParameterBaseToXml(ev.RequiredParameters, writer, null);
            writer.WriteEndElement();
        }

        /// <summary>
        /// NumOfTimestamps is always written. The Items list of converted date strings follows only
        /// when the list is non-empty. Example: two timestamps give NumOfTimestamps 2 and Items
        /// "t1,t2".
        /// </summary>
        private static void ConvertListOfPQZDateTimeToXml(List<PQZDateTime> list, XmlWriter writer)
        {
            writer.WriteElementString(PQZXMLAttributes.NumOfTimestamps.ToString(), list.Count.ToString());
            StringBuilder sb = new StringBuilder();
            foreach (PQZDateTime item in list)
            {
                sb.Append(ConfigurationParametersUtils.ConvertPQZDateTimeToString(item));
                sb.Append(",");
            }
            // With an empty list the builder stays empty, so Items is left out and only the zero
            // count remains.
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
                writer.WriteElementString(PQZXMLAttributes.Items.ToString(), sb.ToString());
            }
        }

        /// <summary>
        /// Turns one instant value into text, a value count and an array flag, choosing the cast
        /// from the value's declared type. Scalars count as 1 and arrays as their element count.
        /// These scalars use current-culture formatting, unlike the invariant formatting in the
        /// base data version.
        /// </summary>
        private static void GetStatusAndValueFromBaseValueForInstantData(BaseValue value, out string valueSTR, out int numOfVal, out bool isArray)
        {
            switch (value.Type)
            {
                // UINT1 and INT1 are both read as a byte value.
                case FENROBEXType.UINT1:
                case FENROBEXType.INT1:
                    byte unsignedByte = (value as FENROBEXValue<byte>).Value;
                    valueSTR = unsignedByte.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT2:
                    short signedShort = (value as FENROBEXValue<short>).Value;
                    valueSTR = signedShort.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT2:
                    ushort unsignedShort = (value as FENROBEXValue<ushort>).Value;
                    valueSTR = unsignedShort.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT4:
                    int signedInt = (value as FENROBEXValue<int>).Value;
                    valueSTR = signedInt.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT4:
                    uint unsignedInt = (value as FENROBEXValue<uint>).Value;
                    valueSTR = unsignedInt.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT8:
                    long signedLong = (value as FENROBEXValue<long>).Value;
                    valueSTR = signedLong.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT8:
                    ulong unsignedLong = (value as FENROBEXValue<ulong>).Value;
                    valueSTR = unsignedLong.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.REAL4:
                    float floatVal = (value as FENROBEXValue<float>).Value;
                    valueSTR = floatVal.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.REAL8:
                    double doubleVal = (value as FENROBEXValue<double>).Value;
                    valueSTR = doubleVal.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.STRING:
                    var strVal = (value as FENROBEXValue<string>);
                    valueSTR = strVal.Value.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.BOOL:
                    var boolVal = (value as FENROBEXValue<bool>);
                    valueSTR = boolVal.Value.ToString();
                    isArray = false;
                    numOfVal = 1;
                    break;
                // PQZTIME values are stored as long and written as a PQZDateTime string, not as
                // the raw number.
                case FENROBEXType.PQZTIME:
                    long longDateTime = (value as FENROBEXValue<long>).Value;
                    PQZDateTime dtVal = new PQZDateTime(longDateTime);
                    valueSTR = ConfigurationParametersUtils.ConvertPQZDateTimeToString(dtVal);
                    isArray = false;
                    numOfVal = 1;
                    break;
                // Array types produce the container's own text and its element count, and are
                // flagged as arrays.
                case FENROBEXType.VSTRING:
                    var ARRAY_OF_STRING = (value as FENROBEXValue<ListValuesContainer<string>>);
                    valueSTR = ARRAY_OF_STRING.Value.ToString();
                    isArray = true;
                    numOfVal = ARRAY_OF_STRING.Value.Count;
                    break;
                case FENROBEXType.VREAL4:
                    var ARRAY_OF_FLOAT = (value as FENROBEXValue<ListValuesContainer<float>>);
                    valueSTR = ARRAY_OF_FLOAT.Value.ToString();
                    isArray = true;
                    numOfVal = ARRAY_OF_FLOAT.Value.Count;
                    break;
                case FENROBEXType.VINT8:
                    var ARRAY_OF_TIMESTAMP = (value as FENROBEXValue<ListValuesContainer<long>>);
                    valueSTR = ARRAY_OF_TIMESTAMP.Value.ToString();
                    isArray = true;
                    numOfVal = ARRAY_OF_TIMESTAMP.Value.Count;
                    break;
                // UNKNOWN and any type not listed stop serialization with NotSupportedException
                // naming the type.
                case FENROBEXType.UNKNOWN:
                default:
                    throw new NotSupportedException("Parameter type:" + value.Type.ToString());
            }
        }

        /// <summary>
        /// Same type switch as the instant data version, but every value here is a BaseDataValue
        /// that also carries a DataValueStatus. That status is returned with the text, and from
        /// INT4 up the numbers are formatted with invariant culture.
        /// </summary>
        private static void GetStatusAndValueFromBaseValueForBaseData(BaseValue value, out DataValueStatus status, out string valueSTR, out int numOfVal, out bool isArray)
        {
            switch (value.Type)
            {
                case FENROBEXType.UINT1:
                case FENROBEXType.INT1:
                    BaseDataValue<byte> unsignedByte = (value as BaseDataValue<byte>);
                    status = unsignedByte.Status;
                    // A HOLE status replaces the stored number with "NaN" for integer, string,
                    // bool and time types.
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (unsignedByte as FENROBEXValue<byte>).Value.ToString();
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT2:
                    BaseDataValue<short> signedShort = (value as BaseDataValue<short>);
                    status = signedShort.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (signedShort as FENROBEXValue<short>).Value.ToString();
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT2:
                    BaseDataValue<ushort> unsignedShort = (value as BaseDataValue<ushort>);
                    status = unsignedShort.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (unsignedShort as FENROBEXValue<ushort>).Value.ToString();
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT4:
                    BaseDataValue<int> signedInt = (value as BaseDataValue<int>);
                    status = signedInt.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (signedInt as FENROBEXValue<int>).Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT4:
                    BaseDataValue<uint> unsignedInt = (value as BaseDataValue<uint>);
                    status = unsignedInt.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (unsignedInt as FENROBEXValue<uint>).Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.INT8:
                    BaseDataValue<long> signedLong = (value as BaseDataValue<long>);
                    status = signedLong.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (signedLong as FENROBEXValue<long>).Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.UINT8:
                    BaseDataValue<ulong> unsignedLong = (value as BaseDataValue<ulong>);
                    status = unsignedLong.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (unsignedLong as FENROBEXValue<ulong>).Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                // REAL4 and REAL8 have no HOLE check; their stored number is always formatted,
                // whatever the status.
                case FENROBEXType.REAL4:
                    BaseDataValue<float> floatVal = (value as BaseDataValue<float>);
                    status = floatVal.Status;
                    float tempFloat = (floatVal as FENROBEXValue<float>).Value;
                    valueSTR = tempFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.REAL8:
                    BaseDataValue<double> doubleVal = (value as BaseDataValue<double>);
                    status = doubleVal.Status;
                    double tempDouble = (doubleVal as FENROBEXValue<double>).Value;
                    valueSTR = tempDouble.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.STRING:
                    BaseDataValue<string> strVal = (value as BaseDataValue<string>);
                    status = strVal.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        valueSTR = (strVal as FENROBEXValue<string>).Value.ToString();
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.BOOL:
                    BaseDataValue<bool> boolVal = (value as BaseDataValue<bool>);
                    status = boolVal.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        bool tempBoolVal = (boolVal as FENROBEXValue<bool>).Value;
                        valueSTR = tempBoolVal.ToString();
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                case FENROBEXType.PQZTIME:
                    BaseDataValue<long> dtVal = (value as BaseDataValue<long>);
                    status = dtVal.Status;
                    if (status == DataValueStatus.HOLE)
                    {
                        valueSTR = HOLE_DATA_VALUE;
                    }
                    else
                    {
                        long longDateTime = (dtVal as FENROBEXValue<long>).Value;
                        PQZDateTime dtVal1 = new PQZDateTime(longDateTime);
                        valueSTR = ConfigurationParametersUtils.ConvertPQZDateTimeToString(dtVal1);
                    }
                    isArray = false;
                    numOfVal = 1;
                    break;
                // Array values keep their status but have no HOLE substitution; the container text
                // and count are used as they are.
                case FENROBEXType.VSTRING:
                    var ARRAY_OF_STRING = (value as BaseDataValue<ListValuesContainer<string>>);
                    status = ARRAY_OF_STRING.Status;
                    valueSTR = (ARRAY_OF_STRING as FENROBEXValue<ListValuesContainer<string>>).Value.ToString();
                    isArray = true;
                    numOfVal = (ARRAY_OF_STRING as FENROBEXValue<ListValuesContainer<string>>).Value.Count;
                    break;
                case FENROBEXType.VREAL4:
                    var ARRAY_OF_FLOAT = (value as BaseDataValue<ListValuesContainer<float>>);
                    status = ARRAY_OF_FLOAT.Status;
                    valueSTR = (ARRAY_OF_FLOAT as FENROBEXValue<ListValuesContainer<float>>).Value.ToString();
                    isArray = true;
                    numOfVal = (ARRAY_OF_FLOAT as FENROBEXValue<ListValuesContainer<float>>).Value.Count;
                    break;
                case FENROBEXType.VINT8:
                    var ARRAY_OF_TIMESTAMP = (value as BaseDataValue<ListValuesContainer<long>>);
                    status = ARRAY_OF_TIMESTAMP.Status;
                    valueSTR = (ARRAY_OF_TIMESTAMP as FENROBEXValue<ListValuesContainer<long>>).Value.ToString();
                    isArray = true;
                    numOfVal = (ARRAY_OF_TIMESTAMP as FENROBEXValue<ListValuesContainer<long>>).Value.Count;
                    break;
                case FENROBEXType.UNKNOWN:
                default:
                    throw new NotSupportedException("Parameter type:" + value.Type.ToString());
            }
        }
        #endregion

        #endregion

    }
}
