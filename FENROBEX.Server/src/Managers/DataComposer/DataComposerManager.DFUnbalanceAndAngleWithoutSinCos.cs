/*
 * Derives extra measurement series from values already loaded into a
 * MeasurementParameterAndValuesContainer, and removes helper series that the request did not list.
 * CreateDataForDFParameters turns each source series into an envelope series of the form
 * 1/sqrt(1+x²). For feeder parameters, x is the ratio of two three-series RMS values.
 * CreateUnbalanceBasedOnIL rescales sequence values against the average line current at each
 * feeder's peak active power. HandleAngleParametersWithoutSinCos reads angle data through a
 * FromDBParameterComposer, then stores it raw, synchronizes it, or hands it to PhasorAmpAngCase.
 * All three methods change the container they are given in place.
 */
using FENROBEX.CommonTask;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FENROBEX.Data;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System.Threading.Tasks;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Data.Synchronize;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer
{
	/// <summary>
	/// This is the DataComposer manager.
	/// The manager is reponsible for composing data from database according to a given request (GetBaseDataRecord).
	/// </summary>
	public partial class DataComposerManager : FENROBEXService
	{
        #region Private Methods

        /// <summary>
        /// Each dictionary entry pairs a target DF parameter (key) with the source parameter whose
        /// values are already in the container (value). An entry is produced only when the source
        /// is present and the key is a NetworkFeederMeasurementParameter. Returns the same
        /// container instance it received.
        /// </summary>
        private async Task<MeasurementParameterAndValuesContainer> CreateDataForDFParameters(GetBaseDataRecord request, MeasurementParameterAndValuesContainer parmatersContainer, Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> DFParameters)
	    {
	        // Entries whose source series is missing are skipped silently, with no placeholder
	        // added for the key.
	        foreach (var DFParameterCouple in DFParameters)
	        {
	            MeasurementParameterAndValues valuesPair;

	            if (parmatersContainer.TryGetValue(DFParameterCouple.Value, out valuesPair))
	            {
	                // Presized to the source count because exactly one envelope value, real or
	                // NaN, is added per source value.
	                List<BaseValue> envelopValuesToAdd = new List<BaseValue>(valuesPair.MeasurementValues.Count);

	                // A key of any other type yields no output, although the source was found.
	                NetworkFeederMeasurementParameter nfmpParam =
	                    DFParameterCouple.Key as NetworkFeederMeasurementParameter;

                    if (nfmpParam != null)
                    {
                        // Any phase other than sixSeq is treated as a network parameter whose
                        // envelope comes directly from each source value. sixSeq takes the feeder
                        // branch, which needs five companion series.
                        var isNetworkProperty = nfmpParam.Phase != PhaseMeasurementEnum.sixSeq;

                        if (isNetworkProperty)
                        {
                            foreach (BaseValue baseValue in valuesPair.MeasurementValues)
                            {
                                BaseDataValue<float> IValue = baseValue as BaseDataValue<float>;

                                // Invalid or NaN inputs still produce an entry, so output indexes
                                // stay aligned with the source timeline; the NaN keeps the
                                // original status.
                                if (IValue.Status != DataValueStatus.InvalidMeasurement && !float.IsNaN(IValue.Value))
                                {
                                    // Example: a source value of 1 gives 1/sqrt(2) ≈ 0.7071, and 0
                                    // gives 1. The result always lies in (0, 1].
                                    var env = (float)(1.0 / Math.Sqrt(1 + IValue.Value * IValue.Value));
                                    envelopValuesToAdd.Add(new BaseDataValue<float>(env, FENROBEXType.REAL4, IValue.Status));
                                }
                                else
                                {
                                    envelopValuesToAdd.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, IValue.Status));
                                }
                            }

                            // The source series was only needed as input, so it is dropped unless
                            // the caller asked for it explicitly.
                            if (!request.Parameters.Contains(DFParameterCouple.Value))
                            {
                                parmatersContainer.Remove(DFParameterCouple.Value);
                            }
                        }
                        else
                        {
                            //// This is a feeder parameter. 
                            NetworkFeederMeasurementParameter orginalParamater = ((MeasurementParameterBase)DFParameterCouple.Value).Clone() as NetworkFeederMeasurementParameter;
                            // The clone is re-grouped so that it, param1 and param2 address the
                            // lower-order harmonics series. param3, param4 and param5 are
                            // re-grouped to DF below.
                            orginalParamater.Group = Group.LowerOrderHarmonics;

                            NetworkFeederMeasurementParameter param1 = ((MeasurementParameterBase)orginalParamater).Clone() as NetworkFeederMeasurementParameter;
                            NetworkFeederMeasurementParameter param2 = ((MeasurementParameterBase)orginalParamater).Clone() as NetworkFeederMeasurementParameter;
                            NetworkFeederMeasurementParameter param3 = ((MeasurementParameterBase)orginalParamater).Clone() as NetworkFeederMeasurementParameter;
                            param3.Group = Group.DF;

                            // param4 and param5 are cloned from param3 after its group change, so
                            // they inherit Group.DF.
                            NetworkFeederMeasurementParameter param4 = ((MeasurementParameterBase)param3).Clone() as NetworkFeederMeasurementParameter;
                            NetworkFeederMeasurementParameter param5 = ((MeasurementParameterBase)param3).Clone() as NetworkFeederMeasurementParameter;

                            if (orginalParamater != null)
                            {
                                MeasurementParameterAndValues param1Values, param2Values, param3Values, param4Values, param5Values;

                                //// According to input parameter, get the relevant feeder parameters.
                                if (orginalParamater.Phase == PhaseMeasurementEnum.abcSeq)
                                {
                                    // For an abcSeq source, the numerator set is source, Neutral
                                    // and ZeroSeq in LowerOrderHarmonics. The denominator set is
                                    // abcSeq, Neutral and ZeroSeq in DF.
                                    param1.Phase = PhaseMeasurementEnum.Neutral;
                                    parmatersContainer.TryGetValue(param1, out param1Values);

                                    param2.Phase = PhaseMeasurementEnum.ZeroSeq;
                                    parmatersContainer.TryGetValue(param2, out param2Values);

                                    param3.Phase = PhaseMeasurementEnum.abcSeq;
                                    parmatersContainer.TryGetValue(param3, out param3Values);

                                    param4.Phase = PhaseMeasurementEnum.Neutral;
                                    parmatersContainer.TryGetValue(param4, out param4Values);

                                    param5.Phase = PhaseMeasurementEnum.ZeroSeq;
                                    parmatersContainer.TryGetValue(param5, out param5Values);
                                }
                                else
                                {
                                    // For any other source phase, the sets are source, PhaseB and
                                    // PhaseC against PhaseA, PhaseB and PhaseC in the DF group.
                                    param1.Phase = PhaseMeasurementEnum.PhaseB;
                                    parmatersContainer.TryGetValue(param1, out param1Values);

                                    param2.Phase = PhaseMeasurementEnum.PhaseC;
                                    parmatersContainer.TryGetValue(param2, out param2Values);

                                    param3.Phase = PhaseMeasurementEnum.PhaseA;
                                    parmatersContainer.TryGetValue(param3, out param3Values);

                                    param4.Phase = PhaseMeasurementEnum.PhaseB;
                                    parmatersContainer.TryGetValue(param4, out param4Values);

                                    param5.Phase = PhaseMeasurementEnum.PhaseC;
                                    parmatersContainer.TryGetValue(param5, out param5Values);
                                }

                                // If any of the five companion series is absent, the loop moves to
                                // the next entry before the Add at the end. The key then gets no
                                // series, and no helper parameters are removed for this entry.
                                if (param1Values == null || param2Values == null || param3Values == null ||
                                    param4Values == null || param5Values == null)
                                {
                                    continue;
                                }

                                //// Fill all envelop values list (that represents the feeder DF parameter).
                                for (int i = 0; i < valuesPair.MeasurementValues.Count; i++)
                                {
                                    // Values are read by the same index from all six series, so
                                    // every companion series is expected to be at least as long as
                                    // the source.
                                    BaseDataValue<float> orginalValue = valuesPair.MeasurementValues[i] as BaseDataValue<float>;
                                    BaseDataValue<float> f1Value = param1Values.MeasurementValues[i] as BaseDataValue<float>;
                                    BaseDataValue<float> f2Value = param2Values.MeasurementValues[i] as BaseDataValue<float>;
                                    BaseDataValue<float> f3Value = param3Values.MeasurementValues[i] as BaseDataValue<float>;
                                    BaseDataValue<float> f4Value = param4Values.MeasurementValues[i] as BaseDataValue<float>;
                                    BaseDataValue<float> f5Value = param5Values.MeasurementValues[i] as BaseDataValue<float>;

                                    // Only the source value's status and NaN check decide
                                    // validity. Companion values are used whatever their status.
                                    if (orginalValue.Status != DataValueStatus.InvalidMeasurement && !float.IsNaN(orginalValue.Value))
                                    {
                                        // f and f0 are the RMS of three values each. Example:
                                        // source, f1 and f2 all equal 3 give f = 3, and f3, f4 and
                                        // f5 all equal 3 give f0 = 3.
                                        float f = (float)Math.Sqrt((orginalValue.Value * orginalValue.Value + f1Value.Value * f1Value.Value +
                                                            f2Value.Value * f2Value.Value) / 3);
                                        float f0 = (float) Math.Sqrt((f3Value.Value * f3Value.Value + f4Value.Value * f4Value.Value + f5Value.Value *
                                                                           f5Value.Value) / 3);

                                        float f0divf = (float)(f0 / f);
                                        // With f0/f = 1 from the example above, env = 1/sqrt(2) ≈
                                        // 0.7071. A larger f0 relative to f pushes env toward 0.
                                        float env = (float) (1.0 / Math.Sqrt(1 + (f0divf * f0divf)));
                                        envelopValuesToAdd.Add(new BaseDataValue<float>(env, FENROBEXType.REAL4, orginalValue.Status));
                                    }
                                    else
                                    {
                                        envelopValuesToAdd.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, orginalValue.Status));
                                    }
                                }

                                //// Remove irrelevant parameters.
                                if (!request.Parameters.Contains(orginalParamater))
                                {
                                    // Every helper series fetched for the calculation is dropped
                                    // unless the request listed it, so the response holds only
                                    // requested series plus the new DF series.
                                    parmatersContainer.Remove(orginalParamater);
                                }

                                if (!request.Parameters.Contains(param1))
                                {
                                    parmatersContainer.Remove(param1);
                                }

                                if (!request.Parameters.Contains(param2))
                                {
                                    parmatersContainer.Remove(param2);
                                }

                                if (!request.Parameters.Contains(param3))
                                {
                                    parmatersContainer.Remove(param3);
                                }

                                if (!request.Parameters.Contains(param4))
                                {
                                    parmatersContainer.Remove(param4);
                                }

                                if (!request.Parameters.Contains(param5))
                                {
                                    parmatersContainer.Remove(param5);
                                }
                            }
                        }

                        // Added with status OK whatever the individual value statuses are; those
                        // statuses stay on each value.
                        MeasurementParameterAndValues newvalueToAdd = new MeasurementParameterAndValues(DFParameterCouple.Key, envelopValuesToAdd, PQZStatus.OK);
                        parmatersContainer.Add(newvalueToAdd);
                    }
	            }
	        }

	        return parmatersContainer;
	    }

        /// <summary>
        /// Produces, for each requested unbalance parameter, its sequence values as a percentage of
        /// a feeder reference current. Returns the same container and wantedParameters list it
        /// received, both changed in place.
        /// </summary>
        private async Task<Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>> CreateUnbalanceBasedOnIL(GetBaseDataRecord requestRecord, Dictionary<MeasurementParameterBase, UnbalanceBasedOnILParameters> unbalanceBasedOnILParameters, MeasurementParameterAndValuesContainer parmatersContainer, List<MeasurementParameterBase> wantedParameters)
        {
            // Caches the reference current per feeder ID, so feeders shared by several unbalance
            // parameters are scanned only once.
            Dictionary<uint, float> feederAndMaxILAvg = new Dictionary<uint, float>();
            foreach (var unbalanceParams in unbalanceBasedOnILParameters)
            {
                float maxAvg;
                var originalParameter = unbalanceParams.Key;
                var currentUnbalanceBaseParameters = unbalanceParams.Value;

                if (!feederAndMaxILAvg.TryGetValue(currentUnbalanceBaseParameters.FeeredID, out maxAvg))
                {
                    var activePowers = parmatersContainer.GetMeasurementValues<float>(currentUnbalanceBaseParameters.ActivePower);
                    var IL1 = parmatersContainer.GetMeasurementValues<float>(currentUnbalanceBaseParameters.RMSI1);
                    var IL2 = parmatersContainer.GetMeasurementValues<float>(currentUnbalanceBaseParameters.RMSI2);
                    var IL3 = parmatersContainer.GetMeasurementValues<float>(currentUnbalanceBaseParameters.RMSI3);
                    // Finds the sample with the highest active power and takes the mean of IL1,
                    // IL2 and IL3 at that same index. Example: powers [5, 9, 7] and currents 10,
                    // 12, 14 at index 1 give 12.
                    var absMax = float.MinValue;
                    var idxAvg = 0f;
                    for (var i = 0; i < activePowers.Count; i++)
                    {
                        // Strict comparison keeps the first index when several samples share the
                        // maximum. IL1 to IL3 must have at least as many values as activePowers.
                        if (activePowers[i].Value > absMax)
                        {
                            absMax = activePowers[i].Value;
                            idxAvg = (IL1[i].Value + IL2[i].Value + IL3[i].Value) / 3;
                        }
                    }

                    // With no active power samples, idxAvg stays 0, so every percentage for this
                    // feeder becomes 0.
                    maxAvg = idxAvg;
                    feederAndMaxILAvg[currentUnbalanceBaseParameters.FeeredID] = maxAvg;
                }

                var balanceBasedOnILValues = new List<BaseValue>();
                var sequenceValues = parmatersContainer.GetMeasurementValues<float>(currentUnbalanceBaseParameters.SequenceParameter);
                for (var i = 0; i < sequenceValues.Count; i++)
                {
                    float percent = 0;
                    // Guards the division. A zero reference gives 0 rather than infinity or NaN.
                    // Example: a sequence value of 3 and a reference of 12 give 0.25 ×
                    // PERCENT_PARAM_MAX_VALUE.
                    if (maxAvg != 0)
                    {
                        percent = (sequenceValues[i].Value / maxAvg) * PERCENT_PARAM_MAX_VALUE;
                    }

                    balanceBasedOnILValues.Add(new BaseDataValue<float>(percent, FENROBEXType.REAL4, sequenceValues[i].Status));
                }

                // An empty sequence series adds nothing, so the key is absent from the container
                // rather than present with no values.
                if (balanceBasedOnILValues.Count > 0)
                { 
                    parmatersContainer.Add(unbalanceParams.Key, balanceBasedOnILValues, PQZStatus.OK);
                }
            }

            //remove irrelevant parameters.
            foreach (UnbalanceBasedOnILParameters parameter in unbalanceBasedOnILParameters.Values)
            {
                // Only ActivePower is pruned here, from both the container and wantedParameters.
                // The RMS current and sequence series stay as loaded.
                if(!requestRecord.Parameters.Contains(parameter.ActivePower))
                {
                    parmatersContainer.Remove(parameter.ActivePower);
                    wantedParameters.Remove(parameter.ActivePower);
                }
            }

            return new Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>(parmatersContainer, wantedParameters);
        }

	    /// <summary>
	    /// Loads angle-type data from the database and adds one result per sync-interval parameter
	    /// returned. Results are raw float copies, synchronized values, or whatever
	    /// PhasorAmpAngCase adds. Parameters added as results carry originalCalc as their
	    /// calculation base.
	    /// </summary>
	    private void HandleAngleParametersWithoutSinCos(StandardMeasurementParameter angleParam,
	        FromDBParameterComposer dbComposer, CalculationBase originalCalc,
	        MeasurementParameterAndValuesContainer parmatersContainer, bool noSyncNeeded, GetBaseDataRecord requestRecord,
	        long timeShift, bool isNeededSyncOfCycleType, List<long> finalTimeList, List<long> finalEndTimeList,
	        PQZTimeSpan syncDuration, FENROBEXLocalComponent localComp, long startTimeAfterShift, long endTimeAfterShift)
	    {
	        StandardMeasurementParameter syncIntervalAngleParam = angleParam.Clone() as StandardMeasurementParameter;
	        // Angle is re-grouped to Angle_Harmonics for the database lookup. The two sampling
	        // groups keep their own group, and any other group keeps what the clone carries.
	        if (angleParam.Group == Group.Angle)
	        {
	            syncIntervalAngleParam.Group = Group.Angle_Harmonics;
	        }
	        else if (angleParam.Group == Group.PhaseAmpSampling_New || angleParam.Group == Group.PhaseAngleSampling_New)
	        {
	            syncIntervalAngleParam.Group = angleParam.Group;
	        }

	        List<MeasurementParameterBase> syncIntervalParams = null;
	        List<MeasurementParameterBase> syncedMeasurementParams = null;
	        List<List<ParameterDataAndTime>> dbData = null;

	        // Fills three lists matched by index. Item i of syncIntervalParams pairs with
	        // syncedMeasurementParams[i] and dbData[i].
	        dbComposer.GetParameters_SyncCase(syncIntervalAngleParam, true, out syncIntervalParams, out syncedMeasurementParams,
	            out dbData, false, true, null);

	        // No matching data: the requested parameter is added with no values and
	        // NoTimeOverLappingWithOriginalData, after its calculation base is set back to
	        // originalCalc.
	        if (syncedMeasurementParams == null)
	        {
	            angleParam.CalcultionBase = originalCalc;
	            parmatersContainer.Add(angleParam, null, PQZStatus.NoTimeOverLappingWithOriginalData);
	            return;
	        }

	        for (int i = 0; i < syncIntervalParams.Count; i++)
	        {
	            MeasurementParameterBase syncIntervalParam = syncIntervalParams[i];
	            MeasurementParameterBase originalParameter = syncedMeasurementParams[i];

	            // When synchronization is needed but the source is cycle-type synced and no point
	            // count was requested, nothing is read. An empty result is added for this entry
	            // instead.
	            if (!noSyncNeeded && originalParameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.CycleType &&
	                requestRecord.WhishedPoints == 0)
	            {
	                StandardMeasurementParameter emptyCycleTypeParameter =
	                    syncIntervalParam.Clone() as StandardMeasurementParameter;

	                // Angle and sampling groups are reported as plain Angle with
	                // CiclycHistogramStat averaging, so the placeholder matches the requested kind
	                // of parameter.
	                if (emptyCycleTypeParameter.Group == Group.Angle ||
	                    emptyCycleTypeParameter.Group == Group.PhaseAmpSampling_New ||
	                    emptyCycleTypeParameter.Group == Group.PhaseAngleSampling_New)
	                {
	                    emptyCycleTypeParameter.Group = Group.Angle;
	                    emptyCycleTypeParameter.AvgType = AvgCalculationType.CiclycHistogramStat;
	                }

	                emptyCycleTypeParameter.CalcultionBase = originalCalc;
	                parmatersContainer.Add(emptyCycleTypeParameter, null, PQZStatus.NoTimeOverLappingWithOriginalData);

	                continue;
	            }

	            List<long> startTimesListFromDB = new List<long>();
	            List<long> endTimesListFromDB = new List<long>();

	            List<BaseValue> valuesFromDB = new List<BaseValue>();

	            // Flattens all database blocks for this parameter, in order, into one start-time
	            // list, one end-time list and one value list. Values are expected to be
	            // BaseDataValue<double>.
	            for (int j = 0; j < dbData[i].Count; j++)
	            {
	                startTimesListFromDB.AddRange(dbData[i][j].StartTime);
	                endTimesListFromDB.AddRange(dbData[i][j].EndTime);

	                for (int k = 0; k < dbData[i][j].Data.Count; k++)
	                {
	                    BaseDataValue<double> steadyStateData = dbData[i][j].Data[k] as BaseDataValue<double>;
	                    valuesFromDB.Add(steadyStateData);
	                }
	            }

	            // Without synchronization, a non-angle group is stored as a float copy of the
	            // database values with status OK.
	            if (noSyncNeeded && angleParam.Group != Group.Angle && angleParam.Group != Group.PhaseAmpSampling_New &&
	                angleParam.Group != Group.PhaseAngleSampling_New)
	            {
	                List<BaseValue> pureAngleList = new List<BaseValue>();

	                for (int piIter = 0; piIter < valuesFromDB.Count; piIter++)
	                {
	                    BaseDataValue<double> pureDigitalValue = valuesFromDB[piIter] as BaseDataValue<double>;
	                    float floatValuePureDI = (float) pureDigitalValue.Value;
	                    pureAngleList.Add(new BaseDataValue<float>(floatValuePureDI, FENROBEXType.REAL4, pureDigitalValue.Status));
	                }

	                StandardMeasurementParameter originalParamClone = syncIntervalParam.Clone() as StandardMeasurementParameter;
	                originalParamClone.CalcultionBase = originalCalc;
	                parmatersContainer.Add(originalParamClone, pureAngleList, PQZStatus.OK);

	                continue;
	            }

	            List<BaseValue> syncedValueList = new List<BaseValue>();
	            // Without synchronization this list stays empty. With synchronization, values are
	            // aligned to finalTimeList and finalEndTimeList using the AngleDifference action
	            // on the re-grouped lookup parameter.
	            if (!noSyncNeeded)
	            {
	                syncedValueList = SyncAngleValues(dbComposer, requestRecord, timeShift, isNeededSyncOfCycleType, finalTimeList,
	                    finalEndTimeList, syncDuration, syncIntervalAngleParam, startTimesListFromDB, endTimesListFromDB, valuesFromDB,
	                    SyncAction.AngleDifference);
	            }

	            if (angleParam.Group == Group.Angle || angleParam.Group == Group.PhaseAmpSampling_New ||
	                angleParam.Group == Group.PhaseAngleSampling_New)
	            {
	                List<BaseValue> angleValueList = new List<BaseValue>();
	                // For angle groups without synchronization, raw values are converted to float.
	                // With synchronization, angleValueList stays empty and the synced list carries
	                // the data.
	                if (noSyncNeeded)
	                {
	                    for (int iter = 0; iter < valuesFromDB.Count; iter++)
	                    {
	                        BaseDataValue<double> pureAngleValue = valuesFromDB[iter] as BaseDataValue<double>;
	                        float floatValuePureDI = (float) pureAngleValue.Value;
	                        angleValueList.Add(new BaseDataValue<float>(floatValuePureDI, FENROBEXType.REAL4, pureAngleValue.Status));
	                    }
	                }

	                // Both the raw and synced lists are passed on, along with timing and shift
	                // data. PhasorAmpAngCase decides what to add to the container.
	                PhasorAmpAngCase(angleParam.Group, syncIntervalParam, syncIntervalAngleParam, dbComposer, originalCalc, parmatersContainer,
	                    localComp, startTimeAfterShift, endTimeAfterShift, noSyncNeeded, timeShift, originalParameter,
	                    isNeededSyncOfCycleType, startTimesListFromDB, endTimesListFromDB, angleValueList, syncedValueList, finalTimeList,
	                    finalEndTimeList);
	            }
	            else
	            {
	                // The remaining case is a non-angle group that needs synchronization. It is
	                // stored with AvgWithEmbeded averaging and the synchronized values.
	                StandardMeasurementParameter originalParamClone = syncIntervalParam.Clone() as StandardMeasurementParameter;
	                originalParamClone.AvgType = AvgCalculationType.AvgWithEmbeded;
	                originalParamClone.CalcultionBase = originalCalc;
	                parmatersContainer.Add(originalParamClone, syncedValueList, PQZStatus.OK);
	            }
	        }
	    }

	    #endregion

	}
}
