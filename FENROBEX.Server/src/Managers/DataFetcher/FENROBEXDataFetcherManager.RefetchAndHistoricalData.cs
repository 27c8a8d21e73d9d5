/*
 * Runs refetching and historical data fetching for one physical component. InitialRefetchingData
 * turns on refetch mode, stops any historical fetch in progress, selects recalculation records and
 * loads refetch parameters, then returns a copy of the part-zero entries. The two Iterate methods
 * walk such a map and queue FetchHistoricalData. That queues FetchHistoricalDataTask, which
 * computes the request window, registers the request in _sentRequests and _reqIDToTimeInterval,
 * and sends it. HistoricalDataResponse removes that registration, stores the next request (or next
 * part) in _requestIDToHistoricalDataRequest, and hands the records to the data manager with
 * FinishHandleHistoricalData as the callback. Component flags and the parameter dictionaries
 * guarded by historicalDataPrmsLock are shared by all these steps.
 */
#region using directives
using Common.Logging;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.Server;
using System.Runtime.InteropServices;
using FENROBEX.Data.Events;
using static FENROBEX.Server.Managers.DataFetcher.FENROBEXDataFetcherManager;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.Common;
using FENROBEX.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using TelroLor;

#endregion

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Re-fetch


        /// <summary>
        /// Initializes objects used for refetching, 
        /// and creates lists of MeasurementParameterBases that need to be refetched and should be sent to fetching process.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="recalcGroupNum"></param>
        /// <returns></returns>
        private Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> InitialRefetchingData(FENROBEXPhysicalComponent component, int recalcGroupNum)
        {
            // Refetch mode is set before any other step. Only the empty-time-range path below
            // turns it off again, so the path with no selected recalc records returns null with
            // the flag still true.
            component.DataFetchInfo.IsRefetchMode = true;

            // Stays null when no recalc records are selected or the recalc range is empty, and the
            // caller then receives null.
            Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> result = null;

            // A pending clear request is consumed once: the in-memory refetch info is cleared and
            // the flag is reset so the next call does not clear it again.
            if (component.IsNeedToClearRefetchInfo)
            {
                ClearRefetchInfoInMemory(component);
                component.IsNeedToClearRefetchInfo = false;
            }

            // Set to true if any entry of the per-interval map is true, meaning some historical
            // fetch is still running for this component.
            bool isComponentFetchingHistoricalData = false;

            foreach (var isComponentFetchingHistoricalDataKV in component.IsComponentFetchingHistoricalData)
            {
                if (isComponentFetchingHistoricalDataKV.Value)
                {
                    isComponentFetchingHistoricalData = true;
                    break;
                }
            }

            if (isComponentFetchingHistoricalData)
            {
                // Blocks this thread until the stop task completes. The stop flag is then reset,
                // because both iterate loops return as soon as IsNeedToStopHistoricalDataFetch is
                // true and would otherwise cut the refetch short.
                StopFetchHistoricalData(component).Wait();
                component.IsNeedToStopHistoricalDataFetch = false;
            }

            // The return value is the number of records selected for recalculation in this group;
            // zero or less skips all refetch setup and returns null.
            int numOfRecalcSelected = component.UpdateRecordForCalculation(1000, recalcGroupNum);

            if (0 < numOfRecalcSelected)
            {
                // Used below only to filter groups and calculation bases, and only when no refetch
                // parameters have been loaded yet.
                ConfigSelectedForRecalc<string> selectedConfs = FENROBEXHistoryCalcManager.Instance.GetSelectedGroupRecalcConfigurations<string>(component, recalcGroupNum, 1000);
                
                // Only the first start and first end of the InCalc range are used as the refetch
                // window.
                var timeRage = component.GetCalcTimeRange(1000, recalcGroupNum, CalcEnum.InCalc);
                long startTimeForHistoricalFetch = timeRage.StartTimeList.First();
                // An empty or inverted window ends refetching for this group. For example, start
                // 500 and end 500 clears the in-memory info, drops the InCalc records, turns
                // refetch mode off and returns null.
                if (timeRage.EndTimeList.First() <= startTimeForHistoricalFetch)
                {
                    ClearRefetchInfoInMemory(component);
                    component.RemoveRecalcRecords(1000, recalcGroupNum, CalcEnum.InCalc);
                    component.DataFetchInfo.IsRefetchMode = false;
                    return result;
                }

                // Computed once from the window start and cached on the component. Later calls
                // reuse the list as long as it is non-null.
                if (component.ElectricalConfsChangedTimeForRefetch == null)
                {
                    component.ElectricalConfsChangedTimeForRefetch = GetElectricalConfsChangedTime(component, startTimeForHistoricalFetch);
                }
                List<FENROBEX.Data.Measurements.Enums.Group> filteredGroups = null;
                List<FENROBEX.Data.Measurements.Enums.CalculationBase> filteredCalcBases = null;
                // Parameters are loaded only when the refetch collection is empty. The load uses a
                // one-tick window at the configuration valid at the window start, so a second call
                // with a filled collection skips loading and keeps the earlier filters.
                if (component.HistoricalRefetchDataParams == null || component.HistoricalRefetchDataParams.Count == 0)
                {
                    if (selectedConfs.SelectedConfigList != null)
                    {
                        component.GetFilteredGroupAndBaseOfPrms(selectedConfs, out filteredGroups, out filteredCalcBases);
                    }
                    UpdateParametersAndCollectionsOfHistoricalDataFetch(component, startTimeForHistoricalFetch,
                        startTimeForHistoricalFetch + 1, -1f, IntervalSynchronized.SyncAll_Last600Seconds, true, filteredGroups, filteredCalcBases);
                    // Stored so that the reloads in FetchHistoricalDataTask and
                    // HistoricalDataResponse apply the same group and calculation-base filters as
                    // this first load.
                    component.DataFetchInfo.MsrPrmGroupList = filteredGroups;
                    component.DataFetchInfo.MsrPrmCalcBaseList = filteredCalcBases;
                }

                long endTimeOfRecalculating = timeRage.EndTimeList.First();
                component.DataFetchInfo.RefetchEndTimeInTicks = endTimeOfRecalculating;

                // The snapshot is taken under the read lock and keeps only PartNum 0 keys.
                // ToDictionary copies the mapping, but the parameter lists are the same instances
                // held by the component.
                historicalDataPrmsLock.EnterReadLock();
                try
                {
                    result = component.HistoricalRefetchDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value); //taking copy of collection
                }
                finally
                {
                    historicalDataPrmsLock.ExitReadLock();
                }

                // Runs at most two passes and can load parameter sets from later configuration
                // change times. It inspects only the snapshot passed in, so the snapshot is taken
                // again afterwards to include anything it added.
                TryToLoadAllTypeOfPrms(component, result, component.ElectricalConfsChangedTimeForRefetch, startTimeForHistoricalFetch, 2);
                historicalDataPrmsLock.EnterReadLock();
                try
                {
                    result = component.HistoricalRefetchDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value); //taking copy of collection
                }
                finally
                {
                    historicalDataPrmsLock.ExitReadLock();
                }
                // Refetch mode is set again before the filled result is returned.
                component.DataFetchInfo.IsRefetchMode = true;
            }
            return result;
        }

        /// <summary>
        /// tries to Load All Type Of Prms to refetch process
        /// </summary>
        /// <param name="component"></param>
        /// <param name="fetchPrmInfoToPrmListMap"></param>
        /// <param name="timeOfChangedConfList"></param>
        /// <param name="timeToLoadConfsForPrms"></param>
        /// <param name="maxTriesNum">max number of attempts for loading parameters </param>
        private void TryToLoadAllTypeOfPrms(FENROBEXPhysicalComponent component,
            Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> fetchPrmInfoToPrmListMap,
            List<long> timeOfChangedConfList, long timeToLoadConfsForPrms, int maxTriesNum)
        {
            // Index into timeOfChangedConfList. Starting at -1 makes the first increment land on
            // index 0.
            int currMthTry = -1;
            bool noFetchPrms = true;
            bool lastTry = false;
            // Always runs two passes. maxTriesNum limits only how often currMthTry advances, not
            // the pass count.
            for (int tryNum = 0; tryNum < 2; tryNum++)
            {
                // check contain "10" sec interval & config contain sub_min or above.
                IEnumerable<FetchParametersInfo> ten_FetchParam = fetchPrmInfoToPrmListMap.Keys.Where(f => f.FetchIntervalInSeconds == 10);
                IEnumerable<FetchParametersInfo> sixty_FetchParam = fetchPrmInfoToPrmListMap.Keys
                    .Where(f => f.FetchIntervalInSeconds == 60 && f.IntervalSync == IntervalSynchronized.SyncAll_SubMinute);

                IEnumerable<FetchParametersInfo> asIsParam = fetchPrmInfoToPrmListMap.Keys.Where(f => f.FetchIntervalInSeconds == 600);

                // The categories are checked in order and the first missing one marks the set
                // incomplete. lastTry is set only when the 10- and 60-second categories exist but
                // the 600-second one is missing.
                noFetchPrms = false;
                if (ten_FetchParam == null || ten_FetchParam.Count() == 0)
                {
                    noFetchPrms = true;
                }
                else if (sixty_FetchParam == null || sixty_FetchParam.Count() == 0)
                {
                    noFetchPrms = true;
                }
                else if (asIsParam == null || asIsParam.Count() == 0)
                {
                    if (!lastTry)
                    {
                        lastTry = true;
                    }
                    noFetchPrms = true;
                }

                // Advances to the first change time strictly after timeToLoadConfsForPrms. For
                // example, with times [100, 200, 300] and load time 200, the index goes 0, 1, 2
                // and stops at 300, so the configuration is loaded for the window 300 to 301.
                if (noFetchPrms == true && currMthTry < maxTriesNum)
                {
                    currMthTry++;
                    while (currMthTry < timeOfChangedConfList.Count && timeOfChangedConfList[currMthTry] <= timeToLoadConfsForPrms)
                    {
                        currMthTry++;
                    }
                    // long.MaxValue in the list counts as no further change, so no load is made
                    // from it.
                    if (currMthTry < timeOfChangedConfList.Count && timeOfChangedConfList[currMthTry] != long.MaxValue)
                    {
                        UpdateParametersAndCollectionsOfHistoricalDataFetch(component, timeOfChangedConfList[currMthTry],
                            timeOfChangedConfList[currMthTry] + 1, -3f, IntervalSynchronized.SyncAll_Last600Seconds, false, null,null);
                    }
                    else if (!lastTry && fetchPrmInfoToPrmListMap.Count > 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// goes over dictionary And sync.. start refetch...
        /// </summary>
        /// <param name="component"></param>
        /// <param name="fetchPrmInfoToPrmListMap"></param>
        private void IterateOverSyncAndStartRefetching(FENROBEXPhysicalComponent component, Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> fetchPrmInfoToPrmListMap)
        {
            // Each key is used to build a new FetchParametersInfo. That new object is what the
            // fetch task and its response handler modify, not the dictionary key itself.
            foreach (var synchIntervalTimetOfPrmStatKV in fetchPrmInfoToPrmListMap)
            {
                FetchParametersInfo fetchParametersInfo = new FetchParametersInfo(synchIntervalTimetOfPrmStatKV.Key);
                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;
                // Refetch uses its own need check. The normal fetch loop below differs only in
                // calling IsComponentNeedToFetchIntervalHistoricalData.
                bool needToRefetch = IsComponentNeedToRefetchIntervalHistoricalData(component, fetchParametersInfo);
                if (needToRefetch)
                {

                    // A stop request ends the whole loop: finishing status is set for the current
                    // entry only, and the remaining entries are never started.
                    if (component.IsNeedToStopHistoricalDataFetch)
                    {
                        UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, component);
                        return;
                    }

                    // ToList gives the task its own list, so later changes to the dictionary's
                    // list do not alter what this task requests.
                    var prmsWithInterval = synchIntervalTimetOfPrmStatKV.Value.ToList();
                    if (0 < prmsWithInterval.Count)
                    {
                        // Only queues a task, so the loop moves to the next interval without
                        // waiting for the fetch.
                        FetchHistoricalData(component, prmsWithInterval, fetchParametersInfo);
                    }
                }

            }
        }

        #endregion Re-fetch







        /// <summary>
        /// goes over dictionary And sync.. start fetching...
        /// </summary>
        /// <param name="component"></param>
        /// <param name="fetchPrmInfoToPrmListMap"></param>
        private void IterateOverSyncAndStartFetching(FENROBEXPhysicalComponent component, Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> fetchPrmInfoToPrmListMap)
        {
            // Same walk as the refetch loop. Each entry with a need to fetch queues its own task,
            // and a stop request ends the loop after marking only the current entry finished.
            foreach (var fetchPrmInfoToPrmListMapKV in fetchPrmInfoToPrmListMap)
            {
                var fetchInfo = fetchPrmInfoToPrmListMapKV.Key;
                FetchParametersInfo fetchParametersInfo = new FetchParametersInfo(fetchInfo);
                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;
                bool needToFetch = IsComponentNeedToFetchIntervalHistoricalData(component, fetchParametersInfo);
                if (needToFetch)
                {

                    if (component.IsNeedToStopHistoricalDataFetch)
                    {
                        UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, component);
                        return;
                    }

                    var prmsWithInterval = fetchPrmInfoToPrmListMapKV.Value.ToList();
                    if (0 < prmsWithInterval.Count)
                    {
                        FetchHistoricalData(component, prmsWithInterval, fetchParametersInfo);
                    }
                }

            }
        }


        #region FetchHistoricalData

        /// <summary>
        /// Start fetching historical data
        /// </summary>
        /// <param name="comp"></param>
        /// <param name="measurementParamList"></param>
        /// <param name="fetchParametersInfo"></param>
        private void FetchHistoricalData(FENROBEXPhysicalComponent comp, List<MeasurementParameterBase> measurementParamList,
            FetchParametersInfo fetchParametersInfo)
        {
            // A new factory is built per call and bound to the HistoricalDataFetch scheduler. The
            // task is not awaited or observed here, so exceptions thrown inside it do not reach
            // the caller.
            TaskFactory tf = new TaskFactory(PQTaskScheduler.HistoricalDataFetch);
            tf.StartNew(() => FetchHistoricalDataTask(comp, measurementParamList, fetchParametersInfo));
        }

        /// <summary>
        /// Task of fetching historical data
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="measurementParamList"></param>
        /// <param name="fetchParametersInfo"></param>
        private void FetchHistoricalDataTask(FENROBEXPhysicalComponent localComp, List<MeasurementParameterBase> measurementParamList, FetchParametersInfo fetchParametersInfo)
        {
            
            // Limits come from the component and bound the window built below. The
            // ask-last-sample-again flag is cleared on this info before each new request.
            long endTimeLimit, startTimeLimit;
            GetComponentTimeLimitation(localComp, out startTimeLimit, out endTimeLimit);
            fetchParametersInfo.IsNeedToAskLastSampleAgain = false;

            int numberOfParameters = measurementParamList.Count;
            // The window length depends on both the number of parameters and the fetch interval.
            // The list must be non-empty, which both iterate loops check before queueing.
            long intervalInTicks = ComputeTimeBetweenHistoricalDataFetching(numberOfParameters, fetchParametersInfo.FetchIntervalInSeconds);

            long requestStartTime;
            // In normal mode the window starts after the last fetch time; in refetch mode it
            // starts after the last refetch time.
            if (!localComp.DataFetchInfo.IsRefetchMode)
            {
                requestStartTime = GetHistoricalDataLastFetchTime(localComp, fetchParametersInfo);
            }
            else
            {
                requestStartTime = GetHistoricalDataLastRefetchTime(localComp, fetchParametersInfo);
            }

            long requestStartTimeInTicks;
            long requestEndTimeInTicks;

            // Returns false when no request is needed for this interval, and the else branch at
            // the end then marks fetching as finished. The first parameter's SyncInterval stands
            // for the whole list.
            bool handlingRequest = BuildFirstHistoricalStartAndEndTimeRequest(localComp, measurementParamList.First().SyncInterval, requestStartTime, intervalInTicks,
                startTimeLimit, endTimeLimit, fetchParametersInfo, out requestStartTimeInTicks, out requestEndTimeInTicks);
            // The stop request is checked after the window is built and before anything is sent.
            // Only the fetching flag for this interval is cleared here, not the full finishing
            // status.
            if (localComp.IsNeedToStopHistoricalDataFetch)
            {
                UpdateIsComponentFetchingHistoricalData(localComp, fetchParametersInfo, false);
                return;
            }
            if (handlingRequest)
            {
                // The parameters are reloaded at the last electrical configuration time with the
                // stored group filters. PartNum is set to 0 so that the full part-zero list is
                // read back and replaces the list this task was given.
                if (fetchParametersInfo.IsNeedToLoadPrms)
                {
                    fetchParametersInfo.IsNeedToLoadPrms = false;
                    float intervalTag;
                    IntervalSynchronized intervalSync;
                    fetchParametersInfo.GetFetchingInterval(true, out intervalTag, out intervalSync);

                    UpdateParametersAndCollectionsOfHistoricalDataFetch(localComp, fetchParametersInfo.LastElectricalConfTime,
                       fetchParametersInfo.LastElectricalConfTime + 1, intervalTag, intervalSync, localComp.DataFetchInfo.IsRefetchMode,
                       localComp.DataFetchInfo.MsrPrmGroupList, localComp.DataFetchInfo.MsrPrmCalcBaseList);
                    fetchParametersInfo.IsInfoIsDifferentDueToPartNum = true;
                    fetchParametersInfo.PartNum = 0;
                    measurementParamList = GetHistoricalPrmsOfFetch(localComp, fetchParametersInfo);
                    int numberOfNewParams = measurementParamList.Count;
                    // The end time is adjusted only when the parameter count grew and the start
                    // time is not the PQZDateTime maximum, which marks a start with no usable
                    // window.
                    if (numberOfParameters < numberOfNewParams)
                    {
                        if (requestStartTime != PQZDateTime.MaxValue.TicksTelroLor)
                        {
                            UpdateEndTimeIfNeeded(localComp, fetchParametersInfo, numberOfNewParams, ref requestEndTimeInTicks, requestStartTimeInTicks);
                        }

                    }
                    fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;
                }

                // Both maps are filled under one write lock before sending, so
                // HistoricalDataResponse always finds the request and its FetchParametersInfo
                // under the same id.
                Guid requestId = Guid.NewGuid();
                var request = BuildHistoricalDataRequest(requestId, requestStartTimeInTicks, requestEndTimeInTicks, measurementParamList);

                var reqItem = new SentRequestItem(request);
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    _sentRequests.Add(requestId, reqItem);
                    _reqIDToTimeInterval.Add(requestId, fetchParametersInfo);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }

                try
                {
                    // Only exceptions thrown synchronously by this call reach the catch block.
                    SendRequestAsync(localComp, request, 1, false);
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and a RecordCollectionFailed event is raised.
                    // Fetching for this interval is then marked finished instead of retried, and
                    // the registered request stays in the maps.
                    WriteMessageLog(string.Format("Data Fetcher - FetchHistoricalDataTask intervalTime {0}, compGuid: {1}, ex: {2}", fetchParametersInfo.FetchIntervalInSeconds, localComp.CompGuid, ex), EventLogEntryType.Error);
                    var systemEvent = new
                        SystemEvent(localComp.CompGuid,
                            EventClass.RecordCollectionFailed,
                            PQZDateTime.UtcNowTelroLor,
                            new List<string>() { ex.Message });

                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);

                    UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, localComp);
                }
            }
            else
            {
                UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, localComp);
            }
        }

        /// <summary>
        /// Process historical data response
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="reqID"></param>
        /// <param name="dataRecords"></param>
        private void HistoricalDataResponse(FENROBEXPhysicalComponent localComp, Guid reqID, List<FENROBEXRecordBase> dataRecords)
        {
            FetchParametersInfo fetchParametersInfo;
            List<MeasurementParameterBase> measurementParamList;
            // The lock is taken outside the try block. The indexers throw KeyNotFoundException for
            // an id that was never registered or was already removed.
            _sentRequestsLock.EnterWriteLock();
            SentRequestItem reqItem;
            try
            {
                reqItem = _sentRequests[reqID];
                _sentRequests.Remove(reqID);
                fetchParametersInfo = _reqIDToTimeInterval[reqID];
                _reqIDToTimeInterval.Remove(reqID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            fetchParametersInfo.IsInfoIsDifferentDueToPartNum = true;
            // The first record of the original request gives the window that was asked for, and
            // its start and end anchor the next window.
            GetBaseDataRecord firstRequestRecord = ((FENROBEXRecordsContainer)reqItem.Request).GetRecords().First() as GetBaseDataRecord;
            long startTime = firstRequestRecord.StartTime;
            long endTime = firstRequestRecord.EndTime;
            bool isComponentNeedToFetchHistoricalData = false;

            isComponentNeedToFetchHistoricalData = IsComponentNeedToFetchHistoricalData(localComp, true);

            List<GetBaseDataRecord> baseDataRecords = null;
            // A next request is computed only after the last part of a request is answered and the
            // component still needs historical data; earlier parts go to the else branch.
            if (isComponentNeedToFetchHistoricalData && fetchParametersInfo.IsLastPart())
            {
                bool hasRequestInNextTime = false;
                List<MeasurementParameterBase> historicalPrms;
                // PartNum is set to 0 for the lookup and then restored, so the full parameter set
                // is counted while the info keeps its part number.
                int temp = fetchParametersInfo.PartNum;
                fetchParametersInfo.PartNum = 0;
                long endTimeForNextRequestInTicks = long.MinValue;
                long startTimeForNextRequestInTicks = long.MaxValue;
                long maxEndTime = 0;
                historicalPrms = GetHistoricalPrmsOfFetch(localComp, fetchParametersInfo);
                fetchParametersInfo.PartNum = temp;
                if (historicalPrms != null && 0 < historicalPrms.Count)
                {
                    long startTimeLimit, endTimeLimit;
                    GetComponentTimeLimitation(localComp, out startTimeLimit, out endTimeLimit);

                    List<MeasurementParameterBase> params2 = historicalPrms.ToList();

                    bool isCloseToDBEndTime = fetchParametersInfo.IsCloseToDBEndTime;
                    int numOfParams = params2.Count;
                    long timeBetweenFetchInTicks = ComputeTimeBetweenHistoricalDataFetching(numOfParams, fetchParametersInfo.FetchIntervalInSeconds);

                    // Reduced to the smallest EndTime among the response records. If no parameters
                    // were found it stays 0.
                    maxEndTime = long.MaxValue;
                    bool hasAnyRequestInNextTime = false;
                    bool forceFetchToHistoricalConfiguration = true;
                    long firstStartTimePossibleForNextRequestInTicks = 0;
                    long lastEndTimePossibleForNextRequestInTicks = 0;
                    // Each response record proposes its own next window, and an exception from the
                    // builder counts as no next request for that record.
                    foreach (var baseDataRecord in dataRecords)
                    {
                        BaseDataRecord baseDR = baseDataRecord as BaseDataRecord;
                        try
                        {
                            hasRequestInNextTime = BuildNextHistoricalDataStartAndEndTimeRequest(localComp,
                                baseDR.Status, fetchParametersInfo,
                                timeBetweenFetchInTicks,
                                startTime, endTime,
                                baseDR.StartTime.TicksTelroLor, baseDR.EndTime.TicksTelroLor,
                                baseDR.DBStartTime.TicksTelroLor, baseDR.DBEndTime.TicksTelroLor,
                                startTimeLimit,
                                endTimeLimit,
                                out isCloseToDBEndTime,
                                out lastEndTimePossibleForNextRequestInTicks, out firstStartTimePossibleForNextRequestInTicks);
                        }
                        catch (Exception )
                        {
                            hasRequestInNextTime = false;
                        }

                        if (baseDR.EndTime.TicksTelroLor < maxEndTime)
                            maxEndTime = baseDR.EndTime.TicksTelroLor;
                        
                        // Stays true only if every record reported being close to the database end
                        // time.
                        if (!isCloseToDBEndTime)
                            forceFetchToHistoricalConfiguration = false;

                        // A record that is close to the database end, when the info was already
                        // marked close, produces no further request.
                        if (isCloseToDBEndTime && fetchParametersInfo.IsCloseToDBEndTime)
                            hasRequestInNextTime = false;
                        
                        if (hasRequestInNextTime)
                        {
                            hasAnyRequestInNextTime = true;
                            if (endTimeForNextRequestInTicks < firstStartTimePossibleForNextRequestInTicks)
                            {
                                endTimeForNextRequestInTicks = firstStartTimePossibleForNextRequestInTicks;
                            }

                            if (lastEndTimePossibleForNextRequestInTicks < startTimeForNextRequestInTicks)
                            {
                                startTimeForNextRequestInTicks = lastEndTimePossibleForNextRequestInTicks;
                            }
                            
                        }
                    }
                    if (forceFetchToHistoricalConfiguration)
                    {
                        fetchParametersInfo.IsCloseToDBEndTime = true;
                    }

                    // Uses the last record's hasRequestInNextTime, not hasAnyRequestInNextTime, to
                    // clear the close-to-end mark.
                    if (!hasRequestInNextTime && fetchParametersInfo.IsCloseToDBEndTime)
                        fetchParametersInfo.IsCloseToDBEndTime = false;

                    // temp still holds the part number the response arrived with.
                    UpdateLastElectricalConfTimeInOriginalCollection(localComp, fetchParametersInfo, temp);
            
                    if (hasAnyRequestInNextTime)
                    {
                        // The parameters are reloaded at the last electrical configuration time.
                        // When IsNeedToAddOtherPrmsAsWell is set, a second load adds the -3f
                        // tagged set as well. The part-zero list is then re-read, and the window
                        // end is adjusted if the count grew.
                        if (fetchParametersInfo.IsNeedToLoadPrms)
                        {
                            fetchParametersInfo.IsNeedToLoadPrms = false;
                            float intervalTag;
                            IntervalSynchronized intervalSync;
                            fetchParametersInfo.GetFetchingInterval(true, out intervalTag, out intervalSync);

                            UpdateParametersAndCollectionsOfHistoricalDataFetch(localComp, fetchParametersInfo.LastElectricalConfTime,
                               fetchParametersInfo.LastElectricalConfTime + 1, intervalTag, intervalSync, localComp.DataFetchInfo.IsRefetchMode,
                               localComp.DataFetchInfo.MsrPrmGroupList, localComp.DataFetchInfo.MsrPrmCalcBaseList);
                            temp = fetchParametersInfo.PartNum;
                            fetchParametersInfo.PartNum = 0;
                            if (fetchParametersInfo.IsNeedToAddOtherPrmsAsWell)
                            {
                                UpdateParametersAndCollectionsOfHistoricalDataFetch(localComp, fetchParametersInfo.LastElectricalConfTime,
                                    fetchParametersInfo.LastElectricalConfTime + 1, -3f, intervalSync, localComp.DataFetchInfo.IsRefetchMode,
                                    localComp.DataFetchInfo.MsrPrmGroupList, localComp.DataFetchInfo.MsrPrmCalcBaseList);
                            }

                            historicalPrms = GetHistoricalPrmsOfFetch(localComp, fetchParametersInfo);
                            fetchParametersInfo.PartNum = temp;
                            int numberOfNewParams = historicalPrms.Count;
                            if (numOfParams < numberOfNewParams)
                            {
                                UpdateEndTimeIfNeeded(localComp, fetchParametersInfo, numberOfNewParams, ref endTimeForNextRequestInTicks, startTimeForNextRequestInTicks);
                            }
                        }

                        // The next request covers all part-zero parameters in the combined window.
                        // It stays null when no record proposed a next request.
                        baseDataRecords = GetBaseDataRecordList(startTimeForNextRequestInTicks, endTimeForNextRequestInTicks, historicalPrms);
                    }
                }

                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;
                // With no next request, the last fetching time is recorded, ending this chain of
                // requests for the interval.
                if (baseDataRecords == null)
                {
                    UpdateLastDataFetchingTime(localComp, fetchParametersInfo);
                }

                

                // Stored under the same reqID that HandleData later passes back to
                // FinishHandleHistoricalData. A null record list with maxEndTime stands for no
                // next request.
                _historicalDataRequestLock.EnterWriteLock();
                try
                {
                    _requestIDToHistoricalDataRequest[reqID] = new DataRequestAndInterval(baseDataRecords, maxEndTime, fetchParametersInfo);
                }
                finally
                {
                    _historicalDataRequestLock.ExitWriteLock();
                }

            }
            else
            {
                // The component no longer needs historical data, so the interval is finished and
                // the method returns. The records of this response are never handed to the data
                // manager.
                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = false;
                if (isComponentNeedToFetchHistoricalData == false)
                {
                    UpdateLastDataFetchingTime(localComp, fetchParametersInfo);
                    UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, localComp);
                    return;
                }
                
                // Reached only for a part other than the last. The next part's records reuse the
                // same start and end window as the answered request.
                fetchParametersInfo.IsInfoIsDifferentDueToPartNum = true;
                if (fetchParametersInfo.IsLastPart() == false)
                {
                    // If there are more parts to fetch, update the PartNum for the next fetch loop.
                    fetchParametersInfo.PartNum++;
                    
                    historicalDataPrmsLock.EnterReadLock();
                    try
                    {
                        if (localComp.DataFetchInfo.IsRefetchMode == false)
                        {
                            // In normal mode, if the database ended before the requested end, the
                            // last-part key for the same sync case and interval is flagged to ask
                            // for its last sample again. First() throws if no such key exists.
                            BaseDataRecord firstDataRecord = dataRecords.First() as BaseDataRecord;
                            if (firstDataRecord.DBEndTime < firstDataRecord.EndTime)
                                localComp.HistoricalDataParams.Keys.Where(k => k.SyncCase == fetchParametersInfo.SyncCase && k.FetchIntervalInSeconds == fetchParametersInfo.FetchIntervalInSeconds 
                                    && k.IntervalSync == fetchParametersInfo.IntervalSync).Where(x=>x.PartNum == x.TotalNumOfParts-1).First().IsNeedToAskLastSampleAgain = true;
                            // The lookup runs with PartNum already raised, so it returns the next
                            // part's parameters from the normal or refetch collection depending on
                            // mode.
                            if (localComp.HistoricalDataParams.TryGetValue(fetchParametersInfo, out measurementParamList))
                                baseDataRecords = GetBaseDataRecordList(startTime, endTime, measurementParamList);
                        }

                        else 
                        {
                            if (localComp.HistoricalRefetchDataParams.TryGetValue(fetchParametersInfo, out measurementParamList))
                            {
                                baseDataRecords = GetBaseDataRecordList(startTime, endTime, measurementParamList);
                            }
                        }
                    }
                    finally
                    {
                        historicalDataPrmsLock.ExitReadLock();
                    }

                    // Restores the part number so that the stored info still names the part just
                    // answered.
                    fetchParametersInfo.PartNum--;
                }

                _historicalDataRequestLock.EnterWriteLock();
                try
                {
                    // maxEndTime is 0 here because no end time is gathered for intermediate parts.
                    _requestIDToHistoricalDataRequest[reqID] = new DataRequestAndInterval(baseDataRecords, 0/*dummy*/, fetchParametersInfo);
                }
                finally
                {
                    _historicalDataRequestLock.ExitWriteLock();
                }
            }

            
            // Records without timestamps are skipped. SyncInScadaOnly records go through the
            // component's summary builder and are dropped when the component has none; all other
            // records get their parameters updated and are added to the container.
            FENROBEXRecordsContainer handleContainer = new FENROBEXRecordsContainer();
            foreach (FENROBEXRecordBase record in dataRecords)
            {
                BaseDataRecord baseDataRecord = record as BaseDataRecord;
                if (baseDataRecord.DataTimeStamps.Count > 0)
                {
                    if (fetchParametersInfo.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                    {
                        Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> hackerData;
                        if (_compToIntantDataSummaryMap.TryGetValue(localComp.CompGuid, out hackerData))
                            GetResponseOfSyncedPrmsData(localComp, baseDataRecord, hackerData, ref handleContainer);
                    }
                    else
                    {
                        UpdateRecordMsrPrms(baseDataRecord, fetchParametersInfo.SyncCase);
                        handleContainer.AddRecord(record); 
                    }
                }
            }


            // A stop request after the response is processed finishes the interval. Nothing is
            // handed to the data manager, and the entry stored above stays in
            // _requestIDToHistoricalDataRequest.
            if (localComp.IsNeedToStopHistoricalDataFetch)
            {
                UpdateToFinishHistoricalDataFetchingStatus(fetchParametersInfo, localComp);
                return;
            }

            if (0 < handleContainer.RecordsCount)
            {
                // HandleData receives FinishHandleHistoricalData as its callback together with
                // reqID, which ties the handled data to the entry stored above.
                FENROBEXDataManager.Instance.HandleData(handleContainer, localComp.CompGuid, reqID,
                    FinishHandleHistoricalData, 
                    calculateTime: true,
                    calcGroupNum: localComp.DataFetchInfo.CalcGroupNum, fetchInfo: null);
            }
            else
            {
                // When there is nothing to handle, the stored entry's LastRequestEnd is set to 0.
                // The callback is then called directly with Success, so completion follows the
                // same path as handled data.
                DataRequestAndInterval dataReqAndInterval;
                if (_requestIDToHistoricalDataRequest.TryGetValue(reqID, out dataReqAndInterval))
                {
                    dataReqAndInterval.LastRequestEnd = 0;
                }

                FinishHandleHistoricalData(localComp.CompGuid, reqID, FENROBEXDataManager.DataManagerHandleStatus.Success);
            }
        }

        

        #endregion HistoricalData






       
    }//class FENROBEXDataFetcherManager
}//namespace
