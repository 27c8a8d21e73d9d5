/*
 * Holds the events shown as one chart series for a component on a server, keyed by the event so
 * each event has at most one data source, together with a visual filter and an optional feeder.
 * Callers add or replace entries through AddEventDataSource and SetData, then read them back as a
 * flat list, grouped by feeder, or as unions of the channels, networks and feeders the PQEvent
 * entries carry. Clone copies the filter and each data source while keeping the same event keys,
 * and equality and hashing combine the base identity with the feeder settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FENROBEX.Data.Events;
namespace FENROBEX.CommonUI.Data
{
    public class EventsSeriesDataSource : SingleSourceDataSourceBase
    {
        /// <summary>
        /// Keyed by the event, so adding a second data source for the same event replaces the
        /// first.
        /// </summary>
        private Dictionary<EventBase, EventDataSource> _pqEventDataSourceMap;

        public EventsSeriesDataSource(string serverURL, Guid compID, string componentName = null, Color? color = null,
            EventVisualFilter eventFilter = null, IEnumerable<EventDataSource> events = null, bool isVisible = true, bool isFeederSeries = false, uint feeder = 0)
            : base(serverURL, compID, color, isVisible)
        {
            // A null or empty name leaves ComponentName unassigned rather than storing an empty
            // string.
            if (!string.IsNullOrEmpty(componentName))
            {
                ComponentName = componentName;
            }

            IsFeederSeries = isFeederSeries;
            Feeder = feeder;
            _pqEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();

            if (events != null)
            {
                AddEventsToDictionary(events);
            }

            if (eventFilter != null)
            {
                EventFilter = eventFilter;
            }
            else
            {
                // A missing filter is replaced by a default one, so EventFilter is never null
                // after construction.
                EventFilter = new EventVisualFilter();
            }
        }

        public EventsSeriesDataSource(EventsSeriesDataSource source)
            : base(source)
        {
            if (!string.IsNullOrEmpty(source.ComponentName))
            {
                ComponentName = source.ComponentName;
            }

            IsFeederSeries = source.IsFeederSeries;
            Feeder = source.Feeder;
            // The copy gets its own filter instance, or a default one when the source has none.
            EventFilter = (source.EventFilter != null) ? (EventVisualFilter)source.EventFilter.Clone() : new EventVisualFilter();

            _pqEventDataSourceMap = new Dictionary<EventBase, EventDataSource>();
            if ((source._pqEventDataSourceMap != null) && (source._pqEventDataSourceMap.Count > 0))
            {
                foreach (var item in source._pqEventDataSourceMap.Keys)
                {
                    // Each data source is cloned, while the event key itself is shared with the
                    // source map.
                    EventDataSource searchedEvent = (EventDataSource)source._pqEventDataSourceMap[item].Clone();

                    _pqEventDataSourceMap.Add(item, searchedEvent);
                }
            }
        }

        public string ComponentName { get; set; }
        public EventVisualFilter EventFilter { get; private set; }

        public bool IsFeederSeries { get; set; }
        public uint Feeder { get; set; }

        public IEnumerable<EventDataSource> GetEventsDataSourceList()
        {
            // Returns a new list, so callers can change it without touching the map.
            List<EventDataSource> pqEventsList = new List<EventDataSource>();

            pqEventsList.AddRange(_pqEventDataSourceMap.Values.ToList());

            return pqEventsList;
        }
        public Dictionary<uint, IEnumerable<EventDataSource>> GetEventsDataSourceListByFeeder()
        {
            Dictionary<uint, IEnumerable<EventDataSource>> eventsContainer = new Dictionary<uint, IEnumerable<EventDataSource>>();
            // Only PQEvent entries with at least one feeder are grouped; an event on feeders 1 and
            // 2 is cloned into both lists.
            foreach (var eventInMap in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = eventInMap as PQEvent;
                if ((pqEvent != null)
                    && (pqEvent.Feeders != null))
                {
                    if (pqEvent.Feeders.Count > 0)
                    {
                        foreach (var feeder in pqEvent.Feeders)
                        {
                            IEnumerable<EventDataSource> feederEvent = new List<EventDataSource>() { (EventDataSource)_pqEventDataSourceMap[eventInMap].Clone() };
                            if (!eventsContainer.ContainsKey(feeder))
                            {
                                eventsContainer.Add(feeder, feederEvent);
                            }
                            else
                            {
                                // Concat builds a lazy sequence over the earlier entries and the
                                // new clone, so the value stays an IEnumerable rather than a List.
                                eventsContainer[feeder] = eventsContainer[feeder].Concat(feederEvent);
                            }
                        }
                    }
                }
            }

            // A grouping with zero or one feeder is returned empty, so a non-empty result always
            // spans at least two feeders; events all on feeder 3 give an empty result.
            if (eventsContainer.Count <= 1)
            {
                eventsContainer = new Dictionary<uint, IEnumerable<EventDataSource>>();
            }

            return eventsContainer;
        }

        public void ClearContainer()
        {
            _pqEventDataSourceMap.Clear();
        }

        public int PQEventsCount()
        {
            return _pqEventDataSourceMap.Count();
        }

        public void AddEventDataSource(EventDataSource eventDataSource)
        {
            // Indexer assignment adds or overwrites, so a repeated event replaces its earlier data
            // source instead of throwing.
            _pqEventDataSourceMap[eventDataSource.Event] = eventDataSource;
        }
        public void RemoveEventDataSource(EventDataSource eventDataSource)
        {
            // Removal goes by the event the data source refers to, not by the data source
            // instance.
            _pqEventDataSourceMap.Remove(eventDataSource.Event);
        }
        /// <summary>
        /// Takes channels only from PQEvent entries whose feeder list is null or empty; events with
        /// feeders add nothing.
        /// </summary>
        public HashSet<int> GetChannelsFromPQEvenstNotDefineNetworkAndFeeders()
        {
            HashSet<int> channels = new HashSet<int>();

            foreach (var eventInMap in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = eventInMap as PQEvent;
                if (pqEvent != null)
                {
                    if ((pqEvent.Feeders == null) || (pqEvent.Feeders.Count() == 0))
                    {
                        if (pqEvent.Channels != null)
                        {
                            channels.UnionWith(pqEvent.Channels);
                        }
                    }
                }
            }

            return channels;
        }
        /// <summary>
        /// Unlike the method above, takes channels from every PQEvent whatever its feeders.
        /// </summary>
        public HashSet<int> GetEventsChannels()
        {
            HashSet<int> channels = new HashSet<int>();

            foreach (var eventInMap in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = eventInMap as PQEvent;
                if ((pqEvent != null) && (pqEvent.Channels != null))
                {
                    channels.UnionWith(pqEvent.Channels);
                }
            }

            return channels;
        }

        /// <summary>
        /// Both sets are built anew on each call as unions over all PQEvent entries; other event
        /// types add nothing.
        /// </summary>
        public void GetPQEventsNetworkAndFeeders(out HashSet<uint> networks, out HashSet<uint> feeders)
        {
            networks = new HashSet<uint>();
            feeders = new HashSet<uint>();

            foreach (var eventInMap in _pqEventDataSourceMap.Keys)
            {
                PQEvent pqEvent = eventInMap as PQEvent;
                if (pqEvent != null)
                {
                    if (pqEvent.Networks != null)
                    {
                        networks.UnionWith(pqEvent.Networks);
                    }
                    if (pqEvent.Feeders != null)
                    {
                        feeders.UnionWith(pqEvent.Feeders);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the current contents without clearing them; events already present get their
        /// data source replaced.
        /// </summary>
        public void SetData(IEnumerable<EventDataSource> events)
        {
            AddEventsToDictionary(events);
        }

        public override object Clone()
        {
            return new EventsSeriesDataSource(this);
        }
        public override bool Equals(object obj)
        {
            EventsSeriesDataSource other = obj as EventsSeriesDataSource;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        /// Sources match when the base comparison matches and both share the feeder-series flag;
        /// feeder numbers are compared only when both are feeder series.
        /// </summary>
        public bool Equals(EventsSeriesDataSource other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            if ((IsFeederSeries && other.IsFeederSeries && Feeder != other.Feeder) || (IsFeederSeries != other.IsFeederSeries))
            {
                return false;
            }

            return true;
        }

        
        /// <summary>
        /// Combines server URL, component ID and feeder number by XOR.
        /// </summary>
        public override int GetHashCode()
        {
            return ServerURL.GetHashCode() 
                ^ ComponentID.GetHashCode()
                ^ Feeder.GetHashCode();        
        }

        private void AddEventsToDictionary(IEnumerable<EventDataSource> events)
        {
            foreach (var eventDS in events)
            {
                AddEventDataSource(eventDS);
            }
        }

    }
}
