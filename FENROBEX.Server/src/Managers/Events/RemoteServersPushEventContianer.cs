/*
 * Mirrors one local push-event session on every directly connected remote server and feeds their
 * events back through a delegate. CreateSessionInRemoteServers opens a session on each server and
 * records the ID it answers with. A 5-minute one-shot timer then retries servers that still have
 * no ID. RequestPushEventFromRemoteServers stores a request template and starts a background loop
 * per relevant server that keeps sending push-event requests while the status is Running.
 * TerminateSessionInRemoteServer changes the status, stops the timer and asks each server to end
 * its session. The server-to-ID map is shared by the parallel calls, the timer and the loops.
 */
namespace FENROBEX.Server.Managers.Events
{
    using System;
    using FENROBEX.Server.Managers.Components;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Server.Components;
    using FENROBEX.Data.Events;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.Events.Filters;
    using System.Linq;

    public class RemoteServersPushEventContianer
    {
        /// <summary>
        /// 5 minutes, i.e. 300,000 ms, between checks for servers that still lack a session.
        /// </summary>
        private readonly double TIME_TO_REFRESH_REMOTE_SERVER = TelroLor.PQZTimeSpan.FromMinutes(5).TotalMilliseconds;

        public RemoteServersPushEventContianer(OnEvent_delegate eventDelegate, double timeToWaitInMilliseconds)
        {
            _remoteServersSessionID = new Dictionary<Guid, uint>();
            _remoteServersSessionIDLock = new System.Threading.ReaderWriterLockSlim();
            _eventDelegate = eventDelegate;
            // One minute is added so a remote request outlasts the remote server's own wait. With
            // the 900,000 ms the manager passes in, requests time out after 960,000 ms.
            _timeToWaitInMillisecnods = timeToWaitInMilliseconds + TimeSpan.FromMinutes(1).TotalMilliseconds;
        }

        /// <summary>
        /// Keeps its enum default until CreateSessionInRemoteServers sets Running. The request
        /// loops and the refresh timer keep working only while it is Running.
        /// </summary>
        private PushEventSessionStatus _status;
        private Dictionary<Guid, uint> _remoteServersSessionID;//key = ServerID
        private ReaderWriterLockSlim _remoteServersSessionIDLock;
        /// <summary>
        /// Template from the latest RequestPushEventFromRemoteServers call. Per-server requests
        /// copy its fields along with that server's session ID.
        /// </summary>
        private GetPushEventsRecord _pushEventsReq;
        private OnEvent_delegate _eventDelegate;
        private Timer _refreshRemoteServerTimer;
        private double _timeToWaitInMillisecnods;


        #region Public

        /// <summary>
        /// Blocks until every connected server has answered or thrown, and only then arms the
        /// refresh timer, once.
        /// </summary>
        public void CreateSessionInRemoteServers()
        {
            _status = PushEventSessionStatus.Running;
            List<FENROBEXRemoteServer> remoteServers = SolsaVelsManager.Instance.GetDirectlyConnectedRemoteServers();

            CreateSessionInRemoteServers(remoteServers);

            _refreshRemoteServerTimer = new Timer(RefreshRemoteServersOnTimer, null, (int)TIME_TO_REFRESH_REMOTE_SERVER, Timeout.Infinite);
        }

