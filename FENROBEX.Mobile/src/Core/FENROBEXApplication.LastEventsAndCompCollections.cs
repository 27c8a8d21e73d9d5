/*
 * Fetches event lists and component configurations from the gateway servers and keeps the
 * application's shared in-memory collections in step with them, noting for each update which items
 * were added and which were removed. Three of the loaders use a busy flag, so a call of a kind
 * already running returns OK at once without doing anything. Each builds a GetEventsRecord from
 * the user's selected event classes, a time range and a count limit, sends it, and then blocks on
 * a wait handle and takes a write lock. Under that lock it rebuilds the collection and fills the
 * to-add and to-remove sets, and it raises an arrival event after the lock is released. Server
 * errors come back as the record's PQZStatus, exceptions become FAIL, and an empty result becomes
 * _NoSystemEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.G4.Json;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;

using PQTimeZone = TelroLor.PQZDateTime;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        #region Gateway servers operations
        #region General events

        /// <summary>
        /// 
        /// Get system events from the server.
        /// 
        /// </summary>
        public async Task<PQZStatus> LoadSystemEventsFromServer(Boolean isUserRefresh = false)
        {
            // Background loads and user refreshes have separate busy flags, so one of each kind
            // can run at the same time, but a second call of the same kind falls through and
            // returns OK without loading anything.
            if ((!_isCurrentlyLoadServerSystemComps && !isUserRefresh) ||
                (!_isCurrentlyUserLoadServerSystemComps & isUserRefresh))
            {
                try
                {
                    // Only the flag that matches this call's kind is set, and the finally block
                    // clears that same flag on every exit path, including early returns and
                    // exceptions.
                    if (isUserRefresh)
                    {
                        _isCurrentlyUserLoadServerSystemComps = true;
                    }
                    else
                    {
                        _isCurrentlyLoadServerSystemComps = true;
                    }

                    // Stays 0 unless events were actually stored, and a 0 here turns into
                    // _NoSystemEvents at the end.
                    Int32 eventCount = 0;

                    // A null request, or one with no records, means there is nothing to ask the
                    // server for; the else branch then drops every server system event as removed.
                    FENROBEXRequest request = CreateGetEventsRequest(false, out Int32 maxMobilePQEventsToLoad1);
                    if ((null != request) && (0 < request.RecordsCount))
                    {
                        // Unlike the per-component loaders below, this call goes to ServiceURL
                        // through FENROBEXCommunicationUtils and not through
                        // GeneralConnectionGateway.
                        Tuple<FENROBEXResponse, PQZStatus> response = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, request, REGULAR_REQUEST_TIMEOUT, false);

                        if (response.Item2 == PQZStatus.OK)
                        {
                            // The wait handle is awaited before the write lock is taken, so any
                            // update that gates on this handle and reads the diff sets finishes
                            // before they are cleared and refilled.
                            UpdateSerevrSystemEventWaitHandle.WaitOne();
                            ServerSystemEventRWLock.EnterWriteLock();
                            try
                            {
                                ///
                                /// This collection will contain newly arrived data that we keep and we need them to 
                                /// check if we remove some of our previous server compID\eventIDs. 
                                /// 
                                HashSet<Guid> newCompIDSetForEvents = new HashSet<Guid>();

                                // The remove and add sets describe only this pass's change, so
                                // leftovers from the previous load are discarded first.
                                ServerSystemEventsToRemoveSet.Clear();
                                ServerSystemEventsToAddList.Clear();
                                List<MobileSystemEvent> systemEventList = new List<MobileSystemEvent>();

                                //Handle each record:
                                foreach (FENROBEXRecordBase record in response.Item1.GetRecords())
                                {
                                    // Records that are not EventsRecord, or that carry a non-OK
                                    // status, are skipped silently and do not fail the load.
                                    EventsRecord eventRecord = record as EventsRecord;

                                    if ((null != eventRecord) && (PQZStatus.OK == eventRecord.Status))
                                    {
                                        // The same newCompIDSetForEvents is passed for every
                                        // record, and the removal step below treats any component
                                        // ID missing from it after this loop as gone.
                                        Tuple<List<MobileSystemEvent>, PQZStatus> result = UpdateServerSystemEventCollection(newCompIDSetForEvents, eventRecord);
                                        if (PQZStatus.OK == result.Item2)
                                        {
                                            systemEventList.AddRange(result.Item1);
                                        }
                                    }
                                }

                                IEnumerable<Guid> compIDListToRemoveSet;
                                // The matching keys are copied into a new list before the loop,
                                // because the loop removes entries from the dictionary it
                                // filtered, and editing a dictionary while enumerating it throws.
                                compIDListToRemoveSet = (new List<Guid>(CompIDToMobileSystemEventIDMap.Keys.Where(oldCompID => !newCompIDSetForEvents.Contains(oldCompID))));
                                foreach (Guid compID in compIDListToRemoveSet)
                                {
                                    // The indexer expects every key of
                                    // CompIDToMobileSystemEventIDMap to exist in
                                    // CompIDToSystemEventListMap as well. A missing key throws
                                    // KeyNotFoundException, which the outer catch turns into FAIL.
                                    List<MobileSystemEvent> systemEvents = CompIDToSystemEventListMap[compID];
                                    ServerSystemEventsToRemoveSet.UnionWith(systemEvents);

                                    CompIDToSystemEventListMap.Remove(compID);

                                    CompIDToMobileSystemEventIDMap.Remove(compID);
                                }

                                // Builds a new list, sorted by StartTime with the newest first,
                                // that replaces ServerSystemEvents. If no record gave events, the
                                // list is empty and the call ends with _NoSystemEvents.
                                ServerSystemEvents = new List<MobileSystemEvent>(systemEventList.OrderByDescending(ev => ev.StartTime));
                                eventCount = ServerSystemEvents.Count;
                            }
                            finally
                            {
                                // The lock is released before the arrival event is raised, so
                                // handlers can take the read lock. Being in finally, the event
                                // fires even when the update above threw.
                                ServerSystemEventRWLock.ExitWriteLock();

                                RaiseArrivedServerSystemEvent();
                            }
                        }
                        else
                        {
                            // A failed send is reported with the transport status; the collections
                            // are left untouched, and the finally block below still clears the
                            // busy flag.
                            return response.Item2;
                        }
                    }
                    else
                    {
                        // With nothing to request, every known component's events go into the
                        // remove set and all maps are emptied, under the same wait-then-lock order
                        // as the main path.
                        UpdateSerevrSystemEventWaitHandle.WaitOne();

                        ServerSystemEventRWLock.EnterWriteLock();
                        try
                        {
                            ServerSystemEventsToRemoveSet.Clear();
                            ServerSystemEventsToAddList.Clear();

                            IEnumerable<Guid> compIDListToRemoveSet;
                            // Again the keys are snapshotted into a list so that entries can be
                            // removed while looping.
                            compIDListToRemoveSet = (new List<Guid>(CompIDToSystemEventListMap.Keys));
                            foreach (Guid compID in compIDListToRemoveSet)
                            {
                                List<MobileSystemEvent> systemEvents = CompIDToSystemEventListMap[compID];
                                ServerSystemEventsToRemoveSet.UnionWith(systemEvents);

                                CompIDToSystemEventListMap.Remove(compID);
                                CompIDToMobileSystemEventIDMap.Remove(compID);
                            }

                            ServerSystemEvents.Clear();
                            eventCount = 0;
                        }
                        finally
                        {
                            ServerSystemEventRWLock.ExitWriteLock();

                            RaiseArrivedServerSystemEvent();
                        }
                    }

                    // Covers both the emptied branch and a successful response that held no usable
                    // events.
                    if (0 == eventCount)
                    {
                        return PQZStatus._NoSystemEvents;
                    }
                }
                catch (Exception)
                {
                    // Any exception, including a missing map key, becomes FAIL; the busy flag is
                    // still reset by the finally block.
                    return PQZStatus.FAIL;
                }
                finally
                {
                    // The flag reset here must match the one set at the start, or that kind of
                    // load would stay blocked for good.
                    if (isUserRefresh)
                    {
                        _isCurrentlyUserLoadServerSystemComps = false;
                    }
                    else
                    {
                        _isCurrentlyLoadServerSystemComps = false;
                    }
                }                
            }

            // Reached both after a successful load with events and when the call was skipped
            // because a load of the same kind was running.
            return PQZStatus.OK;


        }



        /// <summary>
        ///            Get the last events that come from a specific component. 
        /// </summary>
        /// <param name="compGuid">Identifier of the component to \ from the server.</param>

        public async Task<PQZStatus> GetLastEventsAsync(Guid compGuid)
        {
            // Fetches system and PQ events for one component in a single request and replaces both
            // per-component lists outright. It has no busy flag, fills no to-add or to-remove sets
            // and raises no arrival event.
            try
            {
                Int32 maxSystemEventsToLoad1;
                // This limit and the PQ one below are sent as each record's maximum event count,
                // cast to UInt32.
                FindMaxSystemEventsToLoad(out maxSystemEventsToLoad1);

                Int32 maxMobilePQEventsToLoad1;
                FindMaxMobilePQEventsToLoad(out maxMobilePQEventsToLoad1);

                PQTimeZone eventsStartTime, eventsEndTime;
                // Both records ask for the same start and end time, sent as TicksTelroLor values.
                FindEventReqTimeRange(out eventsStartTime, out eventsEndTime);

                List<MobilePQEvent> pqEventList = new List<MobilePQEvent>();
                List<MobileSystemEvent> systemEventList = new List<MobileSystemEvent>();

                FiltersGroupContainer instantFilterContainer;
                FiltersGroup instantAppFiltersGroup;

                // Each GetEventsRecord gets its own filter container, group and ClassFilter, so
                // the system and PQ selections stay apart.
                instantFilterContainer = new FiltersGroupContainer();

                instantAppFiltersGroup = new FiltersGroup();
                instantFilterContainer.AddFilterGroup(instantAppFiltersGroup);

                ClassFilter classFilter;

                ////////////////////////////////////////////

                classFilter = new ClassFilter();
                instantAppFiltersGroup.AddFilter(classFilter);

                Boolean isSomeSystemEventSelected;
                // Fills the filter with the selected system-event classes; false means no class is
                // selected, so the system record is left out of the request.
                isSomeSystemEventSelected = AddSystemEventFilterForInstant(classFilter);

                ////////////////////////////////////////////

                FiltersGroupContainer pqEventFilterContainer;
                FiltersGroup pqEventFilterGroup;

                pqEventFilterContainer = new FiltersGroupContainer();

                pqEventFilterGroup = new FiltersGroup();
                pqEventFilterContainer.AddFilterGroup(pqEventFilterGroup);

                classFilter = new ClassFilter();
                pqEventFilterGroup.AddFilter(classFilter);

                Boolean isSomePQEventSelected;
                // Same for PQ events: false leaves the PQ record out.
                isSomePQEventSelected = AddMobilePQEventFilter(classFilter);

                ////////////////////////////////////////////

                GetEventsRecord pqGetEventsRecord = new GetEventsRecord(compGuid, eventsStartTime.TicksTelroLor, eventsEndTime.TicksTelroLor, EventRequestTypeEnum._NormalRequest, (UInt32)maxMobilePQEventsToLoad1, LimitTypeEnum._MinLimit, SegmentationTypeEnum._NoSignificantDifferences, pqEventFilterContainer);
                GetEventsRecord systemGetEventsRecord = new GetEventsRecord(compGuid, eventsStartTime.TicksTelroLor, eventsEndTime.TicksTelroLor, EventRequestTypeEnum._NormalRequest, (UInt32)maxSystemEventsToLoad1, LimitTypeEnum._MinLimit, SegmentationTypeEnum._NoSignificantDifferences, instantFilterContainer);

                // Each call uses a fresh request ID and the gateway's current session.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), GeneralConnectionGateway.SessionID.Value);
                // Only records with at least one selected class are added, so the request may hold
                // zero, one or two records.
                if (isSomeSystemEventSelected)
                {
                    request.AddRecord(systemGetEventsRecord);
                }

                if (isSomePQEventSelected)
                {
                    request.AddRecord(pqGetEventsRecord);
                }

                Tuple<FENROBEXResponse, PQZStatus> resTuple;

                // The request is sent even when no record was added. In that case the result is
                // not examined, and both collections are replaced with empty lists below.
                resTuple = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, GatewayConnectionTypeEnum.Binary);

                if (isSomeSystemEventSelected || isSomePQEventSelected)
                {
                    FENROBEXResponse response = resTuple.Item1;
                    PQZStatus status = resTuple.Item2;

                    // A missing response or a non-OK status returns that status, and neither
                    // collection is changed.
                    if ((null != response) && (PQZStatus.OK == status))
                    {
                        //Handle response:
                        for (Int32 i = 0; i < response.RecordsCount; i++)
                        {
                            // Every record must be an EventsRecord. The first one that is not ends
                            // the call with its ErrorRecord status, or with FAIL, and the events
                            // gathered so far are discarded.
                            EventsRecord eventRecord = response.GetRecord(i) as EventsRecord;

                            if (null != eventRecord)
                            {
                                EventsContainer container = eventRecord.GetEventsContainer();

                                foreach (EventBase evt in container)
                                {
                                    // Events are sorted by their runtime type into the PQ or
                                    // system list, and events of any other type are dropped.
                                    if (evt is PQEvent)
                                    {
                                        PQEvent pqEvent = evt as PQEvent;
                                        pqEventList.Add(new MobilePQEvent(pqEvent));
                                    }
                                    else if (evt is SystemEvent)
                                    {
                                        SystemEvent systemEvent = evt as SystemEvent;
                                        systemEventList.Add(new MobileSystemEvent(systemEvent));
                                    }
                                }
                            }
                            else
                            {
                                if (response.GetRecord(i) is ErrorRecord)
                                {
                                    ErrorRecord errorRecord = response.GetRecord(i) as ErrorRecord;

                                    return errorRecord.Status;
                                }

                                return PQZStatus.FAIL;
                            }
                        }
                    }
                    else
                    {
                        return status;
                    }
                }

                // The two lists are swapped in under their own write locks, one after the other. A
                // reader that takes both locks may see the new PQ list alongside the old system
                // list in between.
                CompPQEventRWLock.EnterWriteLock();
                try
                {
                    _compPQEvents = pqEventList;
                }
                finally
                {
                    CompPQEventRWLock.ExitWriteLock();
                }

                CompSystemEventRWLock.EnterWriteLock();
                try
                {
                    _compSystemEvents = systemEventList;
                }
                finally
                {
                    CompSystemEventRWLock.ExitWriteLock();
                }
            }
            catch (Exception)
            {
                // Exceptions, including those from building the request or reading the response,
                // give FAIL and leave unassigned collections unchanged.
                return PQZStatus.FAIL;
            }



            // Returns OK even when both lists came back empty, unlike the single-kind loaders,
            // which report _NoSystemEvents.
            return PQZStatus.OK;
        }



        /// <summary>
        /// Clear and read from the server system events that come from the specific component. 
        /// </summary>
        /// <param name="compGuid">Selected component's Guid.</param>
        public async Task<PQZStatus> GetLastSystemEventsAsync(Guid compGuid)
        {
            // When a load is already running, this call returns OK immediately and does not fetch
            // anything.
            if (!_isCurrentlyLoadSystemComps)
            {
                try
                {
                    // Cleared in the finally block on every path, including error returns and
                    // exceptions.
                    _isCurrentlyLoadSystemComps = true;

                    Int32 eventCount = 0;

                    Int32 maxSystemEventsToLoad1;
                    // Sent as the record's maximum number of system events.
                    FindMaxSystemEventsToLoad(out maxSystemEventsToLoad1);

                    PQTimeZone eventsStartTime, eventsEndTime;
                    FindEventReqTimeRange(out eventsStartTime, out eventsEndTime);

                    List<MobileSystemEvent> systemEventList = new List<MobileSystemEvent>();

                    FiltersGroupContainer instantPQFiltersGroupContainer;
                    FiltersGroup instantPQAppFiltersGroup;

                    instantPQFiltersGroupContainer = new FiltersGroupContainer();

                    instantPQAppFiltersGroup = new FiltersGroup();
                    instantPQFiltersGroupContainer.AddFilterGroup(instantPQAppFiltersGroup);

                    ClassFilter classFilter;
                    classFilter = new ClassFilter();
                    instantPQAppFiltersGroup.AddFilter(classFilter);

                    // prepare system-events filters.

                    Boolean isSomeSystemEventSelected;
                    // False means the user selected no system-event class, so nothing is requested
                    // and the current list is emptied below.
                    isSomeSystemEventSelected = AddSystemEventFilterForInstant(classFilter);


                    // The request holds exactly one record, so only the first response record is
                    // read below.
                    if (isSomeSystemEventSelected)
                    {
                        GetEventsRecord systemGetEventsRecord = new GetEventsRecord(compGuid, eventsStartTime.TicksTelroLor, eventsEndTime.TicksTelroLor, EventRequestTypeEnum._NormalRequest, (UInt32)maxSystemEventsToLoad1, LimitTypeEnum._MinLimit, SegmentationTypeEnum._NoSignificantDifferences, instantPQFiltersGroupContainer);

                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), GeneralConnectionGateway.SessionID.Value);
                        request.AddRecord(systemGetEventsRecord);

                        Tuple<FENROBEXResponse, PQZStatus> resTuple;

                        resTuple = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, GatewayConnectionTypeEnum.Binary);
                        FENROBEXResponse response = resTuple.Item1;
                        PQZStatus status = resTuple.Item2;

                        if ((null != response) && (PQZStatus.OK == status))
                        {
                            // Only record 0 is examined; any further records in the response are
                            // ignored.
                            EventsRecord eventRecord = response.GetRecord(0) as EventsRecord;
                            EventsContainer container = null;
                            if (null != eventRecord)
                            {
                                // The wait handle is awaited before the write lock is taken, so
                                // the diff sets are not cleared while they are still in use.
                                UpdateCompSystemEventWaitHandle.WaitOne();
                                CompSystemEventRWLock.EnterWriteLock();
                                try
                                {
                                    // Cleared so that UpdateCompSystemEventCollection records only
                                    // this pass's additions and removals.
                                    CompSystemEventsToRemoveSet.Clear();
                                    CompSystemEventsToAddList.Clear();

                                    container = eventRecord.GetEventsContainer();
                                    // Called with the write lock held, as it requires. It fills
                                    // the two sets and replaces _compSystemEvents with the freshly
                                    // built list.
                                    UpdateCompSystemEventCollection(container);
                                    // After the update, _compSystemEvents holds one entry per
                                    // arriving system event, so this count is the arriving count.
                                    eventCount = _compSystemEvents.Count;
                                }
                                finally
                                {
                                    CompSystemEventRWLock.ExitWriteLock();

                                    // Raised after the lock is released; being in finally, it
                                    // fires even if the update threw.
                                    RaiseArrivedCompSystemEvent();
                                }
                            }
                            else
                            {
                                // A non-events record returns the server's ErrorRecord status if
                                // it has one, and FAIL otherwise.
                                if (response.GetRecord(0) is ErrorRecord)
                                {
                                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                                    return errorRecord.Status;
                                }

                                return PQZStatus.FAIL;
                            }
                        }
                        else
                        {
                            return status;
                        }

                    } // End of (isSomeSystemEventSelected)
                    else
                    {
                        // With no class selected, every event currently held is reported as
                        // removed and the list is emptied, so listeners see the list cleared.
                        UpdateCompSystemEventWaitHandle.WaitOne();
                        CompSystemEventRWLock.EnterWriteLock();
                        try
                        {
                            CompSystemEventsToRemoveSet.Clear();
                            CompSystemEventsToAddList.Clear();

                            // The remove set takes the current event objects before the list is
                            // cleared, so listeners can still identify them.
                            CompSystemEventsToRemoveSet.UnionWith(_compSystemEvents);
                            _compSystemEvents.Clear();

                            eventCount = 0;
                        }
                        finally
                        {
                            CompSystemEventRWLock.ExitWriteLock();

                            RaiseArrivedCompSystemEvent();
                        }
                    }

                    // An empty result, whether from the server or from no selection, is reported
                    // as _NoSystemEvents.
                    if (0 == eventCount)
                    {
                        return PQZStatus._NoSystemEvents;
                    }
                }
                catch (Exception)
                {
                    return PQZStatus.FAIL;
                }
                finally
                {
                    // Resetting in finally keeps a failed or thrown load from blocking later
                    // calls.
                    _isCurrentlyLoadSystemComps = false;
                }
            }

            // Also returned when the call was skipped because another load was running.
            return PQZStatus.OK;


        }



        /// <summary>
        /// Clear and read PQ events that come from the specific component.
        /// </summary>
        /// <param name="compGuid">Selected component's Guid.</param>
        public async Task<PQZStatus> GetLastPQEventsAsync(Guid compGuid)
        {
            // Same flow as GetLastSystemEventsAsync, applied to PQ events with its own busy flag,
            // locks, diff sets and arrival event.
            if (!_isCurrentlyLoadPQEvents)
            {
                try
                {
                    _isCurrentlyLoadPQEvents = true;

                    Int32 eventCount = 0;

                    Int32 maxMobilePQEventsToLoad1;
                    FindMaxMobilePQEventsToLoad(out maxMobilePQEventsToLoad1);

                    PQTimeZone eventsStartTime, eventsEndTime;
                    FindEventReqTimeRange(out eventsStartTime, out eventsEndTime);

                    List<MobilePQEvent> pqEventList = new List<MobilePQEvent>();

                    FiltersGroupContainer instantFilterContainer;
                    FiltersGroup instantAppFiltersGroup;

                    instantFilterContainer = new FiltersGroupContainer();

                    instantAppFiltersGroup = new FiltersGroup();
                    instantFilterContainer.AddFilterGroup(instantAppFiltersGroup);

                    ClassFilter classFilter;

                    ////////////////////////////////////////////

                    // prepare PQ filters.

                    classFilter = new ClassFilter();
                    instantAppFiltersGroup.AddFilter(classFilter);

                    Boolean isSomePQEventSelected;
                    // False means no PQ event class is selected; the else branch then empties the
                    // list.
                    isSomePQEventSelected = AddMobilePQEventFilter(classFilter);

                    if (isSomePQEventSelected)
                    {
                        // The limit comes from FindMaxMobilePQEventsToLoad and is sent as UInt32.
                        GetEventsRecord pqGetEventsRecord = new GetEventsRecord(compGuid, eventsStartTime.TicksTelroLor, eventsEndTime.TicksTelroLor, EventRequestTypeEnum._NormalRequest, (UInt32)maxMobilePQEventsToLoad1, LimitTypeEnum._MinLimit, SegmentationTypeEnum._NoSignificantDifferences, instantFilterContainer);

                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), GeneralConnectionGateway.SessionID.Value);
                        request.AddRecord(pqGetEventsRecord);

                        Tuple<FENROBEXResponse, PQZStatus> resTuple;

                        resTuple = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, GatewayConnectionTypeEnum.Binary);

                        FENROBEXResponse response = resTuple.Item1;
                        PQZStatus status = resTuple.Item2;

                        if ((null != response) && (PQZStatus.OK == status))
                        {
                            //Handle response:

                            EventsRecord eventRecord = response.GetRecord(0) as EventsRecord;
                            // Only the first response record is used, as the request carries a
                            // single record.
                            EventsContainer container = null;
                            if (null != eventRecord)
                            {
                                UpdateCompPQEventWaitHandle.WaitOne();
                                CompPQEventRWLock.EnterWriteLock();
                                try
                                {
                                    CompPQEventsToRemoveSet.Clear();
                                    CompPQEventsToAddList.Clear();

                                    container = eventRecord.GetEventsContainer();
                                    // Requires the PQ write lock, taken just above. It fills
                                    // CompPQEventsToRemoveSet and CompPQEventsToAddList and swaps
                                    // in the new list.
                                    UpdateCompPQEventCollection(container);
                                    // This equals the number of PQ events that arrived, since the
                                    // update replaces the list with them.
                                    eventCount = _compPQEvents.Count;
                                }
                                finally
                                {
                                    CompPQEventRWLock.ExitWriteLock();

                                    RaiseArrivedCompPQEvent();
                                }
                            }
                            else
                            {
                                if (response.GetRecord(0) is ErrorRecord)
                                {
                                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                                    return errorRecord.Status;
                                }

                                return PQZStatus.FAIL;
                            }
                        }
                        else
                        {
                            return status;
                        }
                    } // End of (isSomePQEventSelected)
                    else
                    {
                        // Awaits the handle and then takes the lock, in the same order as the
                        // fetch path.
                        UpdateCompPQEventWaitHandle.WaitOne();
                        CompPQEventRWLock.EnterWriteLock();
                        try
                        {
                            CompPQEventsToRemoveSet.Clear();
                            CompPQEventsToAddList.Clear();

                            // Each held event object is moved into the remove set before the list
                            // is cleared.
                            foreach (MobilePQEvent pqEvent in _compPQEvents)
                            {
                                CompPQEventsToRemoveSet.Add(pqEvent);
                            }

                            _compPQEvents.Clear();
                            eventCount = 0;
                        }
                        finally
                        {
                            CompPQEventRWLock.ExitWriteLock();

                            RaiseArrivedCompPQEvent();
                        }
                    }

                    if (0 == eventCount)
                    {
                        // An empty PQ result is also reported with the _NoSystemEvents code.
                        return PQZStatus._NoSystemEvents;
                    }
                }
                catch (Exception)
                {
                    return PQZStatus.FAIL;
                }
                finally
                {
                    // Always cleared here, so an error or exception cannot leave PQ loading
                    // blocked.
                    _isCurrentlyLoadPQEvents = false;
                }
            }

            return PQZStatus.OK;
        }

        #endregion

        #endregion

        #region Auxilary and collections update methods

        /// <summary>
        /// Update the components collection according to the arriving 
        /// objects and their configurations.  
        /// 
        /// Returns the number of components after the update.
        /// 
        /// </summary>
        /// <param name="objectsAndConfigurations">the arriving components' IDs and configurations</param>
        public Int32 UpdateComponentsCollection(Dictionary<Guid, ConfigurationParameterAndValueContainer> objectsAndConfigurations)
        {
            // Awaits the wait handle and then takes the component write lock, in the same order
            // the event loaders use for their collections.
            UpdateCompsWaitHandle.WaitOne();
            CompRWLock.EnterWriteLock();
            try
            {
                // Collects the components to keep, in the order of the arriving dictionary, and
                // becomes Components at the end.
                List<SolsaVel> compToAdd = new List<SolsaVel>();
                // The three diff collections are reset so they describe only this update: new
                // components, changed ones and vanished IDs.
                CompToAddList.Clear();
                CompIDToUpdateCompMap.Clear();
                CompToRemoveSet.Clear();

                //
                // Run over all arriving comps and sort them.
                //
                foreach (KeyValuePair<Guid, ConfigurationParameterAndValueContainer> item in objectsAndConfigurations)
                {
                    // Linear lookup by ID, so the loop costs about (arriving × existing)
                    // comparisons.
                    SolsaVel matchComp = Components.Find(x => (x.ID == item.Key));

                    // A component object is built for every arriving entry. When a match exists
                    // and is equal, this object is discarded and the existing instance is kept.
                    SolsaVel newComp = new SolsaVel(item.Key, item.Value);
                    // An unknown ID is a new component: it goes into CompToAddList and is kept.
                    if (null == matchComp)
                    {
                        this.CompToAddList.Add(newComp);
                        compToAdd.Add(newComp);
                    }
                    else if (!matchComp.Equals(newComp))
                    {
                        // When the existing component differs, CopyCompInfo is called on the new
                        // object with the existing one. The existing instance, not newComp, is
                        // what stays in Components.
                        newComp.CopyCompInfo(matchComp);

                        if (!matchComp.VirtualName.Equals(newComp))
                        {
                            // The map is keyed by component ID and holds the existing object with
                            // a flag. The flag is true when matchComp.VirtualName.Equals(newComp)
                            // returns false.
                            CompIDToUpdateCompMap[matchComp.ID] = new Tuple<SolsaVel, Boolean>(matchComp, true);
                        }
                        else
                        {
                            CompIDToUpdateCompMap[matchComp.ID] = new Tuple<SolsaVel, Boolean>(matchComp, false);
                        }

                        // Changed components keep their existing object in the list and are marked
                        // only through CompIDToUpdateCompMap.
                        compToAdd.Add(matchComp);
                    }
                    else
                    {
                        compToAdd.Add(matchComp);
                    }
                }

                //
                // Get list of compIDs to remove (e int. the complimentary list from update Components operation ).
                //
                foreach (SolsaVel comp in Components)
                {
                    // Any current component whose ID did not arrive goes into CompToRemoveSet. For
                    // example, current {A,B} with arriving {B changed, C} gives remove {A}, add
                    // {C}, update {B}, and the result [B, C].
                    SolsaVel tmp = compToAdd.Find(x => (x.ID == comp.ID));
                    if (null == tmp)
                    {
                        CompToRemoveSet.Add(comp.ID);
                    }
                }

                // Replaces the list wholesale. An empty dictionary therefore removes every
                // component and the method returns 0.
                this.Components = compToAdd;

                // The push operations are restarted only when components were added or removed;
                // changes to existing components alone do not trigger them.
                if (0 < CompToRemoveSet.Count || 0 < CompToAddList.Count)
                {
                    // Fire-and-forget: both tasks start while the write lock is still held and are
                    // not awaited, so their outcome does not affect this method's return value.
                    _ = Task.Run(() => UpdatePushMobilePQEventsOperation());
                    _ = Task.Run(() => UpdatePushSystemEventsOperation());
                }

                // The count is taken under the lock; the finally block then releases it and raises
                // the arrival event.
                return Components.Count;
            }
            finally
            {
                // Releasing before raising lets event handlers take the component read lock.
                CompRWLock.ExitWriteLock();

                RaiseComponentArrivedEvent();
            }
        }




        /// <summary>
        /// Update the pq event ID-collection and
        /// its metadata according its container's content.
        /// 
        /// =User read write lock=
        /// 
        /// Assumption : At this point we hold the write lock
        /// of the pq collection.
        /// </summary>
        private PQZStatus UpdateCompPQEventCollection(EventsContainer eventContainer)
        {
            // Current state of all PQ events.
            List<MobilePQEvent> oldFenroBex = this.CompPQEvents;

            // arriving PQ IDs to compare to used IDs
            HashSet<Int64> arrIncidentToHave = new HashSet<Int64>();

            // newly arrived FenroBex that we must keep
            List<MobilePQEvent> newFenroBex = new List<MobilePQEvent>();

            //
            // Prepare all pq-events. 
            //
            foreach (EventBase evt in eventContainer)
            {
                // Only PQEvent instances are taken from the container; other event types are
                // ignored.
                if (evt is PQEvent)
                {
                    PQEvent pqEvent = evt as PQEvent;
                    // Every arriving event gets a new MobilePQEvent, even if an event with the
                    // same SystemIndex is already held.
                    MobilePQEvent newEvent = new MobilePQEvent(pqEvent);

                    // newFenroBex keeps arrival order and may contain repeated indices, while
                    // arrIncidentToHave holds each index once.
                    newFenroBex.Add(newEvent);
                    // SystemIndex is the identity used to compare held and arriving events.
                    arrIncidentToHave.Add(pqEvent.SystemIndex);
                }
            } // ---- End of foreach(EventBase evt in eventContainer)-----

            // Remove pq that shall not exits in the new collection because they don't hold as 
            // filtering criteria.

            HashSet<Int64> compExistEventIDSet;
            // Starts as the set of indices currently held and is kept in step as events are
            // dropped or added.
            compExistEventIDSet = new HashSet<Int64>();

            // CompPQEvents is read again here; this assumes it returns the same list as
            // oldFenroBex, which the loop below trims in place.
            for (Int32 i = 0; i < CompPQEvents.Count; i++)
            {
                // Reads the held events through the CompPQEvents property.
                compExistEventIDSet.Add(CompPQEvents[i].SystemIndex);
            }

            // Walks backwards so that RemoveAt does not shift entries not yet visited. For
            // example, held {1,2,3} with arriving {2,3,4} moves event 1 to the remove set and
            // leaves {2,3}.
            for (Int32 i = oldFenroBex.Count - 1; 0 <= i; i--)
            {
                // Held events whose index did not arrive are treated as no longer matching the
                // filter or time range.
                if (!arrIncidentToHave.Contains(oldFenroBex[i].SystemIndex))
                {
                    compExistEventIDSet.Remove(oldFenroBex[i].SystemIndex);
                    CompPQEventsToRemoveSet.Add(oldFenroBex[i]);
                    // Trims oldFenroBex in place; once trimmed, every remaining index is also in
                    // the arriving set.
                    oldFenroBex.RemoveAt(i);
                }
            }

            // Add new PQ indexes iff both new indexes exist and 
            // needed indexes won't hold over 

            if (oldFenroBex.Count != arrIncidentToHave.Count)
            {
                // With distinct held indices, the counts differ exactly when some arriving index
                // is not yet held. In the example, 2 ≠ 3, so index 4 is added.
                for (Int32 i = 0; i < newFenroBex.Count; i++)
                {
                    // new ID and won't reach the necessary amount 
                    if (!compExistEventIDSet.Contains(newFenroBex[i].SystemIndex))
                    {
                        // Adding the index to the set stops a repeated arriving index from being
                        // added twice.
                        compExistEventIDSet.Add(newFenroBex[i].SystemIndex);
                        oldFenroBex.Add(newFenroBex[i]);
                        CompPQEventsToAddList.Add(newFenroBex[i]);
                    }
                }
            }

            // Return the update object as the updated list.

            _compPQEvents = newFenroBex;

            // _compPQEvents now holds newFenroBex, the freshly built objects, so the trimmed old
            // list served only to compute the diff. The add list refers to the same new instances;
            // the remove set holds the old ones.
            return PQZStatus.OK;
        }


        /// <summary>
        /// Update the system event ID-collection and its metadata  
        /// according its container's content.
        /// 
        /// =Assumption : At this point the on-user thread holds the write lock=
        /// of the system event collection.
        ///     * Not the push thread. * 
        /// 
        /// </summary>
        private PQZStatus UpdateCompSystemEventCollection(EventsContainer eventContainer)
        {
            // Current state of all system events.
            List<MobileSystemEvent> oldSE = this.CompSystemEvents;

            // arriving system event IDs to compare to used IDs
            HashSet<Int64> arrIncidentToHave = new HashSet<Int64>();

            // newly arrived system events that we must keep
            List<MobileSystemEvent> newSE = new List<MobileSystemEvent>();

            //
            // Prepare all system events. 
            //
            foreach (EventBase evt in eventContainer)
            {
                // Mirrors the PQ update, keeping only SystemEvent instances from the container.
                if (evt is SystemEvent)
                {
                    SystemEvent pqEvent = evt as SystemEvent;
                    // A fresh MobileSystemEvent is built for each arrival, even when its index is
                    // already held.
                    MobileSystemEvent newEvent = new MobileSystemEvent(pqEvent);

                    newSE.Add(newEvent);
                    // Each index is recorded once, while newSE keeps every arriving event in
                    // order.
                    arrIncidentToHave.Add(pqEvent.SystemIndex);
                }
            } // ---- End of foreach(EventBase evt in eventContainer)-----

            // Remove events that shall not exits in the new collection because they don't hold as 
            // filtering criteria.

            HashSet<Int64> compExistEventIDSet;
            // Tracks which indices are held as the diff proceeds, so an index is added at most
            // once.
            compExistEventIDSet = new HashSet<Int64>();

            // Reads through the CompSystemEvents property again, which matches oldSE only if the
            // property returns the same list each time.
            for (Int32 i = 0; i < CompSystemEvents.Count; i++)
            {
                compExistEventIDSet.Add(CompSystemEvents[i].SystemIndex);
            }

            // The reverse walk keeps indices valid while RemoveAt shrinks oldSE. Held events whose
            // index is absent from the arrival go into CompSystemEventsToRemoveSet.
            for (Int32 i = oldSE.Count - 1; 0 <= i; i--)
            {
                if (!arrIncidentToHave.Contains(oldSE[i].SystemIndex))
                {
                    compExistEventIDSet.Remove(oldSE[i].SystemIndex);
                    CompSystemEventsToRemoveSet.Add(oldSE[i]);
                    oldSE.RemoveAt(i);
                }
            }

            // Add new indexes iff both new indexes exist and 
            // needed indexes won't hold over 

            if (oldSE.Count != arrIncidentToHave.Count)
            {
                // Runs only when, after trimming, the held count differs from the number of
                // distinct arriving indices.
                for (Int32 i = 0; i < newSE.Count; i++)
                {
                    // new ID and won't reach the necessary amount 
                    if (!compExistEventIDSet.Contains(newSE[i].SystemIndex))
                    {
                        // Marks the index as held, then records the new event in oldSE and in
                        // CompSystemEventsToAddList.
                        compExistEventIDSet.Add(newSE[i].SystemIndex);
                        oldSE.Add(newSE[i]);
                        CompSystemEventsToAddList.Add(newSE[i]);
                    }
                }
            }

            // Return the update object as the updated list.

            _compSystemEvents = newSE;

            // _compSystemEvents has been replaced by newSE, so its count equals the number of
            // arriving system events; the only return value is OK.
            return PQZStatus.OK;
        }

        #endregion
    }
}
