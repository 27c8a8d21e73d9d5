/*
 * Keeps the server's push-event sessions, each under a numeric ID. Each ID has a PushEventsSession
 * that queues matching events, a one-shot expiry timer and a RemoteServersPushEventContianer that
 * mirrors the session on directly connected remote servers. A client calls CreateNewSessionID
 * first and then RequestPushEvent repeatedly. Each request may replace the filters and subscribe
 * the session's RaiseEvent with FENROBEXEventManager, may forward the request to remote servers,
 * and then blocks in WaitForEvent for queued events. The three dictionaries share the session ID
 * as their key and are used by the public methods and by the timer callback. TerminateSession,
 * CloseSession or the expiry timer end a session.
 */
namespace FENROBEX.Server.Managers.Events
{
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Filters;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Server.Components;
    using FENROBEX.Server.Managers.Components;
    using FENROBEX.Service;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class FENROBEXPushEventManager : FENROBEXService
    {
        /// <summary>
        /// Idle limit before SessionTImer ends a session: 20 minutes, i.e. 1,200,000 ms, cast to
        /// int where timers are armed. It is longer than PushEventsSession's 900-second wait, so a
        /// request blocked in WaitForEvent returns before a freshly restarted timer fires.
        /// </summary>
        private readonly double TIME_TO_WIAT_FOR_SESSION_IN_MILLISECNODS = TelroLor.PQZTimeSpan.FromMinutes(20).TotalMilliseconds;

        #region Singleton

        /// <summary>
        /// The constructor is private, so only Instance creates the object. Starting the counter at
        /// 0 makes 0 the first session ID handed out.
        /// </summary>
        private FENROBEXPushEventManager()
            : base(FENROBEXServiceType.PushEventManager.ToString())
        {
            _lastSessionID = 0;
            _sessionsEvents = new Dictionary<uint, PushEventsSession>();
            _sessionTimers = new Dictionary<uint, Timer>();
            _remoteServersSessions = new Dictionary<uint, RemoteServersPushEventContianer>();
        }
        //Singleton
        private static volatile FENROBEXPushEventManager _Instance = null;
        private static readonly object _Lock = new object();
        #region GetInstance
        public static FENROBEXPushEventManager Instance
        {
            get
            {
                // Double-checked locking. The outer check skips the lock once the instance exists.
                // The inner check under _Lock stops two first callers from both constructing it.
                // Volatile on _Instance makes the finished instance visible to other threads.
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXPushEventManager();
                        }
                    }
                }
                return _Instance;
            }
        }
        #endregion GetInstance
        #region Init
        /// <summary>
        /// All state is set up in the private constructor, so nothing is left to do here.
        /// </summary>
        public override void Init()
        {
        }
        #endregion Init
        #endregion Singleton

        /// <summary>
        /// Holds the next ID to hand out. Only CreateNewSessionID changes it, and only under
        /// _lastSessionIDLock.
        /// </summary>
        uint _lastSessionID;
        Dictionary<uint, PushEventsSession> _sessionsEvents;//key = session ID
        /// <summary>
        /// Expiry timer per session. RequestPushEvent uses presence in this dictionary as its first
        /// registration check.
        /// </summary>
        Dictionary<uint, Timer> _sessionTimers;
        /// <summary>
        /// Remote-server container per session, created together with the session and removed by
        /// CloseSession or SessionTImer.
        /// </summary>
        Dictionary<uint, RemoteServersPushEventContianer> _remoteServersSessions;

        /// <summary>
        /// Guards ID allocation and the three registrations in CreateNewSessionID. The other
        /// methods read and remove dictionary entries without taking it.
        /// </summary>
        private object _lastSessionIDLock = new object();

        #region FENROBEXService override methods
        /// <summary>
        /// The manager reports that it cannot run without a license.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense { get { return false; } }
        #endregion FENROBEXService override methods

        #region Public methods

        /// <summary>
        /// Post-increment returns the value before bumping it, so IDs run 0, 1, 2 and so on. The
        /// session, its timer and its remote container are all registered under that same ID.
        /// </summary>
        public uint CreateNewSessionID()
        {
            uint requestId = 0;

            // Remote sessions are created while this lock is held, so a concurrent caller waits
            // until every remote create request has returned or failed.
            lock (_lastSessionIDLock)
            {
                requestId = _lastSessionID++;
                PushEventsSession session = new PushEventsSession(requestId);
                _sessionsEvents.Add(requestId, session);
                //timer
                Timer timer = new Timer(SessionTImer, requestId, (int)TIME_TO_WIAT_FOR_SESSION_IN_MILLISECNODS, -1);
                _sessionTimers.Add(requestId, timer);

                //remote server
                InitiateRemoteServersSessionID(requestId, session);
            }

            return requestId;
        }
        
        /// <summary>
        /// Removes the session and its remote container and ends the remote sessions. It neither
        /// calls PushEventsSession.CloseSession nor disposes the timer. The timer entry stays until
        /// SessionTImer fires and disposes it, and a request blocked in WaitForEvent is not
        /// signalled.
        /// </summary>
        public void CloseSession(uint sessionID)
        {
            _sessionsEvents.Remove(sessionID);
            RemoteServersPushEventContianer remoteServersPushEventContianer;
            if (_remoteServersSessions.TryGetValue(sessionID, out remoteServersPushEventContianer))
            {
                remoteServersPushEventContianer.TerminateSessionInRemoteServer();
                _remoteServersSessions.Remove(sessionID);
            }
        }

        /// <summary>
        /// Removes the session's handlers from FENROBEXEventManager before closing it. If any
        /// filter group has an ObjectIDFilter, handlers are removed per distinct object ID with
        /// UnsubscribeComponentBaseHandler. Otherwise they are removed per listed event class.
        /// </summary>
        public void TerminateSession(uint sessionID)
        {
            PushEventsSession successor;
            Timer timer;
            if (_sessionsEvents.TryGetValue(sessionID, out successor))
            {

                List<ObjectIDFilter> objFilters = new List<ObjectIDFilter>();
                foreach (var group in successor.Filters.FilterGroups)
                {
                    ObjectIDFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.OBJECT_ID) as ObjectIDFilter;
                    if (filter != null)
                    {
                        objFilters.Add(filter);
                    }
                }

                if (objFilters.Count > 0)
                {
                    // The set drops repeats, so two groups that both list object X produce one
                    // unsubscribe call for X.
                    HashSet<Guid> objectIds = new HashSet<Guid>();
                    foreach (var f in objFilters)
                    {
                        foreach (Guid objectId in f.ObjectsList)
                        {
                            objectIds.Add(objectId);
                        }
                    }
                    foreach (Guid Id in objectIds)
                    {
                        FENROBEXEventManager.Instance.UnsubscribeComponentBaseHandler(Id, successor.RaiseEvent);
                    }

                }
                else
                {

                    // Without object filters, classes are collected in a list, so a class named in
                    // two groups is unsubscribed twice.
                    List<ushort> evcls = new List<ushort>();
                    foreach (var group in successor.Filters.FilterGroups)
                    {
                        ClassFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.EventClass) as ClassFilter;
                        if (filter != null)
                        {
                            evcls.AddRange(filter.ValueList);
                        }
                    }
                    foreach (ushort cls in evcls)
                    {
                        FENROBEXEventManager.Instance.UnsubscribeEventClassHandler((FENROBEX.Data.Events.Enums.EventClass)cls, successor.RaiseEvent);
                    }
                }
                // CloseSession sets the Terminate status and signals the wait handle, so a
                // RequestPushEvent blocked in WaitForEvent returns SessionIsTerminated.
                successor.CloseSession();
                _sessionsEvents.Remove(sessionID);
            }

            // The timer is disposed even when the session entry is already gone, for example after
            // CloseSession.
            if (_sessionTimers.TryGetValue(sessionID, out timer))
            {
                timer.Dispose();
                _sessionTimers.Remove(sessionID);
            }

            // Sends terminate requests to the remote servers. Unlike CloseSession and
            // SessionTImer, this path does not remove the container from _remoteServersSessions.
            TerminateSessionInRemoteServers(sessionID);
        }

        /// <summary>
        /// Returns PushEventsSessionIDNotRegisteredInServer if the ID has no timer or no session.
        /// Otherwise it pauses the expiry timer and rebuilds subscriptions only when the filters
        /// changed. It then optionally forwards the request to remote servers, restarts the timer
        /// and blocks in WaitForEvent for up to 900 s, with the answer placed in events.
        /// </summary>
        public PushEventCommand RequestPushEvent(uint sessionID, EventRequestTypeEnum requestType, FiltersGroupContainer filters, uint maxNumOfEvents, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, FENROBEX.Data.Events.Enums.SegmentationTypeEnum separationType, bool sendToRemoteServers, out EventsContainer events)
        {
            events = null;
            Timer timer;
            if (!_sessionTimers.TryGetValue(sessionID, out timer))
            {
                return PushEventCommand.PushEventsSessionIDNotRegisteredInServer;
            }
            // Change(-1, -1) pauses the expiry timer, so SessionTImer cannot end the session while
            // its subscriptions are being changed.
            timer.Change(-1, -1);
            PushEventsSession successor;
            if (!_sessionsEvents.TryGetValue(sessionID, out successor))
            {
                return PushEventCommand.PushEventsSessionIDNotRegisteredInServer;
            }

            // Equal filters skip resubscribing, so repeated polls with the same filters add no
            // further handlers.
            if (successor.Filters == null || !successor.Filters.Equals(filters))
            {
                successor.UpdateFilters(filters);

                // let's see if request contain object filters
                List<ObjectIDFilter> objFilters = new List<ObjectIDFilter>();
                foreach (var group in filters.FilterGroups)
                {
                    ObjectIDFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.OBJECT_ID) as ObjectIDFilter;
                    if (filter != null)
                    {
                        objFilters.Add(filter);
                    }
                }

                // Event classes go into a list, not a set, so a class listed in two groups is
                // subscribed twice.
                List<ushort> evcls = new List<ushort>();
                foreach (var group in filters.FilterGroups)
                {
                    ClassFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.EventClass) as ClassFilter;
                    if (filter != null)
                    {
                        evcls.AddRange(filter.ValueList);
                    }
                }

                List<int> cfgids = new List<int>();
                foreach (var group in filters.FilterGroups)
                {
                    ConfigIDFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.CONFIG_ID) as ConfigIDFilter;
                    if (filter != null)
                    {
                        cfgids.AddRange(filter.ValueList);
                    }
                }

                // Object and class filters together subscribe one handler per object and class
                // pair. For example, 2 distinct objects and 3 classes give 6 calls.
                if (objFilters.Count > 0 && evcls.Count > 0)
                {
                    //in case the filter contain object filter we will set the handler for the object
                    HashSet<Guid> objectIds = new HashSet<Guid>();
                    foreach (var f in objFilters)
                    {
                        foreach (Guid objectId in f.ObjectsList)
                        {
                            objectIds.Add(objectId);
                        }
                    }
                    foreach (Guid Id in objectIds)
                    {
                        foreach (ushort cls in evcls)
                        {
                            FENROBEXEventManager.Instance.SubscribeComponentAndEventClassHandler(Id, (FENROBEX.Data.Events.Enums.EventClass)cls, successor.RaiseEvent);
                        }

                    }
                }

                // Config IDs pair with each distinct object in the same way. When both classes and
                // config IDs are present, both sets of pairs are subscribed.
                if (objFilters.Count > 0 && cfgids.Count > 0)
                {
                    //in case the filter contain object filter we will set the handler for the object
                    HashSet<Guid> objectIds = new HashSet<Guid>();
                    foreach (var f in objFilters)
                    {
                        foreach (Guid objectId in f.ObjectsList)
                        {
                            objectIds.Add(objectId);
                        }
                    }
                    foreach (Guid Id in objectIds)
                    {
                        foreach (int cfgid in cfgids)
                        {
                            FENROBEXEventManager.Instance.SubscribeComponentAndEVentConfigIDHandler(Id, cfgid, successor.RaiseEvent);
                        }

                    }
                }

                // With only object IDs, the handler receives every event of each listed object.
                if (objFilters.Count > 0 && evcls.Count == 0 && cfgids.Count == 0)
                {
                    //in case the filter contain object filter we will set the handler for the object
                    HashSet<Guid> objectIds = new HashSet<Guid>();
                    foreach (var f in objFilters)
                    {
                        foreach (Guid objectId in f.ObjectsList)
                        {
                            objectIds.Add(objectId);
                        }
                    }
                    foreach (Guid Id in objectIds)
                    {
                        FENROBEXEventManager.Instance.SubscribeComponentBaseHandler(Id, successor.RaiseEvent);
                    }
                }

                // Without object IDs only event classes are used. Config IDs on their own are not
                // subscribed, and with no event classes the call returns FiltersAreNotDefinedWell.
                if (objFilters.Count == 0)
                {
                    //in case the filter does not contain the object filter we will check if it contain event class filter
                    if (evcls.Count == 0)
                    {
                        return PushEventCommand.FiltersAreNotDefinedWell;
                    }

                    foreach (ushort cls in evcls)
                    {
                        FENROBEXEventManager.Instance.SubscribeEventClassHandler((FENROBEX.Data.Events.Enums.EventClass)cls, successor.RaiseEvent);
                    }
                }
            }

            RemoteServersPushEventContianer remoteServersPushEventContianer;
            // The container exists from session creation until CloseSession or SessionTImer
            // removes it. Remote events reach the session through its RaiseEvents.
            if (sendToRemoteServers && _remoteServersSessions.TryGetValue(sessionID, out remoteServersPushEventContianer))
            {
                remoteServersPushEventContianer.RequestPushEventFromRemoteServers(requestType, filters, maxNumOfEvents, limitType, separationType);
            }

            // The timer restarts with a full 20 minutes before the wait begins. A wait of at most
            // 900 s therefore leaves at least 300 s for the next request before the session
            // expires.
            timer.Change((int)TIME_TO_WIAT_FOR_SESSION_IN_MILLISECNODS, -1);
            return successor.WaitForEvent(out events);
        }

        #endregion Public methods

        #region RemoteServersHandling
        /// <summary>
        /// The container passes remote events to the session's RaiseEvents and is given 900,000 ms,
        /// to which it adds one minute per remote request. It is registered before
        /// CreateSessionInRemoteServers runs, and that call blocks until every directly connected
        /// server has answered or failed.
        /// </summary>
        private void InitiateRemoteServersSessionID(uint sessionID, PushEventsSession eventSession)
        {

            RemoteServersPushEventContianer remoteServersPushEventContianer = new RemoteServersPushEventContianer(eventSession.RaiseEvents, PushEventsSession.DEFAULT_TIME_OUT_FOR_PUSH_EVENTS.TotalMilliseconds);
            _remoteServersSessions.Add(sessionID, remoteServersPushEventContianer);
            remoteServersPushEventContianer.CreateSessionInRemoteServers();
        }

        private void TerminateSessionInRemoteServers(uint sessionID)
        {
            RemoteServersPushEventContianer remoteServersPushEventContianer;
            if (_remoteServersSessions.TryGetValue(sessionID, out remoteServersPushEventContianer))
            {
                remoteServersPushEventContianer.TerminateSessionInRemoteServer();
            }

        }

        #endregion RemoteServersHandling

        #region Callbacks

        /// <summary>
        /// Runs once on a timer thread, 20 minutes after the last restart; state is the boxed uint
        /// from CreateNewSessionID. It closes the session, disposes the timer and ends and removes
        /// the remote container. Unlike TerminateSession, it leaves the event subscriptions in
        /// FENROBEXEventManager in place.
        /// </summary>
        private void SessionTImer(object state)
        {
            //we should dispose here in case the user did not created close session request with in the time
            uint sessionID = (uint)state;
            PushEventsSession successor;
            if (_sessionsEvents.TryGetValue(sessionID, out successor))
            {
                successor.CloseSession();
                _sessionsEvents.Remove(sessionID);
            }

            Timer timer;
            if (_sessionTimers.TryGetValue(sessionID, out timer))
            {
                if (timer != null)
                    timer.Dispose();
                _sessionTimers.Remove(sessionID);
            }

            RemoteServersPushEventContianer remoteServersPushEventContianer;
            if (_remoteServersSessions.TryGetValue(sessionID, out remoteServersPushEventContianer))
            {
                remoteServersPushEventContianer.TerminateSessionInRemoteServer();
                _remoteServersSessions.Remove(sessionID);
            }
        }
        #endregion Callbacks
    }
}
