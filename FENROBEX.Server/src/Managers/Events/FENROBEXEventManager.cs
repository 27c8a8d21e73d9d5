/*
 * Buffers events handed in by callers and, on a periodic operation registered with the base
 * service with a one-second period, drains the buffer, stores each event whose StoreEventToDB flag
 * is set, and passes it to subscribed handlers. Handlers live in six dictionaries, keyed by the
 * event's ObjectID, by its Class, by ObjectID and Class together, or by ObjectID and configuration
 * ID, and each dictionary is guarded by its own ReaderWriterLockSlim. Two public multicast events
 * also receive PQ and system events. Dispatch copies the matching handler set under a read lock
 * and starts each handler as its own task on PQTaskScheduler.EventsInstance, so HandleEventOpp
 * never waits for subscribers. No handler runs until RaiseAndStoreEvent has queued the event and
 * the next periodic run has taken it, while HandleEventsFromDevice sits apart from this path and
 * starts a file download for device response events.
 */
namespace FENROBEX.Server.Managers.Events
{
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Server.Common.Scheduler;
    using FENROBEX.Server.Components;
    using FENROBEX.Server.Managers.Components;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using FENROBEX.Server.Managers.FileFetcher;
    using FENROBEX.Service;

    using TelroLor;
    using System.Threading.Tasks;

    /// <summary>
    /// Singleton service: the constructor is private and the single instance is built lazily by
    /// Instance, which also registers the periodic handling operation once.
    /// </summary>
    public class FENROBEXEventManager : FENROBEXService
    {
        #region delegates
        /// <summary>
        /// Signature for PQEvent handlers, shared by the per-component PQ map and the PQEventRaise
        /// event.
        /// </summary>
        public delegate void OnPQEventSend_delegate(PQEvent pqEventArgs);
        /// <summary>
        /// Signature for SystemEvent handlers, shared by the per-component system map and the
        /// SystemEventRaise event.
        /// </summary>
        public delegate void OnSystemEventSend_delegate(SystemEvent systemEventArgs);
        /// <summary>
        /// The remaining three delegate types have the same EventBase signature but are distinct
        /// types, so a method group converts to any of them while an instance of one type can't be
        /// stored in another type's map.
        /// </summary>
        public delegate void OnComponentBaseSend_delegate(EventBase eventBase);
        public delegate void OnEventClassSend_delegate(EventBase eventBase);
        /// <summary>
        /// Used for both the component-and-class map and the component-and-configuration-ID map.
        /// </summary>
        public delegate void OnComponentAndEventClassSend_delegate(EventBase eventBase);
        #endregion delegates

        /// <summary>
        /// Its single member, cast to int, is the operation ID passed to AddOperation.
        /// </summary>
        private enum FENROBEXEventsManagerOperation
        {
            HandleEVents,
        }

        #region subclasses

        /// <summary>
        /// Composite dictionary key of component ID and event class. Equals and GetHashCode compare
        /// values, so a new instance built during dispatch from an event's ObjectID and Class finds
        /// the entry a subscriber added with an equal pair. Both properties are set only in the
        /// constructor, which keeps the hash stable while the object is a key.
        /// </summary>
        internal class ComponentAndClass
        {
            public ComponentAndClass(Guid compID, EventClass eventClass)
            {
                this.ComponentID = compID;
                this.EventClass = eventClass;
            }

            public Guid ComponentID { get; private set; }
            public EventClass EventClass { get; private set; }

            public override bool Equals(object obj)
            {
                // The as-cast yields null for a null argument or an unrelated type, which then
                // compares unequal.
                ComponentAndClass comp = obj as ComponentAndClass;
                if (comp == null)
                {
                    return false;
                }
                // Both parts must match; the same component ID with a different event class is a
                // different key.
                if (comp.ComponentID.Equals(this.ComponentID))
                {
                    return comp.EventClass.Equals(this.EventClass);
                }
                return false;
            }

            public override int GetHashCode()
            {
                // XOR of the two hashes: equal pairs always give equal hashes, and unequal pairs
                // that happen to collide only share a bucket, after which Equals tells them apart.
                return this.ComponentID.GetHashCode() ^ this.EventClass.GetHashCode();
            }
        }

        /// <summary>
        /// Same value-key pattern as ComponentAndClass, pairing a component ID with an integer
        /// configuration ID; dispatch matches it against PQEvent.ConfigurationID.
        /// </summary>
        internal class ComponentAndConifgID
        {
            public ComponentAndConifgID(Guid compID, int configID)
            {
                this.ComponentID = compID;
                this.ConfigID = configID;
            }

            public Guid ComponentID { get; private set; }
            public int ConfigID { get; private set; }

            public override bool Equals(object obj)
            {
                ComponentAndConifgID comp = obj as ComponentAndConifgID;
                if (comp == null)
                {
                    return false;
                }
                if (comp.ComponentID.Equals(this.ComponentID))
                {
                    return comp.ConfigID.Equals(this.ConfigID);
                }
                return false;
            }

