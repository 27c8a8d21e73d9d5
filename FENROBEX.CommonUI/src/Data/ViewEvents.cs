/*
 * Holds per-component event data for charts. ComponentEventsContainer sorts EventDataSource items
 * into four dictionaries by the event type each reports, keyed by its Event. It answers counts,
 * combined lists, and the networks, feeders and channels carried by PQEvent keys. Items arrive
 * through the constructor, SetData or AddEventDataSource, and all of them pass through the same
 * type switch. TotalEventsNumber is kept apart from the dictionaries: the caller sets it or
 * UpdateTotal recomputes it, and clearing the maps leaves it unchanged. The struct and
 * ComponentEventsData only carry update flags and fetched event results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Data.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Flags for which visual aspects changed; any flag not passed to the constructor stays false,
    /// so a caller names only the ones that apply.
    /// </summary>
    public struct ChartDataVisualStateUpdatedEventArgs
    {
        public  DataVisualStateUpdatedEventSender Source;
        public  Boolean IsColorUpdated;
        public  Boolean IsVisibilityUpdated;
        public  Boolean IsSeriesStatusUpdated;

        public ChartDataVisualStateUpdatedEventArgs(DataVisualStateUpdatedEventSender source,
            Boolean isColorUpdated = false,Boolean isVisibilityUpdated = false,Boolean isSeriesStatusUpdated = false)
        {
            Source = source;
            IsColorUpdated = isColorUpdated;
            IsVisibilityUpdated = isVisibilityUpdated;
            IsSeriesStatusUpdated = isSeriesStatusUpdated;
        }
    }

    /// <summary>
    /// Container to containt all of the component events
    /// </summary>
    public class ComponentEventsContainer : ICloneable
    {
        /// <summary>
        /// One map per event type, keyed by the item's Event, so a second item for an equal event
        /// replaces the first instead of adding a duplicate.
        /// </summary>
        private Dictionary<EventBase, EventDataSource> _pqEventDataSourceMap;
        private Dictionary<EventBase, EventDataSource> _systemEventDataSourceMap;
        private Dictionary<EventBase, EventDataSource> _ioEventDataSourceMap;
        private Dictionary<EventBase, EventDataSource> _customEventDataSourceMap;

        /// <summary>
        /// A null filter is replaced by a new default EventVisualFilter, so EventFilter is not null
        /// after construction; numOfEventsFiltered only seeds TotalEventsNumber and is not compared
        /// with the events passed in.
        /// </summary>
        public ComponentEventsContainer(String serverURL,Guid compID, EventVisualFilter eventFilter = null,
            IEnumerable<EventDataSource> events = null,UInt32 numOfEventsFiltered = 0,PQZStatus status = PQZStatus.NO_DATA)
        {
            ServerURL = serverURL;
            ComponentID = compID;
            if (eventFilter != null)
            {
                EventFilter = eventFilter;
            }
            else
            {
                EventFilter = new EventVisualFilter();
            }
            Status = status;
            TotalEventsNumber = numOfEventsFiltered;
            _pqEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            _systemEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            _ioEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            _customEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();

            // Here events may be null, unlike in SetData, which enumerates its argument without a
            // check.
            if(events != null)
            {
                AddEventsToContainer(events);
            }
        }

        /// <summary>
        /// Copy used by Clone: each stored EventDataSource and the filter are cloned, but the
        /// EventBase keys are the same objects as in the source, so both containers index by shared
        /// events.
        /// </summary>
        protected ComponentEventsContainer(ComponentEventsContainer other)
        {
            ServerURL = other.ServerURL;
            ComponentID = other.ComponentID;
            EventFilter = other.EventFilter != null ? (EventVisualFilter)other.EventFilter.Clone() : new EventVisualFilter();
            Status = other.Status;
            TotalEventsNumber = other.TotalEventsNumber;
            _pqEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            if(other._pqEventDataSourceMap != null && other._pqEventDataSourceMap.Count != 0)
            {
                foreach(var key in other._pqEventDataSourceMap.Keys)
                {
                    EventDataSource value =  (EventDataSource)other._pqEventDataSourceMap[key].Clone();
                    _pqEventDataSourceMap.Add(key,value);
                }
            }
            _systemEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            if(other._systemEventDataSourceMap != null && other._systemEventDataSourceMap.Count != 0)
            {
                foreach(var key in other._systemEventDataSourceMap.Keys)
                {
                    EventDataSource value =  (EventDataSource)other._systemEventDataSourceMap[key].Clone();
                    _systemEventDataSourceMap.Add(key,value);
                }
            }
            _ioEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            if(other._ioEventDataSourceMap != null && other._ioEventDataSourceMap.Count != 0)
            {
                foreach(var key in other._ioEventDataSourceMap.Keys)
                {
                    EventDataSource value =  (EventDataSource)other._ioEventDataSourceMap[key].Clone();
                    _ioEventDataSourceMap.Add(key,value);
                }
            }
            _customEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            if(other._customEventDataSourceMap != null && other._customEventDataSourceMap.Count != 0)
            {
                foreach(var key in other._customEventDataSourceMap.Keys)
                {
                    EventDataSource value =  (EventDataSource)other._customEventDataSourceMap[key].Clone();
                    _customEventDataSourceMap.Add(key,value);
                }
            }
        }


        #region Properties
        public String ServerURL { get; private set; }
        public Guid ComponentID { get; private set; }

        /// <summary>
        /// Current status of events, since NoData, IsRetrieving, GoodData, BadData, Blocked
        /// </summary>
        public PQZStatus Status { get; set; }

        /// <summary>
        /// The count of events in database, including event sources
        /// </summary>
        public UInt32 TotalEventsNumber { get; set; }
        /// <summary>
        /// Assigned only in the constructors, so the filter object stays the same for the
        /// container's life.
        /// </summary>
        public EventVisualFilter EventFilter { get; private set; }
        #endregion


        #region Public Methods
        /// <summary>
        /// Get list of all events inside the component events container
        /// </summary>
        public IEnumerable<EventDataSource> GetEventsDataSourceList()
        {
            // Result order is PQ, then System, IO and Custom; within each type it follows
            // dictionary enumeration order.
            List<EventDataSource> eventDataSourceList = new List<EventDataSource>();

            eventDataSourceList.AddRange(_pqEventDataSourceMap.Values.ToList());
            eventDataSourceList.AddRange(_systemEventDataSourceMap.Values.ToList());
            eventDataSourceList.AddRange(_ioEventDataSourceMap.Values.ToList());
            eventDataSourceList.AddRange(_customEventDataSourceMap.Values.ToList());

            return eventDataSourceList;
        }

        /// <summary>
        /// Adds to what is already held instead of replacing it, so call ClearContainer first for a
        /// full reload; the total comes from the caller and can differ from Count().
        /// </summary>
        public void SetData(IEnumerable<EventDataSource> events,UInt32 totalEventsNumber)
        {
            AddEventsToContainer(events);
            TotalEventsNumber = totalEventsNumber;
        }

        /// <summary>
        /// Clears all collections that containe the events.
        /// In this case TotalEventsNumber property is not affected!
        /// </summary>
        public void ClearContainer()
        {
            _pqEventDataSourceMap.Clear();
            _systemEventDataSourceMap.Clear();
            _ioEventDataSourceMap.Clear();
            _customEventDataSourceMap.Clear();
        }

        public int PQEventsCount()
        {
            return _pqEventDataSourceMap.Count();
        }

        public int SystemEventCount()
        {
            return _systemEventDataSourceMap.Count();
        }

        public int IOEventsCount()
        {
            return _ioEventDataSourceMap.Count();
        }

        public int CustomEventsCount()
        {
            return _customEventDataSourceMap.Count();
        }

        /// <summary>
        /// Container count, including event sources ie. All events in the container
        /// </summary>
        public int Count()
        {
            // Sum of the four map sizes, for example 3 PQ, 0 System, 2 IO and 1 Custom give 6;
            // unlike TotalEventsNumber, this always matches what is held.
            return PQEventsCount() + SystemEventCount() + IOEventsCount() + CustomEventsCount();
        }

        /// <summary>
        /// Goes over all PQ/Custom events and returns all the networks and feeders 
        /// associated with them.
        /// </summary>
        public void GetPQEventsNetworkAndFeeders(out HashSet<UInt32> networks,
            out HashSet<UInt32> feeders)
        {
            networks = new HashSet<UInt32>();
            feeders = new HashSet<UInt32>();

            // Keys that are not PQEvent instances are skipped, and the Custom map is scanned too,
            // so PQEvent keys filed as Custom also contribute.
            foreach (EventBase evt in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    networks.UnionWith(pqEvent.Networks);
                    feeders.UnionWith(pqEvent.Feeders);
                }
            }

            foreach (EventBase evt in _customEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    networks.UnionWith(pqEvent.Networks);
                    feeders.UnionWith(pqEvent.Feeders);
                }
            }
        }

        /// <summary>
        /// Goes over all Custom events and returns all the networks and feeders 
        /// associated with them.
        /// </summary>
        public void GetCustomEventsNetworkAndFeeders(out HashSet<UInt32> networks,
            out HashSet<UInt32> feeders)
        {
            networks = new HashSet<UInt32>();
            feeders = new HashSet<UInt32>();

            // Both sets are created fresh, so an empty Custom map yields two empty sets rather
            // than nulls.
            foreach (EventBase evt in _customEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    networks.UnionWith(pqEvent.Networks);
                    feeders.UnionWith(pqEvent.Feeders);
                }
            }
        }

        /// <summary>
        /// Return all inclusive unique channels from all PQ events that have no networks and feeders property.
        /// </summary>
        public HashSet<Int32> GetChannelsFromPQEvenstNotDefineNetworkAndFeeders()
        {
            HashSet<Int32> inclusiveChannels = new HashSet<int>();

            foreach (EventBase evt in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    // Only Feeders is tested, so an event with networks but no feeders still
                    // qualifies; only the PQ map is scanned, not Custom.
                    if (pqEvent.Feeders == null || pqEvent.Feeders.Count() == 0)
                    {
                        // Qualifying events with a null channel list add nothing.
                        if (pqEvent.Channels != null)
                        {
                            inclusiveChannels.UnionWith(pqEvent.Channels);
                        }

                    }
                }
            }

            return inclusiveChannels;
        }

        /// <summary>
        /// Return all inclusive unique channels from all PQ events (and custom events that present PQ event).
        /// </summary>
        public HashSet<Int32> GetEventsChannels()
        {
            HashSet<Int32> inclusiveChannels = new HashSet<int>();

            foreach (EventBase evt in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    if (pqEvent.Channels != null)
                    {
                        inclusiveChannels.UnionWith(pqEvent.Channels);
                    }
                }
            }

            // Custom keys count only when they are PQEvent instances, as in
            // GetPQEventsNetworkAndFeeders.
            foreach (EventBase evt in _customEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = evt as PQEvent;
                if (pqEvent != null)
                {
                    if (pqEvent.Channels != null)
                    {
                        inclusiveChannels.UnionWith(pqEvent.Channels);
                    }
                }
            }

            return inclusiveChannels;
        }

        public void AddEventDataSource(EventDataSource eventDataSource)
        {
            // An event type outside the four cases is dropped without error, and indexer
            // assignment overwrites any existing entry for the same Event.
            switch (eventDataSource.GetEventType())
            {
                case EventType.PQ:
                    _pqEventDataSourceMap[eventDataSource.Event] = eventDataSource;
                    break;
                case EventType.System:
                    _systemEventDataSourceMap[eventDataSource.Event] = eventDataSource;
                    break;
                case EventType.IO:
                    _ioEventDataSourceMap[eventDataSource.Event] = eventDataSource;
                    break;
                case EventType.Custom:
                    _customEventDataSourceMap[eventDataSource.Event] = eventDataSource;
                    break;
                default:
                    break;
            }
        }

        public void RemoveEventDataSource(EventDataSource eventDataSource)
        {
            // Uses the same type switch as adding, so the item is looked for only in the map its
            // type selects; removing an event that is not held does nothing.
            switch (eventDataSource.GetEventType())
            {
                case EventType.PQ:
                    _pqEventDataSourceMap.Remove(eventDataSource.Event);
                    break;
                case EventType.System:
                    _systemEventDataSourceMap.Remove(eventDataSource.Event);
                    break;
                case EventType.IO:
                    _ioEventDataSourceMap.Remove(eventDataSource.Event);
                    break;
                case EventType.Custom:
                    _customEventDataSourceMap.Remove(eventDataSource.Event);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private Methods
        private void AddEventsToContainer(IEnumerable<EventDataSource> events)
        {
            foreach (EventDataSource eventDataSource in events)
            {
                AddEventDataSource(eventDataSource);
            }
        }
        #endregion

        #region ICloneable Members
        public object Clone()
        {
            return new ComponentEventsContainer(this);
        }
        #endregion

        /// <summary>
        /// Resets TotalEventsNumber to what is actually held, for example 2 PQ plus 1 IO gives 3,
        /// replacing any different total set through SetData or the constructor.
        /// </summary>
        internal void UpdateTotal()
        {
            TotalEventsNumber = (UInt32)(_customEventDataSourceMap.Count + _ioEventDataSourceMap.Count + _pqEventDataSourceMap.Count + _systemEventDataSourceMap.Count);
        }
    }



    /// <summary>
    /// Event data passed around as IComponentData; its fields are set directly with no validation,
    /// and its TotalEventsNumber is separate from any container's counts.
    /// </summary>
    public class ComponentEventsData : IComponentData
    {
        public FENROBEX.Data.Events.EventsContainer EventsContainer;
        public UInt32 TotalEventsNumber;
        public Double DataAvailability;
    }
}
