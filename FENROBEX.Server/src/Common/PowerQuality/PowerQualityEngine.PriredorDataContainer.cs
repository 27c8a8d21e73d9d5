/*
 * Builds, for a compliance check, the value series and time ranges of a list of measurement
 * parameters over a time span, and reports the outcome as a ComplianceResultEnum.
 * GetDataAndTimeRangeForPriredor keeps at most one min/max-family rule and one average-family
 * rule. From those rules and the flags from GetSampleFlag it decides which quantities to request
 * at the given sync interval, then fetches them in one blocking call to DataComposerManager. It
 * walks the requested parameters in build order, drops exception-status and NaN samples, and adds
 * one avg, min/max or min/max/avg entry per input parameter to the output container. For the
 * IHRMSES group it borrows harmonic-1 parameters through the caller's msrPrmList, keeps their
 * series in the ref container, and rescales the other series to percent of the same phase's
 * harmonic-1 series.
 */
using FENROBEX.CommonTask;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Measurements;
using TelroLor;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {

        #region Internal Methods

        #region Priredor

        /// <summary>
        /// Requires a non-empty msrPrmList: the First() calls run before the try block, so an empty
        /// list throws to the caller instead of returning GeneralError. msrPrmList is changed in
        /// place for the IHRMSES group. savedParameterDataContainer is ref so that the harmonic-1
        /// series collected in one call can serve as the divisor in a later call that adds none of
        /// its own. Early returns give TechnicalError, HarmonicHierarchyClcFailTechnicalError or
        /// GeneralError; the out values then hold whatever had been built.
        /// </summary>
        internal static ComplianceResultEnum GetDataAndTimeRangeForPriredor(FENROBEXLocalComponent comp, string complianceCode, long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList, List<StatisticRuleEnum> statisticRuleTypeList,
           SyncInterval syncInterval, bool isMsrPrmExistsInSummary, uint network, uint feeder, uint source, bool isTakePrmAsItDefined, List<StatisticRuleAndParams> curSyncRuleList, bool isFromClient,
           Dictionary<PhaseMeasurementEnum, double> ILValuesForComplianceMap, int minHarmonicOfIHRMS, out ParameterDataContainer<float> parameterDataContainer, out List<MeasurementParameterBase> updatedMsrPrmList, ref ParameterDataContainer<float> savedParameterDataContainer)
        {
            // The out values are assigned before any work, so every return path, including the
            // early error returns, hands back non-null objects.
            updatedMsrPrmList = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> outputPrmHierarchy = new List<MeasurementParameterBase>();
            parameterDataContainer = new ParameterDataContainer<float>();
            // firstPrmQuantity is reused below as a scratch variable holding the quantity of each
            // parameter being built, not only the first one.
            QuantityEnum firstPrmQuantity = msrPrmList.First().Quantity;
            int numOfHierarchyPrms = 0;
            bool isIHRMSForCompliance = false;
            // Only the first parameter's group is tested; when it matches, the whole list is
            // treated as an IHRMSES list.
            if (msrPrmList.First().GroupCode == Group.IHRMSES.ToString())
            {
                isIHRMSForCompliance = true;
                //Take the power value(harmonic 1) insted
                List<MeasurementParameterBase> minHarmonicPrms = msrPrmList.Where(msrPrm => msrPrm.HarmonicNum == minHarmonicOfIHRMS).ToList();
                if (0 < minHarmonicPrms.Count)
                {
                    // The container is created here only when the caller passed null; otherwise
                    // this call appends to what an earlier call stored.
                    if (savedParameterDataContainer == null)
                    {
                        savedParameterDataContainer = new ParameterDataContainer<float>();
                        savedParameterDataContainer.MsrPrmsList = new List<MeasurementParameterBase>();
                    }
                    // Records how many parameters are appended, so that exactly that many entries
                    // are later peeled off the end of the lists.
                    numOfHierarchyPrms = minHarmonicPrms.Count;
                    foreach (MeasurementParameterBase InputPrm in minHarmonicPrms)
                    {
                        NetworkFeederMeasurementParameter newInputPrm = InputPrm.CloneWithDiffrentHarmonic(1) as NetworkFeederMeasurementParameter;
                        newInputPrm.Group = Group.YGroups;
                        // Appending at the end makes these parameters the last ones processed, so
                        // their container entries are also last; the rearrangement after the read
                        // loop depends on that position.
                        msrPrmList.Add(newInputPrm);
                    }
                }
            }

            //Create measuremenrParam with the new syncInterval and quantity
            CalculationBase firstPrmCalcBase = msrPrmList.First().CalcultionBase;

            // isMin and isAvg come from GetSampleFlag. isAvg selects Value quantities, isMin
            // selects QAVG, and neither selects a QMAX/QMIN pair.
            bool isMin = false;
            bool isAvg = false;
            List<StatisticRuleEnum> filteredStatisticRuleTypeList = new List<StatisticRuleEnum>();
            // These counters never exceed 1, so they also act as "family already kept" flags.
            int numOfMinMax = 0;
            int numOfAvg = 0;
            //When wants to print the measurement param as the user defined.
            int sampleFlag = 0;
            if (!isTakePrmAsItDefined)
            {
                // Keeps the first rule of each family in input order. Example:
                // [Max95PercentileThreshold, AvgMinMax, OverThreshold] becomes
                // [Max95PercentileThreshold, OverThreshold] with both counters at 1. Rules outside
                // both families are ignored.
                foreach (StatisticRuleEnum statRule in statisticRuleTypeList)
                {
                    switch (statRule)
                    {
                        case StatisticRuleEnum.AvgMinMax:
                        case StatisticRuleEnum.Max95PercentileThreshold:
                        case StatisticRuleEnum.EnergyLossPercent:
                        case StatisticRuleEnum.Max99PercentileThreshold:
                        case StatisticRuleEnum.HistoricalDataCollectionRatio:

                            if (numOfMinMax == 0)
                            {
                                numOfMinMax++;
                                filteredStatisticRuleTypeList.Add(statRule);
                            }

                            break;
                        case StatisticRuleEnum.OverThreshold:
                        case StatisticRuleEnum.BelowThreshold:
                        case StatisticRuleEnum.AvgOnly:

                            if (numOfAvg == 0)
                            {
                                numOfAvg++;
                                filteredStatisticRuleTypeList.Add(statRule);
                            }

                            break;
                    }
                }

                // sampleFlag is passed by value and is still 0 at this point; only the isMin and
                // isAvg outputs are used afterwards.
                GetSampleFlag(syncInterval, firstPrmCalcBase, isTakePrmAsItDefined, sampleFlag, isMsrPrmExistsInSummary, out isMin, out isAvg);

                // With either flag set only one quantity per parameter is requested, so the list
                // is cut to its first rule. The counters are not reduced, so sampleFlag can still
                // become 3. Example: [AvgMinMax, AvgOnly] with isMin becomes [AvgMinMax], yet
                // sampleFlag is 3.
                if (isMin || isAvg)
                {
                    if (1 < filteredStatisticRuleTypeList.Count)
                    {
                        filteredStatisticRuleTypeList.RemoveRange(1, filteredStatisticRuleTypeList.Count - 1);
                    }
                }
                else
                {
                    // When neither flag is set and no average-family rule was kept, any rule with
                    // an AbsoluteValue limit adds AvgOnly. The parameters then also get an average
                    // entry next to their QMAX/QMIN pair.
                    if (numOfAvg == 0)
                    {

                        foreach (StatisticRuleAndParams curSyncRule in curSyncRuleList)
                        {
                            if (curSyncRule.ComplianceLimitType == ComplianceLimitTypeEnum.AbsoluteValue)
                            {
                                numOfAvg++;
                                filteredStatisticRuleTypeList.Add(StatisticRuleEnum.AvgOnly);
                                break;
                            }
                        }
                    }
                }
                // Example: one rule from each family gives 3, AvgOnly alone gives 1, and AvgMinMax
                // alone gives 2.
                if (numOfAvg == 1 && numOfMinMax == 1)
                    sampleFlag = 3;
                else if (numOfAvg == 1)
                    sampleFlag = 1;
                else if (numOfMinMax == 1)
                    sampleFlag = 2;
            }
            else
            {
                // In as-defined mode statisticRuleTypeList is ignored: each parameter is fetched
                // once with its own quantity and stored as an average entry.
                sampleFlag = 1;
                filteredStatisticRuleTypeList.Add(StatisticRuleEnum.AvgMinMax);
            }

            // Everything from building the request to the harmonic normalisation sits inside this
            // try, so an unexpected exception anywhere here becomes GeneralError.
            try
            {

                //Get Har's Data
                for (int countMsrPrm = 0; countMsrPrm < msrPrmList.Count; countMsrPrm++)
                {
                    // For each parameter and kept rule, one or two entries are appended to
                    // outputPrmHierarchy. The read loop consumes that list in the same order, so a
                    // parameter's entries must stay adjacent. updatedMsrPrmList gets one entry per
                    // parameter per rule; the QMIN half of a pair is not added to it.
                    MeasurementParameterBase curParam = msrPrmList[countMsrPrm];
                    for (int ruleIndex = 0; ruleIndex < filteredStatisticRuleTypeList.Count; ruleIndex++)
                    {
                        //Get sample flaggs and current statistic rule param
                        StatisticRuleEnum curSRule = filteredStatisticRuleTypeList[ruleIndex];
                        MeasurementParameterBase outputPrm;
                        MeasurementParameterBase outputPrm1;
                        MeasurementParameterBase outputPrm2;
                        switch (curSRule)
                        {
                            // Min/max-family rules build one of three shapes: a QMAX/QMIN pair, a
                            // single QAVG, or a single Value, as chosen by the flags.
                            case StatisticRuleEnum.AvgMinMax:
                            case StatisticRuleEnum.Max95PercentileThreshold:
                            case StatisticRuleEnum.EnergyLossPercent:
                            case StatisticRuleEnum.Max99PercentileThreshold:
                            case StatisticRuleEnum.HistoricalDataCollectionRatio:

                            {
                                // Parameters of this type are rebuilt with ids from
                                // GetSourceNetworkFeeder and the new sync interval; other
                                // parameter types are cloned and adjusted.
                                if (curParam is NetworkFeederMeasurementParameter)
                                {
                                    NetworkFeederMeasurementParameter InputPrm = (NetworkFeederMeasurementParameter)curParam;
                                    uint trueNetwork;
                                    uint trueFeeder;
                                    uint trueSource;
                                    PhaseMeasurementEnum phase = InputPrm.Phase;
                                    Group group = InputPrm.Group;
                                    GetSourceNetworkFeeder(network, feeder, source, phase, group, out trueNetwork, out trueFeeder, out trueSource);
                                    CalculationBase curCalcBase = InputPrm.CalcultionBase;
                                    // Only the as-defined branches below use this input quantity;
                                    // the other branches overwrite it.
                                    firstPrmQuantity = InputPrm.Quantity;
                                    AvgCalculationType curAvgType = InputPrm.AvgType;

                                    int? curNum = InputPrm.HarmonicNum;
                                    // The null and non-null harmonic branches match except that
                                    // the non-null one passes HarmonicNum to the constructor.
                                    if (curNum == null)
                                    {
                                        if (!isTakePrmAsItDefined)
                                        {
                                            if (!isAvg)
                                            {
                                                if (!isMin)
                                                {

                                                    // QMAX must be added directly before QMIN, because
                                                    // the read loop reads an entry and the next one as a
                                                    // max/min pair. Only QMAX goes into
                                                    // updatedMsrPrmList.
                                                    firstPrmQuantity = QuantityEnum.QMAX;
                                                    outputPrm1 = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                                    updatedMsrPrmList.Add(outputPrm1);
                                                    outputPrmHierarchy.Add(outputPrm1);
                                                    firstPrmQuantity = QuantityEnum.QMIN;
                                                    outputPrm2 = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                                    outputPrmHierarchy.Add(outputPrm2);
                                                }
                                                else
                                                {
                                                    // Reached when isMin is set and isAvg is not, so a
                                                    // single QAVG entry is requested.
                                                    firstPrmQuantity = QuantityEnum.QAVG;
                                                    outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                                    updatedMsrPrmList.Add(outputPrm);
                                                    outputPrmHierarchy.Add(outputPrm);

                                                }
                                            }
                                            else
                                            {
                                                // isAvg is tested before isMin, so Value wins when
                                                // both flags are set.
                                                firstPrmQuantity = QuantityEnum.Value;
                                                outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                                updatedMsrPrmList.Add(outputPrm);
                                                outputPrmHierarchy.Add(outputPrm);
                                            }
                                        }
                                        else
                                        {
                                            // As-defined: the parameter keeps its own quantity but
                                            // is re-addressed to the resolved ids and the new sync
                                            // interval.
                                            outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                            updatedMsrPrmList.Add(outputPrm);
                                            outputPrmHierarchy.Add(outputPrm);
                                        }
                                    }
                                    else
                                    {
                                        if (!isTakePrmAsItDefined)
                                        {
                                            if (!isAvg)
                                            {
                                                if (!isMin)
                                                {
                                                    // Same QMAX-then-QMIN order as the non-harmonic
                                                    // case, which keeps the pair adjacent for the read
                                                    // loop.
                                                    firstPrmQuantity = QuantityEnum.QMAX;
                                                    outputPrm1 = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                                    updatedMsrPrmList.Add(outputPrm1);
                                                    outputPrmHierarchy.Add(outputPrm1);
                                                    firstPrmQuantity = QuantityEnum.QMIN;
                                                    outputPrm2 = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                                    outputPrmHierarchy.Add(outputPrm2);

                                                }
                                                else
                                                {
                                                    firstPrmQuantity = QuantityEnum.QAVG;
                                                    outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                                    updatedMsrPrmList.Add(outputPrm);
                                                    outputPrmHierarchy.Add(outputPrm);

                                                }
                                            }
                                            else
                                            {
                                                firstPrmQuantity = QuantityEnum.Value;
                                                outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                                updatedMsrPrmList.Add(outputPrm);
                                                outputPrmHierarchy.Add(outputPrm);

                                            }
                                        }
                                        else
                                        {
                                            outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                            outputPrmHierarchy.Add(outputPrm);
                                            updatedMsrPrmList.Add(outputPrm);
                                        }
                                    }
                                }
                                else
                                {
                                    //When not acording templates
                                    if (!isTakePrmAsItDefined)
                                    {
                                        // Flag handling matches the typed branch: neither flag
                                        // gives a pair, isMin gives QAVG, isAvg gives Value.
                                        if (!isAvg)
                                        {
                                            if (!isMin)
                                            {
                                                // The QMAX clone goes to both lists and the QMIN
                                                // clone only to the hierarchy, as in the typed
                                                // branch.
                                                outputPrm1 = (MeasurementParameterBase)curParam.Clone();
                                                outputPrm1.Quantity = QuantityEnum.QMAX;
                                                outputPrm1.SyncInterval = syncInterval;
                                                updatedMsrPrmList.Add(outputPrm1);
                                                outputPrmHierarchy.Add(outputPrm1);
                                                outputPrm2 = (MeasurementParameterBase)curParam.Clone();
                                                outputPrm2.Quantity = QuantityEnum.QMIN;
                                                outputPrm2.SyncInterval = syncInterval;
                                                outputPrmHierarchy.Add(outputPrm2);
                                            }
                                            else
                                            {
                                                outputPrm = (MeasurementParameterBase)curParam.Clone();
                                                outputPrm.Quantity = QuantityEnum.QAVG;
                                                outputPrmHierarchy.Add(outputPrm);
                                                updatedMsrPrmList.Add(outputPrm);

                                            }
                                        }
                                        else
                                        {
                                            outputPrm = (MeasurementParameterBase)curParam.Clone();
                                            outputPrm.Quantity = QuantityEnum.Value;
                                            outputPrmHierarchy.Add(outputPrm);
                                            updatedMsrPrmList.Add(outputPrm);
                                        }
                                    }
                                    else
                                    {
                                        outputPrm = (MeasurementParameterBase)curParam.Clone();
                                        outputPrm.SyncInterval = syncInterval;
                                        outputPrmHierarchy.Add(outputPrm);
                                        updatedMsrPrmList.Add(outputPrm);
                                    }

                                }
                                break;
                            }
                            // Average-family rules put the parameter with its input quantity into
                            // updatedMsrPrmList. The hierarchy gets that same parameter, or a
                            // Value variant when isAvg is set.
                            case StatisticRuleEnum.OverThreshold:
                            case StatisticRuleEnum.BelowThreshold:
                            case StatisticRuleEnum.AvgOnly:
                            if (curParam is NetworkFeederMeasurementParameter)
                            {
                                NetworkFeederMeasurementParameter InputPrm = (NetworkFeederMeasurementParameter)curParam;
                                PhaseMeasurementEnum phase = InputPrm.Phase;
                                Group group = InputPrm.Group;
                                uint trueNetwork;
                                uint trueFeeder;
                                uint trueSource;
                                GetSourceNetworkFeeder(network, feeder, source, phase, group, out trueNetwork, out trueFeeder, out trueSource);

                                CalculationBase curCalcBase = InputPrm.CalcultionBase;
                                firstPrmQuantity = InputPrm.Quantity;
                                AvgCalculationType curAvgType = InputPrm.AvgType;
                                int? curNum = InputPrm.HarmonicNum;
                                if (curNum == null)
                                {
                                    // Example: an input with quantity QAVG and no flags set leads
                                    // to a QAVG entry in the hierarchy, which the read loop
                                    // handles in its QAVG branch.
                                    NetworkFeederMeasurementParameter newInputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                    if (!isAvg)
                                    {
                                        outputPrmHierarchy.Add(newInputPrm);
                                    }
                                    else
                                    {
                                        // With isAvg the fetched quantity is Value, while
                                        // updatedMsrPrmList still receives the parameter built
                                        // with the input quantity.
                                        firstPrmQuantity = QuantityEnum.Value;
                                        outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType);
                                        outputPrmHierarchy.Add(outputPrm);
                                    }
                                    updatedMsrPrmList.Add(newInputPrm);
                                }
                                else
                                {
                                    NetworkFeederMeasurementParameter newInputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, firstPrmQuantity, curAvgType, InputPrm.HarmonicNum);
                                    if (!isAvg)
                                    {
                                        outputPrmHierarchy.Add(newInputPrm);
                                    }
                                    else
                                    {
                                        // Harmonic counterpart of the Value substitution above.
                                        outputPrm = new NetworkFeederMeasurementParameter(trueNetwork, trueFeeder, trueSource, phase, group, syncInterval, curCalcBase, QuantityEnum.Value, curAvgType, InputPrm.HarmonicNum);
                                        outputPrmHierarchy.Add(outputPrm);

                                    }
                                    updatedMsrPrmList.Add(newInputPrm);


                                }

                                break;
                            }
                            else
                            {
                                // Here the caller's own object goes into updatedMsrPrmList, and
                                // also into the hierarchy when isAvg is not set; it keeps its own
                                // sync interval.
                                updatedMsrPrmList.Add(curParam);
                                if (!isAvg)
                                {
                                    outputPrmHierarchy.Add(curParam);
                                }
                                else
                                {
                                    outputPrm = (MeasurementParameterBase)curParam.Clone();
                                    outputPrm.Quantity = QuantityEnum.Value;
                                    outputPrm.SyncInterval = syncInterval;
                                    outputPrmHierarchy.Add(outputPrm);
                                }
                                break;
                            }
                        default:
                                break;
                        }
                    }
                }



                //get data
                List<MeasurementParameterBase> inputPrms = new List<MeasurementParameterBase>();
                // A separate list object is given to the request, while outputPrmHierarchy stays
                // as the ordered key list for reading the results back.
                inputPrms.AddRange(outputPrmHierarchy);
                uint componentTimeZoneID = comp.GetComponentTimeZoneID();
                GetBaseDataRecord record = null;
                // The two requests differ only in the sixth argument, which is 1 when isMin is set
                // and 0 otherwise.
                if (!isMin)
                {
                    record = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks,
                        inputPrms, CalculationTypeEnum.KeepOriginalData, 0, long.MinValue, null, false,
                        componentTimeZoneID, false, false, default(FlaggingApproachEnum), true);
                }
                else
                {
                    record = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks,
                   inputPrms, CalculationTypeEnum.KeepOriginalData, 1, long.MinValue, null, false,
                   componentTimeZoneID, false, false, default(FlaggingApproachEnum), true);
                }

                // Result blocks until the fetch finishes. A failure surfaces as an exception that
                // the catch below turns into GeneralError. Only Item1 of the returned tuple is
                // used.
                BaseDataRecord retrivedData = DataComposerManager.Instance.GetDataAsync(record, isFromClient, true, false, false, ILValuesForComplianceMap, null).Result.Item1;
                double sec = 0;
                // sec is the length given to every sample. Example: with a 600 s interval, a
                // sample stamped t covers t to t+600 s. For a Custom interval the whole requested
                // span is used, so a one-week request gives 604800 s.
                if (syncInterval.SyncIntervalEnum != IntervalSynchronized.Custom)
                {
                    sec = syncInterval.TimeIntervalInSec;
                }
                else
                {
                    sec = PQZTimeSpan.FromPQZTicks(endTimeTicks - startTimeTicks).TotalSeconds;
                }
                // Declared outside the loop so that series read in one step survive to the step
                // that emits the container entry, when a parameter's entries span several steps.
                List<float> values = null;
                List<float> minValues = null;
                List<float> maxValues = null;
                List<long> startTimes = null;
                List<long> endTimes = null;
                int countOut = 0;
                // countOut moves by 1 for single entries and by 2 for a max/min pair, so it always
                // points at the start of the next unread entry.
                while (countOut < outputPrmHierarchy.Count)
                {
                    List<BaseValue> retrivedValues;
                    // In these modes each parameter has exactly one fetched entry, so every step
                    // emits one container entry.
                    if (isMin || isAvg || isTakePrmAsItDefined)
                    {
                        MeasurementParameterAndValues measurementParameterAndValues;
                        retrivedData.MeasurementContainer.TryGetValue(outputPrmHierarchy[countOut], out measurementParameterAndValues);
                        retrivedValues = measurementParameterAndValues.MeasurementValues;
                        values = new List<float>();
                        startTimes = new List<long>();
                        endTimes = new List<long>();
                        if (retrivedValues != null)
                        {
                            // Index i selects both the value and DataTimeStamps[i], so values are
                            // matched to the shared timestamp list by position. A skipped sample
                            // also drops its times, which keeps the three lists the same length.
                            for (int i = 0; i < retrivedValues.Count; ++i)
                            {
                                BaseValue baseValue = retrivedValues[i];
                                // Value types other than REAL4 and REAL8 are kept with
                                // float.MinValue as the value.
                                float value32 = float.MinValue;
                                if (baseValue.Type == FENROBEXType.REAL4)
                                {
                                    BaseDataValue<float> baseDataValue = baseValue as BaseDataValue<float>;
                                    if (baseDataValue.Status == DataValueStatus.Exception || float.IsNaN(baseDataValue.Value))
                                        continue;
                                    else
                                        value32 = baseDataValue.Value;
                                }
                                else if (baseValue.Type == FENROBEXType.REAL8)
                                {
                                    BaseDataValue<double> baseDataValue = baseValue as BaseDataValue<double>;
                                    if (baseDataValue.Status == DataValueStatus.Exception || double.IsNaN(baseDataValue.Value))
                                        continue;
                                    else
                                        value32 = (float)baseDataValue.Value;

                                }

                                startTimes.Add(retrivedData.DataTimeStamps[i].TicksTelroLor);
                                endTimes.Add(retrivedData.DataTimeStamps[i].AddSeconds(sec).TicksTelroLor);
                                values.Add(value32);
                            }
                        }
                        countOut++;

                        // Only one quantity was fetched, so for flags 2 and 3 the same series is
                        // passed for every role. Example: sampleFlag 3 stores one series as min,
                        // max and avg.
                        if (sampleFlag == 1)
                        {
                            ParameterDataAndTimeRange<float> testTime = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            parameterDataContainer.AddAvgPrm(testTime);
                        }
                        else if (sampleFlag == 2)
                        {
                            ParameterDataAndTimeRange<float> testTimeMax = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            ParameterDataAndTimeRange<float> testTimeMin = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            parameterDataContainer.AddMinMaxPrm(testTimeMin, testTimeMax);
                        }
                        else if (sampleFlag == 3)
                        {
                            ParameterDataAndTimeRange<float> testTimeMax = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            ParameterDataAndTimeRange<float> testTimeMin = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            ParameterDataAndTimeRange<float> testTimeAvg = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                            parameterDataContainer.AddMinMaxAvgPrm(testTimeMin, testTimeMax, testTimeAvg);
                        }
                    }
                    else if (outputPrmHierarchy[countOut].Quantity == QuantityEnum.QAVG)
                    {
                        MeasurementParameterAndValues storedRecord;
                        retrivedData.MeasurementContainer.TryGetValue(outputPrmHierarchy[countOut], out storedRecord);
                        retrivedValues = storedRecord.MeasurementValues;
                        values = new List<float>();
                        startTimes = new List<long>();
                        endTimes = new List<long>();
                        if (retrivedValues != null)
                        {
                            for (int i = 0; i < retrivedValues.Count; ++i)
                            {
                                BaseValue baseValue = retrivedValues[i];
                                float value32 = float.MinValue;
                                if (baseValue.Type == FENROBEXType.REAL4)
                                {
                                    BaseDataValue<float> baseDataValue = baseValue as BaseDataValue<float>;
                                    if (baseDataValue.Status == DataValueStatus.Exception || float.IsNaN(baseDataValue.Value))
                                        continue;
                                    else
                                        value32 = baseDataValue.Value;
                                }
                                else if (baseValue.Type == FENROBEXType.REAL8)
                                {
                                    BaseDataValue<double> baseDataValue = baseValue as BaseDataValue<double>;
                                    if (baseDataValue.Status == DataValueStatus.Exception || double.IsNaN(baseDataValue.Value))
                                        continue;
                                    else
                                        value32 = (float)baseDataValue.Value;
                                }
                                startTimes.Add(retrivedData.DataTimeStamps[i].TicksTelroLor);
                                endTimes.Add(retrivedData.DataTimeStamps[i].AddSeconds(sec).TicksTelroLor);
                                values.Add(value32);

                            }
                        }
                        countOut++;
                        // Emits only after a parameter's last entry. Example: sampleFlag 3 with
                        // order [QMAX, QMIN, QAVG]: after the pair countOut is 2 and nothing is
                        // emitted; after QAVG it is 3, and the entry combines the pair's lists
                        // with this step's values and times.
                        if (countOut % sampleFlag == 0)
                        {
                            if (sampleFlag == 3)
                            {
                                ParameterDataAndTimeRange<float> testTimeAvg = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                                ParameterDataAndTimeRange<float> testTimeMax = new ParameterDataAndTimeRange<float>(startTimes, endTimes, maxValues);
                                ParameterDataAndTimeRange<float> testTimeMin = new ParameterDataAndTimeRange<float>(startTimes, endTimes, minValues);
                                parameterDataContainer.AddMinMaxAvgPrm(testTimeMin, testTimeMax, testTimeAvg);
                            }
                            else if (sampleFlag == 1)
                            {
                                ParameterDataAndTimeRange<float> testTimeAvg = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                                parameterDataContainer.AddAvgPrm(testTimeAvg);

                            }
                        }
                    }
                    else
                    {
                        MeasurementParameterAndValues storedRecord;
                        retrivedData.MeasurementContainer.TryGetValue(outputPrmHierarchy[countOut], out storedRecord);
                        MeasurementParameterAndValues storedRecord2;
                        retrivedData.MeasurementContainer.TryGetValue(outputPrmHierarchy[countOut + 1], out storedRecord2);

                        List<BaseValue> retrivedValuesMax = storedRecord.MeasurementValues;
                        List<BaseValue> retrivedValuesMin = storedRecord2.MeasurementValues;
                        startTimes = new List<long>();
                        endTimes = new List<long>();
                        maxValues = new List<float>();
                        minValues = new List<float>();
                        // Exactly one missing series fails the check. When both are missing, empty
                        // lists go forward and no samples are added.
                        if ((retrivedValuesMax == null && retrivedValuesMin != null) || (retrivedValuesMax != null && retrivedValuesMin == null))
                        {
                            return ComplianceResultEnum.TechnicalError;
                        }
                        else if (retrivedValuesMax != null && retrivedValuesMin != null)
                        {

                            // Max and min samples are paired by index, so series of different
                            // lengths cannot be matched.
                            if (retrivedValuesMax.Count != retrivedValuesMin.Count)
                            {
                                return ComplianceResultEnum.TechnicalError;
                            }
                            else
                            {
                                for (int i = 0; i < retrivedValuesMax.Count; ++i)
                                {
                                    BaseValue baseMaxValue = retrivedValuesMax[i];
                                    BaseValue baseMinValue = retrivedValuesMin[i];
                                    float maxValue = float.NaN;
                                    float minValue = float.NaN;
                                    // The value type is taken from the max sample only, and the
                                    // min sample is cast to the same type.
                                    if (baseMaxValue.Type == FENROBEXType.REAL4)
                                    {
                                        BaseDataValue<float> maxDataValue = baseMaxValue as BaseDataValue<float>;
                                        BaseDataValue<float> minDataValue = baseMinValue as BaseDataValue<float>;
                                        // If both samples are exceptions or both are NaN, the pair
                                        // is skipped. If only one is an exception, the result is
                                        // TechnicalError. If only one is NaN, that NaN is kept.
                                        if ((maxDataValue.Status == DataValueStatus.Exception && minDataValue.Status == DataValueStatus.Exception) || (float.IsNaN(minDataValue.Value) && float.IsNaN(maxDataValue.Value)))
                                            continue;
                                        else if (maxDataValue.Status == DataValueStatus.Exception || minDataValue.Status == DataValueStatus.Exception)
                                            return ComplianceResultEnum.TechnicalError;
                                        else
                                        {
                                            maxValue = maxDataValue.Value;
                                            minValue = minDataValue.Value;
                                        }
                                    }
                                    else if (baseMaxValue.Type == FENROBEXType.REAL8)
                                    {
                                        BaseDataValue<double> maxDataValue = baseMaxValue as BaseDataValue<double>;
                                        BaseDataValue<double> minDataValue = baseMinValue as BaseDataValue<double>;
                                        if ((maxDataValue.Status == DataValueStatus.Exception && minDataValue.Status == DataValueStatus.Exception) || (double.IsNaN(minDataValue.Value) && double.IsNaN(maxDataValue.Value)))
                                            continue;
                                        else if (maxDataValue.Status == DataValueStatus.Exception || minDataValue.Status == DataValueStatus.Exception)
                                            return ComplianceResultEnum.TechnicalError;
                                        else
                                        {
                                            maxValue = (float)maxDataValue.Value;
                                            minValue = (float)minDataValue.Value;

                                        }

                                    }

                                    startTimes.Add(retrivedData.DataTimeStamps[i].TicksTelroLor);
                                    endTimes.Add(retrivedData.DataTimeStamps[i].AddSeconds(sec).TicksTelroLor);
                                    maxValues.Add(maxValue);
                                    minValues.Add(minValue);

                                }
                            }
                        }
                        // Example: with sampleFlag 2, each pair brings countOut to 2, 4, 6, and
                        // each pair emits. With sampleFlag 3 and order [QAVG, QMAX, QMIN], the
                        // pair brings countOut to 3 and emits together with the values kept from
                        // the QAVG step.
                        countOut += 2;
                        if (countOut % sampleFlag == 0)
                        {
                            if (sampleFlag == 2)
                            {
                                ParameterDataAndTimeRange<float> testTimeMax = new ParameterDataAndTimeRange<float>(startTimes, endTimes, maxValues);
                                ParameterDataAndTimeRange<float> testTimeMin = new ParameterDataAndTimeRange<float>(startTimes, endTimes, minValues);
                                parameterDataContainer.AddMinMaxPrm(testTimeMin, testTimeMax);
                            }

                            else if (sampleFlag == 3)
                            {
                                ParameterDataAndTimeRange<float> testTimeAvg = new ParameterDataAndTimeRange<float>(startTimes, endTimes, values);
                                ParameterDataAndTimeRange<float> testTimeMax = new ParameterDataAndTimeRange<float>(startTimes, endTimes, maxValues);
                                ParameterDataAndTimeRange<float> testTimeMin = new ParameterDataAndTimeRange<float>(startTimes, endTimes, minValues);
                                parameterDataContainer.AddMinMaxAvgPrm(testTimeMin, testTimeMax, testTimeAvg);
                            }
                        }

                    }
                }
                //Rearange for compliance calculations
                if (isIHRMSForCompliance)
                {
                    // Each parameter emits one container entry, so entry i matches msrPrmList[i],
                    // and the appended harmonic-1 entries are the last ones.
                    Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> measurementTimeVal = null;
                    // When this call appended no harmonic-1 parameters, the series already held in
                    // the saved container serve as divisors.
                    if (0 < numOfHierarchyPrms)
                    {
                        //Copy Power values
                        int indexOfLastGetPrm = parameterDataContainer.GetNumOfPrms() - 1;
                        // Moves entries from the end. Example: with six parameters of which three
                        // were appended, indices 5, 4 and 3 move in that order, so the saved list
                        // receives them reversed. Each moved entry contributes the first series of
                        // its dictionary.
                        while (0 < numOfHierarchyPrms)
                        {
                            parameterDataContainer.TryGetDictionaryIndex(indexOfLastGetPrm, out measurementTimeVal);
                            savedParameterDataContainer.AddAvgPrm(measurementTimeVal.First().Value);
                            parameterDataContainer.RemoveAt(indexOfLastGetPrm);
                            savedParameterDataContainer.MsrPrmsList.Add(msrPrmList[indexOfLastGetPrm]);
                            msrPrmList.RemoveAt(indexOfLastGetPrm);
                            numOfHierarchyPrms--;
                            indexOfLastGetPrm--;
                        }
                    }
                    // Keyed by phase; a later saved entry for the same phase replaces an earlier
                    // one.
                    Dictionary<PhaseMeasurementEnum, ParameterDataAndTimeRange<float>> phasePowerData = new Dictionary<PhaseMeasurementEnum, ParameterDataAndTimeRange<float>>();
                    for (int i = 0; i < savedParameterDataContainer.MsrPrmsList.Count; i++)
                    {
                        NetworkFeederMeasurementParameter savedPrm = savedParameterDataContainer.MsrPrmsList[i] as NetworkFeederMeasurementParameter;
                        // Map index i matches MsrPrmsList[i] because each moved entry is added to
                        // both in the same step.
                        phasePowerData[savedPrm.Phase] = savedParameterDataContainer.ParameterDataAndTimeRangeListMap[i].First().Value;

                    }
                    //Calculate the normalize Ihrms, devide by power.
                    for (int i = 0; i < msrPrmList.Count; i++)
                    {
                        // Parameters of other types are left unscaled. A phase with no saved power
                        // series makes the dictionary lookup throw, which ends as GeneralError.
                        ParameterDataAndTimeRange<float> powerData = null;
                        NetworkFeederMeasurementParameter curPrm = msrPrmList[i] as NetworkFeederMeasurementParameter;
                        if (curPrm != null)
                        {
                            powerData = phasePowerData[curPrm.Phase];
                            parameterDataContainer.TryGetDictionaryIndex(i, out measurementTimeVal);
                            ParameterDataAndTimeRange<float> IHRMSData = measurementTimeVal.First().Value;
                            // Empty series are left unchanged. Otherwise sample j of the current
                            // series is divided by sample j of the power series, so both must have
                            // the same length.
                            if (0 < IHRMSData.StartTimeList.Count)
                            {
                                if (IHRMSData.StartTimeList.Count != powerData.StartTimeList.Count)
                                {
                                    return ComplianceResultEnum.HarmonicHierarchyClcFailTechnicalError;
                                }
                                for (int j = 0; j < IHRMSData.StartTimeList.Count; j++)
                                {
                                    // Example: 3.2 over 160 gives 2, that is 2 percent of harmonic
                                    // 1. A zero or NaN power sample gives 0. The series inside the
                                    // output container is changed in place.
                                    if (!float.IsNaN(powerData.HistoricalDataList[j]) && powerData.HistoricalDataList[j] != 0)
                                    {
                                        IHRMSData.HistoricalDataList[j] = (IHRMSData.HistoricalDataList[j] / powerData.HistoricalDataList[j]) * 100;
                                    }
                                    else
                                    {
                                        IHRMSData.HistoricalDataList[j] = 0;
                                    }
                                }
                            }
                        }
                    }
                }



            }

            catch (Exception)
            {
                // Any exception raised after the try began ends here. The out values keep whatever
                // was built, and msrPrmList may still hold the appended harmonic-1 parameters.
                return ComplianceResultEnum.GeneralError;
            }
            // Reached after every requested entry was read and, for IHRMSES, normalised.
            return ComplianceResultEnum.success;

        }



        #endregion Priredor


        #endregion Internal Methods


    }
}
