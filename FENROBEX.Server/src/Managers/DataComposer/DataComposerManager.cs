using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.DebugData;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.MathProcessor;
using TelroLor;
using Common.Logging;
using FENROBEX.Server.Common;
using FENROBEX.Data.Measurements;
using System.Management.Instrumentation;
using System.Security;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Server.Managers.Components;
using System.Threading.Tasks;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.Managers.DataComposer.RequestProgress;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        #region Private Const

        /*
         * In this case Delta represents the distance between the end of the first interval and the start of the second interval, 
         * for example (1, 2),(2, 3) delta is 0.
         * In order to handle the case that there is delta between the intervals but the user expect to see continuously graph
         * we need to decide when to identify the difference as Delta and when to identify it as gap.
         * Coding Consideration: the time difference need to same in PQZ Time Format.
         */
        private const int MIN_DIF_FOR_GAP_IN_PQZ_TICKS = 1000;
        private const int MAX_NUMBER_OF_POINTS_FOR_STATISTIC_REQUEST = 1000000;
        private const int NUMBER_OF_DIGITAL_SAMPLES_PER_CYCLE = 128;
        private const int MARGINS_FOR_NUM_OF_POINTS_IN_REQ = 100;
        private const double PERCENT_OF_ROW_DATA_THRESHOLD = 10.0;
        private const float PERCENT_PARAM_MAX_VALUE = 100;
        private const int ANALOG_32_FACTOR = 32;
        private const int ANALOG_16_FACTOR = 16;
        private const long ANALOG_DURATION_MULT = 2;
        #endregion

        #region Fields
        private long THRESHOLD_TO_FORCE_CALCULATE_HALF_CYCLE_PARAMETERS_WAVEFORM = PQZTimeSpan.FromMinutes(10).TicksTelroLor;

        private readonly double SQRT2 = Math.Sqrt(2);

        private readonly List<EventClass> _eventClasses = new List<EventClass>() { (EventClass)30000, (EventClass)30001, (EventClass)30002 };

        // Data holders for client requests with request ID
        private Dictionary<RequestProgress.RequestDataID, RequestProgress.RequestDataProgress> _dataRequestProgress;

        #endregion

        #region Ctor
        private DataComposerManager()
            : base(FENROBEXServiceType.DataComposerManager.ToString())
        {
            _dataRequestProgress = new Dictionary<RequestProgress.RequestDataID, RequestProgress.RequestDataProgress>();
        }
        #endregion

        #region Instance
        public static DataComposerManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new DataComposerManager();
                        }
                    }
                }

                return _Instance;
            }
        }
        #endregion

        #region Public Methods

        #region Abstract Methods
        public override void Init()
        {
        }

        public override bool IsManagerCanRunWithoutLicense
        {
            get { return false; }
        }
        #endregion
        
        /// <summary>
        /// Get Data In a differnet way the the sync method, most of the getDaate allowed to run under Asycn operation
        /// The method return Tuple<Data record, dic<Mearurement paramter, SyncInterval>>, in case that the client request for smart calaculation 
        /// the result will not necessari be only a single sync and it will be reurn in the dictionary for ex: only 10 and 15 min parameters wes returned to the udnerviwng client
        /// </summary> 
        public async Task<Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>>> GetDataAsync(GetBaseDataRecord requestRecord, bool doUseHistoricalScheduler = false, bool isTimeShiftRelevant = false, bool isStatisticRequest = false, bool isAllowDevideOfEnergy = false, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance = null, SyncInterval syncIntervalToUse = null)
        {
            // Local progress holder with a fresh ID; it is not registered in the request map, so
            // nobody polls it and it only satisfies the worker signature.
            RequestProgress.RequestDataProgress tmpProgress = new RequestProgress.RequestDataProgress(new RequestProgress.RequestDataID(Guid.NewGuid(), 1));
            int numberOfRequestPts = FENROBEXGlobalConfigurations.Instance.MaxNumberOfPoints;
            if (isStatisticRequest)
            {
                // Statistic requests lift the point cap from the configured maximum to a fixed one
                // million points, so the statistics are computed over far denser data than a chart
                // request.
                numberOfRequestPts = MAX_NUMBER_OF_POINTS_FOR_STATISTIC_REQUEST;
            }

            // ConfigureAwait(false) keeps the continuation off the caller's context, which matters
            // because GetData blocks on .Result from a plain thread.
            return await GetDataAsync(requestRecord, numberOfRequestPts, doUseHistoricalScheduler, tmpProgress, isTimeShiftRelevant, isAllowDevideOfEnergy, ILValueFromCompliance, syncIntervalToUse).ConfigureAwait(false);
        }

        /// <summary>
        /// Get Data will handle client request for data from the server DB and Converted into records
        /// if the result of converstion is FilterData return the result data otherwise return registration intant
        /// In case that the request is GetAllData the returned record is AllDataRecord
        /// </summary>
        public FENROBEXRecordBase GetData(GetBaseDataRecord requestRecord, Guid requestID,int recordID, bool doUseHistoricalScheduler, bool isTimeShiftRelevant, bool isAllowDevideOfEnergy, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance = null)
        {
            RequestProgress.RequestDataID dataID = new RequestProgress.RequestDataID(requestID,recordID);
            RequestProgress.RequestDataProgress dataProgress = null;
            // A repeated poll with the same request ID and record ID reuses the running fetch; it
            // either returns the finished result or reports the percent done.
            if (_dataRequestProgress.TryGetValue(dataID, out dataProgress))
            {
                if (dataProgress.Result != null)
                {
                    return dataProgress.Result;
                }
                else
                {
                    // Progress is reported only when it changed since the last poll; otherwise the
                    // call falls through and blocks until the next change or the result.
                    if (dataProgress.IsProgressChangedFromLastRequest)
                    {
                        ConfigurationParameterAndValueContainer progressContainer = new ConfigurationParameterAndValueContainer();
                        progressContainer.AddParamWithValue(StandardConfigurationEnum.ServerCalculationPercent, dataProgress.Progress);
                        InstantConfigurationRecord instantConfigurationRecord = new InstantConfigurationRecord(null, progressContainer);
                        // Cleared so the same percent is not sent twice to the polling client.
                        dataProgress.IsProgressChangedFromLastRequest = false;
                        return instantConfigurationRecord;
                    }
                }
            }
            else
            {
                // First poll for this request ID: register the progress holder before starting the
                // worker so that a repeated poll with the same ID finds it rather than starting a
                // second fetch.
                dataProgress = new RequestProgress.RequestDataProgress(dataID);
                _dataRequestProgress[dataID] = dataProgress;
                Thread requestDataThread = new Thread(new ThreadStart(() =>
                {
                    Thread.CurrentThread.IsBackground = true;
                    Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>> result = GetDataAsync(requestRecord,
                        FENROBEXGlobalConfigurations.Instance.MaxNumberOfPoints,
                        doUseHistoricalScheduler, dataProgress, isTimeShiftRelevant, isAllowDevideOfEnergy, ILValueFromCompliance, null).Result;
                    // Result is set before the event is signalled, so a waiter woken by the event
                    // sees a non-null Result and removes the entry instead of reporting progress
                    // again.
                    dataProgress.Result = result.Item1;
                    dataProgress.WaitEvent.Set();
                }));
                requestDataThread.Start();
            }

            // wait for progress change or result ready
            FENROBEXRecordBase response = WaitForProgressChange(ref dataProgress);

            return response;
        }

        /// <summary>
        /// Wait till change occurs for data progress or result ready
        /// </summary>
        public FENROBEXRecordBase WaitForProgressChange(ref RequestProgress.RequestDataProgress dataProgress)
        {
            //no timeout
            dataProgress.WaitEvent.Wait();

            return GetResponseFromDataProgress(ref dataProgress);
        }

        /// <summary>
        /// Gets the response from data progress either the result or instant configurtion
        /// record with the percent completed
        /// </summary>
        public FENROBEXRecordBase GetResponseFromDataProgress(ref RequestProgress.RequestDataProgress dataProgress)
        {
            if (dataProgress.Result != null)
            {
                // The entry is removed only once the result is handed out, so the same request ID
                // can be polled repeatedly until then; a later poll with that ID starts a new
                // fetch.
                _dataRequestProgress.Remove(dataProgress.ID);
                return dataProgress.Result;
            }
            else
            {
                ConfigurationParameterAndValueContainer progressContainer = new ConfigurationParameterAndValueContainer();
                progressContainer.AddParamWithValue(StandardConfigurationEnum.ServerCalculationPercent, dataProgress.Progress);
                InstantConfigurationRecord instantConfigurationRecord = new InstantConfigurationRecord(null, progressContainer);
                dataProgress.IsProgressChangedFromLastRequest = false;
                return instantConfigurationRecord;
            }
        }

        /// <summary>
        /// Get all the parameters in the client request and separate the waveform parameters.
        /// take them out and calculate the wave values.
        /// Calculate the statistic values of  the rest of the parameters and return a statisticRecord
        /// with all the values
        /// </summary>
        /// <param name="requestRecord"> request record from the client</param>
        /// <param name="isTimeShiftRelevant"> is relevant for iec</param>
        /// <returns> Statistics record with all the values sepreat accoridng to range/bin </returns>
        public async Task<StatisticsRecord> GetStatisticDataAsync(GetStatisticsRecord requestRecord, bool isTimeShiftRelevant)
        {
            List<StatisticsParameterValue> statisticsParamsValue = new List<StatisticsParameterValue>();
            List<StatisticsMeasurementParameter> statParams = requestRecord.Parameters;
            List<StatisticsMeasurementParameter> regularStatisticsParameters = new List<StatisticsMeasurementParameter>();
            List<StandardMeasurementParameter> waveCycStatisticsParameters = new List<StandardMeasurementParameter>();

            // Waveform-cycle parameters go through their own calculation path; everything else,
            // including non-standard parameters, goes to the regular statistics path.
            foreach (var msrPrm in statParams)
            {
                StandardMeasurementParameter standardMeasurementParameter = msrPrm.Parameter as StandardMeasurementParameter;
                if (standardMeasurementParameter != null && standardMeasurementParameter.Group == Group.WAVECYCSTAT)
                {
                    waveCycStatisticsParameters.Add(standardMeasurementParameter);
                }
                else
                {
                    regularStatisticsParameters.Add(msrPrm);
                }
            }

            // the regular statistics parameter calculations
            if (regularStatisticsParameters.Count > 0)
            {
                // Both paths append into the same value list, so the regular results come before
                // the waveform-cycle results in the returned record.
                await LoadStatisticParameterValues(requestRecord, isTimeShiftRelevant, regularStatisticsParameters, statisticsParamsValue);
            }

            if (waveCycStatisticsParameters.Count > 0)
            {
                await SetWaveCycleStatisticsDataStatus(waveCycStatisticsParameters, requestRecord, isTimeShiftRelevant, statisticsParamsValue);
            }

            return new StatisticsRecord(requestRecord.ObjectID, requestRecord.StartTime, requestRecord.EndTime, requestRecord.CalculationType, requestRecord.StatisticMode,
                    requestRecord.AutoDetectRange, requestRecord.AutoRoundRange, requestRecord.IncludeFlaggedData, requestRecord.NumOfRanges, statisticsParamsValue);

        }

        /// <summary>
        /// Debug data will do the action specipired in  debugOperation
        /// </summary>
        public async Task<Tuple<List<bool>, List<string>>> DebugData(FENROBEXLocalComponent localComp, long startTime, long endTime, DebugOperationEnum debugOperation, ConfigurationParameterAndValueContainer container)
        {
            Tuple<List<bool>, List<string>> result = null;
            // Only the 1-minute cross-summary sync check is handled; any other operation returns
            // null.
            switch (debugOperation)
            {
                case DebugOperationEnum.Is1minRegressionCrossSummarySync:
                    {
                        result = await CheckDataTimesSync(localComp, container, startTime, endTime).ConfigureAwait(false);
                    }
                    break;


            }
            return result;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Find the local component of the request and get its data
        /// </summary>
        private async Task<Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>>> GetDataAsync(GetBaseDataRecord requestRecord, int maxNumberOfPointsForRequest, bool doUseHistoricalScheduler, RequestProgress.RequestDataProgress dataProgress, bool isTimeShiftRelevant, bool isAllowDevideOfEnergy, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance = null, SyncInterval syncIntervalToUse = null)
        {
            Guid componentID = requestRecord.ObjectID.Value;
            FENROBEXLocalComponent localComp;
            // The lookup result is not checked; an unknown component ID passes a null component
            // on.
            SolsaVelsManager.Instance.TryGetLocalComponent(componentID, out localComp);

            return await BuildDataRecordAsync(requestRecord, localComp, maxNumberOfPointsForRequest, isTimeShiftRelevant, doUseHistoricalScheduler, isAllowDevideOfEnergy, dataProgress, syncIntervalToUse, ILValueFromCompliance).ConfigureAwait(false);
        }

        private static void ReplaceThreePhasePowerParameters(Dictionary<MeasurementParameterBase, MeasurementParameterBase> powerTriplePhaseParametersToPowerSinglePhase, HashSet<MeasurementParameterBase> powerTriplePhaseParametersList, ref MeasurementParameterAndValuesContainer parmatersContainer)
        {
            // Nothing is done unless there is at least one three-phase to single-phase mapping.
            if (powerTriplePhaseParametersToPowerSinglePhase != null && powerTriplePhaseParametersToPowerSinglePhase.Count > 0)
            {
                MeasurementParameterBase powerSinglePhaseParameter;
                List<MeasurementParameterAndValues> powerSinglePhaseMsrPrmAndVals = new List<MeasurementParameterAndValues>();
                List<MeasurementParameterBase> pwerTriplePhaseParametersGeneratedForCalcOnly = new List<MeasurementParameterBase>();
				
                foreach (MeasurementParameterAndValues msrPrmAndValues in parmatersContainer.GetAllMeasurementsParameterAndValues())
                {
                    if (powerTriplePhaseParametersToPowerSinglePhase.TryGetValue(msrPrmAndValues.MeasurementParameter, out powerSinglePhaseParameter))
                    {
                        // The single-phase entry shares the same value list and status as its
                        // three-phase source.
                        powerSinglePhaseMsrPrmAndVals.Add(new MeasurementParameterAndValues(powerSinglePhaseParameter, msrPrmAndValues.MeasurementValues, msrPrmAndValues.Status));
                        // A three-phase parameter that is not in the requested list was only added
                        // for the calculation, so it is removed after its values are copied to the
                        // single-phase parameter.
                        if (powerTriplePhaseParametersList != null && !powerTriplePhaseParametersList.Contains(msrPrmAndValues.MeasurementParameter))
                        {
                            pwerTriplePhaseParametersGeneratedForCalcOnly.Add(msrPrmAndValues.MeasurementParameter);
                        }
                    }
                }
                // Removals and additions are done after the loop so the container is not modified
                // while it is being enumerated.
                foreach (var powerTriplePhaseParameter in pwerTriplePhaseParametersGeneratedForCalcOnly)
                {
                    parmatersContainer.Remove(powerTriplePhaseParameter);
                }
                foreach (var powerSinglePhaseMsrPrmAndVal in powerSinglePhaseMsrPrmAndVals)
                {
                    parmatersContainer.Add(powerSinglePhaseMsrPrmAndVal);
                }
            }
        }

        /// <summary>
        /// Init list of times / endtimes so when the cycle type parameters will be requested there is chance that there cycle parameters might start with no delay
        /// </summary>
        private async Task<Tuple<List<long>, List<long>>> InitCycleTypeTimeList(FENROBEXLocalComponent localComp, long stratTimeRequest, long endTimeRequest, int whishedPoints, SyncInterval syncInterval, bool doUseHistoricalScheduler, bool isTimeShiftRelevant, long timeShift)
        {
            // cycle types parameters support ds3 sync only -> for visualization we request minutes parameter(same as we support rms parameters)
            Dictionary<StandardMeasurementParameter, bool> paramsToRecalculate = new Dictionary<StandardMeasurementParameter, bool>();
            PartialAggregation initCycleTypeTimePartialAggregation = null;
            List<long> finalResponseTimeList = new List<long>();
            List<long> finalResponseEndTimeList = new List<long>();
            List<MeasurementParameterBase> parametersToInit = new List<MeasurementParameterBase>();
            bool isChangeBackTo3Sec = false;

            // this approach to get the base of the calc base for the intervals that used with 3sec sync - the only intervals that synced with 3sec are ds2 and ds1 base
            //therfore not supporting bigger than 3 sec resolution, we can't get ds2 , ds1 summary synced parameters
            CalculationBase calcBase = GetEqualSyncAndCalcBase.GetCalcBase(syncInterval);
            // Three-second summary sync cannot be requested as such, so the calculation falls back
            // to plain 3-second data and the flag tells the time-list builder to convert back.
            if (calcBase == CalculationBase.ThreeSecSummary)
            {
                isChangeBackTo3Sec = true;
                calcBase = CalculationBase.Seconds3;
            }

            // init the first list with standard frequecny , channel type , because it used in many parameters in tomporal cycle computation
            StandardMeasurementParameter frequencyMsrPrm;
            long startTimeForResolution;
            long endTimeForResolution;
            // Frequency is used as the reference parameter for the cycle times because many
            // temporal cycle calculations depend on it; the channel type is resolved for the
            // requested time range.
            frequencyMsrPrm = new ChannelMeasurementParameter(localComp.GetFrequncyChannelTypeByTime(stratTimeRequest, endTimeRequest, out startTimeForResolution, out endTimeForResolution), Group.FREQ, syncInterval, calcBase, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);

            // 3-second frequency is marked so it is not recalculated.
            if (frequencyMsrPrm.CalcultionBase == CalculationBase.Seconds3)
            {
                paramsToRecalculate[frequencyMsrPrm] = false;
            }
            
            parametersToInit.Add(frequencyMsrPrm);

            List<MathProcessorDataObject> dataObjectList = GetDataObjectList(localComp, stratTimeRequest, endTimeRequest, whishedPoints, paramsToRecalculate, parametersToInit, true, syncInterval);
            TaskScheduler taskScheduler;
            if (doUseHistoricalScheduler)
            {
                taskScheduler = PQTaskScheduler.HistoricalDataMathProcessorCalculateInstance;
            }
            else
            {
                taskScheduler = PQTaskScheduler.DataComposerMathProcessorCalculateInstance;
            }


            MathProcessor.MathProcessor mathProcessor = new FENROBEX.Server.MathProcessor.MathProcessor(taskScheduler, true, true);
            bool isLastDataObject = false;
            Dictionary<StandardMeasurementParameter, long> msrPrmToLastOccuranceMap = new Dictionary<StandardMeasurementParameter, long>();
            int dataObjectIndex = 0;

            // Data objects are processed in order; the last-occurrence map relies on each object
            // following the previous one in time.
            while (dataObjectIndex < dataObjectList.Count)
            {
                MathProcessorDataObject dataObject = dataObjectList[dataObjectIndex];

                if (dataObject.RequestedCalculations.Count == 0)
                {
                    dataObjectIndex++;
                    continue;
                }

                try
                {
                    var mathProcessorResopnse = await mathProcessor.CalculateParametersAsync(dataObject).ConfigureAwait(false);
                    List<Dictionary<StandardMeasurementParameter, IComputedSignal>> results = mathProcessorResopnse.Item2;

                    // there will be not result in tiny data set because the requested parameter is in corouse and no data set will exist
                    if (results.Count != 0 && results[0].Count == 0)
                    {
                        dataObjectIndex++;
                        continue;
                    }

                    List<StandardMeasurementParameter> results1Msr = new List<StandardMeasurementParameter>();
                    if (results.Count != 0)
                    {
                        results1Msr = new List<StandardMeasurementParameter>(results[0].Keys);
                    }

                    Dictionary<StandardMeasurementParameter, bool> paramsWithoutLastDataSample = new Dictionary<StandardMeasurementParameter, bool>();
                    List<StandardMeasurementParameter> keys = new List<StandardMeasurementParameter>();
                    keys.AddRange(results1Msr);
                    for (int i = 0; i < keys.Count; i++)
                    {
                        long lastOccuranceOfTheParamter;
                        // calc just in the first time
                        if (!msrPrmToLastOccuranceMap.TryGetValue(keys[i], out lastOccuranceOfTheParamter))
                        {
                            msrPrmToLastOccuranceMap.Add(keys[i], dataObject.RawData.EndTime.TicksTelroLor);
                            paramsWithoutLastDataSample.Add(keys[i], false);
                        }
                        // just want the gr of for each occurance - (1,2),(3,4) -> ignore 3 => the max distance of params start time and end of the pervios parameter is MIN_DIF_FOR_GAP_IN_PQZ_TICKS
                        else
                        {
                            // Example: previous end at 5,000 ticks and next start at 5,800 is a
                            // delta of 800, within the 1,000-tick limit, so it counts as
                            // continuous; a start at 6,200 counts as a gap.
                            if ((Math.Abs(lastOccuranceOfTheParamter - dataObject.RawData.StartTime.TicksTelroLor)) > MIN_DIF_FOR_GAP_IN_PQZ_TICKS)
                            {
                                // flag the parameter in case that his result is shiftbeased in the data object(data composer only)
                                paramsWithoutLastDataSample[keys[i]] = true;
                            }
                            else
                            {
                                paramsWithoutLastDataSample[keys[i]] = false;
                            }
                            // The end time is always updated, so the next object is compared with
                            // this one whether or not a gap was found.
                            msrPrmToLastOccuranceMap[keys[i]] = dataObject.RawData.EndTime.TicksTelroLor;
                        }
                    }

                    if (dataObjectIndex == dataObjectList.Count - 1)
                    {
                        isLastDataObject = true;
                    }

                    // concat the results to the existing list in case that the measurement parameter is cross summary sync - otherwise replace
                    if (paramsWithoutLastDataSample.Count > 0)
                    {
                        foreach (var calcMsrPrm in paramsWithoutLastDataSample)
                        {
                            StandardMeasurementParameter msrPrmKey = calcMsrPrm.Key;
                            List<long> newResultStartTimeList;
                            List<long> newResultEndTimeList;
                            List<BaseValue> newResultValueList;
                            GetDataAndTimeFromComputedSignalUtility.GetDataAndTimeList(results, msrPrmKey, out newResultStartTimeList, out newResultEndTimeList, out newResultValueList);

                            // only for half cycle parameters -> if it is not the last data object don't take the last sample of cycle because he will repeat in the next data object
                            // if it's the last data object take the last sample of cycle
                            if (calcMsrPrm.Key.CalcultionBase == CalculationBase.HalfCyclesAuxCycles)
                            {
                                // A single half-cycle sample in a non-final object would be
                                // dropped anyway as the repeated last sample, so the object adds
                                // nothing.
                                if (isLastDataObject == false && newResultStartTimeList.Count == 1)
                                {
                                    continue;
                                }
                                List<long> endTimeForHalfCycleInstantValue = new List<long>();
                                // Each half-cycle sample ends where the next one starts, so the
                                // instant values form a continuous series; example: starts 0, 10,
                                // 20 with last end 30 give ends 10, 20, 30.
                                for (int i = 0; i < newResultStartTimeList.Count - 1; i++)
                                {
                                    long startTimeNextSample = newResultStartTimeList[i + 1];
                                    endTimeForHalfCycleInstantValue.Add(startTimeNextSample);
                                }

                                // init the last one too and set the new endTimeList for the calculation
                                endTimeForHalfCycleInstantValue.Add(newResultEndTimeList.Last());
                                newResultEndTimeList = endTimeForHalfCycleInstantValue;

                                // Outside the last object, the final sample is dropped because it
                                // repeats as the first sample of the next object.
                                if (isLastDataObject == false && newResultStartTimeList.Count > 0)
                                {
                                    newResultStartTimeList.RemoveAt(newResultStartTimeList.Count - 1);
                                    newResultEndTimeList.RemoveAt(newResultEndTimeList.Count - 1);
                                }
                            }

                            BaseParametersComposer.UpdateCycleTypeTimeList(syncInterval, newResultStartTimeList, newResultEndTimeList, calcMsrPrm.Value, isLastDataObject,
                                    isChangeBackTo3Sec, stratTimeRequest, endTimeRequest, ref initCycleTypeTimePartialAggregation,
                                    ref finalResponseTimeList, ref finalResponseEndTimeList);
                        }
                    }
                }
                catch
                {

                    // ignores issues
                }
                dataObjectIndex++;
            }

            // in case that the some init the list exist
            if (finalResponseTimeList.Count > 0)
            {
                List<long> newFinalResponseTimeList = new List<long>();
                List<long> newFinalResponseEndTimeList = new List<long>();
                long firstTimeInList = finalResponseTimeList.First();
                // The first interval's length is used as the step for padding both before and
                // after the computed list.
                long firstIntervalTime = finalResponseEndTimeList.First() - firstTimeInList;

                // init the time list some more back in time ,
                if ((firstTimeInList - stratTimeRequest) > firstIntervalTime)
                {
                    // Example: the first time is 25 after the request start with a step of 10,
                    // giving ceil(2.5) = 3 extra points starting 30 before the first time, so the
                    // list begins 5 before the request start.
                    int numOfAdditionalPointsForInitTimeList = (int)Math.Ceiling((double)(firstTimeInList - stratTimeRequest) / firstIntervalTime);
                    long initStartTimeBeforeAllData = firstTimeInList - firstIntervalTime * numOfAdditionalPointsForInitTimeList;
                    for (int addPoints = 0; addPoints < numOfAdditionalPointsForInitTimeList; addPoints++)
                    {
                        newFinalResponseTimeList.Add(initStartTimeBeforeAllData);
                        long endTime = initStartTimeBeforeAllData + firstIntervalTime;
                        newFinalResponseEndTimeList.Add(endTime);
                        initStartTimeBeforeAllData = endTime;
                    }
                    newFinalResponseTimeList.AddRange(finalResponseTimeList);
                    newFinalResponseEndTimeList.AddRange(finalResponseEndTimeList);
                    finalResponseTimeList = newFinalResponseTimeList;
                    finalResponseEndTimeList = newFinalResponseEndTimeList;
                }

                // init the time list some more forward in time until the end of the request
                long lastEndTimeInList = finalResponseEndTimeList.Last();
                if (lastEndTimeInList < endTimeRequest)
                {
                    // The list is padded to at least one step past the request end, so the final
                    // interval covers the end time.
                    while (lastEndTimeInList < endTimeRequest + firstIntervalTime)
                    {
                        finalResponseTimeList.Add(lastEndTimeInList);
                        lastEndTimeInList += firstIntervalTime;
                        finalResponseEndTimeList.Add(lastEndTimeInList);
                    }
                }
            }

            // in case of error return the default Cycle times
            else
            {
                // Fallback when nothing was computed: evenly spaced intervals of the sync length,
                // with seconds converted to nanosecond ticks; a 3-second sync gives a step of
                // 3,000,000,000.
                long cycleType = (long)(syncInterval.TimeIntervalInSec * 1000000000);
                // A request with an end time not after the start yields empty lists.
                for (long i = stratTimeRequest; i < endTimeRequest; i = i + cycleType)
                {
                    finalResponseTimeList.Add(i);
                    long endTime = i + cycleType;
                    finalResponseEndTimeList.Add(endTime);
                }

            }
            // take the timeShift the client need time with the time shift adjusted
            if (isTimeShiftRelevant)
            {
                // Start and end lists have equal length by construction, so both are shifted by
                // the same index.
                for (int i = 0; i < finalResponseTimeList.Count; i++)
                {
                    finalResponseTimeList[i] = finalResponseTimeList[i] - timeShift;
                    finalResponseEndTimeList[i] = finalResponseEndTimeList[i] - timeShift;
                }
            }
            return new Tuple<List<long>, List<long>>(finalResponseTimeList, finalResponseEndTimeList);
        }

        /// <summary>
        /// Updates the data of freq parameters.
        /// </summary>
        /// <param name="startTimeRequest">The start time request.</param>
        /// <param name="endTimeRequest">The end time request.</param>
        /// <param name="localComp">The local component.</param>
        /// <param name="freqParameters">The freq parameters.</param>
        /// <param name="frequencyCBCParameters">The frequency cbc parameters.</param>
        /// <param name="parmatersContainer">The parmaters container.</param>
        private void UpdateDataOfFreqParameters(long startTimeRequest, long endTimeRequest, FENROBEXLocalComponent localComp,
                    List<StandardMeasurementParameter> freqParameters,
                    Dictionary<MeasurementParameterBase, List<StandardMeasurementParameter>> frequencyCBCParameters,
                    ref MeasurementParameterAndValuesContainer parmatersContainer)
        {
            double nominalFrequency = FindNominalFrequency(startTimeRequest, endTimeRequest, localComp);

            // Frequency values are multiplied by 8 only when the nominal frequency is exactly 400
            // Hz.
            if (freqParameters.Count > 0 && nominalFrequency == 400.0)
            {
                foreach (var freqParam in freqParameters)
                {
                    var freqGroupMsrPrmAndValue = parmatersContainer.GetMeasurementValue(freqParam);
                    if (freqGroupMsrPrmAndValue != null)
                    {
                        //CP_FREQUENCY_EN
                        foreach (BaseValue freqGroupVal in freqGroupMsrPrmAndValue.MeasurementValues)
                        {
                            // The cast is not null-checked, so every value here is expected to be
                            // a float value.
                            BaseDataValue<float> freqGroupFloatVal = freqGroupVal as BaseDataValue<float>;
                            freqGroupFloatVal.Value = freqGroupFloatVal.Value * 8;
                        }
                    }
                }
            }

            // update the frequency that we took from the db with the nominal that we can actually calculate from event/parameters values
            if (frequencyCBCParameters.Count > 0)
            {
                Dictionary<MeasurementParameterBase, List<MeasurementParameterAndValues>> msrPrmToReplace = new Dictionary<MeasurementParameterBase, List<MeasurementParameterAndValues>>();
                foreach (MeasurementParameterAndValues msrPrmAndValues in parmatersContainer.GetAllMeasurementsParameterAndValues())
                {
                    List<StandardMeasurementParameter> frequencyCycleType;
                    if (frequencyCBCParameters.TryGetValue(msrPrmAndValues.MeasurementParameter, out frequencyCycleType))
                    {
                        List<MeasurementParameterAndValues> newMsrPrmAndVal = new List<MeasurementParameterAndValues>();
                        // A parameter can be mapped only once; Add throws if the container gives
                        // the same parameter twice.
                        msrPrmToReplace.Add(msrPrmAndValues.MeasurementParameter, newMsrPrmAndVal);
                        foreach (StandardMeasurementParameter msrPrm in frequencyCycleType)
                        {
                            // Each cycle-type parameter shares the same value list as its source,
                            // with status reset to NoInfo.
                            var msrPrmAndValueToInsert = new MeasurementParameterAndValues(msrPrm, msrPrmAndValues.MeasurementValues, PQZStatus.NoInfo);
                            newMsrPrmAndVal.Add(msrPrmAndValueToInsert);
                        }
                    }
                }
                foreach (var msrPrmToReplaceItem in msrPrmToReplace)
                {
                    parmatersContainer.Remove(msrPrmToReplaceItem.Key);
                    foreach (var msrPrmAndVal in msrPrmToReplaceItem.Value)
                    {
                        parmatersContainer.Add(msrPrmAndVal);
                    }
                }

                // A nominal frequency is filled in only where none is already set, so existing
                // nominals are kept.
                foreach (MeasurementParameterBase msrPrm in parmatersContainer.GetAllMeasurementsParameter())
                {
                    if (!msrPrm.Nominal.HasValue)
                    {
                        msrPrm.Nominal = (float)nominalFrequency;
                    }
                }
            }

        }

        #endregion

    }
}
