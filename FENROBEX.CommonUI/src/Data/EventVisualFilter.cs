/*
 * Keeps the sets of event types, networks, PQ feeders, custom feeders and channels that a chart
 * should filter out, and answers, per item or per whole event, whether it is filtered. Callers
 * toggle entries with the Add/Remove pairs. The two feeder pairs also add or drop the PQ or Custom
 * event type once every feeder of that kind is selected, which keeps the type set in step with the
 * feeder sets. IsNeedFilterEvent combines all sets with FilterNotDefinedItems and classifies the
 * event through EventDataSource.GetEventType. Clone returns an independent copy built by the
 * protected copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events;

namespace FENROBEX.CommonUI.Data
{
    public class EventVisualFilter : ICloneable
    {
        private HashSet<EventType> _filteredEventsTypes;
        private HashSet<uint> _filteredNetworks;
        private HashSet<uint> _pqFilteredFeeders;
        private HashSet<uint> _customFilteredFeeders;
        private HashSet<int> _filteredChannels;

        public EventVisualFilter()
        {
            _filteredEventsTypes = new HashSet<EventType>();
            _filteredNetworks = new HashSet<uint>();
            _pqFilteredFeeders = new HashSet<uint>();
            _customFilteredFeeders = new HashSet<uint>();
            _filteredChannels = new HashSet<int>();

            FilterNotDefinedItems = false;
        }

        /// <summary>
        /// Copies each set into a new HashSet, so edits to the clone never reach the source; a null
        /// set in the source becomes an empty set rather than null.
        /// </summary>
        protected EventVisualFilter(EventVisualFilter other)
        {
            if (other._filteredEventsTypes != null)
            {
                _filteredEventsTypes = new HashSet<EventType>(other._filteredEventsTypes);
            }
            else
            {
                _filteredEventsTypes = new HashSet<EventType>();
            }

            if (other._filteredNetworks != null)
            {
                _filteredNetworks = new HashSet<uint>(other._filteredNetworks);
            }
            else
            {
                _filteredNetworks = new HashSet<uint>();
            }

            if (other._pqFilteredFeeders != null)
            {
                _pqFilteredFeeders = new HashSet<uint>(other._pqFilteredFeeders);
            }
            else
            {
                _pqFilteredFeeders = new HashSet<uint>();
            }

            if (other._customFilteredFeeders != null)
            {
                _customFilteredFeeders = new HashSet<uint>(other._customFilteredFeeders);
            }
            else
            {
                _customFilteredFeeders = new HashSet<uint>();
            }

            if (other._filteredChannels != null)
            {
                _filteredChannels = new HashSet<int>(other._filteredChannels);
            }
            else
            {
                _filteredChannels = new HashSet<int>();
            }

            FilterNotDefinedItems = other.FilterNotDefinedItems;
        }

        public void AddEventTypeToFilter(EventType eventType)
        {
            _filteredEventsTypes.Add(eventType);
        }

        public void RemoveEventTypeFromFilter(EventType eventType)
        {
            _filteredEventsTypes.Remove(eventType);
        }

        public void AddNetworkToFilter(uint network)
        {
            _filteredNetworks.Add(network);
        }

        public void RemoveNetworkFromFilter(uint network)
        {
            _filteredNetworks.Remove(network);
        }

        /// <summary>
        /// feedersCount is the total number of PQ feeders known to the caller, and once the set
        /// reaches exactly that size the whole PQ type is filtered. With feedersCount 3, adding
        /// feeders 1, 2 and 3 puts PQ into the type set, and re-adding 2 changes nothing because
        /// the set ignores duplicates.
        /// </summary>
        public void AddFeederToFilter(uint feeder, int feedersCount)
        {
            _pqFilteredFeeders.Add(feeder);
            if (_pqFilteredFeeders.Count == feedersCount)
                _filteredEventsTypes.Add(EventType.PQ);
        }

        /// <summary>
        /// Dropping any feeder below the total unfilters the PQ type again, even if PQ was put into
        /// the type set directly through AddEventTypeToFilter.
        /// </summary>
        public void RemoveFeederFromFilter(uint feeder, int feedersCount)
        {

            _pqFilteredFeeders.Remove(feeder);
            if (_pqFilteredFeeders.Count < feedersCount)
                _filteredEventsTypes.Remove(EventType.PQ);
        }
        /// <summary>
        /// Same rule as AddFeederToFilter, but over the custom feeder set and the Custom event
        /// type.
        /// </summary>
        public void AddCustomFeederToFilter(uint feeder, int feedersCount)
        {
            _customFilteredFeeders.Add(feeder);
            if (_customFilteredFeeders.Count == feedersCount)
                _filteredEventsTypes.Add(EventType.Custom);
        }

        public void RemoveCustomFeederFromFilter(uint feeder, int feedersCount)
        {

            _customFilteredFeeders.Remove(feeder);
            if (_customFilteredFeeders.Count < feedersCount)
                _filteredEventsTypes.Remove(EventType.Custom);
        }
        public void AddChannelToFilter(int channel)
        {
            _filteredChannels.Add(channel);
        }

        public void RemoveChannelFromFilter(int channel)
        {
            _filteredChannels.Remove(channel);
        }

        /// <summary>
        /// When true, IsNeedFilterEvent also filters PQ events that carry neither networks nor
        /// feeders.
        /// </summary>
        public bool FilterNotDefinedItems { get; set; }

        public bool IsNeedFilterByType(EventType eventType)
        {
            if (_filteredEventsTypes.Contains(eventType))
            {
                return true;
            }
            return false;
        }

        public bool IsNeedFilterNetwork(uint network)
        {

            if (_filteredNetworks.Contains(network))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only EventType.Custom consults the custom feeder set; any other type, including the
        /// default None, checks the PQ feeder set.
        /// </summary>
        public bool IsNeedFilterFeeder(uint feeder, EventType type = EventType.None)
        {
            if (type == EventType.Custom)
            {
                return _customFilteredFeeders.Contains(feeder);
            }
            return _pqFilteredFeeders.Contains(feeder);
        }

        public bool IsNeedFilterChannel(int channel)
        {
            if (_filteredChannels.Contains(channel))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true at the first rule that matches, in this order: the event's type is
        /// filtered; then, for PQ events only, any network is filtered, every feeder is filtered,
        /// neither networks nor feeders exist while FilterNotDefinedItems is set, or any channel is
        /// filtered. Events that are not PQEvent are judged by type alone.
        /// </summary>
        public bool IsNeedFilterEvent(EventDataSource eventDataSource)
        {
            var eventType = eventDataSource.GetEventType();

            if (_filteredEventsTypes.Contains(eventType))
            {
                return true;
            }

            var pqEvent = eventDataSource.Event as PQEvent;

            if (pqEvent != null)
            {
                if (pqEvent.Networks != null && _filteredNetworks.Intersect(pqEvent.Networks).Count() > 0)
                {
                    return true;
                }

                if (pqEvent.Feeders != null && pqEvent.Feeders.Count > 0)
                {
                    var feedersForFiltering = _pqFilteredFeeders;
                    if (pqEvent.Class == FENROBEX.Data.Events.Enums.EventClass.UserEvent || pqEvent.Class == FENROBEX.Data.Events.Enums.EventClass.StillingEvent)// исключение для кастомных событий. нужно чтобы происходило отсечение всех событий
                    {// не только пришедших по счетчику(кастомные события могут не иметь понятия о фидерах - быть общими)
                        feedersForFiltering = _customFilteredFeeders;
                    }
                    // Unlike networks and channels, feeders need full coverage. With Feeders {1,
                    // 2}, a filter set {1} gives an intersection of 1, so the event passes, while
                    // {1, 2, 5} gives 2 and filters it.
                    if (feedersForFiltering.Intersect(pqEvent.Feeders).Count() == pqEvent.Feeders.Count)
                    {
                        return true;
                    }

                }

                if ((pqEvent.Networks == null || pqEvent.Networks.Count == 0) && (pqEvent.Feeders == null || pqEvent.Feeders.Count == 0) && FilterNotDefinedItems)
                {
                    return true;
                }


                if (pqEvent.Channels != null && _filteredChannels.Intersect(pqEvent.Channels).Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        #region ICloneable implementation

        public object Clone()
        {
            var clonedFilter = new EventVisualFilter(this);
            return clonedFilter;
        }

        #endregion
    }
}
