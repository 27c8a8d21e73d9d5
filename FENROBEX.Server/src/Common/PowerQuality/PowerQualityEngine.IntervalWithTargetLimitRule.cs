/*
 * Evaluates interval-by-target statistic rules for one compliance parameter over a time range. For
 * each rule and each measurement parameter it records how much of the usable measured time fell
 * outside the probability limits and outside the target limits. CheckIntervalWithTargetLimitRule
 * first resolves the rules for the network nominal and topology. It then walks the measurement
 * parameters in one of three ways: with caller-supplied data, in batches read once over the whole
 * range, or one at a time with data read per evaluation-period chunk. Each chunk is stripped of
 * holes and flagged intervals before CheckValuesLimit counts out-of-limit intervals, and the last
 * chunk triggers the data-availability checks and the final limit calculations. Per-rule
 * IntervalByTargetSummary entries go into paramToStatisticResList, and ruleResList is finally
 * merged with every parameter's results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;

using FENROBEX.Common;
using TelroLor;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Server.Common;
using FENROBEX.Server.Components;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.PowerQuality;
using FENROBEX.Server.Common.PowerQuality.Data;

using Common.Logging;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Reports only through its reference and list arguments. On early exits ruleResList gets
        /// an error code appended; otherwise it is updated per rule index. paramToStatisticResList
        /// holds one dictionary per rule index. statisticRuleDataAvailableRes is only ever lowered,
        /// to the smallest availability percentage seen. A non-null msrPrmDataMAX makes the method
        /// evaluate msrPrmDataMAX, msrPrmDataMIN and updatedMsrPrm instead of reading data itself.
        /// </summary>
        private static void CheckIntervalWithTargetLimitRule(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, string complianceType, long evaluationPeriod,
         ComplianceResultEnum binaryExistanceResultForISN, float networkNominal, uint networkNum, uint feederNum, uint source, TopologyEnum complianceTopologyEnum,
         double minDataAvailabilityPercent, StatisticRuleAndParams statisticRule, short numOfMinToCalcAvg,
         List<PQEvent> PQEventList,
         ComplianceParam complianceParam,
         ParameterDataAndTimeRange<float> msrPrmDataMIN, ParameterDataAndTimeRange<float> msrPrmDataMAX, MeasurementParameterBase msrPrmRef, MeasurementParameterBase updatedMsrPrm,
         ConfigurationParameterAndValue timeShiftConfig,
         bool isNeedToSearchHighResInCaseOfFails, bool isFromClient, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList,
         ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
         ref List<float> ruleTimePercentList, ref double statisticRuleDataAvailableRes,
         ref List<ComplianceResultEnum> ruleResList,
         SyncInterval originalSyncInterval, bool isMsrPrmExistsInSummary, int numOfHighResSamplesInOriginalSync, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // Read once because every RuleLimit built for the summaries at the end receives both
            // presentation kinds.
            RuleLimitForPresentaionEnum complianceRuleLimitTypeForStatisticPresentation = complianceParam.RuleLimitTypeForStatisticPresentation;
            RuleLimitForPresentaionEnum complianceRuleLimitTypeForStatisticChart = complianceParam.RuleLimitTypeForStatisticChart;

            IntervalByTargetSummary complianceSummary = null;
            List<MeasurementParameterBase> msrPrmList = null;
            List<MeasurementParameterBase> refPrmList = null;
            // One inner list per evaluated measurement parameter, each holding one result per
            // rule; UpdateComplianceRuleResFromMsrPrmsRes merges them into ruleResList at the end.
            List<List<ComplianceResultEnum>> allResultsPerRule = new List<List<ComplianceResultEnum>>();

            ComplianceResultEnum tempRuleRes;
            // Shared out-result of GetMeasureParamList and GetRefMeasureParamList; anything other
            // than Success aborts with CalculatePowerQualityError.
            ComplianceResultEnum msrPrmResProcessTypeDataAvailNotEnoghOrProcessError = ComplianceResultEnum.Success;
            int numOfMsrPrmForIteration = 0;
            // A null MAX series means the method must find and read its own measurement
            // parameters.
            if (msrPrmDataMAX == null)
            {
                GetMeasureParamList(statisticRule, complianceTopologyEnum, out msrPrmList, out msrPrmResProcessTypeDataAvailNotEnoghOrProcessError);
                if (msrPrmResProcessTypeDataAvailNotEnoghOrProcessError != ComplianceResultEnum.Success)
                {
                    ruleResList.Add(ComplianceResultEnum.CalculatePowerQualityError);
                    return;
                }
                numOfMsrPrmForIteration = msrPrmList.Count;
                // The first parameter serves as the reference for the rule lookup and for the
                // expected interval count below.
                msrPrmRef = msrPrmList.First();
            }
            else
            {
                // Caller-supplied data always covers exactly one parameter, so the outer loop runs
                // once.
                numOfMsrPrmForIteration = 1;
                msrPrmRef = updatedMsrPrm;
            }

            bool hasInnerRules = false;
            // Rules come keyed by value range. With a single range its rules apply directly and
            // are copied into ruleIntervalsByTargetList. With several ranges the list stays empty
            // here, and hasInnerRules lets GetValuesForInnerRulesUsingMoreCriterion pick rules per
            // parameter later.
            Dictionary<ValRange, List<RuleStatistic>> valRangeToRuleListDic = FindRuleForNominalNetworkAndPhase(networkNominal, complianceTopologyEnum, statisticRule, msrPrmRef, calculatedConfigIEEE519);
            List<RuleIntervalsByTarget> ruleIntervalsByTargetList = new List<RuleIntervalsByTarget>();
            if (valRangeToRuleListDic == null || valRangeToRuleListDic.Count == 0)
            {
                ruleResList.Add(ComplianceResultEnum.ErrorEventConfigurationFlags);
                return;
            }
            if (valRangeToRuleListDic.Count == 1)
            {
                List<RuleStatistic> tmpRuleStatisticList = valRangeToRuleListDic.First().Value;
                int nRules = tmpRuleStatisticList.Count;
                for (int i = 0; i < nRules; i++)
                {
                    // Every rule in the single range must be a RuleIntervalsByTarget; one rule of
                    // another kind aborts the whole evaluation with CalculatePowerQualityError.
                    RuleIntervalsByTarget tmpRuleIntervalsByTarget = tmpRuleStatisticList[i] as RuleIntervalsByTarget;
                    if (tmpRuleIntervalsByTarget == null)
                    {
                        ruleResList.Add(ComplianceResultEnum.CalculatePowerQualityError);
                        return;
                    }
                    ruleIntervalsByTargetList.Add(tmpRuleIntervalsByTarget);
                }
            }
            else
            {
                hasInnerRules = true;
            }

            // The reference parameter list is fetched only for TrafficLightAmplitude limits and
            // only when the method reads its own data; a failed fetch aborts with
            // CalculatePowerQualityError.
            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.TrafficLightAmplitude && msrPrmDataMAX == null)
            {
                GetRefMeasureParamList(statisticRule, complianceTopologyEnum, out refPrmList, out msrPrmResProcessTypeDataAvailNotEnoghOrProcessError);
                if (msrPrmResProcessTypeDataAvailNotEnoghOrProcessError != ComplianceResultEnum.Success)
                {
                    ruleResList.Add(ComplianceResultEnum.CalculatePowerQualityError);
                    return;
                }
            }
            Guid compGuid = comp.CompGuid;
            // Assigning through the ref argument replaces the caller's list, so earlier contents
            // are not carried over.
            ruleTimePercentList = new List<float>();
            List <RuleHighLowLimits> ruleProbLimitsWithoutBaseProb = new List<RuleHighLowLimits>();
            List<RuleHighLowLimits> ruleTargetLimitsWithoutBaseProb = new List<RuleHighLowLimits>();
            // Fills the per-rule probability and target limits before any base probability is
            // applied; the nominal and average limit calculations later start from these.
            GetValusForInnerRules(ruleIntervalsByTargetList, ruleProbLimitsWithoutBaseProb, ruleTargetLimitsWithoutBaseProb, ruleTimePercentList, ruleResList);

            // NaN marks that no nominal target limit has been computed; the value ends up in every
            // summary.
            float limitValueByTargetForNominal = float.NaN;
            // Denominator for every availability percentage: the interval count a hole-free
            // evaluation period would hold, scaled by the high-res samples per sync interval.
            // Example: 1008 intervals with 3 samples each gives 3024.
            double numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes = NumOfIntervalsInFullData(evaluationPeriod, msrPrmRef) * numOfHighResSamplesInOriginalSync;
            int numOfMsrPrmToGetTogether = 0;
            long EvaluationPeriodOneMsrPrm = evaluationPeriod;

            // Chooses the read strategy. If CalcEvaluationPeriodForNumOfIntervals leaves the
            // period unchanged, the whole range is read at once and CalcNumOfMsrPrmToGetTogether
            // sets how many parameters share one read. Otherwise numOfMsrPrmToGetTogether stays 0
            // and each parameter is read chunk by chunk. With caller data both keep their initial
            // values.
            if (msrPrmDataMAX == null)
            {
                EvaluationPeriodOneMsrPrm = CalcEvaluationPeriodForNumOfIntervals(msrPrmList[0], EvaluationPeriodOneMsrPrm, numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes, 1);
                if (EvaluationPeriodOneMsrPrm == evaluationPeriod)
                {
                    numOfMsrPrmToGetTogether = CalcNumOfMsrPrmToGetTogether(numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes, 1);
                }
            }
            // j is advanced only inside the body by the mode-specific branches, and every mode
            // advances it at least once per pass.
            int j = 0;
            while (j < numOfMsrPrmForIteration)
            {
                MeasurementParameterBase msrPrm = null;
                List<List<long>> originalTimes = null;
                List<List<long>> originalHoleTimes = null;
                List<List<float>> originalValues = null;
                List<List<float>> originalHoleValues = null;
                List<MeasurementParameterBase> msrPrmListForCurrIteration = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> updatedMsrPrmList = new List<MeasurementParameterBase>();
                int numOfMsrPrmForOneIteration = 0;
                ComplianceResultEnum processRes = ComplianceResultEnum.Success;
                if (msrPrmDataMAX == null)
                {
                    // Batched mode takes up to numOfMsrPrmToGetTogether parameters per pass.
                    // Example: 7 parameters taken 3 at a time give passes of 3, 3 and 1.
                    while (numOfMsrPrmForOneIteration < numOfMsrPrmToGetTogether && j < numOfMsrPrmForIteration)
                    {
                        msrPrmListForCurrIteration.Add(msrPrmList[j]);
                        numOfMsrPrmForOneIteration++;
                        j++;
                    }
                    if (msrPrmListForCurrIteration.Count > 0)
                    {
                        // One read over the whole range returns parallel lists indexed like
                        // msrPrmListForCurrIteration: times, hole times, original values,
                        // hole-corrected values and the updated parameters.
                        processRes = GetDataAndTimeRange(comp, startTimeTicks, endTimeTicks, msrPrmListForCurrIteration, msrPrmList[0].SyncInterval, isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType, networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined, isFromClient,
                            out originalTimes, out originalHoleTimes, out originalHoleValues, out originalValues, out updatedMsrPrmList);
                    }
                    // In chunked mode the batch loop above never runs (0 < 0 is false), so no
                    // batch read happens. The single parameter is taken here and read later, per
                    // chunk, through msrPrmList[j - 1].
                    if (numOfMsrPrmToGetTogether == 0)
                    {
                        msrPrmListForCurrIteration.Add(msrPrmList[j]);
                        j++;
                    }
                    numOfMsrPrmForOneIteration = msrPrmListForCurrIteration.Count;
                }
                else
                {
                    numOfMsrPrmForOneIteration = 1;
                    j++;
                }

                // i indexes the parameter within the current batch; chunked and caller modes make
                // exactly one pass.
                for (int i = 0; i < numOfMsrPrmForOneIteration; i++)
                {
                    long startTime = startTimeTicks;
                    bool isLastIterationGlobalRes = false;
                    PQZTimeSpan totalTimeOutsidePQ = PQZTimeSpan.Zero;
                    // Per-rule accumulators for the current parameter, each sized to the rule
                    // count below and reset for every parameter.
                    List< ComplianceResultEnum> localPNRuleResultList = new List<ComplianceResultEnum>();//results that per phase
                    List<float> PNRuleLowRes = new List<float>();
                    List<float> PNRuleHighRes = new List<float>();
                    List<int> intervalsOutsideTheLimitsLow = new List<int>();
                    List<int> intervalsOutsideTheLimitsHigh = new List<int>();
                    List<ComplianceResultEnum> allResultsPerRuleMsrPrm = new List<ComplianceResultEnum>();

                    // May reselect the rules for this parameter when several value ranges exist;
                    // an error result aborts the whole evaluation.
                    if (GetValuesForInnerRulesUsingMoreCriterion(updatedMsrPrmList, i, hasInnerRules, valRangeToRuleListDic, ruleIntervalsByTargetList,
                        ruleProbLimitsWithoutBaseProb, ruleTargetLimitsWithoutBaseProb, ruleTimePercentList, ruleResList, calculatedConfigIEEE519) == ComplianceResultEnum.CalculatePowerQualityError)
                    {
                        ruleResList.Add(ComplianceResultEnum.CalculatePowerQualityError);
                        return;
                    }

                    // One slot per rule, starting at zero counts and Success, so later status
                    // updates can tell an untouched rule from one that already has a status.
                    for (int index = 0; index < ruleIntervalsByTargetList.Count; index++)
                    {
                        PNRuleLowRes.Add(0.0f);
                        PNRuleHighRes.Add(0.0f);
                        localPNRuleResultList.Add(ComplianceResultEnum.Success);
                        intervalsOutsideTheLimitsLow.Add(0);
                        intervalsOutsideTheLimitsHigh.Add(0);
                        allResultsPerRuleMsrPrm.Add(ComplianceResultEnum.Success);
                    }
                    // The list is added now, and later writes to allResultsPerRuleMsrPrm are seen
                    // through allResultsPerRule because both refer to the same list.
                    allResultsPerRule.Add(allResultsPerRuleMsrPrm);

                    List<RuleHighLowLimits> ruleProbLimits = new List<RuleHighLowLimits>();
                    List<RuleHighLowLimits> ruleTargetLimits = new List<RuleHighLowLimits>();
                    // As used below, numOfSamplesOutsideTheLimitsFromOriginalData sums every
                    // interval read, as value count times high-res samples. numOfHoles sums the
                    // intervals left after holes and flags are removed. CheckValuesLimit also
                    // receives both by reference.
                    int numOfSamplesOutsideTheLimitsFromOriginalData = 0;
                    int numOfHoles = 0;
                    double resPercent = 0.0;
                    double resValidPercent = 0.0;
                    // float.MinValue and float.MaxValue mean no target value has been seen yet;
                    // they are turned into NaN before the summary is built.
                    float highestMinTargetToCalcCalculateLimitForTargetForNominal = float.MinValue;
                    float lowestMinTarget = float.MaxValue;
                    // Passed to CalcLowHighProb; only chunked mode sets it to false.
                    bool updateTimeRange = true;
                    // Sentinel so the nominal target limit is computed only on the first chunk
                    // that has usable values.
                    float BestHighLowByTarget = float.MinValue;
                    float BestHighLimitByTarget = float.MinValue;
                    ParameterDataAndTimeRange<float> msrPrmData = null;
                    ParameterDataAndTimeRange<float> refMsrPrmData = null;
                    List<float> valuesListOriginalDataWithoutHoles = null;
                    List<float> valuesListOriginalDataIncludingHoles = null;
                    // A failed batch read skips the chunk loop and marks every rule as an error in
                    // the else branch.
                    if (processRes == ComplianceResultEnum.Success)
                    {
                        // Walks the range in evaluation-period chunks and clips the last one.
                        // Example: start 0, end 250, period 100 gives [0,100), [100,200) and
                        // [200,250), and only the last sets isLastIterationGlobalRes.
                        for (; startTime < endTimeTicks; startTime += EvaluationPeriodOneMsrPrm)
                        {
                            long timeDiff = endTimeTicks - startTime;
                            long endTime;
                            if (timeDiff <= EvaluationPeriodOneMsrPrm)
                            {
                                isLastIterationGlobalRes = true;
                                endTime = startTime + timeDiff;
                            }
                            else
                            {
                                endTime = startTime + EvaluationPeriodOneMsrPrm;
                            }
                            // By default every event is used; chunked mode narrows this to the
                            // events inside the current chunk.
                            List<PQEvent> pqInsideIteration = PQEventList;
                            // Chunked mode reads the current parameter for just this chunk,
                            // converting the chunk bounds to PQZDateTime ticks for the read.
                            if (msrPrmDataMAX == null && numOfMsrPrmToGetTogether == 0)
                            {
                                msrPrm = msrPrmList[j - 1];
                                List<long> timesListForCurrMsrPrm;
                                List<long> timesListForCurrMsrPrmHole;
                                List<float> valuesListForCurrMsrPrmFix;
                                List<float> valuesListForCurrMsrPrmOriginal;
                                PQZDateTime startTimePQZDateTime = new PQZDateTime(startTime);
                                PQZDateTime endTimePQZDateTime = new PQZDateTime(endTime);
                                processRes = GetDataAndTimeRange(comp, startTimePQZDateTime.TicksTelroLor, endTimePQZDateTime.TicksTelroLor, msrPrm, true, msrPrm.SyncInterval, isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType, networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                                    out timesListForCurrMsrPrm, out timesListForCurrMsrPrmHole, out valuesListForCurrMsrPrmFix,
                                    out valuesListForCurrMsrPrmOriginal, out updatedMsrPrm, CalculationTypeEnum.Normal, null);
                                // A failed chunk read marks every rule as an error and stops the
                                // chunks for this parameter; the summaries below are still built
                                // from what accumulated so far.
                                if (processRes != ComplianceResultEnum.Success)
                                {
                                    for (int index = 0; index < ruleIntervalsByTargetList.Count; index++)
                                    {
                                        ruleResList[index] = ComplianceResultEnum.CalculatePowerQualityError;
                                        allResultsPerRuleMsrPrm[index] = processRes;
                                    }
                                    break;
                                }
                                msrPrm = updatedMsrPrm;
                                // Both series share the chunk's times: the evaluated series
                                // carries the original values, the reference series the corrected
                                // ones.
                                msrPrmData = new ParameterDataAndTimeRange<float>(timesListForCurrMsrPrm, timesListForCurrMsrPrmHole, valuesListForCurrMsrPrmOriginal);
                                refMsrPrmData = new ParameterDataAndTimeRange<float>(timesListForCurrMsrPrm, timesListForCurrMsrPrmHole, valuesListForCurrMsrPrmFix);
                                // Reset on every chunk so the per-phase result starts as missing
                                // data until CalcLowHighProb sets it.
                                for (int i1 = 0; i1 < localPNRuleResultList.Count; i1++)
                                {
                                    localPNRuleResultList[i1] = ComplianceResultEnum.DataNaOrNotExist;
                                }
                                pqInsideIteration = new List<PQEvent>();
                                FilterPQEventsByTimeRange(PQEventList, pqInsideIteration, startTimePQZDateTime, endTimePQZDateTime);
                                updateTimeRange = false;
                            }
                            else if (msrPrmDataMAX != null)
                            {
                                msrPrm = updatedMsrPrm;
                                msrPrmData = msrPrmDataMAX;
                                refMsrPrmData = msrPrmDataMIN;
                                updateTimeRange = true;
                            }
                            else if (numOfMsrPrmToGetTogether > 0)
                            {
                                msrPrm = updatedMsrPrmList[i];
                                msrPrmData = new ParameterDataAndTimeRange<float>(originalTimes[i],
                                    originalHoleTimes[i], originalValues[i]);
                                refMsrPrmData = new ParameterDataAndTimeRange<float>(originalTimes[i],
                                    originalHoleTimes[i], originalHoleValues[i]);
                                updateTimeRange = true;
                            }
                            // Example: 144 values with 2 high-res samples each add 288 to the
                            // running total of intervals read.
                            int totalNumIntervalsInThisIteration = msrPrmData.HistoricalDataList.Count * numOfHighResSamplesInOriginalSync;
                            numOfSamplesOutsideTheLimitsFromOriginalData += totalNumIntervalsInThisIteration;
                            // Removes hole values and values flagged by the chunk's PQ events or
                            // by the user-selected time ranges, and returns the remaining values
                            // and times.
                            GetNonFlaggedMsrData(refMsrPrmData, msrPrmData, pqInsideIteration, userSelectedFlaggedTimeRangeInTicksList, msrPrm,
                            out valuesListOriginalDataIncludingHoles, out valuesListOriginalDataWithoutHoles,
                                out List<long> timesListWithoutHoles, out List<long> timesListHolesWithoutHoles);
                            int totalNumIntervalsInThisIterationWithoutHoleAndFlagged = valuesListOriginalDataWithoutHoles.Count * numOfHighResSamplesInOriginalSync;
                            numOfHoles += totalNumIntervalsInThisIterationWithoutHoleAndFlagged;
                            // Tells CheckValuesLimit that the chunk lost some intervals to holes
                            // or flags.
                            bool isPartOfDataMissingOrFlagged = totalNumIntervalsInThisIteration != totalNumIntervalsInThisIterationWithoutHoleAndFlagged;
                            // Availability is judged only on the last chunk, once every chunk's
                            // counts have been added.
                            if (isLastIterationGlobalRes)
                            {
                                // Double division because the denominator is double. Example: 900
                                // intervals read out of 1000 expected gives 90.
                                resPercent = numOfSamplesOutsideTheLimitsFromOriginalData / numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes * 100.0;
                                if (resPercent < statisticRuleDataAvailableRes)
                                {
                                    statisticRuleDataAvailableRes = resPercent;
                                }
                                // The branches are tried in order and the first match sets the
                                // rule's status: nothing read, nothing usable, too little read,
                                // then a missing or short binary existence result.
                                for (int index = 0; index < ruleIntervalsByTargetList.Count; index++)
                                {
                                    if (numOfSamplesOutsideTheLimitsFromOriginalData == 0)
                                    {
                                        localPNRuleResultList[index] = ComplianceResultEnum.DataNotExist;
                                        // A list element cannot be passed by ref, so the rule's
                                        // current status goes through a local and
                                        // UpdateRes.UpdateComplianceRuleOrParamResult merges the
                                        // new status into it.
                                        tempRuleRes = ruleResList[index];
                                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.DataNotExist, ref tempRuleRes, null);
                                        ruleResList[index] = tempRuleRes;
                                        allResultsPerRuleMsrPrm[index] = ComplianceResultEnum.DataNotExist;
                                    }
                                    else if (numOfHoles == 0)
                                    {
                                        tempRuleRes = ruleResList[index];
                                        allResultsPerRuleMsrPrm[index] = ComplianceResultEnum.NotInMeasuredPeriod;
                                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NotInMeasuredPeriod, ref tempRuleRes, null);
                                        ruleResList[index] = tempRuleRes;
                                        localPNRuleResultList[index] = ComplianceResultEnum.DataNotExist;
                                    }
                                    else if (resPercent < minDataAvailabilityPercent)
                                    {
                                        tempRuleRes = ruleResList[index];
                                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NotEnoughData, ref tempRuleRes, null);
                                        ruleResList[index] = tempRuleRes;
                                        allResultsPerRuleMsrPrm[index] = ComplianceResultEnum.NotEnoughData;
                                    }
                                    else if (binaryExistanceResultForISN == ComplianceResultEnum.DataNotExist || binaryExistanceResultForISN == ComplianceResultEnum.NotEnoughData)
                                    {
                                        tempRuleRes = ruleResList[index];
                                        UpdateRes.UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN, ref tempRuleRes, null);
                                        ruleResList[index] = tempRuleRes;
                                        allResultsPerRuleMsrPrm[index] = binaryExistanceResultForISN;
                                    }
                                }
                            }
                            // Chunks with no usable values skip every limit check.
                            if (totalNumIntervalsInThisIterationWithoutHoleAndFlagged > 0)
                            {
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Constant)
                                {
                                    // The Count guard makes the constant limits be computed once
                                    // per parameter; each probability limit then takes its rule's
                                    // time-percent limit.
                                    if (ruleProbLimits.Count == 0)
                                    {
                                        CalculateLimitForConst(ruleIntervalsByTargetList, ref ruleProbLimits, ref ruleTargetLimits);
                                        for (int i2 = 0; i2 < ruleIntervalsByTargetList.Count; i2++)
                                        {
                                            ruleProbLimits[i2].PercentageLimit = ruleIntervalsByTargetList[i2].TimePercentLimit;
                                        }
                                    }

                                    // Counts the intervals outside the probability and target
                                    // limits for this chunk. On Success the loop moves to the next
                                    // chunk, and on the last chunk that ends the loop without
                                    // reaching the final-limit block below. Any other result stops
                                    // the chunks for this parameter.
                                    if (CheckValuesLimit(comp, msrPrm, startTimeTicks, endTimeTicks, isNeedToSearchHighResInCaseOfFails, complianceType, isLastIterationGlobalRes, statisticRule, complianceParam, networkNum, feederNum, source, isPartOfDataMissingOrFlagged,
                                        ruleProbLimits, ruleTargetLimits, timesListWithoutHoles, timesListHolesWithoutHoles, valuesListOriginalDataIncludingHoles, valuesListOriginalDataWithoutHoles,
                                        originalSyncInterval, isMsrPrmExistsInSummary, isFromClient, UpdateNumberOfValidByTargetSamples, UpdateNumberOfValidByTargetSamples, FindIfOutsideTheLimitsByTarget, ref highestMinTargetToCalcCalculateLimitForTargetForNominal, ref lowestMinTarget,
                                        ref totalTimeOutsidePQ, ref numOfSamplesOutsideTheLimitsFromOriginalData, ref numOfHoles,
                                        ref intervalsOutsideTheLimitsLow, intervalsOutsideTheLimitsHigh,
                                        ref ruleResList, calculatedConfigIEEE519) == ComplianceResultEnum.Success)
                                    {
                                        continue;
                                    }
                                    break;
                                }
                                // Limit types other than Constant and Nominal do no per-chunk
                                // check; they go straight to the last chunk.
                                if (statisticRule.ComplianceLimitType != ComplianceLimitTypeEnum.Nominal)
                                {
                                    if (!isLastIterationGlobalRes)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                // The nominal target limit is computed once; a NaN result stops
                                // the chunks for this parameter.
                                if (BestHighLowByTarget == float.MinValue)
                                {
                                    CalculateLimitByTargetForNominal(comp, startTimeTicks, endTimeTicks, numOfMinToCalcAvg, ruleProbLimitsWithoutBaseProb, ruleTargetLimitsWithoutBaseProb,
                                         msrPrm, ref ruleProbLimits, ref ruleTargetLimits,
                                         ref allResultsPerRuleMsrPrm, ref ruleResList, out limitValueByTargetForNominal);
                                    if (float.IsNaN(limitValueByTargetForNominal))
                                    {
                                        break;
                                    }
                                    BestHighLowByTarget = limitValueByTargetForNominal;
                                }
                                // Same per-chunk counting as the Constant branch, now against the
                                // nominal-derived limits.
                                if (CheckValuesLimit(comp, msrPrm, startTimeTicks, endTimeTicks, isNeedToSearchHighResInCaseOfFails, complianceType, isLastIterationGlobalRes, statisticRule, complianceParam, networkNum, feederNum, source, isPartOfDataMissingOrFlagged,
                                    ruleProbLimits, ruleTargetLimits, timesListWithoutHoles, timesListHolesWithoutHoles, valuesListOriginalDataIncludingHoles, valuesListOriginalDataWithoutHoles,
                                    originalSyncInterval, isMsrPrmExistsInSummary, isFromClient, UpdateNumberOfValidByTargetSamples, UpdateNumberOfValidByTargetSamples, FindIfOutsideTheLimitsByTarget,
                                    ref highestMinTargetToCalcCalculateLimitForTargetForNominal, ref lowestMinTarget,
                                    ref totalTimeOutsidePQ, ref numOfSamplesOutsideTheLimitsFromOriginalData, ref numOfHoles,
                                    ref intervalsOutsideTheLimitsLow, intervalsOutsideTheLimitsHigh,
                                    ref ruleResList, calculatedConfigIEEE519) == ComplianceResultEnum.Success)
                                {
                                    continue;
                                }
                                break;
                                }
                            }
                            // Reached on the last chunk for limit types other than Constant and
                            // Nominal, or when the last chunk has no usable values.
                            if (isLastIterationGlobalRes)
                            {
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Constant)
                                {
                                    CalculateLimitByTargetForConst(ruleIntervalsByTargetList, ref ruleProbLimits, ref ruleTargetLimits);
                                }
                                // The final limit calculations run only if any interval was read
                                // at all.
                                if (numOfSamplesOutsideTheLimitsFromOriginalData > 0)
                                {
                                    if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                                    {
                                        CalculateLimitByTargetForNominal(comp, startTimeTicks, endTimeTicks, numOfMinToCalcAvg, ruleProbLimitsWithoutBaseProb, ruleTargetLimitsWithoutBaseProb,
                                            msrPrm, ref ruleProbLimits, ref ruleTargetLimits,
                                            ref allResultsPerRuleMsrPrm, ref ruleResList, out limitValueByTargetForNominal);
                                    }
                                    else
                                    {
                                        // Only TrafficLightTime gets average-based limits here;
                                        // other remaining types keep the limits computed so far.
                                        if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.TrafficLightTime)
                                        {
                                            CalculateLimitForAvgByTarget(startTimeTicks, numOfMinToCalcAvg, ruleProbLimitsWithoutBaseProb, ruleTargetLimitsWithoutBaseProb,
                                                msrPrm, ref ruleProbLimits, ref ruleTargetLimits,
                                                ref allResultsPerRuleMsrPrm, ref ruleResList, out limitValueByTargetForNominal, out BestHighLimitByTarget);
                                        }
                                    }
                                }
                                // Ends the chunk loop, which has already reached its last chunk.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The batch read failed, so this parameter gets an error status for every
                        // rule and no counts.
                        msrPrm = msrPrmListForCurrIteration[i];
                        for (int index = 0; index < ruleIntervalsByTargetList.Count; index++)
                        {
                            ruleResList[index] = ComplianceResultEnum.CalculatePowerQualityError;
                            allResultsPerRuleMsrPrm[index] = processRes;
                        }
                    }
                    // Derives the per-phase results and the high and low probability values from
                    // the last processed chunk's value lists. These lists stay null if no chunk
                    // got as far as GetNonFlaggedMsrData.
                    CalcLowHighProb(ruleIntervalsByTargetList, valuesListOriginalDataIncludingHoles, valuesListOriginalDataWithoutHoles, lowestMinTarget, highestMinTargetToCalcCalculateLimitForTargetForNominal, updateTimeRange, ref localPNRuleResultList, ref PNRuleHighRes, ref PNRuleLowRes);

                    for (int index = 0; index < ruleIntervalsByTargetList.Count; index++)
                    {
                        float percentageWithProb = 0.0f;
                        float percentageWithTarget = 0.0f;
                        // numOfHoles is the usable interval count; zero means nothing usable was
                        // left to judge.
                        if (numOfHoles != 0)
                        {
                            // Example: 950 usable of 1000 expected gives 95. It is capped at 100
                            // because the usable count can exceed the expected count.
                            resValidPercent = numOfHoles / numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes * 100.0;
                            if (resValidPercent > 100)
                            {
                                resValidPercent = 100;
                            }
                            // Rules already marked with a data-shortage status get no pass
                            // evaluation, and their percentages stay 0.
                            if (allResultsPerRuleMsrPrm[index] != ComplianceResultEnum.DataNotExist && allResultsPerRuleMsrPrm[index] != ComplianceResultEnum.NotEnoughData && allResultsPerRuleMsrPrm[index] != ComplianceResultEnum.NotEnoughDataCalcStat && allResultsPerRuleMsrPrm[index] != ComplianceResultEnum.NotInMeasuredPeriod)
                            {
                                // Example: 30 of 1000 usable intervals outside the low limits
                                // gives 3%, which is below a 5% time limit, so Pass. With 60
                                // outside (6%) but 20 outside the target (2%), the result is
                                // PassByTarget.
                                percentageWithProb = (float)intervalsOutsideTheLimitsLow[index] / numOfHoles * 100;
                                percentageWithTarget = (float)intervalsOutsideTheLimitsHigh[index] / numOfHoles * 100;
                                if (percentageWithProb < (float)ruleIntervalsByTargetList[index].TimePercentLimit)
                                {
                                    tempRuleRes = ruleResList[index];
                                    UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Pass, ref tempRuleRes, null);
                                    ruleResList[index] = tempRuleRes;
                                    // Only a rule still at Success takes the new status, so an
                                    // earlier status for this parameter is kept.
                                    allResultsPerRuleMsrPrm[index] = allResultsPerRuleMsrPrm[index] == ComplianceResultEnum.Success ? ComplianceResultEnum.Pass : allResultsPerRuleMsrPrm[index];
                                }
                                else if (percentageWithTarget < (float)ruleIntervalsByTargetList[index].TimePercentLimit)
                                {
                                    tempRuleRes = ruleResList[index];
                                    UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.PassByTarget, ref tempRuleRes, null);
                                    ruleResList[index] = tempRuleRes;
                                    allResultsPerRuleMsrPrm[index] = allResultsPerRuleMsrPrm[index] == ComplianceResultEnum.Success ? ComplianceResultEnum.PassByTarget : allResultsPerRuleMsrPrm[index];
                                }
                                // Capped after the comparison, so the cap changes only the
                                // reported percentage.
                                if (percentageWithProb > 100)
                                {
                                    percentageWithProb = 100;
                                }
                                if (percentageWithTarget > 100)
                                {
                                    percentageWithTarget = 100;
                                }
                            }
                        }
                        else
                        {
                            // With no usable intervals these limit types report
                            // NotInMeasuredPeriod, replacing only a Success status.
                            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Constant ||
                                statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.TrafficLightTime ||
                                statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                            {
                                if (ruleResList[index] == ComplianceResultEnum.Success)
                                {
                                    ruleResList[index] = ComplianceResultEnum.NotInMeasuredPeriod;
                                }
                                if (allResultsPerRuleMsrPrm[index] == ComplianceResultEnum.Success)
                                {
                                    allResultsPerRuleMsrPrm[index] = ComplianceResultEnum.NotInMeasuredPeriod;
                                }
                            }
                        }

                        // Limits stay NaN when no limits were computed for this rule.
                        float probHighLimit = float.NaN;
                        float probLowLimit = float.NaN;
                        float targetHighLimit = float.NaN;
                        float targetLowLimit = float.NaN;
                        if (ruleProbLimits.Count > index)
                        {
                            probHighLimit = ruleProbLimits[index].HighLimit;
                            probLowLimit = ruleProbLimits[index].LowLimit;
                            if (ruleTargetLimits.Count > index)
                            {
                                targetHighLimit = ruleTargetLimits[index].HighLimit;
                                targetLowLimit = ruleTargetLimits[index].LowLimit;
                            }
                            // A range from float.MinValue to float.MaxValue is open on both sides
                            // and is reported as NoLimitsDefined, overriding any other status.
                            if (float.MinValue.Equals(ruleProbLimits[index].LowLimit) && float.MaxValue.Equals(ruleProbLimits[index].HighLimit))
                            {
                                allResultsPerRuleMsrPrm[index] = ComplianceResultEnum.NoLimitsDefined;
                            }
                        }
                        // Each RuleLimit pairs the rule's configured limit with the computed
                        // value, along with the limit type and presentation settings.
                        FENROBEX.PowerQuality.Rules.RuleLimit probLimitHigh = new FENROBEX.PowerQuality.Rules.RuleLimit(
                                ((RuleStatistic)ruleIntervalsByTargetList[index]).HighLimit,
                                probHighLimit, statisticRule.ComplianceLimitType,
                                complianceRuleLimitTypeForStatisticPresentation, complianceRuleLimitTypeForStatisticChart);
                        FENROBEX.PowerQuality.Rules.RuleLimit probLimitLow = new FENROBEX.PowerQuality.Rules.RuleLimit(
                            ((RuleStatistic)ruleIntervalsByTargetList[index]).LowLimit,
                            probLowLimit, statisticRule.ComplianceLimitType,
                            complianceRuleLimitTypeForStatisticPresentation,
                            complianceRuleLimitTypeForStatisticChart);
                        FENROBEX.PowerQuality.Rules.RuleLimit targetLimitHighLimitByTarget = new FENROBEX.PowerQuality.Rules.RuleLimit(ruleIntervalsByTargetList[index].HighLimitByTarget,
                            targetHighLimit, statisticRule.ComplianceLimitType,
                            complianceRuleLimitTypeForStatisticPresentation,
                            complianceRuleLimitTypeForStatisticChart);
                        FENROBEX.PowerQuality.Rules.RuleLimit targetLimitLowLimitByTarget = new FENROBEX.PowerQuality.Rules.RuleLimit(
                            ruleIntervalsByTargetList[index].LowLimitByTarget,
                            targetLowLimit, statisticRule.ComplianceLimitType,
                            complianceRuleLimitTypeForStatisticPresentation,
                            complianceRuleLimitTypeForStatisticChart);
                        // Unset sentinels become NaN. Both variables keep that value for the
                        // following rule indices, because they are reused across the loop.
                        if (lowestMinTarget == float.MaxValue || highestMinTargetToCalcCalculateLimitForTargetForNominal == float.MinValue)
                        {
                            lowestMinTarget = float.NaN;
                            highestMinTargetToCalcCalculateLimitForTargetForNominal = float.NaN;
                        }
                        complianceSummary = new IntervalByTargetSummary(allResultsPerRuleMsrPrm[index],
                            (float)resPercent, (float)resValidPercent, lowestMinTarget, highestMinTargetToCalcCalculateLimitForTargetForNominal, localPNRuleResultList[index],
                            PNRuleHighRes[index],
                            PNRuleLowRes[index], (int)numOfIntervalsWithoutAnyHoleWithHighestResAsBaseRes, numOfSamplesOutsideTheLimitsFromOriginalData,
                            numOfHoles, limitValueByTargetForNominal,
                            intervalsOutsideTheLimitsLow[index], percentageWithProb,
                            intervalsOutsideTheLimitsHigh[index], percentageWithTarget,
                            probLimitLow, probLimitHigh,
                            targetLimitLowLimitByTarget, targetLimitHighLimitByTarget);
                        // Dictionaries are created lazily, one per rule index, and shared by every
                        // parameter evaluated with the same list.
                        if (paramToStatisticResList.Count <= index)
                        {
                            Dictionary<MeasurementParameterBase, StatisticSummary> x = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                            paramToStatisticResList.Add(x);
                        }
                        // The parameter is cloned before its SyncInterval is set, so the key
                        // carries the original sync interval.
                        if (msrPrm.SyncInterval != originalSyncInterval)
                        {
                            msrPrm = (MeasurementParameterBase)msrPrm.Clone();
                            msrPrm.SyncInterval = originalSyncInterval;
                        }
                        // Dictionary.Add throws if an equal key is already present for this rule
                        // index.
                        paramToStatisticResList[index].Add(msrPrm, complianceSummary);
                    }
                }
            }
            // Folds every parameter's per-rule results into the final per-rule results in
            // ruleResList.
            UpdateComplianceRuleResFromMsrPrmsRes(allResultsPerRule, ref ruleResList, null);
        }
       
    }
}
