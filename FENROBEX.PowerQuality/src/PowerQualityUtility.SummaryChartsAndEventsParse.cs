/*
 * Reads the summary sections of a power-quality result XML stream with a forward-only XmlReader.
 * The sections are chart and text-field layouts for statistic and event pages, maps of interval
 * results and of rule column codes, event records, and per-parameter interval statistics for a
 * rule. Each method takes child elements in a fixed order through ReadElementString and finds
 * optional elements with MoveToContent plus a name check, so element order in the XML is part of
 * the contract. The methods share only the reader's position. Each stops at a specific sibling or
 * closing tag, and whether it consumes that tag decides where the caller's next read begins.
 */
namespace FENROBEX.PowerQuality
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Xml;
    using Data;
    using Data.Common;
    using Data.Common.Units;
    using Data.Configurations;
    using Data.Configurations.Enums;
    using Data.Events;
    using Data.Events.Enums;
    using Data.Measurements;
    using Data.Measurements.Enums;
    using Data.PowerQuality.Enums;
    using Enums;
    using Results;
    using Rules;
    using Translator;

    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Collects chart and text-field descriptions for a statistic summary, in document order.
        /// It stops at a Rule or TimeRangeSummary start tag, which it leaves unread for the caller,
        /// or at the Charts closing tag, which it steps past. Each Chart becomes a
        /// StatisticChartSummaryInfo or StatisticsChartSummaryInfo depending on its type, and each
        /// TxtField becomes a TxtFieldSummaryInfo. If the stream ends first, whatever was collected
        /// is returned.
        /// </summary>
        private static List<UIElementSummaryInfo> ParseStatisticChartInfoSummary(XmlReader reader)
        {
            var chartsList = new List<UIElementSummaryInfo>();

            // A do-while examines the node the reader already sits on before the first Read. If
            // the caller leaves the reader on the first Chart start tag, a plain while loop would
            // step past it and lose that chart.
            do
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.Chart.ToString())
                        {
                            // ReadStartElement consumes the Chart tag. The next three reads
                            // require ChartType, ChartTitle and ShortChartTitle in exactly this
                            // order and throw XmlException if another element comes first.
                            reader.ReadStartElement();
                            ChartTypeEnum chartType;
                            // If the text is not a ChartTypeEnum name, TryParse returns false and
                            // chartType becomes the enum's default value. The chart is still built
                            // and follows whichever branch below matches that value.
                            Enum.TryParse(reader.ReadElementString(ResultProperty.ChartType.ToString()), out chartType);
                            var chartTitle = reader.ReadElementString(ResultProperty.ChartTitle.ToString());

                            var shortChartTitle = reader.ReadElementString(ResultProperty.ShortChartTitle.ToString());
                            var isOnlyForReport = false;
                            // MoveToContent skips whitespace so that reader.Name reflects the next
                            // element. Without it, a whitespace node has an empty name, an
                            // optional element present in the XML is missed, and the next required
                            // read then rejects it.
                            reader.MoveToContent();
                            if (reader.Name == ResultProperty.IsOnlyForReport.ToString())
                            {
                                isOnlyForReport = bool.Parse(reader.ReadElementString(ResultProperty.IsOnlyForReport.ToString()));
                            }

                            reader.MoveToContent();
                            // Spectrum charts default to IncludeFlaggedData and every other type
                            // to NotDefined. An explicit HarmonicChartMinMaxType element overrides
                            // this, and an unparseable one falls back to IncludeFlaggedData
                            // whatever the chart type. The value is stored only on charts built by
                            // the first branch below.
                            var harmonicChartMinMaxType = HarmonicChartMinMaxEnum.NotDefined;
                            if (chartType == ChartTypeEnum.Spectrum)
                            {
                                harmonicChartMinMaxType = HarmonicChartMinMaxEnum.IncludeFlaggedData;
                            }
                            if (reader.Name == ResultProperty.HarmonicChartMinMaxType.ToString())
                            {
                                // TryParse overwrites harmonicChartMinMaxType with the enum
                                // default on failure, so the assignment inside this block is what
                                // restores IncludeFlaggedData.
                                if (!Enum.TryParse(reader.ReadElementString(ResultProperty.HarmonicChartMinMaxType.ToString()), out harmonicChartMinMaxType))
                                {
                                    harmonicChartMinMaxType = HarmonicChartMinMaxEnum.IncludeFlaggedData;
                                }
                            }
                            // isAllRulesLimits stays true and limitRuleIDList stays null unless
                            // the chart says otherwise; the Static and Statistic branches do not
                            // read either.
                            var isAllRulesLimits = true;
                            List<Int16> limitRuleIDList = null;
                            reader.MoveToContent();
                            // Every chart type except Static and Statistic takes this path,
                            // including a chart whose type name failed to parse, unless the enum
                            // default is one of those two.
                            if (chartType != ChartTypeEnum.Static && chartType != ChartTypeEnum.Statistic)
                            {
                                if (reader.Name.Equals(ResultProperty.IsChartContainAllRulesLimits.ToString()))
                                {
                                    isAllRulesLimits = bool.Parse(
                                        reader.ReadElementString(ResultProperty.IsChartContainAllRulesLimits.ToString()));
                                    // The rule ID list is read only when the flag is false. For
                                    // example, "3,7,12" becomes the shorts 3, 7 and 12.
                                    // short.Parse throws on an empty entry, so "3,,7" or an empty
                                    // element fails the whole parse.
                                    if (!isAllRulesLimits)
                                    {
                                        reader.MoveToContent();
                                        if (reader.Name.Equals(ResultProperty.RuleIDList.ToString()))
                                        {
                                            limitRuleIDList = new List<short>();
                                            foreach (var str in reader.ReadElementString(ResultProperty.RuleIDList.ToString()).Split(','))
                                            {
                                                limitRuleIDList.Add(short.Parse(str));
                                            }
                                        }
                                    }
                                }

                                var msrPrmList = new List<MeasurementParameterBase>();
                                // ParameterCollectionA is required at this point; if another
                                // element comes next, the read inside TryReadParameters throws.
                                TryReadParameters(reader, ref msrPrmList);

                                MeasurementParameterBase parameterB = null;
                                List<string> polynomList = null;
                                // ScatterParameters charts require a ParameterB element right
                                // after the parameter collection and may carry an optional
                                // comma-separated PolynomCollection. For other chart types,
                                // parameterB and polynomList stay null.
                                if (chartType == ChartTypeEnum.ScatterParameters)
                                {
                                    polynomList = new List<string>();
                                    parameterB = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(
                                        reader.ReadElementString(ResultProperty.ParameterB.ToString()), FENROBEXType.REAL4, null,
                                        true);
                                    reader.MoveToContent();
                                    if (reader.Name == ResultProperty.PolynomCollection.ToString())
                                    {
                                        foreach (var str in reader.ReadElementString(ResultProperty.PolynomCollection.ToString()).Split(','))
                                        {
                                            // Polynomial entries are kept as raw strings; no
                                            // number parsing happens here.
                                            polynomList.Add(str);
                                        }
                                    }

                                }
                                // Positions the reader on the next content node so the
                                // AxisYHighLimit check sees an element name rather than
                                // whitespace.
                                reader.MoveToContent();
                                var chartInfo = new StatisticChartSummaryInfo(chartType, isOnlyForReport, isAllRulesLimits,
                                    limitRuleIDList, msrPrmList, parameterB);
                                chartInfo.HarmonicChartMinMaxType = harmonicChartMinMaxType;
                                chartsList.Add(chartInfo);

                                chartInfo.PolynomList = polynomList;
                                chartInfo.ChartTitleCode = chartTitle;
                                chartInfo.ShortChartTitleCode = shortChartTitle;

                                // The axis limits come as a pair: once AxisYHighLimit is present,
                                // AxisYLowLimit must follow it directly. Both are parsed with the
                                // invariant culture, so "12.5" reads as 12.5 in any locale.
                                if (reader.Name == ResultProperty.AxisYHighLimit.ToString())
                                {
                                    var yAxisHigh = reader.ReadElementString(ResultProperty.AxisYHighLimit.ToString());
                                    var yAxisLow = reader.ReadElementString(ResultProperty.AxisYLowLimit.ToString());
                                    chartInfo.AxisYHighLimit = float.Parse(yAxisHigh, CultureInfo.InvariantCulture);
                                    chartInfo.AxisYLowLimit = float.Parse(yAxisLow, CultureInfo.InvariantCulture);
                                }
                            }
                            else if (chartType == ChartTypeEnum.Statistic)
                            {
                                // Statistic charts read a fixed sequence with no optional parts:
                                // the parameter collection, NumberOFRanges, PercentileHigh,
                                // PercentileLow, AutoDetectMinMax, HighRange, LowRange, AutoRound,
                                // IncludeFlaggedData and StatisticsMode. A missing or reordered
                                // element throws.
                                var msrPrmList = new List<MeasurementParameterBase>();
                                TryReadParameters(reader, ref msrPrmList);

                                // uint.Parse rejects a negative count such as "-1" with an
                                // OverflowException.
                                var numberOfRanges = uint.Parse(reader.ReadElementString(ResultProperty.NumberOFRanges.ToString()));

                                // These float values are parsed with the invariant culture, so a
                                // decimal point is expected regardless of locale.
                                var highOutLiersLimit =
                                    float.Parse(reader.ReadElementString(ResultProperty.PercentileHigh.ToString()), CultureInfo.InvariantCulture);
                                var lowOutLiersLimit =
                                    float.Parse(reader.ReadElementString(ResultProperty.PercentileLow.ToString()), CultureInfo.InvariantCulture);
                                var autoDetectMinMax =
                                    bool.Parse(reader.ReadElementString(ResultProperty.AutoDetectMinMax.ToString()));
                                var highGlobalRange = float.Parse(reader.ReadElementString(ResultProperty.HighRange.ToString()), CultureInfo.InvariantCulture);
                                var lowGlobalRange = float.Parse(reader.ReadElementString(ResultProperty.LowRange.ToString()), CultureInfo.InvariantCulture);
                                var autoRound = bool.Parse(reader.ReadElementString(ResultProperty.AutoRound.ToString()));
                                var includeFlaggedData = bool.Parse(
                                    reader.ReadElementString(ResultProperty.IncludeFlaggedData.ToString()));
                                StatisticsModeEnum statisticsMode;
                                // An unknown StatisticsMode name leaves statisticsMode at the enum
                                // default instead of failing.
                                Enum.TryParse(reader.ReadElementString(ResultProperty.StatisticsMode.ToString()), out statisticsMode);

                                reader.MoveToContent();
                                // The constructor takes each low value before its high
                                // counterpart, which is the reverse of the read order above.
                                var chartInfo = new StatisticsChartSummaryInfo(chartType, isOnlyForReport, numberOfRanges,
                                    lowOutLiersLimit, highOutLiersLimit, autoDetectMinMax,
                                    lowGlobalRange, highGlobalRange, autoRound, statisticsMode, includeFlaggedData) { MsrPrmsList = msrPrmList, ChartTitleCode = chartTitle, ShortChartTitleCode = shortChartTitle };
                                chartsList.Add(chartInfo);
                            }
                            else if (chartType == ChartTypeEnum.Static)
                            {
                                string staticTableHeader;
                                // BuildStaticTable reads from the current position and returns the
                                // header through its out parameter. Static charts get no
                                // parameters, rule limits or axis limits here.
                                var staticTable = BuildStaticTable(reader, out staticTableHeader);
                                var chartInfo = new StatisticChartSummaryInfo(chartType, isOnlyForReport);
                                chartsList.Add(chartInfo);
                                chartInfo.StaticTable = staticTable;
                                chartInfo.StaticTableHeader = staticTableHeader;
                                chartInfo.ChartTitleCode = chartTitle;
                                chartInfo.ShortChartTitleCode = shortChartTitle;
                            }
                        }
                        else if (reader.Name == ResultProperty.TxtField.ToString())
                        {
                            // A text field holds only a TxtCode and an optional IsOnlyForReport.
                            // Unlike a chart, a missing flag defaults to true.
                            reader.ReadStartElement();
                            var txtCode = reader.ReadElementString(ResultProperty.TxtCode.ToString());
                            var isOnlyForReport2 = true;
                            reader.MoveToContent();
                            if (reader.Name == ResultProperty.IsOnlyForReport.ToString())
                            {
                                isOnlyForReport2 = bool.Parse(reader.ReadElementString(ResultProperty.IsOnlyForReport.ToString()));
                            }
                            var txtfieldinfo = new TxtFieldSummaryInfo(txtCode, isOnlyForReport2);
                            chartsList.Add(txtfieldinfo);
                        }
                        else if (reader.Name == ResultProperty.Rule.ToString() ||
                                 reader.Name == ResultProperty.TimeRangeSummary.ToString())
                        {
                            // The Rule or TimeRangeSummary start tag is left unread so the
                            // caller's next parser begins on it.
                            return chartsList;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Charts.ToString())
                        {
                            // Read steps past the Charts closing tag so the caller continues after
                            // the section.
                            reader.Read();
                            return chartsList;
                        }
                        break;
                }
            } while (reader.Read());
            return chartsList;
        }

        /// <summary>
        /// Reads the required ParameterCollectionA element, splits it on commas and appends one
        /// REAL4 parameter per entry to the given list, keeping any entries already in it. An empty
        /// element still yields one entry, because splitting an empty string returns a single empty
        /// string, which is passed to the factory as is.
        /// </summary>
        private static void TryReadParameters(XmlReader reader, ref List<MeasurementParameterBase> msrPrmList)
        {
            var parameters = reader.ReadElementString(ResultProperty.ParameterCollectionA.ToString()).Split(',');
            foreach (var str in parameters)
            {
                msrPrmList.Add(MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(str, FENROBEXType.REAL4, null, true));
            }
        }

        /// <summary>
        /// Returns null when the next content is not an IntervalsResultsBasedOnDataExistance
        /// element. It returns an empty dictionary when the section exists but has no entries, so
        /// callers can tell an absent section from an empty one.
        /// </summary>
        private static Dictionary<TimeRangeInTicks, ComplianceResultEnum> ParseIntervalResultBasedOnDataExistanceMap(
            XmlReader reader)
        {
            Dictionary<TimeRangeInTicks, ComplianceResultEnum> parsedInfo = null;
            reader.MoveToContent();
            if (reader.Name == ResultProperty.IntervalsResultsBasedOnDataExistance.ToString())
            {
                parsedInfo = new Dictionary<TimeRangeInTicks, ComplianceResultEnum>();
                // Each element the loop lands on is read as the first of a StartTime, EndTime,
                // Result run of siblings; ReadElementString throws if the names or their order
                // differ.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Times arrive as whole tick counts parsed as long. Text with a
                            // decimal point throws FormatException.
                            var startTime = long.Parse(reader.ReadElementString(ResultProperty.StartTime.ToString()));
                            var endTime = long.Parse(reader.ReadElementString(ResultProperty.EndTime.ToString()));

                            ComplianceResultEnum result;
                            // An unrecognized result name maps to the enum default instead of
                            // throwing.
                            Enum.TryParse(reader.ReadElementString(ResultProperty.Result.ToString()), out result);
                            // Dictionary.Add throws ArgumentException when an entry's key equals
                            // an earlier one under TimeRangeInTicks equality.
                            parsedInfo.Add(new TimeRangeInTicks(startTime, endTime), result);
                            break;

                        case XmlNodeType.EndElement:
                            if (reader.Name == ResultProperty.IntervalsResultsBasedOnDataExistance.ToString())
                            {
                                // ReadEndElement consumes the section's closing tag, leaving the
                                // reader on whatever follows.
                                reader.ReadEndElement();
                                return parsedInfo;
                            }
                            break;
                    }
                }
            }
            return parsedInfo;
        }

        /// <summary>
        /// Mapping RuleID to ColumnCode into Dictionary.
        /// </summary>
        /// <param name="reader">Section reader.</param>
        /// <returns>Mapping of RuleID to ColumnCode</returns>
        private static Dictionary<int, string> ParseRuleIDColCodeMap(XmlReader reader)
        {
            // Follows the same contract as the interval map: null when the ColumnsCode section is
            // absent, and empty when it has no entries.
            Dictionary<int, string> parsedInfo = null;
            reader.MoveToContent();
            if (reader.Name == ResultProperty.ColumnsCode.ToString())
            {
                parsedInfo = new Dictionary<int, string>();
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Entries are RuleID and ColumnCode pairs in that order. A repeated
                            // rule ID makes Dictionary.Add throw, and a non-integer ID makes
                            // int.Parse throw.
                            var ruleId = int.Parse(reader.ReadElementString(ResultProperty.RuleID.ToString()));
                            var columnsCodes = reader.ReadElementString(ResultProperty.ColumnCode.ToString());
                            parsedInfo.Add(ruleId, columnsCodes);
                            break;

                        case XmlNodeType.EndElement:
                            if (reader.Name == ResultProperty.ColumnsCode.ToString())
                            {
                                reader.ReadEndElement();
                                return parsedInfo;
                            }
                            break;
                    }
                }
            }
            return parsedInfo;
        }

        /// <summary>
        /// Collects chart and text-field descriptions for an event summary. Unlike the statistic
        /// version, it calls Read before examining any node, so the node the reader starts on is
        /// skipped. It stops on a Rule start tag or on a Prm or Charts closing tag, consuming none
        /// of them.
        /// </summary>
        private static List<UIElementSummaryInfo> ParseEventChartInfoSummary(XmlReader reader)
        {
            var chartsList = new List<UIElementSummaryInfo>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.Chart.ToString())
                        {
                            reader.ReadStartElement();
                            var chartTypeStr = reader.ReadElementString(ResultProperty.ChartType.ToString());
                            var titleChart = reader.ReadElementString(ResultProperty.ChartTitle.ToString());

                            // ShortChartTitle is optional here and stays null when absent, whereas
                            // the statistic parser requires it.
                            string shortChartTitle = null;
                            reader.MoveToContent();
                            if (reader.Name == ResultProperty.ShortChartTitle.ToString())
                            {
                                shortChartTitle = reader.ReadElementString(ResultProperty.ShortChartTitle.ToString());
                            }

                            var isOnlyForReport = false;
                            reader.MoveToContent();
                            if (reader.Name == ResultProperty.IsOnlyForReport.ToString())
                            {
                                isOnlyForReport = bool.Parse(reader.ReadElementString(ResultProperty.IsOnlyForReport.ToString()));
                            }

                            var evntClsList = new List<EventClass>();
                            ChartTypeEnum chartType;
                            // An unparseable chart type becomes the enum default, and the chart is
                            // still created with that type.
                            Enum.TryParse(chartTypeStr, out chartType);
                            var chartInfo = new EventChartSummaryInfo(chartType, isOnlyForReport);
                            chartInfo.ChartTitleCode = titleChart;
                            chartInfo.ShortChartTitleCode = shortChartTitle;

                            // Static charts take their content from BuildStaticTable and do not
                            // have EventClassForChartList assigned here.
                            if (chartType != ChartTypeEnum.Static)
                            {
                                // EventClass is optional. When it is absent, the chart
                                // gets an empty class list rather than null.
                                reader.MoveToContent();
                                if (reader.Name == ResultProperty.EventClass.ToString())
                                {
                                    EventClass temp;
                                    // Each comma-separated entry is parsed on its own. An entry
                                    // that is not an EventClass name still adds the enum default,
                                    // so the list has one item per entry.
                                    foreach (var str in reader.ReadElementString(ResultProperty.EventClass.ToString()).Split(','))
                                    {
                                        Enum.TryParse(str, out temp);
                                        evntClsList.Add(temp);
                                    }
                                }

                                chartInfo.EventClassForChartList = evntClsList;

                                chartsList.Add(chartInfo);
                            }
                            else
                            {
                                string staticTableHeader;
                                var staticTable = BuildStaticTable(reader, out staticTableHeader);
                                chartInfo.StaticTableHeader = staticTableHeader;
                                chartInfo.StaticTable = staticTable;
                                chartsList.Add(chartInfo);
                            }
                        }
                        else if (reader.Name == ResultProperty.TxtField.ToString())
                        {
                            // Same text-field handling as the statistic parser, with
                            // IsOnlyForReport defaulting to true when absent.
                            reader.ReadStartElement();
                            var txtCode = reader.ReadElementString(ResultProperty.TxtCode.ToString());
                            var isOnlyForReport2 = true;
                            reader.MoveToContent();
                            if (reader.Name == ResultProperty.IsOnlyForReport.ToString())
                            {
                                isOnlyForReport2 = bool.Parse(reader.ReadElementString(ResultProperty.IsOnlyForReport.ToString()));
                            }
                            var txtfieldinfo = new TxtFieldSummaryInfo(txtCode, isOnlyForReport2);
                            chartsList.Add(txtfieldinfo);
                        }
                        else if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // Leaving the Rule start tag unread lets the caller parse the rule
                            // next.
                            return chartsList;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        // A Prm or Charts closing tag ends the section and is not consumed, so the
                        // caller's next read starts from it.
                        if (reader.Name == ResultProperty.Prm.ToString() ||
                            reader.Name == ResultProperty.Charts.ToString())
                        {
                            return chartsList;
                        }
                        break;
                }
            }
            return chartsList;
        }

        /// <summary>
        /// Reads EventData children until the EventsData closing tag, which it consumes. If the
        /// stream ends first, the events read so far are returned.
        /// </summary>
        private static List<EventsData> ParseEventsData(XmlReader reader)
        {
            var lstEventsInfo = new List<EventsData>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.EventData.ToString())
                        {
                            // ReadStartElement consumes the EventData start tag so ParseEventData
                            // begins on its first child.
                            reader.ReadStartElement();
                            var parsedInfo = ParseEventData(reader);
                            lstEventsInfo.Add(parsedInfo);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.EventsData.ToString())
                        {
                            reader.ReadEndElement();
                            return lstEventsInfo;
                        }
                        break;
                    default:
                        break;
                }
            }
            return lstEventsInfo;
        }
        /// <summary>
        /// Runs the same loop as ParseEventsData but ends on a Rule closing tag and leaves that tag
        /// unconsumed. It returns null instead of a partial list if the stream ends without that
        /// tag.
        /// </summary>
        private static List<EventsData> ParseEventRuleData(XmlReader reader)
        {
            var lstEventsInfo = new List<EventsData>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.EventData.ToString())
                        {
                            reader.ReadStartElement();
                            var parsedInfo = ParseEventData(reader);
                            lstEventsInfo.Add(parsedInfo);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            return lstEventsInfo;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads one event's children purely by position. ReadElementString without a name accepts
        /// whatever element comes next, so only order identifies each value. The expected order is
        /// index, optional EventDescription, start ticks, end ticks, magnitude, per-unit threshold,
        /// threshold tags, event class and optional EventAdditionalData.
        /// </summary>
        private static EventsData ParseEventData(XmlReader reader)
        {
            var eventIndex = long.Parse(reader.ReadElementString());

            // The two optional elements are recognised by name after MoveToContent; every other
            // value is taken from the next element whatever its name.
            reader.MoveToContent();
            string eventDescription = null;
            if (reader.Name == ResultProperty.EventDescription.ToString())
            {
                eventDescription = reader.ReadElementString();
            }

            var ticksStrt = long.Parse(reader.ReadElementString());
            var ticksEnd = long.Parse(reader.ReadElementString());
            // Magnitude and threshold use the invariant culture, so a comma decimal separator such
            // as "0,9" throws FormatException.
            var magnitude = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var perUnitThreshold = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var thresholdsString = reader.ReadElementString();
            var evntClassStr = reader.ReadElementString();
            string eventAdditionalView = null;
            reader.MoveToContent();
            if (reader.Name == ResultProperty.EventAdditionalData.ToString())
            {
                eventAdditionalView = reader.ReadElementString();
            }

            EventClass evntClass;
            Enum.TryParse(evntClassStr, out evntClass);
            var tagsSet = new HashSet<TagConfigEnum>();
            TagConfigEnum tag;
            // Tags are separated by '#'. A string naming the same tag twice yields one set entry
            // because the HashSet drops duplicates. An unrecognized or empty token, including the
            // single token from an empty string, adds the enum default.
            foreach (var str in thresholdsString.Split('#'))
            {
                Enum.TryParse(str, out tag);
                tagsSet.Add(tag);
            }

            return new EventsData(eventIndex, eventDescription, ticksStrt, ticksEnd, magnitude, perUnitThreshold, tagsSet, evntClass, eventAdditionalView);
        }

        /// <summary>
        /// Builds the compliance summary for an interval statistic rule. After the rule-wide
        /// data-available value, it reads one IntervalSummary per MeasureParam element, keyed by a
        /// parameter built from the element's Code attribute, until the Rule closing tag, which it
        /// leaves unconsumed. It returns null if the stream ends before that tag. The
        /// client-defined limits and presentation settings passed in go into every parameter's
        /// RuleLimit objects.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParseIntervalStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult,
                                                float dataAvailable, TimeRange ruleTimeRange,
                                                ComplianceLimitTypeEnum complianceLimitType,
                                                float lowLimitDefinedByClient, float highLimitDefinedByClient, RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            var globalDataAvailable = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var measure = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            // The Code attribute must be read here, while the reader is on the
                            // start tag; after ReadStartElement the attributes are no longer
                            // available.
                            var paramCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            ComplianceResultEnum intervalResult;
                            Enum.TryParse(reader.ReadElementString(), out intervalResult);
                            // A NOT_DEFINED minimum is stored as float.MaxValue instead of being
                            // parsed; any other text must be a valid invariant-culture float.
                            var intervalMin = float.MaxValue;
                            var intervalMinStr = reader.ReadElementString();
                            if (intervalMinStr != NOT_DEFINED)
                            {
                                intervalMin = float.Parse(intervalMinStr, CultureInfo.InvariantCulture);
                            }
                            var intervalAvg = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var dataIn = int.Parse(reader.ReadElementString());
                            var dataOut = int.Parse(reader.ReadElementString());
                            var missingData = int.Parse(reader.ReadElementString());
                            var flaggedData = int.Parse(reader.ReadElementString());
                            // This value is parsed and discarded. It must still be an integer, and
                            // reading it moves the next positional read onto the outlier rate.
                            int.Parse(reader.ReadElementString());
                            var outlierRate = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var averagePercentage = float.NaN;
                            // Only GlobalPercent and AveragePercentLimit rules carry an
                            // average-percentage element; for other limit types it stays NaN. An
                            // extra or missing element here shifts every later positional read by
                            // one.
                            if (complianceLimitType == ComplianceLimitTypeEnum.GlobalPercent || complianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                            {
                                averagePercentage = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            }


                            ComplianceResultEnum limitInterval;
                            Enum.TryParse(reader.ReadElementString(), out limitInterval);
                            var avgLowLimit = float.NaN;
                            var avgHighLimit = float.NaN;

                            // The average low and high limits are present only when the limit
                            // result is Violation. Otherwise they stay NaN and no elements are
                            // read for them.
                            if (limitInterval == ComplianceResultEnum.Violation)
                            {
                                var avgLowLimitString = reader.ReadElementString();
                                var avgHighLimitString = reader.ReadElementString();
                                avgLowLimit = float.Parse(avgLowLimitString, CultureInfo.InvariantCulture);
                                avgHighLimit = float.Parse(avgHighLimitString, CultureInfo.InvariantCulture);

                            }

                            var upperHighLimit = float.NaN;
                            var upperLowLimit = float.NaN;
                            // The two upper-average values are read for every limit type, high
                            // first, and come before the type-dependent part.
                            var upperAvgHighLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var upperAvgLowLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            List<string> polynomList = null;
                            // PolynomLimit rules replace the upper high and low limits with a
                            // comma-separated PolynomCollection, leaving both limits NaN in the
                            // RuleLimit objects. Every other limit type reads the two numbers
                            // instead.
                            if (complianceLimitType != ComplianceLimitTypeEnum.PolynomLimit)
                            {
                                upperHighLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                upperLowLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                polynomList = new List<string>();
                                foreach (var str in reader.ReadElementString(ResultProperty.PolynomCollection.ToString()).Split(','))
                                {
                                    polynomList.Add(str);
                                }
                            }
                            var highLimitObj = new RuleLimit(highLimitDefinedByClient, upperHighLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var lowLimitObj = new RuleLimit(lowLimitDefinedByClient, upperLowLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);

                            // IntervalSummary receives the limit-violation averages as high then
                            // low, while the XML supplies low then high.
                            var summary = new IntervalSummary(intervalResult, intervalMin, intervalAvg, upperAvgLowLimit, upperAvgHighLimit, limitInterval, avgHighLimit, avgLowLimit, dataIn, dataOut, missingData, averagePercentage, flaggedData, outlierRate, lowLimitObj, highLimitObj);
                            summary.PolynomList = polynomList;
                            var prmObj = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramCode, FENROBEXType.REAL4, null, true);
                            // Dictionary.Add throws if two MeasureParam elements produce equal
                            // parameter keys under MeasurementParameterBase equality.
                            measure.Add(prmObj, summary);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // The Rule closing tag is not consumed, so the caller's next read
                            // starts on it.
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, globalDataAvailable, ruleTimeRange, measure);
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same flow as ParseIntervalStatisticRule for rules that also have a target.
        /// Each MeasureParam additionally carries a target flag and a target rate, always has upper
        /// high and low limits, and adds a second pair of target limits. There is no
        /// PolynomCollection branch. The result holds an IntervalByTargetSummary per parameter, or
        /// is null if the stream ends before the Rule closing tag.
        /// </summary>
        private static ComplianceStatisticRuleSummary ParseIntervalByTargetStatisticRule(XmlReader reader, ComplianceResultEnum ruleResult,
                                                    float dataAvailable, TimeRange ruleTimeRange,
                                                    ComplianceLimitTypeEnum complianceLimitType,
                                                    float lowLimitDefinedByClient, float lowLimitDefinedByTarget, float highLimitDefinedByClient, float highLimitDefinedByTarget,
                                                    RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            var globalDataAvailable = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            var measure = new Dictionary<MeasurementParameterBase, StatisticSummary>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == ResultProperty.MeasureParam.ToString())
                        {
                            var paramCode = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();
                            ComplianceResultEnum intervalResult;
                            Enum.TryParse(reader.ReadElementString(), out intervalResult);
                            var intervalMin = float.MaxValue;
                            var intervalMinStr = reader.ReadElementString();
                            if (intervalMinStr != NOT_DEFINED)
                            {
                                intervalMin = float.Parse(intervalMinStr, CultureInfo.InvariantCulture);
                            }
                            var intervalAvg = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var dataIn = int.Parse(reader.ReadElementString());
                            var dataOut = int.Parse(reader.ReadElementString());
                            var missingData = int.Parse(reader.ReadElementString());
                            var flaggedData = int.Parse(reader.ReadElementString());
                            int.Parse(reader.ReadElementString());
                            var outlierRate = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            // The target flag and rate sit between the outlier rate and the
                            // optional average percentage, at the same position for every limit
                            // type.
                            var isTargetSet = int.Parse(reader.ReadElementString());
                            var targetRate = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var averagePercentage = float.NaN;
                            if (complianceLimitType == ComplianceLimitTypeEnum.GlobalPercent || complianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                            {
                                averagePercentage = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            }

                            ComplianceResultEnum limitInterval;
                            Enum.TryParse(reader.ReadElementString(), out limitInterval);
                            var avgLowLimit = float.NaN;
                            var avgHighLimit = float.NaN;

                            if (limitInterval == ComplianceResultEnum.Violation)
                            {
                                var avgLowLimitString = reader.ReadElementString();
                                var avgHighLimitString = reader.ReadElementString();
                                avgLowLimit = float.Parse(avgLowLimitString, CultureInfo.InvariantCulture);
                                avgHighLimit = float.Parse(avgHighLimitString, CultureInfo.InvariantCulture);

                            }

                            var upperHighLimit = float.NaN;
                            var upperLowLimit = float.NaN;
                            var upperTargetHighLimit = float.NaN;
                            var upperTargetLowLimit = float.NaN;

                            // Six limits are read unconditionally for every limit type, including
                            // PolynomLimit: upper-average high and low, then upper high and low,
                            // then target high and low.
                            var upperAvgHighLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            var upperAvgLowLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            upperHighLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            upperLowLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            upperTargetHighLimit = float.NaN;
                            upperTargetLowLimit = float.NaN;

                            upperTargetHighLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                            upperTargetLowLimit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                            var highLimitObj = new RuleLimit(highLimitDefinedByClient, upperHighLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var lowLimitObj = new RuleLimit(lowLimitDefinedByClient, upperLowLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            // The target limit objects pair the target-defined values passed in
                            // with the target limits read from the XML, using the same limit type
                            // and presentation settings as the ordinary pair.
                            var highLimitTargetObj = new RuleLimit(highLimitDefinedByTarget, upperTargetHighLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);
                            var lowLimitTargetObj = new RuleLimit(lowLimitDefinedByTarget, upperTargetLowLimit, complianceLimitType, ruleLimitTypeForPresentation, ruleLimitTypeForChart);

                            var summary = new IntervalByTargetSummary(intervalResult, intervalMin, intervalAvg, upperAvgLowLimit,
                                upperAvgHighLimit, limitInterval, avgHighLimit, avgLowLimit, dataIn, dataOut,
                                missingData, averagePercentage, flaggedData, outlierRate, isTargetSet, targetRate,
                                lowLimitObj, highLimitObj, lowLimitTargetObj, highLimitTargetObj);

                            var prmObj = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramCode, FENROBEXType.REAL4, null, true);
                            measure.Add(prmObj, summary);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            return new ComplianceStatisticRuleSummary(ruleResult, dataAvailable, globalDataAvailable, ruleTimeRange, measure);
                        }
                        break;
                }
            }
            return null;
        }

    }
}
