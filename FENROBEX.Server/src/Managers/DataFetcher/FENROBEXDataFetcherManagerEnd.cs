/*
 * Finishes each part of a historical data fetch for a physical component and works out the time
 * window of the next fetch request. When a part completes, FinishHandleHistoricalData removes the
 * pending request from the shared request map. On the final part it either advances the
 * component's fetch times and may start historical calculation, or, in refetch mode, records the
 * refetched end time and marks matching groups finished. It then sends the next part's records or
 * clears the fetching flag. BuildFirstHistoricalStartAndEndTimeRequest clamps a window to limits,
 * aligns it to the fetch interval and cuts it at the next electrical configuration change taken
 * from the sorted times that GetElectricalConfsChangedTime builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZIP;

using FENROBEX.PQZxml;

using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.DataFetcher.Enum;

using TelroLor;
using FENROBEX.Service;
using FENROBEX.Server.Managers.HistoryCalc;

namespace FENROBEX.Server.Managers.DataFetcher
{
    /// <summary>
    /// Manager that responsible to handle data requests (Send and recieve data requests)
    /// </summary>
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        /// <summary>
        /// Completion handler for one part of a historical request; all of its work is inside the
        /// Success check, so for any other status the entry stays in
        /// _requestIDToHistoricalDataRequest and no follow-up request is sent.
        /// </summary>
        private void FinishHandleHistoricalData(Guid compGuid, Guid requestID, FENROBEXDataManager.DataManagerHandleStatus status)
        {
            if (status == FENROBEXDataManager.DataManagerHandleStatus.Success)
            {
                FetchParametersInfo fetchParametersInfo;
                List<GetBaseDataRecord> getBaseDataRecordList;
                long lastBaseEndTime;
                // The three reads and the removal happen under one write lock so no other thread
                // can see or take the same entry halfway; the indexer throws if requestID is no
                // longer in the map.
                _historicalDataRequestLock.EnterWriteLock();
                try
                {
                    getBaseDataRecordList = _requestIDToHistoricalDataRequest[requestID].GetBaseDataRecordList;
                    lastBaseEndTime = _requestIDToHistoricalDataRequest[requestID].LastRequestEnd;
                    fetchParametersInfo = _requestIDToHistoricalDataRequest[requestID].RequestTimeInterval;
                    _requestIDToHistoricalDataRequest.Remove(requestID);
                }
                finally
                {
                    _historicalDataRequestLock.ExitWriteLock();
                }
                // The flag is cleared before the info is reused for the next part or passed to the
                // calculation and update helpers.
                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;

                FENROBEXPhysicalComponent comp = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                // Calculation and end-time bookkeeping only run when an end time was recorded
                // (non-zero) and this info reports its last part; earlier parts skip straight to
                // sending the next part.
                if (lastBaseEndTime != 0 && fetchParametersInfo.IsLastPart()) //表示是拿到了请求回来的所有数据
                {
                    if (!comp.DataFetchInfo.IsRefetchMode)
                    {
                        #region Not Refetch Mode
                        // A null record list means no further part will be requested for this
                        // interval, so the finish is logged as information.
                        if (getBaseDataRecordList == null)
                        {
                            WriteMessageLog(string.Format("Data Fetcher - Finish FinishHandleHistoricalData intervalTime {0}, compGuid: {1}",
                                                            fetchParametersInfo.FetchIntervalInSeconds, comp.CompGuid), EventLogEntryType.Information);
                        }

                        // Moves the end time back by one fetch interval so the next fetch asks for
                        // the last sample again; with a 900-second interval the end time drops by
                        // 900 seconds' worth of ticks, and the flag is cleared so this happens
                        // once.
                        if (fetchParametersInfo.IsNeedToAskLastSampleAgain)
                        {
                            lastBaseEndTime -= PQZTimeSpan.FromSeconds(fetchParametersInfo.FetchIntervalInSeconds).TicksTelroLor;
                            fetchParametersInfo.IsNeedToAskLastSampleAgain = false;
                        }

                        {
                            long binaryEndTime = comp.DataTimeFromPushedFile.TicksTelroLor;
                            // Binary case: the pushed file's data time falls inside what has now
                            // been fetched and is newer than the last time that started a
                            // calculation, so calculation can run up to the binary end time.
                            if (binaryEndTime <= lastBaseEndTime && comp.LastDataTimeUpdateFetchToStartHistoricalCalc < binaryEndTime)
                            {
                                TryToStartHistoricalCalcAfterNewBinaryArrived(comp, lastBaseEndTime, binaryEndTime, fetchParametersInfo, false);
                            }
                            else if (comp.LastTimeTryingToInsertCalcBinaryCase + MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA_BINARY_EXISTS < PQZDateTime.UtcNowTelroLor)
                            {
                                // Advances the attempt timestamp by only four seconds rather than
                                // setting it to now, so the throttle comparison above keeps
                                // measuring from the older stored value.
                                comp.LastTimeTryingToInsertCalcBinaryCase += PQZTimeSpan.FromSeconds(4);

                                {
                                    // Reads the component's special configuration holding the
                                    // current data sample time; calculation starts only when that
                                    // value is a date-time and is later than the last time that
                                    // triggered a calculation.
                                    StandardConfiguration stdConfiguration = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CALC_CURRENT_DATA_SAMPLE_TIME_TICKS);
                                    ConfigurationParameterAndValue confParam;
                                    comp.TryGetSpecialConfiguration(stdConfiguration, Guid.Empty, out confParam);
                                    if (confParam.ConfigurationValue != null)
                                    {
                                        FENROBEXValue<PQZDateTime> configurationValue = confParam.ConfigurationValue as FENROBEXValue<PQZDateTime>;
                                        if (configurationValue != null)
                                        {
                                            PQZDateTime startCalcAfter15MinWithSec5To10 = configurationValue.Value;
                                            long startCalcAfter15MinWithSec5To10Long = startCalcAfter15MinWithSec5To10.TicksTelroLor;
                                            if (comp.LastDataTimeUpdateFetchToStartHistoricalCalc < startCalcAfter15MinWithSec5To10Long)
                                            {
                                                TryToStartHistoricalCalcAfterNewBinaryArrived(comp, lastBaseEndTime, startCalcAfter15MinWithSec5To10Long,
                                                                                                fetchParametersInfo, true);
                                            }
                                        }
                                    }
                                }
                            }

                            // Independent of the binary cases above, a general calculation start
                            // is attempted when the general-case throttle period has elapsed since
                            // the last attempt.
                            if (comp.LastTimeTryingToInsertCalcGeneralCase + MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA < PQZDateTime.UtcNowTelroLor)
                            {
                                TryToStartHistoricalCalcAfterWaitingSomeTime(comp);
                            }

                            // Stores the new end time for this interval so the next request for it
                            // starts where this fetch ended.
                            UpdateLastFetchingTimeForHistoricalInterval(comp, fetchParametersInfo, lastBaseEndTime);
                        }
                        #endregion
                    }
                    else //Refetch mode
                    {
                        #region Refetch Mode
                        // Starting from long.MaxValue, the loop finds the earliest refetched end
                        // time across all intervals; with ends of 10:00 and 09:45 the record start
                        // time for calculation becomes 09:45, so no interval is calculated past
                        // what it has actually refetched.
                        long minimumTimeThatRefetched = long.MaxValue;
                        comp.LastHistoricalRefetchDataEndTime[fetchParametersInfo] = lastBaseEndTime;
                        foreach (var refetchEndTimeItem in comp.LastHistoricalRefetchDataEndTime)
                        {
                            if (refetchEndTimeItem.Value < minimumTimeThatRefetched)
                                minimumTimeThatRefetched = refetchEndTimeItem.Value;
                        }
                        comp.UpdateRecordStartTimeForCalculation(minimumTimeThatRefetched, FENROBEXHistoryCalcManager.RESOLUTION_OF_REFETCH, comp.RefetchGroupNum);

                        // When this part marks the end of refetching, every refetch key with the
                        // same sync case, interval and interval sync is flagged finished, whatever
                        // its part number.
                        if (fetchParametersInfo.IsMarkFinishedRefetch)
                        {
                            fetchParametersInfo.IsFinishedRefetch = true;

                            historicalDataPrmsLock.EnterWriteLock();
                            try
                            {
                                var refetchArrayGroup = comp.HistoricalRefetchDataParams.Where(fetc => {
                                    return fetc.Key.SyncCase == fetchParametersInfo.SyncCase
                                        && fetc.Key.FetchIntervalInSeconds == fetchParametersInfo.FetchIntervalInSeconds
                                        && fetc.Key.IntervalSync == fetchParametersInfo.IntervalSync;
                                });
                                if (refetchArrayGroup != null)
                                {
                                    foreach (var refetch in refetchArrayGroup)
                                        refetch.Key.IsFinishedRefetch = true; 
                                }
                            }
                            finally
                            {
                                historicalDataPrmsLock.ExitWriteLock();
                            }
                        }
                        #endregion
                    }
                }

                // A next part is requested only while records remain, the component is not asked
                // to stop, the service is not stopping and the data manager still accepts tasks
                // for the component; otherwise the fetching flag is cleared.
                if((getBaseDataRecordList != null)
                    && !comp.IsNeedToStopHistoricalDataFetch
                    && (_serviceStatus != FENROBEXServiceStatusEnum.Stopping)
                    && FENROBEXDataManager.Instance.IsComponentCanInsertTask(compGuid))
                {
                    // The follow-up request gets a fresh ID and carries every remaining base data
                    // record from the finished part.
                    FENROBEXRequest secondRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    foreach (GetBaseDataRecord rec in getBaseDataRecordList)
                        secondRequest.AddRecord(rec);

                    // The part number is advanced before the info is registered, so the response
                    // to this request is handled as the next part.
                    fetchParametersInfo.UpdatePartNum();
                    SentRequestItem sentRequestItem = new SentRequestItem(secondRequest);
                    // The request and its interval info are registered before sending so the
                    // response handler can find both by request ID; Add throws if the ID were
                    // already present.
                    _sentRequestsLock.EnterWriteLock();
                    try
                    {
                        _sentRequests.Add(secondRequest.ID, sentRequestItem);
                        _reqIDToTimeInterval.Add(secondRequest.ID, fetchParametersInfo);
                    }
                    finally
                    {
                        _sentRequestsLock.ExitWriteLock();
                    }

                    if (comp != null)
                    {
                        try
                        {
                            // Blocks the calling thread for TIME_BETWEEN_BASE_DATA_REQUESTS before
                            // each follow-up send, spacing consecutive base data requests to the
                            // same component.
                            Thread.Sleep((int)TIME_BETWEEN_BASE_DATA_REQUESTS.TotalMilliseconds);
                            SendRequestAsync(comp, secondRequest, 1);
                        }
                        catch (Exception e)
                        {
                            // On a send failure the error is logged, a warning event carrying the
                            // exception message is raised and stored, and the interval is marked
                            // as finished fetching so it does not stay in the fetching state.
                            WriteMessageLog(string.Format("Data Fetcher - FinishHandleHistoricalData intervalTime {0}, compGuid: {1}, ex: {2}",
                                        fetchParametersInfo.FetchIntervalInSeconds, comp.CompGuid, e), EventLogEntryType.Error);
                            SystemEvent sysEvent = new SystemEvent(comp.CompGuid, EventClass.TrayAssemblyFailed, PQZDateTime.UtcNowTelroLor, new List<String>() { e.Message },
                                (byte)EventSeverity.Warning, String.Empty, "", "", "", EventStatusEnum.Initial);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEvent);
                            UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, comp);
                        }
                    }
                }
                else
                {
                    UpdateIsComponentFetchingHistoricalData(comp, fetchParametersInfo, false);
                }
            }
        }

        /// <summary>
        /// Serializes the records container to an XML message and stores it, prefixed with the
        /// request ID, as an informational system event under PARAMS_TO_HANDLE_IN_BASE_DATA.
        /// </summary>
        private static void SaveReqResToLog(FENROBEXPhysicalComponent localComp, FENROBEXRecordsContainer container, Guid requestID, EventClass eventClass)
        {
            string message = PQZxmlWriter.WriteMessage(container, true);

            ConfigurationParameterAndValueContainer eventParams = new ConfigurationParameterAndValueContainer();
            FENROBEXValue<ListValuesContainer<string>> confValue = 
                new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { "ID: " + requestID + ", ", message }, FENROBEXType.VSTRING);
            eventParams.Add(StandardConfigurationEnum.PARAMS_TO_HANDLE_IN_BASE_DATA, confValue);

            SystemEvent evt = new SystemEvent(localComp.CompGuid, eventClass, PQZDateTime.UtcNowTelroLor, eventParams, 
                                                        (byte)EventSeverity.Info, String.Empty, "", "", "", EventStatusEnum.Initial);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
        }

        /// <summary>
        /// Computes the first request window for one fetch interval and returns false when there is
        /// nothing to request; the out times are aligned by SyncRequestTime and also record the new
        /// end time in the component's last-end-time dictionaries.
        /// </summary>
        private bool BuildFirstHistoricalStartAndEndTimeRequest(FENROBEXPhysicalComponent comp, SyncInterval syncInterval, long lastHistoricalDataTime,
            long maxRequestDurationForHistoricalData, long limitStartTime, long limitEndTime, FetchParametersInfo fetchParametersInfo,
            out long reqSyncStartTime, out long reqSyncEndTime)
        {
            bool isNeedToMakeRequest = true;

            // The MaxValue sentinel yields the fixed window 0 to 1 and takes the first electrical
            // configuration change time, throwing if that list is empty.
            if (lastHistoricalDataTime == PQZDateTime.MaxValue.TicksTelroLor) //In this case only one event is insert
            {
                reqSyncStartTime = 0;
                reqSyncEndTime = 1;
                fetchParametersInfo.LastElectricalConfTime = comp.ElectricalConfsChangedTime.First();
            }
            else
            {
                UpdateLastElectricalConfTimeIfNeeded(comp, lastHistoricalDataTime, fetchParametersInfo);

                // The window starts at the last fetched time and spans at most
                // maxRequestDurationForHistoricalData before any clamping.
                long reqStartTime = lastHistoricalDataTime;
                long reqEndTime = reqStartTime + maxRequestDurationForHistoricalData;
                List<long> electricalConfsChangedTime;

                if (!comp.DataFetchInfo.IsRefetchMode)
                {
                    historicalDataPrmsLock.EnterWriteLock();
                    try
                    {
                        comp.LastHistoricalDataEndTime[fetchParametersInfo] = lastHistoricalDataTime;
                    }
                    finally
                    {
                        historicalDataPrmsLock.ExitWriteLock();
                    }
                    electricalConfsChangedTime = comp.ElectricalConfsChangedTime;

                    // Clamping example: last time 80, limits 100 to 120, duration 50 gives start
                    // 100 and end 150 cut to 120; a start at or past the limit end means no
                    // request, and a window running past the limit end is cut to it.
                    if (reqStartTime < limitStartTime)
                    {
                        reqStartTime = limitStartTime;
                        reqEndTime = reqStartTime + maxRequestDurationForHistoricalData;
                        if (reqEndTime > limitEndTime)
                            reqEndTime = limitEndTime;
                    }
                    else if (reqStartTime >= limitEndTime)
                    {
                        isNeedToMakeRequest = false;
                    }
                    else if (reqEndTime > limitEndTime)
                    {
                        reqEndTime = limitEndTime;
                    }
                }
                else
                {
                    // In refetch mode the limits are ignored; the window is only cut at the
                    // refetch end time, and the refetch-specific change times are used for the
                    // configuration cut.
                    comp.LastHistoricalRefetchDataEndTime[fetchParametersInfo] = lastHistoricalDataTime;
                    electricalConfsChangedTime = comp.ElectricalConfsChangedTimeForRefetch;
                    if (comp.DataFetchInfo.RefetchEndTimeInTicks < reqEndTime)
                        reqEndTime = comp.DataFetchInfo.RefetchEndTimeInTicks;
                }

                // After BiggerThanCurTimeCase adjusts the end time, an end at or before the start
                // leaves no data to request.
                reqEndTime = BiggerThanCurTimeCase(reqEndTime);
                if (reqEndTime <= reqStartTime)
                    isNeedToMakeRequest = false;

                reqSyncStartTime = reqSyncEndTime = 0;
                if (isNeedToMakeRequest)
                {
                    // The window is aligned to the fetch interval first, then cut at the next
                    // configuration change; since the cut point need not be aligned, the window is
                    // aligned again only when the cut changed the end.
                    SyncRequestTime(comp, fetchParametersInfo.FetchIntervalInSeconds, out reqSyncStartTime, out reqSyncEndTime,
                                    reqStartTime, reqEndTime);
                    long adjustedReqEndTime = FindEndTimeAccordingToConfChange(reqSyncStartTime, reqSyncEndTime, fetchParametersInfo, electricalConfsChangedTime);

                    if (adjustedReqEndTime != reqSyncEndTime)
                    {
                        SyncRequestTime(comp, fetchParametersInfo.FetchIntervalInSeconds, out reqSyncStartTime, out reqSyncEndTime,
                            reqSyncStartTime, adjustedReqEndTime);
                    }
                }
            }
            return isNeedToMakeRequest;
        }

        /// <summary>
        /// Copies the current LastElectricalConfTime onto the part-zero key with the same sync
        /// case, interval and interval sync, in the normal or refetch collection by mode; First
        /// throws if no such key exists.
        /// </summary>
        private void UpdateLastElectricalConfTimeInOriginalCollection(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, int currentFetchInfoPartNum)
        {
            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                if (!localComp.DataFetchInfo.IsRefetchMode)
                {
                    localComp.HistoricalDataParams.Where(fetc => {
                         return fetc.Key.PartNum == 0
                            && fetc.Key.SyncCase == fetchParametersInfo.SyncCase
                            && fetc.Key.FetchIntervalInSeconds == fetchParametersInfo.FetchIntervalInSeconds
                            && fetc.Key.IntervalSync == fetchParametersInfo.IntervalSync;
                    }).First().Key.LastElectricalConfTime = fetchParametersInfo.LastElectricalConfTime;
                }
                else
                {
                    localComp.HistoricalRefetchDataParams.Where(fetc => {
                        return fetc.Key.PartNum == 0
                           && fetc.Key.SyncCase == fetchParametersInfo.SyncCase
                           && fetc.Key.FetchIntervalInSeconds == fetchParametersInfo.FetchIntervalInSeconds
                           && fetc.Key.IntervalSync == fetchParametersInfo.IntervalSync;
                    }).First().Key.LastElectricalConfTime = fetchParametersInfo.LastElectricalConfTime;
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }
        }

        private bool IsNeedToFetchPrmsForFirstRequest(FENROBEXPhysicalComponent component,
            bool isNeedToFetchPrmsForFirstRequest, long minLastFetchTime)
        {
            // Twenty minutes in ticks is the tolerance: any stored end time more than that after
            // minLastFetchTime sets the result to true.
            long minLastFetchTimePlus20Minutes = minLastFetchTime + PQZTimeSpan.FromMinutes(20).TicksTelroLor;
            historicalDataPrmsLock.EnterReadLock();
            try
            {
                // Example: minimum 10:00 and another interval ended at 10:25, which exceeds 10:20,
                // so parameters are fetched; when no entry exceeds the threshold the passed-in
                // value is returned unchanged.
                foreach (var lastFetchTime in component.LastHistoricalDataEndTime)
                {
                    if (minLastFetchTimePlus20Minutes < lastFetchTime.Value)
                        isNeedToFetchPrmsForFirstRequest = true;
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitReadLock();
            }
            return isNeedToFetchPrmsForFirstRequest;
        }

        /// <summary>
        /// Drops all refetch state from the component; only the parameter collection is cleared
        /// under historicalDataPrmsLock, while the other dictionaries and fields are reset without
        /// it.
        /// </summary>
        private void ClearRefetchInfoInMemory(FENROBEXPhysicalComponent component)
        {
            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                component.HistoricalRefetchDataParams = null;
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }
            component.LastHistoricalRefetchDataEndTime.Clear();
            component.LastHistoricalDataRefetchingTime.Clear();
            component.IsComponentRefetchingHistoricalData.Clear();

            component.ElectricalConfsChangedTimeForRefetch = null;
            component.DataFetchInfo.MsrPrmCalcBaseList = null;
            component.DataFetchInfo.MsrPrmGroupList = null;
            component.DataFetchInfo.RefetchEndTimeInTicks = 0;
        }

        /// <summary>
        /// Returns the lowest-numbered undone calculation group after sorting, or -1 when every
        /// group is done.
        /// </summary>
        private int GetNextGroupForCalculate(FENROBEXLocalComponent comp)
        {
            var undoneCalcGroups = comp.GetNumberOfCalcGroups(false);

            const int SPECIAL_CONFIGURATION_NUM = 0;
            if (undoneCalcGroups.Count > 0) //Something undone
            {
                undoneCalcGroups.Sort();
                return undoneCalcGroups[SPECIAL_CONFIGURATION_NUM];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Gathers configuration change times after startTimeOfConfReq: each mapping entry's start
        /// time plus the end time of the last entry, taking a feeder's own list when it has entries
        /// and otherwise its network's list.
        /// </summary>
        private List<long> GetElectricalConfsChangedTime(FENROBEXPhysicalComponent component, long startTimeOfConfReq)
        {
            FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime electricalMapping = component.GetElectricalConfigurationsMapping(startTimeOfConfReq + 1, PQZDateTime.MaxValue.TicksTelroLor);
            // The HashSet removes times shared by several feeders or networks, so each change time
            // appears once in the sorted result.
            HashSet<long> hashSet = new HashSet<long>();

            FENROBEX.Data.Configurations.SystemElectricalMapping.FeederMappingSortedByTime feederMappingSortedByTime;
            foreach (var network in electricalMapping.NetworkMapping)
            {
                foreach (var feeder in network.Value.FeederCollection)
                {
                    feederMappingSortedByTime = feeder.Value;
                    if (feederMappingSortedByTime.SortedFeederMapList == null || feederMappingSortedByTime.SortedFeederMapList.Count == 0)
                    {
                        FENROBEX.Data.Configurations.SystemElectricalMapping.NetworkMappingSortedByTime networkMapping = network.Value;

                        foreach (var elem in networkMapping.SortedNetworkMapList)
                        {
                            hashSet.Add(elem.StartTime);
                        }
                        if (0 < networkMapping.SortedNetworkMapList.Count)
                            hashSet.Add(networkMapping.SortedNetworkMapList.Last().EndTime);
                    }
                    else
                    {
                        foreach (var elem in feederMappingSortedByTime.SortedFeederMapList)
                        {
                            hashSet.Add(elem.StartTime);
                        }
                        if (0 < feederMappingSortedByTime.SortedFeederMapList.Count)
                            hashSet.Add(feederMappingSortedByTime.SortedFeederMapList.Last().EndTime);
                    }
                }
            }

            // Feeders without a network contribute their own start times and last end time in the
            // same way.
            foreach (var feeder in electricalMapping.FeedersWithoutNetworksByTime)
            {
                feederMappingSortedByTime = feeder.Value;
                foreach (var elem in feederMappingSortedByTime.SortedFeederMapList)
                {
                    hashSet.Add(elem.StartTime);
                }
                if (0 < feederMappingSortedByTime.SortedFeederMapList.Count)
                    hashSet.Add(feederMappingSortedByTime.SortedFeederMapList.Last().EndTime);
            }

            List<long> orderedConfChangedTimes = hashSet.ToList();
            orderedConfChangedTimes.Sort();
            return orderedConfChangedTimes;
        }

        /// <summary>
        /// Only fills LastElectricalConfTime when it is still 0, choosing the last change time
        /// strictly before lastHistoricalDataTime; with changes [10, 20, 30] and last time 25 the
        /// loop stops at 30 and picks 20, while a last time of 10 or less leaves the value at 0.
        /// </summary>
        private void UpdateLastElectricalConfTimeIfNeeded(FENROBEXPhysicalComponent comp, long lastHistoricalDataTime, FetchParametersInfo fetchParametersInfo)
        {
            if (fetchParametersInfo.LastElectricalConfTime == 0)
            {
                if (!comp.DataFetchInfo.IsRefetchMode)
                {
                    int i;
                    for (i = 0; i < comp.ElectricalConfsChangedTime.Count; ++i)
                    {
                        if (lastHistoricalDataTime <= comp.ElectricalConfsChangedTime[i])
                            break;
                    }
                    if (0 < i)
                    {
                        i--;
                        fetchParametersInfo.LastElectricalConfTime = comp.ElectricalConfsChangedTime[i];
                    }
                }
                else
                {
                    int i;
                    for (i = 0; i < comp.ElectricalConfsChangedTimeForRefetch.Count; ++i)
                    {
                        if (lastHistoricalDataTime <= comp.ElectricalConfsChangedTimeForRefetch[i])
                            break;
                    }
                    if (0 < i)
                    {
                        i--;
                        fetchParametersInfo.LastElectricalConfTime = comp.ElectricalConfsChangedTimeForRefetch[i];
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the window at the first change time that lies at least one fetch interval after the
        /// start and before the end, and records the configuration in force as
        /// LastElectricalConfTime, setting IsNeedToLoadPrms when it differs from the stored one.
        /// </summary>
        private long FindEndTimeAccordingToConfChange(long reqStartTime, long reqEndTime,
            FetchParametersInfo fetchParametersInfo, List<long> electricalConfsChangedTime)
        {
            int i = 0;
            for (; i < electricalConfsChangedTime.Count; i++)
            {
                // Example with changes [10, 20, 30], start 12, end 40 and an interval of 5 ticks:
                // 10 is skipped as before the start, and 20 is 8 ticks in, which is at least 5, so
                // the end becomes 20 and the configuration becomes 10.
                if (electricalConfsChangedTime[i] >= reqStartTime)
                {
                    // A change at or after the end leaves the end as is; the previous change is
                    // the configuration covering the whole window.
                    if (electricalConfsChangedTime[i] >= reqEndTime)
                    {
                        if (0 < i)
                        {
                            long lastElectricalConfTime = electricalConfsChangedTime[i - 1];

                            if (fetchParametersInfo.LastElectricalConfTime != lastElectricalConfTime)
                                fetchParametersInfo.IsNeedToLoadPrms = true;

                            fetchParametersInfo.LastElectricalConfTime = lastElectricalConfTime;
                        }
                        return reqEndTime;
                    }
                    if (electricalConfsChangedTime[i] < reqEndTime)
                    {
                        long range = electricalConfsChangedTime[i] - reqStartTime;
                        // A change closer than one fetch interval to the start is not used as a
                        // cut, so the window is never shorter than one interval; scanning goes on
                        // to the next change.
                        if (PQZTimeSpan.FromSeconds(fetchParametersInfo.FetchIntervalInSeconds).TicksTelroLor <= range)
                        {
                            reqEndTime = electricalConfsChangedTime[i];
                            if (0 < i)
                            {
                                if (fetchParametersInfo.LastElectricalConfTime != electricalConfsChangedTime[i - 1])
                                    fetchParametersInfo.IsNeedToLoadPrms = true;

                                fetchParametersInfo.LastElectricalConfTime = electricalConfsChangedTime[i - 1];
                            }
                            return reqEndTime;
                        }
                    }
                }
            }

            // Reached when no change cut the window; the last change time then decides the
            // configuration: if it lies at or after the end the one before it applies, otherwise
            // the last change itself applies and the end is unchanged.
            if (0 < electricalConfsChangedTime.Count && i == electricalConfsChangedTime.Count)
            {
                i--;
                if (electricalConfsChangedTime[i] >= reqEndTime)
                {
                    if (0 < i)
                    {
                        long lastElectricalConfTime = electricalConfsChangedTime[i - 1];

                        if (fetchParametersInfo.LastElectricalConfTime != lastElectricalConfTime)
                            fetchParametersInfo.IsNeedToLoadPrms = true;

                        fetchParametersInfo.LastElectricalConfTime = lastElectricalConfTime;
                    }
                    return reqEndTime;
                }
                else
                {
                    if (fetchParametersInfo.LastElectricalConfTime != electricalConfsChangedTime[i])
                        fetchParametersInfo.IsNeedToLoadPrms = true;

                    fetchParametersInfo.LastElectricalConfTime = electricalConfsChangedTime[i];
                }
            }
            return reqEndTime;
        }

        /// <summary>
        /// Returns the stored end time for this interval, adding a zero entry on first use under
        /// the write lock so the key exists for later updates.
        /// </summary>
        private long GetHistoricalDataLastFetchTime(FENROBEXPhysicalComponent comp, FetchParametersInfo fetchParametersInfo)
        {
            long lastHistoricalDataTime = 0;
            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                if (!comp.LastHistoricalDataEndTime.TryGetValue(fetchParametersInfo, out lastHistoricalDataTime))
                {
                    comp.LastHistoricalDataEndTime.Add(fetchParametersInfo, lastHistoricalDataTime);
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }

            // Zero means nothing fetched yet, so parameters must be loaded and the start comes
            // from the component's last historical time for this interval; SCADA-only sync uses
            // the SCADA fetch type and every other sync case uses the plain historical type.
            if (lastHistoricalDataTime == 0)
            {
                fetchParametersInfo.IsNeedToLoadPrms = true;
                FetchTypeEnum fetchType;
                switch (fetchParametersInfo.SyncCase)
                {
                    case SyncCasesEnum.SyncInScadaOnly:
                        fetchType = FetchTypeEnum.HistoricalSyncInScada;
                        break;
                    case SyncCasesEnum.WithoutSync:
                        fetchType = FetchTypeEnum.Historical;
                        break;
                    default:
                        fetchType = FetchTypeEnum.Historical;
                        break;
                }
                lastHistoricalDataTime = comp.GetHistoricalDataLastTimeInInterval(fetchParametersInfo.FetchIntervalInSeconds, fetchType).TicksTelroLor;
            }
            return lastHistoricalDataTime;
        }

        /// <summary>
        /// Refetch counterpart of GetHistoricalDataLastFetchTime, reading and adding entries
        /// without taking historicalDataPrmsLock.
        /// </summary>
        private long GetHistoricalDataLastRefetchTime(FENROBEXPhysicalComponent comp, FetchParametersInfo fetchParametersInfo)
        {
            long lastHistoricalDataTime = 0;
            if (!comp.LastHistoricalRefetchDataEndTime.TryGetValue(fetchParametersInfo, out lastHistoricalDataTime))
            {
                comp.LastHistoricalRefetchDataEndTime.Add(fetchParametersInfo, lastHistoricalDataTime);
            }

            // With no refetch progress yet, the start is the first start time of the
            // in-calculation range at the refetch resolution for the component's refetch group,
            // and that value is stored as the interval's end time.
            if (lastHistoricalDataTime == 0)
            {
                TimeRangeContainer res = comp.GetCalcTimeRange(FENROBEXHistoryCalcManager.RESOLUTION_OF_REFETCH, comp.RefetchGroupNum, CalcEnum.InCalc);
                comp.LastHistoricalRefetchDataEndTime[fetchParametersInfo] = res.StartTimeList[0];
                return res.StartTimeList[0];
            }
            return lastHistoricalDataTime;
        }
    }
}
