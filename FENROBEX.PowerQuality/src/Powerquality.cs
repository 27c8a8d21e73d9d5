/*
 * Reads stored compliance chapter results from XML back into summary objects. It also matches a
 * parameter description to a network nominal value, maps a result to a chart color, and merges
 * rule results into a running parameter result. ParseComplianceChapterResultString reads the
 * chapter header elements in a fixed order, then passes each Prm element to
 * ParseParamOnlyChaptersSummaryStr, which picks a summary subclass from the parameter's type
 * element. UpdateRes.UpdateComplianceRuleOrParamResult is meant to be called repeatedly on the
 * same ref variable. Each case lists which current results a rule result may replace, so a stored
 * Fail is not overwritten by a later Pass. Result codes of 1000 and above are custom results,
 * resolved through a dictionary to their base result type.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Measurements.Enums;
using System.Xml;
using System.Drawing;
using System.Globalization;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Every member has an explicit value from 0 to 3, so reordering members does not change
        /// the integer a member casts to or is stored as.
        /// </summary>
        public enum CompliancePrmSelectionProperty
        {
            ComplianceDefinition = 0,
            ComplianceType = 1,
            PrmCode = 2,
            IsSelected = 3,
        }
        

        /// <summary>
        /// Expects the reader on the chapter's start element, with child elements in this order:
        /// name, result, nominal, start ticks, end ticks, network, feeder, source, data-available
        /// percent, evaluation period ticks, topology, version. The summary gets no image path, a
        /// zero sliding window, no interval results or additional data, a limit of 600 detail
        /// events, and the run-on-right-nominal flag set to true.
        /// </summary>
        private static ComplianceSummary ParseComplianceChapterResultString(XmlReader reader)
        {
            reader.ReadStartElement();
            string complianceName = reader.ReadElementString();
            ComplianceResultEnum complianceResult;
            // If the text does not parse, TryParse does not throw and leaves complianceResult at
            // the enum's zero value.
            Enum.TryParse(reader.ReadElementString(), out complianceResult);
            // float.MaxValue stays as the nominal when the element holds the NOT_DEFINED marker,
            // so readers of the summary have to treat it as "no nominal".
            float networkNominal = float.MaxValue;
            string stringNetNominal = reader.ReadElementString();
            if (stringNetNominal != NOT_DEFINED)
                networkNominal = float.Parse(stringNetNominal, CultureInfo.InvariantCulture);
            // The integer Parse calls throw on malformed text, which aborts the whole chapter
            // rather than skipping the bad field.
            long startComplianceTimeTicks = long.Parse(reader.ReadElementString());
            PQZDateTime startComplianceTime = new PQZDateTime(startComplianceTimeTicks);
            long endComplianceTimeTicks = long.Parse(reader.ReadElementString());
            PQZDateTime endComplianceTime = new PQZDateTime(endComplianceTimeTicks);
            uint network = uint.Parse(reader.ReadElementString());
            uint feeder = uint.Parse(reader.ReadElementString());
            uint source = uint.Parse(reader.ReadElementString());
            // The invariant culture makes "." the decimal separator whatever the machine's locale,
            // matching how the nominal is parsed above.
            float dataAvailablePercent = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
            long complianceEvaluationPeriodTicks = long.Parse(reader.ReadElementString());
            PQZTimeSpan complianceEvaluationPeriod = new PQZTimeSpan(complianceEvaluationPeriodTicks);

            TopologyEnum complianceTopology;

            Enum.TryParse(reader.ReadElementString(), out complianceTopology);
            // The Version constructor throws if the stored text is not a valid dotted version
            // string.
            Version complianceVersion = new Version(reader.ReadElementString());

            List<ComplianceBaseParamSummary> paramSummaryList = new List<ComplianceBaseParamSummary>();
            // The loop runs until the reader ends, not just until this chapter's end element. Only
            // Prm start elements are acted on and every other node is skipped. Each Prm is handed
            // over while the reader sits on its start element, so its Code attribute can still be
            // read.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == ResultProperty.Prm.ToString())
                    {
                        // Create a new object for this paramater
                        ComplianceBaseParamSummary summary = ParseParamOnlyChaptersSummaryStr(reader);
                        paramSummaryList.Add(summary);
                    }
                }
            }
            return new ComplianceSummary(complianceName, complianceResult, networkNominal, null, PQZTimeSpan.Zero, complianceVersion, startComplianceTime, endComplianceTime, dataAvailablePercent, source, feeder, network, complianceTopology, complianceEvaluationPeriod, false, null, paramSummaryList, null, 600, true);
        }

        /// <summary>
        /// Reads one Prm element. It reads the Code attribute, then name, parameter type, result
        /// and show flag, and after that reads the extra elements the parameter type needs. It
        /// returns null for a type none of the cases handle.
        /// </summary>
        private static ComplianceBaseParamSummary ParseParamOnlyChaptersSummaryStr(XmlReader reader)
        {
            ComplianceBaseParamSummary summary = null;
            // The attribute has to be read before ReadStartElement, because after the reader moves
            // into the content it is no longer on the element that holds the attribute.
            string prmCode = reader[ResultProperty.Code.ToString()];
            reader.ReadStartElement();
            string prmName = reader.ReadElementString();
            ComplianceParameterEnum complianceParamEnum;
            // A type string that fails to parse leaves the enum's zero value, and the switch below
            // then treats the parameter as whichever member has that value.
            Enum.TryParse(reader.ReadElementString(), out complianceParamEnum);
            ComplianceResultEnum result;
            Enum.TryParse(reader.ReadElementString(), out result);
            // Boolean.Parse accepts only "True" or "False" (any case, surrounding whitespace
            // allowed) and throws on anything else.
            bool isShowResult = Boolean.Parse(reader.ReadElementString());
            float lowVal = float.MaxValue;
            switch (complianceParamEnum)
            {
                // Statistics carries one or more triples of interval sync, start ticks and result
                // code, followed by a low value. The do-while reads at least one triple and
                // repeats while the next element is named IntervalSync.
                case ComplianceParameterEnum.Statistics:

                    Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToDataExistTimePeriod = new Dictionary<SyncInterval, Tuple<long, long>>();
                    IntervalSynchronized intervalSync;
                    do
                    {
                        Enum.TryParse(reader.ReadElementString(), out intervalSync);
                        SyncInterval syncInterval = new SyncInterval(intervalSync);

                        long startTicks = long.Parse(reader.ReadElementString());
                        long resultCode = long.Parse(reader.ReadElementString());
                        // Dictionary.Add throws if an equal SyncInterval key was already added for
                        // this parameter.
                        syncIntervalToDataExistTimePeriod.Add(syncInterval, new Tuple<long, long>(startTicks, resultCode));
                        // MoveToContent skips whitespace and similar nodes, so the loop condition
                        // tests the name of the next real element.
                        reader.MoveToContent();
                    } while (reader.Name == ResultProperty.IntervalSync.ToString());
                    string stringLowVal = reader.ReadElementString();
                    if (stringLowVal != NOT_DEFINED)
                        lowVal = float.Parse(stringLowVal, CultureInfo.InvariantCulture);

                    summary = new ComplianceStatisticParamSummary(
                        syncIntervalToDataExistTimePeriod, result, lowVal, prmCode, prmName,
                        isShowResult, PQZTimeSpan.MinValue, null, null, false, ShowingResultSummaryConditionEnum.ShowAlways);
                    break;

                // Events carries two integers: the event count result code, then the event count
                // limit.
                case ComplianceParameterEnum.Events:
                    long eventsCountResultCode = long.Parse(reader.ReadElementString());
                    long eventsCountLimit = long.Parse(reader.ReadElementString());
                    summary = new ComplianceEventParamSummary(eventsCountResultCode, eventsCountLimit, result, prmCode, prmName, null, null, null, isShowResult, PQZTimeSpan.MinValue, null, null, false, false, ShowingResultSummaryConditionEnum.ShowAlways);
                    break;
                // Merged carries a statistics result code, an events result code and a low value,
                // which keeps the float.MaxValue default when it holds NOT_DEFINED.
                case ComplianceParameterEnum.Merged:
                    long statisticsResultCode = long.Parse(reader.ReadElementString());
                    long eventsCountResultCodeFromHeader = long.Parse(reader.ReadElementString());
                    string lowValFromHeader = reader.ReadElementString();
                    if (lowValFromHeader != NOT_DEFINED)
                        lowVal = float.Parse(lowValFromHeader, CultureInfo.InvariantCulture);
                    summary = new ComplianceStatisticAndEventParamSummary(statisticsResultCode, eventsCountResultCodeFromHeader, result,
                        lowVal, prmCode, prmName, null, null, isShowResult, PQZTimeSpan.MinValue, ShowingResultSummaryConditionEnum.ShowAlways, false);
                    break;

                // WithoutType reads no further elements.
                case ComplianceParameterEnum.WithoutType:
                    summary = new ComplianceBaseParamSummary(result, prmCode, prmName, isShowResult, PQZTimeSpan.MinValue, ShowingResultSummaryConditionEnum.ShowAlways, ComplianceParameterEnum.WithoutType);
                    break;
            }
            // Null if the parameter type matched none of the four cases.
            return summary;
        }

    }

    /// <summary>
    /// Identifies a measurement point by source, feeder and network IDs, nominal and topology. All
    /// are fixed at construction because the setters are private.
    /// </summary>
    public class ComplianceMsrPointData
    {
        public uint SourceID 
        { 
            get;
            private set;
        }

        public uint FeederID 
        { 
            get;
            private set;
        }
        
        public uint NetworkID 
        { 
            get;
            private set;
        }

        public double NetworkNominal
        {
            get;
            private set;
        }
        public TopologyEnum ComplianceTopologyType
        {
            get;
            private set;
        }

        public ComplianceMsrPointData(uint sourceID, uint feederID, uint networkID, double networkNominal, TopologyEnum complianceTopologyType)
        {
            this.SourceID = sourceID;
            this.FeederID = feederID;
            this.NetworkID = networkID;
            this.NetworkNominal = networkNominal;
            this.ComplianceTopologyType = complianceTopologyType;
        }
    }

    /// <summary>
    /// The selection map is created empty here and cannot be replaced from outside, but callers can
    /// add or change its entries.
    /// </summary>
    public class ComplianceParametersSelection
    {
        public string ComplianceType
        {
            get;
            set;
        }
        public Dictionary<string, bool> ComplianceParamSelectionMap
        {
            get;
            private set;
        }
        public ComplianceParametersSelection()
        {
            this.ComplianceParamSelectionMap = new Dictionary<string, bool>();
        }
    }

    /// <summary>
    /// Maps a compliance type string to that type's parameter descriptions. The map is created
    /// empty in the constructor.
    /// </summary>
    public class CompliancePrmDescription
    {
        public CompliancePrmDescription()
        {
            this.ComplianceTypeToPrmDescMap = new Dictionary<string, ComplianceTypePrmsDesc>();
        }

        public Dictionary<string, ComplianceTypePrmsDesc> ComplianceTypeToPrmDescMap
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// For each parameter code, holds descriptions keyed by the nominal value range they apply to.
    /// </summary>
    public class ComplianceTypePrmsDesc
    {
        public ComplianceTypePrmsDesc()
        {
            this.PrmCodeToNominalRangeDescriptionMap = new Dictionary<string, Dictionary<ValRange, PrmDescriptionCodeInfo>>();
        }

        public Dictionary<string, Dictionary<ValRange, PrmDescriptionCodeInfo>> PrmCodeToNominalRangeDescriptionMap
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the description of the first range, in dictionary enumeration order, that
        /// contains networkNominal under that range's bound rule. It returns null if the code is
        /// missing, its map is null, or no range matches. Example with MinVal 1 and MaxVal 35: a
        /// nominal of 35 matches IncludeMax and IncludeBoth but not IncludeMin or None.
        /// </summary>
        public PrmDescriptionCodeInfo FindPrmDescForNominalNetwork(string prmCode, float networkNominal)
        {
            Dictionary<ValRange, PrmDescriptionCodeInfo> rangeToDescriptionMap;
            if (!this.PrmCodeToNominalRangeDescriptionMap.TryGetValue(prmCode, out rangeToDescriptionMap))
                return null;
            if (rangeToDescriptionMap == null)
                return null;
            PrmDescriptionCodeInfo description = null;
            foreach (KeyValuePair<ValRange, PrmDescriptionCodeInfo> range in rangeToDescriptionMap)
            {
                ValRange wantedRange = range.Key;
                switch (wantedRange.RangeType)
                {
                    // Half-open range (MinVal, MaxVal].
                    case RangeEnum.IncludeMax:
                        if (wantedRange.MinVal < networkNominal && networkNominal <= wantedRange.MaxVal)
                        {
                            description = range.Value;
                            return description;
                        }
                        break;
                    // Half-open range [MinVal, MaxVal).
                    case RangeEnum.IncludeMin:
                        if (wantedRange.MinVal <= networkNominal && networkNominal < wantedRange.MaxVal)
                        {
                            description = range.Value;
                            return description;
                        }
                        break;

                    // Closed range [MinVal, MaxVal].
                    case RangeEnum.IncludeBoth:
                        if (wantedRange.MinVal <= networkNominal && networkNominal <= wantedRange.MaxVal)
                        {
                            description = range.Value;
                            return description;
                        }
                        break;

                    // Open range (MinVal, MaxVal). A range type outside these four cases never
                    // matches.
                    case RangeEnum.None:
                        if (wantedRange.MinVal < networkNominal && networkNominal < wantedRange.MaxVal)
                        {
                            description = range.Value;
                            return description;
                        }
                        break;
                }
            }
            return description;
        }
    }

    public class MsrPrmAndEventsOfCompliance
    {
        public MsrPrmAndEventsOfCompliance()
        {
        }
    }

    /// <summary>
    /// Pairs a start time in ticks with one float value. Both are fixed at construction.
    /// </summary>
    public class TimeAndData
    {
        public long StartTimeTicks
        {
            get;
            private set;
        }

        public float Data
        {
            get;
            private set;
        }

        public TimeAndData(long startTimeTicks, float data)
        {
            this.StartTimeTicks = startTimeTicks;
            this.Data = data;
        }
    }

    /// <summary>
    /// One cell of a time-range bar chart: a tick range and its result. The parameterless
    /// constructor leaves zero ticks and the enum's zero result, and the public setters fill them
    /// in later.
    /// </summary>
    public class TimeRangeHorizontalBarChartCellInfo
    {
        public long StartTimeTicks
        {
            get;
            set;
        }

        public long EndTimeTicks
        {
            get;
            set;
        }

        public ComplianceResultEnum CellResult
        {
            get;
            set;
        }

        public TimeRangeHorizontalBarChartCellInfo(long startTimeTicks, long endTimeTicks, ComplianceResultEnum cellResult)
        {
            this.StartTimeTicks = startTimeTicks;
            this.EndTimeTicks = endTimeTicks;
            this.CellResult = cellResult;
        }

        public TimeRangeHorizontalBarChartCellInfo()
        {
        }

        /// <summary>
        /// Only Pass gives green and only Fail gives red. Every other result, including
        /// PassWithRemarks and custom codes, is gray.
        /// </summary>
        public static Color UpdateFromResultToColor(ComplianceResultEnum cellResult)
        {
            if (cellResult == ComplianceResultEnum.Pass)
                return Color.Green;
            if (cellResult == ComplianceResultEnum.Fail)
                return Color.Red;
            return Color.Gray;
        }
    }

    public static class UpdateRes
    {
        /// <summary>
        /// Merges one rule result into the running parameter result prmRes. If prmRes holds a
        /// custom code, its base type is compared first. Example: prmRes Pass with ruleRes Warning
        /// becomes Warning, but prmRes Fail with ruleRes Warning stays Fail.
        /// </summary>
        public static void UpdateComplianceRuleOrParamResult(ComplianceResultEnum ruleRes, ref ComplianceResultEnum prmRes, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo = null)
        {
            ComplianceResultEnum currentPrmRes = FindResultStatusIncludeCustom(prmRes, resultCodeToCustomResultInfo);
            switch (ruleRes)
            {
                // Pass only replaces a parameter that has no real result yet (NotApplicable or
                // NotChecked).
                case ComplianceResultEnum.Pass:
                    if (currentPrmRes == ComplianceResultEnum.NotApplicable || currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.Pass;
                    break;

                case ComplianceResultEnum.PassWithRemarks:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.NotApplicable ||
                        currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.PassWithRemarks;
                    break;

                case ComplianceResultEnum.Warning:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.PassWithRemarks ||
                        currentPrmRes == ComplianceResultEnum.NotApplicable || currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.Warning;
                    break;

                case ComplianceResultEnum.PartiallyPassed:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.Warning ||
                        currentPrmRes == ComplianceResultEnum.PassWithRemarks || currentPrmRes == ComplianceResultEnum.NotApplicable ||
                        currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.PartiallyPassed;
                    break;

                case ComplianceResultEnum.Inconclusive:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.Warning ||
                        currentPrmRes == ComplianceResultEnum.PassWithRemarks || currentPrmRes == ComplianceResultEnum.PartiallyPassed ||
                        currentPrmRes == ComplianceResultEnum.NotApplicable || currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.Inconclusive;
                    break;

                case ComplianceResultEnum.NotEnoughData:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.PassWithRemarks ||
                        currentPrmRes == ComplianceResultEnum.Inconclusive || currentPrmRes == ComplianceResultEnum.PartiallyPassed ||
                        currentPrmRes == ComplianceResultEnum.Warning || currentPrmRes == ComplianceResultEnum.NotApplicable ||
                        currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.NotEnoughData;
                    break;

                // FailWithRemarks overrides everything except Fail, NoData and Error.
                case ComplianceResultEnum.FailWithRemarks:
                    if (currentPrmRes != ComplianceResultEnum.Fail && currentPrmRes != ComplianceResultEnum.NoData &&
                        currentPrmRes != ComplianceResultEnum.Error)
                        prmRes = ComplianceResultEnum.FailWithRemarks;
                    break;

                // Fail overrides everything except NoData and Error.
                case ComplianceResultEnum.Fail:
                    if (currentPrmRes != ComplianceResultEnum.NoData && currentPrmRes != ComplianceResultEnum.Error)
                        prmRes = ComplianceResultEnum.Fail;
                    break;

                case ComplianceResultEnum.PassWithCondition:
                    if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.NotApplicable ||
                        currentPrmRes == ComplianceResultEnum.NotChecked)
                        prmRes = ComplianceResultEnum.PassWithCondition;
                    break;

                // Error always overwrites, whatever the current result.
                case ComplianceResultEnum.Error:
                    prmRes = ComplianceResultEnum.Error;
                    break;

                // Any other code below 1000, NoData for example, turns prmRes into Error.
                // NotApplicable and NotChecked leave it unchanged. Codes of 1000 or more are
                // handled only when a custom map is supplied, and otherwise leave prmRes
                // unchanged.
                default:
                    if ((int)ruleRes < 1000 && ruleRes != ComplianceResultEnum.Pass && ruleRes != ComplianceResultEnum.NotApplicable &&
                        ruleRes != ComplianceResultEnum.NotChecked)
                    {
                        prmRes = ComplianceResultEnum.Error;
                        return;
                    }
                    // The custom code itself is stored in prmRes, not its base type, and the merge
                    // is decided by that base type. A base type other than Pass, FailWithRemarks
                    // or Fail leaves prmRes unchanged.
                    if ((int)ruleRes >= 1000 && resultCodeToCustomResultInfo != null)
                    {
                        CustomResultInfo customResultInfo;
                        resultCodeToCustomResultInfo.TryGetValue((int)ruleRes, out customResultInfo);
                        switch (customResultInfo.ComplianceResultType)
                        {
                            case ComplianceResultEnum.Pass:
                                if (currentPrmRes == ComplianceResultEnum.Pass || currentPrmRes == ComplianceResultEnum.NotApplicable ||
                                    currentPrmRes == ComplianceResultEnum.NotChecked)
                                    prmRes = ruleRes;
                                break;
                            case ComplianceResultEnum.FailWithRemarks:
                                if (currentPrmRes != ComplianceResultEnum.Fail && currentPrmRes != ComplianceResultEnum.Error)
                                    prmRes = ruleRes;
                                break;
                            case ComplianceResultEnum.Fail:
                                if (currentPrmRes != ComplianceResultEnum.Error)
                                    prmRes = ruleRes;
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts a custom code (1000 or more) to its base result type through the map. Built-in
        /// codes, or any code when the map is null, are returned as is.
        /// </summary>
        private static ComplianceResultEnum FindResultStatusIncludeCustom(ComplianceResultEnum resultStatus, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo)
        {
            if (resultCodeToCustomResultInfo != null && (int)resultStatus >= 1000)
            {
                CustomResultInfo customResultInfo;
                resultCodeToCustomResultInfo.TryGetValue((int)resultStatus, out customResultInfo);
                return customResultInfo.ComplianceResultType;
            }
            return resultStatus;
        }
    }
}
