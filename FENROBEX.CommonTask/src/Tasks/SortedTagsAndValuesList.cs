/*
 * Converts a chosen order of configuration parameters, and a mapping from parameters to value
 * lists, to and from XML strings. The string constructor parses each non-empty input with
 * XmlReader. The order XML is a Parameters element holding NumOfParameters followed by Item
 * elements, each with Name, an optional Type and optional Details. The values XML is scanned for
 * Item elements, and each Item's Values text is split on commas into typed values. The two Write
 * methods reverse this with an XmlTextWriter on a MemoryStream and decode the bytes back into a
 * string. Element names are the PQZXMLAttributes member names, taken through ToString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.Data.Tasks
{
    /// <summary>
    /// Holds two independent parts, SelectedTagsOrder and SelectedTagsAndValues, and either part
    /// may be null.
    /// </summary>
    public class SortedTagsAndValuesList
    {
        /// <summary>
        /// Null when the string constructor receives a null or empty order XML, and
        /// WriteSelectedTagsOrderToXML then returns null.
        /// </summary>
        public List<ConfigurationParameterBase> SelectedTagsOrder { get; set; }
        public ConfigurationParametersAndValuesContainer SelectedTagsAndValues { get; set; }

        /// <summary>
        /// Stores both references as given, without copying or validating them.
        /// </summary>
        public SortedTagsAndValuesList(List<ConfigurationParameterBase> selectedTagsOrder, ConfigurationParametersAndValuesContainer selectedTagsAndValues)
        {
            SelectedTagsOrder = selectedTagsOrder;
            SelectedTagsAndValues = selectedTagsAndValues;
        }
        /// <summary>
        /// A null or empty string leaves the matching property null. Otherwise it is parsed, and
        /// XmlException or FormatException from malformed input propagates. Details of
        /// StandardConfiguration parameters are not read, because false is passed.
        /// </summary>
        public SortedTagsAndValuesList(string selectedTagsOrderXML, string selectedTagsAndValuesXML)
        {
            if (string.IsNullOrEmpty(selectedTagsOrderXML))
            {
                SelectedTagsOrder = null;
            }
            else
            {
                // The private reader builds a List, so this cast yields that list rather than
                // null.
                SelectedTagsOrder = ReadConfigurationList(selectedTagsOrderXML, false) as List<ConfigurationParameterBase>;
            }

            if (string.IsNullOrEmpty(selectedTagsAndValuesXML))
            {
                SelectedTagsAndValues = null;
            }
            else
            {
                // Dictionary.Add inside the parser throws if two Items produce keys that compare
                // equal, so duplicate parameters make construction fail.
                Dictionary<ConfigurationParameterBase, List<BaseValue>> selectedTagsAndValues = GetConfiguerationAndValues(selectedTagsAndValuesXML);
                if (selectedTagsAndValues != null)
                {
                    SelectedTagsAndValues = new ConfigurationParametersAndValuesContainer();

                    // Copies each parsed pair into the container in the order the dictionary
                    // enumerates them.
                    foreach (ConfigurationParameterBase configurationParameterBase in selectedTagsAndValues.Keys)
                    {
                        SelectedTagsAndValues.AddConfigurationParametersAndValues(configurationParameterBase, selectedTagsAndValues[configurationParameterBase]);
                    }
                }
            }
        }

        /// <summary>
        /// isUTF8 defaults to false, which selects UnicodeEncoding (UTF-16) for the intermediate
        /// bytes. The returned string is text either way. No XML declaration is written, because
        /// WriteStartDocument is never called.
        /// </summary>
        public string WriteSelectedTagsOrderToXML(bool isUTF8 = false)
        {
            string result = null;
            if (SelectedTagsOrder != null)
            {
                result = WriteConfigurationParametersList(SelectedTagsOrder, false, isUTF8);
            }
            return result;
        }

        /// <summary>
        /// Flattens the container into a temporary dictionary so the shared writer can emit one
        /// Item per parameter. UTF-16 is always used, because false is passed as isUTF8.
        /// </summary>
        public string WriteSelectedTagsAndValuesToXML()
        {
            string result = null;
            if (SelectedTagsAndValues != null)
            {
                Dictionary<ConfigurationParameterBase, List<BaseValue>> tempDic = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
                foreach (ConfigurationParameterBase configParam in SelectedTagsAndValues.GetConfigurationParameters())
                {
                    List<BaseValue> curParamValues = SelectedTagsAndValues.GetConfigurationParameterValues(configParam) as List<BaseValue>;
                    tempDic.Add(configParam, curParamValues);
                }
                result = WriteConfigurationAndValues(tempDic, false);
            }
            return result;
        }

        /// <summary>
        /// Wraps the string in an XmlReader. The reader is disposed once the list is built.
        /// </summary>
        static IEnumerable<ConfigurationParameterBase> ReadConfigurationList(string configurationsStr, bool readDetailsFromStandardParameters)
        {
            List<ConfigurationParameterBase> result;
            using (XmlReader reader = XmlReader.Create(new StringReader(configurationsStr)))
            {
                result = ReadConfigurationList(reader, readDetailsFromStandardParameters);
            }
            return result;
        }
        /// <summary>
        /// Expects the reader to be positioned on the Parameters start element. The NumOfParameters
        /// text is read only to step past it, so the list length comes from the number of
        /// consecutive Item elements, not from that count. After the loop, ReadEndElement requires
        /// the closing Parameters tag, so any other element left there throws.
        /// </summary>
        static List<ConfigurationParameterBase> ReadConfigurationList(XmlReader reader, bool readDetailsFromStandardParameters)
        {
            List<ConfigurationParameterBase> result = new List<ConfigurationParameterBase>();

            reader.ReadStartElement(PQZXMLAttributes.Parameters.ToString());
            reader.MoveToContent();

            reader.ReadElementString(PQZXMLAttributes.NumOfParameters.ToString());
            reader.MoveToContent();

            // The loop stops at the first node that is not an Item start element, including the
            // closing Parameters tag.
            while (reader.IsStartElement(PQZXMLAttributes.Item.ToString()))
            {
                reader.ReadStartElement(PQZXMLAttributes.Item.ToString());
                reader.MoveToContent();

                ConfigurationParameterBase parameter = ReadConfigurationParameterWithDetails(reader, readDetailsFromStandardParameters);
                result.Add(parameter);

                // Move to next parameter
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
            reader.MoveToContent();
            return result;
        }
        /// <summary>
        /// Reads Name/Type and then, unless the parameter is a StandardConfiguration and the flag
        /// is false, the optional Details block. When details are skipped, the reader is left
        /// wherever the name reader stopped.
        /// </summary>
        static ConfigurationParameterBase ReadConfigurationParameterWithDetails(XmlReader paramReader, bool readDetailsFromStandardParameters)
        {
            ConfigurationParameterBase result = ReadConfigurationNameAndType(paramReader);
            paramReader.MoveToContent();
            //if the param inherits from standard config, but not readDetailsFromStandardParameters, then not read the details
            if (readDetailsFromStandardParameters || !(result is StandardConfiguration))
                ReadParamDetails(paramReader, ref result);
            return result;
        }
        /// <summary>
        /// Identifies the parameter either by a Code element, parsed as hexadecimal ("1A" gives 26)
        /// and looked up in the mapping, or by a Name element. Every caller in this class passes no
        /// mapping, so an Item that starts with Code always throws here.
        /// </summary>
        static ConfigurationParameterBase ReadConfigurationNameAndType(XmlReader paramReader, Dictionary<uint, string> mappingFromParamCodeToParamName = null)
        {
            if (paramReader == null)
                throw new Exception("The parameters reader is with null value.");

            string parameterName = null;
            string parameterType = null;

            //read the name of the node
            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributes.Code.ToString())
            {
                if (mappingFromParamCodeToParamName != null)
                {
                    string currPramCode = paramReader.ReadElementString(PQZXMLAttributes.Code.ToString());
                    paramReader.MoveToContent();
                    uint currParamCodeAsUint = Convert.ToUInt32(currPramCode, 16);

                    if (!mappingFromParamCodeToParamName.ContainsKey(currParamCodeAsUint))
                    {
                        throw new Exception("parameter code not exists in the mapping");
                    }
                    parameterName = mappingFromParamCodeToParamName[currParamCodeAsUint];
                }
                else
                {
                    throw new Exception("no mapping exist : parameter with code.");
                }
            }
            else
            {
                // ReadElementString throws XmlException if the current element is not Name, so
                // either Code or Name must come first in each Item.
                parameterName = paramReader.ReadElementString(PQZXMLAttributes.Name.ToString());
                paramReader.MoveToContent();
            }

            if (parameterName == null)
                throw new ArgumentException("Missing element 'Name' or 'Code' in node 'Param'");

            //read the type of the node, if it exists
            if (paramReader.Name == PQZXMLAttributes.Type.ToString())
            {
                parameterType = paramReader.ReadElementString(PQZXMLAttributes.Type.ToString());
                paramReader.MoveToContent();
            }

            return ConfigurationParametersUtils.GetConfigurationBase(parameterName, parameterType);
        }
        /// <summary>
        /// Builds a new ConfigurationParameterDetails and assigns it to the parameter's Details.
        /// The ref variable itself is never replaced. The child elements are optional, but they are
        /// checked in a fixed order: IsTaggable, Description, Units, Range, PossibleValues,
        /// IsValuesExtendable, CanFetchFromDevice, IsAdminCanEdit, Group. An element out of that
        /// order is not consumed, and the closing ReadEndElement then throws. Without a Details
        /// element the defaults still apply: admin can edit is true, the other flags are false, and
        /// the group is empty.
        /// </summary>
        static void ReadParamDetails(XmlReader paramReader, ref ConfigurationParameterBase configurationBase)
        {
            string description = null;
            UnitBase units = null;
            ConfigurationRange valuesRange = null;
            string[] possibleValues = null;
            bool isValuesExtendable = false;
            bool adminCanEdit = true;
            bool isDivice = false;
            string paramGroup = string.Empty;

            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributes.Details.ToString())
            {
                paramReader.ReadStartElement(PQZXMLAttributes.Details.ToString());
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.IsTaggable.ToString())
                {
                    // The IsTaggable value is only validated. Convert.ToBoolean throws
                    // FormatException for anything other than "True" or "False" in any case, and
                    // its result is discarded.
                    string isTaggable = paramReader.ReadElementString(PQZXMLAttributes.IsTaggable.ToString());
                    try
                    {
                        Convert.ToBoolean(isTaggable);
                    }
                    catch
                    {
                        throw;
                    }
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.Description.ToString())
                {
                    description = paramReader.ReadElementString(PQZXMLAttributes.Description.ToString());
                }
                paramReader.MoveToContent();

                string unitsStr = null;
                if (paramReader.Name == PQZXMLAttributes.Units.ToString())
                {
                    unitsStr = paramReader.ReadElementString(PQZXMLAttributes.Units.ToString());
                    paramReader.MoveToContent();

                    if (string.IsNullOrEmpty(unitsStr))
                        throw new ArgumentException("missing value of 'Units'");

                    UnitsEnum curUnit;
                    // A name from UnitsEnum becomes a StandartUnits, and any other text becomes a
                    // CustomUnit. Enum.TryParse also accepts numeric strings, so "3" maps to the
                    // member whose value is 3.
                    if (Enum.TryParse(unitsStr, out curUnit))
                        units = new StandartUnits(curUnit);
                    else
                        units = new CustomUnit(unitsStr);
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.Range.ToString())
                {
                    string str = paramReader.ReadElementString(PQZXMLAttributes.Range.ToString());
                    paramReader.MoveToContent();

                    if (string.IsNullOrEmpty(str))
                        throw new ArgumentException("missing Range value");

                    valuesRange = new ConfigurationRange(str);
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.PossibleValues.ToString())
                {
                    string str = paramReader.ReadElementString(PQZXMLAttributes.PossibleValues.ToString());

                    if (string.IsNullOrEmpty(str))
                        throw new ArgumentException("missing value of 'Values'");

                    // The split does no trimming, so "a, b" yields "a" and " b". These strings are
                    // later converted using the parameter's type.
                    possibleValues = str.Split(',');
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.IsValuesExtendable.ToString())
                {
                    string str = paramReader.ReadElementString(PQZXMLAttributes.IsValuesExtendable.ToString());
                    if (string.IsNullOrEmpty(str))
                        throw new ArgumentException("missing value of 'IsValuesExtendable'");
                    isValuesExtendable = Convert.ToBoolean(str);
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.CanFetchFromDevice.ToString())
                {
                    string str = paramReader.ReadElementString(PQZXMLAttributes.CanFetchFromDevice.ToString());
                    paramReader.MoveToContent();

                    if (string.IsNullOrEmpty(str))
                        throw new ArgumentException("missing value of 'CanFetchFromDevice'");

                    isDivice = Convert.ToBoolean(str);
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.IsAdminCanEdit.ToString())
                {
                    string str = paramReader.ReadElementString(PQZXMLAttributes.IsAdminCanEdit.ToString());
                    paramReader.MoveToContent();

                    if (string.IsNullOrEmpty(str))
                        throw new ArgumentException("missing value of 'IsAdminCanEdit'");

                    adminCanEdit = Convert.ToBoolean(str);
                }
                paramReader.MoveToContent();

                if (paramReader.Name == PQZXMLAttributes.Group.ToString())
                {
                    paramGroup = paramReader.ReadElementString(PQZXMLAttributes.Group.ToString());
                    paramReader.MoveToContent();

                    if (string.IsNullOrEmpty(paramGroup))
                        throw new ArgumentException("missing value of 'Group'");
                }

                // Consumes the closing Details tag. This requires every child to have been read by
                // the checks above.
                paramReader.ReadEndElement();
                paramReader.MoveToContent();
            }

            ConfigurationParameterDetails configurationDetails = new ConfigurationParameterDetails();

            // An empty description is not assigned, so the details object keeps its own default in
            // that case.
            if (!string.IsNullOrEmpty(description))
                configurationDetails.Description = description;

            configurationDetails.Units = units;

            configurationDetails.Range = valuesRange;

            if (possibleValues != null)
                configurationDetails.Values = ConfigurationParametersUtils.BuildConfigurationValues(configurationBase.ParameterType, possibleValues);

            configurationDetails.IsValuesExtendable = isValuesExtendable;
            configurationDetails.IsDeviceParameter = isDivice;
            configurationDetails.IsAdminCanEdit = adminCanEdit;
            configurationDetails.Group = paramGroup;

            configurationBase.Details = configurationDetails;
        }
        /// <summary>
        /// Walks every node of the document and handles each Item start element, whatever its
        /// parent. The NumOfParameters element is not needed or read. An empty Parameters element
        /// yields an empty dictionary rather than null.
        /// </summary>
        static Dictionary<ConfigurationParameterBase, List<BaseValue>> GetConfiguerationAndValues(string configurationsAndValues)
        {
            Dictionary<ConfigurationParameterBase, List<BaseValue>> result = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();

            using (XmlReader triggerLogValueReader = XmlReader.Create(new StringReader(configurationsAndValues)))
            {
                while (triggerLogValueReader.Read())
                {
                    // The Name is tested before IsStartElement, so end tags named Item are
                    // ignored.
                    if (triggerLogValueReader.Name == PQZXMLAttributes.Item.ToString() && triggerLogValueReader.IsStartElement())
                    {
                        triggerLogValueReader.MoveToContent();
                        triggerLogValueReader.ReadStartElement(PQZXMLAttributes.Item.ToString());

                        var data = ReadConfigurationAndValues(triggerLogValueReader);
                        // Add throws ArgumentException when a second Item yields a key equal to
                        // one already present.
                        result.Add(data.Item1, data.Item2);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Reads the parameter's name and type, then skips forward node by node past any Details
        /// content, whose values are discarded, to the Values element. Its comma-separated text is
        /// converted using the parameter's type. For example, "1,2" gives two values. If no Values
        /// element is reached before the end of the input, the returned list is empty.
        /// </summary>
        static Tuple<ConfigurationParameterBase, List<BaseValue>> ReadConfigurationAndValues(XmlReader reader)
        {
            List<BaseValue> values = new List<BaseValue>();
            ConfigurationParameterBase param = ReadConfigurationNameAndType(reader);

            //skip the details, they are not kept
            while (reader.Name != PQZXMLAttributes.Details.ToString() && reader.Name != PQZXMLAttributes.Values.ToString())
            {
                if (!reader.Read())
                    break;
            }
            if (reader.Name == PQZXMLAttributes.Details.ToString())
            {
                while (reader.Name != PQZXMLAttributes.Path.ToString() && reader.Name != PQZXMLAttributes.Values.ToString())
                {
                    if (!reader.Read())
                        break;
                }
                if (reader.Name == PQZXMLAttributes.Path.ToString())
                {
                    // The Path text is read only to move past it. It is not stored.
                    reader.ReadString();
                }
            }

            while (reader.Name != PQZXMLAttributes.Values.ToString() && reader.Read())
            { }

            string[] strValues = null;
            if (reader.Name == PQZXMLAttributes.Values.ToString())
            {
                //if there are no values, the read result shoud be string.empty
                string strRead = reader.ReadString();
                // Splitting an empty string yields one empty entry, so the check below maps empty
                // text to an empty list instead of converting "".
                strValues = strRead.Split(',');

                if (strValues != null && !string.IsNullOrEmpty(strRead))
                {
                    values = ConfigurationParametersUtils.BuildConfigurationValues(param.ParameterType, strValues);
                }
                else
                {
                    values = new List<BaseValue>();
                }

            }
            return new Tuple<ConfigurationParameterBase, List<BaseValue>>(param, values);
        }

        /// <summary>
        /// The writer closes sm when it is disposed. MemoryStream.ToArray still works on a closed
        /// stream, so the bytes are copied into a fresh stream and decoded. The StreamReader
        /// detects the encoding from a byte-order mark when one is present.
        /// </summary>
        static string WriteConfigurationParametersList(IEnumerable<ConfigurationParameterBase> configurations, bool writeDetalisOnStandrdParameters, bool isUTF8)
        {
            MemoryStream sm = new MemoryStream();
            WriteConfigurationParametersListToStream(configurations, sm, writeDetalisOnStandrdParameters, isUTF8);

            return new StreamReader(new MemoryStream(sm.ToArray())).ReadToEnd();
        }
        /// <summary>
        /// Writes Parameters, then NumOfParameters, then one Item per parameter. Count() enumerates
        /// the sequence once before the loop enumerates it again, so the sequence must give the
        /// same items both times.
        /// </summary>
        static void WriteConfigurationParametersListToStream(IEnumerable<ConfigurationParameterBase> configurations, Stream sm, bool writeDetalisOnStandrdParameters, bool isUTF8)
        {
            Encoding encoding;
            if (isUTF8)
                encoding = new UTF8Encoding();
            else
                encoding = new UnicodeEncoding();

            // Disposing the XmlTextWriter flushes the buffered XML into sm before the caller reads
            // it.
            using (XmlTextWriter writer = new XmlTextWriter(sm, encoding))
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());

                writer.WriteElementString(PQZXMLAttributes.NumOfParameters.ToString(), configurations.Count().ToString());

                foreach (ConfigurationParameterBase tempConfigurations in configurations)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    ConvertParameterNameAndTypeToXml(tempConfigurations, writer, writeDetalisOnStandrdParameters);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Writes Name, or Code when a mapping is supplied, which no caller in this class does. A
        /// parameter whose ToString does not parse as a StandardConfigurationEnum name is treated
        /// as non-standard and always gets Type and Details. A standard parameter gets neither Type
        /// nor, unless the flag is set, Details.
        /// </summary>
        static void ConvertParameterNameAndTypeToXml(ConfigurationParameterBase currParameter, XmlWriter writer, bool writeDetalisOnStandrdParameters, Dictionary<string, uint> mappingFromParamNameToParamCode = null)
        {
            string currentParameterName = currParameter.ToString();
            StandardConfigurationEnum standardConfigInstance;

            if (mappingFromParamNameToParamCode != null)
            {
                //for the export mapping, write the param code
                string currPramCode = GetParameterCodeFromMap(mappingFromParamNameToParamCode, currentParameterName);
                writer.WriteElementString(PQZXMLAttributes.Code.ToString(), currPramCode);
            }
            else
            {
                writer.WriteElementString(PQZXMLAttributes.Name.ToString(), currentParameterName);
            }

            if (!Enum.TryParse(currParameter.ToString(), out standardConfigInstance))
            {
                writer.WriteElementString(PQZXMLAttributes.Type.ToString(), currParameter.ParameterType.ToString());
                WriteParametersDetailsToXML(currParameter, writer);
                return;
            }

            if (writeDetalisOnStandrdParameters)
            {
                WriteParametersDetailsToXML(currParameter, writer);
            }
        }
        /// <summary>
        /// Throws when the name has no entry in the map. Otherwise it returns the code through
        /// uint.ToString.
        /// </summary>
        static string GetParameterCodeFromMap(Dictionary<string, uint> mappingFromParamNameToParamCode, string paramName)
        {
            if (!mappingFromParamNameToParamCode.ContainsKey(paramName))
                throw new Exception("Con't find maching code to the parameter name : " + paramName);
            return mappingFromParamNameToParamCode[paramName].ToString();
        }
        /// <summary>
        /// Writes nothing when Details is null. Otherwise it writes the children in the order
        /// ReadParamDetails expects; IsTaggable is never written. The three flags are always
        /// written as "True" or "False", which Convert.ToBoolean reads back.
        /// </summary>
        static void WriteParametersDetailsToXML(ConfigurationParameterBase CurrParameter, XmlWriter writer)
        {
            if (CurrParameter.Details == null)
                return;

            writer.WriteStartElement(PQZXMLAttributes.Details.ToString());

            if (!string.IsNullOrEmpty(CurrParameter.Details.Description))
                writer.WriteElementString(PQZXMLAttributes.Description.ToString(), CurrParameter.Details.Description.ToString());

            if (CurrParameter.Details.Units != null)
                writer.WriteElementString(PQZXMLAttributes.Units.ToString(), CurrParameter.Details.Units.Name);

            if (CurrParameter.Details.Range != null)
                writer.WriteElementString(PQZXMLAttributes.Range.ToString(), CurrParameter.Details.Range.ToString());

            // Values are joined with commas, and the trailing comma is removed. The Count > 0
            // guard keeps Remove from getting index -1. For example, values 1 and 2 give "1,2,"
            // and then "1,2".
            if (CurrParameter.Details.Values != null && CurrParameter.Details.Values.Count > 0)
            {
                string values = "";

                foreach (BaseValue currValue in CurrParameter.Details.Values)
                {
                    values += currValue.ToString() + ",";
                }

                values = values.Remove(values.Length - 1);

                writer.WriteElementString(PQZXMLAttributes.PossibleValues.ToString(), values);
            }

            writer.WriteElementString(PQZXMLAttributes.IsValuesExtendable.ToString(), CurrParameter.Details.IsValuesExtendable.ToString());

            writer.WriteElementString(PQZXMLAttributes.CanFetchFromDevice.ToString(), CurrParameter.Details.IsDeviceParameter.ToString());

            writer.WriteElementString(PQZXMLAttributes.IsAdminCanEdit.ToString(), CurrParameter.Details.IsAdminCanEdit.ToString());

            if (!string.IsNullOrEmpty(CurrParameter.Details.Group))
                writer.WriteElementString(PQZXMLAttributes.Group.ToString(), CurrParameter.Details.Group);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a Parameters root with one Item per dictionary entry and no NumOfParameters
        /// element. The values reader finds Items by scanning, so it does not need that element.
        /// </summary>
        static string WriteConfigurationAndValues(Dictionary<ConfigurationParameterBase, List<BaseValue>> configurationAndValues, bool isUTF8)
        {
            MemoryStream sm = new MemoryStream();
            Encoding encoding;
            if (isUTF8)
                encoding = new UTF8Encoding();
            else
                encoding = new UnicodeEncoding();

            using (XmlTextWriter writer = new XmlTextWriter(sm, encoding))
            {
                writer.WriteStartElement(PQZXMLAttributes.Parameters.ToString());

                foreach (KeyValuePair<ConfigurationParameterBase, List<BaseValue>> currConfigurationWithValues in configurationAndValues)
                {
                    writer.WriteStartElement(PQZXMLAttributes.Item.ToString());
                    // Passing false means standard parameters get only a Name, while non-standard
                    // ones still get Type and Details. The values reader skips Details.
                    ConvertParameterNameAndTypeToXml(currConfigurationWithValues.Key, writer, false);

                    StringBuilder values = new StringBuilder();

                    // Null entries are skipped, so [a, null, b] is written as "a,b".
                    foreach (var currValue in currConfigurationWithValues.Value)
                    {
                        if (currValue != null)
                        {
                            values.Append(currValue.ToString());
                            values.Append(",");
                        }
                    }

                    // remove the last ','
                    if (values.Length > 0)
                    {
                        // Drops the trailing comma. An empty or all-null list leaves an empty
                        // Values element, which reads back as an empty list.
                        values.Remove(values.Length - 1, 1);
                    }

                    writer.WriteElementString(PQZXMLAttributes.Values.ToString(), values.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            return new StreamReader(new MemoryStream(sm.ToArray())).ReadToEnd();
        }
    }
}
