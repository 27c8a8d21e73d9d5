/*
 * Evaluates one compliance definition for a component over a time window and builds a
 * ComplianceSummary. If any parameter's first statistic rule has an "HDD" group code, load-current
 * values are first computed for the rule checks. Each parameter is then processed in list order:
 * event rules run over the whole window or in observation blocks, and statistic rules are grouped
 * by sync interval, fetched in measurement batches and checked per time range. Rule results fold
 * into the parameter result, and parameter results into complianceRes; results of data-existence
 * parameters feed later parameters' event checks.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.Log;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.EventsDetection;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeRangeEx = FENROBEX.Data.TimeRange;
using TelroLor;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
         /// <summary>
         /// comp, compliance and compliance.ComplianceParamList are dereferenced without checks, so
         /// they must be non-null. startDateTime is both input and output: PQZDateTime.MinValue on
         /// entry means the window is counted back from endDateTime by the evaluation period, and
         /// on return it holds that computed start. complianceRes is overwritten on entry, so
         /// whatever the caller passed is ignored.
         /// </summary>
         public static ComplianceSummary CheckCompliance(FENROBEXLocalComponent comp, ComplianceData compliance,
                                                                float networkNominal, uint network, uint feeder, uint source,
                                                                TopologyEnum complianceTopologyEnum, LogData logData, PQZDateTime endDateTime,
                                                                bool isFromClient, ref PQZDateTime startDateTime,
                                                                 ref ComplianceResultEnum complianceRes,List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList,bool isFromHistoricalCalculation,
                                                                 ConfigurationParameterAndValue timeShiftConfig = null, long secondStartDateTimeInTicks = Int64.MinValue, 
                                                                 long secondEndDateTimeInTicks = Int64.MinValue)
        {
            // The overall result starts as Compliance and afterwards changes only through the
            // UpdateComplianceRuleOrParamResult calls in this method, which fold in parameter
            // results and empty-rule TagMismatch statuses.
            complianceRes = ComplianceResultEnum.Compliance;
            // Seeded with float.MaxValue so the first added parameter's lowest data availability
            // replaces it. If no parameter produces a summary, float.MaxValue itself reaches the
            // summary after the cast to float.
            double summaryMinVal = float.MaxValue;
            // Both values are read from the compliance object passed in, before any IEEE 519
            // replacement of compliance further down, and are handed unchanged to every rule
            // check.
            var minDataAvailability = compliance.MinDataAvailability;
            var numOfNotAvail = compliance.NumOfMinToCalcAvg;
            var paramList = new List<ComplianceBaseParamSummary>();
            // These maps live for the whole call and are shared by all parameters.
            // timeSpan2TimeRange and timeRange2Result are handed to helpers on every parameter, so
            // whatever one parameter stores there is visible to the next.
            var timeSpan2TimeRange = new Dictionary<PQZTimeSpan, TimeRangeEx>();
            var timeRange2Result = new Dictionary<TimeRangeEx, ComplianceResultEnum>();
            // Keyed by an event parameter's observation span; the first data-existence result
            // stored for a span is kept and later parameters with the same span do not replace it.
            // The map goes into the final summary.
            var paramTimeRange2ComplRes = new Dictionary<TimeRangeInTicks, ComplianceResultEnum>();
            // Holds results of parameters marked IsUsedPrmForDataExistence, keyed by parameter
            // code. Event rules of later parameters read its first entry, so a data-existence
            // parameter must precede the parameters that depend on it in ComplianceParamList.
            var paramName2ComplianceRes = new Dictionary<string, ComplianceResultEnum>();
            // Sorting produces a new list bound to the local parameter, so the caller's list keeps
            // its order. OrderBy is stable, so ranges with equal start times stay in their given
            // order.
            if (userSelectedFlaggedTimeRangeInTicksList != null)
                userSelectedFlaggedTimeRangeInTicksList = userSelectedFlaggedTimeRangeInTicksList.OrderBy(x => x.StartTime).ToList();
            // Calculate time of first sampling
            Int64 calculationStartTicks;
            // An explicit start wins; otherwise the start is endDateTime minus the compliance
            // evaluation period, e.g. an end at midnight with a 7-day period gives a start 7 days
            // earlier. This value feeds the load-current calculation and is recomputed for each
            // event parameter.
            if (startDateTime != PQZDateTime.MinValue)
                calculationStartTicks = startDateTime.TicksTelroLor;
            else
            {
                var startDateTimeCalculatedMinusEvaluationTime = endDateTime - compliance.EvaluationPeriod;
                calculationStartTicks = startDateTimeCalculatedMinusEvaluationTime.TicksTelroLor;
            }

            // Parameters to calc Ilmax/Isc
            Dictionary<PhaseMeasurementEnum, double> maxTDDResult = null;
            Dictionary<string, int> resultTagToNumMap = null;
            Dictionary<int, CustomResultInfo> numToCustomResultInfo = null;
            ConfigurationParameterAndValueContainer ieee519IscParamResult = null;
            var wasMaxTDDCalculated = false;
            var t519 = float.NaN;
            CalculatedConfigIEEE519Individual ieee519Res = null;

            // Counts matching parameters; only a non-zero count matters. For a parameter with
            // statistic rules, the first rule's TopologyToParamListMap and its first list must be
            // non-empty, because First throws on an empty sequence.
            var hddIndex = compliance.ComplianceParamList.Where(x => x.ListOfStatisticRuleAndParams != null && x.ListOfStatisticRuleAndParams.Count > 0 && x.ListOfStatisticRuleAndParams.First().TopologyToParamListMap.First().Value.First().GroupCode.Contains("HDD")).Count();
            if (0 < hddIndex)
            {
                #region GetILs

                maxTDDResult = new Dictionary<PhaseMeasurementEnum, double>();
                // All five configuration items are fetched together in one GetLastConfiguration
                // call below; the IL calculation type is the only one built for the given feeder
                // rather than taken from the standard mapping.
                ConfigurationParameterBase I515Config = StandardConfigurationMapping.Instance[StandardConfigurationEnum.MAXIMUM_DEMAND_LOAD_FOR_HARMONIC_CALC_UA], 
                    resultCatIEEE519Config = StandardConfigurationMapping.Instance[StandardConfigurationEnum.CATEGORY_IEEE519_IL_ALL];
                var stdConfigCalcIsWith3Phases = StandardConfigurationMapping.Instance[StandardConfigurationEnum.ILISC_RATIO_WITH_THREE_PHASES];
                var uiOverrideIscConfig = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_INPUT_FOR_OVERRIDE_ISC];
                var ilCalcTypeConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.IL_CALC_TYPE_FOR_ISC, FENROBEXType.Network, feeder, false);
                var configCon = new List<ConfigurationParameterBase>{stdConfigCalcIsWith3Phases, I515Config, resultCatIEEE519Config, ilCalcTypeConfig, uiOverrideIscConfig };
                // Configuration for IEEE_1519 ILS/Isc ratio  
                ILCalcTypeEnum ilCalcType = ILCalcTypeEnum.Predominant;

                // Defaults for missing configuration: IL ratio 0, load-current ratio 100, category
                // NaN and no override. A stored value is found by TryGetValue and then cast
                // directly, so it must be of the FENROBEXValue type each cast expects.
                BaseValue baseVal = null;
                var ilsRatio = 0;
                var loadCurrentRatio = 100f;
                var resultCatIEEE519 = float.NaN;
                var c519H51 = false;

                var network_feeder_conf = comp.GetLastConfiguration(configCon);

                if (network_feeder_conf.TryGetValue(stdConfigCalcIsWith3Phases, out baseVal))
                    ilsRatio = ((FENROBEXValue<int>)baseVal).Value;

                if (network_feeder_conf.TryGetValue(I515Config, out baseVal))
                    loadCurrentRatio = ((FENROBEXValue<float>)baseVal).Value;

                if (network_feeder_conf.TryGetValue(resultCatIEEE519Config, out baseVal))
                    resultCatIEEE519 = ((FENROBEXValue<float>)baseVal).Value;

                // The override flag and the IL calculation type are read only when a value is
                // present; the calculation type also rejects NoValue, so an unset item keeps the
                // Predominant default.
                if (network_feeder_conf.TryGetValue(uiOverrideIscConfig, out baseVal) && baseVal != null)
                    c519H51 = ((FENROBEXValue<bool>)baseVal).Value;

                if (network_feeder_conf.TryGetValue(ilCalcTypeConfig, out baseVal) && baseVal != null && !(baseVal is NoValue))
                    ilCalcType = (ILCalcTypeEnum)((FENROBEXValue<byte>)baseVal).Value;

                // Go from Measurements and calculate Il
                switch (complianceTopologyEnum)
                {
                    case TopologyEnum.Ph11:
                        t519 = GetIlVal(comp, calculationStartTicks, endDateTime.TicksTelroLor, source, network, feeder, PhaseMeasurementEnum.Ph1PhMin);
                        maxTDDResult.Add(PhaseMeasurementEnum.Ph1PhMin, t519);
                        break;
                    case TopologyEnum.Ph11_12_13:
                    case TopologyEnum.Ph11_12_13_14:
                        var phasesMinList = new List<PhaseMeasurementEnum>();
                        phasesMinList.Add(PhaseMeasurementEnum.Ph1PhMin);
                        phasesMinList.Add(PhaseMeasurementEnum.Ph2PhMin);
                        phasesMinList.Add(PhaseMeasurementEnum.Ph3PhMin);

                        // Phases are tried in order and each computed value, NaN included, is
                        // stored. Unless the type is AllPhases the loop stops at the first non-NaN
                        // value: e.g. Ph1 NaN and Ph2 120 stores both and leaves t519 at 120, with
                        // Ph3 never computed. With AllPhases all three are stored and t519 holds
                        // the Ph3 value.
                        foreach(var phase in phasesMinList)
                        {
                            t519 = GetIlVal(comp, calculationStartTicks, endDateTime.TicksTelroLor, source, network, feeder, phase);
                            maxTDDResult.Add(phase, t519);
                            if (ilCalcType != ILCalcTypeEnum.AllPhases && !float.IsNaN(t519))
                                break; //Stop if predominant phase has been found
                        }
                        break;
                    case TopologyEnum.Ph16:
                        t519 = GetIlVal(comp, calculationStartTicks, endDateTime.TicksTelroLor, source, network, feeder, PhaseMeasurementEnum.Ph12PhAvg);
                        maxTDDResult.Add(PhaseMeasurementEnum.Ph12PhAvg, t519);
                        break;
                    case TopologyEnum.Ph16_17_18:
                        var phaseToLlist = new List<PhaseMeasurementEnum>();
                        phaseToLlist.Add(PhaseMeasurementEnum.Ph12PhAvg);
                        phaseToLlist.Add(PhaseMeasurementEnum.Ph23PhAvg);
                        phaseToLlist.Add(PhaseMeasurementEnum.Ph31PhAvg);
                        // Same predominant-phase search as above, over the phase-to-phase averages
                        // instead of the per-phase minimums.
                        foreach(var phase in phaseToLlist)
                        {
                            t519 = GetIlVal(comp, calculationStartTicks, endDateTime.TicksTelroLor, source, network, feeder, phase);
                            maxTDDResult.Add(phase, t519);
                            if (ilCalcType != ILCalcTypeEnum.AllPhases && !float.IsNaN(t519))
                                break;//Stop if predominant phase has been found
                        }
                        break;
                }
                // Reflects only the last computed value: with AllPhases a NaN on the last phase
                // makes this false even when an earlier phase had a value.
                wasMaxTDDCalculated = !float.IsNaN(t519);

                // The load current actually used, the load-current ratio and the override flag are
                // returned to the caller inside the final summary.
                ieee519IscParamResult = new ConfigurationParameterAndValueContainer();
                ieee519IscParamResult.AddParamWithValue(StandardConfigurationEnum.ILOAD_USED_FOR_ISC_OF_HARMONIC_CALC_UA, t519);
                ieee519IscParamResult.AddParamWithValue(StandardConfigurationEnum.MAXIMUM_DEMAND_LOAD_FOR_HARMONIC_CALC_UA, loadCurrentRatio);
                ieee519IscParamResult.AddParamWithValue(StandardConfigurationEnum.USER_INPUT_FOR_OVERRIDE_ISC, c519H51);
                // The individual IEEE 519 result carries the configured IL ratio, the load-current
                // ratio, the category limit and the per-phase map, then derives the IL/Isc ratio
                // from t519; this object is handed to every rule check.
                ieee519Res = new CalculatedConfigIEEE519Individual(double.NaN, ilsRatio, float.NaN, loadCurrentRatio, LoadCurrentIntervalEnum.Minutes30);
                ieee519Res.LowLimitCategory = resultCatIEEE519;
                ieee519Res.PhaseToIlValMap = maxTDDResult;
                ieee519Res.CalculateIlIscRatio(t519, loadCurrentRatio);

                // With the override flag set, compliance is replaced by GetIEEE519Generation's
                // result, and every later step, including the event mapping, the parameter loop
                // and the summary fields, reads the replaced object.
                if (c519H51)
                    compliance = GetIEEE519Generation(compliance);

                #endregion
            }
            #region Events Init

            // Length of the explicit window in ticks, or 0 when no start was given; e.g. a start
            // exactly one day before endDateTime gives one day's worth of ticks. Only the
            // whole-window event check receives it.
            long startTicksEventCalc = 0;
            if (startDateTime != PQZDateTime.MinValue)
                startTicksEventCalc = endDateTime.TicksTelroLor - startDateTime.TicksTelroLor;
            var eventClassToEventsIDListComplianceMap = GetComplianceEventMapping(compliance.EventsIDForCompliance);

            // Shared event state. It is filled here only when all parameters flag the same events;
            // otherwise it starts null and is passed by ref to SyncTimeAndFilterEvents for each
            // parameter.
            bool isAllEventsGeneratedBySameSource = false;
            Dictionary<EventClass, List<UInt32>> eventClassToEventsIDListMap = null;
            Dictionary<EventClass, GeneratedByEnum> resultEventClassToEventGeneratedByMap = null;
            FiltersGroupContainer eventsFilter = null;
            List<EventClass> excludeEventList = null;
            Dictionary<TimeRangeInTicks, List<PQEvent>> allEventList = null;

            // comp must be a SolsaVel for these casts; the as conversion leaves a list null when
            // the stored configuration value is of another type, and both lists go to every event
            // check.
            var eNMXList = ((FENROBEX.Server.Components.SolsaVel)comp).GetLastConfiguration(StandardConfigurationEnum.SERVER_STAT_ENMX_INCLUDE_SOURCES).ConfigurationValue as FENROBEXValue<ListValuesContainer<UInt32>>;
            var noENetList = ((FENROBEX.Server.Components.SolsaVel)comp).GetLastConfiguration(StandardConfigurationEnum.SERVER_STAT_NO_ENET_EVENTS_INCLUDE_SOURCES).ConfigurationValue as FENROBEXValue<ListValuesContainer<UInt32>>;
            // When every parameter flags the same events, the exclude list is taken from the first
            // parameter that has statistic rules, and event sources and the event filter are
            // computed once for all parameters instead of per parameter.
            if (compliance.IsAllPrmsFlagEventsTheSame)
            {
                allEventList = new Dictionary<TimeRangeInTicks, List<PQEvent>>();
                // Stops at the first parameter with statistic rules; if none has any,
                // excludeEventList stays null.
                foreach (var compParam in compliance.ComplianceParamList)
                    if (compParam.ListOfStatisticRuleAndParams != null && compParam.ListOfStatisticRuleAndParams.Count > 0)
                    {
                        excludeEventList = compParam.ListOfStatisticRuleAndParams.First().EventToExcludeList;
                        break;
                    }
                resultEventClassToEventGeneratedByMap = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedByWithNotCalculated(comp, excludeEventList,
                                                                                                                                        eventClassToEventsIDListComplianceMap,
                                                                                                                                        eNMXList, noENetList,
                                                                                                                                        out isAllEventsGeneratedBySameSource,
                                                                                                                                        out eventClassToEventsIDListMap);
                eventsFilter = BuildEventFilter(resultEventClassToEventGeneratedByMap, eventClassToEventsIDListMap);
            }
            #endregion

            // Parameters are processed strictly in list order because results recorded for data
            // existence are read by the event checks of the parameters that follow.
            foreach (var compParam in compliance.ComplianceParamList)
            {
                #region Monitoring Stop   
                // Checked once per parameter and again per measurement batch, so a historical
                // calculation that has been disabled stops within one batch by throwing
                // COMPLIANCE_STOPED.
                if (!comp.IsComponentHistoricalProcessEnable && isFromHistoricalCalculation)
                    throw new ErrorException(PQZStatus.COMPLIANCE_STOPED, "");
                #endregion

                // param starts as the configured parameter and may be replaced by
                // ReplacePrmsIfNeeded; the summaries read most fields from param, while the
                // combined summary takes its display name from compParam.
                var param = compParam;
                var complianceParamRes = ComplianceResultEnum.Compliance;
                double summaryMinValParam = float.MaxValue;
                // Span reported in the parameter's summary: the event window for whole-window
                // checks, or the first-to-last observation block for block checks.
                long timeRangeDataStart = 0;
                long timeRangeDataEnd = 0;

                Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToTimeRange = null;


                #region If Not Sync - For Loop Stat Rules
                // Set here by block-wise event checks and by SyncTimeAndFilterEvents; it decides
                // whether inner rule results are filtered by IsNeedToShowResult and whether a
                // summary table is built.
                var isTimeSyncedOrIndividual = false;
                var timeRangeDataAsSpecifiedInConfiguration = false;
                var isStatisticResultExist = false;
                var statisticRuleSummaryList = new List<ComplianceStatisticRuleSummary>();
                List<ComplianceStatisticRuleSummary> statisticRuleSummaryForTimeRangeList = null;
                var eventSummaries = new List<EventBaseSummary>();
                var eventSum = new List<EventSummary>();
                List<EventsData> originalEvents = null;
                Dictionary<int, string> eventGroupNumberAndComment = null;
                var isEventResultValid = false;

                // Despite its name this is a length in ticks: the parameter's own evaluation
                // period, or the compliance period when the parameter leaves it at
                // PQZTimeSpan.MinValue. SyncTimeAndFilterEvents may change it by ref.
                long currentStartTimeRange;
                if (compParam.EvaluationPeriod == PQZTimeSpan.MinValue)
                    currentStartTimeRange = compliance.EvaluationPeriod.TicksTelroLor;
                else
                    currentStartTimeRange = compParam.EvaluationPeriod.TicksTelroLor;

                var calculationEndTicks = endDateTime.TicksTelroLor;

                if (compParam.ListOfEventRuleAndEvent != null && compParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    PQZDateTime startDateTimeEvent;
                    // The method-level start ticks are recomputed here for each event parameter:
                    // the explicit start if one was given, else the end minus this parameter's
                    // period, e.g. a 1-day period ending at midnight starts at the previous
                    // midnight.
                    if (startDateTime != PQZDateTime.MinValue)
                    {
                        calculationStartTicks = startDateTime.TicksTelroLor;
                        startDateTimeEvent = startDateTime;
                    }
                    else
                    {
                        calculationStartTicks = calculationEndTicks - currentStartTimeRange;
                        startDateTimeEvent = new PQZDateTime(calculationStartTicks);
                    }
                    timeRangeDataStart =  calculationStartTicks;
                    timeRangeDataEnd = calculationEndTicks;
                    // Taken from the first event rule only and passed to whichever summary is
                    // built for this parameter.
                    timeRangeDataAsSpecifiedInConfiguration = compParam.ListOfEventRuleAndEvent.First().IsSectionsExist;
                    var dataExistanceResForEvents = ComplianceResultEnum.Compliance;

                    var eventTimeRange = new TimeRangeEx(startDateTimeEvent, endDateTime);
                    // When a data-existence parameter has already been evaluated, its result
                    // decides the event data state: compliant or interpolated results count as
                    // data present, NonCompliance passes through, and not-assessed or
                    // installation-type results map to DataInInstallingOrRemoving. Any other
                    // result, or no recorded parameter, falls back to CheckNoDataByBinaryExistance
                    // over the event window.
                    if (0 < paramName2ComplianceRes.Count)
                    {
                        var paramSumKeyVal = paramName2ComplianceRes.First();
                        switch (paramSumKeyVal.Value)
                        {
                            case ComplianceResultEnum.Compliance:
                            case ComplianceResultEnum.ComplianceByInterpolation:
                            case ComplianceResultEnum.InterpolationPointsNumberNotInRange:
                                dataExistanceResForEvents = ComplianceResultEnum.Compliance;
                                break;
                            case ComplianceResultEnum.NonCompliance:
                                dataExistanceResForEvents = ComplianceResultEnum.NonCompliance;
                                break;
                            case ComplianceResultEnum.CyclicalNotAssessed:
                            case ComplianceResultEnum.NotAssessed:
                            case ComplianceResultEnum.DataInInstallingOrRemoving:
                            case ComplianceResultEnum.MinMaxRangesExceededInConfigurationPeriod:
                            case ComplianceResultEnum.ThdPointsProblemForDLIC:
                                dataExistanceResForEvents = ComplianceResultEnum.DataInInstallingOrRemoving;
                                break;
                            default:
                                dataExistanceResForEvents = CheckNoDataByBinaryExistance(comp, minDataAvailability, timeRange2Result, timeRangeDataStart, timeRangeDataEnd, eventTimeRange);
                                break;
                        }
                    }
                    else
                        dataExistanceResForEvents = CheckNoDataByBinaryExistance(comp, minDataAvailability, timeRange2Result, timeRangeDataStart, timeRangeDataEnd, eventTimeRange);

                    // Without an observation period the event rules are checked once over the
                    // whole window; with one, the window is cut into blocks below.
                    if (compParam.ObservationPeriod == PQZTimeSpan.MinValue)
                    {//profile mode aggregation & same events params
                        CheckEventPrm(comp, eNMXList, noENetList,  compliance.EventsAggDuration, compliance.MaxNumOfEventsInReportSummary ,compliance.IsEventCountLimitIsConstant, 
                                      eventClassToEventsIDListComplianceMap,networkNominal, network, feeder, startDateTime, startTicksEventCalc,  compParam, currentStartTimeRange, 
                                      calculationStartTicks, calculationEndTicks, dataExistanceResForEvents, timeShiftConfig,complianceTopologyEnum, out isEventResultValid, 
                                      ref eventSummaries, ref complianceParamRes);
                    }
                        // Observe in blocks
                    else
                    {
                        var observationPeriod = compParam.ObservationPeriod;
                        var slidingWindow = compParam.SlidingWindow;
                        var syncTimeByMidnight = compParam.SyncByTimeSinceMidnight;
                        // The blocks follow the observation period, sliding window and midnight
                        // sync. At least one block must come back, because the first and last
                        // entries are read directly to get the observed span.
                        var intervalOfTimeRange = CalcTimeRangeIntervals(comp, syncTimeByMidnight, observationPeriod, slidingWindow, compParam.IsCanTakeOnlyPartialObservationPeriod,
                                                                          startDateTimeEvent, endDateTime);
                        var observationStartTicks = intervalOfTimeRange[0].StartTime.TicksTelroLor;
                        var observationEndTicks = intervalOfTimeRange[intervalOfTimeRange.Count - 1].EndTime.TicksTelroLor;

                        // Block-wise checking marks the parameter as time-synced, and the observed
                        // span replaces the event window as the span reported for this parameter.
                        isTimeSyncedOrIndividual = true;
                        timeRangeDataStart = observationStartTicks;
                        timeRangeDataEnd = observationEndTicks;
                        var tr = new TimeRangeInTicks(timeRangeDataStart, timeRangeDataEnd);
                        if (!paramTimeRange2ComplRes.ContainsKey(tr))
                            paramTimeRange2ComplRes.Add(tr, dataExistanceResForEvents);

                        // Besides the event summaries, this fills the original events, per-group
                        // comments and EventSummary list used by the event-only summary.
                        CheckEventPrmInTimeRange(comp, eNMXList, noENetList,  eventClassToEventsIDListComplianceMap, compliance.EventsAggDuration, compliance.MaxNumOfEventsInReportSummary ,networkNominal, network, feeder,
                                                 compParam, intervalOfTimeRange, observationStartTicks, observationEndTicks,complianceTopologyEnum, dataExistanceResForEvents,
                                                 timeShiftConfig, out isEventResultValid, out originalEvents, ref eventGroupNumberAndComment, ref eventSummaries, ref eventSum,
                                                 ref complianceParamRes);
                    }
                }

                #endregion

                // The event part's result, kept for a parameter whose statistic part has no data.
                var eventParamRes = complianceParamRes;

                #region For Statistic Rules

                // Statistic rules run after the event rules, so complianceParamRes already holds
                // the event result here and statistic results are folded on top of it.
                if (compParam.ListOfStatisticRuleAndParams != null &&
                    compParam.ListOfStatisticRuleAndParams.Count > 0)
                {
                    // Everything below uses the possibly replaced parameter, while the event
                    // section above used the configured one.
                    param = ReplacePrmsIfNeeded(comp, compParam);
                    List<TimeRangeEx> intervalOfTimeRanges = null;

                    var syncTimeByMidnight = param.SyncByTimeSinceMidnight;
                    PQZDateTime startProfModeDateTime = PQZDateTime.MinValue,
                        endProfModeDateTime = PQZDateTime.MaxValue;

                    // syncIntervalToTimeRange is filled through SyncTimeAndFilterEvents and ends
                    // up in the statistic-only summary.
                    syncIntervalToTimeRange = new Dictionary<SyncInterval, Tuple<long, long>>();
                    // Groups the rules by shared measurement and sync interval. listOfStatRules
                    // accumulates the rules of all groups, cnt is the index of the current group's
                    // first rule in it, and dicNumToRes keys each rule's summary by that running
                    // index.
                    var ruleAndParamSyncIntervals = DistributeRulesByMsrPrmSync(param);
                    var cnt = 0;
                    var listOfStatParams = new List<StatisticRuleAndParams>();
                    var listOfStatRules = new List<StatisticRuleAndParams>();
                    var dicNumToRes = new Dictionary<int, ComplianceRuleSummaryDetail>();
                    // Supplies the time ranges to evaluate, the fetch window and the event lists
                    // for the statistic checks; the shared event state and currentStartTimeRange
                    // are passed by ref, so what it sets stays for later parameters.
                    SyncTimeAndFilterEvents(comp, eNMXList, noENetList, compliance, network, feeder, complianceTopologyEnum, startDateTime, timeShiftConfig, timeSpan2TimeRange, eventClassToEventsIDListComplianceMap,
                                            ref eventClassToEventsIDListMap, 
                                            ref resultEventClassToEventGeneratedByMap, 
                                            eventsFilter, excludeEventList, ref allEventList, param, syncIntervalToTimeRange, 
                                            ref isTimeSyncedOrIndividual, ref currentStartTimeRange, calculationEndTicks, out intervalOfTimeRanges, 
                                            syncTimeByMidnight, ref startProfModeDateTime, ref endProfModeDateTime, ruleAndParamSyncIntervals, listOfStatParams, 
                                            out var startTime, out var endTime, out var eventsListForStatistics, out var eventsListForTimeSyncPrmShare);

                    // Carried by ref across all groups of this parameter, so the maximum found for
                    // one group is seen by the next; maxDataResult is passed to every rule check.
                    var maxDataAvail = 1f;
                    var maxDataResult = ComplianceResultEnum.Compliance;
                    foreach (var timeSyncList in ruleAndParamSyncIntervals)
                    {
                        var listOfSameMsrPrmSyncIntervalRules = timeSyncList.Value;
                        listOfStatRules.AddRange(listOfSameMsrPrmSyncIntervalRules);
                        #region Find Max Param      
                        // Besides the group's rule list, this returns whether measurements are
                        // fetched together (syncFetch), the batch size numOfMsrPrm, the mark flag,
                        // the sync intervals and the sub-cycle settings used below.
                        FindMaxOfPrmsToFetchTogether(comp, compliance, startTime, endTime, minDataAvailability, timeRange2Result, wasMaxTDDCalculated, param, currentStartTimeRange,
                                                     eventsListForStatistics, eventsListForTimeSyncPrmShare, ref maxDataAvail, ref maxDataResult, timeSyncList, paramName2ComplianceRes,
                                                     out listOfSameMsrPrmSyncIntervalRules, out var syncFetch, out var numOfMsrPrm, out var isMarkFlag, out var isOnlyPrm,
                                                     out var syncInterval, out var fetchSyncInterval, out var isSubCycle, out var svSubCycleIndex);
                        #endregion
                        #region Fetch Prm and time of data and Exclude Events Filter 
                        ComplianceResultEnum complRes;
                        var measureList = new HashSet<MeasurementParameterBase>();
                        List<MeasurementParameterBase> measurementList;
                        HashSet<StatisticRuleEnum> statisticRuleTypesList = new HashSet<StatisticRuleEnum>();
                        ComplianceRuleSummaryDetail overallRuleSummary = null;
                        var currentRuleNumber = cnt;
                        // Creates each rule's summary once and collects the distinct measurements
                        // and rule types of rules whose tags resolve; measurements shared by
                        // several rules are fetched once because measureList is a set. A rule
                        // whose tags do not resolve gets NoDataAndNotAssessed for time range 0.
                        for (; currentRuleNumber < listOfStatRules.Count; currentRuleNumber++)
                        {
                            var statRule = listOfStatRules[currentRuleNumber];
                            if (!dicNumToRes.TryGetValue(currentRuleNumber, out overallRuleSummary))
                            {
                                overallRuleSummary = new ComplianceRuleSummaryDetail(statRule.RuleID);
                                dicNumToRes.Add(currentRuleNumber, overallRuleSummary);
                            }
                            var dicCR = statRule.StatisticRuleDictionary.First();
                            var measurementRule = dicCR.Value.First().Value.First();
                            GetMeasureParamList(statRule, complianceTopologyEnum, out measurementList, out complRes);

                            if (complRes == ComplianceResultEnum.Compliance)
                            {
                                measureList.UnionWith(measurementList);
                                statisticRuleTypesList.Add(measurementRule.RuleType);
                            }
                            else
                                overallRuleSummary.UpdateComplianceRuleResultAndPercentage(0, new List<ComplianceResultEnum>() { ComplianceResultEnum.NoDataAndNotAssessed }, 0, numToCustomResultInfo);
                        }
                        // Despite its name this is the number of distinct measurements to fetch.
                        var movingAverageLength = measureList.Count;
                        measurementList = measureList.ToList();

                        #endregion
                        var measurementIndex = 0;
                        // Each pass fetches a batch of at most numOfMsrPrm measurements, e.g. 7
                        // measurements with a batch size of 3 give batches of 3, 3 and 1. Without
                        // syncFetch only the first batch is taken and the loop ends after one
                        // pass.
                        while (measurementIndex < movingAverageLength)
                        {
                            #region MonitoringStopWhileStat
                            if (!comp.IsComponentHistoricalProcessEnable && isFromHistoricalCalculation)
                                throw new ErrorException(PQZStatus.COMPLIANCE_STOPED, "");

                            #endregion

                            List<MeasurementParameterBase> prmNeeded = null;
                            List<MeasurementParameterBase> prmForMsrNeeded = new List<MeasurementParameterBase>();
                            var prmsMarkInRule = statisticRuleTypesList.ToList();
                            int numOfFetchPrmInside;
                            for (numOfFetchPrmInside = 0; numOfFetchPrmInside < numOfMsrPrm && measurementIndex < movingAverageLength; measurementIndex++, numOfFetchPrmInside++)
                                prmForMsrNeeded.Add(measurementList[measurementIndex]);

                            if (!syncFetch)
                                measurementIndex = movingAverageLength;
                            // One result per time range is produced for each rule and measurement;
                            // intervalOfTimeRanges from SyncTimeAndFilterEvents must be non-null
                            // here.
                            int movingAverageLengthToFetch = intervalOfTimeRanges.Count;

                            ComplianceResultEnum dataExistanceRes2 = ComplianceResultEnum.Compliance;
                            ParameterDataContainer<float> timeAndDataList = null;
                            // An empty batch skips the fetch, leaving the data state at Compliance
                            // and timeAndDataList null.
                            if (prmForMsrNeeded.Count > 0)
                            {
                                dataExistanceRes2 = GetDataAndTimeRange(comp, compliance.ComplianceCode, startTime.TicksTelroLor, endTime.TicksTelroLor, prmForMsrNeeded, prmsMarkInRule,
                                                                         fetchSyncInterval, isMarkFlag, network, feeder, source, param.IsTakePrmAsItDefined, listOfSameMsrPrmSyncIntervalRules,
                                                                         isFromClient, maxTDDResult, out timeAndDataList, out prmNeeded);
                            }

                            int numOfPrmForMeasure = prmForMsrNeeded.Count;

                            // Every rule of the current group is checked against the fetched
                            // batch. overallRuleSummary was created for these indexes in the loop
                            // above; a rule whose tags do not resolve gets TagMismatch for time
                            // range 0 and is skipped.
                            for (int i = cnt; i < listOfStatRules.Count; i++)
                            {
                                var isPartOfMovingBlock = syncFetch;
                                var rl = listOfStatRules[i];
                                var dicCR = rl.StatisticRuleDictionary.First();
                                var statisticRuleType = dicCR.Value.First().Value.First().RuleType;

                                List<MeasurementParameterBase> ruleMeasurementList;
                                HashSet<MeasurementParameterBase> prmsNeeded = new HashSet<MeasurementParameterBase>();
                                dicNumToRes.TryGetValue(i, out overallRuleSummary);

                                GetMeasureParamList(rl, complianceTopologyEnum, out ruleMeasurementList, out complRes);
                                if (complRes == ComplianceResultEnum.Compliance)
                                    prmsNeeded.UnionWith(ruleMeasurementList);
                                else
                                {
                                    overallRuleSummary.UpdateComplianceRuleResultAndPercentage(0, new List<ComplianceResultEnum> { ComplianceResultEnum.TagMismatch }, 0, numToCustomResultInfo);
                                    continue;
                                }
                                // When parameters do not share their flagged events, each rule
                                // gets the statistics events minus its own exclude list.
                                if (compliance.IsAllPrmsFlagEventsTheSame == false)
                                    eventsListForTimeSyncPrmShare = GetPQEventsForStatisticRule(rl.EventToExcludeList, eventsListForStatistics);
                                // With syncFetch every batch position is visited and positions
                                // whose measurement the rule does not use are skipped. Without it
                                // the first pass runs at j = 0 with no membership test, then the
                                // flag is set and later positions are filtered: e.g. a batch [A,
                                // B] where the rule uses only B evaluates j = 0 and j = 1.
                                for (int j = 0; j < numOfPrmForMeasure || !isPartOfMovingBlock; j++)
                                {
                                    if ( !(isPartOfMovingBlock && !prmsNeeded.Contains(prmForMsrNeeded[j]) ) )
                                    {
                                        MeasurementParameterBase refMsmntPrm = null;
                                        // For rules comparing against a reference, the reference
                                        // measurement sits at the same index in the reference list
                                        // as the current measurement in the rule's list, so the
                                        // two lists must line up; with no match refMsmntPrm stays
                                        // null.
                                        if (rl.ComplianceLimitType == ComplianceLimitTypeEnum.PrmVsRef && isPartOfMovingBlock)
                                        {
                                            List<MeasurementParameterBase> refMeasurementList = null;
                                            GetRefMeasureParamList(rl, complianceTopologyEnum, out refMeasurementList, out complRes);
                                            if (complRes != ComplianceResultEnum.Compliance)
                                            {
                                                overallRuleSummary.UpdateComplianceRuleResultAndPercentage(0, new List<ComplianceResultEnum> { ComplianceResultEnum.TagMismatch }, 0, numToCustomResultInfo);
                                                continue;
                                            }
                                            for (int ii = 0; ii < ruleMeasurementList.Count; ii++)
                                                if (ruleMeasurementList[ii].Equals( prmForMsrNeeded[j]) )
                                                    refMsmntPrm = refMeasurementList[ii];
                                        }
                                        // When the batch fetch failed, every time range receives
                                        // the fetch result with a value of 0 instead of being
                                        // evaluated.
                                        for (int k = 0; k < movingAverageLengthToFetch; k++)
                                            if (dataExistanceRes2 == ComplianceResultEnum.Compliance)
                                            {
                                                List<ComplianceResultEnum> statuses = new List<ComplianceResultEnum>();
                                                double minResValue = float.MaxValue;

                                                var statListForRange = new List<Dictionary<MeasurementParameterBase, StatisticSummary>>();
                                                var timeToMeasure = intervalOfTimeRanges[k];

                                                var calcStartTime = timeToMeasure.StartTime;
                                                var calcEndTime = timeToMeasure.EndTime;
                                                var startTimeInTicks = calcStartTime.TicksTelroLor;
                                                var endTimeInTicks = calcEndTime.TicksTelroLor;

                                                List<PQEvent> eventsListInTimeRange;
                                                var durationOfInterval = (timeToMeasure.EndTime - timeToMeasure.StartTime).TicksTelroLor;
                                                // With several ranges each gets only the events
                                                // inside it; with a single range the whole event
                                                // list is used unfiltered.
                                                if (movingAverageLengthToFetch > 1)
                                                    eventsListInTimeRange = FindEventsInTimeRange(calcStartTime, calcEndTime, eventsListForTimeSyncPrmShare);
                                                else
                                                    eventsListInTimeRange = eventsListForTimeSyncPrmShare;

                                                // Collects time-limit percentages; only the MinMax,
                                                // Limit and Probability checks receive it, and a
                                                // non-empty list is attached to the rule summary
                                                // after the check.
                                                var locArray = new List<float>();
                                                var compLimType = rl.ComplianceLimitType;
                                                // A rule type not handled here leaves statuses empty
                                                // and minResValue at float.MaxValue, and those are
                                                // still recorded for the range below.
                                                switch (statisticRuleType)
                                                {
                                                    case StatisticRuleEnum.MinMax:
                                                        MeasurementParameterBase minMaxPrm = null;
                                                        ParameterDataAndTimeRange<float> minMaxData = null, minMaxReferenceData = null;
                                                        // Picks the j-th measurement's data and reference
                                                        // data for this range; GetOriginalPrmDataIfNeeded
                                                        // may swap in sub-cycle data and returns an index
                                                        // passed on to the check.
                                                        GetMinMaxPrmData(param, prmNeeded, timeAndDataList, j, movingAverageLengthToFetch, startTimeInTicks, endTimeInTicks, ref minMaxPrm, ref minMaxData, ref minMaxReferenceData, compLimType);
                                                        GetOriginalPrmDataIfNeeded(syncInterval, isSubCycle, eventsListInTimeRange, svSubCycleIndex, ref minMaxPrm, out int index, ref minMaxData, ref minMaxReferenceData);

                                                        CheckIntervalRule(comp, startTimeInTicks, endTimeInTicks, compliance.ComplianceCode, durationOfInterval, 
                                                                            maxDataResult, networkNominal, network, feeder, source, complianceTopologyEnum, minDataAvailability, rl, 
                                                                            numOfNotAvail,
                                                                            eventsListInTimeRange, param, minMaxReferenceData, minMaxData, refMsmntPrm, minMaxPrm,
                                                                timeShiftConfig, isOnlyPrm, isFromClient, userSelectedFlaggedTimeRangeInTicksList, ref statListForRange, ref locArray, ref minResValue,
                                                                            ref statuses, syncInterval, isMarkFlag, index, ieee519Res, isFromHistoricalCalculation);
                                                        break;
                                                    case StatisticRuleEnum.Limit:
                                                        MeasurementParameterBase limitPrm = null;
                                                        ParameterDataAndTimeRange<float> limitPrmData = null, limitReferenceData = null;
                                                        GetMinMaxPrmData(param, prmNeeded, timeAndDataList, j,
                                                                           movingAverageLengthToFetch, startTimeInTicks, endTimeInTicks, ref limitPrm, ref limitPrmData, ref limitReferenceData, compLimType);
                                                        GetOriginalPrmDataIfNeeded(syncInterval, isSubCycle, eventsListInTimeRange, svSubCycleIndex, ref limitPrm, out int timeStampInterval, ref limitPrmData, ref limitReferenceData);

                                                        CheckIntervalWithTargetLimitRule(comp, startTimeInTicks, endTimeInTicks, compliance.ComplianceCode, durationOfInterval,
                                                                                            maxDataResult, networkNominal, network, feeder, source, complianceTopologyEnum, minDataAvailability, rl,
                                                                                            numOfNotAvail, eventsListInTimeRange,
                                                                                            param, limitReferenceData, limitPrmData, refMsmntPrm, limitPrm,
                                                                                            timeShiftConfig, isOnlyPrm, isFromClient, userSelectedFlaggedTimeRangeInTicksList, ref statListForRange, ref locArray, ref minResValue,
                                                                                            ref statuses, syncInterval, isMarkFlag, timeStampInterval, ieee519Res);
                                                        break;
                                                    case StatisticRuleEnum.Sequence:
                                                        MeasurementParameterBase seqPrm = null;
                                                        ParameterDataAndTimeRange<float> seqData = null, seqRefData = null;
                                                        GetMinMaxPrmData(param, prmNeeded, timeAndDataList, j,
                                                                            movingAverageLengthToFetch, startTimeInTicks, endTimeInTicks, ref seqPrm, ref seqData, ref seqRefData, compLimType);

                                                        // Unlike MinMax and Limit, the sequence check uses
                                                        // the picked data as is, with no sub-cycle
                                                        // replacement and no time-limit percentages.
                                                        CheckSequenceRule(comp, startTimeInTicks, endTimeInTicks, durationOfInterval,
                                                                            maxDataResult, networkNominal, network, feeder, source, complianceTopologyEnum, minDataAvailability, rl,
                                                                            numOfNotAvail, eventsListInTimeRange,
                                                                            param, seqRefData, seqData, refMsmntPrm, seqPrm,
                                                                            timeShiftConfig, isFromClient, userSelectedFlaggedTimeRangeInTicksList, ref statListForRange,
                                                                            ref minResValue, ref statuses, isMarkFlag, ieee519Res);
                                                        break;
                                                    case StatisticRuleEnum.Probability:
                                                        MeasurementParameterBase probPrm = null;
                                                        ParameterDataAndTimeRange<float> probData = null;
                                                        // Probability rules take only the measurement data,
                                                        // with no reference data.
                                                        GetMsrPrmTimeRangeAndData(prmNeeded, timeAndDataList, j,
                                                                                   movingAverageLengthToFetch, startTimeInTicks, endTimeInTicks, ref probPrm,
                                                                                   ref probData);
                                                        CheckProbRule(comp, startTimeInTicks, endTimeInTicks, durationOfInterval,
                                                                        maxDataResult, networkNominal, network, feeder, source, complianceTopologyEnum, minDataAvailability, rl,
                                                                        numOfNotAvail, eventsListInTimeRange,
                                                                        param, probData, probPrm,
                                                                        timeShiftConfig, isFromClient, userSelectedFlaggedTimeRangeInTicksList, ref statListForRange, ref locArray,
                                                                        ref minResValue, ref statuses, ieee519Res);
                                                        break;
                                                    case StatisticRuleEnum.CategoryAnalysis:
                                                        MeasurementParameterBase catPrm = null;
                                                        ParameterDataAndTimeRange<float> catData = null, catReferenceData = null;
                                                        
                                                        // Custom result numbers start above 1000 and are
                                                        // shared by all category rules in this call, each
                                                        // tag numbered once: e.g. tags A and B become 1001
                                                        // and 1002, and a later rule with B and C reuses
                                                        // 1002 and gives C 1003. The numbering runs once per
                                                        // rule summary, and each summary gets the same
                                                        // shared map.
                                                        if (overallRuleSummary.CustomResNumToResInfoMap == null)
                                                        {
                                                            int maxResNum;
                                                            if (numToCustomResultInfo == null)
                                                            {
                                                                numToCustomResultInfo = new Dictionary<int, CustomResultInfo>();
                                                                resultTagToNumMap = new Dictionary<string, int>();
                                                                maxResNum = 1000;
                                                            }
                                                            else
                                                            {
                                                                if (numToCustomResultInfo.Count > 0)
                                                                    maxResNum = numToCustomResultInfo.Keys.Max();
                                                                else
                                                                    maxResNum = 1000;
                                                            }
                                                            foreach (var nominalRange2PhasesVsNominalRange1Phase in rl.StatisticRuleDictionary)
                                                            {
                                                                var statisticRule = nominalRange2PhasesVsNominalRange1Phase.Value.First().Value.First();
                                                                // Only category entries of the rule's dictionary
                                                                // contribute result tags; other entries are passed
                                                                // over.
                                                                if(statisticRule is RuleStatisticCategory)
                                                                {
                                                                    var category = statisticRule as RuleStatisticCategory;
                                                                    foreach (var categories in category.CategoryLevelMap)
                                                                    {
                                                                        if (!resultTagToNumMap.ContainsKey(categories.Value.ResultTag))
                                                                        {
                                                                            maxResNum++;
                                                                            resultTagToNumMap.Add(categories.Value.ResultTag, maxResNum);
                                                                            numToCustomResultInfo.Add(maxResNum, categories.Value);
                                                                        }

                                                                    }
                                                                }
                                                                
                                                            }
                                                            
                                                            overallRuleSummary.CustomResNumToResInfoMap = numToCustomResultInfo;
                                                        }

                                                        GetMinMaxPrmData(param, prmNeeded, timeAndDataList, j,
                                                                               movingAverageLengthToFetch, startTimeInTicks, endTimeInTicks, ref catPrm, ref catData, ref catReferenceData, compLimType);
                                                        CheckCategoryRule(comp, startTimeInTicks, endTimeInTicks, durationOfInterval,
                                                                            maxDataResult, networkNominal, network, feeder, source, complianceTopologyEnum, minDataAvailability, rl,
                                                                            eventsListInTimeRange, param, catReferenceData, catData, catPrm,
                                                                            timeShiftConfig, resultTagToNumMap,numToCustomResultInfo, isFromClient, userSelectedFlaggedTimeRangeInTicksList,
                                                                            ref statListForRange, ref minResValue, ref statuses, ieee519Res);
                                                        break;
                                                }
                                                // Records the per-measurement statistics and the
                                                // range's statuses under range index k, with
                                                // minResValue as the range's value.
                                                overallRuleSummary.AddMsrPrmSummary(k, intervalOfTimeRanges[k], statListForRange);
                                                overallRuleSummary.UpdateComplianceRuleResultAndPercentage(k, statuses,  minResValue, numToCustomResultInfo);
                                                if (locArray.Count > 0)
                                                    overallRuleSummary.AddRuleTimeLimitPercent(locArray);
                                            }
                                            else
                                                overallRuleSummary.UpdateComplianceRuleResultAndPercentage(k, new List<ComplianceResultEnum> { dataExistanceRes2 }, 0, numToCustomResultInfo);
                                    }
                                    isPartOfMovingBlock = true;
                                }
                            }
                        }
                        // Moves cnt past this group, using the count of the list returned by
                        // FindMaxOfPrmsToFetchTogether, so the next group's rules start at the new
                        // cnt.
                        cnt = cnt + listOfSameMsrPrmSyncIntervalRules.Count;
                    }


                    #region Time Range Sync And Prm Share Calculation


                    // Starts true and turns false as soon as any inner result other than
                    // NoDataForEntireTopology is seen, or when IsNeedToAddRule clears it.
                    bool isNoDataForEntireTopology = true;
                    var isPrmShareCase = false;
                    Dictionary<int, Dictionary<int, List<ComplianceStatisticRuleSummary>>> massageRuleSummaryList = null;

                    // A per-rule table over all time ranges is built only for time-synced
                    // parameters that show a summary table and have rule summaries.
                    if (param.IsShowSummaryTable && isTimeSyncedOrIndividual && 0 < dicNumToRes.Count)
                    {
                        isPrmShareCase = true;
                        massageRuleSummaryList = new Dictionary<int, Dictionary<int, List<ComplianceStatisticRuleSummary>>>();
                    }
                    foreach (var item in dicNumToRes)
                    {
                        var cps = item.Value;
                        int numOfTimeRanges = cps.GetNumOfTimeRanges();
                        var numOfRules = cps.GetNumOfInnerRules();
                        List<bool> intervalRuleStatus;

                        // For a rule summary without inner rules the probe decides: if reading
                        // range 0, rule 0 throws, the parameter result is set to TagMismatch and
                        // folded straight into the overall result; otherwise the status stays
                        // Compliance and the rule is skipped.
                        if (numOfRules == 0)
                        {
                            ComplianceResultEnum status = ComplianceResultEnum.Compliance;
                            try
                            {
                                cps.GetInnerRuleResultInTimeRange(0, 0); // Check if Inner Rule is empty
                            }
                            catch (Exception)
                            {
                                status = ComplianceResultEnum.TagMismatch;
                            }
                            switch (status)
                            {
                                case ComplianceResultEnum.Excluded:
                                    continue;
                                case ComplianceResultEnum.NoDataAndNotAssessed:
                                    continue;
                                case ComplianceResultEnum.DataMissingAndNotDue:
                                case ComplianceResultEnum.TagMismatch:
                                    isStatisticResultExist = true;
                                    isNoDataForEntireTopology = false;
                                    complianceParamRes = status;
                                    FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(status, ref complianceRes, numToCustomResultInfo);
                                    continue;
                                default:
                                    continue;
                            }
                        }
                        // Returns whether the rule passes the parameter's filter and, per inner
                        // rule, whether its results go into the filtered list; it may also update
                        // the parameter result and the no-data flag.
                        bool filterRes = IsNeedToAddRule(param, cps, out intervalRuleStatus, ref isNoDataForEntireTopology, ref complianceParamRes, numToCustomResultInfo);
                        isStatisticResultExist = true;
                        if (filterRes || isPrmShareCase)
                        {

                            Dictionary<int, List<ComplianceStatisticRuleSummary>> dicByRuleInTimespan = null;
                            if (isPrmShareCase)
                            {
                                dicByRuleInTimespan = new Dictionary<int, List<ComplianceStatisticRuleSummary>>();
                                massageRuleSummaryList.Add(item.Key, dicByRuleInTimespan);
                                for (int dicRulCnt = 0; dicRulCnt < numOfRules; dicRulCnt++)
                                    dicByRuleInTimespan.Add(dicRulCnt, new List<ComplianceStatisticRuleSummary>());
                            }

                            // For every time range and inner rule, the result is folded into the
                            // parameter result. Results shown are converted from custom numbers to
                            // their tags, then added to the per-rule table when one is built and
                            // to the filtered list when that inner rule is selected.
                            for (int p = 0; p < numOfTimeRanges; p++)
                            {
                                var dataAvailableTimeRange = cps.GetDataAvailableResInTimeRange(p);
                                for (int q = 0; q < numOfRules; q++)
                                {
                                    float timeLimit = float.NaN;
                                    // An inner rule without a configured time limit gets NaN.
                                    var timeLimits = cps.GetTimePercentLimitForRule();
                                    if (timeLimits != null && timeLimits.Count > q)
                                        timeLimit = timeLimits[q];

                                    var innerRuleResult = cps.GetInnerRuleResultInTimeRange(p, q);
                                    if (innerRuleResult != ComplianceResultEnum.NoDataForEntireTopology)
                                        isNoDataForEntireTopology = false;
                                    FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(innerRuleResult, ref complianceParamRes, numToCustomResultInfo);

                                    if (!isTimeSyncedOrIndividual || param.IsNeedToShowResult(innerRuleResult))
                                    {
                                        innerRuleResult = FindResultTag(innerRuleResult, numToCustomResultInfo, out string resultTag);

                                        if (dicByRuleInTimespan != null)
                                        {
                                            var listRuleSummary = dicByRuleInTimespan[q];
                                            var paramsAvailInner = cps.GetInnerRuleMsrPrmSummaryInTimeRange(p, q);
                                            var timeRange = cps.GetTimeRange(p);
                                            var statSummary = new ComplianceStatisticRuleSummary(innerRuleResult, (float)dataAvailableTimeRange, timeLimit, timeRange, paramsAvailInner);
                                            statSummary.ResultTag = resultTag;
                                            listRuleSummary.Add(statSummary);
                                        }
                                        if (intervalRuleStatus[q])
                                        {
                                            var paramsAvailInner = cps.GetInnerRuleMsrPrmSummaryInTimeRange(p, q);
                                            var timeRange = cps.GetTimeRange(p);
                                            var statSummaryFiltered = new ComplianceStatisticRuleSummary(innerRuleResult, (float)dataAvailableTimeRange, timeLimit, timeRange, paramsAvailInner);
                                            statSummaryFiltered.RuleID = cps.RuleID;
                                            statSummaryFiltered.ResultTag = resultTag;
                                            statisticRuleSummaryList.Add(statSummaryFiltered);
                                        }
                                    }
                                }
                                // The parameter's availability is the lowest across all ranges of
                                // rules that were added, e.g. ranges at 98.5 and 91.2 give 91.2.
                                if (dataAvailableTimeRange < summaryMinValParam)
                                    summaryMinValParam = dataAvailableTimeRange;
                            }
                        }
                    }


                    // A parameter with no statistic data anywhere adds no statistic summary. Without
                    // event rules it is dropped entirely; with them it is reported with its event
                    // summaries and the event part's result alone.
                    if (isNoDataForEntireTopology)
                    {
                        isStatisticResultExist = false;
                        if (compParam.ListOfEventRuleAndEvent == null || compParam.ListOfEventRuleAndEvent.Count == 0)
                            continue;
                        statisticRuleSummaryList.Clear();
                        complianceParamRes = eventParamRes;
                    }

                    // Merges each inner rule's per-range summaries into one summary without a time
                    // range, seeded from the first range and keyed by measurement. When a later
                    // range changes a measurement's folded result, the stored statistic and merged
                    // result are updated; a lower ValidDataPercent, both non-NaN, lowers the
                    // merged availability, e.g. 99 then 95 gives 95.
                    if (isPrmShareCase)
                    {
                        statisticRuleSummaryForTimeRangeList = new List<ComplianceStatisticRuleSummary>();
                        foreach (var tsr in massageRuleSummaryList)
                        {
                            var cr = tsr.Value;
                            foreach (var sum4Rule in cr)
                            {
                                Dictionary<MeasurementParameterBase, StatisticSummary> massage2Stat = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                                var statList = sum4Rule.Value;
                                if (0 < statList.Count)
                                {
                                    var statToUpdate = new ComplianceStatisticRuleSummary(statList[0].Result, statList[0].DataAvailablePercent, statList[0].TimePercentLimit, null, massage2Stat);
                                    statToUpdate.StatisticRuleType = statList[0].StatisticRuleType;
                                    statisticRuleSummaryForTimeRangeList.Add(statToUpdate);

                                    foreach (var teSm in sum4Rule.Value)
                                    {
                                        foreach (var pr2Stt in teSm.ParamToStatisticRes)
                                        {
                                            var update = false;
                                            StatisticSummary statFirst;
                                            if (!massage2Stat.TryGetValue(pr2Stt.Key, out statFirst))
                                                massage2Stat[pr2Stt.Key] = pr2Stt.Value;
                                            else
                                            {
                                                var statSec = pr2Stt.Value;
                                                var tempRes = statFirst.Result;
                                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(statSec.Result, ref tempRes, numToCustomResultInfo);
                                                if (tempRes != statFirst.Result)
                                                {
                                                    update = true;
                                                    statToUpdate.Result = tempRes;
                                                    if (!float.IsNaN(statFirst.ValidDataPercent) && !float.IsNaN(statSec.ValidDataPercent)
                                                        && statSec.ValidDataPercent < statFirst.ValidDataPercent)
                                                    {
                                                        update = true;
                                                        statToUpdate.DataAvailablePercent = statSec.ValidDataPercent;
                                                    }
                                                }
                                                else
                                                {
                                                    if (statSec.Result == tempRes && !float.IsNaN(statFirst.ValidDataPercent)
                                                        && !float.IsNaN(statSec.ValidDataPercent)
                                                        && statSec.ValidDataPercent < statFirst.ValidDataPercent)
                                                    {
                                                        update = true;
                                                        statToUpdate.DataAvailablePercent = statSec.ValidDataPercent;
                                                    }
                                                }

                                                if (update)
                                                    massage2Stat[pr2Stt.Key] = pr2Stt.Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
                ComplianceBaseParamSummary complianceBaseParamSummary = null;
                #region Add Stat and Event Params 
                #region SyncAndIndivid
                // The summary type follows what was produced: statistic and event summaries
                // together give the combined summary. With event rules but one list empty, only
                // the event summary is built and statistic summaries are left out.
                if (statisticRuleSummaryList.Count > 0 && eventSummaries.Count > 0)
                {
                    complianceBaseParamSummary = new ComplianceStatisticAndEventParamSummary(timeRangeDataStart, timeRangeDataEnd, complianceParamRes,
                                                                                           (float)summaryMinValParam,
                                                                                           param.ComplianceParamCode, compParam.ComplianceParamDisplayName,
                                                                                           statisticRuleSummaryList,
                                                                                           eventSummaries, isTimeSyncedOrIndividual,
                                                                                           param.ObservationPeriod, param.ShowingResultSummaryCondition, timeRangeDataAsSpecifiedInConfiguration);
                }
                else if (param.ListOfEventRuleAndEvent != null && 0 < param.ListOfEventRuleAndEvent.Count)
                {
                    List<UIElementSummaryInfo> uiElementSummaryInfoList = null;
                    complianceBaseParamSummary = new ComplianceEventParamSummary(timeRangeDataStart, timeRangeDataEnd,
                                                                               complianceParamRes, param.ComplianceParamCode, param.ComplianceParamDisplayName,
                                                                               eventGroupNumberAndComment,
                                                                               eventSummaries, eventSum, isTimeSyncedOrIndividual,
                                                                                                param.ObservationPeriod, uiElementSummaryInfoList, originalEvents, isEventResultValid,
                                                                                                timeRangeDataAsSpecifiedInConfiguration, param.ShowingResultSummaryCondition);
                }
                else if (param.ListOfStatisticRuleAndParams != null && 0 < param.ListOfStatisticRuleAndParams.Count && isStatisticResultExist)
                {
                    // Custom category numbers in the parameter result are turned back into their
                    // tag before reporting.
                    complianceParamRes = FindResultTag(complianceParamRes, numToCustomResultInfo, out string resultTag);
                    List<UIElementSummaryInfo> uiElementSummaryInfoList = null;
                    complianceBaseParamSummary = new ComplianceStatisticParamSummary(syncIntervalToTimeRange, complianceParamRes, (float)summaryMinValParam,
                                                                                     param.ComplianceParamCode, param.ComplianceParamDisplayName,
                                                                                     isTimeSyncedOrIndividual, param.ObservationPeriod,
                                                                                     uiElementSummaryInfoList, 
                                                                                     statisticRuleSummaryList, param.IsShowSummaryTable,param.ShowingResultSummaryCondition) { ResultTag = resultTag, IsShowTrendForDailyFailedHarmonic = param.IsShowTrendForDailyFailedHarmonic, ComplianceStatisticRuleSummaryForTimeRangeList = statisticRuleSummaryForTimeRangeList };
                }
                else
                    continue;
                #endregion
                #endregion
                // Later writes under the same code replace earlier ones; the recorded result feeds
                // the event data state of the parameters that follow.
                if (param.IsUsedPrmForDataExistence)
                    paramName2ComplianceRes[param.ComplianceParamCode] = complianceParamRes;
                paramList.Add(complianceBaseParamSummary);
                // The parameter result is folded into the overall result and its lowest
                // availability into the summary minimum.
                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(complianceParamRes, ref complianceRes, numToCustomResultInfo);
                if (summaryMinValParam < summaryMinVal)
                    summaryMinVal = summaryMinValParam;
            }


            var complianceCode = compliance.ComplianceCode;
            // The computed start is written back through the ref parameter, so the caller receives
            // the window actually used, e.g. endDateTime minus a 7-day evaluation period.
            if (startDateTime == PQZDateTime.MinValue)
                startDateTime = endDateTime - compliance.EvaluationPeriod;

            // Reads the evaluation period, sliding window and report fields from the possibly
            // replaced compliance object, and includes the per-span event results, the parameter
            // summaries and the IEEE 519 values.
            var complianceSummary = new ComplianceSummary(complianceCode, complianceRes, (float)summaryMinVal,
                                                           compliance.ReportImagePath, compliance.EvaluationPeriod, compliance.ComplianceVersion,
                                                           startDateTime, endDateTime, networkNominal, network, feeder, source,
                                                           complianceTopologyEnum,compliance.SlidingWindow, compliance.IsNeedTotalEventsTableSummary, 
                                                           paramTimeRange2ComplRes, paramList, ieee519IscParamResult, compliance.MaxNumOfEventsInReportSummary, true);
            // Runs after the summary is complete so the log data is derived from the final
            // results.
            FindSystemErrorForLog(logData, complianceSummary);
            return complianceSummary;
        }
    }
}
