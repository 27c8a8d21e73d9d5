/*
 * Derives phase-angle measurements from stored sine, cosine and, for some groups, tangent
 * components, and adds them to the result container, synchronising them onto the requested time
 * slots when needed. HandleAngleParametersForCompThatSupportSinCOS loads the component series
 * through the composer and packs each timestamp's components into one list value. It then converts
 * those values directly, syncs them through SyncAngleValues, or, for PHASEANGLE, passes them to
 * PhasorAmpAngCase, which pairs each angle with the synchronised amplitude of its phasor. Time
 * lists are shifted in place by timeShift, and on each path every list is shifted once, so the
 * amplitude and angle series share one time base.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Service;
using TelroLor;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Adds one result entry per sine sub-parameter returned for angleParam, or a single
        /// NO_DATA entry when a needed component cannot be loaded. The group of angleParam decides
        /// whether tangent is read, which average type is set and which sync action is used;
        /// originalCalc is set as the calculation base on every entry added.
        /// </summary>
        private void HandleAngleParametersForCompThatSupportSinCOS(StandardMeasurementParameter angleParam, FromDBParameterComposer dbComposer, CalculationBase originalCalc, MeasurementParameterAndValuesContainer parmatersContainer,
                                                              bool noSyncNeeded, GetBaseDataRecord requestRecord, long timeShift, bool isNeededSyncOfCycleType, List<long> finalTimeList, List<long> finalEndTimeList,
                                                              FENROBEXLocalComponent localComp, PQZTimeSpan syncDuration, long startTimeAfterShift, long endTimeAfterShift)
        {
            // The group is remapped on a clone so that angleParam keeps its requested group, which
            // every later branch tests; the clone, holding the phasor group, is what the sin/cos
            // lookup and the sync step use.
            var baseAngleParam = angleParam.Clone() as StandardMeasurementParameter;

            // PHASEANGLE is looked up through VPHASOR, DPhasor35 through DPhasor3 and
            // HighResPhasorAngle128 through HighResPhasor128; any other group, such as
            // VPHASORANGLE, is looked up under its own group.
            switch (angleParam.Group)
            {
                case Group.PHASEANGLE:
                    {
                        baseAngleParam.Group = Group.VPHASOR;
                        break;
                    }

                case Group.DPhasor35:
                    {
                        baseAngleParam.Group = Group.DPhasor3;
                        break;
                    }
                case Group.HighResPhasorAngle128:
                    {
                        baseAngleParam.Group = Group.HighResPhasor128;
                        break;
                    }
            }
            // tanParam is produced for every group but is only read below for the four groups that
            // carry a tangent.
            GetSinAndCosParametersForAngleParameter.GetSinCos(baseAngleParam, out StandardMeasurementParameter sinParam, out StandardMeasurementParameter cosParam, out StandardMeasurementParameter tanParam);

            //get sin param current measurements
            dbComposer.GetParameters_SyncCase(sinParam, true, out List<MeasurementParameterBase> origParamsSinList, out List<MeasurementParameterBase> currParamsSinList,
            out List<List<ParameterDataAndTime>> currParamsSinTimeAndValues);

            //get cos param current measurements
            dbComposer.GetParameters_SyncCase(cosParam, true, out List<MeasurementParameterBase> origParamsCosList, out List<MeasurementParameterBase> currParamsCosList,
                out List<List<ParameterDataAndTime>> currParamsCosTimeAndValues);

            // These stay null for groups without a tangent, which is why the null test below
            // checks them only for the four tangent groups.
            List<MeasurementParameterBase> origParamsTanList = null;
            List<MeasurementParameterBase> currParamsTanList = null;
            List<List<ParameterDataAndTime>> currParamsTanTimeAndValues = null;
            if (angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResVPhasorAngle128 || angleParam.Group == Group.HighResPhasorAngle128)
            {
                //get tan param
                dbComposer.GetParameters_SyncCase(tanParam, true, out origParamsTanList, out currParamsTanList,
                    out currParamsTanTimeAndValues);
            }

            // If any required component is missing, a single NO_DATA entry for the requested
            // parameter is added and nothing else, so a missing cosine also drops the sine
            // results.
            if ((currParamsSinList == null) || (currParamsCosList == null) ||
                ((angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResVPhasorAngle128 || angleParam.Group == Group.HighResPhasorAngle128) && currParamsTanList == null))
            {
                angleParam.CalcultionBase = originalCalc;
                parmatersContainer.Add(angleParam, null, PQZStatus.NO_DATA);
                return;
            }

            // The sin, cos and, when loaded, tan lists are read with the same indexes i, j and k,
            // so the composer must return them in matching order and shape; a shorter cos or tan
            // list throws an index-out-of-range exception.
            for (int i = 0; i < origParamsSinList.Count; i++)
            {
                MeasurementParameterBase origSin = origParamsSinList[i];
                MeasurementParameterBase currSin = currParamsSinList[i];


                // When sync is required but the sub-parameter has no sync interval and no point
                // count was requested, the three phase-angle groups get a NO_DATA entry for this
                // sub-parameter instead of values; other groups carry on below.
                if (!noSyncNeeded && currSin.SyncInterval.SyncIntervalEnum == IntervalSynchronized.NOT_USE && requestRecord.WhishedPoints == 0)
                {
                    if (angleParam.Group == Group.PHASEANGLE || angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResPhasorAngle128)
                    {
                        // GetAngleParam builds the angle parameter from the sine sub-parameter, so
                        // each NO_DATA entry names that specific sub-parameter rather than the
                        // request.
                        StandardMeasurementParameter realNewAngParam = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);

                        switch (angleParam.Group)
                        {
                            case Group.PHASEANGLE:
                                {
                                    realNewAngParam.Group = Group.PHASEANGLE;
                                    // PHASEANGLE is marked EACH_PERIOD_LATEST_AVG here, while the
                                    // two multi-channel groups get MULTI_CHANNEL_AVG_ANGLE, the
                                    // same type set on their value-carrying entries below.
                                    realNewAngParam.AvgType = AvgCalculationType.EACH_PERIOD_LATEST_AVG;
                                    break;
                                }
                            case Group.DPhasor35:
                            case Group.HighResPhasorAngle128:
                                {
                                    realNewAngParam.Group = angleParam.Group;
                                    realNewAngParam.AvgType = AvgCalculationType.MULTI_CHANNEL_AVG_ANGLE;
                                    break;
                                }
                        }
                        realNewAngParam.CalcultionBase = originalCalc;
                        parmatersContainer.Add(realNewAngParam, null, PQZStatus.NO_DATA);
                        continue;
                    }
                }

                // Flattened times and packed values for this sub-parameter; the two time lists are
                // later shifted in place, either by SyncAngleValues or by PhasorAmpAngCase.
                List<long> currAngleStartTimeList = new List<long>();
                List<long> currAngleEndTimeList = new List<long>();

                List<BaseValue> currAngleValuesList = new List<BaseValue>();

                //zemat se kosinisite i sinusite i vo edna 3a nivna sostavuvat ednata 6omponenta na faznite agli
                if (angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResVPhasorAngle128 || angleParam.Group == Group.HighResPhasorAngle128)
                {
                    // Each record j contributes its start and end times, and each data point k
                    // becomes a VREAL8 list [sin, cos, tan] carrying the sine's status; for
                    // example sin 0.5, cos 0.866 and tan 0.577 give the list [0.5, 0.866, 0.577].
                    for (int j = 0; j < currParamsSinTimeAndValues[i].Count; j++)
                    {
                        currAngleStartTimeList.AddRange(currParamsSinTimeAndValues[i][j].StartTime);
                        currAngleEndTimeList.AddRange(currParamsSinTimeAndValues[i][j].EndTime);
                        for (int k = 0; k < currParamsSinTimeAndValues[i][j].Data.Count; k++)
                        {
                            var bottomDataList = new ListValuesContainer<double>(new List<double>());
                            var sintVal = (currParamsSinTimeAndValues[i][j].Data[k] as BaseDataValue<double>);
                            var cosVal = (currParamsCosTimeAndValues[i][j].Data[k] as BaseDataValue<double>);
                            var tanVal = (currParamsTanTimeAndValues[i][j].Data[k] as BaseDataValue<double>);
                            bottomDataList.Add(sintVal.Value);
                            bottomDataList.Add(cosVal.Value);
                            bottomDataList.Add(tanVal.Value);
                            currAngleValuesList.Add(new BaseDataValue<ListValuesContainer<double>>(bottomDataList, FENROBEXType.VREAL8, sintVal.Status));
                        }

                    }
                }
                else
                {
                    // Same packing without tangent: each point becomes [sin, cos] with the sine's
                    // status.
                    for (int j = 0; j < currParamsSinTimeAndValues[i].Count; j++)
                    {
                        currAngleStartTimeList.AddRange(currParamsSinTimeAndValues[i][j].StartTime);
                        currAngleEndTimeList.AddRange(currParamsSinTimeAndValues[i][j].EndTime);
                        for (int k = 0; k < currParamsSinTimeAndValues[i][j].Data.Count; k++)
                        {
                            var bottomDataList = new ListValuesContainer<double>(new List<double>());
                            var sintVal = (currParamsSinTimeAndValues[i][j].Data[k] as BaseDataValue<double>);
                            var cosVal = (currParamsCosTimeAndValues[i][j].Data[k] as BaseDataValue<double>);
                            bottomDataList.Add(sintVal.Value);
                            bottomDataList.Add(cosVal.Value);
                            currAngleValuesList.Add(new BaseDataValue<ListValuesContainer<double>>(bottomDataList, FENROBEXType.VREAL8, sintVal.Status));
                        }

                    }
                }



                // No-sync path for groups other than the three phase-angle groups: the packed
                // components are converted straight to angle values, and VPHASORANGLE and
                // HighResVPhasorAngle128 are marked VECTOR_ALGEBRAIC_TRIG_AVG.
                if (noSyncNeeded && angleParam.Group != Group.PHASEANGLE && angleParam.Group != Group.DPhasor35 && angleParam.Group != Group.HighResPhasorAngle128)
                {
                    var vals = GetFinalValuesForAngleParamFromSinAndCosData(angleParam.Group, currAngleStartTimeList, currAngleEndTimeList, currAngleValuesList);
                    var newAngParam = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);
                    newAngParam.Group = angleParam.Group;

                    if (angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.HighResVPhasorAngle128)
                    {
                        newAngParam.AvgType = AvgCalculationType.VECTOR_ALGEBRAIC_TRIG_AVG;
                    }
                    newAngParam.CalcultionBase = originalCalc;
                    parmatersContainer.Add(newAngParam, vals);
                    continue;
                }

                // Stays empty when noSyncNeeded is true, so on that path the phase-angle call
                // below receives an empty list in this position.
                List<BaseValue> finalAngleValuesNotSync = new List<BaseValue>();
                if (!noSyncNeeded)
                {
                    // ANGLESYNC is the fallback for PHASEANGLE and for any group not named in the
                    // two tests below.
                    SyncAction angSyncAction = SyncAction.ANGLESYNC;

                    if (angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResPhasorAngle128)
                    {
                        angSyncAction = SyncAction.DPHASORANGLESYNC;
                    }
                    else if (angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.HighResVPhasorAngle128)
                    {
                        angSyncAction = SyncAction.VPHASORANGLESYNC;
                    }
                    // SyncAngleValues shifts currAngleStartTimeList and currAngleEndTimeList in
                    // place by timeShift; PhasorAmpAngCase relies on this and does not shift them
                    // again on the sync path.
                    finalAngleValuesNotSync = SyncAngleValues(dbComposer, requestRecord, timeShift, isNeededSyncOfCycleType, finalTimeList, finalEndTimeList, syncDuration,
                             baseAngleParam, currAngleStartTimeList, currAngleEndTimeList, currAngleValuesList, angSyncAction);

                    // Multi-channel and vector-angle groups end here with the synchronised values;
                    // only PHASEANGLE and unnamed groups continue below.
                    if (angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResPhasorAngle128)
                    {
                        StandardMeasurementParameter newParam35 = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);
                        newParam35.Group = angleParam.Group;
                        newParam35.AvgType = AvgCalculationType.MULTI_CHANNEL_AVG_ANGLE;
                        newParam35.CalcultionBase = originalCalc;
                        parmatersContainer.Add(newParam35, finalAngleValuesNotSync);
                        continue;
                    }
                    else if (angleParam.Group == Group.VPHASORANGLE || angleParam.Group == Group.HighResVPhasorAngle128)
                    {
                        StandardMeasurementParameter newParam35 = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);
                        newParam35.Group = angleParam.Group;
                        newParam35.AvgType = AvgCalculationType.VECTOR_ALGEBRAIC_TRIG_AVG;
                        newParam35.CalcultionBase = originalCalc;
                        parmatersContainer.Add(newParam35, finalAngleValuesNotSync);
                        continue;
                    }

                }

                // Given the continue statements above, only PHASEANGLE reaches the
                // PhasorAmpAngCase call, with directly converted values when no sync is needed, or
                // with synchronised values in finalAngleValuesNotSync otherwise.
                if (angleParam.Group == Group.PHASEANGLE || angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResPhasorAngle128)
                {
                    List<BaseValue> finalAngleValues = new List<BaseValue>();
                    if (noSyncNeeded)
                    {
                        // DPhasor35 and HighResPhasorAngle128 get the directly converted values
                        // and the loop moves on; PHASEANGLE goes on to the amplitude pairing.
                        finalAngleValues = GetFinalValuesForAngleParamFromSinAndCosData(angleParam.Group, currAngleStartTimeList, currAngleEndTimeList, currAngleValuesList);
                        if (angleParam.Group == Group.DPhasor35 || angleParam.Group == Group.HighResPhasorAngle128)
                        {
                            StandardMeasurementParameter dPhasor3AngArg = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);
                            dPhasor3AngArg.Group = angleParam.Group;
                            dPhasor3AngArg.AvgType = AvgCalculationType.MULTI_CHANNEL_AVG_ANGLE;
                            dPhasor3AngArg.CalcultionBase = originalCalc;
                            parmatersContainer.Add(dPhasor3AngArg, finalAngleValues);
                            continue;
                        }
                    }



                    // Arguments are positional: finalAngleValues fills the callee's
                    // finalAngleValuesNotSync and finalAngleValuesNotSync fills its
                    // finalSyncAngValues, so each callee branch reads the list this caller filled
                    // for that path.
                    PhasorAmpAngCase(angleParam.Group, origSin, baseAngleParam, dbComposer, originalCalc, parmatersContainer, localComp, startTimeAfterShift, endTimeAfterShift, noSyncNeeded,
                        timeShift, currSin, isNeededSyncOfCycleType, currAngleStartTimeList, currAngleEndTimeList, finalAngleValues, finalAngleValuesNotSync, finalTimeList, finalEndTimeList);
                }
                else
                {
                    // Reached on the sync path only by groups matching none of the named branches;
                    // they get VECTOR_TRIG_AVG and the synchronised values, with no group
                    // reassignment.
                    StandardMeasurementParameter newAngParam = GetSinAndCosParametersForAngleParameter.GetAngleParam(origSin as StandardMeasurementParameter);
                    newAngParam.AvgType = AvgCalculationType.VECTOR_TRIG_AVG;
                    newAngParam.CalcultionBase = originalCalc;
                    parmatersContainer.Add(newAngParam, finalAngleValuesNotSync);
                }
            }
        }


        /// <summary>
        /// cela logika za razenie za grupni od fazni agli
        /// </summary>
        private void PhasorAmpAngCase(Group ampAngGroup, MeasurementParameterBase currAngParam, StandardMeasurementParameter baseAngleParam, FromDBParameterComposer dbComposer, CalculationBase originalCalc, MeasurementParameterAndValuesContainer parmatersContainer, FENROBEXLocalComponent localComp, long startTimeAfterShift, long endTimeAfterShift,
            bool noSyncNeeded, long timeShift, MeasurementParameterBase currAngParamLow, bool isNeededSyncOfCycleType, List<long> currAngleStartTimeList, List<long> currAngleEndTimeList, List<BaseValue> finalAngleValuesNotSync,
            List<BaseValue> finalSyncAngValues, List<long> finalTimeList, List<long> finalEndTimeList)
        {
            // Pairs each angle value with the amplitude of the matching phasor and adds one entry
            // of [amplitude, angle] float pairs, marked MULTI_CHANNEL_AVG_ANGLE and carrying the
            // nominal phase-voltage value from the local component configuration. currAngParam is
            // the original sine sub-parameter and currAngParamLow the current one; only the first
            // amplitude sub-parameter and its first data series are used.
            StandardMeasurementParameter newAngParamLow = GetSinAndCosParametersForAngleParameter.GetAngleParam(currAngParam as StandardMeasurementParameter);
            newAngParamLow.Group = ampAngGroup;
            newAngParamLow.AvgType = AvgCalculationType.MULTI_CHANNEL_AVG_ANGLE;
            var ampParamOrig = GetAmplitudeParamForAngleAvgParam(currAngParam);

            //zemi go amp parametrot od faznata komponenta za soodvetniot angle param!!!!
            dbComposer.GetParameters_SyncCase(ampParamOrig, true, out List<MeasurementParameterBase> origParamsAmpList, out List<MeasurementParameterBase> currParamsAmpList,
                out List<List<ParameterDataAndTime>> currParamAmpTimeAndValues);
    

            // Without amplitude data the angle entry is added as NO_DATA, and the angle values
            // already computed are discarded.
            if (currParamsAmpList == null)
            {
                newAngParamLow.CalcultionBase = originalCalc;
                parmatersContainer.Add(newAngParamLow, null, PQZStatus.NO_DATA);
                return;
            }

            //da go zemam samo eden od sekentite na holniot angble za da mu odredam syncintervalot kako te se sinhroniziraat i dr
            var amplitudeParamLow = currParamsAmpList.First();

            List<long> currAmpStartTimeList = new List<long>();
            List<long> currAmpEndTimeList = new List<long>();
            List<BaseValue> currAmpValuesList = new List<BaseValue>();

            // Records of the first series are flattened into parallel start, end and value lists,
            // the form the SynchronizeUtils calls take.
            var ampDatalist = currParamAmpTimeAndValues.First();
            for (int i = 0; i < ampDatalist.Count; i++)
            {
                currAmpStartTimeList.AddRange(ampDatalist[i].StartTime);
                currAmpEndTimeList.AddRange(ampDatalist[i].EndTime);
                currAmpValuesList.AddRange(ampDatalist[i].Data);
            }

            // The returned success flag is not checked; whatever value the out parameter receives
            // is passed to the container at the end.
            localComp.TryGetNominalConfig(ampParamOrig, startTimeAfterShift, endTimeAfterShift, out float nominalPhaseVoltageValue);

            List<BaseValue> currAmpValues = new List<BaseValue>();
            // No-sync path: amplitudes are resampled onto the angle's own timestamps, one slot per
            // angle point, using the current sine sub-parameter's sync interval.
            if (noSyncNeeded)
            {

                var newSyncInterval = PQZTimeSpan.FromSeconds(currAngParamLow.SyncInterval.TimeIntervalInSec);
                // The sync action is derived from the amplitude sub-parameter, and the same action
                // is used below to read each slot's final value.
                SyncAction angAmpSyncAction = SynchronizeUtils.InitSyncActionParameter(amplitudeParamLow, true, true);
                List<SyncValue> ampPhasorSyncVals = new List<SyncValue>();
                for (int i = 0; i < currAngleStartTimeList.Count; i++)
                {
                    ampPhasorSyncVals.Add(new SyncValue(new List<SyncAction>() { angAmpSyncAction }, newSyncInterval.TotalSeconds));
                }

                // Both amplitude and angle times are shifted here because SyncAngleValues did not
                // run on this path, so neither list has been shifted yet.
                for (int i = 0; i < currAmpStartTimeList.Count; i++)
                {
                    currAmpStartTimeList[i] -= timeShift;
                    currAmpEndTimeList[i] -= timeShift;
                }
                for (int i = 0; i < currAngleStartTimeList.Count; i++)
                {
                    currAngleStartTimeList[i] -= timeShift;
                    currAngleEndTimeList[i] -= timeShift;
                }

                bool isUnalignedOccured = false;
                // Fills ampPhasorSyncVals in place with the amplitude samples overlapping each
                // angle slot; the unaligned flag is not read.
                SynchronizeUtils.SyncDataOverlapCase(currAmpValuesList, currAmpStartTimeList, currAmpEndTimeList, newSyncInterval, currAngleStartTimeList, currAngleEndTimeList, ref ampPhasorSyncVals, out isUnalignedOccured);


                List<BaseDataValue<double>> syncItems = new List<BaseDataValue<double>>();
                for (int i = 0; i < ampPhasorSyncVals.Count; i++)
                {
                    // Each slot's final value is cast to BaseDataValue<double> and read as such
                    // below.
                    syncItems.Add(ampPhasorSyncVals[i].FinalValue(angAmpSyncAction) as BaseDataValue<double>);
                }

                // syncItems has one entry per angle timestamp, and finalAngleValuesNotSync must
                // hold at least as many double values; each output pair is [amplitude, angle] as
                // floats with the angle's status.
                for (int i = 0; i < syncItems.Count; i++)
                {

                    var tempval = new ListValuesContainer<float>(new List<float>());
                    tempval.Add((float)syncItems[i].Value);
                    var curranghlow = finalAngleValuesNotSync[i] as BaseDataValue<double>;
                    tempval.Add((float)curranghlow.Value);
                    var angStatus = curranghlow.Status;
                    currAmpValues.Add(new BaseDataValue<ListValuesContainer<float>>(tempval, FENROBEXType.VREAL4, angStatus));
                }
            }
            else
            {
                // Sync path: PHASEAMPSYNC for PHASEANGLE, PHASORAMPSYNC for other groups; the same
                // choice is repeated when results are read back.
                SyncAction angAmpSyncAction = SyncAction.PHASORAMPSYNC;

                if (ampAngGroup == Group.PHASEANGLE)
                {
                    angAmpSyncAction = SyncAction.PHASEAMPSYNC;
                }

                List<SyncValue> ampPhasorSyncVals = new List<SyncValue>();

                // Only amplitude times are shifted here; the angle values were already
                // synchronised onto finalTimeList by SyncAngleValues.
                for (int i = 0; i < currAmpStartTimeList.Count; i++)
                {
                    currAmpStartTimeList[i] -= timeShift;
                    currAmpEndTimeList[i] -= timeShift;
                }

                //ako mi se sink tajm intervali, zemam grupi definirani od vremito koe soodvetstvuva na syncintervalot i za smestuvanje naprejba
                if (isNeededSyncOfCycleType)
                {
                    // Cycle-type sync gives each slot its own length; for example finalTimeList
                    // [0, 100] and finalEndTimeList [100, 250] give slots of 100 and 150 PQZ
                    // ticks, converted to seconds.
                    for (int i = 0; i < finalTimeList.Count; i++)
                    {
                        var newSyncInterval = PQZTimeSpan.FromPQZTicks(finalEndTimeList[i] - finalTimeList[i]).TotalSeconds;
                        ampPhasorSyncVals.Add(new SyncValue(new List<SyncAction>() { angAmpSyncAction }, newSyncInterval));
                    }
                    int startIndex = 0;

                    bool isUnalignedOccured = false;
                    SynchronizeUtils.SyncDataForCycleTypeSync(currAmpValuesList, currAmpStartTimeList, currAmpEndTimeList, finalTimeList, finalEndTimeList,
                                ref startIndex, ref ampPhasorSyncVals, out isUnalignedOccured);
                }
                else
                {
                    // Otherwise every slot uses the fixed sync interval of the phasor-group clone.
                    PQZTimeSpan newSyncInterval = PQZTimeSpan.FromSeconds(baseAngleParam.SyncInterval.TimeIntervalInSec);
                    for (int i = 0; i < finalTimeList.Count; i++)
                    {
                        ampPhasorSyncVals.Add(new SyncValue(new List<SyncAction>() { angAmpSyncAction }, newSyncInterval.TotalSeconds));
                    }
                    bool isUnalignedOccured = false;
                    SynchronizeUtils.SyncDataOverlapCase(currAmpValuesList, currAmpStartTimeList, currAmpEndTimeList, newSyncInterval, finalTimeList, finalEndTimeList, ref ampPhasorSyncVals, out isUnalignedOccured);
                }

                // finalSyncAngValues must hold one float value per slot of finalTimeList, in the
                // same order, because amplitudes and angles are paired by index.
                for (int i = 0; i < finalTimeList.Count; i++)
                {
                    var tempval = new ListValuesContainer<float>(new List<float>());
                    BaseValue currSyncItem;
                    if (ampAngGroup == Group.PHASEANGLE)
                    {
                        currSyncItem = ampPhasorSyncVals[i].FinalValue(SyncAction.PHASEAMPSYNC);
                    }
                    else
                    {
                        currSyncItem = ampPhasorSyncVals[i].FinalValue(SyncAction.PHASORAMPSYNC);
                    }

                    tempval.Add((float)(currSyncItem as BaseDataValue<double>).Value);
                    // On this path angle values are read as floats, while the no-sync branch reads
                    // them as doubles.
                    var curranghighres = finalSyncAngValues[i] as BaseDataValue<float>;
                    tempval.Add(curranghighres.Value);
                    var angStatus = curranghighres.Status;
                    currAmpValues.Add(new BaseDataValue<ListValuesContainer<float>>(tempval, FENROBEXType.VREAL4, angStatus));
                }

            }

            newAngParamLow.CalcultionBase = originalCalc;
            // The entry itself is marked OK; per-point statuses come from the angle values.
            parmatersContainer.Add(newAngParamLow, currAmpValues, PQZStatus.OK, nominalPhaseVoltageValue);
        }



        /// <summary>
        /// Aligns packed sin/cos(/tan) values onto the request's time slots and converts the result
        /// to angle values for baseAngleParam's group.
        /// </summary>
        private static List<BaseValue> SyncAngleValues(FromDBParameterComposer dbComposer, GetBaseDataRecord requestRecord, long timeShift, bool isNeededSyncOfCycleType, List<long> finalTimeList, List<long> finalEndTimeList, PQZTimeSpan syncDuration,
                                                  StandardMeasurementParameter baseAngleParam, List<long> currAngleStartTimeList, List<long> currAngleEndTimeList, List<BaseValue> currAngleDataList, SyncAction angSyncAction)
        {
            // Mutates the caller's lists, so callers see the shifted times afterwards, and running
            // this twice on the same lists would shift them by twice timeShift.
            for (int i = 0; i < currAngleStartTimeList.Count; i++)
            {
                currAngleStartTimeList[i] -= timeShift;
                currAngleEndTimeList[i] -= timeShift;
            }


            var sinAngSyncVals = new List<SyncValue>();
            bool isUnalignedOccured = false;
            // With cycle-type sync each target slot's length comes from its own start and end;
            // startIndex tracks the current position in the source data.
            if (isNeededSyncOfCycleType)
            {
                for (int i = 0; i < finalTimeList.Count; i++)
                {
                    var newSyncInterval = PQZTimeSpan.FromPQZTicks(finalEndTimeList[i] - finalTimeList[i]).TotalSeconds;
                    sinAngSyncVals.Add(new SyncValue(new List<SyncAction>() { angSyncAction }, newSyncInterval));
                }
                int startIndex = 0;
                SynchronizeUtils.SyncDataForCycleTypeSync(currAngleDataList, currAngleStartTimeList, currAngleEndTimeList, finalTimeList, finalEndTimeList,
                    ref startIndex, ref sinAngSyncVals, out isUnalignedOccured);
            }
            else
            {
                PQZTimeSpan newSyncInterval;
                // The parameter's own interval is used only when it has a sync interval and no
                // point count was requested; otherwise the request's syncDuration sets the slot
                // length.
                if (baseAngleParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.NOT_USE || requestRecord.WhishedPoints > 0)
                {
                    newSyncInterval = syncDuration;
                }
                else
                {
                    newSyncInterval = PQZTimeSpan.FromSeconds(baseAngleParam.SyncInterval.TimeIntervalInSec);
                }
                for (int i = 0; i < finalTimeList.Count; i++)
                {
                    sinAngSyncVals.Add(new SyncValue(new List<SyncAction>() { angSyncAction }, newSyncInterval.TotalSeconds));
                }
                SynchronizeUtils.SyncDataOverlapCase(currAngleDataList, currAngleStartTimeList, currAngleEndTimeList, newSyncInterval, finalTimeList, finalEndTimeList, ref sinAngSyncVals, out isUnalignedOccured);
            }
            // Conversion uses the clone's phasor group, for example VPHASOR when PHASEANGLE was
            // requested, together with the sync action chosen by the caller.
            return dbComposer.ConvertDataToListOfBaseValues(baseAngleParam.Group, sinAngSyncVals, angSyncAction, baseAngleParam, false);
        }

    }
}