            public override int GetHashCode()
            {
                // Int32.GetHashCode returns the integer itself, so the hash is the Guid hash XORed
                // with the configuration ID; for configuration ID 0 it equals the Guid's own hash.
                return this.ComponentID.GetHashCode() ^ this.ConfigID.GetHashCode();
            }
        }

        #endregion subclasses

        #region Parameters
        /// <summary>
        /// Period passed to AddOperation for HandleEventOpp, so queued events are handled in
        /// batches on each run rather than as they arrive.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_HANDLE_EVENTS = PQZTimeSpan.FromSeconds(1.0);
        /// <summary>
        /// Twenty minutes converted to milliseconds: 20 × 60 × 1000 = 1,200,000.
        /// </summary>
        private readonly double TIME_TO_WIAT_FOR_SESSION = PQZTimeSpan.FromMinutes(20.0).TotalMilliseconds;
        #endregion Parameters

        /// <summary>
        /// FIFO buffer between RaiseAndStoreEvent and HandleEventOpp. Both sides take the write
        /// lock of _eventsQueueLock because each of them changes the queue.
        /// </summary>
        private Queue<EventBase> _eventsQueue;
        private ReaderWriterLockSlim _eventsQueueLock;

        /// <summary>
        /// Keyed by component ID and matched against the event's ObjectID. Each value is a set, so
        /// the same delegate (same method and target) registered twice for one key is held once.
        /// </summary>
        private Dictionary<Guid, HashSet<OnPQEventSend_delegate>> _PQEventHandlers;
        private Dictionary<Guid, HashSet<OnSystemEventSend_delegate>> _SystemEventHandlers;

        /// <summary>
        /// The PQ and system maps have separate locks, so subscribing on one never blocks dispatch
        /// on the other.
        /// </summary>
        private ReaderWriterLockSlim _PQeventsHandlersLock;
        private ReaderWriterLockSlim _sysEventsHandlersLock;

        /// <summary>
        /// Receives every event type whose ObjectID matches the key, not only PQ or system events.
        /// </summary>
        private Dictionary<Guid, HashSet<OnComponentBaseSend_delegate>> _componentBaseEventHandlers;
        private ReaderWriterLockSlim _componentBaseEventHandlersLock;

        /// <summary>
        /// Keyed by EventClass and matched against eventBase.Class, whatever component raised the
        /// event.
        /// </summary>
        private Dictionary<EventClass, HashSet<OnEventClassSend_delegate>> _eventClassHandlers;
        private ReaderWriterLockSlim _eventClassHandlersLock;

        /// <summary>
        /// DeleteComponent removes all entries here and in the configuration-ID map below for a
        /// given component ID, along with its component-base entry.
        /// </summary>
        private Dictionary<ComponentAndClass, HashSet<OnComponentAndEventClassSend_delegate>> _componentAndEventClassHandlers;
        private ReaderWriterLockSlim _componentAndEventClassHandlersLock;

        /// <summary>
        /// Holds delegates of the component-and-class type, but these are reached only by PQEvent
        /// instances whose ObjectID and ConfigurationID match the key.
        /// </summary>
        private Dictionary<ComponentAndConifgID, HashSet<OnComponentAndEventClassSend_delegate>> _componentAndEventConfigIDHandlers;
        private ReaderWriterLockSlim _componentAndEventConfigIDHandlersLock;

        /// <summary>
        /// volatile makes the reference written under _Lock visible to threads reading it in the
        /// first, unlocked check in Instance.
        /// </summary>
        private volatile static FENROBEXEventManager _Instance = null;
        private readonly static object _Lock = new object();

        /// <summary>
        /// Every collection and lock is created before AddOperation, so the periodic operation
        /// finds them set up even if the base service runs it at once. The base receives the
        /// EventManager service type's string form as its name.
        /// </summary>
        private FENROBEXEventManager()
            : base(FENROBEXServiceType.EventManager.ToString())
        {
            this._eventsQueue = new Queue<EventBase>();
            this._eventsQueueLock = new ReaderWriterLockSlim();

            this._PQEventHandlers = new Dictionary<Guid, HashSet<OnPQEventSend_delegate>>();
            this._SystemEventHandlers = new Dictionary<Guid, HashSet<OnSystemEventSend_delegate>>();
            this._PQeventsHandlersLock = new ReaderWriterLockSlim();
            this._sysEventsHandlersLock = new ReaderWriterLockSlim();

            this._componentBaseEventHandlers = new Dictionary<Guid, HashSet<OnComponentBaseSend_delegate>>();
            this._componentBaseEventHandlersLock = new ReaderWriterLockSlim();

            this._eventClassHandlers = new Dictionary<EventClass, HashSet<OnEventClassSend_delegate>>();
            this._eventClassHandlersLock = new ReaderWriterLockSlim();

            this._componentAndEventClassHandlers = new Dictionary<ComponentAndClass, HashSet<OnComponentAndEventClassSend_delegate>>();
            this._componentAndEventClassHandlersLock = new ReaderWriterLockSlim();

            this._componentAndEventConfigIDHandlers = new Dictionary<ComponentAndConifgID, HashSet<OnComponentAndEventClassSend_delegate>>();
            this._componentAndEventConfigIDHandlersLock = new ReaderWriterLockSlim();

            this.AddOperation((int)FENROBEXEventsManagerOperation.HandleEVents, this.HandleEventOpp, this.PERIODIC_TIME_FOR_HANDLE_EVENTS, false);
        }
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check under _Lock stops two threads that both saw null from building two
        /// instances, each of which would register its own periodic operation.
        /// </summary>
        public static FENROBEXEventManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXEventManager();
                        }
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// All setup happens in the constructor, so this override has nothing to add.
        /// </summary>
        public override void Init()
        {
        }

