/*
 * Refreshes the app's view of monitored components, server PQ events and devices found on the
 * local network, and notifies listeners when each collection changes. Component and event loaders
 * build a request, send it to the service or gateway, and merge the reply into shared collections
 * and delta sets. Each merge first waits on a wait handle, then takes a write lock, and afterwards
 * raises the matching event, whose Raise method sets that handle again. Each loader has its own
 * busy flag, or a pair split by user and regular refresh, so a call made while one is running
 * returns OK at once without doing anything. Failures come back as PQZStatus values and are not
 * thrown.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        /// <summary>
        /// Builds the configuration parameters a component refresh asks for. The list holds six
        /// entries: the component system version, the component configuration group, name, state,
        /// analog-out transducer type and digital-in normal state. Both component loaders append
        /// StartTime to a fresh copy of this list before sending it.
        /// </summary>
        public List<FENROBEX.Data.Configurations.ConfigurationParameterBase> GetComponentRefreshConfigurations()
        {
            var configurations = new List<FENROBEX.Data.Configurations.ConfigurationParameterBase>();
            // Unlike the other five entries, this one is built directly with the component object
            // type rather than taken from StandardConfigurationMapping.
            configurations.Add(new FENROBEX.Data.Configurations.StandardConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.SystemVersion, FENROBEX.Data.Configurations.Enums.FENROBEXType.LogicalObjectType_Component));
            configurations.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.GRP_ComponentConfigurations));
            configurations.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_NAME));
            configurations.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ComponentState));
            configurations.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.AnalogOut_TransducerType));
            configurations.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.DigitalIn_NormalState));
            return configurations;
        }

        /// <summary>
        /// No wait handle is tied to attachment progress, so this only notifies listeners. Any
        /// exception a listener throws is swallowed.
        /// </summary>
        internal void RaiseUpdateAttachmentProgressEvent()
        {
            try
            {
                UpdateAttachmentDownloadProgress?.Invoke(this, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Each Raise method notifies listeners and then sets the matching wait handle unless a
        /// refresh of that kind is in progress, which lets the next update proceed. Exceptions
        /// thrown by listeners are swallowed, and the handle is still set in that case.
        /// </summary>
        internal void RaiseComponentArrivedEvent()
        {
            try
            {
                ComponentsUpdated?.Invoke(this, System.EventArgs.Empty);
                if (!IsRefreshingComps)
                {
                    UpdateCompsWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingComps)
                {
                    UpdateCompsWaitHandle.Set();
                }
            }
        }

        internal void RaiseArrivedCompPQEvent()
        {
            try
            {
                CompMobilePQEventsUpdated?.Invoke(this, System.EventArgs.Empty);
                if (!IsRefreshingCompPQEvent)
                {
                    UpdateCompPQEventWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingCompPQEvent)
                {
                    UpdateCompPQEventWaitHandle.Set();
                }
            }
        }

        internal void RaiseArrivedCompSystemEvent()
        {
            try
            {
                CompSystemEventsUpdated?.Invoke(this, System.EventArgs.Empty);
                if (!IsRefreshingCompSystemEvent)
                {
                    UpdateCompSystemEventWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingCompSystemEvent)
                {
                    UpdateCompSystemEventWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Sets the handle that LoadDevices and LoadMobilePQEventsFromServer wait on before they
        /// touch the server PQ event collections. Both loaders call this from a finally block, so
        /// the handle is set again even when a merge throws.
        /// </summary>
        internal void RaiseArrivedServerMobilePQEvent()
        {
            try
            {
                ServerMobilePQEventsUpdated?.Invoke(this, new EventArgs());
                if (!IsRefreshingServicePQEvent)
                {
                    UpdateServerPQEventWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingServicePQEvent)
                {
                    UpdateServerPQEventWaitHandle.Set();
                }
            }
        }

        internal void RaiseArrivedServerSystemEvent()
        {
            try
            {
                ServerSystemEventsUpdated?.Invoke(this, System.EventArgs.Empty);
                if (!IsRefreshingServiceSystemEvent)
                {
                    UpdateSerevrSystemEventWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingServiceSystemEvent)
                {
                    UpdateSerevrSystemEventWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Like the attachment progress event, this has no wait handle and swallows any exception a
        /// listener throws.
        /// </summary>
        internal void RaiseArrivedConnectionStatus()
        {
            try
            {
                SendConnectionStatus?.Invoke(this, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {

            }
        }

        internal void RaiseDevicesUpdate()
        {
            try
            {
                DevicesUpdate?.Invoke(this, System.EventArgs.Empty);
                if (!IsRefreshingDevices)
                {
                    UpdateDevicesWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                if (!IsRefreshingDevices)
                {
                    UpdateDevicesWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Despite its name, this loads server PQ events through GeneralConnectionGateway rather
        /// than ServiceURL. It merges them into the same collections LoadMobilePQEventsFromServer
        /// uses, but it does not sort them by start time. It returns _notSuccess265 when no events
        /// remain.
        /// </summary>
        public async Task<PQZStatus> LoadDevices(bool isUserRefresh = false)
        {
            // User and regular refreshes use separate busy flags, so one of each may run at the
            // same time. They are then kept in order by the wait handle and the write lock.
            bool canStart = isUserRefresh ? !_isCurrentlyUserLoadDevices : !_isCurrentlyLoadDevices;
            if (!canStart)
            {
                // A skipped call reports OK, so callers cannot tell it apart from a successful
                // load.
                return PQZStatus.OK;
            }

            if (isUserRefresh)
            {
                _isCurrentlyUserLoadDevices = true;
            }
            else
            {
                _isCurrentlyLoadDevices = true;
            }

            try
            {
                int eventsCount = 0;
                int requestedRecords;
                // A null request, or one with no records, takes the else branch below, which
                // clears every stored event.
                var eventsRequest = CreateGetEventsRequest(true, out requestedRecords);
                bool hasRequest = eventsRequest != null && 0 < eventsRequest.RecordsCount;

                if (hasRequest)
                {
                    var gatewayResult = await GeneralConnectionGateway.SendResponseAsync(eventsRequest, REGULAR_REQUEST_TIMEOUT);
                    // On a gateway failure the method returns before waiting or locking, so the
                    // collections stay as they were and no event is raised.
                    if (gatewayResult.Item2 != PQZStatus.OK)
                    {
                        return gatewayResult.Item2;
                    }

                    // Blocks until the previous notification has set the handle, so a new merge
                    // does not start while listeners may still be reading the last one.
                    UpdateServerPQEventWaitHandle.WaitOne();
                    ServerPQEventRWLock.EnterWriteLock();
                    try
                    {
                        // The remove and add sets describe only this pass's changes for listeners,
                        // so they are emptied before the merge.
                        ServerPQEventsToRemoveSet.Clear();
                        ServerPQEventsToAddList.Clear();

                        // This set is handed to UpdateServerPQEventCollection for every record.
                        // Any component key in CompIDToMobilePQEventIDMap that is absent from it
                        // after the loop is treated as gone.
                        var compIDsWithEvents = new HashSet<Guid>();
                        var receivedEvents = new List<MobilePQEvent>();
                        foreach (var record in gatewayResult.Item1.GetRecords())
                        {
                            var timeStamps = new HashSet<long>();
                            var eventsRecord = record as EventsRecord;
                            // Records of another type, or with a non-OK status, add nothing. Their
                            // components then count as stale and lose their events.
                            if (eventsRecord == null || eventsRecord.Status != PQZStatus.OK)
                            {
                                continue;
                            }

                            var updateResult = UpdateServerPQEventCollection(compIDsWithEvents, eventsRecord);
                            if (updateResult.Item2 == PQZStatus.OK)
                            {
                                receivedEvents.AddRange(updateResult.Item1);
                            }
                        }

                        // The keys are copied into a list first, because removing dictionary
                        // entries while enumerating Keys would throw.
                        var staleCompIDs = new List<Guid>(CompIDToMobilePQEventIDMap.Keys.Where(compID => !compIDsWithEvents.Contains(compID)));
                        foreach (var staleCompID in staleCompIDs)
                        {
                            // Both maps are expected to hold the same component keys. A key
                            // present only in the ID map would throw KeyNotFoundException here,
                            // which the outer catch turns into _internalError254.
                            ServerPQEventsToRemoveSet.UnionWith(CompIDToMobilePQEventListMap[staleCompID]);
                            CompIDToMobilePQEventListMap.Remove(staleCompID);
                            CompIDToMobilePQEventIDMap.Remove(staleCompID);
                        }

                        // Replaces the list reference with this pass's events, in the order they
                        // were received.
                        ServerMobilePQEventsToShow = receivedEvents;
                        eventsCount = ServerMobilePQEventsToShow.Count;
                    }
                    finally
                    {
                        // The write lock is released before listeners are notified, so handlers
                        // that read under ServerPQEventRWLock are not blocked by this thread.
                        ServerPQEventRWLock.ExitWriteLock();
                        RaiseArrivedServerMobilePQEvent();
                    }
                }
                else
                {
                    // With nothing to request, every component's events are queued for removal and
                    // both maps end up empty.
                    UpdateServerPQEventWaitHandle.WaitOne();
                    ServerPQEventRWLock.EnterWriteLock();
                    try
                    {
                        ServerPQEventsToRemoveSet.Clear();
                        ServerPQEventsToAddList.Clear();

                        foreach (var compID in new List<Guid>(CompIDToMobilePQEventIDMap.Keys))
                        {
                            ServerPQEventsToRemoveSet.UnionWith(CompIDToMobilePQEventListMap[compID]);
                            CompIDToMobilePQEventListMap.Remove(compID);
                            CompIDToMobilePQEventIDMap.Remove(compID);
                        }

                        // Clear empties the existing list instance, so anyone holding a reference
                        // to it also sees it empty.
                        ServerMobilePQEventsToShow.Clear();
                        eventsCount = 0;
                    }
                    finally
                    {
                        ServerPQEventRWLock.ExitWriteLock();
                        RaiseArrivedServerMobilePQEvent();
                    }
                }

                // Zero events, from either branch, gives _notSuccess265. For example, three
                // received events give OK.
                return eventsCount == 0 ? PQZStatus._notSuccess265 : PQZStatus.OK;
            }
            catch (Exception e)
            {
                // The busy flag is still reset by the finally block below, so a failed load does
                // not block later ones.
                return PQZStatus._internalError254;
            }
            finally
            {
                if (isUserRefresh)
                {
                    _isCurrentlyUserLoadDevices = false;
                }
                else
                {
                    _isCurrentlyLoadDevices = false;
                }
            }
        }

        #region Devices

        /// <summary>
        /// Discovers devices by UDP broadcast and reconciles them with SearchedDeviceList. It fills
        /// DevicesToAddList, DevicesToUpdateMap and DevicesToRemoveSet for listeners of
        /// DevicesUpdate.
        /// </summary>
        public async Task<PQZStatus> UpdateDeviceCollection(bool isUserRefresh)
        {
            // This shares _isCurrentlyLoadDevices with the regular path of LoadDevices, so the two
            // exclude each other. A call made while the flag is set falls through to OK.
            if (!_isCurrentlyLoadDevices)
            {
                try
                {
                    _isCurrentlyLoadDevices = true;
                    (var myIP, var deviceList) = await UdpConnection.UDPBroadcast();
                    // Waits until the previous DevicesUpdate notification has set the handle
                    // before the delta collections are rebuilt.
                    UpdateDevicesWaitHandle.WaitOne();
                    DevicesToAddList.Clear();
                    DevicesToUpdateMap.Clear();
                    DevicesToRemoveSet.Clear();

                    // Membership in this set uses DeviceInfo equality, not the serial number. It
                    // decides below which known devices count as missing from this scan.
                    HashSet<DeviceInfo> newDeviceInfoSet = new HashSet<DeviceInfo>(deviceList);

                    for (int i = 0; i < deviceList.Count; i++)
                    {
                        var newDeviceInfo = deviceList[i];
                        // Devices are matched to known ones by SerialNumber. A changed
                        // description, IP address or version therefore updates the existing entry
                        // rather than adding a new one.
                        var exisedDeviceInfo = SearchedDeviceList.Find(x => x.SerialNumber == newDeviceInfo.SerialNumber);

                        //New Device detected
                        if (exisedDeviceInfo == null)
                        {
                            DevicesToAddList.Add(deviceList[i]);
                            SearchedDeviceList.Add(deviceList[i]);
                        }
                        //Update the existing device
                        else if (!exisedDeviceInfo.Equals(newDeviceInfo))

                        {
                            //item1 newDeviceInfo, item2 is true when the description or IP address changed, otherwise the version has been changed
                            if (!exisedDeviceInfo.UnitDescription.Equals(newDeviceInfo.UnitDescription) ||
                                !exisedDeviceInfo.IPAddress.Equals(newDeviceInfo.IPAddress))
                            {
                                // The true flag marks a change in description or IP address.
                                DevicesToUpdateMap.Add(newDeviceInfo.SerialNumber, new Tuple<DeviceInfo, bool>(newDeviceInfo, true));
                            }
                            else
                            {
                                // The false flag marks a change elsewhere, which per the comment
                                // above is a version change.
                                DevicesToUpdateMap.Add(newDeviceInfo.SerialNumber, new Tuple<DeviceInfo, bool>(newDeviceInfo, false));
                            }

                            // The known entry is updated in place, so references to it elsewhere
                            // see the new values and it may now equal the scanned entry.
                            exisedDeviceInfo.CopyDeviceInfo(newDeviceInfo);
                        }
                        //Not changed
                        else
                        {
                            // A device seen unchanged clears its miss count, so only consecutive
                            // misses lead to removal.
                            exisedDeviceInfo.NumOfSequenceTimesNotExistInNew = 0;
                        }
                    }


                    // Iterates backwards so RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int i = SearchedDeviceList.Count - 1; 0 <= i; i--)
                    {
                        if (!newDeviceInfoSet.Contains(SearchedDeviceList[i]))
                        {
                            //remove device
                            if (SearchedDeviceList[i].NumOfSequenceTimesNotExistInNew == 1)
                            {
                                // Second consecutive scan without this device. For example, a
                                // device missing from scan B gets a count of 1 and stays; if it is
                                // missing from scan C too, it is removed here and reported in
                                // DevicesToRemoveSet.
                                DevicesToRemoveSet.Add(SearchedDeviceList[i]);
                                SearchedDeviceList.RemoveAt(i);
                            }
                            else
                            {
                                // First miss only marks the device, giving one scan of grace
                                // before removal.
                                SearchedDeviceList[i].NumOfSequenceTimesNotExistInNew = 1;
                            }
                        }
                    }

                    //Handle a few seconds no signal
                    if (SearchedDeviceList.Count != deviceList.Count)
                    {
                        // Fewer known entries than scanned ones makes the list reference the scan
                        // result itself, replacing every known entry.
                        if (SearchedDeviceList.Count < deviceList.Count)
                        {
                            SearchedDeviceList = deviceList;
                        }
                        //Suspicious an issue on unreliablity
                        else
                        {
                            // More known entries than scanned ones usually means devices are in
                            // their grace scan. For example, 3 known and 2 scanned leaves one
                            // marked device, so the list is kept. Only when none is marked is the
                            // list replaced by the scan.
                            var searchedDevicesNotList = SearchedDeviceList.Where(device => device.NumOfSequenceTimesNotExistInNew == 1);
                            if ((searchedDevicesNotList).Count() == 0)
                            {
                                SearchedDeviceList = deviceList;
                            }
                        }
                    }


                    // Counted before raising the event, so the status reflects this pass even if a
                    // listener changes the list.
                    int totalDevicesUpdated = SearchedDeviceList.Count;
                    RaiseDevicesUpdate();

                    if (totalDevicesUpdated == 0)
                    {
                        // An empty device list after reconciliation gives _notSuccess114, but
                        // DevicesUpdate has already been raised.
                        return PQZStatus._notSuccess114;
                    }
                }
                catch (Exception e)
                {
                    // RaiseDevicesUpdate was not reached, so the handle is set here to keep later
                    // scans from blocking in WaitOne.
                    UpdateDevicesWaitHandle.Set();
                    return PQZStatus._internalError254;
                }
                finally
                {
                    _isCurrentlyLoadDevices = false;
                }

            }
            // Reached both after a successful scan and when another load held the flag.
            return PQZStatus.OK;

        }
        #endregion


        //Load the components, then the server PQ events and system events on non-UI threads
        public async Task<PQZStatus> LoadCompsAndEvents(bool isFromSettingsMenu = false)
        {
            // With no session ID, the request carries Guid.Empty.
            Guid serviceSessionGuid = Guid.Empty;
            if (ServiceSessionID != null)
            {
                serviceSessionGuid = (Guid)ServiceSessionID;
            }

            try
            {
                var compRequest = new FENROBEXRequest(Guid.NewGuid(), serviceSessionGuid);
                // The parameter list is the shared component refresh set plus StartTime.
                var standaloneDataLoggerComponentConfRefresh = GetComponentRefreshConfigurations();
                standaloneDataLoggerComponentConfRefresh.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.StartTime));

                // Asks for every component, configuration only, limited to the listed parameters.
                ObjectsRequestRecord componentRequest = new ObjectsRequestRecord(null, ObjectType.AllComponents,
                    ObjectFilterType.ConfigurationOnly,
                    null, standaloneDataLoggerComponentConfRefresh);
                compRequest.AddRecord(componentRequest);
                var compRes = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, compRequest, REGULAR_REQUEST_TIMEOUT);

                if (compRes.Item2 == PQZStatus.OK)
                {
                    // A reply with no records is reported as _internalError254.
                    if (0 < compRes.Item1.RecordsCount)
                    {
                        FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase resRecord = compRes.Item1.GetRecord(0);
                        if (resRecord != null)
                        {
                            if (resRecord is ObjectsResponseRecord)
                            {
                                var orr = resRecord as ObjectsResponseRecord;
                                if (orr.Status == PQZStatus.OK)
                                {
                                    // Components are merged before events are requested, so the
                                    // event loaders see the current component set.
                                    await Task.Run(() => UpdateComponentsCollection(orr.ObjectsAndConfigurations));
                                }
                                else
                                {
                                    return orr.Status;
                                }
                                //Load moblie pq events
                                var status = await Task.Run(() => LoadMobilePQEventsFromServer(isUserRefresh: false));
                                // The loaders block in WaitOne. Running them through Task.Run
                                // keeps that wait on a pool thread. If a PQ event load is already
                                // running, this call returns OK without waiting for it.
                                switch (status)
                                {
                                    case PQZStatus.OK:
                                    // _notSuccess265 only means no events, so the sequence
                                    // continues to the system events.
                                    case PQZStatus._notSuccess265:
                                        //Load System events
                                        status = await Task.Run(() => LoadSystemEventsFromServer(false));
                                        // System events accept the same two statuses. Any other
                                        // status ends the sequence and is returned.
                                        switch (status)
                                        {
                                            case PQZStatus.OK:
                                            case PQZStatus._notSuccess265:
                                                //nothing to do succesfeul
                                                break;
                                            default:
                                                return status;

                                        }
                                        break;

                                    default:
                                        return status;
                                }
                            }
                            else if (resRecord is ErrorRecord)
                            {
                                // A service-side error is passed through with its own status.
                                var er = resRecord as ErrorRecord;
                                return er.Status;
                            }
                            else
                            {
                                return PQZStatus._internalError254;
                            }
                        }
                    }
                    else
                    {
                        return PQZStatus._internalError254;
                    }
                }
                else
                {
                    return compRes.Item2;
                }

            }
            catch (Exception e)
            {
                // Any exception in the request, the merge or the event loads becomes
                // _internalError254.
                return PQZStatus._internalError254;
            }
            // Reached after components and both event kinds loaded.
            return PQZStatus.OK;
        }

        //Regular refresh of the components
        public async Task<PQZStatus> LoadComps()
        {
            // This busy flag guards the regular component refresh. A call made while it is set
            // returns OK without sending anything.
            if (!_isCurrentlyUserLoadComps)
            {
                try
                {
                    _isCurrentlyUserLoadComps = true;
                    int totalCompsNum = 0;
                    Guid serviceSessionGuid = Guid.Empty;
                    if (ServiceSessionID != null)
                    {
                        serviceSessionGuid = (Guid)ServiceSessionID;
                    }
                    var compRequest = new FENROBEXRequest(Guid.NewGuid(), serviceSessionGuid);
                    var standaloneDataLoggerComponentConfRefresh = GetComponentRefreshConfigurations();
                    standaloneDataLoggerComponentConfRefresh.Add(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.StartTime));
                    ObjectsRequestRecord componentRequest = new ObjectsRequestRecord(null, ObjectType.AllComponents, ObjectFilterType.ConfigurationOnly, null, standaloneDataLoggerComponentConfRefresh);
                    compRequest.AddRecord(componentRequest);
                    var compRes = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, compRequest, REGULAR_REQUEST_TIMEOUT);
                    if (compRes.Item2 == PQZStatus.OK)
                    {
                        ObjectsResponseRecord orr;
                        // Only the first record of the reply is read.
                        FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase resRecord = compRes.Item1.GetRecord(0);
                        if (resRecord != null)
                        {
                            if (resRecord is ObjectsResponseRecord)
                            {
                                orr = resRecord as ObjectsResponseRecord;
                                if (orr.Status == PQZStatus.OK)
                                {
                                    // UpdateComponentsCollection returns the number of components,
                                    // which decides the status below.
                                    totalCompsNum = await Task.Run(() => UpdateComponentsCollection(orr.ObjectsAndConfigurations));
                                }
                                else
                                {
                                    return orr.Status;
                                }
                            }
                            else if (resRecord is ErrorRecord)
                            {
                                var er = resRecord as ErrorRecord;
                                return er.Status;
                            }
                            else

                            {
                                return PQZStatus._internalError254;
                            }
                        }
                    }
                    else
                    {
                        return compRes.Item2;
                    }

                    // Reset here as well as in the finally block, which also covers the early
                    // returns.
                    _isCurrentlyUserLoadComps = false;
                    if (totalCompsNum == 0)
                    {
                        // A successful reply with no components is reported as _info263 rather
                        // than OK.
                        return PQZStatus._info263;
                    }
                    // compRes.Item2 is OK at this point.
                    return compRes.Item2;
                }
                catch (Exception e)
                {
                    return PQZStatus._internalError254;
                }
                finally
                {
                    _isCurrentlyUserLoadComps = false;
                }
            }
            return PQZStatus.OK;
        }

        //Refresh the PQ events from the server

        public async Task<PQZStatus> LoadMobilePQEventsFromServer(bool isUserRefresh = false)
        {
            // As in LoadDevices, user and regular refreshes have separate flags. This method's
            // flags differ from LoadDevices', so the two can overlap and are kept in order by the
            // wait handle and the write lock.
            if ((!_isCurrentlyLoadServerPQEvents && !isUserRefresh) || (!_isCurrentlyUserLoadServerPQEvents & isUserRefresh))
            {
                try
                {
                    if (isUserRefresh)
                    {
                        _isCurrentlyUserLoadServerPQEvents = true;
                    }
                    else
                    {
                        _isCurrentlyLoadServerPQEvents = true;
                    }
                    int numOfEvents = 0;
                    int recordsCount;
                    // A null or empty request means there is nothing to ask for and leads to the
                    // clearing branch.
                    var request = CreateGetEventsRequest(true, out recordsCount);
                    if (request != null && 0 < request.RecordsCount)
                    {
                        var getPriorityEventsResult = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, request, REGULAR_REQUEST_TIMEOUT);
                        // A failed send returns its status without waiting, locking or raising the
                        // event.
                        if (getPriorityEventsResult.Item2 == PQZStatus.OK)
                        {
                            // Same handshake as LoadDevices: wait for the last notification to set
                            // the handle, then lock for writing.
                            UpdateServerPQEventWaitHandle.WaitOne();
                            ServerPQEventRWLock.EnterWriteLock();
                            try
                            {
                                ServerPQEventsToRemoveSet.Clear();
                                ServerPQEventsToAddList.Clear();

                                #region Preprocess the EventIDToTimeConfMap, make the key unique
                                HashSet<Guid> newCompIDSetForEvents = new HashSet<Guid>();
                                List<MobilePQEvent> newServerMobilePQEventsToShow = new List<MobilePQEvent>();
                                // Only EventsRecord entries with an OK status, whose update also
                                // succeeds, add events to the list shown.
                                foreach (var record in getPriorityEventsResult.Item1.GetRecords())
                                {
                                    HashSet<long> timeStampHashSet = new HashSet<long>();

                                    if (record is EventsRecord eventsRecord)
                                    {
                                        if (eventsRecord.Status == PQZStatus.OK)
                                        {
                                            (var newUpdatedRecordsList, var statusToGetRecord) = UpdateServerPQEventCollection(newCompIDSetForEvents, eventsRecord);
                                            if (statusToGetRecord == PQZStatus.OK)
                                            {
                                                newServerMobilePQEventsToShow.AddRange(newUpdatedRecordsList);
                                            }
                                        }
                                    }
                                }

                                #endregion

                                //handle the comp, the deleted event will be clear up

                                var compDeletedKeys = new List<Guid>(CompIDToMobilePQEventIDMap.Keys.Where(oldCompID => !newCompIDSetForEvents.Contains(oldCompID)));
                                //Get rid of deleted Comps
                                foreach (var deletedCompID in compDeletedKeys)
                                {
                                    // Components the reply no longer mentions have all their
                                    // events queued for removal and both map entries dropped.
                                    var removedPriorityEvents = CompIDToMobilePQEventListMap[deletedCompID];
                                    ServerPQEventsToRemoveSet.UnionWith(removedPriorityEvents);

                                    CompIDToMobilePQEventListMap.Remove(deletedCompID);
                                    CompIDToMobilePQEventIDMap.Remove(deletedCompID);
                                }


                                ServerMobilePQEventsToShow = newServerMobilePQEventsToShow;
                                // OrderByDescending builds a new list with the latest StartTime
                                // first. Events with equal start times keep their received order.
                                ServerMobilePQEventsToShow = ServerMobilePQEventsToShow.OrderByDescending(ev => ev.StartTime).ToList();

                                numOfEvents = ServerMobilePQEventsToShow.Count;
                            }
                            finally
                            {
                                ServerPQEventRWLock.ExitWriteLock();
                                RaiseArrivedServerMobilePQEvent();
                            }

                            // An empty result after the merge is reported as _notSuccess265, which
                            // LoadCompsAndEvents accepts as success.
                            if (numOfEvents == 0)
                            {
                                return PQZStatus._notSuccess265;
                            }
                        }
                        else
                        {
                            return getPriorityEventsResult.Item2;
                        }
                    }
                    else
                    {
                        // With nothing to request, all stored events are cleared under the same
                        // handshake, and the result is _notSuccess265.
                        UpdateServerPQEventWaitHandle.WaitOne();
                        ServerPQEventRWLock.EnterWriteLock();
                        try
                        {
                            ServerPQEventsToRemoveSet.Clear();
                            ServerPQEventsToAddList.Clear();

                            var compClassifedKeys = new List<Guid>(CompIDToMobilePQEventIDMap.Keys);
                            //Get rid of deleted Comps
                            foreach (var deletedCompID in compClassifedKeys)
                            {
                                var removedPriorityEvents = CompIDToMobilePQEventListMap[deletedCompID];
                                ServerPQEventsToRemoveSet.UnionWith(removedPriorityEvents);

                                CompIDToMobilePQEventListMap.Remove(deletedCompID);
                                CompIDToMobilePQEventIDMap.Remove(deletedCompID);
                            }


                            // The existing list instance is emptied, so references held elsewhere
                            // see no events.
                            ServerMobilePQEventsToShow.Clear();
                            numOfEvents = 0;
                        }
                        finally
                        {
                            ServerPQEventRWLock.ExitWriteLock();
                            RaiseArrivedServerMobilePQEvent();
                        }
                        if (numOfEvents == 0)
                        {
                            return PQZStatus._notSuccess265;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The finally block below still resets the busy flag for this kind of refresh.
                    return PQZStatus._internalError254;
                }
                finally
                {
                    if (isUserRefresh)
                    {
                        _isCurrentlyUserLoadServerPQEvents = false;
                    }
                    else
                    {
                        _isCurrentlyLoadServerPQEvents = false;
                    }
                }
            }
            // Reached after a load that found events, and when a load of the same kind was already
            // running.
            return PQZStatus.OK;
        }

    }
}
