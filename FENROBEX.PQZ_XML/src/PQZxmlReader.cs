/*
 * Converts PQZ XML, given as strings or streams, into the library's domain objects, from record
 * containers and identify messages to configuration lists, protocol mappings, events and PQDIF
 * record summaries. Most public entry points wrap the input in a forward-only XmlReader, step to
 * the root element, check its name, and hand the positioned reader to a helper that consumes child
 * elements in a fixed order. Because the reader only moves forward, each helper must leave it just
 * past the elements it owns, so that the caller's ReadEndElement lands on the right closing tag.
 * Several item loops swallow exceptions, so one bad entry drops out instead of ending the whole
 * read. BuildProtocolMapping fills lookup tables from DEFINITIONS/PRM elements and passes them all
 * to a new ProtocolMapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Gateway;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Protocols.PQDIF;

namespace FENROBEX.PQZxml
{
    /// <summary>
    /// This is the only class that should be used in Order To read a PQZ RecordsContainer which is in XML Format
    /// </summary>
    public static partial class PQZxmlReader
    {
        /// <summary>
        /// Reads the xml record container record.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="protocolMapping">The protocol mapping.</param>
        /// <param name="skipToNextParamInCaseOfError">if set to <c>true</c> [skip to next param in case of error].</param>
        /// <returns></returns>
        /// <exception cref="InvalidXmlFormatException">The root record of the xml is invalid. The root Record should be 'Req' or 'Resp'</exception>
        public static FENROBEXRecordsContainer ReadMessage(string message, ProtocolMapping protocolMapping = null, bool skipToNextParamInCaseOfError = false)
        {            
            FENROBEXRecordsContainer recordContainer = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                // Read moves onto the first node, which may be the XML declaration. MoveToContent
                // then skips the declaration, whitespace and comments, so Name below is the root
                // element's name.
                reader.Read();//reads the Requst\Resopnce record
                reader.MoveToContent(); //moves to the content
                // The root element name alone selects the parser. Names are compared
                // case-sensitively against the enum member names, so a root of 'req' matches no
                // branch and ends in the exception below.
                if (reader.Name == PQZXMLAttributes.KeepAlive.ToString()) //keep alive
                {
                    // Keep-alive messages are parsed without the protocol mapping or the skip
                    // flag.
                    recordContainer = ReadKeepAliveXML(reader);
                }
                else if (reader.Name == PQZXMLAttributes.Nothing.ToString()) //nothing
                {                    
                   // A Nothing root returns at once without reading any further; the using block
                   // still disposes the reader on the way out.
                   return new FENROBEXNotingMessage();
                }
                else if (reader.Name == PQZXMLAttributes.Req.ToString())//Requset
                {
                    // Only requests receive skipToNextParamInCaseOfError. Every helper here starts
                    // with the reader on the root start element.
                    recordContainer = ReadRequestXML(reader, protocolMapping, skipToNextParamInCaseOfError);
                }
                else if (reader.Name == PQZXMLAttributes.Resp.ToString()) //Responce
                {
                    recordContainer = ReadResponseXML(reader, protocolMapping);
                }
                else if (reader.Name == PQZXMLAttributes.Burst.ToString()) //Burst
                {
                    recordContainer = ReadBurstXML(reader, protocolMapping);
                }
                else if (reader.Name == PQZXMLAttributes.Records.ToString()) //RecordsContainer
                {
                    recordContainer = ReadRecordsContainerXML(reader, protocolMapping);
                }
                else
                {
                    throw new InvalidXmlFormatException("The root record of the xml is invalid. The root Record should be 'Req' or 'Resp'");
                }
            }
            return recordContainer;
        }

        /// <summary>
        /// Reads the device identify response XML.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static IdentifyDeviceResponse ReadDeviceIdentifyResponseXML(string message)
        {
            // Unlike ReadMessage, this does not check the root name. It scans every element in the
            // document, so Parameter elements are found at any depth.
            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {

                if (reader == null)
                {
                    throw new ArgumentNullException("the reader is null");
                }
                // Values the document never supplies stay at these defaults: osType, opVersion and
                // swVersion are null, and siteName is empty.
                string osType = null;
                string  opVersion = null, swVersion = null, siteName = string.Empty;

                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // Each Parameter must hold Name and then Value as its first two child
                    // elements; ReadElementString throws if the next element has a different name.
                    if (reader.Name == PQZXMLAttributes.Parameter.ToString())
                    {
                        reader.ReadStartElement(PQZXMLAttributes.Parameter.ToString());
                        string name = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
                        string value = reader.ReadElementString(PQZXMLAttributes.Value.ToString());


                        // Substrings are tested in this order and the first hit wins. A name
                        // containing both HW and SW, such as HW_SW, therefore sets only opVersion.
                        // A later Parameter that matches the same test overwrites the earlier
                        // value.
                        if (name.Contains("PRODUCT"))
                        {
                            osType = value;
                        }
                        else if (name.Contains("HW"))
                        {
                            opVersion = value;
                        }
                        else if (name.Contains("SW"))
                        {
                            swVersion = value;
                        }
                        else if (name.Contains("SITE_NAME"))
                        {
                            siteName = value;
                        }
                    }

                }

                // GetUnitType receives the PRODUCT value, or null when no PRODUCT parameter
                // appeared.
                return new IdentifyDeviceResponse(GetUnitType(osType), opVersion, swVersion, siteName);
            }
        }

        /// <summary>
        /// this function is usded for Identify request and responses
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static IdentifyBase ReadIdentifyMessage(string message)
        {

            IdentifyBase identifyMessage = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                // Root detection works as in ReadMessage, but only Req and Resp roots are accepted
                // here.
                reader.Read();//reads the Requst\Resopnce record
                reader.MoveToContent(); //moves to the content

                if (reader.Name == PQZXMLAttributes.Req.ToString())//Requset
                {
                    identifyMessage = ReadIdentifyRequestXML(reader);
                }
                else if (reader.Name == PQZXMLAttributes.Resp.ToString()) //Responce
                {
                    identifyMessage = ReadIdentifyResponseXML(reader);
                }
                else
                {
                    throw new InvalidXmlFormatException("The root record of the xml is invalid. The root Record should be 'Req' or 'Resp'");
                }

            }

            return identifyMessage;

        }

        /// <summary>
        /// Reads the configuration and value.
        /// </summary>
        /// <param name="configurationAndValue">The configuration and value.</param>
        /// <param name="protocolMapping">The protocol mapping.</param>
        /// <returns></returns>
        public static ConfigurationParameterAndValue ReadConfigurationAndValue(string configurationAndValue, ProtocolMapping protocolMapping = null)
        {
            ConfigurationParameterAndValue toReturn;

            using (XmlReader reader = XmlReader.Create(new StringReader(configurationAndValue)))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                // The input must be a single Item element. The reader overload consumes its
                // children and must leave the reader on the closing Item tag, otherwise
                // ReadEndElement throws an XmlException.
                reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                reader.MoveToContent();
                toReturn = ReadConfigurationAndValue(reader, protocolMapping);

                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return toReturn;
        }

        /// <summary>
        /// Reads the configuration and value collection.
        /// </summary>
        /// <param name="configurationAndValue">The configuration and value container.</param>
        /// <param name="protocolMapping"></param>
        /// <returns></returns>
        public static ConfigurationParameterAndValueContainer ReadConfigurationAndValueContainer(string configurationAndValue, ProtocolMapping protocolMapping = null)
        {
            // The whole string is parsed once as an XmlDocument before the streaming read below,
            // so malformed input returns an empty container without ever reaching the reader.
            if (!IsWellFormedXml(configurationAndValue))
            {
                return new ConfigurationParameterAndValueContainer();
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(configurationAndValue)))
                {
                    reader.Read();
                    reader.MoveToContent(); //moves to the content

                    // The root must be Parameters; false is passed as the third argument of the
                    // reader overload.
                    reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                    reader.MoveToContent();

                    ConfigurationParameterAndValueContainer toReturn = ReadConfigurationAndValueContainer(reader,
                        protocolMapping, false);

                    reader.ReadEndElement();
                    reader.MoveToContent();
                    return toReturn;
                }
            }
            catch (Exception)
            {
                // Any exception during the streaming read, such as a wrong root name, also yields
                // an empty container. Callers therefore see the same result for an empty list and
                // for a failed parse.
                return new ConfigurationParameterAndValueContainer();
            }
        }

        /// <summary>
        /// Only XmlException counts as malformed: '&lt;a&gt;' returns false while '&lt;a/&gt;'
        /// returns true. The parsed document is discarded after the check.
        /// </summary>
        public static bool IsWellFormedXml(string xml)
        {
            try
            {
                new XmlDocument().LoadXml(xml);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }



        /// <summary>
        /// Reads the gateway configuraion.
        /// </summary>
        /// <param name="gatewayConfiguration">The gateway configuration.</param>
        /// <param name="protocolMapping">The protocol mapping.</param>
        /// <returns></returns>
        public static GatewayConfiguration ReadGatewayConfiguraion(string gatewayConfiguration, ProtocolMapping protocolMapping = null)
        {
            // Elements are read in fixed order: the GatewayConfiguration root, then GatewayCommon,
            // then GatewayComponent. Each section starts with NumOfParameters, followed by its
            // Item elements.
            GatewayConfiguration toReturn = new GatewayConfiguration();
            using (XmlReader reader = XmlReader.Create(new StringReader(gatewayConfiguration)))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                reader.ReadStartElement(PQZXMLAttributes.GatewayConfiguration.ToString());
                reader.MoveToContent();

                #region common configuration

                reader.ReadStartElement(PQZXMLAttributes.GatewayCommon.ToString());
                reader.MoveToContent();

                // we need to do nothing with this, just read it
                reader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
                reader.MoveToContent();


                // The number of items comes from the Item elements actually present, not from
                // NumOfParameters. The loop ends at the first non-Item element, normally the
                // section's closing tag.
                while (reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
                {
                    reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                    reader.MoveToContent();

                    // Only the parameter name and type are read for each gateway item; no values
                    // are taken from it.
                    ConfigurationParameterBase configurationParameterBase = ReadConfigurationNameAndType(reader, protocolMapping);
                    toReturn.CommonConfiguration.Add(configurationParameterBase);

                    reader.ReadEndElement();
                    reader.MoveToContent();//moves to the content
                }

                reader.ReadEndElement();
                reader.MoveToContent();

                #endregion

                #region component configuration

                // GatewayComponent must come immediately after GatewayCommon's closing tag, or
                // ReadStartElement throws.
                reader.ReadStartElement(PQZXMLAttributes.GatewayComponent.ToString());
                reader.MoveToContent();

                // we need to do nothing with this, just read it
                reader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
                reader.MoveToContent();


                while (reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
                {
                    reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                    reader.MoveToContent();

                    ConfigurationParameterBase configurationParameterBase = ReadConfigurationNameAndType(reader, protocolMapping);
                    toReturn.ComponentConfiguration.Add(configurationParameterBase);

                    reader.ReadEndElement();
                    reader.MoveToContent();//moves to the content
                }


                reader.ReadEndElement();
                reader.MoveToContent();

                #endregion
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return toReturn;
        }
        /// <summary>
        /// Reads the custom parameters.
        /// </summary>
        /// <param name="fs">The FileStrem.</param>
        /// <returns></returns>
        public static ConfigurationParameterAndValueContainer ReadConfigurationParameterBaseAndDetails(FileStream fs, ProtocolMapping protocolMapping = null)
        {
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // XmlReader.Create with default settings leaves the stream open, so the caller still
            // owns fs and must dispose it.
            using (XmlReader reader = XmlReader.Create(fs))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                reader.MoveToContent();

                // Parse the file and display each of the nodes.
                while (reader.Name == PQZXMLAttributes.Item.ToString())
                {
                    // The loop runs only while the reader sits on an Item element. A failure
                    // inside one item is swallowed and that item is left out.
                    try
                    {
                        reader.MoveToContent();
                        reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                        reader.MoveToContent();

                        ConfigurationParameterAndValue config = ReadConfigurationAndValue(reader, protocolMapping);

                        // The closing Item tag is consumed before the type check. The throw below
                        // therefore drops this item while leaving the reader positioned for the
                        // next Item.
                        reader.ReadEndElement();
                        reader.MoveToContent();
                        if (config != null)
                        {
                            // The throw is caught by the empty catch below. Its effect is to keep
                            // StandardConfiguration entries out of the returned container, so only
                            // non-standard parameters are added.
                            if (config.ConfigurationParameter is StandardConfiguration)
                            {
                                throw new Exception("Custom parameter can not get standard parameter name");
                            }

                            configurationParameterAndValueContainer.Add(config);
                        }
                    }
                    catch
                    {

                    }
                }

                reader.ReadEndElement();
                reader.MoveToContent();


            }

            return configurationParameterAndValueContainer;
        }

        public static Dictionary<ConfigurationParameterBase, List<BaseValue>> GetConfiguerationAndValues(string configurationsAndValues)
        {
            // Key equality comes from ConfigurationParameterBase. Dictionary.Add throws
            // ArgumentException for a repeated key, and nothing in this method catches it.
            Dictionary<ConfigurationParameterBase, List<BaseValue>> toReturn = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
            using (XmlReader reader = XmlReader.Create(new StringReader(configurationsAndValues)))
            {
                // Every Item start element in the document is processed, whatever its depth or
                // parent; closing Item tags fail the IsStartElement test and are skipped.
                while (reader.Read())
                {
                    if (reader.Name != PQZXMLAttributes.Item.ToString())
                    {
                        continue;
                    }

                    if (!reader.IsStartElement())
                    {
                        continue;
                    }

                    reader.MoveToContent();
                    reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                    // The helper advances the reader through the item up to its Values text; the
                    // outer Read then continues from that position.
                    Tuple<ConfigurationParameterBase, List<BaseValue>> itemFromXML = ReadConfigurationAndValues(reader);
                    toReturn.Add(itemFromXML.Item1, itemFromXML.Item2);
                }
            }
            return toReturn;
        }

        private static Tuple<ConfigurationParameterBase, List<BaseValue>> ReadConfigurationAndValues(XmlReader reader)
        {
            ConfigurationParameterBase configIden;
            List<BaseValue> values = new List<BaseValue>();

            // Passing null resolves the name and type without a protocol mapping.
            configIden = ReadConfigurationNameAndType(reader, null);

            // Advances node by node until a node named Values is reached. If there is none, the
            // loop stops at the end of input and the empty list created above is returned.
            while (reader.Name != PQZXMLAttributes.Values.ToString())
            {
                bool hasMore = reader.Read();
                if (!hasMore)
                {
                    break;
                }
            }

            string[] valuesArr = null;

            if (reader.Name == PQZXMLAttributes.Values.ToString())
            {
                // ReadString returns the element's text. For example, '1,2,3' splits into three
                // strings, which BuildConfigurationValues converts according to the parameter's
                // type; empty text gives an empty list.
                string valuesFromXML = reader.ReadString();
                valuesArr = valuesFromXML.Split(',');
                if (valuesArr != null && !string.IsNullOrEmpty(valuesFromXML))
                {
                    values = ConfigurationParametersUtils.BuildConfigurationValues(configIden.ParameterType, valuesArr);
                }
                else
                {
                    values = new List<BaseValue>();
                }
            }

            return new Tuple<ConfigurationParameterBase, List<BaseValue>>(configIden, values);
        }

        /// <summary>
        /// Builds the unit configuration.
        /// </summary>
        /// <param name="fs">The FileStream</param>
        /// <returns>The unit configuration convert from xml</returns>
        public static List<ConfigurationOfUnit> BuildUnitConfiguration(Stream fs, out string errorMsg)
        {
            // errorMsg is overwritten by each Item's helper call. On return it holds the message
            // from the last Item read, or stays empty when there were no items.
            errorMsg = string.Empty;
            List<ConfigurationOfUnit> toReturn = new List<ConfigurationOfUnit>();
            using (XmlReader reader = XmlReader.Create(fs))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
                reader.MoveToContent();


                // Parse the file and display each of the nodes.
                while (reader.Name == PQZXMLAttributes.Item.ToString())
                {
                    // There is no exception handling here, so a malformed Item aborts the whole
                    // build and the exception reaches the caller.
                    reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                    reader.MoveToContent();

                    ConfigurationOfUnit configurationOfUnit = ReadItemFromUnitsConfigurationXML(reader, out errorMsg);

                    // An item for which the helper returns null is skipped, but its closing tag is
                    // still consumed below.
                    if (configurationOfUnit != null)
                    {
                        toReturn.Add(configurationOfUnit);
                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();


                }


                reader.ReadEndElement();
                reader.MoveToContent();


            }

            return toReturn;
        }


        /// <summary>
        /// Reads the configuration list.
        /// </summary>
        /// <param name="configurationsStr">The configurations string.</param>
        /// <param name="readDetailsFromStandardParameters">if set to <c>true</c> [read details from standard parameters].</param>
        /// <returns></returns>
        public static IEnumerable<ConfigurationParameterBase> ReadConfigurationList(string configurationsStr, bool readDetailsFromStandardParameters)
        {
            List<ConfigurationParameterBase> configurationParameterBases;
            using (XmlReader reader = XmlReader.Create(new StringReader(configurationsStr)))
            {
                // The private overload starts with ReadStartElement, which moves to content by
                // itself, so no initial Read is needed here.
                configurationParameterBases = ReadConfigurationList(reader, readDetailsFromStandardParameters);
            }
            return configurationParameterBases;
        }

        /// <summary>
        /// Reads the configuration list.
        /// </summary>
        /// <param name="fs">The fs.</param>
        /// <returns></returns>
        public static IEnumerable<ConfigurationParameterBase> ReadConfigurationList(Stream fs)
        {
            List<ConfigurationParameterBase> configurationParameterBases;
            using (XmlReader reader = XmlReader.Create(fs))
            {
                // The stream overload always reads without details from standard parameters.
                configurationParameterBases = ReadConfigurationList(reader, false);
            }
            return configurationParameterBases;
        }


        /// <summary>
        /// Builds the protocol mapping.
        /// </summary>
        /// <param name="fs">The file stream.</param>
        /// <returns>
        /// ProtocolMapping class that holds all the parameters
        /// </returns>
        public static ProtocolMapping BuildProtocolMapping(Stream fs)
        {
            // These collections are filled while reading PRM elements: code maps keyed by name and
            // by numeric code, distinct bit-range and section-name lists, and quantity triples
            // grouped by Group. All of them become arguments of the ProtocolMapping built at the
            // end.
            HashSet<BitRangeList> bitsRange = new HashSet<BitRangeList>();
            HashSet<SectionNameList> sectionName = new HashSet<SectionNameList>();
            Dictionary<string, ParamCodeMap> dictOfCodeMapsByName = new Dictionary<string, ParamCodeMap>();
            Dictionary<Group, HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>> dictOfCodeMapsByGroup = new Dictionary<Group, HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>>();
            Dictionary<uint, ParamCodeMap> dictOfCodeMapsByCode = new Dictionary<uint, ParamCodeMap>();
            Version version = new Version(0, 0, 0, 0);
            using (XmlReader reader = XmlReader.Create(fs))
            {
                // The version attribute is read from the root element before ReadStartElement
                // moves past it.
                reader.MoveToContent();
                var versionAttr = reader.GetAttribute(PQZXMLAttributes.version.ToString());
                if (!string.IsNullOrEmpty(versionAttr))
                {
                    var versionParts = versionAttr.Split('.');
                    if(versionParts.Length == 3)
                    {
                        int major = 0;
                        int.TryParse(versionParts[0], out major);
                        int minor = 0;
                        int.TryParse(versionParts[1], out minor);
                        int build = 0;
                        int.TryParse(versionParts[2], out build);
                        version = new Version(major, minor, build, 0);
                    }
                    
                }
                
                reader.ReadStartElement(PQZXMLAttributes.DEFINITIONS.ToString());
                reader.MoveToContent();
                // Each PRM holds, in this order: Name, optional Type, Code, optional Units,
                // optional AlternateCodes, any number of Section elements, and optional DataType.
                // Optional elements are detected by peeking at reader.Name, so this order must be
                // kept.
                while (reader.Name == PQZXMLAttributes.PRM.ToString())
                {
                    reader.ReadStartElement(PQZXMLAttributes.PRM.ToString());
                    reader.MoveToContent();
                    // Any exception inside a PRM is swallowed. Tables already updated for that PRM
                    // keep their entries, and reading resumes with the ReadEndElement after the
                    // catch.
                    try
                    {
                        // Reading the parameter type and name and set it in the codes
                        ParamCodeMap paramCode = new ParamCodeMap();

                        String name = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
                        reader.MoveToContent();

                        // Try to put the in groups hash
                        try
                        {
                            // Worked example with placeholder parts: 'QNT_G_#S_I_C_Q' splits into
                            // six parts. G must parse as a Group, '#S' is skipped because it
                            // starts with '#', and then I, C and Q must parse as
                            // IntervalSynchronized, CalculationBase and QuantityEnum. A name with
                            // too few parts throws IndexOutOfRangeException, which the inner catch
                            // absorbs; the PRM is still mapped by name and code.
                            String[] nameSplit = name.Split('_');
                            Group group;
                            if (Enum.TryParse(nameSplit[1], out group))
                            {
                                // index 0 is QNT, index 1 is Group name -> so start from index 2
                                var index = 2;

                                // check if next value is the Swell / Dyp / RST
                                if (nameSplit[2].StartsWith("#"))
                                {
                                    index++;
                                }

                                IntervalSynchronized nameIntervalSynchronized;
                                if (Enum.TryParse(nameSplit[index], out nameIntervalSynchronized))
                                {
                                    index++;
                                    CalculationBase namecalculationBase;
                                    if (Enum.TryParse(nameSplit[index], out namecalculationBase))
                                    {
                                        index++;
                                        QuantityEnum nameQuantityEnum;
                                        if (Enum.TryParse(nameSplit[index], out nameQuantityEnum))
                                        {
                                            HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>> inMapByGroup;
                                            // Each group gets one set of
                                            // interval/calculation/quantity triples. Tuple
                                            // equality compares the items, so a repeated triple is
                                            // stored only once.
                                            if (!dictOfCodeMapsByGroup.TryGetValue(group, out inMapByGroup))
                                            {
                                                inMapByGroup = new HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>();
                                                dictOfCodeMapsByGroup[group] = inMapByGroup;
                                            }
                                            inMapByGroup.Add(new Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>(nameIntervalSynchronized, namecalculationBase, nameQuantityEnum));
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                        if (reader.Name == PQZXMLAttributes.Type.ToString())
                        {
                            // the type is not important anymore and will not be read. instead
                            // units are expected for that purpose.
                            reader.ReadElementString(PQZXMLAttributes.Type.ToString());
                            reader.MoveToContent();
                        }


                        string code = reader.ReadElementString(PQZXMLAttributes.Code.ToString());
                        reader.MoveToContent();
                        // unit stays null when no Units element follows Code.
                        UnitBase unit = null;
                        if (reader.Name == PQZXMLAttributes.Units.ToString())
                        {
                            String strUnit = reader.ReadElementString(PQZXMLAttributes.Units.ToString());
                            reader.MoveToContent();
                            UnitsEnum unitFromFile;
                            // Text that matches a UnitsEnum member becomes a standard unit. Any
                            // other text, including empty text, becomes a custom unit carrying
                            // that text.
                            if (Enum.TryParse<UnitsEnum>(strUnit, out unitFromFile))
                            {
                                unit = new StandartUnits(unitFromFile);
                            }
                            else
                            {
                                // custom unit
                                unit = new CustomUnit(strUnit);
                            }
                        }

                        // Name and code must both be non-empty for the PRM to be registered. The
                        // code is hexadecimal, so '1A' is read as 26. A later PRM with the same
                        // name or code replaces this entry in the tables.
                        if (!String.IsNullOrEmpty(name) &&
                            !String.IsNullOrEmpty(code))
                        {
                            uint hexCode = System.Convert.ToUInt32(code, 16);
                            paramCode.NameBase = name;
                            paramCode.CodeBase = hexCode;
                            paramCode.Unit = unit;

                            // For BaseName
                            dictOfCodeMapsByName[name] = paramCode;
                            dictOfCodeMapsByCode[hexCode] = paramCode;
                        }
                        // Reading the alternate code


                        List<uint> alternateCodes = new List<uint>();
                        // Alternate codes are comma-separated hex, so '10,2F' gives 16 and 47.
                        // Each code is mapped to the same ParamCodeMap in the by-code table,
                        // replacing any earlier entry for that code.
                        if (reader.Name == PQZXMLAttributes.AlternateCodes.ToString())
                        {
                            String alternateCodesStr = reader.ReadElementString(PQZXMLAttributes.AlternateCodes.ToString());
                            reader.MoveToContent();
                            foreach (string code2 in alternateCodesStr.Split(new[] { ',' }))
                            {
                                uint hexCode = System.Convert.ToUInt32(code2, 16);
                                alternateCodes.Add(hexCode);
                            }

                        }
                        // When no AlternateCodes element is present, the list assigned here is
                        // empty.
                        paramCode.AlternateCodes = alternateCodes;

                        foreach (var alt in alternateCodes)
                        {
                            dictOfCodeMapsByCode[alt] = paramCode;
                        }

                        // Reading the Sections
                        while (reader.Name == PQZXMLAttributes.Section.ToString())
                        {
                            // Each Section holds Name, an optional hexadecimal CodeOffset,
                            // CodeBitsRange and ValuesRange, in that order.
                            reader.ReadStartElement(PQZXMLAttributes.Section.ToString());
                            reader.MoveToContent();

                            #region section attributes

                            string sectionNameValue = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
                            reader.MoveToContent();

                            // The offset is 0 when CodeOffset is absent.
                            uint sectionCodeOffset = 0;
                            if (reader.Name == PQZXMLAttributes.CodeOffset.ToString())
                            {
                                sectionCodeOffset = System.Convert.ToUInt32(reader.ReadElementString(PQZXMLAttributes.CodeOffset.ToString()), 16);
                                reader.MoveToContent();
                            }

                            string bitRangeStr = reader.ReadElementString(PQZXMLAttributes.CodeBitsRange.ToString());
                            reader.MoveToContent();

                            string paramRange = reader.ReadElementString(PQZXMLAttributes.ValuesRange.ToString());
                            reader.MoveToContent();

                            reader.ReadEndElement();
                            reader.MoveToContent();

                            #endregion

                            #region protocol mapping

                            // Both ranges need two comma-separated numbers: '0,7' gives bits 0 to
                            // 7, and '0,255' gives min 0 and max 255. Unparseable parts become 0.
                            // A range with no comma throws IndexOutOfRangeException, and the outer
                            // catch drops the rest of this PRM.
                            string[] bitRangeToIntArr = bitRangeStr.Split(',');
                            Int32.TryParse(bitRangeToIntArr[0], out int bitRangeFirst);
                            Int32.TryParse(bitRangeToIntArr[1], out int bitRangeSecond);

                            string[] valueRangeToIntArr = paramRange.Split(',');
                            UInt32.TryParse(valueRangeToIntArr[0], out uint min);
                            UInt32.TryParse(valueRangeToIntArr[1], out uint max);

                            //since codebit range is asociated with param code map (which is accesable by its full name), we can create the codeBitRange with only one constructor.
                            CodeBitRange codeBitRange = new CodeBitRange(bitRangeFirst, bitRangeSecond, sectionCodeOffset);

                            // The section offset is passed both into the CodeBitRange and into
                            // AddSection.
                            paramCode.AddSection(sectionNameValue, codeBitRange, min, max, sectionCodeOffset);
                            #endregion
                        }

                        // The lists are added only when the PRM had at least one section. The
                        // HashSets drop duplicates according to the list types' own equality.
                        if (paramCode.CodeBitRangeList.List.Count > 0)
                        {
                            bitsRange.Add(paramCode.CodeBitRangeList);
                        }
                        if (paramCode.SectionsNameList.List.Count > 0)
                        {
                            sectionName.Add(paramCode.SectionsNameList);
                        }

                        // DataType is optional. Text that does not parse as FENROBEXType leaves
                        // paramCode.DataType unchanged.
                        if (reader.Name == PQZXMLAttributes.DataType.ToString())
                        {
                            FENROBEXType fenrobexType;
                            if (Enum.TryParse(reader.ReadElementString(PQZXMLAttributes.DataType.ToString()), out fenrobexType))
                            {
                                paramCode.DataType = fenrobexType;
                            }

                            reader.MoveToContent();
                        }
                    }
                    catch
                    {
                    }
                    // Closes the PRM, so the next loop test can check for another PRM.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
                reader.ReadEndElement();  // read the end of the DEFINITIONS
            }

            // The sets become lists here, so their order is whatever HashSet enumeration yields.
            return new ProtocolMapping(version, dictOfCodeMapsByName, dictOfCodeMapsByCode, bitsRange.ToList(), sectionName.ToList(), dictOfCodeMapsByGroup);
        }

        public static void ReadSystemEventAdditionalData(string additionalDataXML, out string message, out ConfigurationParameterAndValueContainer configurations, ProtocolMapping protocolMapping = null)
        {
            message = string.Empty;
            configurations = new ConfigurationParameterAndValueContainer();
            // Null or empty input returns the empty defaults set above, without any parsing.
            if (String.IsNullOrEmpty(additionalDataXML))
            {
                return;
            }

            // Otherwise both out values come from the helper alone, replacing the defaults.
            ParseAdditionalDataForSystemEvent(additionalDataXML, out message, out configurations, protocolMapping);
        }

        public static IEnumerable<CustomMeasurementParameter> ReadCustomMeasurmentsParameters(string customParametersXML)
        {
            List<CustomMeasurementParameter> toReturn = new List<CustomMeasurementParameter>();

            using (XmlReader reader = XmlReader.Create(new StringReader(customParametersXML)))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                // The root must be Items. Each Item child is read by
                // RaedCustomMeasurementParameter, and an item that throws is left out by the empty
                // catch.
                reader.ReadStartElement(PQZXMLAttributes.Items.ToString());
                reader.MoveToContent();

                // Parse the file and display each of the nodes.
                while (reader.Name == PQZXMLAttributes.Item.ToString())
                {
                    try
                    {
                        reader.MoveToContent();
                        reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                        reader.MoveToContent();

                        CustomMeasurementParameter customMeasurementParameter = RaedCustomMeasurementParameter(reader);

                        toReturn.Add(customMeasurementParameter);

                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                    catch
                    {

                    }
                }
            }
            return toReturn;
        }

        public static MeasurmentsParameterDetails ReadMeasurementParameterDetails(string parameterDetails)
        {
            MeasurmentsParameterDetails toReturn;
            using (XmlReader reader = XmlReader.Create(new StringReader(parameterDetails)))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                reader.MoveToContent();

                // The reader is handed over positioned on the root element; the helper decides
                // which root it accepts.
                toReturn = RaedMeasurementParameterDetails(reader);
            }
            return toReturn;
        }

        public static List<MeasurementParameterBase> RaeddMeasurementParameter(string parameter)
        {
            List<MeasurementParameterBase> list;
            using (XmlReader reader = XmlReader.Create(new StringReader(parameter)))
            {
                reader.Read();
                reader.MoveToContent(); //moves to the content

                reader.MoveToContent();

                // The root must be Item. The helper also reports osTime and localID, which this
                // method discards.
                reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                long? localID;
                float? osTime;
                list = ReadMeasurementParameterID(reader, null, out osTime, out localID);

                reader.ReadEndElement();
            }
            return list;
        }
        public static EventBase ReadEvent(string eventXML)
        {
            EventBase fenrobexEvent;
            using (XmlReader reader = XmlReader.Create(new StringReader(eventXML)))
            {
                // Only Read is called, so the reader may still sit on an XML declaration rather
                // than the root when the helper starts. Events are read as BASIC_EVENT_STRUCTURE
                // without a protocol mapping.
                reader.Read();

                fenrobexEvent = ReadEvent(reader, EventRequestTypeEnum.BASIC_EVENT_STRUCTURE, null);
            }
            return fenrobexEvent;
        }

        public static List<EventConfigurationStruct> ReadEventConfigurationStruct(string message)
        {
            List<EventConfigurationStruct> toReturn = new List<EventConfigurationStruct>();
            using (XmlReader reader = XmlReader.Create(new StringReader(message)))
            {
                reader.Read();//reads the Requst\Resopnce record
                reader.MoveToContent(); //moves to the content

                // The root must be Events. Event children are parsed one by one, and any Event
                // that throws is left out.
                reader.ReadStartElement(PQZXMLAttributes.Events.ToString()); //Responce
                reader.MoveToContent();


                while (reader.Name == PQZXMLAttributes.Event.ToString())
                {
                    try
                    {
                        reader.ReadStartElement(PQZXMLAttributes.Event.ToString());
                        reader.MoveToContent();
                        EventConfigurationStruct eventConfigurationStruct = ReadEventConfigurationStruct(reader);
                        toReturn.Add(eventConfigurationStruct);

                        reader.ReadEndElement();
                        reader.MoveToContent();


                    }
                    catch
                    {

                    }
                }
            }
            return toReturn;
        }

        public static PQDifRecordIfoContainer ReadPQDifRecords(string recordsXML)
        {
            // Parse xml.
            // Save to PQDifRecordInfo list.
            // Return PQDifRecordInfo result.

            PQDifRecordIfoContainer toReturn = new PQDifRecordIfoContainer();
            // Records starts as an empty list, so a document with no PQDIFRecordInfo elements
            // still returns a usable list.
            toReturn.Records = new List<PQDifRecordInfo>();

            using (XmlReader reader = XmlReader.Create(new StringReader(recordsXML)))
            {
                reader.Read();
                reader.MoveToContent();

                // The header must list Name, Status and Message, in that order, before any
                // PQDIFRecordInfo element.
                reader.ReadStartElement(PQZXMLAttributes.PQDIFRecordsInfo.ToString());
                reader.MoveToContent();

                // get name
                toReturn.PQDIFName = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
                reader.MoveToContent();

                // get status
                bool status; 
                // bool.TryParse ignores case and surrounding whitespace. Any other text, including
                // empty text, leaves status false. The parsed value is stored as isError.
                bool.TryParse(reader.ReadElementString(PQZXMLAttributes.Status.ToString()), out status);
                reader.MoveToContent();
                toReturn.isError = status;

                // get Message
                toReturn.ErrorMessage = reader.ReadElementString(PQZXMLAttributes.Message.ToString());
                reader.MoveToContent();

                //reder all Records
                while (reader.Name == PQZXMLAttributes.PQDIFRecordInfo.ToString())
                {
                    // There is no try/catch here, so one malformed record stops the whole read.
                    reader.ReadStartElement(PQZXMLAttributes.PQDIFRecordInfo.ToString());
                    reader.MoveToContent();

                   PQDifRecordInfo pqDifRecord = ReadPQDIFRecord(reader);
                    toReturn.Records.Add(pqDifRecord);
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                reader.ReadEndElement();
            }
            return toReturn;
        }

        private static PQDifRecordInfo ReadPQDIFRecord(XmlReader reader)
        {
            PQDifRecordInfo toReturn = new PQDifRecordInfo();            

            // get Name
            string name = reader.ReadElementString(PQZXMLAttributes.Name.ToString());
            reader.MoveToContent();
            toReturn.Name = name;
                       

            // ReadElementString moves to content before reading, so no MoveToContent is needed
            // between these elements.
            string startTimeStr = reader.ReadElementString(PQZXMLAttributes.StartTime.ToString());

            // A missing or non-numeric start or end time becomes 0.
            long startTimeLong = 0;
            if (!string.IsNullOrEmpty(startTimeStr))
            {
                long.TryParse(startTimeStr, out startTimeLong);
            }
            toReturn.StartTime = startTimeLong;
          

            string endTimeStr = reader.ReadElementString(PQZXMLAttributes.EndTime.ToString());

            long endTimeLong = 0;
            if (!string.IsNullOrEmpty(endTimeStr))
            {
                long.TryParse(endTimeStr, out endTimeLong);
            }
            toReturn.EndTime = endTimeLong;
                        

            // The parameter list is read without a protocol mapping and appended to the record's
            // Parameters collection.
            var parameters = ReadListOfMeasurementParameterID(reader, null);

            foreach(var parameter in parameters)
            {
                toReturn.Parameters.Add(parameter);
            }

            // PQDIFEventsRecord is optional; when it is absent, IsContainsEvents is left
            // untouched.
            if (reader.Name == PQZXMLAttributes.PQDIFEventsRecord.ToString())
            {
                string isEvensStr = reader.ReadElementString(PQZXMLAttributes.PQDIFEventsRecord.ToString());
                bool isContainsEvents = false;

                if (!string.IsNullOrEmpty(isEvensStr))
                {                   
                    bool.TryParse(isEvensStr, out isContainsEvents);
                }
                toReturn.IsContainsEvents = isContainsEvents;
            }

            return toReturn;
        }

        private static List<ConfigurationParameterBase> ReadConfigurationList(XmlReader reader, bool readDetailsFromStandardParameters)
        {
            List<ConfigurationParameterBase> list = new List<ConfigurationParameterBase>();
            // Expects a Parameters root whose first child is NumOfParameters. That value is read
            // and discarded, because the loop counts the Item elements itself.
            reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            reader.MoveToContent();


            reader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            reader.MoveToContent();

            while (reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {
                reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                reader.MoveToContent();


                // readDetailsFromStandardParameters is passed unchanged to the parse of each item.
                ConfigurationParameterBase configurationParameter
                    = ReadConfigurationParameterWithDetails(reader, readDetailsFromStandardParameters);

                list.Add(configurationParameter);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
            reader.MoveToContent();
            return list;
        }
    }
}
