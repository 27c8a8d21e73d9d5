/*
 * Builds wave-cycle statistics for one component over a requested window and adds one value per
 * parameter to the caller's list. The window can first be shifted by the component's synchronize
 * time. For short regular requests or any raw request with enough stored data, parameters are
 * recomputed from computed signals through MathProcessor, and their per-period matrices are merged
 * per parameter. Parameters still lacking a matrix, or all parameters when that path is skipped,
 * are read through FromDBParameterComposer and merged into the same dictionary. The component's
 * ratio and adjustment corrections then scale each matrix, and each result is wrapped with its
 * measurement info.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Service;
using FENROBEX.Logger;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataComposer.RequestProgress;
using DataValueStatus = FENROBEX.Data.Common.Values.DataValueStatus;
using static FENROBEX.Data.Common.Utils;
using FENROBEX.Server.Common.Scheduler;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// Results go into statisticsParamsValue, which the caller owns: an OK entry for each
        /// parameter that ends with a matrix, or a Function_Failed entry when the database read
        /// returns nothing usable. Throws ErrorException with ObjNotFound when the component cannot
        /// be resolved.
        /// </summary>
        public async Task SetWaveCycleStatisticsDataStatus(List<StandardMeasurementParameter> waveCycStatisticsParameters, GetStatisticsRecord requestRecord, bool isTimeShiftRelevant, List<StatisticsParameterValue> statisticsParamsValue)
        {
            long reqStartTemp = requestRecord.StartTime.TicksTelroLor;
            long reqEndTemp = requestRecord.EndTime.TicksTelroLor;
            Guid localComponentID = requestRecord.ObjectID.Value;

            FENROBEXPhysicalComponent localComp = SolsaVelsManager.Instance.GetPhysicalComponent(localComponentID);
            if (localComp == null)
                throw new FENROBEX.Data.Exceptions.ErrorException(PQZStatus.ObjNotFound, "Can't find the local component");

            //shift reuest according to time shift
            if (isTimeShiftRelevant)
            {
                // The shift applies only when the configuration reads OK and holds a long. Both
                // ends move by the same amount, so the duration is kept: start 1000, end 5000 and
                // shift 200 give 1200 to 5200.
                var shiftTimeData = localComp.GetLastConfiguration(StandardConfigurationEnum.GlobalSynchronizeTime) as ConfigurationParameterAndValue;
                if (shiftTimeData != null && shiftTimeData.Status == PQZStatus.OK && shiftTimeData.ConfigurationValue != null && shiftTimeData.ConfigurationValue is FENROBEXValue<long>)
                {
                    long sTime = (shiftTimeData.ConfigurationValue as FENROBEXValue<long>).Value;
                    reqStartTemp += sTime;
                    reqEndTemp += sTime;
                }
            }


            // The duration is measured on the shifted window and decides whether computed signals
            // are tried at all.
            long durationTemp = reqEndTemp - reqStartTemp;

            // Collects one merged matrix per parameter from both the computed path and the
            // database path; only parameters present here produce OK results at the end.
            Dictionary<StandardMeasurementParameter, WaveformCycleStatisticsMatrix> waveCycleStatMatrixData = new Dictionary<StandardMeasurementParameter, WaveformCycleStatisticsMatrix>();

            List<StandardMeasurementParameter> waveCycleCalcSpecialParams = new List<StandardMeasurementParameter>();
            // A regular request longer than or equal to BINARY_MAXIMUM_DURATION skips
            // recomputation and sends every parameter to the database path; a raw request tries
            // recomputation whatever its length.
            if ((durationTemp < FENROBEX.Data.Configurations.GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor && requestRecord.CalculationType == CalculationTypeEnum.Regular) || (requestRecord.CalculationType == CalculationTypeEnum.Raw))
            {
                // When too little stored data covers the window, recomputation is skipped and all
                // parameters fall back to the database path.
                if (localComp.GetDataPercentageTimeRange(reqStartTemp, reqEndTemp) >= PERCENT_OF_ROW_DATA_THRESHOLD)
                {
                    //Get data and decide what needed to be calculated from computed signals
                    //By copying the request paramater list and changing the base to computed
                    List<StandardMeasurementParameter> paramsComputedSignals = new List<StandardMeasurementParameter>();
                    // Works on clones from Clone(), setting Computed as the calculation base on
                    // each copy.
                    foreach (var param in waveCycStatisticsParameters)
                    {
                        var tempParam = (param.Clone() as StandardMeasurementParameter);
                        //taking from the computed
                        tempParam.CalcultionBase = CalculationBase.Computed;
                        paramsComputedSignals.Add(tempParam);
                    }

                    // Every parameter is entered with the flag false before the data lists are
                    // built.
                    Dictionary<StandardMeasurementParameter, bool> paramsIsReconst = new Dictionary<StandardMeasurementParameter, bool>();

                    foreach (var param in paramsComputedSignals)
                    {
                        paramsIsReconst.Add(param, false);
                    }
                    var waveCycleCalcSpecialDataList = GetDataObjectList(localComp, reqStartTemp, reqEndTemp, 0,
                        paramsIsReconst, paramsComputedSignals.Cast<MeasurementParameterBase>().ToList(),
                        true, null);

                    TaskScheduler taskScheduler = FENROBEX.Server.Common.Scheduler.PQTaskScheduler.DataComposerMathProcessorCalculateInstance;
                    MathProcessor.MathProcessor mathProcessor = new MathProcessor.MathProcessor(taskScheduler, true, true);
                    long minTimeTLogicalComponent = Int64.MaxValue;
                    long maxTimeTLogicalComponent = Int64.MinValue;

                    // Each entry returned for the window is checked, trimmed to the shifted window
                    // and calculated in turn, awaiting one calculation before the next starts.
                    for (int i = 0; i < waveCycleCalcSpecialDataList.Count; i++)
                    {
                        var processor = waveCycleCalcSpecialDataList[i];
                        //compute signals only those there are any requests for
                        if (processor.RequestedCalculations.Count == 0)
                            continue;

                        //aligning all datasets to requested request
                        processor.TrimData(reqStartTemp, reqEndTemp);

                        // Item2 holds a list of parameter-to-signal dictionaries; only the first
                        // dictionary's keys decide which parameters are extracted.
                        var waveCycleComputedSignals = await mathProcessor.CalculateParametersAsync(processor);

                        List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculatedSignals = waveCycleComputedSignals.Item2;
                        if (calculatedSignals[0].Count != 0)
                        {
                            List<StandardMeasurementParameter> tempListOfParams = calculatedSignals[0].Keys.ToList();

                            if (calculatedSignals.First().Count > 0)
                            {
                                foreach (var measuredParam in tempListOfParams)
                                {
                                    List<long> times, endTimes;
                                    List<WaveformCycleStatisticsMatrix> periodMatrixes;

                                    // Fills parallel lists: times[k] and endTimes[k] bound the
                                    // period whose matrix is periodMatrixes[k].
                                    GetDataAndTimeFromComputedSignalUtility.GetWaveCycleStatisticsData(calculatedSignals, measuredParam, out times, out endTimes, out periodMatrixes);

                                    // The first period seen for a parameter creates its matrix;
                                    // later entries for the same parameter keep merging into it.
                                    if (!waveCycleStatMatrixData.TryGetValue(measuredParam, out WaveformCycleStatisticsMatrix matrixAllPeriods))
                                    {
                                        matrixAllPeriods = new WaveformCycleStatisticsMatrix();
                                        waveCycleStatMatrixData.Add(measuredParam, matrixAllPeriods);
                                    }
                                    // Merges every period into one matrix, so three periods with
                                    // matrices A, B and C leave the union of A, B and C.
                                    for (int k = 0; k < times.Count; k++)
                                    {
                                        matrixAllPeriods.UnionMatrixes(periodMatrixes[k]);
                                    }

                                    // Tracks the earliest start and latest end across all
                                    // extracted parameters, starting from the Int64 sentinels set
                                    // above.
                                    if (times.First() < minTimeTLogicalComponent)
                                        minTimeTLogicalComponent = times.First();

                                    if (endTimes.Last() > maxTimeTLogicalComponent)
                                        maxTimeTLogicalComponent = endTimes.Last();
                                }

                            }
                        }

                    }
                    // Any computed-base clone that did not get a matrix is switched to
                    // RelavantData and queued for the database path. This happens whether or not
                    // any processor produced signals.
                    foreach (var param in paramsComputedSignals)
                    { // sinc no data got from DB should calculate anyhow, that's why it's not in else
                        if (!waveCycleStatMatrixData.ContainsKey(param))
                        {
                            param.CalcultionBase = CalculationBase.RelavantData;
                            waveCycleCalcSpecialParams.Add(param);
                        }

                    }


                    // Drops the references to the recomputation objects before the database stage.
                    paramsComputedSignals = null;
                    waveCycleCalcSpecialDataList = null;
                    mathProcessor = null;
                }
                else
                    waveCycleCalcSpecialParams = waveCycStatisticsParameters;

            }
            else
                waveCycleCalcSpecialParams = waveCycStatisticsParameters;

            //needed in the case when computed do not exist or requestet time is too long
            if (waveCycleCalcSpecialParams.Count > 0)
            {
                // The composer reads over the shifted window for this component.
                FromDBParameterComposer paramsComposer = new FromDBParameterComposer();
                paramsComposer.RequestStartTime = reqStartTemp;
                paramsComposer.RequestEndTime = reqEndTemp;
                paramsComposer.localComp = localComp;

                foreach (var parameter in waveCycleCalcSpecialParams)
                {
                    // The query runs on a clone with zero sync interval and the QAVG quantity. The
                    // original parameter stays the dictionary key and the one reported in results.
                    var clonedParameter = parameter.Clone() as StandardMeasurementParameter;
                    //because it's a wave cycle Calc - no need for sync interval
                    clonedParameter.SyncInterval = new SyncInterval(IntervalSynchronized._0Milli);
                    clonedParameter.Quantity = QuantityEnum.QAVG;
                    Dictionary<MeasurementParameterBase, List<ParameterDataAndTime>> paramAndData;
                    paramsComposer.GetNewParameterWithNewSyncInterval<List<float>>(clonedParameter, out paramAndData);
                    // A null or empty read yields a Function_Failed entry for this parameter, and
                    // processing moves on to the next one.
                    if (paramAndData == null || paramAndData.Count == 0)
                    {
                        statisticsParamsValue.Add(new WaveCycleStatisticParameterValue(parameter, PQZStatus.Function_Failed));
                        continue;
                    }
                    // Only the first returned parameter's blocks are used.
                    var data = paramAndData.First().Value;
                    var dataValues = new List<BaseValue>();
                    var dataTimesStart = new List<long>();
                    var dataTimesEnd = new List<long>();

                    // Flattens all blocks into three lists. Index i lines up across them only if
                    // each block's Data, StartTime and EndTime have equal lengths.
                    for (int i = 0; i < data.Count; i++)
                    {
                        ParameterDataAndTime readParameterData = data[i];
                        dataValues.AddRange(readParameterData.Data);
                        dataTimesStart.AddRange(readParameterData.StartTime);
                        dataTimesEnd.AddRange(readParameterData.EndTime);
                    }

                    // These sentinels stay unchanged if every value is NoData, which is detected
                    // below.
                    var sendingStartTime = long.MaxValue;
                    var sendingEndTime = long.MinValue;
                    for (int i = 0; i < dataValues.Count; i++)
                    {
                        // Each value is expected to carry a float list holding one stored matrix.
                        var dataVal = dataValues[i] as BaseDataValue<ListValuesContainer<float>>;
                        if (dataVal.Status != DataValueStatus.NoData)
                        {
                            // Each stored value with data becomes its own matrix and is merged
                            // into the parameter's accumulated matrix.
                            WaveformCycleStatisticsMatrix waveFromDBMatrix = new WaveformCycleStatisticsMatrix(dataVal.Value.ToList());
                            if (!waveCycleStatMatrixData.TryGetValue(parameter, out WaveformCycleStatisticsMatrix matrixAllPeriods))
                            {
                                matrixAllPeriods = new WaveformCycleStatisticsMatrix();
                                waveCycleStatMatrixData.Add(parameter, matrixAllPeriods);
                            }
                            matrixAllPeriods.UnionMatrixes(waveFromDBMatrix);
                            if (dataTimesStart[i] < sendingStartTime)
                                sendingStartTime = dataTimesStart[i];
                            if (dataTimesEnd[i] > sendingEndTime)
                                sendingEndTime = dataTimesEnd[i];
                        }
                    }

                    //in case no returned results
                    if (sendingStartTime == long.MaxValue)
                    {
                        statisticsParamsValue.Add(new WaveCycleStatisticParameterValue(parameter, PQZStatus.Function_Failed));
                        continue;
                    }
                }
            }

            bool phaseErrorCorrectionFlag = false, magnitudeErrorCorrectionFlag = false;  //flags used to perform error correcdtion for getting voltage and current from Network, Local, Feeder parameters
            bool isPhaseRevert, isVoltRevert, isCurRevert, isPowerRevert, isVoltAdjust, isCurAdjust;
            double ptRatioCorrectionFactor = 0d, ctRatioCorrectionFactor = 0d, prfCorrectionFactor = 0d, crfCorrectionFactor = 0d, arCorrectionFactor = 0d, inRatioCorrectionFactor = 0d,
                gVoltAdjustRescaleFactor, gCurrAjdustRescaleFactor;

            // Correction flags and factors are read once for the component and reused for every
            // parameter's matrix.
            localComp.GetPTAndCTAndVtoIRatio(out phaseErrorCorrectionFlag, out magnitudeErrorCorrectionFlag,
                out isPhaseRevert, out isVoltRevert, out isCurRevert, out isPowerRevert, out isVoltAdjust, out isCurAdjust,
                out ptRatioCorrectionFactor, out ctRatioCorrectionFactor, out prfCorrectionFactor,
                     out crfCorrectionFactor, out arCorrectionFactor, out inRatioCorrectionFactor, out gVoltAdjustRescaleFactor, out gCurrAjdustRescaleFactor);

            // Each entry yields exactly one OK result, whether its matrix came from computed
            // signals, the database, or both.
            foreach (var paramToDataDict in waveCycleStatMatrixData)
            {
                //in case correction is needed for matrix
                if ((magnitudeErrorCorrectionFlag || phaseErrorCorrectionFlag || isVoltAdjust || isCurAdjust))
                {
                    var measuredParam = (paramToDataDict.Key as NetworkFeederMeasurementParameter);
                    // The phase keeps this default when the key is neither a network/feeder nor a
                    // channel parameter, or when the channel lookup finds nothing or fails.
                    PhaseMeasurementEnum phases = PhaseMeasurementEnum._255;
                    //network local feeder case
                    if (measuredParam != null) { phases = measuredParam.Phase; }
                    //channel case
                    else
                    {
                        var chanParam = (paramToDataDict.Key as ChannelMeasurementParameter);
                        if (chanParam != null)
                        {
                            try {
                                var channelConf = new FENROBEX.Data.Configurations.ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TAG, FENROBEXType.UINT1, chanParam.ChannelNumber);
                                // The channel tag is looked up over the unshifted request times;
                                // the last configuration in that range decides the phase.
                                var whereConfigChanged = localComp.GetConfigurationByTime(channelConf, requestRecord.StartTime.TicksTelroLor, requestRecord.EndTime.TicksTelroLor);
                                if (whereConfigChanged != null && whereConfigChanged.Count > 0)
                                {
                                    phases = FENROBEX.Data.Measurements.Utils.TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)((whereConfigChanged.Last().Value) as FENROBEXValue<byte>).Value);
                                }
                            } catch { }
                        }
                    }

                    double wcCurAndVoltFactor;
                    // Combines the group, phase and all flags and factors into one multiplier; the
                    // return value says whether a correction applies.
                    var hasVoltCurRatioCorrection = localComp.GetRatioOfPTCTToMultDataAccordingToGroup(paramToDataDict.Key.Group, phases,
                            phaseErrorCorrectionFlag, magnitudeErrorCorrectionFlag, isPhaseRevert, isVoltRevert, isCurRevert, isPowerRevert,
                            isVoltAdjust, isCurAdjust, ptRatioCorrectionFactor, ctRatioCorrectionFactor,
                            prfCorrectionFactor, crfCorrectionFactor, arCorrectionFactor, inRatioCorrectionFactor, gVoltAdjustRescaleFactor,
                            gCurrAjdustRescaleFactor, out wcCurAndVoltFactor);

                    if (hasVoltCurRatioCorrection)
                    {
                        // A factor of exactly 1 is skipped, since scaling by it would leave the
                        // values unchanged.
                        if (wcCurAndVoltFactor != 1d)
                        {
                            paramToDataDict.Value.UpdateValuesFactor(wcCurAndVoltFactor);
                        }
                    }
                }

                // Describes how the matrix is exported. Nominal and range come from the matrix,
                // and 1024 is used for both the bucket index limit and the sample count.
                var statisticsMeasInfo = new WaveCycleStatisticMeasurmentInfo();
                statisticsMeasInfo.Format = WaveCycStatFormat.FLOATS_ARRAY; //always export this way
                statisticsMeasInfo.Nominal = (float)paramToDataDict.Value.Nominal;
                statisticsMeasInfo.MaxPossibleBucketIndex = 1024u;
                statisticsMeasInfo.MinRange = (float)paramToDataDict.Value.MinValue;
                // The range is symmetric around zero: a MinValue of -200 gives a MaxRange of 200.
                statisticsMeasInfo.MaxRange = -1f * statisticsMeasInfo.MinRange;
                statisticsMeasInfo.NumOfWaveSamples = 1024u;

                var parameter = paramToDataDict.Key;
                // The key parameter itself is changed, so every result reports RelavantData as its
                // base and carries the matrix nominal.
                parameter.CalcultionBase = CalculationBase.RelavantData;
                parameter.Nominal = statisticsMeasInfo.Nominal;

                var paramStatisticValue = new WaveCycleStatisticParameterValue(parameter, PQZStatus.OK, statisticsMeasInfo, paramToDataDict.Value.MatrixData);
                statisticsParamsValue.Add(paramStatisticValue);
            }
        }

        /// <summary>
        /// Groups final start and end time lists with sync flags, the last end time and a sync
        /// duration into one value.
        /// </summary>
        private struct ResponseToBuildFinalTimeListForSpecialParamsOnlyInRequest
        {
            public List<long> finalTimeList;
            public List<long> finalEndTimeList;
            public bool isNeedSyncCycleType;
            public long lastEndTime;
            public bool noSyncNeeded;
            public TelroLor.PQZTimeSpan syncDuration;
        }

        /// <summary>
        /// Carries time lists, a parameter container, the wanted parameters, sync settings and
        /// per-base data-status pairs together as one value.
        /// </summary>
        private struct ResponseToSpecialParameter
        {
            public List<long> finalTimeList;
            public long lastEndTime;
            public MeasurementParameterAndValuesContainer parmatersContainer;
            public List<MeasurementParameterBase> wantedParameters;
            public List<long> finalEndTimeList;
            public bool isNeedSyncCycleType;
            public bool noSyncNeeded;
            public TelroLor.PQZTimeSpan syncDuration;
            public Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray;
        }
    }
}
