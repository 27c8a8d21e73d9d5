/*
 * Reads one compliance parameter block from an XmlReader and builds a ComplianceParam from it. The
 * elements must come in a fixed order: code and name, optional nominal-range descriptions, four
 * time spans, optional flags, two presentation limits, optional per-range total-count limits,
 * report display flags, chart info, and then any number of Rule elements. Each Rule is sent by its
 * enum string to either a statistic-rule parser or an event-rule parser. Those parsers advance the
 * same forward-only reader up to the closing Rule and return what they built, so each step relies
 * on where the previous one left the reader. Report-chapter settings go into the caller's
 * AdditionalReportInfo, keyed by the parameter code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MathNet.Symbolics;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Expects the reader to sit on the parameter's start element and returns once it meets the
        /// matching end element. The caller's additionalReportInfo gains an entry only when at
        /// least one trend-chart flag element is present. If the stream ends before the end
        /// element, the result is null.
        /// </summary>
        private static ComplianceParam ParseParamStr(ref AdditionalReportInfo additionalReportInfo, XmlReader reader)
        {
            // After the start tag, the next two elements are taken as code and name purely by
            // position; their element names are not checked.
            reader.ReadStartElement(); //Read StartElement <Prm>

            string prmCode = reader.ReadElementString();
            string prmName = reader.ReadElementString();

            // Stays null when no description block is present, so consumers receive null rather
            // than an empty map.
            Dictionary<ValRange, PrmDescriptionCodeInfo> nominalToPrmDescriptionMap = null;
            // MoveToContent skips whitespace and comments, so Name reports the next real element.
            // Anything other than EvaluationPeriod at this point is assumed to be the description
            // block.
            reader.MoveToContent();
            if (!reader.Name.Equals(Property.EvaluationPeriod.ToString()))
            {
                nominalToPrmDescriptionMap = ParsePrmDescriptionForNominals(reader);
            }

            reader.MoveToContent();
            TelroLor.PQZTimeSpan evaluationPeriod;
            // This overload checks the element name and throws XmlException if the next element is
            // not EvaluationPeriod. That anchors the unnamed reads that follow.
            string augmentedStr = reader.ReadElementString(Property.EvaluationPeriod.ToString());
            // The NOT_DEFINED marker maps to PQZTimeSpan.MinValue, which serves as the "undefined"
            // value. Any other text must be a tick count that long.Parse accepts, or a
            // FormatException stops the whole parse.
            if (augmentedStr == NOT_DEFINED)
            {
                evaluationPeriod = TelroLor.PQZTimeSpan.MinValue;
            }
            else
            {
                long ticks = long.Parse(augmentedStr);
                evaluationPeriod = new TelroLor.PQZTimeSpan(ticks);
            }

            TelroLor.PQZTimeSpan timeUnit;
            // Unlike EvaluationPeriod, the aggregation, demand and observation units are read by
            // position only, so their order in the XML is fixed.
            string aggregationTimeUnitStr = reader.ReadElementString();
            if (aggregationTimeUnitStr == NOT_DEFINED)
            {
                timeUnit = TelroLor.PQZTimeSpan.MinValue;
            }
            else
            {
                long ticks = long.Parse(aggregationTimeUnitStr);
                timeUnit = new TelroLor.PQZTimeSpan(ticks);
            }

            TelroLor.PQZTimeSpan demandTimeUnit;
            // Same NOT_DEFINED-or-ticks handling as the two spans above.
            string demandTimeUnitStr = reader.ReadElementString();
            if (demandTimeUnitStr == NOT_DEFINED)
            {
                demandTimeUnit = TelroLor.PQZTimeSpan.MinValue;
            }
            else
            {
                long ticks = long.Parse(demandTimeUnitStr);
                demandTimeUnit = new TelroLor.PQZTimeSpan(ticks);
            }

            TelroLor.PQZTimeSpan observationTimeUnit;
            // Last of the four spans; the optional flag elements may follow it.
            string observationTimeUnitStr = reader.ReadElementString();
            if (observationTimeUnitStr == NOT_DEFINED)
            {
                observationTimeUnit = TelroLor.PQZTimeSpan.MinValue;
            }
            else
            {
                long ticks = long.Parse(observationTimeUnitStr);
                observationTimeUnit = new TelroLor.PQZTimeSpan(ticks);
            }

            // The three optional flags that follow default to false when absent. Their names are
            // matched with Contains, so any element whose name includes the property name is
            // accepted.
            bool canTakeOnlyPartialObservationPeriod = false;
            reader.MoveToContent();
            if (reader.Name.Contains(Property.IsCanTakeOnlyPartialObservationPeriod.ToString()))
            {
                canTakeOnlyPartialObservationPeriod = bool.Parse(reader.ReadElementString());
            }

            bool isUsePrmForDataExistenceState = false;
            reader.MoveToContent();
            if (reader.Name.Contains(Property.IsUsePrmForDataExistenceState.ToString()))
            {
                isUsePrmForDataExistenceState = bool.Parse(reader.ReadElementString());
            }

            bool isTakePrmAsItDefined = false;
            reader.MoveToContent();
            if (reader.Name.Contains(Property.IsTakePrmAsItDefined.ToString()))
            {
                isTakePrmAsItDefined = bool.Parse(reader.ReadElementString());
            }

            // The data-existence and equipment-failure presentation limits are mandatory and
            // positional.
            string dataExistanceLimitForPresntStr = reader.ReadElementString();
            string equipFailLimitForPresntStr = reader.ReadElementString();

            RuleLimitForPresentaionEnum dataExistance, equip;
            // On failure, Enum.TryParse sets the out value to the enum's default (zero) value
            // instead of throwing, so bad text quietly becomes that value.
            Enum.TryParse(dataExistanceLimitForPresntStr, out dataExistance);
            Enum.TryParse(equipFailLimitForPresntStr, out equip);

            ShowingResultSummaryConditionEnum showResultCondition;
            // When the element is absent the condition is ShowAlways. When it is present but
            // unparseable, TryParse leaves the enum's zero value, which is not necessarily
            // ShowAlways.
            reader.MoveToContent();
            if (reader.Name.Contains(Property.ShowResultCondition.ToString()))
            {
                Enum.TryParse(reader.ReadElementString(), out showResultCondition);
            }
            else
            {
                showResultCondition = ShowingResultSummaryConditionEnum.ShowAlways;
            }

            // Returns null unless the next element is a NominalRanges block. In that case it
            // consumes range/count pairs up to the Charts element.
            var totalCountLimitMap = GetEventTimeRangeTotalCountLimit(reader);

            // AdditionalReportInfo Data
            bool isShowSummaryTable = false;
            //ReadElement>If this prm has summary row in Word report.
            reader.MoveToContent();
            // Matched by exact name, unlike the Contains checks on the earlier flags.
            if (reader.Name == Property.IsShowSummaryTable.ToString())
            {
                isShowSummaryTable = bool.Parse(reader.ReadElementString());
            }

            //ReadElement>Is to show trend chart for daily failed harmonic.
            bool isThereAdditionalReportWordStyle = false;
            // The chapter-info entry is created when either trend element merely exists, even if
            // its value is false.
            bool isShowTrendForDailyFailedHarmonic = false;
            reader.MoveToContent();
            if (reader.Name == Property.IsShowTrendForDailyFailedHarmonic.ToString())
            {
                isThereAdditionalReportWordStyle = true;
                isShowTrendForDailyFailedHarmonic = bool.Parse(reader.ReadElementString());
            }
            //ReadElement>Is to show trend chart for failed harmonic in the whole compliance time range.
            bool isShowTrendForFailedHarmonicInFullTimeRange = false;
            reader.MoveToContent();
            if (reader.Name == Property.IsShowTrendForFailedHarmonicInFullTimeRange.ToString())
            {
                isThereAdditionalReportWordStyle = true;
                isShowTrendForFailedHarmonicInFullTimeRange = bool.Parse(reader.ReadElementString());
            }

            // Chart info is parsed whether or not any trend flag was seen, so the reader ends up
            // past it before rules are scanned.
            var chartsInfo = ParseChartInfo(reader);
            if (isThereAdditionalReportWordStyle)
            {
                // Only the two trend flags are copied into the chapter info; the summary-table
                // flag goes to ComplianceParam instead.
                var additionalReportAnalyticsInfo = new AdditionalReportChapterInfo();

                additionalReportAnalyticsInfo.IsShowTrendForDailyFailedHarmonic = isShowTrendForDailyFailedHarmonic;
                additionalReportAnalyticsInfo.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage = isShowTrendForFailedHarmonicInFullTimeRange;

                // Dictionary.Add throws ArgumentException if the same parameter code was already
                // registered in this AdditionalReportInfo.
                additionalReportInfo.PrmCodeToAdditionalInfoMap.Add(prmCode, additionalReportAnalyticsInfo);
            }


            // Rule collection runs until the parameter's end element. Elements other than Rule
            // that are met on the way are skipped by this loop.
            List<StatisticRuleAndParams> statisticRules = new List<StatisticRuleAndParams>();
            List<EventRuleAndEvents> eventRules = new List<EventRuleAndEvents>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.Rule.ToString())
                        {
                            // Consumes the Rule start tag. The first child element is the rule
                            // type string, which decides the branch below.
                            reader.ReadStartElement(); // Rule
                            string ruleEnumStr = reader.ReadElementString();

                            // Keeps 0 when the optional RuleID element is absent. short.Parse
                            // throws for values outside -32768..32767.
                            short ruleId = 0;
                            //ReadElement>Rule ID
                            reader.MoveToContent();
                            if (reader.Name.Equals(Property.RuleID.ToString()))
                            {
                                ruleId = short.Parse(reader.ReadElementString());
                            }

                            StatisticRuleAndParams statisticRuleAndParams = null;
                            StatisticRuleEnum statisticRuleEnum;
                            EventRuleEnum eventRuleEnum;
                            // The statistic enum is tried first, then the event enum. A string
                            // matching neither adds no rule, and the loop moves on through the
                            // remaining Rule children.
                            if (Enum.TryParse(ruleEnumStr, out statisticRuleEnum))
                            {
                                // The section tag is optional and stays null when missing. It is
                                // stamped onto the rule after the type-specific parser returns.
                                string sectionTag = null;
                                reader.MoveToContent();
                                if (reader.Name == Property.SectionTag.ToString())
                                {
                                    sectionTag = reader.ReadElementString(); //ReadElement>Section tag
                                }


                                // The raw user-tag string is handed on together with the reader.
                                // ParseParamsAndExcludeEvents consumes the parameter and exclusion
                                // elements and fills the three out collections.
                                string userTagsStr = reader.ReadElementString();
                                List<EventClass> eventsToExclude;
                                Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList, topologyToReferenceParamList;
                                ParseParamsAndExcludeEvents(reader, userTagsStr, out eventsToExclude, out topologyToParamList, out topologyToReferenceParamList);

                                // Choose rule by it string of StatisticRuleEnum 
                                Enums.ComplianceLimitTypeEnum complianceLimitType;
                                // The limit type follows the parameter lists. It also decides, in
                                // the interval parsers, whether the polynomial-surface constructor
                                // is used.
                                Enum.TryParse(reader.ReadElementString(), out complianceLimitType); //ReadElement>Limit Type

                                // Each case hands the reader to a parser that reads up to and
                                // including detection of this Rule's end element. The min/max and
                                // average parsers receive no reference-parameter map.
                                switch (statisticRuleEnum)
                                {
                                    case StatisticRuleEnum.COMP_RULE_INTERVALS:
                                        statisticRuleAndParams = ParseIntervalStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET:
                                        statisticRuleAndParams = ParseIntervalByTargetStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_CATEGORY:
                                        statisticRuleAndParams = ParseCategoryRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_PROB:
                                        statisticRuleAndParams = ParseProbStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_SEQUENCE:
                                        statisticRuleAndParams = ParseSequnceStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB:
                                        statisticRuleAndParams = ParsePriredorProbStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType, topologyToReferenceParamList);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_MIN_MAX:
                                        statisticRuleAndParams = ParseMinMaxStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType);
                                        break;

                                    case StatisticRuleEnum.COMP_RULE_AVG:
                                        statisticRuleAndParams = ParseAvgStatisticRule(reader, eventsToExclude, topologyToParamList, complianceLimitType);
                                        break;

                                    default:
                                        break;
                                }

                                // Rule ID and section tag are applied here rather than inside each
                                // parser, so every statistic rule type gets them the same way.
                                statisticRuleAndParams.RuleID = ruleId;
                                statisticRuleAndParams.SectionTag = sectionTag;
                                statisticRules.Add(statisticRuleAndParams);
                            }
                            else if (Enum.TryParse(ruleEnumStr, out eventRuleEnum))
                            {
                                RuleEventBase eventRule = null;

                                // The return-events flag is true only for the integer 1. Any other
                                // integer gives false, and non-numeric text throws.
                                bool returnEvntsData = (int.Parse(reader.ReadElementString()) == 1);

                                //ReadElement>Event list
                                string[] eventStrList = reader.ReadElementString().Split(new char[] { ',' });

                                //ReadElement>User Tag list
                                string[] eventUserTagStrList = reader.ReadElementString().Split(new char[] { ',' });

                                // The event list length sets how many event classes are created
                                // below.
                                int allEntriesNominalCount = eventStrList.Length;

                                // Existence flag is mandatory. The section name element follows it
                                // only when the flag is true, so a false flag must not be followed
                                // by a name.
                                bool isSectionExist = bool.Parse(reader.ReadElementString());
                                string sectionName = string.Empty;
                                // When Exists, parse section name.
                                if (isSectionExist)
                                {
                                    sectionName = reader.ReadElementString();
                                }

                                bool isAddAdditionalData = false;
                                // Optional flag, false when its element is absent.
                                reader.MoveToContent();
                                if (reader.Name == Property.IsAddAdditionalData.ToString())
                                {
                                    isAddAdditionalData = bool.Parse(reader.ReadElementString());
                                }

                                List<EventClass> eventList = new List<EventClass>();
                                // An entry that fails to parse is still added, with
                                // default(EventClass), so the list always has exactly as many
                                // items as there are comma-separated entries.
                                for (int index = 0; index < allEntriesNominalCount; index++)
                                {
                                    EventClass @class;
                                    Enum.TryParse(eventStrList[index], out @class);
                                    eventList.Add(@class);
                                }

                                int allEntriesRangeCountForUserTag = eventUserTagStrList.Count();
                                EventRuleAndEvents eventRuleAndEvents = null;

                                var userTags = new HashSet<byte>();
                                // Each tag must parse as a byte (0..255) or byte.Parse throws.
                                // Repeated tags collapse into one entry in the HashSet. For
                                // example, "1,1,3" yields {1, 3}.
                                for (int valRangeIndex = 0; valRangeIndex < allEntriesRangeCountForUserTag; valRangeIndex++)
                                {
                                    userTags.Add(byte.Parse(eventUserTagStrList[valRangeIndex]));
                                }

                                // eventRule is still null here. Both parsers build their own
                                // RuleEventBase per nominal range and ignore the value passed in.
                                switch (eventRuleEnum)
                                {
                                    case EventRuleEnum.COMP_RULE_EV_U:
                                        eventRuleAndEvents = ParseEventRule(reader, eventRule, eventList, userTags, returnEvntsData, isSectionExist, isAddAdditionalData, sectionName);
                                        break;

                                    case EventRuleEnum.COMP_RULE_EV_DELTA_U:
                                        eventRuleAndEvents = ParseEventDeltaRule(reader, eventRule, eventList, userTags, returnEvntsData, isSectionExist, isAddAdditionalData, sectionName);
                                        break;

                                    default:
                                        break;
                                }
                                // The rule is added after the switch; for an enum value not
                                // covered by a case, the added item is null.
                                eventRules.Add(eventRuleAndEvents);
                            }
                        }
                        break;
                    // Only the end tag of the parameter itself ends the loop. Nested end tags such
                    // as the end of a Rule fall through to break.
                    case XmlNodeType.EndElement:
                        //重要，循环的条件
                        if (reader.Name == "Prm")
                        {
                            // Every value read above is packed in here. IsTakePrmAsItDefined and
                            // the daily-trend flag are set through the initializer rather than the
                            // constructor.
                            return new ComplianceParam(evaluationPeriod, timeUnit, demandTimeUnit, observationTimeUnit,
                            canTakeOnlyPartialObservationPeriod, statisticRules, eventRules, prmCode, prmName, nominalToPrmDescriptionMap, chartsInfo, totalCountLimitMap,
                            isShowSummaryTable, showResultCondition, isUsePrmForDataExistenceState, dataExistance, equip)
                            {
                                IsTakePrmAsItDefined = isTakePrmAsItDefined
                                ,IsShowTrendForDailyFailedHarmonic = isShowTrendForDailyFailedHarmonic
                            };
                        }
                        break;
                    default:
                        break;
                }
            }
            // Reached only when the reader runs out of input before the parameter's end element.
            return null;
        }

        /// <summary>
        /// Reads a description block of NominalRanges entries into a map keyed by ValRange. On
        /// return, the reader has moved past the block's end tag. For a self-closing element,
        /// ReadStartElement consumes it and an empty map is returned. When the stream ends before
        /// the closing PrmDesc, the partly filled map is returned.
        /// </summary>
        private static Dictionary<ValRange, PrmDescriptionCodeInfo> ParsePrmDescriptionForNominals(XmlReader reader)
        {
            var nominalToPrmDescriptionMap = new Dictionary<ValRange, PrmDescriptionCodeInfo>();

            // IsEmptyElement is true only for a self-closing tag. Such a tag has no end element,
            // so the loop would never see the PrmDesc end tag it waits for.
            if (!reader.IsEmptyElement)// if the element is not empty.
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == Property.NominalRanges.ToString())
                            {
                                // The helper advances the reader itself and adds entries through
                                // the ref map; duplicate ranges depend on how it handles them.
                                ParseNominalRangeForPrmDesc(reader, ref nominalToPrmDescriptionMap);// the Read happened here.
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == Property.PrmDesc.ToString())
                            {
                                // Consuming the end tag leaves the reader at the next sibling,
                                // where the caller's MoveToContent expects EvaluationPeriod.
                                reader.ReadEndElement();
                                return nominalToPrmDescriptionMap;
                            }
                            break;
                    }
                }
            }
            else
            {
                reader.ReadStartElement();
            }

            return nominalToPrmDescriptionMap;
        }

        /// <summary>
        /// Builds a map from nominal range to total event count, but only when the reader is on a
        /// NominalRanges element; otherwise it returns null and leaves the reader untouched. Pairs
        /// are read as a range followed by its integer count. For example, two ranges with counts 5
        /// and 10 give a two-entry map.
        /// </summary>
        private static Dictionary<ValRange, int> GetEventTimeRangeTotalCountLimit(XmlReader reader)
        {
            Dictionary<ValRange, int> totalCountLimitMap = null;
            reader.MoveToContent();
            if (reader.Name=="NominalRanges")
            {
                totalCountLimitMap = new Dictionary<ValRange, int>();
                ValRange valRange = ParseNominalRange(reader);
                int totalCount = int.Parse(reader.ReadElementString());
                totalCountLimitMap.Add(valRange, totalCount);
                // Every further element other than Charts is taken as the start of another
                // range/count pair. Dictionary.Add throws if the same ValRange appears twice.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name==Property.Charts.ToString())
                        {
                            // Returns with the reader still on the Charts start element, so
                            // ParseChartInfo can begin reading there.
                            return totalCountLimitMap;
                        }
                        valRange = ParseNominalRange(reader);
                        totalCount = int.Parse(reader.ReadElementString());
                        totalCountLimitMap.Add(valRange, totalCount);
                    }
                }
            }
            return totalCountLimitMap;
        }

        /// <summary>
        /// Builds one RuleEventDelta per NominalRanges entry inside the current Rule. Each entry
        /// holds, in order: the range, low/high limits, a range type, an event count limit, and an
        /// optional by-target count. It returns on the Rule end tag and yields null if input ends
        /// first. The do-while inspects the current node before the first Read, so an entry the
        /// reader already sits on is not skipped.
        /// </summary>
        private static EventRuleAndEvents ParseEventDeltaRule(XmlReader reader, RuleEventBase eventRule,
            List<EventClass> eventList, HashSet<byte> userTagSet, bool isRetuenEventsData, bool isSectionExist,
            bool isAddAdditionalData, string sectionName)
        {
            float maxUL, minLL;
            var nominalAndRuleEventBaseMap = new Dictionary<ValRange, RuleEventBase>();
            do
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "NominalRanges")
                        {
                            // ParseNominalRange reads the range, and ParseLowAndHighLimit then
                            // supplies the lower and upper bounds for it.
                            var valRange = ParseNominalRange(reader);
                            ParseLowAndHighLimit(reader, out minLL, out maxUL);

                            //ReadElement>Weak limit type
                            FENROBEX.PowerQuality.Enums.RangeEnum rangeType;
                            // The range type falls back to the enum's zero value when the text
                            // does not parse.
                            Enum.TryParse(reader.ReadElementString(), out rangeType);

                            //ReadElement >Event count
                            int eventCountLimit = int.Parse(reader.ReadElementString());

                            // -1 marks "no by-target limit" when the optional element is missing.
                            int eventCountLimitByTarget = -1;
                            reader.MoveToContent();
                            if (reader.Name.Equals(Property.EventCountLimitByTarget.ToString()))
                            {
                                eventCountLimitByTarget = int.Parse(reader.ReadElementString());
                            }

                            eventRule = new RuleEventDelta(minLL, maxUL, rangeType, eventCountLimit, eventCountLimitByTarget);
                            // Add throws if the same nominal range occurs twice within one rule.
                            nominalAndRuleEventBaseMap.Add(valRange, eventRule);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            // The shared event list, tag set and section settings from the caller
                            // are attached to the per-range rule map here.
                            return new EventRuleAndEvents(nominalAndRuleEventBaseMap, eventList, userTagSet, isRetuenEventsData
                                , isSectionExist, isAddAdditionalData, sectionName);
                        }
                        break;
                    default:
                        break;
                }
            } while (reader.Read());

            return null;
        }

        /// <summary>
        /// Like the delta parser, this reads NominalRanges entries until the Rule end tag, but each
        /// entry carries two limit pairs. Element order is: range, limits, weak upper-limit type,
        /// weak limits, weak lower-limit type, event count, and an optional by-target count. One
        /// RuleEvent is built per range, and null is returned if input ends first.
        /// </summary>
        private static EventRuleAndEvents ParseEventRule(XmlReader reader, RuleEventBase eventRule,
                List<EventClass> eventList, HashSet<byte> userTagSet, bool isRetuenEventsData, bool isSectionExist,
                bool isAddAdditionalData, string sectionName)
        {
            float maxUL, minLL;
            var nominalAndRuleEventBaseMap = new Dictionary<ValRange, RuleEventBase>();
            do
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name== "NominalRanges")
                        {
                            var valRange = ParseNominalRange(reader);
                            ParseLowAndHighLimit(reader, out minLL, out maxUL);

                            //ReadElement>Weak limit type
                            string weakUlLimitTypeStr = reader.ReadElementString();

                            float weakMaxUl, weakMinLl;
                            ParseLowAndHighLimit(reader, out weakMinLl, out weakMaxUl);

                            //ReadElement>Weak limit type
                            string weakLlLimitTypeStr = reader.ReadElementString();
                            // Both types become the enum's zero value if their text is
                            // unparseable.
                            FENROBEX.PowerQuality.Enums.RangeEnum weakUlLimitType, weakLlLimitType;
                            Enum.TryParse(weakUlLimitTypeStr, out weakUlLimitType);
                            Enum.TryParse(weakLlLimitTypeStr, out weakLlLimitType);

                            //ReadElement >Event count
                            int eventCountLimit = int.Parse(reader.ReadElementString());

                            // Same -1 default as in the delta parser when the by-target element is
                            // absent.
                            int eventCountLimitByTarget = -1;
                            reader.MoveToContent();
                            if (reader.Name.Equals(Property.EventCountLimitByTarget.ToString()))
                            {
                                eventCountLimitByTarget = int.Parse(reader.ReadElementString());
                            }

                            // Argument order matters: strong limits, then weak limits, then the
                            // two weak limit types, then both counts.
                            eventRule = new RuleEvent(minLL, maxUL, weakMinLl, weakMaxUl, weakUlLimitType, weakLlLimitType, eventCountLimit, eventCountLimitByTarget);
                            nominalAndRuleEventBaseMap.Add(valRange, eventRule);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            return new EventRuleAndEvents(nominalAndRuleEventBaseMap, eventList, userTagSet, isRetuenEventsData
                                , isSectionExist, isAddAdditionalData, sectionName);
                        }
                        break;
                    default:
                        break;
                }
            } while (reader.Read());

            return null;
        }

        /// <summary>
        /// Collects interval limits for each NominalRangesAndPhaseNum block inside a Rule, keyed by
        /// the block's nominal range and phases. It returns the assembled rule on the Rule end tag,
        /// or null if input ends first. At least one block must appear, because First() on an empty
        /// map throws InvalidOperationException.
        /// </summary>
        private static StatisticRuleAndParams ParseIntervalStatisticRule(XmlReader reader,
            List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            Enums.ComplianceLimitTypeEnum complianceLimitType,
            Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToRefParamList)
        {
            // <ValRange LL-min,LL-max; UL-min, UL-max>
            var limitMapForAllChannels = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            var topologyToRefParamsMap = topologyToRefParamList;

            // These surface collections start as null and are passed by ref to every
            // AddIntervalRules call. Whatever the calls leave in them is used only for the
            // polynomial-limit constructor.
            List<string> surfaceNames = null;
            List<Expression> yPolynomials = null;
            List<List<Enums.SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitTypes = null;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "NominalRangesAndPhaseNum")
                        {
                            ComplianceNominalRangeAndPhases nominalRangeAndPhase = ParseNominalRangeAndPhase(reader);

                            // The final false selects the plain interval mode of AddIntervalRules;
                            // the by-target parser passes true.
                            Dictionary<ValRange, List<RuleStatistic>> nominalToRuleStaisticMap = AddIntervalRules(reader, complianceLimitType, ref surfaceNames, ref yPolynomials, ref surfaceRelativeToPolynomLimitTypes, false);
                            // Add throws if two blocks share an equal
                            // ComplianceNominalRangeAndPhases key.
                            limitMapForAllChannels.Add(nominalRangeAndPhase, nominalToRuleStaisticMap);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            // The limitless flag comes only from the nominal range of the first
                            // enumerated block and is applied to the whole rule.
                            bool isLimitLess = CheckNominalLimitless(limitMapForAllChannels.First().Key.ComplianceNominalRange);

                            StatisticRuleAndParams statisticRuleAndParams = null;
                            // Polynomial limits need the extra surface data, so they use the
                            // longer constructor; every other limit type uses the short one.
                            if (complianceLimitType != Enums.ComplianceLimitTypeEnum.PolynomLimit)
                            {
                                statisticRuleAndParams = new StatisticRuleAndParams(eventsToExclude,
                                    complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList, topologyToRefParamsMap);
                            }
                            else
                            {
                                statisticRuleAndParams = new StatisticRuleAndParams(eventsToExclude,
                                    complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList,
                                    surfaceNames, yPolynomials, surfaceRelativeToPolynomLimitTypes, topologyToRefParamsMap);
                            }
                            return statisticRuleAndParams;
                        }
                        break;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors the interval parser but passes true to AddIntervalRules for the by-target mode.
        /// Blocks are keyed by nominal range and phases in the same way. The result is returned on
        /// the Rule end tag, or null if input ends first.
        /// </summary>
        private static StatisticRuleAndParams ParseIntervalByTargetStatisticRule(XmlReader reader,
            List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            Enums.ComplianceLimitTypeEnum complianceLimitType,
            Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToRefParamList)
        {
            // <ValRange LL-min,LL-max; UL-min, UL-max>
            var limitMapForAllChannels = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            var topologyToRefParamsMap = topologyToRefParamList;

            List<string> surfaceNames = null;
            List<Expression> yPolynomials = null;
            List<List<Enums.SurfaceRelativeToPolynomLimitEnum>> surfaceRelativeToPolynomLimitTypes = null;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "NominalRangesAndPhaseNum")
                        {
                            ComplianceNominalRangeAndPhases nominalRangeAndPhase = ParseNominalRangeAndPhase(reader);

                            // Collected surface data is passed by ref in the same way as in the
                            // interval parser.
                            Dictionary<ValRange, List<RuleStatistic>> nominalToRuleStaisticMap = AddIntervalRules(reader, complianceLimitType, ref surfaceNames, ref yPolynomials, ref surfaceRelativeToPolynomLimitTypes, true);
                            limitMapForAllChannels.Add(nominalRangeAndPhase, nominalToRuleStaisticMap);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            // As in the interval parser, the limitless flag depends on the first
                            // block only, and an empty map throws here.
                            bool isLimitLess = CheckNominalLimitless(limitMapForAllChannels.First().Key.ComplianceNominalRange);

                            StatisticRuleAndParams statisticRuleAndParams = null;
                            if (complianceLimitType != Enums.ComplianceLimitTypeEnum.PolynomLimit)
                            {
                                statisticRuleAndParams = new StatisticRuleAndParams(eventsToExclude,
                                    complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList, topologyToRefParamsMap);
                            }
                            else
                            {
                                // In polynomial mode, null is passed in the polynomial position
                                // while surface names and relation types are still handed on.
                                statisticRuleAndParams = new StatisticRuleAndParams(eventsToExclude,
                                    complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList,
                                    surfaceNames, null, surfaceRelativeToPolynomLimitTypes, topologyToRefParamsMap);
                            }
                            return statisticRuleAndParams;
                        }
                        break;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads probability limits for each NominalRangesAndPhaseNum block through AddProbRules
        /// and returns the rule on the Rule end tag, or null if input ends first. The last argument
        /// fills the reference-parameter slot of the constructor. No polynomial branch exists here,
        /// whatever the limit type.
        /// </summary>
        private static StatisticRuleAndParams ParseProbStatisticRule(XmlReader reader,
            List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            Enums.ComplianceLimitTypeEnum complianceLimitType, Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap)
        {
            // <ValRange LL-min,LL-max; UL-min, UL-max>
            var limitMapForAllChannels = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name=="NominalRangesAndPhaseNum")
                        {
                            ComplianceNominalRangeAndPhases nominalRangeAndPhase = ParseNominalRangeAndPhase(reader);

                            // AddProbRules consumes the block's limit elements and returns the
                            // per-range rule lists.
                            Dictionary<ValRange, List<RuleStatistic>> nominalToRuleStaisticMap = AddProbRules(reader);
                            limitMapForAllChannels.Add(nominalRangeAndPhase, nominalToRuleStaisticMap);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            // The limitless flag is again taken from the first block, so at least
                            // one block is required.
                            bool isLimitLess = CheckNominalLimitless(limitMapForAllChannels.First().Key.ComplianceNominalRange);
                            return new StatisticRuleAndParams(eventsToExclude,
                                complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList, limitByMeasurePrmMap);
                        }
                        break;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the probability parser, except that the limits come from AddPriredorProbRules.
        /// </summary>
        private static StatisticRuleAndParams ParsePriredorProbStatisticRule(XmlReader reader,
            List<EventClass> eventsToExclude, Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
            Enums.ComplianceLimitTypeEnum complianceLimitType, Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap)
        {
            // <ValRange LL-min,LL-max; UL-min, UL-max>
            var limitMapForAllChannels = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
            // The reader loop and end-tag handling are the same as in the probability parser.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name== "NominalRangesAndPhaseNum")
                        {
                            ComplianceNominalRangeAndPhases nominalRangeAndPhase = ParseNominalRangeAndPhase(reader);

                            // AddPriredorProbRules fills the per-range limits for each block; the
                            // rest of the flow matches the probability parser.
                            Dictionary<ValRange, List<RuleStatistic>> nominalToRuleStaisticMap = AddPriredorProbRules(reader);
                            limitMapForAllChannels.Add(nominalRangeAndPhase, nominalToRuleStaisticMap);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Rule")
                        {
                            // An empty block map throws InvalidOperationException here, as in the
                            // other statistic parsers.
                            bool isLimitLess = CheckNominalLimitless(limitMapForAllChannels.First().Key.ComplianceNominalRange);
                            return new StatisticRuleAndParams(eventsToExclude,
                                complianceLimitType, isLimitLess, limitMapForAllChannels, topologyToParamList, limitByMeasurePrmMap);
                        }
                        break;
                    default:
                        break;
                }
            }
            return null;
        }
    }
}
