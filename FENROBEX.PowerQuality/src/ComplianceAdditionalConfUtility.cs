using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PQZxml;
using System.Web;

namespace FENROBEX.PowerQuality
{
    /// <summary>
    /// Utility that used to create/read XML that represents additional info for compliance.
    /// </summary>
    /// <example>
    /// We can specify that IEEE519 compliance should shows trends for each harmonic that is failed on last day of the compliance.
    /// This additional info can represent additional configuration (what should be done differently or additionally) for compliance.
    /// <code>
    /// string complianceAdditionalInfoXML = "<ComplianceDefinition> <AdditionalConfiguration> <Prm>" +
    ///  "<PrmCode>58A00A2F-5500-465C-AD0E-2F977929A814</PrmCode> <IsShowTrendForDailyFailedHarmonic>True</IsShowTrendForDailyFailedHarmonic> </Prm> " +
    ///  "</AdditionalConfiguration>   </ComplianceDefinition>";
    /// 
    /// AdditionalReportInfo additionalReportInfo = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(complianceAdditionalInfoXML);
    /// 
    /// //Or to create new additional info XML:
    /// 
    /// AdditionalReportChapterInfo additionalReportChapterInfo = new AdditionalReportChapterInfo();
    /// additionalReportChapterInfo.IsShowTrendForDailyFailedHarmonic = true;
    /// additionalReportInfo.PrmCodeToAdditionalInfoMap.Add("58A00A2F-5500-465C-AD0E-2F977929A814", additionalReportChapterInfo);
    /// 
    /// string complianceAdditionalInfoXML = ComplianceAdditionalConfUtility.GetXMLComplianceString(additionalReportInfo);
    /// </code>
    /// In this case, chapter "Compliance - Assessment - Harmonic Magnitudes and Distortions (HD1)" that
    /// has PRM code "58A00A2F-5500-465C-AD0E-2F977929A814" shows additional trends because of that additional info.
    /// </example>
    /// <remarks>CODE. Add. 03.09.2014.BUG 28128 
    /// "Harmonics-related functionality is necessary to be added into additional chapter info".</remarks>
    public class ComplianceAdditionalConfUtility
    {
        /// <summary>
        /// Given additional common info will be converted to the compliance XML string.
        /// We can specify that some specific compliances should be build with some specific options.
        /// In this case, we create XML with such chapter additional options to pass it as additional info in query.
        /// <example>
        /// We can specify that IEEE519 compliance should shows trends for each harmonic that is failed on last day of the compliance.
        /// This additional info can be passed to query builder to build datatable with additional options.
        /// <code>
        /// AdditionalReportChapterInfo additionalReportChapterInfo = new AdditionalReportChapterInfo();
        /// additionalReportChapterInfo.IsShowTrendForDailyFailedHarmonic = true;
        /// additionalReportInfo.PrmCodeToAdditionalInfoMap.Add("58A00A2F-5500-465C-AD0E-2F977929A814", additionalReportChapterInfo);
        /// 
        /// string complianceAdditionalInfoXML = ComplianceAdditionalConfUtility.GetXMLComplianceString(additionalReportInfo);
        /// </code>
        /// </example>
        /// </summary>
        /// <remarks>CODE. Add. 03.09.2014.BUG 28128 
        /// "Harmonics-related functionality is necessary to be added into additional chapter info".</remarks>
        /// <param name="additionalCommonInfo">Additional info.</param>
        /// <param name="isUTF8">Use UTF-8 encoding.</param>
        /// <returns>XML with specified additional info.</returns>
        public static string GetXMLComplianceString(AdditionalCommonInfo additionalCommonInfo, bool isUTF8 = true)
        {
            // A null input gives a null string rather than an empty document, so callers must
            // check the result before parsing it back.
            if (additionalCommonInfo == null)
            {
                return null;
            }

            string result = null;

            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                // The writer's declared encoding and the decoding below must match; with UTF-16
                // the XML declaration says utf-16 even though the result is a .NET string.
                if (isUTF8)
                {
                    // UTF8Encoding created this way emits no byte order mark, so the decoded
                    // string starts directly with the XML declaration.
                    settings.Encoding = new UTF8Encoding();
                }
                else
                {
                    // UnicodeEncoding created this way does emit a byte order mark, which
                    // Encoding.Unicode.GetString keeps as a leading character in the returned
                    // string.
                    settings.Encoding = new UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();

                    writer.WriteStartElement(Property.ComplianceDefinition.ToString());

                    // Only report info adds child elements; any other AdditionalCommonInfo,
                    // including client info, produces an empty root element, so
                    // NumOfMinorTicksInTrend is not written for it.
                    if (additionalCommonInfo is AdditionalReportInfo)
                    {
                        BuildReportXML(additionalCommonInfo as AdditionalReportInfo, writer);
                    }

                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                }

                // The stream is read only after the writer's using block has ended, because
                // disposing the writer flushes its buffered output into the stream.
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

        /// <summary>
        /// Element order here is the order the parser expects: availability, image, footer, tick
        /// count, footer tag, footer configurations, then the Prm blocks. The parser checks each
        /// optional element in sequence only, so reordering makes later ones fall back to their
        /// defaults.
        /// </summary>
        private static void BuildReportXML(AdditionalReportInfo additionalReportInfo, XmlWriter writer)
        {
            writer.WriteElementString(AdditionalConf.IsNeedToShowDataAvailability.ToString(), additionalReportInfo.IsShowDataAvailability.ToString());
            writer.WriteElementString(AdditionalConf.IsOmitReportImage.ToString(), additionalReportInfo.IsOmitReportImage.ToString());
            writer.WriteElementString(AdditionalConf.IsOmitReportFooter.ToString(), additionalReportInfo.IsOmitReportFooter.ToString());
            // A short is written as its decimal text and read back with short.Parse, so values
            // outside -32768 to 32767 cannot occur.
            writer.WriteElementString(AdditionalConf.NumOfMinorTicksInTrend.ToString(), additionalReportInfo.NumOfMinorTicksInTrend.ToString());

            if (additionalReportInfo.FooterTag != null)
            {
                writer.WriteElementString(AdditionalConf.FooterTag.ToString(), additionalReportInfo.FooterTag.ToString());

                if (additionalReportInfo.ConfigurationForFooter != null && additionalReportInfo.ConfigurationForFooter.Count > 0)
                {
                    // The nested configuration is written as a string element, so its markup is
                    // escaped; the parser reverses this with HtmlDecode.
                    string footerConfsString = PQZxmlWriter.WriteParameterAndValueContainer(additionalReportInfo.ConfigurationForFooter, true, false);

                    writer.WriteElementString(AdditionalConf.FooterConfs.ToString(), footerConfsString);
                }
            }

            // This throws if the map has been set to null. The Prm blocks must come after the
            // footer elements, because the parser scans for them only after the fixed header.
            foreach (KeyValuePair<string, AdditionalReportChapterInfo> additionalInfo in additionalReportInfo.PrmCodeToAdditionalInfoMap)
            {
                writer.WriteStartElement(AdditionalConf.Prm.ToString());

                AdditionalReportChapterInfo additionalChapterInfo = additionalInfo.Value;
                // PrmCode must stay the first child and IsShowTrendForDailyFailedHarmonic the
                // second, because ParseChapterAdditionalInfo reads both by position without
                // checking.
                writer.WriteElementString(AdditionalConf.PrmCode.ToString(), additionalInfo.Key);
                writer.WriteElementString(AdditionalConf.IsShowTrendForDailyFailedHarmonic.ToString(),
                    additionalChapterInfo.IsShowTrendForDailyFailedHarmonic.ToString());
                writer.WriteElementString(AdditionalConf.IsShowTrendForFailedHarmonicInAllComplianceTimeRange.ToString(),
                    additionalChapterInfo.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// XML with additional info for compliance will be parsed.
        /// It contains additional instructions for compliance chapters that must be built for specified compliance.
        /// <example>
        /// We can specify that IEEE519 compliance should shows trends for each harmonic that is failed on last day of the compliance.
        /// This additional info is represented in XML as chapter additional options.
        /// <code>
        /// string complianceAdditionalInfoXML = "<ComplianceDefinition> <AdditionalConfiguration> <Prm>" +
        ///  "<PrmCode>58A00A2F-5500-465C-AD0E-2F977929A814</PrmCode> <IsShowTrendForDailyFailedHarmonic>True</IsShowTrendForDailyFailedHarmonic> </Prm> " +
        ///  "</AdditionalConfiguration>   </ComplianceDefinition>";
        /// 
        /// AdditionalReportInfo additionalReportInfo = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(complianceAdditionalInfoXML);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="XMLString">XML with additional info.</param>
        /// <returns>Parsed XML (additional info for compliance).</returns>
        public static AdditionalReportInfo ParseReportAdditionalInfoString(string XMLString)
        {
            AdditionalReportInfo result = null;

            // A null string makes StringReader throw. Text that is not well-formed XML surfaces as
            // an XmlException from the parser.
            using (XmlTextReader textReader = new XmlTextReader(new StringReader(XMLString)))
            {
                result = ParseReportAdditionalInfo(textReader);
            }

            return result;
        }

        /// <summary>
        /// XML with additional info for compliance will be parsed.
        /// It contains additional instructions for compliance chapters that must be built for specified compliance.
        /// <example>
        /// We can specify that IEEE519 compliance should shows trends for each harmonic that is failed on last day of the compliance.
        /// This additional info is represented in XML as chapter additional options.
        /// <code>
        /// string complianceAdditionalInfoXML = "<ComplianceDefinition> <AdditionalConfiguration> <Prm>" +
        ///  "<PrmCode>58A00A2F-5500-465C-AD0E-2F977929A814</PrmCode> <IsShowTrendForDailyFailedHarmonic>True</IsShowTrendForDailyFailedHarmonic> </Prm> " +
        ///  "</AdditionalConfiguration>   </ComplianceDefinition>";
        /// 
        /// AdditionalReportInfo additionalReportInfo = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(complianceAdditionalInfoXML);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="XMLStream">XML with additional info.</param>
        /// <returns>Parsed XML (additional info for compliance).</returns>
        public static AdditionalReportInfo ParseReportAdditionalInfoStream(Stream XMLStream)
        {
            AdditionalReportInfo result = null;

            using (XmlReader textReader = System.Xml.XmlReader.Create(XMLStream))
            {
                result = ParseReportAdditionalInfo(textReader);
            }

            return result;
        }

        private static AdditionalReportInfo ParseReportAdditionalInfo(XmlReader reader)
        {
            // This enters the root element; the root's name is not checked.
            reader.ReadStartElement();

            bool isOmitReportImage = false, isOmitReportFooter = false;
            short numOfMinorTicksInTrend = ComplianceDefaults.NUM_OF_MINOR_TICKS_IN_TREND;
            bool isNeedToShowAvailability = false;
            string footerTag = null;
            ConfigurationParameterAndValueContainer footerConfs = null;

            Dictionary<string, AdditionalReportChapterInfo> prmCodeToAdditionalInfoMap = new Dictionary<string, AdditionalReportChapterInfo>();

            // MoveToContent skips whitespace and comments so that Name refers to the next element.
            // Each optional element that is absent keeps the default set above.
            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.IsNeedToShowDataAvailability.ToString()))
            {
                // bool.Parse accepts "True" and "False" in any case, with surrounding whitespace.
                // Any other text throws a FormatException and stops the whole parse.
                isNeedToShowAvailability = bool.Parse(reader.ReadElementString(AdditionalConf.IsNeedToShowDataAvailability.ToString()));
            }

            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.IsOmitReportImage.ToString()))
            {
                isOmitReportImage = bool.Parse(reader.ReadElementString(AdditionalConf.IsOmitReportImage.ToString()));
            }

            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.IsOmitReportFooter.ToString()))
            {
                isOmitReportFooter = bool.Parse(reader.ReadElementString(AdditionalConf.IsOmitReportFooter.ToString()));
            }

            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.NumOfMinorTicksInTrend.ToString()))
            {
                // Text outside the short range throws an OverflowException; text that is not a
                // number throws a FormatException.
                numOfMinorTicksInTrend = short.Parse(reader.ReadElementString(AdditionalConf.NumOfMinorTicksInTrend.ToString()));
            }

            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.FooterTag.ToString()))
            {
                footerTag = reader.ReadElementString(AdditionalConf.FooterTag.ToString());

                reader.MoveToContent();

                // FooterConfs is looked for only directly after FooterTag, matching the writer,
                // which emits it only when a tag exists.
                if (reader.Name.Equals(AdditionalConf.FooterConfs.ToString()))
                {
                    // ReadInnerXml returns the escaped text, so it is HTML-decoded back to the
                    // markup written by PQZxmlWriter. An empty element leaves footerConfs null.
                    string footerConfsString = HttpUtility.HtmlDecode(reader.ReadInnerXml());

                    if (!String.IsNullOrEmpty(footerConfsString))
                    {
                        footerConfs = PQZxmlReader.ReadConfigurationAndValueContainer(footerConfsString);
                    }
                }
            }

            // Every remaining element is scanned, at any depth, so a Prm nested anywhere below the
            // root is picked up, not only direct children.
            do
            {
                if (reader.NodeType == XmlNodeType.Element) // The node is an element.
                {
                    // Property.Prm is compared here, while the writer uses AdditionalConf.Prm; the
                    // two must produce the same element name for the round trip to work.
                    if (reader.Name == Property.Prm.ToString())
                    {
                        ParseChapterAdditionalInfo(prmCodeToAdditionalInfoMap, reader);
                    }
                }
            } while (reader.Read());
            
            AdditionalReportInfo result = new AdditionalReportInfo(isNeedToShowAvailability, isOmitReportFooter, isOmitReportImage, numOfMinorTicksInTrend, footerTag, footerConfs);
            // The parsed map replaces the empty one made by the constructor.
            result.PrmCodeToAdditionalInfoMap = prmCodeToAdditionalInfoMap;



            return result;
        }

        private static void ParseChapterAdditionalInfo(Dictionary<string, AdditionalReportChapterInfo> prmCodeToAdditionalInfoMap, XmlReader reader)
        {
            // This reads past the Prm start tag. The two reads that follow require PrmCode and
            // then IsShowTrendForDailyFailedHarmonic, in that order, and throw if either is
            // missing or out of place.
            reader.ReadStartElement();
            string prmCode = reader.ReadElementString(AdditionalConf.PrmCode.ToString());
            string isShowTrendForDailyFailedHarmonicStr = 
                reader.ReadElementString(AdditionalConf.IsShowTrendForDailyFailedHarmonic.ToString());
            reader.MoveToContent();

            bool isShowTrendForFailedHarmonic = false;

            // The all-range flag is optional, so XML written before this element existed still
            // parses, with the flag set to false.
            if (reader.Name == AdditionalConf.IsShowTrendForFailedHarmonicInAllComplianceTimeRange.ToString())
            {
                isShowTrendForFailedHarmonic = bool.Parse(reader.ReadElementString(AdditionalConf.IsShowTrendForFailedHarmonicInAllComplianceTimeRange.ToString()));
            }

            AdditionalReportChapterInfo additionalReportInfo = new AdditionalReportChapterInfo();
            additionalReportInfo.IsShowTrendForDailyFailedHarmonic = bool.Parse(isShowTrendForDailyFailedHarmonicStr);
            additionalReportInfo.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage = isShowTrendForFailedHarmonic;
            // A PRM code that appears twice throws an ArgumentException, which ends the whole
            // parse.
            prmCodeToAdditionalInfoMap.Add(prmCode, additionalReportInfo);
        }



        // for Client Info
        /// <summary>
        /// XML with additional client info will be parsed.
        /// It contains additional options for building charts.
        /// </summary>
        /// <param name="XMLString">XML with additional info.</param>
        /// <returns>Parsed additional client info.</returns>
        public static AdditionalClientInfo ParseClientAdditionalInfoString(string XMLString)
        {
            AdditionalClientInfo result = null;

            using (XmlTextReader textReader = new XmlTextReader(new StringReader(XMLString)))
            {
                result = ParseClientAdditionalInfo(textReader);
            }

            return result;
        }

        public static AdditionalClientInfo ParseClientAdditionalInfoStream(Stream XMLStream)
        {
            AdditionalClientInfo result = null;

            using (XmlReader textReader = System.Xml.XmlReader.Create(XMLStream))
            {
                result = ParseClientAdditionalInfo(textReader);
            }

            return result;
        }

        private static AdditionalClientInfo ParseClientAdditionalInfo(XmlReader reader)
        {
            
            // Client XML holds at most the tick count right after the root element; any other
            // first child leaves the default value.
            reader.ReadStartElement();

            short numOfMinorTicksInTrend = ComplianceDefaults.NUM_OF_MINOR_TICKS_IN_TREND;
            reader.MoveToContent();

            if (reader.Name.Equals(AdditionalConf.NumOfMinorTicksInTrend.ToString()))
            {
                numOfMinorTicksInTrend = short.Parse(reader.ReadElementString(AdditionalConf.NumOfMinorTicksInTrend.ToString()));
            }

            AdditionalClientInfo result = new AdditionalClientInfo(numOfMinorTicksInTrend);

            return result;
        }


        /// <summary>
        /// Additional configuration element names that we can encounter in XML for compliance.
        /// </summary>
        public enum AdditionalConf
        {
            /// <summary>
            /// Additional configuration.
            /// </summary>
            AdditionalConf,

            /// <summary>
            /// PRM (CHART).
            /// </summary>
            Prm,

            /// <summary>
            /// PRM (CHART) code.
            /// </summary>
            PrmCode,

            /// <summary>
            /// Number of minor ticks in trends.
            /// </summary>
            NumOfMinorTicksInTrend,

            /// <summary>
            /// Info about chart harmonic series selections (Max and Min, Max with corresponding Min and Max).
            /// </summary>
            HarmonicChartMinMaxType,

            /// <summary>
            /// Option about whether we need to show an availability bar on the report. For some kind of clients it's not necessary to show it.
            /// </summary>
            IsNeedToShowDataAvailability,

            /// <summary>
            /// Option whether to omit the Excel report image.
            /// </summary>
            IsOmitReportImage,

            /// <summary>
            /// Option whether to omit the Excel report footer chapter.
            /// </summary>
            IsOmitReportFooter,

            /// <summary>
            /// Show trend for harmonics that was failed on last day for IEEE519. "Trends (Failed Harmonics)" option must be selected. 
            /// </summary>
            IsShowTrendForDailyFailedHarmonic,

            /// <summary>
            /// Show trend for harmonics that was failed minimum one day during compliance for IEEE519. "Trends (Failed Harmonics)" option must be selected.
            /// </summary>
            IsShowTrendForFailedHarmonicInAllComplianceTimeRange,

            /// <summary>
            /// Footer tag in compliance XML (to get it's additional info - configurations from "XXXXXXXXXXXXXXXXXXXXX") 
            /// and put it's additional info in configurations.
            /// For example, we can specify configuration file path here to build custom footer from code and add it's configurations to the Excel report.
            /// </summary>
            /// <remarks>CODE. Gen. Replace. 08.10.2014.BUG 29129 "Allow to specify path of a custom footer in compliance additional info".</remarks>
            FooterTag,

            /// <summary>
            /// Configurations for footer, specified in specific footer of code or additional info ("XXXXXXXXXXXXXXXXXXXXX"), placed in compliance XML.
            /// </summary>
            /// <remarks>CODE. Gen. Replace. 08.10.2014.BUG 29129 "Allow to specify path of a custom footer in compliance additional info".</remarks>
            FooterConfs
        }
    }
}