        public override Boolean IsManagerCanRunWithoutLicense
        {
            get
            {
                // Reports to the base service that this manager can't run without a license.
                return false;
            }
        }

        /// <summary>
        /// Only queues the event; storing and dispatch happen on a later HandleEventOpp run, which
        /// takes events in queued order. The event must be non-null, because HandleEventOpp reads
        /// StoreEventToDB on every item it dequeues.
        /// </summary>
        public void RaiseAndStoreEvent(EventBase baseEvent)
        {
            this._eventsQueueLock.EnterWriteLock();
            try
            {
                this._eventsQueue.Enqueue(baseEvent);
            }
            finally
            {
                this._eventsQueueLock.ExitWriteLock();
            }
        }

        #region Subscribe methods
        /// <summary>
        /// Looks up the component's set under a read lock first and takes the write lock only for
        /// the insert.
        /// </summary>
        public void SubscribeComponentPQEventHandler(Guid compID, OnPQEventSend_delegate handler)
        {
            HashSet<OnPQEventSend_delegate> handlers;
            //get the handlers
            this._PQeventsHandlersLock.EnterReadLock();
            try
            {
                this._PQEventHandlers.TryGetValue(compID, out handlers);
            }
            finally
            {
                this._PQeventsHandlersLock.ExitReadLock();
            }
            //append the event
            this._PQeventsHandlersLock.EnterWriteLock();
            try
            {
                // Between releasing the read lock and taking the write lock, another thread may
                // have created the set for this component. The lookup is therefore repeated under
                // the write lock before a new set is added; otherwise Dictionary.Add would throw
                // on the duplicate key.
                if (handlers == null && !this._PQEventHandlers.TryGetValue(compID, out handlers))
                {
                    handlers = new HashSet<OnPQEventSend_delegate>();
                    this._PQEventHandlers.Add(compID, handlers);
                }
                // HashSet.Add ignores a delegate equal to one already present. The set changes
                // only under the write lock, because dispatch copies it under the read lock.
                handlers.Add(handler);
            }
            finally
            {
                this._PQeventsHandlersLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Removing the last handler leaves an empty set in the map, so dispatch for that component
        /// copies an empty set and starts no tasks. A component with no entry, or a handler that
        /// was never added, changes nothing.
        /// </summary>
        public void UnsubscribeComponentPQEventHandler(Guid compID, OnPQEventSend_delegate handler)
        {
            HashSet<OnPQEventSend_delegate> handlers;
            //get the handlers
            this._PQeventsHandlersLock.EnterReadLock();
            try
            {
                this._PQEventHandlers.TryGetValue(compID, out handlers);
            }
            finally
            {
                this._PQeventsHandlersLock.ExitReadLock();
            }
            //remove the handler
            if (handlers != null)
            {
                this._PQeventsHandlersLock.EnterWriteLock();
                try
                {
                    // The set is changed under the write lock, so a concurrent dispatch never
                    // copies it mid-change.
                    handlers.Remove(handler);
                }
                finally
                {
                    this._PQeventsHandlersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Same read-then-write pattern as SubscribeComponentPQEventHandler, applied to the
        /// system-event map and its lock.
        /// </summary>
        public void SubscribeComponentSystemEventHandler(Guid compID, OnSystemEventSend_delegate handler)
        {
            HashSet<OnSystemEventSend_delegate> handlers;
            //get the handlers
            this._sysEventsHandlersLock.EnterReadLock();
            try
            {
                this._SystemEventHandlers.TryGetValue(compID, out handlers);
            }
            finally
            {
                this._sysEventsHandlersLock.ExitReadLock();
            }
            //append the event
            this._sysEventsHandlersLock.EnterWriteLock();
            try
            {
                // Repeats the lookup under the write lock for the same reason as in the PQ
                // subscribe.
                if (handlers == null && !this._SystemEventHandlers.TryGetValue(compID, out handlers))
                {
                    handlers = new HashSet<OnSystemEventSend_delegate>();
                    this._SystemEventHandlers.Add(compID, handlers);
                }
                handlers.Add(handler);
            }
            finally
            {
                this._sysEventsHandlersLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Mirrors UnsubscribeComponentPQEventHandler for system events; empty sets stay in the
        /// map.
        /// </summary>
        public void UnsubscribeComponentSystemEventHandler(Guid compID, OnSystemEventSend_delegate handler)
        {
            HashSet<OnSystemEventSend_delegate> handlers;
            //get the handlers
            this._sysEventsHandlersLock.EnterReadLock();
            try
            {
                this._SystemEventHandlers.TryGetValue(compID, out handlers);
            }
            finally
            {
                this._sysEventsHandlersLock.ExitReadLock();
            }
            //remove the handler
            if (handlers != null)
            {
                this._sysEventsHandlersLock.EnterWriteLock();
                try
                {
                    handlers.Remove(handler);
                }
                finally
                {
                    this._sysEventsHandlersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Lookup and insert both run under a single write lock, so no second lookup is needed.
        /// </summary>
        public void SubscribeComponentBaseHandler(Guid componentID, OnComponentBaseSend_delegate handler)
        {
            this._componentBaseEventHandlersLock.EnterWriteLock();
            try
            {
                HashSet<OnComponentBaseSend_delegate> handlers;
                this._componentBaseEventHandlers.TryGetValue(componentID, out handlers);
                if (handlers == null)
                {
                    handlers = new HashSet<OnComponentBaseSend_delegate>();
                    this._componentBaseEventHandlers.Add(componentID, handlers);
                }
                handlers.Add(handler);
            }
            finally
            {
                this._componentBaseEventHandlersLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// A component's handlers leave this map either one at a time here or all together through
        /// DeleteComponent.
        /// </summary>
        public void UnsubscribeComponentBaseHandler(Guid componentID, OnComponentBaseSend_delegate handler)
        {
            HashSet<OnComponentBaseSend_delegate> handlers;
            this._componentBaseEventHandlersLock.EnterReadLock();
            try
            {
                this._componentBaseEventHandlers.TryGetValue(componentID, out handlers);
            }
            finally
            {
                this._componentBaseEventHandlersLock.ExitReadLock();
            }
            if (handlers != null)
            {
                this._componentBaseEventHandlersLock.EnterWriteLock();
                try
                {
                    handlers.Remove(handler);
                }
                finally
                {
                    this._componentBaseEventHandlersLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// A handler subscribed here receives events of this class from every component.
        /// </summary>
        public void SubscribeEventClassHandler(EventClass evetClass, OnEventClassSend_delegate handler)
        {
            //get the handlers
            HashSet<OnEventClassSend_delegate> handlers;
            this._eventClassHandlersLock.EnterReadLock();
            try
            {
                this._eventClassHandlers.TryGetValue(evetClass, out handlers);
            }
            finally
            {
                this._eventClassHandlersLock.ExitReadLock();
            }
            //append the event
            this._eventClassHandlersLock.EnterWriteLock();
            try
            {
                // The lookup is repeated under the write lock because another subscriber may have
                // added the set after the read lock was released.
                if (handlers == null && !this._eventClassHandlers.TryGetValue(evetClass, out handlers))
                {
                    handlers = new HashSet<OnEventClassSend_delegate>();
                    this._eventClassHandlers.Add(evetClass, handlers);
                }
                handlers.Add(handler);
            }
            finally
            {
                this._eventClassHandlersLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// The set stays in the map when it empties; RaiseEventsBaseOnEventClass then copies it and
        /// starts no tasks.
        /// </summary>
        public void UnsubscribeEventClassHandler(EventClass evetClass, OnEventClassSend_delegate handler)
        {
            //get the handlers
            HashSet<OnEventClassSend_delegate> handlers;
            this._eventClassHandlersLock.EnterReadLock();
            try
            {
                this._eventClassHandlers.TryGetValue(evetClass, out handlers);
            }
            finally
            {
                this._eventClassHandlersLock.ExitReadLock();
            }
            //remove the handler
            if (handlers != null)
            {
                this._eventClassHandlersLock.EnterWriteLock();
                try
                {
                    handlers.Remove(handler);
                }
                finally
                {
                    this._eventClassHandlersLock.ExitWriteLock();
                }
            }
        }

        public void SubscribeComponentAndEventClassHandler(Guid componentID, FENROBEX.Data.Events.Enums.EventClass eventClass, OnComponentAndEventClassSend_delegate handler)
        {
            this._componentAndEventClassHandlersLock.EnterWriteLock();
            try
            {
                HashSet<OnComponentAndEventClassSend_delegate> handlers;
                // A fresh key is enough, because ComponentAndClass compares by value and a later
                // subscribe with the same component and class lands in the same set.
                ComponentAndClass pair = new ComponentAndClass(componentID, eventClass);
                this._componentAndEventClassHandlers.TryGetValue(pair, out handlers);
                if (handlers == null)
                {
                    handlers = new HashSet<OnComponentAndEventClassSend_delegate>();
                    this._componentAndEventClassHandlers.Add(pair, handlers);
                }
                handlers.Add(handler);
            }
            finally
            {
                this._componentAndEventClassHandlersLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Handlers registered here run only for PQEvent instances, since
        /// RaiseEventsBaseOnComponentIDAndCOnfigID returns early for every other event type.
        /// </summary>
        public void SubscribeComponentAndEVentConfigIDHandler(Guid componentID, int configID, OnComponentAndEventClassSend_delegate handler)
        {
            this._componentAndEventConfigIDHandlersLock.EnterWriteLock();
            try
            {
                HashSet<OnComponentAndEventClassSend_delegate> handlers;
                ComponentAndConifgID pair = new ComponentAndConifgID(componentID, configID);
                this._componentAndEventConfigIDHandlers.TryGetValue(pair, out handlers);
                if (handlers == null)
                {
                    handlers = new HashSet<OnComponentAndEventClassSend_delegate>();
                    this._componentAndEventConfigIDHandlers.Add(pair, handlers);
                }
                handlers.Add(handler);
            }
            finally
            {
                this._componentAndEventConfigIDHandlersLock.ExitWriteLock();
            }
        }
        public void UnsubscribeComponentAndEventClassHandler(Guid componentID, FENROBEX.Data.Events.Enums.EventClass eventClass, OnComponentAndEventClassSend_delegate handler)
        {
            HashSet<OnComponentAndEventClassSend_delegate> handlers;
            // The key is built before the lock is taken; the lookup still finds the subscriber's
            // entry because of value equality.
            ComponentAndClass pair = new ComponentAndClass(componentID, eventClass);
            this._componentAndEventClassHandlersLock.EnterReadLock();
            try
            {
                this._componentAndEventClassHandlers.TryGetValue(pair, out handlers);
            }
            finally
            {
                this._componentAndEventClassHandlersLock.ExitReadLock();
            }
            if (handlers != null)
            {
                this._componentAndEventClassHandlersLock.EnterWriteLock();
                try
                {
                    handlers.Remove(handler);
                }
                finally
                {
                    this._componentAndEventClassHandlersLock.ExitWriteLock();
                }
            }
        }

        #endregion Subscribe methods

        /// <summary>
        /// Drops every component-base, component-and-class and component-and-configuration-ID
        /// handler for the component, but leaves the PQ, system and event-class maps untouched.
        /// Each map is cleared under its own lock in turn, so a dispatch running in between can
        /// find one map already cleared and the next not yet.
        /// </summary>
        public void DeleteComponent(Guid componentID)
        {
            this._componentBaseEventHandlersLock.EnterWriteLock();
            try
            {
                this._componentBaseEventHandlers.Remove(componentID);
            }
            finally
            {
                this._componentBaseEventHandlersLock.ExitWriteLock();
            }

            this._componentAndEventClassHandlersLock.EnterWriteLock();
            try
            {
                // Keys are collected first and removed in a second loop, because removing from a
                // Dictionary while enumerating it makes the enumerator throw
                // InvalidOperationException.
                HashSet<ComponentAndClass> deleteThese = new HashSet<ComponentAndClass>();
                foreach (var pair in this._componentAndEventClassHandlers)
                {
                    if (pair.Key.ComponentID == componentID)
                    {
                        deleteThese.Add(pair.Key);
                    }
                }
                foreach (var pair in deleteThese)
                {
                    this._componentAndEventClassHandlers.Remove(pair);
                }
            }
            finally
            {
                this._componentAndEventClassHandlersLock.ExitWriteLock();
            }

            this._componentAndEventConfigIDHandlersLock.EnterWriteLock();
            try
            {
                HashSet<ComponentAndConifgID> deleteTheseIDs = new HashSet<ComponentAndConifgID>();
                // Same two-pass removal, for the configuration-ID map.
                foreach (var pair in this._componentAndEventConfigIDHandlers)
                {
                    if (pair.Key.ComponentID == componentID)
                    {
                        deleteTheseIDs.Add(pair.Key);
                    }
                }
                foreach (var pair in deleteTheseIDs)
                {
                    this._componentAndEventConfigIDHandlers.Remove(pair);
                }
            }
            finally
            {
                this._componentAndEventConfigIDHandlersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Acts only on a SystemEvent whose Class is DeviceResponseEvent; any other input,
        /// including null, returns a completed task. The returned task finishes after
        /// DownloadFileFromPushEvent does, and any exception it throws surfaces in that task.
        /// </summary>
        public async Task HandleEventsFromDevice(EventBase ev)
        {
            SystemEvent systemEvent = ev as SystemEvent;
            if (systemEvent == null || systemEvent.Class != EventClass.DeviceResponseEvent)
            {
                return;
            }

            ConfigurationParameterAndValueContainer args = systemEvent.ConfigurationArgs;
            string fileLocation;

            // The first value needed is the one stored under
            // DEVICE_NAME_FOR_SERIAL_NUMBER_ASSOCIATION; it is the key passed to
            // TryGetComponentFromSerialNumber.
            if (args.TryGetConfigurationValue<string>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.DEVICE_NAME_FOR_SERIAL_NUMBER_ASSOCIATION, out fileLocation))
            {
                FENROBEXPhysicalComponent comp;
                string sn;
                // The && short-circuits, so PATH_TO_FILE is read only after a component was found.
                // If either lookup fails, nothing is downloaded, and the PATH_TO_FILE value is
                // what DownloadFileFromPushEvent receives as its second argument.
                if (SolsaVelsManager.Instance.TryGetComponentFromSerialNumber(fileLocation, out comp) && args.TryGetConfigurationValue<string>(StandardConfigurationEnum.PATH_TO_FILE, out sn))
                {
                    await FENROBEXFileFetcherManager.Instance.DownloadFileFromPushEvent(comp, sn);
                }

            }
        }

        /// <summary>
        /// Runs as the periodic operation. The queue is copied and cleared under one write lock, so
        /// producers are blocked only for the copy and not while events are stored and dispatched.
        /// Events queued after the copy wait for the next run.
        /// </summary>
        private void HandleEventOpp()
        {
            Queue<EventBase> eventsTOHandle = null;
            this._eventsQueueLock.EnterWriteLock();
            try
            {
                if (this._eventsQueue.Count > 0)
                {
                    // The Queue constructor enumerates the source front to back, so the copy keeps
                    // arrival order: events A, B, C queued in that order are handled as A, B, C.
                    eventsTOHandle = new Queue<EventBase>(this._eventsQueue);
                    this._eventsQueue.Clear();
                }
            }
            finally
            {
                this._eventsQueueLock.ExitWriteLock();
            }
            if (eventsTOHandle != null)
            {
                while (eventsTOHandle.Count > 0)
                {
                    EventBase eventBase = eventsTOHandle.Dequeue();
                    // Storage runs before any dispatch, so when StoreEvent assigns SystemIndex,
                    // handlers see that value. An exception from StoreEvent is discarded, so this
                    // event is still dispatched and the rest of the batch continues.
                    if (eventBase.StoreEventToDB)
                    {
                        try
                        {
                            this.StoreEvent(eventBase);
                        }
                        catch
                        {
                        }
                    }
                    // A PQ event goes to the PQEventRaise subscribers and to the PQ-map entry for
                    // its ObjectID; a system event takes the matching system channels instead.
                    if (eventBase is PQEvent)
                    {
                        var pqEvent = eventBase as PQEvent;
                        this.EventRiaseHandler(pqEvent);
                        this.RaisePQEventsOnComponent(pqEvent);
                    }
                    else if (eventBase is SystemEvent)
                    {
                        var systemEvent = eventBase as SystemEvent;
                        this.EventRiaseHandler(systemEvent);
                        this.RaiseSystemEventsOnComponent(systemEvent);
                    }
                    // Every event, whatever its type, then passes through the four generic
                    // dispatchers. Example: a PQEvent with ObjectID X, Class C and ConfigurationID
                    // 5 reaches PQEventRaise, the PQ handlers for X, the base handlers for X, the
                    // class handlers for C, the (X, C) handlers and the (X, 5) handlers.
                    this.RaiseEventsBaseOnComponentID(eventBase);
                    this.RaiseEventsBaseOnEventClass(eventBase);
                    this.RaiseEventsBaseOnComponentIDAndEventClass(eventBase);
                    this.RaiseEventsBaseOnComponentIDAndCOnfigID(eventBase);
                }
            }
        }

        private void RaisePQEventsOnComponent(PQEvent pqEvent)
        {
            // Returns at once when the map has no keys; an empty set left behind by an unsubscribe
            // still counts as a key.
            if (this._PQEventHandlers.Count == 0)
            {
                return;
            }
            HashSet<OnPQEventSend_delegate> toCall = null;
            this._PQeventsHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnPQEventSend_delegate> handlers;
                this._PQEventHandlers.TryGetValue(pqEvent.ObjectID, out handlers);
                if (handlers != null)
                {
                    // The copy is made while the read lock is held, so handlers added or removed
                    // during the calls don't change what this dispatch runs, and the live set is
                    // never enumerated outside the lock.
                    toCall = new HashSet<OnPQEventSend_delegate>(handlers);
                }
            }
            finally
            {
                this._PQeventsHandlersLock.ExitReadLock();
            }
            if (toCall != null)
            {
                // Each handler becomes its own task on the events scheduler, passed as the task's
                // state object and cast back inside. The tasks aren't awaited, so this method
                // returns once they have been started.
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                   {
                       OnPQEventSend_delegate handler = handlerAsObj as OnPQEventSend_delegate;
                       // A null delegate subscribed earlier ends up here as null state and is
                       // skipped.
                       if (handler != null)
                       {
                           try
                           {
                               handler(pqEvent);
                           }
                           catch
                           {
                               // The rethrown exception stays inside that handler's task, which
                               // isn't kept here, so it reaches neither HandleEventOpp nor the
                               // other handlers.
                               throw;
                           }
                       }
                   }, item);
                }
            }
        }

        /// <summary>
        /// Same copy-then-start pattern as RaisePQEventsOnComponent, for system events keyed by
        /// ObjectID.
        /// </summary>
        private void RaiseSystemEventsOnComponent(SystemEvent compSystemEvent)
        {
            if (this._SystemEventHandlers.Count == 0)
            {
                return;
            }
            HashSet<OnSystemEventSend_delegate> toCall = null;
            this._sysEventsHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnSystemEventSend_delegate> handlers;
                this._SystemEventHandlers.TryGetValue(compSystemEvent.ObjectID, out handlers);

                if (handlers != null)
                {
                    toCall = new HashSet<OnSystemEventSend_delegate>(handlers);
                }
            }
            finally
            {
                this._sysEventsHandlersLock.ExitReadLock();
            }

            if (toCall != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                    {
                        OnSystemEventSend_delegate handler = handlerAsObj as OnSystemEventSend_delegate;
                        if (handler != null)
                        {
                            try
                            {
                                handler(compSystemEvent);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, item);
                }
            }
        }

        /// <summary>
        /// Runs for every event type and matches on ObjectID alone.
        /// </summary>
        private void RaiseEventsBaseOnComponentID(EventBase eventBase)
        {
            if (this._componentBaseEventHandlers.Count == 0)
            {
                return;
            }
            HashSet<OnComponentBaseSend_delegate> toCall = null;
            this._componentBaseEventHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnComponentBaseSend_delegate> handlers;
                // An event whose ObjectID has no entry leaves toCall null and starts nothing.
                this._componentBaseEventHandlers.TryGetValue(eventBase.ObjectID, out handlers);
                if (handlers != null)
                {
                    toCall = new HashSet<OnComponentBaseSend_delegate>(handlers);
                }
            }
            finally
            {
                this._componentBaseEventHandlersLock.ExitReadLock();
            }
            if (toCall != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                    {
                        OnComponentBaseSend_delegate handler = handlerAsObj as OnComponentBaseSend_delegate;
                        if (handler != null)
                        {
                            try
                            {
                                handler(eventBase);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, item);
                }
            }
        }

        /// <summary>
        /// Looks up by eventBase.Class, so which component raised the event plays no part.
        /// </summary>
        private void RaiseEventsBaseOnEventClass(EventBase eventBase)
        {
            if (this._eventClassHandlers.Count == 0)
            {
                return;
            }
            HashSet<OnEventClassSend_delegate> toCall = null;
            this._eventClassHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnEventClassSend_delegate> handlers;
                this._eventClassHandlers.TryGetValue(eventBase.Class, out handlers);
                if (handlers != null)
                {
                    toCall = new HashSet<OnEventClassSend_delegate>(handlers);
                }
            }
            finally
            {
                this._eventClassHandlersLock.ExitReadLock();
            }
            if (toCall != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                    {
                        OnEventClassSend_delegate handler = handlerAsObj as OnEventClassSend_delegate;
                        if (handler != null)
                        {
                            try
                            {
                                handler(eventBase);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, item);
                }
            }
        }

        private void RaiseEventsBaseOnComponentIDAndEventClass(EventBase eventBase)
        {
            if (this._componentAndEventClassHandlers.Count == 0)
            {
                return;
            }
            HashSet<OnComponentAndEventClassSend_delegate> toCall = null;
            this._componentAndEventClassHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnComponentAndEventClassSend_delegate> handlers;
                // A pair built from the event's ObjectID and Class matches a subscription made
                // with equal values, because ComponentAndClass compares by value.
                ComponentAndClass pair = new ComponentAndClass(eventBase.ObjectID, eventBase.Class);
                this._componentAndEventClassHandlers.TryGetValue(pair, out handlers);
                if (handlers != null)
                {
                    toCall = new HashSet<OnComponentAndEventClassSend_delegate>(handlers);
                }
            }
            finally
            {
                this._componentAndEventClassHandlersLock.ExitReadLock();
            }
            if (toCall != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                    {
                        OnComponentAndEventClassSend_delegate handler = handlerAsObj as OnComponentAndEventClassSend_delegate;
                        if (handler != null)
                        {
                            try
                            {
                                handler(eventBase);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, item);
                }
            }
        }

        private void RaiseEventsBaseOnComponentIDAndCOnfigID(EventBase eventBase)
        {
            if (this._componentAndEventConfigIDHandlers.Count == 0)
            {
                return;
            }

            // Only a PQEvent carries a ConfigurationID, so every other event type returns here and
            // never reaches this map.
            PQEvent pqEvent = eventBase as PQEvent;
            if (pqEvent == null)
            {
                return;
            }

            HashSet<OnComponentAndEventClassSend_delegate> toCall = null;
            this._componentAndEventConfigIDHandlersLock.EnterReadLock();
            try
            {
                HashSet<OnComponentAndEventClassSend_delegate> handlers;
                // Example: a PQEvent from component X with ConfigurationID 5 reaches only the
                // handlers subscribed with (X, 5), not those subscribed for (X, 6).
                ComponentAndConifgID pair = new ComponentAndConifgID(eventBase.ObjectID, pqEvent.ConfigurationID);
                this._componentAndEventConfigIDHandlers.TryGetValue(pair, out handlers);
                if (handlers != null)
                {
                    toCall = new HashSet<OnComponentAndEventClassSend_delegate>(handlers);
                }
            }
            finally
            {
                this._componentAndEventConfigIDHandlersLock.ExitReadLock();
            }
            if (toCall != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (var item in toCall)
                {
                    factory.StartNew((handlerAsObj) =>
                    {
                        OnComponentAndEventClassSend_delegate handler = handlerAsObj as OnComponentAndEventClassSend_delegate;
                        if (handler != null)
                        {
                            try
                            {
                                handler(eventBase);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, item);
                }
            }

        }

        /// <summary>
        /// stores the event to the entity DAL
        /// </summary>
        /// <param name="eventBase"></param>
        private void StoreEvent(EventBase eventBase)
        {
            // Chooses the store from the event's ObjectID and, in the first two cases, writes the
            // returned long into SystemIndex. The server's GUID goes to the server DAL when one
            // exists; otherwise a physical component with that ID stores the event.
            Guid parentID = eventBase.ObjectID;
            FENROBEXPhysicalComponent ownerComp;
            FENROBEXRemoteServer remoteOwnerComp;
            //special case, the server has a DAL and its not a regular compnonet, since it is not on the comp tree.
            if (parentID == Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.ServerGuid && SolsaVelsManager.Instance.ServerDAL != null)
            {
                // When ServerDAL is null, the server GUID falls through to the physical-component
                // lookup below.
                long systemIndex = SolsaVelsManager.Instance.ServerDAL.InsertEvent(eventBase, eventBase.WriteAdditionalData);
                eventBase.SystemIndex = systemIndex;
                return;
            }
            ownerComp = SolsaVelsManager.Instance.GetPhysicalComponent(parentID);
            if (ownerComp != null)
            {
                long systemIndex = ownerComp.InsertEvent(eventBase, eventBase.WriteAdditionalData);
                eventBase.SystemIndex = systemIndex;
                return;
            }
            else if (SolsaVelsManager.Instance.TryGetRemoteServer(parentID, out remoteOwnerComp))
            {

            }
            else
            {
                // An ID that is neither a physical component nor a remote server only triggers
                // GetRemoteComponent. SystemIndex is left unchanged here, just as in the
                // remote-server branch above.
                SolsaVelsManager.Instance.GetRemoteComponent(parentID);
            }
        }
        #region Event handling
        /// <summary>
        /// handel with custom events as "on coonection" "on disconnection
        /// </summary>
        public event OnPQEventSend_delegate PQEventRaise;

        /// <summary>
        /// Walks the invocation list so each PQEventRaise subscriber runs as a separate task; a
        /// subscriber that throws can't stop the others, as it would in a plain multicast call. The
        /// event is passed as task state and checked inside, so a null argument starts tasks that
        /// call nobody.
        /// </summary>
        protected void EventRiaseHandler(PQEvent pqEventArgs)
        {
            if (this.PQEventRaise != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (Delegate deleg in this.PQEventRaise.GetInvocationList())
                {
                    OnPQEventSend_delegate PQDelegate = deleg as OnPQEventSend_delegate;
                    if (PQDelegate == null)
                    {
                        continue;
                    }
                    factory.StartNew((PQEventObj) =>
                    {
                        PQEvent pqEvent = PQEventObj as PQEvent;
                        if (pqEvent != null)
                        {
                            try
                            {
                                PQDelegate(pqEvent);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, pqEventArgs);
                }
            }
        }

        /// <summary>
        /// handel with system events as "service event" "application event"
        /// </summary>
        public event OnSystemEventSend_delegate SystemEventRaise;

        /// <summary>
        /// Same per-subscriber task pattern as the PQ overload, applied to SystemEventRaise and
        /// system events.
        /// </summary>
        protected void EventRiaseHandler(SystemEvent systemEventArgs)
        {
            if (this.SystemEventRaise != null)
            {
                TaskFactory factory = new TaskFactory(PQTaskScheduler.EventsInstance);
                foreach (Delegate deleg in this.SystemEventRaise.GetInvocationList())
                {
                    OnSystemEventSend_delegate systemDelegate = deleg as OnSystemEventSend_delegate;
                    if (systemDelegate == null)
                    {
                        continue;
                    }
                    factory.StartNew((sysEventObj) =>
                    {
                        SystemEvent sysEvent = sysEventObj as SystemEvent;
                        if (sysEvent != null)
                        {
                            try
                            {
                                systemDelegate(sysEvent);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }, systemEventArgs);
                }
            }
        }
        #endregion
    }
}
