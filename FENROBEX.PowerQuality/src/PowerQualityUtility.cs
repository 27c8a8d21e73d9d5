namespace FENROBEX.PowerQuality
{
    using FENROBEX.PowerQuality.Rules;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Xml;


    /// <summary>
    /// Class for Power Quality Service features.
    /// </summary>
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Text for a range whose bound is open; kept beside NOT_DEFINED so the spellings stay in
        /// one place.
        /// </summary>
        private const string NO_LIMIT = "NoLimit";
        private const string NOT_DEFINED = "NotDefined";

        #region Available Compliances and Chapters

        /// <summary>
        /// Gets an XML string representing AvailableComplianceAndChapters.
        /// </summary>
        /// <param name="availableComplianceAndChapters">AvailableComplianceAndChapters object.</param>
        /// <param name="isUTF8">Specifies if UTF8 Encoding should be used or not.</param>
        /// <returns>XML string representing Available Compliances and Chapters.</returns>
        public static string GetXMLCompliancesAndChaptersCode(AvailableComplianceAndChapters availableComplianceAndChapters, bool isUTF8 = true)
        {
            // Stays null only if writing throws before the decode below runs.
            string result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // The encoding set here decides the bytes in the stream, so the decode after the
                // writer closes must use the same one.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                if (isUTF8)
                {
                    // UTF8Encoding built with no arguments writes no byte order mark, so the
                    // decoded string starts directly with the XML declaration.
                    settings.Encoding = new System.Text.UTF8Encoding();
                }
                else
                {
                    // UnicodeEncoding is UTF-16 little-endian, the same byte layout
                    // Encoding.Unicode reads back below.
                    settings.Encoding = new System.Text.UnicodeEncoding();
                }

                // The writer must be disposed before stream.ToArray(), because disposing flushes
                // buffered output; reading the stream inside this block could return a cut-off
                // document.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    // Root element; ParseCompliancesCode consumes it with ReadStartElement and
                    // then expects ComplianceCode children straight away.
                    writer.WriteStartElement(PropertyCompliances.Compliances.ToString());
                    BuildXML(availableComplianceAndChapters, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // Decode with the encoding chosen above; mixing them would read UTF-8 bytes as
                // UTF-16 pairs or the other way round.
                if (isUTF8)
                {
                    result = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
                else
                {
                    result = System.Text.Encoding.Unicode.GetString(stream.ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an XML string representing AvailableComplianceAndChapters with the structure
        /// below, containing all the avaulable compliances and chapter sorted alphabetically
        /// according to the compliance codes.
        /// 
        /// <Compliances>
        ///   <ComplianceCode>350-10A</ComplianceCode>
        ///   <ChapterCode>Chapter1</ChapterCode>
        ///   <ChapterCode>Chapter2</ChapterCode>
        ///   <ComplianceCode>EN50160</ComplianceCode>
        ///   <ChapterCode>Chapter1</ChapterCode>
        ///   <ChapterCode>Chapter2</ChapterCode>
        /// </Compliances>       
        /// </summary>
        /// <param name="availableComplianceAndChapters">AvailableComplianceAndChapters complianceAndChaptersData.</param>
        /// <param name="writer">XML file writer.</param>
        private static void BuildXML(AvailableComplianceAndChapters availableComplianceAndChapters, XmlWriter writer)
        {
            // Codes and chapters are written flat as siblings, not nested, so the reader links
            // each chapter to the nearest ComplianceCode before it. Output follows the map's
            // enumeration order.
            foreach (KeyValuePair<string, List<string>> complianceAndChapter in availableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap)
            {
                string complianceCode = complianceAndChapter.Key;
                List<string> chapterCodes = complianceAndChapter.Value;

                writer.WriteElementString(PropertyCompliances.ComplianceCode.ToString(), complianceCode);
                // A compliance with an empty chapter list still writes its ComplianceCode and
                // reads back with an empty list.
                foreach (string chapterCode in chapterCodes)
                {
                    writer.WriteElementString(PropertyCompliances.ChapterCode.ToString(), chapterCode);
                }
            }
        }
        /// <summary>
        /// Parses the AvailableComplianceAndChapters String into information objects.
        /// </summary>
        /// <param name="XMLString">The XML string that contains the AvailableComplianceAndChapters information.</param>
        /// <returns>AvailableComplianceAndChapters object that contains all the avaulable compliances and chapter sorted alphabetically
        /// according to the compliance codes.</returns>
        public static AvailableComplianceAndChapters ParseCompliancesAndChaptersCode(string XMLString)
        {
            AvailableComplianceAndChapters availableComplianceAndChapters = null;
            // With DtdProcessing.Prohibit set below, any DOCTYPE in the input makes the reader
            // throw XmlException instead of processing it.
            using (XmlTextReader reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                availableComplianceAndChapters = ParseCompliancesCode(reader);
            }

            return availableComplianceAndChapters;
        }

        /// <summary>
        /// Parses the AvailableComplianceAndChapters stream into information objects.
        /// </summary>
        /// <param name="XMLStream">The stream that contains the AvailableComplianceAndChapters information.</param>
        /// <returns>AvailableComplianceAndChapters object that contains all the avaulable compliances and chapter sorted alphabetically
        /// according to the compliance codes.</returns>
        public static AvailableComplianceAndChapters ParseCompliancesAndChaptersCode(Stream XMLStream)
        {
            AvailableComplianceAndChapters availableComplianceAndChapters = null;
            // Default XmlReaderSettings already prohibit DTDs and leave the caller's stream open
            // when the reader is disposed, so the caller still owns XMLStream.
            using (XmlReader reader = XmlReader.Create(XMLStream))
            {
                availableComplianceAndChapters = ParseCompliancesCode(reader);
            }

            return availableComplianceAndChapters;
        }

        /// <summary>
        /// Parses an XML file containing information about the compliances and
        /// chapters into AvailableComplianceAndChapters object.
        /// 
        /// An XML file structure looks like this:
        /// 
        ///  <Compliances> 
        ///    <ComplianceCode>350-10A</ComplianceCode> 
        ///      <ChapterCode>Chapter1</ChapterCode> 
        ///      <ChapterCode>Chapter2</ChapterCode> 
        ///    <ComplianceCode>EN50160</ComplianceCode> 
        ///      <ChapterCode>Chapter1</ChapterCode> 
        ///      <ChapterCode>Chapter2</ChapterCode> 
        ///  </Compliances> 
        /// </summary>
        /// <param name="reader">XML File reader instance.</param>
        /// <returns>AvailableComplianceAndChapters object rendering the XML information.</returns>
        private static AvailableComplianceAndChapters ParseCompliancesCode(XmlReader reader)
        {
            AvailableComplianceAndChapters availableComplianceAndChapters = new AvailableComplianceAndChapters();
            // Consumes the root start tag, whatever its name; MoveToContent then skips whitespace
            // so reader.Name is the first child.
            reader.ReadStartElement();
            reader.MoveToContent();
            // The loop ends on any node that is not a ComplianceCode element, for example the root
            // end tag, whose name is "Compliances".
            while (reader.Name == PropertyCompliances.ComplianceCode.ToString())
            {
                // ReadElementString throws XmlException if the current element is not
                // ComplianceCode or holds child elements.
                string complianceCode = reader.ReadElementString(PropertyCompliances.ComplianceCode.ToString());
                List<string> complianceChapterCodes = ParseComplianceChapterCodes(reader);
                // Dictionary.Add throws ArgumentException when a ComplianceCode appears twice in
                // the input.
                availableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.Add(complianceCode, complianceChapterCodes);
            }
            return availableComplianceAndChapters;
        }

        /// <summary>
        /// Parses the available Compliance Chapter Codes into a List.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        /// <returns>List of Compliance Chapter Code.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Considered not Complex.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Require to catch general exception.")]
        private static List<string> ParseComplianceChapterCodes(XmlReader reader)
        {
            List<string> complianceChapterCodes = new List<string>();

            // Each branch that returns leaves the reader on the node that ended this compliance's
            // chapters, which is the node the outer loop tests next.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == PropertyCompliances.ChapterCode.ToString())
                        {
                            // ReadElementString moves past the end tag, so the next Read() starts
                            // after this chapter.
                            complianceChapterCodes.Add(reader.ReadElementString());
                            continue;
                        }
                        else
                        {
                            // Any other element, normally the next ComplianceCode, ends the list;
                            // the reader stays on it so the caller can read that code.
                            return complianceChapterCodes;
                        }

                    case XmlNodeType.EndElement:
                        // The root end tag ends the last compliance's chapters.
                        return complianceChapterCodes;
                }
            }

            // Input that ends without a closing tag returns the chapters collected so far.
            return complianceChapterCodes;
        }
        #endregion // Available Compliances and Chapters

        #region ComplianceTypePrmsDesc

        /// <summary>
        /// Gets an XML string representing ComplianceTypePrmsDesc.
        /// </summary>
        /// <param name="complianceTypePrmsDesc">ComplianceTypePrmsDesc object.</param>
        /// <param name="isUTF8">Specifies if UTF8 Enfcoding should be used or not.</param>
        /// <returns>XML string representing Compliance Type Parameter Descriptions.</returns>
        public static string GetXMLCompliancePrmsDescriptions(ComplianceTypePrmsDesc complianceTypePrmsDesc, bool isUTF8 = true)
        {
            string result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                if (isUTF8)
                {
                    settings.Encoding = new System.Text.UTF8Encoding();
                }
                else
                {
                    settings.Encoding = new System.Text.UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    // Same root name the parameter-description reader skips over with
                    // ReadStartElement.
                    writer.WriteStartElement(Property.ComplianceDefinition.ToString());
                    BuildXML(complianceTypePrmsDesc, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    result = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
                else
                {
                    result = System.Text.Encoding.Unicode.GetString(stream.ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an XML string representing ComplianceTypePrmsDesc with the structure
        /// below, containing 'param code' and a list of Nominal Range Min, Max and their coresponding description.
        /// 
        ///  <?xml version="1.0" encoding="utf-8"?>
        /// <ComplianceDefinition>
        /// <PrmCode>FREQ</PrmCode>
        /// <NominalRanges>
        /// <Min>59.9</Min>
        /// <Max>59.99</Max>
        /// <NoLimit>false</NoLimit>
        /// <Definition>
        /// <Code>PQLIB_DESC_FREQ_HIGH_VALUE_OUT</Code>
        /// </Definition>
        /// </NominalRanges>
        /// <NominalRanges>
        /// <Min>60</Min>
        /// <Max>60</Max>
        /// <NoLimit>false</NoLimit>
        /// <Definition>
        /// <Code>PQLIB_DESC_FREQ_HIGH_VALUE</Code>
        /// </Definition>
        /// </NominalRanges>
        /// <PrmCode>L-N_VRMS</PrmCode>
        /// <NominalRanges>
        /// <Min>114</Min>
        /// <Max>116.9</Max>
        /// <NoLimit>false</NoLimit>
        /// <Definition>
        /// <Code>PQLIB_DESC_CLASSB_VRMS_LOW</Code>
        /// <Data>
        /// <Min>114</Min>
        /// <Nominal>115.95</Nominal>
        /// <Max>116.9</Max>
        /// </Data>
        /// </Definition>
        /// </NominalRanges>
        /// </ComplianceDefinition>
        /// </summary>
        /// <param name="complianceTypePrmsDesc">ComplianceTypePrmsDesc complianceTypePrmsDesc.</param>
        /// <param name="writer">XML file writer.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "BuildXML is a seperate logic and does not instantiate doc.")]
        private static void BuildXML(ComplianceTypePrmsDesc complianceTypePrmsDesc, XmlWriter writer)
        {
            foreach (KeyValuePair<string, Dictionary<ValRange, PrmDescriptionCodeInfo>> prmToNominalRange in complianceTypePrmsDesc.PrmCodeToNominalRangeDescriptionMap)
            {
                string paramCode = prmToNominalRange.Key;
                Dictionary<ValRange, PrmDescriptionCodeInfo> nominalRangeDescription = prmToNominalRange.Value;

                // A parameter with a null or empty range map writes nothing, not even its PrmCode,
                // so it is missing after a round trip through ParseCompliancePrmsDescriptions.
                if (nominalRangeDescription != null && 0 < nominalRangeDescription.Count)
                {
                    // PrmCode and its NominalRanges are siblings; the reader links ranges to the
                    // PrmCode written before them.
                    writer.WriteElementString(PropertyPrmDesc.PrmCode.ToString(), paramCode);

                    // get the nominal range under this param code
                    foreach (KeyValuePair<ValRange, PrmDescriptionCodeInfo> nominalDescription in nominalRangeDescription)
                    {
                        ValRange nominalRange = nominalDescription.Key;
                        PrmDescriptionCodeInfo descCodeInfo = nominalDescription.Value;
                        
                        // descCodeInfo is used without a null check, so every range in the map
                        // needs a description entry.
                        NominalRangePrmDescToXML(writer, nominalRange, descCodeInfo.DescriptionCode, descCodeInfo.DescriptionData);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the ComplianceTypePrmsDesc String into information objects.
        /// </summary>
        /// <param name="XMLString">The XML string that contains the CompliancePrmsDescriptions information.</param>
        /// <returns>Parsed CompliancePrmsDescriptions object.</returns>
        public static ComplianceTypePrmsDesc ParseCompliancePrmsDescriptions(string XMLString)
        {
            ComplianceTypePrmsDesc complianceTypePrmsDesc = null;
            using (XmlTextReader reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                complianceTypePrmsDesc = ParseCompliancePrmsDesc(reader);
            }

            return complianceTypePrmsDesc;
        }

        /// <summary>
        /// Parses the ComplianceTypePrmsDesc stream into information objects.
        /// </summary>
        /// <param name="XMLStream">The stream that contains the CompliancePrmsDescriptions information.</param>
        /// <returns>Parsed CompliancePrmsDescriptions object.</returns>
        public static ComplianceTypePrmsDesc ParseCompliancePrmsDescriptions(Stream XMLStream)
        {
            ComplianceTypePrmsDesc complianceTypePrmsDesc = null;
            using (XmlReader reader = XmlReader.Create(XMLStream))
            {
                complianceTypePrmsDesc = ParseCompliancePrmsDesc(reader);
            }

            return complianceTypePrmsDesc;
        }

        /// <summary>
        /// Parses an XML file containing information about the compliance parameters
        /// nominal ranges and textual definitions into ComplianceTypePrmsDesc object
        /// 
        /// An XML file structure looks like this:
        /// 
        /// <PrmCode>FREQ</PrmCode>
        ///   <NominalRanges>
        ///     <Nominal>NONE</Nominal>
        ///     <Definition>PQLIB_DESC_FLICKER_DEFAULT</Definition>
        ///   </NominalRanges>
        /// <PrmCode>L-N_VRMS</PrmCode>
        ///   <NominalRanges>
        ///     <Nominal>115.95</Nominal>
        ///     <Definition>PQLIB_DESC_CLASSA_VRMS_OK</Definition>
        ///   </NominalRanges>
        /// </summary>
        /// <param name="reader">XML File reader instance.</param>
        /// <returns>ComplianceTypePrmsDesc object rendering the XML information.</returns>
        private static ComplianceTypePrmsDesc ParseCompliancePrmsDesc(XmlReader reader)
        {
            ComplianceTypePrmsDesc complianceTypePrmsDesc = new ComplianceTypePrmsDesc();
            reader.ReadStartElement();
            reader.MoveToContent();
            // Checked with PropertyPrmDesc.PrmCode but read with Property.PrmCode; the two enum
            // members must produce the same text or ReadElementString throws.
            while (reader.Name == PropertyPrmDesc.PrmCode.ToString())
            {
                string paramCode = reader.ReadElementString(Property.PrmCode.ToString());
                Dictionary<ValRange, PrmDescriptionCodeInfo> nominalRangePrmCode = ParsePrmDescForNominals(reader);
                // A repeated PrmCode makes Add throw ArgumentException.
                complianceTypePrmsDesc.PrmCodeToNominalRangeDescriptionMap.Add(paramCode, nominalRangePrmCode);
            }

            return complianceTypePrmsDesc;
        }

        /// <summary>
        /// Parses the available Nominal Prm Descriptions into a Dictionary.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        /// <returns>Dictionary with key nominal values and value their coresponding description.</returns>
        private static Dictionary<ValRange, PrmDescriptionCodeInfo> ParsePrmDescForNominals(XmlReader reader)
        {
            Dictionary<ValRange, PrmDescriptionCodeInfo> nominalDescriptions = new Dictionary<ValRange, PrmDescriptionCodeInfo>();

            // Element nodes other than NominalRanges and PrmCode are passed over; end tags and
            // text never stop the loop.
            while (reader.Read())
            {
                if (XmlNodeType.Element == reader.NodeType)
                {
                    if (reader.Name == Property.NominalRanges.ToString())
                    {
                        // The dictionary is passed by ref and filled by
                        // ParseNominalRangeForPrmDesc, one entry per NominalRanges block.
                        ParseNominalRangeForPrmDesc(reader, ref nominalDescriptions);
                    }
                    else if (reader.Name == Property.PrmCode.ToString())
                    {
                        // Stops on the next PrmCode with the reader left on it, which is the name
                        // the caller's while loop checks.
                        return nominalDescriptions;
                    }
                }
            }

            // At end of input Read() returns false and reader.Name is empty, so the caller's loop
            // also ends.
            return nominalDescriptions;
        }
        #endregion // CompliancePrmsDescriptions

        #region Compliance parameters selection
        /// <summary>
        /// Gets an XML string representing the parameter selection of a compliancetype.
        /// </summary>
        /// <param name="complianceParametersSelection">ComplianceParametersSelection complianceParametersSelection.</param>
        /// <param name="isUTF8">Specifies if UTF8 Encoding should be used or not.</param>
        /// <returns>XML string representing the parameter selection of a compliancetype.</returns>
        public static string GetXMLComplianceParametersStr(ComplianceParametersSelection complianceParametersSelection, bool isUTF8 = true)
        {
            string result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                if (isUTF8)
                {
                    settings.Encoding = new System.Text.UTF8Encoding();
                }
                else
                {
                    settings.Encoding = new System.Text.UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(CompliancePrmSelectionProperty.ComplianceDefinition.ToString());
                    BuildComplianceParameterSelectionXML(complianceParametersSelection, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    result = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
                else
                {
                    result = System.Text.Encoding.Unicode.GetString(stream.ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an XML string representing the ComplianceParameter and it's selection
        /// States whether the parameter needs to considered for Compliance.
        /// 
        /// <ComplianceDefinition>
        /// <PrmCode>FLICKER</PrmCode>
        /// <IsSelected>True</IsSelected>
        /// </ComplianceDefinition>
        /// <ComplianceDefinition>
        /// <PrmCode>500_EVENTS</PrmCode>
        /// <IsSelected>True</IsSelected>
        /// </ComplianceDefinition>
        /// </summary>
        /// <param name="complianceParametersSelection">ComplianceParametersSelection complianceParametersSelection.</param>
        /// <param name="writer">XML file writer.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "BuildXML is a seperate logic and does not instantiate doc.")]
        private static void BuildComplianceParameterSelectionXML(ComplianceParametersSelection complianceParametersSelection, XmlWriter writer)
        {
            // ComplianceType is written only when it has text, and always before any PrmCode,
            // because ParsePrmSelection only looks for it as the first child.
            if (!string.IsNullOrEmpty(complianceParametersSelection.ComplianceType))
            {
                writer.WriteElementString(CompliancePrmSelectionProperty.ComplianceType.ToString(), complianceParametersSelection.ComplianceType.ToString());
            }

            foreach (KeyValuePair<string, bool> param in complianceParametersSelection.ComplianceParamSelectionMap)
            {
                // Each PrmCode is followed straight away by its IsSelected element; the reader
                // depends on that pairing.
                writer.WriteElementString(CompliancePrmSelectionProperty.PrmCode.ToString(), param.Key.ToString());
                // bool.ToString() writes "True" or "False", which bool.Parse reads back.
                writer.WriteElementString(CompliancePrmSelectionProperty.IsSelected.ToString(), param.Value.ToString());
            }
        }

        /// <summary>
        /// Parses the Parameter Selection into information objects.
        /// </summary>
        /// <param name="XMLString">The XML string that contains the Parameter Selection information.</param>
        /// <returns>Parameter Selection.</returns>
        public static ComplianceParametersSelection ParseSelectedComplianceParameters(string XMLString)
        {
            ComplianceParametersSelection complianceParametersSelection = null;
            using (XmlTextReader reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                complianceParametersSelection = ParsePrmSelection(reader);
            }

            return complianceParametersSelection;
        }

        /// <summary>
        /// Parses the Parameter Selection XML file into ComplianceParametersSelection.
        /// 
        /// An XML file structure looks like this:
        /// 
        /// <ComplianceDefinition>
        /// <PrmCode>FLICKER</PrmCode>
        /// <IsSelected>True</IsSelected>
        /// </ComplianceDefinition>
        /// <ComplianceDefinition>
        /// <PrmCode>500_EVENTS</PrmCode>
        /// <IsSelected>True</IsSelected>
        /// </ComplianceDefinition>
        /// </summary>
        /// <param name="reader">XML File reader instance.</param>
        /// <returns>ComplianceParametersSelection object rendering the XML information.</returns>
        private static ComplianceParametersSelection ParsePrmSelection(XmlReader reader)
        {
            ComplianceParametersSelection complianceParametersSelection = new ComplianceParametersSelection();
            // Skips the root start tag, then moves to the first child so the optional
            // ComplianceType can be tested.
            reader.ReadStartElement();
            reader.MoveToContent();
            // Optional; when it is missing the selection keeps its default ComplianceType.
            if (reader.Name == CompliancePrmSelectionProperty.ComplianceType.ToString())
            {
                string complianceType = reader.ReadElementString();
                complianceParametersSelection.ComplianceType = complianceType;
            }

            // Everything after ComplianceType is scanned for PrmCode elements up to the end of
            // input; other elements are ignored.
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == CompliancePrmSelectionProperty.PrmCode.ToString())
                    {
                        // ReadElementString leaves the reader after the PrmCode end tag, and the
                        // next ReadElementString skips whitespace to reach IsSelected.
                        string paramCode = reader.ReadElementString();
                        // bool.Parse ignores case but throws FormatException for anything other
                        // than true or false, and the call throws XmlException if the next element
                        // has child elements.
                        bool isSelected = bool.Parse(reader.ReadElementString());
                        // A repeated PrmCode throws ArgumentException from Add.
                        complianceParametersSelection.ComplianceParamSelectionMap.Add(paramCode, isSelected);
                        continue;
                    }
                }

                reader.Read();
            }

            return complianceParametersSelection;
        }
        #endregion // Compliance parameters selection

        /// <summary>
        /// Gets an XML string representing a compliance.
        /// </summary>
        /// <param name="complianceClass">Compliance class.</param>
        /// <param name="isUTF8">Indicates if the string is encoded in UTF8. Default is true.</param>
        /// <returns>XML string representing a compliance</returns>
        public static string GetXMLComplianceString(ComplianceData complianceClass, bool isUTF8 = true)
        {
            string result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                if (isUTF8)
                {
                    settings.Encoding = new System.Text.UTF8Encoding();
                }
                else
                {
                    settings.Encoding = new System.Text.UnicodeEncoding();
                }

                // As in the other writers, the writer is closed before the stream is copied so all
                // output is flushed.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    // Uses the same root name as the parameter-description XML.
                    writer.WriteStartElement(Property.ComplianceDefinition.ToString());
                    BuildXML(complianceClass, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    result = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
                else
                {
                    result = System.Text.Encoding.Unicode.GetString(stream.ToArray());
                }
            }

            return result;
        }
    }
}
