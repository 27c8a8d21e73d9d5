/*
 * Drives the compliance widget of the Overview screen. It keeps one CompilanceStatusContainer of
 * rows per server key and mirrors the rows into ComplianceList, the flat collection the view binds
 * to. Realtime PQ events add, replace or delete rows, while an invalid refresh or a server removal
 * drops a server's rows. The event handlers first move onto the dispatcher captured at
 * construction before touching the map or the list. The commands publish events that either select
 * the chosen component or switch to PQModule with the row's identity and dates.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class ComplianceViewModel : NotificationObject
    {
        Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds one container per server key. GetOrCreateContainer adds an entry, and
        /// RemoveComponents takes it out again.
        /// </summary>
        private readonly Dictionary<ServerCompositeKey, CompilanceStatusContainer> _complianceMap;
        /// <summary>
        /// The view sets this through SelectedRow, and both commands do nothing while it is null.
        /// </summary>
        private ComponentComplianceViewModel _selectedRow;
        private IDataService _service;
        private bool _isOpen = true;
    
        public ComplianceViewModel()
        {
            this.ComplianceList = new ObservableCollection<ComponentComplianceViewModel>();
            // This is the dispatcher of the thread that constructs the object. Every handler
            // marshals onto it, so ComplianceList changes happen on that thread.
            this._dispatcher = Dispatcher.CurrentDispatcher;
            var container = ServiceLocator.Current;
            _eventAggregator = container.GetInstance<IEventAggregator>();
            _service = container.GetInstance<IDataService>();
            _complianceMap = new Dictionary<ServerCompositeKey, CompilanceStatusContainer>();           

            // PQ realtime events carry additions and deletions. Server data events matter here
            // only when they report a removed server.
            _eventAggregator.GetEvent<PQRealtimeEvent>().Subscribe(OnComplianceStatusesUpdate);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);           

            this.ChooseComponentCommand = new DelegateCommand(() =>
            {
                if (_selectedRow != null)
                {
                    _eventAggregator.GetEvent<OverviewSelectComponentEvent>().Publish(new SelectComponentArgs(_selectedRow.ServerKey, _selectedRow.ID));
                }
            });

            this.NavigateToComplianceModuleCommand = new DelegateCommand(() =>
            {
                if (_selectedRow != null)
                {
                    // The row's server key is resolved to its Server, so the switch event can
                    // carry the root server's composite key instead of the row's own key.
                    Server server = _service.GetServer(_selectedRow.ServerKey);

                    var eventArgs = new SwitchToPQModuleEventArgs(_selectedRow.ID, server.RootServer.GetServerCompositeKey(), _selectedRow.Network, _selectedRow.Feeder, _selectedRow.ComplianceCode)
                    {                        
                        Start = _selectedRow.StartDate,
                        End = _selectedRow.EndDate
                    };

                    // The PQ-specific arguments travel inside a generic module switch addressed to
                    // PQModule.
                    var swEventArgs = new SwitchModulesEventsArgs("PQModule", eventArgs);

                    _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(swEventArgs);
                }
            }        );
        }

        void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {
            // Invoke is synchronous, so the publishing thread waits while the method re-enters
            // itself on the dispatcher thread. Then this call returns.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(new Action<BaseDataUpdatedEventArgs>(OnServerUpdates), args);
                return;
            }
            // Only server removals are handled, and every other data update is ignored.
            if (args is ServerRemovedEventArgs)

            {
                var sa = args as ServerRemovedEventArgs;
                // A server that has its own container loses all its rows. Otherwise the removed
                // server is treated as one under a parent, and the parent's rows are pruned
                // instead.
                if (_complianceMap.ContainsKey(sa.ServerKey))
                {
                    // The new args carry only the server key and an invalid-refresh flag, and
                    // RemoveComponents reads only the server key.
                    RemoveComponents(new PQRealtimeEventArgs<ComplianceRealTimeStatus>(args.ServerKey, false));                   
                }
                else
                {
                    RemoveComponentsOfRemoteServer(sa);
                }
            }
        }

        private void RemoveComponentsOfRemoteServer(ServerRemovedEventArgs sa)
        {
            try
            {
                // When there is no parent key, nothing is pruned.
                if (sa.ParentServerKey.HasValue)
                {
                    if (_complianceMap.TryGetValue(sa.ParentServerKey.Value, out CompilanceStatusContainer statuses))
                    {
                        Server parentServer = _service.GetServer(sa.ParentServerKey.Value);
                        // GetAllStatuses returns a copy, so removing from the container inside
                        // this loop is allowed.
                        foreach (var item in statuses.GetAllStatuses())
                        {
                            // A row is removed only when the parent server is found and no longer
                            // has the row's component. If the parent lookup returns null, every
                            // row stays.
                            if (parentServer != null && parentServer.TryGetComponent(item.ID, out Component res) == false)
                            {
                                statuses.Remove(item.ID, item.ComplianceCode, item.Network, item.Feeder);

                                // This code already runs on the dispatcher thread, so Invoke
                                // executes the list removal right away.
                                _dispatcher.Invoke(new Action(() =>
                                {
                                    try
                                    {
                                        ComplianceList.Remove(item);
                                    }
                                    catch (Exception) { }
                                }));
                            }
                        }

                        // IsEmpty is derived from the containers, so it needs a manual
                        // notification after they change.
                        RaisePropertyChanged(nameof(IsEmpty));
                    }
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// On the first request for a key, this creates and registers an empty container, so
        /// callers never get null.
        /// </summary>
        public CompilanceStatusContainer GetOrCreateContainer(ServerCompositeKey key)
        {
            CompilanceStatusContainer statuses;
            if (!_complianceMap.TryGetValue(key, out statuses))
            {
                statuses = new CompilanceStatusContainer();
                _complianceMap[key] = statuses;
            }
            return statuses;
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            // Publishes the new state instead of raising PropertyChanged. OverviewMainViewModule
            // listens for this event and sets ShowCompliance.
            set {
                _isOpen = value;
                _eventAggregator.GetEvent<HideShowWidgetEvent>()
                    .Publish(new HideShowWidgetArgs(Enums.WidgetType.Compliance, value));
            }
        }

            public   ObservableCollection<ComponentComplianceViewModel> ComplianceList { get; set; }


        /// <summary>
        /// Raises no change notification, since the value is read only when a command runs.
        /// </summary>
        public ComponentComplianceViewModel SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value;
            }
        }

        public ICommand NavigateToComplianceModuleCommand { get; set; }
        public ICommand ChooseComponentCommand { get; set; }

        private   void OnComplianceStatusesUpdate(PQRealtimeEventArgs<ComplianceRealTimeStatus> args)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(new Action<PQRealtimeEventArgs<ComplianceRealTimeStatus>>(OnComplianceStatusesUpdate), args);
                return;
            }
            CompilanceStatusContainer container;
            try
            {
                // An invalid refresh drops every row of that server and applies none of the
                // event's statuses.
                if (!args.IsRefreshWasValid)
                {
                    RemoveComponents(args);
                }
                else
                {
                    // The container is looked up again inside the UI-thread delegate, so rows are
                    // added to the container that is registered when the delegate runs.
                    container = GetOrCreateContainer(args.ServerKey);

                    // The row changes are queued at Background priority, so they run after this
                    // method has returned and after higher-priority dispatcher work.
                    _dispatcher.BeginInvoke((Action<PQRealtimeEventArgs<ComplianceRealTimeStatus>, CompilanceStatusContainer>)((pa, c) =>
                    {
                    try
                    {
                        container = GetOrCreateContainer(pa.ServerKey);
                        // Deletions are applied before additions, so a status that one event both
                        // deletes and re-adds ends up present.
                        var status = container.RemoveRange(args.DeletedStatuses);
                        foreach (var st in status)
                        {
                            // RemoveRange returns null for misses, and removing null from the list
                            // just returns false.
                            ComplianceList.Remove(st);
                        }
               

                        foreach (ComplianceRealTimeStatus compStatus in args.NewStatuses)
                        {                      
                                // The compliance code is passed as both name and code. This keeps
                                // the container key, which is built from the name, in step with
                                // removals by code.
                                var c1 = new ComponentComplianceViewModel(compStatus.ServerKey, compStatus.ComponentID, compStatus.DisplayName, compStatus.ComplianceCode,
                                    compStatus.Network, compStatus.Feeder, compStatus.UTCStartDateTime, compStatus.UTCEndDateTime, compStatus.ComplianceCode)
                                {
                                    EndDate = compStatus.UTCEndDateTime                                   
                                };

                            // When a key already exists, the container replaces the old row, so
                            // the old row is taken out of the list as well.
                            foreach (var old in container.GetAllStatuses())
                            {
                                if (Equals(old.ID, c1.ID) && Equals(old.ComplianceCode, c1.ComplianceCode) && Equals(old.Network, c1.Network) && Equals(old.Feeder, c1.Feeder))
                                {
                                    ComplianceList.Remove(old);
                                }
                            }
                            ComplianceList.Add(c1);
                            container.Add(c1);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                    }), System.Windows.Threading.DispatcherPriority.Background, new object[] { args, container });
                }

                // IsEmpty reads the containers rather than ComplianceList, so it is re-announced
                // here after the map may have gained or lost a container.
                RaisePropertyChanged(nameof(IsEmpty));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// The container leaves the map before its rows leave the list, and the list removal runs
        /// synchronously on the dispatcher. A server with no container is left alone.
        /// </summary>
        private void RemoveComponents(PQRealtimeEventArgs<ComplianceRealTimeStatus> args)
        {
            if (_complianceMap.TryGetValue(args.ServerKey, out CompilanceStatusContainer statuses))
            {
                _complianceMap.Remove(args.ServerKey);
                if (!statuses.IsEmpty)
                {
                    _dispatcher.Invoke(new Action<IEnumerable<ComponentComplianceViewModel>>(p =>
                    {
                        try
                        {
                            foreach (var status in p)
                            {
                                ComplianceList.Remove(status);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }), new object[] { statuses.GetAllStatuses() });
                }
            }
        }

        /// <summary>
        /// Returns true when there are no containers or every container is empty, and skips null
        /// entries. For example, one empty container plus one holding a row gives false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (_complianceMap.Count == 0)
                {
                    return true;
                }

                foreach (var item in _complianceMap.Values)
                {
                    if (item != null)
                    {
                        if (!item.IsEmpty)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
