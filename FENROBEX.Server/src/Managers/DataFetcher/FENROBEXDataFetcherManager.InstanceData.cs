/*
 * Fetches instant (live) measurement data from started physical components and keeps the
 * per-interval last-fetch marks used by both instant and historical fetching. FetchInstanceDataOpp
 * scans the components and starts one looping task per component on the instant-data scheduler.
 * Each loop refreshes its parameter maps when the refresh period has passed, sends one
 * GetInstantDataRecord request per due parameter set, and registers the request ID in
 * _sentRequests and _reqIDToTimePeriod. InstanceDataResponse finds the FetchParametersInfo by
 * request ID, reshapes the measurements for the sync case and hands them to FENROBEXDataManager,
 * whose callback FinishHandleInstanceData removes the mappings. Configuration changes go through
 * ResetDataTimeMark and TurnOnPrmsUpdateFlag, which raise IsNeedToStopHistoricalDataFetch, poll
 * until no historical fetch is active, and then set flags under prmsFetchLock.
 */
using MathNet.Numerics.Statistics;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region private methods

        /// <summary>
        ///  Update the time stamp that the component last fetch the historical data
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="dateTimeUTCNow"></param>
        private void UpdateLastFetchingTimeForHistoricalInterval(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, long dateTimeUTCNowInTicks)
        {
            /* update in data base and object */
            FetchTypeEnum fetchType;
            // SyncInScadaOnly maps to HistoricalSyncInScada, while WithoutSync and every other
            // case, EnergyCase included, fall to Historical, so only two fetch types are written
            // here.
            switch (fetchParametersInfo.SyncCase)
            {
                case SyncCasesEnum.SyncInScadaOnly:
                    {
                        fetchType = FetchTypeEnum.HistoricalSyncInScada;
                        break;
                    }
                case SyncCasesEnum.WithoutSync:
                    {
                        fetchType = FetchTypeEnum.Historical;
                        break;
                    }
                default:
                    {
                        fetchType = FetchTypeEnum.Historical;
                        break;
                    }
            }
            // The stored mark is keyed only by interval length and fetch type, so two parameter
            // sets with the same interval and type share one stored mark.
            localComp.InsertHistoricalDataLastTimeInInterval(fetchParametersInfo.FetchIntervalInSeconds, dateTimeUTCNowInTicks, fetchType);

            /* update in component object */
            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                // The in-memory dictionary is keyed by the whole FetchParametersInfo. The write
                // lock keeps it consistent with GetLastTimeOfFetchedBaseData, which writes the
                // same dictionary under the same lock.
                localComp.LastHistoricalDataEndTime[fetchParametersInfo] = dateTimeUTCNowInTicks;
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Update measurement parameters to sync parameters (if the case is "synced")
        /// </summary>
        /// <param name="dataRecord"></param>
        private void UpdateRecordMsrPrms(BaseDataRecord dataRecord, SyncCasesEnum syncCasesEnum)
        {
            // For each measurement, parameters synchronized by configuration get their quantity
            // and calculation base overwritten. Other parameters get a 15-minute sync interval,
            // but only in the energy case, and are otherwise left as they are.
            foreach (MeasurementParameterAndValues item in dataRecord.MeasurementContainer)
            {
                var msr = item.MeasurementParameter;
                if (msr.SyncInterval.SyncIntervalEnum == IntervalSynchronized.SynchronizedByConfigs)
                {
                    msr.Quantity = QuantityEnum.Volt;
                    msr.CalcultionBase = CalculationBase.Base10;
                }
                else if (syncCasesEnum == SyncCasesEnum.EnergyCase)
                {
                    // The configs-synced test runs first, so in the energy case a configs-synced
                    // parameter keeps its interval and only its quantity and base change.
                    msr.SyncInterval = new SyncInterval(IntervalSynchronized.SyncWith15Minutes);
                }
            }
        }


        /// <summary>
        /// wait all request of getting data to finish and the block the new requests until the new configureation is updated
        /// for update data timemarks to refetching
        /// </summary>
        internal async Task ResetDataTimeMark(FENROBEXPhysicalComponent localComp, long changeConfTimeInTicks)
        {
            // In refetch mode the wait is skipped and the flags are set at once. Otherwise
            // WaitUntilNotFetchingBaseData raises the stop request and waits until no historical
            // fetch is active.
            if (!localComp.DataFetchInfo.IsRefetchMode)
            {
                await WaitUntilNotFetchingBaseData(localComp);
            }
            // The write lock makes the three field changes below one step for anything else that
            // takes prmsFetchLock.
            prmsFetchLock.EnterWriteLock();
            try
            {
                localComp.IsNeedToUpdatePrmsDueToConfigurationChange = true;
                // Moves the pending earliest change time, collected by
                // UpdateFetchingPrmDueToConfsChange, into ChangeConfTimeInTicks, then resets the
                // pending value to the MaxValue ticks. Example: pending 1000 gives
                // ChangeConfTimeInTicks 1000 and pending MaxValue, so a later change at 2000
                // lowers pending to 2000.
                localComp.ChangeConfTimeInTicks = localComp.LocalChangeConfTimeInTicks;
                localComp.LocalChangeConfTimeInTicks = TelroLor.PQZDateTime.MaxValue.TicksTelroLor;
            }
            finally
            {
                prmsFetchLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Only raises the stop request and waits for active historical fetches to end.
        /// IsNeedToStopHistoricalDataFetch stays true afterwards because nothing here clears it.
        /// </summary>
        internal async Task StopFetchHistoricalData(FENROBEXPhysicalComponent localComponent)
        {
            await WaitUntilNotFetchingBaseData(localComponent);
        }

        /// <summary>
        /// wait until all the historcal data fetching is finish. so the rest of the update paramaeters won't execute until all is finished
        /// </summary>
        internal void UpdateFetchingPrmDueToConfsChange(FENROBEXPhysicalComponent localComponent, TelroLor.PQZDateTime firstTimeOfChangedElectricalConfs)
        {
            // MaxValue means no electrical configuration changed, so the call does nothing.
            if (firstTimeOfChangedElectricalConfs != TelroLor.PQZDateTime.MaxValue)
            {
                // Continues only when the SupportPTAndCT configuration can be read; supportPTCT
                // itself is not used further.
                if (localComponent.TryGetLastConfiguration(StandardConfigurationEnum.SupportPTAndCT, out bool supportPTCT))
                {
                    // Keeps the earliest change time seen, so LocalChangeConfTimeInTicks only
                    // decreases. Example: local 5000 and a change at 3000 give 3000, and a later
                    // call with 4000 leaves 3000.
                    if (firstTimeOfChangedElectricalConfs.TicksTelroLor < localComponent.LocalChangeConfTimeInTicks)
                    {
                        localComponent.LocalChangeConfTimeInTicks = firstTimeOfChangedElectricalConfs.TicksTelroLor;

                    }
                    // IsChanginghElectrricalMapConf guards against re-entry. A call that arrives
                    // during a reset only lowers the pending time above, and the running reset
                    // picks that up if it has not yet copied it.
                    if (!localComponent.IsChanginghElectrricalMapConf)      /* no update now is done */
                    {
                        localComponent.IsChanginghElectrricalMapConf = true;
                        try
                        {
                            // Blocks this thread on the async reset. The finally clears the stop
                            // request raised by WaitUntilNotFetchingBaseData and the guard flag
                            // even if the reset throws, so historical fetching can resume.
                            Instance.ResetDataTimeMark(localComponent, firstTimeOfChangedElectricalConfs.TicksTelroLor).Wait();
                        }
                        finally
                        {
                            localComponent.IsNeedToStopHistoricalDataFetch = false;
                            localComponent.IsChanginghElectrricalMapConf = false;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// turn isPrmsUpdated flag on to update fetching params in fetching thread
        /// </summary>
        /// <param name="localComp"></param>
        internal void TurnOnPrmsUpdateFlag(FENROBEXPhysicalComponent localComp)
        {
            // Runs only when SupportPTAndCT can be read. The work is queued with Task.Run, so the
            // caller returns before the flag is set.
            if (localComp.TryGetLastConfiguration(StandardConfigurationEnum.SupportPTAndCT, out bool supportPTCT))
            {
                Task.Run(() =>
                {
                    // _stopHistoricalDataFetchLock serializes these background tasks, so their
                    // waits, flag sets and stop-flag clears never interleave.
                    lock (_stopHistoricalDataFetchLock)
                    {
                        try
                        {
                            // This is the same wait as in ResetDataTimeMark, but done
                            // synchronously with Wait() because C# does not allow await inside a
                            // lock block.
                            if (!localComp.DataFetchInfo.IsRefetchMode)
                            {
                                WaitUntilNotFetchingBaseData(localComp).Wait();
                            }

                            prmsFetchLock.EnterWriteLock();
                            try
                            {
                                // Taking the write lock on prmsFetchLock orders this flag with the
                                // configuration-change fields set in ResetDataTimeMark.
                                localComp.IsPrmsUpdated = true;

                            }
                            finally
                            {
                                prmsFetchLock.ExitWriteLock();
                            }
                        }
                        finally
                        {
                            // Cleared in finally, so a failed wait still lets historical fetching
                            // continue.
                            localComp.IsNeedToStopHistoricalDataFetch = false;

                        }
                    }
                });
            }
        }



        // update the last time that was fetched
        private long GetLastTimeOfFetchedBaseData(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, long lastHistoricalDataTime)
        {
            // Zero means this parameter set has no in-memory mark yet, so the stored mark is
            // loaded. Any non-zero value is returned unchanged.
            if (lastHistoricalDataTime == 0)
            {
                // First time fetch data
                FetchTypeEnum fetchType;
                // Uses the same SyncInScadaOnly/other mapping as
                // UpdateLastFetchingTimeForHistoricalInterval, so the load reads the mark that
                // method writes.
                switch (fetchParametersInfo.SyncCase)
                {
                    case SyncCasesEnum.SyncInScadaOnly:
                        {
                            fetchType = FetchTypeEnum.HistoricalSyncInScada;
                            break;
                        }
                    case SyncCasesEnum.WithoutSync:
                        {
                            fetchType = FetchTypeEnum.Historical;
                            break;
                        }
                    default:
                        {
                            fetchType = FetchTypeEnum.Historical;
                            break;
                        }
                }



                // The MaxValue ticks stand for "nothing stored" for this interval and type.
                lastHistoricalDataTime = localComp.GetHistoricalDataLastTimeInInterval(fetchParametersInfo.FetchIntervalInSeconds,
                    fetchType).TicksTelroLor;
                historicalDataPrmsLock.EnterWriteLock();
                try
                {

                    // MaxValue is not cached, so the next call with zero checks the store again,
                    // but MaxValue is still returned. Example: with nothing stored, the dictionary
                    // is untouched and MaxValue ticks come back; with 7000 stored, the entry
                    // becomes 7000 and 7000 is returned.
                    if (lastHistoricalDataTime != TelroLor.PQZDateTime.MaxValue.TicksTelroLor)
                    {
                        localComp.LastHistoricalDataEndTime[fetchParametersInfo] = lastHistoricalDataTime;
                    }
                }
                finally
                {
                    historicalDataPrmsLock.ExitWriteLock();
                }
            }

            return lastHistoricalDataTime;
        }

        internal async Task WaitUntilNotFetchingBaseData(FENROBEXPhysicalComponent localComp)
        {
            // Starts as true so the scan runs at least once.
            bool isBaseDataFetch = true;
            // Set before polling and never cleared in this method; the callers clear it when their
            // work is done.
            localComp.IsNeedToStopHistoricalDataFetch = true;       // ask to stop
            // Scans IsComponentFetchingHistoricalData. When any entry is true, it waits
            // MAX_NUM_EVENTS_IN_RESPONSE milliseconds and scans again from the start. It returns
            // once a full scan finds no true entry, including when the dictionary is empty.
            while (isBaseDataFetch)
            {
                try
                {
                    isBaseDataFetch = false;
                    // check if still get data
                    foreach (KeyValuePair<FetchParametersInfo, bool> item in localComp.IsComponentFetchingHistoricalData)
                    {
                        if (item.Value == true)
                        {
                            isBaseDataFetch = true;
                            await Task.Delay(MAX_NUM_EVENTS_IN_RESPONSE);
                            break;
                        }
                    }
                }
                catch
                {
                    // An exception during the scan, such as the dictionary changing while it is
                    // enumerated, counts as still fetching, and the scan is retried at once with
                    // no delay.
                    isBaseDataFetch = true;
                }
            }
        }
        #endregion    

        #region instance fetch

        /// <summary>
        /// The _currentlyFetchingInstanceData flag skips the whole pass while an earlier pass is
        /// still running.
        /// </summary>
        private void FetchInstanceDataOpp()
        {
            if (!_currentlyFetchingInstanceData)
            {
                _currentlyFetchingInstanceData = true;

                try
                {
                    // Only started components that need instant data are handled. An exception for
                    // one component is swallowed, and the scan moves on to the next.
                    foreach (FENROBEXPhysicalComponent localComp in SolsaVelsManager.Instance.GetPhysicalComponents())
                    {
                        if (localComp.CompStatus == ComponentStatus.Started)
                        {
                            try
                            {
                                if (IsComponentNeedToFetchInstantData(localComp))
                                {
                                    // Once the service is no longer Running, the pass stops for
                                    // all remaining components.
                                    if (_serviceStatus != FENROBEXServiceStatusEnum.Running)
                                    {
                                        break;
                                    }
                                    // The flag is set before the task starts, so a later pass does
                                    // not start a second loop for the same component. The loop
                                    // clears it when it exits.
                                    if (!localComp.IsFetchingInstantDataUsingSyncUtil)
                                    {
                                        localComp.IsFetchingInstantDataUsingSyncUtil = true;
                                        FetchInstanceData(localComp);
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Cleared in finally, so an exception never blocks later passes.
                    _currentlyFetchingInstanceData = false;
                }
            }
        }

        private void FetchInstanceData(FENROBEXPhysicalComponent comp)
        {
            {
                // Starts the loop on the PQTaskScheduler.InstantDataFetch scheduler. StartNew with
                // an async lambda returns a task wrapping the loop's task; it is not awaited, so
                // the caller returns at once.
                TaskFactory factory = new
                    TaskFactory(PQTaskScheduler.InstantDataFetch);
                factory.StartNew(async () => await FetchInstanceDataUsingSummaryBuilder(comp));
            }
        }

        private async Task FetchInstanceDataUsingSummaryBuilder(FENROBEXPhysicalComponent comp)
        {
            // Cleared only in the finally at the end of this method.
            comp.IsFetchingInstantDataUsingSyncUtil = true;
            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchdatamap = null;
            try
            {
                bool run = true;
                while (run)
                {
                    // Each round reads the current time and the component's time window, and the
                    // loop ends once now is past endTime.
                    TelroLor.PQZDateTime currentTime = TelroLor.PQZDateTime.UtcNowTelroLor;
                    GetComponentTimeLimitation(comp, out var beginTime, out var endTime);
                    if (currentTime > new TelroLor.PQZDateTime(endTime))
                    {
                        break;
                    }

                    // The maps are rebuilt only when more than
                    // PERIODIC_TIME_FOR_REFRESH_PARAMS_FOR_INSTANCE_FETCH has passed since the
                    // last refresh. The rebuild restamps LastTimeInstantDataMsrPrmRefresh.
                    if (currentTime - comp.LastTimeInstantDataMsrPrmRefresh > PERIODIC_TIME_FOR_REFRESH_PARAMS_FOR_INSTANCE_FETCH)
                    {
                        UpdateParametersAndCollectionsOfInstantDataFetch(comp, currentTime);
                    }

                    // InstantDataParamSet maps each fetch parameter set to the measurements
                    // requested together for it.
                    fetchdatamap = comp.InstantDataParamSet;

                    // With no parameter sets, the loop idles 60 seconds before checking again.
                    TimeSpan timeToWait = TimeSpan.FromSeconds(60);
                    if (fetchdatamap.Count > 0)
                    {
                        // The round wait is the shortest interval among the sets; for example,
                        // sets of 5 and 10 seconds give a 5-second wait. Whether a set is sent in
                        // a given round is left to
                        // IsComponentNeedToFetchInstantDataWithoutSyncUtil.
                        float minFetchInterval = fetchdatamap.Keys.Min(p => p.FetchIntervalInSeconds);
                        timeToWait = TimeSpan.FromSeconds(minFetchInterval);
                        foreach (var item in fetchdatamap)
                        {
                            FetchParametersInfo fetchParametersInfo = item.Key;
                            if (IsComponentNeedToFetchInstantDataWithoutSyncUtil(comp, fetchParametersInfo))
                            {
                                List<MeasurementParameterBase> measurementParamList = item.Value.ToList();
                                // Sends one request per due set. ret only tells whether the send
                                // was issued, not whether data came back.
                                var ret = FetchInstanceDataTask(comp, measurementParamList, fetchParametersInfo);

                                // After a failed send, the loop waits
                                // WAITING_TIME_AFTER_CONNECTION_FAILURE_IN_MILLISEC and skips the
                                // remaining sets this round. The normal round wait still follows.
                                if (ret != StatusCode.OK)
                                {
                                    await Task.Delay(WAITING_TIME_AFTER_CONNECTION_FAILURE_IN_MILLISEC);
                                    break;
                                }
                            }
                        }
                    }
                    await Task.Delay(timeToWait);
                    // The loop ends when the component no longer needs instant data, the service
                    // is not Running, or the component is stopped. The check comes after the round
                    // wait.
                    if (IsComponentNeedToFetchInstantData(comp) == false || _serviceStatus != FENROBEXServiceStatusEnum.Running || comp.CompStatus == ComponentStatus.Stoped)
                    {
                        run = false;
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // Clearing the flag lets FetchInstanceDataOpp start a new loop for the component
                // on a later pass, also after an exception ended this one.
                comp.IsFetchingInstantDataUsingSyncUtil = false;
            }
        }

        #region defined parameter collections

        /// <summary>
        /// Rebuilds the component's instant and report parameter maps and the per-component summary
        /// builders used by the response handlers.
        /// </summary>
        public void UpdateParametersAndCollectionsOfInstantDataFetch(FENROBEXPhysicalComponent comp, TelroLor.PQZDateTime dateTimeUTCNow)
        {
            // if in update - wait until after with big time span
            if (comp.IsInsertingInstPrmsToInit) /* insert in the middle of fetching period calculation !! */
            {
                // Another rebuild is running, so this call returns at once.
                // LastTimeInstantDataMsrPrmRefresh is left unchanged, so the next loop round tries
                // again.
                return;
            }
            else
            {
                // The guard flag is cleared in the finally at the end.
                comp.IsInsertingInstPrmsToInit = true;
            }
            try
            {
                /*======================  update parameters ============================*/
                Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchBasePrmMap = null;
                Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> notInstantPrmMap = null;
                Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchInstantPrmMap = null;
                Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> reportInstantPrmMap = null;

                // Stamped before the maps are read, so the refresh period counts from the start of
                // this rebuild.
                comp.LastTimeInstantDataMsrPrmRefresh = dateTimeUTCNow;
                // The Instant call gives the interval map for the fetch loop and a map per
                // instant-parameter kind. The Report call gives the report map, and
                // notInstantPrmMap from both calls is not used further.
                comp.GetMeasuerementParams(FetchingMethodEnum.Instant, out notInstantPrmMap, out fetchInstantPrmMap, out var fetchInstantParamsWithoutSyncUtilMap);
                comp.GetMeasuerementParams(FetchingMethodEnum.Report, out notInstantPrmMap, out fetchBasePrmMap, out reportInstantPrmMap);
                // Replaces the map that FetchInstanceDataUsingSummaryBuilder reads each round.
                comp.InstantDataParamSet = fetchInstantPrmMap;

                Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> summaryTuple;
                bool isAnyExisted = false;
                // For every non-empty parameter kind, the component's instant summary builder is
                // created on first use and then initialized with that kind's parameters. Energy
                // handling is enabled when the kind is EnergyCase, and the same builder gets one
                // Init call per non-empty kind.
                foreach (KeyValuePair<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> keyValue in fetchInstantParamsWithoutSyncUtilMap)
                {
                    if (keyValue.Value.Count > 0)
                    {
                        if (!_compToIntantDataSummaryMap.TryGetValue(comp.CompGuid, out summaryTuple))
                        {
                            summaryTuple = new Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>(new InstantDataSummaryBuilder(), new CalcEnergyHistoricalData());
                            // The average-angle flag is read from configuration only when the
                            // tuple is first created, then cached per component. A value that is
                            // not a FENROBEXValue<bool> throws InvalidCastException here.
                            bool isAvgAngleSupported = (bool)(((FENROBEX.Data.Common.Values.FENROBEXValue<bool>)(comp.GetLastConfiguration(StandardConfigurationEnum.STD_IS_AVG_ANGLE_SUPPORTED).ConfigurationValue)).Value);
                            _isAvgAngleSupportedDictionary[comp.CompGuid] = isAvgAngleSupported;
                            _compToIntantDataSummaryMap.Add(comp.CompGuid, summaryTuple);
                        }
                        summaryTuple.Item1.Init(keyValue.Value, _isAvgAngleSupportedDictionary[comp.CompGuid],
                            keyValue.Key == SupportInstantParameterEnum.EnergyCase);
                        isAnyExisted = true;
                    }
                }


                //only if physical component will be with fetching time of the calculated type which choosed (instance-10 sec or instance - 5 sec)
                comp.InstantFetchInfoLock.EnterWriteLock();
                try
                {
                    // Drops last-fetch times of synced parameter sets that are no longer in the
                    // new instant map, while WithoutSync entries are kept. The keys are copied
                    // into a list first, because removing entries while enumerating the dictionary
                    // would throw.
                    foreach (FetchParametersInfo item in new List<FetchParametersInfo>(comp.LastInstanceDataFetchingTime.Keys.Where(p => p.SyncCase != SyncCasesEnum.WithoutSync && !fetchInstantPrmMap.ContainsKey(p))))
                    {
                        comp.LastInstanceDataFetchingTime.Remove(item);
                    }
                }
                finally
                {
                    comp.InstantFetchInfoLock.ExitWriteLock();
                }


                bool isWithoutSyncReportInstPrmExisted = false;
                // Same create-then-Init pattern for report parameters, kept in
                // _compToReportDataSummaryMap, which InstantReportDataResponse reads.
                foreach (KeyValuePair<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> keyValue in reportInstantPrmMap)
                {
                    if (keyValue.Value.Count > 0)
                    {
                        if (!_compToReportDataSummaryMap.TryGetValue(comp.CompGuid, out summaryTuple))
                        {
                            summaryTuple = new Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>(new InstantDataSummaryBuilder(), new CalcEnergyHistoricalData());
                            bool isAvgAngleSupported = (bool)(((FENROBEX.Data.Common.Values.FENROBEXValue<bool>)(comp.GetLastConfiguration(StandardConfigurationEnum.STD_IS_AVG_ANGLE_SUPPORTED).ConfigurationValue)).Value);
                            _isAvgAngleSupportedDictionary[comp.CompGuid] = isAvgAngleSupported;
                            _compToReportDataSummaryMap.Add(comp.CompGuid, summaryTuple);
                        }
                        summaryTuple.Item1.Init(keyValue.Value, _isAvgAngleSupportedDictionary[comp.CompGuid],
                            keyValue.Key == SupportInstantParameterEnum.EnergyCase);
                        if (keyValue.Value.Count > 0)
                        {
                            isWithoutSyncReportInstPrmExisted = true;
                        }
                    }
                }

                // The gateway connection is opened only when report instant parameters exist and
                // no instant-parameter kind was non-empty.
                if (!isAnyExisted && isWithoutSyncReportInstPrmExisted)
                {
                    comp.DeviceGateway.TryOpenConnection();
                }

            }
            finally
            {
                // Cleared in finally, so an exception during the rebuild does not block later
                // rebuilds.
                comp.IsInsertingInstPrmsToInit = false;
            }
        }

        #endregion

        /// <summary>
        /// Marks the set as busy, stamps its last fetch time, registers the request and sends it.
        /// The response arrives later through InstanceDataResponse.
        /// </summary>
        private StatusCode FetchInstanceDataTask(FENROBEXPhysicalComponent localComp, List<MeasurementParameterBase> measurementParamList, FetchParametersInfo fetchParametersInfo)
        {

            TelroLor.PQZDateTime dateTimeUTCNow = TelroLor.PQZDateTime.UtcNowTelroLor;
            // Stays true until InstanceDataResponse clears it, or until the failed-send path below
            // clears it.
            localComp.IsComponentFetchingInstanceData[fetchParametersInfo] = true;

            /* update last time in database according the time request in the component */
            UpdateLastFetchingTimeForFetchingInterval(localComp, fetchParametersInfo, dateTimeUTCNow);


            /* build request */
            Guid reqID = Guid.NewGuid();
            // Each request gets a fresh GUID, which keys both _sentRequests and
            // _reqIDToTimePeriod. The response handler finds the FetchParametersInfo through it.
            FENROBEXRequest request = BuildInstanceDataRequest(reqID, localComp.CompGuid, measurementParamList);

            /* register the request */
            SentRequestItem sentReq = new SentRequestItem(request);

            // Registered before sending, so a quick response can already find its mapping.
            _sentRequestsLock.EnterWriteLock();
            try
            {
                _sentRequests.Add(reqID, sentReq);
                _reqIDToTimePeriod.Add(reqID, fetchParametersInfo);  /* store mapping */
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            /* Send the request */
            try
            {
                // The call is not awaited, so only an exception thrown by the call itself reaches
                // the catch below.
                SendRequestAsync(localComp, request);
            }
            catch (Exception)
            {
                // On a failed send, the time is stamped again and the busy flag is cleared, so the
                // set is not left marked as fetching.
                UpdateLastFetchingTimeForFetchingInterval(localComp, fetchParametersInfo, TelroLor.PQZDateTime.UtcNowTelroLor);
                localComp.IsComponentFetchingInstanceData[fetchParametersInfo] = false;
                return StatusCode.UnexpectedError;
            }

            // OK means only that the send was issued.
            return StatusCode.OK;
        }

        private void FinishHandleInstanceData(Guid compGuid, Guid requestID, FENROBEXDataManager.DataManagerHandleStatus status)
        {
            /* Remove request from queue */
            _sentRequestsLock.EnterWriteLock();
            try
            {
                // All three removals happen under one write lock, so a reader never sees a request
                // in one dictionary and not the other.
                _sentRequests.Remove(requestID);
                // Removes the mapping from _reqIDToTimePeriod, where FetchInstanceDataTask added
                // it, and from _reqIDToTimeInterval.
                _reqIDToTimeInterval.Remove(requestID);
                _reqIDToTimePeriod.Remove(requestID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            FENROBEXPhysicalComponent localComp = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
        }

        /// <summary>
        /// The request carries one GetInstantDataRecord holding the object ID and all given
        /// parameters. Its second GUID is Guid.Empty.
        /// </summary>
        private FENROBEXRequest BuildInstanceDataRequest(Guid reqID, Guid objectID, List<MeasurementParameterBase> measurementParameterList)
        {
            GetInstantDataRecord getInstanceDataRec = new GetInstantDataRecord(objectID, measurementParameterList);
            FENROBEXRequest request = new FENROBEXRequest(reqID, Guid.Empty);
            request.AddRecord(getInstanceDataRec);
            return request;
        }


        private void InstanceDataResponse(FENROBEXPhysicalComponent localComp, Guid reqID, InstantDataRecord dataRecord)
        {
            _sentRequestsLock.EnterReadLock();
            FetchParametersInfo fetchParametersInfo;
            try
            {
                // The indexer throws KeyNotFoundException when the request ID is not registered,
                // so such a response goes no further.
                fetchParametersInfo = _reqIDToTimePeriod[reqID];
            }
            finally
            {
                _sentRequestsLock.ExitReadLock();
            }

            // Clears the busy flag set by FetchInstanceDataTask.
            localComp.IsComponentFetchingInstanceData[fetchParametersInfo] = false;

            FENROBEXRecordsContainer recordContainer = new FENROBEXRecordsContainer();
            // Synced and energy sets go through the component's instant summary builder, and only
            // if one exists. The two WithoutSync variants rebuild the original parameters and
            // reset their sync interval, while any other case builds nothing.
            if (fetchParametersInfo.SyncCase == SyncCasesEnum.SyncInScadaOnly ||
                fetchParametersInfo.SyncCase == SyncCasesEnum.EnergyCase)
            {
                if (_compToIntantDataSummaryMap.TryGetValue(localComp.CompGuid, out Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> summaryTuple))
                {
                    GetResponseOfSyncedPrmsData(localComp, dataRecord, summaryTuple, ref recordContainer);
                }
            }
            else if (fetchParametersInfo.SyncCase == SyncCasesEnum.WithoutSync_SaveByFetchConfig)           /*not sync in scada*/
            {
                var restOfGatewayPrms = dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
                restOfGatewayPrms = localComp.BuildOrignialPrmsFromReturnedGatewayMsrPrms(restOfGatewayPrms);
                // Every returned parameter gets the interval derived from the
                // FetchingInstantDataIntervalLength configuration, whatever interval it had.
                SyncInterval thatSyncInterval = SyncInterval.GetSyncEnum(localComp.GetLastConfiguration<double>(StandardConfigurationEnum.FetchingInstantDataIntervalLength));
                MeasurementParameterAndValueContainer fixedPrmContainer = new MeasurementParameterAndValueContainer();
                foreach (MeasurementParameterAndValue mv in restOfGatewayPrms)
                {
                    mv.MeasurementParameter.SyncInterval = thatSyncInterval;
                    fixedPrmContainer.Add(mv);
                }
                InstantDataRecord instanceData = new InstantDataRecord(dataRecord.ObjectID, fixedPrmContainer);
                recordContainer.AddRecord(instanceData);
            }
            else if (fetchParametersInfo.SyncCase == SyncCasesEnum.WithoutSync)           /*not sync in scada*/
            {
                var restOfGatewayPrms = dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
                restOfGatewayPrms = localComp.BuildOrignialPrmsFromReturnedGatewayMsrPrms(restOfGatewayPrms);
                MeasurementParameterAndValueContainer fixedPrmContainer = new MeasurementParameterAndValueContainer();
                foreach (MeasurementParameterAndValue mv in restOfGatewayPrms)
                {
                    // Only parameters whose interval differs from the set's interval are changed.
                    // Example: a parameter at 10 seconds returned in a 5-second set gets
                    // SyncInterval(5).
                    if (mv.MeasurementParameter.SyncInterval.TimeIntervalInSec != fetchParametersInfo.FetchIntervalInSeconds)
                    {
                        mv.MeasurementParameter.SyncInterval = new SyncInterval(fetchParametersInfo.FetchIntervalInSeconds);
                    }
                    fixedPrmContainer.Add(mv);
                }
                InstantDataRecord instanceData = new InstantDataRecord(dataRecord.ObjectID, fixedPrmContainer);
                recordContainer.AddRecord(instanceData);
            }

            // Data is passed on only when something was built. FinishHandleInstanceData, given as
            // the callback, removes the request mappings.
            if (recordContainer.RecordsCount > 0)
            {
                FENROBEXDataManager.Instance.HandleData(recordContainer, localComp.CompGuid, reqID, FinishHandleInstanceData, fetchInfo: fetchParametersInfo);
            }
        }

        /// <summary>
        /// Add time (datetime) to every data that extracted from the record
        /// </summary>
        /// <param name="localComp"> the physical component</param>
        /// <param name="container">container with the data</param>
        /// <returns></returns>
        private static Dictionary<TimeRangeInTicks, ParamsAndValues> AddTimeToDataMap(FENROBEXPhysicalComponent localComp, FENROBEXRecordsContainer container, FetchParametersInfo fetchParametersInfo)
        {
            // One timestamp is shared by all records of the container.
            TelroLor.PQZDateTime dateTimeUTCNow = TelroLor.PQZDateTime.UtcNowTelroLor;
            Dictionary<TimeRangeInTicks, ParamsAndValues> timeToPrmValue = new Dictionary<TimeRangeInTicks, ParamsAndValues>();
            foreach (FENROBEXRecordBase item in container.GetRecords())
            {
                // The as cast gives null for a record that is not an InstantDataRecord, and that
                // null is passed on.
                InstantDataRecord instantData = item as InstantDataRecord;
                var tempTimeToPrmValue = FENROBEXDataManager.GetTimeToPrmDataMap(localComp, instantData, dateTimeUTCNow, fetchParametersInfo);
                // With several records, entries with the same time range are merged by appending
                // parameters and values in matching order; with one record its map is used
                // directly. Example: records giving range R with [a] and [b] leave R holding [a,
                // b].
                if (container.RecordsCount > 1)
                {
                    foreach (KeyValuePair<TimeRangeInTicks, ParamsAndValues> tempItem in tempTimeToPrmValue)
                    {
                        if (!timeToPrmValue.TryGetValue(tempItem.Key, out ParamsAndValues prs))
                        {
                            timeToPrmValue.Add(tempItem.Key, tempItem.Value);
                        }
                        else
                        {
                            prs.ParamList.AddRange(tempItem.Value.ParamList);
                            prs.ValueList.AddRange(tempItem.Value.ValueList);
                        }
                    }
                }
                else
                {
                    timeToPrmValue = tempTimeToPrmValue;
                    break;
                }
            }
            return timeToPrmValue;
        }

        /// <summary>
        /// Update the time stamp to the DB
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="dateTimeUTCNow"></param>
        private void UpdateLastFetchingTimeForFetchingInterval(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, TelroLor.PQZDateTime dateTimeUTCNow)
        {
            /* update in data base and object */
            var fetchType = FromSyncEnumToFetchTypeEnum(fetchParametersInfo.SyncCase);
            // The stored mark is keyed by interval and the instant fetch type from
            // FromSyncEnumToFetchTypeEnum.
            localComp.InsertHistoricalDataLastTimeInInterval(fetchParametersInfo.FetchIntervalInSeconds, dateTimeUTCNow.TicksTelroLor, fetchType);

            /* update in component object */
            localComp.InstantFetchInfoLock.EnterWriteLock();
            try
            {
                // Uses InstantFetchInfoLock, the same lock that guards the pruning in
                // UpdateParametersAndCollectionsOfInstantDataFetch.
                localComp.LastInstanceDataFetchingTime[fetchParametersInfo] = dateTimeUTCNow;
            }
            finally
            {
                localComp.InstantFetchInfoLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Updates only the in-memory last-fetch time and leaves the stored mark unchanged.
        /// </summary>
        private void UpdateLastFetchingTimeForFetchingIntervalWithoutStore(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, TelroLor.PQZDateTime dateTimeUTCNow)
        {
            var fetchType = FromSyncEnumToFetchTypeEnum(fetchParametersInfo.SyncCase);

            /* update in component object */
            localComp.InstantFetchInfoLock.EnterWriteLock();
            try
            {
                localComp.LastInstanceDataFetchingTime[fetchParametersInfo] = dateTimeUTCNow;
            }
            finally
            {
                localComp.InstantFetchInfoLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unknown sync cases fall back to InstantSyncInScadaOnly.
        /// </summary>
        private FetchTypeEnum FromSyncEnumToFetchTypeEnum(SyncCasesEnum instantSyncCasesEnum)
        {
            switch (instantSyncCasesEnum)
            {
                case SyncCasesEnum.WithoutSync_SaveByFetchConfig:
                    return FetchTypeEnum.Instant_WithoutSync_SaveByFetchConfig;
                case SyncCasesEnum.SyncInScadaOnly:
                    return FetchTypeEnum.InstantSyncInScadaOnly;
                case SyncCasesEnum.EnergyCase:
                    return FetchTypeEnum.InstantEnergyCase;
                case SyncCasesEnum.WithoutSync:
                    return FetchTypeEnum.InstantWithoutSync;
                default:
                    return FetchTypeEnum.InstantSyncInScadaOnly;
            }
        }

        /// <summary>
        /// Report data arrives without a request lookup, so no busy flag or request mapping is
        /// touched here.
        /// </summary>
        private void InstantReportDataResponse(FENROBEXPhysicalComponent localComp, InstantDataRecord dataRecord)
        {
            FENROBEXRecordsContainer recordContainer = new FENROBEXRecordsContainer();

            // The status is set to NoData at the start and not changed again in this method.
            localComp.FetchingDataStatus = FENROBEX.Data.Common.Statuses.FetchingDataStatusEnum.NoData;

            // With a report summary builder, the record goes through synced processing; without
            // one, it is forwarded as it is.
            if (_compToReportDataSummaryMap.TryGetValue(localComp.CompGuid, out Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> summaryTuple))
            {
                GetResponseOfSyncedPrmsData(localComp, dataRecord, summaryTuple, ref recordContainer);

            }

            else
            {
                recordContainer.AddRecord(dataRecord);
            }

            // Each hand-off gets a fresh GUID and uses FinishHandleReportData as its callback.
            FENROBEXDataManager.Instance.HandleData(recordContainer, localComp.CompGuid, Guid.NewGuid(), FinishHandleReportData);
        }

        #endregion
    }
}
