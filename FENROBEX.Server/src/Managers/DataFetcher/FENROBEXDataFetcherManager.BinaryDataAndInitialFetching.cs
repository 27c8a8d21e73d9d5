/*
 * Drives two fetch flows for physical components: a self-continuing chain of binary-data requests,
 * and a pass that prepares historical data fetching. In the binary chain, FetchBinaryDataTask
 * computes a first time window and registers the request in _sentRequests under _sentRequestsLock
 * before sending it. BinaryResponse then removes that entry, derives the next window from the
 * reply's status and stores it per component in _componentGuidToBinaryRequest. It hands the reply
 * to the data manager with FinishHandleBinaryData as callback, and that callback sends the stored
 * window, so the chain runs until no window is produced. The historical pass walks started
 * components, picks a group, and builds part-0 parameter sets under prmsFetchLock before starting
 * fetching or refetching.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Polly;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Binary

        /// <summary>
        /// Starts the binary chain for one component. When no window can be built, or the send
        /// throws, it clears IsComponentFetchingBinaryData itself because no response will arrive
        /// to continue or end the chain.
        /// </summary>
        private void FetchBinaryDataTask(FENROBEXPhysicalComponent localComp)
        {
            long startTime, endTime, componentStartTime, componentEndTime;

            // The limits come first because the first window is clamped into them.
            GetComponentTimeLimitation(localComp, out componentStartTime, out componentEndTime);

            bool isCalculate;
            // A true result with both times zero still sends a request; that happens when neither
            // LastBinaryEndTime nor the device supplies a start.
            isCalculate = BuildFirstBinaryStartAndEndTimeRequest(localComp, componentStartTime, componentEndTime, out startTime, out endTime);

            if (isCalculate)
            {
                var reqID = Guid.NewGuid();
                var request = BuildBinaryRequest(reqID, startTime, endTime);
                var reqItem = new SentRequestItem(request);

                // The entry is added before sending so BinaryResponse can find it by ID; its
                // dictionary indexer would throw on a reply whose ID was never registered.
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    _sentRequests.Add(reqID, reqItem);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }

                try
                {
                    // LastBinaryFetchingTime is stamped only when SendRequestAsync returns without
                    // throwing.
                    SendRequestAsync(localComp, request, -1);
                    localComp.LastBinaryFetchingTime = PQZDateTime.UtcNowTelroLor;
                }
                catch (Exception ex)
                {
                    // A failed send is reported as a system event carrying the exception message
                    // instead of being rethrown.
                    var systemEvent = new SystemEvent(localComp.CompGuid, EventClass.NotCommittedProtocolRquests,
                        PQZDateTime.UtcNowTelroLor,
                        new List<string>()
                        {
                                ex.Message
                        },
                        120);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                    localComp.IsComponentFetchingBinaryData = false;
                }
            }
            else
            {
                localComp.IsComponentFetchingBinaryData = false;
            }
        }

        /// <summary>
        /// Callback that HandleData invokes after BinaryResponse's data is processed. It acts only
        /// on HandleSucceeded; any other status leaves the chain and the component flag untouched.
        /// On success it sends the window BinaryResponse stored for the component.
        /// </summary>
        private void FinishHandleBinaryData(Guid compGuid, Guid requestID, FENROBEXDataManager.DataManagerHandleStatus status)
        {
            if (status == FENROBEXDataManager.DataManagerHandleStatus.HandleSucceeded)
            {
                GetBasePQZRecord PQZrequest;
                _binaryRequestLock.EnterReadLock();
                try
                {
                    // BinaryResponse writes an entry for this component, value or null, before
                    // passing this method to HandleData, so the lookup here finds that entry.
                    PQZrequest = _componentGuidToBinaryRequest[compGuid];
                }
                finally
                {
                    _binaryRequestLock.ExitReadLock();
                }
                // The component is looked up again by guid and may come back null, in which case
                // nothing is sent.
                var component = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);

                // A null stored request means the last response produced no next window or
                // real-time binary was off. Either that or a stopping service ends the chain and
                // clears the fetching flag.
                if (PQZrequest != null && _serviceStatus != FENROBEXServiceStatusEnum.Stopping)
                {
                    // Each round gets a fresh request ID, while the stored record is reused as the
                    // request's only record.
                    var req = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    req.AddRecord(PQZrequest);
                    var reqItem = new SentRequestItem(req);

                    _sentRequestsLock.EnterWriteLock();
                    try
                    {
                        _sentRequests.Add(req.ID, reqItem);
                    }
                    finally
                    {
                        _sentRequestsLock.ExitWriteLock();
                    }
                    if (component != null)
                    {
                        try
                        {
                            SendRequestAsync(component, req, -1);
                            component.LastBinaryFetchingTime = PQZDateTime.UtcNowTelroLor;
                        }
                        catch (Exception ex)
                        {
                            var systemEvent = new SystemEvent(component.CompGuid, EventClass.NotCommittedProtocolRquests,
                                PQZDateTime.UtcNowTelroLor,
                                new List<string>()
                                {
                                    ex.Message
                                },
                                120);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                            component.IsComponentFetchingBinaryData = false;
                        }
                    }
                }
                else if (component != null)
                {
                    component.IsComponentFetchingBinaryData = false;
                }
            }
        }

        /// <summary>
        /// Computes the first binary window. The start is LastBinaryEndTime, or, when that is zero,
        /// the device's binary data end time. If neither is available, MaxValue marks it unknown
        /// and the method returns true with a 0..0 window. Otherwise the window is
        /// MAX_REQUEST_DURATION_FOR_BINARY long and clamped to the limits. Example with limits
        /// 100..1000 and a duration of 300: start 50 gives 100..400, start 900 gives 900..1000, and
        /// start 1100 returns false.
        /// </summary>
        private bool BuildFirstBinaryStartAndEndTimeRequest(FENROBEXPhysicalComponent comp, long limitStartTime, long limitEndTime
            , out long reqStartTime, out long reqEndTime)
        {
            var isCalculate = true;
            var deviceStartTime = comp.LastBinaryEndTime;
            if (deviceStartTime == 0)
            {
                var devStart = comp.GetBinaryDataEndTime();
                deviceStartTime = PQZDateTime.MaxValue.TicksTelroLor;
                if (devStart != null && devStart.HasValue)
                    deviceStartTime = devStart.Value.TicksTelroLor;
            }

            // The MaxValue sentinel returns before any clamping, so the limits do not apply to
            // this case.
            if (deviceStartTime == PQZDateTime.MaxValue.TicksTelroLor)
            {
                reqStartTime = 0;
                reqEndTime = 0;
                return isCalculate;
            }

            reqStartTime = deviceStartTime;
            reqEndTime = reqStartTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;

            // A start before the limit is moved up to it and the window is rebuilt from there,
            // then cut at the limit end.
            if (reqStartTime < limitStartTime)
            {
                reqStartTime = limitStartTime;
                reqEndTime = reqStartTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;
                if (reqEndTime > limitEndTime)
                {
                    reqEndTime = limitEndTime;
                }
            }
            else if (reqStartTime > limitEndTime)
            {
                isCalculate = false;
            }
            else if (reqEndTime > limitEndTime)
            {
                reqEndTime = limitEndTime;
            }

            return isCalculate;
        }

        /// <summary>
        /// Picks the next binary window from the reply status. Two statuses continue from the
        /// response end, and two jump to the device database start. Any other status ends the
        /// chain. A chosen window is then clamped to the component limits. Unlike the first window,
        /// a start equal to limitEndTime also yields false here.
        /// </summary>
        private bool BuildNextBinaryStartAndEndTimeRequest(PQZStatus status, long requestStartTime
            , long requestEndTime, long responseStartTime, long responseEndTime, long deviceDBStartTime
            , long deviceDBEndTime, long limitStartTime
            , long limitEndTime, out long nextRequestStartTime, out long nextRequestEndTime)
        {
            var result = false;
            nextRequestStartTime = 0;
            nextRequestEndTime = 0;

            switch (status)
            {
                case PQZStatus.BinDataNotFetched:
                    // Continues from where the reply stopped, capped at the device database end.
                    // For example, a response end of 500, DB end of 650 and duration of 300 gives
                    // 500..650.
                    nextRequestStartTime = responseEndTime;
                    nextRequestEndTime = responseEndTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;

                    if (deviceDBEndTime < nextRequestEndTime)
                    {
                        nextRequestEndTime = deviceDBEndTime;
                    }
                    result = true;
                    break;

                case PQZStatus.DBStartAndResponseEndLesser:
                    nextRequestStartTime = responseEndTime;
                    nextRequestEndTime = responseEndTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;

                    if (deviceDBEndTime < nextRequestEndTime)
                    {
                        nextRequestEndTime = deviceDBEndTime;
                    }
                    result = true;
                    break;

                case PQZStatus.DBStartAndResponseStartGreater:
                    // A zero database start is treated as unknown and ends the chain before the
                    // limits are consulted.
                    if (deviceDBStartTime == 0)
                        return false;
                    nextRequestStartTime = deviceDBStartTime;
                    nextRequestEndTime = deviceDBStartTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;
                    result = true;
                    break;

                case PQZStatus.RequestEndGreaterThanDBStart:
                    // The jump to the database start happens only when the previous request ended
                    // before it; otherwise there is nothing newer to ask for.
                    if (requestEndTime < deviceDBStartTime)
                    {
                        nextRequestStartTime = deviceDBStartTime;
                        nextRequestEndTime = nextRequestStartTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;

                default:
                    result = false;
                    break;
            }

            if (result)
            {
                // With limits 100..1000 and a duration of 300, a start of 50 becomes 100..400, a
                // start of 1000 returns false, and 800..1100 is cut to 800..1000.
                if (nextRequestStartTime < limitStartTime)
                {
                    nextRequestStartTime = limitStartTime;
                    nextRequestEndTime = nextRequestStartTime + MAX_REQUEST_DURATION_FOR_BINARY.TicksTelroLor;
                    if (nextRequestEndTime > limitEndTime)
                    {
                        nextRequestEndTime = limitEndTime;
                    }
                }
                else if (nextRequestStartTime >= limitEndTime)
                {
                    result = false;
                }
                else if (nextRequestEndTime > limitEndTime)
                {
                    nextRequestEndTime = limitEndTime;
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps a single GetBasePQZRecord carrying the window into a request with the given ID and
        /// Guid.Empty as second argument. FinishHandleBinaryData builds its requests the same way
        /// from a stored record.
        /// </summary>
        private FENROBEXRequest BuildBinaryRequest(Guid reqID,
            long reqStartTime, long reqEndTime)
        {
            var PQZRecord = new GetBasePQZRecord(null,
                reqStartTime, reqEndTime);

            var PQZRequest = new FENROBEXRequest(reqID, Guid.Empty);
            PQZRequest.AddRecord(PQZRecord);
            return PQZRequest;
        }

        /// <summary>
        /// Handles a binary reply matched to a request registered by FetchBinaryDataTask or
        /// FinishHandleBinaryData. It removes that entry, computes the next window from the reply,
        /// stores it or null for the component, and only then passes the reply to the data manager.
        /// That order matters because the callback reads the stored value.
        /// </summary>
        private void BinaryResponse(
               FENROBEXPhysicalComponent localComp,
               Guid reqID, BasePQZRecord PQZrecord)
        {
            _sentRequestsLock.EnterWriteLock();
            SentRequestItem reqItem;
            try
            {
                // The indexer throws when the ID is not registered, so only replies to requests
                // added by this class are handled.
                reqItem = _sentRequests[reqID];
                _sentRequests.Remove(reqID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            // Despite its name, this is the record from the original request, and it supplies the
            // requested start and end times.
            var deviceResponse = reqItem.Request.GetRecords().First() as GetBasePQZRecord;
            var reqStartTime = deviceResponse.StartTime;
            var reqEndTime = deviceResponse.EndTime;

            long limitStartTime, limitEndTime;
            GetComponentTimeLimitation(localComp, out limitStartTime, out limitEndTime);

            long startTime, endTime;
            var isCalculate = BuildNextBinaryStartAndEndTimeRequest(
                PQZrecord.Status,
                reqStartTime,
                reqEndTime,
                PQZrecord.StartTime.TicksTelroLor,
                PQZrecord.EndTime.TicksTelroLor,
                PQZrecord.DBStartTime.TicksTelroLor,
                PQZrecord.DBEndTime.TicksTelroLor,
                limitStartTime,
                limitEndTime,
                out startTime,
                out endTime);

            // The setting is read on every reply, so turning it off stops the chain at the next
            // response.
            var binaryRealTime = localComp.GetLastConfiguration<bool>(StandardConfigurationEnum.BinaryRealTime);
            if (isCalculate && binaryRealTime)
            {
                var unhandledRequest = new GetBasePQZRecord(null, startTime, endTime);
                _binaryRequestLock.EnterWriteLock();
                try
                {
                    // The assignment overwrites any window left from an earlier response; only the
                    // latest pending window per component is kept.
                    _componentGuidToBinaryRequest[localComp.CompGuid] = unhandledRequest;
                }
                finally
                {
                    _binaryRequestLock.ExitWriteLock();
                }
            }
            else
            {
                //For remove binary request in case the user changed the binary real time flag
                _binaryRequestLock.EnterWriteLock();
                try
                {
                    _componentGuidToBinaryRequest[localComp.CompGuid] = null;
                }
                finally
                {
                    _binaryRequestLock.ExitWriteLock();
                }
            }

            var req = new FENROBEXRecordsContainer();
            req.AddRecord(PQZrecord);
            // The record is wrapped in a new container, and completion is reported through
            // FinishHandleBinaryData with the same request ID.
            FENROBEXDataManager.Instance.HandleData(req, localComp.CompGuid, reqID, FinishHandleBinaryData, true);
        }

        #endregion

        #region GetBaseData

        /// <summary>
        /// Runs one historical fetch pass over started components. The flag guards against reentry
        /// but is not atomic, so two passes started together could both get past the check.
        /// </summary>
        private void FetchHistoricalDataOpp()
        {
            if (_currentlyFetchingHistoricalData)
                return;
            _currentlyFetchingHistoricalData = true;
            try
            {
                foreach (FENROBEXPhysicalComponent component in SolsaVelsManager.Instance.GetPhysicalComponents())
                {
                    try
                    {
                        // Only started components are considered for historical fetching.
                        if (component.CompStatus != ComponentStatus.Started)
                            continue;

                        // Components that do not currently need historical data are skipped
                        // without touching their group number.
                        if (IsComponentNeedToFetchHistoricalData(component, false) == false) continue;

                        // A service no longer Running stops the whole pass with break, not just
                        // this component.
                        if (_serviceStatus != FENROBEXServiceStatusEnum.Running)
                            break;

                        // -1 means no group to recalculate, and the initial fetch path runs with
                        // group 0. Otherwise HandleFinishRefetchAndGetNewGroup may replace the
                        // group, and the check below treats a -1 result the same way.
                        var tmp = GetNextGroupForCalculate(component);
                        if (tmp != -1)
                        {
                            tmp = HandleFinishRefetchAndGetNewGroup(component, tmp);
                        }
                        else
                        {
                            component.DataFetchInfo.CalcGroupNum = 0;
                        }

                        if (component.IsNeedToStopHistoricalDataFetch)
                            continue;

                        Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> willBeRefetched = null;

                        // Group numbers are stored as byte, so only values 0..255 are kept as is.
                        if (tmp == -1)
                        {
                            component.DataFetchInfo.CalcGroupNum = 0;
                            willBeRefetched = InitialFetchingData(component);
                        }
                        else
                        {
                            component.DataFetchInfo.CalcGroupNum = (byte)tmp;
                            willBeRefetched = InitialRefetchingData(component, tmp);
                        }

                        if (component.IsNeedToStopHistoricalDataFetch)
                            continue;

                        if (willBeRefetched != null && 0 < willBeRefetched.Count)
                        {
                            // On the initial-fetch path tmp is -1, and in the default unchecked
                            // context the byte cast stores 255.
                            component.RefetchGroupNum = (byte)tmp;
                            if (component.DataFetchInfo.IsRefetchMode == false)
                            {
                                WriteMessageLog(
                                string.Format("Data Fetcher FetchHistoricalDataOpp - before component.ElectricalConfsChangedTime, FetchParametersInfo.IsRefetchMode {0}, compGuid: {1}",
                                component.DataFetchInfo.IsRefetchMode, component.CompGuid),
                                EventLogEntryType.SuccessAudit);

                                // Fetching starts only when the configuration change times
                                // computed during parameter preparation are present.
                                if (component.ElectricalConfsChangedTime == null || component.ElectricalConfsChangedTime.Count == 0)
                                    continue;
                                IterateOverSyncAndStartFetching(component, willBeRefetched);
                            }
                            else
                            {
                                WriteMessageLog(
                                    string.Format("Data Fetcher FetchHistoricalDataOpp - before component.ElectricalConfsChangedTimeForRefetch, FetchParametersInfo.IsRefetchMode {0}, compGuid: {1}",
                                        component.DataFetchInfo.IsRefetchMode, component.CompGuid),
                                    EventLogEntryType.SuccessAudit);

                                if (component.ElectricalConfsChangedTimeForRefetch == null || component.ElectricalConfsChangedTimeForRefetch.Count == 0)
                                    continue;
                                IterateOverSyncAndStartRefetching(component, willBeRefetched);
                            }
                        }
                        else
                        {
                            // An empty result while in refetch mode marks the refetch round as
                            // finished for this group.
                            if (component.DataFetchInfo.IsRefetchMode)
                            {
                                ChangeStatusAndClearDataInfoAfterRefetch(component, tmp);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception)
            {
                // An exception outside the per-component handler ends the pass, and the finally
                // block still clears the flag.
                return;
            }
            finally
            {
                // Clearing in finally lets the next timer call run a pass even after a break,
                // continue or exception.
                _currentlyFetchingHistoricalData = false;
            }
        }

        /// <summary>
        /// Builds the part-0 parameter set for a component's initial historical fetch while holding
        /// prmsFetchLock for writing. A pending configuration change triggers a full rebuild,
        /// including rewinding fetch times and reloading change times. IsPrmsUpdated triggers a
        /// rebuild that reuses the cached change times. Otherwise the current parameters are only
        /// snapshotted. Null is returned when the component has no HistoricalDataParams.
        /// </summary>
        private Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> InitialFetchingData(FENROBEXPhysicalComponent component)
        {
            Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> prmsToFetch = null;

            prmsFetchLock.EnterWriteLock();
            try
            {
                bool isNeedToFetchPrmsForFirstRequest = false;

                if (component.IsNeedToUpdatePrmsDueToConfigurationChange)
                {
                    // The change time is captured before being reset to MaxValue, so a later
                    // configuration change can record a new time.
                    var componentChangeConfTime = component.ChangeConfTimeInTicks;
                    component.IsNeedToUpdatePrmsDueToConfigurationChange = false;
                    component.ChangeConfTimeInTicks = PQZDateTime.MaxValue.TicksTelroLor;

                    historicalDataPrmsLock.EnterReadLock();
                    Dictionary<FetchParametersInfo, long> compLastHistoricalDataEndTime;
                    try
                    {
                        // The copy lets the loop below run without holding historicalDataPrmsLock
                        // while UpdateLastFetchingTimeForHistoricalInterval changes the original
                        // entries.
                        compLastHistoricalDataEndTime = new Dictionary<FetchParametersInfo, long>(component.LastHistoricalDataEndTime);
                    }
                    finally
                    {
                        historicalDataPrmsLock.ExitReadLock();
                    }
                    //Update last fetch time by changing in configuration
                    if (componentChangeConfTime != 0)
                    {
                        // Each interval fetched past the configuration change is rewound to the
                        // change time. With a change at 5000, a last end of 8000 is rewound to
                        // 5000, and a last end of 4000 is left alone.
                        foreach (var prms in compLastHistoricalDataEndTime)
                        {
                            var numPrms = prms.Key;
                            var lastFetchETime = prms.Value;
                            lastFetchETime = GetLastTimeOfFetchedBaseData(component, numPrms, lastFetchETime);
                            //Update last fetch time by changing in configuration
                            if (componentChangeConfTime < lastFetchETime)
                            {
                                UpdateLastFetchingTimeForHistoricalInterval(component, numPrms, componentChangeConfTime);
                            }
                        }
                    }

                    List<long> electricalConfsChangedTime = null;
                    // MaxValue means neither fetch type has a recorded last fetch time, which is
                    // the first-fetch case handled below.
                    var startFetchTime = component.GetMinLastFetchHistoricalTime(new List<FetchTypeEnum>() { FetchTypeEnum.HistoricalBase, FetchTypeEnum.HistoricalStatisticsAndWave });

                    //This check if first fetch, if yes then electrical conf details are the current, else they are empty and must be fetched
                    if (PQZDateTime.MaxValue.TicksTelroLor == startFetchTime)
                    {
                        electricalConfsChangedTime = GetElectricalConfsChangedTime(component, -1);

                        component.ElectricalConfsChangedTime = electricalConfsChangedTime;

                        //This is the case in which the component was created as new
                        if (0 < electricalConfsChangedTime.Count)
                        {
                            // The earliest change time becomes the fetch start; with no change
                            // times the start is 0.
                            startFetchTime = electricalConfsChangedTime.First();
                        }
                        else
                        {
                            startFetchTime = 0;
                        }
                    }
                    else
                    {
                        electricalConfsChangedTime = GetElectricalConfsChangedTime(component, startFetchTime);

                        component.ElectricalConfsChangedTime = electricalConfsChangedTime;

                        //This is the case when the component is continues from the last fetch time and the configuration hasn't been changed since.
                        isNeedToFetchPrmsForFirstRequest = IsNeedToFetchPrmsForFirstRequest(component, isNeedToFetchPrmsForFirstRequest, startFetchTime);
                    }

                    // This is filled only once per component and only when the stored value is not
                    // MaxValue.
                    if (component.LastDataTimeUpdateFetchToStartHistoricalCalc == 0)
                    {
                        var tmp = component.GetHistoricalDataLastTimeInInterval(-1, FetchTypeEnum.HistoricalLastUpdateToCalc);
                        if (tmp != PQZDateTime.MaxValue)
                            component.LastDataTimeUpdateFetchToStartHistoricalCalc = tmp.TicksTelroLor;
                    }
                    // The one-tick window startFetchTime..startFetchTime+1 rebuilds the parameter
                    // collections as they stand at the fetch start.
                    UpdateParametersAndCollectionsOfHistoricalDataFetch(component, startFetchTime, startFetchTime + 1,
                        -1, IntervalSynchronized.All, false, null, null);
                    historicalDataPrmsLock.EnterReadLock();
                    try
                    {
                        if (component.HistoricalDataParams == null)
                        {
                            // The flag is restored so the next pass retries this configuration
                            // path. Returning inside the try still releases both locks through
                            // their finally blocks.
                            component.IsNeedToUpdatePrmsDueToConfigurationChange = true;
                            return null;
                        }
                        // ToDictionary makes a new dictionary, but its keys and lists are the
                        // component's own objects, so flags set on the keys below change the
                        // component's entries.
                        prmsToFetch = component.HistoricalDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);

                    }
                    finally
                    {
                        historicalDataPrmsLock.ExitReadLock();
                    }
                    // The snapshot is taken again after the load so the returned set matches the
                    // dictionary as it stands after TryToLoadAllTypeOfPrms.
                    TryToLoadAllTypeOfPrms(component, prmsToFetch, electricalConfsChangedTime, startFetchTime, 6);

                    historicalDataPrmsLock.EnterReadLock();
                    try
                    {
                        prmsToFetch = component.HistoricalDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);
                    }
                    finally
                    {
                        historicalDataPrmsLock.ExitReadLock();
                    }

                    // When continuing from an earlier fetch, every part-0 key is marked so its
                    // parameters are loaded with the first request.
                    if (isNeedToFetchPrmsForFirstRequest)
                    {
                        foreach (var prms in prmsToFetch)
                        {
                            prms.Key.IsNeedToLoadPrms = true;
                        }
                    }
                }
                else
                {
                    if (component.IsPrmsUpdated)
                    {
                        // The flag is cleared before the rebuild, so each update is handled by one
                        // pass.
                        component.IsPrmsUpdated = false;

                        long startFetchTime = component.GetMinLastFetchHistoricalTime(new List<FetchTypeEnum>() { FetchTypeEnum.HistoricalBase, FetchTypeEnum.HistoricalStatisticsAndWave });
                        List<long> electricalConfsChangedTime = component.ElectricalConfsChangedTime;

                        //Check if this is the first request
                        if (PQZDateTime.MaxValue.TicksTelroLor == startFetchTime)
                        {
                            // Cached change times are reused; they are fetched from the component
                            // only when missing or empty.
                            if (component.ElectricalConfsChangedTime == null || component.ElectricalConfsChangedTime.Count == 0)
                            {
                                electricalConfsChangedTime = GetElectricalConfsChangedTime(component, -1);

                                component.ElectricalConfsChangedTime = electricalConfsChangedTime;
                            }

                            //This is the first request
                            if (0 < component.ElectricalConfsChangedTime.Count)
                            {
                                startFetchTime = electricalConfsChangedTime.First();
                            }
                            else
                            {
                                startFetchTime = 0;
                            }
                        }
                        else
                        {
                            isNeedToFetchPrmsForFirstRequest = IsNeedToFetchPrmsForFirstRequest(component,
                                isNeedToFetchPrmsForFirstRequest, startFetchTime);
                        }

                        // Same one-tick rebuild as the configuration-change path, but without
                        // rewinding fetch times or running TryToLoadAllTypeOfPrms.
                        UpdateParametersAndCollectionsOfHistoricalDataFetch(component, startFetchTime,
                            startFetchTime + 1, -1,
                            IntervalSynchronized.All, false, null, null);

                        historicalDataPrmsLock.EnterReadLock();
                        try
                        {
                            if (component.HistoricalDataParams == null)
                                return null;

                            prmsToFetch = component.HistoricalDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);
                        }
                        finally
                        {
                            historicalDataPrmsLock.ExitReadLock();
                        }

                        if (isNeedToFetchPrmsForFirstRequest)
                        {
                            foreach (var prms in prmsToFetch)
                            {
                                prms.Key.IsNeedToLoadPrms = true;
                            }
                        }
                    }
                    else
                    {
                        // With no change pending, the current part-0 parameters are returned as a
                        // fresh dictionary over the same objects.
                        historicalDataPrmsLock.EnterReadLock();
                        try
                        {
                            if (component.HistoricalDataParams == null)
                                return null;

                            prmsToFetch = component.HistoricalDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);
                        }
                        finally
                        {
                            historicalDataPrmsLock.ExitReadLock();
                        }
                    }
                }

            }
            finally
            {
                // Released in finally, so each early return of null also frees prmsFetchLock.
                prmsFetchLock.ExitWriteLock();
            }
            return prmsToFetch;
        }
        #endregion
    }
}
