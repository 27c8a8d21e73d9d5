/*
 * Keeps running figures for event detection in a CalculationEventDetails passed by ref: a sum of
 * measured samples and the sample farthest from its reference, tracked in separate main, low-res
 * and after-success field groups, each with a reset method. It also sets up event and cancel
 * detection details once per detection, picks the quantities a low-res pass needs, and compares
 * values against deviation limits. After their reset the after-success fields are NaN, so
 * AddCalculationOfRepeatSuccess can tell whether any after-success sample arrived before folding
 * them into the main group. The low-res cancel list copies from CancelDetectionDetailsList, so
 * PrepareEventAndCancelDetection must fill that first.
 */
using Common.Logging;
using Npgsql;
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Components;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Folds the after-success figures into the main ones. When an after-success max deviation
        /// exists, its sample goes through PrepareValueAndDeviationCalculation so it can replace
        /// the main max deviation. That call also adds the sample to SamplesSum, so the next line
        /// subtracts it again while adding the whole after-success sum. Example: SamplesSum 10,
        /// after-success sum 6 whose max-deviation sample is 4: the call gives 14, then 14 + 6 - 4
        /// gives 16, the same as 10 + 6. If both after-success fields are NaN, nothing changes.
        /// </summary>
        private static void AddCalculationOfRepeatSuccess(ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            if (!double.IsNaN(calculationEventDetails.SampleAndRefMaxDiffAfterSuccess))
            {
                PrepareValueAndDeviationCalculation((float)calculationEventDetails.EventValueInMaxDiffAfterSuccess, (float)calculationEventDetails.RefValueInMaxDiffAfterSuccess, calculationEventDetails.ConfigurationValInMaxDiffAfterSuccess, ref calculationEventDetails);
                calculationEventDetails.SamplesSum += calculationEventDetails.SamplesSumAfterSuccess - calculationEventDetails.EventValueInMaxDiffAfterSuccess;
            }
            else if (!double.IsNaN(calculationEventDetails.SamplesSumAfterSuccess))
            {
                // Only the sum is non-NaN here, so there is no max-deviation sample to compare,
                // and the sum is added as it is.
                calculationEventDetails.SamplesSum = calculationEventDetails.SamplesSum + calculationEventDetails.SamplesSumAfterSuccess;
            }
        }
        /// <summary>
        /// Adds one sample to the running sum and keeps the sample whose absolute distance from its
        /// reference is largest, together with that reference and configuration value. The
        /// comparison is strict, so on a tie the earlier sample stays. After
        /// ResetValueAndDeviationCalculation the maximum is 0, so a sample equal to its reference
        /// is summed but never recorded. A NaN sample makes the sum NaN and, since any comparison
        /// with NaN is false, is not recorded either.
        /// </summary>
        private static void PrepareValueAndDeviationCalculation(float msrVal, float refVal, float confVal, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            calculationEventDetails.SamplesSum += msrVal;

            double dif = Math.Abs(msrVal - refVal);
            if (calculationEventDetails.SampleAndRefMaxDiff < dif)
            {
                calculationEventDetails.EventValueInMaxDiff = msrVal;
                calculationEventDetails.RefValueInMaxDiff = refVal;
                calculationEventDetails.SampleAndRefMaxDiff = dif;
                calculationEventDetails.ConfigurationValInMaxDiff = confVal;
            }
        }
        /// <summary>
        /// Low-res counterpart of PrepareValueAndDeviationCalculation: tracks only the largest
        /// deviation in the LowRes fields and leaves SamplesSum alone. Example after a reset:
        /// samples 98 and then 105 against reference 100 give differences 2 and 5, so 105 ends up
        /// recorded with a maximum of 5.
        /// </summary>
        private static void PrepareValueAndDeviationCalculationLoweRes(float msrVal, float refVal, float confVal, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            double dif = Math.Abs(msrVal - refVal);
            if (calculationEventDetails.SampleAndRefMaxDiffLowRes < dif)
            {
                calculationEventDetails.EventValueInMaxDiffLowRes = msrVal;
                calculationEventDetails.RefValueInMaxDiffLowRes = refVal;
                calculationEventDetails.SampleAndRefMaxDiffLowRes = dif;
                calculationEventDetails.ConfigurationValInMaxDiffLowRes = confVal;
            }
        }
        /// <summary>
        /// Two-sample variant: of msrValA and msrValB, only the one farther from refVal is offered
        /// to the LowRes maximum. A NaN value counts as a difference of 0, so the other value wins,
        /// and on equal differences B is chosen.
        /// </summary>
        private static void PrepareValueAndDeviationCalculationLoweRes(float msrValA, float msrValB, float refVal, float confVal, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            double dif1 = 0;
            double dif2 = 0;
            if (!float.IsNaN(msrValA))
                dif1 = Math.Abs(msrValA - refVal);
            if (!float.IsNaN(msrValB))
                dif2 = Math.Abs(msrValB - refVal);

            // Example with refVal 100: A 97 and B 104 give 3 and 4, so B is offered; A 96 and B
            // 104 tie at 4 and B is still offered; A 97 with B NaN falls to the else branch with
            // 3. With both values NaN, the else branch sees 0, which never beats the maximum, so
            // nothing is recorded.
            if (!float.IsNaN(msrValB) && (dif2 >= dif1))
            {
                if (calculationEventDetails.SampleAndRefMaxDiffLowRes < dif2)
                {
                    calculationEventDetails.EventValueInMaxDiffLowRes = msrValB;
                    calculationEventDetails.RefValueInMaxDiffLowRes = refVal;
                    calculationEventDetails.SampleAndRefMaxDiffLowRes = dif2;
                    calculationEventDetails.ConfigurationValInMaxDiffLowRes = confVal;
                }
            }
            else
            {
                if (calculationEventDetails.SampleAndRefMaxDiffLowRes < dif1)
                {
                    calculationEventDetails.EventValueInMaxDiffLowRes = msrValA;
                    calculationEventDetails.RefValueInMaxDiffLowRes = refVal;
                    calculationEventDetails.SampleAndRefMaxDiffLowRes = dif1;
                    calculationEventDetails.ConfigurationValInMaxDiffLowRes = confVal;
                }
            }
        }
        /// <summary>
        /// After-success counterpart of PrepareValueAndDeviationCalculation. Its sum and maximum
        /// are NaN after ResetValueAndDeviationCalculationAfterSuccess, which marks that no
        /// after-success sample has arrived yet. The first call turns them to 0 before use, because
        /// adding to NaN would keep the sum NaN and comparing with NaN would never record a
        /// maximum.
        /// </summary>
        private static void PrepareValueAndDeviationCalculationAfterSuccess(float msrVal, float refVal, float confVal, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            if (double.IsNaN(calculationEventDetails.SamplesSumAfterSuccess))
                calculationEventDetails.SamplesSumAfterSuccess = 0;

            calculationEventDetails.SamplesSumAfterSuccess += msrVal;

            double dif = Math.Abs(msrVal - refVal);
            // Example: after a reset, a sample 7 against reference 10 takes the sum from NaN to 0
            // to 7, and the maximum from NaN to 0 to 3.
            if (double.IsNaN(calculationEventDetails.SampleAndRefMaxDiffAfterSuccess))
                calculationEventDetails.SampleAndRefMaxDiffAfterSuccess = 0;

            if (calculationEventDetails.SampleAndRefMaxDiffAfterSuccess < dif)
            {
                calculationEventDetails.EventValueInMaxDiffAfterSuccess = msrVal;
                calculationEventDetails.RefValueInMaxDiffAfterSuccess = refVal;
                calculationEventDetails.SampleAndRefMaxDiffAfterSuccess = dif;
                calculationEventDetails.ConfigurationValInMaxDiffAfterSuccess = confVal;
            }
        }
        /// <summary>
        /// Zeros the main sum and maximum; with the maximum at 0, the next sample with a nonzero
        /// difference becomes the recorded one.
        /// </summary>
        private static void ResetValueAndDeviationCalculation(ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            calculationEventDetails.SamplesSum = 0;
            calculationEventDetails.EventValueInMaxDiff = 0;
            calculationEventDetails.RefValueInMaxDiff = 0;
            calculationEventDetails.SampleAndRefMaxDiff = 0;
            calculationEventDetails.ConfigurationValInMaxDiff = 0;
        }
        /// <summary>
        /// Zeros only the low-res maximum group, since the low-res path keeps no sum.
        /// </summary>
        private static void ResetValueAndDeviationCalculationLowRes(ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            calculationEventDetails.EventValueInMaxDiffLowRes = 0;
            calculationEventDetails.RefValueInMaxDiffLowRes = 0;
            calculationEventDetails.SampleAndRefMaxDiffLowRes = 0;
            calculationEventDetails.ConfigurationValInMaxDiffLowRes = 0;
        }
        /// <summary>
        /// Uses NaN rather than 0 for the sum and the maximum, so that
        /// PrepareValueAndDeviationCalculationAfterSuccess and AddCalculationOfRepeatSuccess can
        /// tell an empty after-success phase from one that gathered samples.
        /// </summary>
        private static void ResetValueAndDeviationCalculationAfterSuccess(ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            calculationEventDetails.SamplesSumAfterSuccess = Double.NaN;
            calculationEventDetails.EventValueInMaxDiffAfterSuccess = 0;
            calculationEventDetails.RefValueInMaxDiffAfterSuccess = 0;
            calculationEventDetails.SampleAndRefMaxDiffAfterSuccess = Double.NaN;
            calculationEventDetails.ConfigurationValInMaxDiffAfterSuccess = 0;
        }
        /// <summary>
        /// Sets up, once per details object, the state for one event detection and its cancel
        /// detections. Cancel details are filled in place in
        /// calculationEventDetails.CancelDetectionDetailsList, and isCancelDetectExist reports
        /// whether a cancel list was given. The event's own details are created if null, and the
        /// new object reaches the caller through the ref. They are filled only while
        /// IsEventDetectionDetailsInitialize is false, so repeated calls for the same detection
        /// skip the time-range and interval lookups.
        /// </summary>
        private static void PrepareEventAndCancelDetection(FENROBEXLocalComponent comp, EventConfigData.ExploreEventConfiguration eventConfiguration, EventConfigData.EventDetection eventDetection, EventConfigData.EventDetection otherEventDetection, List<EventConfigData.EventDetection> cancelEventDetectionList, long originalStartTime, long originalEndTime, ref bool isCancelDetectExist, ref EventConfigData.EventDetectionDetails eventDetectionDetails, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            // True when an existing cancel details list is reused; the loop then refills its
            // entries by index instead of appending new ones.
            bool reinitListToUse2ndCancelWithout1st = false;
            List<EventConfigData.CancelDetectionDetails> cancelDetectionDetailsList = null;
            if (cancelEventDetectionList != null)
            {
                isCancelDetectExist = true;
                // Reusing the list keeps the objects already stored in calculationEventDetails. It
                // also means the reused list must hold at least as many entries as
                // cancelEventDetectionList, because the loop indexes it directly.
                if (calculationEventDetails.CancelDetectionDetailsList != null)
                {
                    reinitListToUse2ndCancelWithout1st = true;
                    cancelDetectionDetailsList = calculationEventDetails.CancelDetectionDetailsList;
                }
                else
                {
                    calculationEventDetails.CancelDetectionDetailsList = new List<EventConfigData.CancelDetectionDetails>();
                    cancelDetectionDetailsList = calculationEventDetails.CancelDetectionDetailsList;
                }
            }
            else
            {
                // With no cancel list the ref flag is set false, so a value left from an earlier
                // call does not carry over.
                isCancelDetectExist = false;
            }

            if (isCancelDetectExist)
            {
                // Only the first entry's flag is checked: the loop below sets the flag on each
                // entry it fills, so the first entry stands for the list.
                if (calculationEventDetails.CancelDetectionDetailsList.Count == 0 || !calculationEventDetails.CancelDetectionDetailsList[0].IsEventDetectionDetailsInitialize)
                {
                    for (int i = 0; i < cancelEventDetectionList.Count; i++)
                    {
                        EventConfigData.EventDetection newCancelEventDetection = cancelEventDetectionList[i];
                        if (!reinitListToUse2ndCancelWithout1st)
                        {
                            // NumOfIntervalsOfSuccessCancelEventList grows by one 0 per cancel
                            // detection, in step with the details list, and only when the details
                            // list is new.
                            calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList.Add(0);
                            cancelDetectionDetailsList.Add(new EventConfigData.CancelDetectionDetails());
                        }

                        calculationEventDetails.CancelDetectionDetailsList[i].IsEventDetectionDetailsInitialize = true;
                        EventConfigData.CancelDetectionDetails cancelDetectionDetails = cancelDetectionDetailsList[i];
                        FindConfListInTimeRange(eventConfiguration, comp, newCancelEventDetection, originalStartTime, originalEndTime, cancelDetectionDetails);
                        FindIntervalsBetweenDataSamples(comp, newCancelEventDetection.SpecificMsrPrm, originalStartTime, originalEndTime, cancelDetectionDetails);
                        // A ref argument must match the parameter type exactly, so the cancel
                        // details are passed through a local typed EventDetectionDetails. If the
                        // callee assigned a new object to it, the list entry would still hold the
                        // old one.
                        EventConfigData.EventDetectionDetails cDetails = cancelDetectionDetails;
                        SuccessHysteresisFromTicksToNumOfSamples(newCancelEventDetection, ref cDetails);
                        // Deviation ratios are filled only while both are NaN, so entries that
                        // already carry ratios keep them. The logic type decides which flags and
                        // ratios are set: the two-operand types listed set A and B, AOnly sets
                        // only A, BOnly sets only B, and any other type sets nothing. Percent
                        // values become ratios, so 5 becomes 0.05; otherwise only the exist flags
                        // change.
                        if (float.IsNaN(cancelDetectionDetails.DeviationARatio) && float.IsNaN(cancelDetectionDetails.DeviationBRatio))
                        {
                            if ((newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.ANotB) ||
                                (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AXorB) ||
                                (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BAndA) ||
                                (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BNotA) ||
                                (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOrA))
                            {
                                if (!float.IsNaN(newCancelEventDetection.DeviationValA))
                                    cancelDetectionDetails.IsDeviationAExist = true;
                                if (!float.IsNaN(newCancelEventDetection.DeviationValB))
                                    cancelDetectionDetails.IsDeviationBExist = true;

                                if (newCancelEventDetection.IsDeviationInPercent)
                                {
                                    cancelDetectionDetails.DeviationARatio = newCancelEventDetection.DeviationValA / 100;
                                    cancelDetectionDetails.DeviationBRatio = newCancelEventDetection.DeviationValB / 100;
                                }
                            }
                            else if (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AOnly)
                            {
                                if (!float.IsNaN(newCancelEventDetection.DeviationValA))
                                    cancelDetectionDetails.IsDeviationAExist = true;

                                if (newCancelEventDetection.IsDeviationInPercent)
                                {
                                    cancelDetectionDetails.DeviationARatio = newCancelEventDetection.DeviationValA / 100;
                                }
                            }
                            else if (newCancelEventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOnly)
                            {
                                if (!float.IsNaN(newCancelEventDetection.DeviationValB))
                                    cancelDetectionDetails.IsDeviationBExist = true;

                                if (newCancelEventDetection.IsDeviationInPercent)
                                {
                                    cancelDetectionDetails.DeviationBRatio = newCancelEventDetection.DeviationValB / 100;
                                }
                            }
                            // FinalLimitList is created only inside the NaN check above, so an
                            // entry whose ratios were already set keeps whatever list it had.
                            if (cancelDetectionDetails.FinalLimitList == null)
                            {
                                cancelDetectionDetails.FinalLimitList = new List<float>();
                            }
                        }
                    }
                }
            }
            if (eventDetectionDetails == null || !eventDetectionDetails.IsEventDetectionDetailsInitialize)
            {
                if (eventDetectionDetails == null)
                {
                    eventDetectionDetails = new EventConfigData.EventDetectionDetails();
                }
                eventDetectionDetails.IsEventDetectionDetailsInitialize = true;
                FindConfListInTimeRange(eventConfiguration, comp, eventDetection, originalStartTime, originalEndTime, eventDetectionDetails);
                FindIntervalsBetweenDataSamples(comp, eventDetection.SpecificMsrPrm, originalStartTime, originalEndTime, eventDetectionDetails);

                EventDurationFromTicksToNumOfSamples(eventConfiguration, eventDetection, eventDetectionDetails, ref calculationEventDetails);
                SuccessHysteresisFromTicksToNumOfSamples(eventDetection, ref eventDetectionDetails);

                // Compares this detection's measured parameter with that of otherEventDetection,
                // which must not be null. Both branches assign the flag, so an earlier value is
                // always overwritten.
                if (eventDetection.SpecificMsrPrm.Equals(otherEventDetection.SpecificMsrPrm))
                {
                    calculationEventDetails.IsMsrPrmOfStartAndEndSame = true;
                }
                else
                {
                    calculationEventDetails.IsMsrPrmOfStartAndEndSame = false;
                }

                // Same flag and ratio rules as for cancel detections, but without the NaN guard:
                // this block runs only on first initialization, so ratios are set once per details
                // object. Example: DeviationValA 10 in percent gives DeviationARatio 0.1.
                if ((eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.ANotB) ||
                    (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AXorB) ||
                    (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BAndA) ||
                    (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BNotA) ||
                    (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOrA))
                {
                    if (!float.IsNaN(eventDetection.DeviationValA))
                        eventDetectionDetails.IsDeviationAExist = true;
                    if (!float.IsNaN(eventDetection.DeviationValB))
                        eventDetectionDetails.IsDeviationBExist = true;

                    if (eventDetection.IsDeviationInPercent)
                    {
                        eventDetectionDetails.DeviationARatio = eventDetection.DeviationValA / 100;
                        eventDetectionDetails.DeviationBRatio = eventDetection.DeviationValB / 100;
                    }
                }
                else if (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AOnly)
                {
                    if (!float.IsNaN(eventDetection.DeviationValA))
                        eventDetectionDetails.IsDeviationAExist = true;

                    if (eventDetection.IsDeviationInPercent)
                    {
                        eventDetectionDetails.DeviationARatio = eventDetection.DeviationValA / 100;
                    }
                }
                else if (eventDetection.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOnly)
                {
                    if (!float.IsNaN(eventDetection.DeviationValB))
                        eventDetectionDetails.IsDeviationBExist = true;

                    if (eventDetection.IsDeviationInPercent)
                    {
                        eventDetectionDetails.DeviationBRatio = eventDetection.DeviationValB / 100;
                    }
                }

                // Only the RSV sub-engine copies the user-defined value into the details.
                if (eventConfiguration.SubEngineType == SubEngineEnum.RSV)
                {
                    eventDetectionDetails.UserDefinedVal = eventDetection.UserDefinedVal;
                }

                // This check reads the configuration's start and end detections directly, not the
                // eventDetection parameter, so it gives the same answer whichever of the two is
                // being prepared. Cycle-table references must also agree on
                // NumOfIntervalsForAvgCalc, while weekly-table references need only the same
                // measured parameter. The flag is only ever set true here, never cleared.
                if (eventConfiguration.StartEventDetection.RefType == ReferenceTypeEnum.AvgCycleTable &&
                    eventConfiguration.EndEventDetection.RefType == ReferenceTypeEnum.AvgCycleTable)
                {
                    if (eventConfiguration.StartEventDetection.NumOfIntervalsForAvgCalc == eventConfiguration.EndEventDetection.NumOfIntervalsForAvgCalc &&
                        eventConfiguration.StartEventDetection.SpecificMsrPrm.Equals(eventConfiguration.EndEventDetection.SpecificMsrPrm))
                    {
                        calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent = true;
                    }
                }
                else if (eventConfiguration.StartEventDetection.RefType == ReferenceTypeEnum.AvgWeeklyTable &&
                    eventConfiguration.EndEventDetection.RefType == ReferenceTypeEnum.AvgWeeklyTable
                    && eventConfiguration.StartEventDetection.SpecificMsrPrm.Equals(eventConfiguration.EndEventDetection.SpecificMsrPrm))
                {
                    calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent = true;
                }
            }
        }
        /// <summary>
        /// Picks the quantities for the low-res end-event pass from the pre-start detection's
        /// quantity set. A single Voltage becomes a new set holding Current, and a single Current
        /// becomes Voltage; both cases report isQuantitySameAsPreStartDetection as false. Every
        /// other case, including an empty set or several quantities, returns the pre-start set
        /// instance itself with the flag true. Changes to the returned set then also change the
        /// pre-start details.
        /// </summary>
        private static void FindQuantitiesForEndEventInLowRes(EventConfigData.EventDetectionDetails preStartEventDetection, out HashSet<QuantityEnum> quantityEnumSet, out bool isQuantitySameAsPreStartDetection)
        {
            if (preStartEventDetection.QuantitySetLowRes.Count == 1)
            {
                if (preStartEventDetection.QuantitySetLowRes.First() == QuantityEnum.Voltage)
                {
                    isQuantitySameAsPreStartDetection = false;
                    quantityEnumSet = new HashSet<QuantityEnum>();
                    quantityEnumSet.Add(QuantityEnum.Current);
                }
                else if (preStartEventDetection.QuantitySetLowRes.First() == QuantityEnum.Current)
                {
                    isQuantitySameAsPreStartDetection = false;
                    quantityEnumSet = new HashSet<QuantityEnum>();
                    quantityEnumSet.Add(QuantityEnum.Voltage);
                }
                else
                {
                    isQuantitySameAsPreStartDetection = true;
                    quantityEnumSet = preStartEventDetection.QuantitySetLowRes;
                }
            }
            else
            {
                isQuantitySameAsPreStartDetection = true;
                quantityEnumSet = preStartEventDetection.QuantitySetLowRes;
            }
        }
        /// <summary>
        /// Builds the low-res cancel details the first time it runs after
        /// CancelDetectionDetailsList exists; later calls leave the list as built. Each entry
        /// copies the matching full-resolution entry's configuration lists, deviation settings and
        /// user value. The lists are the same objects, shared rather than duplicated. Each entry
        /// also gets a fresh FinalLimitList and a minimum hysteresis duration of 1.
        /// </summary>
        private static void InitCancelDetectionDetailsInLowRes(EventConfigData.ExploreEventConfiguration eventConfigurations, ref EventConfigData.CalculationEventDetails calculationEventDetails)
        {
            List<EventConfigData.CancelDetectionDetails> cancelDetectionDetailsList = calculationEventDetails.CancelDetectionDetailsList;

            if (calculationEventDetails.CancelDetectionDetailsInLowResList == null && cancelDetectionDetailsList != null)
            {
                // Indexed in step with cancelDetectionDetailsList, so CancelEventList must hold at
                // least as many entries, in the same order.
                List<EventConfigData.EventDetection> cancelEventDetectionList = eventConfigurations.CancelEventList;
                calculationEventDetails.CancelDetectionDetailsInLowResList = new List<CancelDetectionDetails>();

                for (int i = 0; i < cancelDetectionDetailsList.Count; i++)
                {
                    CancelDetectionDetails cancelDetectionDetailsLowRes = new CancelDetectionDetails();
                    cancelDetectionDetailsLowRes.ConfStartTimeList = cancelDetectionDetailsList[i].ConfStartTimeList;
                    cancelDetectionDetailsLowRes.ConfEndTimeList = cancelDetectionDetailsList[i].ConfEndTimeList;
                    cancelDetectionDetailsLowRes.MsrPrmConfList = cancelDetectionDetailsList[i].MsrPrmConfList;
                    cancelDetectionDetailsLowRes.DeviationARatio = cancelDetectionDetailsList[i].DeviationARatio;
                    cancelDetectionDetailsLowRes.DeviationBRatio = cancelDetectionDetailsList[i].DeviationBRatio;
                    cancelDetectionDetailsLowRes.IsDeviationAExist = cancelDetectionDetailsList[i].IsDeviationAExist;
                    cancelDetectionDetailsLowRes.IsDeviationBExist = cancelDetectionDetailsList[i].IsDeviationBExist;
                    cancelDetectionDetailsLowRes.UserDefinedVal = cancelDetectionDetailsList[i].UserDefinedVal;
                    cancelDetectionDetailsLowRes.FinalLimitList = new List<float>();
                    // The entry is added before its remaining fields are set; the list holds the
                    // same object, so the later assignments still show up in it.
                    calculationEventDetails.CancelDetectionDetailsInLowResList.Add(cancelDetectionDetailsLowRes);
                    cancelDetectionDetailsLowRes.MinimumHysteresisDuration = 1;
                    // GetQuantitySetForLowRes reads IsDeviationBExist from this entry, so that
                    // flag must be copied before this call, as it is above.
                    cancelDetectionDetailsLowRes.QuantitySetLowRes = GetQuantitySetForLowRes(eventConfigurations.SubEngineType, cancelEventDetectionList[i], cancelDetectionDetailsLowRes);
                    // IsNeedToLoadMsrPrm starts false. It becomes true when the cancel detection
                    // uses a different group code from the pre-start detection, or when one of its
                    // quantities is in neither the pre-start set nor the low-res end-event set.
                    // Example: same group, cancel needs {Current}, pre-start has {Voltage} and end
                    // event has {Current}, so nothing needs loading. With {Voltage, Current}
                    // against pre-start {Voltage} and end {Voltage}, Current is missing and
                    // loading is needed.
                    cancelDetectionDetailsLowRes.IsNeedToLoadMsrPrm = false;
                    if (eventConfigurations.StartEventPreDetection.SpecificMsrPrm.GroupCode.Equals(cancelEventDetectionList[i].SpecificMsrPrm.GroupCode))
                    {
                        foreach (QuantityEnum quantityEnum in cancelDetectionDetailsLowRes.QuantitySetLowRes)
                        {
                            // Needs PreStartEventDetectionDetails and
                            // EndEventInLowResDetectionDetails to be set whenever the group codes
                            // match and the cancel quantity set is not empty.
                            if (!(calculationEventDetails.PreStartEventDetectionDetails.QuantitySetLowRes.Contains(quantityEnum) || calculationEventDetails.EndEventInLowResDetectionDetails.QuantitySetLowRes.Contains(quantityEnum)))
                            {
                                cancelDetectionDetailsLowRes.IsNeedToLoadMsrPrm = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        cancelDetectionDetailsLowRes.IsNeedToLoadMsrPrm = true;
                    }
                }
            }
        }
        /// <summary>
        /// Maps the deviation comparisons of a detection to quantities: BiggerThan and
        /// BiggerEqualThan add Voltage, while LessThan and LessEqualThan add Current. Operator B
        /// counts only when eventDetectionDetails.IsDeviationBExist is true, and the RSV sub-engine
        /// always gets both quantities. Other comparison values add nothing, so the set can come
        /// back empty. Example: A BiggerThan and B LessEqualThan with B present give {Voltage,
        /// Current}; A LessThan and B LessThan give just {Current}, since the set drops duplicates.
        /// </summary>
        private static HashSet<QuantityEnum> GetQuantitySetForLowRes(SubEngineEnum subEngineEnum, EventConfigData.EventDetection eventDetection, EventConfigData.EventDetectionDetails eventDetectionDetails)
        {
            HashSet<QuantityEnum> quantityEnumSet = new HashSet<QuantityEnum>();
            if (subEngineEnum == SubEngineEnum.RSV)
            {
                quantityEnumSet.Add(QuantityEnum.Voltage);
                quantityEnumSet.Add(QuantityEnum.Current);
                return quantityEnumSet;
            }
            switch (eventDetection.DevaitionEqualityA)
            {
                case DeviationEqualityEnum.BiggerThan:
                    quantityEnumSet.Add(QuantityEnum.Voltage);
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    quantityEnumSet.Add(QuantityEnum.Voltage);
                    break;
                case DeviationEqualityEnum.LessThan:
                    quantityEnumSet.Add(QuantityEnum.Current);
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    quantityEnumSet.Add(QuantityEnum.Current);
                    break;
                default:
                    break;
            }

            if (eventDetectionDetails.IsDeviationBExist)
            {
                switch (eventDetection.DevaitionEqualityB)
                {
                    case DeviationEqualityEnum.BiggerThan:
                        quantityEnumSet.Add(QuantityEnum.Voltage);
                        break;
                    case DeviationEqualityEnum.BiggerEqualThan:
                        quantityEnumSet.Add(QuantityEnum.Voltage);
                        break;
                    case DeviationEqualityEnum.LessThan:
                        quantityEnumSet.Add(QuantityEnum.Current);
                        break;
                    case DeviationEqualityEnum.LessEqualThan:
                        quantityEnumSet.Add(QuantityEnum.Current);
                        break;
                    default:
                        break;
                }
            }
            return quantityEnumSet;
        }
        /// <summary>
        /// Compares magnitudes: the value and the limit both lose their sign first. Example: val -7
        /// against limit 5 with BiggerThan gives 7 &gt; 5, which is true. ruleRes is passed by ref,
        /// so an unknown comparison leaves the caller's value as it was. A NaN value or limit makes
        /// every comparison false.
        /// </summary>
        private static void EvaluateOperatorResult(DeviationEqualityEnum devaitionEquality, float val, float limitVal, ref bool ruleRes)
        {
            float newVal = Math.Abs(val);
            float newLimitVal = Math.Abs(limitVal);

            switch (devaitionEquality)
            {
                case DeviationEqualityEnum.BiggerThan:
                    ruleRes = newVal > newLimitVal;
                    break;
                case DeviationEqualityEnum.LessThan:
                    ruleRes = newVal < newLimitVal;
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    ruleRes = newVal >= newLimitVal;
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    ruleRes = newVal <= newLimitVal;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Checks a min/max pair against one signed limit: the Bigger comparisons test the largest
        /// value and the Less comparisons test the smallest. Example: min 2, max 9 and limit 8 give
        /// true for BiggerThan (9 &gt; 8) and true for LessThan (2 &lt; 8). Unlike the single-value
        /// overload, values keep their sign here. An unknown comparison leaves ruleRes unchanged.
        /// </summary>
        private static void EvaluateOperatorResult(DeviationEqualityEnum devaitionEquality, float minVal, float maxVal, float limitVal, ref bool ruleRes)
        {
            float limitVal_ = limitVal;
            float maxVal_ = maxVal;
            float minVal_ = minVal;

            switch (devaitionEquality)
            {
                case DeviationEqualityEnum.BiggerThan:
                    ruleRes = maxVal_ > limitVal_;
                    break;
                case DeviationEqualityEnum.LessThan:
                    ruleRes = minVal_ < limitVal_;
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    ruleRes = maxVal_ >= limitVal_;
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    ruleRes = minVal_ <= limitVal_;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Tests one signed value against limits A and B; B is evaluated only when its comparison
        /// points the other way from A's, which forms a band. Example: val 5 with A BiggerThan 3
        /// and B LessThan 8 gives both rules true. For pairings not listed, such as A BiggerThan
        /// with B BiggerThan, ruleBRes stays as the caller passed it. A LessThan with B LessThan
        /// throws, while A LessEqualThan with B LessThan just leaves ruleBRes unchanged.
        /// </summary>
        private static void EvaluateOperatorResult(EventConfigData.EventDetection eventDetection, float val, float limitAVal, float limitBVal, ref bool ruleARes, ref bool ruleBRes)
        {
            float newVal = val;
            float newLimitAVal = limitAVal;
            float newLimitBVal = limitBVal;

            switch (eventDetection.DevaitionEqualityA)
            {
                case DeviationEqualityEnum.BiggerThan:
                    ruleARes = newVal > newLimitAVal;
                    switch (eventDetection.DevaitionEqualityB)
                    {
                        case DeviationEqualityEnum.LessThan:
                            ruleBRes = newVal < newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessEqualThan:
                            ruleBRes = newVal <= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.LessThan:
                    ruleARes = newVal < newLimitAVal;
                    switch (eventDetection.DevaitionEqualityB)
                    {
                        case DeviationEqualityEnum.BiggerThan:
                            ruleBRes = newVal > newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessThan:
                            throw new Exception("This case not possible to exist");
                        case DeviationEqualityEnum.BiggerEqualThan:
                            ruleBRes = newVal >= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    ruleARes = newVal >= newLimitAVal;
                    switch (eventDetection.DevaitionEqualityB)
                    {
                        case DeviationEqualityEnum.LessThan:
                            ruleBRes = newVal < newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessEqualThan:
                            ruleBRes = newVal <= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    ruleARes = newVal <= newLimitAVal;
                    switch (eventDetection.DevaitionEqualityB)
                    {
                        case DeviationEqualityEnum.BiggerThan:
                            ruleBRes = newVal > newLimitBVal;
                            break;
                        case DeviationEqualityEnum.BiggerEqualThan:
                            ruleBRes = newVal >= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Works on the magnitudes of a min/max pair. Both are made absolute and swapped if needed
        /// so that newMaxVal is the larger. Bigger comparisons then test newMaxVal and Less
        /// comparisons test newMinVal, each against an absolute limit. Example: min -9 and max 4
        /// become 9 and 4, so max is 9 and min is 4; with A BiggerThan 5 and B LessThan 6, both
        /// rules come out true.
        /// </summary>
        private static void EvaluateOperationResult(DeviationEqualityEnum deviationEqualityForA, DeviationEqualityEnum deviationEqualityForB, float limitA, float limitB, float minVal, float maxVal, ref bool ruleARes, ref bool ruleBRes)
        {
            float newMaxVal = Math.Abs(maxVal);
            float newMinVal = Math.Abs(minVal);

            // Needed because taking absolute values can reverse the order: -9 is the smaller
            // signed value but has the larger magnitude.
            if (newMaxVal < newMinVal)
            {
                float temp = newMaxVal;
                newMaxVal = newMinVal;
                newMinVal = temp;
            }

            float newLimitAVal = Math.Abs(limitA);
            float newLimitBVal = Math.Abs(limitB);

            // B is evaluated for all four comparisons when A is BiggerThan, and only for the
            // opposite direction under the other A cases. A LessThan with B LessThan throws, and
            // any other pairing leaves ruleBRes unchanged.
            switch (deviationEqualityForA)
            {
                case DeviationEqualityEnum.BiggerThan:
                    ruleARes = newMaxVal > newLimitAVal;
                    switch (deviationEqualityForB)
                    {
                        case DeviationEqualityEnum.BiggerThan:
                            ruleBRes = newMaxVal > newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessThan:
                            ruleBRes = newMinVal < newLimitBVal;
                            break;
                        case DeviationEqualityEnum.BiggerEqualThan:
                            ruleBRes = newMaxVal >= newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessEqualThan:
                            ruleBRes = newMinVal <= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.LessThan:
                    ruleARes = newMinVal < newLimitAVal;
                    switch (deviationEqualityForB)
                    {
                        case DeviationEqualityEnum.BiggerThan:
                            ruleBRes = newMaxVal > newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessThan:
                            throw new Exception("This case not possible to exist");
                        case DeviationEqualityEnum.BiggerEqualThan:
                            ruleBRes = newMaxVal >= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    ruleARes = newMaxVal >= newLimitAVal;
                    switch (deviationEqualityForB)
                    {
                        case DeviationEqualityEnum.LessThan:
                            ruleBRes = newMinVal < newLimitBVal;
                            break;
                        case DeviationEqualityEnum.LessEqualThan:
                            ruleBRes = newMinVal <= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    ruleARes = newMinVal <= newLimitAVal;
                    switch (deviationEqualityForB)
                    {
                        case DeviationEqualityEnum.BiggerThan:
                            ruleBRes = newMaxVal > newLimitBVal;
                            break;
                        case DeviationEqualityEnum.BiggerEqualThan:
                            ruleBRes = newMaxVal >= newLimitBVal;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns false for LessThan and LessEqualThan, and true for BiggerThan, BiggerEqualThan
        /// and any other value.
        /// </summary>
        private static bool IsTakeMINValForLimit(DeviationEqualityEnum devaitionEquality)
        {
            bool isNeedTakeMinValForLimit;
            switch (devaitionEquality)
            {
                case DeviationEqualityEnum.LessThan:
                    isNeedTakeMinValForLimit = false;
                    break;
                case DeviationEqualityEnum.BiggerThan:
                    isNeedTakeMinValForLimit = true;
                    break;
                case DeviationEqualityEnum.LessEqualThan:
                    isNeedTakeMinValForLimit = false;
                    break;
                case DeviationEqualityEnum.BiggerEqualThan:
                    isNeedTakeMinValForLimit = true;
                    break;
                default:
                    isNeedTakeMinValForLimit = true;
                    break;
            }

            return isNeedTakeMinValForLimit;
        }
    }
}
