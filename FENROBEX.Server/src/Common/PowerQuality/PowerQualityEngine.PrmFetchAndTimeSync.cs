/*
 * Prepares one compliance evaluation by aligning start and end times to each sync interval and to
 * any observation period, gathering the filtered events for the aligned range, and deciding how
 * many measurement parameters can be fetched per data request and at which resolution.
 * SyncStartAndEndTime picks the longest aligned range over all sync intervals.
 * SyncByObservationPeriod then splits that range into windows, and GetEventsAfterFilter collects
 * events for the overall span. FindMaxOfPrmsToFetchTogether takes the event lists and evaluation
 * period, checks the summary table, and reports load sizes and resolution. The caller owns the
 * intervalToTimeRange and timeRangeToEventListMap dictionaries, and calls fill them so later calls
 * can reuse cached ranges and event lists.
 */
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
using FENROBEX.Data.Synchronize;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Replaces the parameters only when the unit type is "Dranetz", the first parameter is in
        /// the FLK group, that parameter is absent from the summary, and its 1-minute, value-based
        /// QAVG variant is present. In that case it returns a copy in which every parameter of the
        /// first rule is converted to that form. In every other case complianceParam is returned as
        /// given.
        /// </summary>
        private static ComplianceParam ReplacePrmsIfNeeded(FENROBEXLocalComponent comp, ComplianceParam complianceParam)
        {
            // Only the first parameter of the first topology of the first rule is checked. First()
            // throws if the rule list, the map or the parameter list is empty.
            MeasurementParameterBase originalPrm = complianceParam.ListOfStatisticRuleAndParams.First().TopologyToParamListMap.First().Value.First();

            if (comp.UnitType == "Dranetz")
            {
                if (originalPrm.GroupCode.Equals(Group.FLK.ToString()))
                {
                    // When the parameter exists in the summary as configured, no replacement is
                    // needed and the input is returned.
                    bool isPrmWithFLKMinExist = comp.IsMsrPrmExistsInSummary(originalPrm, false);

                    if (!isPrmWithFLKMinExist)
                    {
                        // The probe is a clone, so the original parameter is not changed while the
                        // 1-minute average variant is tested.
                        MeasurementParameterBase flkPrmFor1Minute = (MeasurementParameterBase)originalPrm.Clone();
                        flkPrmFor1Minute.SyncInterval = new SyncInterval(IntervalSynchronized.IS1MIN);
                        flkPrmFor1Minute.CalcultionBase = CalculationBase.Value;
                        flkPrmFor1Minute.Quantity = QuantityEnum.QAVG;
                        // If this variant is also absent, nothing is swapped and the original
                        // complianceParam is returned.
                        bool isPrmWithFLKAvgExist = comp.IsMsrPrmExistsInSummary(flkPrmFor1Minute, false);

                        if (isPrmWithFLKAvgExist)
                        {
                            Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToFLKParamByTopology = new Dictionary<TopologyEnum, List<MeasurementParameterBase>>();

                            // Every topology of the first rule is rebuilt, not only the one that
                            // was probed, so all its parameters move to the same resolution. Other
                            // rules in ListOfStatisticRuleAndParams are not touched.
                            foreach (KeyValuePair<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList in complianceParam.ListOfStatisticRuleAndParams.First().TopologyToParamListMap)
                            {
                                List<MeasurementParameterBase> flkPrmList = new List<MeasurementParameterBase>();

                                foreach (MeasurementParameterBase flkPrm in topologyToParamList.Value)
                                {
                                    // Each parameter is cloned before it is changed, so the lists
                                    // in complianceParam keep their original sync interval,
                                    // calculation base and quantity.
                                    MeasurementParameterBase flkTmpPrm = (MeasurementParameterBase)flkPrm.Clone();
                                    flkTmpPrm.SyncInterval = new SyncInterval(IntervalSynchronized.IS1MIN);
                                    flkTmpPrm.CalcultionBase = CalculationBase.Value;
                                    flkTmpPrm.Quantity = QuantityEnum.QAVG;
                                    flkPrmList.Add(flkTmpPrm);
                                }

                                topologyToFLKParamByTopology.Add(topologyToParamList.Key, flkPrmList);
                            }

                            // The rebuilt map goes on the first rule of the copy, and the copy is
                            // returned in place of the input.
                            ComplianceParam updatedComplianceParam = complianceParam.ShallowCopyWithMsrPrmsChange();
                            updatedComplianceParam.ListOfStatisticRuleAndParams.First().TopologyToParamListMap = topologyToFLKParamByTopology;
                            return updatedComplianceParam;
                        }
                    }
                }
            }

            return complianceParam;
        }

        /// <summary>
        /// Works from the first parameter of the first rule in the sync group. For a Sync_Binary
        /// interval it runs the binary existence check and allows
        /// MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD parameters per load. For an interval of 60 s or more,
        /// or a shorter one found in the summary while fast mode is off, it checks whether the
        /// evaluation period fits one request at the parameter's own resolution. For other
        /// intervals that divide a minute evenly, it checks whether loading at 5 minutes fits, and
        /// numOfHighResSamplesInOriginalSync receives the number of original intervals per minute.
        /// </summary>
        internal static void FindMaxOfPrmsToFetchTogether(FENROBEXLocalComponent comp,
            ComplianceData compliance,
            PQZDateTime syncStartTime, PQZDateTime endDateTime, double minDataAvailability,
            Dictionary<TimeRange, ComplianceResultEnum> timeRangeToNoDataFlagMap, bool isILExists,
            ComplianceParam complianceParam, long evaluationPeriod,
            List<FENROBEX.Data.Events.PQEvent> eventListForParam, List<FENROBEX.Data.Events.PQEvent> eventListForRule,
            ref float maxSamplesInSingleDataRequestMultBy, ref ComplianceResultEnum binaryExistanceResultForISN,
            KeyValuePair<SyncInterval, List<StatisticRuleAndParams>> syncToRuleListPair, Dictionary<string, ComplianceResultEnum> prmCodeToResultStatus,
            out List<StatisticRuleAndParams> curSyncRuleList,
            out bool isFullDataOfMsrPrmCanBeLoadedAtOnce, out int maxNumOfMsrPrmToGetTogether, out bool isMsrPrmExistsInSummary,
            out bool isNeedToSearchHighResInCaseOfFails, out SyncInterval originalSyncInterval, out SyncInterval syncInervalToLoadFromDB,
            out bool isNeedToTemporaryChangeSyncIntervalToGetMoreData, out int numOfHighResSamplesInOriginalSync)
        {
            // These out values are assigned before any branch, because every path below reads
            // them.
            curSyncRuleList = syncToRuleListPair.Value;
            var topologyToParamList = curSyncRuleList.First().TopologyToParamListMap;
            MeasurementParameterBase msrPrm = topologyToParamList.First().Value.First();

            if (msrPrm.IsHarmonicParameter)
            {
                // Harmonic parameters raise the multiplier to 4. For any other parameter, the ref
                // value keeps whatever the caller passed. The multiplier feeds both request-size
                // helpers below.
                maxSamplesInSingleDataRequestMultBy = (float)4.0;
            }

            // Defaults: nothing can be loaded at once, zero parameters per request, and data is
            // loaded at the parameter's own sync interval. These hold unless a branch below
            // overrides them.
            isFullDataOfMsrPrmCanBeLoadedAtOnce = false;
            maxNumOfMsrPrmToGetTogether = 0;
            isMsrPrmExistsInSummary = false;
            isNeedToSearchHighResInCaseOfFails = false;
            originalSyncInterval = msrPrm.SyncInterval;
            syncInervalToLoadFromDB = originalSyncInterval;
            isNeedToTemporaryChangeSyncIntervalToGetMoreData = false;
            numOfHighResSamplesInOriginalSync = 1;

            if (msrPrm.SyncInterval.SyncIntervalEnum != IntervalSynchronized.Sync_Binary)
            {
                // For sub-minute intervals, the high-resolution search starts enabled and is
                // cleared only when the parameter is found in the summary.
                if (msrPrm.SyncInterval.TimeIntervalInSec < ((double)60))
                {
                    isNeedToSearchHighResInCaseOfFails = true;
                    QuantityEnum tmpQuant = msrPrm.Quantity;

                    //Conisder holEx per-se only if avg holEx params are in the Summary - PQ1030-285
                    if (msrPrm.Quantity == QuantityEnum.HolEx)
                    {
                        // The quantity of the shared parameter object is changed only for the
                        // summary lookup and is put back right after it.
                        msrPrm.Quantity = QuantityEnum.QAVG;
                    }

                    // When the compliance settings ask to ignore the existence of sub-60 s
                    // parameters, the lookup is skipped, so isMsrPrmExistsInSummary stays false
                    // and the high-resolution search stays enabled.
                    bool isIgnoreExistenceCheck = compliance.IsNeedToIgnoreExistanceOfLessThan60SecPrm;
                    if (isIgnoreExistenceCheck == false && comp.IsMsrPrmExistsInSummary(msrPrm, isILExists))
                    {
                        isMsrPrmExistsInSummary = true;
                        isNeedToSearchHighResInCaseOfFails = false;
                    }

                    msrPrm.Quantity = tmpQuant;
                }

                // True only when fast mode is off and the sub-minute parameter is in the summary.
                // Such a parameter is then sized like a 60 s or longer one, at its own resolution.
                bool isNewProcedureForSyncLessThan60Sec = !compliance.IsFastModeForLessThan60SecPrmsEnabled && isMsrPrmExistsInSummary;

                // This uses a non-short-circuit |, but both operands are plain values, so the
                // outcome matches ||.
                if (60 <= msrPrm.SyncInterval.TimeIntervalInSec | isNewProcedureForSyncLessThan60Sec)
                {
                    //PQ1024-523 try precise evaluation period
                    double numOfIntervalsInFullData = NumOfIntervalsInFullData(evaluationPeriod, msrPrm);
                    long evaluationPeriodMayBe = evaluationPeriod;
                    // The full period fits one request only if the helper returns evaluationPeriod
                    // unchanged. Any other value leaves the defaults, so nothing is loaded at
                    // once.
                    evaluationPeriodMayBe = CalcEvaluationPeriodForNumOfIntervals(msrPrm, evaluationPeriodMayBe, numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);

                    if (evaluationPeriodMayBe == evaluationPeriod)
                    {
                        isFullDataOfMsrPrmCanBeLoadedAtOnce = true;
                        // How many parameters share one request comes from the interval count and
                        // the multiplier together.
                        maxNumOfMsrPrmToGetTogether = CalcNumOfMsrPrmToGetTogether(numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);
                    }
                }
                else
                {
                    // For example, a 10 s interval gives 6.0 intervals per minute and passes the
                    // integer test below. A 7 s interval gives about 8.57, so it skips the
                    // 5-minute fallback and the defaults stay.
                    double numOfIntervalsInMin = ((double)60) / msrPrm.SyncInterval.TimeIntervalInSec;

                    if ((int)numOfIntervalsInMin == numOfIntervalsInMin)
                    {
                        //for all tolerance high/low avg rules - try to find all relev params in list on 5m level
                        msrPrm.SyncInterval = new SyncInterval(IntervalSynchronized.IS5MIN);

                        double numOfIntervalsInFullData = NumOfIntervalsInFullData(evaluationPeriod, msrPrm);
                        long evaluationPeriodMayBe = evaluationPeriod;
                        evaluationPeriodMayBe = CalcEvaluationPeriodForNumOfIntervals(msrPrm, evaluationPeriodMayBe, numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);

                        msrPrm.SyncInterval = originalSyncInterval;

                        if (evaluationPeriodMayBe == evaluationPeriod)
                        {
                            int maxNumOfMsrPrmToGetTogetherFor5MinRes = CalcNumOfMsrPrmToGetTogether(numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);

                            // True when the rule event list exists and is empty, or the parameter
                            // event list is empty. A null rule list is not counted as empty.
                            bool isNoNeedOfIgnoringEventsInEvalPeriod = (eventListForRule != null && eventListForRule.Count == 0) || eventListForParam.Count == 0;
                            if (isNoNeedOfIgnoringEventsInEvalPeriod && isMsrPrmExistsInSummary == false)
                            {
                                //no events in evaluation period and no 60s msr prms in table
                                syncInervalToLoadFromDB = new SyncInterval(IntervalSynchronized.IS5MIN);
                                // On this path the 5-minute data alone is used.
                                // isNeedToTemporaryChangeSyncIntervalToGetMoreData stays false,
                                // and isNeedToSearchHighResInCaseOfFails keeps the value set for
                                // sub-minute intervals above.
                                maxNumOfMsrPrmToGetTogether = maxNumOfMsrPrmToGetTogetherFor5MinRes;
                                isFullDataOfMsrPrmCanBeLoadedAtOnce = true;
                                numOfHighResSamplesInOriginalSync = (int)numOfIntervalsInMin;
                            }
                            else
                            {
                                // With events in the period, or with the parameter present in the
                                // summary, the 5-minute load is marked as temporary and the
                                // high-resolution search is enabled. Before that, the fit is
                                // rechecked against the observation period when one is set, or
                                // otherwise against evaluationPeriod.
                                if (complianceParam.ObservationPeriod != PQZTimeSpan.MinValue)
                                {
                                    //recalc evaluationPeriodMayBe
                                    long tmpObservPeriod = complianceParam.ObservationPeriod.TicksTelroLor;
                                    // The observation period uses the same tick unit as
                                    // evaluationPeriod. Because the interval was restored above,
                                    // this count uses the original sub-minute interval.
                                    numOfIntervalsInFullData = NumOfIntervalsInFullData(tmpObservPeriod, msrPrm);
                                    evaluationPeriodMayBe = tmpObservPeriod;
                                    evaluationPeriodMayBe = CalcEvaluationPeriodForNumOfIntervals(msrPrm, evaluationPeriodMayBe, numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);

                                    // If the observation period does not come back unchanged,
                                    // every output keeps its default: nothing is loaded at once
                                    // and zero parameters are fetched per request.
                                    if (evaluationPeriodMayBe == tmpObservPeriod)
                                    {
                                        syncInervalToLoadFromDB = new SyncInterval(IntervalSynchronized.IS5MIN);
                                        isNeedToTemporaryChangeSyncIntervalToGetMoreData = true;
                                        maxNumOfMsrPrmToGetTogether = maxNumOfMsrPrmToGetTogetherFor5MinRes;
                                        isFullDataOfMsrPrmCanBeLoadedAtOnce = true;
                                        isNeedToSearchHighResInCaseOfFails = true;
                                        numOfHighResSamplesInOriginalSync = (int)numOfIntervalsInMin;
                                    }
                                }
                                else
                                {
                                    //recalc evaluationPeriodMayBe
                                    numOfIntervalsInFullData = NumOfIntervalsInFullData(evaluationPeriod, msrPrm);
                                    evaluationPeriodMayBe = evaluationPeriod;
                                    evaluationPeriodMayBe = CalcEvaluationPeriodForNumOfIntervals(msrPrm, evaluationPeriodMayBe, numOfIntervalsInFullData, maxSamplesInSingleDataRequestMultBy);

                                    // This is the same check as above, but against the full
                                    // evaluation period. It applies when no observation period is
                                    // configured.
                                    if (evaluationPeriodMayBe == evaluationPeriod)
                                    {
                                        syncInervalToLoadFromDB = new SyncInterval(IntervalSynchronized.IS5MIN);
                                        isNeedToTemporaryChangeSyncIntervalToGetMoreData = true;
                                        maxNumOfMsrPrmToGetTogether = maxNumOfMsrPrmToGetTogetherFor5MinRes;
                                        isFullDataOfMsrPrmCanBeLoadedAtOnce = true;
                                        isNeedToSearchHighResInCaseOfFails = true;
                                        numOfHighResSamplesInOriginalSync = (int)numOfIntervalsInMin;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Binary intervals skip resolution sizing. The existence check runs over the whole
                // synced range, from start to end.
                binaryExistanceResultForISN = CheckNoDataByBinaryExistance(comp, minDataAvailability, timeRangeToNoDataFlagMap,
                    syncStartTime.TicksTelroLor, endDateTime.TicksTelroLor, new TimeRange(syncStartTime, endDateTime));

                if (binaryExistanceResultForISN == ComplianceResultEnum.Blk && prmCodeToResultStatus != null && prmCodeToResultStatus.Count > 0)
                {
                    // A Blk result is replaced by the last value in the dictionary's enumeration
                    // order, but only when the dictionary has entries.
                    binaryExistanceResultForISN = prmCodeToResultStatus.Last().Value;
                }

                isFullDataOfMsrPrmCanBeLoadedAtOnce = true;
                // Binary existence data is treated as loadable in one pass, with the fixed maximum
                // number of parameters.
                maxNumOfMsrPrmToGetTogether = MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD;
            }
        }

        /// <summary>
        /// The order matters. Times are aligned per sync interval first, which also fills
        /// allRulesInAllSyncList. The aligned range is then split by the observation period. The
        /// shifted start and end come from the first and last windows, and events are fetched for
        /// that span. Finally, the span is stored under the first sync interval key.
        /// </summary>
        internal static void SyncTimeAndFilterEvents(FENROBEXLocalComponent comp,
            FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue, ComplianceData compliance,
            uint network, uint feeder, TopologyEnum complianceTopologyEnum,
            PQZDateTime startDateTime, ConfigurationParameterAndValue timeShiftConfig,
            Dictionary<PQZTimeSpan, TimeRange> intervalToTimeRange,
            Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, ref Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap,
            ref Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, FiltersGroupContainer filtersGroupContainer,
            List<EventClass> eventClassList, ref Dictionary<TimeRangeInTicks, List<FENROBEX.Data.Events.PQEvent>> timeRangeToEventListMap,
            ComplianceParam complianceParam, Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToComplianceTimeRangeMap,
            ref bool isObservationPeriodExist, ref long evaluationPeriod, long endTimeTicks,
            out List<TimeRange> timeRangeList,
            PQZTimeSpan syncByTimeSinceMidnight, ref PQZDateTime syncStartTime, ref PQZDateTime syncEndTime,
            Dictionary<SyncInterval, List<StatisticRuleAndParams>> syncIntervalToStatisticRuleListMap, List<StatisticRuleAndParams> allRulesInAllSyncList,
            out PQZDateTime startDateTimeAfterShift, out PQZDateTime endDateTimeAfterShift,
            out List<FENROBEX.Data.Events.PQEvent> eventListForParam, out List<FENROBEX.Data.Events.PQEvent> eventListForRule)
        {
            SyncStartAndEndTime(comp, startDateTime, intervalToTimeRange, endTimeTicks,
                ref evaluationPeriod, ref syncStartTime, ref syncEndTime, syncIntervalToStatisticRuleListMap, allRulesInAllSyncList);

            timeRangeList = SyncByObservationPeriod(comp, complianceParam, ref isObservationPeriodExist, ref evaluationPeriod, syncByTimeSinceMidnight, ref syncStartTime, ref syncEndTime);

            // timeRangeList holds at least one window here. It is either a single fixed window, or
            // the observation list whose First() and Last() were already read without error.
            long startTime = timeRangeList[0].StartTime.TicksTelroLor;
            long endTime = timeRangeList[timeRangeList.Count - 1].EndTime.TicksTelroLor;
            startDateTimeAfterShift = new PQZDateTime(startTime);
            endDateTimeAfterShift = new PQZDateTime(endTime);

            // Events are selected using only the first parameter of the first rule of the first
            // sync interval.
            MeasurementParameterBase msrPrm = syncIntervalToStatisticRuleListMap.First().Value.First().TopologyToParamListMap.First().Value.First();
            GetEventsAfterFilter(comp, serverPQEventValue, deviceEventValue, compliance, network, feeder, complianceTopologyEnum,
                eventClassToEventIDListMap, ref eventClassToComputedConfigIDListMap, ref eventClassToGeneratedByMap,
                filtersGroupContainer, eventClassList, ref timeRangeToEventListMap, allRulesInAllSyncList,
                startDateTimeAfterShift, endDateTimeAfterShift, msrPrm, out eventListForParam, out eventListForRule);

            // Dictionary.Add throws if this first sync key is already in the map, so each map must
            // receive each first key only once.
            syncIntervalToComplianceTimeRangeMap.Add(syncIntervalToStatisticRuleListMap.First().Key, new Tuple<long, long>(startTime, endTime));
        }

        /// <summary>
        /// A null result from GetAllPQEventsForStatisticParam means the event list is taken from
        /// timeRangeToEventListMap. Otherwise the fetched events are filtered by feeder and
        /// topology. The list is cached and the rule list derived only when
        /// IsAllPrmsFlagEventsTheSame is set; without that flag, eventListForRule stays null.
        /// </summary>
        private static void GetEventsAfterFilter(FENROBEXLocalComponent comp,
            FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue, ComplianceData compliance,
            uint network, uint feeder, TopologyEnum complianceTopologyEnum,
            Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, ref Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap,
            ref Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, FiltersGroupContainer filtersGroupContainer,
            List<EventClass> eventClassList, ref Dictionary<TimeRangeInTicks, List<FENROBEX.Data.Events.PQEvent>> timeRangeToEventListMap,
            List<StatisticRuleAndParams> allRulesInAllSyncList, PQZDateTime startDateTimeAfterShift, PQZDateTime endDateTimeAfterShift, MeasurementParameterBase msrPrm,
            out List<FENROBEX.Data.Events.PQEvent> eventListForParam, out List<FENROBEX.Data.Events.PQEvent> eventListForRule)
        {
            eventListForParam = GetAllPQEventsForStatisticParam(comp, serverPQEventValue, deviceEventValue,
                compliance.IsAllPrmsFlagEventsTheSame, ref eventClassToGeneratedByMap, eventClassToEventIDListMap,
                endDateTimeAfterShift.TicksTelroLor, startDateTimeAfterShift.TicksTelroLor, network, feeder, allRulesInAllSyncList,
                filtersGroupContainer, ref eventClassToComputedConfigIDListMap, ref timeRangeToEventListMap, msrPrm);

            // It stays null unless a branch below assigns it. FindMaxOfPrmsToFetchTogether does
            // not treat a null rule list as empty.
            eventListForRule = null;

            if (eventListForParam == null)
            {
                // If no list is cached for this exact tick range, TryGetValue sets
                // eventListForParam to null, and that null is passed on.
                timeRangeToEventListMap.TryGetValue(new TimeRangeInTicks(startDateTimeAfterShift.TicksTelroLor, endDateTimeAfterShift.TicksTelroLor), out eventListForParam);
                eventListForRule = GetPQEventsForStatisticRule(eventClassList, eventListForParam);
            }
            else
            {
                bool isSkippedFeederLevelEvents;
                eventListForParam = FilterEventByFeederAndTopology(comp, eventClassToGeneratedByMap, eventClassToComputedConfigIDListMap,
                    network, feeder, complianceTopologyEnum, eventListForParam, msrPrm, out isSkippedFeederLevelEvents);

                if (compliance.IsAllPrmsFlagEventsTheSame)
                {
                    if (isSkippedFeederLevelEvents == false)
                    {
                        // Only an unfiltered list, one with no feeder-level events skipped, is
                        // stored for reuse. Dictionary.Add throws if the range is already a key.
                        timeRangeToEventListMap.Add(new TimeRangeInTicks(startDateTimeAfterShift.TicksTelroLor, endDateTimeAfterShift.TicksTelroLor), eventListForParam);
                    }

                    eventListForRule = GetPQEventsForStatisticRule(eventClassList, eventListForParam);
                }
            }
        }

        /// <summary>
        /// When an observation period is set, the synced range is split into windows by
        /// CalcTimeRangeIntervals. The sync times and evaluationPeriod are then reset to span those
        /// windows, and isObservationPeriodExist becomes true. Without an observation period, a
        /// single window is returned, the ref values are not touched, and isObservationPeriodExist
        /// is not set to false.
        /// </summary>
        private static List<TimeRange> SyncByObservationPeriod(FENROBEXLocalComponent comp, ComplianceParam complianceParam,
            ref bool isObservationPeriodExist, ref long evaluationPeriod, PQZTimeSpan syncByTimeSinceMidnight, ref PQZDateTime syncStartTime, ref PQZDateTime syncEndTime)
        {
            List<TimeRange> timeRangeList;

            if (complianceParam.ObservationPeriod != PQZTimeSpan.MinValue)
            {
                PQZTimeSpan observationPeriod = complianceParam.ObservationPeriod;
                PQZTimeSpan slidingWindow = complianceParam.SlidingWindow;
                timeRangeList = CalcTimeRangeIntervals(comp, syncByTimeSinceMidnight, observationPeriod,
                    slidingWindow, complianceParam.IsCanTakeOnlyPartialObservationPeriod,
                    syncStartTime, syncEndTime);

                //Update Sync times according to observation-based time range
                syncStartTime = timeRangeList.First().StartTime;
                syncEndTime = timeRangeList.Last().EndTime;
                // For example, if the first window starts at 00:00 and the last ends at 01:10,
                // evaluationPeriod becomes 70 minutes in ticks.
                evaluationPeriod = (syncEndTime - syncStartTime).TicksTelroLor;
                isObservationPeriodExist = true;
            }
            else
            {
                timeRangeList = new List<TimeRange>();
                TimeRange fixedWindow = new TimeRange(syncStartTime, syncEndTime);
                timeRangeList.Add(fixedWindow);
            }

            return timeRangeList;
        }

        /// <summary>
        /// Each sync interval gets its own range, and the longest one wins: it sets syncStartTime
        /// and syncEndTime, and its length overwrites evaluationPeriod. The rules of every interval
        /// are appended to allRulesInAllSyncList without clearing it first. Aligned ranges are
        /// cached in intervalToTimeRange by interval length.
        /// </summary>
        private static void SyncStartAndEndTime(FENROBEXLocalComponent comp, PQZDateTime startDateTime, Dictionary<PQZTimeSpan, TimeRange> intervalToTimeRange, long endTimeTicks,
            ref long evaluationPeriod, ref PQZDateTime syncStartTime, ref PQZDateTime syncEndTime,
            Dictionary<SyncInterval, List<StatisticRuleAndParams>> syncIntervalToStatisticRuleListMap, List<StatisticRuleAndParams> allRulesInAllSyncList)
        {
            long startTimeLong;
            // evPeriod starts at 0, so only a range of positive length can win. Because the
            // comparisons below use a strict <, ties go to the interval that came first.
            long evPeriod = 0;

            foreach (KeyValuePair<SyncInterval, List<StatisticRuleAndParams>> syncIntervalToRuleListPair in syncIntervalToStatisticRuleListMap)
            {
                SyncInterval syncInterval = syncIntervalToRuleListPair.Key;
                double syncIntervalTimeInSeconds = syncInterval.TimeIntervalInSec;
                long evPeriodForSync = 0;
                // The rules are appended on each call, so passing the same list twice repeats
                // them.
                allRulesInAllSyncList.AddRange(syncIntervalToRuleListPair.Value);

                // Binary intervals are not aligned. They use the explicit start, or
                // evaluationPeriod counted back from the end.
                if (syncInterval.SyncIntervalEnum == IntervalSynchronized.Sync_Binary)
                {
                    //for ISN no need to sync
                    if (startDateTime != PQZDateTime.MinValue)
                    {
                        startTimeLong = startDateTime.TicksTelroLor;
                    }
                    else
                    {
                        // When no start is given, the incoming evaluationPeriod defines the
                        // window. This uses the value as it was before the method overwrites it at
                        // the end.
                        startTimeLong = endTimeTicks - evaluationPeriod;
                    }

                    evPeriodForSync = endTimeTicks - startTimeLong;

                    if (evPeriod < evPeriodForSync)
                    {
                        syncStartTime = new PQZDateTime(startTimeLong);
                        syncEndTime = new PQZDateTime(endTimeTicks);
                        evPeriod = evPeriodForSync;
                    }
                }
                else
                {
                    PQZDateTime startDT, endDT;

                    if (startDateTime != PQZDateTime.MinValue)
                    {
                        startTimeLong = startDateTime.TicksTelroLor;
                        long startTime, endTime;
                        TimeRange syncRange;
                        PQZTimeSpan syncIntervalTimeSpan = PQZTimeSpan.FromSeconds(syncIntervalTimeInSeconds);

                        // A cached range for the same interval length is reused, even if another
                        // sync key produced it.
                        if (intervalToTimeRange.TryGetValue(syncIntervalTimeSpan, out syncRange) == false)
                        {
                            // Spans whose Hours component is 2 are aligned through the component's
                            // local GMT offset rather than by plain rounding.
                            if (syncIntervalTimeSpan.Hours == 2)
                            {
                                PQZDateTime startDateUtc = new PQZDateTime(startTimeLong);
                                // The start is turned into a UTC DateTime so that the component
                                // can report the local offset at that instant. The offset and
                                // isDummy are then passed on to SyncTwoHours.
                                DateTime calcDT = new DateTime(startDateUtc.TicksDateTimeFormat, DateTimeKind.Utc);

                                bool isDummy;
                                TimeSpan offset = comp.GetLocalGMTOffset(calcDT, out isDummy);
                                SynchronizeUtils.SyncTwoHours(offset, isDummy, startTimeLong, endTimeTicks, long.MinValue, out startTime, out endTime);
                            }
                            else
                            {
                                //starttime - calculate based on user input(until 30 days ago)
                                //and round starttime by intervalTimeInSeconds
                                //start time value:  1000   interval: 300
                                //starttime = 1000 - (1000 % 300) = 900 
                                SynchronizeUtils.FindSyncTimeRange(startTimeLong, endTimeTicks, syncIntervalTimeSpan, out startTime, out endTime);
                            }

                            startDT = new PQZDateTime(startTime);
                            endDT = new PQZDateTime(endTime);

                            syncRange = new TimeRange(startDT, endDT);
                            // Ranges are cached on this path and on the 2-hour path below. A
                            // non-2-hour range without an explicit start is never cached.
                            intervalToTimeRange.Add(syncIntervalTimeSpan, syncRange);
                        }
                        else
                        {
                            startDT = syncRange.StartTime;
                            endDT = syncRange.EndTime;
                        }

                        evPeriodForSync = (endDT - startDT).TicksTelroLor;
                    }
                    else
                    {
                        // Without an explicit start, only 2-hour intervals are aligned. Other
                        // intervals keep the raw window, so their length equals the incoming
                        // evaluationPeriod.
                        startTimeLong = endTimeTicks - evaluationPeriod;
                        long startTime = startTimeLong;
                        long endTime = endTimeTicks;
                        TimeRange syncRange;
                        PQZTimeSpan syncIntervalTimeSpan = PQZTimeSpan.FromSeconds(syncIntervalTimeInSeconds);

                        if (syncIntervalTimeSpan.Hours == 2)
                        {
                            // The cache lookup happens only for 2-hour spans. The raw window used
                            // otherwise needs no alignment.
                            if (intervalToTimeRange.TryGetValue(syncIntervalTimeSpan, out syncRange) == false)
                            {
                                PQZDateTime startDateUtc = new PQZDateTime(startTimeLong);
                                DateTime calcDT = new DateTime(startDateUtc.TicksDateTimeFormat, DateTimeKind.Utc);

                                bool isDummy;
                                TimeSpan offset = comp.GetLocalGMTOffset(calcDT, out isDummy);
                                SynchronizeUtils.SyncTwoHours(offset, isDummy, startTimeLong, endTimeTicks, long.MinValue, out startTime, out endTime);

                                startDT = new PQZDateTime(startTime);
                                endDT = new PQZDateTime(endTime);

                                syncRange = new TimeRange(startDT, endDT);
                                intervalToTimeRange.Add(syncIntervalTimeSpan, syncRange);
                            }
                            else
                            {
                                startDT = syncRange.StartTime;
                                endDT = syncRange.EndTime;
                            }
                        }
                        else
                        {
                            startDT = new PQZDateTime(startTime);
                            endDT = new PQZDateTime(endTime);
                        }

                        evPeriodForSync = (endDT - startDT).TicksTelroLor;
                    }

                    // The longest aligned range seen so far becomes the sync window for all
                    // intervals.
                    if (evPeriod < evPeriodForSync)
                    {
                        syncStartTime = startDT;
                        syncEndTime = endDT;
                        evPeriod = evPeriodForSync;
                    }
                }
            }

            // If no interval gave a range of positive length, evaluationPeriod becomes 0 and the
            // sync times keep their incoming values.
            evaluationPeriod = evPeriod;
        }
    }
}
