/*
 * Turns compliance rules and chart layout into XML through XmlWriter helpers, and reads a whole
 * compliance definition from XML back into a ComplianceData object. The writers nest elements
 * across calls: NominalRangeAndPhaseToXML, NominalRangeToXML and ValRangesToXML open an element
 * and leave it open, so their callers add children and then write the matching end elements in
 * order. Open range sides and limits are marked by float.MinValue and float.MaxValue, and are
 * written as NaN or NO_LIMIT. Parsing walks a reader forward in a fixed element order, takes
 * optional elements only when the current name matches, and then collects every Prm element into
 * the parameter list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml;

using TelroLor;

using System.IO;

using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

using System.Globalization;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Priredor;
using FENROBEX.PowerQuality.Priredor.Rules;
using FENROBEX.PQZxml;
using System.Web;
using System.Data;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Writes probability rules grouped first by nominal range and phase, then by value range.
        /// For each outer key it opens a NominalRangesAndPhaseNum element, and for each value range
        /// a ValuesRanges element, and it closes both itself. Within one value range, each
        /// statistic adds a ProbTime element followed by HighLimit and LowLimit. Several statistics
        /// therefore become repeated sibling triples that can only be told apart by their order.
        /// </summary>
        private static void ProbRuleToXML(Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> nominalRangeAndPhaseTypeToRule, XmlWriter writer)
        {
            foreach (var nominalRangeAndPhaseTypeToRuleItem in nominalRangeAndPhaseTypeToRule)
            {
                ComplianceNominalRangeAndPhases complianceNominalRangeAndPhases = nominalRangeAndPhaseTypeToRuleItem.Key;
                Dictionary<ValRange, List<RuleStatistic>> valRangeToRuleStatisticMap = nominalRangeAndPhaseTypeToRuleItem.Value;

                NominalRangeAndPhaseToXML(writer, complianceNominalRangeAndPhases);

                foreach (var valRangeToRuleStatisticListItem in valRangeToRuleStatisticMap)
                {
                    ValRangesToXML(writer, valRangeToRuleStatisticListItem.Key);
                    for (int i = 0; i < valRangeToRuleStatisticListItem.Value.Count; i++)
                    {
                        // Precondition: every statistic in these lists is a RuleProb, since the
                        // cast result is used directly on the next line.
                        RuleProb ruleProb = valRangeToRuleStatisticListItem.Value[i] as RuleProb;
                        writer.WriteElementString(Property.ProbTime.ToString(), ruleProb.ProbPercentile.ToString());
                        HighAndLowLimitsToXML(ruleProb.LowLimit, ruleProb.HighLimit, writer);
                    }
                    // Closes the ValuesRanges element that ValRangesToXML left open.
                    writer.WriteEndElement();
                }
                // Closes the NominalRangesAndPhaseNum element that NominalRangeAndPhaseToXML left
                // open.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Same layout as ProbRuleToXML, but every statistic must be a PriredorRule and is written
        /// with its time percent and alfa factor.
        /// </summary>
        private static void PriredorProbRuleToXML(Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> nominalRangeAndPhaseTypeToRule, XmlWriter writer)
        {
            foreach (var nominalRangeAndPhaseTypeToRuleItem in nominalRangeAndPhaseTypeToRule)
            {
                ComplianceNominalRangeAndPhases complianceNominalRangeAndPhases = nominalRangeAndPhaseTypeToRuleItem.Key;
                Dictionary<ValRange, List<RuleStatistic>> valRangeToRuleStatisticMap = nominalRangeAndPhaseTypeToRuleItem.Value;

                NominalRangeAndPhaseToXML(writer, complianceNominalRangeAndPhases);

                foreach (var valRangeToRuleStatisticListItem in valRangeToRuleStatisticMap)
                {
                    ValRangesToXML(writer, valRangeToRuleStatisticListItem.Key);
                    for (int i = 0; i < valRangeToRuleStatisticListItem.Value.Count; i++)
                    {
                        PriredorRule priredorRule = valRangeToRuleStatisticListItem.Value[i] as PriredorRule;
                        writer.WriteElementString(Property.TimePercentLimit.ToString(), priredorRule.TimePercent.ToString());
                        writer.WriteElementString(Property.AlfaFactor.ToString(), priredorRule.AlfaFactor.ToString());
                        HighAndLowLimitsToXML(priredorRule.LowLimit, priredorRule.HighLimit, writer);
                    }
                    // Same closing pairing as in ProbRuleToXML: ValuesRanges here,
                    // NominalRangesAndPhaseNum below.
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// float.MaxValue as the high limit and float.MinValue as the low limit mark an open side,
        /// and either one is written as NO_LIMIT instead of a number. A rule with only an upper
        /// bound of 5 writes HighLimit 5 and LowLimit NO_LIMIT. HighLimit is written before
        /// LowLimit, the reverse of the parameter order.
        /// </summary>
        private static void HighAndLowLimitsToXML(float lowLimit, float highLimit, XmlWriter writer)
        {
            string highLimitStr = highLimit == float.MaxValue ? NO_LIMIT : highLimit.ToString();
            writer.WriteElementString(Property.HighLimit.ToString(), highLimitStr);
            string lowLimitStr = lowLimit == float.MinValue ? NO_LIMIT : lowLimit.ToString();
            writer.WriteElementString(Property.LowLimit.ToString(), lowLimitStr);
        }

        /// <summary>
        /// Same sentinel handling and element order as HighAndLowLimitsToXML, but under the
        /// by-target element names.
        /// </summary>
        private static void HighAndLowLimitsByTargetToXML(float lowLimit, float highLimit, XmlWriter writer)
        {
            string highLimitStr = highLimit == float.MaxValue ? NO_LIMIT : highLimit.ToString();
            writer.WriteElementString(Property.HighLimitByTarget.ToString(), highLimitStr);
            string lowLimitStr = lowLimit == float.MinValue ? NO_LIMIT : lowLimit.ToString();
            writer.WriteElementString(Property.LowLimitByTarget.ToString(), lowLimitStr);
        }

        /// <summary>
        /// Writes all polynomials as one comma-joined PolynomCollection element. It then writes one
        /// PolynomSurfaceConditions element per inner list, each holding that list's enum names
        /// joined by commas. Polynomials p1 and p2 with surface lists [A, B] and [C] yield
        /// PolynomCollection p1,p2 followed by two condition elements, A,B and C.
        /// </summary>
        private static void PolynomAndSurfaceConditionToXML(List<string> polynomStrList, List<List<SurfaceRelativeToPolynomLimitEnum>> passSurfaceBetweenPolynoms, XmlWriter writer)
        {
            string polynomStr = String.Join(",", polynomStrList);
            writer.WriteElementString(Property.PolynomCollection.ToString(), polynomStr);
            foreach (List<SurfaceRelativeToPolynomLimitEnum> passSurfaces in passSurfaceBetweenPolynoms)
            {
                List<string> passSurfaceStrList = new List<string>();
                foreach (SurfaceRelativeToPolynomLimitEnum surface in passSurfaces)
                {
                    passSurfaceStrList.Add(surface.ToString());
                }
                string passSurfaceStr = String.Join(",", passSurfaceStrList);
                writer.WriteElementString(Property.PolynomSurfaceConditions.ToString(), passSurfaceStr);
            }
        }

        /// <summary>
        /// Writes the Charts section of a compliance parameter. A Charts element is always written,
        /// and it is empty when the list is null or has no items; BuildComplianceEventsChartsInfo
        /// instead writes nothing in that case. Each ChartInfo becomes a Chart element and each
        /// TxtFieldInfo a TxtField element, while items of any other UIElementInfo type are
        /// skipped.
        /// </summary>
        private static void BuildComplianceParamChartsInfo(XmlWriter writer, List<UIElementInfo> chartInfoList)
        {
            if (chartInfoList != null && 0 < chartInfoList.Count)
            {
                writer.WriteStartElement(Property.Charts.ToString());
                foreach (UIElementInfo uiInfo in chartInfoList)
                {
                    if (uiInfo is ChartInfo)
                    {
                        ChartInfo chartInfo = uiInfo as ChartInfo;
                        writer.WriteStartElement(Property.Chart.ToString());
                        writer.WriteElementString(Property.ChartType.ToString(), chartInfo.ChartType.ToString());
                        writer.WriteElementString(Property.ChartTitle.ToString(), chartInfo.ChartTitleCode.ToString());

                        // IsOnlyForReport, ShortChartTitle and HarmonicChartMinMaxType are written
                        // only when they differ from false, null and NotDefined respectively, so a
                        // missing element means that default.
                        if (chartInfo.IsOnlyForReport)
                        {
                            writer.WriteElementString(Property.IsOnlyForReport.ToString(), chartInfo.IsOnlyForReport.ToString());
                        }

                        if (chartInfo.ShortChartTitleCode != null)
                        {
                            writer.WriteElementString(Property.ShortChartTitle.ToString(), chartInfo.ShortChartTitleCode.ToString());
                        }

                        if (chartInfo.HarmonicChartMinMaxType != HarmonicChartMinMaxEnum.NotDefined)
                        {
                            writer.WriteElementString(Property.HarmonicChartMinMaxType.ToString(), chartInfo.HarmonicChartMinMaxType.ToString());
                        }

                        // Non-static charts record which rules and parameters feed them, while
                        // static charts carry a literal table instead.
                        if (chartInfo.ChartType != ChartTypeEnum.Static)
                        {
                            // The include-limits flag is written only in its false form, together
                            // with the rule code list when that list has items. When limits are
                            // included, no element is written for it at all.
                            if (!chartInfo.IsChartIncludeLimits)
                            {
                                writer.WriteElementString(Property.IsChartIncludeAllRulesLimits.ToString(), "false");
                                if (chartInfo.RuleIDList != null && 0 < chartInfo.RuleIDList.Count)
                                {
                                    string ruleIdListStr = String.Join(",", chartInfo.RuleIDList);
                                    writer.WriteElementString(Property.RuleCodeList.ToString(), ruleIdListStr);
                                }
                            }

                            // Unlike the include-limits flag, IsTakeAllPrmsFromRules is written
                            // for every non-static chart, as true or false. When it is false, the
                            // parameter A topologies follow, and a scatter chart also gets its B
                            // topologies and any polynomial limits.
                            if (!chartInfo.IsTakeAllPrmsFromRules)
                            {
                                writer.WriteElementString(Property.IsTakeAllPrmsFromRules.ToString(), "false");
                                WriteChartTopologiesParams(writer, Property.ParamsATopologies, chartInfo.TopologyToParamListAMap);
                                if (chartInfo.ChartType == ChartTypeEnum.ScatterParameters)
                                {
                                    WriteChartTopologiesParams(writer, Property.ParamBTopologies, chartInfo.TopologyToParamBMap);
                                    //Scatter may contain Polynoms
                                    if (chartInfo.PolynomLimits != null && 0 < chartInfo.PolynomLimits.Count)
                                    {
                                        string polynomListStr = String.Join(",", chartInfo.PolynomLimits);
                                        writer.WriteElementString(Property.PolynomCollection.ToString(), polynomListStr);
                                    }
                                }

                            }
                            else
                            {
                                writer.WriteElementString(Property.IsTakeAllPrmsFromRules.ToString(), "true");
                            }
                        }
                        else
                        {
                            WriteStaticTable(writer, chartInfo.StaticDataTable, chartInfo.StaticDataTableHeader);
                        }
                        // Closes the Chart element; for a static chart, the rows and header from
                        // WriteStaticTable sit inside it.
                        writer.WriteEndElement();
                    }
                    else if (uiInfo is TxtFieldInfo)
                    {
                        TxtFieldInfo txtFieldInfo = uiInfo as TxtFieldInfo;
                        writer.WriteStartElement(Property.TxtField.ToString());
                        writer.WriteElementString(Property.TxtCode.ToString(), txtFieldInfo.TxtFieldCode.ToString());
                        // For text fields, IsOnlyForReport is written even when false, whereas
                        // charts omit it in that case.
                        writer.WriteElementString(Property.IsOnlyForReport.ToString(), uiInfo.IsOnlyForReport.ToString());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteStartElement(Property.Charts.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes each DataTable row as one Row element whose text is the cell values joined by
        /// commas, then a single TableHeader element after all rows. A row with cells 1, a and 2
        /// becomes 1,a,2.
        /// </summary>
        private static void WriteStaticTable(XmlWriter writer, System.Data.DataTable dataTable, string tableHeader)
        {
            int colCount = dataTable.Columns.Count;
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                StringBuilder sb = new StringBuilder();
                for (int j = 0; j < colCount; j++)
                {
                    string code = dataTable.Rows[i][j].ToString();
                    sb.Append(code).Append(",");
                }

                // Strips the comma added after the last cell. With zero columns the builder is
                // empty and Remove gets a start index of -1, which throws
                // ArgumentOutOfRangeException, so the table needs at least one column.
                string lineStr = sb.Remove(sb.Length - 1, 1).ToString();
                writer.WriteElementString(ResultProperty.Row.ToString(), lineStr);
            }
            writer.WriteElementString(ResultProperty.TableHeader.ToString(), tableHeader);
        }

        /// <summary>
        /// Event-chart counterpart of BuildComplianceParamChartsInfo. It writes nothing when the
        /// list is null or empty, and each Chart carries only its type, its title and, when
        /// present, the comma-joined event class names. Text fields are written as in the parameter
        /// version, and other UIElementInfo types are skipped.
        /// </summary>
        private static void BuildComplianceEventsChartsInfo(XmlWriter writer, List<UIElementInfo> chartInfoList)
        {
            if (chartInfoList != null && 0 < chartInfoList.Count)
            {
                writer.WriteStartElement(Property.Charts.ToString());
                foreach (UIElementInfo uiInfo in chartInfoList)
                {
                    if (uiInfo is ChartInfo)
                    {
                        ChartInfo chartInfo = uiInfo as ChartInfo;
                        writer.WriteStartElement(Property.Chart.ToString());
                        writer.WriteElementString(Property.ChartType.ToString(), chartInfo.ChartType.ToString());
                        writer.WriteElementString(Property.ChartTitle.ToString(), chartInfo.ChartTitleCode.ToString());

                        if (chartInfo.EventClassList != null && 0 < chartInfo.EventClassList.Count)
                        {
                            List<string> temp = new List<string>();
                            foreach (EventClass evntClass in chartInfo.EventClassList)
                            {
                                temp.Add(evntClass.ToString());
                            }
                            string evntClassListStr = String.Join(",", temp);
                            writer.WriteElementString(Property.ChartEvents.ToString(), evntClassListStr);
                        }

                        writer.WriteEndElement();
                    }
                    else if (uiInfo is TxtFieldInfo)
                    {
                        TxtFieldInfo txtFieldInfo = uiInfo as TxtFieldInfo;
                        writer.WriteStartElement(Property.TxtField.ToString());
                        writer.WriteElementString(Property.TxtCode.ToString(), txtFieldInfo.TxtFieldCode.ToString());
                        writer.WriteElementString(Property.IsOnlyForReport.ToString(), txtFieldInfo.IsOnlyForReport.ToString());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Wraps one element, named by propertyTopologies, around a flat sequence of Topology and
        /// ParameterCollection sibling pairs, one pair per map entry in the map's enumeration
        /// order. Each ParameterCollection holds the parameters' built codes joined by commas. The
        /// map must not be null; an empty map gives an empty wrapper element.
        /// </summary>
        private static void WriteChartTopologiesParams(XmlWriter writer, Property propertyTopologies, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamListMap)
        {
            writer.WriteStartElement(propertyTopologies.ToString());
            foreach (var topologyToMeasurementParamItem in topologyToParamListMap)
            {
                TopologyEnum topology = topologyToMeasurementParamItem.Key;
                List<MeasurementParameterBase> measurementParamList = topologyToMeasurementParamItem.Value;
                writer.WriteElementString(Property.Topology.ToString(), topology.ToString());
                StringBuilder prmCodesStr = new StringBuilder();
                for (int i = 0; i < measurementParamList.Count; i++)
                {
                    prmCodesStr.Append(measurementParamList[i].BuidCodeFromParameter() + ",");
                }
                // Removes the trailing comma. An empty parameter list leaves the builder empty and
                // this call then throws, so every list in the map needs at least one parameter.
                prmCodesStr.Remove(prmCodesStr.Length - 1, 1);
                writer.WriteElementString(Property.ParameterCollection.ToString(), prmCodesStr.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Duration bounds use the same sentinels as HighAndLowLimitsToXML: a float.MaxValue
        /// maximum and a float.MinValue minimum are written as NO_LIMIT. The maximum is written
        /// before the minimum.
        /// </summary>
        private static void MaxAndMinDurationLimitsToXML(float lowLimit, float highLimit, XmlWriter writer)
        {
            string highLimitStr = highLimit == float.MaxValue ? NO_LIMIT : highLimit.ToString();
            writer.WriteElementString(Property.MaxDurationInMilliSec.ToString(), highLimitStr);
            string lowLimitStr = lowLimit == float.MinValue ? NO_LIMIT : lowLimit.ToString();
            writer.WriteElementString(Property.MinDurationInMilliSec.ToString(), lowLimitStr);
        }

        /// <summary>
        /// Opens a NominalRanges element and leaves it open for the caller to close. A range
        /// unbounded on both sides becomes the NoNominalLimitation name with no IncludeLimit
        /// element. Otherwise, Range is written as lower,upper in invariant culture with NaN for an
        /// open side, followed by the range type.
        /// </summary>
        private static void NominalRangeToXML(XmlWriter writer, ValRange complianceNominalRange)
        {
            writer.WriteStartElement(Property.NominalRanges.ToString());
            if (complianceNominalRange.MinVal == float.MinValue && complianceNominalRange.MaxVal == float.MaxValue)
            {
                writer.WriteElementString(Property.Range.ToString(), ComplianceNomianlRangeEnum.NoNominalLimitation.ToString());
            }
            else
            {
                // The local named minVStr holds the upper bound and maxVStr the lower one, and
                // they are joined as maxVStr,minVStr, so the text reads lower,upper. MinVal 0.9
                // and MaxVal 1.1 give 0.9,1.1, and MinVal 5 with MaxVal float.MaxValue gives
                // 5,NaN.
                string minVStr = complianceNominalRange.MaxVal == float.MaxValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRange.MaxVal.ToString(CultureInfo.InvariantCulture);
                string maxVStr = complianceNominalRange.MinVal == float.MinValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRange.MinVal.ToString(CultureInfo.InvariantCulture);
                writer.WriteElementString(Property.Range.ToString(), maxVStr + "," + minVStr);
                writer.WriteElementString(Property.IncludeLimit.ToString(), complianceNominalRange.RangeType.ToString());
            }
        }
        /// <summary>
        /// Uses the same range encoding as NominalRangeToXML, but appends PrmDescTag and
        /// PrmDescData after the range and closes the NominalRanges element itself.
        /// </summary>
        private static void NominalRangePrmDescToXML(XmlWriter writer, ValRange complianceNominalRange, string prmDescTag, string prmDescData)
        {
            writer.WriteStartElement(Property.NominalRanges.ToString());
            if (complianceNominalRange.MinVal == float.MinValue && complianceNominalRange.MaxVal == float.MaxValue)
            {
                writer.WriteElementString(Property.Range.ToString(), ComplianceNomianlRangeEnum.NoNominalLimitation.ToString());
            }
            else
            {
                string minVStr = complianceNominalRange.MaxVal == float.MaxValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRange.MaxVal.ToString(CultureInfo.InvariantCulture);
                string maxVStr = complianceNominalRange.MinVal == float.MinValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRange.MinVal.ToString(CultureInfo.InvariantCulture);
                writer.WriteElementString(Property.Range.ToString(), maxVStr + "," + minVStr);
                writer.WriteElementString(Property.IncludeLimit.ToString(), complianceNominalRange.RangeType.ToString());
            }
            writer.WriteElementString(Property.PrmDescTag.ToString(), prmDescTag);
            writer.WriteElementString(Property.PrmDescData.ToString(), prmDescData);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Leaves NominalRangesAndPhaseNum open. ProbRuleToXML and PriredorProbRuleToXML close it
        /// after all value ranges are written.
        /// </summary>
        private static void NominalRangeAndPhaseToXML(XmlWriter writer, ComplianceNominalRangeAndPhases complianceNominalRangeAndPhases)
        {
            PhasesEnum complianceNominalPhasesType = complianceNominalRangeAndPhases.PhasesType;
            ValRange complianceNominalRange = complianceNominalRangeAndPhases.ComplianceNominalRange;
            // PhaseType comes after Range in both branches, and after IncludeLimit as well when
            // the range is bounded.
            writer.WriteStartElement(Property.NominalRangesAndPhaseNum.ToString());
            if (complianceNominalRange.MinVal == float.MinValue && complianceNominalRange.MaxVal == float.MaxValue)
            {
                writer.WriteElementString(Property.Range.ToString(), ComplianceNomianlRangeEnum.NoNominalLimitation.ToString());
                writer.WriteElementString(Property.PhaseType.ToString(), complianceNominalPhasesType.ToString());
            }
            else
            {
                // Reads the bounds through complianceNominalRangeAndPhases.ComplianceNominalRange,
                // the same range the local was taken from. The text comes out as lower,upper, as
                // in NominalRangeToXML.
                string minVStr = complianceNominalRange.MaxVal == float.MaxValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRangeAndPhases.ComplianceNominalRange.MaxVal.ToString(CultureInfo.InvariantCulture);
                string maxVStr = complianceNominalRange.MinVal == float.MinValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : complianceNominalRangeAndPhases.ComplianceNominalRange.MinVal.ToString(CultureInfo.InvariantCulture);
                writer.WriteElementString(Property.Range.ToString(), maxVStr + "," + minVStr);
                writer.WriteElementString(Property.IncludeLimit.ToString(), complianceNominalRange.RangeType.ToString());
                writer.WriteElementString(Property.PhaseType.ToString(), complianceNominalPhasesType.ToString());
            }
        }
        /// <summary>
        /// Opens a ValuesRanges element and leaves it open; ProbRuleToXML and PriredorProbRuleToXML
        /// close it after the statistics. Unlike the nominal helpers, a range unbounded on both
        /// sides is written as NaN,NaN with no IncludeLimit element rather than as an enum name.
        /// Bounded ranges use the same lower,upper layout, so MinVal float.MinValue and MaxVal 10
        /// give NaN,10.
        /// </summary>
        private static void ValRangesToXML(XmlWriter writer, ValRange valRange)
        {
            writer.WriteStartElement(Property.ValuesRanges.ToString());
            if (valRange.MinVal == float.MinValue && valRange.MaxVal == float.MaxValue)
            {
                writer.WriteElementString(Property.Range.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture) + "," + float.NaN.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                string minVStr = valRange.MaxVal == float.MaxValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : valRange.MaxVal.ToString(CultureInfo.InvariantCulture);
                string maxVStr = valRange.MinVal == float.MinValue ? float.NaN.ToString(CultureInfo.InvariantCulture) : valRange.MinVal.ToString(CultureInfo.InvariantCulture);
                writer.WriteElementString(Property.Range.ToString(), maxVStr + "," + minVStr);
                writer.WriteElementString(Property.IncludeLimit.ToString(), valRange.RangeType.ToString());
            }
        }
        /// <summary>
        /// Parses a compliance definition held in a string. Setting XmlResolver to null stops
        /// XmlTextReader from resolving external entities or DTD references. The reader is disposed
        /// once parsing returns or throws.
        /// </summary>
        public static ComplianceData ParseComplianceString(string XMLString)
        {
            ComplianceData complianceData = null;
            using (XmlReader reader = new XmlTextReader(new StringReader(XMLString)) { XmlResolver = null })
            {
                complianceData = ParseComplianceString(reader);
            }
            return complianceData;
        }

        /// <summary>
        /// Parses a compliance definition from a stream. XmlReader.Create with no settings leaves
        /// CloseInput false, so disposing the reader does not close the stream, which stays with
        /// the caller.
        /// </summary>
        public static ComplianceData ParseComplianceStream(Stream XMLStream)
        {
            ComplianceData complianceData = null;
            using (XmlReader reader = XmlReader.Create(XMLStream))
            {
                complianceData = ParseComplianceString(reader);
            }
            return complianceData;
        }

        /// <summary>
        /// Reads the definition strictly in document order. Each ReadElementString consumes the
        /// current element's text and moves on, so required elements must appear exactly in the
        /// sequence read here; a missing or reordered one throws or is taken as the wrong field.
        /// Optional elements are found by calling MoveToContent to skip whitespace and then
        /// comparing the current name, and each keeps the default shown when absent. The header
        /// fields are followed by the rule ID list, the optional configuration blocks, the report
        /// configuration and the Prm elements.
        /// </summary>
        public static ComplianceData ParseComplianceString(XmlReader reader)
        {
            reader.ReadStartElement(); //Read the start Root element
            string compName = reader.ReadElementString();
            string compDesc = reader.ReadElementString();
            // Interval elements hold tick counts, which FromPQZTicks turns into PQZTimeSpan
            // values. The threshold and the sliding-window count below are parsed with the
            // invariant culture, so a decimal point is expected.
            PQZTimeSpan reportWindowInterval = PQZTimeSpan.FromPQZTicks(long.Parse(reader.ReadElementString()));
            PQZTimeSpan aggDataInterval = PQZTimeSpan.FromPQZTicks(long.Parse(reader.ReadElementString()));
            PQZTimeSpan clientReqSlidingWindow = PQZTimeSpan.MinValue;
            reader.MoveToContent();
            //Read Client Requested Sliding Window
            if (reader.Name.Equals(Property.ClientReqSlidingWindow.ToString()))
            {
                // Unlike the other intervals, this value goes through the PQZTimeSpan constructor
                // rather than FromPQZTicks. When the element is absent, it stays
                // PQZTimeSpan.MinValue.
                long ticks = long.Parse(reader.ReadElementString());
                clientReqSlidingWindow = new PQZTimeSpan(ticks);
            }
            PQZTimeSpan groupingInterval = PQZTimeSpan.FromPQZTicks(long.Parse(reader.ReadElementString()));

            reader.MoveToContent();
            // SyncToFirstDayOfTheWeek defaults to true when absent, as does
            // IsUseOptimizationForExistingSmallSyncPrm below; the other optional flags here
            // default to false.
            bool syncToFirstDayOfTheWeek = true;
            if (reader.Name.Equals(Property.SyncToFirstDayOfTheWeek.ToString()))
            {
                syncToFirstDayOfTheWeek = bool.Parse(reader.ReadElementString());
            }
            float minDataAvailabilityThreshold = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

            reader.MoveToContent();
            bool isStoreCompBelowMinDataAval = false;
            if (reader.Name.Equals(Property.IsStoreComplianceIfBelowMinDataAvailability.ToString()))
            {
                isStoreCompBelowMinDataAval = bool.Parse(reader.ReadElementString());
            }

            short numOfSlidingWindows = short.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

            reader.MoveToContent();
            // isAveragingExcluded is required. The MoveToContent before it only skips whitespace
            // or comments and does not check the element name.
            bool isAveragingExcluded = bool.Parse(reader.ReadElementString());

            // System.Version parsing needs at least major.minor, so a bare number such as 2
            // throws.
            Version standardVersion = new Version(reader.ReadElementString());
            string authorName = reader.ReadElementString();
            Version authorVersion = new Version(reader.ReadElementString());

            // Move to reportImage Element
            reader.MoveToContent();
            string reportImagePath = null;

            if (reader.Name.Equals(Property.ReportImagePath.ToString()))
            {
                reportImagePath = reader.ReadElementString();
            }
            reader.MoveToContent();
            bool isIsEventCountLimitIsConstant = false;
            if (reader.Name.Equals(Property.IsEventCountLimitIsConstant.ToString()))
            {
                isIsEventCountLimitIsConstant = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            bool isIsShowDataAvailability = false;
            if (reader.Name.Equals(Property.IsShowDataAvailability.ToString()))
            {
                isIsShowDataAvailability = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            bool isUseOptimizationForExistingSmallSyncPrm = true;
            if (reader.Name.Equals(Property.IsUseOptimizationForExistingSmallSyncPrm.ToString()))
            {
                isUseOptimizationForExistingSmallSyncPrm = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            bool isNeedToIgnoreExistanceOfLessThan60SecPrm = false;
            if (reader.Name.Equals(Property.IsNeedToIgnoreExistanceOfLessThan60SecPrm.ToString()))
            {
                isNeedToIgnoreExistanceOfLessThan60SecPrm = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            int maxNumOfEventsToShowDetails = 0;
            if (reader.Name.Equals(Property.MaxNumOfEventsToShowDetails.ToString()))
            {
                maxNumOfEventsToShowDetails = int.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            PQZTimeSpan eventsAggDuration = PQZTimeSpan.Zero;
            if (reader.Name.Equals(Property.EventsAggDuration.ToString()))
            {
                eventsAggDuration = PQZTimeSpan.FromPQZTicks(long.Parse(reader.ReadElementString()));
            }

            reader.MoveToContent();
            bool isOmitReportImage = false;
            if (reader.Name.Equals(Property.IsOmitReportImage.ToString()))
            {
                isOmitReportImage = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            bool isOmitReportFooter = false;
            if (reader.Name.Equals(Property.IsOmitReportFooter.ToString()))
            {
                isOmitReportFooter = bool.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            // An absent tick count falls back to ComplianceDefaults.NUM_OF_MINOR_TICKS_IN_TREND,
            // and the same value feeds both AdditionalReportInfo and AdditionalClientInfo.
            short numOfMinorTicksInTrend = ComplianceDefaults.NUM_OF_MINOR_TICKS_IN_TREND;
            if (reader.Name.Equals(Property.NumOfMinorTicksInTrend.ToString()))
            {
                numOfMinorTicksInTrend = short.Parse(reader.ReadElementString());
            }

            reader.MoveToContent();
            string footerTag = null;
            ConfigurationParameterAndValueContainer footerConfigurationParameterAndValueContainer = null;
            // The footer configuration block is looked for only directly after a FooterTag
            // element; without the tag, the container stays null.
            if (reader.Name.Equals(Property.FooterTag.ToString()))
            {
                footerTag = reader.ReadElementString();
                reader.MoveToContent();
                if (reader.Name.Equals(Property.ConfigurationsForFooter.ToString()))
                {
                    // ReadInnerXml returns the element's content as markup text and advances past
                    // the element. HtmlDecode turns entity-escaped content back into XML before
                    // PQZxmlReader parses it, and an empty result leaves the container as it was.
                    string xmlString = reader.ReadInnerXml();
                    xmlString = HttpUtility.HtmlDecode(xmlString);
                    if (!String.IsNullOrEmpty(xmlString))
                    {
                        footerConfigurationParameterAndValueContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlString, null);
                    }
                }
            }

            AdditionalReportInfo additionalReportInfo = new AdditionalReportInfo(isIsShowDataAvailability, isOmitReportFooter, isOmitReportImage, numOfMinorTicksInTrend, footerTag, footerConfigurationParameterAndValueContainer);
            AdditionalClientInfo additionalClientInfo = new AdditionalClientInfo(numOfMinorTicksInTrend);

            List<ComplianceParam> compParamList = new List<ComplianceParam>();

            List<uint> dataAggRuleIDList = new List<uint>();
            // The rule ID element is required and holds comma-separated unsigned integers, so 3,7
            // gives [3, 7]. An empty element splits into one empty string, which the check below
            // skips, leaving the list empty. An empty entry inside a longer list, as in 3,,7,
            // reaches uint.Parse and throws.
            string[] ruleIds = reader.ReadElementString().Split(',');
            if ((ruleIds.Length > 1) || ((ruleIds.Length == 1) && (!string.IsNullOrEmpty(ruleIds.First()))))
            {
                foreach (var ruleId in ruleIds)
                {
                    dataAggRuleIDList.Add(uint.Parse(ruleId));
                }
            }

            reader.MoveToContent();

            // Starts as an empty container rather than null, so the result carries one even when
            // ConfigurationsForComplianceEvents is absent or empty.
            ConfigurationParameterAndValueContainer qualitativePrmsConfigurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            //Read the QualPrms Configurations
            if (reader.Name.Equals(Property.ConfigurationsForComplianceEvents.ToString()))
            {
                string xmlString = reader.ReadInnerXml();
                xmlString = HttpUtility.HtmlDecode(xmlString);
                if (!String.IsNullOrEmpty(xmlString))
                {
                    qualitativePrmsConfigurationParameterAndValueContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlString, null);
                }
            }

            reader.MoveToContent();
            // Stays null when the element is absent. A present but empty element yields a one-item
            // list holding an empty string, since Split never returns an empty array.
            List<string> msrPrmNotInRules = null;
            if (reader.Name == Property.MsrPrmNotInRules.ToString())
            {
                msrPrmNotInRules = reader.ReadElementString().Split(',').ToList();
            }

            // When ParseConfigForReport returns null, the element the reader is on is parsed at
            // once as the first parameter, before the loop runs.
            Dictionary<string, float> configForLightDS = ParseConfigForReport(reader);
            if (configForLightDS == null)
            {
                ComplianceParam complianceParam = ParseParamStr(ref additionalReportInfo, reader);
                compParamList.Add(complianceParam);
            }
            // Scans every remaining node and parses each element named Prm, passing over other
            // elements. ParseParamStr gets additionalReportInfo by reference and may replace it,
            // so the constructor below receives whatever object is left after all parameters.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == Property.Prm.ToString())
                    {
                        ComplianceParam complianceParam = ParseParamStr(ref additionalReportInfo, reader);
                        compParamList.Add(complianceParam);
                    }
                }
            }

            ComplianceData complianceDataTemp = new ComplianceData(compName, compDesc, standardVersion, authorName, authorVersion, reportWindowInterval, aggDataInterval, clientReqSlidingWindow,
                                                   groupingInterval, minDataAvailabilityThreshold,
                                                   compParamList, isUseOptimizationForExistingSmallSyncPrm, isAveragingExcluded,
                                                   isIsShowDataAvailability, isIsEventCountLimitIsConstant, dataAggRuleIDList,
                                                   qualitativePrmsConfigurationParameterAndValueContainer,
                                                   configForLightDS, eventsAggDuration, maxNumOfEventsToShowDetails,
                                                   msrPrmNotInRules, reportImagePath, additionalReportInfo, additionalClientInfo, numOfSlidingWindows);
            // Needs the constructed object, since it reads that object's ComplianceParamList.
            complianceDataTemp.IsAllPrmsFlagEventsTheSame = CheckIsAllPrmsFlagEventsTheSame(complianceDataTemp);

            // These three values are set as properties after construction rather than passed to
            // the constructor.
            complianceDataTemp.IsNeedToIgnoreExistanceOfLessThan60SecPrm = isNeedToIgnoreExistanceOfLessThan60SecPrm;
            complianceDataTemp.SyncToFirstDayOfTheWeek = syncToFirstDayOfTheWeek;
            complianceDataTemp.IsStoreComplianceIfBelowMinDataAvailability = isStoreCompBelowMinDataAval;

            complianceDataTemp.AdditionalReportInfo = additionalReportInfo;
            complianceDataTemp.AdditionalClientInfo = additionalClientInfo;

            return complianceDataTemp;
        }

        /// <summary>
        /// Returns true when every statistic of every parameter has the same set of excluded event
        /// classes. Each set is compared only with the one before it, and because equality is
        /// transitive this covers them all. SetEquals ignores order and duplicates, so lists [A, B]
        /// and [B, A, A] count as the same. With no parameters or no statistics the loops never run
        /// and the result is true.
        /// </summary>
        private static bool CheckIsAllPrmsFlagEventsTheSame(ComplianceData complianceData)
        {
            HashSet<EventClass> eventToExcludeListOfStatisticRuleAndParams = null;

            foreach (var complianceParamItem in complianceData.ComplianceParamList)
            {
                foreach (var stat in complianceParamItem.ListOfStatisticRuleAndParams)
                {
                    HashSet<EventClass> curEventToExcludeListOfStatisticRuleAndParams = new HashSet<EventClass>(stat.EventToExcludeList);
                    if (eventToExcludeListOfStatisticRuleAndParams != null)
                    {
                        if (!eventToExcludeListOfStatisticRuleAndParams.SetEquals(curEventToExcludeListOfStatisticRuleAndParams))
                        {
                            return false;
                        }
                    }

                    // Becomes the reference for the next statistic; the null check above skips the
                    // comparison for the first one.
                    eventToExcludeListOfStatisticRuleAndParams = curEventToExcludeListOfStatisticRuleAndParams;
                }
            }
            return true;
        }
    }
}