        /// <summary>
        /// Setting Terminate first ends each request loop after its current request returns and
        /// stops later refreshes. Terminate requests go only to currently connected servers with a
        /// recorded ID. An ID is removed only when the server answers SessionIsTerminated, and
        /// errors for any one server are ignored.
        /// </summary>
        public void TerminateSessionInRemoteServer()
        {
            _status = PushEventSessionStatus.Terminate;
            if (_refreshRemoteServerTimer != null)
                _refreshRemoteServerTimer.Dispose();

            Parallel.ForEach(SolsaVelsManager.Instance.GetDirectlyConnectedRemoteServers(), remoteserver =>
            {
                try
                {
                    FENROBEXRequest req = BuildTerminateSessionRequest(remoteserver.ServerGuid);
                    if (req != null)
                    {
                        FENROBEXResponse response = remoteserver.Request(req);
                        RemoveSessionIDFromRemoteServer(remoteserver.ServerGuid, response);
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// The requestType argument is not passed on; the template is always built as Raw. When the
        /// filters name objects, a server is used only if it reports at least one of them. Each
        /// call starts a new task per chosen server, and tasks from earlier calls keep looping.
        /// </summary>
        public void RequestPushEventFromRemoteServers(EventRequestTypeEnum requestType, FiltersGroupContainer filters, uint maxNumOfEvents, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, FENROBEX.Data.Events.Enums.SegmentationTypeEnum separationType)
        {
            BuildInternalPushEventRequest(EventRequestTypeEnum.Raw, filters, maxNumOfEvents, limitType, separationType);

            foreach (var remoteServer in SolsaVelsManager.Instance.GetDirectlyConnectedRemoteServers())
            {
                bool isGotResponse = true;

                //check filters if exist the object ID filter we should check that the object is exist
                List<ObjectIDFilter> objectFilters = new List<ObjectIDFilter>();
                foreach (var fg in filters.FilterGroups)
                {
                    ObjectIDFilter objectFilter = fg.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.OBJECT_ID) as ObjectIDFilter;
                    if (objectFilter != null)
                    {
                        objectFilters.Add(objectFilter);
                    }
                }

                if (objectFilters.Count > 0)
                {
                    isGotResponse = false;
                    foreach (var id in objectFilters)
                    {
                        foreach (Guid objId in id.ObjectsList)
                        {
                            if (remoteServer.IsComponentExist(objId))
                            {
                                isGotResponse = true;
                            }
                        }
                    }
                }

                //if remote server have the request then call push event for it
                if (isGotResponse)
                {
                    // The loop runs on a pool task, so this method returns without waiting on the
                    // remote servers.
                    Task.Factory.StartNew(() =>
                    {
                        HandlePushEventsRequestFromRemoteServer(remoteServer);
                    });
                }
            }
        }
        #endregion Public

        #region Private

        private void CreateSessionInRemoteServers(List<FENROBEXRemoteServer> remoteServers)
        {
            // Each parallel call builds its own request object and sets its SessionID before
            // sending.
            Parallel.ForEach(remoteServers, remoteserver =>
            {
                try
                {
                    FENROBEXRequest req = BuildCreateSessionRequest();
                    // The request carries the server connection's own SessionID. The push-event
                    // session ID comes back in the response.
                    req.SessionID = remoteserver.SessionID;
                    FENROBEXResponse response = remoteserver.Request(req);
                    // A server that throws or gives another answer gets no map entry, so the
                    // refresh timer tries it again after 5 minutes.
                    InsertSessionIDToRemoteServer(remoteserver.ServerGuid, response);
                }
                catch { }
            });
        }

        /// <summary>
        /// The request is built once, from the template as it is when the loop starts, so later
        /// template changes do not reach this loop. A server with no recorded ID gets no loop, and
        /// any exception ends the loop silently.
        /// </summary>
        private void HandlePushEventsRequestFromRemoteServer(FENROBEXRemoteServer remoteServer)
        {
            try
            {
                FENROBEXRequest req = BuildPushEventRequest(remoteServer.ServerGuid);
                if (req != null)
                {
                    while (_status == PushEventSessionStatus.Running)
                    {
                        // Read again on every pass, so each request carries the connection's
                        // current SessionID.
                        req.SessionID = remoteServer.SessionID;
                        // Blocks for up to _timeToWaitInMillisecnods, 960,000 ms with the
                        // manager's value, while the remote server waits for events.
                        FENROBEXResponse response = remoteServer.Request(req, TelroLor.PQZTimeSpan.FromMilliseconds(_timeToWaitInMillisecnods));

                        //HandlePushEvents
                        HandlePushEventResponse(response);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Pauses the timer while it works. ObjectDisposedException means
        /// TerminateSessionInRemoteServer has already disposed it.
        /// </summary>
        private void RefreshRemoteServersOnTimer(object state)
        {
            if (_status != PushEventSessionStatus.Running)
                return;
            try
            {
                _refreshRemoteServerTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            //get active and closed remote servers
            List<FENROBEXRemoteServer> remoteServers = SolsaVelsManager.Instance.GetDirectlyConnectedRemoteServers();

            _remoteServersSessionIDLock.EnterReadLock();
            try
            {
                //remove active remote servers
                remoteServers.RemoveAll(p => _remoteServersSessionID.Keys.Contains(p.ServerGuid));
            }
            finally
            {
                _remoteServersSessionIDLock.ExitReadLock();
            }

            CreateSessionInRemoteServers(remoteServers);

            // The timer is re-armed only while the status is still Running, for another 5-minute
            // interval.
            if (_status == PushEventSessionStatus.Running)
            {
                try
                {
                    _refreshRemoteServerTimer.Change((int)TIME_TO_REFRESH_REMOTE_SERVER, Timeout.Infinite);
                }
                catch (ObjectDisposedException) { }
            }
        }

        #endregion Private

        #region RecordsRequestBuilders
        private FENROBEXRequest BuildCreateSessionRequest()
        {
            GetPushEventsRecord pe = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.CreateNewSession);
            pe.EventRequestType = EventRequestTypeEnum.Raw;

            FENROBEXRequest req = new FENROBEXRequest();
            req.AddRecord(pe);

            return req;
        }

        /// <summary>
        /// Returns null when no ID is recorded for the server, and the caller then skips that
        /// server.
        /// </summary>
        private FENROBEXRequest BuildTerminateSessionRequest(Guid serverID)
        {
            FENROBEXRequest ret = null;
            uint remoteSessionID;
            if (_remoteServersSessionID.TryGetValue(serverID, out remoteSessionID))
            {
                GetPushEventsRecord pe = new GetPushEventsRecord(null, 0, 0, remoteSessionID, PushEventCommand.Terminate);

                ret = new FENROBEXRequest();
                ret.AddRecord(pe);
            }

            return ret;
        }

        private void BuildInternalPushEventRequest(EventRequestTypeEnum requestType, FiltersGroupContainer filters, uint maxNumOfEvents, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, FENROBEX.Data.Events.Enums.SegmentationTypeEnum separationType)
        {
            // The template holds 0 in the session ID position. BuildPushEventRequest copies its
            // fields with each server's real ID in that position.
            _pushEventsReq = new GetPushEventsRecord(null, 0, 0, requestType, maxNumOfEvents, limitType, separationType, filters, 0, PushEventCommand.PushEvent);
        }

        private FENROBEXRequest BuildPushEventRequest(Guid serverID)
        {
            FENROBEXRequest ret = null;
            uint remoteSessionID;
            if (_remoteServersSessionID.TryGetValue(serverID, out remoteSessionID))
            {
                GetPushEventsRecord pe = new GetPushEventsRecord(null, 0, 0, _pushEventsReq.EventRequestType, _pushEventsReq.MaxAllowedEvents, _pushEventsReq.LimitType, _pushEventsReq.SeparationType, _pushEventsReq.Filters, remoteSessionID, PushEventCommand.PushEvent);

                ret = new FENROBEXRequest();
                ret.AddRecord(pe);
            }

            return ret;
        }

        #endregion RecordsRequestBuilders

        #region ResponseHandlers
        private void InsertSessionIDToRemoteServer(Guid remote, FENROBEXResponse res)
        {
            // Only the first record is read, and an ID is stored only from an AnswerEventSessionID
            // reply. Add throws for a server already in the map, and the caller's catch absorbs
            // that.
            PushEventsRecord pe = res.GetRecord(0) as PushEventsRecord;
            if (pe != null && pe.Command == PushEventCommand.AnswerEventSessionID)
            {
                uint remoteServerSessionID = pe.sessionID;
                _remoteServersSessionIDLock.EnterWriteLock();
                try
                {
                    _remoteServersSessionID.Add(remote, remoteServerSessionID);
                }
                finally
                {
                    _remoteServersSessionIDLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// An ID is dropped only when the server confirms with SessionIsTerminated. Otherwise it
        /// stays, and BuildPushEventRequest can still find it.
        /// </summary>
        private void RemoveSessionIDFromRemoteServer(Guid remote, FENROBEXResponse res)
        {
            PushEventsRecord pe = res.GetRecord(0) as PushEventsRecord;
            if (pe != null && pe.Command == PushEventCommand.SessionIsTerminated)
            {
                _remoteServersSessionIDLock.EnterWriteLock();
                try
                {
                    _remoteServersSessionID.Remove(remote);
                }
                finally
                {
                    _remoteServersSessionIDLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Only AnswerContainEvents replies are passed on. Timeouts and other commands are ignored,
        /// and the loop sends its next request. The delegate is the local session's RaiseEvents,
        /// which filters the events again.
        /// </summary>
        private void HandlePushEventResponse(FENROBEXResponse res)
        {
            PushEventsRecord pe = res.GetRecord(0) as PushEventsRecord;
            if (pe != null && pe.Command == PushEventCommand.AnswerContainEvents)
            {
                EventsContainer events = pe.GetEventsContainer();
                //tell the session handler to handle these events.
                _eventDelegate(events);
            }
        }

        #endregion ResponseHandlers

        #region Delegates
        /// <summary>
        /// Matches PushEventsSession.RaiseEvents, which the manager passes to the constructor.
        /// </summary>
        public delegate void OnEvent_delegate(EventsContainer events);
        #endregion Delegates
    }
}
