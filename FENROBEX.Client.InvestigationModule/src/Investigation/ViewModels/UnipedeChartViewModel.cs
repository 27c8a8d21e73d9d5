/*
 * Builds a table that counts voltage dips and swells per voltage range and per duration band for
 * the components of a chart data source, plus a component/feeder tree where the user can switch
 * components and feeders off. The constructor creates fixed rows (five dip rows, two swell rows).
 * CreateWorkspace then resets those rows, collects each component's events, narrows them by
 * unchecked components and feeders, default configurations, a one-minute limit, optional
 * aggregation, masking and feeder phase, and lets each row count durations into its bands before
 * raising change notifications. CreateTree rebuilds the tree and re-applies feeder filters from
 * the template selection and from the user's unchecked feeders. SetFilter stores tree check
 * changes in two shared collections and recomputes the table, and SplitToCharts yields one Unipede
 * data source per component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.Behaviors;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Enums;
using ControlLocalizer = FENROBEX.Translator.TranslationManager;
using FENROBEX.Data.Events.Utility;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using SystemElectricalMap = FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap;
using TopologyEnum = FENROBEX.Data.Configurations.Enums.TopologyEnum;
using EventClass = FENROBEX.Data.Events.Enums.EventClass;

namespace FENROBEX.Client.Investigation.ViewModels
{
    #region Unipedia Chart ViewModel

    /// <summary>
    /// View model for the Unipede table. The dip and swell row collections are built once and
    /// reused; each recalculation resets and refills them rather than replacing them.
    /// </summary>
    public class UnipedeChartViewModel : EventsChartBasedViewModel
    {
        #region Private Fields

        /// <summary>
        /// IDs of components the user unchecked in the tree. CreateWorkspace leaves them out of the
        /// counts, but CreateTree still shows them.
        /// </summary>
        private HashSet<Guid> _filteredComponents = new HashSet<Guid>();
        /// <summary>
        /// Per component, the feeders the user unchecked. SetFilter removes a component's entry
        /// once its set becomes empty. FilterByFeeders relies on that when it checks Count == 0 to
        /// skip filtering.
        /// </summary>
        private Dictionary<Guid, HashSet<uint>> _filteredFeeders = new Dictionary<Guid, HashSet<uint>>(); // key is compID, value is list of filtered feeders

        /// <summary>
        /// Translated once per instance, when the view model is created, and returned by
        /// GetDefaultName.
        /// </summary>
        protected readonly string DEFAULT_DISPLAY_NAME = ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_DefaultDisplayNameTitle", "Unipede Table");

        #endregion

        #region Ctor

        public UnipedeChartViewModel(IEventAggregator eventAggregator,
                                     ILoggerFacade logger,
                                     IInvestigationService investigationService,
                                     IInvestigationDialogController investigationDialogController,
                                     ChartDataSourceBase chartDataSource,
                                     InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The Unipede behavior is the only behavior offered by this view.
            var behavior = new UnipedeChartBehavior();
            AvailableBehaviors = new List<Behavior>() { behavior };

            // The rows must exist before CreateWorkspace runs, because CreateWorkspace resets the
            // rows and counts into them by index.
            InitWorkspace();
            CreateWorkspace();
            CreateTree();

            // keep all the events in the table
            chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents = int.MaxValue;

            // This flag is turned off for this chart type.
            this.IsNeedAddRemoveInvestigationEvents = false;
        }

        /// <summary>
        /// Row order matters: CreateWorkspace uses the index returned by UnipedeChartUtils as a
        /// position in these lists, and drops any index outside them. Dips get five rows from 90
        /// down to below 5, and swells get two rows.
        /// </summary>
        private void InitWorkspace()
        {
            this.WorkspaceDips = new ObservableCollection<UnipedeDipsRowItemViewModel>();
            WorkspaceDips.Add(new UnipedeDipsRowItemViewModel(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_90_80_ms", "90 > u ≥ 80")));
            WorkspaceDips.Add(new UnipedeDipsRowItemViewModel(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_80_70_ms", "80 > u ≥ 70")));
            WorkspaceDips.Add(new UnipedeDipsRowItemViewModel(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_70_40_ms", "70 > u ≥ 40")));
            WorkspaceDips.Add(new UnipedeDipsRowItemViewModel(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_40_5_ms", "40 > u ≥ 5")));
            WorkspaceDips.Add(new UnipedeDipsRowItemViewModel(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_5_ms", "5 > u")));

            this.WorkspaceSwells = new ObservableCollection<UnipadSwellRowItem>();
            WorkspaceSwells.Add(new UnipadSwellRowItem(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Swells_120_ms", "u ≥ 120")));
            WorkspaceSwells.Add(new UnipadSwellRowItem(ControlLocalizer.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Swells_120_110_ms", "120 > u > 110")));
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Rebuilds the tree nodes from the current data source and syncs each container's feeder
        /// filter. Each feeder is first removed from the filter. It is then added back if the
        /// template selection for this component leaves it out, or if the user unchecked it
        /// (_filteredFeeders). Components without an events container get no node.
        /// </summary>
        protected override void CreateTree()
        {
            // Cached nodes are cleared first, because the branch map is filled with
            // Dictionary.Add, which throws if a component ID is added twice.
            ClearTreeCachedItems();

            // get all the components that appear in the data source
            IEnumerable<Guid> compsList = _chartDataSource.GetAllComponentsIDs();
            // An empty or null ID list leaves the tree empty after the clear above.
            if (compsList == null || compsList.Count() == 0)
            {
                // no data to present
                return;
            }

            foreach (var compID in compsList)
            {
                ComponentEventsContainer eventsContainer;
                if (EventsChartDataSource.TryGetEventsContainer(compID, out eventsContainer) == false)
                {
                    continue;
                }
               
                HashSet<uint> netsList, feedersList;
                eventsContainer.GetPQEventsNetworkAndFeeders(out netsList, out feedersList);

                foreach (uint feederID in feedersList)
                {
                    // The feeder count is passed with every filter call, so the filter knows how
                    // many feeders the component has.
                    eventsContainer.EventFilter.RemoveFeederFromFilter(feederID, feedersList.Count);

                    // A feeder is re-filtered only when a template selection exists for this
                    // component and does not include the feeder. Without a template entry, every
                    // feeder stays unfiltered at this step.
                    if (EventsChartDataSource.ComponentSelectedFeedersByTemplate != null && EventsChartDataSource.ComponentSelectedFeedersByTemplate.ContainsKey(compID) && !EventsChartDataSource.ComponentSelectedFeedersByTemplate[compID].Contains(feederID))
                    {
                        eventsContainer.EventFilter.AddFeederToFilter(feederID, feedersList.Count);
                    }
                }

                // we want to prevent selection of filtered feeders
                if (_filteredFeeders != null && _filteredFeeders.ContainsKey(compID))
                {
                    // User-unchecked feeders are applied after the template step, so they are
                    // filtered whatever the template says.
                    foreach (uint feederID in _filteredFeeders[compID])
                    {
                        eventsContainer.EventFilter.AddFeederToFilter(feederID, feedersList.Count);
                    }
                }


                // create the node for the current component
                CommonInvestigationTreeViewModel newBranch = BuildComponentTreeBranch(eventsContainer);
                // The map lets other code find a component's branch by ID.
                _componentIDToTreeBranchMap.Add(compID, newBranch);
                ComponentsNodes.Add(newBranch);
            }

        }

        /// <summary>
        /// Creates branch for the tree, corresponding to selected event's container
        /// </summary>
        private CommonInvestigationTreeViewModel BuildComponentTreeBranch(ComponentEventsContainer eventsContainer)
        {
            // Builds one component node. Feeder child nodes are added only when the component has
            // more than one named feeder.
            string compName = GetComponentName(eventsContainer.ServerURL, eventsContainer.ComponentID);

            // Default check settings for the component node, which stays checked.
            IsCheckSettings isCheckSettings = new IsCheckSettings(true, true);
            UnipedeComponentTreeItemVM treeItem = new UnipedeComponentTreeItemVM(eventsContainer.ServerURL, eventsContainer.ComponentID, compName, EventsChartDataSource.ID, EventsChartDataSource.ParentViewDataSource.ID, _investigationService, isCheckSettings);
            treeItem.ImageSource = _investigationService.GetComponentImage(eventsContainer.ServerURL, eventsContainer.ComponentID);

            // create suggested filter options
            var allFeedersWithNames = EventsChartUtils.GetFeedersWithNames(eventsContainer, GetComponentSystemElectricalMap(eventsContainer.ServerURL, eventsContainer.ComponentID));
            // With zero or one feeder the component node keeps its own check box. With two or
            // more, the component node's check box is turned off and the feeders become the
            // checkable choices.
            if (allFeedersWithNames != null && allFeedersWithNames.Count() > 1)
            {
                treeItem.IsCheckedFeatureEnabled = false;

                List<KeyValuePair<uint, string>> feedersWithNameSorted = allFeedersWithNames.ToList();
                // Children are sorted by feeder name with string.CompareTo, which is
                // culture-sensitive, not by feeder ID.
                feedersWithNameSorted.Sort((x, y) =>
                {
                    return x.Value.CompareTo(y.Value);
                });

                // if there is a data source with multiple feeders, create the tree nodes for these feeders
                foreach (var feederSuggestion in feedersWithNameSorted)
                {
                    // A feeder node starts checked unless the container's filter already filters
                    // that feeder for RMS variation events. This shows the result of the filter
                    // sync done in CreateTree.
                    isCheckSettings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterFeeder(feederSuggestion.Key, EventType.MchRmsVariations), true);

                    InvestigationValueTreeItem<uint> choiceNode
                        = new InvestigationValueTreeItem<uint>(eventsContainer.ServerURL, eventsContainer.ComponentID, EventsChartDataSource.ID, EventsChartDataSource.ParentViewDataSource.ID,
                                                               InvestigationTreeItemType.MchFeederChoice, feederSuggestion.Key, feederSuggestion.Value, treeItem, isCheckSettings);
                    treeItem.Children.Add(choiceNode);
                }

            }

            return treeItem;
        }

        /// <summary>
        /// Resets every dip and swell counter to zero. Reset also raises change notifications for
        /// each row.
        /// </summary>
        protected override void ClearWorkspace()
        {
            for (int i = 0; i < WorkspaceDips.Count; i++)
            {
                WorkspaceDips[i].Reset();
            }

            for (int i = 0; i < WorkspaceSwells.Count; i++)
            {
                WorkspaceSwells[i].Reset();
            }
        }

        /// <summary>
        /// Recomputes all counters from scratch: it resets the rows, filters and counts events for
        /// each included component, then notifies the rows once at the end.
        /// </summary>
        protected override void CreateWorkspace()
        {
            ClearWorkspace();

            // get all the components that appear in the data source
            IEnumerable<Guid> compsList = _chartDataSource.GetAllComponentsIDs();
            // Unchecked components are removed here, so they add nothing to the counts. ToList
            // makes the Except result concrete before it is counted and looped over.
            compsList = compsList.Except(_filteredComponents).ToList();

            if (compsList == null || compsList.Count() == 0)
            {
                // no data to present
                return;
            }

            foreach (var compID in compsList)
            {
                ComponentEventsContainer eventsContainer;
                if (EventsChartDataSource.TryGetEventsContainer(compID, out eventsContainer) == false)
                {
                    continue;
                }

                SystemElectricalMap systemMap = null;
                // A failed map lookup is treated like a missing map (null). The feeder phase check
                // below then treats the event as shown.
                try { systemMap = GetComponentSystemElectricalMap(eventsContainer.ServerURL, eventsContainer.ComponentID); } catch { systemMap = null; }

                var dataSources = eventsContainer.GetEventsDataSourceList();
                // Drops events whose feeders are all unchecked for their component. It returns
                // null only when the container gives no list.
                dataSources = FilterByFeeders(dataSources);

              
                if (dataSources != null)
                {
                    #region preperations

                    try
                    {
                        // The default configuration filter runs only when a list of default
                        // configuration IDs is configured. With no list, all event types pass this
                        // step.
                        if (FENROBEXClientWorkspace.Instance.DefaultEventsConfIDInUnipedeChart != null && FENROBEXClientWorkspace.Instance.DefaultEventsConfIDInUnipedeChart.Count > 0)
                        {
                            // apply filtering of events by default configuration list (allow a list of default configuration id for allowed events)
                            dataSources = FilterEventsByDefaultEventTypes(dataSources);
                        }
                        // Keeps events up to one minute long, exactly 60 s included. This matches
                        // the upper bound of the 5000–60000 ms band in CountEvent.
                        dataSources = dataSources.Where(e => e.Event.Duration.TotalMinutes <= 1); // ignore events that last more than 1 minutes

                    }
                    catch (Exception ex)
                    {
                        // Logged without rethrowing. Counting goes on with whatever dataSources
                        // held when the exception happened.
                        UILoggerUtils.LogException(ex, false);
                    }

                    #endregion

                    #region aggregation

                    if (ChartDisplaySettings.IsPQEventsAggregated)
                    {
                        // Optional aggregation of PQ events. The configured duration is read in
                        // seconds.
                        dataSources = InvestigationUtils.AggregatePQEvents(dataSources, TelroLor.PQZTimeSpan.FromSeconds(ChartDisplaySettings.EventAggregatedDuration));
                    }

                    #endregion

                    #region calcualte amount of events PER STANDARD FORMULA
                    
                    // Decides per event whether it is counted (bypass) and sends it to the
                    // matching row.
                    foreach (var eventDataSource in dataSources)
                    {
                        #region preperations

                        bool bypass = true;
                        // Masked events are counted unless HideMaskedEvents is on.
                        if (ChartDisplaySettings.HideMaskedEvents)
                        {
                            bypass = eventDataSource.Event.IsMask == false;
                        }

                        // Only PQ events go through the feeder/phase check. Other event types keep
                        // the bypass value set above. A PQ event with a null or empty feeder list
                        // never sets betweenFilterAndPhase, so it is not counted.
                        if (bypass && eventDataSource.Event is PQEvent)
                        {
                            var pqzEvent = eventDataSource.Event as PQEvent;
                            bool betweenFilterAndPhase = false;
                            try
                            {
                                if (pqzEvent.Feeders != null && pqzEvent.Feeders.Count > 0)
                                {
                                    foreach (var feeder in pqzEvent.Feeders)
                                    {
                                        #region check is the event between filter and phase

                                        // With no map, or no unchecked feeders for this component,
                                        // any feeder makes the event count.
                                        if (systemMap == null || _filteredFeeders == null || !_filteredFeeders.ContainsKey(compID))
                                        {
                                            betweenFilterAndPhase = true;
                                        }

                                        TopologyEnum topology = default(TopologyEnum);
                                        if (systemMap.TryGetTopologyByFeeder(feeder, out topology))
                                        {
                                            // When the component has unchecked feeders, a feeder
                                            // that is still checked makes the event count only if
                                            // the event lies in that feeder's phase topology.
                                            // Example: unchecked {2}, event feeders {1,2}. Feeder
                                            // 2 is skipped, and the event counts only if it is in
                                            // phase for feeder 1's topology, or if feeder 1 has no
                                            // topology in the map.
                                            if (_filteredFeeders != null && _filteredFeeders.ContainsKey(compID) && !_filteredFeeders[compID].Contains(feeder))
                                            {
                                                if (EventsDataUtility.IsEventInPhase(pqzEvent, topology))
                                                {
                                                    betweenFilterAndPhase = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // can't find feeder in map - show it
                                            betweenFilterAndPhase = true;
                                        }

                                        #endregion
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any error during the check counts the event instead of dropping
                                // it, and the error is logged.
                                betweenFilterAndPhase = true;
                                UILoggerUtils.LogException(ex, false);
                            }

                            if (betweenFilterAndPhase == false)
                            {
                                bypass = false;
                            }
                        }

                        #endregion

                        if (bypass)
                        {
                            #region dips and swells calculation

                            // Sags and interruptions go to the dip rows, and swells go to the
                            // swell rows. Other event classes are ignored.
                            switch (eventDataSource.Event.Class)
                            {
                                case EventClass.RMSVariation_Sag:
                                case EventClass.RMSVariation_Interruption:
                                    int dipRowIndex = UnipedeChartUtils.GetDipSwellRowIndex(eventDataSource);
                                    if (dipRowIndex < 0 || dipRowIndex >= WorkspaceDips.Count)
                                    {
                                        // An out-of-range row index skips just this event. Here
                                        // continue applies to the foreach loop, not the switch.
                                        continue;
                                    }
                                    // The row picks the duration column itself, from the event's
                                    // duration in milliseconds.
                                    WorkspaceDips[dipRowIndex].CountEvent(eventDataSource.Event.Duration.TotalMilliseconds);

                                    break;
                                case EventClass.RMSVariation_Swell:
                                    int swellRowIndex = UnipedeChartUtils.GetSwellRowIndex(eventDataSource);
                                    if (swellRowIndex < 0 || swellRowIndex >= WorkspaceSwells.Count)
                                    {
                                        continue;
                                    }
                                    WorkspaceSwells[swellRowIndex].CountEvent(eventDataSource.Event.Duration.TotalMilliseconds);

                                    break;
                                default:
                                    break;
                            }

                            #endregion
                        }
                    }

                    #endregion
                }
            }

            // CountEvent raises no notifications, so each row is notified once here after all
            // counting is done.
            foreach (var row in WorkspaceDips)
            {
                row.NotifyChange();
            }

            foreach (var row in WorkspaceSwells)
            {
                row.NotifyChange();
            }
        }

        /// <summary>
        /// For unipedia chart
        /// </summary>
        private IEnumerable<EventDataSource> FilterEventsByDefaultEventTypes(IEnumerable<EventDataSource> eventDSList)
        {
            // Keeps PQ events whose configuration ID is in the default list. Among the other PQ
            // events, only those with IsGeneratedByScada explicitly false are kept. A null flag, a
            // true flag, a non-PQ event or a null Event means the event is dropped.
            List<EventDataSource> result = new List<EventDataSource>();

            foreach (EventDataSource eventDS in eventDSList)
            {
                if (eventDS.Event != null)
                {
                    PQEvent pqEvnet = eventDS.Event as PQEvent;
                    if (pqEvnet != null)
                    {
                        if (FENROBEXClientWorkspace.Instance.DefaultEventsConfIDInUnipedeChart.Contains(pqEvnet.ConfigurationID))
                        {
                            result.Add(eventDS);
                        }
                        else if (pqEvnet.IsGeneratedByScada != null)
                        {
                            if (!pqEvnet.IsGeneratedByScada.Value)
                            {
                                result.Add(eventDS);
                            }
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An event is dropped only when its component has unchecked feeders and every one of its
        /// feeders is among them. Example: unchecked {3}; feeders {3} are dropped, feeders {3,4}
        /// are kept. An empty feeder list leaves nothing after Except, so that event is dropped
        /// too. Non-PQ events and null feeder lists are kept.
        /// </summary>
        private IEnumerable<EventDataSource> FilterByFeeders(IEnumerable<EventDataSource> eventDSList)
        {
            if (eventDSList == null)
                return null;

            // With no unchecked feeders anywhere, the input sequence is returned as is, without
            // copying.
            if (_filteredFeeders.Count == 0)
                return eventDSList;

            var resultList = new List<EventDataSource>();
            foreach (var eventDS in eventDSList)
            {
                HashSet<uint> filteredFeedersList;
                if (_filteredFeeders.TryGetValue(eventDS.ComponentID, out filteredFeedersList))
                {
                    var pqEvent = eventDS.Event as PQEvent;
                    if (pqEvent == null || pqEvent.Feeders == null || pqEvent.Feeders.Except(filteredFeedersList).ToList().Count > 0)
                    {
                        resultList.Add(eventDS);
                    }
                }
                else
                {
                    resultList.Add(eventDS);
                }
            }

            return resultList;
        }

        #endregion

        #region Public Properties

        public ObservableCollection<UnipedeDipsRowItemViewModel> WorkspaceDips { get; private set; }

        public ObservableCollection<UnipadSwellRowItem> WorkspaceSwells { get; private set; }

        /// <summary>
        /// Counts every component in the data source, including those the user unchecked.
        /// </summary>
        public int ComponentCount
        {
            get
            {
                IEnumerable<Guid> compsList = _chartDataSource.GetAllComponentsIDs();
                if (compsList == null)
                {
                    return 0;
                }
                return compsList.ToList().Count;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Recomputes the table, and the tree by default. Exceptions are logged and not rethrown.
        /// If CreateWorkspace throws, the tree is not rebuilt.
        /// </summary>
        public void RebuildWorkspace(bool includeTree = true)
        {
            try
            {
                CreateWorkspace();

                if (includeTree)
                {
                    CreateTree();
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Applies one tree check change to the filter collections and then recomputes only the
        /// table, not the tree.
        /// </summary>
        internal void SetFilter(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            switch (filterChartByTreeEventArgs.TreeItemType)
            {
                case InvestigationTreeItemType.Component:
                    // Checking removes the component from the excluded set, and unchecking adds
                    // it. Because a HashSet is used, repeated checks or unchecks have no further
                    // effect.
                    if (filterChartByTreeEventArgs.IsChecked)
                    {
                        _filteredComponents.Remove(filterChartByTreeEventArgs.ComponentID);
                    }
                    else
                    {
                        _filteredComponents.Add(filterChartByTreeEventArgs.ComponentID);
                    }
                    break;
                case InvestigationTreeItemType.MchFeederChoice: // this event is fired if the user choose to see / not to see DIPS/Swells for specific feeder
                    if (filterChartByTreeEventArgs.IsChecked)
                    {
                        HashSet<uint> feederList;
                        if (_filteredFeeders.TryGetValue(filterChartByTreeEventArgs.ComponentID, out feederList))
                        {
                            // The tree item value is unboxed as a uint feeder ID.
                            feederList.Remove((uint)filterChartByTreeEventArgs.Value);

                            // Empty sets are removed, so the presence of a key always means the
                            // component has at least one unchecked feeder. CreateWorkspace and
                            // FilterByFeeders both use that presence to decide.
                            if (feederList.Count == 0)
                            {
                                _filteredFeeders.Remove(filterChartByTreeEventArgs.ComponentID);
                            }
                        }
                    }
                    else
                    {
                        HashSet<uint> feederList;
                        // The set is created the first time a feeder of this component is
                        // unchecked.
                        if (!_filteredFeeders.TryGetValue(filterChartByTreeEventArgs.ComponentID, out feederList))
                        {
                            feederList = new HashSet<uint>();
                            _filteredFeeders[filterChartByTreeEventArgs.ComponentID] = feederList;
                        }

                        feederList.Add((uint)filterChartByTreeEventArgs.Value);
                    }

                    break;
                default:
                    break;
            }

            // present updated workspace
            CreateWorkspace();
        }

        /// <summary>
        /// Returns one new Unipede data source per component, each sharing the current parent view
        /// data source. It returns an empty list when there are one or fewer components.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            List<ChartDataSourceBase> newCharts = new List<ChartDataSourceBase>(); // new charts for new windows          

            try
            {
                IEnumerable<Guid> allEventsCompIDs = _chartDataSource.GetAllComponentsIDs();
                if (allEventsCompIDs.Count() > 1) // only if there are more than 1 component
                {
                    // create new chart for every component in the chart
                    EventsChartDataSource currentDS = _chartDataSource as EventsChartDataSource;
                    foreach (var compID in allEventsCompIDs)
                    {
                        EventsChartDataSource newDS = new EventsChartDataSource(ChartDisplayType.UnipedeDistribution);
                        newDS.ParentViewDataSource = currentDS.ParentViewDataSource;
                        ComponentEventsContainer currContainer;
                        // A component without an events container still gets a data source, just
                        // with no container set.
                        if (currentDS.TryGetEventsContainer(compID, out currContainer))
                        {
                            // Each new chart gets a clone of the container, so its events and
                            // filters are separate from this chart's.
                            ComponentEventsContainer newContainer = currContainer.Clone() as ComponentEventsContainer;
                            newDS.SetEventsContainer(newContainer);
                        }


                        newCharts.Add(newDS);
                    }
                }
            }
            catch (Exception ex)
            {
                // If an error occurs, it is logged and the charts built so far are still returned.
                UILoggerUtils.LogException(ex, false);
            }

            return newCharts;
        }

        protected override string GetDefaultName()
        {
            return DEFAULT_DISPLAY_NAME;
        }

        #endregion
    }

    #endregion

    #region Unipedia Workspace Row Item

    /// <summary>
    /// One dip or swell voltage range row, with event counts for five duration bands.
    /// </summary>
    public class UnipedeDipsRowItemViewModel : NotificationObject
    {
        public UnipedeDipsRowItemViewModel(string valueCaption)
        {
            ValueRangeCaption = valueCaption;
        }

        public string ValueRangeCaption { get; set; }

        public int EventsCount_10_200_ms { get; set; }

        public int EventsCount_200_500_ms { get; set; }

        public int EventsCount_500_1000_ms { get; set; }

        public int EventsCount_1000_5000_ms { get; set; }

        public int EventsCount_5000_60000_ms { get; set; }


        /// <summary>
        /// Clears all five counters and notifies the view at once.
        /// </summary>
        internal void Reset()
        {
            EventsCount_10_200_ms = 0;
            EventsCount_200_500_ms = 0;
            EventsCount_500_1000_ms = 0;
            EventsCount_1000_5000_ms = 0;
            EventsCount_5000_60000_ms = 0;

            NotifyChange();
        }

        /// <summary>
        /// Each band excludes its lower bound and includes its upper bound. For example, 200 ms
        /// counts in the 10–200 band and 200.5 ms in the 200–500 band. Durations of 10 ms or less,
        /// or over 60000 ms, are not counted. No notification is raised here; the caller must call
        /// NotifyChange.
        /// </summary>
        internal void CountEvent(double durationInMs)
        {
            if (durationInMs > 10 && durationInMs <= 200)
            {
                EventsCount_10_200_ms++;
            }
            else if (durationInMs > 200 && durationInMs <= 500)
            {
                EventsCount_200_500_ms++;
            }
            else if (durationInMs > 500 && durationInMs <= 1000)
            {
                EventsCount_500_1000_ms++;
            }
            else if (durationInMs > 1000 && durationInMs <= 5000)
            {
                EventsCount_1000_5000_ms++;
            }
            else if (durationInMs > 5000 && durationInMs <= 60000)
            {
                EventsCount_5000_60000_ms++;
            }
        }

        /// <summary>
        /// Raises change notifications for the five counters only. The caption is not included.
        /// </summary>
        internal void NotifyChange()
        {
            RaisePropertyChanged("EventsCount_10_200_ms",
                "EventsCount_200_500_ms", "EventsCount_500_1000_ms",
                "EventsCount_1000_5000_ms", "EventsCount_5000_60000_ms");
        }

    }

    #endregion
}
