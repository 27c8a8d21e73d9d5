using System;
using Common.Logging;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using System.Linq;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Components;
using MathNet.Numerics.LinearAlgebra;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Tests sample msrNum of the cancel parameter against limits derived from the definition's
        /// reference type, and returns whether enough successful samples have accumulated to count
        /// as a cancel. The counter numOfIntervalsOfCancelEvent is passed by ref.
        /// IsNumOfSuccessBigEnough updates it, and an invalid location reference resets it to 0.
        /// Reference types with no case in the switch leave the result false and the counter
        /// untouched.
        /// </summary>
        private static bool SubEngineForGenericCancel(ExploreEventConfiguration exploreEventConfiguration, EventDetection cancelEventDetection,
            float avgOfLastNSamples, float cancelMsrPrmVal, float minVal, float maxVal, int msrNum,
            CancelDetectionDetails cancelDetectionDetails, ref int numOfIntervalsOfCancelEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // A limit stays NaN for a deviation that does not exist; the evaluators below are only
            // given the limit of a deviation that exists.
            float cancelLimitA = Single.NaN;
            float cancelLimitB = Single.NaN;
            bool isSuccessCancelInterval = false;
            // Each side's result starts as false, so a missing deviation contributes false to
            // EvaluateLogicBetweenOperators.
            bool isSucceedCancelEvaluationForDevA = false;
            bool isSucceedCancelEvaluationForDevB = false;
            bool isSucceedCancelEvaluationForDevAandB = false;
            float minuendCancel = Single.NaN;
            switch (cancelEventDetection.RefType)
            {
                // User-defined limits do not change from sample to sample:
                // PrepareCancelDetectionDefInGenericEngine stores deviation A's limit at
                // FinalLimitList[0] and B's at [1], so here they are only read.
                case ReferenceTypeEnum.FromUserDefinedVal:
                    if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
                    {
                        // Outside low-res end search, the single value cancelMsrPrmVal is compared
                        // against both limits; in low-res end search, the interval's minVal and
                        // maxVal are passed to EvaluateOperationResult instead.
                        if (calculationEventDetails.CalculationEventStateType != Enums.CalculationEventEnum.SearchEndInLowRes)
                        {
                            EvaluateOperatorResult(cancelEventDetection, cancelMsrPrmVal, cancelDetectionDetails.FinalLimitList[0], cancelDetectionDetails.FinalLimitList[1], ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                        }
                        else
                        {
                            EvaluateOperationResult(cancelEventDetection.DevaitionEqualityA, cancelEventDetection.DevaitionEqualityB, cancelDetectionDetails.FinalLimitList[0], cancelDetectionDetails.FinalLimitList[1], minVal, maxVal, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                        }
                    }
                    else if (cancelDetectionDetails.IsDeviationAExist)
                    {
                        // With only one deviation configured, the single value is compared against
                        // its limit in every resolution state, and the other side stays false.
                        EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityA, cancelMsrPrmVal, cancelDetectionDetails.FinalLimitList[0], ref isSucceedCancelEvaluationForDevA);
                    }
                    else if (cancelDetectionDetails.IsDeviationBExist)
                    {
                        EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityB, cancelMsrPrmVal, cancelDetectionDetails.FinalLimitList[1], ref isSucceedCancelEvaluationForDevB);
                    }
                    // LogicBetweenOperatorsType decides how the two side results combine into one
                    // sample result, and that result feeds the success counter.
                    isSucceedCancelEvaluationForDevAandB = EvaluateLogicBetweenOperators(cancelEventDetection.LogicBetweenOperatorsType, isSucceedCancelEvaluationForDevA, isSucceedCancelEvaluationForDevB);
                    // IsNumOfSuccessBigEnough receives the combined result and the counter by ref;
                    // its return value becomes this method's result.
                    isSuccessCancelInterval = IsNumOfSuccessBigEnough(cancelDetectionDetails, isSucceedCancelEvaluationForDevAandB, ref numOfIntervalsOfCancelEvent);
                    break;
                // Both configuration-value references take one path. CheckMsrPrmConfigInCancel
                // either reads limits already stored for the chunk or looks up the configuration
                // value at the sample's end time.
                case ReferenceTypeEnum.FromCurrentConfVal:
                case ReferenceTypeEnum.FromHoursBackConfVal:
                    isSuccessCancelInterval = CheckMsrPrmConfigInCancel(cancelEventDetection, cancelMsrPrmVal, minVal, maxVal, msrNum, cancelDetectionDetails, ref numOfIntervalsOfCancelEvent, calculationEventDetails);
                    break;
                // The reference value is read from the reference series at the same index msrNum
                // as the cancel sample, so both series must be aligned. A separately loaded
                // reference series with a different sample count is rejected with an exception
                // during preparation.
                case ReferenceTypeEnum.FromLocationRefMeasurement:
                    float refMsrPrmVal = Single.NaN;
                    // IsNeedToLoadRefMsrPrm is set each chunk by
                    // PrepareCancelDetectionDefInGenericEngine; when it is true, the separately
                    // loaded series is already stored on the details.
                    if (cancelDetectionDetails.IsNeedToLoadRefMsrPrm)
                    {
                        refMsrPrmVal = cancelDetectionDetails.ParameterDataAndTimeRangeRef.HistoricalDataList[msrNum];
                    }
                    else
                    {
                        // When the cancel shares its reference parameter with both main
                        // detections, the main calculation's high-res reference series is stored
                        // on the details and indexed the same way.
                        cancelDetectionDetails.ParameterDataAndTimeRangeRef = calculationEventDetails.refPrmDataAndTimeRangeInHighRes;
                        refMsrPrmVal = cancelDetectionDetails.ParameterDataAndTimeRangeRef.HistoricalDataList[msrNum];
                    }
                    // An invalid status or a NaN reference breaks the run of successes: the
                    // counter is reset to 0 and the sample never counts toward a cancel.
                    if ((DataValueStatus)cancelDetectionDetails.ParameterDataAndTimeRangeRef.StatusList[msrNum] == DataValueStatus.Invalid || Single.IsNaN(refMsrPrmVal))
                    {
                        numOfIntervalsOfCancelEvent = 0;
                        return false;
                    }
                    else
                    {
                        // Limits are rebuilt for each sample because the reference value changes
                        // per sample. Percent deviations use the precomputed ratios with
                        // HandleMinusRefEnum.MirrorLimit, and absolute deviations apply
                        // DeviationValA and DeviationValB as differences from the reference.
                        if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
                        {
                            if (cancelEventDetection.IsDeviationInPercent)
                            {
                                cancelLimitA = CalcLimitForPercentDeviation(refMsrPrmVal, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                                cancelLimitB = CalcLimitForPercentDeviation(refMsrPrmVal, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                            }
                            else
                            {
                                cancelLimitA = CalcLimitForDiffDeviation(refMsrPrmVal, cancelEventDetection.DeviationValA);
                                cancelLimitB = CalcLimitForDiffDeviation(refMsrPrmVal, cancelEventDetection.DeviationValB);
                            }
                        }
                        else if (cancelDetectionDetails.IsDeviationAExist)
                        {
                            if (cancelEventDetection.IsDeviationInPercent)
                            {
                                cancelLimitA = CalcLimitForPercentDeviation(refMsrPrmVal, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                            }
                            else
                            {
                                cancelLimitA = CalcLimitForDiffDeviation(refMsrPrmVal, cancelEventDetection.DeviationValA);
                            }
                        }
                        else if (cancelDetectionDetails.IsDeviationBExist)
                        {
                            if (cancelEventDetection.IsDeviationInPercent)
                            {
                                cancelLimitB = CalcLimitForPercentDeviation(refMsrPrmVal, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                            }
                            else
                            {
                                cancelLimitB = CalcLimitForDiffDeviation(refMsrPrmVal, cancelEventDetection.DeviationValB);
                            }
                        }
                        // Evaluation follows the same rules as for user-defined limits, including
                        // the min/max comparison in low-res end search.
                        if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
                        {
                            if (calculationEventDetails.CalculationEventStateType != Enums.CalculationEventEnum.SearchEndInLowRes)
                            {
                                EvaluateOperatorResult(cancelEventDetection, cancelMsrPrmVal, cancelLimitA, cancelLimitB, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                            }
                            else
                            {
                                EvaluateOperationResult(cancelEventDetection.DevaitionEqualityA, cancelEventDetection.DevaitionEqualityB, cancelLimitA, cancelLimitB, minVal, maxVal, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                            }
                        }
                        else if (cancelDetectionDetails.IsDeviationAExist)
                        {
                            EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityA, cancelMsrPrmVal, cancelLimitA, ref isSucceedCancelEvaluationForDevA);
                        }
                        else if (cancelDetectionDetails.IsDeviationBExist)
                        {
                            EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityB, cancelMsrPrmVal, cancelLimitB, ref isSucceedCancelEvaluationForDevB);
                        }
                        isSucceedCancelEvaluationForDevAandB = EvaluateLogicBetweenOperators(cancelEventDetection.LogicBetweenOperatorsType, isSucceedCancelEvaluationForDevA, isSucceedCancelEvaluationForDevB);
                        isSuccessCancelInterval = IsNumOfSuccessBigEnough(cancelDetectionDetails, isSucceedCancelEvaluationForDevAandB, ref numOfIntervalsOfCancelEvent);

                    }
                    break;
                // Both average-based reference types build their limits around a mean of recent
                // samples rather than around a fixed value.
                case ReferenceTypeEnum.FromCurrentMeasurementAvg:
                case ReferenceTypeEnum.FromCurrentMeasurement:
                    // The cancel keeps its own samples only when preparation found that the main
                    // detection's average cannot be reused; otherwise the caller's
                    // avgOfLastNSamples is the reference.
                    if (cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples)
                    {
                        //since we cannot always know in ahead ,we need to save all samples for average
                        if (cancelDetectionDetails.TotalNumOfSamples < cancelEventDetection.NumOfIntervalsForAvgCalc)
                        {
                            // The averaging helpers take EventDetectionDetails by ref, so the
                            // details are passed through a local of that type.
                            EventDetectionDetails partialDataDetails = cancelDetectionDetails;
                            HandleAvgPartialDataCase(ref partialDataDetails, msrNum);
                            return false;
                        }
                        else
                        {
                            if (cancelDetectionDetails.NumOfSamplesWithoutNan > 0)
                            {
                                // The mean divides SamplesSum by the number of non-NaN samples;
                                // for example, a sum of 30 over 3 such samples gives 10. It is
                                // computed before HandleAvgFullDataCase runs, so it reflects the
                                // sums as they stood on entry.
                                minuendCancel = (cancelDetectionDetails.SamplesSum / cancelDetectionDetails.NumOfSamplesWithoutNan);
                                EventDetectionDetails fullDataDetails = cancelDetectionDetails;
                                HandleAvgFullDataCase(ref fullDataDetails, msrNum);
                            }
                            else
                            {
                                // With no non-NaN sample in the window there is no reference, so
                                // the sample fails and the counter keeps its value.
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // The average is shared: preparation found that the main detection uses
                        // the same parameter and averaging setup, so its average is reused.
                        minuendCancel = avgOfLastNSamples;
                    }
                    // Limits are rebuilt around the mean for each sample, with the same percent
                    // and difference rules as for the other references.
                    if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
                    {
                        if (cancelEventDetection.IsDeviationInPercent)
                        {
                            cancelLimitA = CalcLimitForPercentDeviation(minuendCancel, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                            cancelLimitB = CalcLimitForPercentDeviation(minuendCancel, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            cancelLimitA = CalcLimitForDiffDeviation(minuendCancel, cancelEventDetection.DeviationValA);
                            cancelLimitB = CalcLimitForDiffDeviation(minuendCancel, cancelEventDetection.DeviationValB);
                        }

                    }
                    else if (cancelDetectionDetails.IsDeviationAExist)
                    {
                        if (cancelEventDetection.IsDeviationInPercent)
                        {
                            cancelLimitA = CalcLimitForPercentDeviation(minuendCancel, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            cancelLimitA = CalcLimitForDiffDeviation(minuendCancel, cancelEventDetection.DeviationValA);
                        }
                    }
                    else if (cancelDetectionDetails.IsDeviationBExist)
                    {
                        if (cancelEventDetection.IsDeviationInPercent)
                        {
                            cancelLimitB = CalcLimitForPercentDeviation(minuendCancel, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            cancelLimitB = CalcLimitForDiffDeviation(minuendCancel, cancelEventDetection.DeviationValB);
                        }
                    }
                    // This path always compares the single value against both limits and has no
                    // low-res min/max branch.
                    if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
                    {
                        EvaluateOperatorResult(cancelEventDetection, cancelMsrPrmVal, cancelLimitA, cancelLimitB, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                    }
                    else if (cancelDetectionDetails.IsDeviationAExist)
                    {
                        EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityA, cancelMsrPrmVal, cancelLimitA, ref isSucceedCancelEvaluationForDevA);
                    }
                    else if (cancelDetectionDetails.IsDeviationBExist)
                    {
                        EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityB, cancelMsrPrmVal, cancelLimitB, ref isSucceedCancelEvaluationForDevB);
                    }
                    isSucceedCancelEvaluationForDevAandB = EvaluateLogicBetweenOperators(cancelEventDetection.LogicBetweenOperatorsType, isSucceedCancelEvaluationForDevA, isSucceedCancelEvaluationForDevB);
                    isSuccessCancelInterval = IsNumOfSuccessBigEnough(cancelDetectionDetails, isSucceedCancelEvaluationForDevAandB, ref numOfIntervalsOfCancelEvent);
                    break;
            }
            // Reached by every branch that does not return early.
            return isSuccessCancelInterval;
        }

        /// <summary>
        /// Evaluates one sample for configuration-value references and updates the success counter.
        /// When CurConfVal is NaN, the configuration value is looked up at the sample's end time
        /// and the limits are built for that sample; otherwise the limits already held in
        /// FinalLimitList are used unchanged.
        /// </summary>
        private static bool CheckMsrPrmConfigInCancel(EventDetection cancelEventDetection, float cancelMsrPrmVal, float minVal, float maxVal, int msrNum,
            CancelDetectionDetails cancelDetectionDetails, ref int numOfIntervalsOfCancelEvent, CalculationEventDetails calculationEventDetails)
        {
            float confVal = Single.NaN;
            bool isSucceedCancelEvaluationForDevA = false;
            bool isSucceedCancelEvaluationForDevB = false;
            float cancelLimitA = Single.NaN;
            float cancelLimitB = Single.NaN;
            bool isSucceedCancelEvaluationForDevAandB = false;
            if (Single.IsNaN(cancelDetectionDetails.CurConfVal))
            {
                confVal = FindConfValForTimeStamp(cancelDetectionDetails, cancelDetectionDetails.ParameterDataAndTimeRange.EndTimeList[msrNum]);
            }
            else
            {
                confVal = cancelDetectionDetails.CurConfVal;
            }
            // Limit indices follow the rest of the class: FinalLimitList[0] holds deviation A and
            // [1] holds deviation B.
            if (cancelDetectionDetails.IsDeviationAExist && cancelDetectionDetails.IsDeviationBExist)
            {
                if (Single.IsNaN(cancelDetectionDetails.CurConfVal))
                {
                    if (cancelEventDetection.IsDeviationInPercent)
                    {
                        cancelLimitA = CalcLimitForPercentDeviation(confVal, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        cancelLimitB = CalcLimitForPercentDeviation(confVal, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        cancelLimitA = CalcLimitForDiffDeviation(confVal, cancelEventDetection.DeviationValA);
                        cancelLimitB = CalcLimitForDiffDeviation(confVal, cancelEventDetection.DeviationValB);
                    }
                }
                else
                {
                    // With CurConfVal set, the stored limits are read directly instead of being
                    // recomputed for every sample.
                    cancelLimitA = cancelDetectionDetails.FinalLimitList[0];
                    cancelLimitB = cancelDetectionDetails.FinalLimitList[1];
                }
                // As in the generic path, low-res end search compares the interval's minVal and
                // maxVal rather than the single value.
                if (calculationEventDetails.CalculationEventStateType != Enums.CalculationEventEnum.SearchEndInLowRes)
                {
                    EvaluateOperatorResult(cancelEventDetection, cancelMsrPrmVal, cancelLimitA, cancelLimitB, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                }
                else
                {
                    EvaluateOperationResult(cancelEventDetection.DevaitionEqualityA, cancelEventDetection.DevaitionEqualityB, cancelLimitA, cancelLimitB, minVal, maxVal, ref isSucceedCancelEvaluationForDevA, ref isSucceedCancelEvaluationForDevB);
                }

            }
            else if (cancelDetectionDetails.IsDeviationAExist)
            {
                if (Single.IsNaN(cancelDetectionDetails.CurConfVal))
                {
                    if (cancelEventDetection.IsDeviationInPercent)
                    {
                        cancelLimitA = CalcLimitForPercentDeviation(confVal, cancelDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        cancelLimitA = CalcLimitForDiffDeviation(confVal, cancelEventDetection.DeviationValA);
                    }
                }
                else
                {
                    cancelLimitA = cancelDetectionDetails.FinalLimitList[0];
                }
                EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityA, cancelMsrPrmVal, cancelLimitA, ref isSucceedCancelEvaluationForDevA);
            }
            else if (cancelDetectionDetails.IsDeviationBExist)
            {
                if (Single.IsNaN(cancelDetectionDetails.CurConfVal))
                {
                    if (cancelEventDetection.IsDeviationInPercent)
                    {
                        cancelLimitB = CalcLimitForPercentDeviation(confVal, cancelDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        cancelLimitB = CalcLimitForDiffDeviation(confVal, cancelEventDetection.DeviationValB);
                    }
                }
                else
                {
                    cancelLimitB = cancelDetectionDetails.FinalLimitList[1];
                }
                EvaluateOperatorResult(cancelEventDetection.DevaitionEqualityB, cancelMsrPrmVal, cancelLimitB, ref isSucceedCancelEvaluationForDevB);
            }
            isSucceedCancelEvaluationForDevAandB = EvaluateLogicBetweenOperators(cancelEventDetection.LogicBetweenOperatorsType, isSucceedCancelEvaluationForDevA, isSucceedCancelEvaluationForDevB);
            return IsNumOfSuccessBigEnough(cancelDetectionDetails, isSucceedCancelEvaluationForDevAandB, ref numOfIntervalsOfCancelEvent);
        }

        #region PrepareCalculate

        /// <summary>
        /// Runs for each chunk before its samples are evaluated. It fills each
        /// CancelDetectionDetails with the cancel parameter's data for tempStartTimeTicks to
        /// tempEndTimeTicks, and with whatever its reference type needs. cancelEventDetectionList
        /// and cancelDetectionDetailsList are paired by index, so they must share order, and the
        /// details list must have at least as many entries. isDataNotLoaded is the OR of every
        /// load's flag, so one failed load marks the whole chunk.
        /// </summary>
        private static void PrepareCancelDetectionDef(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, 
            CalculationEventDetails calcEventDetails, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList,
            EventDetectionDetails eventDetectionDetails, long tempStartTimeTicks, long tempEndTimeTicks, 
            ParameterDataAndTimeRange<float> newPrmDataAndTimeRange, ref List<CancelDetectionDetails> cancelDetectionDetailsList, out bool isDataNotLoaded)
        {
            Guid compGuid = comp.CompGuid;
            isDataNotLoaded = false;
            // With no cancel definitions there is nothing to prepare, and isDataNotLoaded stays
            // false.
            if (cancelEventDetectionList == null)
            {
                return;
            }
            // Index i addresses both lists; each definition's details carry state from chunk to
            // chunk, such as the time of the last loaded sample.
            for (int i = 0; i < cancelEventDetectionList.Count; i++)
            {
                EventDetection cancelEventDetection = cancelEventDetectionList[i];
                CancelDetectionDetails cancelDetectionDetails = cancelDetectionDetailsList[i];

                ParameterDataAndTimeRange<float> prmDataAndTimeRangeCancel;
                // In high resolution, the cancel series must line up sample by sample with
                // newPrmDataAndTimeRange.
                if (calcEventDetails.CalculationEventStateType != Enums.CalculationEventEnum.SearchEndInLowRes)
                {
                    MeasurementParameterBase specificMsrPrm = eventDetection.SpecificMsrPrm;

                    // The main chunk's data is reused only when the cancel parameter equals the
                    // parameter of both the event detection and the other detection; a difference
                    // from either one forces a separate load.
                    if (!cancelEventDetection.SpecificMsrPrm.Equals(specificMsrPrm) || !cancelEventDetection.SpecificMsrPrm.Equals(otherEventDetection.SpecificMsrPrm))
                    {
                        // prv carries the start time of the last sample already loaded for this
                        // cancel parameter into GetMergedDataAndTimeRange and brings the updated
                        // value back, so the next chunk continues from it.
                        long prv = cancelDetectionDetails.StartTimeOfLastSampleInLastChunk;
                        bool isCancelDataNotLoaded;
                        GetMergedDataAndTimeRange(comp, cancelEventDetection.SpecificMsrPrm, tempStartTimeTicks,
                            tempEndTimeTicks, cancelDetectionDetails.IntervalBetweenSamplesDuration, cancelDetectionDetails.ParameterDataAndTimeRange,
                            null, ref prv, out prmDataAndTimeRangeCancel, out isCancelDataNotLoaded);
                        isDataNotLoaded |= isCancelDataNotLoaded;
                        cancelDetectionDetails.StartTimeOfLastSampleInLastChunk = prv;
                    }
                    else
                    {
                        // The parameter is the same, so the main chunk's series object is shared
                        // rather than loaded twice.
                        prmDataAndTimeRangeCancel = newPrmDataAndTimeRange;
                    }
                    cancelDetectionDetails.ParameterDataAndTimeRange = prmDataAndTimeRangeCancel;
                }
                else
                {
                    // Low-res end search works on containers keyed by quantity rather than on a
                    // single high-res series.
                    ParameterDataContainer<float> paramDataContainerTemp = new ParameterDataContainer<float>();
                    Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> dictCancelEventDefCalc = null;
                    MeasurementParameterBase cancelEventSpecificMsrPrmCalc = cancelEventDetection.SpecificMsrPrm;
                    if (cancelDetectionDetails.IsNeedToLoadMsrPrm)
                    {
                        // The cancel parameter is given the SyncInterval of the start
                        // pre-detection parameter, so both are requested with the same interval;
                        // this writes to the cancel definition's own parameter object.
                        cancelEventSpecificMsrPrmCalc.SyncInterval = eventConfiguration.StartEventPreDetection.SpecificMsrPrm.SyncInterval;
                        // The container is unset before the first low-res chunk; the merged data
                        // that comes back is kept for the cancel evaluation.
                        bool isFound = cancelDetectionDetails.ParameterDataContainerInCancelLowRes != null
                            && cancelDetectionDetails.ParameterDataContainerInCancelLowRes.TryGetDictionaryIndex(0, out dictCancelEventDefCalc);
                        cancelDetectionDetails.ParameterDataContainerInCancelLowRes = GetMergedDataLowResolution(comp, tempStartTimeTicks, tempEndTimeTicks, cancelEventSpecificMsrPrmCalc,
                            cancelDetectionDetails.QuantitySetLowRes, isFound, dictCancelEventDefCalc);
                    }
                    else
                    {
                        ParameterDataAndTimeRange<float> prmDataAndTimeRangeFromMainMsrPrmCalc;
                        Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> dictMainEventDefCalc = null;
                        Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> dictMainEventDefCalcRes = null;
                        // Without a separate load, each quantity the cancel needs is taken from
                        // the main calculation's container, with the end-event low-res container
                        // as a fallback. A quantity found in neither is added with the default
                        // value that TryGetValue leaves.
                        calcEventDetails.ParameterDataContainer.TryGetDictionaryIndex(0, out dictMainEventDefCalc);
                        calcEventDetails.ParameterDataContainerInEndEventLowRes.TryGetDictionaryIndex(0, out dictMainEventDefCalcRes);
                        Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> dictCancelDefrefMsrPrmsCalcRes = new Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>>();
                        foreach (QuantityEnum quantity in cancelDetectionDetails.QuantitySetLowRes)
                        {
                            if (!dictMainEventDefCalc.TryGetValue(quantity, out prmDataAndTimeRangeFromMainMsrPrmCalc))
                            {
                                dictMainEventDefCalcRes.TryGetValue(quantity, out prmDataAndTimeRangeFromMainMsrPrmCalc);
                            }
                            dictCancelDefrefMsrPrmsCalcRes.Add(quantity, prmDataAndTimeRangeFromMainMsrPrmCalc);
                        }
                        // Each chunk, a new container replaces the previous one and holds the
                        // collected dictionary at index 0.
                        cancelDetectionDetails.ParameterDataContainerInCancelLowRes = paramDataContainerTemp;
                        cancelDetectionDetails.ParameterDataContainerInCancelLowRes.AddDictionaryInIndex(0, dictCancelDefrefMsrPrmsCalcRes);
                    }
                }
                // The count check applies only in high resolution. A null cancel series, or one
                // whose count differs from the main series by more than 2, throws: 100 main
                // samples against 102 cancel samples pass, but against 103 they throw.
                if (calcEventDetails.CalculationEventStateType != Enums.CalculationEventEnum.SearchEndInLowRes)
                {
                    if (cancelDetectionDetails.ParameterDataAndTimeRange == null)
                    {
                        throw new Exception("Event Engine: detect and cancel have different number of values in same time");
                    }
                    int counters = Math.Abs(cancelDetectionDetails.ParameterDataAndTimeRange.StartTimeList.Count - newPrmDataAndTimeRange.StartTimeList.Count);
                    if (counters > 2)//if = 1,2 its ok...it is because interpolation edge effect
                    {
                        throw new Exception("Event Engine: detect and cancel have different number of values in same time");
                    }
                }
                bool isDeviationBExist = cancelDetectionDetails.IsDeviationBExist;
                float deviationARatio = cancelDetectionDetails.DeviationARatio;
                float deviationBRatio = cancelDetectionDetails.DeviationBRatio;
                // With no reference type the sub-engine decides: only the Deviation sub-engine
                // derives a configuration value here, and Voltage and the frequency sub-engines
                // need no preparation in this method.
                if (cancelEventDetection.RefType == ReferenceTypeEnum.None)
                {
                    switch (eventConfiguration.SubEngineType)
                    {
                        case SubEngineEnum.Deviation:
                            FindCurrentConfValForTimeRange(cancelEventDetection, tempStartTimeTicks, tempEndTimeTicks, cancelDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);
                            break;
                        case SubEngineEnum.Voltage:
                            break;
                        case SubEngineEnum.Frequency:
                            break;
                        case SubEngineEnum.FrequencyHigh:
                            break;
                        case SubEngineEnum.FrequencyLow:
                            break;

                    }
                }
                else
                {
                    // Any other reference type goes through the generic preparation, whose load
                    // flag also joins isDataNotLoaded.
                    bool isGenericDataNotLoaded;
                    PrepareCancelDetectionDefInGenericEngine(comp, eventConfiguration, eventDetection, otherEventDetection, eventDetectionDetails, cancelEventDetection, tempStartTimeTicks,
                        tempEndTimeTicks, cancelDetectionDetails, out isGenericDataNotLoaded);
                    isDataNotLoaded |= isGenericDataNotLoaded;
                }
            }
        }

        /// <summary>
        /// Sets the reference-specific state of one CancelDetectionDetails for the chunk. It
        /// computes user-defined limits once, finds configuration values for the time range, loads
        /// a location reference series when it cannot be shared, and decides whether the main
        /// detection's average can be reused. isDataNotLoaded is set only by the reference load.
        /// </summary>
        private static void PrepareCancelDetectionDefInGenericEngine(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, EventDetectionDetails eventDetectionDetails,
            EventDetection cancelEventDetection, long tempStartTimeTicks, long tempEndTimeTicks, CancelDetectionDetails cancelDetectionDetails, out bool isDataNotLoaded)
        {
            float deviationARatio = cancelDetectionDetails.DeviationARatio;
            float deviationBRatio = cancelDetectionDetails.DeviationBRatio;
            bool isDeviationBExist = cancelDetectionDetails.IsDeviationBExist;
            isDataNotLoaded = false;
            switch (cancelEventDetection.RefType)
            {
                case ReferenceTypeEnum.FromUserDefinedVal:
                    // The limits depend only on the fixed user value, so they are computed while
                    // FinalLimitList is still empty and reused afterwards. The limit built from
                    // deviation A is always added at index 0; B's limit is added at index 1 only
                    // when B exists.
                    if (cancelDetectionDetails.FinalLimitList.Count == 0)
                    {
                        float minusIndictorLimit = Single.NaN;
                        float minusIndictorLimit1 = Single.NaN;
                        cancelDetectionDetails.UserDefinedVal = cancelEventDetection.UserDefinedVal;
                        // Percent deviations use the ratios with HandleMinusRefEnum.MirrorLimit;
                        // otherwise DeviationValA and DeviationValB are applied as differences to
                        // the user value.
                        if (cancelEventDetection.IsDeviationInPercent)
                        {
                            minusIndictorLimit = CalcLimitForPercentDeviation(cancelDetectionDetails.UserDefinedVal, deviationARatio, HandleMinusRefEnum.MirrorLimit);
                            if (isDeviationBExist)
                            {
                                minusIndictorLimit1 = CalcLimitForPercentDeviation(cancelDetectionDetails.UserDefinedVal, deviationBRatio, HandleMinusRefEnum.MirrorLimit);
                            }
                        }
                        else
                        {
                            minusIndictorLimit = CalcLimitForDiffDeviation(cancelDetectionDetails.UserDefinedVal, cancelEventDetection.DeviationValA);
                            if (isDeviationBExist)
                            {
                                minusIndictorLimit1 = CalcLimitForDiffDeviation(cancelDetectionDetails.UserDefinedVal, cancelEventDetection.DeviationValB);
                            }
                        }
                        cancelDetectionDetails.FinalLimitList.Add(minusIndictorLimit);
                        if (isDeviationBExist)
                        {
                            cancelDetectionDetails.FinalLimitList.Add(minusIndictorLimit1);
                        }
                    }
                    break;
                case ReferenceTypeEnum.FromCurrentConfVal:
                case ReferenceTypeEnum.FromHoursBackConfVal:
                    FindCurrentConfValForTimeRange(cancelEventDetection, tempStartTimeTicks, tempEndTimeTicks, cancelDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);
                    break;

                case ReferenceTypeEnum.FromLocationRefMeasurement:
                    // The main reference series can be reused only when the main detection, the
                    // other detection and the cancel all use location references to the same
                    // RefMsrPrm; any difference forces a separate load.
                    if (eventDetection.RefType == ReferenceTypeEnum.FromLocationRefMeasurement && otherEventDetection.RefType == ReferenceTypeEnum.FromLocationRefMeasurement)
                    {
                        if (cancelEventDetection.RefMsrPrm.Equals(eventDetection.RefMsrPrm) && cancelEventDetection.RefMsrPrm.Equals(otherEventDetection.RefMsrPrm))
                        {
                            cancelDetectionDetails.IsNeedToLoadRefMsrPrm = false;
                        }
                        else
                        {
                            cancelDetectionDetails.IsNeedToLoadRefMsrPrm = true;
                        }
                    }
                    else
                    {
                        cancelDetectionDetails.IsNeedToLoadRefMsrPrm = true;
                    }
                    if (cancelDetectionDetails.IsNeedToLoadRefMsrPrm)
                    {
                        long prv = cancelDetectionDetails.StartTimeOfLastSampleInLastChunkRef;
                        ParameterDataAndTimeRange<float> prmDataAndTimeRangeRef;
                        GetMergedDataAndTimeRange(comp, cancelEventDetection.RefMsrPrm, tempStartTimeTicks, tempEndTimeTicks,
                            cancelDetectionDetails.IntervalBetweenSamplesDuration, cancelDetectionDetails.ParameterDataAndTimeRangeRef,
                            null, ref prv, out prmDataAndTimeRangeRef, out isDataNotLoaded);
                        // The separately loaded reference must have exactly as many samples as the
                        // cancel series, because SubEngineForGenericCancel indexes both with the
                        // same msrNum; no drift is tolerated here. The load position and series
                        // are stored only after this check passes.
                        if (prmDataAndTimeRangeRef == null || prmDataAndTimeRangeRef.StartTimeList.Count != cancelDetectionDetails.ParameterDataAndTimeRange.StartTimeList.Count)
                        {
                            throw new Exception("Event Engine: detection and reference have different number of value");
                        }
                        else
                        {
                            cancelDetectionDetails.StartTimeOfLastSampleInLastChunkRef = prv;
                            cancelDetectionDetails.ParameterDataAndTimeRangeRef = prmDataAndTimeRangeRef;
                        }
                    }
                    break;
                case ReferenceTypeEnum.FromCurrentMeasurement:
                    // The cancel reuses the main detection's average only when both use the
                    // current measurement on the same parameter with the same
                    // NumOfIntervalsForAvgCalc. The main details are then flagged
                    // IsSameAvgLikeCancel, and SubEngineForGenericCancel uses avgOfLastNSamples;
                    // any mismatch makes the cancel keep its own samples.
                    if (eventDetection.RefType == ReferenceTypeEnum.FromCurrentMeasurement)
                    {
                        if (cancelEventDetection.SpecificMsrPrm.Equals(eventDetection.SpecificMsrPrm))
                        {
                            if (eventDetection.NumOfIntervalsForAvgCalc == cancelEventDetection.NumOfIntervalsForAvgCalc)
                            {
                                eventDetectionDetails.IsSameAvgLikeCancel = true;
                                cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = false;
                                // Returning here ends the method just as break would.
                                return;
                            }
                            else
                            {
                                cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = true;
                            }
                        }
                        else
                        {
                            cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = true;
                        }
                    }
                    else
                    {
                        cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = true;
                    }
                    break;
                case ReferenceTypeEnum.FromCurrentMeasurementAvg:
                    // For the average reference, a matching parameter is enough and the window
                    // sizes are not compared. This method sets IsSameAvgLikeCancel but never
                    // clears it.
                    if (eventDetection.RefType == ReferenceTypeEnum.FromCurrentMeasurementAvg)
                    {
                        if (cancelEventDetection.SpecificMsrPrm.Equals(eventDetection.SpecificMsrPrm))
                        {
                            eventDetectionDetails.IsSameAvgLikeCancel = true;
                            cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = false;
                            return;
                        }
                        else
                        {
                            cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = true;
                        }
                    }
                    else
                    {
                        cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples = true;
                    }
                    break;
            }
        }

        #endregion PrepareCalculate

        #region Cancel

        /// <summary>
        /// Handles sample i when the main detection value is invalid. It returns true only when an
        /// open event is closed as cancelled in this call: the end time of sample i is recorded and
        /// the state returns to SearchStart. A gap alone closes an open event whether or not cancel
        /// definitions exist.
        /// </summary>
        private static bool HandleCancelDetectionWhileEventDetectionValIsInvalid(ExploreEventConfiguration exploreEventConfiguration, List<EventDetection> cancelEventDetectionList, float avgOfLastNSamples,
            bool isCancelDetectExist, int numOfSucceedingSuccessIntervals, List<CancelDetectionDetails> cancelDetectionDetailsList, bool isGapExist, int i,
            ref CalculationEventDetails calculationEventDetails, ref bool isEventCanceled)
        {
            if (isCancelDetectExist)
            {
                if (calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchStart)
                {
                    EventDetection eventDetectionStart = exploreEventConfiguration.StartEventDetection;
                    for (int k = 0; k < cancelEventDetectionList.Count; k++)
                    {
                        CancelDetectionDetails cancelSpecificTemp = cancelDetectionDetailsList[k];
                        // During start search, a cancel definition is evaluated only if it keeps
                        // its own averaging samples or if its own or the start detection's minimum
                        // hysteresis exceeds 1.
                        if (cancelSpecificTemp.IsNeedToSaveLastCancelMsrPrmSamples || cancelSpecificTemp.MinimumHysteresisDuration > 1 || calculationEventDetails.StartEventDetectionDetails.MinimumHysteresisDuration > 1)
                        {
                            // A List element cannot be passed by ref, so the counter is copied
                            // out, updated and written back.
                            int temp = calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[k];
                            // Each call overwrites isEventCanceled, so after the loop it holds the
                            // result of the last definition evaluated; if none ran, it keeps the
                            // caller's value.
                            CancelDetection(exploreEventConfiguration, cancelEventDetectionList[k], avgOfLastNSamples, i, cancelSpecificTemp, false, false, ref temp, ref calculationEventDetails, out isEventCanceled);
                            calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[k] = temp;
                        }
                    }
                    if (isEventCanceled)
                    {
                        // A cancel found during start search switches the calculation into
                        // stabilization mode; no event is closed here.
                        calculationEventDetails.IsWaitingForStabilizationMode = true;
                    }
                }
                else if (calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchEndOrCancel)
                {
                    // Samples with an invalid detection value still count toward the event's total
                    // length while an end or cancel is sought.
                    calculationEventDetails.TotalNumOfIntervalsOfEvent++;
                    CancelDetection(exploreEventConfiguration, cancelEventDetectionList, avgOfLastNSamples, i, false, true, ref calculationEventDetails, out isEventCanceled);
                    // A cancel by any definition, or a gap in the data, closes the event at this
                    // sample.
                    if (isEventCanceled | isGapExist)
                    {
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        calculationEventDetails.IsEventCanceledNow = true;
                        // The recorded time is the end time of sample i in the high-res series,
                        // even though the detection value there is invalid.
                        calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                        return true;
                    }
                }
            }
            else
            {
                // Without cancel definitions, only a gap can close an open event.
                if (calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchEndOrCancel)
                {
                    calculationEventDetails.TotalNumOfIntervalsOfEvent++;
                    if (isGapExist)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                        return true;
                    }
                }
            }
            // Reached in SearchStart, where nothing is closed, and whenever the open event
            // survives this sample.
            return false;
        }
        #endregion Cancel

    }
}
