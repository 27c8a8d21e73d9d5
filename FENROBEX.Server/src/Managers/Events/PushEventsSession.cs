/*
 * Holds one push-event session: events that pass its filters are queued, and a waiting request
 * takes the whole queue at once. RaiseEvent and RaiseEvents add events under a reader-writer lock
 * and set a ManualResetEventSlim when a request is waiting. WaitForEvent blocks on that handle for
 * up to 900 seconds and then hands back the queue. A status field coordinates these paths with
 * CloseSession. UpdateFilters must run before any event is raised, because filtering reads the
 * object map it builds.
 */
namespace FENROBEX.Server.Managers.Events
{
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Filters;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class PushEventsSession
    {
        public PushEventsSession(uint sessionID)
        {
            _sessionID = sessionID;
            _events = new List<EventBase>();
            _eventsLock = new ReaderWriterLockSlim();
            _waitEvent = new ManualResetEventSlim(false);
            _sessionStatus = SessionStatus.WaitingToBeInitiate;
        }
        /// <summary>
        /// 900 seconds, or 15 minutes, is the longest a WaitForEvent call blocks. The manager and
        /// the remote container set their own timeouts around it.
        /// </summary>
        public static readonly TelroLor.PQZTimeSpan DEFAULT_TIME_OUT_FOR_PUSH_EVENTS = TelroLor.PQZTimeSpan.FromSeconds(900);

        private uint _sessionID;
        private List<EventBase> _events;
        private ReaderWriterLockSlim _eventsLock;
        private FiltersGroupContainer _filters;
        private ManualResetEventSlim _waitEvent;
        /// <summary>
        /// The status is WaitForEvent while a request blocks and WaitingForNextRequest between
        /// requests. CloseSession sets it to Terminate.
        /// </summary>
        private SessionStatus _sessionStatus;

        /// <summary>
        /// Maps each object ID to the filter groups that name it. It stays null until UpdateFilters
        /// runs.
        /// </summary>
        private Dictionary<Guid, FiltersGroupContainer> _componentFilterGroups;

        #region Public Methods
        /// <summary>
        /// Events that fail the filters are dropped. The others are queued, and a request blocked
        /// in WaitForEvent is woken.
        /// </summary>
        public void RaiseEvent(EventBase ev)
        {
            //check filters
            if (!CheckIfEventPassFilters(ev))
            {
                return;
            }

            _eventsLock.EnterWriteLock();
            try
            {
                _events.Add(ev);
            }
            finally
            {
                _eventsLock.ExitWriteLock();
            }

            if (_sessionStatus == SessionStatus.WaitForEvent)
            {
                _waitEvent.Set();
            }
        }

        /// <summary>
        /// Filters the batch first, so the write lock is taken once and only when at least one
        /// event passes.
        /// </summary>
        public void RaiseEvents(EventsContainer events)
        {
            EventsContainer tmp = new EventsContainer();
            foreach (var ev in events)
            {
                if (CheckIfEventPassFilters(ev))
                {
                    tmp.AddEvent(ev);
                }
            }

            if (tmp.Count == 0)
            {
                return;
            }

            _eventsLock.EnterWriteLock();
            try
            {
                _events.AddRange(tmp);
            }
            finally
            {
                _eventsLock.ExitWriteLock();
            }

            if (_sessionStatus == SessionStatus.WaitForEvent)
            {
                _waitEvent.Set();
            }
        }

        /// <summary>
        /// The timeOut argument is not used; the wait always uses DEFAULT_TIME_OUT_FOR_PUSH_EVENTS.
        /// </summary>
        public PushEventCommand OpenSession(TelroLor.PQZTimeSpan timeOut, out EventsContainer events)
        {
            _sessionStatus = SessionStatus.WaitingForNextRequest;
            return WaitForEvent(out events);
        }

        public void CloseSession()
        {
            _sessionStatus = SessionStatus.Terminate;
            _waitEvent.Set();
        }

        /// <summary>
        /// Replaces the filters and rebuilds the object map from scratch. For example, if group A
        /// lists objects X and Y and group B lists Y, the map becomes X to {A} and Y to {A, B}.
        /// Groups without an ObjectIDFilter are left out of the map.
        /// </summary>
        public void UpdateFilters(FiltersGroupContainer newFilters)
        {
            _componentFilterGroups = new Dictionary<Guid, FiltersGroupContainer>();
            _filters = newFilters;

            //create new commands combination filter
            foreach (var group in newFilters.FilterGroups)
            {
                ObjectIDFilter filter = group.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.OBJECT_ID) as ObjectIDFilter;
                if (filter != null)
                {
                    foreach (Guid objectID in filter.ObjectsList)
                    {
                        FiltersGroupContainer objectFilterGroups;
                        _componentFilterGroups.TryGetValue(objectID, out objectFilterGroups);
                        if (objectFilterGroups == null)
                        {
                            objectFilterGroups = new FiltersGroupContainer();
                            _componentFilterGroups.Add(objectID, objectFilterGroups);
                        }
                        objectFilterGroups.AddFilterGroup(group);
                    }
                }
            }
        }

