using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.PQZxml;
using System.Web;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality
{
    public class EventsMappingUtility
    {
        /// <summary>
        /// The XML is a flat sequence of EventClass and ConfsID pairs under the root element, with
        /// no wrapper per pair, so the reader relies on each ConfsID directly following its
        /// EventClass. A null map throws inside BuildXML.
        /// </summary>
        public static string GetEventClassToConfsString(Dictionary<EventClass, List<uint>> eventClassToConfIDMap, bool isUTF8 = true)
        {
            string result = null;

            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                if (isUTF8)
                {
                    settings.Encoding = new UTF8Encoding();
                }
                else
                {
                    settings.Encoding = new UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();

                    writer.WriteStartElement(PQEventMapProperty.EventMapping.ToString());

                    BuildXML(eventClassToConfIDMap, writer);

                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    result = Encoding.UTF8.GetString(stream.ToArray());
                }
                else
                {
                    result = Encoding.Unicode.GetString(stream.ToArray());
                }
            }

            return result;
        }


        private static void BuildXML(Dictionary<EventClass, List<uint>> eventClassToConfIDMap, XmlWriter writer)
        {
            foreach (KeyValuePair<EventClass, List<uint>> pair in eventClassToConfIDMap)
            {
                EventClass eventClass = pair.Key;
                List<uint> confIDs = pair.Value;

                writer.WriteElementString(PQEventMapProperty.EventClass.ToString(), eventClass.ToString());
                // IDs are joined with commas, for example 3, 17 and 40 become "3,17,40". An empty
                // list gives an empty string, which the parser reads back as an empty list.
                writer.WriteElementString(PQEventMapProperty.ConfsID.ToString(), string.Join<uint>(",", confIDs));
            }
        }



        /// <summary>
        /// XML with the mapping of event classes to configuration IDs will be parsed.
        /// </summary>
        /// <param name="XMLString">XML with the event mapping.</param>
        /// <returns>Parsed mapping of event classes to configuration IDs.</returns>
        public static Dictionary<EventClass, List<uint>> ParseEventClassToConfseString(string XMLString)
        {
            Dictionary<EventClass, List<uint>> result = null;

            using (XmlTextReader textReader = new XmlTextReader(new StringReader(XMLString)))
            {
                result = ParseEventClassToConfseString(textReader);
            }

            return result;
        }

        /// <summary>
        /// XML with the mapping of event classes to configuration IDs will be parsed.
        /// </summary>
        /// <param name="XMLStream">XML with the event mapping.</param>
        /// <returns>Parsed mapping of event classes to configuration IDs.</returns>
        public static Dictionary<EventClass, List<uint>> ParseEventClassToConfsStream(Stream XMLStream)
        {
            Dictionary<EventClass, List<uint>> result = null;

            using (XmlReader textReader = System.Xml.XmlReader.Create(XMLStream))
            {
                result = ParseEventClassToConfseString(textReader);
            }

            return result;
        }

        /// <summary>
        /// Each EventClass element must be followed immediately by its ConfsID element, because the
        /// second read takes whatever element comes next without checking its name.
        /// </summary>
        public static Dictionary<EventClass, List<uint>> ParseEventClassToConfseString(XmlReader reader)
        {
            Dictionary<EventClass, List<uint>> result = new Dictionary<EventClass, List<uint>>();

            reader.ReadStartElement();

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element) // The node is an element.
                {
                    if (reader.Name == PQEventMapProperty.EventClass.ToString())
                    {
                        // ReadElementString leaves the reader on the following node, which the
                        // loop examines next, so this relies on ConfsID being an
                        // element with text only.
                        string eventClassString = reader.ReadElementString();
                        string confIdsString = reader.ReadElementString();
                        EventClass eventClass;
                        // The return value is ignored: an unknown class name leaves eventClass at
                        // the enum's default value instead of failing.
                        Enum.TryParse(eventClassString, out eventClass);

                        List<uint> confIdsint = new List<uint>();
                        // An empty string gives an empty list. An empty or malformed ID, such as in
                        // "3,,4", makes uint.Parse throw,
                        // and a negative or too-large number throws an OverflowException.
                        foreach (string confIDString in confIdsString.Length == 0 ? new string[0] : confIdsString.Split(new char[] { ',' }))
                        {
                            uint confID = uint.Parse(confIDString);
                            confIdsint.Add(confID);
                        }

                        // A repeated event class, including two unknown names that both fall back
                        // to the default value, throws an ArgumentException.
                        result.Add(eventClass, confIdsint);
                        continue;
                    }
                }

                reader.Read();
            }

            return result;
        }
    }
}
