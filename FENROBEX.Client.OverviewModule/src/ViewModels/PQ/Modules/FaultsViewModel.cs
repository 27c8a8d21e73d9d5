/*
 * Keeps a bound list of PQ fault rows in step with real-time fault status events and server
 * removals, and lets the user choose which event classes and time period the real-time service
 * tracks. Per-server FaultsContainer objects in _complianceMap record which rows belong to which
 * server, while FaultList is the collection the view shows. Handlers read and change the map under
 * its lock and push every FaultList change through the dispatcher captured at construction. The
 * settings section edits Events and SelectedTimePeriod locally: closing applies them to the
 * service and workspace, while cancelling reloads them from the service.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.ServiceLocation;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Data.RTData;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Enums.Overview;
    using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
    using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
    using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
    using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.Utils;
    using FENROBEX.Client.OverviewModule.Events;
    using FENROBEX.Client.OverviewModule.Enums;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Translator;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class FaultsViewModel : NotificationObject
    {
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; FaultList is bound UI data, so
        /// handlers change it only through Invoke on this dispatcher.
        /// </summary>
        Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// One FaultsContainer per server key, holding the row view models shown for that server,
        /// so that all of a server's rows can be found and removed together.
        /// </summary>
        private readonly Dictionary<ServerCompositeKey, FaultsContainer> _complianceMap;

        private FaultLocationTimePeriod _selectedInterval;
        private IRealTimeDataService _rtServer;
        private IDataService _dataService;
        ComponentFaultViewModel _selectedRow;

        private bool _isOpen = true;
        private bool _isSettingsSectionOpen;

        public FaultsViewModel()
        {
            FaultList = new RangeObservableCollection<ComponentFaultViewModel>();
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this must run on the
            // UI thread for later Invoke calls to reach the bound list.
            _dispatcher = Dispatcher.CurrentDispatcher;

            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();

            _rtServer = serviceLocator.GetInstance<IRealTimeDataService>();
            _dataService = serviceLocator.GetInstance<IDataService>();


            _complianceMap = new Dictionary<ServerCompositeKey, FaultsContainer>();

            _eventAggregator.GetEvent<FaultsRealTimeEvent>().Subscribe(OnFaultStatusesUpdate);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);
     
            // Copied into a new list so that InitEvents works on a snapshot of the saved workspace
            // selection.
            var selectedEvents = new List<EventClass>(FENROBEXClientWorkspace.Instance.FaultRecorderSelectedEvents);
            var allEvents = IfrastructuresUtils.InitEventClasses();

            var initedEvents = InitEvents(allEvents, selectedEvents);

            this.Events = new ReadOnlyCollection<FaultSelectedItem>(initedEvents);

            // The initial period comes from the saved workspace; CancelSettings later loads it
            // from the real-time service instead.
            SelectedTimePeriod = FENROBEXClientWorkspace.Instance.SelectedTimePeriod;

            this.ChooseComponentCommand = new DelegateCommand(() =>
            {
                // Does nothing when no row is selected; otherwise it publishes the row's server
                // key and component ID so the component gets selected elsewhere.
                if (this._selectedRow != null)
                {
                    _eventAggregator.GetEvent<OverviewSelectComponentEvent>().Publish(new Infrastructers.Events.SelectionEvents.SelectComponentArgs(_selectedRow.ServerKey, _selectedRow.ID));
                }
            });

            this.NavigateToInvestigationCommand = new DelegateCommand(() =>
            {
                if (this._selectedRow != null)
                {
                    var args = new CreateNewInvestigationBasedOnPQEventArgs();
                    args.IsBasedOnExistingInvestigation = false;
                    // The new investigation is seeded with the row's server root URL, component ID
                    // and event source.
                    args.EventDataSource = CreateEventDataSource(_selectedRow);
                    var msg = new SwitchModulesEventsArgs("InvestigationModule", args);

                    _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(msg);
                }


            });

            CloseSettingsCommand = new DelegateCommand(() =>
            {
                // Sets the field rather than the property, because the property setter runs
                // CancelSettings on close, which would overwrite the user's edits before
                // ApplySettings reads them.
                _isSettingsSectionOpen = false;
                RaisePropertyChanged("_isSettingsSectionOpen");

                ApplySettings();
            });

            CancelSettingsCommand = new DelegateCommand(() =>
            {
                // Closing through the property setter runs CancelSettings, which discards unsaved
                // checkbox and period edits.
                IsSettingsSectionOpen = false;
            });

        }
        
        /// <summary>
        /// Only ServerRemovedEventArgs are handled; every other data update is ignored.
        /// </summary>
        private void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {
            if (args is ServerRemovedEventArgs)
            {
                var serverRemovedArgs = (object)args as ServerRemovedEventArgs;
                bool tracked;
                lock (_complianceMap)
                {
                    tracked = _complianceMap.ContainsKey(serverRemovedArgs.ServerKey);
                }

                // A server with its own container loses all its rows. An untracked server with a
                // parent is treated as a remote server whose components may be listed under the
                // parent's container.
                if (tracked)
                {
                    RemoveAllComponents(new PQRealtimeEventArgs<FaultStatus>(args.ServerKey, false));
                }
                else if (serverRemovedArgs.ParentServerKey.HasValue)
                {
                    RemoveComponentsOfRemoteServer(serverRemovedArgs);
                }
            }
        }

        /// <summary>
        /// Drops from the parent's container and from FaultList each row whose component ID the
        /// parent server no longer reports. If the parent server can't be fetched, nothing is
        /// removed; any exception is logged.
        /// </summary>
        private void RemoveComponentsOfRemoteServer(ServerRemovedEventArgs args)
        {
            try
            {
                FaultsContainer cont;
                bool found;
                lock (_complianceMap)
                {
                    found = _complianceMap.TryGetValue(args.ParentServerKey.Value, out cont);
                }

                if (found)
                {
                    var s = _dataService.GetServer(args.ParentServerKey.Value);

                    foreach (var faultStatus in cont.GetAllStatuses())
                    {
                        Component c = null;
                        if (s != null)
                        {
                            if (!s.TryGetComponent(faultStatus.ID, out c))
                            {
                                cont.Remove(faultStatus.ID, faultStatus.SystemIndex, faultStatus.EventClass);
                                // Invoke blocks until the UI thread removes the row, so the list
                                // catches up before the loop moves on; a failed removal is
                                // swallowed.
                                _dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        FaultList.Remove(faultStatus);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                });
                            }
                        }
                    }

                    // Raised whenever the parent was tracked, even if no row was removed.
                    RaisePropertyChanged("IsEmpty");
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public ICommand ChooseComponentCommand { get; set; }
        public ICommand NavigateToInvestigationCommand { get; set; }
        public ICommand CloseSettingsCommand { get; set; }
        public ICommand CancelSettingsCommand { get; set; }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;

                // Publishes the show or hide request for the PQ events widget before the change
                // notification goes out to bindings.
                _eventAggregator.GetEvent<HideShowWidgetEvent>().Publish(new HideShowWidgetArgs(WidgetType.PQEvents, value));

                RaisePropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// The setter raises no notification; it only records the row that the two commands act on.
        /// </summary>
        public ComponentFaultViewModel SelectedRow
        {
            get { return _selectedRow; }
            set { _selectedRow = value; }
        }

        /// <summary>
        /// Reloads checkbox states and the time period from the real-time service, throwing away
        /// local edits; runs whenever IsSettingsSectionOpen is set to false.
        /// </summary>
        private void CancelSettings()
        {

            var selctedEvents = _rtServer.GetSelectedEvents();
            for (int i = 0; i < Events.Count; i++)
            {
                Events[i].IsSelected = selctedEvents.Contains(Events[i].Value);
            }

            SelectedTimePeriod = _rtServer.GetFaultsTrackingTimePeriod();
        }

        /// <summary>
        /// Builds a new sequence of every FaultLocationTimePeriod value with its description on
        /// each read.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableTimeIntervals => EnumHelper.GetAllValuesAndDescriptions<FaultLocationTimePeriod>();

        public ReadOnlyCollection<FaultSelectedItem> Events { get; set; }
        public RangeObservableCollection<ComponentFaultViewModel> FaultList { get; set; }

        /// <summary>
        /// Builds one FaultSelectedItem per known event class, checked when it is in the saved
        /// selection, and tells the service to track only the checked ones; unchecked classes are
        /// not sent. Example: all {A, B, C} with saved {B} gives A off, B on, C off, and a single
        /// SetEvent(B, true).
        /// </summary>
        private List<FaultSelectedItem> InitEvents(IEnumerable<EventClass> eventsClasses, IEnumerable<EventClass> selectedeventsClasses)
        {
            List<FaultSelectedItem> eventItems = new List<FaultSelectedItem>();
            // A hash set makes each membership test a lookup instead of a scan of the selection.
            var selectedEventsHash = new HashSet<EventClass>(selectedeventsClasses);

            foreach (var eventItem in eventsClasses)
            {
                FaultSelectedItem faultSelectedItem = new FaultSelectedItem(eventItem);
                faultSelectedItem.IsSelected = selectedEventsHash.Contains(eventItem);

                if (faultSelectedItem.IsSelected)
                {
                    _rtServer.SetEvent(eventItem, faultSelectedItem.IsSelected);
                }

                eventItems.Add(faultSelectedItem);
            }

            return eventItems;
        }

        private EventDataSource CreateEventDataSource(ComponentFaultViewModel selectedRow)
        {
            var dataSource = new EventDataSource(selectedRow.ServerKey.RootURL, selectedRow.ID, selectedRow.EventSource, null, true);

            return dataSource;
        }

        private void item_SelectionChanged(object sender, EventArgs e)
        {
            var item = sender as FaultSelectedItem;
            if (item != null)
            {
                _rtServer.SetEvent(item.Value, item.IsSelected);
            }
        }

        public bool IsSettingsSectionOpen
        {
            get { return _isSettingsSectionOpen; }
            set
            {
                _isSettingsSectionOpen = value;
                // Every close, including the one from ApplySettings, reloads the values from the
                // real-time service.
                if (!IsSettingsSectionOpen)
                {
                    CancelSettings();
                }
                RaisePropertyChanged("IsSettingsSectionOpen");
            }
        }

        /// <summary>
        /// Sends every event's checked state to the service, checked and unchecked alike, saves the
        /// selection and period to the workspace, then asks the service to refresh. It is async
        /// void, so all exceptions, including those from the awaited refresh, are caught and logged
        /// here.
        /// </summary>
        private async void ApplySettings()
        {
            try
            {
                var selectedEvents = new List<EventClass>();

                for (int i = 0; i < Events.Count; i++)
                {
                    _rtServer.SetEvent(Events[i].Value, Events[i].IsSelected);

                    if (Events[i].IsSelected)
                    {
                        selectedEvents.Add(Events[i].Value);
                    }
                }

                FENROBEXClientWorkspace.Instance.FaultRecorderSelectedEvents = selectedEvents.ToArray();
                FENROBEXClientWorkspace.Instance.SelectedTimePeriod = this.SelectedTimePeriod;

                _rtServer.SetTimeInterval(this.SelectedTimePeriod);

                FENROBEXClientWorkspace.Instance.Save();
                // Comes after SetEvent and SetTimeInterval, so the reload done by CancelSettings
                // reads from the service after the new values were sent.
                IsSettingsSectionOpen = false;

                await _rtServer.InvokeRefreshEvents();
            }

            catch (Exception exx)
            {
                UILoggerUtils.LogException(exx);
            }

        }

        /// <summary>
        /// Returns the server's container, creating and storing an empty one on first use, so
        /// callers never get null.
        /// </summary>
        private FaultsContainer GetContainer(ServerCompositeKey key)
        {
            FaultsContainer container = null;

            // Every read and write of the map takes this lock.
            lock (_complianceMap)
            {
                if (!_complianceMap.TryGetValue(key, out container))
                {
                    container = new FaultsContainer();
                    _complianceMap[key] = container;
                }
            }

            return container;
        }

        /// <summary>
        /// A refresh marked invalid removes every row of that server. Otherwise the deleted
        /// statuses leave both the container and FaultList, and each new status becomes a row added
        /// to both, with all list work done on the UI thread. An exception is logged and the rest
        /// of that update is skipped.
        /// </summary>
        private void OnFaultStatusesUpdate(PQRealtimeEventArgs<FaultStatus> args)
        {
            try
            {

                if (args.IsRefreshWasValid == false)
                {
                    RemoveAllComponents(args);
                    return;
                }


                var container = GetContainer(args.ServerKey);

                var s = _dataService.GetServer(args.ServerKey);

                _dispatcher.Invoke(new Action<PQRealtimeEventArgs<FaultStatus>, FaultsContainer>((pa, c) =>
                {
                    try
                    {
                        // The container maps the deleted statuses to the row view models it held,
                        // so FaultList removes those same instances.
                        var removedStatuses = container.RemoveRange(args.DeletedStatuses);

                        FaultList.RemoveRange(removedStatuses);
                        var addedStatuses = new List<ComponentFaultViewModel>();

                        foreach (var newStatus in args.NewStatuses)
                        {
                            Component component = null;
                            // When the component isn't found, the row is built with null channel
                            // and feeder name maps.
                            s.TryGetComponent(newStatus.ComponentID, out component);

                            Dictionary<uint, string> channelMap = null;
                            Dictionary<uint, string> feederMap = null;
                            if (component != null)
                            {
                                feederMap = component.GetFeedersAndNames();
                                channelMap = component.GetChannelsAndNames();
                            }

                            var newViewItem = new ComponentFaultViewModel(newStatus.ServerKey, newStatus.ComponentID, newStatus.DisplayName,
                                newStatus.EventClass, newStatus.EventSource, channelMap, feederMap);

                            FaultList.Add(newViewItem);
                            addedStatuses.Add(newViewItem);
                        }

                        // Rows enter the container in one AddRange, only after all of them are in
                        // FaultList.
                        container.AddRange(addedStatuses);

                        RaisePropertyChanged("IsEmpty");
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }), args, container);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// Forgets the server's container and removes its rows from FaultList on the UI thread. It
        /// does nothing for an untracked server, and raises IsEmpty only when the container held
        /// rows.
        /// </summary>
        private void RemoveAllComponents(PQRealtimeEventArgs<FaultStatus> args)
        {
            FaultsContainer container;
            bool found;
            lock (_complianceMap)
            {
                found = _complianceMap.TryGetValue(args.ServerKey, out container);
            }

            if (found)
            {
                try
                {
                    lock (_complianceMap)
                    {
                        // Removed from the map before the rows leave the list, so IsEmpty no
                        // longer counts this server.
                        _complianceMap.Remove(args.ServerKey);
                    }

                    if (container.IsEmpty() == false)
                    {
                        _dispatcher.Invoke(new Action<IEnumerable<ComponentFaultViewModel>>((p) =>
                        {
                            try
                            {
                                FaultList.RemoveRange(container.GetAllStatuses());
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        }), container.GetAllStatuses());

                        RaisePropertyChanged("IsEmpty");
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        public FaultLocationTimePeriod SelectedTimePeriod
        {
            get
            {
                return _selectedInterval;
            }
            set
            {
                _selectedInterval = value;
                RaisePropertyChanged("SelectedTimePeriod");
            }
        }

        /// <summary>
        /// Recomputed on each read; bindings learn of changes only through the explicit
        /// RaisePropertyChanged("IsEmpty") calls.
        /// </summary>
        public bool IsEmpty => IsNoStatuses();

        /// <summary>
        /// True when no server is tracked or every tracked container is empty; false as soon as any
        /// container holds a row.
        /// </summary>
        private bool IsNoStatuses()
        {
            lock (_complianceMap)
            {
                if (this._complianceMap.Count == 0)
                {
                    return true;
                }

                foreach (var faultContainer in this._complianceMap.Values)
                {
                    if (faultContainer.IsEmpty() == false)
                    {
                        return false;
                    }
                }

                return true;
            }
        }


    }
}
