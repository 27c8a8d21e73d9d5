/*
 * Converts a list of solution settings to an XML string and back. WriteXML emits a Parameters root
 * holding one Solution element per entry, each with scalar child elements followed by one
 * GroupData element per group. ReadXML walks the same names with a forward-only reader, remembers
 * the last start tag so each text node lands in the matching property, and hands each GroupData
 * subtree to ReadGroupData. Element names come from the SolutionXMLAttributes enum; floats are
 * written in the invariant culture and read back through TryParseFloat. Both public methods
 * swallow every exception, returning an empty string or an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Component;

namespace FENROBEX.Data.Solution
{
    public static class SolutionXMLUtils
    {

        //   Xml Writer code segment
        public static string WriteXML(List<SolutionConfigurations> solutionList)
        {
            // Any exception thrown while writing is swallowed, and the method then returns an
            // empty string rather than partial XML.
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                // The builder is read only after the using block ends, because disposing the
                // writer flushes its buffered output into strBuilder.
                using (XmlWriter xw = XmlWriter.Create(strBuilder))
                {
                    xw.WriteStartDocument();
                    // The Parameters root is written even for a null or empty list, so ReadXML,
                    // which rejects any other root, reads such output back as an empty list.
                    xw.WriteStartElement(SolutionXMLAttributes.Parameters.ToString());

                    if (solutionList != null && solutionList.Count > 0)
                    {
                        foreach (SolutionConfigurations sol in solutionList)
                        {
                            xw.WriteStartElement(SolutionXMLAttributes.Solution.ToString());
                            xw.WriteElementString(SolutionXMLAttributes.SolutionName.ToString(), sol.SolutionName);
                            // ID and UID element names are reused inside GroupData. The reader
                            // keeps them apart only because ReadGroupData consumes each group's
                            // children before the solution branches can see them.
                            xw.WriteElementString(SolutionXMLAttributes.ID.ToString(), sol.ID.ToString());
                            // Written with the invariant culture; the reader tries the invariant
                            // culture first and reads a comma as the decimal separator in older text.
                            xw.WriteElementString(SolutionXMLAttributes.NetworkVoltageNominal.ToString(), sol.NetworkVoltageNominal.ToString(CultureInfo.InvariantCulture));
                            xw.WriteElementString(SolutionXMLAttributes.UID.ToString(), sol.UID.ToString());
                            // Nullable ToString gives an empty string when no diagram is selected,
                            // so the element is written empty. The reader then sees no text node
                            // and leaves the property null.
                            xw.WriteElementString(SolutionXMLAttributes.SelectedLineDiagram.ToString(), sol.SelectedLineDiagram.ToString());
                            if (sol.GroupsData != null && sol.GroupsData.Count > 0)
                            {
                                foreach (GroupConfigurations group in sol.GroupsData)
                                {
                                    xw.WriteStartElement(SolutionXMLAttributes.GroupData.ToString());
                                    xw.WriteElementString(SolutionXMLAttributes.ID.ToString(), group.ID.ToString());
                                    xw.WriteElementString(SolutionXMLAttributes.UID.ToString(), group.UID.ToString());
                                    xw.WriteElementString(SolutionXMLAttributes.GroupName.ToString(), group.GroupName);
                                    // Like the solution's voltage, group floats use the invariant
                                    // culture, which matches TryParseFloat's first attempt on
                                    // reading.
                                    xw.WriteElementString(SolutionXMLAttributes.ReactivePowerNominal.ToString(), group.ReactivePowerNominal.ToString(CultureInfo.InvariantCulture));
                                    xw.WriteElementString(SolutionXMLAttributes.CapacitorNominal.ToString(), group.CapacitorNominal.ToString(CultureInfo.InvariantCulture));
                                    xw.WriteElementString(SolutionXMLAttributes.GroupWarningPercent.ToString(), group.GroupWarningPercent.ToString(CultureInfo.InvariantCulture));
                                    // When the tuple is null, neither ComponentID nor FeederID is
                                    // written, and reading the group back yields (Guid.Empty, 1),
                                    // the starting values in ReadGroupData.
                                    if (group.ComponentAndFeederID != null)
                                    {
                                        xw.WriteElementString(SolutionXMLAttributes.ComponentID.ToString(), group.ComponentAndFeederID.Item1.ToString());
                                        xw.WriteElementString(SolutionXMLAttributes.FeederID.ToString(), group.ComponentAndFeederID.Item2.ToString());
                                    }
                                    // Closes GroupData; the loop in ReadGroupData stops on this
                                    // end tag.
                                    xw.WriteEndElement();
                                }
                            }
                            // Closes Solution; the inner loop of ReadXML ends on this end tag, so
                            // every field of a solution has to be nested before it.
                            xw.WriteEndElement();
                        }
                    }
                    xw.WriteEndElement();
                    xw.WriteEndDocument();
                }
                return strBuilder.ToString();
            }
            catch
            {
                //ignore
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty list, never null, when the input is null, malformed or lacks a
        /// Parameters root, or when any parse step throws. Solutions already collected are
        /// discarded in those cases.
        /// </summary>
        public static List<SolutionConfigurations> ReadXML(string solutionsConfsXML)
        {
            try
            {
                List<SolutionConfigurations> solutionConfsList = new List<SolutionConfigurations>();

                //   Xml Reader code segment

                StringReader sw = new StringReader(solutionsConfsXML);

                using (XmlReader reader = XmlReader.Create(sw))
                {
                    // Read moves onto the first node, and MoveToContent advances past non-content
                    // nodes such as the declaration to reach the root element.
                    reader.Read();

                    reader.MoveToContent();
                    if (reader.Name != SolutionXMLAttributes.Parameters.ToString())
                    {
                        return new List<SolutionConfigurations>();
                    }

                    // Scans every node after the root. Only a Solution start tag begins a record;
                    // everything else at this level, including the closing Parameters tag, is
                    // passed over.
                    while (reader.Read())
                    {
                        if (reader.Name == SolutionXMLAttributes.Solution.ToString())
                        {
                            SolutionConfigurations solutionConfs = new SolutionConfigurations();
                            bool endSolutionElement = false;
                            string currentElement = string.Empty;
                            // The object is listed first and filled in place. Properties with no
                            // matching element keep their defaults: ID 0, null name, voltage 0,
                            // empty UID, null diagram and an empty group list.
                            solutionConfsList.Add(solutionConfs);

                            // Reads until the Solution end tag. currentElement keeps the latest
                            // start tag's name because a text node arrives after its element's
                            // start tag and has no name of its own.
                            while (!endSolutionElement && reader.Read())
                            {


                                // Whitespace between elements arrives as Whitespace nodes, which
                                // no case handles, so it never reaches the Text branch.
                                switch (reader.NodeType)
                                {
                                    case XmlNodeType.Element:

                                        currentElement = reader.Name; // Name of the element
                                        if (reader.Name == SolutionXMLAttributes.GroupData.ToString())
                                        {
                                            // ReadGroupData consumes the group's children and its
                                            // end tag, so the group's ID and UID text never
                                            // reaches the solution branches below.
                                            GroupConfigurations group = ReadGroupData(reader);
                                            solutionConfs.GroupsData.Add(group);
                                            // Resets the remembered name to one the Text branch
                                            // ignores, so text after a group is not taken as a
                                            // solution field.
                                            currentElement = SolutionXMLAttributes.Solution.ToString();
                                        }



                                        break;

                                    case XmlNodeType.Text:

                                        if (currentElement == SolutionXMLAttributes.NetworkVoltageNominal.ToString())
                                        {
                                            float nvn = 0;
                                            // Unparsable text becomes 0. For example, "230,5" is
                                            // read as 230.5 through the comma fallback in
                                            // TryParseFloat.
                                            solutionConfs.NetworkVoltageNominal = TryParseFloat(reader.Value, out nvn) ? nvn : 0;
                                        }
                                        else if (currentElement == SolutionXMLAttributes.ID.ToString())
                                        {

                                            int id = 0;
                                            // A non-numeric solution ID falls back to 1, whereas
                                            // ReadGroupData falls back to 0 for a group ID.
                                            solutionConfs.ID = int.TryParse(reader.Value, out id) ? id : 1;
                                        }

                                        else if (currentElement == SolutionXMLAttributes.SolutionName.ToString())
                                        {
                                            solutionConfs.SolutionName = reader.Value;
                                        }
                                        else if (currentElement == SolutionXMLAttributes.UID.ToString())
                                        {
                                            Guid solutionGuid = Guid.Empty;
                                            // Unparsable text yields Guid.Empty rather than
                                            // raising an error.
                                            solutionConfs.UID = Guid.TryParse(reader.Value, out solutionGuid) ? solutionGuid : Guid.Empty;
                                        }
                                        else if (currentElement == SolutionXMLAttributes.SelectedLineDiagram.ToString())
                                        {
                                            Guid selectedLineDiagram = Guid.Empty;
                                            // Any text present sets a value, with unparsable text
                                            // giving Guid.Empty rather than null. A null result
                                            // therefore means the element was empty or absent.
                                            solutionConfs.SelectedLineDiagram = Guid.TryParse(reader.Value, out selectedLineDiagram) ? selectedLineDiagram : Guid.Empty;

                                        }

                                        break;
                                    case XmlNodeType.EndElement:

                                        // Only the Solution end tag ends the record; end tags of
                                        // child elements do not clear currentElement.
                                        if (reader.Name == SolutionXMLAttributes.Solution.ToString())
                                        {
                                            endSolutionElement = true;
                                        }

                                        break;


                                }
                            }
                        }
                    }
                    return solutionConfsList;
                }
            }
            catch
            {
                // Callers cannot tell a failed read from a document with no solutions, since both
                // come back as an empty list.
                return new List<SolutionConfigurations>();
            }
        }

        /// <summary>
        /// Expects the reader on a GroupData start tag and stops once the matching end tag has been
        /// read, returning one group filled from the children in between. ComponentID and FeederID
        /// are gathered into locals and combined into ComponentAndFeederID only at the end.
        /// </summary>
        static GroupConfigurations ReadGroupData(XmlReader reader)
        {
            GroupConfigurations group = new GroupConfigurations();
            Guid groupId = Guid.Empty;
            // Starts at 1, so a group with no FeederID element reads as feeder 1, yet a FeederID
            // that fails to parse gives 0.
            uint feederID = 1;

            string currentElement = string.Empty;
            bool endGroupElement = false;
            // Uses the same last-start-tag technique as ReadXML, so each text node is matched by
            // the name of the element that precedes it.
            while (!endGroupElement && reader.Read())
            {


                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        currentElement = reader.Name; // Name of the element


                        break;

                    case XmlNodeType.Text:

                        if (currentElement == SolutionXMLAttributes.CapacitorNominal.ToString())
                        {
                            float val = 0;
                            group.CapacitorNominal = TryParseFloat(reader.Value, out val) ? val : 0;
                        }
                        else if (currentElement == SolutionXMLAttributes.ReactivePowerNominal.ToString())
                        {
                            float sval = 0;
                            group.ReactivePowerNominal = TryParseFloat(reader.Value, out sval) ? sval : 0;

                        }
                        else if (currentElement == SolutionXMLAttributes.GroupName.ToString())
                        {

                            group.GroupName = reader.Value;
                        }
                        else if (currentElement == SolutionXMLAttributes.ComponentID.ToString())
                        {
                            // Unlike the other fields, this uses the Guid constructor, which
                            // throws FormatException on bad text. The exception reaches the catch
                            // in ReadXML and empties the whole result.
                            groupId = new Guid(reader.Value);
                        }
                        else if (currentElement == SolutionXMLAttributes.FeederID.ToString())
                        {
                            uint val = 0;
                            feederID = uint.TryParse(reader.Value, out val) ? val : 0;

                        }
                        else if (currentElement == SolutionXMLAttributes.ID.ToString())
                        {
                            int val = 0;
                            group.ID = int.TryParse(reader.Value, out val) ? val : 0;


                        }

                        else if (currentElement == SolutionXMLAttributes.GroupWarningPercent.ToString())
                        {

                            float groupWarningPercent = 0;
                            group.GroupWarningPercent = TryParseFloat(reader.Value, out groupWarningPercent) ? groupWarningPercent : 0;


                        }

                        else if (currentElement == SolutionXMLAttributes.UID.ToString())
                        {
                            Guid groupUid = Guid.Empty;
                            group.UID = Guid.TryParse(reader.Value, out groupUid) ? groupUid : Guid.Empty;
                        }
                        break;
                    case XmlNodeType.EndElement:

                        if (reader.Name == SolutionXMLAttributes.GroupData.ToString())
                        {
                            endGroupElement = true;
                        }

                        break;


                }
            }
            // Always assigned, so ComponentAndFeederID is never null after reading. For example, a
            // group with neither element yields (Guid.Empty, 1).
            group.ComponentAndFeederID = new Tuple<Guid, uint>(groupId, feederID);
            return group;
        }

        /// <summary>
        /// Tries the invariant culture first, then again with every comma turned into a dot.
        /// NumberStyles.Float allows no thousands separator, so "230,5" fails the first attempt and
        /// parses as 230.5 on the second. "1,234.5" becomes "1.234.5", fails both, and leaves value
        /// at 0.
        /// </summary>
        private static bool TryParseFloat(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }


        /// <summary>
        /// Member names become the XML element names through ToString, so renaming a member changes
        /// the format and stops earlier text from being read. ID and UID serve both solution and
        /// group elements.
        /// </summary>
        public enum SolutionXMLAttributes
        {
            Parameters, Solution, SolutionName, NetworkVoltageNominal, GroupData, GroupName, ID, UID, ReactivePowerNominal, CapacitorNominal, GroupWarningPercent, ComponentID, FeederID, SelectedLineDiagram
        }

    }


}
