/*
 * Checks compliance across two components, a pre-production side and a production side, and folds
 * the results into one two-sided ComplianceSummaryPriredor. For each compliance parameter that has
 * statistic rules, it first syncs time ranges and filters events for each side through
 * PowerQualityEngine. It then groups rules by sync interval, reads both sides in paired batches of
 * measurement parameters, and evaluates Priredor rules on each pre/prod parameter pair. Per-rule
 * outcomes collect in ComplianceRuleSummaryDetail objects keyed by rule position, then become a
 * parameter result, report rows and an optional per-time-range table. Each kept parameter merges
 * into the overall result, written to the ref argument, and into the lowest data availability
 * stored in the returned summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.Log;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.PowerQuality.Priredor.Results;
using TelroLor;

namespace FENROBEX.Server.Common.PowerQuality
{
    /// <summary>
    /// Holds only the static CheckCompliance entry point and no fields, so each call works only
    /// from its arguments and the configurations it reads from the two components.
    /// </summary>
    internal class PowerQualityTwoComponents
    {
        /// <summary>
        /// Returns the summary and also writes the overall result to complianceRes. The arguments
        /// come in pairs: every preProd* value goes with preProdComp and every prod* value with
        /// prodComp in each engine call. timeShiftConfig defaults to null and is forwarded
        /// unchanged to the sync and rule checks. userSelectedFlaggedTimeRangeInTicksList reaches
        /// only CheckPriredorRule.
        /// </summary>
        public static FENROBEX.PowerQuality.Results.ComplianceSummary CheckCompliance(FENROBEXLocalComponent preProdComp, FENROBEXLocalComponent prodComp, ComplianceData compliance,
          
            float preProdNetworkNominal, float prodNetworkNominal, uint preProdNetwork,
            uint preProdFeeder, uint preProdSource, uint prodNetwork, uint prodFeeder,
            uint prodSource, TopologyEnum preProdComplianceTopologyEnum, TopologyEnum prodComplianceTopologyEnum,
            LogData logData,
            PQZDateTime preProdStartDateTime, PQZDateTime preProdEndDateTime, PQZDateTime prodStartDateTime, PQZDateTime prodEndDateTime,
            bool isFromClient, ref ComplianceResultEnum complianceRes, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList, ConfigurationParameterAndValue timeShiftConfig = null)
        {
            // The ref result is reset to Pass here, so any value the caller passed in is discarded
            // before any parameter is judged.
            complianceRes = ComplianceResultEnum.Pass;
            // Starts at float.MaxValue so the first parameter with a smaller minimum replaces it.
            // If no parameter lowers it, the summary receives float.MaxValue after the cast to
            // float.
            double complianceMinParamResult = float.MaxValue;
            // Minimum data availability, given to both fetch planning calls and to
            // CheckPriredorRule for comparison.
            double dataAvaliabilityThreshold = compliance.MinDataAvailability;
            // Number of minutes for averaging, forwarded to CheckPriredorRule as minToCalcAvg.
            Int16 minToCalcAvg = compliance.NumOfMinToCalcAvg;
            List<ComplianceBaseParamSummary> paramSummaryList = new List<ComplianceBaseParamSummary>();
            // Time sync maps, one per side, filled through SyncTimeAndFilterEvents. They are
            // declared outside the parameter loop, so every parameter of this call shares them.
            Dictionary<PQZTimeSpan, TimeRange> timeSyncPre = new Dictionary<PQZTimeSpan, TimeRange>();
            Dictionary<PQZTimeSpan, TimeRange> timeSyncProd = new Dictionary<PQZTimeSpan, TimeRange>();

            // Interval result maps, one per side, given to that side's
            // FindMaxOfPrmsToFetchTogether call. They live for the whole call, so entries from
            // earlier parameters stay in them.
            Dictionary<TimeRange, ComplianceResultEnum> syncIntervalResults = new Dictionary<TimeRange, ComplianceResultEnum>();
            Dictionary<TimeRange, ComplianceResultEnum> syncIntervalResultsProd = new Dictionary<TimeRange, ComplianceResultEnum>();
            // Handed to the returned summary as its sync interval map for the GUI.
            Dictionary<TimeRangeInTicks, ComplianceResultEnum> syncIntervalResultsForGui = new Dictionary<TimeRangeInTicks, ComplianceResultEnum>();
            // One map shared by both fetch planning calls for every group and parameter.
            Dictionary<string, ComplianceResultEnum> resultsUi = new Dictionary<string, ComplianceResultEnum>();
            Dictionary<PhaseMeasurementEnum, double> prmtDataRes = null;
            Dictionary<int, CustomResultInfo> resultsTag = null;
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = null;

            // Data containers, one per side, declared outside every loop and passed by ref to each
            // read of that side. Whatever one read leaves in a container is visible to the next
            // read of the same side.
            ParameterDataContainer<float> dataContainerPre = null;

            ParameterDataContainer<float> dataContainerProd = null;

            // Event class to event ID mapping, built once from the compliance's event IDs and used
            // for both sides.
            Dictionary<EventClass, List<uint>> complianceEventsMapping = PowerQualityEngine.GetComplianceEventMapping(compliance.EventsIDForCompliance);

            // Each side's end time in TelroLor ticks, given to SyncTimeAndFilterEvents as that
            // side's end bound.
            var preProdEndTime = preProdEndDateTime.TicksTelroLor;
            var prodEndTime = prodEndDateTime.TicksTelroLor;

            bool isNeedCalculate = false;

            // Event IDs still to calculate, per side. They are set by the detection calls below
            // when all parameters share flag events, then passed by ref to
            // SyncTimeAndFilterEvents, which can replace them.
            Dictionary<EventClass, List<uint>> notCalculatedEventsEventClassToID = null;
            Dictionary<EventClass, List<uint>> notCalculatedProdEventsEventClassToID = null;

            Dictionary<EventClass, GeneratedByEnum> eventsGeneratedByPre = null;

            FiltersGroupContainer preEventFilters = null;

            Dictionary<EventClass, GeneratedByEnum> eventsGeneratedByProd = null;

            FiltersGroupContainer prodEventFilters = null;

            // Event classes to exclude. They come from the first statistic rule of the first
            // parameter that has rules, and stay null when parameters have their own flag events.
            List<EventClass> eventsToExcludeForCompliance = null;

            // Interval-to-events maps, one per side. They are created only on the
            // shared-flag-events path. Otherwise they reach the sync step as null through the ref
            // argument.
            Dictionary<TimeRangeInTicks, List<PQEvent>> syncIntervalPQEventsForGridStates = null;

            Dictionary<TimeRangeInTicks, List<PQEvent>> syncIntervalPQEventsForGridStatesProd = null;


            // Prod-side feeder lists: feederPre and feederProd are the
            // MeasurementsTopology140kV_USP_MeasurementOutCommaSeparated and
            // MeasurementWtg_HV_MeasurementOutCommaSeparated settings, both read from prodComp's
            // last configuration. Every prod-side call gets this pair.
            ConfigurationParameterAndValue feederPreConfig =
                prodComp.GetLastConfiguration(StandardConfigurationEnum.MeasurementsTopology140kV_USP_MeasurementOutCommaSeparated) as ConfigurationParameterAndValue;
            FENROBEXValue<ListValuesContainer<uint>> feederPre = (feederPreConfig as ConfigurationParameterAndValue).ConfigurationValue
                as FENROBEXValue<ListValuesContainer<uint>>;
            ConfigurationParameterAndValue feederProdConfig = prodComp.GetLastConfiguration(StandardConfigurationEnum.MeasurementWtg_HV_MeasurementOutCommaSeparated) as ConfigurationParameterAndValue;
            FENROBEXValue<ListValuesContainer<uint>> feederProd = (feederProdConfig as ConfigurationParameterAndValue).ConfigurationValue
                as FENROBEXValue<ListValuesContainer<uint>>;

            // The same two settings read from preProdComp. This _2 pair goes with every pre-side
            // call, so keep the suffix and the side together when editing.
            ConfigurationParameterAndValue feederPreConfig_2 =
              preProdComp.GetLastConfiguration(StandardConfigurationEnum.MeasurementsTopology140kV_USP_MeasurementOutCommaSeparated) as ConfigurationParameterAndValue;
            FENROBEXValue<ListValuesContainer<uint>> feederPre_2 = (feederPreConfig_2 as ConfigurationParameterAndValue).ConfigurationValue
                as FENROBEXValue<ListValuesContainer<uint>>;
            ConfigurationParameterAndValue feederProdConfig_2 = preProdComp.GetLastConfiguration(StandardConfigurationEnum.MeasurementWtg_HV_MeasurementOutCommaSeparated) as ConfigurationParameterAndValue;
            FENROBEXValue<ListValuesContainer<uint>> feederProd_2 = (feederProdConfig_2 as ConfigurationParameterAndValue).ConfigurationValue
                as FENROBEXValue<ListValuesContainer<uint>>;
            // When every parameter uses the same flag events, the exclusions, generated-by maps
            // and event filters for both sides are built once here rather than per parameter
            // inside the sync step.
            if (compliance.IsAllPrmsFlagEventsTheSame)
            {
                syncIntervalPQEventsForGridStates = new Dictionary<TimeRangeInTicks, List<PQEvent>>();
                syncIntervalPQEventsForGridStatesProd = new Dictionary<TimeRangeInTicks, List<PQEvent>>();
                // Only the first parameter with a non-empty statistic rule list is read, and only
                // its first rule's exclusion list is used. The branch condition says all
                // parameters share the same flag events.
                foreach (ComplianceParam compParam in compliance.ComplianceParamList)
                {
                    if (compParam.ListOfStatisticRuleAndParams != null && compParam.ListOfStatisticRuleAndParams.Count > 0)
                    {
                        eventsToExcludeForCompliance = compParam.ListOfStatisticRuleAndParams.First().EventToExcludeList;
                        break;
                    }
                }

                // Pre side: preProdComp with its _2 feeder lists. The out map of not-calculated
                // event IDs feeds straight into that side's filter.
                eventsGeneratedByPre = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedByWithNotCalculated(preProdComp, eventsToExcludeForCompliance,
                    complianceEventsMapping, feederPre_2, feederProd_2, out isNeedCalculate, out notCalculatedEventsEventClassToID);

                // Filter built from the side's generated-by map and its not-calculated IDs. It is
                // reused by SyncTimeAndFilterEvents for every parameter.
                preEventFilters = PowerQualityEngine.BuildEventFilter(eventsGeneratedByPre, notCalculatedEventsEventClassToID);

                // Prod side: prodComp with feederPre and feederProd, producing its own
                // not-calculated map for the prod filter.
                eventsGeneratedByProd = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedByWithNotCalculated(prodComp, eventsToExcludeForCompliance,
                    complianceEventsMapping, feederPre, feederProd, out isNeedCalculate, out notCalculatedProdEventsEventClassToID);

                prodEventFilters = PowerQualityEngine.BuildEventFilter(eventsGeneratedByProd, notCalculatedProdEventsEventClassToID);
            }

            // Each parameter is judged on its own. Its result and minimum availability merge into
            // the overall values at the end of this body unless a continue skips it.
            foreach (ComplianceParam complianceParam in compliance.ComplianceParamList)
            {
                // Parameter result starts at Pass. It changes through the result merges below, or
                // is set directly by the three special results in the fold.
                ComplianceResultEnum complianceParamRes = ComplianceResultEnum.Pass;
                // Lowest data availability over the time ranges this parameter reports. It stays
                // float.MaxValue when none is recorded.
                double complianceParamMinResult = float.MaxValue;
                long dataSizePre = 0;
                long dataSizeProd = 0;

                Dictionary<SyncInterval, Tuple<long, long>> timeRangeToFetchDataPre = null;
                Dictionary<SyncInterval, Tuple<long, long>> timeRangeToFetchDataProd = null;
                bool isNeedToUpdateChart = false;

                bool isNeedToCalculateProdIfThereIsNotGridState = false;

                // Becomes true once a rule summary has inner rules or ends in one of the three
                // special results handled in the fold. A statistic-only parameter that ends with
                // it false adds no summary.
                bool isDataOkForRules = false;

                List<ComplianceStatisticRuleSummary> complianceStatisticRuleSummaryList = new List<ComplianceStatisticRuleSummary>();
                List<ComplianceStatisticRuleSummary> complianceStatisticRuleSummaryForTimeRangeList = null;
                List<EventBaseSummary> eventSummaryBaseList = new List<EventBaseSummary>();
                List<EventSummary> eventSummaryList = new List<EventSummary>();

                List<EventsData> truncInfoList = null;
                Dictionary<int, string> eventTypeToStr = null;
                bool isNeedToShowBar = false;


                // Evaluation period in ticks: the parameter's own period, or the compliance-wide
                // one when the parameter leaves it at PQZTimeSpan.MinValue. Example: MinValue on
                // the parameter with a compliance period of one hour gives one hour's ticks.
                long statisticParamEvalPeriod;
                if (complianceParam.EvaluationPeriod == PQZTimeSpan.MinValue)
                {
                    statisticParamEvalPeriod = compliance.EvaluationPeriod.TicksTelroLor;
                }
                else
                {
                    statisticParamEvalPeriod = complianceParam.EvaluationPeriod.TicksTelroLor;
                }


                List<UIElementSummaryInfo> timeLimitRangeMap = null;
                // Statistic rule path. A parameter without statistic rules skips to the summary
                // choice below, where only event rules can still give it a summary.
                if (complianceParam.ListOfStatisticRuleAndParams != null && complianceParam.ListOfStatisticRuleAndParams.Count > 0)
                {
                    List<TimeRange> timeRangeDictionary = null;
                    PQZTimeSpan syncByTimeSinceMidnight = complianceParam.SyncByTimeSinceMidnight;
                    // Each side's data-in-range bounds start fully open and are passed by ref, so
                    // the sync step can set them.
                    PQZDateTime dataInRangeStartTimePre = PQZDateTime.MinValue;
                    PQZDateTime dataInRangeEndTimePre = PQZDateTime.MaxValue;
                    PQZDateTime dataInRangeStartTimeProd = PQZDateTime.MinValue;
                    PQZDateTime dataInRangeEndTimeProd = PQZDateTime.MaxValue;
                    // Each side keeps its own copy of the evaluation period, because each sync
                    // call can change its copy by ref.
                    long evaluationPeriodPre = statisticParamEvalPeriod;
                    long evaluationPeriodProd = statisticParamEvalPeriod;
                    timeRangeToFetchDataPre = new Dictionary<SyncInterval, Tuple<long, long>>();
                    timeRangeToFetchDataProd = new Dictionary<SyncInterval, Tuple<long, long>>();

                    // Rules grouped by the sync interval of their measurement parameters. The
                    // group loop below walks this dictionary.
                    Dictionary<SyncInterval, List<StatisticRuleAndParams>> measurePrmSyncToRuleList = PowerQualityEngine.DistributeRulesByMsrPrmSync(complianceParam);
                    // Start of the current group's rules inside syncIntervalToRules, which keeps
                    // growing across groups. After each group it grows by the length of the rules
                    // list as left by the fetch planning calls.
                    int ruleIndex = 0;

                    List<StatisticRuleAndParams> syncIntervalToRules = new List<StatisticRuleAndParams>();
                    List<StatisticRuleAndParams> sortedRules = new List<StatisticRuleAndParams>();

                    // Keyed by position in syncIntervalToRules, so both rule passes and the fold
                    // address the same summary for the same rule.
                    Dictionary<int, ComplianceRuleSummaryDetail> ruleSummaryDetailDictionary = new Dictionary<int, ComplianceRuleSummaryDetail>();

                    PQZDateTime dateInRangeStartToFetchDataPre, dateInRangeEndToFetchDataPre;
                    List<PQEvent> preEventsForGridStates, syncIntervalPQEvents;
                    // Pre-side time sync and event filtering. It fills timeRangeToFetchDataPre and
                    // timeRangeDictionary, and returns the fetch window plus the events used for
                    // grid states and for the sync interval.
                    PowerQualityEngine.SyncTimeAndFilterEvents(preProdComp, feederPre_2, feederProd_2, compliance, preProdNetwork, preProdFeeder, preProdComplianceTopologyEnum,
                     preProdStartDateTime, timeShiftConfig, timeSyncPre, complianceEventsMapping, ref notCalculatedEventsEventClassToID, ref eventsGeneratedByPre, preEventFilters,
                     eventsToExcludeForCompliance, ref syncIntervalPQEventsForGridStates, complianceParam, timeRangeToFetchDataPre, ref isNeedToShowBar, ref evaluationPeriodPre, preProdEndTime,
                     out timeRangeDictionary, syncByTimeSinceMidnight, ref dataInRangeStartTimePre, ref dataInRangeEndTimePre, measurePrmSyncToRuleList, sortedRules,
                     out dateInRangeStartToFetchDataPre, out dateInRangeEndToFetchDataPre, out preEventsForGridStates, out syncIntervalPQEvents);

                    PQZDateTime dateInRangeStartToFetchDataProd, dateInRangeEndToFetchDataProd;
                    List<PQEvent> prodEventsForGridStates, syncIntervalPQEventsProd;
                    // Same step for the prod side. It writes timeRangeDictionary again, so the
                    // prod value is the one used from here on. isNeedToShowBar,
                    // measurePrmSyncToRuleList and sortedRules are shared between both calls.
                    PowerQualityEngine.SyncTimeAndFilterEvents(prodComp, feederPre, feederProd, compliance, prodNetwork, prodFeeder, prodComplianceTopologyEnum,
                        prodStartDateTime, timeShiftConfig, timeSyncProd, complianceEventsMapping, ref notCalculatedProdEventsEventClassToID, ref eventsGeneratedByProd, prodEventFilters,
                        eventsToExcludeForCompliance, ref syncIntervalPQEventsForGridStatesProd, complianceParam, timeRangeToFetchDataProd, ref isNeedToShowBar, ref evaluationPeriodProd,
                        prodEndTime, out timeRangeDictionary, syncByTimeSinceMidnight, ref dataInRangeStartTimeProd, ref dataInRangeEndTimeProd,
                        measurePrmSyncToRuleList,
                        sortedRules, out dateInRangeStartToFetchDataProd, out dateInRangeEndToFetchDataProd, out prodEventsForGridStates, out syncIntervalPQEventsProd);

                    // Both values are shared by ref with the fetch planning calls of every group,
                    // so changes carry over from one group to the next.
                    float fastestIntervalForReading = 1;
                    ComplianceResultEnum complianceResultEnum = ComplianceResultEnum.Pass;
                    int minHarmonicNumber = 0;
                    // First() throws on an empty collection, so this needs at least one group, one
                    // rule, one topology entry and one parameter. Only that first parameter list
                    // decides the harmonic case.
                    List<MeasurementParameterBase> mes = measurePrmSyncToRuleList.First().Value.First().TopologyToParamListMap.First().Value;
                    if (mes.First().GroupCode == Group.Harmonic.ToString())
                    {
                        // Lowest harmonic order in that list. Example: harmonics 3, 5 and 7 give
                        // 3. Outside the Harmonic group it stays 0.
                        minHarmonicNumber = mes.Min(x => x.HarmonicNum).Value;
                    }
                    foreach (KeyValuePair<SyncInterval, List<StatisticRuleAndParams>> timeRangeSyncToRule in measurePrmSyncToRuleList)
                    {
                        List<StatisticRuleAndParams> rules = timeRangeSyncToRule.Value;

                        // The group's rules are appended before the planning calls overwrite
                        // rules, so syncIntervalToRules keeps the original rules.
                        syncIntervalToRules.AddRange(rules);
                        bool shouldCheckData;
                        bool shouldCheckDataProd;
                        int numOfPreMeasurementsParam;
                        int numOfProdMeasurementsParam;
                        bool isReadTogether, isSyncOk, isFetchDone;
                        int numOfParamsToFetch;
                        SyncInterval fetchDataInterval, readingInterval;
                        ComplianceResultEnum pre;
                        ComplianceResultEnum prod;
                        HashSet<MeasurementParameterBase> preUnion = new HashSet<MeasurementParameterBase>();
                        HashSet<MeasurementParameterBase> prodUnion = new HashSet<MeasurementParameterBase>();
                        List<MeasurementParameterBase> mObs;
                        List<MeasurementParameterBase> prodMeasureParams;
                        HashSet<StatisticRuleEnum> statisticRuleEnumHashSet = new HashSet<StatisticRuleEnum>();
                        ComplianceRuleSummaryDetail ruleSummaryDetail = null;
                        // Fetch planning for pre, then prod. The prod call overwrites rules,
                        // isReadTogether, isSyncOk, fetchDataInterval, readingInterval,
                        // isFetchDone and numOfParamsToFetch, so prod values are used below. Only
                        // the check flags and parameter counts stay per side.
                        PowerQualityEngine.FindMaxOfPrmsToFetchTogether(preProdComp, compliance, dateInRangeStartToFetchDataPre, dateInRangeEndToFetchDataPre, dataAvaliabilityThreshold, syncIntervalResults,
                            false, complianceParam, evaluationPeriodPre, preEventsForGridStates, syncIntervalPQEvents, ref fastestIntervalForReading, ref complianceResultEnum, timeRangeSyncToRule,
                            resultsUi, out rules, out shouldCheckData, out numOfPreMeasurementsParam, out isReadTogether, out isSyncOk, out fetchDataInterval, out readingInterval,
                            out isFetchDone, out numOfParamsToFetch);
                        PowerQualityEngine.FindMaxOfPrmsToFetchTogether(prodComp, compliance, dateInRangeStartToFetchDataProd, dateInRangeEndToFetchDataProd, dataAvaliabilityThreshold, syncIntervalResultsProd,
                            false, complianceParam, evaluationPeriodProd, prodEventsForGridStates, syncIntervalPQEventsProd, ref fastestIntervalForReading, ref complianceResultEnum, timeRangeSyncToRule,
                            resultsUi, out rules, out shouldCheckDataProd, out numOfProdMeasurementsParam, out isReadTogether, out isSyncOk, out fetchDataInterval, out readingInterval,
                            out isFetchDone, out numOfParamsToFetch);

                        // Batch size is the smaller of the two sides' counts. Example: 4 pre and 3
                        // prod give batches of up to 3 parameters.
                        int numOfMeasurementsParamToFetch = Math.Min(numOfPreMeasurementsParam, numOfProdMeasurementsParam);
                        // When false, only one batch is read, because of the jump of paramsIndex
                        // below. The first pass of each rule's inner loop then also runs without a
                        // parameter match.
                        bool shouldCheckBothSides = shouldCheckData && shouldCheckDataProd;

                        // First pass over rules from ruleIndex to the end of syncIntervalToRules.
                        // It creates each rule's summary and collects the parameters and rule
                        // types both sides must read.
                        for (int index = ruleIndex; index < syncIntervalToRules.Count; index++)
                        {
                            StatisticRuleAndParams rule = syncIntervalToRules[index];

                            // A summary is created once per index, so a rule reached again keeps
                            // its existing summary and results.
                            if (!ruleSummaryDetailDictionary.TryGetValue(index, out ruleSummaryDetail))
                            {
                                ruleSummaryDetail = new ComplianceRuleSummaryDetail(rule.RuleID);
                                ruleSummaryDetail.SectionTag = rule.SectionTag;
                                ruleSummaryDetailDictionary.Add(index, ruleSummaryDetail);
                            }

                            // The rule type comes from the first statistic of the first entry in
                            // the rule's nested dictionaries.
                            RuleStatistic ruleStatistic = rule.StatisticRuleDictionary.First().Value.First().Value.First();
                            PowerQualityEngine.GetMeasureParamList(rule, preProdComplianceTopologyEnum, out mObs, out pre);
                            PowerQualityEngine.GetMeasureParamList(rule, prodComplianceTopologyEnum, out prodMeasureParams, out prod);
                            // A rule joins the fetch set when both sides have parameters for their
                            // topologies. With one side only it cannot be paired and is marked
                            // UnconfiguredCompliance. If neither side has any, it gets
                            // ZeroDataLenInTimeRange, and that result is dropped later when the
                            // summaries are folded.
                            if (pre == ComplianceResultEnum.Pass && prod == ComplianceResultEnum.Pass)
                            {
                                preUnion.UnionWith(mObs);
                                prodUnion.UnionWith(prodMeasureParams);
                                statisticRuleEnumHashSet.Add((StatisticRuleEnum)(ruleStatistic.RuleType));
                            }
                            else if (pre == ComplianceResultEnum.Pass || prod == ComplianceResultEnum.Pass)
                            {
                                ruleSummaryDetail.UpdateComplianceRuleResultAndPercentage(0,
                                                                new List<ComplianceResultEnum>() { ComplianceResultEnum.UnconfiguredCompliance },
                                                                0, resultsTag);

                                continue;
                            }
                            else
                            {
                                ruleSummaryDetail.UpdateComplianceRuleResultAndPercentage(0,
                                                                new List<ComplianceResultEnum>() { ComplianceResultEnum.ZeroDataLenInTimeRange },
                                                                0, resultsTag);

                                continue;
                            }
                        }

                        // hm is the smaller of the pre-side and prod-side parameter counts. It
                        // bounds both the pre and prod batch lists.
                        int hm = Math.Min(preUnion.Count, prodUnion.Count);

                        // From here mObs and prodMeasureParams hold the union for the whole group,
                        // not one rule's parameters.
                        mObs = preUnion.ToList<MeasurementParameterBase>();
                        prodMeasureParams = prodUnion.ToList<MeasurementParameterBase>();


                        // paramsIndex is advanced by the fill loop, not by this for statement.
                        // Example: hm 5 and batch size 2 give batches of 2, 2 and 1 parameters.
                        for (int paramsIndex = 0; paramsIndex < hm; )
                        {
                            List<MeasurementParameterBase> msrPrmsForPre = null;
                            List<MeasurementParameterBase> msrPrmsForProd = null;

                            List<MeasurementParameterBase> msrSideRootPrms = new List<MeasurementParameterBase>();
                            List<MeasurementParameterBase> otherSideRootPrms = new List<MeasurementParameterBase>();

                            // Rebuilt for each batch from the same set, so every batch reads for
                            // all rule types the group collected.
                            List<StatisticRuleEnum> statisticSync = statisticRuleEnumHashSet.ToList();
                            int index;
                            for (index = 0; index < numOfMeasurementsParamToFetch && paramsIndex < hm; paramsIndex++, index++)
                            {
                                msrSideRootPrms.Add(mObs[paramsIndex]);
                                // The pre and prod lists are paired by position, within the
                                // shorter of the two. This relies on both HashSet-to-List
                                // conversions giving matching order.
                                otherSideRootPrms.Add(prodMeasureParams[paramsIndex]);
                            }

                            // Without checks on both sides the loop ends after this batch, and
                            // parameters past it are not read.
                            if (!shouldCheckBothSides)
                            {
                                paramsIndex = hm;
                            }

                            // Number of time ranges from the sync step, used as the number of
                            // availability checks per parameter.
                            int numOfDataAvailableCheck = timeRangeDictionary.Count;
                            ComplianceResultEnum tryCheckDataAvailableResPre = ComplianceResultEnum.Pass;
                            ParameterDataContainer<float> msrSideRootPrmContainer = null;
                            ParameterDataContainer<float> addonSideRootPrmContainer = null;
                            // Reads happen only for a non-empty batch. Otherwise the result stays
                            // Pass and both containers stay null.
                            if (msrSideRootPrms.Count > 0)
                            {
                                // Pre-side read for the batch. It returns a result, the root
                                // container and the parameter list that GetMsrPrmTimeRangeAndData
                                // later indexes by position, and can change dataContainerPre.
                                tryCheckDataAvailableResPre = PowerQualityEngine.GetDataAndTimeRangeForPriredor(preProdComp, compliance.ComplianceCode, dateInRangeStartToFetchDataPre.TicksTelroLor, dateInRangeEndToFetchDataPre.TicksTelroLor, msrSideRootPrms, statisticSync, readingInterval,
                                isReadTogether, preProdNetwork, preProdFeeder, preProdSource,
                                 complianceParam.IsTakePrmAsItDefined,
                                rules, isFromClient, prmtDataRes, minHarmonicNumber, out msrSideRootPrmContainer, out msrPrmsForPre, ref dataContainerPre);
                                // The prod side is read only when the pre side passed, so a
                                // pre-side failure result is kept.
                                if (tryCheckDataAvailableResPre == ComplianceResultEnum.Pass)
                                tryCheckDataAvailableResPre = PowerQualityEngine.GetDataAndTimeRangeForPriredor(prodComp, compliance.ComplianceCode, dateInRangeStartToFetchDataProd.TicksTelroLor, dateInRangeEndToFetchDataProd.TicksTelroLor, otherSideRootPrms, statisticSync, readingInterval,
                               isReadTogether, prodNetwork, prodFeeder, prodSource,
                                complianceParam.IsTakePrmAsItDefined,
                               rules, isFromClient, prmtDataRes, minHarmonicNumber, out addonSideRootPrmContainer, out msrPrmsForProd, ref dataContainerProd);
                            }

                            // Number of root parameters in the batch; the inner loop indexes batch
                            // positions up to this count.
                            int numOfPqParam = msrSideRootPrms.Count;

                            // Second pass. Every rule from ruleIndex on is checked against this
                            // batch, so a rule whose parameters span several batches collects
                            // results from each.
                            for (int ruleIndexInSync = ruleIndex; ruleIndexInSync < syncIntervalToRules.Count; ruleIndexInSync++)
                            {
                                bool isNeedToDetect = shouldCheckBothSides;
                                var ru = syncIntervalToRules[ruleIndexInSync];
                                StatisticRuleEnum ruleType = (StatisticRuleEnum)(ru.StatisticRuleDictionary.First().Value.First().Value.First().RuleType);
                                List<MeasurementParameterBase> mResult;
                                HashSet<MeasurementParameterBase> resultShouldCheckData = new HashSet<MeasurementParameterBase>();
                                // The first pass made a summary for every index in this range, so
                                // the lookup finds one.
                                ruleSummaryDetailDictionary.TryGetValue(ruleIndexInSync, out ruleSummaryDetail);
                                PowerQualityEngine.GetMeasureParamList(ru, preProdComplianceTopologyEnum, out mResult, out pre);
                                // Only the prod result flag matters here; the prod parameters are
                                // discarded.
                                PowerQualityEngine.GetMeasureParamList(ru, prodComplianceTopologyEnum, out _, out prod);

                                // A rule is evaluated in this batch only when both topologies
                                // have parameters. Otherwise it is marked UnconfiguredCompliance.
                                if (pre == ComplianceResultEnum.Pass && prod == ComplianceResultEnum.Pass)
                                {
                                    // Only pre-side parameters are used for matching, because
                                    // batch positions are tested against the pre-side root
                                    // parameters.
                                    resultShouldCheckData.UnionWith(mResult);
                                }
                                else
                                {
                                    ruleSummaryDetail.UpdateComplianceRuleResultAndPercentage(0,
                                                                    new List<ComplianceResultEnum>() { ComplianceResultEnum.UnconfiguredCompliance },
                                                                    0, resultsTag);

                                    continue;
                                }

                                // When flag events differ per parameter, each rule takes its own
                                // events from each side's grid-state events. Otherwise the events
                                // from the sync step are used.
                                if (!compliance.IsAllPrmsFlagEventsTheSame)
                                {
                                    syncIntervalPQEvents = PowerQualityEngine.GetPQEventsForStatisticRule(ru.EventToExcludeList, preEventsForGridStates);
                                    syncIntervalPQEventsProd = PowerQualityEngine.GetPQEventsForStatisticRule(ru.EventToExcludeList, prodEventsForGridStates);
                                }

                                // Runs over batch positions. When isNeedToDetect starts false it
                                // runs at least once, even for an empty batch, and the increment
                                // then sets it true. Example: no both-side check and 2 parameters
                                // give i = 0 without a match, then i = 1 with one.
                                for (int i = 0; i < numOfPqParam || !isNeedToDetect; isNeedToDetect = true, i++)
                                {
                                    // Position i counts for this rule when its pre-side root
                                    // parameter is one of the rule's parameters, or on that
                                    // unconditional first pass.
                                    if (!isNeedToDetect || resultShouldCheckData.Contains(msrSideRootPrms[i]))
                                    {
                                        // A failed read records its result for the rule at each
                                        // matching position, and no evaluation runs.
                                        if (tryCheckDataAvailableResPre == ComplianceResultEnum.Pass)
                                        {
                                            List<ComplianceResultEnum> res = new List<ComplianceResultEnum>();
                                            double dataAva = float.MaxValue;

                                            List<Dictionary<MeasurementParameterBase, StatisticSummary>> statisticDictionaryList = new List<Dictionary<MeasurementParameterBase, StatisticSummary>>();

                                            // Each side's fetch window in ticks from the sync
                                            // step. The pre pair belongs to the measured side, the
                                            // prod pair to the other side.
                                            long sideFromTicks = dateInRangeStartToFetchDataPre.TicksTelroLor;
                                            long sideToTicks = dateInRangeEndToFetchDataPre.TicksTelroLor;
                                            long otherFromTicks = dateInRangeStartToFetchDataProd.TicksTelroLor;
                                            long otherToTicks = dateInRangeEndToFetchDataProd.TicksTelroLor;

                                            // CheckPriredorRule fills this with time percentage
                                            // limits. Only a non-empty list is stored on the
                                            // summary.
                                            List<float> limitTimePercentageList = new List<float>();
                                            // Only Priredor rules fill res, dataAva and the
                                            // statistic list. Other rule types record an empty
                                            // result list with availability float.MaxValue.
                                            if (ruleType == StatisticRuleEnum.Priredor)
                                            {
                                                MeasurementParameterBase msrSideOfPrm = null;
                                                MeasurementParameterBase addonSideOfPrm = null;

                                                ParameterDataAndTimeRange<float> msrSideOfPrmDataAndTimeRange = null;
                                                ParameterDataAndTimeRange<float> addonSideOfPrmDataAndTimeRange = null;
                                                // Takes position i from each side's container and
                                                // parameter list. This gives the pre and prod
                                                // parameters that are compared as a pair.
                                                PowerQualityEngine.GetMsrPrmTimeRangeAndData(msrPrmsForPre, msrSideRootPrmContainer, i, numOfDataAvailableCheck, sideFromTicks, sideToTicks, ref msrSideOfPrm, ref msrSideOfPrmDataAndTimeRange);
                                                PowerQualityEngine.GetMsrPrmTimeRangeAndData(msrPrmsForProd, addonSideRootPrmContainer, i, numOfDataAvailableCheck, otherFromTicks, otherToTicks, ref addonSideOfPrm, ref addonSideOfPrmDataAndTimeRange);

                                                // Evaluates the pair using both components and both
                                                // sides' windows, periods, nominals, network,
                                                // feeder, source and topology. Results, data
                                                // availability, statistics and limit percentages
                                                // come back by ref. complianceResultEnum is the
                                                // value left by the fetch planning calls.
                                                PowerQualityEngine.CheckPriredorRule(preProdComp, prodComp, sideFromTicks, sideToTicks, evaluationPeriodPre, preProdNetworkNominal, preProdNetwork, preProdFeeder,
                                                    preProdSource, preProdComplianceTopologyEnum, otherFromTicks, otherToTicks, evaluationPeriodProd, prodNetworkNominal, prodNetwork, prodFeeder, prodSource, prodComplianceTopologyEnum, complianceResultEnum,
                                                    dataAvaliabilityThreshold, ru, minToCalcAvg, syncIntervalPQEvents, syncIntervalPQEventsProd, complianceParam,
                                                    msrSideOfPrmDataAndTimeRange, addonSideOfPrmDataAndTimeRange, msrSideOfPrm, addonSideOfPrm, timeShiftConfig, isFromClient, userSelectedFlaggedTimeRangeInTicksList,
                                                   ref statisticDictionaryList, ref limitTimePercentageList, ref dataAva, ref res, null);
                                            }

                                            // Every result in this method goes into time range
                                            // slot 0, tagged with the first time range from the
                                            // sync step.
                                            ruleSummaryDetail.AddMsrPrmSummary(0, timeRangeDictionary[0], statisticDictionaryList);
                                            ruleSummaryDetail.UpdateComplianceRuleResultAndPercentage(0, res, dataAva, resultsTag);

                                            if (limitTimePercentageList.Count > 0)
                                            {
                                                ruleSummaryDetail.AddRuleTimeLimitPercent(limitTimePercentageList);
                                            }
                                        }
                                        else
                                        {
                                            // The read result is stored as the rule's result, with
                                            // availability 0.
                                            ruleSummaryDetail.UpdateComplianceRuleResultAndPercentage(0,
                                                    new List<ComplianceResultEnum>() { tryCheckDataAvailableResPre }, 0, resultsTag);
                                        }
                                    }
                                }
                            }
                        }

                        ruleIndex += rules.Count;
                    }

                    // Cleared by any special result, any inner result other than CompliancePass,
                    // or IsNeedToAddRule. If it stays true, the whole parameter is dropped.
                    bool allRulesCompliancePass = true;
                    bool addRuleToReport = false;
                    Dictionary<int, Dictionary<int, List<ComplianceStatisticRuleSummary>>> timeRangeToIntervalToRuleRes = null;
                    // A per-time-range table is built only when the parameter asks for a summary
                    // table, the bar is shown and at least one rule has a summary.
                    if (complianceParam.IsShowSummaryTable && isNeedToShowBar && ruleSummaryDetailDictionary.Count > 0)
                    {
                        int numOfTimeRanges = ruleSummaryDetailDictionary.First().Value.GetNumOfTimeRanges();
                        addRuleToReport = true;
                        timeRangeToIntervalToRuleRes = new Dictionary<int, Dictionary<int, List<ComplianceStatisticRuleSummary>>>();
                    }
                    foreach (KeyValuePair<int, ComplianceRuleSummaryDetail> ruleSummaryPair in ruleSummaryDetailDictionary)
                    {
                        ComplianceRuleSummaryDetail summaryDetail = ruleSummaryPair.Value;
                        int numOfTimeRanges = summaryDetail.GetNumOfTimeRanges();
                        int numOfInnerRules = summaryDetail.GetNumOfInnerRules();
                        // A summary without inner rules is judged only by its result at time range
                        // 0, inner rule 0.
                        if (numOfInnerRules == 0)
                        {
                            ComplianceResultEnum res = summaryDetail.GetInnerRuleResultInTimeRange(0, 0);
                            switch (res)
                            {
                                // ZeroDataLenInTimeRange, set when neither side had parameters, is
                                // ignored and changes nothing.
                                case ComplianceResultEnum.ZeroDataLenInTimeRange:
                                    continue;
                                // These three results fail the parameter. They overwrite its
                                // result directly and merge into the overall result at once.
                                case ComplianceResultEnum.FailNotAllTimeRangesInRuleWereChecked:
                                case ComplianceResultEnum.TimeRangeTooShort:
                                case ComplianceResultEnum.UnconfiguredCompliance:
                                    isDataOkForRules = true;
                                    allRulesCompliancePass = false;
                                    complianceParamRes = res;
                                    FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(res, ref complianceRes, resultsTag);
                                    continue;
                                // Any other result in this case is skipped and changes nothing.
                                default:
                                    continue;
                            }
                        }

                        List<bool> rulesToShowInReporting;
                        // Decides whether the rule is reported and which inner rules to show. It
                        // can also clear allRulesCompliancePass and change complianceParamRes.
                        bool isNeedToShowRule = PowerQualityEngine.IsNeedToAddRule(complianceParam, summaryDetail, out rulesToShowInReporting, ref allRulesCompliancePass, ref complianceParamRes, resultsTag);
                        isDataOkForRules = true;
                        if (isNeedToShowRule || addRuleToReport)
                        {
                            Dictionary<int, List<ComplianceStatisticRuleSummary>> intervalToRuleRes = null;
                            // Each table rule gets one empty list per inner rule, keyed by the
                            // rule's summary index.
                            if (addRuleToReport)
                            {
                                intervalToRuleRes = new Dictionary<int, List<ComplianceStatisticRuleSummary>>();
                                timeRangeToIntervalToRuleRes.Add(ruleSummaryPair.Key, intervalToRuleRes);
                                for (int interval = 0; interval < numOfInnerRules; interval++)
                                {
                                    intervalToRuleRes.Add(interval, new List<ComplianceStatisticRuleSummary>());
                                }
                            }
                            // Every time range and inner rule result merges into the parameter
                            // result, whether or not it becomes a row.
                            for (int timeRangeIndex = 0; timeRangeIndex < numOfTimeRanges; timeRangeIndex++)
                            {
                                double dataAvailableRes = summaryDetail.GetDataAvailableResInTimeRange(timeRangeIndex);
                                for (int innerRuleIndex = 0; innerRuleIndex < numOfInnerRules; innerRuleIndex++)
                                {
                                    float limitTimePercent = float.NaN;
                                    // The limit for an inner rule is taken by position. It stays
                                    // NaN when the list is missing or too short. Example: two
                                    // limits and inner rule 2 give NaN.
                                    List<float> percentList = summaryDetail.GetTimePercentLimitForRule();
                                    if (percentList != null)
                                    {
                                        if (percentList.Count > innerRuleIndex)
                                        {
                                            limitTimePercent = (float)(percentList[innerRuleIndex]);
                                        }
                                    }

                                    ComplianceResultEnum ruleRes = summaryDetail.GetInnerRuleResultInTimeRange(timeRangeIndex, innerRuleIndex);
                                    if (ruleRes != ComplianceResultEnum.CompliancePass)
                                    {
                                        allRulesCompliancePass = false;
                                    }
                                    FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ruleRes, ref complianceParamRes, resultsTag);
                                    // With the bar shown, only results the parameter allows become
                                    // rows. Without the bar, every result does.
                                    if (!isNeedToShowBar || complianceParam.IsNeedToShowResult(ruleRes))
                                    {
                                        string resultTag;
                                        // The returned value replaces ruleRes, so every row stores
                                        // the result FindResultTag gives back.
                                        ruleRes = PowerQualityEngine.FindResultTag(ruleRes, resultsTag, out resultTag);
                                        if (intervalToRuleRes != null)
                                        {
                                            var intervalRuleSummaryList = intervalToRuleRes[innerRuleIndex];
                                            Dictionary<MeasurementParameterBase, StatisticSummary> resultValue = summaryDetail.GetInnerRuleMsrPrmSummaryInTimeRange(timeRangeIndex, innerRuleIndex);
                                            TimeRange timeRangeToShow = summaryDetail.GetTimeRange(timeRangeIndex);
                                            // Table rows carry no RuleID or section name; only the
                                            // report rows below set them.
                                            ComplianceStatisticRuleSummary ruleResultSummary = new ComplianceStatisticRuleSummary(ruleRes, (float)dataAvailableRes, limitTimePercent, timeRangeToShow, resultValue);
                                            ruleResultSummary.ResultTag = resultTag;
                                            intervalRuleSummaryList.Add(ruleResultSummary);
                                        }

                                        // Indexed by inner rule, as filled by IsNeedToAddRule.
                                        if (rulesToShowInReporting[innerRuleIndex])
                                        {
                                            Dictionary<MeasurementParameterBase, StatisticSummary> resultValue = summaryDetail.GetInnerRuleMsrPrmSummaryInTimeRange(timeRangeIndex, innerRuleIndex);
                                            TimeRange timeRangeToShow = summaryDetail.GetTimeRange(timeRangeIndex);
                                            ComplianceStatisticRuleSummary ruleResultSummary = new ComplianceStatisticRuleSummary(ruleRes, (float)dataAvailableRes, limitTimePercent, timeRangeToShow, resultValue);
                                            ruleResultSummary.RuleID = summaryDetail.RuleID;
                                            ruleResultSummary.ResultTag = resultTag;
                                            ruleResultSummary.SectionName = summaryDetail.SectionTag;
                                            complianceStatisticRuleSummaryList.Add(ruleResultSummary);
                                        }
                                    }
                                }
                                // Minimum availability is updated once per time range, and only
                                // for rules that reach this reported branch.
                                if (dataAvailableRes < complianceParamMinResult)
                                {
                                    complianceParamMinResult = dataAvailableRes;
                                }
                            }
                        }
                    }
                    // A parameter where everything passed adds no summary and leaves the overall
                    // result and minimum untouched.
                    if (allRulesCompliancePass)
                    {
                        isDataOkForRules = false;
                        continue;
                    }
                    // Builds one table row per rule and inner rule. Each row starts from the first
                    // row's values, then merges parameter statistics from all time ranges.
                    if (addRuleToReport)
                    {
                        complianceStatisticRuleSummaryForTimeRangeList = new List<ComplianceStatisticRuleSummary>();
                        foreach (KeyValuePair<int, Dictionary<int, List<ComplianceStatisticRuleSummary>>> timeRangePair in timeRangeToIntervalToRuleRes)
                        {
                            foreach (KeyValuePair<int, List<ComplianceStatisticRuleSummary>> ruleSummaryKeyValue in timeRangePair.Value)
                            {
                                Dictionary<MeasurementParameterBase, StatisticSummary> timeRangeSummary = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                                List<ComplianceStatisticRuleSummary> ruleSummaryList = ruleSummaryKeyValue.Value;
                                ComplianceStatisticRuleSummary timeRangeRuleSummary;
                                // An empty list, where no result was shown, adds no row.
                                if (0 < ruleSummaryList.Count)
                                {
                                    // The row has no time range and shares the timeRangeSummary
                                    // dictionary, so later writes to it appear in the row.
                                    timeRangeRuleSummary = new ComplianceStatisticRuleSummary(ruleSummaryList[0].Result, ruleSummaryList[0].DataAvailablePercent, ruleSummaryList[0].TimePercentLimit, null, timeRangeSummary);
                                    timeRangeRuleSummary.StatisticRuleType = ruleSummaryList[0].StatisticRuleType;

                                    complianceStatisticRuleSummaryForTimeRangeList.Add(timeRangeRuleSummary);
                                    foreach (ComplianceStatisticRuleSummary ruleSummary in ruleSummaryKeyValue.Value)
                                    {
                                        StatisticSummary statisticSummary;
                                        foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> valueForComplianceStat in ruleSummary.ParamToStatisticRes)
                                        {
                                            bool addRule = false;
                                            // A parameter seen for the first time takes its
                                            // statistic as it is.
                                            if (!timeRangeSummary.TryGetValue(valueForComplianceStat.Key, out statisticSummary))
                                            {
                                                timeRangeSummary[valueForComplianceStat.Key] = valueForComplianceStat.Value;
                                            }
                                            else
                                            {
                                                // On a repeat, results merge. If merging changes the
                                                // stored result, the row takes the merged result and
                                                // the new statistic replaces the stored one.
                                                // Example: stored A merged with new B giving B sets
                                                // the row to B and keeps B's statistic.
                                                StatisticSummary newSummary = valueForComplianceStat.Value;
                                                ComplianceResultEnum mergedResult = statisticSummary.Result;
                                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(newSummary.Result, ref mergedResult, resultsTag);
                                                if (mergedResult != statisticSummary.Result)
                                                {
                                                    addRule = true;
                                                    timeRangeRuleSummary.Result = mergedResult;

                                                    // A lower valid data percent also lowers the row's
                                                    // availability, but only when neither percent is
                                                    // NaN.
                                                    if (!float.IsNaN(statisticSummary.ValidDataPercent) && !float.IsNaN(newSummary.ValidDataPercent))
                                                    {
                                                        if (newSummary.ValidDataPercent < statisticSummary.ValidDataPercent)
                                                        {
                                                            addRule = true;
                                                            timeRangeRuleSummary.DataAvailablePercent = newSummary.ValidDataPercent;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With the result unchanged and the new statistic
                                                    // carrying that same result, the new one replaces
                                                    // the stored one only if its percent is lower.
                                                    // Example: stored 98 and new 95 keeps 95 and sets
                                                    // the row to 95.
                                                    if (newSummary.Result == mergedResult)
                                                    {
                                                        if (!float.IsNaN(statisticSummary.ValidDataPercent) && !float.IsNaN(newSummary.ValidDataPercent))
                                                        {
                                                            if (newSummary.ValidDataPercent < statisticSummary.ValidDataPercent)
                                                            {
                                                                addRule = true;
                                                                timeRangeRuleSummary.DataAvailablePercent = newSummary.ValidDataPercent;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (addRule)
                                                {
                                                    timeRangeSummary[valueForComplianceStat.Key] = valueForComplianceStat.Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                FENROBEX.PowerQuality.Results.ComplianceBaseParamSummary paramResSum = null;
                if (complianceStatisticRuleSummaryList.Count > 0 && eventSummaryBaseList.Count > 0)
                {
                    paramResSum = new ComplianceStatisticAndEventParamSummary(dataSizePre, dataSizeProd, complianceParamRes, (float)complianceParamMinResult, complianceParam.ComplianceParamCode,
                        complianceParam.ComplianceParamDisplayName, complianceStatisticRuleSummaryList, eventSummaryBaseList, isNeedToShowBar, complianceParam.ObservationPeriod,
                        complianceParam.ShowingResultSummaryCondition, isSectionsExist: isNeedToCalculateProdIfThereIsNotGridState);
                }
                else if (complianceParam.ListOfEventRuleAndEvent != null && complianceParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    PowerQualityEngine.BuildChartSummary(complianceParam, out timeLimitRangeMap);
                    paramResSum =
                            new ComplianceEventParamSummary(dataSizePre, dataSizeProd, complianceParamRes, complianceParam.ComplianceParamCode, complianceParam.ComplianceParamDisplayName, eventTypeToStr, eventSummaryBaseList, eventSummaryList, isNeedToShowBar, complianceParam.ObservationPeriod, timeLimitRangeMap, truncInfoList, isNeedToUpdateChart, isNeedToCalculateProdIfThereIsNotGridState, complianceParam.ShowingResultSummaryCondition);
                }
                else
                {
                    // A statistic parameter without a usable rule result adds no summary and
                    // leaves the overall values untouched.
                    if (!(complianceParam.ListOfStatisticRuleAndParams != null && complianceParam.ListOfStatisticRuleAndParams.Count > 0 && isDataOkForRules))
                    {
                        continue;
                    }

                    string resultTag;
                    // The parameter result can be replaced by its tagged form before the summary
                    // is built.
                    complianceParamRes = PowerQualityEngine.FindResultTag(complianceParamRes, resultsTag, out resultTag);

                    // The chart uses only the pre side's topology, feeder, network and source.
                    PowerQualityEngine.BuildChartSummary(preProdComplianceTopologyEnum, complianceParam, complianceStatisticRuleSummaryList, preProdFeeder, preProdNetwork, preProdSource, out timeLimitRangeMap);
                    // Keeps the pre-side fetch ranges as the main map and the first prod-side
                    // range as SecondTimeRangeMap. First() needs the prod map to have at least one
                    // entry.
                    paramResSum =
                        new ComplianceStatisticParamSummary(timeRangeToFetchDataPre, complianceParamRes, (float)complianceParamMinResult, complianceParam.ComplianceParamCode, complianceParam.ComplianceParamDisplayName, isNeedToShowBar, complianceParam.ObservationPeriod, timeLimitRangeMap, complianceStatisticRuleSummaryList, complianceParam.IsShowSummaryTable,
                    complianceParam.ShowingResultSummaryCondition)
                        {
                            ResultTag = resultTag,
                            ComplianceStatisticRuleSummaryForTimeRangeList = complianceStatisticRuleSummaryForTimeRangeList,
                            SecondTimeRangeMap = timeRangeToFetchDataProd.First().Value
                        };
                }
                // Reached by every summary path; only the continue statements keep a parameter out
                // of the list.
                paramSummaryList.Add(paramResSum);



                // Each added parameter's result merges into the overall ref result, and its
                // minimum can lower the overall minimum.
                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(complianceParamRes, ref complianceRes, resultsTag);
                if (complianceParamMinResult < complianceMinParamResult)
                {
                    complianceMinParamResult = complianceParamMinResult;
                }
            }


            // Combines both sides' windows, nominals, network, feeder, source and topology with
            // every parameter summary. The minimum is cast to float here.
            var results = new FENROBEX.PowerQuality.Priredor.Results.ComplianceSummaryPriredor(compliance.ComplianceCode, complianceRes, (float)complianceMinParamResult,
                    compliance.ReportImagePath, compliance.EvaluationPeriod, compliance.ComplianceVersion,
                    preProdStartDateTime, preProdEndDateTime, preProdNetworkNominal, preProdNetwork, preProdFeeder, preProdSource, preProdComplianceTopologyEnum,
                    prodStartDateTime, prodEndDateTime, prodNetworkNominal, prodNetwork, prodFeeder, prodSource, prodComplianceTopologyEnum,
                    compliance.SlidingWindow, compliance.IsNeedTotalEventsTableSummary, syncIntervalResultsForGui, paramSummaryList, configurationParameterAndValueContainer, compliance.MaxNumOfEventsInReportSummary,
                    true);


            // Runs on the finished results, so everything gathered for all parameters is available
            // when writing to logData.
            PowerQualityEngine.FindSystemErrorForLog(logData, results);

            return results;
        }
    }
}
