/*
 * Handles device responses and decides, per physical component, which kinds of data need fetching.
 * ResponseCallBack maps a connection ID to its component, screens out null, empty and error
 * responses, and dispatches on the first record's type to handlers such as EventDataResponse,
 * which turns an events answer into an optional follow-up window. The IsComponentNeedTo… checks
 * gate each kind of fetch on acquisition settings, investigation and delete state, an in-flight
 * flag and elapsed time, and several of them set that flag and a timestamp when they return true.
 * ConnectionControl closes the gateway connection of each component whose last fetch is old enough
 * and whose fetching is not wanted, and prunes components that can no longer be found. The send
 * helpers take the gateway connection type from the ConnectionsInformation setting unless one is
 * passed in. The shared maps of sent requests, event follow-ups and connection IDs are written
 * under separate reader-writer locks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        /// <summary>
        /// Consumes one events response in four steps. It retires the sent request and works out
        /// how far the returned events reach. It then records in _requestIDToEventDataRequest,
        /// under the same request ID, either a follow-up window or a null request. Last, it hands
        /// the events to the data manager with FinishHandleEvents as the completion callback, or
        /// calls FinishHandleEvents at once when no events came back.
        /// </summary>
        private void EventDataResponse(FENROBEXPhysicalComponent localComp, Guid reqID, EventsRecord dataRecord)
        {
            // ResponseCallBack only reads this map; the entry is taken out here, under the write
            // lock, before any handling. This means the early EventsNotExist return below happens
            // after the entry is already gone.
            _sentRequestsLock.EnterWriteLock();
            SentRequestItem sentRequestItem;
            try
            {
                sentRequestItem = _sentRequests[reqID];
                _sentRequests.Remove(reqID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            // Only the first record of the original request is read, as a GetEventsRecord; its
            // EndTime is the outer bound of any follow-up window built below.
            GetEventsRecord evnetRequest = sentRequestItem.Request.GetRecords()[0] as GetEventsRecord;
            PQZDateTime startTime = new PQZDateTime(evnetRequest.StartTime);
            long originEndTime = evnetRequest.EndTime;

            // A follow-up window is built only when FetchEventAttributesAndStatusChanged and data
            // acquisition are both enabled.
            bool isAttributesAndStatusRequest =
                localComp.GetLastConfiguration<bool>(StandardConfigurationEnum
                    .FetchEventAttributesAndStatusChanged);
            if (isAttributesAndStatusRequest && IsDataAcquisitionEnabled(localComp))
            {
                isAttributesAndStatusRequest = true;
            }
            else
            {
                isAttributesAndStatusRequest = false;
            }

            PQZDateTime originalStartTime = new PQZDateTime(dataRecord.StartTime);
            long newStartTime = 0;
            long newEndTime = 0;

            
                // A non-Pass status that still carries events ends the window at the latest event
                // start. With no events at all, the request is reported as EventsNotExist and the
                // method stops without touching _requestIDToEventDataRequest.
                if (dataRecord.Status != PQZStatus.Pass)
                {
                    var lastTimeFetchingEvents = PQZDateTime.MinValue;
                    if (dataRecord.GetEventsContainer().Count > 0)
                    {
                        foreach (var eventBase in dataRecord.GetEventsContainer())
                        {
                            // Keeps the largest start tick. Because the search starts from 0, only
                            // positive tick values move it. Example: events starting at ticks 100,
                            // 250 and 180 give newStartTime 250 and so newEndTime 250.
                            if (newStartTime < eventBase.StartTime.TicksTelroLor)
                                newStartTime = eventBase.StartTime.TicksTelroLor;
                        }

                        newEndTime = newStartTime;
                    }
                    else
                    {
                        HandleErrorRecord(localComp, reqID, PQZStatus.EventsNotExist, "EventDataResponse", null, sentRequestItem, null);
                        return;
                    }
                }
                else
                {
                    // Below MAX_NUM_EVENTS_IN_RESPONSE events, the response's own EndTime closes
                    // the window. At or above that count, the latest event start is used instead,
                    // as in the non-Pass branch.
                    if (dataRecord.GetEventsContainer().Count < MAX_NUM_EVENTS_IN_RESPONSE)
                    {
                        newEndTime = dataRecord.EndTime;
                    }
                    else
                    {
                        foreach (var eventBase in dataRecord.GetEventsContainer())
                        {
                            if (newStartTime < eventBase.StartTime.TicksTelroLor)
                                newStartTime = eventBase.StartTime.TicksTelroLor;
                        }

                        newEndTime = newStartTime;
                    }
                }

                if (isAttributesAndStatusRequest)
                {

                    bool res = false;

                    try
                    {
                        // Example: originEndTime 1000 and newEndTime 250 give a follow-up request
                        // for ticks 250 to 1000. When newEndTime has reached 1000 or more, no
                        // follow-up is made.
                        res = newEndTime < originEndTime;
                    }
                    catch (Exception)
                    {
                        res = false;
                    }

                    if (res)
                    {
                        // The follow-up record has an empty Guid and starts at newEndTime. It
                        // therefore resumes from the latest point already received, not from the
                        // original start.
                        GetEventsRecord getEventAndStatusRequest = new GetEventsRecord(default(Guid), newEndTime,
                            originEndTime);

                        _eventDataRequestLock.EnterWriteLock();
                        try
                        {
                            _requestIDToEventDataRequest[reqID] = new EventRequest(
                                getEventAndStatusRequest, newEndTime);
                        }
                        finally
                        {
                            _eventDataRequestLock.ExitWriteLock();
                        }
                    }
                    else
                    {
                        // With no follow-up left, the events fetch counts as finished now.
                        // IsComponentNeedToFetchEvents measures its interval from this stamp, and
                        // a null request is stored with the end time reached.
                        localComp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
                        _eventDataRequestLock.EnterWriteLock();
                        try
                        {
                            _requestIDToEventDataRequest[reqID] = new EventRequest(null, newEndTime);
                        }
                        finally
                        {
                            _eventDataRequestLock.ExitWriteLock();
                        }
                    }
                }
                else
                {
                    // Without the attribute-and-status setting, the fetch always ends here,
                    // whatever newEndTime is.
                    localComp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
                    _eventDataRequestLock.EnterWriteLock();
                    try
                    {
                        _requestIDToEventDataRequest[reqID] = new EventRequest(null, newEndTime);
                    }
                    finally
                    {
                        _eventDataRequestLock.ExitWriteLock();
                    }
                }
            
            EventsContainer returnedEvents = dataRecord.GetEventsContainer();

            // Non-empty events go to the data manager wrapped in a fresh records container, which
            // calls FinishHandleEvents when done. A null or empty container calls
            // FinishHandleEvents directly with Success, so the finish step runs on both paths.
            if (returnedEvents != null && returnedEvents.Count > 0)
            {
                FENROBEXRecordsContainer newDataRecord = new FENROBEXRecordsContainer();
                newDataRecord.AddRecord(dataRecord);
                FENROBEXDataManager.Instance.HandleData(newDataRecord, localComp.CompGuid, reqID, FinishHandleEvents,
                    true);
            }
            else
            {
                FinishHandleEvents(localComp.CompGuid, reqID,
                    FENROBEXDataManager.DataManagerHandleStatus.Success);
            }
        }

        /// <summary>
        /// Walks a snapshot of component-to-connection pairs. It closes the gateway connection of
        /// each component whose last fetch is at least PERIODIC_TIME_FOR_CLOSING_CONNECTION old and
        /// whose fetching is not wanted. Components that SolsaVelsManager no longer returns are
        /// pruned from the maps afterwards.
        /// </summary>
        private void ConnectionControl()
        {
            // _currentlySendNop acts as a busy flag: a call made while a pass is running returns
            // at once. The finally block clears the flag even when the pass throws, and any
            // exception inside the pass is swallowed.
            if (_currentlySendNop == false)
            {
                _currentlySendNop = true;
                try
                {
                    Dictionary<Guid, Guid> gatewyDic = null;
                    _gatewyLock.EnterReadLock();
                    try
                    {
                        // Copying under the read lock lets the loop, including its CloseConnection
                        // calls, run without holding _gatewyLock. It also keeps the loop
                        // unaffected by map changes made meanwhile.
                        gatewyDic = new Dictionary<Guid, Guid>(_componentsToConnectionIDs);
                    }
                    finally
                    {
                        _gatewyLock.ExitReadLock();
                    }

                    PQZDateTime now = PQZDateTime.UtcNowTelroLor;
                    List<Guid> componentsToRemove = new List<Guid>();

                    foreach (KeyValuePair<Guid, Guid> pair in gatewyDic)
                    {
                        Guid compID = pair.Key;
                        var connectionID = pair.Value;
                        PQZDateTime lastRequestTime;
                        // Components without a last-fetching time are skipped entirely; they are
                        // neither closed nor pruned.
                        if (ComponentsToLastFetchingTime.TryGetValue(compID,
                            out lastRequestTime))
                        {
                            FENROBEXPhysicalComponent comp;
                            if (SolsaVelsManager.Instance.TryGetPhysicalComponent(compID, out comp))
                            {
                                if ((now - lastRequestTime) >= PERIODIC_TIME_FOR_CLOSING_CONNECTION)
                                {
                                    // A component already marked DataAcquisitionFinished is left
                                    // alone, so later passes do not close its connection again.
                                    if (comp.FetchingDataStatus != FetchingDataStatusEnum.DataAcquisitionFinished)
                                    {

                                        // Disabled acquisition or a blacklisted component closes
                                        // the connection at once, without looking at the other
                                        // four settings.
                                        if (!IsDataAcquisitionEnabled(comp) ||
                                            comp.IsInBlackList)
                                        {
                                            comp.FetchingDataStatus =
                                                FetchingDataStatusEnum.DataAcquisitionFinished;
                                            CloseConnection(compID);
                                        }
                                        else
                                        {
                                            bool notNeedToFetchConfigurations = false;
                                            bool hasConfigurationsSetting = comp.TryGetLastConfiguration<bool>(
                                                StandardConfigurationEnum.ConfigurationsValidAndUpdated,
                                                out notNeedToFetchConfigurations);
                                            bool notNeedToFetchRms;
                                            bool hasRmsSetting = comp.TryGetLastConfiguration<bool>(
                                                StandardConfigurationEnum.STD_ENABLE_FETCHING_HISTORICAL_DATA,
                                                out notNeedToFetchRms);
                                            bool notNeedToFetchInstantData;
                                            bool hasInstantDataSetting = comp.TryGetLastConfiguration<bool>(
                                                StandardConfigurationEnum.STD_ENABLE_FETCHING_INSTANT_DATA,
                                                out notNeedToFetchInstantData);
                                            bool notNeedToFetchEvents;
                                            bool hasEventsSetting = comp.TryGetLastConfiguration<bool>(
                                                StandardConfigurationEnum.FetchEventEnabled,
                                                out notNeedToFetchEvents);

                                            // The connection is closed only when at least one of
                                            // the four settings exists and every value read is
                                            // false. For example,
                                            // STD_ENABLE_FETCHING_HISTORICAL_DATA set to true
                                            // keeps the connection open.
                                            if (hasConfigurationsSetting ||
                                                hasRmsSetting ||
                                                hasInstantDataSetting ||
                                                hasEventsSetting)
                                            {
                                                if (!notNeedToFetchConfigurations &&
                                                    !notNeedToFetchRms &&
                                                    !notNeedToFetchInstantData &&
                                                    !notNeedToFetchEvents)
                                                {
                                                    comp.FetchingDataStatus =
                                                        FetchingDataStatusEnum.DataAcquisitionFinished;
                                                    // An EndFetching file fetcher is set back to Waiting
                                                    // as the connection closes.
                                                    if (comp.FileFetcherStatus ==
                                                        FileFetcherStatusEnum.EndFetching)
                                                    {
                                                        comp.FileFetcherStatus = FileFetcherStatusEnum.Waiting;
                                                    }

                                                    CloseConnection(compID);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Collected rather than removed here, because the loop walks the
                                // snapshot and the real maps need the write lock.
                                componentsToRemove.Add(compID);
                            }
                        }
                    }

                    _gatewyLock.EnterWriteLock();
                    try
                    {
                        // Each pruned component is dropped from the last-fetching map, from the
                        // component-to-connection map, and from every reverse-map entry that
                        // points at it. ToList copies the matches so that removing them does not
                        // disturb the enumeration.
                        foreach (var compID in componentsToRemove)
                        {
                            ComponentsToLastFetchingTime.Remove(compID);
                            _componentsToConnectionIDs.Remove(compID);
                            foreach (KeyValuePair<Guid, Guid> pair in _connectionsIDsToComponents
                                .Where(x => x.Value == compID).ToList())
                            {
                                _connectionsIDsToComponents.Remove(pair.Key);
                            }
                        }
                    }
                    finally
                    {
                        _gatewyLock.ExitWriteLock();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _currentlySendNop = false;
                }
            }
        }

        /// <summary>
        /// Sends a request without waiting for its answer. A gatewayConnectionTypeNum of -1 means
        /// the type is read from the ConnectionsInformation setting; any other value is cast
        /// straight to GatewayConnectionTypeEnum. useFileeGateway routes the request through
        /// FileFetchGateway instead of DeviceGateway.
        /// </summary>
        private void SendRequestAsync(FENROBEXPhysicalComponent component, FENROBEXRequest request,
            System.Int16 gatewayConnectionTypeNum = -1, bool useFileeGateway = false)
        {
            // DeviceGateway must exist for both routes, including the FileFetchGateway one.
            if (component.DeviceGateway == null)
            {
                throw new Exception("Device gateway not exists!");
            }

            //first connection will be default from type 1 = MainConnection
            //second will be from compConfigurations
            byte gatewayConnectionNum = 0;
            if (gatewayConnectionTypeNum == -1)
            {
                component.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ConnectionsInformation,
                    out gatewayConnectionNum);
            }
            else
            {
                gatewayConnectionNum = (byte) gatewayConnectionTypeNum;
            }


            IOperationStatus operationStatus = null;
            if (useFileeGateway)
            {
                operationStatus =
                    component.FileFetchGateway.RequestDeviceAsync(request,
                        (GatewayConnectionTypeEnum) gatewayConnectionNum);
            }
            else
            {
                operationStatus =
                    component.DeviceGateway.RequestDeviceAsync(request, (GatewayConnectionTypeEnum) gatewayConnectionNum);
            }


            // A failed send marks the component's connections as failed before throwing, and the
            // exception text carries the status code.
            if (operationStatus.StatusCode != StatusCode.Success)
            {
                UpdateConnectionsStatusToFailed(component);
                throw new Exception("Async request status is failed " +
                                    operationStatus.StatusCode.ToString());
            }
        }

        /// <summary>
        /// Sends on the configured connection type through the gateway variant that does not open a
        /// new connection; there is no null check on DeviceGateway here.
        /// </summary>
        private void SendRequestAsyncWithoutOpenningNewConnection(FENROBEXPhysicalComponent component, FENROBEXRequest request)
        {
            //first connection will be default from type 1 = MainConnection
            //second will be from compConfigurations
            byte gatewayConnectionNum = 0;
            component.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ConnectionsInformation,
                out gatewayConnectionNum);
            component.DeviceGateway.RequestDeviceAsyncWithoutOpenNewConnection(request,
                (GatewayConnectionTypeEnum) gatewayConnectionNum);
        }

        /// <summary>
        /// Builds a single-record request that carries the session ID as STD_SESSION_ID. It sends
        /// the request through the gateway variant that leaves the last fetching time unchanged, on
        /// the connection type passed in. The request gets a new Guid while the session ID is
        /// reused, and the gateway's status is returned to the caller unchecked.
        /// </summary>
        private IOperationStatus SendNopRequestAsync(FENROBEXPhysicalComponent component, Guid sessionID,
            GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.MainConnection)
        {
            var compGuid = component.CompGuid;

            //first connection will be default from type 1 = MainConnection
            //second will be from compConfigurations
            byte gatewayConnectionNum = 0;
            component.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ConnectionsInformation,
                out gatewayConnectionNum);

            ConfigurationParameterAndValueContainer container =
                new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessionID.ToString());

            // Enum.Parse turns the number's text into an OperationType, and it accepts a numeric
            // string even when no named member has that value.
            OperationRequestRecord record = new OperationRequestRecord(
                null, (OperationType) System.Enum.Parse(typeof(OperationType), ((int) 99999).ToString()), container);

            FENROBEXRequest req = new FENROBEXRequest(System.Guid.NewGuid(), sessionID);
            req.AddRecord(record);

            return component.DeviceGateway.RequestDeviceAsyncWithoutUpdateLastFetchingTime(req,
                gatewayConnectionTypeEnum);
        }

        /// <summary>
        /// The blocking counterpart: it returns the gateway's response container directly and uses
        /// the connection type from ConnectionsInformation.
        /// </summary>
        private FENROBEXRecordsContainer SendRequest(FENROBEXPhysicalComponent component, FENROBEXRequest request)
        {
            //first connection will be default from type 1 = MainConnection
            //second will be from compConfigurations
            byte gatewayConnectionNum = 0;
            component.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ConnectionsInformation,
                out gatewayConnectionNum);

            return component.DeviceGateway.RequestDevice(request, true, false,
                (GatewayConnectionTypeEnum) gatewayConnectionNum,
                DeviceGatewayRequestAproach.RequestDevice);
        }

        /// <summary>
        /// Returns, in ticks, the time window that data is limited to. When
        /// UseDataDateTimeLimitation is missing or false, the window is the full Int64 range, so
        /// nothing is excluded. When it is true, both bounds come from the start and end limitation
        /// settings.
        /// </summary>
        private void GetComponentTimeLimitation(FENROBEXPhysicalComponent localComp, out long limitStartTime,
            out long limitEndTime)
        {
            limitStartTime = System.Int64.MinValue;
            limitEndTime = System.Int64.MaxValue;

            bool res;
            if (!localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.UseDataDateTimeLimitation,
                out res))
            {
                res = false;
            }

            if (res == true)
            {
                limitStartTime = localComp
                    .GetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.StartDateTimeLimitation)
                    .TicksTelroLor;
                limitEndTime = localComp
                    .GetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.EndDateTimeLimitation)
                    .TicksTelroLor;
            }
        }

        /// <summary>
        /// Acts only for components that have a recorded connection ID. The ID itself is not used:
        /// the device gateway's connection is closed and the maps are left as they are.
        /// </summary>
        private void CloseConnection(Guid compGuid)
        {
            Guid connectionID;
            if (_componentsToConnectionIDs.TryGetValue(compGuid, out connectionID))
            {
               
                FENROBEXPhysicalComponent comp = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                 if (comp.DeviceGateway != null)
                {
                    comp.DeviceGateway.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Binary fetching is due only for a component that meets every one of these conditions: it
        /// is started, not under investigation, not already fetching binary data, has acquisition
        /// enabled, is not deleting data and has FetchWaveformEnabled true. Even then,
        /// BinaryDataFetchingIntervalInMinutes must have passed since LastBinaryFetchingTime.
        /// </summary>
        private bool IsComponentNeedToFetchBinaryData(FENROBEXPhysicalComponent comp)
        {
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return false;
            }

            if (comp.IsInvestigation)
            {
                return false;
            }

            
            if (comp.IsComponentFetchingBinaryData)
            {
                return false;
            }
            if (IsDataAcquisitionEnabled(comp) == false)
            {
                return false;
            }
            if (comp.IsInDeleteDataStatus)
            {
                return false;
            }
            bool res;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.FetchWaveformEnabled, out res))
            {
                res = false;
            }

            if (res == false)
            {
                return false;
            }

            var fetchingBinaryInterval =
                comp.GetLastConfiguration<double>(StandardConfigurationEnum.BinaryDataFetchingIntervalInMinutes);
            var lastTimeFetchingBinary = comp.LastBinaryFetchingTime;
            // Example: with an interval of 30 and a last fetch 20 minutes ago the result is false;
            // after 31 minutes it is true. Unlike the configuration and events checks, this method
            // does not set an in-flight flag.
            if ((PQZDateTime.UtcNowTelroLor - lastTimeFetchingBinary).TotalMinutes <
                fetchingBinaryInterval)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the binary check, CompStatus is not consulted here. Passing isCurrentlyFetching
        /// true skips the configuration-readiness checks, so a fetch already under way is not held
        /// back by them.
        /// </summary>
        private bool IsComponentNeedToFetchHistoricalData(FENROBEXPhysicalComponent comp, bool isCurrentlyFetching)
        {
            if (comp.IsInvestigation)
            {
                return false;
            }

            if (IsDataAcquisitionEnabled(comp) == false)
            {
                return false;
            }
            if (comp.IsInDeleteDataStatus)
            {
                return false;
            }
            bool historicalDataRequestEnabled;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.STD_ENABLE_FETCHING_HISTORICAL_DATA,
                out historicalDataRequestEnabled))
            {
                historicalDataRequestEnabled = false;
            }

            if (historicalDataRequestEnabled == false)
            {
                return false;
            }
            if (!isCurrentlyFetching)
            {
                bool areConfigurationsValidAndUpdated = false;
                comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.ConfigurationsValidAndUpdated,
                    out areConfigurationsValidAndUpdated);
                // With configurations marked valid, a configuration response must have arrived at
                // least once, meaning its time is no longer MinValue. Without that mark, only
                // G5_UNIT_TYPE units are held back, until their last electrical configuration has
                // a non-empty channel topology; other unit types pass.
                if (areConfigurationsValidAndUpdated)
                {
                    if (comp.LastResponseTimeOfFetchConfigurations == PQZDateTime.MinValue)
                    {
                        return false;
                    }
                }
                else if (comp.UnitType == Managers.DataFetcher.FENROBEXDataFetcherManager.G5_UNIT_TYPE)
                {
                    Dictionary<uint, ChannelTypeEnum> channelToType;
                    Dictionary<uint, uint> channelToGeneralPar;
                    Dictionary<uint, TopologyEnum> channelToTopology;
                    string valueToTextConvertXML;
                    List<uint> activeChannels;
                    List<uint> focusChannels;
                    comp.GetLastElectricalConfigurations(out channelToType, out channelToGeneralPar,
                        out channelToTopology,
                        out valueToTextConvertXML, out activeChannels, out focusChannels);
                    if (channelToTopology == null || channelToTopology.Count == 0)
                    {
                        return false;
                    }
                }
            }

            // IsNeedToStopHistoricalDataFetch is checked last and applies whether or not a fetch
            // is under way.
            if (comp.IsNeedToStopHistoricalDataFetch)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides, per FetchParametersInfo, whether a historical fetch is due. When it returns
        /// true it reserves the fetch by stamping the fetch time and setting the in-flight flag, so
        /// a second call returns false until that flag is back to false.
        /// </summary>
        private bool IsComponentNeedToFetchIntervalHistoricalData(FENROBEXPhysicalComponent comp,
            FetchParametersInfo intervalTime)
        {
            double historicalDataFetchingIntervalInMinutes;
            bool value = false;
            historicalDataPrmsLock.EnterReadLock();
            try
            {
                List<MeasurementParameterBase> parametersList = null;
                // Returning inside the try still runs the finally, so the read lock is released on
                // every exit path.
                if (!comp.HistoricalDataParams.TryGetValue(intervalTime,
                    out parametersList))
                {
                    return false;
                }

                if (parametersList.Count == 0)
                {
                    return false;
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitReadLock();
            }

            // A missing flag is stored as false, the default TryGetValue leaves, and the check
            // goes on. A true flag means a fetch for this interval is already running.
            if (!comp.IsComponentFetchingHistoricalData.TryGetValue(intervalTime,
                out value))
            {
                comp.IsComponentFetchingHistoricalData[intervalTime] = value;
            }
            else
            {
                if (value == true)
                {
                    return false;
                }
            }

            PQZDateTime LastHistoricalDataFetchingTime;
            if (!comp.LastHistoricalDataFetchingTime.TryGetValue(intervalTime,
                out LastHistoricalDataFetchingTime))
            {
                // The first check for an interval proceeds to fetch immediately; the stamp written
                // here is written again below anyway.
                comp.LastHistoricalDataFetchingTime[intervalTime] = PQZDateTime.UtcNowTelroLor;
            }
            else
            {
                historicalDataFetchingIntervalInMinutes =
                    comp.GetLastConfiguration<double>(StandardConfigurationEnum
                        .STD_TIME_BETWEEN_FETCH_HISTORICAL_DATA_IN_MINUTES);
                PQZTimeSpan span = PQZDateTime.UtcNowTelroLor - LastHistoricalDataFetchingTime;
                // Two throttles apply: STD_TIME_BETWEEN_FETCH_HISTORICAL_DATA_IN_MINUTES, and the
                // interval's own FetchIntervalInSeconds, where 0 turns the second one off. A file
                // pushed since the last update bypasses both. Example: with 15 minutes, 600
                // seconds and a last fetch 12 minutes ago, the result is false when no file was
                // pushed. With a pushed file the fetch goes ahead, and 720 seconds also clears the
                // second throttle.
                if (span.TotalMinutes <
                    historicalDataFetchingIntervalInMinutes)

                {
                    if ((intervalTime.IsFileWasPushedSinceLastFetchHistoricalUpdate == false))
                    {
                        return false;
                    }
                }

                if (intervalTime.FetchIntervalInSeconds != 0 &&
                    span.TotalSeconds < intervalTime.FetchIntervalInSeconds)

                {
                    if ((intervalTime.IsFileWasPushedSinceLastFetchHistoricalUpdate == false))
                    {
                        return false;
                    }
                }
            }

            // The pushed-file flag is cleared only once PushedFileProcessedTime plus 1.6 minutes
            // lies in the past. Until then, every check still bypasses the throttles.
            if (intervalTime.IsFileWasPushedSinceLastFetchHistoricalUpdate == true &&
                (intervalTime.PushedFileProcessedTime + PQZTimeSpan.FromMinutes(1.6) < PQZDateTime.UtcNowTelroLor))
            {
                intervalTime.IsFileWasPushedSinceLastFetchHistoricalUpdate = false;
                intervalTime.PushedFileProcessedTime = PQZDateTime.MinValue;
            }

            comp.LastHistoricalDataFetchingTime[intervalTime] = PQZDateTime.UtcNowTelroLor;
            comp.IsComponentFetchingHistoricalData[intervalTime] = true;
            return true;
        }

        /// <summary>
        /// Same shape as the fetch check, but it works on HistoricalRefetchDataParams, the
        /// refetching flag and LastHistoricalDataRefetchingTime. It stops at once for an interval
        /// whose refetch is finished, and it has no pushed-file bypass.
        /// </summary>
        private bool IsComponentNeedToRefetchIntervalHistoricalData(FENROBEXPhysicalComponent comp,
            FetchParametersInfo intervalTime)
        {
            double historicalDataFetchingIntervalInMinutes;
            //If we already finished refetch we are out amyway
            if (intervalTime.IsFinishedRefetch)
            {
                return false;
            }


            bool value = false;
            historicalDataPrmsLock.EnterReadLock();
            try
            {
                List<MeasurementParameterBase> parametersList = null;
                if (!comp.HistoricalRefetchDataParams.TryGetValue(
                    intervalTime,
                    out parametersList))
                {
                    return false;
                }

                if (parametersList.Count == 0)
                {
                    WriteMessageLog(
                        string.Format(
                            "Data Fetcher - IsComponentNeedToRefetchIntervalHistoricalData, parametersList.Count {0}, compGuid: {1}",
                            parametersList.Count, comp.CompGuid), EventLogEntryType.Information);
                    return false;
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitReadLock();
            }

            if (!comp.IsComponentRefetchingHistoricalData.TryGetValue(
                intervalTime,
                out value))
            {
                comp.IsComponentRefetchingHistoricalData[intervalTime] = value;
            }
            else
            {
                if (value == true)
                {
                    return false;
                }
            }

            PQZDateTime LastHistoricalDataRefetchingTime;
            if (!comp.LastHistoricalDataRefetchingTime.TryGetValue(
                intervalTime,
                out LastHistoricalDataRefetchingTime))
            {
                // A first check stores MinValue, which is overwritten with the current time below,
                // so the first refetch goes ahead at once.
                comp.LastHistoricalDataRefetchingTime[intervalTime] = PQZDateTime.MinValue;
            }
            else
            {
                historicalDataFetchingIntervalInMinutes =
                    comp.GetLastConfiguration<double>(StandardConfigurationEnum
                        .STD_TIME_BETWEEN_FETCH_HISTORICAL_DATA_IN_MINUTES);
                PQZTimeSpan span = PQZDateTime.UtcNowTelroLor - LastHistoricalDataRefetchingTime;
                // Example: with 15 minutes configured and a last refetch 10 minutes ago, the
                // result is false. With FetchIntervalInSeconds 1200, a refetch 16 minutes (960
                // seconds) ago still returns false.
                if (span.TotalMinutes <
                    historicalDataFetchingIntervalInMinutes)

                {
                    return false;
                }

                if (intervalTime.FetchIntervalInSeconds != 0 && span.TotalSeconds <
                    intervalTime.FetchIntervalInSeconds)

                {
                    return false;
                }
            }

            comp.LastHistoricalDataRefetchingTime[intervalTime] = PQZDateTime.UtcNowTelroLor;
            comp.IsComponentRefetchingHistoricalData[intervalTime] = true;
            return true;
        }

        /// <summary>
        /// Instant data is enabled only when all of these hold: the component is not under
        /// investigation, acquisition is on, STD_ENABLE_FETCHING_INSTANT_DATA is true and no data
        /// deletion is running. A missing setting counts as false.
        /// </summary>
        private bool IsComponentNeedToFetchInstantData(FENROBEXPhysicalComponent comp)
        {
          
            if (comp.IsInvestigation)
            {
                return false;
            }
            if (IsDataAcquisitionEnabled(comp) == false)
            {
                return false;
            }

            bool isEnabledInstantDataTransferFromRecorder;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.STD_ENABLE_FETCHING_INSTANT_DATA,
                out isEnabledInstantDataTransferFromRecorder))
            {
                isEnabledInstantDataTransferFromRecorder = false;
            }
            if (comp.IsInDeleteDataStatus)
            {
                return false;
            }

            return isEnabledInstantDataTransferFromRecorder;
        }

        private bool IsComponentFilesDownloadingEnable(FENROBEXPhysicalComponent comp)
        {
            bool IsEnabledFilesTransferFromRecorder = false;
            // A missing FilesTransferEnabled setting means file downloading is disabled.
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.FilesTransferEnabled,
                out IsEnabledFilesTransferFromRecorder))
            {
                return false;
            }

            return IsEnabledFilesTransferFromRecorder;
        }

        /// <summary>
        /// Decides, per FetchParametersInfo, whether instant data is due, using only the interval
        /// in seconds. It returns false when no parameters are set for the interval or a fetch for
        /// it is already in flight, and it sets the in-flight flag when it returns true.
        /// </summary>
        private bool IsComponentNeedToFetchInstantDataWithoutSyncUtil(FENROBEXPhysicalComponent comp,
            FetchParametersInfo fetchInfo)
        {
            bool res = false;


            HashSet<MeasurementParameterBase> parametersList;
            if (!comp.InstantDataParamSet.TryGetValue(
                fetchInfo,
                out parametersList))
            {
                return false;
            }

            if (parametersList.Count == 0)
            {
                return false;
            }

            if (!comp.IsComponentFetchingInstanceData.TryGetValue(
                fetchInfo,
                out res))
            {
                comp.IsComponentFetchingInstanceData[fetchInfo] = res;
            }
            else
            {
                if (res == true)
                {
                    return false;
                }
            }

            // The last-time map is read and seeded under the component's InstantFetchInfoLock
            // write lock. The stored time is only seeded on a first check; this method never
            // advances it after a fetch.
            comp.InstantFetchInfoLock.EnterWriteLock();
            try
            { 
                PQZDateTime start;
                if (!comp.LastInstanceDataFetchingTime.TryGetValue(
                    fetchInfo,
                    out start))
                {
                    //first time in this component, need to get data from data base
                    FetchTypeEnum fetchType = FromSyncEnumToFetchTypeEnum(fetchInfo.SyncCase);

                    // On a first check, the time is seeded from the component's last historical
                    // time for this interval and the fetch type derived from SyncCase. MaxValue
                    // means no such time was found, so MinValue is stored and the fetch goes
                    // ahead. Otherwise that time is stored and the interval applies; for example,
                    // an interval of 60 and a latest time 45 seconds old returns false.
                    start = comp.GetHistoricalDataLastTimeInInterval(fetchInfo.FetchIntervalInSeconds, fetchType);
                    if (start.Equals(PQZDateTime.MaxValue))
                    {
                        comp.LastInstanceDataFetchingTime[fetchInfo] = PQZDateTime.MinValue;
                    }
                    else
                    {
                        //try to set to the last historical time in the database
                        comp.LastInstanceDataFetchingTime[fetchInfo] = start;
                        PQZTimeSpan span = PQZDateTime.UtcNowTelroLor - start;
                        if (span.TotalSeconds < fetchInfo.FetchIntervalInSeconds)

                        {
                            return false;
                        }
                    }
                }
                else
                {
                    PQZTimeSpan span = PQZDateTime.UtcNowTelroLor - start;
                    if (span.TotalSeconds < fetchInfo.FetchIntervalInSeconds)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                comp.InstantFetchInfoLock.ExitWriteLock();
            }
            
            comp.IsComponentFetchingInstanceData[fetchInfo] = true;
            return true;
        }

        /// <summary>
        /// Configuration fetching is due only while ConfigurationsValidAndUpdated is not true and
        /// the other gates pass. ConfigurationsFetchingIntervalInMinutes must also have passed
        /// since LastTimeFetchingConfigurations, and returning true sets
        /// IsComponentFetchingConfiguration.
        /// </summary>
        private bool IsComponentNeedToFetchConfiguration(FENROBEXPhysicalComponent comp)
        {
            if (comp.IsInvestigation)
            {
                return false;
            }

            if (comp.IsComponentFetchingConfiguration)
            {
                return false;
            }

            if (IsDataAcquisitionEnabled(comp) == false)
            {
                return false;
            }

            if (comp.IsInDeleteDataStatus)
            {
                return false;
            }
            bool res;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.ConfigurationsValidAndUpdated,
                out res))
            {
                res = false;
            }
            if (res == true)
            {
                return false;
            }

            var confgFetchingInterval =
                comp.GetLastConfiguration<double>(StandardConfigurationEnum
                    .ConfigurationsFetchingIntervalInMinutes);
            var lastTimeFetchingConfiguration = comp.LastTimeFetchingConfigurations;
            if ((PQZDateTime.UtcNowTelroLor - lastTimeFetchingConfiguration).TotalMinutes <
                confgFetchingInterval)
            {
                return false;
            }

            comp.IsComponentFetchingConfiguration = true;
            return true;
        }

        /// <summary>
        /// Events are due once EventsFetchingIntervalInMinutes have passed since
        /// LastTimeFetchingEvents, which EventDataResponse stamps when a fetch leaves no follow-up
        /// window. A missing FetchEventEnabled or interval setting means false, and returning true
        /// sets IsComponentFetchingEvents.
        /// </summary>
        private bool IsComponentNeedToFetchEvents(FENROBEXPhysicalComponent comp)
        {
            if (comp.IsInvestigation)
            {
                return false;
            }

            if (IsDataAcquisitionEnabled(comp) == false)
            {
                return false;
            }

            bool res;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.FetchEventEnabled, out res))
            {
                return false;
            }

            if (res == false)
            {
                return false;
            }

            if (comp.IsComponentFetchingEvents)
            {
                return false;
            }
            if (comp.IsInDeleteDataStatus)
            {
                return false;
            }

            double eventFetchInterval;
            if (comp.TryGetLastConfiguration<double>(
                StandardConfigurationEnum.EventsFetchingIntervalInMinutes,
                out eventFetchInterval))
            {
                if ((PQZDateTime.UtcNowTelroLor - comp.LastTimeFetchingEvents)
                        .TotalMinutes <
                    eventFetchInterval)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            comp.IsComponentFetchingEvents = true;
            return true;
        }

        private static bool IsDataAcquisitionEnabled(FENROBEXPhysicalComponent comp)
        {
            bool res;
            // A missing STD_ENABLE_DATA_ACQUISITION setting counts as disabled, which
            // stops every fetch path that checks it.
            if (comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.STD_ENABLE_DATA_ACQUISITION,
                out res))
            {
                return res;
            }

            return false;
        }

        /// <summary>
        /// Receives each gateway response. It resolves the component from the connection ID and
        /// looks up the sent request without removing it. It then screens out null, empty and error
        /// responses, and dispatches on the type of the first record.
        /// </summary>
        private void ResponseCallBack(System.Guid connectionID, System.Guid reqID,
            FENROBEXRecordsContainer container,
            FENROBEX.AddOn.HostView.IOperationStatus status, System.Exception ex)
        {
            SentRequestItem sentRequestItem = null;
            try
            {
                Guid compGuid = _connectionsIDsToComponents[connectionID];
                FENROBEXPhysicalComponent localComp =
                    SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                _sentRequestsLock.EnterReadLock();
                try
                {
                    // For an unknown request ID, sentRequestItem stays null, and the error
                    // handlers below receive it as it is.
                    _sentRequests.TryGetValue(reqID, out sentRequestItem);
                }
                finally
                {
                    _sentRequestsLock.ExitReadLock();
                }

                // A null container is reported only while the request is still known; for an
                // unknown request it is dropped silently.
                if (container is null)
                {
                    if (sentRequestItem != null)
                    {
                        if (status.StatusCode == StatusCode.Failure ||
                            status.StatusDescription == "ServiceUnavailable")
                        {
                            HandleErrorRecord(localComp, reqID, PQZStatus.UnitNotConnected, "ResponseCallBack",
                                container, sentRequestItem, ex);
                        }

                        HandleErrorRecord(localComp, reqID, PQZStatus.NoDataRecordsReceivedFromServer,
                            "ResponseCallBack", container, sentRequestItem, ex);
                    }

                    return;
                }

                List<FENROBEXRecordBase> records = ((FENROBEXResponse) container).GetRecords();
                if (records.Count == 0)
                {
                    HandleErrorRecord(localComp, reqID, PQZStatus.UnexpectedExceptionOccurred,
                        "ResponseCallBack", container, sentRequestItem, ex);
                    return;
                }

                if (records.Count > 0)
                {
                    // An ErrorRecord anywhere in the response decides the outcome, using its own
                    // status, before the first record is examined.
                    foreach (FENROBEXRecordBase record in records)
                    {
                        if (record.RecordType == RecordType.ErrorRecord)
                        {
                            ErrorRecord errRecord = record as ErrorRecord;
                            HandleErrorRecord(localComp, reqID, errRecord.Status, "ResponseCallBack", container,
                                sentRequestItem, ex);
                            return;
                        }
                    }
                }

                var newRecord = records.First();
                // When the first record is an OperationResponseRecord, it is accepted without any
                // handling and without a connection status update.
                if (newRecord is OperationResponseRecord)
                {
                    return;
                }


                // Records are dispatched only on a Success status, which also refreshes the
                // component's connection status. Any other status is reported as
                // UnexpectedExceptionOccurred.
                if (status.StatusCode == FENROBEX.AddOn.HostView.StatusCode.Success)
                {
                    UpdateConnectionStatus(localComp);
                    // The first record's type picks the handler. The configuration and historical
                    // handlers get the full record list; the binary, instant and events handlers
                    // get only the first record.
                    if (newRecord is BaseConfigurationRecord || newRecord is InstantConfigurationRecord)
                    {
                        ConfigurationResponse(localComp, reqID, records);
                    }
                    else if (newRecord is BasePQZRecord)
                    {
                        BinaryResponse(localComp, reqID, (BasePQZRecord) newRecord);
                    }
                    else if (newRecord is BaseDataRecord)
                    {
                        HistoricalDataResponse(localComp, reqID, records);
                    }
                    else if (newRecord is InstantDataRecord)
                    {
                        InstanceDataResponse(localComp, reqID, (InstantDataRecord) newRecord);
                    }
                    else if (newRecord is EventsRecord)
                    {
                        EventDataResponse(localComp, reqID, (EventsRecord) newRecord);
                    }
                    else if (newRecord is ErrorRecord)
                    {
                        ErrorRecord errRecord = newRecord as ErrorRecord;
                        HandleErrorRecord(localComp, reqID, errRecord.Status, "ResponseCallBack", container,
                            sentRequestItem, ex);
                    }
                }
                else
                {
                    HandleErrorRecord(localComp, reqID, PQZStatus.UnexpectedExceptionOccurred,
                        "ResponseCallBack", container, sentRequestItem, ex);
                }
            }
            catch (Exception exception)
            {
                // The component is resolved again here to report the caught exception. If that
                // also throws, only the log entry in the inner catch is written.
                try
                {
                    Guid compGuid = _connectionsIDsToComponents[connectionID];
                    FENROBEXPhysicalComponent localComp =
                        SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                    HandleErrorRecord(localComp, reqID, PQZStatus.UnexpectedExceptionOccurred,
                        "ResponseCallBack", container, sentRequestItem, exception);
                    WriteMessageLog(
                        string.Format(
                            "Data Fetcher - Thrown Exception in ResponseCallBack, compGuid: {0}, Exception: {1} ",
                            localComp.CompGuid, exception), EventLogEntryType.Error);
                }
                catch (Exception exception2)
                {
                    WriteMessageLog(
                        string.Format(
                            "Data Fetcher - Thrown Exception in ResponseCallBack, Exception3: {0} ",
                            exception2), EventLogEntryType.Error);
                }
            }
        }
    }
}
