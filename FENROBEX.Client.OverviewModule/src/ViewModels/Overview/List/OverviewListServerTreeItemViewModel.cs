/*
 * Provides the server node of the overview list tree. It subscribes to system-fault and compliance
 * events and routes each status to the direct child component whose key matches. System-fault
 * updates arrive as new, deleted and updated lists, and each is applied to the component's
 * SystemStatus on the dispatcher. Compliance updates are grouped by component and handed to each
 * component as a batch. Changes to SelectedTags switch the tag display on or off.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class OverviewListServerTreeItemViewModel : ServerTreeItemViewModel
    {
        #region Constructor

        public OverviewListServerTreeItemViewModel(TreeViewModel treeView,
            ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer
                configurationParameterAndValueContainer,
            ConnectionState connectionState,
            bool supportRemoteServerHierarchy,
            IDataService dataservice,
            ITreeItemFactory treeItemFactory,
            Microsoft.Practices.Prism.Events.IEventAggregator eventAgregator,
            ServerCompositeKey? rootServerKey = null,
            ServerCompositeKey? parentServerKey = null)
            : base(treeView,
                serverKey,
                configurationParameterAndValueContainer,
                connectionState,
                supportRemoteServerHierarchy,
                dataservice,
                treeItemFactory,
                rootServerKey,
                parentServerKey)
        {
            // Both subscriptions use the event aggregator field rather than the constructor
            // parameter, so that field must already be set when this constructor body runs.
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>()
                .Subscribe(OnRealtimeSystemStatuses);


            SelectedTags.CollectionChanged += SelectedTags_CollectionChanged;


            _eventAggregator.GetEvent<ComplianceUpdatedEvent>().Subscribe(OnComplianceUpdated);

        }

        private void SelectedTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Tags are shown only while at least one is selected. Adding the first tag shows
                // them and removing the last hides them, while other changes call nothing.
                bool shouldShow = SelectedTags.Count > 0;
                if (DisplayTags != shouldShow)
                {
                    SetTagsVisibility(shouldShow);
                }
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception);
            }
        }

        private void OnComplianceUpdated(ComplianceUpdateEventArgs args)
        {
            // A null or empty status list leaves all components unchanged.
            if (args.ComplianceStatuses != null && args.ComplianceStatuses.Count() > 0)
            {
                // Groups the statuses by ComponentID so that each component receives all of its
                // statuses in one call.
                var complianceStatusesByGroup = from s in args.ComplianceStatuses group s by s.ComponentID into g select g;

                var statusesByGuids = new Dictionary<Guid, IEnumerable<ComplianceRealTimeStatus>>();
                foreach (var group in complianceStatusesByGroup)
                {
                    statusesByGuids[group.Key] =
                        group;
                }

                // Iterates over a copy of the component map's values, so changes to the map during
                // the loop do not disturb the enumeration.
                var comps = new List<ComponentTreeItemViewModel>(_directComponentsMap.Values);
                foreach (var comp in comps)
                {
                    IEnumerable<ComplianceRealTimeStatus> status;
                    // Components with no status in this update keep their current compliance
                    // state.
                    if (statusesByGuids.TryGetValue(comp.ComponentKey, out status))
                    {
                        // Only overview-list components accept compliance statuses; the
                        // null-conditional call skips any other component type.
                        var vm = comp as OverviewListComponentTreeItemViewModel;
                        vm?.SetComplianceStatuses(status);
                    }
                }
            }
        }

        public string SystemStatus
        {
            get
            {
                return String.Empty;
            }

            set
            {
            }
        }

        #endregion

        private void OnRealtimeSystemStatuses(PQRealtimeEventArgs<SystemFaultStatus> args)
        {
            try
            {
                if (!args.ServerKey.Equals(args.ServerKey))
                {
                    return;
                }

                // An invalid refresh is ignored as a whole, so no component status is touched.
                if (!args.IsRefreshWasValid)
                {
                    return;
                }

                // first we generate maps for the new, deleted and updated statuses
                var newStatusesMap = new Dictionary<Guid, SystemFaultStatus>();
                foreach (var status in args.NewStatuses)
                {
                    // If a component ID appears twice in one list, the last status in that list
                    // wins.
                    newStatusesMap[status.ComponentID] = status;
                }
                var deletedStatusesMap = new Dictionary<Guid, SystemFaultStatus>();
                foreach (var status in args.DeletedStatuses)
                {
                    deletedStatusesMap[status.ComponentID] = status;
                }
                var updatedStatusesMap = new Dictionary<Guid, SystemFaultStatus>();
                foreach (var status in args.UpdatedStatuses)
                {
                    updatedStatusesMap[status.ComponentID] = status;
                }

                var comps = new List<ComponentTreeItemViewModel>(_directComponentsMap.Values);
                foreach (var comp in comps)
                {
                    SystemFaultStatus status;
                    var vm = comp as OverviewListComponentTreeItemViewModel;

                    if (newStatusesMap.TryGetValue(comp.ComponentKey, out status))
                    {
                        // Each status assignment runs through the dispatcher so the view-model
                        // property is set on its thread.
                        _dispatcher.Invoke(new Action(() =>
                        {
                            vm.SystemStatus = status.StatustType;
                        }));
                    }

                    // New, deleted and updated are applied in that order. A component present in
                    // several lists ends with the updated status, or Invalid if it was deleted and
                    // not updated.
                    if (deletedStatusesMap.TryGetValue(comp.ComponentKey, out status))
                    {
                        _dispatcher.Invoke(new Action(() =>
                        {
                            vm.SystemStatus = SystemFaultStatusType.Invalid;
                        }));
                    }

                    if (updatedStatusesMap.TryGetValue(comp.ComponentKey, out status))
                    {
                        _dispatcher.Invoke(new Action(() =>
                        {
                            vm.SystemStatus = status.StatustType;
                        }));
                    }
                }
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception);
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Unsubscribes the system-fault handler after the base cleanup.
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Unsubscribe(OnRealtimeSystemStatuses);
        }
    }
}
