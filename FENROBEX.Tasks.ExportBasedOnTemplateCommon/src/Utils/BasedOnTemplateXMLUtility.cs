/*
 * Converts a BasedOnTemplateDataContainer to and from an XML document. WriteXML emits a
 * BasedOnTemplateTask root holding a ParametersTemplates list, in which each ParameterTemplate has
 * Name, Type, Template and an optional EventsTemplates list, followed by one LayoutTemplate.
 * TryParseXML walks the same shape with a single forward-only XmlReader that is handed down a
 * chain of parsers. Each parser reads until its own closing tag and returns with the reader on
 * that tag, so the caller's loop resumes from there. After reading, the stored template XML is
 * turned into template objects through ParametersTemplatesXMLUtility or WordTemplateXMLUtility.
 */
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Template;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.Tasks.ExportBasedOnTemplateCommon.Utils
{
    public static class BasedOnTemplateXMLUtility
    {
        /// <summary>
        /// Element names are the ToString() results of these members, so renaming a member changes
        /// the tag written and stops documents written before the rename from reading into the
        /// matching field.
        /// </summary>
        private enum BasedOnTemplateXMLTags
        {
            BasedOnTemplateTask,
            ParametersTemplates,
            ParameterTemplate,
            EventsTemplates,
            EventTemplate,
            LayoutTemplate,
            Name,
            Type,
            Template
        }

        #region Public Methods

        /// <summary>
        /// Builds the document in a memory stream, then decodes the bytes back into a string.
        /// StreamReader takes the encoding from a byte order mark when one is present and otherwise
        /// reads UTF-8. Name, Type and Template values are written with WriteElementString, so
        /// embedded template XML is escaped as text and comes back unescaped from
        /// ReadElementContentAsString on the read side.
        /// </summary>
        public static string WriteXML(BasedOnTemplateDataContainer data, bool isUTF8 = true)
        {

            System.Text.Encoding encoding;
            MemoryStream streamXml = new MemoryStream();

            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            // Leaving the using block disposes the writer, which flushes any buffered output into
            // the stream before ToArray below; ToArray still works on the MemoryStream after it is
            // closed.
            using (XmlTextWriter writer = new XmlTextWriter(streamXml, encoding))
            {
                // Indented output puts a whitespace node after each closing tag. On the read side,
                // ReadElementContentAsString leaves the reader on the node after an element and
                // the loop's next Read steps over that node. That spacing is what keeps the next
                // sibling element from being passed over.
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();

                // Parameters are written before the layout; the reader matches children by name,
                // so it does not need this order.
                writer.WriteStartElement(BasedOnTemplateXMLTags.BasedOnTemplateTask.ToString());
                //Write parameters templates
                WriteParametersTemplates(data, writer);
                //Write layout template
                WriteLayoutTemplate(data, writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            return new StreamReader(new MemoryStream(streamXml.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Returns (true, empty) whenever no exception escapes, even if no BasedOnTemplateTask
        /// element was found, in which case dataContainer stays null. On an exception it returns
        /// false with the exception text, and dataContainer may already hold a partly read
        /// container. Read errors inside the root are caught by the nested parsers, which stop
        /// early, so such input can still come back as true with a partial container.
        /// </summary>
        public static Tuple<bool, string> TryParseXML(string basedOnTemplateXML, out BasedOnTemplateDataContainer dataContainer)
        {
            dataContainer = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(basedOnTemplateXML)))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Only the element name is compared, so an element with this name at
                            // any depth starts a new container and replaces one parsed earlier.
                            if (reader.Name == BasedOnTemplateXMLTags.BasedOnTemplateTask.ToString())
                            {
                                dataContainer = ParseBasedOnTemplateTask(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return new Tuple<bool, string>(false, e.ToString());
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        #endregion

        #region Private Methods - Write XML

        /// <summary>
        /// The list element is written even when there are no entries, which gives the self-closing
        /// form handled by the IsEmptyElement check on read. Id and TemplateObject are not written;
        /// only the name, the type text and the raw XML go into the document.
        /// </summary>
        private static void WriteParametersTemplates(BasedOnTemplateDataContainer data, XmlTextWriter writer)
        {
            writer.WriteStartElement(BasedOnTemplateXMLTags.ParametersTemplates.ToString());

            foreach ( var parameterTemlpateData in data.ParameterTemplates )
            {
                writer.WriteStartElement(BasedOnTemplateXMLTags.ParameterTemplate.ToString());

                writer.WriteElementString(BasedOnTemplateXMLTags.Name.ToString(), parameterTemlpateData.Name);
                // Enum ToString gives the member name, which Enum.TryParse maps back when reading.
                writer.WriteElementString(BasedOnTemplateXMLTags.Type.ToString(), parameterTemlpateData.Type.ToString());
                writer.WriteElementString(BasedOnTemplateXMLTags.Template.ToString(), parameterTemlpateData.Xml);

                //Write evetns templates
                WriteEventsTemplates(parameterTemlpateData.EventsToTemplateMap, writer);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// A null or empty map writes nothing, and on read the parameter template then keeps its
        /// default empty map. Elements appear in the map's enumeration order.
        /// </summary>
        private static void WriteEventsTemplates(Dictionary<EventClass, EventTemplateData> eventsToTempolateMap, XmlTextWriter writer)
        {
            if (eventsToTempolateMap == null || eventsToTempolateMap.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(BasedOnTemplateXMLTags.EventsTemplates.ToString());
            foreach (var item in eventsToTempolateMap)
            {
                var eventTemplateData = item.Value;
                writer.WriteStartElement(BasedOnTemplateXMLTags.EventTemplate.ToString());

                // Only Name, Type and TemplateXml are written; TemplateObject is rebuilt from
                // TemplateXml when read.
                writer.WriteElementString(BasedOnTemplateXMLTags.Name.ToString(), eventTemplateData.Name);
                writer.WriteElementString(BasedOnTemplateXMLTags.Type.ToString(), eventTemplateData.Type.ToString());
                writer.WriteElementString(BasedOnTemplateXMLTags.Template.ToString(), eventTemplateData.TemplateXml);

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Requires data.LayoutTemplate to be non-null. Only its Name and Xml are written, not the
        /// WordTemplate object.
        /// </summary>
        private static void WriteLayoutTemplate(BasedOnTemplateDataContainer data, XmlTextWriter writer)
        {
            writer.WriteStartElement(BasedOnTemplateXMLTags.LayoutTemplate.ToString());

            writer.WriteElementString(BasedOnTemplateXMLTags.Name.ToString(), data.LayoutTemplate.Name);
            writer.WriteElementString(BasedOnTemplateXMLTags.Template.ToString(), data.LayoutTemplate.Xml);

            writer.WriteEndElement();
        }

        #endregion

        #region Private Methods - Read XML

        /// <summary>
        /// Called with the reader on the BasedOnTemplateTask start tag. It reads children until the
        /// matching end tag and hands the reader to the list and layout parsers, which return
        /// positioned on their own end tags. Other nodes are passed over one at a time. Anything
        /// absent from the XML keeps its constructor default, for example an empty
        /// ParameterTemplates list.
        /// </summary>
        private static BasedOnTemplateDataContainer ParseBasedOnTemplateTask(XmlReader reader)
        {
            BasedOnTemplateDataContainer basedOnTemplateDataContainer = new BasedOnTemplateDataContainer();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    // Read returning false (end of input, or a reader left in error state by a
                    // nested parser) ends the loop, as do an exception and the closing tag.
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty list is written as <ParametersTemplates />, which has no end tag to stop at.
                        if (reader.Name == BasedOnTemplateXMLTags.ParametersTemplates.ToString() && !reader.IsEmptyElement)
                        {
                            basedOnTemplateDataContainer.ParameterTemplates = ParseParametesTempaltes(reader);
                        }
                        else if (reader.Name == BasedOnTemplateXMLTags.LayoutTemplate.ToString())
                        {
                            basedOnTemplateDataContainer.LayoutTemplate = ParseLayoutTempalte(reader);
                        }

                        break;
                    // Nested parsers consume their own subtrees, so the first end tag with the
                    // root's name that reaches this switch belongs to the root.
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.BasedOnTemplateTask.ToString())
                        {
                            shouldContinue = false;
                        }
                        break;
                }

            }

            return basedOnTemplateDataContainer;
        }

        /// <summary>
        /// Collects each ParameterTemplate in document order and keeps all of them, duplicates
        /// included. Stops at the ParametersTemplates end tag or when the reader stops.
        /// </summary>
        private static List<ParameterTemplateData> ParseParametesTempaltes(XmlReader reader)
        {
            List<ParameterTemplateData> listResult = new List<ParameterTemplateData>();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == BasedOnTemplateXMLTags.ParameterTemplate.ToString())
                        {
                            var templateData = ParseParameterTemplate(reader);
                            listResult.Add(templateData);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.ParametersTemplates.ToString())
                        {
                            shouldContinue = false;
                        }
                        break;
                }
            }

            return listResult;
        }

        /// <summary>
        /// Fields missing from the XML stay null or at their defaults. A Type string that
        /// Enum.TryParse rejects leaves Type at its default; TryParse here is case-sensitive and
        /// also accepts numeric strings.
        /// </summary>
        private static ParameterTemplateData ParseParameterTemplate(XmlReader reader)
        {
            var templateData = new ParameterTemplateData();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        string readedElementName = reader.Name;
                        if (readedElementName == BasedOnTemplateXMLTags.Name.ToString())
                        {
                            // ReadElementContentAsString moves the reader past the Name end tag
                            // onto the following node, which the loop's next Read steps over.
                            templateData.Name = reader.ReadElementContentAsString();
                        }
                        else if (readedElementName == BasedOnTemplateXMLTags.Type.ToString())
                        {
                            if (Enum.TryParse(reader.ReadElementContentAsString(), out ParametersTemplateType paramType))
                            {
                                templateData.Type = paramType;
                            }
                        }
                        else if (readedElementName == BasedOnTemplateXMLTags.Template.ToString())
                        {
                            templateData.Xml = reader.ReadElementContentAsString();
                        }
                        else if (readedElementName == BasedOnTemplateXMLTags.EventsTemplates.ToString())
                        {
                            // ParseEventsTemplates returns on the EventsTemplates end tag, so this
                            // loop resumes inside the same ParameterTemplate.
                            templateData.EventsToTemplateMap = ParseEventsTemplates(reader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.ParameterTemplate.ToString())
                        {
                            shouldContinue = false;
                        }
                        break;

                }
            }

            // No try/catch surrounds this call, unlike the event and layout parsers, so an
            // exception from ReadParametersTemplate ends the whole parse and TryParseXML returns
            // false. TemplateObject stays null when Name or Xml is empty or when the call returns
            // null.
            bool bParameterError = false;
            if (!string.IsNullOrEmpty(templateData.Xml) && !string.IsNullOrEmpty(templateData.Name))
            {
                var parameterTemplate = ParametersTemplatesXMLUtility.ReadParametersTemplate(templateData.Xml, templateData.Name,
                                                                                           out bParameterError);
                if (parameterTemplate != null)
                {
                    templateData.TemplateObject = parameterTemplate;
                }
            }

            return templateData;
        }

        /// <summary>
        /// Entries are keyed by their parsed Type, so of two EventTemplate elements with the same
        /// class only the later one is kept. An entry whose Type failed to parse is stored under
        /// the default EventClass value.
        /// </summary>
        private static Dictionary<EventClass, EventTemplateData> ParseEventsTemplates(XmlReader reader)
        {
            Dictionary<EventClass, EventTemplateData> dictionaryResult = new Dictionary<EventClass, EventTemplateData>();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == BasedOnTemplateXMLTags.EventTemplate.ToString())
                        {
                            var eventTemplateData = ParseEventTemplate(reader);
                            dictionaryResult[eventTemplateData.Type] = eventTemplateData;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.EventsTemplates.ToString())
                        {
                            shouldContinue = false;
                        }
                        break;

                }
            }

            return dictionaryResult;
        }


        /// <summary>
        /// Reads Name, Type and Template until the EventTemplate end tag and passes over any other
        /// element.
        /// </summary>
        private static EventTemplateData ParseEventTemplate(XmlReader reader)
        {
            var templateData = new EventTemplateData();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == BasedOnTemplateXMLTags.Name.ToString())
                        {
                            templateData.Name = reader.ReadElementContentAsString();
                        }
                        else if (reader.Name == BasedOnTemplateXMLTags.Type.ToString())
                        {
                            if (Enum.TryParse(reader.ReadElementContentAsString(), out EventClass paramType))
                            {
                                templateData.Type = paramType;
                            }
                        }
                        else if (reader.Name == BasedOnTemplateXMLTags.Template.ToString())
                        {
                            templateData.TemplateXml = reader.ReadElementContentAsString();
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.EventTemplate.ToString())
                        {
                            shouldContinue = false;
                        }

                        break;

                }
            }

            bool bParameterError = false;
            // Parsing runs only when both Name and TemplateXml are non-empty. Exceptions are
            // swallowed, so one unreadable event template leaves its TemplateObject null without
            // failing the whole document, and a result whose TemplateType is not Event is dropped
            // the same way.
            if (!string.IsNullOrEmpty(templateData.Name) && !string.IsNullOrEmpty(templateData.TemplateXml))
            {
                try
                {
                    var eventTemplate = ParametersTemplatesXMLUtility.ReadParametersTemplate(templateData.TemplateXml, templateData.Name,
                                                                                             out bParameterError);
                    //Event template is allowed only to be simple value type.
                    if (eventTemplate != null && eventTemplate.TemplateType == ParametersTemplateType.Event)
                    {
                        templateData.TemplateObject = eventTemplate;
                    }
                }
                catch (Exception e)
                {
                    //does not throw... not in order to come down an application
                }

            }

            return templateData;
        }

        /// <summary>
        /// Reads Name and Template until the LayoutTemplate end tag, then parses the Word template
        /// only when both are non-empty. A parse exception is swallowed, which leaves Template null
        /// while Name and Xml are kept.
        /// </summary>
        private static LayoutTemplateData ParseLayoutTempalte(XmlReader reader)
        {
            var layoutTemplateData = new LayoutTemplateData();

            bool shouldContinue = true;
            while (shouldContinue)
            {
                try
                {
                    if (!reader.Read())
                    {
                        shouldContinue = false;
                        break;
                    }
                }
                catch
                {
                    shouldContinue = false;
                    break;
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (reader.Name == BasedOnTemplateXMLTags.Name.ToString())
                        {
                            layoutTemplateData.Name = reader.ReadElementContentAsString();
                        }
                        else if (reader.Name == BasedOnTemplateXMLTags.Template.ToString())
                        {
                            layoutTemplateData.Xml = reader.ReadElementContentAsString();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == BasedOnTemplateXMLTags.LayoutTemplate.ToString())
                        {
                            shouldContinue = false;
                        }
                        break;
                }
            }

            if (!string.IsNullOrEmpty(layoutTemplateData.Xml) && !string.IsNullOrEmpty(layoutTemplateData.Name))
            {
                try
                {
                    var layoutTemplate = WordTemplateXMLUtility.ReadWordTemplate(layoutTemplateData.Xml);
                    layoutTemplateData.Template = layoutTemplate;
                }
                catch (Exception e)
                {
                    //does not throw... not in order to come down an application
                }
            }

            return layoutTemplateData;
        }

        #endregion
    }
}
