/*
 * Builds an IEEE 1366 reliability table and a filter tree from the events in the chart data
 * source. GetChartData loads the customer-served count for every server, component and feeder into
 * CustomerServedParams. CreateWorkspace uses those counts to turn each component's events into one
 * row per run of same-feeder events, then adds a totals row after that component's rows. Tree
 * checkbox changes reach SetFilter, which records excluded components and feeders;
 * RebuildWorkspace then rebuilds the rows from those exclusions. CreateTree also pushes the
 * exclusions into each container's EventFilter so the feeder checkboxes show them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Behaviors.Chart;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels.IvestigationViewChart.EventsChart;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Data.Events;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Configurations.ElectricalMapping;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Table view model whose Workspace holds interleaved feeder rows and per-component total rows,
    /// rebuilt in full on each CreateWorkspace call.
    /// </summary>
    public class IEEE1366ChartViewModel : EventsChartBasedViewModel
    {
        public ObservableCollection<IEEE1366RowItemViewModel> Workspace { get; private set; }

        /// <summary>
        /// Counts every component ID in the data source, including components currently excluded
        /// through SetFilter, and gives 0 when the source returns null.
        /// </summary>
        public int ComponentCount
        {
            get
            {
                IEnumerable<Guid> compIDList = _chartDataSource.GetAllComponentsIDs();
                return compIDList == null ? 0 : compIDList.ToList().Count;
            }
        }

        /// <summary>
        /// Entries are (server URL, component ID, feeder number, customers served); CreateWorkspace
        /// matches events on the first three items and uses the fourth as CS.
        /// </summary>
        public List<Tuple<string, Guid, uint, double>> CustomerServedParams { get; set; } =
            new List<Tuple<string, Guid, uint, double>>();

        /// <summary>
        /// Components unchecked in the tree; CreateWorkspace drops them entirely, but CreateTree
        /// still builds their nodes.
        /// </summary>
        private HashSet<Guid> _filteredComponents = new HashSet<Guid>();
        /// <summary>
        /// Per-component sets of unchecked feeder numbers; SetFilter removes a component's key once
        /// its set empties, so an empty dictionary means no feeder filtering.
        /// </summary>
        private Dictionary<Guid, HashSet<uint>> _filteredFeeders = new Dictionary<Guid, HashSet<uint>>();
        /// <summary>
        /// Workspace index of the first row of the component being built, read by AddTheTotalRow to
        /// choose which rows to total.
        /// </summary>
        private int _totalRowStartIndex;
        protected readonly string DEFAULT_DISPLAY_NAME = TranslationManager.Instance.TranslateOrSetDefault("Investigation_IEEE1366Chart_DefaultDisplayNameTitle", "IEEE 1366 Table");

        public IEEE1366ChartViewModel(IEventAggregator eventAggregator,
                                                 ILoggerFacade logger,
                                                 IInvestigationService investigationService,
                                                 IInvestigationDialogController investigationDialogController,
                                                 ChartDataSourceBase chartDataSource,
                                                 InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // InitWorkspace must run before CreateWorkspace, whose ClearWorkspace calls
            // Workspace.Clear.
            AvailableBehaviors = new List<System.Windows.Interactivity.Behavior> { new IEEE1366ChartBehavior() };
            InitWorkspace();
            CreateWorkspace();
            CreateTree();

            // int.MaxValue removes any practical cap on how many events the chart keeps for this
            // table.
            chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents = int.MaxValue;
            IsNeedAddRemoveInvestigationEvents = false; //allow duplicate events on same locations in this table
        }

        /// <summary>
        /// Keeps exclusion sets, so a checked item is removed from them and an unchecked one added;
        /// adding twice or removing an absent ID has no effect. Only records state: the caller must
        /// still rebuild the workspace. Tree item types other than component and feeder are
        /// ignored.
        /// </summary>
        internal void SetFilter(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            switch (filterChartByTreeEventArgs.TreeItemType)
            {
                case InvestigationTreeItemType.Component:
                    if (filterChartByTreeEventArgs.IsChecked)
                        _filteredComponents.Remove(filterChartByTreeEventArgs.ComponentID);
                    else
                        _filteredComponents.Add(filterChartByTreeEventArgs.ComponentID);
                    break;
                case InvestigationTreeItemType.Feeder:
                    if (filterChartByTreeEventArgs.IsChecked)
                    {
                        HashSet<uint> comFeeders;
                        if (_filteredFeeders.TryGetValue(filterChartByTreeEventArgs.ComponentID, out comFeeders))
                        {
                            // Value arrives untyped and is cast to a feeder number; for example,
                            // rechecking feeder 3 of a component whose excluded set is {3} empties
                            // the set and drops the component's key.
                            comFeeders.Remove((uint)filterChartByTreeEventArgs.Value);
                            if (comFeeders.Count == 0)
                                _filteredFeeders.Remove(filterChartByTreeEventArgs.ComponentID);
                        }
                    }
                    else
                    {
                        HashSet<uint> comFeeders;
                        if (!_filteredFeeders.TryGetValue(filterChartByTreeEventArgs.ComponentID, out comFeeders))
                        {
                            comFeeders = new HashSet<uint>();
                            _filteredFeeders[filterChartByTreeEventArgs.ComponentID] = comFeeders;
                        }
                        comFeeders.Add((uint)filterChartByTreeEventArgs.Value);
                    }
                    break;
                default:
                    break;
            }
        }

        private void InitWorkspace()
        {
            Workspace = new ObservableCollection<IEEE1366RowItemViewModel>();
        }
        private void AddFeederRows(IEEE1366RowItemViewModel feederRow)
        {
            Workspace.Add(feederRow);
        }

        /// <summary>
        /// Rebuilds rows and, unless told otherwise, the tree; any exception is logged instead of
        /// thrown, so a failure can leave Workspace partly filled.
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
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        protected override void ClearWorkspace()
        {
            Workspace.Clear();
        }
        /// <summary>
        /// For each non-excluded component that has an events container and an electrical map,
        /// events are filtered by feeder, optionally aggregated, expanded into one entry per
        /// matching feeder and grouped into rows.
        /// </summary>
        protected override void CreateWorkspace()
        {
            ClearWorkspace();

            IEnumerable<Guid> compIDList = _chartDataSource.GetAllComponentsIDs();
            // The list is materialised here so Count() and the later loop enumerate it only once.
            compIDList = compIDList?.Except(_filteredComponents).ToList();
            if (compIDList == null || compIDList.Count() == 0)
                return;

            foreach (var compID in compIDList)
            {
                ComponentEventsContainer compEventContainer;
                if (!EventsChartDataSource.TryGetEventsContainer(compID, out compEventContainer))
                    continue;

                SystemElectricalMap sysMap = null;
                try
                {
                    // Components whose map cannot be loaded are skipped silently, since feeder
                    // names for the rows come from this map.
                    sysMap = GetComponentSystemElectricalMap(compEventContainer.ServerURL, compEventContainer.ComponentID);
                }
                catch (Exception ex)
                {
                    sysMap = null;
                }

                if (sysMap == null)
                    continue;

                var eventDSList = compEventContainer.GetEventsDataSourceList();
                if (eventDSList == null)
                    continue;

                //First, filter the events by the desired feeders
                eventDSList = FilterByFeeders(eventDSList);

                // When aggregation is on, nearby PQ events are merged over a window of
                // EventAggregatedDuration seconds before counting, which lowers CI.
                if (ChartDisplaySettings.IsPQEventsAggregated)
                    eventDSList = InvestigationUtils.AggregatePQEvents(eventDSList, PQZTimeSpan.FromSeconds(ChartDisplaySettings.EventAggregatedDuration));

                var fromDB = new List<Tuple<string, Guid, uint, double, EventDataSource>>();

                //For each event, Get all its feeders and map it to the data from Customer Served according to the server, component and feeder                
                foreach (var interrupt in eventDSList)
                {
                    bool isCountAsEvent = true;
                    // With HideMaskedEvents set, masked events are left out of every count and
                    // duration; otherwise all events count.
                    if (ChartDisplaySettings.HideMaskedEvents)
                    {
                        isCountAsEvent = !interrupt.Event.IsMask;
                    }
                    if (isCountAsEvent)
                    {
                        var feeders = (interrupt.Event as PQEvent).Feeders;
                        if (feeders != null)
                            foreach (var feeder in feeders)
                            {
                                HashSet<uint> excludedFeeders;
                                // FilterByFeeders keeps an event while any of its feeders is still
                                // checked, so the excluded feeders of that event are removed again
                                // here one by one.
                                if (_filteredFeeders.TryGetValue(interrupt.ComponentID, out excludedFeeders) && excludedFeeders.Contains(feeder))
                                    continue;
                                // Feeders without a customer-served entry produce no data, so
                                // events on them never reach the table.
                                var dataFromCustomerServed = CustomerServedParams.FirstOrDefault(data =>
                                    data.Item1 == interrupt.ServerURL && data.Item2 == interrupt.ComponentID && data.Item3 == feeder);
                                if (dataFromCustomerServed != null)
                                {
                                    var dataFromDB = new Tuple<string, Guid, uint, double, EventDataSource>(interrupt.ServerURL,
                                        interrupt.ComponentID, feeder, dataFromCustomerServed.Item4, interrupt);
                                    fromDB.Add(dataFromDB);
                                }
                            }
                    }
                }

                // Components with no matched data add neither rows nor a totals row.
                if (fromDB.Count <= 0)
                    continue;//Skipping this componentEvent since it has no feeder's customer served data

                _totalRowStartIndex = Workspace.Count;

                int eventsAmount = 1;
                var dataToBundle = fromDB.ElementAt(0);

                double duration = dataToBundle.Item5.Event.Duration.TotalMinutes;


                // Grouping only merges neighbouring entries with the same server, component and
                // feeder. For example, feeders in order 1,1,2,1 give three rows: feeder 1 with CI
                // 2, feeder 2 with CI 1, and feeder 1 again with CI 1.
                if (fromDB.Count > 1)
                {
                    for (int i = 1; i < fromDB.Count; i++)
                    {
                        //checking if there is a new combination of component, feeder, duration and events
                        if (fromDB[i].Item1 == dataToBundle.Item1
                                   && fromDB[i].Item2 == dataToBundle.Item2
                                   && fromDB[i].Item3 == dataToBundle.Item3)
                        {
                            //adding the next duration to the previous one and adding one count to the amount of events
                            duration += fromDB[i].Item5.Event.Duration.TotalMinutes;
                            eventsAmount++;
                        }
                        else
                        {
                            // Index i - 1 points at the last entry of the finished group, which
                            // carries the same server, component, feeder and CS as its first.
                            AddRowToWorkspace(sysMap, fromDB, eventsAmount, duration, i - 1);
                            dataToBundle = fromDB.ElementAt(i);
                            eventsAmount = 1;
                            duration = dataToBundle.Item5.Event.Duration.TotalMinutes;
                        }

                    }
                    // Writes the group still open when the loop ends.
                    AddRowToWorkspace(sysMap, fromDB, eventsAmount, duration, fromDB.Count - 1);
                }
                else //if the list only contains one component with no duplicates, a normal row is added
                {
                    AddRowToWorkspace(sysMap, fromDB, eventsAmount, duration, 0);
                }
                // Called inside the component loop, so a totals row follows each component's rows.
                AddTheTotalRow();
            }
        }

        /// <summary>
        /// CS, CI and CMI are summed. SAIDI, SAIFI and CAIDI are averaged over the current component's rows.
        /// For example, two rows with SAIDI 2 and 4 give 3. A NaN in any row makes that average
        /// NaN.
        /// </summary>
        private void AddTheTotalRow()
        {
            double totalCS = 0;
            int totalCI = 0;
            double totalCMI = 0;
            double totalSAIDIe = 0;
            double totalSAIFIe = 0;
            double totalCAIDI = 0;
            // Only rows added since _totalRowStartIndex for this component count, so rows and
            // totals of earlier components stay out.
            int rowCount = Workspace.Count - _totalRowStartIndex;
            foreach (var item in Workspace.Skip(_totalRowStartIndex))
            {
                totalCS += item.CS;
                totalCI += item.CI;
                totalCMI += item.CMI;
                totalSAIDIe += item.SAIDI;
                totalSAIFIe += item.SAIFI;
                totalCAIDI += item.CAIDI;
            }

            Workspace.Add(new IEEE1366RowItemViewModel("")
            {
                ComponentName = "Total",
                FeederName = String.Empty,
                CS = totalCS,
                CI = totalCI,
                CMI = totalCMI,
                SAIDI = totalSAIDIe / rowCount,
                SAIFI = totalSAIFIe / rowCount,
                CAIDI = totalCAIDI / rowCount
            });
            // NotifyChange is raised after the initializer so bindings read the final values.
            Workspace.ElementAt(Workspace.Count - 1).NotifyChange();
        }

        /// <summary>
        /// Builds one row from a feeder group: CS is the customer count, CI the number of events
        /// and CMI their total minutes. For example, CS 200, 3 events and 30 minutes give SAIDI
        /// 0.15, SAIFI 0.015 and CAIDI 10. A CS of 0 or less makes SAIDI and SAIFI NaN. The double
        /// CS makes the SAIFI division fractional even though eventsAmount is an int.
        /// </summary>
        private void AddRowToWorkspace(SystemElectricalMap electricalMap, List<Tuple<string, Guid, uint, double, EventDataSource>> listOfData, int eventsAmount, double duration, int i)
        {
            Workspace.Add(new IEEE1366RowItemViewModel(String.Empty)
            {
                ComponentName = GetComponentName(listOfData[i].Item2),
                FeederName = electricalMap.GetFeederName(listOfData[i].Item3),
                CS = listOfData[i].Item4,
                CI = eventsAmount,
                CMI = duration,
                SAIDI = listOfData[i].Item4 > 0 ? duration / listOfData[i].Item4 : double.NaN,
                SAIFI = listOfData[i].Item4 > 0 ? eventsAmount / listOfData[i].Item4 : double.NaN,
                CAIDI = eventsAmount > 0 ? duration / eventsAmount : double.NaN
            });
            Workspace.ElementAt(Workspace.Count - 1).NotifyChange();
        }
        /// <summary>
        /// Tries the chart data source first, then the parent investigation's name map. The
        /// translated "N/A" is used only when that map exists, so with no map an empty name is
        /// returned.
        /// </summary>
        private string GetComponentName(Guid compID)
        {
            string compName = string.Empty;
            _chartDataSource.TryGetComponentName(compID, out compName);
            if (string.IsNullOrEmpty(compName) && _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null)
            {
                if (!_chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(compID, out compName)
                    || string.IsNullOrEmpty(compName))
                    compName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
            }
            return compName;
        }
        /// <summary>
        /// Starts the base data load first so it runs while the feeder list is built. Each
        /// component gets feeders 1 through FeedersCount, or none without a map. GetCustomerParam
        /// runs on the thread pool and its Result is waited on before the base task is awaited, so
        /// CustomerServedParams is replaced before the data returns.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            var recordsLoadingTask = base.GetChartData();
            List<Tuple<string, Guid, uint>> feedersList = new List<Tuple<string, Guid, uint>>();
            foreach (var serverURL in EventsChartDataSource.GetServersURLs())
            {
                HashSet<Guid> compIDs = null;
                if (EventsChartDataSource.TryGetServerComponents(serverURL, out compIDs))
                {
                    foreach (var compID in compIDs)
                    {
                        var sysMap = GetComponentSystemElectricalMap(serverURL, compID);
                        var feederCount = sysMap != null ? sysMap.FeedersCount : 0;
                        for (uint feeder = 1; feeder <= feederCount; feeder++)
                        {
                            feedersList.Add(new Tuple<string, Guid, uint>(serverURL, compID, feeder));
                        }
                    }
                }
            }
            var qCSP = Task.Run(() => { return GetCustomerParam(feedersList); });

            CustomerServedParams = qCSP.Result;

            return await recordsLoadingTask;
        }
        protected override string GetDefaultName()
        {
            return DEFAULT_DISPLAY_NAME;
        }
        /// <summary>
        /// Returns the input list unchanged, with no copy, when no feeders are excluded. Otherwise
        /// an event is dropped only when every one of its feeders is excluded. For example, with
        /// excluded {2}, an event on {1,2} is kept and an event on {2} is dropped.
        /// </summary>
        private IEnumerable<EventDataSource> FilterByFeeders(IEnumerable<EventDataSource> eventDSList)
        {
            if (eventDSList == null)
                return null;

            if (_filteredFeeders.Count == 0)
                return eventDSList;

            var filteredList = new List<EventDataSource>();
            foreach (var eventDS in eventDSList)
            {
                HashSet<uint> feeders;
                if (_filteredFeeders.TryGetValue(eventDS.ComponentID, out feeders))
                {
                    // An event that is not a PQEvent or has no Feeders list is kept.
                    var pqEvent = eventDS.Event as PQEvent;
                    if (pqEvent == null || pqEvent.Feeders == null || pqEvent.Feeders.Except(feeders).ToList().Count > 0)
                        filteredList.Add(eventDS);
                }
                else
                {
                    filteredList.Add(eventDS);
                }
            }
            return filteredList;
        }

        /// <summary>
        /// Rebuilds the component nodes from the cached containers and syncs each container's
        /// EventFilter with the feeder exclusions so the feeder checkboxes match the table.
        /// </summary>
        protected override void CreateTree()
        {
            ClearTreeCachedItems();
            IEnumerable<Guid> compIDList = _chartDataSource.GetAllComponentsIDs();
            if (compIDList == null || compIDList.Count() == 0)
                return;
            foreach (var compID in compIDList)
            {
                ComponentEventsContainer compEventContainer;
                if (!EventsChartDataSource.TryGetEventsContainer(compID, out compEventContainer))
                    continue;

                //Add the relationship between each event to its feeders
                HashSet<uint> networkIDs = null;
                HashSet<uint> feedersIDs = null;
                // The network IDs are not used here; only the feeder IDs drive the filter.
                compEventContainer.GetPQEventsNetworkAndFeeders(out networkIDs, out feedersIDs);

                //Filter all the available Feeders first
                foreach (var feedersID in feedersIDs)
                {
                    // Set the initial filtering
                    compEventContainer.EventFilter.RemoveFeederFromFilter(feedersID, feedersIDs.Count);

                    // Clear the filtering by the component properties filter
                    if (EventsChartDataSource.ComponentSelectedFeedersByTemplate != null &&
                        EventsChartDataSource.ComponentSelectedFeedersByTemplate.ContainsKey(compID) &&
                        !EventsChartDataSource.ComponentSelectedFeedersByTemplate[compID].Contains(feedersID))
                    {
                        compEventContainer.EventFilter.AddFeederToFilter(feedersID, feedersIDs.Count);
                    }
                }

                if (_filteredFeeders != null && _filteredFeeders.ContainsKey(compID))
                {
                    foreach (var feederID in _filteredFeeders[compID])
                    {
                        compEventContainer.EventFilter.AddFeederToFilter(feederID, feedersIDs.Count);
                    }
                }

                var compNode = BuildComponentTreeBranch(compEventContainer);
                _componentIDToTreeBranchMap.Add(compID, compNode);
                ComponentsNodes.Add(compNode);
            }
        }

        /// <summary>
        /// Feeder child nodes are only created when the component has more than one named feeder.
        /// In that case the component's own checkbox is turned off and feeders are listed in name
        /// order.
        /// </summary>
        private CommonInvestigationTreeViewModel BuildComponentTreeBranch(ComponentEventsContainer eventsContainer)
        {
            var compName = GetComponentName(eventsContainer.ServerURL, eventsContainer.ComponentID);

            IsCheckSettings isCheckSettings = new IsCheckSettings(true, true);

            var compNode = new IEEE1366ComponentTreeItemVM(eventsContainer.ServerURL, eventsContainer.ComponentID, compName,
                    _chartDataSource.ID, _chartDataSource.ParentViewDataSource.ID, _investigationService, isCheckSettings);
            compNode.ImageSource = _investigationService.GetComponentImage(eventsContainer.ServerURL, eventsContainer.ComponentID);

            Dictionary<uint, string> feederNames = EventsChartUtils.GetFeedersWithNames(eventsContainer, GetComponentSystemElectricalMap(eventsContainer.ServerURL,
                eventsContainer.ComponentID));
            if (feederNames != null && feederNames.Count() > 1)
            {
                compNode.IsCheckedFeatureEnabled = false;
                var feederList = feederNames.ToList();
                feederList.Sort((x, y) => x.Value.CompareTo(y.Value));
                foreach (var feeder in feederList)
                {
                    // A feeder starts checked unless the container's filter currently filters it
                    // for interruption events.
                    IsCheckSettings feederIsCheckSettings = new IsCheckSettings(!eventsContainer.EventFilter.IsNeedFilterFeeder(feeder.Key, FENROBEX.CommonUI.Enums.EventType.Interruption), true);
                    var feederNode = new InvestigationValueTreeItem<uint>(eventsContainer.ServerURL, eventsContainer.ComponentID,
                                       _chartDataSource.ID, _chartDataSource.ParentViewDataSource.ID,
                                       InvestigationTreeItemType.Feeder, feeder.Key, feeder.Value, compNode, feederIsCheckSettings);
                    compNode.Children.Add(feederNode);
                }
            }
            return compNode;
        }
    }
}
