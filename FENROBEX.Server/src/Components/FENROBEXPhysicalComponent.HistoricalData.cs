/*
 * Builds the parameter lists that drive historical data fetching for a physical component, asks
 * the device gateway which parameters it supports, and returns historical values as per-parameter
 * time ranges. GetMeasuerementParams loads the electrical mapping and the parameter sets from
 * _DAL, expands harmonic ranges, filters them through CheckPrmsInGatewayMap and splits them into
 * numbered parts. It then publishes the result under the data fetcher manager's write lock. With
 * an external database, GetHistoricalData reads base data from the gateway; otherwise it defers to
 * the base class. The gateway caches cleared in ClearGatewayPrmsCache include the originals map
 * that GetMeasuerementParams fills.
 */
using Common.Logging;
using MathNet.Numerics.LinearAlgebra.Double;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using System.Data.SQLite;

#pragma warning disable 618

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Sends the gateway the parameter codes and the real-time flag and returns the gateway's
        /// answer unchanged. An IEC61850 gateway is queried without opening a connection and also
        /// receives the component GUID as InstanceName. Any other gateway gets the full
        /// OperationRequest with software simulation marked valid.
        /// </summary>
        private ConfigurationParameterAndValueContainer IsParamSupportedInGatewayMapping(List<MeasurementParameterBase> originalParams, bool isRealTimeParameters)
        {
            ConfigurationParameterAndValueContainer orgConfigCont = new ConfigurationParameterAndValueContainer();

            // Codes are added in the order of originalParams, so a gateway reply that is matched
            // by position lines up with the input list.
            ListValuesContainer<string> prmsNames = new ListValuesContainer<string>();
            foreach (var param in originalParams)
            {
                prmsNames.Add(param.BuidCodeFromParameter());
            }

            FENROBEXValue<ListValuesContainer<string>> orgPrmsNames = new FENROBEXValue<ListValuesContainer<string>>(prmsNames, FENROBEXType.VSTRING);

            orgConfigCont.Add(StandardConfigurationEnum.OriginalParameterList, orgPrmsNames);

            orgConfigCont.Add(StandardConfigurationEnum.IsMeasurementRealTime, new FENROBEXValue<Boolean>(isRealTimeParameters, FENROBEXType.BOOL));

            bool isSoftwareSimulationMeasurementValid = true;
            ConfigurationParameterAndValueContainer suppMappingRes = null;
            if (!DeviceGateway.IsIEC61850Gateway())
            {
                suppMappingRes = DeviceGateway.OperationRequest(OperationType.IsParamSupportedInGateway, orgConfigCont, isSoftwareSimulationMeasurementValid, isRealTimeParameters);
            }
            else
            {
                orgConfigCont.AddParamWithValue(StandardConfigurationEnum.InstanceName, CompGuid.ToString());
                suppMappingRes = DeviceGateway.OperationRequestWithoutOpenConnection(OperationType.IsParamSupportedInGateway, orgConfigCont);
            }

            return suppMappingRes;
        }

        /// <summary>
        /// Empties all three gateway mapping caches together so that none of them keeps entries
        /// that the others no longer have.
        /// </summary>
        private void ClearGatewayPrmsCache()
        {
            RequestedParamToSupportedParam.Clear();
            NotSupportedParametersForInstanceData.Clear();
            ConvertedParamsToOriginalsMap.Clear();
        }

        /// <summary>
        /// When the operation configuration asks to fill a historical time gap, a system event is
        /// raised before the recalculation starts. After that, the same arguments are passed to
        /// DoRecalculateDataForResolution1 in every case.
        /// </summary>
        public override void RecalculateDataForResolution1(long startTime, long endTime, bool isResolution1Recalc, bool isEventRecalc, bool isComplianceRecalc, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            bool isFillHistoricalDataTimeGap;
            operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.IsFillHistoricalDataTimeGap, out isFillHistoricalDataTimeGap);

            if (isFillHistoricalDataTimeGap)
            {
                var fillHistoricalDataTimeGapSystemEvent = new SystemEvent(_compID, EventClass.FENROBEX010201, (PQZDateTime.UtcNowTelroLor), operationConfiguration, 30);

                // The event is raised to listeners through the event manager but is not written to
                // the database.
                fillHistoricalDataTimeGapSystemEvent.StoreEventToDB = false;

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(fillHistoricalDataTimeGapSystemEvent);
            }

            DoRecalculateDataForResolution1(startTime, endTime, isResolution1Recalc, isEventRecalc, isComplianceRecalc, operationConfiguration);
        }

        /// <summary>
        /// Delegates to the data access layer, which returns parallel lists of overlap start and
        /// end ticks.
        /// </summary>
        protected override void GetSyncedOverlapedTimeForResolution1(long startTime, long endTime,
            out List<long> overlapStartTimeList, out List<long> overlapEndTimeList)
        {
            _DAL.GetSyncedOverlapedTimeForResolution1(startTime, endTime, out overlapStartTimeList, out overlapEndTimeList);
        }

        #region GetHistoricalData OverrideCode

        /// <summary>
        /// Gets the specified instance historical data.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="parameterList">The parameter list.</param>
        public override Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> GetHistoricalData<T>(long startTime, long endTime, List<MeasurementParameterBase> parameterList)
        {
            // With an external database the values come straight from the gateway as base data
            // records. Each record's timestamps become start/end tick ranges that are shared by
            // every parameter in that record.
            if (_isExternalDB)
            {
                Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> resData = new Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>>();
                List<BaseDataRecord> templateBaseDataList = DeviceGateway.GetBaseData(startTime, endTime, parameterList, CalculationTypeEnum.Calculate);
                foreach (BaseDataRecord baseDataRecord in templateBaseDataList)
                {
                    List<long> startTimeList = new List<long>();
                    List<long> endTimeList = new List<long>();
                    // Records without measurements are skipped. The first measurement's sync
                    // interval decides how all ranges in the record are built.
                    if (baseDataRecord.MeasurementContainer.Count > 0)
                    {
                        if (baseDataRecord.MeasurementContainer[0].SyncInterval.SyncIntervalEnum != IntervalSynchronized.ContinuityOfActualSingleValues)
                        {
                            // Fixed-interval data gets ranges of exactly one interval. Example:
                            // timestamps 10:00 and 10:10 with a 600 s interval give the ranges
                            // 10:00–10:10 and 10:10–10:20.
                            double intervalLength = baseDataRecord.MeasurementContainer[0].SyncInterval.TimeIntervalInSec;
                            for (int i = 0; i < baseDataRecord.DataTimeStamps.Count; i++)
                            {
                                startTimeList.Add(baseDataRecord.DataTimeStamps[i].TicksTelroLor);
                                endTimeList.Add((baseDataRecord.DataTimeStamps[i] + PQZTimeSpan.FromSeconds(intervalLength)).TicksTelroLor);
                            }
                        }
                        else
                        {
                            // For continuous single values the longest gap that still counts as
                            // continuous comes from the gateway's last
                            // MaxDistanceBetweenSingleValuesDataInSec configuration, read once per
                            // record.
                            long maxDistanceBetweenDataInSec = (DeviceGateway.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MaxDistanceBetweenSingleValuesDataInSec)).ConfigurationValue as FENROBEXValue<long>).Value;

                            for (int i = 0; i < baseDataRecord.DataTimeStamps.Count; i++)
                            {
                                long startTimeTicks = baseDataRecord.DataTimeStamps[i].TicksTelroLor;
                                // The maximum distance is converted to ticks by adding it to the
                                // timestamp and subtracting, so the tick arithmetic of the PQZ
                                // types is used.
                                long maxDistanceBetweenDataInTicks = (baseDataRecord.DataTimeStamps[i] + PQZTimeSpan.FromSeconds(maxDistanceBetweenDataInSec)).TicksTelroLor - startTimeTicks;
                                long endTimeTicks = 0;
                                // A range ends at the next timestamp when that one is closer than
                                // the maximum distance; otherwise it is capped at start plus the
                                // maximum distance. Example with 60 s and samples at t, t+30 s,
                                // t+200 s: the ranges are t–t+30 and t+30–t+90.
                                if ((i + 1) < baseDataRecord.DataTimeStamps.Count)
                                {
                                    if (baseDataRecord.DataTimeStamps[i + 1].TicksTelroLor - baseDataRecord.DataTimeStamps[i].TicksTelroLor < maxDistanceBetweenDataInTicks)
                                        endTimeTicks = baseDataRecord.DataTimeStamps[i + 1].TicksTelroLor;
                                    else
                                        endTimeTicks = startTimeTicks + maxDistanceBetweenDataInTicks;
                                }
                                else if (1 < baseDataRecord.DataTimeStamps.Count)
                                {
                                    long distanceDiff = (endTimeList.Last()) - (startTimeList.Last());
                                    endTimeTicks = startTimeTicks + distanceDiff;
                                }
                                else
                                {
                                    // A lone timestamp gets a range of the full maximum distance.
                                    endTimeTicks = baseDataRecord.DataTimeStamps[i].TicksTelroLor + maxDistanceBetweenDataInTicks;
                                }

                                startTimeList.Add(baseDataRecord.DataTimeStamps[i].TicksTelroLor);
                                endTimeList.Add(endTimeTicks);
                            }
                        }

                        var prmAndRes = baseDataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues();
                        foreach (var prmAndVal in prmAndRes)
                        {
                            // The cast to BaseDataValue<T> throws InvalidCastException if the
                            // stored values are not of type T.
                            var res = new ParameterDataAndTimeRange<T>(startTimeList, endTimeList);
                            for (int i = 0; i < prmAndVal.MeasurementValues.Count; i++)
                                res.HistoricalDataList.Add(((BaseDataValue<T>)(prmAndVal.MeasurementValues[i])).Value);

                            ParameterDataAndTimeRange<T> existingData;
                            // A parameter that appears in several records is merged by appending
                            // that record's ranges and values to the first entry, in record order.
                            if (!resData.TryGetValue(prmAndVal.MeasurementParameter, out existingData))
                            {
                                resData.Add(prmAndVal.MeasurementParameter, res);
                            }
                            else
                            {
                                existingData.StartTimeList.AddRange(startTimeList);
                                existingData.EndTimeList.AddRange(endTimeList);
                                existingData.HistoricalDataList.AddRange(res.HistoricalDataList);
                            }

                        }
                    }
                }

                return resData;

            }
            else
            {
                return base.GetHistoricalData<T>(startTime, endTime, parameterList);
            }
                    
        }

        public PQZDateTime GetHistoricalDataLastTimeInInterval(float timeInterval, FetchTypeEnum fetchingType)
        {
            return _DAL.GetHistoricalDataLastTimeInInterval(timeInterval, fetchingType);
        }

        public void InsertHistoricalDataLastTimeInInterval(float timeInterval, long lastTimeInInterval, FetchTypeEnum fetchingType)
        {
            _DAL.InsertHistoricalDataLastTimeInInterval(timeInterval, lastTimeInInterval, fetchingType);
        }

        public long GetMinLastFetchHistoricalTime(List<FetchTypeEnum> fetchingTypeList)
        {
            return _DAL.GetMinLastFetchHistoricalTime(fetchingTypeList);
        }

        #endregion

        /// <summary>
        /// Builds the fetch requests for one interval and sync type and stores them as either the
        /// default or the refetch set, depending on isRecalc. loadConfStartTimeInTicks and
        /// loadConfEndTimeInTicks select the time range of electrical mapping that _DAL uses.
        /// </summary>
        public void GetMeasuerementParams(float prmInterval, IntervalSynchronized syncEnum, bool isRecalc, List<Group> groupList,
            List<CalculationBase> calcBaseList, out Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> historicalDataParams, 
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill, 
            long loadConfStartTimeInTicks = 0, long loadConfEndTimeInTicks = 0)
        {
            historicalDataParams = null;
            msrPrmSetForInitSyncUtill = null;

            HashSet<MeasurementParameterBase> preFilltSet = null;
            Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> neededForSyncToMapping = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
            Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> newPostParamsToMap = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
            HashSet<MeasurementParameterBase> preFilltSetForInit = null;

            historicalDataParams = new Dictionary<FetchParametersInfo, List<MeasurementParameterBase>>();

            Dictionary<uint, ChannelTypeEnum> measurementLoggerMapping = null;
            Dictionary<uint, uint> deviceTypeMapping = null;
            List<uint> divisionDevices = null;
            List<uint> newDivisionDevice = null;
            Dictionary<uint, TopologyEnum> channelTypeMapping = null;

            _DAL.GetElectricalMappingInTimeRange(loadConfStartTimeInTicks, loadConfEndTimeInTicks, out measurementLoggerMapping, out deviceTypeMapping, out channelTypeMapping, out divisionDevices, out newDivisionDevice);

            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> prmsInfoForDataFetching = null;

            // Without groups, _DAL chooses the parameters from the mapping alone. With groups, the
            // selection is narrowed by the groups and calculation bases.
            if (groupList == null || groupList.Count == 0)
                prmsInfoForDataFetching = _DAL.GetHistoricalMeasuerementParams(measurementLoggerMapping, newDivisionDevice, channelTypeMapping,
                                            deviceTypeMapping, prmInterval, syncEnum, out msrPrmSetForInitSyncUtill);
            else
                prmsInfoForDataFetching = _DAL.GetHistoricalMeasuerementParams(measurementLoggerMapping, newDivisionDevice, channelTypeMapping,
                                            deviceTypeMapping, prmInterval, syncEnum, groupList,
                                            calcBaseList, out msrPrmSetForInitSyncUtill);

            foreach (var keyValPair in prmsInfoForDataFetching)
            {
                var prmsFetchInfo = keyValPair.Key;
                var prmsToAddForInfo = new List<MeasurementParameterBase>();

                foreach (var prm in keyValPair.Value)
                {
                    // For the G5 unit type the group is rewritten in place on the parameter object
                    // itself. Each group check matches at most once because none of the target
                    // groups is tested afterwards. Harmonics becomes individual values covering
                    // harmonics 1 to 50.
                    if(this.UnitType == "G5")
                    {
                        var cast = prm as StandardMeasurementParameter;
                        if (cast != null)
                        {
                            if(cast.Group == Group.IndividualHarmonicCurrentFlickerAnalysis)
                            {
                                cast.Group = Group.IndividualActualSingleValues;
                            }

                            if(cast.Group == Group.HarmonicCurrentFlickerAnalysis)
                            {
                                cast.Group = Group.ActualSingleValuesAndVariation;
                            }

                            if(cast.Group == Group.Harmonics)
                            {
                                cast.Group = Group.IndividualActualSingleValues;
                                cast.MinimumHarmonicNum = 1;
                                cast.MaximumHarmonicNum = 50;
                            }
                        }
                    }

                    // A harmonic range is expanded into one clone per harmonic with the range
                    // cleared. Example: harmonics 2 to 5 give four parameters, and the G5 remap
                    // above gives fifty. Parameters without a range are kept as they are.
                    if (prm.MinimumHarmonicNum != null)
                    {
                        for (int i = (int)prm.MinimumHarmonicNum; i <= prm.MaximumHarmonicNum.Value; i++)
                        {
                            var paramCloned = prm.CloneWithDiffrentHarmonic(i) as MeasurementParameterBase;

                            paramCloned.MinimumHarmonicNum = null;
                            paramCloned.MaximumHarmonicNum = null;

                            prmsToAddForInfo.Add(paramCloned);
                        }
                    }
                    else
                        prmsToAddForInfo.Add(prm);
                }
                // In the G5 energy case every expanded parameter is changed in place to a
                // continuous, Max-based energy quantity before the gateway check.
                if (UnitType == "G5" && prmsFetchInfo.SyncCase == SyncCasesEnum.EnergyCase)
                {
                    foreach (var prm in prmsToAddForInfo)
                    {
                        prm.SyncInterval = new SyncInterval(IntervalSynchronized.ContinuityOfActualSingleValues);
                        prm.CalcultionBase = CalculationBase.Max;
                        prm.Quantity = QuantityEnum.Energy;
                    }
                }

                // Only the parameters that CheckPrmsInGatewayMap returns in preFilltSet are
                // fetched. neededForSyncToMapping and newPostParamsToMap are passed by ref, so
                // they keep growing across all fetch infos of this call.
                CheckPrmsInGatewayMap(prmsToAddForInfo, false, out preFilltSet, ref neededForSyncToMapping, out preFilltSetForInit, ref newPostParamsToMap);

                int currPartNum = 0;
                List<MeasurementParameterBase> prmsForDataFetching = preFilltSet.ToList();

                // Splits the list into parts of at most the maximum request size. Example with a
                // limit of 100 and 250 parameters: three parts numbered 0 to 2 holding 100, 100
                // and 50. An empty list gives zero parts and no entries.
                int totalNumOfParts = (int)Math.Ceiling((prmsForDataFetching.Count) / (double)MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST);
                int indexOfPrm;
                for (indexOfPrm = 0; indexOfPrm < prmsForDataFetching.Count; )
                {
                    // Each part gets its own copy of the fetch info, marked as differing by part
                    // number, so the parts remain separate dictionary keys.
                    FetchParametersInfo fetchInfo = new FetchParametersInfo(keyValPair.Key);
                    fetchInfo.IsInfoIsDifferentDueToPartNum = true;
                    fetchInfo.PartNum = currPartNum;
                    fetchInfo.TotalNumOfParts = totalNumOfParts;
                    List<MeasurementParameterBase> prmListForSingleFetch = null;
                    int remainingParamsInList = (prmsForDataFetching.Count - indexOfPrm);
                    if (MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST <= remainingParamsInList)
                    {
                        prmListForSingleFetch = new List<MeasurementParameterBase>(MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST);
                        prmListForSingleFetch.AddRange(prmsForDataFetching.GetRange(indexOfPrm, MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST));
                        indexOfPrm += MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST;
                    }
                    else
                    {
                        prmListForSingleFetch = new List<MeasurementParameterBase>(remainingParamsInList);
                        prmListForSingleFetch.AddRange(prmsForDataFetching.GetRange(indexOfPrm, remainingParamsInList));
                        indexOfPrm += remainingParamsInList;
                    }

                    historicalDataParams[fetchInfo] = prmListForSingleFetch;
                    currPartNum++;
                }

                // TryAdd keeps an existing mapping for a key, so earlier originals are never
                // overwritten. Repeating this loop for each fetch info only adds keys that are
                // new.
                foreach (var keyValPairToAdd in neededForSyncToMapping)
                    ConvertedParamsToOriginalsMap.TryAdd(keyValPairToAdd.Key, keyValPairToAdd.Value);
            }

            // The stored parameter sets are replaced under the manager's write lock. The property
            // is copied to a local, updated by ref and then assigned back, because a property
            // cannot be passed by ref.
            FENROBEXDataFetcherManager.Instance.historicalDataPrmsLock.EnterWriteLock();
            try
            {
                if (!isRecalc)
                {
                    var instPrmDataDefaultInfoCopy = this.HistoricalDataParams;
                    LoadPrmsToHistoricalPrmsFetch(ref instPrmDataDefaultInfoCopy, prmInterval, syncEnum, historicalDataParams);
                    this.HistoricalDataParams = instPrmDataDefaultInfoCopy;
                }
                else
                {
                    var instPrmDataRefetchInfoCopy = this.HistoricalRefetchDataParams;
                    LoadPrmsToHistoricalPrmsFetch(ref instPrmDataRefetchInfoCopy, prmInterval, syncEnum, historicalDataParams); 
                    this.HistoricalRefetchDataParams = instPrmDataRefetchInfoCopy;
                }
            }
            finally
            {
                FENROBEXDataFetcherManager.Instance.historicalDataPrmsLock.ExitWriteLock();
            }
        }
    }
}
