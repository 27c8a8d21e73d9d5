/*
 * Converts a map from measurement parameters to lists of sync intervals into an XML string, and
 * parses such XML back into a map. For each parameter, BuildXML writes a MsrPrmName element with
 * the parameter code as its text, then a sibling SyncIntervals element with one SyncInterval child
 * per list item. The parse entry points wrap a string or a stream in a reader for
 * ParseMsrPrmSyncMap. That method rebuilds each parameter from its code and lets
 * ParseSyncIntervals read the SyncIntervals element that comes next. Because the intervals are not
 * nested inside the parameter element, the pairing rests entirely on the order of the two
 * siblings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using System.Xml;

namespace FENROBEX.Data.GatewayUtilities
{
    public class MsrPrmToIntervalsUtility
    {
        #region Parse From object

        /// <summary>
        /// Parse from Dictionary Of those structure: Dictionary<Parameter, List<SyncInterval>>
        /// </summary>
        public static string GetXMLMsrPrmSyncIntervalMapString(Dictionary<MeasurementParameterBase,
                                                                           List<SyncInterval>> msrPrmToSyncIntervalListMap,
                                                                           bool isUTF8 = true)
        {
            string xmlString = null;
            using (MemoryStream writerStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                // The parameterless UTF8Encoding and UnicodeEncoding(false, false) emit no byte
                // order mark, so the decoded string starts with the XML declaration; the false
                // branch is little-endian UTF-16, which matches Encoding.Unicode below.
                if (isUTF8)
                {
                    writerSettings.Encoding = new System.Text.UTF8Encoding();
                }
                else
                {
                    writerSettings.Encoding = new System.Text.UnicodeEncoding(false, false);
                }

                using (XmlWriter writer = XmlWriter.Create(writerStream, writerSettings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Property.MsrPrmSyncIntervalMap.ToString());

                    BuildXML(msrPrmToSyncIntervalListMap, writer);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                // This comes after the writer is disposed, because disposal flushes the buffered
                // XML into the stream before ToArray copies the bytes.
                if (isUTF8)
                {
                    xmlString = System.Text.Encoding.UTF8.GetString(writerStream.ToArray());
                }
                else
                {
                    xmlString = System.Text.Encoding.Unicode.GetString(writerStream.ToArray());
                }
            }
            return xmlString;
        }

        /// <summary>
        /// A null list is written as an empty SyncIntervals element, and it parses back as an empty
        /// list, not null.
        /// </summary>
        private static void BuildXML(Dictionary<MeasurementParameterBase, 
                                                List<SyncInterval>> msrPrmToSyncIntervalListMap, 
                                                XmlWriter writer)
        {
            foreach (KeyValuePair<MeasurementParameterBase,
                                  List<SyncInterval>> pair in msrPrmToSyncIntervalListMap)
            {
                var parameterCode = pair.Key.BuidCodeFromParameter();
                var values = pair.Value;

                writer.WriteElementString(Property.MsrPrmName.ToString(),parameterCode.ToString());
                // With no children, WriteEndElement writes the self-closing form, which
                // ParseSyncIntervals detects with IsEmptyElement.
                writer.WriteStartElement(Property.SyncIntervals.ToString());
                if (values != null)
                {
                    foreach (var item in values)
                    {
                        writer.WriteElementString(Property.SyncInterval.ToString(), item.ToString());
                    }
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region xml to object

        /// <summary>
        /// Parse to Dictionary Of those structure: Dictionary<Parameter,List<SyncInterval>>
        /// </summary>
        public static Dictionary<MeasurementParameterBase, List<SyncInterval>> ParseMsrPrmSyncMapString(string XMLString)
        {
            Dictionary<MeasurementParameterBase, List<SyncInterval>> routerIntervalMap = null;
            // With DtdProcessing.Prohibit, a document that contains a DTD makes the reader throw.
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                routerIntervalMap = ParseMsrPrmSyncMap(reader);
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Parse to Dictionary Of those structure: Dictionary<Parameter,List<SyncInterval>>
        /// </summary>
        public static Dictionary<MeasurementParameterBase, List<SyncInterval>> ParseMsrPrmSyncMapStream(Stream XMLStream)
        {
            Dictionary<MeasurementParameterBase, List<SyncInterval>> routerIntervalMap = null;
            // Default XmlReader settings do not close the input, so XMLStream stays open after
            // this block and the caller still owns it.
            using (var reader = XmlReader.Create(XMLStream))
            {
                routerIntervalMap = ParseMsrPrmSyncMap(reader);
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Walks the document; at each MsrPrmName start tag it reads the code and then the
        /// intervals element that follows.
        /// </summary>
        private static Dictionary<MeasurementParameterBase, List<SyncInterval>> ParseMsrPrmSyncMap(XmlReader reader)
        {
            List<SyncInterval> syncIntervalList;
            Dictionary<MeasurementParameterBase, List<SyncInterval>> routerIntervalMap = new Dictionary<MeasurementParameterBase, List<SyncInterval>>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == Property.MsrPrmName.ToString())
                    {
                        // ReadElementString consumes the whole MsrPrmName element, so the reader
                        // sits just after it when ParseSyncIntervals starts.
                        string uidString = reader.ReadElementString();
                        syncIntervalList = ParseSyncIntervals(reader);
                        var parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(uidString, FENROBEXType.REAL4, null, true, "");
                        // The indexer replaces an earlier entry, so if two elements produce equal
                        // parameters, the later one's intervals win.
                        routerIntervalMap[parameter] = syncIntervalList;
                    }
                }
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Expects the next content node to be the SyncIntervals start tag. It returns with the
        /// reader on that element's end tag, or on the empty tag, so the caller's next Read moves
        /// past it.
        /// </summary>
        private static List<SyncInterval> ParseSyncIntervals(XmlReader reader)
        {
            // An empty SyncIntervals element has no end tag to stop at, so it gives an empty list
            // at once.
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                return new List<SyncInterval>();
            }
            // ReadStartElement steps inside the element, onto its first child.
            reader.ReadStartElement();
            List<SyncInterval> syncIntervals = new List<SyncInterval>();
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // This literal text matches the name of Property.SyncInterval that the
                        // writer uses.
                        if (reader.Name == "SyncInterval")
                        {
                            string intervalString = reader.ReadElementString();
                            IntervalSynchronized intervalEnum;
                            SyncInterval interval;
                            // Enum.TryParse also accepts numeric strings such as "5", so those
                            // land in this branch.
                            if (Enum.TryParse(intervalString, out intervalEnum))
                            {
                                interval = new SyncInterval(intervalEnum);
                            }
                            else
                            {
                                // Invariant culture makes "RES0.5" read as 0.5 on any locale; text
                                // shorter than three characters makes Substring throw.
                                interval = new SyncInterval(double.Parse(intervalString.Substring(3), System.Globalization.CultureInfo.InvariantCulture)); // this case is like "RES200"
                            }
                            syncIntervals.Add(interval);
                            // continue skips the Read below, because ReadElementString has already
                            // moved past the SyncInterval element.
                            continue;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // When SyncInterval is the only kind of child, this is the end tag of
                        // SyncIntervals itself.
                        return syncIntervals;
                }
                reader.Read();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The member names, via ToString, are the element names in the XML, so renaming one
        /// changes the format that the parser expects.
        /// </summary>
        public enum Property
        {
            MsrPrmSyncIntervalMap,
            MsrPrmName,
            SyncIntervals,
            SyncInterval
        }
    }
}
