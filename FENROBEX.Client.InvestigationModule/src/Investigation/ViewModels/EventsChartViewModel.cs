/*
 * Drives an events table in an investigation view. It turns each component's events container from
 * the chart data source into a list of row view models, and into a filter tree of event types,
 * feeders and channels. The constructor subscribes to three aggregator events, then builds the
 * workspace and the tree in that order, and RebuildWorkspace repeats that pair. Fetched data
 * arrives in UpdateData, which either resets the containers of a server whose status is not OK, or
 * passes each component's payload through ValidateData into UpdateComponent, setting container
 * contents and status and the tree branch's status. Tree check changes come back through
 * UpdateComponentEventFilter, which edits the container's EventFilter, while the two status
 * methods sum container states into StatusMessage and Status.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Provides ViewModel for Events chart
    /// </summary>
    public class EventsChartViewModel : ChartViewModelBase
    {
        /// <summary>
        /// Status and title texts are fetched from TranslationManager once per instance, when it is
        /// constructed, each with a default text given beside its key.
        /// </summary>
        protected readonly String FAILED_TO_GET_DATA = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToGetData", "Failed to get data");
        protected readonly String DATA_ARRIVED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");
        /// <summary>
        /// CreateDisplayName uses this as the whole title when no component names are found, and as
        /// the prefix of the generated title otherwise.
        /// </summary>
        protected readonly String DEAULT_DISPLAY_NAME = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_DefaultDisplayNameTitle", "Events Table");
        /// <summary>
        /// Shown by both status methods when no container counts as failed and no container holds
        /// any events.
        /// </summary>
        protected readonly String NO_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_NoDataMsg", "No events for selected time range");

        /// <summary>
        /// Members below mostly go through the EventsChartDataSource and ParentInvestigationView
        /// casts, so the data source passed here is expected to be an EventsChartDataSource.
        /// </summary>
        public EventsChartViewModel(IEventAggregator eventAggregator,
                                    ILoggerFacade logger,
                                    IInvestigationService investigationService,
                                    IInvestigationDialogController investigationDialogController,
                                    ChartDataSourceBase chartDataSource,
                                    InvestigationViewViewModelBase parentInvestigationViewVM) :
            base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The events chart behavior is the only entry in AvailableBehaviors for this chart.
            AvailableBehaviors = new List<System.Windows.Interactivity.Behavior>() { new EventsChartBehavior() };
            // Workspace has to exist before CreateWorkspace runs at the end of this constructor,
            // because that method clears it as its first step.
            Workspace = new RangeObservableCollection<EventItemViewModel>();
            AddRemoveInvestigationEventTypesCommand = new DelegateCommand(AddRemoveInvestigationEventTypes);
            // The handlers filter the incoming arguments themselves, by view ID, chart type or
            // event item ID, since every subscriber gets every published event.
            EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            EventAggregator.GetEvent<EventsActionButtonContentChangeEvent>().Subscribe(EventsActionButtonContentChangeEventHandler);
            eventAggregator.GetEvent<EventsActionButtonEvent>().Subscribe(EventsActionButtonEventHandler);

            // Both builds read the data source's containers as they stand at construction.
            // RebuildWorkspace repeats the same pair in the same order.
            CreateWorkspace();
            CreateTree();
        }

        /// <summary>
        /// Gets the events chart data source.
        /// </summary>
        public EventsChartDataSource EventsChartDataSource
        {
            get
            {
                // The as-cast yields null when the data source is some other ChartDataSourceBase
                // type, and nearly every member here dereferences this property.
                return _chartDataSource as EventsChartDataSource;
            }
        }

        /// <summary>
        /// Gets the parent investigation view.
        /// </summary>
        public InvestigationViewViewModel ParentInvestigationView
        {
            get
            {
                // The as-cast yields null when the parent view model is of another type.
                // GetButtonActionContent checks for null before using it.
                return _parentInvestigationViewVM as InvestigationViewViewModel;
            }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>
        /// The workspace.
        /// </value>
        public RangeObservableCollection<EventItemViewModel> Workspace { get; private set; }

        /// <summary>
        /// Gets the add remove investigation event types command.
        /// </summary>
        public DelegateCommand AddRemoveInvestigationEventTypesCommand { get; private set; }

        /// <summary>
        /// Splits to charts.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            //no split for Events chart
            return new List<ChartDataSourceBase>();
        }

        /// <summary>
        /// Creates the tree.
        /// </summary>
        protected override void CreateTree()
        {
            // Cached tree items are cleared before the rebuild. The Add into
            // _componentIDToTreeBranchMap below throws if a component's key is already in the map.
            ClearTreeCachedItems();

            var componentsIDs = _chartDataSource.GetAllComponentsIDs();
            // A null or empty component list leaves the tree empty after the clear.
            if (componentsIDs == null || componentsIDs.Count() == 0)
            {
                return;
            }

            foreach (var componentId in componentsIDs)
            {
                // A component with no events container is skipped and gets no branch in the tree.
                if (EventsChartDataSource.TryGetEventsContainer(componentId, out var compEventContainer))
                {
                    // Only the feeder IDs found among the component's PQ events are used here. The
                    // network output is discarded.
                    compEventContainer.GetPQEventsNetworkAndFeeders(out var _, out var feedersIDs);
                    //changes for filtering at InvestigationView level
                    foreach (var feederId in feedersIDs)
                    {
                        // The feeder is added to the filter only when the template map exists,
                        // holds this component, and does not list the feeder. For example, with
                        // selected feeders {1, 3} and PQ feeders {1, 2, 3}, only feeder 2 is
                        // filtered out. A null map, or one without this component, filters
                        // nothing.
                        if (!(EventsChartDataSource.ComponentSelectedFeedersByTemplate == null
                            || !EventsChartDataSource.ComponentSelectedFeedersByTemplate.ContainsKey(componentId)
                            || (EventsChartDataSource.ComponentSelectedFeedersByTemplate.ContainsKey(componentId) && EventsChartDataSource.ComponentSelectedFeedersByTemplate[componentId].Contains(feederId))))
                        {
                            // The number of PQ feeders is passed alongside the feeder ID, the same
                            // way UpdateComponentEventFilter passes it when the user toggles a
                            // feeder.
                            compEventContainer.EventFilter.AddFeederToFilter(feederId, feedersIDs.Count);
                        }
                    }

                    // The branch is built after the filter changes above, so that the check states
                    // read from EventFilter while building feeder nodes already reflect the
                    // template selection.
                    var treeVm = BuildComponentTreeBranch(compEventContainer);
                    // ValidateData and UpdateComponent look up this map by component ID to update
                    // the status shown on the branch.
                    _componentIDToTreeBranchMap.Add(componentId, treeVm);
                    ComponentsNodes.Add(treeVm);
                }
            }
        }

        /// <summary>
        /// Builds the component tree branch.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        private CommonInvestigationTreeViewModel BuildComponentTreeBranch(ComponentEventsContainer eventsContainer)
        {
            // The branch is labelled with the component name looked up by server URL and component
            // ID.
            var compName = GetComponentName(eventsContainer.ServerURL, eventsContainer.ComponentID);
            var treeVm = new InvestigationComponentTreeItemViewModel(eventsContainer.ServerURL,
                                                                     eventsContainer.ComponentID,
                                                                     compName,
                                                                     _chartDataSource.ID,
                                                                     _chartDataSource.ParentViewDataSource.ID,
                                                                     _investigationService, null);
            // An exception while loading the image, the status or any child node is logged, and
            // the branch is still returned with whatever was added so far. One component's failure
            // therefore does not stop the rest of the tree from being built.
            try
            {
                treeVm.ImageSource = _investigationService.GetComponentImage(eventsContainer.ServerURL, eventsContainer.ComponentID);

                treeVm.UpdateComponentStatus(eventsContainer.Status);
                var serverVmRoot = _investigationService.GetDataService().GetRootServerByURL(eventsContainer.ServerURL);

                // Children are added in the order system, PQ, IO, then custom events. Each adder
                // returns without adding a node when its event type was not requested in the data
                // source.
                AddSystemEventsToTree(eventsContainer, treeVm);
                AddPQEventsToTree(eventsContainer, treeVm);
                AddIOEventsToTree(eventsContainer, treeVm);
                AddCustomEventsTotree(eventsContainer, treeVm);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return treeVm;
        }

        /// <summary>
        /// Adds the PQ events to tree.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="componentTreeItemVM">The component tree item vm.</param>
        private void AddPQEventsToTree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel componentTreeItemVM)
        {
            // No PQ node is added when PQ events were not requested for this chart.
            if (!EventsChartDataSource.GetPQEvents)
            {
                return;
            }

            CommonInvestigationTreeViewModel pqEventTreeItemVM = null;
            // With no PQ events, the node gets null settings and no feeder or channel children.
            if (eventsContainer.PQEventsCount() == 0)
            {
                pqEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                         eventsContainer.ComponentID,
                                                                         _chartDataSource.ID,
                                                                         _chartDataSource.ParentViewDataSource.ID,
                                                                         InvestigationTreeItemType.PQEvents,
                                                                         InvestigationTreeItemType.PQEvents.Description(), componentTreeItemVM, null);
            }
            else
            {
                // The node starts checked unless the filter already hides the PQ type. The second
                // argument is true for every node built in this class.
                var settings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterByType(EventType.PQ), true);
                pqEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                         eventsContainer.ComponentID,
                                                                         _chartDataSource.ID,
                                                                         _chartDataSource.ParentViewDataSource.ID,
                                                                         InvestigationTreeItemType.PQEvents,
                                                                         InvestigationTreeItemType.PQEvents.Description(), componentTreeItemVM, settings);
                // Named feeders are added first, then a not-defined items group of channels, each
                // group sorted by name.
                AddNetworksAndFeedersToTree(eventsContainer, pqEventTreeItemVM);
                AddNotDefinedNetworkFeedersToTree(eventsContainer, pqEventTreeItemVM);
            }
            componentTreeItemVM.Children.Add(pqEventTreeItemVM);
        }

        /// <summary>
        /// Adds the networks and feeders to tree.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="pqEventTreeItem">The pq event tree item.</param>
        private void AddNetworksAndFeedersToTree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel pqEventTreeItem)
        {
            // The component's electrical mapping supplies the feeder names shown in the tree.
            var mapping = GetComponentSystemElectricalMap(eventsContainer.ServerURL, eventsContainer.ComponentID);
            var feededIdWithFeedersName = EventsChartUtils.GetFeedersWithNames(eventsContainer, mapping);
            // With fewer than two named feeders, no feeder nodes are added. For example, a
            // component with a single feeder shows only the type node and, if any, the not-defined
            // group.
            if (feededIdWithFeedersName == null || feededIdWithFeedersName.Count() < 2)
            {
                return;
            }
            var feeders = feededIdWithFeedersName.ToList();
            // Feeders are sorted ascending by their name (Value). For example, names "Line B" and
            // "Line A" are listed with "Line A" first.
            feeders.Sort((x, y) => { return x.Value.CompareTo(y.Value); });
            foreach (var feeder in feeders)
            {
                // The parent node's type is turned into an EventType, PQ under the PQ node and
                // Custom under the custom node, so that the same method reads the feeder filter
                // for either type.
                var settings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterFeeder(feeder.Key, Convert(pqEventTreeItem.Type)), true);

                // Feeder IDs are stored as uint. UpdateComponentEventFilter unboxes the tree value
                // back to uint for Feeder items, so the generic type here must match.
                var feederItemVM = new InvestigationValueTreeItem<uint>(eventsContainer.ServerURL,
                                                                            eventsContainer.ComponentID,
                                                                            _chartDataSource.ID,
                                                                            _chartDataSource.ParentViewDataSource.ID,
                                                                            InvestigationTreeItemType.Feeder,
                                                                            feeder.Key,
                                                                            feeder.Value, pqEventTreeItem, settings);
                pqEventTreeItem.Children.Add(feederItemVM);
            }
        }

        /// <summary>
        /// Only the two node types that can hold feeders map to a specific EventType. Any other
        /// type, such as SystemEvents or IOEvents, maps to EventType.None.
        /// </summary>
        private EventType Convert(InvestigationTreeItemType type)
        {
            switch (type)
            {
                case InvestigationTreeItemType.CustomEvents: return EventType.Custom;
                case InvestigationTreeItemType.PQEvents: return EventType.PQ;
                default: return EventType.None;
            }
        }

        /// <summary>
        /// Adds one not-defined items group of channels under a PQ or custom events node. Nothing
        /// is added when GetChannelsWithNames returns null or an empty result.
        /// </summary>
        private void AddNotDefinedNetworkFeedersToTree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel pqEventTreeItem)
        {
            var mapping = GetComponentSystemElectricalMap(eventsContainer.ServerURL, eventsContainer.ComponentID);
            // Called with a third argument of true here. CreateWorkspace uses the two-argument
            // form for the names shown in rows.
            var channelsWithName = EventsChartUtils.GetChannelsWithNames(eventsContainer, mapping, true);
            if (channelsWithName != null && channelsWithName.Count() > 0)
            {
                // The group starts checked unless FilterNotDefinedItems is set. Toggling the group
                // in UpdateComponentEventFilter sets that flag to the opposite of the check state.
                var notDefinedNetworkFeederItemVm = new IsCheckSettings(!eventsContainer.EventFilter.FilterNotDefinedItems, true);
                var networkOrFeederVm = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                                     eventsContainer.ComponentID,
                                                                                     _chartDataSource.ID,
                                                                                     _chartDataSource.ParentViewDataSource.ID,
                                                                                     InvestigationTreeItemType.NotDefinedItems,
                                                                                     InvestigationTreeItemType.NotDefinedItems.Description(),
                                                                                     pqEventTreeItem,
                                                                                     notDefinedNetworkFeederItemVm);
                var channels = channelsWithName.ToList();
                // Channels are sorted ascending by name, just like feeders.
                channels.Sort((x, y) => { return x.Value.CompareTo(y.Value); });

                foreach (var channel in channels)
                {
                    var itemSettings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterChannel(channel.Key), true);
                    // Channel IDs are stored as int. UpdateComponentEventFilter unboxes the tree
                    // value back to int for Channel items.
                    var channelItemVM = new InvestigationValueTreeItem<int>(eventsContainer.ServerURL,
                                                                            eventsContainer.ComponentID,
                                                                            _chartDataSource.ID,
                                                                            _chartDataSource.ParentViewDataSource.ID,
                                                                            InvestigationTreeItemType.Channel,
                                                                            channel.Key,
                                                                            channel.Value, networkOrFeederVm, itemSettings);
                    networkOrFeederVm.Children.Add(channelItemVM);
                }

                pqEventTreeItem.Children.Add(networkOrFeederVm);
            }
        }

        /// <summary>
        /// Adds the system events to tree.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="componentTreeItemVM">The component tree item vm.</param>
        private void AddSystemEventsToTree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel componentTreeItemVM)
        {
            // No system events node is added when system events were not requested.
            if (!EventsChartDataSource.GetSystemEvents)
            {
                return;
            }

            CommonInvestigationTreeViewModel systemEventTreeItemVM = null;
            // A zero count gives a node with null settings. Otherwise the node is checked unless
            // the System type is already filtered.
            if (eventsContainer.SystemEventCount() == 0)
            {
                systemEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                             eventsContainer.ComponentID,
                                                                             _chartDataSource.ID,
                                                                             _chartDataSource.ParentViewDataSource.ID,
                                                                             InvestigationTreeItemType.SystemEvents,
                                                                             InvestigationTreeItemType.SystemEvents.Description(), componentTreeItemVM, null);
            }
            else
            {
                // Unlike PQ and custom nodes, a system events node has no feeder or channel
                // children.
                var settings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterByType(EventType.System), true);
                systemEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                             eventsContainer.ComponentID,
                                                                             _chartDataSource.ID,
                                                                             _chartDataSource.ParentViewDataSource.ID,
                                                                             InvestigationTreeItemType.SystemEvents,
                                                                             InvestigationTreeItemType.SystemEvents.Description(), componentTreeItemVM, settings);
            }

            componentTreeItemVM.Children.Add(systemEventTreeItemVM);
        }

        /// <summary>
        /// Adds the custom events totree.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="componentTreeItemVM">The component tree item vm.</param>
        private void AddCustomEventsTotree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel componentTreeItemVM)
        {
            // No custom events node is added when custom events were not requested.
            if (!EventsChartDataSource.GetCustomEvents)
            {
                return;
            }

            CommonInvestigationTreeViewModel customEventTreeItemVM = null;
            // With no custom events, the node gets null settings and no children.
            if (eventsContainer.CustomEventsCount() == 0)
            {
                customEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                             eventsContainer.ComponentID,
                                                                             _chartDataSource.ID,
                                                                             _chartDataSource.ParentViewDataSource.ID,
                                                                             InvestigationTreeItemType.CustomEvents,
                                                                             InvestigationTreeItemType.CustomEvents.Description(), componentTreeItemVM, null);
            }
            else
            {
                // Starts checked unless the Custom type is filtered.
                var settings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterByType(EventType.Custom), true);
                customEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                             eventsContainer.ComponentID,
                                                                             _chartDataSource.ID,
                                                                             _chartDataSource.ParentViewDataSource.ID,
                                                                             InvestigationTreeItemType.CustomEvents,
                                                                             InvestigationTreeItemType.CustomEvents.Description(), componentTreeItemVM, settings);
                // The children are built just like under the PQ node, but the feeders' check state
                // is read with EventType.Custom through Convert.
                AddNetworksAndFeedersToTree(eventsContainer, customEventTreeItemVM);
                AddNotDefinedNetworkFeedersToTree(eventsContainer, customEventTreeItemVM);
            }

            componentTreeItemVM.Children.Add(customEventTreeItemVM);
        }

        /// <summary>
        /// Adds the IO events to tree.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="componentTreeItemVM">The component tree item vm.</param>
        private void AddIOEventsToTree(ComponentEventsContainer eventsContainer, CommonInvestigationTreeViewModel componentTreeItemVM)
        {
            // No IO events node is added when IO events were not requested.
            if (!EventsChartDataSource.GetIOEvents)
            {
                return;
            }

            CommonInvestigationTreeViewModel ioEventTreeItemVM = null;
            // A zero count gives a node with null settings. Otherwise the node is checked unless
            // the IO type is filtered, and it gets no children.
            if (eventsContainer.IOEventsCount() == 0)
            {
                ioEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                         eventsContainer.ComponentID,
                                                                         _chartDataSource.ID,
                                                                         _chartDataSource.ParentViewDataSource.ID,
                                                                         InvestigationTreeItemType.IOEvents,
                                                                         InvestigationTreeItemType.IOEvents.Description(), componentTreeItemVM, null);
            }
            else
            {
                var settings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterByType(EventType.IO), true);
                ioEventTreeItemVM = new CommonInvestigationTreeViewModel(eventsContainer.ServerURL,
                                                                         eventsContainer.ComponentID,
                                                                         _chartDataSource.ID,
                                                                         _chartDataSource.ParentViewDataSource.ID,
                                                                         InvestigationTreeItemType.IOEvents,
                                                                         InvestigationTreeItemType.IOEvents.Description(), componentTreeItemVM, settings);
            }
            componentTreeItemVM.Children.Add(ioEventTreeItemVM);
        }

        /// <summary>
        /// Gets the chart data.
        /// </summary>
        /// <returns>Task.</returns>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // The query carries the token of _currentQueryCancellationTokenSource, so it can be
            // cancelled through that source, which must exist when this runs.
            return await _investigationService.GetInvestigationViewChartEventDataAsync(EventsChartDataSource, _currentQueryCancellationTokenSource.Token);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            // Reused as the out target for each failed server's component set.
            HashSet<Guid> componentIDs = null;
            // Reset
            foreach (var connectionSettings in data)
            {
                // On a server-level failure, every known component of that server has its
                // container emptied and takes the server's status, so no events from an earlier
                // query remain shown for it.
                if (connectionSettings.Status != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    // A server URL that the data source does not know is skipped.
                    if (_chartDataSource.TryGetServerComponents(connectionSettings.Key, out componentIDs))
                    {
                        foreach (var componentID in componentIDs)
                        {
                            if (EventsChartDataSource.TryGetEventsContainer(componentID, out var compEventContainer))
                            {
                                compEventContainer.ClearContainer();
                                compEventContainer.Status = connectionSettings.Status;
                            }
                        }
                    }
                }
                else
                {
                    // For an OK server, each component entry is matched by key to a container.
                    // Entries without a container are ignored, and containers absent from the
                    // payload keep their previous contents and status.
                    foreach (var cc in connectionSettings.Configuration)
                    {
                        if (EventsChartDataSource.TryGetEventsContainer(cc.Key, out var compEventContainer))
                        {
                            UpdateComponent(compEventContainer, cc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the component.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="compData">The compdata.</param>
        protected void UpdateComponent(ComponentEventsContainer eventsContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            // ValidateData has already cleared the container and set the statuses whenever it
            // returns false.
            if (!ValidateData(eventsContainer, compData, out var eventsData)) { return; }

            var eventsList = new List<EventDataSource>();
            foreach (var e in eventsData.EventsContainer)
            {
                // Each raw event is wrapped together with its server URL and component ID, which
                // rows later use to name the owner component.
                var eventDs = new EventDataSource(eventsContainer.ServerURL, eventsContainer.ComponentID, e);
                eventsList.Add(eventDs);
            }

            // Old events are cleared before the new list is set together with the total event
            // count reported by the server.
            eventsContainer.ClearContainer();
            // TotalEventsNumber, set here, is summed by UpdateEventsNumberMessage over the OK
            // containers.
            eventsContainer.SetData(eventsList, eventsData.TotalEventsNumber);
            eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.OK;

            // we have only one component in container
            if (_componentIDToTreeBranchMap.TryGetValue(eventsContainer.ComponentID, out var treeComponentItemVM))
            {
                (treeComponentItemVM as InvestigationComponentTreeItemViewModel)?.UpdateComponentStatus(FENROBEX.Data.Common.PQZStatus.OK);
            }
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="eventsContainer">The events container.</param>
        /// <param name="compData">The compdata.</param>
        /// <param name="eventsData">The events data.</param>
        /// <returns>System.Boolean.</returns>
        protected bool ValidateData(ComponentEventsContainer eventsContainer,
                                        ObjectConfigurationContainer<Guid, IComponentData> compData,
                                        out ComponentEventsData eventsData)
        {
            // result starts true and each failing check sets it false. The first two checks return
            // at once, because the later checks need compTreeVm and compData.
            var result = true;
            eventsData = null;

            // A component without a tree branch, or whose branch is not a component item, has
            // nowhere to show its status, so only the container is reset.
            if (!_componentIDToTreeBranchMap.TryGetValue(eventsContainer.ComponentID, out var treeComponentItemVM) || !(treeComponentItemVM is InvestigationComponentTreeItemViewModel))
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.NoComponentData;
                return false;
            }

            var compTreeVm = treeComponentItemVM as InvestigationComponentTreeItemViewModel;

            // A null payload is marked NoComponentData on both the container and the branch.
            if (compData == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.NoComponentData;
                compTreeVm.UpdateComponentStatus(FENROBEX.Data.Common.PQZStatus.NoComponentData);
                return false;
            }

            // The checks from here on do not return, so a later failing check overwrites the
            // status. For example, a non-OK status with a null Configuration passes through
            // NoComponentData and ends as DataNotLoaded.
            if (compData.Status != FENROBEX.Data.Common.PQZStatus.OK)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = compData.Status;
                compTreeVm.UpdateComponentStatus(compData.Status);
                result = false;
            }

            if (compData.Configuration == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.NoComponentData;
                compTreeVm.UpdateComponentStatus(FENROBEX.Data.Common.PQZStatus.NoComponentData);
                result = false;
            }

            // As an as-cast, this yields null both for a null Configuration and for a payload of
            // another type, and both cases end as DataNotLoaded.
            eventsData = compData.Configuration as ComponentEventsData;

            if (eventsData == null)
            {
                eventsContainer.ClearContainer();
                eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.DataNotLoaded;
                compTreeVm.UpdateComponentStatus(FENROBEX.Data.Common.PQZStatus.DataNotLoaded);
                result = false;
            }

            // A threshold of zero turns the availability check off. For example, with a threshold
            // of 80, a DataAvailability of 65 clears the container and sets
            // LowDataAvailableForShowingEvents, while 80 or more passes.
            if (_chartDataSource.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents != 0)
            {
                if (eventsData != null && eventsData.DataAvailability < _chartDataSource.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents)
                {
                    eventsContainer.ClearContainer();
                    eventsContainer.Status = FENROBEX.Data.Common.PQZStatus.LowDataAvailableForShowingEvents;
                    compTreeVm.UpdateComponentStatus(FENROBEX.Data.Common.PQZStatus.LowDataAvailableForShowingEvents);
                    result = false;
                }
            }

            // false also comes back when only the availability check failed. UpdateComponent then
            // returns and leaves the container cleared.
            return result;
        }

        /// <summary>
        /// Creates the workspace.
        /// </summary>
        protected override void CreateWorkspace()
        {
            // Cleared first, so that a rebuild replaces the rows rather than appending to them.
            Workspace.Clear();
            var eventItemVmList = new List<EventItemViewModel>();
            // The button text is computed once and shared by every row built in this pass.
            var actionButtonContent = GetButtonActionContent();

            var componentsIDs = _chartDataSource.GetAllComponentsIDs();
            // With no components, Workspace stays empty and the sort and AddRange below are
            // skipped.
            if (componentsIDs == null || componentsIDs.Count() == 0)
            {
                return;
            }

            foreach (var componentId in componentsIDs)
            {
                if (EventsChartDataSource.TryGetEventsContainer(componentId, out var compEventContainer))
                {
                    var compName = GetComponentName(compEventContainer.ServerURL, compEventContainer.ComponentID);
                    // The same mapping gives both the channel names and the feeder names passed to
                    // each row.
                    var mapping = GetComponentSystemElectricalMap(compEventContainer.ServerURL, compEventContainer.ComponentID);
                    var channelsIdWithNames = EventsChartUtils.GetChannelsWithNames(compEventContainer, mapping);
                    var feederIdWithNames = EventsChartUtils.GetFeedersWithNames(compEventContainer, mapping);

                    // Every raw event is indexed by SystemIndex before any aggregation, so that
                    // aggregated rows can find their member events. A repeated SystemIndex keeps
                    // the last event seen.
                    var evenstDataSourceList = compEventContainer.GetEventsDataSourceList();
                    var eventsBySystemIndex = new Dictionary<long, EventDataSource>();
                    foreach (var evet in evenstDataSourceList)
                    {
                        eventsBySystemIndex[evet.Event.SystemIndex] = evet;
                    }
                    if (evenstDataSourceList != null)
                    {
                        // With PQ aggregation on, the list is replaced by the result of
                        // InvestigationUtils.AggregatePQEvents, with EventAggregatedDuration taken
                        // as a number of seconds.
                        if (ChartDisplaySettings.IsPQEventsAggregated)
                        {
                            evenstDataSourceList = InvestigationUtils.AggregatePQEvents(evenstDataSourceList, TelroLor.PQZTimeSpan.FromSeconds(ChartDisplaySettings.EventAggregatedDuration));
                        }

                        foreach (EventDataSource evt in evenstDataSourceList)
                        {
                            // Each row receives the parent view ID, component name, button text,
                            // aggregator, channel and feeder names, and this view model.
                            var eventItemVM = new EventItemViewModel(_chartDataSource.ParentViewDataSource.ID, evt, compName, actionButtonContent, EventAggregator, channelsIdWithNames, feederIdWithNames, this);

                            // handle aggragated pq events
                            if (evt.Event.SystemIndexSet != null && evt.Event.SystemIndexSet.Count > 1)
                            {
                                // Only an event whose SystemIndexSet holds more than one index
                                // gets child rows. For example, the set {10, 11, 12} gives up to
                                // three children, one for each index found in eventsBySystemIndex,
                                // and indexes not found there are skipped.
                                eventItemVM.AggragatedEvents = new RangeObservableCollection<EventItemViewModel>();
                                foreach (var ai in evt.Event.SystemIndexSet)
                                {
                                    if (eventsBySystemIndex.TryGetValue(ai, out var evd))
                                    {
                                        eventItemVM.AggragatedEvents.Add(new EventItemViewModel(_chartDataSource.ParentViewDataSource.ID, evd, compName, actionButtonContent, EventAggregator, channelsIdWithNames, feederIdWithNames, this));
                                    }
                                }
                            }
                            // The outer row is always added, whether or not it has aggregated
                            // children.
                            eventItemVmList.Add(eventItemVM);
                        }
                    }
                }
            }

            // Rows from all components are merged before sorting by StartTimePQZ. Any EventsOrder
            // value other than the two cases keeps the component-by-component build order.
            switch (ChartDisplaySettings.EventsOrder)
            {
                case EventsOrderType.Ascending:
                    eventItemVmList = eventItemVmList.OrderByDescending(x => x.StartTimePQZ).ToList();
                    break;
                case EventsOrderType.Descending:
                    eventItemVmList = eventItemVmList.OrderBy(x => x.StartTimePQZ).ToList();
                    break;
            }

            // The finished list is added to Workspace in a single AddRange call.
            Workspace.AddRange(eventItemVmList);
        }

        /// <summary>
        /// Clears the workspace.
        /// </summary>
        protected override void ClearWorkspace()
        {
            // Workspace is assigned only in this class's constructor body, after the base
            // constructor has run, so it can still be null before that.
            if (Workspace != null)
            {
                Workspace.Clear();
            }
        }

        /// <summary>
        /// Creates the display name.
        /// </summary>
        protected override string CreateDisplayName()
        {
            // A non-empty DisplayName set on the data source takes priority over the generated
            // title.
            var result = _chartDataSource.DisplayName;
            if (!String.IsNullOrEmpty(result))
            {
                return result;
            }

            var componentsIDs = _chartDataSource.GetAllComponentsIDs();
            if (componentsIDs == null || componentsIDs.Count() == 0)
            {
                return DEAULT_DISPLAY_NAME;
            }

            // Example of a generated title: names "A" and "B" give "Events Table: A; B;", a single
            // name "A" gives "Events Table: A", and no names give the default title alone.
            result = DEAULT_DISPLAY_NAME;
            var rootServersUrls = EventsChartDataSource.GetServersURLs();
            var componentNames = new List<String>();
            HashSet<Guid> components = null;

            // For each server URL that has a component set, the name of every component ID in the
            // chart is looked up against that URL, and empty names are left out.
            foreach (var rootUrl in rootServersUrls)
            {
                if (EventsChartDataSource.TryGetServerComponents(rootUrl, out components))
                {
                    foreach (var compId in componentsIDs)
                    {
                        var compName = GetComponentName(rootUrl, compId);
                        if (!String.IsNullOrEmpty(compName))
                        {
                            componentNames.Add(compName);
                        }
                    }
                }
            }
            if (componentNames.Count > 0)
            {
                result += ":";
            }
            var addSeparator = componentNames.Count > 1;
            foreach (var name in componentNames)
            {
                result += " " + name;
                if (addSeparator)
                {
                    result += ";";
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the status and status message.
        /// </summary>
        protected override void UpdateStatusAndStatusMessage()
        {
            var componentsIDs = EventsChartDataSource.GetAllComponentsIDs();

            var hasPartialFail = false;
            var hasEvents = false;
            var statusAppendix = String.Empty;
            ComponentEventsContainer compEventContainer;

            var failedComponentsNameStatus = new List<Tuple<String, PQZStatus>>();

            foreach (var cId in componentsIDs)
            {
                if (EventsChartDataSource.TryGetEventsContainer(cId, out compEventContainer))
                {
                    // The count of events currently held in the container, used only to tell
                    // whether any component has events.
                    var eventsCount = compEventContainer.Count();

                    // LowDataAvailableForShowingEvents does not count as a failure here. A
                    // component hidden for low availability therefore does not make the chart Fail
                    // or PartialFail.
                    if (compEventContainer.Status != FENROBEX.Data.Common.PQZStatus.OK && compEventContainer.Status != FENROBEX.Data.Common.PQZStatus.LowDataAvailableForShowingEvents)
                    {
                        hasPartialFail = true;
                        var compName = GetComponentName(compEventContainer.ServerURL, compEventContainer.ComponentID);
                        failedComponentsNameStatus.Add(new Tuple<string, PQZStatus>(compName, compEventContainer.Status));
                    }
                    if (eventsCount != 0)
                    {
                        hasEvents = true;
                    }
                }
            }

            // With no failed component, the status is OK and the message only tells whether any
            // events came back.
            if (!hasPartialFail)
            {
                if (!hasEvents)
                {
                    StatusMessage = NO_DATA_MSG;
                }
                else
                {
                    StatusMessage = DATA_ARRIVED_MSG;
                }

                Status = Enums.ChartDataStatus.OK;
                return;
            }

            statusAppendix = FAILED_TO_GET_DATA;
            // The message starts with the translated "from:" and is followed by each failed
            // component's name and status description.
            statusAppendix = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_From", "from") + ":";
            // create display message
            if (failedComponentsNameStatus.Count > 1)
            {
                // With several failures, each is appended as " name description;". For example,
                // two failures give "from: A desc1; B desc2;". A single failure gets no trailing
                // semicolon.
                foreach (var failedCompData in failedComponentsNameStatus)
                {
                    statusAppendix += " " + failedCompData.Item1 + " " + failedCompData.Item2.Description() + ";";
                }
            }
            else if (failedComponentsNameStatus.Count == 1)
            {
                statusAppendix += " " + failedComponentsNameStatus[0].Item1 + " " + failedComponentsNameStatus[0].Item2.Description();
            }
            // The same text goes to the tooltip, which can show it in full when the message line
            // is cut off.
            StatusMessage = statusAppendix;
            StatusMessageTooltip = statusAppendix;

            // Failures with no events anywhere give Fail. Failures alongside some events give
            // PartialFail.
            if (!hasEvents)
            {
                Status = Enums.ChartDataStatus.Fail;
            }
            else
            {
                Status = Enums.ChartDataStatus.PartialFail;
            }
        }

        /// <summary>
        /// Updates event number status in message
        /// </summary>
        public void UpdateEventsNumberMessage(int totalNumOfDisplayedEvents)
        {
            // Unlike UpdateStatusAndStatusMessage, this counts any non-OK container as failed,
            // LowDataAvailableForShowingEvents included, and in that case it leaves StatusMessage
            // unchanged.
            var componentsIDs = EventsChartDataSource.GetAllComponentsIDs();

            var hasPartialFail = false;
            var hasEvents = false;
            ComponentEventsContainer compEventContainer;
            uint totalNumOfEvents = 0;

            foreach (var cId in componentsIDs)
            {
                if (EventsChartDataSource.TryGetEventsContainer(cId, out compEventContainer))
                {
                    var eventsCount = compEventContainer.Count();

                    if (compEventContainer.Status != FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        hasPartialFail = true;
                    }
                    else
                    {
                        // TotalEventsNumber is summed as a uint from OK containers only. For
                        // example, 40 and 25 give a total of 65.
                        totalNumOfEvents += compEventContainer.TotalEventsNumber;
                    }
                    if (eventsCount != 0)
                    {
                        hasEvents = true;
                    }
                }
            }

            if (!hasPartialFail)
            {
                if (!hasEvents)
                {
                    StatusMessage = NO_DATA_MSG;
                }
                else
                {
                    StatusMessage = DATA_ARRIVED_MSG;
                    var getEventsMessage = TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_GetEventMessage", "The number of events is {0} from total {1}");
                    // For example, 30 displayed events out of 65 append ". The number of events is
                    // 30 from total 65" to the data-arrived text with the default wording.
                    StatusMessage = StatusMessage + ". " + String.Format(getEventsMessage, totalNumOfDisplayedEvents, totalNumOfEvents);
                }
            }
        }

        /// <summary>
        /// Adds the remove investigation event types.
        /// </summary>
        protected virtual void AddRemoveInvestigationEventTypes()
        {
            // The wizard is filled from the parent view's components, time range and resolution,
            // and from this chart's type and requested event types.
            var wizardObj = new Wizard.AddInvestigationDataSource();
            wizardObj.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            wizardObj.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            wizardObj.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            wizardObj.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            wizardObj.ChartType = _chartDataSource.ChartType;
            wizardObj.GetIOEvents = EventsChartDataSource.GetIOEvents;
            wizardObj.GetPQEvents = EventsChartDataSource.GetPQEvents;
            wizardObj.GetSystemEvents = EventsChartDataSource.GetSystemEvents;
            wizardObj.GetCustomEvents = EventsChartDataSource.GetCustomEvents;
            wizardObj.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            // Selected feeders are passed only when the template map exists, leaving the wizard's
            // own value otherwise.
            if (EventsChartDataSource.ComponentSelectedFeedersByTemplate != null)
            {
                wizardObj.SelectedComponentFeederIds = EventsChartDataSource.ComponentSelectedFeedersByTemplate;
            }
            // A null result leaves this chart and its data source unchanged.
            var chartDataSource = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand(wizardObj);
            if (chartDataSource != null)
            {
                // The new data source takes over this chart's ID, display name, parent view and
                // display settings, so it keeps the identity that events and filters match on.
                chartDataSource.ID = _chartDataSource.ID;
                chartDataSource.DisplayName = _chartDataSource.DisplayName;
                chartDataSource.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                chartDataSource.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;
                // In the parent's ChartsContainer, the old source is removed and the new one added
                // before the field is switched.
                chartDataSource.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                chartDataSource.ParentViewDataSource.ChartsContainer.Add(chartDataSource);
                _chartDataSource = chartDataSource;
                // When the view's selected time changed, the whole view query runs again.
                // Otherwise only this chart's data is fetched.
                if (ParentInvestigationView.IsSelectedTimeChanged) // time changed need to update the data source
                {
                    _parentInvestigationViewVM.IsQueryRunning = true;
                    _parentInvestigationViewVM.QueryCommand.Execute();
                }
                else
                {
                    GetInvestigationViewChartData(true, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows and the tree from the containers' current contents, in the same order
        /// as the constructor.
        /// </summary>
        public void RebuildWorkspace()
        {
            CreateWorkspace();
            CreateTree();
        }

        /// <summary>
        /// Without a parent view or ParentVM, the default text applies. Time sync with the slave
        /// visible gives the slave-time text, and position sync gives the view-time text. Time sync
        /// with the slave hidden keeps the default.
        /// </summary>
        private String GetButtonActionContent()
        {
            String result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_EventDetails_EventActionButtonContent_OpenEventInNewView", "Open event in new view");
            if (ParentInvestigationView != null && ParentInvestigationView.ParentVM != null)
            {
                if (ParentInvestigationView.DualPaneViewType == DualPaneViewType.TimeSynch && ParentInvestigationView.ParentVM.IsSlaveVisible)
                {
                    result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_EventDetails_EventActionButtonContent_ChangeSlaveTimeByEvent", "Change slave time by event");
                }
                else if (ParentInvestigationView.DualPaneViewType == DualPaneViewType.PositionSynch)
                {
                    result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_EventDetails_EventActionButtonContent_ChangeViewTimeByEvent", "Change view time by event");
                }
            }

            return result;
        }

        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (chartManipulationEventArgs.InvestigationViewID != ParentViewID)
            {
                return;
            }
        }

        /// <summary>
        /// Only the first top-level row with the given ID is updated. Child rows in
        /// AggragatedEvents are not searched.
        /// </summary>
        protected void EventsActionButtonContentChangeEventHandler(EventsActionButtonContentChangeEventArgs args)
        {
            if (args == null || Workspace == null) { return; }

            var item = Workspace.FirstOrDefault(x => x.ID == args.EventItemID);
            if (item != null)
            {
                item.EventActionButtonContent = GetButtonActionContent();
            }
        }

        protected void EventsActionButtonEventHandler(EventsActionButtonEventArgs args)
        {
            // Reacts only to actions from the Events chart type.
            if (args == null || Workspace == null || args.ChartType != ChartDisplayType.Events ) { return; }

            // Actions belonging to another investigation view are ignored.
            if (ParentInvestigationView.ID != args.InvestigationViewID)
            {
                return;
            }

            // Marking happens only in time sync with the slave visible. Rows with the chosen ID
            // are marked, and any other marked row is unmarked.
            if (ParentInvestigationView.DualPaneViewType == DualPaneViewType.TimeSynch && ParentInvestigationView.ParentVM.IsSlaveVisible)
            {
                foreach (var item in Workspace)
                {
                    if (item.ID == args.EventItemID)
                    {
                        item.MarkEventRow = true;
                    }
                    else if (item.MarkEventRow)
                    {
                        item.MarkEventRow = false;
                    }
                }
            }
        }

        public void UpdateComponentEventFilter(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            // Tree changes for other charts are ignored.
            if (filterChartByTreeEventArgs.ChartID != this.ID) { return; }

            // The container found here supplies the EventFilter that the cases below change.
            EventsChartDataSource.TryGetEventsContainer(filterChartByTreeEventArgs.ComponentID, out var eventsContainer);
            var filter = eventsContainer.EventFilter;

            // Checked means shown: checking an item removes it from the filter, and unchecking
            // adds it.
            var value = filterChartByTreeEventArgs.IsChecked;

            switch (filterChartByTreeEventArgs.TreeItemType)
            {
                case InvestigationTreeItemType.Channel:
                    // Value holds a boxed int for channel items. Unboxing it as any other type
                    // would throw InvalidCastException.
                    var ch = (int)filterChartByTreeEventArgs.Value;
                    if (value)
                    {
                        filter.RemoveChannelFromFilter(ch);
                    }
                    else
                    {
                        filter.AddChannelToFilter(ch);
                    }
                    break;

                case InvestigationTreeItemType.Feeder:
                    // Value holds a boxed uint for feeder items. EventType carries the parent node
                    // type and chooses between the PQ and custom feeder filters, each given the
                    // number of feeder IDs of its own type.
                    var fe = (uint)filterChartByTreeEventArgs.Value;
                    switch (filterChartByTreeEventArgs.EventType)
                    {
                        case InvestigationTreeItemType.PQEvents:
                            // The count of PQ feeders is passed, the same as CreateTree passes
                            // when it applies the template selection.
                            eventsContainer.GetPQEventsNetworkAndFeeders(out var _, out var pqfeederIds);
                            if (value)
                            {
                                filter.RemoveFeederFromFilter(fe, pqfeederIds.Count);
                            }
                            else
                            {
                                filter.AddFeederToFilter(fe, pqfeederIds.Count);
                            }
                            break;
                        case InvestigationTreeItemType.CustomEvents:
                            // For custom events the count comes from the custom events' own
                            // feeders, not the PQ ones.
                            eventsContainer.GetCustomEventsNetworkAndFeeders(out var _, out var customfeederIds);
                            if (value)
                            {
                                filter.RemoveCustomFeederFromFilter(fe, customfeederIds.Count);
                            }
                            else
                            {
                                filter.AddCustomFeederToFilter(fe, customfeederIds.Count);
                            }
                            break;
                    }
                    break;

                // Toggling a type node filters or shows that whole event type for this component.
                case InvestigationTreeItemType.PQEvents:
                    if (value)
                    {
                        filter.RemoveEventTypeFromFilter(EventType.PQ);
                    }
                    else
                    {
                        filter.AddEventTypeToFilter(EventType.PQ);
                    }
                    break;
                case InvestigationTreeItemType.SystemEvents:
                    if (value)
                    {
                        filter.RemoveEventTypeFromFilter(EventType.System);
                    }
                    else
                    {
                        filter.AddEventTypeToFilter(EventType.System);
                    }
                    break;
                case InvestigationTreeItemType.IOEvents:
                    if (value)
                    {
                        filter.RemoveEventTypeFromFilter(EventType.IO);
                    }
                    else
                    {
                        filter.AddEventTypeToFilter(EventType.IO);
                    }
                    break;
                case InvestigationTreeItemType.CustomEvents:
                    if (value)
                    {
                        filter.RemoveEventTypeFromFilter(EventType.Custom);
                    }
                    else
                    {
                        filter.AddEventTypeToFilter(EventType.Custom);
                    }
                    break;
                case InvestigationTreeItemType.NotDefinedItems:
                    if (value)
                    {
                        // FilterNotDefinedItems is always the opposite of the group's check state.
                        filter.FilterNotDefinedItems = false;
                    }
                    else
                    {
                        filter.FilterNotDefinedItems = true;
                    }
                    break;
            }
        }

        protected override void UpdateDataOnRefresh(BaseDataUpdatedEventArgs args)
        {
            // The base handling runs first, whatever the kind of update.
            base.UpdateDataOnRefresh(args);

            // Only component updates are handled past this point. Other updates stop after the
            // base handling.
            if (!(args is ComponentsDataUpdatedEventArgs)) { return; }
            HashSet<Guid> componentIDs = null;
            // Updates for a server that is not in this chart are ignored.
            if (!_chartDataSource.TryGetServerComponents(args.ServerKey.RootURL, out componentIDs)) { return; }

            // These are the updated component IDs that belong to this chart's server set. For
            // example, updates for X and Y where only Y is on the server give just Y.
            IEnumerable<Guid> matchingChannels = (args as ComponentsDataUpdatedEventArgs).UpdatedComponents.Select(x => x.Item1).Intersect(componentIDs);

            if (matchingChannels != null && matchingChannels.Count() > 0)
            {
                // Only top-level rows are renamed. Child rows in AggragatedEvents keep their owner
                // name.
                foreach (var e in Workspace)
                {
                    if (matchingChannels.Contains(e.EventDataSource.ComponentID))
                    {
                        var componentName = GetComponentName(args.ServerKey.RootURL, e.EventDataSource.ComponentID);
                        // SetOwnerName runs through _dispatcher.Invoke, so rows bound to the UI
                        // are renamed on the dispatcher's thread, and this loop waits for each
                        // call.
                        _dispatcher.Invoke(new Action<string>(e.SetOwnerName), componentName);
                    }
                }
            }
        }
    }
}
