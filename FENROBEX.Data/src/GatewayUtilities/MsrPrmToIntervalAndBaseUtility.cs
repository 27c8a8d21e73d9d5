/*
 * Converts a map from measurement parameters to calculation bases and their sync intervals into an
 * XML string, and parses such XML back into a map. GetXMLMsrPrmSyncIntervalMapString sets up the
 * writer and its encoding. BuildXML then writes one MsrPrmName element per parameter, with the
 * parameter code as an attribute and, for each calculation base, a SyncInterval element followed
 * by a CalcBase element. The two parse entry points wrap a string or a stream in a reader and hand
 * it to ParseMsrPrmSyncMap, which rebuilds each parameter from its code and lets
 * ParseBaseAndIntervalsMap read the pairs. Only the first interval of each set is written, so
 * every parsed set holds one interval.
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
    public class MsrPrmToIntervalAndBaseUtility
    {
        #region Parse From object

        /// <summary>
        /// Parse from Dictionary Of those structure: Dictionary<Parameter, Dictionary<ParameterCalBase, HashSet<SyncInterval>>>
        /// </summary>
        public static string GetXMLMsrPrmSyncIntervalMapString(Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> msrPrmToBaseAndIntervalMap, bool isUTF8 = true)
        {
            string xmlString = null;
            using (MemoryStream writerStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                // The parameterless UTF8Encoding and UnicodeEncoding(false, false) emit no byte
                // order mark, so the bytes decoded below start directly with the XML declaration;
                // the false branch is little-endian UTF-16.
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

                    BuildXML(msrPrmToBaseAndIntervalMap, writer);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                // This runs after the writer's using block, because disposing the writer flushes
                // its buffered output into the stream; reading the bytes inside that block could
                // miss the tail of the document.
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
        /// The parser reads each SyncInterval and the CalcBase right after it as one pair, so the
        /// two elements must stay in this order.
        /// </summary>
        private static void BuildXML(Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> msrPrmToBaseAndIntervalMap, XmlWriter writer)
        {
            foreach (KeyValuePair<MeasurementParameterBase,
                                  Dictionary<CalculationBase,
                                  HashSet<SyncInterval>>> pair in msrPrmToBaseAndIntervalMap)
            {
                var parameterCode = pair.Key.BuidCodeFromParameter();
                var baseAndInterval = pair.Value;

                writer.WriteStartElement(Property.MsrPrmName.ToString());
                // The code is written as an attribute, so the parser can read it with GetAttribute
                // while it is still on the start tag.
                writer.WriteAttributeString(null, Property.MsrPrm.ToString(), null, parameterCode.ToString());

                foreach (KeyValuePair<CalculationBase, HashSet<SyncInterval>> calcPair in baseAndInterval)
                {
                    var calcBase = calcPair.Key;
                    var values = calcPair.Value;
                    // Only the first interval of the set is written; an empty set makes First
                    // throw InvalidOperationException.
                    writer.WriteElementString(Property.SyncInterval.ToString(), values.First().ToString());
                    writer.WriteElementString(Property.CalcBase.ToString(), calcBase.ToString());
                }
                writer.WriteEndElement();
            }
        }


        #endregion

        #region xml to object

        /// <summary>
        /// Parse to Dictionary Of those structure: Dictionary<Parameter,Dictionary<ParameterCalBase,HashSet<SyncInterval>>>
        /// </summary>
        public static Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> ParseMsrPrmSyncMapString(string XMLString)
        {
            Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> routerIntervalMap = null;
            // With DtdProcessing.Prohibit, a document that contains a DTD makes the reader throw
            // instead of processing it.
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                routerIntervalMap = ParseMsrPrmSyncMap(reader);
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Parse to Dictionary Of those structure: Dictionary<Parameter,Dictionary<ParameterCalBase,HashSet<SyncInterval>>>
        /// </summary>
        public static Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> ParseMsrPrmSyncMapStream(Stream XMLStream)
        {
            Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> routerIntervalMap = null;
            // XmlReader.Create with default settings does not close the input, so disposing the
            // reader leaves XMLStream open for the caller to dispose.
            using (var reader = XmlReader.Create(XMLStream))
            {
                routerIntervalMap = ParseMsrPrmSyncMap(reader);
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Scans the whole document and reacts only to MsrPrmName start tags; the root and all
        /// other nodes are passed over by Read.
        /// </summary>
        private static Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> ParseMsrPrmSyncMap(XmlReader reader)
        {
            Dictionary<CalculationBase, HashSet<SyncInterval>> BaseAndIntervalsMap;
            Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> routerIntervalMap = new Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == Property.MsrPrmName.ToString())
                    {
                        // The attribute is read before ParseBaseAndIntervalsMap moves the reader
                        // off the start tag.
                        string uidString = reader.GetAttribute(Property.MsrPrm.ToString());
                        // An empty MsrPrmName element has no end tag for the inner parser to stop
                        // at, so it gets an empty map directly.
                        BaseAndIntervalsMap = reader.IsEmptyElement ? new Dictionary<CalculationBase, HashSet<SyncInterval>>() : ParseBaseAndIntervalsMap(reader);
                        // The XML carries only the code, so each parameter is rebuilt with the
                        // fixed REAL4 type and the other fixed arguments.
                        var parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(uidString, FENROBEXType.REAL4, null, true, "");
                        // Add throws ArgumentException if two elements produce parameters that the
                        // dictionary treats as equal.
                        routerIntervalMap.Add(parameter, BaseAndIntervalsMap);
                    }
                }
            }
            return routerIntervalMap;
        }

        /// <summary>
        /// Called with the reader on a MsrPrmName start tag, it reads the interval and base pairs
        /// and returns with the reader on that element's end tag, so the caller's next Read
        /// continues after it.
        /// </summary>
        private static Dictionary<CalculationBase, HashSet<SyncInterval>> ParseBaseAndIntervalsMap(XmlReader reader)
        {
            Dictionary<CalculationBase, HashSet<SyncInterval>> baseAndIntervalsMap = new Dictionary<CalculationBase, HashSet<SyncInterval>>();
            reader.Read();
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.SyncInterval.ToString())
                        {
                            string intervalString = reader.ReadElementString();
                            IntervalSynchronized intervalEnum;
                            SyncInterval interval;
                            // Enum.TryParse also accepts a numeric string such as "5", so a plain
                            // number takes this branch and not the one below.
                            if(Enum.TryParse(intervalString,out intervalEnum))
                            {
                                interval = new SyncInterval(intervalEnum);
                            }
                            else
                            {
                                // Invariant culture makes "RES0.5" read as 0.5 on any locale; text
                                // shorter than three characters makes Substring throw, and exactly
                                // three leaves an empty string that double.Parse rejects.
                                interval = new SyncInterval(double.Parse(intervalString.Substring(3), System.Globalization.CultureInfo.InvariantCulture)); // this case is like "RES200"
                            }

                            CalculationBase calcBase;
                            // ReadElementString first skips the indentation whitespace, so this
                            // reads the CalcBase element that follows the SyncInterval just read.
                            Enum.TryParse(reader.ReadElementString(), out calcBase);
                            // Each base gets a one-interval set, matching the single interval the
                            // writer emits; Add throws on a repeated calculation base.
                            var list = new HashSet<SyncInterval>() { interval };
                            baseAndIntervalsMap.Add(calcBase, list);
                            // continue skips the Read below, because ReadElementString has already
                            // moved the reader past both elements.
                            continue;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // When the only children are SyncInterval and CalcBase, whose end tags
                        // ReadElementString consumes, the first end tag met is the enclosing
                        // MsrPrmName's.
                        return baseAndIntervalsMap;
                }
                reader.Read();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The member names, turned into text with ToString, are the element and attribute names,
        /// so renaming a member changes the XML format that the parser expects.
        /// </summary>
        public enum Property
        {
            MsrPrmSyncIntervalMap,
            MsrPrmName,
            MsrPrm,
            CalcBase,
            SyncInterval
        }
    }
}
