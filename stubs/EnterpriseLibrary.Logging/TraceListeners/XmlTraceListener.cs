// Stand-in for Enterprise Library's XmlTraceListener (not served by any registry): appends each entry
// to the file as one <LogEntry> element.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class XmlTraceListener : FlatFileTraceListener
    {
        public XmlTraceListener(string fileName)
            : base(fileName, null, null, null)
        {
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry entry = data as LogEntry;
            if (entry == null)
            {
                base.TraceData(eventCache, source, eventType, id, data);
                return;
            }

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                writer.WriteStartElement("LogEntry");
                writer.WriteElementString("TimeStamp", entry.TimeStamp.ToString("o", CultureInfo.InvariantCulture));
                writer.WriteElementString("Source", source ?? string.Empty);
                writer.WriteElementString("Severity", entry.Severity.ToString());
                writer.WriteElementString("EventId", entry.EventId.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Title", entry.Title ?? string.Empty);
                writer.WriteElementString("Message", entry.Message ?? string.Empty);
                writer.WriteStartElement("Categories");
                foreach (string category in entry.Categories)
                {
                    writer.WriteElementString("Category", category);
                }
                writer.WriteEndElement();
                writer.WriteStartElement("ExtendedProperties");
                foreach (var property in entry.ExtendedProperties)
                {
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Key", property.Key);
                    writer.WriteString(Convert.ToString(property.Value));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            WriteLine(xml.ToString());
        }
    }
}
