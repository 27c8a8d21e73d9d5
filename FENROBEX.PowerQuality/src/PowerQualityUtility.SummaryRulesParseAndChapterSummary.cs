/*
 * Reads per-rule statistic results out of compliance XML, and writes and reads back a short
 * chapter-only compliance summary. Each rule parser starts with the reader already inside a Rule
 * element and walks forward node by node. It turns every MeasureParam element into a summary
 * object keyed by a measurement parameter, and returns a ComplianceStatisticRuleSummary when the
 * Rule end tag is reached. Child values are read strictly by position, so the XML must list them
 * in the exact order each parser expects, including fields that appear only under certain limit
 * types or results. GetXMLOnlyChapterSummaryString writes header fields in the same order that
 * ParseComplianceChapterResultStringForTimeRange reads them back, and both sides pair
 * float.MaxValue with NOT_DEFINED for an absent value.
 */
using System;
using System.Collections.Generic;
using FENROBEX.PowerQuality.Enums;
using System.Xml;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.Measurements;
using System.IO;
using FENROBEX.Data.PowerQuality.Enums;
using System.Text;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Priredor.Results;
using System.Linq;
using TelroLor;
using System.Globalization;
using FENROBEX;
using FENROBEX.Data;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {

        /// <summary>
        /// Parses the MeasureParam entries of a category rule up to the closing Rule tag. Unlike
        /// the probability parsers it reads no confidence element first, passes 0 as the
        /// confidence, and carries the rule's result tag onto the returned summary. The limit-type
        /// and presentation arguments are accepted so that all rule parsers share a call shape.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParseCategoryStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, string ruleResultTag, float dataAvailable, TimeRange ruleTimeRange,
            ComplianceLimitTypeEnum complianceLimitType, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            // Collects one summary per parameter; the key is built from the MeasureParam Code
            // attribute, and the value is the parsed CategorySummary.
            var paramSummaries = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            // Read advances one node at a time, so this loop passes over whitespace, MeasureParam
            // end tags and anything else not matched below. If the input runs out before a Rule
            // end tag, the loop ends and the method returns null.
            while (reader.Read())
            {

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        // Only MeasureParam elements are parsed; other start elements inside the
                        // rule are passed over by the next Read.
                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            // The Code attribute must be read here, while the reader still sits on
                            // the MeasureParam start tag; after ReadStartElement the attributes
                            // are no longer reachable.
                            String measureCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            // The first child is the parameter result, kept as a string until the
                            // optional ResultTag has been checked for.
                            String resultString = reader.ReadElementString();
                            string resultTag = null;
                            // After ReadElementString the reader can sit on whitespace;
                            // MoveToContent moves it to the next element so that the Name test
                            // sees the real next tag.
                            reader.MoveToContent();
                            // ResultTag is optional. When it is absent, resultTag stays null and
                            // the minimum limit is the next element read.
                            if (reader.Name == ResultProperty.ResultTag.ToString())
                            {
                                resultTag = reader.ReadElementString();
                            }
                            int result;
                            // The result may arrive either as a number or as an enum name. For
                            // example, "2" parses straight to 2, while "Fail" fails int.TryParse
                            // and is mapped through the enum to its integer value.
                            if (!int.TryParse(resultString, out result))
                            {
                                ComplianceResultEnum resultEnum;
                                // If the text is neither a number nor a known name, Enum.TryParse
                                // leaves resultEnum at the enum's default (zero) value, and that
                                // becomes the result.
                                Enum.TryParse<ComplianceResultEnum>(resultString, out resultEnum);
                                result = (int)resultEnum;
                            }
                            // float.MaxValue marks an absent minimum limit, so a NOT_DEFINED
                            // element is kept as MaxValue rather than parsed. The maximum limit
                            // has no such escape: it must always be a number.
                            float minLimit = float.MaxValue;
                            String minLimitString = reader.ReadElementString();
                            if (minLimitString != NOT_DEFINED) { minLimit = float.Parse(minLimitString, CultureInfo.InvariantCulture); }
                            // Limits and measured values use the invariant culture, so "1.5"
                            // parses the same on any machine. The three violation counts use
                            // int.Parse with the current culture.
                            float maxLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            int minLimitVio = int.Parse(reader.ReadElementString());
                            int maxLimitVio = int.Parse(reader.ReadElementString());
                            int obsLimitVio = int.Parse(reader.ReadElementString());
                            float minValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);


                            // The constructor takes the maximum value before the minimum value,
                            // the reverse of the order in which they were read.
                            CategorySummary category = new CategorySummary((ComplianceResultEnum)result, minLimit, maxLimit, maxValue, minValue,
                                minLimitVio, maxLimitVio, obsLimitVio);

                            // The parameter key is created from the code as a REAL4 parameter,
                            // without splitting the code.
                            var paramCode = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measureCode, FENROBEXType.REAL4);
                            category.ResultTag = resultTag;
                            // Dictionary.Add throws ArgumentException if an equal key is already
                            // present, so a rule that lists the same parameter code twice stops
                            // the parse.
                            paramSummaries.Add(paramCode, category);

                        }
                        break;
                    // Only the Rule end tag ends the method; end tags of MeasureParam and its
                    // children are consumed by the loop and ignored.
                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // Data availability and the rule time range come from the caller, and
                            // the parameter summaries come from this loop.
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, 0, ruleTimeRange, paramSummaries) 
                            {
                                ResultTag = ruleResultTag
                            };
                        }
                        break;
                }
            }
            // Reached only when the reader hits end of input without seeing a closing Rule tag.
            return null;
        }

        /// <summary>
        /// Parses a probability rule. A confidence element comes first, then one ProbSummary per
        /// MeasureParam. Each summary also gets client-defined low and high limits, wrapped
        /// together with the observed extremes.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParseProbStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, float dataAvailable, TimeRange ruleTimeRange,
            ComplianceLimitTypeEnum complianceLimitType, float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            // The confidence is the first element inside the rule and is read before the loop, so
            // the reader must be positioned on or just before it when this method is called.
            float confidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var paramSummaries = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            while (reader.Read())
            {

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        // The child layout is: result, minimum limit, maximum limit, four counts,
                        // event length, value at confidence, an optional limit percent, an
                        // observation-period result, an optional range pair, and four values.
                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            String measureCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            ComplianceResultEnum result;
                            // An unknown result name leaves result at the enum's default value
                            // rather than throwing.
                            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out result);
                            // As in the category parser, NOT_DEFINED for the minimum limit keeps
                            // float.MaxValue as the absent marker.
                            float minLimit = float.MaxValue;
                            String minLimitString = reader.ReadElementString();
                            if (minLimitString != NOT_DEFINED) { minLimit = float.Parse(minLimitString, CultureInfo.InvariantCulture); }
                            float maxLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            int minViolation = int.Parse(reader.ReadElementString());
                            int maxViolation = int.Parse(reader.ReadElementString());
                            int violationIncludingConfidence = int.Parse(reader.ReadElementString());
                            int observationViolation = int.Parse(reader.ReadElementString());
                            int eventLength = int.Parse(reader.ReadElementString());
                            float valueAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                            // NaN marks that no percent value exists. The element is present only
                            // for the two percent limit types. For any other limit type the next
                            // element read is the observation-period result.
                            float limitPercentAtConfidence = float.NaN;
                            // This test must match how the XML was written. If the percent element
                            // is present but the limit type is not a percent type, every later
                            // field shifts by one position.
                            if (complianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit || complianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                            {
                                limitPercentAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            }

                            // An unrecognised value leaves the enum at its default, which then
                            // decides whether the range pair below is read.
                            ComplianceResultEnum observationPeriodAssessmentResult;
                            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out observationPeriodAssessmentResult);

                            // The range pair exists only when the observation-period result is
                            // Fail, and it is read lower first, then higher. With any other result
                            // both stay NaN and no elements are consumed.
                            float lowerRange = float.NaN;
                            float higherRange = float.NaN;
                            if (observationPeriodAssessmentResult == ComplianceResultEnum.Fail)
                            {
                                String lowerRangeString = reader.ReadElementString();
                                String higherRangeString = reader.ReadElementString();
                                lowerRange = float.Parse(lowerRangeString, CultureInfo.InvariantCulture);
                                higherRange = float.Parse(higherRangeString, CultureInfo.InvariantCulture);
                            }

                            // These four values always close the parameter: minimum, maximum,
                            // maximum observation value and minimum observation value, in that
                            // order.
                            float minValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float minObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                            // Each wrapper pairs the client-defined limit with the observed
                            // extreme on the same side: the high limit with the maximum
                            // observation value, and the low limit with the minimum.
                            var maxLimitWrapper = new RuleLimit(highLimitDefinedByClient, maxObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var minLimitWrapper = new RuleLimit(lowLimitDefinedByClient, minObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);

                            // The ranges are passed higher first and lower second, the reverse of
                            // the order they were read in, to match the constructor's parameter
                            // order.
                            var prob = new ProbSummary(result, minLimit, maxLimit, maxValue, minValue,
                                observationPeriodAssessmentResult, higherRange, lowerRange , minViolation, maxViolation, violationIncludingConfidence, observationViolation, 
                                valueAtConfidence, limitPercentAtConfidence, minLimitWrapper, maxLimitWrapper);
                            var paramCode = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measureCode, FENROBEXType.REAL4);
                            // A repeated parameter code throws here, because Dictionary.Add
                            // rejects equal keys.
                            paramSummaries.Add(paramCode, prob);

                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // The confidence read before the loop is carried into the rule
                            // summary, unlike the category and sequence parsers, which pass 0.
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, confidence, ruleTimeRange, paramSummaries);
                        }

                        break;

                }
            }
            return null;
        }

        /// <summary>
        /// Same layout as the probability rule plus two trailing extra values per parameter; the
        /// result is built as PriredorSummary.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParsePriredorProbStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, float dataAvailable, TimeRange ruleTimeRange,
            ComplianceLimitTypeEnum complianceLimitType, float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            // The child layout follows the probability parser exactly, with two more floats at the
            // end of each parameter. The confidence element is again read before the loop.
            float confidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var paramSummaries = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            String measureCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            ComplianceResultEnum result;
                            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out result);
                            float minLimit = float.MaxValue;
                            String minLimitString = reader.ReadElementString();
                            if (minLimitString != NOT_DEFINED) { minLimit = float.Parse(minLimitString, CultureInfo.InvariantCulture); }
                            float maxLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            int minViolation = int.Parse(reader.ReadElementString());
                            int maxViolation = int.Parse(reader.ReadElementString());
                            int violationIncludingConfidence = int.Parse(reader.ReadElementString());
                            int observationViolation = int.Parse(reader.ReadElementString());
                            int eventLength = int.Parse(reader.ReadElementString());
                            float valueAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                            // Present only for the two percent limit types, as in the probability
                            // parser; otherwise it stays NaN and no element is consumed.
                            float limitPercentAtConfidence = float.NaN;
                            if (complianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit || complianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                            {
                                limitPercentAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            }

                            ComplianceResultEnum observationPeriodAssessmentResult;
                            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out observationPeriodAssessmentResult);

                            // The lower and higher values are read only when the
                            // observation-period result is Fail; in every other case both are NaN.
                            float lowerRange = float.NaN;
                            float higherRange = float.NaN;
                            if (observationPeriodAssessmentResult == ComplianceResultEnum.Fail)
                            {
                                String lowerRangeString = reader.ReadElementString();
                                String higherRangeString = reader.ReadElementString();
                                lowerRange = float.Parse(lowerRangeString, CultureInfo.InvariantCulture);
                                higherRange = float.Parse(higherRangeString, CultureInfo.InvariantCulture);
                            }

                            float minValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float minObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            // The two extra values are the last children of each parameter and are
                            // read in document order, first then second.
                            float firstExtraValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float secondExtraValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);


                            var maxLimitWrapper = new RuleLimit(highLimitDefinedByClient, maxObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var minLimitWrapper = new RuleLimit(lowLimitDefinedByClient, minObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);

                            // The two extra values are passed second then first, and the constant
                            // -1 and -1f fill the positions after the limit percent. Both wrappers
                            // are built the same way as in the probability parser.
                            var priredorSummary = new PriredorSummary(result, minLimit, maxLimit, maxValue, minValue,
                                observationPeriodAssessmentResult, higherRange, lowerRange, minViolation, maxViolation, violationIncludingConfidence, limitPercentAtConfidence,
                                -1, -1f, minLimitWrapper, maxLimitWrapper, secondExtraValue, firstExtraValue);
                            var paramCode = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measureCode, FENROBEXType.REAL4);
                            paramSummaries.Add(paramCode, priredorSummary);

                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, confidence, ruleTimeRange, paramSummaries);
                        }
                        break;
                }
            }
            return null;
        }
        private static ComplianceStatisticRuleSummary ParseAvgStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, float dataAvailable,
            ComplianceLimitTypeEnum complianceLimitType, float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            return null;
        }
        private static ComplianceStatisticRuleSummary ParseMinMaxStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, float dataAvailable,
            ComplianceLimitTypeEnum complianceLimitType, float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            return null;
        }
        /// <summary>
        /// Parses a sequence rule. Each parameter carries session-based sequence averages and low
        /// and high values instead of an observation-period result. The rule summary gets 0 as its
        /// confidence.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParseSequenceStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult, float dataAvailable, TimeRange ruleTimeRange,
            ComplianceLimitTypeEnum complianceLimitType, float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            // Keys come from the MeasureParam Code attribute, and values are SequenceSummary
            // objects built from the positional children.
            var paramSummaries = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            while (reader.Read())
            {

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            String measureCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            ComplianceResultEnum result;
                            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out result);
                            float minLimit = float.MaxValue;
                            String minLimitString = reader.ReadElementString();
                            if (minLimitString != NOT_DEFINED) { minLimit = float.Parse(minLimitString, CultureInfo.InvariantCulture); }
                            float maxLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            int minLimitVio = int.Parse(reader.ReadElementString());
                            int maxLimitVio = int.Parse(reader.ReadElementString());
                            int sessionVio = int.Parse(reader.ReadElementString());
                            int observationViolation = int.Parse(reader.ReadElementString());
                            int eventLength = int.Parse(reader.ReadElementString());
                            float valueAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                            // As in the other parsers, the percent element exists only for the
                            // nominal and average percent limit types, so an extra or missing
                            // element shifts every value after it.
                            float limitPercentAtConfidence = float.NaN;
                            if (complianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit || complianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                            {
                                limitPercentAtConfidence = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture); ;
                            }

                            // The two session averages are parsed as integers with the invariant
                            // culture. A decimal string such as "2.5" makes int.Parse throw rather
                            // than round.
                            int averageOfMinSeqPerSession = int.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            int averageOfMaxSeqPerSession = int.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float valuelow = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float valuehigh = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float maxObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            float minObservationValue = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);


                            // The high client limit is paired with the maximum observation value
                            // and the low limit with the minimum, as in the probability parsers.
                            var maxLimitWrapper = new RuleLimit(highLimitDefinedByClient, maxObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var minLimitWrapper = new RuleLimit(lowLimitDefinedByClient, minObservationValue, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);

                            // No observation-period result is read for sequences, so
                            // CompliantForObservationPeriod with NaN ranges is passed. The high
                            // value goes in before the low value.
                            var seq = new SequenceSummary(result, minLimit, maxLimit, averageOfMinSeqPerSession, averageOfMaxSeqPerSession, valuehigh, valuelow, 
                                ComplianceResultEnum.CompliantForObservationPeriod, float.NaN, float.NaN, minLimitVio, maxLimitVio, sessionVio, limitPercentAtConfidence, observationViolation,valueAtConfidence, minLimitWrapper, maxLimitWrapper);
                            var paramCode = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measureCode, FENROBEXType.REAL4);
                            paramSummaries.Add(paramCode, seq);

                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // Confidence is fixed at 0 for sequence rules.
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, 0, ruleTimeRange, paramSummaries);
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// The function builds the Chapter Only content as an XML string.
        /// </summary>
        /// <param name="complianceResult">Compliance Result to parse into string.</param>
        /// <param name="isUTF8">Defines if XML Encoding will be with UTF8 or Unicode</param>
        /// <returns>Chapter Only content encoded in UTF8 or Unicode</returns>
        public static String GetXMLOnlyChapterSummaryString(ComplianceSummary complianceResult, bool isUTF8 = true)
        {
            // Builds the whole document in memory: the root ComplianceResults element wraps the
            // header and per-parameter fields written by BuildComplianceParamsSummaryXML. The
            // bytes are then decoded back to a string in the same encoding the writer used.
            String returnedString = null;
            using (Stream stream = new MemoryStream())
            {
                // Indent makes the output multi-line. The encoding chosen here also sets the
                // encoding named in the XML declaration.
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

                // The writer buffers its output, so the stream is read only after this using block
                // disposes the writer and flushes every byte into it.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(ResultProperty.ComplianceResults.ToString());

                    BuildComplianceParamsSummaryXML(complianceResult, writer);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // The decoder must match settings.Encoding. Decoding UTF-16 bytes as UTF-8, or the
                // reverse, would produce a garbled string.
                if (isUTF8)
                {
                    returnedString = Encoding.UTF8.GetString(((MemoryStream)stream).ToArray());
                }
                else
                {
                    returnedString = Encoding.Unicode.GetString(((MemoryStream)stream).ToArray());
                }
            }
            return returnedString;
        }

        /// <summary>
        /// Writes the header elements in a fixed order.
        /// ParseComplianceChapterResultStringForTimeRange reads the first ten back by position,
        /// from ComplianceName through SlidingWindow, so reordering them here breaks that reader.
        /// One Prm element per parameter summary follows the header.
        /// </summary>
        private static void BuildComplianceParamsSummaryXML(ComplianceSummary complianceResult, XmlWriter writer)
        {
            writer.WriteElementString(ResultProperty.ComplianceName.ToString(), complianceResult.ComplianceName.ToString());

            writer.WriteElementString(ResultProperty.Result.ToString(), complianceResult.Result.ToString());

            // float.MaxValue is the in-memory marker for unknown availability and is written as
            // NOT_DEFINED. The reading side turns NOT_DEFINED back into float.MaxValue.
            if (complianceResult.DataAvailablePercent == float.MaxValue)
            {
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
            }
            else
            {
                // The "R" round-trip format with the invariant culture writes a float whose text
                // parses back, under the invariant culture, to the same value.
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), complianceResult.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
            }

            // Times and the sliding window are written as raw tick counts, which the reader turns
            // back into date and span values with long.Parse.
            writer.WriteElementString(ResultProperty.StartComplianceTime.ToString(), complianceResult.StartComplianceTime.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.EndComplianceTime.ToString(), complianceResult.EndComplianceTime.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.Source.ToString(), complianceResult.Source.ToString());
            writer.WriteElementString(ResultProperty.Feeder.ToString(), complianceResult.Feeder.ToString());
            writer.WriteElementString(ResultProperty.Network.ToString(), complianceResult.Network.ToString());
            writer.WriteElementString(ResultProperty.NetworkNominal.ToString(), complianceResult.NetworkNominal.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteElementString(ResultProperty.SlidingWindow.ToString(), complianceResult.SlidingWindow.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.ComplianceTopology.ToString(), complianceResult.ComplianceTopology.ToString());
            writer.WriteElementString(ResultProperty.Version.ToString(), complianceResult.ComplianceVersion.ToString());

            // A null parameter list writes a header-only document. An empty list writes the same.
            if (complianceResult.ParamsSummaryList != null)
            {
                foreach (var paramSummary in complianceResult.ParamsSummaryList)
                {
                    // Each Prm element carries the parameter code as an attribute, then the
                    // display name, type, result and observation-period flag, then type-specific
                    // children.
                    writer.WriteStartElement(ResultProperty.Prm.ToString());
                    writer.WriteStartAttribute(ResultProperty.Code.ToString());
                    writer.WriteValue(paramSummary.ParamCode);
                    writer.WriteEndAttribute();
                    writer.WriteElementString(ResultProperty.PrmDisplayName.ToString(), paramSummary.ParamDisplayName);
                    writer.WriteElementString(ResultProperty.ParamType.ToString(), paramSummary.ComplianceParameterType.ToString());
                    writer.WriteElementString(ResultProperty.Result.ToString(), paramSummary.ComplianceResultType.ToString());
                    writer.WriteElementString(ResultProperty.IsObservationPeriodExist.ToString(), paramSummary.IsObservationPeriodExist.ToString());

                    // Each case casts with as, so it depends on ComplianceParameterType agreeing
                    // with the summary's runtime type; if they disagree the cast yields null and
                    // the next member access throws. Parameter types not listed here get only the
                    // common fields.
                    switch (paramSummary.ComplianceParameterType)
                    {
                        case ComplianceParameterEnum.Statistics:
                            ComplianceStatisticParamSummary stats = paramSummary as ComplianceStatisticParamSummary;
                            // Each sync interval writes a triple of IntervalSync, StartPrmTime and
                            // EndPrmTime, with Item1 of the tuple as the start and Item2 as the
                            // end.
                            foreach (KeyValuePair<SyncInterval, Tuple<long, long>> rule in stats.SyncIntervalToComplianceTimeRangeMap)
                            {
                                SyncInterval syncInterval = (SyncInterval)rule.Key;
                                Tuple<long, long> timerange = rule.Value;
                                writer.WriteElementString(ResultProperty.IntervalSync.ToString(), syncInterval.ToString());
                                writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), timerange.Item1.ToString());
                                writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), timerange.Item2.ToString());
                            }
                            // The statistics header gets the parameter's data availability, with
                            // MissingData as both the presentation and the chart limit kind.
                            BuildComplianceStatisticParamHeaderXML(writer, stats.DataAvailablePercent,
                                RuleLimitForPresentaionEnum.MissingData,
                                RuleLimitForPresentaionEnum.MissingData);
                            break;
                        case ComplianceParameterEnum.Events:
                            // Event parameters write only their start and end times and no
                            // statistics header.
                            ComplianceEventParamSummary evt = paramSummary as ComplianceEventParamSummary;
                            writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), evt.ParamStartTime.ToString());
                            writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), evt.ParamEndTime.ToString());
                            break;
                        case ComplianceParameterEnum.Merged:
                            ComplianceStatisticAndEventParamSummary stats_evt = paramSummary as ComplianceStatisticAndEventParamSummary;
                            writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), stats_evt.ParamStartTime.ToString());
                            writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), stats_evt.ParamEndTime.ToString());
                            BuildComplianceStatisticParamHeaderXML(writer, stats_evt.DataAvailablePercent,
                                RuleLimitForPresentaionEnum.MissingData,
                                RuleLimitForPresentaionEnum.MissingData);
                            break;
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Parses only the leading header fields of a chapter string into a ComplianceSummary. The
        /// parameter entries and the fields after the sliding window are left unread.
        /// </summary>
        public static ComplianceSummary ParseComplianceOnlyChapterStringForGeneralComplianceResult(string XMLString)
        {
            ComplianceSummary retVal = null;
            using (XmlTextReader stringReader = new XmlTextReader(new StringReader(XMLString)))
            {
                // With XmlResolver set to null, the reader does not fetch external DTDs or
                // entities referenced by the input.
                stringReader.XmlResolver = null;
                retVal = ParseComplianceChapterResultStringForTimeRange(stringReader);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the header strictly by position, so the order must match
        /// BuildComplianceParamsSummaryXML. A missing element or a wrong tag makes
        /// ReadElementString throw XmlException, and an unparsable integer makes long.Parse or
        /// uint.Parse throw.
        /// </summary>
        private static ComplianceSummary ParseComplianceChapterResultStringForTimeRange(XmlReader reader)
        {
            reader.ReadStartElement();                                                    // "ComplianceResults"
            string results = reader.ReadElementString();         // "ComplianceName"


            ComplianceResultEnum result;
            Enum.TryParse<ComplianceResultEnum>(reader.ReadElementString(), out result);  // "Result"
            // NOT_DEFINED is turned back into float.MaxValue, the same marker the writer maps to
            // NOT_DEFINED.
            float dataAvailabilityPercent = float.MaxValue;
            String dataAvailabilityPercentString = reader.ReadElementString();
            if (dataAvailabilityPercentString != NOT_DEFINED) { dataAvailabilityPercent = float.Parse(dataAvailabilityPercentString, CultureInfo.InvariantCulture); }


            // The start and end values are tick counts written from TicksTelroLor and are rebuilt
            // as PQZDateTime values from the same longs.
            long startTime = (long.Parse(reader.ReadElementString()));                      // "StartTime"
            var startComplianceTime = new PQZDateTime(startTime);
            long endTime = (long.Parse(reader.ReadElementString()));                      // "EndTime"
            var endComplianceTime = new PQZDateTime(endTime);
            uint source = (uint.Parse(reader.ReadElementString()));                       // "Source"
            uint feeder = (uint.Parse(reader.ReadElementString()));                       // "Feeder"
            uint network = (uint.Parse(reader.ReadElementString()));                      // "Network"
            float networkNominal;
            // TryParse leaves networkNominal at 0 when the text is not a valid float, so a bad
            // value does not stop the parse.
            float.TryParse(reader.ReadElementString(), NumberStyles.Float, CultureInfo.InvariantCulture, out networkNominal);

            // The sliding window tick count is the last header value read; Topology and Version
            // follow it in the XML but are not consumed.
            var slidingWindowLength = long.Parse(reader.ReadElementString());                                 // "SlidingWindowLength"

            // Topology is set to SINGLE_LN and several members are passed as null or zero, so only
            // the header values read above carry data from the XML.
            return new ComplianceSummary(results, result, dataAvailabilityPercent, null, PQZTimeSpan.Zero, null, startComplianceTime, endComplianceTime,
                                            networkNominal, network, feeder, source, TopologyEnum.SINGLE_LN, PQZTimeSpan.FromPQZTicks(slidingWindowLength), false, null, null, null, 600, true);
        }

        /// <summary>
        /// The function gets the Chapter Only content and parses it.
        /// </summary>
        /// <param name="XMLString">Chapter Only XML string (Usually XML File Content)</param>
        /// <returns>ComplianceSummary with the content from the XML </returns>
        public static ComplianceSummary ParseComplianceOnlyChapterString(String XMLString)
        {
            // Parses a full chapter string. A string reader wraps the text, and the parse itself
            // is done by ParseComplianceChapterResultString.
            ComplianceSummary retVal = null;
            using (XmlTextReader stringReader = new XmlTextReader(new StringReader(XMLString)))
            {
                // Clearing the resolver keeps the reader from fetching external DTDs or entities
                // referenced by the input.
                stringReader.XmlResolver = null;
                retVal = ParseComplianceChapterResultString(stringReader);
            }

            return retVal;
        }

        /// <summary>
        /// The function get the Chapter Only content and parse it as Stream.
        /// The function already using XmlReader to the reading.
        /// </summary>
        /// <param name="XMLStream">The XML Steam content</param>
        /// <returns>ComplianceSummary with the content from the XML data</returns>
        public static ComplianceSummary ParseComplianceOnlyChapterStream(Stream XMLStream)
        {
            // Parses a chapter from a stream with the same full parser as the string overload.
            // XmlReader.Create's default settings leave the caller's stream open when the reader
            // is disposed.
            ComplianceSummary retVal = null;
            using (XmlReader stringReader = XmlReader.Create(XMLStream))
            {
                retVal = ParseComplianceChapterResultString(stringReader);
            }

            return retVal;
        }
    }
}
