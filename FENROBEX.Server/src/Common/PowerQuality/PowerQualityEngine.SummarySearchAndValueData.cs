/*
 * Reads stored non-flagged measurement data for a component over a time range and turns it into
 * input for compliance evaluation. SearchPrmInSummaryDBAndUpdateValidity fetches MIN and MAX
 * series through a GetDataAndTimeRange overload. It checks each loaded sample against rule limits
 * through caller-supplied delegates and updates running extremes and data-interval counts held in
 * ref parameters. The two GetDataAndTimeRange overloads shown here rebuild network/feeder
 * parameters with the requested sync interval and network, feeder and source numbers, request them
 * from DataComposerManager, and flatten the result into parallel start-time, end-time and value
 * lists. GetIEEE519Generation derives a reduced copy of a compliance definition and caches it in
 * the shared FENROBEXComplianceManager map, keyed by compliance code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Common;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Data.Common.Values;
using HeatMapData = FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
using System.Data.SqlClient;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Evaluates one stretch of samples, from sampleNum through lastFailSampleNum, against the
        /// rule limits using data loaded for startTimeInTicks..endTimeInTicks. It returns the fetch
        /// result if that failed, DataNotAvailable when nothing came back for a range over one
        /// minute, and Success otherwise. On success maxVal, minVal, the valid-sample lists and
        /// both interval counters are adjusted in place. When isMSrPrmSyncChanged is false, the
        /// loaded values are also written into the caller's non-flagged MIN/MAX history lists.
        /// </summary>
        private static ComplianceResultEnum SearchPrmInSummaryDBAndUpdateValidity(
            FENROBEXLocalComponent comp,
            MeasurementParameterBase curMsrPrm, long startTimeInTicks,
            long endTimeInTicks, StatisticRuleAndParams statisticRule,
            ComplianceParam complianceParam, uint networkNum, uint feederNum, uint source,
            List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList,
            int sampleNum, int lastFailSampleNum,
            List<long> endTimeListNonFlagged, bool isMSrPrmSyncChanged, float safetyInterval,
            List<float> historicalDataListNonFlaggedMIN, List<float> historicalDataListNonFlaggedMAX,
            SyncInterval originalSyncInterval, bool isMsrPrmExistsInSummary, bool isFromClient, int numOfHighResSamplesInOriginalSync,
            Func<
                List<RuleHighLowLimits>,
                List<RuleHighLowLimits>,
                List<int>,
                List<int>,
                float,
                float,
                short,
                bool> updateNumberOfValidSamples,
            Action<
                List<RuleHighLowLimits>,
                List<int>,
                List<int>,
                short> addNumberOfValidSamples,
            Func<
                List<RuleHighLowLimits>,
                List<RuleHighLowLimits>,
                float,
                float,
                bool> findIfOutsideTheLimits,
            ref float maxVal, ref float minVal, ref int numOfDataIntervalsInAllTimeRange, ref int numOfDataIntervalsNonFlaggedInAllTimeRange, ref List<int> validDataNumList, List<int> validDataByTargetNumList,
            ref List<ComplianceResultEnum> ruleResList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // Number of data intervals the caller counts for this gap, where each sample in the
            // inclusive range covers numOfHighResSamplesInOriginalSync intervals. For example,
            // sampleNum 8, lastFailSampleNum 10 and 3 intervals per sample give (10 - 8 + 1) * 3 =
            // 9. It is taken before the loop below advances sampleNum.
            int noDataIntervalsInGap = (lastFailSampleNum - sampleNum + 1) * numOfHighResSamplesInOriginalSync;
            // Filled by the GetDataAndTimeRange call below as parallel lists holding one start
            // tick, end tick, MIN value and MAX value per loaded interval.
            List<long> startTimeList, endTimeList;
            List<float> historicalDataListMIN, historicalDataListMAX;


            //check if is valid for compliance - from start time to end time - from summaryDB
            ComplianceResultEnum isValidComplianceRes = GetDataAndTimeRange(comp, startTimeInTicks, endTimeInTicks,
                curMsrPrm, isFromClient, originalSyncInterval, isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType,
                networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                out startTimeList, out endTimeList,
                out historicalDataListMIN, out historicalDataListMAX, out var updatedMsrPrm,
                CalculationTypeEnum.NonFlagged, calculatedConfigIEEE519
            );

            // A failed fetch is copied into ruleResList at every index of limitList, so
            // ruleResList must be at least as long as limitList. Counts and extremes are left
            // untouched on this path.
            if (isValidComplianceRes != ComplianceResultEnum.Success)
            {
                for (int i = 0; i < limitList.Count; i++)
                {
                    ruleResList[i] = isValidComplianceRes;
                }

                return isValidComplianceRes;
            }

            // Overlap in ticks between the previous sample's end time and the first loaded start
            // time. It stays 0 when the loaded data starts at or after that end.
            long difTimeStamps = 0;

            if (startTimeList.Count > 0)
            {
                // Only a stretch that follows an earlier sample can overlap it, and
                // endTimeListNonFlagged must hold at least sampleNum entries here.
                if (sampleNum > 0)
                {
                    if (startTimeList[0] < endTimeListNonFlagged[sampleNum - 1])
                    {
                        difTimeStamps = endTimeListNonFlagged[sampleNum - 1] - startTimeList[0];
                    }
                    // When the overlap is longer than safetyInterval, addNumberOfValidSamples is
                    // called with -1 for the limit lists. For example, a previous end at tick
                    // 1,000, a first start at tick 400 and a safetyInterval of 300 give an overlap
                    // of 600, which is greater than 300, so the call is made.
                    if (safetyInterval < difTimeStamps)
                    {
                        addNumberOfValidSamples(limitList, validDataNumList, validDataByTargetNumList, -1);
                    }
                }

            }
            else
            {
                // Nothing was loaded. A range longer than one minute reports DataNotAvailable
                // without writing ruleResList. A range of one minute or less falls through with
                // empty lists, so the loops do nothing and only the interval shortfall below is
                // applied.
                PQZTimeSpan difTime = new PQZTimeSpan(endTimeInTicks - startTimeInTicks);

                if (1 < difTime.TotalMinutes)
                    return ComplianceResultEnum.DataNotAvailable;
            }


            //go over loadd data samples and chech if are within the limits
            if (!isMSrPrmSyncChanged)
            {
                // With the sync unchanged, each loaded value also replaces the caller's
                // non-flagged history at position sampleNum. Writes past the end of those lists
                // are skipped, but sampleNum still advances. sampleNum is a by-value parameter, so
                // the advance stays local to this call.
                for (int j = 0; j < historicalDataListMAX.Count; j++)
                {
                    if (sampleNum < historicalDataListNonFlaggedMAX.Count)
                    {
                        historicalDataListNonFlaggedMAX[sampleNum] = historicalDataListMAX[j];
                        historicalDataListNonFlaggedMIN[sampleNum] = historicalDataListMIN[j];
                    }
                    // The MAX value feeds the upper-limit check and maxVal, and the MIN value
                    // feeds the target-limit check and minVal. The step of 1 adds one sample per
                    // loaded interval, and the delegate's bool result is not used.
                    float procVal = historicalDataListMAX[j];
                    float procValByTargetLimit = historicalDataListMIN[j];
                    updateNumberOfValidSamples(limitList, limitByTargetList, validDataNumList, validDataByTargetNumList, procVal, procValByTargetLimit, 1);

                    if (minVal > procValByTargetLimit)
                    {
                        minVal = procValByTargetLimit;
                    }
                    if (maxVal < procVal)
                    {
                        maxVal = procVal;
                    }
                    sampleNum++;
                }
            }
            else
            {
                // With the sync changed, loaded values are only checked and folded into the
                // extremes, and the caller's history lists are left as they are.
                for (int j = 0; j < historicalDataListMAX.Count; j++)
                {
                    float procVal = historicalDataListMAX[j];
                    float procValByTargetLimit = historicalDataListMIN[j];
                    updateNumberOfValidSamples(limitList, limitByTargetList, validDataNumList, validDataByTargetNumList, procVal, procValByTargetLimit, 1);
                    if (minVal > procValByTargetLimit)
                    {
                        minVal = procValByTargetLimit;
                    }
                    if (maxVal < procVal)
                    {
                        maxVal = procVal;
                    }
                }
            }



            // Fewer loaded intervals than the gap expects lowers both totals by the shortfall; for
            // example, an expected 9 against 6 loaded intervals subtracts 3 from each. When at
            // least as many intervals were loaded as expected, the totals stay unchanged.
            if (startTimeList.Count < noDataIntervalsInGap)
            {
                numOfDataIntervalsInAllTimeRange -= (noDataIntervalsInGap - startTimeList.Count);
                numOfDataIntervalsNonFlaggedInAllTimeRange -= (noDataIntervalsInGap - startTimeList.Count);
            }
            return ComplianceResultEnum.Success;
        }
        #region build Compliance from Non IEEE519 TO IEEE519

        /// <summary>
        /// Returns a reduced variant of a compliance definition in which each nominal range/phase
        /// entry with several value ranges keeps only the range with the smallest MaxVal. The
        /// variant is cached in
        /// FENROBEXComplianceManager.Instance.SpecialComplianceNameToComplianceMap under the
        /// compliance code, so later calls with that code return the cached object instead of
        /// rebuilding it. The map is created here when it is null.
        /// </summary>
        private static ComplianceData GetIEEE519Generation(ComplianceData compliance)
        {
            ComplianceData newCompliance = null;
            if (FENROBEXComplianceManager.Instance.SpecialComplianceNameToComplianceMap != null)
            {
                if (FENROBEXComplianceManager.Instance.SpecialComplianceNameToComplianceMap.TryGetValue(compliance.ComplianceCode, out newCompliance))
                {
                    compliance = newCompliance;

                }
            }
            else
            {
                FENROBEXComplianceManager.Instance.SpecialComplianceNameToComplianceMap = new Dictionary<string, ComplianceData>();
            }
            // On a cache miss, this builds a copy that keeps the source compliance's settings but
            // starts with an empty parameter list. That list is filled below one parameter at a
            // time, in source order.
            if (newCompliance == null)
            {
                newCompliance = new ComplianceData(compliance.ComplianceCode, compliance.ComplianceName, compliance.ComplianceVersion, compliance.TaskCode,
                    compliance.TaskVersion, compliance.EvaluationPeriod, compliance.SlidingWindow,
                    compliance.ClientRequestSlidingWindow, compliance.SyncByTimeSinceMidnight
                    , compliance.MinDataAvailability, new List<ComplianceParam>(),
                    compliance.IsFastModeForLessThan60SecPrmsEnabled, compliance.IsNeedTotalEventsTableSummary,
                    compliance.IsNeedToShowDataAvailabilityInReport, compliance.IsEventCountLimitIsConstant,
                    compliance.EventsIDForCompliance, compliance.ConfigurationsForCompliance,
                    compliance.ConfigToValForReportMap, compliance.EventsAggDuration,
                    compliance.MaxNumOfEventsInReportSummary, compliance.MsrPrmNotInRules,
                    compliance.ReportImagePath, compliance.AdditionalReportInfo,
                    compliance.AdditionalClientInfo, compliance.NumOfMinToCalcAvg);
                foreach (ComplianceParam compliParam in compliance.ComplianceParamList)
                {
                    // Defaults to the source parameter object itself, which is reused unchanged
                    // when none of its statistic rule sets has an entry with more than one value
                    // range.
                    ComplianceParam newCompliParam = compliParam;
                    List<StatisticRuleAndParams> newStatisticRuleAndParams = null;
                    foreach (StatisticRuleAndParams StatisticRuleAndParam in compliParam.ListOfStatisticRuleAndParams)
                    {
                        Dictionary<ComplianceNominalRangeAndPhases,
                            Dictionary<ValRange, List<RuleStatistic>>>
                            NewStatisticRuleDictionary = null;
                        foreach (var statisticRule in StatisticRuleAndParam.StatisticRuleDictionary)
                        {
                            // Entries with a single value range are not copied, so a rebuilt rule
                            // set holds only the entries that had several ranges. A rule set with
                            // no such entry is left out of the new list.
                            if (statisticRule.Value.Count > 1)
                            {
                                if (NewStatisticRuleDictionary == null)
                                {
                                    NewStatisticRuleDictionary = new Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>>();
                                }
                                // Picks the range with the smallest MaxVal, starting from the
                                // first entry; the strict comparison keeps the earlier range on
                                // ties. For ranges with MaxVal 5, 8 and 3, the one with 3 and its
                                // rule statistics are kept.
                                KeyValuePair<ValRange, List<RuleStatistic>> min = statisticRule.Value.First();
                                ValRange newVal = min.Key;
                                List<RuleStatistic> RuleStatisticList = min.Value;
                                foreach (var rule in statisticRule.Value)
                                {
                                    if (rule.Key.MaxVal < newVal.MaxVal)
                                    {
                                        newVal = rule.Key;
                                        RuleStatisticList = rule.Value;
                                    }
                                }
                                var key = statisticRule.Key;
                                // The key is rebuilt from the same nominal range and phases type,
                                // and its new dictionary holds only the chosen range.
                                ComplianceNominalRangeAndPhases newComplianceKey = new ComplianceNominalRangeAndPhases(key.ComplianceNominalRange, key.PhasesType);
                                Dictionary<ValRange, List<RuleStatistic>> newDic = new
                                    Dictionary<ValRange, List<RuleStatistic>>();
                                NewStatisticRuleDictionary.Add(newComplianceKey, newDic);
                                newDic.Add(newVal, RuleStatisticList);
                            }
                        }

                        if (NewStatisticRuleDictionary != null)
                        {
                            if (newStatisticRuleAndParams == null)
                            {
                                newStatisticRuleAndParams = new List<StatisticRuleAndParams>();
                            }
                            // Copies the rule set's other settings and swaps in the reduced
                            // dictionary.
                            StatisticRuleAndParams newStatisticRuleAndParam = new StatisticRuleAndParams(
                                StatisticRuleAndParam.EventToExcludeList, StatisticRuleAndParam.ComplianceLimitType,
                                StatisticRuleAndParam.IsNominalLimitless,
                                NewStatisticRuleDictionary, StatisticRuleAndParam.TopologyToParamListMap, StatisticRuleAndParam.LimitByMeasurePrmMap);
                            newStatisticRuleAndParams.Add(newStatisticRuleAndParam);
                        }
                    }
                    if (newStatisticRuleAndParams != null)
                    {
                        // A new parameter is created only when at least one rule set was reduced.
                        // Its other settings come from the source parameter, and its rule-set list
                        // holds only the reduced sets.
                        newCompliParam = new ComplianceParam(compliParam.EvaluationPeriod, compliParam.ObservationPeriod, compliParam.SlidingWindow,
                            compliParam.SyncByTimeSinceMidnight,
                            compliParam.IsCanTakeOnlyPartialObservationPeriod, newStatisticRuleAndParams, compliParam.ListOfEventRuleAndEvent,
                            compliParam.ComplianceParamCode, compliParam.ComplianceParamDisplayName, compliParam.NominalRangeToDescriptionInfoMap, compliParam.ChartDataInfoList, compliParam.NominalToTotalEventNumLimitInTimeRangeMap,
                            compliParam.IsShowSummaryTable, compliParam.ShowingResultSummaryCondition, compliParam.IsUsedPrmForDataExistence, compliParam.RuleLimitTypeForStatisticPresentation,
                            compliParam.RuleLimitTypeForStatisticChart);
                    }
                    newCompliance.ComplianceParamList.Add(newCompliParam);
                }

                // Stored under the source compliance code, the same key the lookup above uses.
                FENROBEXComplianceManager.Instance.SpecialComplianceNameToComplianceMap[compliance.ComplianceCode] = newCompliance;
            }
            return newCompliance;
        }
        #endregion
        #region get Data and time ranges

        /// <summary>
        /// Gets the data values and their time ranges for the measurement parameters.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="startTimeTicks">The start time ticks.</param>
        /// <param name="endTimeTicks">The end time ticks.</param>
        /// <param name="msrPrmList">The MSR PRM list.</param>
        /// <param name="startTimeListOfList">The start time list of list.</param>
        /// <param name="endTimeListOfList">The end time list of list.</param>
        /// <param name="historicalDataListOfList">The historical data list of list.</param>
        /// <returns></returns>
        private static ComplianceResultEnum GetDataAndTimeRange(FENROBEXLocalComponent comp,
            long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList, SyncInterval syncInterval, uint network, uint feeder, uint source, bool isTakePrmAsItDefined,
            out List<List<long>> startTimeListOfList, out List<List<long>> endTimeListOfList,
            out List<List<float>> historicalDataListOfList, out List<MeasurementParameterBase> updatedMsrPrmList)
        {
            // The out lists are created before any early return, so callers receive empty lists on
            // UnsupportedCalculationInterval. When an exception is caught, they receive lists
            // filled up to the failing point.
            startTimeListOfList = new List<List<long>>();
            endTimeListOfList = new List<List<long>>();
            historicalDataListOfList = new List<List<float>>();
            updatedMsrPrmList = new List<MeasurementParameterBase>();

            bool isAnalyticsRequest = false;
            if (syncInterval.SyncIntervalEnum == IntervalSynchronized.HighRes)
            {
                isAnalyticsRequest = true;
            }

            // High-resolution intervals are rejected by this overload before any data is
            // requested.
            if (syncInterval.SyncIntervalEnum == IntervalSynchronized.HighRes)
            {
                return ComplianceResultEnum.UnsupportedCalculationInterval;
            }

            try
            {
                for (int i = 0; i < msrPrmList.Count; i++)
                {
                    var msrPrm = msrPrmList[i];
                    // Network/feeder parameters are rebuilt so the request uses the given sync
                    // interval and the network, feeder and source numbers that
                    // GetSourceNetworkFeeder returns for their phase and group. Other parameter
                    // types are passed on unchanged.
                    if (msrPrm is NetworkFeederMeasurementParameter)
                    {
                        var networkFeederMsr = (NetworkFeederMeasurementParameter)msrPrm;
                        var phase = networkFeederMsr.Phase;
                        var group = networkFeederMsr.Group;
                        GetSourceNetworkFeeder(network, feeder, source, phase, group, out var networkNum, out var feederNum, out var sourceNum);
                        var calcBase = networkFeederMsr.CalcultionBase;
                        var quantity = networkFeederMsr.Quantity;
                        // Unless isTakePrmAsItDefined is set, the quantity is forced to QAVG
                        // instead of the parameter's own quantity.
                        if (!isTakePrmAsItDefined)
                        {
                            quantity = QuantityEnum.QAVG;
                        }
                        else
                        {
                            quantity = networkFeederMsr.Quantity;
                        }
                        var avgType = networkFeederMsr.AvgType;
                        // Non-harmonic and harmonic parameters are both rebuilt with the
                        // requested interval.
                        if (networkFeederMsr.HarmonicNum == null)
                        {
                            networkFeederMsr = new NetworkFeederMeasurementParameter(networkNum, feederNum, sourceNum, phase, group, syncInterval, calcBase, quantity, avgType);
                        }
                        else
                        {
                            networkFeederMsr = new NetworkFeederMeasurementParameter(networkNum, feederNum, sourceNum, phase, group, syncInterval, calcBase, quantity, avgType, networkFeederMsr.HarmonicNum);
                        }
                        updatedMsrPrmList.Add(networkFeederMsr);
                    }
                    else updatedMsrPrmList.Add(msrPrm);
                }

                // The request gets a separate list, while updatedMsrPrmList keeps the order used
                // below to match results to parameters.
                List<MeasurementParameterBase> newMsrPrmList = new List<MeasurementParameterBase>();
                newMsrPrmList.AddRange(updatedMsrPrmList);
                var componentTimeZoneId = comp.GetComponentTimeZoneID();

                GetBaseDataRecord request = null;
                if (!isAnalyticsRequest)
                {
                    request = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, newMsrPrmList,
                                                    CalculationTypeEnum.NonFlagged, 0, long.MinValue, null, false, componentTimeZoneId);
                }
                else
                {
                    request = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, newMsrPrmList,
                                                    CalculationTypeEnum.NonFlagged, 1, long.MinValue, null, false, componentTimeZoneId);
                }


                // Blocks on the asynchronous fetch through Result. Any exception inside this try,
                // including one from the fetch, makes the method return DataNotAvailable.
                BaseDataRecord dataRecord = DataComposerManager.Instance.GetDataAsync(request, true, true).Result.Item1;
                dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues();

                // Each stored timestamp marks an interval start, and its end is the start plus the
                // interval length; for example, a 600-second interval starting at 10:00 ends at
                // 10:10.
                double secondInSyncInterval = syncInterval.TimeIntervalInSec;
                for (int i = 0; i < updatedMsrPrmList.Count; i++)
                {
                    // Results are matched to parameters through the rebuilt parameter objects, in
                    // updatedMsrPrmList order.
                    dataRecord.MeasurementContainer.TryGetValue(updatedMsrPrmList[i], out var mpav);
                    List<BaseValue> values = mpav.MeasurementValues;
                    List<long> historicalStartTime = new List<long>();
                    List<long> historicalEndTime = new List<long>();
                    List<float> historicalDataList = new List<float>();
                    if (values != null)
                    {
                        for (int j = 0; j < values.Count; j++)
                        {
                            BaseValue baseValue = values[j];
                            // Value j is paired with DataTimeStamps[j]. Values with Invalid status
                            // are skipped, so the three output lists stay aligned with each other
                            // but can be shorter than the timestamps. Types other than REAL4 and
                            // REAL8 are stored as float.MinValue.
                            float curData = float.MinValue;
                            if (baseValue.Type == FENROBEXType.REAL4)
                            {
                                BaseDataValue<float> val = baseValue as BaseDataValue<float>;
                                if (val.Status == DataValueStatus.Invalid)
                                    continue;
                                curData = val.Value;
                            }
                            else if (baseValue.Type == FENROBEXType.REAL8)
                            {
                                BaseDataValue<double> val = baseValue as BaseDataValue<double>;
                                if (val.Status == DataValueStatus.Invalid)
                                    continue;
                                // REAL8 values are narrowed to float.
                                curData = (float)val.Value;
                            }

                            historicalStartTime.Add(dataRecord.DataTimeStamps[j].TicksTelroLor);
                            historicalEndTime.Add(dataRecord.DataTimeStamps[j].AddSeconds(secondInSyncInterval).TicksTelroLor);
                            historicalDataList.Add(curData);
                        }
                    }
                    // Each parameter gets one entry, empty when no values came back, so the outer
                    // lists line up index for index with updatedMsrPrmList.
                    startTimeListOfList.Add(historicalStartTime);
                    endTimeListOfList.Add(historicalEndTime);
                    historicalDataListOfList.Add(historicalDataList);
                }
            }
            catch
            {
                return ComplianceResultEnum.DataNotAvailable;
            }

            return ComplianceResultEnum.Success;
        }


        /// <summary>
        /// Gets the data values and their time ranges for the measurement parameter.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="startTimeTicks">The start time ticks.</param>
        /// <param name="endTimeTicks">The end time ticks.</param>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <param name="startTimeList">The start time list.</param>
        /// <param name="endTimeList">The end time list.</param>
        /// <param name="historicalDataList">The historical data list.</param>
        /// <returns></returns>
        private static ComplianceResultEnum GetDataAndTimeRange(FENROBEXLocalComponent comp,
            long startTimeTicks, long endTimeTicks, MeasurementParameterBase msrPrm, SyncInterval syncInterval, QuantityEnum quantityEnum, uint network, uint feeder, uint source, bool isTakePrmAsItDefined,
            out List<long> startTimeList, out List<long> endTimeList,
            out List<float> historicalDataList, out MeasurementParameterBase updatedMsrPrm)
        {
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            historicalDataList = new List<float>();
            // Starts as the given parameter, so a parameter that is not a network/feeder one is
            // requested unchanged.
            updatedMsrPrm = msrPrm;
            bool isAnalyticsRequest = false;
            // Unlike the list overload, this overload accepts high-resolution intervals and marks
            // them as analytics requests.
            if (syncInterval.SyncIntervalEnum == IntervalSynchronized.HighRes)
            {
                isAnalyticsRequest = true;
            }

            try
            {
                if (msrPrm is NetworkFeederMeasurementParameter)
                {
                    var networkFeederMsr = (NetworkFeederMeasurementParameter)msrPrm;
                    var phase = networkFeederMsr.Phase;
                    var group = networkFeederMsr.Group;
                    GetSourceNetworkFeeder(network, feeder, source, phase, group, out var networkNum, out var feederNum, out var sourceNum);
                    var calcBase = networkFeederMsr.CalcultionBase;
                    // quantityEnum is used as passed unless isTakePrmAsItDefined is set, in which
                    // case the parameter's own quantity is used.
                    if (isTakePrmAsItDefined)
                    {
                        quantityEnum = networkFeederMsr.Quantity;
                    }
                    var avgType = networkFeederMsr.AvgType;
                    if (networkFeederMsr.HarmonicNum == null)
                    {
                        // Like the list overload, this one applies the requested sync interval
                        // to both harmonic and non-harmonic parameters.
                        updatedMsrPrm = new NetworkFeederMeasurementParameter(networkNum, feederNum, sourceNum, phase, group, syncInterval,
                            calcBase, quantityEnum, avgType);
                    }
                    else
                    {
                        updatedMsrPrm = new NetworkFeederMeasurementParameter(networkNum, feederNum, sourceNum, phase, group, syncInterval,
                                     calcBase, quantityEnum, avgType, networkFeederMsr.HarmonicNum);
                    }
                }

                List<MeasurementParameterBase> newMsrPrmList = new List<MeasurementParameterBase>() { updatedMsrPrm };
                var componentTimeZoneId = comp.GetComponentTimeZoneID();


                GetBaseDataRecord request = null;
                // The two requests differ only in the sixth argument, which is 0 for normal
                // intervals and 1 for high-resolution ones.
                if (!isAnalyticsRequest)
                {
                    request = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, newMsrPrmList,
                                                    CalculationTypeEnum.NonFlagged, 0, long.MinValue, null, false, componentTimeZoneId);
                }
                else
                {
                    request = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, newMsrPrmList,
                                                    CalculationTypeEnum.NonFlagged, 1, long.MinValue, null, false, componentTimeZoneId);
                }

                // Blocks on the asynchronous fetch through Result, and a failure here ends in the
                // catch below.
                BaseDataRecord dataRecord = DataComposerManager.Instance.GetDataAsync(request, true, true).Result.Item1;

                // The request holds one parameter, so its result is taken as the first entry. An
                // empty result makes First throw, which is returned as DataNotAvailable.
                var mpav =
                    dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
                double secondInSyncInterval = syncInterval.TimeIntervalInSec;



                List<BaseValue> values = mpav.MeasurementValues;
                if (values != null)
                {
                    for (int j = 0; j < values.Count; j++)
                    {
                        BaseValue baseValue = values[j];
                        // Conversion matches the list overload: Invalid values are skipped, REAL8
                        // is narrowed, and other types become float.MinValue.
                        float curData = float.MinValue;
                        if (baseValue.Type == FENROBEXType.REAL4)
                        {
                            BaseDataValue<float> val = baseValue as BaseDataValue<float>;
                            if (val.Status == DataValueStatus.Invalid)
                                continue;
                            curData = val.Value;
                        }
                        else if (baseValue.Type == FENROBEXType.REAL8)
                        {
                            BaseDataValue<double> val = baseValue as BaseDataValue<double>;
                            if (val.Status == DataValueStatus.Invalid)
                                continue;
                            curData = (float)val.Value;
                        }

                        // Value j is timed by DataTimeStamps[j] and ends one sync interval later.
                        startTimeList.Add(dataRecord.DataTimeStamps[j].TicksTelroLor);
                        endTimeList.Add(dataRecord.DataTimeStamps[j].AddSeconds(secondInSyncInterval).TicksTelroLor);
                        historicalDataList.Add(curData);
                    }
                }

            }
            catch
            {
                // On an exception, the out lists may hold the values gathered so far, and
                // updatedMsrPrm may already be the rebuilt parameter.
                return ComplianceResultEnum.DataNotAvailable;
            }

            return ComplianceResultEnum.Success;
        }
        #endregion
    }
}
