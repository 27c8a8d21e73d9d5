/*
 * Converts templates to and from a fixed XML layout: a ParametersTemplate root holding
 * TemplateVersion, TemplateType, an EventClass or FileType element for event and file templates,
 * then one TopologyParameters element per topology. The public reader checks root, version and
 * type, builds the concrete template through ParseSpecificTemplateData and then fills in its
 * topologies; the writer emits the same sequence in the same order, so the two must change
 * together. Each reading step ends with MoveToContent, leaving the reader on the next content node
 * that the following name checks depend on. Structural errors throw FormatException, while a
 * missing or mismatched version is reported through shouldBeDeleted instead.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.CommonUI.Template
{
    /// <summary>
    /// Provides helper methods for Templates XML
    /// </summary>
    public static class ParametersTemplatesXMLUtility
    {
        /// <summary>
        /// Written into every saved template; the reader rejects any other value by flagging the
        /// template for deletion, so changing it makes all existing templates unloadable.
        /// </summary>
        private const string CURRENT_TEMPLATE_VERSION = "1.0";

        /// <summary>
        /// Member names double as XML element names through ToString, so renaming a member changes
        /// the file format and stops existing templates from loading.
        /// </summary>
        private enum ParametersTemplatesXMLAttributes
        {
            ParametersTemplates,
            ParametersTemplate,
            TemplateType,
            EventClass,
            FileType,
            TopologyParameters,
            TopologyType,
            Parameter,
            Chart,
            ChartType,
            Events,
            Event,
            TemplateVersion,
            ChartLayout
        }

        public static TemplateBase ReadParametersTemplateTemp(string parametersTemplateXML,
            string templateName, out bool shouldBeDeleted)
        {
            shouldBeDeleted = false;
            TemplateBase newTemplate = null; 
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(parametersTemplateXML)))
            {
                do
                {

                } while (xmlReader.Read());

            }
            return newTemplate;
        }

        /// <summary>
        /// Reads <see cref="TemplateBase"/> from XML string
        /// </summary>
        /// <param name="parametersTemplateXML">given XML string</param>
        /// <param name="shouldBeDeleted">template can be invalid</param>
        /// <returns><see cref="TemplateBase"/></returns>
        public static TemplateBase ReadParametersTemplate(string parametersTemplateXML, string templateName, out bool shouldBeDeleted)
        {
            TemplateBase newTemplate = null;
            shouldBeDeleted = false;
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(parametersTemplateXML)))
            {
                // Read followed by MoveToContent skips an XML declaration, whitespace and
                // comments, so the name check sees the root element.
                xmlReader.Read();
                xmlReader.MoveToContent();
                if (xmlReader.Name != ParametersTemplatesXMLAttributes.ParametersTemplate.ToString())
                {
                    throw new FormatException("The root record of the xml is invalid. The root Record should be " +
                                              ParametersTemplatesXMLAttributes.ParametersTemplate.ToString());
                }
                xmlReader.ReadStartElement(ParametersTemplatesXMLAttributes.ParametersTemplate.ToString());
                xmlReader.MoveToContent();

                // A first child that is not TemplateVersion, or a version different from
                // CURRENT_TEMPLATE_VERSION, returns null with shouldBeDeleted set instead of
                // throwing, leaving the caller to discard the stored template.
                if (xmlReader.Name != ParametersTemplatesXMLAttributes.TemplateVersion.ToString())
                {
                    // corrupted preset
                    shouldBeDeleted = true;
                    return null;
                }

                if (xmlReader.ReadElementString(ParametersTemplatesXMLAttributes.TemplateVersion.ToString())
                    != CURRENT_TEMPLATE_VERSION)
                {
                    // old version of preset
                    shouldBeDeleted = true;
                    return null;
                }

                xmlReader.MoveToContent();

                if (xmlReader.Name != ParametersTemplatesXMLAttributes.TemplateType.ToString())
                {
                    throw new FormatException("The record of the xml is invalid. The Record should be " +
                                              ParametersTemplatesXMLAttributes.TemplateType.ToString());
                }
                var templateTypeStr = xmlReader.ReadElementString(ParametersTemplatesXMLAttributes.TemplateType.ToString());
                xmlReader.MoveToContent();
                ParametersTemplateType templateType;
                // An empty or unknown type name throws; this Enum.TryParse overload is
                // case-sensitive and also accepts numeric text.
                if (string.IsNullOrEmpty(templateTypeStr) ||
                    !Enum.TryParse(templateTypeStr, out templateType))
                {
                    throw new FormatException(
                        ParametersTemplatesXMLAttributes.TemplateType.ToString() + " element is missing");
                }

                //Read data which we need to create newTemplate (TemplateBase)
                newTemplate = ReadParametersTemplate(xmlReader, templateName, templateType);
            }
            return newTemplate;
        }

        /// <summary>
        /// Creates the concrete template, then reads consecutive TopologyParameters elements until
        /// another element or the root's end tag follows. Each topology is stored with AddTopology,
        /// so a repeated topology type keeps the last one read. A TopologyParameters element holds
        /// either a flat list of Parameter elements, which becomes a single chart, or Chart
        /// elements optionally followed by an Events list.
        /// </summary>
        private static TemplateBase ReadParametersTemplate(XmlReader reader, string templateName, ParametersTemplateType type)
        {
            TemplateBase resutl = null;
            resutl = ParseSpecificTemplateData(reader, templateName, type, resutl);

            while (reader.IsStartElement(ParametersTemplatesXMLAttributes.TopologyParameters.ToString()))
            {
                reader.ReadStartElement(ParametersTemplatesXMLAttributes.TopologyParameters.ToString());
                reader.MoveToContent();
                if (reader.Name != ParametersTemplatesXMLAttributes.TopologyType.ToString())
                {
                    throw new FormatException("The record of the xml is invalid. The Record should be " +
                                              ParametersTemplatesXMLAttributes.TopologyType.ToString());
                }
                var topologyTypeStr =
                    reader.ReadElementString(ParametersTemplatesXMLAttributes.TopologyType.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(topologyTypeStr))
                {
                    throw new FormatException(
                        ParametersTemplatesXMLAttributes.TopologyType.ToString() + " element is missing");
                }

                TemplateTopologyEnum topology;

                // A name outside TemplateTopologyEnum is rejected, except the literal "ALL", which
                // is stored under DEFAULT, the entry GetCharts falls back to for topologies that
                // have none of their own.
                if (!Enum.TryParse(topologyTypeStr, out topology))
                {
                    if (topologyTypeStr == "ALL")
                        topology = TemplateTopologyEnum.DEFAULT;
                    else
                    {
                        throw new FormatException(
                            ParametersTemplatesXMLAttributes.TopologyType.ToString() + " element is missing");
                    }
                }

                // Flat layout: Parameter elements directly after TopologyType become one chart of
                // type "Trend" with no layout and no events.
                if (reader.IsStartElement(ParametersTemplatesXMLAttributes.Parameter.ToString()))
                {
                    var measurementParameterCodes = ReadMeasurementParameterCodes(reader);
                    var chart = new TemplateChart("Trend");
                    chart.Parameters = new List<string>(measurementParameterCodes);
                    // Closes the TopologyParameters element of the flat layout.
                    reader.ReadEndElement();
                    resutl.AddTopology(new TemplateTopologyContainer(topology, new List<TemplateChart>() { chart }, null), topology);
                }
                else
                {
                    var charts = ReadCharts(reader);
                    List<EventClass> events = null;
                    // Events is optional; when it is absent the container gets null events rather
                    // than an empty list, matching the writer, which omits an empty Events
                    // element.
                    if (reader.IsStartElement(ParametersTemplatesXMLAttributes.Events.ToString()))
                    {
                        events = new List<EventClass>();
                        reader.ReadStartElement(ParametersTemplatesXMLAttributes.Events.ToString());
                        reader.MoveToContent();
                        while (reader.IsStartElement(ParametersTemplatesXMLAttributes.Event.ToString()))
                        {
                            EventClass eventClass;
                            // Event names that do not parse as EventClass are skipped without
                            // error, so unknown events drop out of the loaded template.
                            if (
                                Enum.TryParse(reader.ReadElementString(ParametersTemplatesXMLAttributes.Event.ToString()),
                                    out eventClass))
                            {
                                events.Add(eventClass);
                            }
                            reader.MoveToContent();
                        }
                        // Closes Events; the following ReadEndElement closes TopologyParameters,
                        // so any element left unread inside it makes that call throw XmlException.
                        reader.ReadEndElement();
                    }
                    // Closes the TopologyParameters element.
                    reader.ReadEndElement();

                    var topologyT = new TemplateTopologyContainer(topology, charts, events);
                    resutl.AddTopology(topologyT, topology);
                }

                // Positions the reader on the next sibling so the while condition can test for
                // another TopologyParameters element.
                reader.MoveToContent();
            }

            return resutl;
        }

        /// <summary>
        /// Builds the concrete template from the template type and, for event and file templates,
        /// consumes the one element that identifies them. The event template's UserTag comes from
        /// the template name, not the XML, so renaming a saved template changes its key. Report and
        /// investigation templates read nothing here and take templateName as their name; for any
        /// other type the incoming resutl is returned unchanged.
        /// </summary>
        private static TemplateBase ParseSpecificTemplateData(XmlReader reader, string templateName, ParametersTemplateType type, TemplateBase resutl)
        {
            switch (type)
            {
                case ParametersTemplateType.Event:
                    // ReadElementString with a name throws XmlException when the current element
                    // has a different name, so EventClass must directly follow TemplateType.
                    var eventClassStr =
                        reader.ReadElementString(ParametersTemplatesXMLAttributes.EventClass.ToString());
                    byte userTag = ParseTag(templateName);
                    reader.MoveToContent();
                    EventClass eventClass;
                    if (string.IsNullOrEmpty(eventClassStr) ||
                        !Enum.TryParse(eventClassStr, out eventClass))
                    {
                        throw new FormatException(
                            "Parse template, EventClass " + eventClassStr + " element is missing");
                    }
                    resutl = new EventParametersTemplate(eventClass) { UserTag = userTag };
                    break;

                case ParametersTemplateType.File:
                    var fileTypeStr =
                        reader.ReadElementString(ParametersTemplatesXMLAttributes.FileType.ToString());
                    reader.MoveToContent();
                    // Empty and unparsable file types throw the same message.
                    if (string.IsNullOrEmpty(fileTypeStr))
                    {
                        throw new FormatException(ParametersTemplatesXMLAttributes.FileType.ToString() +
                                                  " element is missing");
                    }

                    SupportedFileFormatType fileType;
                    if (!Enum.TryParse(fileTypeStr, out fileType))
                    {
                        throw new FormatException(
                            ParametersTemplatesXMLAttributes.FileType.ToString() +
                            " element is missing");
                    }
                    resutl = new FileExtentionParametersTemplate(fileType);
                    break;

                case ParametersTemplateType.Report:
                    resutl = new InvestigationTemplate(templateName);
                    break;

                case ParametersTemplateType.Investigation:
                    resutl = new InvestigationTemplate(templateName);
                    break;
            }

            return resutl;
        }

        /// <summary>
        /// Reverses the "_tag" suffix that EventParametersTemplate.Name appends by parsing the text
        /// after the last underscore as a byte. For a name ending in "_7" this returns 7; a name
        /// with no underscore, a suffix above 255, or a null or empty name gives 0, the untagged
        /// value.
        /// </summary>
        private static byte ParseTag(string templateName)
        {
            if (!string.IsNullOrEmpty(templateName))
            {
                var splited = templateName.Split('_');
                byte tag;
                if (splited != null &&
                    splited.Length != 0 &&
                    byte.TryParse(splited[splited.Length - 1], out tag))
                {
                    return tag;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads consecutive Parameter elements in document order, stopping at the first element
        /// with another name or at an end tag; duplicates and order are kept.
        /// </summary>
        private static IEnumerable<string> ReadMeasurementParameterCodes(XmlReader reader)
        {
            var codes = new List<string>();
            string parameterCode;
            while (reader.IsStartElement(ParametersTemplatesXMLAttributes.Parameter.ToString()))
            {
                parameterCode =
                    reader.ReadElementString(ParametersTemplatesXMLAttributes.Parameter.ToString());
                reader.MoveToContent();
                codes.Add(parameterCode);
            }

            return codes;
        }

        /// <summary>
        /// Reads each Chart element: an optional ChartType, then an optional ChartLayout, in that
        /// order only, then its Parameter elements. A missing type or layout becomes an empty
        /// string; a layout placed before the type leaves ChartType unconsumed, and the closing
        /// ReadEndElement then throws.
        /// </summary>
        private static IEnumerable<TemplateChart> ReadCharts(XmlReader reader)
        {
            var charts = new List<TemplateChart>();
            while (reader.IsStartElement(ParametersTemplatesXMLAttributes.Chart.ToString()))
            {
                // The unnamed ReadStartElement consumes the Chart start tag already confirmed by
                // the loop condition.
                reader.ReadStartElement();
                reader.MoveToContent();
                var chartType = string.Empty;
                var chartLayout = string.Empty;
                if (reader.Name == ParametersTemplatesXMLAttributes.ChartType.ToString())
                {
                    chartType = reader.ReadElementString(ParametersTemplatesXMLAttributes.ChartType.ToString());
                    reader.MoveToContent();
                }

                if (reader.Name == ParametersTemplatesXMLAttributes.ChartLayout.ToString())
                {
                    chartLayout = reader.ReadElementString(ParametersTemplatesXMLAttributes.ChartLayout.ToString());
                    reader.MoveToContent();
                }


                var measurementParameterCodes = ReadMeasurementParameterCodes(reader);
                var chart = new TemplateChart(chartType);
                chart.ChartLayout = chartLayout;
                chart.Parameters = new List<string>(measurementParameterCodes);
                charts.Add(chart);
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return charts;
        }

        /// <summary>
        /// Writes given template to XML
        /// </summary>
        /// <param name="template">given template</param>
        /// <param name="writer">XML writer</param>
        public static void WriteParameterTemplate(TemplateBase template, XmlTextWriter writer)
        {
            // The element order here is the order the reader requires: version, type, the
            // identifying element, then the topologies.
            writer.WriteStartDocument();
            writer.WriteStartElement(ParametersTemplatesXMLAttributes.ParametersTemplate.ToString());
            writer.WriteElementString(ParametersTemplatesXMLAttributes.TemplateVersion.ToString(), CURRENT_TEMPLATE_VERSION);
            writer.WriteElementString(ParametersTemplatesXMLAttributes.TemplateType.ToString(),
                                      template.TemplateType.ToString());
            // Report and investigation templates write no identifying element, matching
            // ParseSpecificTemplateData, which reads none for them.
            switch (template.TemplateType)
            {
                case ParametersTemplateType.Event:
                    var par =
                        template as EventParametersTemplate;
                    writer.WriteElementString(ParametersTemplatesXMLAttributes.EventClass.ToString(),
                                              par.EventClass.ToString());
                    break;

                case ParametersTemplateType.File:
                    var file = template as FileExtentionParametersTemplate;
                    writer.WriteElementString(ParametersTemplatesXMLAttributes.FileType.ToString(),
                                              file.FileType.ToString());
                    break;
            }

            var topologies = template.GetAllTopologies();

            foreach (var topology in topologies)
            {
                WriteTopology(topology, writer);
            }
            // WriteEndDocument also closes the still-open ParametersTemplate root element.
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Always writes the chart layout, never the flat Parameter list: ChartType is written even
        /// when empty, ChartLayout only when it has non-whitespace text, and the Events block only
        /// when there is at least one event, so an empty event list reads back as null.
        /// </summary>
        private static void WriteTopology(TemplateTopologyContainer toplogyValue, XmlTextWriter writer)
        {
            writer.WriteStartElement(ParametersTemplatesXMLAttributes.TopologyParameters.ToString());
            writer.WriteElementString(ParametersTemplatesXMLAttributes.TopologyType.ToString(), toplogyValue.Topology.ToString());
            foreach (var chart in toplogyValue.Charts)
            {
                writer.WriteStartElement(ParametersTemplatesXMLAttributes.Chart.ToString());
                writer.WriteElementString(ParametersTemplatesXMLAttributes.ChartType.ToString(), chart.ChartType);
                if (!string.IsNullOrWhiteSpace(chart.ChartLayout))
                {
                    writer.WriteElementString(ParametersTemplatesXMLAttributes.ChartLayout.ToString(), chart.ChartLayout);
                }
                foreach (var parameter in chart.Parameters)
                {
                    writer.WriteElementString(ParametersTemplatesXMLAttributes.Parameter.ToString(), parameter);
                }
                writer.WriteEndElement();
            }

            if ( toplogyValue.Events != null && toplogyValue.Events.Count() > 0)
            {
                writer.WriteStartElement(ParametersTemplatesXMLAttributes.Events.ToString());
                foreach (var parameter in toplogyValue.Events)
                {
                    writer.WriteElementString(ParametersTemplatesXMLAttributes.Event.ToString(), parameter.ToString());
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the flat layout read by the Parameter branch of ReadParametersTemplate, using the
        /// topology name as given; nothing is written for a null or empty code list.
        /// </summary>
        private static void WriteTopologyParameters(string topologyTypeStr, IEnumerable<string> parameterCodes, XmlTextWriter writer)
        {
            if (parameterCodes == null || parameterCodes.Count() == 0)
                return;

            writer.WriteStartElement(ParametersTemplatesXMLAttributes.TopologyParameters.ToString());
            writer.WriteElementString(ParametersTemplatesXMLAttributes.TopologyType.ToString(), topologyTypeStr);
            foreach (var parameter in parameterCodes)
            {
                writer.WriteElementString(ParametersTemplatesXMLAttributes.Parameter.ToString(), parameter);
            }
            writer.WriteEndElement();
        }
    }
}
