/*
 * Maintains a scatter chart of events for the selected components: a flat Workspace of event
 * items, a component tree with event, feeder and channel nodes, and _componentIDToTreeBranchMap
 * linking each component ID to its tree branch. The constructor builds the workspace and then the
 * tree from the chart data source. AddEventsSeries and RemoveEventsSeries keep the data source,
 * workspace, tree and map in step, then raise ChartAddRemoveEventsSeriesEvent so listeners can add
 * or drop series. Query results flow through GetChartData into UpdateData, which validates each
 * component's reply, rebuilds its events and records a status that UpdateStatusAndStatusMessage
 * turns into the chart status and message. Tree check changes arrive as ChartManipulationEvent and
 * edit the component's EventVisualFilter, while the settings wizard swaps the whole chart data
 * source and rebuilds everything before re-querying.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.Translator;
using System.Windows.Interactivity;
using System.Threading.Tasks;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ScatterEventsChartViewModel : ChartViewModelBase
    {
        /// <summary>
        /// Status texts used by UpdateStatusAndStatusMessage; each is read through the translation
        /// manager once, when the instance is created.
        /// </summary>
        protected readonly string FAILED_TO_GET_DATA = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToGetData", "Failed to get data");
        protected readonly string DATA_ARRIVED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");
        protected readonly string NO_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_NoDataMsg", "No events for selected time range");
        /// <summary>
        /// Used by GetDisplayNamePrefix as the title prefix when the scatter chart type is Other.
        /// </summary>
        protected readonly string DEAULT_DISPLAY_NAME = EnumHelper.Description(ChartDisplayType.ScatterChart);

        /// <summary>
        /// Raised by AddEventsSeries and RemoveEventsSeries; the args hold the component's main
        /// series first, followed by its feeder series.
        /// </summary>
        public delegate void ChartAddRemoveEventsSeries(AddRemoveScatterEventsArgs addRemoveScatterEventsArgs);
        public event ChartAddRemoveEventsSeries ChartAddRemoveEventsSeriesEvent;

        #region Constructors

        /// <summary>
        /// Order matters here: Workspace is created before CreateWorkspace clears and fills it, and
        /// the tree is built after the workspace. Both read the chart data source handed to the
        /// base class.
        /// </summary>
        public ScatterEventsChartViewModel(
            IEventAggregator eventAggregator,
            ILoggerFacade logger,
            IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase chartDataSource,
            InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(
                  eventAggregator,
                  logger,
                  investigationService,
                  investigationDialogController,
                  chartDataSource,
                  parentInvestigationViewVM)
        {
            // This chart offers a single behavior.
            AvailableBehaviors = new List<Behavior>() { new ScatterEventsChartBehavior() };
            // Must be assigned before CreateWorkspace below, which calls Clear on it and would
            // throw on null.
            Workspace = new ObservableCollection<EventDataSource>();
            ChangeInvestigationScatterEventTypesCommand = new DelegateCommand(ChangeInvestigationScatterEventTypes);
            // The aggregator event is shared by every chart and view;
            // ChartManipulationEventHandler and UpdateComponentEventFilter discard args for other
            // views and charts.
            EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            CreateWorkspace();
            CreateTree();
            // An error message already stored on the data source is shown at once as a partial
            // failure. UpdateStatusAndStatusMessage applies the same rule after every update.
            if (ScatterEventsChartDataSource != null
                && !string.IsNullOrEmpty(ScatterEventsChartDataSource.ErrorMessageInStatusBar))
            {
                StatusMessage = ScatterEventsChartDataSource.ErrorMessageInStatusBar;
                Status = ChartDataStatus.PartialFail;
            }
        }

        #endregion

        /// <summary>
        /// Yields null when the chart data source is of another type. The members below dereference
        /// it directly, so this view model expects a ScatterEventsChartDataSource.
        /// </summary>
        public ScatterEventsChartDataSource ScatterEventsChartDataSource
        {
            get { return _chartDataSource as ScatterEventsChartDataSource; }
        }

        /// <summary>
        /// Flat collection of event items from each component's main series. CreateWorkspace
        /// rebuilds it, and AddEventsSeries and RemoveEventsSeries keep it in step.
        /// </summary>
        public ObservableCollection<EventDataSource> Workspace { get; private set; }

        public DelegateCommand ChangeInvestigationScatterEventTypesCommand { get; private set; }

        /// <summary>
        /// Null unless the parent is an InvestigationViewViewModel.
        /// ChangeInvestigationScatterEventTypes reads IsSelectedTimeChanged through it.
        /// </summary>
        public InvestigationViewViewModel ParentInvestigationView
        {
            get { return _parentInvestigationViewVM as InvestigationViewViewModel; }
        }

        #region Public Methods
        /// <summary>
        /// Add displayed component events to the chart
        /// </summary>
        /// <param name="eventsSeriesDataSource">the relevant component</param>
        /// <param name="eventsSeriesFeedersDataSource">feeders that will be displayed on tree</param>
        public void AddEventsSeries(
            EventsSeriesDataSource eventsSeriesDataSource,
            IEnumerable<EventsSeriesDataSource> eventsSeriesFeedersDataSource)
        {
            // A null series is ignored silently.
            if (eventsSeriesDataSource == null)
            {
                return;
            }
            // Feeder series are never added on their own. They arrive only as the second argument,
            // together with their component.
            if (eventsSeriesDataSource.IsFeederSeries)
            {
                return;
            }
            // Adding a component that is already present does nothing: no workspace, tree or event
            // changes.
            if (!ScatterEventsChartDataSource.IsComponentExist(eventsSeriesDataSource.ComponentID))
            {
                // Made visible before it is registered with the data source.
                eventsSeriesDataSource.SetIsVisible(true);
                ScatterEventsChartDataSource.AddDataSourceItem(eventsSeriesDataSource);

                // Only the main series' events go into Workspace. Feeder series are registered
                // below, but their events are not added here.
                foreach (var item in eventsSeriesDataSource.GetEventsDataSourceList())
                {
                    Workspace.Add(item);
                }

                // For a new component this sequence must be non-null. It is enumerated here and
                // again, lazily, through Concat below.
                foreach (var item in eventsSeriesFeedersDataSource)
                {
                    item.SetIsVisible(true);
                    ScatterEventsChartDataSource.AddDataSourceItem(item);
                }

                // The tree branch is built only after the series is registered. Dictionary.Add
                // throws for an ID already in the map, so this relies on the IsComponentExist
                // check above.
                CommonInvestigationTreeViewModel componentTreeItemVM = BuildComponentTreeBranch(eventsSeriesDataSource);
                _componentIDToTreeBranchMap.Add(eventsSeriesDataSource.ComponentID, componentTreeItemVM);
                ComponentsNodes.Add(componentTreeItemVM);
                // The component list changed, so the derived title from CreateDisplayName may
                // differ.
                RaisePropertyChanged("DisplayName");

                // Concat is lazy, so the feeder sequence is walked again whenever a handler
                // enumerates the args. Example: main series M with feeders F1, F2 yields M, F1,
                // F2.
                IEnumerable<EventsSeriesDataSource> eventsSeriesDataSourceList = new List<EventsSeriesDataSource>() { eventsSeriesDataSource };
                eventsSeriesDataSourceList = eventsSeriesDataSourceList.Concat(eventsSeriesFeedersDataSource);

                AddRemoveScatterEventsArgs addRemoveScatterEventsArgs = new AddRemoveScatterEventsArgs();
                addRemoveScatterEventsArgs.Action = AddRemoveParameterActionType.Add;
                addRemoveScatterEventsArgs.EventsSeriesDataSource = eventsSeriesDataSourceList;
                RaiseChartAddRemoveParameterEvent(addRemoveScatterEventsArgs);
            }
        }

        /// <summary>
        /// Remove displayed component events from the chart
        /// </summary>
        /// <param name="eventsSeriesDataSource">the relevant component</param>
        /// <param name="eventsSeriesFeedersDataSource">feeders with displayed events that will be removed</param>
        public void RemoveEventsSeries(
            EventsSeriesDataSource eventsSeriesDataSource,
            IEnumerable<EventsSeriesDataSource> eventsSeriesFeedersDataSource)
        {
            // Unlike AddEventsSeries there is no null or feeder check, so a null series throws
            // here. Only the main series is removed from the data source. The feeders are only
            // reported in the event args below.
            ScatterEventsChartDataSource.RemoveDataSourceItem(eventsSeriesDataSource);

            // Removes the main series' items from Workspace; an item not found is skipped, because
            // Remove just returns false.
            foreach (var item in eventsSeriesDataSource.GetEventsDataSourceList())
            {
                Workspace.Remove(item);
            }

            CommonInvestigationTreeViewModel compoentTreeItemVM;
            // TryGetValue tolerates a component that has no tree branch.
            if (_componentIDToTreeBranchMap.TryGetValue(eventsSeriesDataSource.ComponentID, out compoentTreeItemVM))
            {
                ComponentsNodes.Remove(compoentTreeItemVM);
                _componentIDToTreeBranchMap.Remove(eventsSeriesDataSource.ComponentID);
            }

            // When the last series is gone, the parent deletes the whole chart and returns early,
            // so no DisplayName change and no remove event are raised.
            if (ScatterEventsChartDataSource.IsEmpty())
            {
                _parentInvestigationViewVM.DeleteInvestigationViewChart(this.ID);
                return;
            }

            RaisePropertyChanged("DisplayName");

            IEnumerable<EventsSeriesDataSource> eventsSeriesDataSourceList = new List<EventsSeriesDataSource>() { eventsSeriesDataSource };
            eventsSeriesDataSourceList = eventsSeriesDataSourceList.Concat(eventsSeriesFeedersDataSource);

            AddRemoveScatterEventsArgs addRemoveScatterEventsArgs = new AddRemoveScatterEventsArgs();
            addRemoveScatterEventsArgs.Action = AddRemoveParameterActionType.Remove;
            addRemoveScatterEventsArgs.EventsSeriesDataSource = eventsSeriesDataSourceList;
            RaiseChartAddRemoveParameterEvent(addRemoveScatterEventsArgs);
        }

        /// <summary>
        /// Splitting this chart type yields no new charts.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            return new List<ChartDataSourceBase>();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Create the base trees for selected components
        /// </summary>
        protected override void CreateTree()
        {
            // Runs again after the wizard swaps the data source. Dictionary.Add below throws for
            // an ID already in _componentIDToTreeBranchMap.
            ClearTreeCachedItems();

            var components = _chartDataSource.GetAllComponentsIDs();

            // With no component IDs, the tree stays empty.
            if (components == null || components.Count() == 0)
            {
                return;
            }

            foreach (var componentID in components)
            {
                EventsSeriesDataSource eventsSeriesDataSource;
                // Components with no events container in the data source get no branch.
                if (!ScatterEventsChartDataSource.TryGetEventsContainer(componentID, out eventsSeriesDataSource))
                {
                    continue;
                }

                CommonInvestigationTreeViewModel componentTreeItemVM = BuildComponentTreeBranch(eventsSeriesDataSource);
                _componentIDToTreeBranchMap.Add(componentID, componentTreeItemVM);
                ComponentsNodes.Add(componentTreeItemVM);
            }
        }

        /// <summary>
        /// Resolves the component name, stores it on the series, and creates the component node.
        /// The image and PQ event children are added inside the try, so a failure there still
        /// returns the bare node.
        /// </summary>
        private CommonInvestigationTreeViewModel BuildComponentTreeBranch(EventsSeriesDataSource eventsSeries)
        {
            string componentName = GetComponentName(eventsSeries.ServerURL, eventsSeries.ComponentID);
            eventsSeries.ComponentName = componentName;
            InvestigationComponentTreeItemViewModel componentTreeItemVM = new InvestigationComponentTreeItemViewModel(eventsSeries.ServerURL,
                                                                                            eventsSeries.ComponentID,
                                                                                            componentName,
                                                                                            _chartDataSource.ID,
                                                                                            _chartDataSource.ParentViewDataSource.ID,
                                                                                            _investigationService);

            // Any exception from the image lookup, the root server lookup or the tree building is
            // swallowed. The branch may then lack an image or some or all children.
            try
            {
                componentTreeItemVM.ImageSource = _investigationService.GetComponentImage(eventsSeries.ServerURL, eventsSeries.ComponentID);
                var rootServer = _investigationService.GetDataService().GetRootServerByURL(eventsSeries.ServerURL);

                AddPQEventsToTree(eventsSeries, componentTreeItemVM);
            }
            catch
            {
            }

            return componentTreeItemVM;
        }

        private void AddPQEventsToTree(EventsSeriesDataSource eventsSeries, CommonInvestigationTreeViewModel componentTreeItemVM)
        {
            // A component with no PQ events gets no Events child.
            if (eventsSeries.PQEventsCount() == 0)
            {
                return;
            }

            // The Events node starts checked.
            IsCheckSettings isCheckSettings = new IsCheckSettings(true, true);
            ScatterEventTreeViewModel pqEventTreeItemVM = new ScatterEventTreeViewModel(eventsSeries.ServerURL,
                                        eventsSeries.ComponentID,
                                        _chartDataSource.ID,
                                        _chartDataSource.ParentViewDataSource.ID,
                                        eventsSeries,
                                        EnumHelper.Description(InvestigationTreeItemType.Events),
                                        componentTreeItemVM,
                                        this,
                                        isCheckSettings,
                                        InvestigationTreeItemType.Events);

            // Feeder nodes are added first, then the not-defined channel group, and only then is
            // the Events node attached under the component.
            AddNetworksAndFeedersToTree(eventsSeries, pqEventTreeItemVM);
            AddNotDefinedNetworkFeedersToTree(eventsSeries, pqEventTreeItemVM);
            componentTreeItemVM.Children.Add(pqEventTreeItemVM);
        }

        private void AddNetworksAndFeedersToTree(EventsSeriesDataSource eventsSeries, CommonInvestigationTreeViewModel pqEventTreeItem)
        {
            Dictionary<uint, string> feedersWithNames = EventsChartUtils.GetFeedersWithNames(eventsSeries, GetComponentSystemElectricalMap(eventsSeries.ServerURL, eventsSeries.ComponentID));
            // Feeder nodes are shown only when there are at least two feeders. With one feeder, or
            // a null map, no feeder nodes or feeder containers are created.
            if (feedersWithNames == null
                || feedersWithNames.Count() < 2)
            {
                return;
            }

            List<KeyValuePair<uint, string>> feedersWithNamesList = feedersWithNames.ToList();
            // Sorted by name with string.CompareTo, which compares culturally; for example,
            // "Feeder A" comes before "Feeder B". A null name would throw.
            feedersWithNamesList.Sort((x, y) => x.Value.CompareTo(y.Value));
            foreach (KeyValuePair<uint, string> feeder in feedersWithNamesList)
            {
                // The check state mirrors the current filter: a feeder the filter already excludes
                // starts unchecked.
                IsCheckSettings isCheckSettings = new IsCheckSettings(!eventsSeries.EventFilter.IsNeedFilterFeeder(feeder.Key), true);

                // build the feeder data source
                EventsSeriesDataSource feederDataSource = null;
                // An existing feeder container is reused. Otherwise a new one is made from the
                // component series' server, component, color and event filter, keyed by the feeder
                // ID.
                if (!ScatterEventsChartDataSource.TryGetEventsContainer(eventsSeries.ComponentID, feeder.Key, out feederDataSource))
                {
                    feederDataSource = new EventsSeriesDataSource(eventsSeries.ServerURL,
                                                                      eventsSeries.ComponentID,
                                                                      feeder.Value,
                                                                      eventsSeries.Color,
                                                                      eventsSeries.EventFilter,
                                                                      null,
                                                                      true,
                                                                      true,
                                                                      feeder.Key);
                }

                ScatterEventTreeViewModel pqEventTreeItemVM = new ScatterEventTreeViewModel(eventsSeries.ServerURL,
                                                                            eventsSeries.ComponentID,
                                                                            _chartDataSource.ID,
                                                                            _chartDataSource.ParentViewDataSource.ID,
                                                                            feederDataSource,
                                                                            feeder.Value,
                                                                            pqEventTreeItem,
                                                                            this,
                                                                            isCheckSettings,
                                                                            InvestigationTreeItemType.Feeder);
                pqEventTreeItem.Children.Add(pqEventTreeItemVM);

                // Stores the feeder container in the data source, so
                // TryGetEventsContainer(componentID, feederID) finds it on later calls.
                ScatterEventsChartDataSource.SetEventsContainer(feederDataSource);
            }
        }

        private void AddNotDefinedNetworkFeedersToTree(EventsSeriesDataSource eventsSeries, CommonInvestigationTreeViewModel pqEventTreeItem)
        {
            Dictionary<int, string> channelsWithNames = EventsChartUtils.GetChannelsWithNames(eventsSeries, GetComponentSystemElectricalMap(eventsSeries.ServerURL, eventsSeries.ComponentID), true);
            // The not-defined group node is added only when at least one channel is returned.
            if (channelsWithNames != null && channelsWithNames.Count() > 0)
            {
                CommonInvestigationTreeViewModel notDefinedItemsTreeItemVM = new CommonInvestigationTreeViewModel(
                                                                                                eventsSeries.ServerURL,
                                                                                                eventsSeries.ComponentID,
                                                                                                _chartDataSource.ID,
                                                                                                _chartDataSource.ParentViewDataSource.ID,
                                                                                                InvestigationTreeItemType.NotDefinedItemsComponentLabel,
                                                                                                Translator.EnumHelper.Description(InvestigationTreeItemType.NotDefinedItemsComponentLabel),
                                                                                                pqEventTreeItem,
                                                                                                null);

                List<KeyValuePair<int, string>> channelsWithNamesList = channelsWithNames.ToList();
                // Channels are ordered by name with the same culture-aware comparison used for
                // feeders.
                channelsWithNamesList.Sort((x, y) => x.Value.CompareTo(y.Value));
                foreach (KeyValuePair<int, string> channel in channelsWithNamesList)
                {
                    // As with feeders, a channel the filter already excludes starts unchecked.
                    IsCheckSettings isCheckSettings = new IsCheckSettings(!eventsSeries.EventFilter.IsNeedFilterChannel(channel.Key), true);
                    InvestigationValueTreeItem<int> notDefinedItemTreeItemSettings =
                        new InvestigationValueTreeItem<int>(eventsSeries.ServerURL,
                                                            eventsSeries.ComponentID,
                                                            _chartDataSource.ID,
                                                            _chartDataSource.ParentViewDataSource.ID,
                                                            InvestigationTreeItemType.Channel,
                                                            channel.Key,
                                                            channel.Value,
                                                            notDefinedItemsTreeItemVM,
                                                            isCheckSettings);

                    notDefinedItemsTreeItemVM.Children.Add(notDefinedItemTreeItemSettings);
                }

                pqEventTreeItem.Children.Add(notDefinedItemsTreeItemVM);
            }
        }

        /// <summary>
        /// Invoke the wizard for chart settings change
        /// </summary>
        protected virtual void ChangeInvestigationScatterEventTypes()
        {
            // Seeds the wizard with the parent view's components, time range, resolution and name
            // map, plus this chart's current chart type and scatter event type.
            AddInvestigationDataSource addInvestigationDataSource = new AddInvestigationDataSource();
            addInvestigationDataSource.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            addInvestigationDataSource.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            addInvestigationDataSource.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            addInvestigationDataSource.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            addInvestigationDataSource.ChartType = _chartDataSource.ChartType;
            addInvestigationDataSource.ScatterEventChartType = ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType;
            addInvestigationDataSource.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            var newChartSettings = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand(addInvestigationDataSource);

            // A null result leaves the chart untouched.
            if (newChartSettings != null)
            {

                // The new settings keep this chart's ID, name, parent view and display settings,
                // so the chart keeps its identity in the view.
                newChartSettings.ID = _chartDataSource.ID;
                newChartSettings.DisplayName = _chartDataSource.DisplayName;
                newChartSettings.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                newChartSettings.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;

                //Update ChartDataSourceList
                newChartSettings.ParentViewDataSource.ChartsContainer.Remove(this._chartDataSource);
                newChartSettings.ParentViewDataSource.ChartsContainer.Add(newChartSettings);
                // Must be assigned before CreateWorkspace and CreateTree, because both read
                // _chartDataSource.
                _chartDataSource = newChartSettings;
                CreateWorkspace();
                CreateTree();
                RaisePropertyChanged("DisplayName");

                ChartOptionsEventArgs chartOptionsEventArgs = new ChartOptionsEventArgs();
                chartOptionsEventArgs.IsChartTitleUpdated = true;
                RaiseChartOptionsUpdatedEvent(chartOptionsEventArgs);

                // If the selected time changed, the parent's whole query is re-run. Otherwise only
                // this chart refetches its data.
                if (ParentInvestigationView.IsSelectedTimeChanged)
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
        /// Asks the service for scatter event data for the current data source. The request can be
        /// cancelled through _currentQueryCancellationTokenSource.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            return await _investigationService.GetInvestigationViewChartScatterEventDataAsync(ScatterEventsChartDataSource, _currentQueryCancellationTokenSource.Token);
        }

        /// <summary>
        /// Data is grouped by server URL, then by component ID. componentsForServer is overwritten
        /// for each failed server.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            HashSet<Guid> componentsForServer = null;
            // go over the components update the events data
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> configContainer in data)
            {
                // For a server that answered OK, each component is updated. IDs with no events
                // container in this chart are skipped.
                if (configContainer.Status == PQZStatus.OK)
                {
                    foreach (var eventsData in configContainer.Configuration)
                    {
                        EventsSeriesDataSource eventsSeriesDataSource;
                        if (ScatterEventsChartDataSource.TryGetEventsContainer(eventsData.Key, out eventsSeriesDataSource))
                        {
                            UpdateComponent(eventsSeriesDataSource, eventsData);
                        }
                    }
                }
                else // failed to get server data
                {
                    // When a server failed, every known component of that server is cleared and
                    // given the server's status. Example: server S with components A and B, status
                    // not OK: both are cleared and marked with that status, so
                    // UpdateStatusAndStatusMessage reports both as failed.
                    if (_chartDataSource.TryGetServerComponents(configContainer.Key, out componentsForServer))
                    {
                        foreach (var componentID in componentsForServer)
                        {
                            EventsSeriesDataSource eventsSeriesDataSource;
                            if (ScatterEventsChartDataSource.TryGetEventsContainer(componentID, out eventsSeriesDataSource))
                            {
                                eventsSeriesDataSource.ClearContainer();
                                eventsSeriesDataSource.Status = configContainer.Status;
                            }
                        }
                    }
                }
            }
        }

        protected void UpdateComponent(EventsSeriesDataSource eventsSeries, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentEventsData eventsData;

            // On failure ValidateData has already cleared the series and set its status.
            if (!ValidateData(eventsSeries, compData, out eventsData))
            {
                return;
            }

            // Each returned event is wrapped in a new EventDataSource carrying the series' server
            // URL and component ID.
            List<EventDataSource> eventDataSourceList = new List<EventDataSource>();
            foreach (FENROBEX.Data.Events.EventBase eventBase in eventsData.EventsContainer)
            {
                EventDataSource eventDataSource = new EventDataSource(eventsSeries.ServerURL,
                                                                           eventsSeries.ComponentID,
                                                                           eventBase);
                eventDataSourceList.Add(eventDataSource);
            }

            // Existing data is cleared before the new list is set, so the series holds only the
            // latest query's events.
            eventsSeries.ClearContainer();
            eventsSeries.SetData(eventDataSourceList);
            eventsSeries.Status = PQZStatus.OK;

            CommonInvestigationTreeViewModel componentTreeItem;
            // The component node is marked OK only if it is an
            // InvestigationComponentTreeItemViewModel.
            if (_componentIDToTreeBranchMap.TryGetValue(eventsSeries.ComponentID, out componentTreeItem))
            {
                InvestigationComponentTreeItemViewModel castedItem = componentTreeItem as InvestigationComponentTreeItemViewModel;
                if (castedItem != null)
                {
                    castedItem.UpdateComponentStatus(PQZStatus.OK);
                }
            }
        }

        /// <summary>
        /// Returns true only when the component has a proper tree branch, compData is non-null, its
        /// status is OK, and its configuration is ComponentEventsData. Each failing check clears
        /// the series and sets a status. Later checks overwrite earlier ones: a non-OK status with
        /// a null configuration ends as Failed_Invalid_object_property_value, since the null also
        /// fails the type check.
        /// </summary>
        protected bool ValidateData(
            EventsSeriesDataSource eventsSeries,
            ObjectConfigurationContainer<Guid, IComponentData> compData,
            out ComponentEventsData eventsData)
        {
            bool isDataValid = true;
            eventsData = null;

            CommonInvestigationTreeViewModel componentTreeItem;
            // Without a component node, the series is failed at server level but no tree node can
            // be updated.
            if (!_componentIDToTreeBranchMap.TryGetValue(eventsSeries.ComponentID, out componentTreeItem)
                || (!(componentTreeItem is InvestigationComponentTreeItemViewModel)))
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.Failed_Server_level;
                return false;
            }

            InvestigationComponentTreeItemViewModel castedItem = componentTreeItem as InvestigationComponentTreeItemViewModel;

            // A null reply returns at once, because the checks below dereference compData.
            if (compData == null)
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.Failed_Server_level;
                castedItem.UpdateComponentStatus(PQZStatus.Failed_Server_level);
                return false;
            }
            // Does not return. eventsData can still be set below, so callers must rely on the
            // return value, not on eventsData being null.
            if (compData.Status != PQZStatus.OK)
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = compData.Status;
                castedItem.UpdateComponentStatus(compData.Status);
                isDataValid = false;
            }
            if (compData.Configuration == null)
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.Failed_Server_level;
                castedItem.UpdateComponentStatus(PQZStatus.Failed_Server_level);
                isDataValid = false;
            }

            eventsData = compData.Configuration as ComponentEventsData;
            if (eventsData == null)
            {
                eventsSeries.ClearContainer();
                eventsSeries.Status = PQZStatus.Failed_Invalid_object_property_value;
                castedItem.UpdateComponentStatus(PQZStatus.Failed_Invalid_object_property_value);
                isDataValid = false;
            }
            return isDataValid;
        }

        protected override void CreateWorkspace()
        {
            // Always cleared first, so the collection ends up holding only the current data
            // source's events.
            Workspace.Clear();

            var components = _chartDataSource.GetAllComponentsIDs();

            if (components == null || components.Count() == 0)
            {
                return;
            }

            // Events are gathered in component ID order before being added to Workspace one at a
            // time.
            List<EventDataSource> eventsEvents = new List<EventDataSource>();

            foreach (var componentID in components)
            {
                EventsSeriesDataSource eventsSeriesDataSource;
                if (ScatterEventsChartDataSource.TryGetEventsContainer(componentID, out eventsSeriesDataSource))
                {
                    eventsEvents.AddRange(eventsSeriesDataSource.GetEventsDataSourceList());
                }
            }

            foreach(var item in eventsEvents)
            {
                Workspace.Add(item);
            }
        }

        protected override void ClearWorkspace()
        {
            // Guarded because Workspace is assigned only in the constructor body.
            if (Workspace != null)
            {
                Workspace.Clear();
            }
        }


        protected override string CreateDisplayName()
        {
            // An explicit display name on the data source always wins over the derived one.
            string res = _chartDataSource.DisplayName;
            if (!string.IsNullOrEmpty(res))
            {
                return res;
            }

            var components = _chartDataSource.GetAllComponentsIDs();
            res = GetDisplayNamePrefix();

            // With no components, the title is the chart type prefix alone.
            if (components == null || components.Count() == 0)
            {
                return res;
            }

            IEnumerable<string> serversURLs = ScatterEventsChartDataSource.GetServersURLs();
            List<string> componentsNamesList = new List<string>();
            foreach (string serverURL in serversURLs)
            {
                HashSet<Guid> serverComponentIDList;
                if (ScatterEventsChartDataSource.TryGetServerComponents(serverURL, out serverComponentIDList))
                {
                    foreach (Guid componentId in serverComponentIDList)
                    {
                        string componentName = GetComponentName(serverURL, componentId);
                        // Components with an empty name are left out of the title.
                        if (!string.IsNullOrEmpty(componentName))
                        {
                            componentsNamesList.Add(componentName);
                        }
                    }

                }
            }

            // The colon is added only when at least one name was found.
            if (componentsNamesList.Count > 0)
            {
                res += ":";
            }
            // With two or more names, each is followed by ";". Example: prefix "Sags", names A and
            // B gives "Sags: A; B;"; a single name A gives "Sags: A".
            bool noSeparator = componentsNamesList.Count > 1;
            foreach (string componentName in componentsNamesList)
            {
                res += " " + componentName;
                if (noSeparator)
                {
                    res += ";";
                }
            }

            return res;
        }

        private string GetDisplayNamePrefix()
        {
            string res = string.Empty;

            // Chart types not listed here leave the prefix empty.
            switch (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.Sags:
                case ScatterEventChartTypeEnum.Swells:
                case ScatterEventChartTypeEnum.Interruptions:
                case ScatterEventChartTypeEnum.Unbalances:
                case ScatterEventChartTypeEnum.VoltageChanges:
                case ScatterEventChartTypeEnum.RapidVoltageChanges:
                case ScatterEventChartTypeEnum.Transients:
                case ScatterEventChartTypeEnum.Harmonics:
                case ScatterEventChartTypeEnum.Inrush:
                    res = EnumHelper.Description(ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    res = EnumHelper.Description(ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType);
                    // For IEEE1668, the type description is followed by " - " and the IEEE1668
                    // type value. IEEE1668Type must have a value, or .Value throws.
                    res += " - " + ScatterEventsChartDataSource.ScatterEventsChartSettings.IEEE1668Type.Value.ToString();
                    break;
                case ScatterEventChartTypeEnum.Other:
                    res = DEAULT_DISPLAY_NAME;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Update status based on the requests responses
        /// </summary>
        protected override void UpdateStatusAndStatusMessage()
        {
            // Gathers every component whose events container has a non-OK status, with its name,
            // to build the failure message.
            var components = ScatterEventsChartDataSource.GetAllComponentsIDs();
            bool isFailed = false;
            string statusMessageTmp = string.Empty;
            EventsSeriesDataSource componentEventsDataSource;

            List<Tuple<string, PQZStatus>> failedComponentMessages = new List<Tuple<string, PQZStatus>>();
            foreach (var componentID in components)
            {
                // Components with no events container are not counted as failed.
                if (ScatterEventsChartDataSource.TryGetEventsContainer(componentID, out componentEventsDataSource)
                    && componentEventsDataSource.Status != PQZStatus.OK)
                {
                    isFailed = true;
                    string componentName = GetComponentName(componentEventsDataSource.ServerURL, componentEventsDataSource.ComponentID);
                    failedComponentMessages.Add(new Tuple<string, PQZStatus>(componentName, componentEventsDataSource.Status));
                }
            }

            // Whether any events are held decides Fail versus PartialFail, and no-data versus
            // data-arrived.
            bool isData = ScatterEventsChartDataSource.GetAllEventsDataSourceList().Count() != 0;
            // With no failures the chart is OK, and the message says only whether any events came
            // back.
            if (!isFailed)
            {
                if (!isData)
                {
                    StatusMessage = NO_DATA_MSG;
                }
                else
                {
                    StatusMessage = DATA_ARRIVED_MSG;
                }
                Status = ChartDataStatus.OK;
            }
            else
            {
                statusMessageTmp = FAILED_TO_GET_DATA;

                if (failedComponentMessages.Count > 0)
                {
                    // Builds "<failed> <from>:" followed by " name : status description;" for each
                    // failed component. Example with A failed: "Failed to get data from: A :
                    // <status>;".
                    statusMessageTmp = statusMessageTmp + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_From", "from") + ":";
                    foreach (Tuple<string, PQZStatus> failedItem in failedComponentMessages)
                    {
                        statusMessageTmp = statusMessageTmp + " " + failedItem.Item1 + " : " + EnumHelper.Description(failedItem.Item2) + ";";
                    }
                }
                StatusMessage = statusMessageTmp;
                StatusMessageTooltip = statusMessageTmp;
                // Failures with nothing to draw make the chart Fail. Failures alongside some data
                // make it PartialFail.
                if (!isData)
                {
                    Status = ChartDataStatus.Fail;
                }
                else
                {
                    Status = ChartDataStatus.PartialFail;
                }
            }

            // A data-source error message overrides whatever was set above and forces PartialFail.
            if (ScatterEventsChartDataSource != null
                && !string.IsNullOrEmpty(ScatterEventsChartDataSource.ErrorMessageInStatusBar))
            {
                StatusMessage = ScatterEventsChartDataSource.ErrorMessageInStatusBar;
                Status = ChartDataStatus.PartialFail;
            }
        }

        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            // Events for other investigation views are ignored.
            if (chartManipulationEventArgs.InvestigationViewID != ParentViewID)
            {
                return;
            }

            // Only tree-filter args are handled; other manipulation args are ignored here.
            if (chartManipulationEventArgs is FilterChartByTreeEventArgs)
            {
                FilterChartByTreeEventArgs filterChartByTreeEventArgs = chartManipulationEventArgs as FilterChartByTreeEventArgs;
                UpdateComponentEventFilter(filterChartByTreeEventArgs);
            }
        }


        private void UpdateComponentEventFilter(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            // The event is shared by all charts in the view, so args for another chart are
            // dropped.
            if (filterChartByTreeEventArgs.ChartID != ID)
            {
                return;
            }

            EventsSeriesDataSource esds;
            // The lookup result is not checked, so the args' component must exist in this chart or
            // esds is null and the next line throws.
            ScatterEventsChartDataSource.TryGetEventsContainer(filterChartByTreeEventArgs.ComponentID, out esds);
            EventVisualFilter eventDataFilter = esds.EventFilter;
            bool isChecked = filterChartByTreeEventArgs.IsChecked;

            // Checking a node removes its item from the filter, so the events show. Unchecking
            // adds it to the filter. Tree item types not listed change nothing.
            switch (filterChartByTreeEventArgs.TreeItemType)
            {
                case InvestigationTreeItemType.Channel:
                    // Unboxing requires the exact type: Channel args must carry a boxed int and
                    // Feeder args a boxed uint, or an InvalidCastException is thrown.
                    int channelValue = (int)filterChartByTreeEventArgs.Value;
                    if (isChecked)
                    {
                        eventDataFilter.RemoveChannelFromFilter(channelValue);
                    }
                    else
                    {
                        eventDataFilter.AddChannelToFilter(channelValue);
                    }
                    break;
                case InvestigationTreeItemType.Feeder:
                    uint feederValue = (uint)filterChartByTreeEventArgs.Value;
                    HashSet<uint> networkSendingNodeIDs, feedersSendingIDs;
                    // The number of feeders present in the series' PQ events is passed to the
                    // filter along with the feeder ID.
                    esds.GetPQEventsNetworkAndFeeders(out networkSendingNodeIDs, out feedersSendingIDs);
                    if (isChecked)
                    {
                        eventDataFilter.RemoveFeederFromFilter(feederValue, feedersSendingIDs.Count);
                    }
                    else
                    {
                        eventDataFilter.AddFeederToFilter(feederValue, feedersSendingIDs.Count);
                    }
                    break;

                // The Events node toggles the Swell event type in the filter.
                case InvestigationTreeItemType.Events:
                    if (isChecked)
                    {
                        eventDataFilter.RemoveEventTypeFromFilter(EventType.Swell);
                    }
                    else
                    {
                        eventDataFilter.AddEventTypeToFilter(EventType.Swell);
                    }
                    break;
                // The EventLabel node toggles the Dip event type.
                case InvestigationTreeItemType.EventLabel:
                    if (isChecked)
                    {
                        eventDataFilter.RemoveEventTypeFromFilter(EventType.Dip);
                    }
                    else
                    {
                        eventDataFilter.AddEventTypeToFilter(EventType.Dip);
                    }
                    break;
                case InvestigationTreeItemType.FlickerLabel:
                    if (isChecked)
                    {
                        eventDataFilter.RemoveEventTypeFromFilter(EventType.Flicker);
                    }
                    else
                    {
                        eventDataFilter.AddEventTypeToFilter(EventType.Flicker);
                    }
                    break;
                case InvestigationTreeItemType.RapidVoltageChangeLabel:
                    if (isChecked)
                    {
                        eventDataFilter.RemoveEventTypeFromFilter(EventType.RapidVoltageChange);
                    }
                    else
                    {
                        eventDataFilter.AddEventTypeToFilter(EventType.RapidVoltageChange);
                    }
                    break;
                // FilterNotDefinedItems is the inverse of the check state: unchecked means
                // not-defined items are filtered.
                case InvestigationTreeItemType.NotDefinedItemsComponentLabel:
                    if (isChecked)
                    {
                        eventDataFilter.FilterNotDefinedItems = false;
                    }
                    else
                    {
                        eventDataFilter.FilterNotDefinedItems = true;
                    }
                    break;
            }

        }

        protected override void UpdateDataOnRefresh(BaseDataUpdatedEventArgs args)
        {
            // The base refresh handling runs first. Only component data updates continue, and they
            // look up the server's components by the root URL of the args' server key.
            base.UpdateDataOnRefresh(args);

            if (!(args is ComponentsDataUpdatedEventArgs))
                return;

            HashSet<Guid> componentsForServer = null;
            _chartDataSource.TryGetServerComponents(args.ServerKey.RootURL, out componentsForServer);
        }

        private void RaiseChartAddRemoveParameterEvent(AddRemoveScatterEventsArgs addRemoveScatterEventsArgs)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            ChartAddRemoveEventsSeries handler = ChartAddRemoveEventsSeriesEvent;
            if (handler != null)
            {
                handler(addRemoveScatterEventsArgs);
            }
        }

        #endregion
    }
}
