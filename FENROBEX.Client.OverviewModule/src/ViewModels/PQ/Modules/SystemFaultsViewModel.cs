/*
 * Shows a live list of system faults across servers, kept both as one container per server key and
 * as one flat observable list bound to the view. A realtime fault event does one of two things. If
 * the refresh was not valid, it drops that server's container. Otherwise it queues a dispatcher
 * job that removes deleted faults, adds new ones and renames updated ones in both the container
 * and the list. A server removal clears that server's container, or, for a server with a parent,
 * prunes faults whose components the parent no longer has.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules.SystemFaults;
using FENROBEX.CommonUI.Utils;
using TelroLor;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.OverviewModule.Events;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class SystemFaultsViewModel : NotificationObject
    {
        private Dispatcher _dispatcher;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// A container is created on the first valid update for a server key and removed when the
        /// server is removed or an invalid refresh arrives for it.
        /// </summary>
        private readonly Dictionary<ServerCompositeKey, SystemFaultsContainer> _complianceMap;

        private ComponentSystemFaultViewModel _selectedRow;

        private IDataService _dataService;

        public ComponentSystemFaultViewModel SelectedRow
        {
            get { return _selectedRow; }
            set { _selectedRow = value; }
        }

        /// <summary>
        /// Every change to this list is made through _dispatcher, because ObservableCollection
        /// raises its change events on whichever thread changes it.
        /// </summary>
        public ObservableCollection<ComponentSystemFaultViewModel> SystemFaultsList { get; set; }

        private object _lock;

        public SystemFaultsViewModel()
        {
            SystemFaultsList = new ObservableCollection<ComponentSystemFaultViewModel>();

            // The field is set directly so that construction does not publish HideShowWidgetEvent.
            _isOpen = true;
            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            _dataService = serviceLocator.GetInstance<IDataService>();
            // Captures the dispatcher of the constructing thread; later list changes are
            // marshalled to it.
            _dispatcher = Dispatcher.CurrentDispatcher;


            _complianceMap = new Dictionary<ServerCompositeKey, SystemFaultsContainer>();
            ChooseComponentCommand = new DelegateCommand(() =>
            {
                if (_selectedRow != null)
                {
                    // Publishes the selected row's server key and component ID; with no selected
                    // row the command does nothing.
                    _eventAggregator.GetEvent<OverviewSelectComponentEvent>().Publish(new SelectComponentArgs(_selectedRow.ServerKey, _selectedRow.ID));
                }
            });

            NavigateToSystemModuleCommand = new DelegateCommand(() =>
            {
                if (_selectedRow != null)
                {
                    SwitchToSystemModuleArgs args = new SwitchToSystemModuleArgs(_selectedRow.ServerKey, _selectedRow.ID);
                    SwitchModulesEventsArgs switcherArgs = new SwitchModulesEventsArgs("SystemModule", args);
                    _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(switcherArgs);
                }
            });

            _lock = new object();
            // With Prism's default subscription options these handlers run on the publishing
            // thread, which is why they reach the list only through _dispatcher.
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Subscribe(OnFaultStatusesUpdate);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);
        }

        /// <summary>
        /// Only ServerRemovedEventArgs are handled. A server with its own container is cleared
        /// entirely; otherwise, when it has a parent, the parent's container is pruned instead.
        /// </summary>
        private void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {
            var sa = args as ServerRemovedEventArgs;
            if (sa != null)
            {
                if (_complianceMap.ContainsKey(args.ServerKey))
                {
                    // Reuses the invalid-refresh path; RemoveAllComponents reads only the server
                    // key from these args.
                    RemoveAllComponents(new PQRealtimeEventArgs<SystemFaultStatus>(args.ServerKey, false));
                }
                else if (sa.ParentServerKey.HasValue)
                {
                    RemoveComponentOfRemoteServer(sa);
                }
            }
        }

        /// <summary>
        /// Walks the parent's faults and, for each component the parent server no longer has,
        /// removes the fault from the container and then, synchronously on the UI thread, from the
        /// list. Exceptions outside the dispatched block are discarded.
        /// </summary>
        private void RemoveComponentOfRemoteServer(ServerRemovedEventArgs sa)
        {
            try
            {
                if (_complianceMap.TryGetValue(sa.ParentServerKey.Value, out var container))
                {
                    // GetAllStatuses returns a copy, so removing from the container inside the
                    // loop is allowed.
                    var allComponent = container.GetAllStatuses();
                    var server = _dataService.GetServer(sa.ParentServerKey.Value);
                    foreach (var cmp in allComponent)
                    {
                        // When GetServer returns null the condition fails for every fault, so
                        // nothing is removed.
                        if (server != null && !server.TryGetComponent(cmp.ID, out var dummy))
                        {
                            container.Remove(cmp.ID, cmp.FaultStatus, cmp.StartTime);
                            _dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    SystemFaultsList.Remove(cmp);
                                }
                                catch (Exception e)
                                {
                                    UILoggerUtils.LogException(e);
                                }
                            });
                        }
                    }
                    RaisePropertyChanged("IsEmpty");
                }
            }
            catch (Exception)
            {
            }
        }

        private bool _isOpen;

        public bool IsOpen
        {
            get => _isOpen;
            // Publishes the widget state on every set, even when the value is unchanged.
            set
            {
                _isOpen = value;
                _eventAggregator.GetEvent<HideShowWidgetEvent>()
                    .Publish(new HideShowWidgetArgs(WidgetType.SystemEvents, value));
            }
        }

        public bool IsEmpty => IsNoStatuses();

        public ICommand ChooseComponentCommand { get; set; }

        public ICommand NavigateToSystemModuleCommand { get; set; }

        /// <summary>
        /// True when there are no containers or every container is empty; two servers whose
        /// containers are both empty still count as empty.
        /// </summary>
        private bool IsNoStatuses()
        {
            if (_complianceMap.Count == 0)
                return true;
            foreach (var container in _complianceMap.Values)
            {
                if (!container.IsEmpty())
                    return false;
            }
            return true;

        }
        /// <summary>
        /// Returns the existing container for the key, or creates and stores an empty one, so
        /// callers never get null.
        /// </summary>
        private SystemFaultsContainer GetContainer(ServerCompositeKey key)
        {
            if (!_complianceMap.TryGetValue(key, out var summaryViewModels))
            {
                summaryViewModels = new SystemFaultsContainer();
                _complianceMap[key] = summaryViewModels;
            }
            return summaryViewModels;
        }
        private void OnFaultStatusesUpdate(PQRealtimeEventArgs<SystemFaultStatus> args)
        {
            try
            {
                // An invalid refresh discards the server's faults instead of applying the delta
                // lists.
                if (!args.IsRefreshWasValid)
                {
                    RemoveAllComponents(args);
                }
                else
                {
                    SystemFaultsContainer container = GetContainer(args.ServerKey);
                    // Queued at Background priority, so it runs after higher-priority UI work and
                    // not before this method returns.
                    _dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action<PQRealtimeEventArgs<SystemFaultStatus>, SystemFaultsContainer>(
                            (pa, c) =>
                            {
                                // Deletions come first, so a delete and an add of the same pair in
                                // one event leaves the newly added view model in the container.
                                var viewsToUpdate = container.RemoveRange(args.DeletedStatuses);
                                try
                                {
                                    foreach (var item in viewsToUpdate)
                                    {
                                        SystemFaultsList.Remove(item);
                                    }

                                    // Each new status gets a fresh view model that goes into both
                                    // the visible list and the server's container.
                                    foreach (var item in args.NewStatuses)
                                    {
                                        var cmp = new ComponentSystemFaultViewModel(item.ServerKey, item.ComponentID,
                                            item.StatustType, item.StartTime, item.DisplayName);

                                        SystemFaultsList.Add(cmp);
                                        container.Add(cmp);
                                    }

                                    // UpdateStatus changes only ComponentName and only for pairs
                                    // the container already holds.
                                    foreach (var item in args.UpdatedStatuses)
                                    {
                                        container.UpdateStatus(item);
                                    }
                                }
                                catch (Exception e)
                                {
                                    UILoggerUtils.LogException(e);
                                }
                            }), args, container);
                }

                RaisePropertyChanged("IsEmpty");
                
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Unknown server keys do nothing. The container leaves the map first, and then its view
        /// models are removed from the list synchronously on the UI thread. GetAllStatuses is
        /// evaluated on the calling thread, before Invoke runs, so the removal works on that
        /// snapshot.
        /// </summary>
        private void RemoveAllComponents(PQRealtimeEventArgs<SystemFaultStatus> args)
        {
            if (_complianceMap.TryGetValue(args.ServerKey, out var removed))
            {
                _complianceMap.Remove(args.ServerKey);
                if (!removed.IsEmpty())
                {
                    _dispatcher.Invoke(new Action<IEnumerable<ComponentSystemFaultViewModel>>((p) =>
                    {
                        try
                        {
                            foreach (var item in p)
                            {
                                SystemFaultsList.Remove(item);
                            }
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e);
                        }
                    }), removed.GetAllStatuses());
                }
            }
        }
    }
}
