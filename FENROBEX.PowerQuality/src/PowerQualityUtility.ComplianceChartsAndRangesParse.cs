/*
 * Turns XML configuration read through a forward-only XmlReader into chart and text-field
 * descriptors, compliance-limit parameter maps, report settings and value ranges, and writes a
 * compliance summary back out as an XML string. Each parser expects the reader at a set element,
 * consumes a fixed sequence of child elements and leaves the reader after the block it owns, so
 * callers must invoke them in document order. Optional elements are detected by peeking at
 * reader.Name after MoveToContent and are only recognised in the order the code checks them.
 * Topology blocks share one pattern: a Topology element holding the topology name, followed by a
 * sibling element holding a comma-separated parameter list. Comma-separated strings are split and
 * converted token by token, and failed enum conversions fall back to the enum's default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Builds an ordered list that mixes ChartInfo and TxtFieldInfo entries in the order their
        /// Chart and TxtField elements appear inside Charts. The result is empty, never null, when
        /// the reader is not on Charts or Charts is an empty element.
        /// </summary>
        private static List<UIElementInfo> ParseChartInfo(XmlReader reader)
        {
            List<UIElementInfo> chartsInfo = new List<UIElementInfo>();

            // MoveToContent skips whitespace, comments and the declaration so that reader.Name is
            // the name of the first real element.
            reader.MoveToContent();
            if (reader.Name == Property.Charts.ToString() && !reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // Elements other than Chart and TxtField are skipped, and the loop returns once it
                // sees the closing Charts tag.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:

                            if (reader.Name == Property.Chart.ToString())
                            {
                                // Consumes the Chart start tag; ChartType and ChartTitle must
                                // follow as the first two children, because ReadElementString with
                                // a name throws XmlException when the next element has a different
                                // name.
                                reader.ReadStartElement();

                                ChartInfo chartInfo = null;
                                ChartTypeEnum chartType;
                                // The TryParse result is ignored, so unrecognised chart-type text
                                // leaves chartType at the enum's default value and the chart is
                                // then routed by that value.
                                Enum.TryParse<ChartTypeEnum>(reader.ReadElementString(Property.ChartType.ToString()), out chartType);
                                string chartTitle = reader.ReadElementString(Property.ChartTitle.ToString());

                                // After ReadElementString the reader may sit on whitespace;
                                // MoveToContent moves it onto the next element so the name check
                                // below sees a real element.
                                reader.MoveToContent();
                                bool isOnlyForReport = false;
                                if (reader.Name.Equals(Property.IsOnlyForReport.ToString()))
                                {
                                    // Boolean.Parse accepts only "true" or "false", in any case
                                    // and with surrounding whitespace; any other text throws
                                    // FormatException and stops the whole parse.
                                    isOnlyForReport = Boolean.Parse(reader.ReadElementString(Property.IsOnlyForReport.ToString()));
                                }

                                string shortChartTitle = null;
                                // ShortChartTitle is only looked for when the chart is not
                                // report-only; otherwise shortChartTitle stays null.
                                if (!isOnlyForReport)
                                {

                                    if (reader.Name.Equals(Property.ShortChartTitle.ToString()))
                                    {
                                        shortChartTitle = reader.ReadElementString(Property.ShortChartTitle.ToString());
                                    }
                                }

                                // Defaults apply when the optional elements are absent: the chart
                                // shows the limits of every rule, and rulesCodeList stays null.
                                bool isChartIncludeAllRulesLimies = true;
                                List<short> rulesCodeList = null;


                                // These five chart types share one layout: optional harmonic
                                // min/max mode, rule-limit selection, parameter source, Y-axis
                                // limits and, for Statistic, a statistics block.
                                if (chartType == ChartTypeEnum.ParametersChart || chartType == ChartTypeEnum.Spectrum || chartType == ChartTypeEnum.PriredorSpectrum || chartType == ChartTypeEnum.Statistic || chartType == ChartTypeEnum.ScatterParameters)
                                {
                                    // Only Spectrum starts at IncludeFlaggedData; the other four
                                    // types keep NotDefined unless the element is present.
                                    HarmonicChartMinMaxEnum harmonicChartMinMax = HarmonicChartMinMaxEnum.NotDefined;
                                    if (chartType == ChartTypeEnum.Spectrum)
                                    {
                                        //set default value for spectrum
                                        harmonicChartMinMax = HarmonicChartMinMaxEnum.IncludeFlaggedData;
                                    }
                                    reader.MoveToContent();
                                    if (reader.Name.Equals(Property.HarmonicChartMinMaxType.ToString()))
                                    {
                                        // For any of the five types, text that does not parse as
                                        // HarmonicChartMinMaxEnum falls back to IncludeFlaggedData
                                        // rather than NotDefined.
                                        if (!Enum.TryParse<HarmonicChartMinMaxEnum>(reader.ReadElementString(Property.HarmonicChartMinMaxType.ToString()), out harmonicChartMinMax))
                                        {
                                            harmonicChartMinMax = HarmonicChartMinMaxEnum.IncludeFlaggedData;
                                        }
                                        reader.MoveToContent();
                                    }


                                    reader.MoveToContent();

                                    if (reader.Name.Equals(Property.IsChartIncludeAllRulesLimits.ToString()))
                                    {
                                        isChartIncludeAllRulesLimies = Boolean.Parse(reader.ReadElementString(Property.IsChartIncludeAllRulesLimits.ToString()));

                                        // RuleCodeList is read only when
                                        // IsChartIncludeAllRulesLimits is false; when the flag is
                                        // true, a RuleCodeList that follows is not consumed here.
                                        if (isChartIncludeAllRulesLimies == false)
                                        {
                                            reader.MoveToContent();
                                            if (reader.Name.Equals(Property.RuleCodeList.ToString()))
                                            {

                                                // rulesCodeList becomes an empty list, not null,
                                                // once the element is present, even when its text is
                                                // empty.
                                                rulesCodeList = new List<short>();
                                                string[] rulesCodeStr = reader.ReadElementString(Property.RuleCodeList.ToString()).Split(',');

                                                //check the value is not empty and As first element               
                                                if (rulesCodeStr.First() != "")
                                                {
                                                    foreach (var codeStr in rulesCodeStr)
                                                    {
                                                        // Int16.Parse throws on a non-numeric token, on an
                                                        // empty token such as the middle of "3,,17", and on
                                                        // values outside -32768..32767.
                                                        rulesCodeList.Add(Int16.Parse(codeStr));
                                                    }
                                                }

                                            }
                                        }

                                    }

                                    // When IsTakeAllPrmsFromRules is absent, parameters are taken
                                    // from the rules and no topology blocks are read.
                                    bool isTakeAllPrmsFromRules = true;

                                    reader.MoveToContent();

                                    if (reader.Name.Equals(Property.IsTakeAllPrmsFromRules.ToString()))
                                    {
                                        isTakeAllPrmsFromRules = Boolean.Parse(reader.ReadElementString(Property.IsTakeAllPrmsFromRules.ToString()));
                                    }

                                    // With explicit parameters, a ParamsATopologies block must
                                    // come next, because ParseParamsByTopology starts with
                                    // ReadStartElement on that name and throws when it is missing.
                                    if (isTakeAllPrmsFromRules == false)
                                    {

                                        Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamAMap;

                                        Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamBMap = null;
                                        ParseParamsByTopology(reader, Property.ParamsATopologies, out topologyToParamAMap);
                                        List<string> polynomePolarityList = null;

                                        // Only ScatterParameters reads a second ParamBTopologies
                                        // block and an optional PolynomCollection; for other types
                                        // both stay null on the ChartInfo.
                                        if (chartType == ChartTypeEnum.ScatterParameters)
                                        {
                                            // For scatter charts the polynomial list is an empty
                                            // list, not null, even when PolynomCollection is
                                            // absent.
                                            polynomePolarityList = new List<string>();
                                            reader.MoveToContent();
                                            ParseParamsByTopology(reader, Property.ParamBTopologies, out topologyToParamBMap);

                                            reader.MoveToContent();

                                            if (reader.Name == Property.PolynomCollection.ToString())
                                            {
                                                // Polynomial tokens are stored as the raw split
                                                // strings with no trimming or numeric conversion, so
                                                // "a, b" keeps the leading space on " b".
                                                string[] polynomePolarityStr = reader.ReadElementString(Property.PolynomCollection.ToString()).Split(',');

                                                foreach (var polynomeStr in polynomePolarityStr)
                                                {
                                                    polynomePolarityList.Add(polynomeStr);
                                                }
                                            }
                                        }

                                        // This constructor overload takes the parsed topology map;
                                        // the else branch uses the overload that takes the
                                        // isTakeAllPrmsFromRules flag instead.
                                        chartInfo = new ChartInfo(chartType, isOnlyForReport, topologyToParamAMap, shortChartTitle, chartTitle, rulesCodeList, isChartIncludeAllRulesLimies);
                                        chartInfo.HarmonicChartMinMaxType = harmonicChartMinMax;
                                        chartInfo.TopologyToParamBMap = topologyToParamBMap;
                                        chartInfo.PolynomLimits = polynomePolarityList;
                                    }

                                    else
                                        chartInfo = new ChartInfo(chartType, isOnlyForReport, isTakeAllPrmsFromRules, shortChartTitle, chartTitle, rulesCodeList, isChartIncludeAllRulesLimies)
                                        { HarmonicChartMinMaxType = harmonicChartMinMax };



                                    // The Y-axis limits are optional; AxisYLowLimit is only seen
                                    // after AxisYHighLimit or when the high limit is absent,
                                    // because the checks run once in this order.
                                    reader.MoveToContent();

                                    if (reader.Name.Equals(Property.AxisYHighLimit.ToString()))
                                    {
                                        string axisYHighLimitStr = reader.ReadElementString(Property.AxisYHighLimit.ToString());
                                        // Invariant culture makes "12.5" parse the same on every
                                        // machine locale; text that is not a number throws
                                        // FormatException.
                                        chartInfo.AxisYHighLimit = float.Parse(axisYHighLimitStr, System.Globalization.CultureInfo.InvariantCulture);
                                        reader.MoveToContent();
                                    }

                                    if (reader.Name.Equals(Property.AxisYLowLimit.ToString()))
                                    {
                                        string axisYLowLimitStr = reader.ReadElementString(Property.AxisYLowLimit.ToString());
                                        chartInfo.AxisYLowLimit = float.Parse(axisYLowLimitStr, System.Globalization.CultureInfo.InvariantCulture);
                                        reader.MoveToContent();
                                    }

                                    // Statistic charts read their optional settings in a fixed
                                    // order: NumberOfRanges, MinimumValue, MaximumValue,
                                    // AutoDetectMinMax, AutoRound, IncludeFlaggedData,
                                    // PercentageLow, PercentageHigh, StatisticalMode.
                                    if (chartType == ChartTypeEnum.Statistic)
                                    {
                                        StatisticsChartInfo statisticsChartInfo = new StatisticsChartInfo();

                                        if (reader.Name.Equals(Property.NumberOfRanges.ToString()))
                                        {
                                            // UInt32.Parse throws on negative or non-numeric text;
                                            // accepted values are clamped into 10..50, so 4
                                            // becomes 10, 80 becomes 50 and 25 stays 25.
                                            uint numOfRanges = UInt32.Parse(reader.ReadElementString(Property.NumberOfRanges.ToString()));

                                            uint minRanges = 10;
                                            uint maxRanges = 50;

                                            if (numOfRanges < minRanges)
                                                statisticsChartInfo.NumberOFRanges = minRanges;
                                            else if (numOfRanges > maxRanges)
                                                statisticsChartInfo.NumberOFRanges = maxRanges;
                                            else
                                                statisticsChartInfo.NumberOFRanges = numOfRanges;

                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.MinimumValue.ToString()))
                                        {
                                            float minValue;
                                            // Unparseable text turns the minimum into
                                            // float.MinValue, leaving the lower bound open.
                                            if (float.TryParse(reader.ReadElementString(Property.MinimumValue.ToString()), out minValue))
                                                statisticsChartInfo.MinimumValue = minValue;
                                            else
                                                statisticsChartInfo.MinimumValue = float.MinValue;

                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.MaximumValue.ToString()))
                                        {
                                            float maxValue;
                                            // Unparseable text turns the maximum into
                                            // float.MaxValue, leaving the upper bound open.
                                            if (float.TryParse(reader.ReadElementString(Property.MaximumValue.ToString()), out maxValue))
                                                statisticsChartInfo.MaximumValue = maxValue;
                                            else
                                                statisticsChartInfo.MaximumValue = float.MaxValue;

                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.AutoDetectMinMax.ToString()))
                                        {
                                            bool autoDetect;
                                            // Unparseable text falls back to automatic min/max
                                            // detection.
                                            if (Boolean.TryParse(reader.ReadElementString(Property.AutoDetectMinMax.ToString()), out autoDetect))
                                                statisticsChartInfo.AutoDetecetMinMax = autoDetect;
                                            else
                                                statisticsChartInfo.AutoDetecetMinMax = true;

                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.AutoRound.ToString()))
                                        {
                                            bool autoRound;
                                            // Unparseable text falls back to no automatic
                                            // rounding.
                                            if (Boolean.TryParse(reader.ReadElementString(Property.AutoRound.ToString()), out autoRound))
                                                statisticsChartInfo.AutoRound = autoRound;

                                            else
                                                statisticsChartInfo.AutoRound = false;

                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.IncludeFlaggedData.ToString()))
                                        {
                                            string flaggedDataStr = reader.ReadElementString(Property.IncludeFlaggedData.ToString());
                                            // Unlike the other statistics flags, this uses
                                            // Boolean.Parse, so text other than "true" or "false"
                                            // throws instead of falling back.
                                            statisticsChartInfo.IncludeFlaggedData = Boolean.Parse(flaggedDataStr);
                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.PercentageLow.ToString()))
                                        {
                                            string percentageLowStr = reader.ReadElementString(Property.PercentageLow.ToString());
                                            // This parse, like the axis limits, uses the invariant
                                            // culture, so the decimal separator does not depend on
                                            // the machine locale.
                                            statisticsChartInfo.PercentageLow = float.Parse(percentageLowStr, System.Globalization.CultureInfo.InvariantCulture);
                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.PercentageHigh.ToString()))
                                        {
                                            string percentageHighStr = reader.ReadElementString(Property.PercentageHigh.ToString());
                                            statisticsChartInfo.PercentageHigh = float.Parse(percentageHighStr, System.Globalization.CultureInfo.InvariantCulture);
                                            reader.MoveToContent();
                                        }
                                        if (reader.Name.Equals(Property.StatisticalMode.ToString()))
                                        {
                                            StatisticsModeEnum mode;
                                            // Unrecognised mode text falls back to
                                            // StatisticsModeEnum.Range.
                                            if (Enum.TryParse<StatisticsModeEnum>(reader.ReadElementString(Property.StatisticalMode.ToString()), out mode)) //if we gets enum from string , we parse it, else use default
                                                statisticsChartInfo.Mode = mode;
                                            else
                                                statisticsChartInfo.Mode = StatisticsModeEnum.Range;

                                            reader.MoveToContent();
                                        }

                                        // The statistics object is attached even when none of its
                                        // elements were present, so Statistic charts always carry
                                        // one.
                                        chartInfo.StatisticsChart = statisticsChartInfo;

                                    }
                                    // Every chart of the five parameter types is added once its
                                    // optional elements are consumed.
                                    chartsInfo.Add(chartInfo);
                                }

                                else if (chartType == ChartTypeEnum.Static)
                                {

                                    string tableHeaderTxt;

                                    // BuildStaticTable consumes everything up to and including the
                                    // closing Chart tag, so this branch reads no further Chart
                                    // children.
                                    DataTable table = BuildStaticTable(reader, out tableHeaderTxt);
                                    chartInfo = new ChartInfo(chartType, isOnlyForReport, tableHeaderTxt, chartTitle, table);

                                    chartsInfo.Add(chartInfo);

                                }
                                else
                                {
                                    // Every remaining chart type is event-based; eventsToDisplay
                                    // stays null when ChartEvents is absent.
                                    List<EventClass> eventsToDisplay = null;

                                    reader.MoveToContent();

                                    if (reader.Name == Property.ChartEvents.ToString())
                                    {
                                        string[] events = reader.ReadElementString(Property.ChartEvents.ToString()).Split(',');
                                        eventsToDisplay = new List<EventClass>();
                                        foreach (var eventStr in events)
                                        {
                                            EventClass eventClass;
                                            // TryParse sets eventClass to the enum's default value
                                            // when a token does not parse, and that value is still
                                            // added, so the list always has one entry per
                                            // comma-separated token.
                                            Enum.TryParse<EventClass>(eventStr, out eventClass);
                                            eventsToDisplay.Add(eventClass);
                                        }
                                    }

                                    chartInfo = new ChartInfo(chartType, isOnlyForReport, eventsToDisplay, shortChartTitle, chartTitle);


                                    chartsInfo.Add(chartInfo);

                                }



                            }

                            else if (reader.Name == Property.TxtField.ToString())
                            {
                                // A TxtField needs a TxtCode child first; ReadElementString with a
                                // name throws if another element comes first.
                                reader.ReadStartElement();
                                string txtCode = reader.ReadElementString(Property.TxtCode.ToString());

                                reader.MoveToContent();
                                // A text field defaults to report-only, the opposite of the chart
                                // default above.
                                bool isTxtForReport = true;

                                if (reader.Name.Equals(Property.IsOnlyForReport.ToString()))
                                {
                                    isTxtForReport = Boolean.Parse(reader.ReadElementString(Property.IsOnlyForReport.ToString()));
                                }

                                TxtFieldInfo txtField = new TxtFieldInfo(txtCode, isTxtForReport);

                                // Text fields go into the same list as charts, keeping their
                                // position relative to the charts.
                                chartsInfo.Add(txtField);
                            }
                            break;

                        case XmlNodeType.EndElement:
                            // Closing Chart and TxtField tags also arrive here and are skipped;
                            // only the closing Charts tag ends the parse.
                            if (reader.Name == Property.Charts.ToString())
                            {
                                return chartsInfo;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // Reached when the reader was not on a non-empty Charts element, or when the input
            // ended before the closing Charts tag.
            return chartsInfo;
        }

        /// <summary>
        /// Reads the body of a Static chart into a DataTable of string columns and returns the last
        /// TableHeader text through tableHeaderTxt, or an empty string if none appears. Stops after
        /// the closing Chart tag or at the end of the input.
        /// </summary>
        private static DataTable BuildStaticTable(XmlReader reader, out string tableHeaderTxt)
        {
            DataTable tb = new DataTable();
            // i counts rows that finished without an exception; columns are only created while it
            // is 0, so the first row fixes the column count.
            int i = 0;
            tableHeaderTxt = String.Empty;
            while (reader.Read())
            {

                // Ending on the closing Chart tag leaves the reader there, so ParseChartInfo's
                // loop continues with the next sibling.
                if (reader.Name == Property.Chart.ToString() && reader.NodeType == XmlNodeType.EndElement)
                    break;

                // An exception raised while handling one Row or TableHeader element is caught and
                // ignored, and reading continues with the next node.
                try
                {
                    if (reader.Name.Equals(Property.Row.ToString()) && reader.IsStartElement())
                    {

                        string[] rowStr = reader.ReadElementString(Property.Row.ToString()).Split(',');
                        DataRow row = tb.NewRow();
                        // The row joins the table before its cells are filled, so a row that
                        // throws part-way stays in the table with only its earlier cells set.
                        tb.Rows.Add(row);
                        for (int j = 0; j < rowStr.Count(); j++)
                        {
                            // For a first row "A,B,C" this creates col0, col1 and col2; a later
                            // row with four cells throws at row[3] and keeps its first three.
                            if (i == 0)
                                tb.Columns.Add("col" + j.ToString(), typeof(string));

                            row[j] = rowStr[j];
                        }

                        i++;
                    }
                    else if (reader.Name.Equals(Property.TableHeader.ToString()) && reader.IsStartElement())
                    {
                        // Each TableHeader overwrites the previous one, so the last header inside
                        // the chart wins.
                        tableHeaderTxt = (reader.ReadElementString(Property.TableHeader.ToString()));
                    }
                }
                catch (Exception)
                { }



            }

            return tb;
        }

        /// <summary>
        /// Produces the topology-to-parameters map used by dynamic percentage limits and null for
        /// the other limit types. The reader must be on the element that wraps the Topology pairs.
        /// </summary>
        private static void ParseComplianceLimit(XmlReader reader, ComplianceLimitTypeEnum complianceLimitType, out Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap)
        {
            limitByMeasurePrmMap = null;

            switch (complianceLimitType)
            {

                // These limit types carry no nested data: the reader is not moved and the map
                // stays null, as it also does for any enum value not listed here.
                case ComplianceLimitTypeEnum.NominalPercentLimit:
                case ComplianceLimitTypeEnum.AveragePercentLimit:
                case ComplianceLimitTypeEnum.ConstLimit:
                    break;

                case ComplianceLimitTypeEnum.DynamicPercentLimit:
                    // ReadStartElement without a name consumes whatever start tag the reader is
                    // on, then the loop walks its Topology and parameter-list pairs.
                    reader.ReadStartElement();

                    limitByMeasurePrmMap = new Dictionary<TopologyEnum, List<MeasurementParameterBase>>();

                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (reader.Name == Property.Topology.ToString())
                                {
                                    TopologyEnum currentTopology;
                                    // The Topology text gives the key, and the next sibling
                                    // element, whatever its name, gives the comma-separated
                                    // parameters; unparseable topology text becomes the enum's
                                    // default value.
                                    Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out currentTopology);

                                    string[] measurePrms = reader.ReadElementString().Split(',');
                                    List<MeasurementParameterBase> measurementParamsList = new List<MeasurementParameterBase>();



                                    for (int i = 0, count = measurePrms.Length; i < count; i++)
                                    {
                                        // The factory returns a list for each token, so one token
                                        // can add several parameters to the topology's list.
                                        List<MeasurementParameterBase> measurementPrms = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(measurePrms[i]);
                                        measurementParamsList.AddRange(measurementPrms);
                                    }

                                    // Dictionary.Add throws ArgumentException if two Topology
                                    // entries resolve to the same enum value, including two that
                                    // both failed to parse.
                                    limitByMeasurePrmMap.Add(currentTopology, measurementParamsList);

                                }

                                break;

                            case XmlNodeType.EndElement:
                                // The closing ReferancePrmsLimit tag ends the block;
                                // ReadEndElement consumes it so the caller continues after the
                                // block.
                                if (reader.Name == Property.ReferancePrmsLimit.ToString())
                                {
                                    reader.ReadEndElement();
                                    return;
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    break;
            }


        }


        /// <summary>
        /// Converts the comma-separated eventsToExclude string into event values, then reads a
        /// required Topologies block and an optional ReferancePrmsLimit block into two
        /// topology-to-parameter maps. The reference map is null unless that block is present.
        /// </summary>
        private static void ParseParamsAndExcludeEvents(XmlReader reader, string eventsToExclude, out List<EventClass> eventToExcludeList, out Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList, out Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToRefParamList)
        {


            eventToExcludeList = new List<EventClass>();
            topologyToParamList = new Dictionary<TopologyEnum, List<MeasurementParameterBase>>();
            topologyToRefParamList = null;

            // A null or empty string leaves the exclusion list empty rather than null.
            if (!string.IsNullOrEmpty(eventsToExclude))
            {
                string[] eventsToExcludeStr = eventsToExclude.Split(',');

                for (int i = 0, count = eventsToExcludeStr.Length; i < count; i++)
                {
                    EventClass e;
                    // A token that does not parse is still added, as the enum's default value.
                    Enum.TryParse<EventClass>(eventsToExcludeStr[i], out e);
                    eventToExcludeList.Add(e);
                }
            }

            // The reader must be on a Topologies start tag; ReadStartElement with a name throws
            // XmlException otherwise.
            reader.ReadStartElement(Property.Topologies.ToString());

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.Topology.ToString())
                        {
                            TopologyEnum currentTopology;

                            Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out currentTopology);


                            string[] measurePrms = reader.ReadElementString().Split(',');
                            List<MeasurementParameterBase> measurementParamsList = new List<MeasurementParameterBase>();

                            for (int i = 0, count = measurePrms.Length; i < count; i++)
                            {
                                List<MeasurementParameterBase> measurementPrms = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(measurePrms[i]);
                                measurementParamsList.AddRange(measurementPrms);
                            }

                            // A repeated topology throws ArgumentException from Dictionary.Add.
                            topologyToParamList.Add(currentTopology, measurementParamsList);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == Property.Topologies.ToString())
                        {
                            reader.ReadEndElement();
                            // Leaving the loop on the end of Topologies continues to the optional
                            // reference block below.
                            goto TopologiesEnd;
                        }
                        break;

                    default:
                        break;
                }
            }

            TopologiesEnd:
            reader.MoveToContent();
            //This is not mandatory field, can be missed                       
            if (reader.Name.Equals(Property.ReferancePrmsLimit.ToString()))
            {
                // The reference block is created only here, so callers must handle a null
                // reference map when the element was not present.
                reader.ReadStartElement(Property.ReferancePrmsLimit.ToString());
                topologyToRefParamList = new Dictionary<TopologyEnum, List<MeasurementParameterBase>>();
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == Property.Topology.ToString())
                            {
                                TopologyEnum currentTopology;

                                Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out currentTopology);


                                string[] measurePrms = reader.ReadElementString().Split(',');
                                List<MeasurementParameterBase> measurementParamsList = new List<MeasurementParameterBase>();

                                for (int i = 0, count = measurePrms.Length; i < count; i++)
                                {
                                    List<MeasurementParameterBase> measurementPrms = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(measurePrms[i]);
                                    measurementParamsList.AddRange(measurementPrms);
                                }

                                topologyToRefParamList.Add(currentTopology, measurementParamsList);
                            }
                            break;

                        case XmlNodeType.EndElement:
                            if (reader.Name == Property.ReferancePrmsLimit.ToString())
                            {
                                reader.ReadEndElement();
                                // Returning after ReadEndElement leaves the reader just past the
                                // closing ReferancePrmsLimit tag.
                                return;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }


        }

        /// <summary>
        /// Reads a block named by topologyProperty into a map from topology to its expanded
        /// parameter list. The reader must be on that block's start tag, and it ends just past the
        /// matching end tag; ParseChartInfo uses it for the A and B parameter sets.
        /// </summary>
        private static void ParseParamsByTopology(XmlReader reader, Property topologyProperty, out Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList)
        {
            topologyToParamList = new Dictionary<TopologyEnum, List<MeasurementParameterBase>>();

            reader.ReadStartElement(topologyProperty.ToString());

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == Property.Topology.ToString())
                        {
                            TopologyEnum currentTopology;

                            Enum.TryParse<TopologyEnum>(reader.ReadElementString(), out currentTopology);


                            string[] measurePrms = reader.ReadElementString().Split(',');
                            List<MeasurementParameterBase> measurementParamsList = new List<MeasurementParameterBase>();

                            for (int i = 0, count = measurePrms.Length; i < count; i++)
                            {
                                List<MeasurementParameterBase> measurementPrms = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(measurePrms[i]);
                                measurementParamsList.AddRange(measurementPrms);
                            }

                            topologyToParamList.Add(currentTopology, measurementParamsList);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        // Comparing with topologyProperty, not Topology, lets one method serve
                        // blocks with different wrapper names.
                        if (reader.Name == topologyProperty.ToString())
                        {
                            reader.ReadEndElement();
                            return;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads ConfigType pairs from a ConfigurationsForReport block into a map from each
        /// ConfigType text to the float in the next sibling element. Returns null when the reader
        /// is not on that block or the block has no ConfigType entries.
        /// </summary>
        private static Dictionary<string, float> ParseConfigForReport(XmlReader reader)

        {
            Dictionary<string, float> configTypesReport = null;


            reader.MoveToContent();
            if (reader.Name == Property.ConfigurationsForReport.ToString())
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == Property.ConfigType.ToString())
                            {
                                // The map is created lazily, so an empty block still yields null
                                // rather than an empty dictionary.
                                if (configTypesReport == null)
                                    configTypesReport = new Dictionary<string, float>();

                                string evType = reader.ReadElementString();
                                // The value must be invariant-culture numeric text, for example
                                // "0.5"; other text throws FormatException.
                                float value = float.Parse(reader.ReadElementString(), System.Globalization.CultureInfo.InvariantCulture);
                                // A repeated ConfigType text throws ArgumentException from
                                // Dictionary.Add.
                                configTypesReport.Add(evType, value);

                            }

                            break;

                        case XmlNodeType.EndElement:
                            if (reader.Name == Property.ConfigurationsForReport.ToString())
                            {
                                // The reader stays on the closing ConfigurationsForReport tag.
                                return configTypesReport;
                            }
                            break;

                    }



                }
            }

            // if we got here , the configuration were missed
            return configTypesReport;
        }

        /// <summary>
        /// Reads a wrapper holding a "min,max" range text and then a range type, returning them as
        /// a ValRange. When the first child is the NoNominalLimitation name, only that child is
        /// read and a newly constructed ValRange is returned with its own default values.
        /// </summary>
        private static ValRange ParseNominalRange(XmlReader reader)
        {
            reader.ReadStartElement();
            string nominalRangeStr = reader.ReadElementString();
            ValRange nominalRange = new ValRange();

            if (!nominalRangeStr.Equals(ComplianceNomianlRangeEnum.NoNominalLimitation.ToString()))
            {
                // The range-type element follows the range text, so it is read before the range
                // text is split.
                string rangeTypeStr = reader.ReadElementString();

                string[] complianceRange = nominalRangeStr.Split(',');

                // Both bounds use the invariant culture; "NaN" parses to NaN and marks an open
                // bound, so "NaN,10" gives MinVal float.MinValue and MaxVal 10. Text with no comma
                // throws IndexOutOfRangeException at complianceRange[1].
                float minVal = float.Parse(complianceRange[0], System.Globalization.CultureInfo.InvariantCulture);
                float maxVal = float.Parse(complianceRange[1], System.Globalization.CultureInfo.InvariantCulture);

                if (float.IsNaN(maxVal))
                    nominalRange.MaxVal = float.MaxValue;
                else
                    nominalRange.MaxVal = maxVal;

                if (float.IsNaN(minVal))
                    nominalRange.MinVal = float.MinValue;
                else
                    nominalRange.MinVal = (minVal);

                RangeEnum rangeType;
                // Unrecognised range-type text leaves RangeType at the enum's default value.
                Enum.TryParse<RangeEnum>(rangeTypeStr, out rangeType);
                nominalRange.RangeType = rangeType;
            }

            return nominalRange;
        }
        /// <summary>
        /// Like ParseNominalRange, then always reads two more elements, even for
        /// NoNominalLimitation, and adds the range with a PrmDescriptionCodeInfo built from them to
        /// the caller's map, which must not be null.
        /// </summary>
        private static void ParseNominalRangeForPrmDesc(XmlReader reader, ref Dictionary<ValRange, PrmDescriptionCodeInfo> nominalRangeToDescriptionInfoMap)
        {
            reader.ReadStartElement();
            string nominalRangeStr = reader.ReadElementString();
            ValRange nominalRange = new ValRange();
            string descriptionCode;
            PrmDescriptionCodeInfo descriptionInfo;

            if (!nominalRangeStr.Equals(ComplianceNomianlRangeEnum.NoNominalLimitation.ToString()))
            {
                string rangeTypeStr = reader.ReadElementString();

                string[] complianceRange = nominalRangeStr.Split(',');

                float minVal = float.Parse(complianceRange[0], System.Globalization.CultureInfo.InvariantCulture);
                float maxVal = float.Parse(complianceRange[1], System.Globalization.CultureInfo.InvariantCulture);

                if (float.IsNaN(maxVal))
                    nominalRange.MaxVal = float.MaxValue;
                else
                    nominalRange.MaxVal = maxVal;

                if (float.IsNaN(minVal))
                    nominalRange.MinVal = float.MinValue;
                else
                    nominalRange.MinVal = (minVal);

                RangeEnum rangeType;
                Enum.TryParse<RangeEnum>(rangeTypeStr, out rangeType);
                nominalRange.RangeType = rangeType;
            }
            // The first trailing element becomes the first constructor argument and the second
            // becomes the description code.
            string tmpString = reader.ReadElementString();
            descriptionCode = reader.ReadElementString();
            descriptionInfo = new PrmDescriptionCodeInfo(tmpString, descriptionCode);
            // Dictionary.Add throws ArgumentException when an equal range, as ValRange defines
            // equality, is already a key.
            nominalRangeToDescriptionInfoMap.Add(nominalRange, descriptionInfo);
        }
        /// <summary>
        /// Reads a nominal range together with a phase count. With a range, the order is range
        /// text, range type, phases; with NoNominalLimitation, only the phases element follows.
        /// </summary>
        private static ComplianceNominalRangeAndPhases ParseNominalRangeAndPhase(XmlReader reader)
        {
            reader.ReadStartElement();
            string nominalRangeStr = reader.ReadElementString();
            ValRange nominalRange = new ValRange();
            PhasesEnum phasesType = PhasesEnum.AllNumOfPhases;

            if (!nominalRangeStr.Equals(ComplianceNomianlRangeEnum.NoNominalLimitation.ToString()))
            {
                string rangeTypeStr = reader.ReadElementString();
                // TryParse sets phasesType to the enum's default value when the phase text does
                // not parse; both branches make this call.
                Enum.TryParse<PhasesEnum>(reader.ReadElementString(), out phasesType);

                string[] complianceRange = nominalRangeStr.Split(',');

                float minVal = float.Parse(complianceRange[0], System.Globalization.CultureInfo.InvariantCulture);
                float maxVal = float.Parse(complianceRange[1], System.Globalization.CultureInfo.InvariantCulture);

                if (float.IsNaN(maxVal))
                    nominalRange.MaxVal = float.MaxValue;
                else
                    nominalRange.MaxVal = maxVal;

                if (float.IsNaN(minVal))
                    nominalRange.MinVal = float.MinValue;
                else
                    nominalRange.MinVal = (minVal);

                RangeEnum rangeType;
                Enum.TryParse<RangeEnum>(rangeTypeStr, out rangeType);
                nominalRange.RangeType = rangeType;

            }
            else
            { Enum.TryParse<PhasesEnum>(reader.ReadElementString(), out phasesType); }

            // With NoNominalLimitation the range is a newly constructed ValRange, paired with
            // whatever phase value was parsed.
            return new ComplianceNominalRangeAndPhases(nominalRange, phasesType);
        }

        /// <summary>
        /// Reads a "min,max" element at the reader's position into a ValRange, mapping "NaN" bounds
        /// to float.MinValue or float.MaxValue, then takes the range type from an optional
        /// IncludeLimit sibling.
        /// </summary>
        private static ValRange ParseValRange(XmlReader reader)
        {
            string valueRangeStr = reader.ReadElementString();
            ValRange range = new ValRange();

            string[] complianceRange = valueRangeStr.Split(',');

            float minVal = float.Parse(complianceRange[0], System.Globalization.CultureInfo.InvariantCulture);
            float maxVal = float.Parse(complianceRange[1], System.Globalization.CultureInfo.InvariantCulture);

            if (float.IsNaN(maxVal))
                range.MaxVal = float.MaxValue;
            else
                range.MaxVal = maxVal;

            if (float.IsNaN(minVal))
                range.MinVal = float.MinValue;
            else
                range.MinVal = (minVal);

            reader.MoveToContent();
            // Without IncludeLimit, RangeType keeps whatever value a new ValRange starts with.
            if (reader.Name == Property.IncludeLimit.ToString())
            {
                RangeEnum rangeType;
                Enum.TryParse<RangeEnum>(reader.ReadElementString(), out rangeType);
                range.RangeType = rangeType;
            }

            return range;

        }

        /// <summary>
        /// Serialises a compliance summary as an indented XML document whose root is
        /// ComplianceResults, with BuildXML writing the content, and returns it as a string decoded
        /// with the same encoding the writer used.
        /// </summary>
        public static string GetXMLComplianceFullSummaryString(Results.ComplianceSummary complianceResult, bool isUTF8 = true)
        {
            string xmlStr = null;
            using (MemoryStream ms = new MemoryStream())
            {

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                //needed to keep positive degree sign
                if (isUTF8)
                    settings.Encoding = new UTF8Encoding();
                else
                    settings.Encoding = new UnicodeEncoding();


                // The XmlWriter is disposed at the end of this using block, which flushes its
                // buffered output; the stream is read only after that, so the string holds the
                // complete document.
                using (XmlWriter w = XmlWriter.Create(ms, settings))
                {

                    w.WriteStartDocument();
                    w.WriteStartElement(ResultProperty.ComplianceResults.ToString());

                    BuildXML(complianceResult, w);

                    w.WriteEndElement();
                    w.WriteEndDocument();

                }
                // Decoding must match settings.Encoding, otherwise UTF-8 bytes read as UTF-16, or
                // the reverse, would produce garbled text; the XML declaration also names the
                // chosen encoding.
                if (isUTF8)
                    xmlStr = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                else
                    xmlStr = System.Text.Encoding.Unicode.GetString(ms.ToArray());
            }

            return xmlStr;
        }
    }
}
