/*
 * Converts a map from component Guid to a list of unsigned feeder numbers into XML text and back.
 * WriteToXMLString writes a ComponentsAndFeedersList root with one ComponentAndFeeders element per
 * entry, which carries the Guid as an attribute and holds a Feeders element of Feeder children.
 * ReadComponentsAndFeedersFromString walks the text with a forward-only reader and passes that
 * same reader to ScanForFeeders. ScanForFeeders reads Feeder values until Feeders closes, so both
 * methods advance one shared reader position.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.Utilities
{
    public static class XMLComponentsAndFeedersListUtils
    {

        public static string WriteToXMLString(Dictionary<System.Guid,List<uint>> values)
        {
            using (StringWriter sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    writer.WriteStartElement("ComponentsAndFeedersList");
                    foreach (var value in values)
                    {
                        writer.WriteStartElement("ComponentAndFeeders");
                        writer.WriteAttributeString("ComponentID", value.Key.ToString());
                        writer.WriteStartElement("Feeders");
                        // A null list still produces an empty Feeders element, which reads back as
                        // an empty list.
                        if (value.Value != null)
                        {
                            foreach (uint feeder in value.Value)
                            {
                                writer.WriteElementString("Feeder", feeder.ToString());
                            }
                        }
                        writer.WriteEndElement(); //Feeders
                        writer.WriteEndElement(); //ComponentAndFeeders
                    }
                    writer.WriteEndElement();
                }
                // The text is read only after the XmlWriter is disposed, because disposing flushes
                // its buffered output into the StringWriter.
                return sww.ToString();
            }
        }


        public static Dictionary<System.Guid,List<uint>> ReadComponentsAndFeedersFromString(string xml)
        {
            Dictionary<System.Guid, List<uint>> result = new Dictionary<System.Guid, List<uint>>();
            // Any failure while reading ends the parse quietly and returns the entries gathered up
            // to that point.
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement() && reader.Name == "ComponentAndFeeders")
                        {
                            string strComponentID = reader.GetAttribute("ComponentID");
                            System.Guid temp;
                            if (!String.IsNullOrEmpty(strComponentID) && Guid.TryParse(strComponentID, out temp))
                            {
                                List<UInt32> Feeders = new List<UInt32>();
                                // A repeated ComponentID replaces the earlier entry. Elements with
                                // a missing or unparsable ID are skipped along with their feeders.
                                result[temp] = Feeders;
                                ScanForFeeders(reader, Feeders);
                            }
                        }
                    }
                }
            }
            catch (Exception) //Catch all exceptions for safe run
            {
            }
            return result;
        }

        private static void ScanForFeeders(XmlReader reader, List<UInt32> feeders)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "Feeders")
                    {
                        return;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    // A self-closing <Feeders/> has no end tag. Without this check, scanning would
                    // run on into the next component's feeders.
                    if (reader.Name == "Feeders" && reader.IsEmptyElement)
                    {
                        return;
                    }
                    if (reader.Name == "Feeder")
                    {
                        // Moves onto the Feeder's text node. For <Feeder>7</Feeder>, Value is "7"
                        // and 7 is added, while non-numeric text is dropped.
                        reader.Read();
                        UInt32 temp;
                        if (UInt32.TryParse(reader.Value, out temp))
                        {
                            feeders.Add(temp);
                        }
                    }
                }
            }
        }
    }
}