        public FiltersGroupContainer Filters { get { return _filters; } }
        #endregion Public Methods

        #region Private methods

        /// <summary>
        /// An event whose object is in the map is checked only against the groups naming that
        /// object, ignoring their object filters. Any other event passes only when no group has an
        /// object filter and the full set passes. Once any object filter exists, events from
        /// unlisted objects are rejected.
        /// </summary>
        private bool CheckIfEventPassFilters(EventBase ev)
        {
            FiltersGroupContainer componentFilter;
            if (_componentFilterGroups.TryGetValue(ev.ObjectID, out componentFilter))
            {
                return componentFilter.IsEventPassFiltersExceptObjectIDFilter(ev);
            }

            return _componentFilterGroups.Count == 0 && _filters.IsEventPassFiltersExceptObjectIDFilter(ev);
        }

        /// <summary>
        /// Returns SessionIsTerminated, TimeWaitForEventIsElapse, or AnswerContainEvents with the
        /// queue moved into eventsContainer.
        /// </summary>
        public PushEventCommand WaitForEvent(out EventsContainer eventsContainer)
        {
            //close the previos WaitForEvent
            while (_sessionStatus == SessionStatus.WaitForEvent)
            {
                // Repeats until the earlier caller wakes and leaves the WaitForEvent status, so
                // only one request blocks at a time.
                _waitEvent.Set();
            }
            eventsContainer = null;

            // Checked before the status changes, so a queue that already holds events returns
            // without waiting.
            bool doesContainEvents = CheckIfHasEvents();

            if (_sessionStatus == SessionStatus.Terminate)
            {
                return PushEventCommand.SessionIsTerminated;
            }

            _sessionStatus = SessionStatus.WaitForEvent;
            // Reset clears any signal left by the loop above or by earlier events, so the Wait
            // below ends only on a new event, CloseSession or the timeout.
            _waitEvent.Reset();

            if (!doesContainEvents)
            {
                _waitEvent.Wait(DEFAULT_TIME_OUT_FOR_PUSH_EVENTS.TimeSpanDateTimeFormat);
            }

            _waitEvent.Reset();

            if (_sessionStatus == SessionStatus.Terminate)
            {
                return PushEventCommand.SessionIsTerminated;
            }

            // Leaving the WaitForEvent status releases a newer caller spinning above and stops
            // RaiseEvent from setting the handle.
            _sessionStatus = SessionStatus.WaitingForNextRequest;

            if (!CheckIfHasEvents())
            {
                _sessionStatus = SessionStatus.WaitingForNextRequest;
                return PushEventCommand.TimeWaitForEventIsElapse;
            }

            _eventsLock.EnterWriteLock();

            try
            {
                // The queue is copied and cleared under one write lock, so an event raised
                // meanwhile lands either in this answer or in the next one.
                eventsContainer = new EventsContainer(_events);
                _events.Clear();
            }
            finally
            {
                _eventsLock.ExitWriteLock();
            }

            _sessionStatus = SessionStatus.WaitingForNextRequest;

            return PushEventCommand.AnswerContainEvents;
        }

        private bool CheckIfHasEvents()
        {
            _eventsLock.EnterReadLock();
            try
            {
                return _events.Count > 0;
            }
            finally
            {
                _eventsLock.ExitReadLock();
            }
        }
        #endregion Private methods
    }
}
