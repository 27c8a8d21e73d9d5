/*
 * Writes paired start and end times as a flat run of StartTimeOfGroup and EndTimeOfGroup tick
 * values under a TimeRangeGroups root. It parses that XML back into two lists of raw tick counts.
 * Pairs are matched by position in both directions, and the parser relies on each start being
 * directly followed by its end.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TelroLor;

namespace FENROBEX.Data.GatewayUtilities
{
    /// <summary>
    /// class for building XML string from start time list and end time list
    /// and opposite functionality 
    /// </summary>
    public class TimeRangeGroupsUtility
    {
        #region Enums

        public enum Property
        {
            TimeRangeGroups,
            StartTimeOfGroup,
            EndTimeOfGroup
        }
        #endregion

        #region Public Methods
        public static string GetXMLTimeRangeGroupsString(List<PQZDateTime> startTimeGroupsList,
                                                         List<PQZDateTime> endTimeGroupsList,
                                                   bool isUTF8 = true)
        {
            string XMLTimeRangesGroups = null;
            using (var ms = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                if (isUTF8)
                {
                    settings.Encoding = new UTF8Encoding(); //force UTF-8 encode
                }
                else
                {
                    // Little-endian UTF-16 with no byte order mark, the same layout
                    // Encoding.Unicode decodes below.
                    settings.Encoding = new UnicodeEncoding(false, false); //force UTF-16 encode
                }
                // The writer is disposed before ms.ToArray so its buffered output reaches the
                // stream.
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Property.TimeRangeGroups.ToString());
                    //write the XML string from the time ranges lists
                    BuildXML(startTimeGroupsList, endTimeGroupsList, writer);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    XMLTimeRangesGroups = Encoding.UTF8.GetString(ms.ToArray());
                }
                else
                {
                    XMLTimeRangesGroups = Encoding.Unicode.GetString(ms.ToArray());
                }
            }

            return XMLTimeRangesGroups;
        }

        /// <summary>
        /// function for parsing a given XML string to start time and end time lists
        /// </summary>
        /// <param name="XMLString"></param>
        /// <param name="startTimeGroupList">output start times list</param>
        /// <param name="endTimeGroupList">output end times list</param>
        public static void ParseTimeRangeGroupString(string XMLString, out List<long> startTimeGroupList, out List<long> endTimeGroupList)
        {
            // External DTDs and entities in the string are not fetched because XmlResolver is
            // null; a null XMLString makes StringReader throw.
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.XmlResolver = null;
                ParseTimeRangeGroups(reader, out startTimeGroupList, out endTimeGroupList);
            }
        }

        public static void ParseTimeRangeGroupStringString(Stream XMLStream, out List<long> startTimeGroupList, out List<long> endTimeGroupList)
        {
            using (var reader = XmlReader.Create(XMLStream))
            {
                ParseTimeRangeGroups(reader, out startTimeGroupList, out endTimeGroupList);
            }
        }

        #endregion

        #region Private Functionallity

        #region XML creation methods

        private static void BuildXML(List<PQZDateTime> startTimeGroupsInTicksList,
                                     List<PQZDateTime> endTimeGroupsInTicksList, XmlWriter writer)
        {
            // The start list drives the loop: the end list needs at least as many entries or
            // indexing throws, and extra end times are not written. Example: starts [s1, s2] with
            // ends [e1, e2] are written as s1, e1, s2, e2.
            for (int i = 0; i < startTimeGroupsInTicksList.Count; i++)
            {
                long startTimeInTicks = startTimeGroupsInTicksList[i].TicksTelroLor;
                long endTimeInTicks = endTimeGroupsInTicksList[i].TicksTelroLor;
                //write the start time
                writer.WriteElementString(Property.StartTimeOfGroup.ToString(), startTimeInTicks.ToString());
                //write the end time
                writer.WriteElementString(Property.EndTimeOfGroup.ToString(), endTimeInTicks.ToString());
            }
        }


        #endregion

        #region Parsing Methods

        private static void ParseTimeRangeGroups(XmlReader reader, out List<long> startTimeGroupList,
                                                 out List<long> endTimeGroupList)
        {
            // The outputs hold raw tick counts, not PQZDateTime values.
            startTimeGroupList = new List<long>();
            endTimeGroupList = new List<long>();
            //read until the TimeRangeGroups element
            reader.ReadToFollowing(Property.TimeRangeGroups.ToString());

            // One Read steps into the root's content. With no root found, or the self-closing root
            // written for empty lists, the reader reaches EOF and both lists stay empty.
            reader.Read();
            while (!reader.EOF)
            {
                XmlNodeType nType = reader.NodeType;
                switch (nType)
                {
                    // Element names are not checked: two consecutive elements are taken as start
                    // then end, and long.Parse throws on non-numeric text.
                    case XmlNodeType.Element:
                        //we must read in this order
                        long startTimeInTicks = long.Parse(reader.ReadElementString());
                        long endTimeInTicks = long.Parse(reader.ReadElementString());
                        startTimeGroupList.Add(startTimeInTicks);
                        endTimeGroupList.Add(endTimeInTicks);
                        break;
                    // The root's end tag finishes parsing, while whitespace and other nodes fall
                    // to the default case and are stepped over.
                    case XmlNodeType.EndElement:
                        return;
                    default:
                        reader.Read();
                        break;
                }

            }
        }

        #endregion
        #endregion
    }
}
