/*
 * Turns the rule section of a power quality standard XML document into rule objects, reading
 * forward with a single XmlReader. The Parse…Rule methods loop until the closing Rule tag. For
 * each NominalRangesAndPhaseNum block they pair the parsed nominal range and phases with a map
 * from value range to rule list. Those maps come from Add…Rules methods, which either put all of a
 * block's rules under a default ValRange or split them by ValuesRanges blocks, handing each group
 * to an AddRule… method that reads fixed child elements by position. Each step consumes elements
 * and leaves the reader on the next node, so the element order in the file must match the order of
 * the calls.
 */
using FENROBEX.PowerQuality.Enums;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using System.Xml;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Rules;
using System.Globalization;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using FENROBEX.Data.PowerQuality.Enums;
using MathNet.Symbolics;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        #region PowerQualityStandardFile


        /// <summary>
        /// Reads forward from inside a sequence rule until that rule's closing Rule tag, adding one
        /// entry per NominalRangesAndPhaseNum block, with the block's rules built by
        /// AddSequenceRules. The exclusions, the limit type and both parameter maps go into the
        /// result unchanged. If the input ends before the closing tag, null is returned.
        /// </summary>
        private static StatisticRuleAndParams ParseSequnceStatisticRule(XmlReader reader, List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            ComplianceLimitTypeEnum complianceLimitType, Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap)
        {
            // Keyed by nominal range and phases; Add throws if a block yields a key equal to one
            // already stored.
            var complianceNominalRangeDic = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            var complianceRangeAndPhases = ParseNominalRangeAndPhase(reader);
                            // Must run right after ParseNominalRangeAndPhase, because it continues
                            // from wherever that call left the reader and stops at the end of the
                            // same block.
                            var valToRules = AddSequenceRules(reader);
                            complianceNominalRangeDic.Add(complianceRangeAndPhases, valToRules);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.Rule.ToString())
                        {
                            // At least one block must come before the closing tag, because First()
                            // throws on an empty dictionary; only the entry First() returns
                            // decides the limitless flag for the whole rule.
                            bool complianceNominalRangeLimitless = CheckNominalLimitless(complianceNominalRangeDic.First().Key.ComplianceNominalRange);
                            return new StatisticRuleAndParams(eventsToExclude, complianceLimitType, complianceNominalRangeLimitless, complianceNominalRangeDic, topologyToParamList, limitByMeasurePrmMap);
                        }
                        break;
                }
            }

            return null;
        }


        /// <summary>
        /// Builds the value-range map for interval rules inside one NominalRangesAndPhaseNum block.
        /// A TimePercentLimit seen before any ValuesRanges means the rules are not split by value,
        /// so the whole group is stored under a default ValRange and the method returns at once.
        /// Otherwise each ValuesRanges block gets its own key and rule list. isRuleIntervalByTarget
        /// picks the group layout, and the ref polynom lists are passed on so that a polynom group
        /// can replace them.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> AddIntervalRules(XmlReader reader, ComplianceLimitTypeEnum complianceLimitType, ref List<string> polynomStrList, 
            ref List<Expression> polynomList, ref List<List<SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitEnumLists, bool isRuleIntervalByTarget)
        {
            var valToRules = new Dictionary<ValRange, List<RuleStatistic>>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.TimePercentLimit.ToString())
                        {
                            var ruleStatisticList = new List<RuleStatistic>();
                            if (!isRuleIntervalByTarget)
                            {
                                AddRuleInterval(reader, complianceLimitType, ruleStatisticList, ref polynomStrList, ref polynomList, ref surfaceRelativeToPolynomLimitEnumLists);
                            }
                            else
                            {
                                AddRuleIntervalByTarget(reader, complianceLimitType, ruleStatisticList, ref polynomStrList, ref polynomList, ref surfaceRelativeToPolynomLimitEnumLists);
                            }
                            // Returning here means this method reads no later ValuesRanges in the
                            // same block.
                            valToRules.Add(new ValRange(), ruleStatisticList);
                            return valToRules;
                        }
                        if (reader.Name == Property.ValuesRanges.ToString())
                        {
                            // Walks sibling ValuesRanges blocks until the enclosing
                            // NominalRangesAndPhaseNum closes; each pass either parses one block
                            // or steps past an end tag.
                            while (true)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                                {
                                    return valToRules;
                                }
                                else if (reader.NodeType != XmlNodeType.EndElement)
                                {
                                    // ReadStartElement consumes the ValuesRanges start tag so
                                    // ParseValRange starts on the range's first child; the rule
                                    // reader then consumes the TimePercentLimit groups that follow
                                    // it.
                                    reader.ReadStartElement();
                                    var valRange = ParseValRange(reader);
                                    var ruleStatisticList = new List<RuleStatistic>();
                                    if (!isRuleIntervalByTarget)
                                    {
                                        AddRuleInterval(reader, complianceLimitType, ruleStatisticList, ref polynomStrList, ref polynomList, ref surfaceRelativeToPolynomLimitEnumLists);
                                    }
                                    else
                                    {
                                        AddRuleIntervalByTarget(reader, complianceLimitType, ruleStatisticList, ref polynomStrList, ref polynomList, ref surfaceRelativeToPolynomLimitEnumLists);
                                    }
                                    // Two blocks with equal ranges make Add throw; continue
                                    // re-tests the node where the rule reader stopped, usually the
                                    // ValuesRanges end tag.
                                    valToRules.Add(valRange, ruleStatisticList);
                                    continue;
                                }
                                // Reached only on an end tag other than the block's own; stepping
                                // past it and skipping whitespace lands on the next ValuesRanges
                                // start or on the closing NominalRangesAndPhaseNum.
                                reader.Read();
                                reader.MoveToContent();
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            return valToRules;
                        }
                        break;
                }
            }

            return valToRules;
        }






        /// <summary>
        /// Reads consecutive TimePercentLimit groups into RuleIntervals. Children are read by
        /// position, not by name: the percent, then the high limit, then the low limit, so percent
        /// 95, high 253 and low 207 become RuleIntervals(207, 253, 95). With the polynom limit type
        /// the formulas are read instead of the two limits, and the interval gets NaN bounds.
        /// </summary>
        private static void AddRuleInterval(XmlReader reader, ComplianceLimitTypeEnum complianceLimitType, List<RuleStatistic> ruleStatisticList,
            ref List<string> polynomStrList, ref List<Expression> polynomList, ref List<List<SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitEnumLists)
        {
            reader.MoveToContent();
            // Only the element name is tested, so the loop runs as long as the next content node
            // is another TimePercentLimit.
            while (reader.Name == Property.TimePercentLimit.ToString())
            {
                // ReadElementString consumes the whole element and leaves the reader on the
                // following node; InvariantCulture accepts only a dot as decimal separator, so
                // "95.5" parses and "95,5" throws.
                float timePercentLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                if (complianceLimitType != ComplianceLimitTypeEnum.PolynomLimit)
                {
                    ParseLowAndHighLimit(reader, out float lowLimit, out float highLimit);
                    var ruleInterval = new RuleIntervals(lowLimit, highLimit, timePercentLimit);
                    ruleStatisticList.Add(ruleInterval);
                }
                else
                {
                    // Each call overwrites the caller's three lists through out, so when there are
                    // several polynom groups only the last group's formulas remain.
                    // ParsePolynomLimit reads on to the end of the NominalRangesAndPhaseNum block,
                    // which also ends this loop.
                    ParsePolynomLimit(reader, out polynomStrList, out polynomList, out surfaceRelativeToPolynomLimitEnumLists);

                    // The bounds are NaN here; the limit itself is held only in the polynom lists.
                    var ruleInterval = new RuleIntervals(float.NaN, float.NaN, timePercentLimit);
                    ruleStatisticList.Add(ruleInterval);
                }

                // Skips whitespace and comments so the while test sees the next real element or
                // end tag.
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Target variant of AddRuleInterval: after the percent come two high/low pairs, the first
        /// read as value limits and the second as target limits. For example 95, 10, 0, 5, 1 gives
        /// RuleIntervalsByTarget(0, 10, 1, 5, 95). The limit type is not consulted, and every group
        /// is read as plain numbers.
        /// </summary>
        private static void AddRuleIntervalByTarget(XmlReader reader, ComplianceLimitTypeEnum complianceLimitType, List<RuleStatistic> ruleStatisticList,
            ref List<string> polynomStrList, ref List<Expression> polynomList, ref List<List<SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitEnumLists)
        {
            reader.MoveToContent();
            while (reader.Name == Property.TimePercentLimit.ToString())
            {
                float timePercentLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                ParseLowAndHighLimit(reader, out float lowLimit, out float highLimit);
                ParseLowAndHighLimit(reader, out float targetLowLimit, out float targetHighLimit);
                var ruleInterval = new RuleIntervalsByTarget(lowLimit, highLimit, targetLowLimit, targetHighLimit, timePercentLimit);
                ruleStatisticList.Add(ruleInterval);
                reader.MoveToContent();
            }
        }



        /// <summary>
        /// Category counterpart of ParseSequnceStatisticRule: the same walk to the closing Rule
        /// tag, the same null when the input ends early and the same need for at least one block.
        /// Each block's rules come from AddCategoryRangeRules, and topologyToRefParamList is the
        /// last map passed to the result.
        /// </summary>
        private static StatisticRuleAndParams ParseCategoryRule(XmlReader reader, List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            ComplianceLimitTypeEnum complianceLimitType, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToRefParamList)
        {
            var complianceNominalRangeDic = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            // Same dictionary reference as the parameter, not a copy.
            Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToRefParLst = topologyToRefParamList;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            var complianceRangeAndPhases = ParseNominalRangeAndPhase(reader);
                            var valToRules = AddCategoryRangeRules(reader);
                            complianceNominalRangeDic.Add(complianceRangeAndPhases, valToRules);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.Rule.ToString())
                        {
                            bool complianceNominalRangeLimitless = CheckNominalLimitless(complianceNominalRangeDic.First().Key.ComplianceNominalRange);
                            return new StatisticRuleAndParams(eventsToExclude, complianceLimitType, complianceNominalRangeLimitless, complianceNominalRangeDic, topologyToParamList, topologyToRefParLst);
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Category rules are never split by ValuesRanges: the first CategoryRange found puts one
        /// RuleStatisticCategory under the default ValRange. If the block closes before any
        /// CategoryRange appears, the returned map is empty.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> AddCategoryRangeRules(XmlReader reader)
        {
            var valToRules = new Dictionary<ValRange, List<RuleStatistic>>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.CategoryRange.ToString())
                        {
                            var ruleStatisticList = new List<RuleStatistic>();
                            AddRuleCategory(reader, ruleStatisticList);
                            valToRules.Add(new ValRange(), ruleStatisticList);
                            return valToRules;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            return valToRules;
                        }
                        break;
                }
            }

            return valToRules;
        }





        /// <summary>
        /// Collects every consecutive CategoryRange element into one map from value range to
        /// result, then wraps that map in a single RuleStatisticCategory. The list therefore gains
        /// exactly one entry, even when the reader is not on a CategoryRange and the map stays
        /// empty.
        /// </summary>
        private static void AddRuleCategory(XmlReader reader, List<RuleStatistic> ruleStatisticList)
        {
            var categoryResultDic = new Dictionary<ValRange, CustomResultInfo>();

            reader.MoveToContent();

            while (reader.Name == Property.CategoryRange.ToString())
            {
                // A start tag holds one category; the end tag of the same name is handled in the
                // else branch so the loop can test the next sibling.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Consumes the CategoryRange start tag so ParseValRange begins on its first
                    // child.
                    reader.ReadStartElement();

                    var valRange = ParseValRange(reader);
                    // After the range come two text elements, read by position: the compliance
                    // result name, then free custom info text.
                    string complianceResult = reader.ReadElementString();
                    string customInfo = reader.ReadElementString();

                    ComplianceResultEnum compResultEnum;
                    // The return value of TryParse is ignored, so a name that matches no member,
                    // or differs only in case, leaves the enum's default value and raises no
                    // error.
                    System.Enum.TryParse(complianceResult, out compResultEnum);
                    // Add throws if two categories parse to equal ranges.
                    categoryResultDic.Add(valRange, new CustomResultInfo(customInfo, compResultEnum));

                    reader.MoveToContent();
                }
                else
                {
                    if (reader.Name == Property.CategoryRange.ToString())
                    {
                        // Steps past the CategoryRange end tag and any whitespace; if the next
                        // element is another CategoryRange the loop goes on, otherwise the while
                        // test fails and the map is final.
                        reader.Read();
                        reader.MoveToContent();
                        continue;
                    }

                    break;
                }
            }

            var ruleCategory = new RuleStatisticCategory(categoryResultDic);
            ruleStatisticList.Add(ruleCategory);
        }

        /// <summary>
        /// Same shape as AddIntervalRules, keyed on ConsecutiveFailureLimit: a leading group is
        /// stored under the default ValRange, and each ValuesRanges block gets its own key and
        /// RuleSequence list.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> AddSequenceRules(XmlReader reader)
        {
            var valToRules = new Dictionary<ValRange, List<RuleStatistic>>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.ConsecutiveFailureLimit.ToString())
                        {
                            var ruleStatisticList = new List<RuleStatistic>();
                            AddRuleSequence(reader, ruleStatisticList);
                            valToRules.Add(new ValRange(), ruleStatisticList);
                            return valToRules;
                        }
                        if (reader.Name == Property.ValuesRanges.ToString())
                        {
                            while (true)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                                {
                                    return valToRules;
                                }
                                else if (reader.NodeType != XmlNodeType.EndElement)
                                {

                                    reader.ReadStartElement();
                                    var valRange = ParseValRange(reader);
                                    var ruleStatisticList = new List<RuleStatistic>();
                                    // The range's children are followed directly by its
                                    // ConsecutiveFailureLimit groups, which this call consumes up
                                    // to the ValuesRanges end tag.
                                    AddRuleSequence(reader, ruleStatisticList);
                                    valToRules.Add(valRange, ruleStatisticList);
                                    continue;
                                }

                                reader.Read();
                                reader.MoveToContent();
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            return valToRules;
                        }
                        break;
                }
            }

            return valToRules;
        }

        /// <summary>
        /// Reads groups of four positional elements: consecutive failure count, interval, high
        /// limit and low limit. For example 3, 10, 5, NO_LIMIT gives RuleSequence(float.MinValue,
        /// 5, 3, 10). The first two values go through int.Parse, so text such as "3.0" throws a
        /// FormatException.
        /// </summary>
        private static void AddRuleSequence(XmlReader reader, List<RuleStatistic> ruleStatisticList)
        {
            reader.MoveToContent();
            while (reader.Name == Property.ConsecutiveFailureLimit.ToString())
            {
                int consecutiveLimit = int.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                int interval = int.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                ParseLowAndHighLimit(reader, out float lowLimit, out float highLimit);
                var ruleSequence = new RuleSequence(lowLimit, highLimit, consecutiveLimit, interval);
                ruleStatisticList.Add(ruleSequence);
                reader.MoveToContent();
            }
        }



        /// <summary>
        /// Probability-rule version of the same pattern, keyed on ProbTime: a leading ProbTime
        /// group goes under the default ValRange, and each ValuesRanges block goes under its own
        /// parsed range.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> AddProbRules(XmlReader reader)
        {
            var valToRules = new Dictionary<ValRange, List<RuleStatistic>>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.ProbTime.ToString())
                        {
                            var ruleStatisticList = new List<RuleStatistic>();
                            AddRuleProb(reader, ruleStatisticList);
                            valToRules.Add(new ValRange(), ruleStatisticList);
                            return valToRules;
                        }
                        if (reader.Name == Property.ValuesRanges.ToString())
                        {
                            while (true)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                                {
                                    return valToRules;
                                }
                                else if (reader.NodeType != XmlNodeType.EndElement)
                                {
                                    reader.ReadStartElement();
                                    var valRange = ParseValRange(reader);
                                    var ruleStatisticList = new List<RuleStatistic>();
                                    AddRuleProb(reader, ruleStatisticList);
                                    valToRules.Add(valRange, ruleStatisticList);
                                    continue;
                                }

                                reader.Read();
                                reader.MoveToContent();
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            return valToRules;
                        }
                        break;
                }
            }

            return valToRules;
        }


        /// <summary>
        /// This is keyed on TimePercentLimit like the interval rules, but each group starts with a
        /// reference percent and is built as a PriredorRule.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> AddPriredorProbRules(XmlReader reader)
        {
            var valToRules = new Dictionary<ValRange, List<RuleStatistic>>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // A TimePercentLimit before any ValuesRanges means the groups are not
                        // split by value and go under the default ValRange.
                        if (reader.Name == Property.TimePercentLimit.ToString())
                        {
                            var ruleStatisticList = new List<RuleStatistic>();
                            AddRulePriredorProb(reader, ruleStatisticList);
                            valToRules.Add(new ValRange(), ruleStatisticList);
                            return valToRules;
                        }
                        if (reader.Name == Property.ValuesRanges.ToString())
                        {
                            while (true)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                                {
                                    return valToRules;
                                }
                                else if (reader.NodeType != XmlNodeType.EndElement)
                                {
                                    reader.ReadStartElement();
                                    var valRange = ParseValRange(reader);
                                    var ruleStatisticList = new List<RuleStatistic>();
                                    AddRulePriredorProb(reader, ruleStatisticList);
                                    valToRules.Add(valRange, ruleStatisticList);
                                    continue;
                                }

                                reader.Read();
                                reader.MoveToContent();
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                        {
                            return valToRules;
                        }
                        break;
                }
            }

            return valToRules;
        }

        /// <summary>
        /// Groups are four positional values (reference percent, time percent, high limit, low
        /// limit), so 50, 95, 10, 0 becomes PriredorRule(0, 10, 50, 95); the loop stops at the
        /// first node that is not named TimePercentLimit.
        /// </summary>
        private static void AddRulePriredorProb(XmlReader reader, List<RuleStatistic> ruleStatisticList)
        {
            reader.MoveToContent();
            while (reader.Name == Property.TimePercentLimit.ToString())
            {
                // The element that starts the group is named TimePercentLimit, yet its value
                // becomes the reference percent; the time percent is the element that follows.
                float percentRefLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                float timePercentLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                ParseLowAndHighLimit(reader, out float lowLimit, out float highLimit);
                var ruleProb = new Priredor.Rules.PriredorRule(lowLimit, highLimit, percentRefLimit, timePercentLimit);
                ruleStatisticList.Add(ruleProb);
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Each ProbTime group is a time percent followed by high and low limits. The constructor
        /// takes the percent first, so 95, 253, 207 becomes RuleProb(95, 207, 253).
        /// </summary>
        private static void AddRuleProb(XmlReader reader, List<RuleStatistic> ruleStatisticList)
        {
            reader.MoveToContent();
            while (reader.Name == Property.ProbTime.ToString())
            {
                float timePercentLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                ParseLowAndHighLimit(reader, out float lowLimit, out float highLimit);
                var ruleProb = new RuleProb(timePercentLimit, lowLimit, highLimit);
                ruleStatisticList.Add(ruleProb);
                reader.MoveToContent();
            }
        }


        private static StatisticRuleAndParams ParseAvgStatisticRule(XmlReader reader, List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            ComplianceLimitTypeEnum complianceLimitType)
        {
            return null;

        }


        private static StatisticRuleAndParams ParseMinMaxStatisticRule(XmlReader reader, List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            ComplianceLimitTypeEnum complianceLimitType)
        {
            return null;
        }

        /// <summary>
        /// True only when the range holds exactly float.MinValue and float.MaxValue, the same
        /// values ParseLowAndHighLimit uses for NO_LIMIT; a range from float.MinValue to 400 is not
        /// limitless.
        /// </summary>
        private static bool CheckNominalLimitless(ValRange complianceNominalRange)
        {
            bool complianceNominalRangeLimitless = false;
            if (complianceNominalRange.MinVal == float.MinValue && complianceNominalRange.MaxVal == float.MaxValue)
            {
                complianceNominalRangeLimitless = true;
            }

            return complianceNominalRangeLimitless;
        }

        /// <summary>
        /// Reads the next two elements by position, high limit first and low limit second, whatever
        /// their names. NO_LIMIT text opens that side: the high limit becomes float.MaxValue and
        /// the low limit float.MinValue, the two ends of the float range. Any other text must be an
        /// invariant-culture float or float.Parse throws; for example "253.0" then NO_LIMIT gives
        /// high 253 and low float.MinValue.
        /// </summary>
        private static void ParseLowAndHighLimit(XmlReader reader, out float lowLimit, out float highLimit)
        {
            string highLimitStr = reader.ReadElementString();

            if (highLimitStr == NO_LIMIT)
            {
                highLimit = float.MaxValue;
            }
            else
            {
                highLimit = float.Parse(highLimitStr, CultureInfo.InvariantCulture);
            }

            string lowLimitStr = reader.ReadElementString();
            if (lowLimitStr == NO_LIMIT)
            {
                lowLimit = float.MinValue;
            }
            else
            {
                lowLimit = float.Parse(lowLimitStr, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads the polynom limit for one NominalRangesAndPhaseNum block. The out values start as
        /// null and stay null unless the next content node is a PolynomCollection; in that case
        /// nothing else is consumed either.
        /// </summary>
        private static void ParsePolynomLimit(XmlReader reader, out List<string> polynomStrList,  out List<Expression> polynomList, out List<List<SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitEnumLists)
        {
            polynomStrList = null;
            polynomList = null;
            surfaceRelativeToPolynomLimitEnumLists = null;

            reader.MoveToContent();

            if (reader.Name == Property.PolynomCollection.ToString())
            {
                string polynomLimitStr = reader.ReadElementString();
                // Formulas are separated by commas, so one formula cannot contain a comma, and
                // Split keeps surrounding spaces: "x^2+1, 2*x" yields "x^2+1" and " 2*x".
                string[] polynomFormulasArray = polynomLimitStr.Split(',');

                polynomStrList = new List<string>();
                polynomList = new List<Expression>();
                foreach (var polyn in polynomFormulasArray)
                {
                    polynomStrList.Add(polyn);
                    // The raw text and its parsed Expression are added in step, so both lists
                    // share indexes; ParseOrThrow throws on text the infix parser rejects.
                    polynomList.Add(Infix.ParseOrThrow(polyn));
                }

                surfaceRelativeToPolynomLimitEnumLists = new List<List<SurfaceRelativeToPolynomLimitEnum>>();
                // Scans forward to the end of the enclosing NominalRangesAndPhaseNum block, adding
                // one list for each PolynomSurfaceConditions element found before it. The reader
                // is left on that end tag, which is what ends the caller's TimePercentLimit loop.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == Property.PolynomSurfaceConditions.ToString())
                            {
                                var polynomEnumList = new List<SurfaceRelativeToPolynomLimitEnum>();
                                string polynomLimitConditionStr = reader.ReadElementString();
                                string[] polynomConditionsArray = polynomLimitConditionStr.Split(',');
                                foreach (var polynomCondition in polynomConditionsArray)
                                {
                                    SurfaceRelativeToPolynomLimitEnum polynomLimitCondition;
                                    // The return value of TryParse is ignored, so an unknown
                                    // condition name adds the enum's default value rather than
                                    // failing.
                                    System.Enum.TryParse(polynomCondition, out polynomLimitCondition);

                                    polynomEnumList.Add(polynomLimitCondition);
                                }
                                surfaceRelativeToPolynomLimitEnumLists.Add(polynomEnumList);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == Property.NominalRangesAndPhaseNum.ToString())
                            {
                                return;
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
