/*
 * Collects the event series of a scatter-events chart in two maps keyed by component ID: one holds
 * each component's main series, the other holds per-feeder sub-series keyed by feeder number.
 * Series enter through AddDataSourceItem or SetEventsContainer, which also record the component
 * under its server URL in the inherited server map, and leave through RemoveDataSourceItem.
 * UpdateData takes configuration results grouped by server and component, fills or clears each
 * registered main series through ValidateData and UpdateComponent, then builds feeder sub-series
 * from the component's electrical map. Readers pull events back out, optionally narrowed by IEEE
 * 1668 phase-count type and aggregated, while the settings object decides which event classes the
 * chart needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using TelroLor;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Holds all the needed data for building ScatterEvents chart
    /// </summary>
    public class ScatterEventsChartDataSource : ChartDataSourceBase
    {
        #region Data Members

        /// <summary>
        /// Maps between series ID (GUID) and alert series data source
        /// <para>This map includes only the data source for series that are not for feeders</para>
        /// </summary>
        private Dictionary<Guid, EventsSeriesDataSource> _componentIDToEventsSeriesDataSourceMap;

        /// <summary>
        /// Maps between series ID (GUID) and its feeders' data source
        /// </summary>
        private Dictionary<Guid, Dictionary<uint, EventsSeriesDataSource>> _componentIDToEventsSeriesAndFeedersDataSourceMap;

        #endregion        

        #region Properties

        /// <summary>
        /// The copy constructor carries this name over only when it is non-empty, which leaves a
        /// copy with the same empty-string default otherwise.
        /// </summary>
        public string CustomName { get; set; } = string.Empty;

        /// <summary>
        /// The error message that will be displayed in the chart's status bar
        /// </summary>
        public string ErrorMessageInStatusBar { get; set; } = string.Empty;

        #endregion

        #region Constructors/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">The type of the series, Events or Alerts</param>
        public ScatterEventsChartDataSource(ChartDisplayType type, ScatterEventsChartSettings scatterEventsChartSettings)
            : base(type)
        {
            // Both maps start empty, so IsEmpty reports true until a main series is added.
            ScatterEventsChartSettings = scatterEventsChartSettings;
            _componentIDToEventsSeriesDataSourceMap = new Dictionary<Guid, EventsSeriesDataSource>();
            _componentIDToEventsSeriesAndFeedersDataSourceMap = new Dictionary<Guid, Dictionary<uint, EventsSeriesDataSource>>();
        }

        /// <summary>
        /// A copy constructor
        /// </summary>
        /// <param name="other">An other object from which to copy the data from</param>
        protected ScatterEventsChartDataSource(ScatterEventsChartDataSource other)
            : base(other)
        {
            // Settings are cloned rather than shared, so changing the copy's chart type or
            // IEEE1668 filter does not affect the source.
            ScatterEventsChartSettings = (ScatterEventsChartSettings)other.ScatterEventsChartSettings.Clone();

            // Fresh maps are created even when the source maps are empty, so every later lookup
            // can assume they exist.
            _componentIDToEventsSeriesDataSourceMap = new Dictionary<Guid, EventsSeriesDataSource>();
            _componentIDToEventsSeriesAndFeedersDataSourceMap = new Dictionary<Guid, Dictionary<uint, EventsSeriesDataSource>>();

            // Feeder sub-series are copied one level at a time: a new inner dictionary per
            // component, holding a Clone of each feeder's series under the same feeder number.
            if (other._componentIDToEventsSeriesAndFeedersDataSourceMap != null && other._componentIDToEventsSeriesAndFeedersDataSourceMap.Count > 0)
            {
                foreach (Guid key in other._componentIDToEventsSeriesAndFeedersDataSourceMap.Keys)
                {
                    Dictionary<uint, EventsSeriesDataSource> feederMap = new Dictionary<uint, EventsSeriesDataSource>();
                    foreach (uint feeder in other._componentIDToEventsSeriesAndFeedersDataSourceMap[key].Keys)
                    {
                        // Each series is cloned, so the copy and the source never hold the same
                        // series object in their maps.
                        EventsSeriesDataSource eventsSeriesClone = (EventsSeriesDataSource)other._componentIDToEventsSeriesAndFeedersDataSourceMap[key][feeder].Clone();
                        feederMap.Add(feeder, eventsSeriesClone);
                    }
                    _componentIDToEventsSeriesAndFeedersDataSourceMap.Add(key, feederMap);
                }
            }
            // Main series are cloned the same way under the same component IDs. The inherited
            // server map is not touched here; the base copy constructor handles whatever it
            // copies.
            if (other._componentIDToEventsSeriesDataSourceMap != null && other._componentIDToEventsSeriesDataSourceMap.Count != 0)
            {
                foreach (Guid key in other._componentIDToEventsSeriesDataSourceMap.Keys)
                {
                    EventsSeriesDataSource eventsSeriesClone = (EventsSeriesDataSource)other._componentIDToEventsSeriesDataSourceMap[key].Clone();
                    _componentIDToEventsSeriesDataSourceMap.Add(key, eventsSeriesClone);
                }
            }
            // ErrorMessageInStatusBar is not copied, so a clone always starts with an empty
            // status-bar message.
            if (!string.IsNullOrEmpty(other.CustomName))
            {
                CustomName = other.CustomName;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Drives GetScatterEventsRequiredEventClasses and the IEEE1668 filtering in
        /// GetAllEventsDataSourceList; both check it for null and then act as if no settings apply.
        /// </summary>
        public ScatterEventsChartSettings ScatterEventsChartSettings { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Only the main-series map is counted, so a source holding feeder sub-series but no main
        /// series still reports empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return _componentIDToEventsSeriesDataSourceMap.Count == 0;
        }

        /// <summary>
        /// Returns the event classes to request for the chart's scatter type. The result is empty
        /// when the chart is not a scatter-event chart, when there are no settings, or when the
        /// type matches no case.
        /// </summary>
        public IEnumerable<EventClass> GetScatterEventsRequiredEventClasses()
        {            
            List<EventClass> eventClasses = new List<EventClass>();

            // The empty list returned here is a new instance, so callers may add to it without
            // affecting anything stored here.
            if (ChartType != ChartDisplayType.ScatterEvent || ScatterEventsChartSettings == null)
            {
                return eventClasses;
            }

            switch (ScatterEventsChartSettings.ScatterEventChartType)
            {
                // ITIC and both SEMI F47 variants need three classes: the SarEvent class plus dip
                // and swell classifications.
                case ScatterEventChartTypeEnum.ITIC:
                case ScatterEventChartTypeEnum.SemiF47CbemaViolations:
                case ScatterEventChartTypeEnum.SemiF47CurveViolations:
                    eventClasses.Add(EventClass.SarEvent);
                    eventClasses.Add(EventClass.EVENT_CLASSIFICATION_DIP);
                    eventClasses.Add(EventClass.EVENT_CLASSIFICATION_SWELL);
                    break;
                // The IEEE 1668 and IEEE 1159 types need only the SarEvent class.
                case ScatterEventChartTypeEnum.IEEE1668:
                case ScatterEventChartTypeEnum.IEEE1159:
                    eventClasses.Add(EventClass.SarEvent);
                    break;
                // For CUSTOM, the classes come straight from the settings, so the user's chosen
                // list decides what is requested.
                case ScatterEventChartTypeEnum.CUSTOM:
                    eventClasses.AddRange(ScatterEventsChartSettings.CustomScatterEventsClasses);
                    break;
                // Any other chart type falls through to an empty list.
                default:
                    break;
            }

            return eventClasses;
        }
        /// <summary>
        /// Gets events series object
        /// </summary>
        /// <param name="compID">components Id</param>
        /// <param name="eventsSeries">An out parameter that return the container</param>
        /// <returns>True if value found for given alias, otherwise false.</returns>
        public bool TryGetEventsContainer(Guid compID, out EventsSeriesDataSource eventsSeries)
        {
            // Looks up main series only; feeder sub-series need the overload that also takes a
            // feeder number.
            return _componentIDToEventsSeriesDataSourceMap.TryGetValue(compID, out eventsSeries);
        }

        /// <summary>
        /// Gets events series object
        /// </summary>
        /// <param name="compID">components Id</param>
        /// <param name="eventsSeries">An out parameter that return the container</param>
        /// <returns>True if value found for given alias, otherwise false.</returns>
        public bool TryGetEventsContainer(Guid compID, uint feeder, out EventsSeriesDataSource eventsSeries)
        {
            // The out value is set to null first, so callers get null both when the component is
            // missing and when the feeder is missing.
            eventsSeries = null;
            // Without this check, the indexer on the next line would throw KeyNotFoundException
            // for an unknown component.
            if (!_componentIDToEventsSeriesAndFeedersDataSourceMap.ContainsKey(compID))
            {
                return false;
            }
            // Example: if component A has feeders 1 and 2, asking for feeder 3 returns false with
            // a null series, and asking for feeder 2 returns that sub-series.
            return _componentIDToEventsSeriesAndFeedersDataSourceMap[compID].TryGetValue(feeder, out eventsSeries);
        }
        /// <summary>
        /// Checks if eventsseries object exist for specified component.
        /// </summary>
        /// <param name="compID">components Id</param>
        /// <returns>True if exist, other wise false.</returns>
        public bool IsComponentExist(Guid compID)
        {
            // Checks only the main-series map, so a component that has only feeder sub-series
            // reports as not existing.
            if (_componentIDToEventsSeriesDataSourceMap.ContainsKey(compID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps between ID and alert events series
        /// </summary>
        /// <param name="eventsSeries">Events series object</param>
        public void SetEventsContainer(EventsSeriesDataSource eventsSeries)
        {
            // Feeder series go into the nested map under component ID and then feeder number. Any
            // other series replaces the component's entry in the main map.
            if (eventsSeries.IsFeederSeries)
            {
                // When the component already has feeders, a new feeder number is stored, while a
                // feeder number that is already present keeps its existing series.
                if (_componentIDToEventsSeriesAndFeedersDataSourceMap.ContainsKey(eventsSeries.ComponentID))
                {
                    if (_componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID].ContainsKey(eventsSeries.Feeder))
                    {
                        if (!_componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID].ContainsKey(eventsSeries.Feeder))
                        {
                            _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID].Add(eventsSeries.Feeder, eventsSeries);
                        }
                    }
                    else
                    {
                        // Stores the series under a feeder number the component did not yet have.
                        _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID][eventsSeries.Feeder] = eventsSeries;
                    }
                }
                else
                {
                    // First feeder for this component: a new inner dictionary is created holding
                    // just this feeder.
                    _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID] = new Dictionary<uint, EventsSeriesDataSource>() { { eventsSeries.Feeder, eventsSeries } };
                }
            }
            else
            {
                // Indexer assignment both adds a new entry and overwrites an existing one, so the
                // latest main series for a component wins.
                _componentIDToEventsSeriesDataSourceMap[eventsSeries.ComponentID] = eventsSeries;
            }

            // Also map between the the series server URL and its ID.
            // If the server has yet to be in the map - map it, otherwise add the ID to its IDs set:
            if (!_serversURLsAndComponentsIDsMap.ContainsKey(eventsSeries.ServerURL))
            {
                // The server URL is the key in the inherited map, and each URL holds the set of
                // component IDs registered from that server. UpdateData later reads that set
                // through TryGetServerComponents.
                _serversURLsAndComponentsIDsMap[eventsSeries.ServerURL] = new HashSet<Guid> { eventsSeries.ComponentID };
            }
            else
            {
                // The set is a HashSet, so registering the same component twice, for example a
                // main series and then its feeders, keeps one ID.
                _serversURLsAndComponentsIDsMap[eventsSeries.ServerURL].Add(eventsSeries.ComponentID);
            }
        }

        /// <summary>
        /// Get all the alerts series data sources.
        /// </summary>
        /// <returns>>All alerts series data sources in a container</returns>
        public IEnumerable<EventsSeriesDataSource> GetEventsSeriesValues()
        {
            // ToList returns a snapshot, so callers can enumerate it while series are added or
            // removed here.
            if (_componentIDToEventsSeriesDataSourceMap != null)
            {
                return _componentIDToEventsSeriesDataSourceMap.Values.ToList();
            }
            else
            {
                return new List<EventsSeriesDataSource>();
            }

        }

        /// <summary>
        /// Gets SeriesDataSources of the feeders.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<EventsSeriesDataSource> GetEventsSeriesValuesByFeeders()
        {
            // Unlike GetEventsSeriesValues, the result here is a lazy SelectMany over the live
            // dictionaries. Enumerating it after the maps change shows the new contents, and
            // changing the maps during enumeration makes the dictionary enumerator throw.
            if (_componentIDToEventsSeriesAndFeedersDataSourceMap != null && _componentIDToEventsSeriesAndFeedersDataSourceMap.Values.Count > 0)
            {
                // Flattens all components' feeders into one sequence, grouped by component in
                // dictionary order.
                return _componentIDToEventsSeriesAndFeedersDataSourceMap.Values.SelectMany(x => x.Values);
            }
            else
            {
                return new List<EventsSeriesDataSource>();
            }
        }

        /// <summary>
        /// Gets events chart feeders containar.
        /// </summary>
        /// <param name="comID">Component id</param>
        /// <returns>Returns IEnumerable of <see cref="EventsSeriesDataSource"/></returns>
        public IEnumerable<EventsSeriesDataSource> GetEventsSeriesFeedersByCompenentID(Guid comID)
        {
            // Returns the component's live value collection, not a copy. An unknown component, or
            // one with no feeders, gets a new empty list instead.
            if (_componentIDToEventsSeriesAndFeedersDataSourceMap != null &&
                _componentIDToEventsSeriesAndFeedersDataSourceMap.ContainsKey(comID) &&
                _componentIDToEventsSeriesAndFeedersDataSourceMap[comID].Values.Count > 0)
            {
                return _componentIDToEventsSeriesAndFeedersDataSourceMap[comID].Values;
            }
            else
            {
                return new List<EventsSeriesDataSource>();
            }
        }


        /// <summary>
        /// Gets all events of the feeders.
        /// </summary>
        /// <param name="id">Component id.</param>
        /// <returns>Dictionary contains feeders event list.</returns>
        public Dictionary<uint, IEnumerable<EventDataSource>> GetFeederToEvetsByComponent(Guid id)
        {
            // Reads the component's main series, not the feeder map, and asks that series to group
            // its own events by feeder number.
            EventsSeriesDataSource componentEventsSeries = null;

            if (_componentIDToEventsSeriesDataSourceMap != null &&
                _componentIDToEventsSeriesDataSourceMap.TryGetValue(id, out componentEventsSeries) &&
                componentEventsSeries != null)
            {
                Dictionary<uint, IEnumerable<EventDataSource>> feederToEvents = componentEventsSeries.GetEventsDataSourceListByFeeder();
                // An empty grouping falls through to the new dictionary below, so the caller never
                // receives the series' own empty instance.
                if (feederToEvents.Count > 0)
                {
                    return feederToEvents;
                }
            }

            // Also returned when the component has no main series, or when its map entry holds
            // null.
            return new Dictionary<uint, IEnumerable<EventDataSource>>();

        }

        /// <summary>
        /// Gets all events from al series.
        /// </summary>
        /// <returns>Collection containing all events.</returns>
        public IEnumerable<EventDataSource> GetAllEventsDataSourceList()
        {
            // Starts as an empty list and grows lazily through Concat, so nothing is materialised
            // until the caller enumerates the result.
            IEnumerable<EventDataSource> allEventsDataSources = new List<EventDataSource>();

            // Only main series contribute; feeder sub-series are not read here.
            foreach (Guid id in _componentIDToEventsSeriesDataSourceMap.Keys)
            {
                IEnumerable<EventDataSource> compEventsDataSourceList = _componentIDToEventsSeriesDataSourceMap[id].GetEventsDataSourceList();
                // A series that returns a null list is skipped, but the aggregation step below
                // still runs for that component.
                if (compEventsDataSourceList != null)
                {
                    // The IEEE1668 filter applies only when the chart type is IEEE1668. Other
                    // chart types pass every event through unchanged.
                    if (ScatterEventsChartSettings != null && ScatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.IEEE1668)
                    {
                        compEventsDataSourceList = GetFilteredIEEE1668EventsByType(compEventsDataSourceList);
                    }
                    allEventsDataSources = allEventsDataSources.Concat(compEventsDataSourceList);
                }

                // With aggregation on, the accumulated sequence is passed to AggregatePQEvents
                // with a zero time span. This happens after each component's events are appended,
                // so it is applied to the running total once per component.
                if (ChartDisplaySettings.IsPQEventsAggregated)
                {
                    allEventsDataSources = InvestigationUtils.AggregatePQEvents(allEventsDataSources, PQZTimeSpan.Zero);
                }
            }

            return allEventsDataSources;
        }

        /// <summary>
        /// Gets filtered IEEE1668 events from all the events.
        /// </summary>
        /// <param name="compEventsDataSourceList"><see cref="IEnumerable{EventDataSource}"/> of IEEE1668 events to be filtered</param>
        /// <returns><see cref="IEnumerable{EventDataSource}"/> contains all type of filtered IEEE1668 events.</returns>
        private IEnumerable<EventDataSource> GetFilteredIEEE1668EventsByType(IEnumerable<EventDataSource> compEventsDataSourceList)
        {
            // A null IEEE1668Type means no type filter, and the list is returned unchanged.
            if (ScatterEventsChartSettings.IEEE1668Type == null)
            {
                return compEventsDataSourceList;
            }

            // Remains the empty result when an exception occurs or when IEEE1668Type matches none
            // of the three cases.
            IEnumerable<EventDataSource> filteredEvents = new List<EventDataSource>();

            // Any exception during classification is swallowed, and the method returns the empty
            // list set above.
            try
            {
                List<EventDataSource> type1Events = new List<EventDataSource>();
                List<EventDataSource> type2Events = new List<EventDataSource>();
                List<EventDataSource> type3Events = new List<EventDataSource>();

                // Sorts each event into one of three lists by how many voltage phases it names.
                // All three gives type 3, exactly two gives type 2, and one gives type 1. Events
                // that are not PQEvent are dropped.
                foreach (EventDataSource eventDataSource in compEventsDataSourceList)
                {
                    // A failed cast yields null, and the null check skips that event without
                    // affecting the others.
                    PQEvent currentEvent = eventDataSource.Event as PQEvent;

                    if (currentEvent != null)
                    {
                        // Example: an event naming PH1, PH2 and PH3 goes to type 3. PH1 with PH3
                        // fails this test, takes the PH1 branch, finds PH3 and goes to type 2. PH2
                        // alone goes to type 1.
                        if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                        {
                            type3Events.Add(eventDataSource);
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1))
                        {
                            // Reached only when not all three phases are present, so finding one
                            // more phase here means exactly two phases.
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }

                        // Line-to-line phases (PH12, PH23, PH31) go through the same three-way
                        // test. It runs separately from the single-phase test above, so an event
                        // naming both kinds of phases is added once by each test.
                        if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                        {
                            type3Events.Add(eventDataSource);
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                            {
                                type2Events.Add(eventDataSource);
                            }
                            else
                            {
                                type1Events.Add(eventDataSource);
                            }
                        }
                    }
                }

                // Only the list matching the configured type is returned; the other two are
                // discarded.
                switch (ScatterEventsChartSettings.IEEE1668Type)
                {
                    case IEEE1668Type.Type1:
                        filteredEvents = type1Events;
                        break;
                    case IEEE1668Type.Type2:
                        filteredEvents = type2Events;
                        break;
                    case IEEE1668Type.Type3:
                        filteredEvents = type3Events;
                        break;
                }
            }
            catch
            {
            }

            // Returns a List, so callers get a materialised result that later changes to the
            // source do not affect.
            return filteredEvents;
        }

        /// <summary>
        /// Gets filtered IEEE1668 events from all the events.
        /// </summary>
        /// <param name="eventsDataSourc"><see cref="EventsContainer"/> of IEEE1668 events to be filtered</param>
        /// <param name="type"> <see cref="IEEE1668Type"/> Filter type</param>
        /// <returns><see cref="EventsContainer"/> contains all type of filtered IEEE1668 events.</returns>
        public static EventsContainer GetFilteredIEEE1668EventsByType(EventsContainer eventsDataSourc, IEEE1668Type? type)
        {
            // Static counterpart of the instance filter, working on an EventsContainer and taking
            // the type as a parameter instead of reading settings. A null type returns the same
            // container object unchanged.
            if (type == null)
            {
                return eventsDataSourc;
            }

            // A new empty container is the result if an exception occurs or the type matches no
            // case.
            EventsContainer filteredEvents = new EventsContainer();

            try
            {
                EventsContainer type1Events = new EventsContainer();
                EventsContainer type2Events = new EventsContainer();
                EventsContainer type3Events = new EventsContainer();

                // Same phase-count rules as the instance method: all three named phases give type
                // 3, exactly two give type 2, one gives type 1. Non-PQEvent entries are skipped.
                foreach (EventBase eventDataSource in eventsDataSourc)
                {
                    PQEvent currentEvent = eventDataSource as PQEvent;

                    if (currentEvent != null)
                    {
                        // Example: a PQEvent naming only PH3 misses the PH1 and PH2 branches,
                        // reaches the PH3 branch, finds neither other phase and lands in type 1.
                        if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                        {
                            type3Events.AddEvent(eventDataSource);
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH3))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH1) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH2))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }

                        // The line-to-line test is separate from the single-phase test, so an
                        // event can be added to a container once by each test.
                        if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) &&
                            currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                        {
                            type3Events.AddEvent(eventDataSource);
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }
                        else if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH31))
                        {
                            if (currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH12) ||
                                currentEvent.VoltagePhases.NamePhases.Contains(EventsPhasesEnum.PH23))
                            {
                                type2Events.AddEvent(eventDataSource);
                            }
                            else
                            {
                                type1Events.AddEvent(eventDataSource);
                            }
                        }
                    }
                }

                // The matching container is returned. The input container itself is returned only
                // for a null type, never after filtering.
                switch (type)
                {
                    case IEEE1668Type.Type1:
                        filteredEvents = type1Events;
                        break;
                    case IEEE1668Type.Type2:
                        filteredEvents = type2Events;
                        break;
                    case IEEE1668Type.Type3:
                        filteredEvents = type3Events;
                        break;
                }
            }
            catch
            {
            }

            // Filtering always produces a new container, so the caller's container is left as it
            // was.
            return filteredEvents;
        }
        /// <summary>
        /// Adds EventsSeriesDataSource to existing dictionaries according to EventsSeriesDataSource type.
        /// </summary>
        /// <param name="dataSourceItem"></param>
        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            // Items of any other type are ignored without error.
            EventsSeriesDataSource eventsSeries = dataSourceItem as EventsSeriesDataSource;
            if (eventsSeries == null)
            {
                return;
            }

            // Main series: whether or not the component already exists, the incoming series ends
            // up stored under its component ID.
            if (!eventsSeries.IsFeederSeries)
            {
                EventsSeriesDataSource existingEventsSeriesDataSource;
                // Replaces the existing main series outright; nothing from the previous series is
                // carried over.
                if (_componentIDToEventsSeriesDataSourceMap.TryGetValue(eventsSeries.ComponentID, out existingEventsSeriesDataSource))
                {
                    _componentIDToEventsSeriesDataSourceMap[eventsSeries.ComponentID] = eventsSeries;
                }
                else
                {
                    // GetEventsDataSourceList is called once on a newly added series before it is
                    // stored, and its result is discarded.
                    eventsSeries.GetEventsDataSourceList();
                    _componentIDToEventsSeriesDataSourceMap[eventsSeries.ComponentID] = eventsSeries;
                }
            }
            else if (_componentIDToEventsSeriesAndFeedersDataSourceMap.ContainsKey(eventsSeries.ComponentID))
            {
                EventsSeriesDataSource existingEventsSeriesDataSource;
                // An existing feeder entry is replaced by the incoming series itself.
                if (_componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID].TryGetValue(eventsSeries.Feeder, out existingEventsSeriesDataSource))
                {
                    _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID][eventsSeries.Feeder] = eventsSeries;
                }
                else
                {
                    // A feeder number new to a known component does not store the incoming series.
                    // It stores a new series built from its server URL, component ID, color,
                    // visibility, feeder flag and feeder number, with the name, filter and one
                    // other argument passed as null.
                    _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID][eventsSeries.Feeder] = new EventsSeriesDataSource(eventsSeries.ServerURL, eventsSeries.ComponentID, null, eventsSeries.Color, null,
                                                                        null, eventsSeries.IsVisible, eventsSeries.IsFeederSeries, eventsSeries.Feeder);
                }
            }
            else
            {
                // First feeder for the component: the incoming series is stored as is in a new
                // inner dictionary.
                _componentIDToEventsSeriesAndFeedersDataSourceMap[eventsSeries.ComponentID] = new Dictionary<uint, EventsSeriesDataSource>() { { eventsSeries.Feeder, eventsSeries } };
            }

            // Also map between the the series server URL and its ID.
            // If the server has yet to be in the map - map it, otherwise add the ID to its IDs set:
            if (!_serversURLsAndComponentsIDsMap.ContainsKey(eventsSeries.ServerURL))
            {
                // Same server bookkeeping as SetEventsContainer, so UpdateData can find this
                // component when its server reports an error.
                _serversURLsAndComponentsIDsMap[eventsSeries.ServerURL] = new HashSet<Guid> { eventsSeries.ComponentID };
            }
            else
            {
                _serversURLsAndComponentsIDsMap[eventsSeries.ServerURL].Add(eventsSeries.ComponentID);
            }
        }
        /// <summary>
        /// Removes EventsSeriesDataSource from existing dictionary according to EventsSeriesDataSource type.
        /// </summary>
        /// <param name="dataSourceItem"></param>
        public override void RemoveDataSourceItem(IDataSourceBase dataSourceItem)
        {
            // Removal goes by component ID only, so the feeder number and the feeder flag of the
            // item are not used.
            EventsSeriesDataSource eventsSeries = dataSourceItem as EventsSeriesDataSource;
            if (eventsSeries == null)
            {
                return;
            }

            // Removing a component's main series also removes all of its feeder sub-series below,
            // even when the item was a single feeder series.
            if (_componentIDToEventsSeriesDataSourceMap.ContainsKey(eventsSeries.ComponentID))
            {
                _componentIDToEventsSeriesDataSourceMap.Remove(eventsSeries.ComponentID);
            }
            // Dictionary.Remove on a missing key returns false without throwing, so these
            // ContainsKey checks only skip the call.
            if (_componentIDToEventsSeriesAndFeedersDataSourceMap != null && _componentIDToEventsSeriesAndFeedersDataSourceMap.ContainsKey(eventsSeries.ComponentID))
            {
                _componentIDToEventsSeriesAndFeedersDataSourceMap.Remove(eventsSeries.ComponentID);
            }

            // Also remove the series server URL from the map:
            if (_serversURLsAndComponentsIDsMap.ContainsKey(eventsSeries.ServerURL))
            {
                // Only this component's ID is removed. The server URL entry is removed once no
                // component IDs remain under it.
                _serversURLsAndComponentsIDsMap[eventsSeries.ServerURL].Remove(eventsSeries.ComponentID);
                // A server URL with an empty ID set is dropped, so TryGetServerComponents stops
                // finding that server.
                if (_serversURLsAndComponentsIDsMap[eventsSeries.ServerURL].Count == 0)
                {
                    _serversURLsAndComponentsIDsMap.Remove(eventsSeries.ServerURL);
                }
            }
        }

        #region IClonable

        /// <summary>
        /// Exports data source object
        /// </summary>
        /// <returns>New data source object</returns>
        public override object Clone()
        {
            // Delegates to the copy constructor, so the clone gets cloned settings and cloned
            // series in new maps.
            return new ScatterEventsChartDataSource(this);
        }

        #endregion

        #endregion
        #region Methods
        /// <summary>
        /// Applies one batch of results. Each server entry carries a status and, when OK,
        /// per-component configurations keyed by component ID. Only components that already have a
        /// main series are updated; configurations for other IDs are ignored.
        /// </summary>
        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            // Servers are handled independently, so one server's failure does not stop the others
            // from updating.
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> serverData in data)
            {
                // Handles server error or configuration missing
                if (serverData.Status != PQZStatus.OK)
                {
                    // On a failed server status, every main series registered under that server
                    // URL is cleared. Feeder sub-series are not cleared here.
                    HashSet<Guid> serverComponents;
                    // A server with no registered components has nothing to clear and is skipped.
                    if (TryGetServerComponents(serverData.Key, out serverComponents))
                    {
                        foreach (Guid componentID in serverComponents)
                        {
                            EventsSeriesDataSource eventsSeries;
                            if (TryGetEventsContainer(componentID, out eventsSeries))
                            {
                                // Clear all the relevant components from this server:
                                eventsSeries.ClearContainer();
                            }
                        }
                    }
                }
                else
                {
                    // For an OK server, each component's data is validated and loaded first, and
                    // only then are feeder sub-series derived.
                    foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in serverData.Configuration)
                    {
                        EventsSeriesDataSource eventsSeries;
                        if (TryGetEventsContainer(compData.Key, out eventsSeries))
                        {
                            // Must run before SetNetworksAndFeedersData, which builds feeder
                            // series from this series after it has been refilled.
                            UpdateComponent(eventsSeries, compData);
                            // Runs even when UpdateComponent rejected the data and left the series
                            // cleared with a failure status.
                            SetNetworksAndFeedersData(eventsSeries);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates one sub-series per feeder for a component that has two or more feeders, using
        /// feeder names from the component's electrical map.
        /// </summary>
        private void SetNetworksAndFeedersData(EventsSeriesDataSource eventsSeries)
        {
            // The electrical map may be null when none is known for the component, and that null
            // is passed on to GetFeedersWithNames as is.
            Dictionary<uint, string> feeders = EventsChartUtils.GetFeedersWithNames(eventsSeries, GetComponentSystemElectricalMap(eventsSeries.ServerURL, eventsSeries.ComponentID));

            // Fewer than two feeders produces no sub-series: a single feeder would only repeat the
            // main series.
            if (feeders == null || feeders.Count() < 2)
            {
                return;
            }

            List<KeyValuePair<uint, string>> feedersList = feeders.ToList();
            // Sorted by feeder name with string.CompareTo, which compares by the current culture.
            // For example, "Feeder B" and "Feeder A" are handled as A then B.
            feedersList.Sort((x, y) => x.Value.CompareTo(y.Value));

            // Each feeder have a sub series:
            foreach (KeyValuePair<uint, string> feeder in feedersList)
            {
                // IsNeedFilterFeeder is called on the parent series' filter for each feeder with
                // EventType.None, and its return value is not used.
                eventsSeries.EventFilter.IsNeedFilterFeeder(feeder.Key, EventType.None);

                EventsSeriesDataSource feederSeries = null;
                // An existing sub-series for this component and feeder is reused. Otherwise a new
                // one is built with the feeder's name, the parent's server, color and filter,
                // marked visible and as a feeder series.
                if (!TryGetEventsContainer(eventsSeries.ComponentID, feeder.Key, out feederSeries))
                {
                    feederSeries = new EventsSeriesDataSource(eventsSeries.ServerURL, eventsSeries.ComponentID, feeder.Value, eventsSeries.Color, eventsSeries.EventFilter,
                                                              null, true, true, feeder.Key);
                }
                // Registers the sub-series in the feeder map and the server map. A reused series
                // is already present under its feeder number, so the feeder map keeps it as is.
                SetEventsContainer(feederSeries);
            }
        }

        /// <summary>
        /// Looks up the electrical map by component ID only; serverKey does not take part in the
        /// lookup.
        /// </summary>
        private SystemElectricalMap GetComponentSystemElectricalMap(string serverKey, Guid compID)
        {
            SystemElectricalMap systemElectricalMap = null;

            // A null per-component map on the parent investigation means no electrical map, and
            // null is returned.
            if (ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent != null)
            {
                ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent.TryGetValue(compID, out systemElectricalMap);
            }

            // Null also when the component has no entry, because TryGetValue sets the out value to
            // default.
            return systemElectricalMap;
        }

        /// <summary>
        /// Replaces the series' events with the newly received ones. On invalid data, ValidateData
        /// has already cleared the series and set its failure status, so returning early leaves it
        /// in that state.
        /// </summary>
        protected void UpdateComponent(EventsSeriesDataSource eventsSeries, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentEventsData eventsData;
            if (!ValidateData(eventsSeries, compData, out eventsData))
            {
                return;
            }

            // Each event is wrapped with the series' server URL and component ID before being
            // stored.
            List<EventDataSource> sourceEventsData = new List<EventDataSource>();
            // Goes over events, wraps them with data source object and sets them to the system:
            foreach (EventBase eventBase in eventsData.EventsContainer)
            {
                var item = new EventDataSource(eventsSeries.ServerURL, eventsSeries.ComponentID, eventBase);
                sourceEventsData.Add(item);
            }
            // Clearing happens after wrapping and before SetData, so the series holds only this
            // batch's events.
            eventsSeries.ClearContainer();

            // Sets parsed events and its optional system parameters name
            eventsSeries.SetData(sourceEventsData);
            // OK is set only after the data is stored; each failure path sets its own status in
            // ValidateData.
            eventsSeries.Status = PQZStatus.OK;
        }

        /// <summary>
        /// Returns true only when compData is present, its status is OK, its configuration is
        /// non-null and it is a ComponentEventsData. Every false result clears the series and sets
        /// a status that says why.
        /// </summary>
        private bool ValidateData(EventsSeriesDataSource eventsSeries, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentEventsData eventsData)
        {
            bool res = true;
            // Set to null first so the out value is defined on the early-return path below.
            eventsData = null;

            // Checks for missing or invalid configuration
            if (compData == null)
            {
                // Returns at once because the cast further down reads compData.Configuration and
                // would throw on a null compData.
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.MissingConfiguration;
                res = false;
                return res;
            }
            else if (compData.Status != PQZStatus.OK)
            {
                eventsSeries.ClearContainer();
                // The component's own failure status is copied to the series, so the chart shows
                // the reason reported for that component.
                eventsSeries.Status = compData.Status;
                res = false;
            }
            else if (compData.Configuration == null)
            {
                eventsSeries.ClearContainer();
                // Non-null component data with a null configuration is treated as missing
                // configuration, the same as missing component data.
                eventsSeries.Status = PQZStatus.MissingConfiguration;
                res = false;
            }

            // This cast runs even when a status check above has already failed. Any configuration
            // that is not ComponentEventsData, when the checks above passed, clears the series and marks it EmptyData.
            eventsData = compData.Configuration as ComponentEventsData;
            // The res check keeps EmptyData from overwriting a status set above. On a false
            // result, eventsData may still hold a ComponentEventsData, and UpdateComponent ignores
            // it.
            if (res && eventsData == null)
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.EmptyData;
                res = false;
            }
            return res;
        }
        #endregion
    }
}
