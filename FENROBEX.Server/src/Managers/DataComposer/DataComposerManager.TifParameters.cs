/*
 * Computes, for each requested weighted-harmonic parameter, a per-timestamp index built from
 * harmonic voltage magnitudes, a frequency-dependent weight table and the matching RMS phase
 * voltage. CreateTifParametersAsync expands every requested parameter into a harmonic query and
 * one or more RMS phase-voltage queries, then fetches them all in a single GetDataAsync call. It
 * regroups the results so that every harmonic order of a parameter sits under one key, next to its
 * RMS series. The meter's nominal frequency picks the 50 Hz or 60 Hz table returned by the two
 * table methods. Each point becomes the square root of the summed squares of weight times harmonic
 * over RMS, and the series is added to the caller's container. Parameters whose RMS series is
 * unacceptable go to wantedParameters instead, and when the caller passes no time grid, one is
 * built from the returned timestamps and returned.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;
using FENROBEX.FTP;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {

        #region Private Helpers Managers

        /// <summary>
        /// Writes its results into parmatersContainer and wantedParameters, which the caller owns.
        /// It returns the time grid: either the lists passed in, untouched, or a new grid built
        /// from the query timestamps, together with the last end time.
        /// </summary>
        private async Task<Tuple<List<long>, List<long>, long>> CreateTifParametersAsync(long startTimeOriginal, 
            long endTimeOriginal, int wishNumOfPoints, long startTimeAfterShift, long endTimeAfterShift, 
            GetBaseDataRecord requestRecord, FENROBEXLocalComponent localComp, 
            List<StandardMeasurementParameter> TifParameters, bool noSyncNeeded, bool doUseHistoricalScheduler,
            long timeShift, PQZTimeSpan syncDuration, bool isNeededCycleTypeSync, List<long> finalTimeList, List<long> finalEndTimeList, long lastendTime,
            MeasurementParameterAndValuesContainer parmatersContainer, TimeZoneInfo timeZoneInfo, List<MeasurementParameterBase> wantedParameters)
        {
            // This keeps the caller's value. It is replaced only when the time grid is built
            // below, so a caller-supplied grid is returned with its own last end time.
            long lastEndTime = lastendTime;
            // parameters to query
            HashSet<MeasurementParameterBase> iecParametersToQuery = new HashSet<MeasurementParameterBase>();
            foreach (var parameter in TifParameters)
            {
                // Every request works on clones, so the caller's TifParameters are never changed
                // by the Group, Quantity or CalcultionBase edits below.
                var paramHI = (parameter.Clone()) as StandardMeasurementParameter;

                // The two 10/12-cycle calculation bases are queried under the
                // harmonic-and-interharmonic group; every other base uses the plain harmonic
                // group.
                if (parameter.CalcultionBase == CalculationBase.Second10_12 ||
                    parameter.CalcultionBase == CalculationBase.Second10_12Cycle59_6)
                {
                    paramHI.Group = FENROBEX.Data.Measurements.Enums.Group.HarmonicAndInterharmonic;
                }
                else
                {
                    paramHI.Group = FENROBEX.Data.Measurements.Enums.Group.Harmonic;
                }

                // The request is flagged as harmonic with order -1. The returned series are later
                // told apart only by their own HarmonicNum values, read in the weighting loop.
                paramHI.HarmonicNum = -1;
                paramHI.IsHarmonicParameter = true;
                iecParametersToQuery.Add(paramHI);

                // This RMS phase-voltage series for the same parameter is the denominator for
                // every harmonic ratio computed later.
                var p = ((parameter.Clone()) as StandardMeasurementParameter);
                p.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                p.Quantity = QuantityEnum.PhaseVoltage;
                p.AvgType = AvgCalculationType.RMS;
                iecParametersToQuery.Add(p);
                // For some pairings of calculation base and sync interval, one more RMS
                // phase-voltage series is queried, with the calculation base set as shown. The set
                // drops any clone that its element equality treats as a duplicate.
                switch (p.CalcultionBase)
                {

                    case CalculationBase.Second10_12:
                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Second3s)
                        {
                            var paramanofreq = ((parameter.Clone()) as StandardMeasurementParameter);
                            paramanofreq.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            paramanofreq.Quantity = QuantityEnum.PhaseVoltage;
                            paramanofreq.AvgType = AvgCalculationType.RMS;
                            paramanofreq.CalcultionBase = CalculationBase.Second10_12Cycle59_6;
                            iecParametersToQuery.Add(paramanofreq);
                        }

                        break;
                    case CalculationBase.Second10_12Cycle59_6:

                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Second10)
                        {
                            var paramano = ((parameter.Clone()) as StandardMeasurementParameter);
                            paramano.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            paramano.Quantity = QuantityEnum.PhaseVoltage;
                            paramano.AvgType = AvgCalculationType.RMS;
                            paramano.CalcultionBase = CalculationBase.Second10_12;
                            iecParametersToQuery.Add(paramano);
                        }

                        break;
                    case CalculationBase.Second150:
                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Second1)
                        {
                            var param1s = ((parameter.Clone()) as StandardMeasurementParameter);
                            param1s.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            param1s.Quantity = QuantityEnum.PhaseVoltage;
                            param1s.AvgType = AvgCalculationType.RMS;
                            param1s.CalcultionBase = CalculationBase.Second150;
                            iecParametersToQuery.Add(param1s);
                        }

                        break;
                    case CalculationBase.Second150_180:

                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Second150)
                        {
                            var param1_5s = ((parameter.Clone()) as StandardMeasurementParameter);
                            param1_5s.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            param1_5s.Quantity = QuantityEnum.PhaseVoltage;
                            param1_5s.AvgType = AvgCalculationType.RMS;
                            param1_5s.CalcultionBase = CalculationBase.Second150_180;
                            iecParametersToQuery.Add(param1_5s);
                        }

                        break;
                    case CalculationBase.Millisecond10:

                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Millisecond200)
                        {
                            var param10ms = ((parameter.Clone()) as StandardMeasurementParameter);
                            param10ms.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            param10ms.Quantity = QuantityEnum.PhaseVoltage;
                            param10ms.AvgType = AvgCalculationType.RMS;
                            param10ms.CalcultionBase = CalculationBase.Millisecond10;
                            iecParametersToQuery.Add(param10ms);
                        }

                        break;
                    case CalculationBase.Millisecond200:

                        if (p.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Millisecond200)
                        {
                            var param10ms = ((parameter.Clone()) as StandardMeasurementParameter);
                            param10ms.Group = FENROBEX.Data.Measurements.Enums.Group.GenericNone;
                            param10ms.Quantity = QuantityEnum.PhaseVoltage;
                            param10ms.AvgType = AvgCalculationType.RMS;
                            param10ms.CalcultionBase = CalculationBase.Millisecond10;
                            iecParametersToQuery.Add(param10ms);
                        }

                        break;

                }
            }

            // The data query uses the original, unshifted times, while the nominal-frequency
            // lookup below uses the shifted range.
            var record = new GetBaseDataRecord(requestRecord.ObjectID, startTimeOriginal, endTimeOriginal, iecParametersToQuery.ToList(),  requestRecord.CalculationType, wishNumOfPoints,classFilter:requestRecord.Filter);


            var dataTask2 = await GetDataAsync(record, false, true);

            // The code below relies on every returned series being index-aligned with
            // dataTimeStamps.
            var measurementsAndValues = dataTask2.Item1.MeasurementContainer;
            var dataTimeStamps = dataTask2.Item1.DataTimeStamps;

            FromDBParameterComposer fromDbComposer = new FromDBParameterComposer();


            // query parameters to get
            List<MeasurementParameterAndValues> iecValues = measurementsAndValues.GetAllMeasurementsParameterAndValues().ToList();
            Dictionary<StandardMeasurementParameter, List<MeasurementParameterAndValues>> harmonicValues = new Dictionary<StandardMeasurementParameter, List<MeasurementParameterAndValues>>();
            Dictionary<StandardMeasurementParameter, MeasurementParameterAndValues> iecParameters = new Dictionary<StandardMeasurementParameter, MeasurementParameterAndValues>();

            // Each result is cloned with Group set to UserDefined so it can serve as a dictionary
            // key. Harmonic series lose their order and harmonic flag, so all orders of one
            // parameter fall under one key. Non-harmonic series are keyed with Quantity forced to
            // PhaseVoltage, and a later duplicate overwrites an earlier one.
            foreach (var measure in iecValues)
            {
                StandardMeasurementParameter param = measure.MeasurementParameter.Clone() as StandardMeasurementParameter;
                param.Group = Group.UserDefined;


                if (measure.MeasurementParameter.IsHarmonicParameter)
                {
                    param.HarmonicNum = null;
                    param.IsHarmonicParameter = false;

                    if (!harmonicValues.TryGetValue(param, out var params1))
                    {
                        params1 = new List<MeasurementParameterAndValues>();
                        harmonicValues.Add(param, params1);
                    }
                    params1.Add(measure);
                }
                else
                {
                    var paramH = (param.Clone()) as StandardMeasurementParameter;
                    paramH.Quantity = QuantityEnum.PhaseVoltage;
                    iecParameters[paramH] = measure;
                }
            }

            // The nominal frequency is read over the shifted time range. A missing or empty result
            // stops the whole computation with an exception.
            var p_config = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.METER_NOMINAL_FREQUENCY);
            var p_limits = localComp.GetConfigurationByTime(p_config, startTimeAfterShift, endTimeAfterShift);
            if (p_limits == null || p_limits.Count == 0)
            {
                throw new Exception("Cont get frequency nominal");
            }

            double[] HarmonicWeightingTable;

            int MaxHarmonicWeightingTable;
            // The last configuration value in the range decides the table, and it must be a double
            // value. For example, 50 picks the 50 Hz table and 60 picks the 60 Hz table. The
            // maximum orders, 25 and 83, are the lengths of the two tables.
            if ((p_limits.Last().Value as FENROBEXValue<double>).Value <= 55)
            {
                HarmonicWeightingTable = GetTifHarmonicWeightTableFor50();
                MaxHarmonicWeightingTable = 25;
            }
            else
            {
                HarmonicWeightingTable = GetTifHarmonicWeightTableFor60();
                MaxHarmonicWeightingTable = 83;
            }

            // The grid is built here only when the caller supplies none. Each start is a returned
            // timestamp, and its end is that start plus one sync duration.
            if (finalTimeList == null || finalTimeList.Count == 0)
            {
                finalTimeList = new List<long>();
                finalEndTimeList = new List<long>();
                // This takes the first requested parameter, so an empty TifParameters list throws
                // here.
                syncDuration = BaseParametersComposer.InitSyncDurationNotEnergyCase(TifParameters.First(), startTimeAfterShift, endTimeAfterShift, requestRecord.WhishedPoints);

                for (int i = 0; i < dataTimeStamps.Count; i++)
                {
                    finalTimeList.Add(dataTimeStamps[i].TicksTelroLor);
                    finalEndTimeList.Add(dataTimeStamps[i].TicksTelroLor + syncDuration.TicksTelroLor);
                }

                if (finalEndTimeList.Count > 0)
                {
                    lastendTime = finalEndTimeList.Last();
                }

                // With no timestamps, the lists stay empty and lastEndTime keeps the value passed
                // in.
                lastEndTime = lastendTime;
            }

            foreach (var harmonic in harmonicValues)
            {

                List<BaseDataValue<double>> resultHarmonic = new List<BaseDataValue<double>>(dataTimeStamps.Count);

                // The RMS key is rebuilt the same way it was stored, a UserDefined clone with
                // PhaseVoltage quantity. If no entry matches, the dictionary indexer throws
                // KeyNotFoundException.
                var paramNoH = harmonic.Key.Clone() as StandardMeasurementParameter;
                paramNoH.Quantity = QuantityEnum.PhaseVoltage;
                var iecValue = iecParameters[paramNoH];
                // A parameter whose RMS series is wholly unacceptable is not computed at all. Its
                // key is handed back to the caller through wantedParameters.
                if (iecValue.Status == PQZStatus.Unacceptable)
                {
                    wantedParameters.Add(harmonic.Key);
                    continue;
                }

                // Every point starts at 0 with Unacceptable status. A point that no harmonic order
                // updates stays that way after the square root.
                for (int i = 0; i < dataTimeStamps.Count; i++)
                {
                    resultHarmonic.Add(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.Unacceptable));
                }

                //calculate all harmonics
                foreach (var measurement in harmonic.Value)
                {

                    // HarmonicNum must be set on every returned harmonic series; reading Value on
                    // a null order throws.
                    int harmNumPlus = measurement.MeasurementParameter.HarmonicNum.Value;
                    // Only harmonic orders from 1 up to the table limit are weighted:
                    // 1..25 for 50 Hz and 1..83 for 60 Hz. Order h reads table entry h-1, so a
                    // non-positive order would index out of range.
                    if (harmNumPlus > MaxHarmonicWeightingTable || harmNumPlus <= 0)
                    {
                        continue;
                    }

                    // Example: at 50 Hz, order 3 reads index 2, giving a weight of 35.5.
                    double H = HarmonicWeightingTable[harmNumPlus - 1];

                    // The harmonic values and the RMS values must both be float data values, and
                    // neither list may be longer than resultHarmonic.
                    for (int i = 0; i < measurement.MeasurementValues.Count; i++)
                    {
                        var measurementValue = measurement.MeasurementValues[i] as BaseDataValue<float>;

                        if(measurementValue.Status != DataValueStatus.Unacceptable)
                        {
                            var iecValueParams = iecValue.MeasurementValues[i] as BaseDataValue<float>;
                            // An RMS sample that is unacceptable or exactly zero adds nothing to
                            // the point. This also avoids dividing by zero.
                            if(iecValueParams.Status != DataValueStatus.Unacceptable && iecValueParams.Value != 0)
                            {
                                var denominator = (double)iecValueParams.Value;
                                // Example: a 2 V third harmonic weighted by 35.5 over 230 V RMS
                                // gives 71/230 = 0.3087, and squaring adds 0.0953 to the point.
                                var upper = measurementValue.Value * H;

                                var result = (upper / denominator);

                                resultHarmonic[i].Value += Math.Pow(result, 2);
                            }

                            // Once a point is marked FunctionalPerformanceImpairment, it keeps
                            // that status. Otherwise the status of the last acceptable harmonic
                            // sample wins, even when its RMS sample added nothing.
                            if (resultHarmonic[i].Status != DataValueStatus.FunctionalPerformanceImpairment)
                            {
                                resultHarmonic[i].Status = measurementValue.Status;
                            }
                        }
                    }
                }

                // final calc of square root
                for (int i = 0; i < resultHarmonic.Count; i++)
                {
                    // Example: sums of 0.0953 from order 3 and 0.5989 from order 5 (1 V times 178,
                    // over 230 V) total 0.6942, whose square root is 0.8332.
                    resultHarmonic[i].Value = Math.Sqrt(resultHarmonic[i].Value);
                }

                // The doubles are converted using the parameter's group. The series is stored with
                // status OK, whatever the statuses of the individual points.
                var finalHarmonicResult = fromDbComposer.ConvertDataToListOfBaseValues(harmonic.Key.Group, resultHarmonic.ConvertAll((p) => { return (BaseValue)p; }));

                parmatersContainer.Add(harmonic.Key, finalHarmonicResult, PQZStatus.OK, null);

            }

            return new Tuple<List<long>, List<long>, long>(finalTimeList, finalEndTimeList, lastEndTime);

        }

        /// <summary>
        /// This table holds 83 weights, indexed by harmonic order minus one. Orders whose weight is
        /// 0 contribute nothing to the sum.
        /// </summary>
        private double[] GetTifHarmonicWeightTableFor60()
        {
            double[] HarmonicWeightingTable =
                {
                    0.5,
                    PERCENT_OF_ROW_DATA_THRESHOLD,
                    30,
                    105,
                    225,
                    400,
                    650,
                    950,
                    1320,
                    1790,
                    2260,
                    2760,
                    3360,
                    3830,
                    4350,
                    4690,
                    5100,
                    5400,
                    5630,
                    5860,
                    6050,
                    6230,
                    6370,
                    6650,
                    6680,
                    0,
                    6970,
                    0,
                    7320,
                    7570,
                    7820,
                    0,
                    8330,
                    0,
                    8830,
                    9080,
                    9330,
                    0,
                    9840,
                    0,
                    10340,
                    0,
                    10600,
                    0,
                    0,
                    0,
                    10210,
                    0,
                    9820,
                    9670,
                    0,
                    9050,
                    8740,
                    0,
                    8090,
                    0,
                    0,
                    0,
                    6730,
                    0,
                    6130,
                    0,
                    0,
                    0,
                    4400,
                    0,
                    3700,
                    0,
                    0,
                    0,
                    2750,
                    0,
                    2190,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    840
                };

            return HarmonicWeightingTable;
        }

        /// <summary>
        /// This table holds 25 weights for orders 1 to 25, indexed by order minus one, matching the
        /// 50 Hz limit used above.
        /// </summary>
        private double[] GetTifHarmonicWeightTableFor50()
        {
            double[] HarmonicWeightingTable =
                {
                    0.71,
                    8.91,
                    35.5,
                    89.1,
                    178,
                    295,
                    376,
                    484,
                    582,
                    661,
                    733,
                    794,
                    851,
                    902,
                    955,
                    1000,
                    1035,
                    1072,
                    1109,
                    1122,
                    1109,
                    1072,
                    1035,
                    1000,
                    977
                };

            return HarmonicWeightingTable;
        }
        #endregion
    }
}
