/*
 * Saves and loads component groups (component IDs with feeder numbers) as XML, and writes a
 * document of tag order and selected tags. The two SaveComponentsGroupToXML overloads build a
 * ComponentsGroup of ComponentConfig entries and pass it to XmlSerializationUtils.SerializeToFile.
 * XMLToComponentsGroupIDs reads such a file back through DeserializeFromFile, and
 * XMLToComponentsGroupMeasurementPoint parses a group from a caller's XmlReader.
 * SaveTagsGroupToXML has WriteTagsToXml build the whole text in memory from two fragments, each
 * written by its own helper into its own StringWriter, and only then writes it to disk. The save
 * methods report a missing directory or a caught exception as false, while the readers let
 * exceptions propagate.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    public class ComponentsGroupXMLUtility
    {
        #region Measurement points for Time Profile task

        /// <summary>
        /// Merges points by component: the first point for a component adds a ComponentConfig
        /// holding its feeder, and each later point appends a comma and its feeder to that entry's
        /// FeedersNum. For points (A,1), (B,2), (A,3) the group holds A with "1,3" and B with "2";
        /// a repeated pair such as (A,1) twice gives "1,1".
        /// </summary>
        public static bool SaveComponentsGroupToXML(IEnumerable<ComponentMeasurementPoint> components, string filePath, ILoggerFacade logger)
        {
            bool retVal = true;

            ComponentsGroup compsGroup = null;

            // Check if directory exist
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                // A bare file name such as "group.xml" has no directory part, for which
                // Directory.Exists is false, so it is rejected here rather than written to the
                // working directory.
                logger.Log("Wrong directory " + filePath, Category.Debug, Priority.Medium);
                return false;
            }

            try
            {
                // Create and save changes on file 
                compsGroup = new ComponentsGroup();

                foreach (var c in components)
                {
                    bool isCompExist = false;
                    foreach (var cc in compsGroup.Components)
                    {
                        // IDs are compared as Guid text. Only unmatched components get an entry,
                        // so each CompID occurs once and at most one entry can match, even though
                        // the loop does not stop at it.
                        if (cc.CompID == c.SelectedCompID.ToString())
                        {
                            // Uses ',' as the separator, the same character
                            // XMLToComponentsGroupMeasurementPoint splits FeedersList on.
                            cc.FeedersNum += ("," + c.FeederID.ToString());
                            isCompExist = true;
                        }
                    }

                    if (!isCompExist)
                    {
                        var co = new ComponentConfig(c.SelectedCompID.ToString(), c.FeederID.ToString());
                        compsGroup.Components.Add(co);
                    }
                }

                // write the components group to file
                XmlSerializationUtils.SerializeToFile(compsGroup, filePath);
            }
            catch (Exception ex)
            {
                if (null != logger)
                {
                    logger.Log("Failed to save file " + filePath + ex.Message, Category.Exception, Priority.Low);
                }
                retVal = false;
            }

            return retVal;
        }

        // Components group is current selection in the TOV
        public static bool SaveComponentsGroupToXML(IEnumerable<Guid> components, string filePath, ILoggerFacade logger)
        {
            // Each Guid gets its own ComponentConfig and, unlike the other overload, nothing is
            // merged, so a Guid listed twice produces two entries; an empty sequence still writes
            // a group with no components.
            bool retVal = true;

            ComponentsGroup compsGroup = null;

            // Check if directory exist
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                logger.Log("Wrong directory " + filePath, Category.Debug, Priority.Medium);
                return false;
            }

            try
            {
                // Create and save changes on file 
                compsGroup = new ComponentsGroup();

                foreach (var c in components)
                {
                    var co = new ComponentConfig(c.ToString(), "1"); // TOV is always for 1st feeder
                    compsGroup.Components.Add(co);
                }

                // write the components group to file
                XmlSerializationUtils.SerializeToFile(compsGroup, filePath);
            }
            catch (Exception ex)
            {
                if (null != logger)
                {
                    logger.Log("Failed to save file " + filePath + ex.Message, Category.Exception, Priority.Low);
                }
                retVal = false;
            }

            return retVal;
        }

        #endregion

        #region first page tags order and tags values

        public static bool SaveTagsGroupToXML(List<ConfigurationParameterBase> tagsOrder, List<TagViewModel> selectedTags, string filePath, ILoggerFacade logger)
        {
            // The text is fully built before the file is opened, so an exception while building,
            // such as a null Details on a selected tag, returns false and leaves any existing file
            // unchanged.
            bool retVal = true;

            // Check if directory exist
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                logger.Log("Wrong directory " + filePath, Category.Debug, Priority.Medium);
                return false;
            }

            try
            {
                string dataToWrite = WriteTagsToXml(tagsOrder, selectedTags);
                // Create and save changes on file 
                var fInfo = new FileInfo(filePath);

                // Create folder if it does not exists
                if (!Directory.Exists(fInfo.Directory.FullName))
                {
                    Directory.CreateDirectory(fInfo.Directory.FullName);
                }

                // An existing file is cut to zero length before writing, so no tail of a longer
                // earlier document remains after the new text.
                FileMode fMode = (File.Exists(filePath)) ? FileMode.Truncate : FileMode.Create;

                using (var fs = new FileStream(filePath, fMode, FileAccess.Write))
                {
                    // Passing true asks for a byte order mark, but GetBytes returns only the
                    // encoded text, so the file starts directly with the XML content and has no
                    // BOM.
                    byte[] toWrite = new UTF8Encoding(true).GetBytes(dataToWrite);
                    fs.Write(toWrite, 0, toWrite.Length);
                }
            }
            catch (Exception ex)
            {
                if (null != logger)
                {
                    logger.Log("Failed to save file " + filePath + ex.Message, Category.Exception, Priority.Low);
                }
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Assembles a PQZInfo element holding a TagsOrder element and a SelectedTagsAndValues
        /// element. Each child's content is a complete XML fragment from a helper, written through
        /// WriteElementString as text, so its markup is escaped (a "&lt;" becomes "&amp;lt;") and a
        /// reader must parse that content a second time to get the tags.
        /// </summary>
        private static string WriteTagsToXml(List<ConfigurationParameterBase> tagsOrder, List<TagViewModel> selectedTags)
        {
            using (var strWriter = new StringWriter())
            {
                using (var xmlWriter = new XmlTextWriter(strWriter))
                {
                    // Line breaks and two-space indents are written by hand, because the writer's
                    // Formatting is left at its default of none.
                    xmlWriter.WriteWhitespace("\n");
                    xmlWriter.WriteStartElement(PQZXMLAttributes.PQZInfo.ToString());
                    xmlWriter.WriteWhitespace("\n  ");

                    // write the Tags Order
                    string tagsOrderXMLString = WriteSelectedTagsOrderToXML(tagsOrder);
                    xmlWriter.WriteElementString(PQZXMLAttributes.TagsOrder.ToString(), tagsOrderXMLString);
                    xmlWriter.WriteWhitespace("\n  ");

                    string selectedTagsXMLString = WriteSelectedTagsAndValuesToXML(selectedTags);
                    xmlWriter.WriteElementString(PQZXMLAttributes.SelectedTagsAndValues.ToString(), selectedTagsXMLString);
                    xmlWriter.WriteWhitespace("\n");

                    xmlWriter.WriteEndElement(); // PQZInfo
                    xmlWriter.WriteWhitespace("\n");
                }

                // Read after the inner using has disposed the XmlTextWriter, so all of its output
                // is already in strWriter.
                return strWriter.ToString();
            }
        }

        /// <summary>
        /// Writes a ConfigurationOrder element with NumberOfConfigurationTags first and then one
        /// TagNameInXML per parameter; two parameters give a count of "2" followed by two
        /// TagNameInXML children.
        /// </summary>
        private static string WriteSelectedTagsOrderToXML(List<ConfigurationParameterBase> tagsOrder)
        {
            using (var strWriter = new StringWriter())
            {
                using (var xmlWriter = new XmlTextWriter(strWriter))
                {
                    // A null list yields an empty string, which leaves the TagsOrder element empty
                    // rather than failing.
                    if (null != tagsOrder)
                    {
                        xmlWriter.WriteStartElement(PQZXMLAttributes.ConfigurationOrder.ToString());
                        xmlWriter.WriteElementString(PQZXMLAttributes.NumberOfConfigurationTags.ToString(), tagsOrder.Count().ToString());

                        foreach (var tag in tagsOrder)
                        {
                            xmlWriter.WriteStartElement(PQZXMLAttributes.TagNameInXML.ToString());

                            ConvertParameterNameAndTypeToXml(tag, xmlWriter);

                            xmlWriter.WriteEndElement(); // TagNameInXML
                        }
                        xmlWriter.WriteEndElement(); // ConfigurationOrder
                    }

                    return strWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Writes the parameter's ToString() text under ParameterNameInXML or, when a map is given,
        /// its numeric code under IndexInXML. A parameter whose text names a
        /// StandardConfigurationEnum member gets nothing more; any other parameter also gets
        /// ParameterType and, if it has Details, a details element.
        /// </summary>
        private static void ConvertParameterNameAndTypeToXml(ConfigurationParameterBase currParameter, XmlWriter writer, Dictionary<string,uint> mappingFromParamNameToParamCode = null )
        {
            var parameterName = currParameter.ToString();

            if (mappingFromParamNameToParamCode != null)
            {
                var paramCode=  GetParameterCodeFromMap(mappingFromParamNameToParamCode, parameterName);
                writer.WriteElementString(PQZXMLAttributes.IndexInXML.ToString(), paramCode);
            }
            else
            {
                writer.WriteElementString(PQZXMLAttributes.ParameterNameInXML.ToString(), parameterName);
            }
            
            StandardConfigurationEnum stdEnum;
            // This TryParse overload is case-sensitive, so text that differs from an enum name
            // only in letter case is handled as a non-standard parameter.
            if (!Enum.TryParse(currParameter.ToString(), out stdEnum))
            {
                // This is not standard parameter
                writer.WriteElementString(PQZXMLAttributes.ParameterType.ToString(), currParameter.ParameterType.ToString());
                WriteParametersDetailsToXML(currParameter, writer);
            }
        }

        /// <summary>
        /// With a map holding "Speed" mapped to 7, "Speed" returns "7"; a name not in the map
        /// throws, and ConvertParameterNameAndTypeToXml does not catch it.
        /// </summary>
        private static string GetParameterCodeFromMap(Dictionary<string, uint> mappingFromParamNameToParamCode, string paramName)
        {
            if (!mappingFromParamNameToParamCode.ContainsKey(paramName))
                throw new Exception("Con't find maching code to the parameter name : " + paramName);

            return mappingFromParamNameToParamCode[paramName].ToString();
        }

        /// <summary>
        /// Writes ConfigurationParameterDetailsInXML with only the parts that are set: Description,
        /// Units (by its Name), Range, Values and Group are optional, while the three flags are
        /// always written as "True" or "False". Null Details writes no element at all.
        /// </summary>
        private static void WriteParametersDetailsToXML(ConfigurationParameterBase CurrParameter, XmlWriter writer)
        {
            // If no Details - return
            if (null == CurrParameter.Details)
            {
                return;
            }

            writer.WriteStartElement(PQZXMLAttributes.ConfigurationParameterDetailsInXML.ToString());

            if (!string.IsNullOrEmpty(CurrParameter.Details.Description))
            {
                writer.WriteElementString(PQZXMLAttributes.Description.ToString(), CurrParameter.Details.Description.ToString());
            }

            if (null != CurrParameter.Details.Units)
            {
                writer.WriteElementString(PQZXMLAttributes.Units.ToString(), CurrParameter.Details.Units.Name);
            }

            if (null != CurrParameter.Details.Range)
            {
                writer.WriteElementString(PQZXMLAttributes.Range.ToString(), CurrParameter.Details.Range.ToString());
            }

            if (null != CurrParameter.Details.Values && CurrParameter.Details.Values.Count > 0)
            {
                string strValues = string.Empty;

                foreach (var strItem in CurrParameter.Details.Values)
                {
                    strValues = strValues + strItem.ToString() + ",";
                }

                // Remove last ","
                strValues = strValues.Remove(strValues.Length - 1);

                writer.WriteElementString(PQZXMLAttributes.Values.ToString(), strValues);
            }

            writer.WriteElementString(PQZXMLAttributes.IsValuesExtendable.ToString(), CurrParameter.Details.IsValuesExtendable.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsDeviceParameterInXML.ToString(), CurrParameter.Details.IsDeviceParameter.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsAdminCanEdit.ToString(), CurrParameter.Details.IsAdminCanEdit.ToString());

            if (!string.IsNullOrEmpty(CurrParameter.Details.Group))
            {
                writer.WriteElementString(PQZXMLAttributes.Group.ToString(), CurrParameter.Details.Group);
            }

            writer.WriteEndElement(); // ConfigurationParameterDetailsInXML
        }

        /// <summary>
        /// Has the same shape as WriteSelectedTagsOrderToXML: a ConfigurationOrder element, the
        /// count, then one TagNameInXML per tag. A null list gives an empty string.
        /// </summary>
        private static string WriteSelectedTagsAndValuesToXML(List<TagViewModel> selectedTags)
        {
            using (var strWriter = new StringWriter())
            {
                using (var xmlWriter = new XmlTextWriter(strWriter))
                {
                    if (null != selectedTags)
                    {
                        // Both fragments use the ConfigurationOrder root name, so only the
                        // enclosing TagsOrder or SelectedTagsAndValues element tells them apart.
                        xmlWriter.WriteStartElement(PQZXMLAttributes.ConfigurationOrder.ToString());
                        xmlWriter.WriteElementString(PQZXMLAttributes.NumberOfConfigurationTags.ToString(), selectedTags.Count().ToString());

                        foreach (var tag in selectedTags)
                        {
                            xmlWriter.WriteStartElement(PQZXMLAttributes.TagNameInXML.ToString());

                            WriteParameterAndPathToXML(xmlWriter, tag);

                            xmlWriter.WriteEndElement();// TagNameInXML
                        }

                        xmlWriter.WriteEndElement();
                    }

                    return strWriter.ToString();
                }
            }
        }

        /// <summary>
        /// A null tag leaves an empty TagNameInXML element while still being counted in the number
        /// written above. Details is read without a null check here.
        /// </summary>
        private static void WriteParameterAndPathToXML(XmlWriter writer, TagViewModel tagItem)
        {
            if (null == tagItem)
            {
                return;
            }

            // write the configuration name 
            writer.WriteElementString(PQZXMLAttributes.ParameterNameInXML.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.ToString());
            // ParameterType and the details element are written for every tag, unlike
            // ConvertParameterNameAndTypeToXml, which omits them for standard parameters; Range,
            // Units and Group are not written here.
            writer.WriteElementString(PQZXMLAttributes.ParameterType.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.ParameterType.ToString());

            // configuration parameter details
            writer.WriteStartElement(PQZXMLAttributes.ConfigurationParameterDetailsInXML.ToString());

            if (!string.IsNullOrEmpty(tagItem.TagParamAndValue.ConfigurationParameter.Details.Description))
            {
                writer.WriteElementString(PQZXMLAttributes.Description.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.Details.Description.ToString());
            }

            // always save tags hierarchy to xml, make sure to write the hierarchy for each new tag
            if (null != tagItem.TagHierarchy && tagItem.TagHierarchy.Count > 0)
            {
                // Each hierarchy item becomes "parameter:value" and the items are joined by
                // commas; a null parameter or value leaves its side empty, so [(Mode, Auto),
                // (Speed, null)] gives "Mode:Auto,Speed:".
                string configurationHierarchy = string.Empty;

                foreach (var hierarchyItem in tagItem.TagHierarchy)
                {
                    configurationHierarchy = configurationHierarchy + hierarchyItem.ConfigurationParameter?.ToString() + ":" + hierarchyItem.ConfigurationValue?.ToString() + ",";
                }

                // Remove last ","
                configurationHierarchy = configurationHierarchy.Remove(configurationHierarchy.Length - 1);

                writer.WriteElementString(PQZXMLAttributes.Hierarchy.ToString(), configurationHierarchy);
            }


            // Values are joined as in WriteParametersDetailsToXML, and removing the last comma
            // relies on Count > 0.
            if (null != tagItem.TagParamAndValue.ConfigurationParameter.Details.Values && tagItem.TagParamAndValue.ConfigurationParameter.Details.Values.Count > 0)
            {
                string strValues = string.Empty;

                foreach (var strItem in tagItem.TagParamAndValue.ConfigurationParameter.Details.Values)
                {
                    strValues = strValues + strItem.ToString() + ",";
                }

                // Remove last ","
                strValues = strValues.Remove(strValues.Length - 1);
                writer.WriteElementString(PQZXMLAttributes.Values.ToString(), strValues);
            }

            writer.WriteElementString(PQZXMLAttributes.IsValuesExtendable.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.Details.IsValuesExtendable.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsDeviceParameterInXML.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.Details.IsDeviceParameter.ToString());
            writer.WriteElementString(PQZXMLAttributes.IsAdminCanEdit.ToString(), tagItem.TagParamAndValue.ConfigurationParameter.Details.IsAdminCanEdit.ToString());

            // Closing the details element here makes SelectedTagValueInXML its sibling inside
            // TagNameInXML rather than its child.
            writer.WriteEndElement();

            writer.WriteElementString(PQZXMLAttributes.SelectedTagValueInXML.ToString(), tagItem.TagParamAndValue.ToString());

        }

        #endregion

        /// <summary>
        /// Expects the reader at a ComponentsGroup start element (ReadStartElement throws
        /// XmlException otherwise) and reads the CompID and FeedersList attributes of each
        /// consecutive ComponentMeasurementPoints element. Every feeder becomes its own point:
        /// CompID G with FeedersList "1,3" yields (G,1) and (G,3). Reading stops at the first node
        /// that is not such an element.
        /// </summary>
        public static IEnumerable<ComponentMeasurementPoint> XMLToComponentsGroupMeasurementPoint( XmlReader reader)
        {
            // Create the component measurement points list
            var retVal = new List<ComponentMeasurementPoint>();

            reader.ReadStartElement(PQZXMLAttributes.ComponentsGroup.ToString());
            // re-positions the reader to the next node, including nodes such as ProcessingInstruction, DocumentType, Whitespace, or XmlDeclaration
            reader.MoveToContent();
            while (reader.IsStartElement(PQZXMLAttributes.ComponentMeasurementPoints.ToString()))
            {
                var compId = reader.GetAttribute(PQZXMLAttributes.CompID.ToString());
                var feeders = reader.GetAttribute(PQZXMLAttributes.FeedersList.ToString());
                // uint.Parse accepts spaces around a number, so "1, 3" parses, but "1,,3" or an
                // empty attribute throws FormatException, and a missing attribute makes Split
                // throw NullReferenceException; nothing here catches these.
                var feedersList = feeders.Split(',').Select(uint.Parse).ToList();

                foreach (var feeder in feedersList)
                {
                    // The Guid constructor throws FormatException if CompID is not valid Guid
                    // text.
                    var measurementPoint = new ComponentMeasurementPoint(new Guid(compId), feeder);
                    retVal.Add(measurementPoint);
                }

                // read element and get the next node start elements\end elements or all nodes not start\end nodes
                reader.ReadElementString();
                // re-positions the reader to the next element node
                reader.MoveToContent();
            }

            // If at least one read element mode for the reader as bookmark of the read
            // By this the file known to be a complete file
            if (retVal.Count > 0)
            {
                // Checks that the current node is an end tag
                reader.ReadEndElement();
            }

            // re-positions the reader to the next node
            reader.MoveToContent();

            // The list is fully built before it is returned, so all reading is done before the
            // caller enumerates it.
            return retVal;
        }

        public static IEnumerable<Guid> XMLToComponentsGroupIDs(string filePath)
        {
            // Create the component IDs list
            var retVal = new List<Guid>();

            // A missing file gives an empty list rather than an error. Feeder numbers in the file
            // are not returned, and IDs keep their file order, duplicates included.
            if (File.Exists(filePath))
            {
                var compsGrp = XmlSerializationUtils.DeserializeFromFile<ComponentsGroup>(filePath);

                foreach (var cc in compsGrp.Components)
                {
                    retVal.Add(new Guid(cc.CompID));
                }
            }

            return retVal;
        }
    }
}
