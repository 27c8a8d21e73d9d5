/*
 * Collects events for a chart per component, in ComponentEventsContainer objects keyed by
 * component ID, alongside the inherited map from server URL to component IDs. Components are
 * registered through SetURLAndComponents, SetEventsContainer or AddDataSourceItem. UpdateData then
 * fills only those registered containers from server responses, clearing them when a server or
 * component reports a bad status. GetAllEventsDataSourceList reads every container back as one
 * sequence, optionally narrowed to an IEEE 1668 type and aggregated. IsNeedFilterEvent applies the
 * per-component visual filter plus masking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.Data
{
    public class EventsChartDataSource : ChartDataSourceBase
    {
        /// <summary>
        /// Maps component ID to that component's events container. The adding methods also register
        /// the ID under its server URL in the inherited _serversURLsAndComponentsIDsMap, which
        /// UpdateData uses to find containers to clear.
        /// </summary>
        private Dictionary<Guid, ComponentEventsContainer> _componentIDToEventsDataSourceMap;

        /// <summary>
        /// Selected feeder IDs keyed by template Guid; the copy constructor copies each set and
        /// keeps null sets as null.
        /// </summary>
        public Dictionary<Guid, HashSet<uint>> ComponentSelectedFeedersByTemplate { get; set; } = new Dictionary<Guid, HashSet<uint>>();
        /// <summary>
        /// The copy constructor gives each copy a new list with the same column names.
        /// </summary>
        public List<string> ColumnsToDisplay { get; set; } = new List<string>();

        /// <summary>
        /// All four event kinds are requested by default.
        /// </summary>
        public EventsChartDataSource(ChartDisplayType type)
            : base(type)
        {
            _componentIDToEventsDataSourceMap = new Dictionary<Guid, ComponentEventsContainer>();
            GetSystemEvents = true;
            GetPQEvents = true;
            GetIOEvents = true;
            GetCustomEvents = true;
            ColumnsToDisplay = new List<string>();
        }

        public EventsChartDataSource(ChartDisplayType type, Dictionary<Guid, HashSet<uint>> selectedFeedersByTemplate)
            : base(type)
        {
            _componentIDToEventsDataSourceMap = new Dictionary<Guid, ComponentEventsContainer>();
            GetSystemEvents = true;
            GetPQEvents = true;
            GetIOEvents = true;
            GetCustomEvents = true;
            ColumnsToDisplay = new List<string>();
            // A non-null dictionary is kept by reference, so later changes made through the
            // caller's dictionary show up here; null falls back to an empty dictionary.
            if (selectedFeedersByTemplate != null)
            {
                ComponentSelectedFeedersByTemplate = selectedFeedersByTemplate;
                return;
            }
            ComponentSelectedFeedersByTemplate = new Dictionary<Guid, HashSet<uint>>();
        }

        /// <summary>
        /// The base part is copied by the base copy constructor first; the four event-kind flags
        /// are plain values.
        /// </summary>
        protected EventsChartDataSource(EventsChartDataSource other)
            : base(other)
        {
            GetSystemEvents = other.GetSystemEvents;
            GetPQEvents = other.GetPQEvents;
            GetIOEvents = other.GetIOEvents;
            GetCustomEvents = other.GetCustomEvents;
            // The copy gets its own column list and selected feeders taken from the source.
            ColumnsToDisplay = other.ColumnsToDisplay != null ? new List<string>(other.ColumnsToDisplay) : new List<string>();
            ComponentSelectedFeedersByTemplate = other.ComponentSelectedFeedersByTemplate != null
                ? other.ComponentSelectedFeedersByTemplate.ToDictionary(p => p.Key, p => p.Value != null ? new HashSet<uint>(p.Value) : null)
                : new Dictionary<Guid, HashSet<uint>>();
            _componentIDToEventsDataSourceMap = new Dictionary<Guid, ComponentEventsContainer>();
            // Clone _componentIDToEventsDataSourceMap ...
            if (other._componentIDToEventsDataSourceMap != null && other._componentIDToEventsDataSourceMap.Count > 0)
            {
                foreach (var componentID in other._componentIDToEventsDataSourceMap.Keys)
                {
                    // Each container goes into the new dictionary under the same key as the result
                    // of its own Clone. Because the dictionary is separate, adding or removing
                    // components on one copy leaves the other's map unchanged.
                    var componentEventsContainer = (ComponentEventsContainer)other._componentIDToEventsDataSourceMap[componentID].Clone();
                    _componentIDToEventsDataSourceMap.Add(componentID, componentEventsContainer);
                }
            }
        }

        public bool GetSystemEvents { get; set; }
        /// <summary>
        /// Flags for which event kinds to request; this class sets and copies them but does not
        /// read them itself.
        /// </summary>
        public bool GetPQEvents { get; set; }
        public bool GetIOEvents { get; set; }
        public bool GetCustomEvents { get; set; }

        /// <summary>
        /// GetAllEventsDataSourceList narrows by IEEE 1668 type only when this is non-null and its
        /// chart type is IEEE1668.
        /// </summary>
        public ScatterEventsChartSettings ScatterEventsChartSettings { get; set; }

        /// <summary>
        /// Always reports non-empty, whatever the containers hold.
        /// </summary>
        public override bool IsEmpty()
        {
            return false;
        }

        public bool TryGetEventsContainer(Guid compID, out ComponentEventsContainer eventsContainer)
        {
            return _componentIDToEventsDataSourceMap.TryGetValue(compID, out eventsContainer);
        }

        /// <summary>
        /// Replaces any container already stored for the same component ID and registers that ID
        /// under the container's server URL, creating the URL's set on first use.
        /// </summary>
        public void SetEventsContainer(ComponentEventsContainer eventsContainer)
        {
            _componentIDToEventsDataSourceMap[eventsContainer.ComponentID] = eventsContainer;

            if (!_serversURLsAndComponentsIDsMap.ContainsKey(eventsContainer.ServerURL))
            {
                _serversURLsAndComponentsIDsMap[eventsContainer.ServerURL] = new HashSet<Guid>() { eventsContainer.ComponentID };
                return;
            }

            // A URL already present just gains the ID, and the HashSet ignores it if it is already
            // listed.
            _serversURLsAndComponentsIDsMap[eventsContainer.ServerURL].Add(eventsContainer.ComponentID);
        }

        /// <summary>
        /// Builds a lazily concatenated sequence over every container's list and skips containers
        /// that return null. The IEEE 1668 narrowing runs per component, before concatenation.
        /// </summary>
        public IEnumerable<EventDataSource> GetAllEventsDataSourceList()
        {
            var result = new List<EventDataSource>() as IEnumerable<EventDataSource>;

            foreach (var compID in _componentIDToEventsDataSourceMap.Keys)
            {
                var compData = _componentIDToEventsDataSourceMap[compID].GetEventsDataSourceList();
                if (compData != null)
                {
                    if (ScatterEventsChartSettings != null && ScatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.IEEE1668)
                        compData = GetFilteredIEEE1668EventsByType(compData);
                }
                if (compData != null)
                    result = result.Concat(compData);
            }

            // Aggregation runs once over the combined events of all components.
            if (ChartDisplaySettings.IsPQEventsAggregated)
                result = InvestigationUtils.AggregatePQEvents(result, PQZTimeSpan.Zero);

            return result;
        }
        /// <summary>
        /// Sorts PQ events into three lists by how many phases or line pairs they name, then
        /// returns the list chosen by IEEE1668Type. Without a type set, the input passes through
        /// unchanged; otherwise events that are not PQEvent are dropped.
        /// </summary>
        private IEnumerable<EventDataSource> GetFilteredIEEE1668EventsByType(IEnumerable<EventDataSource> compEventsDataSourceList)
        {
            if (!ScatterEventsChartSettings.IEEE1668Type.HasValue)
                return compEventsDataSourceList;

            // Starts as an empty list, so an exception caught below or a type outside Type1–Type3
            // returns no events.
            IEnumerable<EventDataSource> resultEventsList = new List<EventDataSource>();
            try
            {
                var resultEventsListType1 = new List<EventDataSource>();
                var resultEventsListType2 = new List<EventDataSource>();
                var resultEventsListType3 = new List<EventDataSource>();
                foreach (var eventDataSource in compEventsDataSourceList)
                {
                    var pqEventData = eventDataSource.Event as PQEvent;
                    if (pqEventData != null)
                    {
                        // For phases PH1, PH2 and PH3: all three go to Type3, exactly one goes to
                        // Type1 and two go to Type2, while none of them adds nothing from this
                        // group.
                        if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) && pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) && pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            resultEventsListType3.Add(eventDataSource);
                        else
                        {
                            // When not all three are present, the first phase present picks the
                            // branch and the other two decide between Type1 and Type2. For
                            // example, {PH1, PH3} enters the PH1 branch, finds PH3 and goes to
                            // Type2.
                            if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                            else if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                            else if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                        }
                        // The line pairs PH12, PH23 and PH31 follow the same rule independently of
                        // the phase result above, so one event may be added by both groups.
                        if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) && pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) && pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            resultEventsListType3.Add(eventDataSource);
                        else
                        {
                            if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                            else if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                            else if (pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            {
                                if (!pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) && !pqEventData.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                                    resultEventsListType1.Add(eventDataSource);
                                else
                                    resultEventsListType2.Add(eventDataSource);
                            }
                        }
                    }
                }

                switch (ScatterEventsChartSettings.IEEE1668Type)
                {
                    case FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events.IEEE1668Type.Type1:
                        resultEventsList = resultEventsListType1;
                        break;
                    case FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events.IEEE1668Type.Type2:
                        resultEventsList = resultEventsListType2;
                        break;
                    case FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events.IEEE1668Type.Type3:
                        resultEventsList = resultEventsListType3;
                        break;
                }
            }
            catch
            { }

            return resultEventsList;
        }

        /// <summary>
        /// Each tuple holds a server URL in Item1 and a component ID in Item2. Re-sending a pair
        /// already present changes nothing, since the set ignores the duplicate and the container
        /// check skips it.
        /// </summary>
        public void SetURLAndComponents(HashSet<Tuple<string, Guid>> selectedComponents)
        {
            foreach (var item in selectedComponents)
            {
                // => Add url-componentIDs item
                HashSet<Guid> componentsInURLSet;
                if (_serversURLsAndComponentsIDsMap.TryGetValue(item.Item1, out componentsInURLSet))
                {
                    componentsInURLSet.Add(item.Item2);
                    if (!_componentIDToEventsDataSourceMap.ContainsKey(item.Item2))
                        _componentIDToEventsDataSourceMap[item.Item2] = new ComponentEventsContainer(item.Item1, item.Item2, null, null);
                }
                else
                {
                    componentsInURLSet = new HashSet<Guid>();
                    componentsInURLSet.Add(item.Item2);
                    _serversURLsAndComponentsIDsMap[item.Item1] = componentsInURLSet;
                    // An empty container is created for the component of a new server URL; a further
                    // component on an already known server gets one above if it has none yet.
                    _componentIDToEventsDataSourceMap[item.Item2] = new ComponentEventsContainer(item.Item1, item.Item2, null, null);
                }
            }
        }

        /// <summary>
        /// Components without a container skip the visual filter. Masking is checked only when the
        /// filter did not already exclude the event, so with hideMaskedEvents false a masked event
        /// is returned as not filtered unless the component filter catches it.
        /// </summary>
        public bool IsNeedFilterEvent(EventDataSource eventDataSource, bool hideMaskedEvents)
        {
            bool result = false;
            ComponentEventsContainer container;
            if (TryGetEventsContainer(eventDataSource.ComponentID, out container))
            {
                result = container.EventFilter.IsNeedFilterEvent(eventDataSource);
            }

            if (!result && hideMaskedEvents)
            {
                result = eventDataSource.Event.IsMask;
            }

            return result;
        }

        #region IDataSource implementation

        /// <summary>
        /// Items that are not EventDataSource are ignored. The event joins its component's
        /// container, or starts a new container holding just this event, and then the component ID
        /// is registered under the event's server URL.
        /// </summary>
        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            var eventDataSourceItem = dataSourceItem as EventDataSource;
            if (eventDataSourceItem == null) return;

            ComponentEventsContainer componentEventsContainer;
            if (_componentIDToEventsDataSourceMap.TryGetValue(eventDataSourceItem.ComponentID, out componentEventsContainer))
            {
                componentEventsContainer.AddEventDataSource(eventDataSourceItem);
            }
            else
            {
                var eventsDataSourceList = new List<EventDataSource> { eventDataSourceItem };
                _componentIDToEventsDataSourceMap[eventDataSourceItem.ComponentID] = new ComponentEventsContainer(eventDataSourceItem.ServerURL, eventDataSourceItem.ComponentID, null, eventsDataSourceList);
            }

            if (!_serversURLsAndComponentsIDsMap.ContainsKey(eventDataSourceItem.ServerURL))
            {
                _serversURLsAndComponentsIDsMap[eventDataSourceItem.ServerURL] = new HashSet<Guid>() { eventDataSourceItem.ComponentID };
                return;
            }

            _serversURLsAndComponentsIDsMap[eventDataSourceItem.ServerURL].Add(eventDataSourceItem.ComponentID);
        }

        /// <summary>
        /// Only the events map is touched; the component stays listed under its server URL.
        /// </summary>
        public override void RemoveDataSourceItem(IDataSourceBase dataSourceItem)
        {
            var eventDataSourceItem = dataSourceItem as EventDataSource;
            if (eventDataSourceItem == null)
                return;

            ComponentEventsContainer componentEventsContainer;
            if (_componentIDToEventsDataSourceMap.TryGetValue(eventDataSourceItem.ComponentID, out componentEventsContainer))
            {
                componentEventsContainer.RemoveEventDataSource(eventDataSourceItem);

                // An emptied container is removed, so GetAllEventsDataSourceList and UpdateData no
                // longer see the component until it is added again.
                if (componentEventsContainer.Count() == 0)
                {
                    _componentIDToEventsDataSourceMap.Remove(eventDataSourceItem.ComponentID);
                }
            }
        }

        public override object Clone()
        {
            var clonedDataSource = new EventsChartDataSource(this);
            return clonedDataSource;
        }

        #endregion

        #region IPQAdvancedChartDataSource implementation

        public void UpdateTotal()
        {
            foreach (var compData in _componentIDToEventsDataSourceMap.Values)
            {
                compData.UpdateTotal();
            }
        }

        /// <summary>
        /// Updates the component events data source
        /// </summary>
        /// <param name="data">The array with components events data</param>
        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            // A server with a non-OK status clears every registered container under its URL, and
            // its payload is skipped. Components in an OK payload without a registered container
            // are ignored, so a component must be registered first to receive data.
            foreach (var serverData in data)
            {
                if (serverData.Status != PQZStatus.OK)
                {
                    HashSet<Guid> serverComponents;
                    if (TryGetServerComponents(serverData.Key, out serverComponents))
                    {
                        foreach (var compGuid in serverComponents)
                        {
                            ComponentEventsContainer eventsContainer;
                            if (TryGetEventsContainer(compGuid, out eventsContainer))
                            {
                                // Clearing rather than removing keeps the component registered, so
                                // the next good response can refill it.
                                eventsContainer.ClearContainer();
                            }
                        }
                    }
                    continue;
                }

                foreach (var compData in serverData.Configuration)
                {
                    ComponentEventsContainer eventsContainer;
                    if (TryGetEventsContainer(compData.Key, out eventsContainer))
                    {
                        UpdateComponent(eventsContainer, compData);
                    }
                }
            }
        }

        /// <summary>
        /// The container is cleared before SetData, so the new list replaces the old events instead
        /// of adding to them. Each event is wrapped with the container's URL and component ID.
        /// </summary>
        protected void UpdateComponent(ComponentEventsContainer eventsContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentEventsData eventsData;
            if (!ValidateData(eventsContainer, compData, out eventsData))
                return;

            var eventsList = new List<EventDataSource>();
            foreach (var eventData in eventsData.EventsContainer)
            {
                var eventDataSource = new EventDataSource(eventsContainer.ServerURL, eventsContainer.ComponentID, eventData);
                eventsList.Add(eventDataSource);
            }

            eventsContainer.ClearContainer();
            eventsContainer.SetData(eventsList, eventsData.TotalEventsNumber);
            // Status becomes OK only after the new data is stored; ValidateData sets it on the
            // failure paths.
            eventsContainer.Status = PQZStatus.OK;
        }

        /// <summary>
        /// Returns false on any failed check and clears the container each time. Null compData
        /// stops at once with NullData. The later checks all run and each overwrites Status, so the
        /// last failing one wins: a null Configuration also fails the cast and ends as InvalidData,
        /// while a non-OK status with a valid ComponentEventsData keeps the reported status.
        /// </summary>
        private bool ValidateData(ComponentEventsContainer eventsContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentEventsData eventsData)
        {
            var result = true;
            eventsData = null;
            if (compData == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = PQZStatus.NullData;
                result = false;
                return result;
            }

            if (compData.Status != PQZStatus.OK)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = compData.Status;
                result = false;
            }

            if (compData.Configuration == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = PQZStatus.NullData;
                result = false;
            }

            eventsData = compData.Configuration as ComponentEventsData;
            if (eventsData == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = PQZStatus.InvalidData;
                result = false;
            }
            return result;
        }
        #endregion
    }
}
