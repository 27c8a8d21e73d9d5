/*
 * Computes power-factor values from the active, reactive and apparent power series held in the
 * shared parameter container, and writes one result series per power-factor parameter back into
 * that container. Harmonic parameters with harmonic number -1 or a harmonic range are first
 * expanded into one clone per harmonic, each with its own sources from BuildPFParameters. For each
 * time slot, the ratio of active to apparent power is shifted down by one and signed by the
 * reactive power, with THD-based corrections for non-harmonic UE and IE network feeder parameters.
 * Parameters whose sources are absent or not OK are collected as missing, and for non-raw requests
 * they are fetched from the database under calculation base CB_208 and synchronized onto the final
 * time slots. The updated time lists, sync flags and container are returned in the response,
 * because the method only reassigns its own copies of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager
    {
        /// <summary>
        /// The time lists, sync settings and last end time arrive by value and may be replaced
        /// while missing parameters are filled, so callers must read the updated values from the
        /// returned ResponseToSpecialParameter. The container is changed in place and is also
        /// passed by ref to AddParametersWithoutData, so the container reference in the response is
        /// the one to keep using.
        /// </summary>
        private async Task<ResponseToSpecialParameter> CreateDataForPFParametersAVG(
            GetBaseDataRecord requestRecord, Dictionary<MeasurementParameterBase, PowerFactorParameters> powerFactorParameters,
            Dictionary<MeasurementParameterBase, HashSet<int>> parametersAllHarmonicsToHarmonicsList, 
            FENROBEXLocalComponent localComp, long startTimeOriginal, long endTimeOriginal, long startTimeFromDB, 
            long endTimeFromDB, TimeZoneInfo timeZoneInfo, bool isTimeShiftRelevant, long timeShift, 
            bool isNeededSyncOfCycleType, List<long> finalEndTimeList, PQZTimeSpan syncDuration, bool noSyncNeeded, 
            bool doUseHistoricalScheduler, MeasurementParameterAndValuesContainer parmatersContainer, 
            List<MeasurementParameterBase> wantedParameters, List<long> finalStartTimeList, long lastEndTime,
            Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray, 
            Dictionary<MeasurementParameterBase, bool> isDataExistsInSomeHarmonic)
        {
            ResponseToSpecialParameter result = new ResponseToSpecialParameter();
            // Holds power-factor parameters whose three power sources were absent or not OK, so
            // they can be fetched from the database after the calculation loop.
            List<StandardMeasurementParameter> specialParamMissing = new List<StandardMeasurementParameter>();
            // Stays null until the first missing parameter is read without synchronization; its
            // start times then replace the final start time list near the end of the method.
            List<long> missingParamStartTimesForTimescheduler = null;

            // AddParametersWithoutData runs only when there is at least one power-factor
            // parameter, and it receives the number of final start times.
            if (powerFactorParameters.Count > 0)
            {
                AddParametersWithoutData(wantedParameters, ref parmatersContainer, isDataExistsInSomeHarmonic, finalStartTimeList.Count);
            }

            // Gathers every active, reactive and apparent power parameter that fed a computed
            // power factor; as a set it holds each source once even when several power factors
            // share it, so each source is cleaned up a single time after the loop.
            HashSet<MeasurementParameterBase> hashCheckPF = new HashSet<MeasurementParameterBase>();
            foreach (KeyValuePair<MeasurementParameterBase, PowerFactorParameters> powerFactorParameter in powerFactorParameters)
            {
                // Work list for one requested power factor: either the parameter itself or one
                // clone per harmonic, each paired with its own source parameters.
                List<KeyValuePair<MeasurementParameterBase, PowerFactorParameters>> listOfParametersToCalculate = new List<KeyValuePair<MeasurementParameterBase, PowerFactorParameters>>();
                if (powerFactorParameter.Key.IsHarmonicParameter)
                {
                    // A harmonic number of -1 or a set minimum harmonic means the request covers
                    // several harmonics and must be expanded; a single fixed harmonic is
                    // calculated as given.
                    if (powerFactorParameter.Key.HarmonicNum == -1 ||
                    powerFactorParameter.Key.MinimumHarmonicNum != null)
                    {
                        if (powerFactorParameter.Key.MinimumHarmonicNum != null)
                        {
                            // The range is inclusive, so a minimum of 2 and a maximum of 5 give
                            // clones for harmonics 2, 3, 4 and 5. MaximumHarmonicNum must have a
                            // value whenever MinimumHarmonicNum does, because .Value on an empty
                            // nullable throws.
                            for (int i = powerFactorParameter.Key.MinimumHarmonicNum.Value; i <= powerFactorParameter.Key.MaximumHarmonicNum.Value; i++)
                            {
                                MeasurementParameterBase measurementToCalc = powerFactorParameter.Key.CloneWithDiffrentHarmonic(i) as MeasurementParameterBase;
                                // Source parameters are rebuilt for each clone over the request's
                                // own start and end times, so each harmonic reads its own power
                                // series.
                                PowerFactorParameters pfParams = BuildPFParameters(measurementToCalc as StandardMeasurementParameter, localComp, requestRecord.StartTime, requestRecord.EndTime);
                                listOfParametersToCalculate.Add(new KeyValuePair<MeasurementParameterBase, PowerFactorParameters>(measurementToCalc, pfParams));
                            }
                        }
                        else
                        {
                            HashSet<int> allHarmonics = new HashSet<int>();
                            // With harmonic -1, the harmonics come from the set recorded for the
                            // active power source. If that source has no entry, the power factor
                            // is skipped entirely: it is neither calculated nor added to the
                            // missing list.
                            if (parametersAllHarmonicsToHarmonicsList.TryGetValue(powerFactorParameter.Value.ActivePower, out allHarmonics))
                            {
                                foreach (var item in allHarmonics)
                                {
                                    MeasurementParameterBase measurementToCalc = powerFactorParameter.Key.CloneWithDiffrentHarmonic(item) as MeasurementParameterBase;
                                    PowerFactorParameters pfParams = BuildPFParameters(measurementToCalc as StandardMeasurementParameter, localComp, requestRecord.StartTime, requestRecord.EndTime);
                                    listOfParametersToCalculate.Add(new KeyValuePair<MeasurementParameterBase, PowerFactorParameters>(measurementToCalc, pfParams));
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // A single fixed harmonic is calculated once, with the source parameters
                        // supplied by the caller.
                        listOfParametersToCalculate.Add(powerFactorParameter);
                    }
                }
                else
                {
                    // Non-harmonic parameters are also calculated once, with the caller's source
                    // parameters.
                    listOfParametersToCalculate.Add(powerFactorParameter);
                }

                foreach (KeyValuePair<MeasurementParameterBase, PowerFactorParameters> parameterToCalculateAndPowerFactor in listOfParametersToCalculate)
                {
                    // The three source series are looked up by the parameters stored in the
                    // PowerFactorParameters value, not by the power-factor parameter itself.
                    MeasurementParameterAndValues activePowerParameterAndValues = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.ActivePower);
                    MeasurementParameterAndValues reactivePowerParameterAndValues = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.ReactivePower);
                    MeasurementParameterAndValues apparentPowerParameterAndValues = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.ApparentPower);

                    // If any source is missing or not OK, this power factor is marked as missing,
                    // and its three sources are dropped from both the wanted list and the
                    // container before moving on.
                    if (activePowerParameterAndValues == null || reactivePowerParameterAndValues == null || apparentPowerParameterAndValues == null ||
                        activePowerParameterAndValues.Status != PQZStatus.OK || reactivePowerParameterAndValues.Status != PQZStatus.OK ||
                        apparentPowerParameterAndValues.Status != PQZStatus.OK)
                    {
                        // The power-factor parameter, or the harmonic clone, is what gets
                        // recorded, so the database fetch later uses it together with its
                        // calculation base.
                        specialParamMissing.Add(parameterToCalculateAndPowerFactor.Key as StandardMeasurementParameter);

                        wantedParameters.Remove(parameterToCalculateAndPowerFactor.Value.ActivePower);
                        parmatersContainer.Remove(parameterToCalculateAndPowerFactor.Value.ActivePower);
                        wantedParameters.Remove(parameterToCalculateAndPowerFactor.Value.ReactivePower);
                        parmatersContainer.Remove(parameterToCalculateAndPowerFactor.Value.ReactivePower);
                        wantedParameters.Remove(parameterToCalculateAndPowerFactor.Value.ApparentPower);
                        parmatersContainer.Remove(parameterToCalculateAndPowerFactor.Value.ApparentPower);
                        continue;
                    }

                    // There is one output value per index of the active power series; the reactive
                    // and apparent series are read at the same index, so both must be at least as
                    // long as the active one.
                    List<BaseValue> resultVals = new List<BaseValue>();

                    // The branch is chosen by the active power source's harmonic flag, not by the
                    // flag of the power-factor parameter.
                    if (activePowerParameterAndValues.MeasurementParameter.IsHarmonicParameter)
                    {
                        List<Tuple<DataValueStatus, double>> dataStatusArrayResult;
                        // Slot statuses are looked up by the power factor's calculation base;
                        // CB_1032 falls back to the CB_208 list, and any other base without an
                        // entry gets an empty list.
                        if (!dataStatusArray.TryGetValue(parameterToCalculateAndPowerFactor.Key.CalcultionBase, out dataStatusArrayResult))
                        {
                            if (parameterToCalculateAndPowerFactor.Key.CalcultionBase == CalculationBase.CB_1032)
                            {
                                if (!dataStatusArray.TryGetValue(CalculationBase.CB_208, out dataStatusArrayResult))
                                {
                                    dataStatusArrayResult = new List<Tuple<DataValueStatus, double>>();
                                }
                            }
                            else
                            {
                                dataStatusArrayResult = new List<Tuple<DataValueStatus, double>>();
                            }
                        }

                        // When statuses are available, each output value takes the status at the
                        // same index, so the status list must be at least as long as the active
                        // power series.
                        if (dataStatusArrayResult.Count > 0)
                        {
                            for (int i = 0; i < activePowerParameterAndValues.MeasurementValues.Count; i++)
                            {
                                var activeValue = activePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var reactiveValue = reactivePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var apparentValue = apparentPowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                float activeFloatValue = activeValue.Value;
                                float reactiveFloatValue = reactiveValue.Value;
                                float apparentFloatValue = apparentValue.Value;
                                var dataStatus = dataStatusArrayResult[i].Item1;

                                // An active source without a configuration connection yields NaN
                                // for the slot, while the slot status from the list is kept.
                                if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                {
                                    resultVals.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, dataStatus));
                                }
                                else
                                {
                                    float activeDirection = 1;
                                    if (!float.IsNaN(activeFloatValue) && activeFloatValue != 0)
                                    {
                                        Math.Sign(activeFloatValue);
                                    }

                                    // The sign comes from the reactive power: a positive reactive
                                    // value gives 1, a negative one gives -1, and NaN or zero
                                    // leaves the default of 1.
                                    if (!float.IsNaN(reactiveFloatValue) && reactiveFloatValue != 0)
                                    {
                                        activeDirection = Math.Sign(reactiveFloatValue);
                                    }

                                    float reactiveDirection = activeDirection;

                                    // NaN stays as the result when active or apparent power is NaN
                                    // or apparent power is zero, which avoids a division by zero;
                                    // a NaN reactive value does not block the result.
                                    float powerFactor = Single.NaN;
                                    if (!Single.IsNaN(activeFloatValue) && !Single.IsNaN(apparentFloatValue) &&
                                        apparentFloatValue != 0)
                                    {
                                        // Worked example: active 80, apparent 100 and reactive -30
                                        // give (0.8 - 1) * -1 = 0.2; with reactive +30 the result
                                        // is -0.2.
                                        powerFactor = ((activeFloatValue / apparentFloatValue) - 1) * reactiveDirection;
                                    }

                                    // Every slot adds exactly one value, so the output series has
                                    // the same length as the active power series.
                                    resultVals.Add(new BaseDataValue<float>(powerFactor, FENROBEXType.REAL4, dataStatus));
                                }
                            }
                        }
                        else
                        {
                            // Without a status list, each slot's status is derived from the source
                            // values themselves.
                            for (int i = 0; i < activePowerParameterAndValues.MeasurementValues.Count; i++)
                            {
                                var activeValue = activePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var reactiveValue = reactivePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var apparentValue = apparentPowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                float activeFloatValue = activeValue.Value;
                                float reactiveFloatValue = reactiveValue.Value;
                                float apparentFloatValue = apparentValue.Value;

                                // The status ends up NoConfigurationConnection when the active
                                // source has that status, and NoData in every other case;
                                // dataStatusArray is not consulted here.
                                DataValueStatus dataStatus = DataValueStatus.NoData;

                                if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                {
                                    dataStatus = DataValueStatus.NoConfigurationConnection;
                                }
                                else if (activeValue.Status == DataValueStatus.NoData && reactiveValue.Status == DataValueStatus.NoData && apparentValue.Status == DataValueStatus.NoData)
                                {
                                    dataStatus = DataValueStatus.NoData;
                                }

                                if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                {
                                    resultVals.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, dataStatus));
                                }
                                else
                                {
                                    // Applies the same sign and ratio rule as the status-list
                                    // branch above.
                                    float activeDirection = 1;
                                    if (!float.IsNaN(activeFloatValue) && activeFloatValue != 0)
                                    {
                                        Math.Sign(activeFloatValue);
                                    }

                                    if (!float.IsNaN(reactiveFloatValue) && reactiveFloatValue != 0)
                                    {
                                        activeDirection = Math.Sign(reactiveFloatValue);
                                    }

                                    float reactiveDirection = activeDirection;

                                    float powerFactor = Single.NaN;
                                    if (!Single.IsNaN(activeFloatValue) && !Single.IsNaN(apparentFloatValue) &&
                                        apparentFloatValue != 0)
                                    {
                                        powerFactor = ((activeFloatValue / apparentFloatValue) - 1) * reactiveDirection;
                                    }

                                    resultVals.Add(new BaseDataValue<float>(powerFactor, FENROBEXType.REAL4, dataStatus));
                                }


                            }
                        }
                    }
                    else
                    {
                        // Non-harmonic network feeder parameters in groups UE or IE get
                        // THD-corrected formulas; every other non-harmonic parameter uses the
                        // plain signed ratio further below.
                        var networkFeederParameter = parameterToCalculateAndPowerFactor.Key as NetworkFeederMeasurementParameter;
                        if (networkFeederParameter != null && (networkFeederParameter.Group == Group.UE || networkFeederParameter.Group == Group.IE)) // all feder cases of PF
                        {
                            // Phases other than A use one THD source, the first entry of the THD
                            // list; phase A reads six THD sources, so its THD list must hold at
                            // least six entries.
                            if (networkFeederParameter.Phase != PhaseMeasurementEnum.A)
                            {
                                // This THD series is read at the same index as the power series,
                                // so it must be at least as long as the active power series.
                                var tdfValues = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD.First());
                                for (int i = 0; i < activePowerParameterAndValues.MeasurementValues.Count; i++)
                                {
                                    var activeValue = activePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var reactiveValue = reactivePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var apparentValue = apparentPowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var tdfValue = tdfValues.MeasurementValues[i] as BaseDataValue<float>;

                                    float activeFloatValue = activeValue.Value;
                                    float reactiveFloatValue = reactiveValue.Value;
                                    float apparentFloatValue = apparentValue.Value;
                                    float tdfFloatValue = tdfValue.Value;


                                    DataValueStatus dataStatus = DataValueStatus.NoData;

                                    // The status rule matches the plain case:
                                    // NoConfigurationConnection when the active source has it,
                                    // NoData otherwise.
                                    if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                    {
                                        dataStatus = DataValueStatus.NoConfigurationConnection;
                                    }
                                    else if (activeValue.Status == DataValueStatus.NoData && reactiveValue.Status == DataValueStatus.NoData && apparentValue.Status == DataValueStatus.NoData && tdfValue.Status == DataValueStatus.NoData)
                                    {
                                        dataStatus = DataValueStatus.NoData;
                                    }

                                    if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                    {
                                        resultVals.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, dataStatus));
                                    }
                                    else
                                    {
                                        // Same sign rule as elsewhere, as a double: the sign of
                                        // the reactive power, or 1 when it is NaN or zero.
                                        double wantedDivider = !double.IsNaN(reactiveFloatValue) && reactiveFloatValue != 0f ? Math.Sign(reactiveFloatValue) : (double)1;
                                        float powerFactor = Single.NaN;
                                        // The THD reading is scaled down by
                                        // PERCENT_PARAM_MAX_VALUE before it is squared; this
                                        // happens even when the result later stays NaN.
                                        tdfFloatValue /= PERCENT_PARAM_MAX_VALUE;

                                        if (!Single.IsNaN(activeFloatValue) && !Single.IsNaN(apparentFloatValue) &&
                                            apparentFloatValue != 0)
                                        {
                                            var basepf = activeFloatValue / apparentFloatValue;


                                            // Worked example with a scaled THD of 0.3: sqrt(1 +
                                            // 0.09) = 1.044, so a base ratio of 0.9 becomes 0.9 /
                                            // 1.044 - 1 = -0.138, which is then multiplied by the
                                            // reactive sign.
                                            double newValue = Math.Sqrt(1.0f + tdfFloatValue * tdfFloatValue);
                                            powerFactor = (float)((basepf / newValue - 1) * wantedDivider);
                                        }

                                        resultVals.Add(new BaseDataValue<float>(powerFactor, FENROBEXType.REAL4, dataStatus));
                                    }
                                }
                            }
                            else
                            {
                                // THD list indexes 0 to 5 are read as six separate series, each
                                // read at the same index as the power series inside the loop.
                                var thdValues = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[0]);
                                var thdValues_L = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[1]);
                                var thdValues_M = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[2]);
                                var thdValues_H = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[3]);
                                var thdValues_Z = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[4]);
                                var thdValues_hh = parmatersContainer.GetMeasurementValue(parameterToCalculateAndPowerFactor.Value.THD[5]);

                                for (int i = 0; i < activePowerParameterAndValues.MeasurementValues.Count; i++)
                                {
                                    var activeValue = activePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var reactiveValue = reactivePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var apparentValue = apparentPowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue = thdValues.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue_L = thdValues_L.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue_M = thdValues_M.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue_H = thdValues_H.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue_Z = thdValues_Z.MeasurementValues[i] as BaseDataValue<float>;
                                    var thdValue_hh = thdValues_hh.MeasurementValues[i] as BaseDataValue<float>;

                                    float activeFloatValue = activeValue.Value;
                                    float reactiveFloatValue = reactiveValue.Value;
                                    float apparentFloatValue = apparentValue.Value;
                                    float thdFloatValue = thdValue.Value;
                                    float thdFloatValue_L = thdValue_L.Value;
                                    float thdFloatValue_M = thdValue_M.Value;
                                    float thdFloatValue_H = thdValue_H.Value;
                                    float thdFloatValue_Z = thdValue_Z.Value;
                                    float thdFloatValue_hh = thdValue_hh.Value;


                                    DataValueStatus dataStatus = DataValueStatus.NoData;

                                    // Again, only NoConfigurationConnection on the active source
                                    // changes the status away from NoData.
                                    if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                    {
                                        dataStatus = DataValueStatus.NoConfigurationConnection;
                                    }
                                    else if (activeValue.Status == DataValueStatus.NoData && reactiveValue.Status == DataValueStatus.NoData && apparentValue.Status == DataValueStatus.NoData && thdValue.Status == DataValueStatus.NoData &&
                                        thdValue_L.Status == DataValueStatus.NoData && thdValue_M.Status == DataValueStatus.NoData && thdValue_H.Status == DataValueStatus.NoData && thdValue_Z.Status == DataValueStatus.NoData &&
                                        thdValue_hh.Status == DataValueStatus.NoData)
                                    {
                                        dataStatus = DataValueStatus.NoData;
                                    }

                                    if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                    {
                                        resultVals.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, dataStatus));
                                    }
                                    else
                                    {
                                        // The sign comes from the reactive power, with a default
                                        // of 1 for NaN or zero.
                                        float reactiveDirection = 1;
                                        if (!float.IsNaN(reactiveFloatValue) && reactiveFloatValue != 0)
                                        {
                                            reactiveDirection = Math.Sign(reactiveFloatValue);
                                        }

                                        float powerFactor = Single.NaN;

                                        if (!Single.IsNaN(activeFloatValue) && !Single.IsNaN(apparentFloatValue) &&
                                            apparentFloatValue != 0)
                                        {
                                            var basePf = activeFloatValue / apparentFloatValue;
                                            // The six THD readings are combined into two
                                            // root-mean-square groups of three: the first from
                                            // list indexes 0, 1 and 2, the second from indexes 3,
                                            // 4 and 5.
                                            double tdfC1 = Math.Sqrt(((thdFloatValue * thdFloatValue) + (thdFloatValue_L * thdFloatValue_L) + (thdFloatValue_M * thdFloatValue_M)) / 3.0f);
                                            double tdfC2 = Math.Sqrt(((thdFloatValue_Z * thdFloatValue_Z) + (thdFloatValue_hh * thdFloatValue_hh) + (thdFloatValue_H * thdFloatValue_H)) / 3.0f);
                                            // Worked example: indexes 0 to 2 all at 3 give tdfC1 =
                                            // 3, and indexes 3 to 5 all at 2 give tdfC2 = 2; then
                                            // val = sqrt(1) / 3 = 0.333 and newValue = 1 /
                                            // sqrt(1.111) = 0.949, so a base ratio of 0.9 gives
                                            // 0.9 * 0.949 - 1 = -0.146 before the sign.
                                            double val = Math.Sqrt(tdfC1 - tdfC2) / tdfC1;
                                            double newValue = 1 / (Math.Sqrt(1.0 + (val * val)));
                                            powerFactor = (float)(basePf * newValue - 1) * reactiveDirection;
                                        }

                                        resultVals.Add(new BaseDataValue<float>(powerFactor, FENROBEXType.REAL4, dataStatus));
                                    }
                                }

                                // Each THD series used here is removed from the container unless
                                // the request itself named it, so only the THD series the caller
                                // asked for stay in the container.
                                if (!requestRecord.Parameters.Contains(thdValues.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues.MeasurementParameter);
                                }

                                if (!requestRecord.Parameters.Contains(thdValues_L.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues_L.MeasurementParameter);
                                }

                                if (!requestRecord.Parameters.Contains(thdValues_M.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues_M.MeasurementParameter);
                                }

                                if (!requestRecord.Parameters.Contains(thdValues_H.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues_H.MeasurementParameter);
                                }

                                if (!requestRecord.Parameters.Contains(thdValues_Z.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues_Z.MeasurementParameter);
                                }

                                if (!requestRecord.Parameters.Contains(thdValues_hh.MeasurementParameter))
                                {
                                    parmatersContainer.Remove(thdValues_hh.MeasurementParameter);
                                }
                            }
                        }
                        else
                        {
                            // Plain case: the ratio of active to apparent power, shifted down by
                            // one and signed by the reactive power, with statuses derived from the
                            // source values.
                            for (int i = 0; i < activePowerParameterAndValues.MeasurementValues.Count; i++)
                            {
                                var activeValue = activePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var reactiveValue = reactivePowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                var apparentValue = apparentPowerParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;

                                float activeFloatValue = activeValue.Value;
                                float reactiveFloatValue = reactiveValue.Value;
                                float apparentFloatValue = apparentValue.Value;

                                DataValueStatus dataStatus = DataValueStatus.NoData;

                                if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                {
                                    dataStatus = DataValueStatus.NoConfigurationConnection;
                                }
                                else if (activeValue.Status == DataValueStatus.NoData && reactiveValue.Status == DataValueStatus.NoData && apparentValue.Status == DataValueStatus.NoData)
                                {
                                    dataStatus = DataValueStatus.NoData;
                                }

                                if (activeValue.Status == DataValueStatus.NoConfigurationConnection)
                                {
                                    resultVals.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, dataStatus));
                                }
                                else
                                {
                                    float reactiveDirection = 1;
                                    if (!float.IsNaN(reactiveFloatValue) && reactiveFloatValue != 0)
                                    {
                                        reactiveDirection = Math.Sign(reactiveFloatValue);
                                    }

                                    float powerFactor = Single.NaN;
                                    if (!Single.IsNaN(activeFloatValue) && !Single.IsNaN(apparentFloatValue) &&
                                        apparentFloatValue != 0)
                                    {
                                        powerFactor = ((activeFloatValue / apparentFloatValue) - 1) * reactiveDirection;
                                    }

                                    resultVals.Add(new BaseDataValue<float>(powerFactor, FENROBEXType.REAL4, dataStatus));
                                }
                            }
                        }
                    }

                    // The result is stored under the power-factor parameter (or the harmonic
                    // clone) with status OK, whatever the statuses of the individual slots.
                    MeasurementParameterAndValues pfParamAndValues = new MeasurementParameterAndValues(parameterToCalculateAndPowerFactor.Key, resultVals, PQZStatus.OK);
                    parmatersContainer.Add(pfParamAndValues);

                    // Sources are recorded only after a successful calculation; the sources of a
                    // failed calculation were already removed above.
                    hashCheckPF.Add(activePowerParameterAndValues.MeasurementParameter);
                    hashCheckPF.Add(reactivePowerParameterAndValues.MeasurementParameter);
                    hashCheckPF.Add(apparentPowerParameterAndValues.MeasurementParameter);

                }// for each parameter with harmonics end

            }// for each power factor END

            // Cleanup waits until every power factor has been computed, so a source shared by
            // several of them is still in the container when each one reads it.
            foreach (var item in hashCheckPF)
            {
                RemoveInternalCalculationParameters(requestRecord, parmatersContainer, wantedParameters, item);
            }

            // Missing power factors are fetched from the database only for non-raw requests; for
            // RawData they stay absent from the container.
            if (specialParamMissing.Count > 0 && requestRecord.CalculationType != CalculationTypeEnum.RawData)
            {
                #region find Final Time For Special Parameters
                // If there are no final time slots yet, they are built from the first missing
                // parameter, and the sync state from that response replaces the values passed in.
                if (finalStartTimeList == null || finalStartTimeList.Count == 0)
                {
                    var response = await BuildFinalTimeListForSpecialParamsOnlyInRequest(startTimeOriginal, endTimeOriginal, startTimeFromDB,
                                                        endTimeFromDB, requestRecord, localComp, specialParamMissing.First() as StandardMeasurementParameter,
                                                        finalStartTimeList, finalEndTimeList, lastEndTime, noSyncNeeded, requestRecord.UTCOffset,
                                                        requestRecord.IsMondayStartOfWeek, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZoneInfo);
                    // The lengths of these lists set how many slots the sync paths below fill.
                    finalStartTimeList = response.finalTimeList;
                    finalEndTimeList = response.finalEndTimeList;
                    isNeededSyncOfCycleType = response.isNeedSyncCycleType;
                    lastEndTime = response.lastEndTime;
                    noSyncNeeded = response.noSyncNeeded;
                    syncDuration = response.syncDuration;
                }

                #endregion

                #region adding missing PF parameters

                // One composer serves all missing parameters; it reads over the database time
                // range and uses the client's UTC offset.
                var parametersContainerDepository = new FromDBParameterComposer();
                parametersContainerDepository.localComp = localComp;
                parametersContainerDepository.ClientUTCOffsetFor2HourSync = requestRecord.UTCOffset;
                parametersContainerDepository.RequestStartTime = startTimeFromDB;
                parametersContainerDepository.RequestEndTime = endTimeFromDB;

                bool isCycleTypeSyncNeeded = false;
                bool isOverlapSyncNeeded = false;

                foreach (var missingParam in specialParamMissing)
                {
                    // The query runs on a clone with calculation base CB_208, so the original
                    // keeps its own base for the status lookups and as the container key.
                    var cloneMissingParam = missingParam.Clone() as MeasurementParameterBase;
                    cloneMissingParam.CalcultionBase = CalculationBase.CB_208;

                    Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> parameterData;
                    // parameterData receives the records found for the clone, keyed by parameter.
                    parametersContainerDepository.GetNewParameterWithNewSyncInterval<float>(cloneMissingParam, out parameterData, false, false, false, null);

                    // If nothing is found, harmonic parameters get NaN values, and non-harmonic
                    // ones get a null value list marked NoCalculation.
                    if (parameterData == null || parameterData.Count == 0)
                    {
                        if (missingParam.IsHarmonicParameter)
                        {
                            List<BaseValue> lstValueMissingParam = new List<BaseValue>();

                            List<Tuple<DataValueStatus, double>> missingStatusArray;
                            // Stores one NaN per status entry for the parameter's calculation
                            // base; without an entry, a single NaN marked
                            // NoConfigurationConnection is stored, whatever the number of time
                            // slots.
                            if (dataStatusArray.TryGetValue(missingParam.CalcultionBase, out missingStatusArray))
                            {
                                for (int i = 0; i < missingStatusArray.Count; i++)
                                {
                                    lstValueMissingParam.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, missingStatusArray[i].Item1));
                                }
                            }
                            else
                            {
                                lstValueMissingParam.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.NoConfigurationConnection));
                            }
                            parmatersContainer.Add(missingParam, lstValueMissingParam, PQZStatus.OK);
                        }
                        else
                        {
                            parmatersContainer.Add(missingParam, null, PQZStatus.NoCalculation);
                        }
                    }
                    else
                    {
                        List<BaseValue> lstValueMissingParam = new List<BaseValue>();
                        // Only the first entry of the returned data is used.
                        var atrRes = parameterData.First().Value;

                        float missingParamNominal = 0;
                        // The nominal is taken from the out argument; the boolean result is not
                        // checked.
                        localComp.TryGetNominalConfig(missingParam, startTimeFromDB, endTimeFromDB, out missingParamNominal);

                        // Without synchronization, the raw records are concatenated in order,
                        // values and start times alike, and the end time becomes the last end time
                        // of the last record.
                        if (noSyncNeeded)
                        {
                            var resultListForSingleParam = new List<BaseValue>();
                            var startTimes = new List<long>();
                            long endTime = 0;
                            foreach (var item in atrRes)
                            {
                                // Each record is converted according to the group of its own
                                // parameter.
                                var cnvList = parametersContainerDepository.ConvertDataToListOfBaseValues((item.Parameter as StandardMeasurementParameter).Group, item.Data);
                                resultListForSingleParam.AddRange(cnvList);
                                startTimes.AddRange(item.StartTime);
                                endTime = item.EndTime.Last();
                            }
                            missingParam.Nominal = missingParamNominal;
                            parmatersContainer.Add(missingParam, resultListForSingleParam, PQZStatus.OK);
                            // Only the first missing parameter read this way sets the start times
                            // and lastEndTime; later ones keep that schedule.
                            if (missingParamStartTimesForTimescheduler == null)
                            {
                                missingParamStartTimesForTimescheduler = new List<long>(startTimes);
                                lastEndTime = endTime;
                            }
                        }
                        else
                        {
                            // Synchronized path: there is one SyncValue per final slot, each with
                            // fill as its only action, and the SynchronizeUtils calls below
                            // receive this list by ref.
                            List<SyncAction> syncActions = new List<SyncAction>() { SyncAction.SyncFill };
                            List<SyncValue> syncValues = new List<SyncValue>();

                            if (isNeededSyncOfCycleType) //Cycle type sync
                            {
                                for (int j = 0; j < finalStartTimeList.Count; j++)
                                {
                                    // Cycle-type slots can differ in length, so each gets its own
                                    // duration; for example, a slot whose end lies ten minutes
                                    // after its start gets 600 seconds.
                                    PQZTimeSpan syncDuration1 = PQZTimeSpan.FromPQZTicks(finalEndTimeList[j] - finalStartTimeList[j]);
                                    double totalSec = syncDuration1.TotalSeconds;
                                    syncValues.Add(new SyncValue(syncActions, totalSec));
                                }
                                // Shared by ref across the SyncDataForCycleTypeSync calls for all
                                // records, rather than reset for each record.
                                int lastIndex = 0;

                                foreach (var item in atrRes)
                                {
                                    // A non-zero time shift is subtracted in place from each
                                    // record's start and end times before synchronizing, so the
                                    // retrieved records themselves are changed.
                                    if (timeShift != 0)
                                    {
                                        for (int j = 0; j < item.StartTime.Count; j++)
                                        {
                                            item.StartTime[j] = item.StartTime[j] - timeShift;
                                            item.EndTime[j] = item.EndTime[j] - timeShift;
                                        }
                                    }

                                    SynchronizeUtils.SyncDataForCycleTypeSync(item.Data, item.StartTime, item.EndTime,
                                                                              finalStartTimeList, finalEndTimeList,
                                                                              ref lastIndex, ref syncValues, out isCycleTypeSyncNeeded);
                                }

                            }
                            else
                            {
                                // Overlap case: every slot gets the same syncDuration, in seconds.
                                for (int j = 0; j < finalStartTimeList.Count; j++)
                                {
                                    syncValues.Add(new SyncValue(syncActions,
                                                         syncDuration.TotalSeconds));
                                }

                                foreach (var item in atrRes)
                                {
                                    if (timeShift != 0)
                                    {
                                        for (int j = 0; j < item.StartTime.Count; j++)
                                        {
                                            item.StartTime[j] = item.StartTime[j] - timeShift;
                                            item.EndTime[j] = item.EndTime[j] - timeShift;
                                        }
                                    }
                                    SynchronizeUtils.SyncDataOverlapCase(item.Data, item.StartTime, item.EndTime,
                                     syncDuration, finalStartTimeList, finalEndTimeList, ref syncValues, out isOverlapSyncNeeded);
                                }
                            }

                            // Non-harmonic PFs pass an empty status list. Harmonic ones read it
                            // for their calculation base, and pass an empty list if the
                            // calculation base has no entry.
                            List<Tuple<DataValueStatus, double>> dataStatusTuple = new List<Tuple<DataValueStatus, double>>();
                            if (missingParam.IsHarmonicParameter)
                            {
                                if (!dataStatusArray.TryGetValue(missingParam.CalcultionBase, out dataStatusTuple))
                                {
                                    dataStatusTuple = new List<Tuple<DataValueStatus, double>>();
                                }
                            }

                            // Values are built from the filled sync values, using the status list
                            // chosen above.
                            lstValueMissingParam = ParametersComposer.BaseParametersComposer.ConvertDataToListOfBaseValues(missingParam.Group, syncValues, SyncAction.SyncFill, missingParam, dataStatusTuple);
                            missingParam.Nominal = missingParamNominal;
                            // The nominal is set on the missing parameter before it is added, as
                            // on the unsynchronized path.
                            parmatersContainer.Add(missingParam, lstValueMissingParam, PQZStatus.OK);
                        }
                    }
                }

                // When the unsynchronized path ran, its start times replace the final start list,
                // while the final end list is left as it was.
                if (missingParamStartTimesForTimescheduler != null)
                {
                    finalStartTimeList = missingParamStartTimesForTimescheduler;
                }
                #endregion

            }


            // The parameters were passed by value, so these assignments are how the caller sees
            // any time lists or sync flags that were replaced above.
            result.finalTimeList = finalStartTimeList;
            result.finalEndTimeList = finalEndTimeList;
            result.lastEndTime = lastEndTime;
            result.parmatersContainer = parmatersContainer;
            result.wantedParameters = wantedParameters;
            result.isNeedSyncCycleType = isNeededSyncOfCycleType;
            result.syncDuration = syncDuration;
            result.noSyncNeeded = noSyncNeeded;

            return result;
        }
    }
}
