/*
 * Keeps one view model per component in a dictionary keyed by component ID and shows those shared
 * instances on up to four map placeholders laid out as a 2×2 grid (TopLeft, TopRight, BottomLeft,
 * BottomRight). The constructor subscribes to event-aggregator events; most handlers look the
 * component ID up in the dictionary and push connection, fault, compliance or real-time values
 * into the matching view model. Placeholders are added by cloning an existing one and setting grid
 * row, column and spans, and closing one widens its neighbours. Server configuration changes pass
 * through a locked call to a virtual hook that subclasses fill in, usually by calling
 * SetComponentUpdates to add, update or remove components. Because CreateComponentOverviewModel
 * hands back an existing entry before building a new one, a component appears as the same instance
 * on every placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Enums;
using System.Collections;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.OverviewModule.Enums;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using System.IO;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Data.LineDiagram.Utils;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Data.Common;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Device;
using RemoveComponentFromMapArgs = FENROBEX.Client.OverviewModule.Events.RemoveComponentFromMapArgs;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    /// <summary>
    /// Base container for the overview screen; subclasses override the virtual hooks
    /// (OnServersUpdatesArrived, OnRealTimeDataArrived, CreateComponentOverviewModel, ClearMap,
    /// CleanUp) and reuse the protected helpers for placing and removing components.
    /// </summary>
    public class OverviewMainContainerViewModel : NotificationObject
    {
        /// <summary>
        /// Component ID to view model. Entries are added by CreateComponentOverviewModel and
        /// removed by RemoveComponents, DeleteComponentsFromAllMap, OnComponentLocationChanged and
        /// ClearMap. The same dictionary is also the lock object in
        /// OnServersUpdatesArrivedThreadSafe.
        /// </summary>
        protected Dictionary<Guid, OverviewComponentViewModel> _componentMap;
        protected IDataService _service;
        protected IEventAggregator _eventAggregator;
        protected IRealTimeDataService _rtService;
        IOverviewController _overviewController;
        /// <summary>
        /// Identifies this container to listeners; it is passed as the first argument of
        /// MapComponentSelectedArgs when a component is selected.
        /// </summary>
        protected string _source;
        protected IConfigurationService _configurationService;

        /// <summary>
        /// One command instance, built in the constructor and handed to every component view model
        /// as RemoveFromMapCommnad, so each component's remove action runs RemoveComponentFromMap
        /// here.
        /// </summary>
        DelegateCommand<OverviewComponentViewModel> _removeComponentFromMapCommand;
        /// <summary>
        /// Dispatcher of the thread that built this object. AddComponent is marshalled onto it when
        /// a geographic update arrives on another thread.
        /// </summary>
        protected Dispatcher _dispatcher;
        protected ISecurityService _securityService;
        /// <summary>
        /// Backing field for HandleSelectionFromMap.
        /// </summary>
        bool _handleSelectionFromMap;
        /// <summary>
        /// Subscriptions are made here, so handlers can run as soon as the constructor returns.
        /// With this Subscribe overload Prism calls each handler on the publishing thread, which is
        /// why the geographic paths check _dispatcher before touching placeholders.
        /// </summary>
        public OverviewMainContainerViewModel(IDataService service, IEventAggregator eventAggregator,
            IRealTimeDataService rtService, IOverviewController overviewController, IConfigurationService configurationService, string source)
        {
            _componentMap = new Dictionary<Guid, OverviewComponentViewModel>();
            _service = service;
            _source = source;
            _eventAggregator = eventAggregator;
            _overviewController = overviewController;
            _rtService = rtService;
            _configurationService = configurationService;
            _removeComponentFromMapCommand = new DelegateCommand<OverviewComponentViewModel>(RemoveComponentFromMap);
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread and
            // creates one if that thread has none, so this object must be built on the UI thread
            // for the later CheckAccess/Invoke calls to target the UI.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _eventAggregator.GetEvent<RealtimeEvent>().Subscribe(OnRealTimeDataArrived);
            _eventAggregator.GetEvent<Infrastructers.Events.OverviewEvents.ComponentsLocationChangedEvent>().Subscribe(OnComponentLocationChanged);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServersUpdatesArrivedThreadSafe);
            _eventAggregator.GetEvent<RTParameterRemovedEvent>().Subscribe(OnRTParameterRemoved);
            _eventAggregator.GetEvent<ComponentDropOnElectricalDiagramEvent>().Subscribe(OnDropOnElectricalDiagram);
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Subscribe(OnRealtimeSystemStatuses);
            _eventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Subscribe(OnCoordinatesChanged);
            eventAggregator.GetEvent<PQRealtimeStatusEvent>().Subscribe(OnRealTimePQStatuses);
            // Resolved through the global ServiceLocator instead of the constructor; it is needed
            // for view-permission checks and for the IsMovable write check.
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();

            _eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Subscribe(OnStatusUpdated);
        }

        /// <summary>
        /// Plain get/set over the field; changing it raises no PropertyChanged.
        /// </summary>
        public bool HandleSelectionFromMap {
            get { return _handleSelectionFromMap; }
            set { _handleSelectionFromMap = value; }
        }
        /// <summary>
        /// Each of the four slots holds a placeholder or null when that grid cell is empty. The
        /// setters raise no notification, so code that reassigns a slot calls RaisePropertyChanged
        /// itself.
        /// </summary>
        public OverviewMapPlaceholderViewModel TopLeft { get; protected set; }
        public OverviewMapPlaceholderViewModel TopRight { get; protected set; }
        public OverviewMapPlaceholderViewModel BottomLeft { get; protected set; }
        public OverviewMapPlaceholderViewModel BottomRight { get; protected set; }
        /// <summary>
        /// Protected setter, so only this class or a subclass can assign it.
        /// </summary>
        public OverviewMapPlaceholderViewModel SelectedPlaceholder { get; protected set; }

        /// <summary>
        /// Detaches handlers from the event aggregator so this instance stops receiving events;
        /// subclasses that subscribe to more events extend this override.
        /// </summary>
        public virtual void CleanUp()
        {
            _eventAggregator.GetEvent<RealtimeEvent>().Unsubscribe(OnRealTimeDataArrived);
            _eventAggregator.GetEvent<Infrastructers.Events.OverviewEvents.ComponentsLocationChangedEvent>().Unsubscribe(OnComponentLocationChanged);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(OnServersUpdatesArrivedThreadSafe);
            _eventAggregator.GetEvent<RTParameterRemovedEvent>().Unsubscribe(OnRTParameterRemoved);
            _eventAggregator.GetEvent<ComponentDropOnLineDiagramEvent>().Unsubscribe(OnDrop);
            _eventAggregator.GetEvent<RemoveComponentFromMapEvent>().Unsubscribe(OnRemoveComponent);
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Unsubscribe(OnRealtimeSystemStatuses);
        }

        /// <summary>
        /// Splits the screen by cloning source into a new placeholder and placing it on the given
        /// side. With All, source is first split to the right and then both halves are split
        /// downward; for a source in TopLeft this gives TopLeft = source, TopRight = new,
        /// BottomLeft = first bottom copy, BottomRight = second bottom copy, filling all four
        /// cells.
        /// </summary>
        public void AddPlaceHolder(OverviewMapPlaceholderViewModel source, PlaceholderDirection placeholderDirection)
        {
            OverviewMapPlaceholderViewModel newPlaceholder;
            // Unsaved changes in the source are offered to AlertSaveChangesEvent subscribers
            // first. Canceled is read right after Publish, so only what subscribers set during
            // that call can stop the split.
            if (source.DataSource.HasChanges)
            {
                AlertSaveChangesArgs args = new AlertSaveChangesArgs(source.SelectedElement.ElementType, source.SelectedElement);
                _eventAggregator.GetEvent<AlertSaveChangesEvent>().Publish(args);
                if (args.Canceled)
                    return;
            }

            // Each clone gets OnPlaceholderSelected attached so that selecting it deselects the
            // other placeholders.
            newPlaceholder = source.Clone(this, source.DoesSupportDrop, true);
            newPlaceholder.Selected += OnPlaceholderSelected;

            switch (placeholderDirection)
            {
                case PlaceholderDirection.Top:
                    AssignPlaceholderToTheTopDirection(source, newPlaceholder);
                    break;
                case PlaceholderDirection.Bottom:
                    AssignNewPlaceHolderToTheBottomDirection(source, newPlaceholder);
                    break;
                case PlaceholderDirection.Left:
                    AssignNewPlaceholderToTheLeftDirection(source, newPlaceholder);
                    break;
                case PlaceholderDirection.Right:
                    AssignNewPlaceholderToTheRightDirection(source, newPlaceholder);
                    break;
                case PlaceholderDirection.All:
                    AssignNewPlaceholderToTheRightDirection(source, newPlaceholder);
                    var copyOfSource1Bottom = source.Clone(this, source.DoesSupportDrop, true);
                    copyOfSource1Bottom.Selected += OnPlaceholderSelected;
                    AssignNewPlaceHolderToTheBottomDirection(source, copyOfSource1Bottom);

                    // This copy is also cloned from source, but takes the drop-support flag from
                    // newPlaceholder, and is placed below newPlaceholder rather than below source.
                    OverviewMapPlaceholderViewModel copyOfSource2Bottom = source.Clone(this, newPlaceholder.DoesSupportDrop, true);
                    copyOfSource2Bottom.Selected += OnPlaceholderSelected;
                    AssignNewPlaceHolderToTheBottomDirection(newPlaceholder, copyOfSource2Bottom);

                    break;
            }
            // The slot properties do not notify on their own, so all four are raised once after
            // the layout changes; then the close buttons are refreshed for the new number of
            // views.
            RaisePropertyChanged(new string[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" });
            DisableEnableClosOptions();
        }
        /// <summary>
        /// Passes the key straight to the data service; what comes back for an unknown key is that
        /// service's behaviour.
        /// </summary>
        internal Server GetServer(ServerCompositeKey key)
        {
            return _service.GetServer(key);
        }

        /// <summary>
        /// Copies the values before clearing so the SelectionChanged handlers can still be detached
        /// afterwards. Placeholders stay in their slots and are only emptied of components.
        /// </summary>
        public virtual void ClearMap()
        {
            List<OverviewComponentViewModel> temporerList = new List<OverviewComponentViewModel>(_componentMap.Values);
            _componentMap.Clear();
            foreach (OverviewComponentViewModel item in temporerList)
            {
                item.SelectionChanged -= SelectionChanged;
            }

            List<OverviewMapPlaceholderViewModel> allPlaceholders = new List<OverviewMapPlaceholderViewModel>();
            allPlaceholders.Add(TopLeft);
            allPlaceholders.Add(TopRight);
            allPlaceholders.Add(BottomLeft);
            allPlaceholders.Add(BottomRight);
            foreach (OverviewMapPlaceholderViewModel placeholder in allPlaceholders)
            {
                if (placeholder != null)
                {
                    placeholder.CleanPlaceHolderFromComponents();
                }
            }
        }


        /// <summary>
        /// Returns a snapshot list, so callers can enumerate it while handlers add or remove
        /// entries in _componentMap.
        /// </summary>
        internal IEnumerable<OverviewComponentViewModel> GetAllComponents()
        {
            return new List<OverviewComponentViewModel>(_componentMap.Values);
        }

        /// <summary>
        /// When this user apply changes to coordinates and save those
        /// there values will be updated to other users, excepting the user 
        /// which updated them. This way there would be only one call to update coordinates.
        /// </summary>
        /// <param name="args"></param>
        private void OnCoordinatesChanged(EventArgs args)
        {
            // Geographic saves skip entries whose Container is this instance, since this container
            // already shows those positions; other containers' entries go through
            // AddComponentOnNewGeoCoordinates, which moves or creates the component.
            if (args is ComponentsLocationChangedAndSavedEventArgs)
            {
                foreach (FENROBEX.Client.OverviewModule.Events.ComponentDropArgs arg in (args as ComponentsLocationChangedAndSavedEventArgs).ListOfComponets)
                {
                    if(!object.ReferenceEquals(arg.Container, this))
                        AddComponentOnNewGeoCoordinates(new Tuple<Guid, ComponentLocation, ServerCompositeKey>(arg.ComponentID, arg.Location, arg.ServerKey));
                }
            }
            else if (args is ComponentsImageLocationChangedAndSavedEventArgs)
            {
                var eventArgs = args as ComponentsImageLocationChangedAndSavedEventArgs;

                // Entries are collected by component ID, so if the list holds the same component
                // twice the last location wins.
                var parameters = new Dictionary<Guid, LineDiagramLocation>();
                foreach (var arg in eventArgs.ListOfComponets)
                {
                    parameters[arg.ComponentID] = arg.LineDiagramLocation;
                }
                // Republished as a line-diagram location change marked as an outside update and
                // not a drop, with this container as Sender, so receivers can tell it apart from a
                // local drag.
                var ea = new Infrastructers.Events.OverviewEvents.ComponentsLineDiagramLocationChangedArgs(parameters);
                ea.Server = eventArgs.Server;
                ea.OnDrop = false;
                ea.Sender = this;
                ea.OnOutsideUpdate = true;
                _eventAggregator.GetEvent<ComponentsLineDiagramLocationsChangedEvent>().Publish(ea);
            }
        }

        

        /// <summary>
        /// Maps a device connection state onto the component's system status, but only when the
        /// state differs from the last one recorded. For example Connect gives Good, a following
        /// ConnectionError gives Alarm, and a repeated ConnectionError changes nothing. States not
        /// listed in the switch leave the system status as it is, though they are still stored as
        /// the last state.
        /// </summary>
        private void OnStatusUpdated(ComponentConnectionStateChangedEventArgs args)
        {
            OverviewComponentViewModel target;

            if (_componentMap.TryGetValue(args.ComponentID, out target))
            {
                if (target.LastConnectionStatus != args.ConnectionStatus)
                {
                    switch (args.ConnectionStatus)
                    {
                        case DeviceConnectionStatusEnum.Disconnected:
                            target.SetSystemStatus(OverviewStatus.NoData);
                            break;
                        case DeviceConnectionStatusEnum.Connect:
                            target.SetSystemStatus(OverviewStatus.Good);
                            break;
                        case DeviceConnectionStatusEnum.ConnectionError:
                        case DeviceConnectionStatusEnum.DeviceError:
                        case DeviceConnectionStatusEnum.AccessDenied:
                        case DeviceConnectionStatusEnum.LicenseError:
                            target.SetSystemStatus(OverviewStatus.Alarm);
                            break;
                    }

                    target.LastConnectionStatus = args.ConnectionStatus;
                }
            }
        }

        /// <summary>
        /// Handler attached to every component view model in CreateComponentOverviewModel. It
        /// announces the selection with this container's _source, the component's server and ID,
        /// then clears the selection on all other components.
        /// </summary>
        protected void SelectionChanged(object sender, EventArgs e)
        {
            OverviewComponentViewModel ocvm = sender as OverviewComponentViewModel;
            _eventAggregator.GetEvent<MapComponentSelectedEvent>().Publish(
                new MapComponentSelectedArgs(_source, ocvm.Server, ocvm.ComponentID));

            UnselectAllExceptOne(ocvm);
        }

        /// <summary>
        /// Components are compared by ComponentID, not by reference, so every entry with a
        /// different ID is deselected and the chosen one keeps its selection.
        /// </summary>
        protected void UnselectAllExceptOne(OverviewComponentViewModel ocvm)
        {
            foreach (OverviewComponentViewModel item in _componentMap.Values)
            {
                if (item.ComponentID != ocvm.ComponentID)
                {
                    item.IsSelected = false;
                }
            }
            ocvm.SelectComponentFromVMSide(false);
        }

        /// <summary>
        /// Keeps at most one placeholder selected: every non-null slot other than the sender,
        /// compared by reference, is set to unselected. The list is rebuilt on each call because
        /// slots can change or be null.
        /// </summary>
        protected void OnPlaceholderSelected(object sender, EventArgs e)
        {
            List<OverviewMapPlaceholderViewModel> allPlaceholders = new List<OverviewMapPlaceholderViewModel>();
            allPlaceholders.Add(TopLeft);
            allPlaceholders.Add(TopRight);
            allPlaceholders.Add(BottomLeft);
            allPlaceholders.Add(BottomRight);
            foreach (OverviewMapPlaceholderViewModel placeholder in allPlaceholders)
            {
                if (placeholder != null && !object.ReferenceEquals(placeholder, sender))
                {
                    placeholder.IsSelected = false;
                }
            }
        }        

        /// <summary>
        /// Applies a real-time batch for one server. Components are filtered by root server, so
        /// components of every server under the same root are checked against the batch. A
        /// non-empty value list sets each parameter value; an empty list marks the component as
        /// having no real-time parameters only when the batch lists it as already updated or flags
        /// everything as empty. Components absent from the batch are left alone.
        /// </summary>
        protected virtual void OnRealTimeDataArrived(RealtimeEventArgs args)
        {
            Server server = _configurationService.GetServer(args.ServerKey);

            // Iterates a copy so that changes to _componentMap during the updates do not break the
            // enumeration.
            var temp = new List<OverviewComponentViewModel>(_componentMap.Values);

            // Update only for info on selected server
            foreach (var c in temp.Where(c => c.RootServer.Equals(server.RootServer.GetServerCompositeKey())).ToList())
            {
                MeasurementParameterAndValueContainer newValues;

                if (args.RealTimeParametersByComponent.TryGetValue(c.ComponentID, out newValues))
                {
                    if (newValues.Count > 0)
                    {
                        Component component = null;
                        // If the server does not know the component, component stays null and is
                        // still passed to SetRealTimeValue.
                        server.TryGetComponent(c.ComponentID, out component);
                        foreach (MeasurementParameterAndValue value in newValues)
                        {
                            c.SetRealTimeValue(value.MeasurementParameter, value.MeasurementValue, value.Status, component);
                        }
                    }
                    else
                    {
                        if (args.AlreadyUpdatedComponents.Contains(c.ComponentID) || args.AllIsEmpty)
                            c.SetNoRTParametersStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Turns a tree selection into the components shown on this map. A component tree item adds
        /// its own entry when present in _componentMap; a server tree item adds every component of
        /// the server passed in, not of the tree item. Selecting a server and one of its components
        /// therefore puts that component in the list twice.
        /// </summary>
        internal List<OverviewComponentViewModel> GetComponentsAccordingSelection(SelectionChangedArgs args, Server server)
        {
            List<OverviewComponentViewModel> list = new List<OverviewComponentViewModel>();
            foreach (TreeItemViewModel item in args.SelectedTreeItems)
            {
                OverviewComponentViewModel target;
                ComponentTreeItemViewModel compVMItem = item as ComponentTreeItemViewModel;
                if (compVMItem!=null)
                {
                    
                    if (_componentMap.TryGetValue(compVMItem.ComponentKey, out target))
                    {
                        list.Add(target);
                    }
                }
                else if (item is ServerTreeItemViewModel)
                {
                    IEnumerable<Guid> guids = server.GetAllComponentsIDs();
                    if (guids != null)
                    {
                        foreach (Guid guid in guids)
                        {
                            if (_componentMap.TryGetValue(guid, out target))
                            {
                                list.Add(target);
                            }
                        }
                    }
                }
            }
            return list;            
        }

        private void OnRealtimeSystemStatuses(PQRealtimeEventArgs<SystemFaultStatus> args)
        {
            if (!args.ServerKey.Equals(args.ServerKey))
                return;

            // Batches from an invalid refresh are ignored entirely.
            if (!args.IsRefreshWasValid)
                return;

            try
            {
                // Each list is collapsed into a dictionary by component ID, so if a component
                // appears twice in one list the later status is used.
                Dictionary<Guid, SystemFaultStatus> statuses = new Dictionary<Guid, SystemFaultStatus>();
                foreach (SystemFaultStatus status in args.NewStatuses)
                    statuses[status.ComponentID] = status;

                Dictionary<Guid, SystemFaultStatus> deletedStatuses = new Dictionary<Guid, SystemFaultStatus>();
                foreach (SystemFaultStatus status in args.DeletedStatuses)
                    deletedStatuses[status.ComponentID] = status;

                Dictionary<Guid, SystemFaultStatus> updatedStatuses = new Dictionary<Guid, SystemFaultStatus>();
                foreach (SystemFaultStatus status in args.UpdatedStatuses)
                    updatedStatuses[status.ComponentID] = status;

                // Applied in the order new, deleted, updated; a component present in both the
                // deleted and the updated lists ends with the status from the updated list.
                // Components not in _componentMap are skipped.
                foreach (KeyValuePair<Guid, SystemFaultStatus> pair in statuses)
                {
                    OverviewComponentViewModel target;
                    if (_componentMap.TryGetValue(pair.Key, out target))
                    {
                        if (pair.Value.StatustType == SystemFaultStatusType.Ok)
                            target.SetSystemStatus(OverviewStatus.Good);
                        else
                            target.SetSystemStatus(OverviewStatus.Alarm);
                    }
                }

                foreach (KeyValuePair<Guid, SystemFaultStatus> pair in deletedStatuses)
                {
                    OverviewComponentViewModel target;
                    if (_componentMap.TryGetValue(pair.Key, out target))
                    {
                        // A removed fault status means the component has no fault left, so it goes
                        // back to Good.
                        target.SetSystemStatus(OverviewStatus.Good);
                    }
                }

                foreach (KeyValuePair<Guid, SystemFaultStatus> pair in updatedStatuses)
                {
                    OverviewComponentViewModel target;
                    if (_componentMap.TryGetValue(pair.Key, out target))
                    {
                        if (pair.Value.StatustType == SystemFaultStatusType.Ok)
                            target.SetSystemStatus(OverviewStatus.Good);
                        else
                            target.SetSystemStatus(OverviewStatus.Alarm);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Removes each listed parameter from the component's real-time display; does nothing when
        /// the component is not on this map.
        /// </summary>
        protected void OnRTParameterRemoved(RTParameterRemovedArgs args)
        {
            OverviewComponentViewModel ocvm;
            if (_componentMap.TryGetValue(args.ComponentID, out ocvm))
            {
                foreach (MeasurementParameterBase item in args.Parameters)
                {
                    ocvm.RemoveRTParameter(item);
                }
            }
        }

        /// <summary>
        /// Gets or creates the shared view model and replaces its LineDiagramLocations only when a
        /// dictionary is passed; for an existing entry this overwrites the locations on the
        /// instance already shown.
        /// </summary>
        protected OverviewComponentViewModel CreateLineDiagramOverviewComponentViewModel(ServerCompositeKey? serverKey, Component component, ComponentLocation imageLocation, Server server,
            Dictionary<Guid, LineDiagramLocation> lineDiagramLocations = null)
        {
            var newComp = CreateComponentOverviewModel(serverKey, component, server);
            if (lineDiagramLocations != null)
                newComp.LineDiagramLocations = lineDiagramLocations;
            return newComp;
        }

        /// <summary>
        /// Get-or-create: an existing entry is returned unchanged, so its location, IsMovable and
        /// handlers are not reset. serverKey must have a value, since .Value on an empty nullable
        /// throws before any setup. If a step inside the try throws, the error is logged and the
        /// partly built instance is returned; if that happens before the dictionary assignment it
        /// is not registered.
        /// </summary>
        protected virtual OverviewComponentViewModel CreateComponentOverviewModel(ServerCompositeKey? serverKey, Component component, Server server)
        {
            OverviewComponentViewModel ocvm = null;
            if (_componentMap.TryGetValue(component.ID, out ocvm))
                return ocvm;

            ocvm = new OverviewComponentViewModel(
                component.GetVirtualName(),
                serverKey.Value, 
                component.ID,
                component.SupportRealtimeParametersOverview, 
                component.SupportWebSite);
            // RootServer is what OnRealTimeDataArrived filters on, so components of child servers
            // still receive their root server's real-time batches.
            ocvm.RootServer = server.RootServer.GetServerCompositeKey();
            try
            {
                
                // New components start with Good system and compliance status until a status event
                // says otherwise.
                ocvm.SystemStatus = OverviewStatus.Good;
                ocvm.ComplianceStatus = OverviewStatus.Good;
                ocvm.Dispatcher = _dispatcher;
                ocvm.SelectionChanged += SelectionChanged;
                ocvm.RemoveFromMapCommnad = _removeComponentFromMapCommand;
                // The unit type string names the icon in the root server's icon cache; when the
                // value is not a string the icon and unit type are skipped. Only a non-empty
                // stream replaces the default image.
                FENROBEXValue<string> value = component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE)).ConfigurationValue as FENROBEXValue<string>;
                if (value != null)
                {
                    string iconName = value.Value;
                    ocvm.UnitType = iconName;
                    Stream defaultIcon = server.RootServer.ComponentIconCache.GetIcon(iconName, true);
                    if (defaultIcon != null && defaultIcon.Length > 0)
                        ocvm.ImageSource = defaultIcon;
                }
                // Registered before the permission check, so the entry exists in the map even if
                // that check throws.
                _componentMap[ocvm.ComponentID] = ocvm;
                // Only components the user may write to can be dragged on the map.
                ocvm.IsMovable = _securityService.IsComponentWritable(server.GetServerCompositeKey(), component.ID);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return ocvm;
        }

        /// <summary>
        /// Sets the location silently, so a reused instance is moved without raising change
        /// notification; callers that need the map to react set Location afterwards, as OnDrop
        /// does.
        /// </summary>
        internal virtual OverviewComponentViewModel CreateGeoComponentOverviewModel(ServerCompositeKey? serverKey, Component component, ComponentLocation location, Server server)
        {
            OverviewComponentViewModel newComp = CreateComponentOverviewModel(serverKey, component, server);
            newComp.SetLocationWithoutNotification(location);
            return newComp;
        }

        /// <summary>
        /// Statuses is keyed by component ID; each value is passed as is to the matching component,
        /// and IDs not on this map are skipped.
        /// </summary>
        private void OnRealTimePQStatuses(PQRealtimeStatusEventsArgs args)
        {
            foreach (var item in args.Statuses)
            {
                OverviewComponentViewModel target;
                if (_componentMap.TryGetValue(item.Key, out target))
                {
                    target.SetComplianceStatus(item.Value);
                }
            }
        }

        /// <summary>
        /// Looks the server up in the configuration service and returns null when the server or the
        /// component is unknown; otherwise returns the shared view model, creating and registering
        /// it if needed.
        /// </summary>
        public OverviewComponentViewModel GetComponent(ServerCompositeKey serverKey, Guid component)
        {
            Server server = _configurationService.GetServer(serverKey);
            if (server == null)
                return null;

            Component comp;
            if (server.TryGetComponent(component, out comp))
            {
                return CreateComponentOverviewModel(serverKey, comp, server);
            }
            return null;
        }

        /// <summary>
        /// New and updated entries only raise Alarm for non-OK results; an OK entry in those lists
        /// leaves the current compliance status unchanged. A deleted entry resets the component to
        /// Good.
        /// </summary>
        private void OnRealTimeComplianceStatuses(PQRealtimeEventArgs<ComplianceRealTimeStatus> args)
        {
            foreach (ComplianceRealTimeStatus item in args.NewStatuses)
            {
                OverviewComponentViewModel target;
                if (item.Result != ComplianceResultEnum.OK)
                {
                    if (_componentMap.TryGetValue(item.ComponentID, out target))
                    {
                        target.SetComplianceStatus(OverviewStatus.Alarm);
                    }
                }
            }

            foreach (ComplianceRealTimeStatus item in args.DeletedStatuses)
            {
                OverviewComponentViewModel target;
                if (_componentMap.TryGetValue(item.ComponentID, out target))
                {
                    target.SetComplianceStatus(OverviewStatus.Good);
                }
            }

            foreach (ComplianceRealTimeStatus item in args.UpdatedStatuses)
            {
                OverviewComponentViewModel target;
                if (item.Result != ComplianceResultEnum.OK)
                {
                    if (_componentMap.TryGetValue(item.ComponentID, out target))
                    {
                        target.SetComplianceStatus(OverviewStatus.Alarm);
                    }
                }
            }
        }

        #region Add components
        /// <summary>
        /// Puts newPlaceholder beside source and gives both a column span of 0 (one column), with
        /// the new one taking source's row span. When source sits in the right column, the new one
        /// takes column 0 and source is moved to column 1. Example: a TopLeft source spanning both
        /// columns ends in column 0 with span 0 and the new TopRight sits at row 0, column 1.
        /// </summary>
        private void AssignNewPlaceholderToTheRightDirection(OverviewMapPlaceholderViewModel source, OverviewMapPlaceholderViewModel newPlaceholder)
        {
            newPlaceholder.GridColumn = 1;
            newPlaceholder.RowSpan = source.RowSpan;
            newPlaceholder.ColumnSpan = 0;
            source.ColumnSpan = 0;

            if (source.VericalLocation == PlaceholderDirection.Top)
            {
                switch (source.ViewType)
                {
                    case OverviewLocationType.TopLeft:
                        {
                            newPlaceholder.GridRow = 0;
                            TopRight = newPlaceholder;
                            newPlaceholder.ViewType = OverviewLocationType.TopRight;
                            newPlaceholder.GridColumn = 1;
                            break;
                        }
                    case OverviewLocationType.BottomLeft:
                        {
                            newPlaceholder.GridRow = 0;
                            BottomRight = newPlaceholder;
                            newPlaceholder.ViewType = OverviewLocationType.BottomRight;
                            newPlaceholder.GridColumn = 1;
                            break;
                        }
                    case OverviewLocationType.TopRight:
                        {
                            newPlaceholder.GridRow = 0;
                            newPlaceholder.GridColumn = 0;
                            TopLeft = newPlaceholder;
                            newPlaceholder.ViewType = OverviewLocationType.TopLeft;

                            source.GridColumn = 1;
                            break;
                        }
                    case OverviewLocationType.BottomRight:
                        {
                            newPlaceholder.GridRow = 0;
                            newPlaceholder.GridColumn = 0;
                            BottomLeft = newPlaceholder;
                            newPlaceholder.ViewType = OverviewLocationType.BottomLeft;
                            source.GridColumn = 1;
                            break;
                        }
                }
            }
            else //Bottom
            {
                switch (source.ViewType)
                {
                    case OverviewLocationType.BottomLeft:
                        {
                            newPlaceholder.GridRow = 1;
                            newPlaceholder.GridColumn = 1;
                            BottomRight = newPlaceholder;
                            break;
                        }
                    case OverviewLocationType.BottomRight:
                        {
                            newPlaceholder.GridRow = 1;
                            newPlaceholder.GridColumn = 0;
                            BottomLeft = newPlaceholder;
                            source.GridColumn = 1;
                            break;
                        }
                }
            }
            // UpdateLocation is called after the grid values are set so the source's view picks up
            // the new row, column and spans.
            source.UpdateLocation();

            // Only the top slots are raised here; AddPlaceHolder raises all four slot properties
            // afterwards.
            RaisePropertyChanged("TopLeft");
            RaisePropertyChanged("TopRight");
        }

        /// <summary>
        /// Puts newPlaceholder in column 0 and moves source to column 1 with span 0, then reassigns
        /// the slots on source's row. Example: a TopLeft source spanning both columns becomes
        /// TopRight at column 1 and the new one becomes TopLeft at column 0, both on row 0.
        /// </summary>
        private void AssignNewPlaceholderToTheLeftDirection(OverviewMapPlaceholderViewModel source, OverviewMapPlaceholderViewModel newPlaceholder)
        {
            newPlaceholder.GridColumn = 0;
            newPlaceholder.RowSpan = source.RowSpan;
            source.GridColumn = 1;
            source.ColumnSpan = 0;
            source.UpdateLocation();

            if (source.VericalLocation == PlaceholderDirection.Top)
            {
                newPlaceholder.GridRow = 0;
                TopLeft = newPlaceholder;
                TopRight = source;
                RaisePropertyChanged("TopLeft");
                RaisePropertyChanged("TopRight");
            }
            else //Bottom
            {
                newPlaceholder.GridRow = 1;
                BottomLeft = newPlaceholder;
                BottomRight = source;
                RaisePropertyChanged("BottomLeft");
                RaisePropertyChanged("BottomRight");
            }
        }

        /// <summary>
        /// Puts newPlaceholder under source in the same column and with the same column span, and
        /// gives both a row span of 0 (one row). When source is in the bottom row, the new one goes
        /// to row 0 and source to row 1.
        /// </summary>
        private void AssignNewPlaceHolderToTheBottomDirection(OverviewMapPlaceholderViewModel source, OverviewMapPlaceholderViewModel newPlaceholder)
        {
            newPlaceholder.GridRow = 1;
            newPlaceholder.GridColumn = source.GridColumn;
            newPlaceholder.ColumnSpan = source.ColumnSpan;
            newPlaceholder.RowSpan = 0;
            source.RowSpan = 0;

            switch (source.ViewType)
            {
                case OverviewLocationType.TopLeft:
                    {
                        BottomLeft = newPlaceholder;
                        newPlaceholder.ViewType = OverviewLocationType.BottomLeft;
                        break;
                    }
                case OverviewLocationType.TopRight:
                    {
                        BottomRight = newPlaceholder;
                        newPlaceholder.ViewType = OverviewLocationType.BottomRight;
                        break;
                    }
                case OverviewLocationType.BottomRight:
                    {
                        TopRight = newPlaceholder;
                        newPlaceholder.GridRow = 0;
                        newPlaceholder.ViewType = OverviewLocationType.TopRight;
                        source.GridRow = 1;
                        break;
                    }
                case OverviewLocationType.BottomLeft:
                    {
                        TopLeft = newPlaceholder;
                        newPlaceholder.ViewType = OverviewLocationType.TopLeft;
                        newPlaceholder.GridRow = 0;
                        newPlaceholder.GridColumn = 0;
                        newPlaceholder.GridRow = 0;
                        source.GridRow = 1; ;
                        break;
                    }
            }
            source.UpdateLocation();
        }

        /// <summary>
        /// Puts newPlaceholder in row 0 with source's column span and moves source to row 1, so
        /// source becomes the bottom slot on its side and the new one the top slot. A source
        /// spanning both columns produces a new one that also spans both.
        /// </summary>
        private void AssignPlaceholderToTheTopDirection(OverviewMapPlaceholderViewModel source, OverviewMapPlaceholderViewModel newPlaceholder)
        {
            newPlaceholder.GridRow = 0;
            newPlaceholder.ColumnSpan = source.ColumnSpan;
            source.GridRow = 1;
            source.RowSpan = 0;
            source.UpdateLocation();
            if (source.HorizontalLocation == PlaceholderDirection.Left)
            {
                newPlaceholder.GridColumn = 0;
                TopLeft = newPlaceholder;
                BottomLeft = source;

                RaisePropertyChanged("TopLeft");
                RaisePropertyChanged("BottomLeft");
            }
            else // Right
            {
                newPlaceholder.GridColumn = 1;
                TopRight = newPlaceholder;
                BottomRight = source;

                RaisePropertyChanged("TopRight");
                RaisePropertyChanged("BottomRight");
            }
        }
        #endregion

        #region Clean up and adjust locations
        /// <summary>
        /// Closes one view and hands its space to the others. A placeholder spanning two rows and
        /// two columns is the only view shown, so it is not closed. After the slot is cleared and
        /// the neighbours widened, a single remaining placeholder is stretched to two by two at row
        /// 0, column 0. Errors are logged rather than thrown.
        /// </summary>
        internal void ClosePlaceholder(OverviewMapPlaceholderViewModel placeholder)
        {
            try
            {
                if (placeholder.RowSpan == 2 && placeholder.ColumnSpan == 2)//On maximized view this action is not allowed.
                    return;

                // The handler is detached and CleanUp is run before the slot is cleared, so the
                // closed placeholder no longer reacts to selection.
                placeholder.Selected -= OnPlaceholderSelected;
                placeholder.CleanUp();

                if (TopLeft == placeholder)
                {
                    ResetTopLeftAndRelocateTheRest(placeholder);
                }
                else if (TopRight == placeholder)
                {
                    ResetTopRightAndRelocateTheRest(placeholder);
                }
                else if (BottomLeft == placeholder)
                {
                    ResetBottomLeftAndRelocateRestPlaceholders(placeholder);
                }
                else if (BottomRight == placeholder)
                {
                    ResetBottomRightAndRelocateRestPlaceholders(placeholder);
                }
                List<OverviewMapPlaceholderViewModel> remainingPlaceHolders = new List<OverviewMapPlaceholderViewModel>()
                {                    
                    TopLeft, TopRight, BottomLeft, BottomRight
                };

                // Example: with only TopLeft and TopRight open, closing TopRight leaves one
                // non-null slot, so TopLeft is set to spans 2 and 2 at the origin even if the
                // reset step already widened it.
                if (remainingPlaceHolders.Where(x => x != null).Count() == 1)
                {
                    var lastValidPlaceholder = remainingPlaceHolders.Where(x => x != null).FirstOrDefault();

                    if (lastValidPlaceholder != null)
                    {
                        lastValidPlaceholder.RowSpan = 2;
                        lastValidPlaceholder.ColumnSpan = 2;
                        lastValidPlaceholder.GridColumn = 0;
                        lastValidPlaceholder.GridRow = 0;
                        lastValidPlaceholder.UpdateLocation();
                    }
                }
                // Raised after all slot and span changes so the view reads the final layout; the
                // close buttons are then refreshed for the new count.
                RaisePropertyChanged(new string[] { "BottomLeft", "BottomRight", "TopLeft", "TopRight" });

                DisableEnableClosOptions();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Span 0 means one cell. A single-cell bottom-right gives its cell to BottomLeft, which
        /// widens to two columns. A full-height right column widens both left placeholders. A
        /// full-width bottom row makes both top placeholders two rows tall. No column moves are
        /// needed because the survivors already start at column 0 or row 0.
        /// </summary>
        private void ResetBottomRightAndRelocateRestPlaceholders(OverviewMapPlaceholderViewModel placeholder)
        {
            BottomRight = null;
            if (placeholder.ColumnSpan == 0)
            {
                if (placeholder.RowSpan == 0)
                {
                    if (BottomLeft != null)
                    {
                        BottomLeft.ColumnSpan = 2;
                        BottomLeft.UpdateLocation();
                    }
                }
                else
                {
                    if (TopLeft != null)
                    {
                        TopLeft.ColumnSpan = 2;
                        TopLeft.UpdateLocation();
                    }
                    if (BottomLeft != null)
                    {
                        BottomLeft.ColumnSpan = 2;
                        BottomLeft.UpdateLocation();
                    }
                }
            }
            else
            {
                if (placeholder.RowSpan == 0)
                {
                    if (TopLeft != null)
                    {
                        TopLeft.RowSpan = 2;
                        TopLeft.UpdateLocation();
                    }
                    if (TopRight != null)
                    {
                        TopRight.RowSpan = 2;
                        TopRight.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the bottom-right case, except that survivors in the right column are moved to
        /// column 0 as they widen. For a full-height left column, TopRight is moved to column 0
        /// with row span 2 and BottomRight to column 0 with column span 2. A full-width bottom row
        /// makes both top placeholders two rows tall.
        /// </summary>
        private void ResetBottomLeftAndRelocateRestPlaceholders(OverviewMapPlaceholderViewModel placeholder)
        {
            BottomLeft = null;
            if (placeholder.ColumnSpan == 0)
            {
                if (placeholder.RowSpan == 0)
                {
                    if (BottomRight != null)
                    {
                        BottomRight.GridColumn = 0;
                        BottomRight.ColumnSpan = 2;
                        BottomRight.UpdateLocation();
                    }
                }
                else
                {
                    if (TopRight != null)
                    {
                        TopRight.GridColumn = 0;
                        TopRight.RowSpan = 2;
                        TopRight.UpdateLocation();
                    }
                    if (BottomRight != null)
                    {
                        BottomRight.GridColumn = 0;
                        BottomRight.ColumnSpan = 2;
                        BottomRight.UpdateLocation();
                    }
                }
            }
            else
            {
                if (placeholder.RowSpan == 0)
                {
                    if (TopLeft != null)
                    {
                        TopLeft.RowSpan = 2;
                        TopLeft.UpdateLocation();
                    }
                    if (TopRight != null)
                    {
                        TopRight.RowSpan = 2;
                        TopRight.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// A single-cell top-right widens TopLeft to two columns; a full-height right column widens
        /// both left placeholders. A full-width top row moves both bottom placeholders up to row 0
        /// with row span 2, keeping them in columns 0 and 1.
        /// </summary>
        private void ResetTopRightAndRelocateTheRest(OverviewMapPlaceholderViewModel placeholder)
        {
            TopRight = null;
            if (placeholder.ColumnSpan == 0)
            {
                if (placeholder.RowSpan == 0)
                {
                    if (TopLeft != null)
                    {
                        TopLeft.ColumnSpan = 2;
                        TopLeft.UpdateLocation();
                    }
                }
                else
                {
                    if (TopLeft != null)
                    {
                        TopLeft.ColumnSpan = 2;
                        TopLeft.UpdateLocation();
                    }
                    if (BottomLeft != null)
                    {
                        BottomLeft.ColumnSpan = 2;
                        BottomLeft.UpdateLocation();
                    }
                }
            }
            else
            {
                if (placeholder.RowSpan == 0)
                {
                    if (BottomLeft != null)
                    {
                        BottomLeft.GridColumn = 0;
                        BottomLeft.GridRow = 0;
                        BottomLeft.RowSpan = 2;
                        BottomLeft.UpdateLocation();
                    }
                    if (BottomRight != null)
                    {
                        BottomRight.GridColumn = 1;
                        BottomRight.GridRow = 0;
                        BottomRight.RowSpan = 2;
                        BottomRight.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// A single-cell top-left moves TopRight to column 0 with column span 2; a full-height left
        /// column does the same for TopRight and BottomRight. A full-width top row moves both
        /// bottom placeholders to row 0 with row span 2, keeping their columns.
        /// </summary>
        private void ResetTopLeftAndRelocateTheRest(OverviewMapPlaceholderViewModel placeholder)
        {
            TopLeft = null;
            if (placeholder.ColumnSpan == 0)
            {
                if (placeholder.RowSpan == 0)
                {
                    if (TopRight != null)
                    {
                        TopRight.GridColumn = 0;
                        TopRight.ColumnSpan = 2;
                        TopRight.UpdateLocation();
                    }
                }
                else
                {
                    if (TopRight != null)
                    {
                        TopRight.GridColumn = 0;
                        TopRight.ColumnSpan = 2;
                        TopRight.UpdateLocation();
                    }
                    if (BottomRight != null)
                    {
                        BottomRight.GridColumn = 0;
                        BottomRight.ColumnSpan = 2;
                        BottomRight.UpdateLocation();
                    }
                }
            }
            else
            {
                if (placeholder.RowSpan == 0)
                {
                    if (BottomLeft != null)
                    {
                        BottomLeft.GridColumn = 0;
                        BottomLeft.GridRow = 0;
                        BottomLeft.RowSpan = 2;
                        BottomLeft.UpdateLocation();
                    }
                    if (BottomRight != null)
                    {
                        BottomRight.GridColumn = 1;
                        BottomRight.GridRow = 0;
                        BottomRight.RowSpan = 2;
                        BottomRight.UpdateLocation();
                    }
                }
            }
        }
        #endregion

        #region Component updates
        /// <summary>
        /// True when the geographic coordinates parameter holds a list of at least two numbers;
        /// unlike TryGetGeoComponentLocation it does not check for NaN.
        /// </summary>
        private bool DoesComponentHasCoordinates(Component component)
        {
            ConfigurationParameterAndValue cpv = component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_GEOGRAPHIC_COORDINATES));
            if (cpv != null)
            {
                FENROBEXValue<ListValuesContainer<double>> listWithCoordinates = cpv.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                if (listWithCoordinates != null && listWithCoordinates.Value != null && listWithCoordinates.Value.Count > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the server-update hook while holding a lock on _componentMap. The lock only orders
        /// code that locks the same dictionary; in this class that is this path alone.
        /// </summary>
        private void OnServersUpdatesArrivedThreadSafe(BaseDataUpdatedEventArgs args)
        {
            lock (_componentMap)
            {
                OnServersUpdatesArrived(args);
            }
        }

        /// <summary>
        /// Each tuple is component ID, new location and server key. An empty location clears the
        /// component's position and drops it from _componentMap once it is on no map at all; any
        /// other location moves or adds it through AddComponentOnNewGeoCoordinates.
        /// </summary>
        protected void OnComponentLocationChanged(ComponentsLocationChangedArgs args)
        {
            if (args != null && args.ComponentsWithChangedLocation.Count > 0)
            {
                foreach (Tuple<Guid, ComponentLocation, ServerCompositeKey> t in args.ComponentsWithChangedLocation)
                {
                    if (t.Item2.IsEmpty)
                    {
                        OverviewComponentViewModel target;
                        if (_componentMap.TryGetValue(t.Item1, out target))
                        {
                            target.Location = ComponentLocation.Empty;
                            if (target.IsNotOnAnyMap())
                            {
                                _componentMap.Remove(t.Item1);
                            }
                        }
                    }
                    else
                    {
                        AddComponentOnNewGeoCoordinates(t);
                    }
                }
            }
        }

        /// <summary>
        /// Re-adds an existing component to geographic placeholders whose map does not yet hold it,
        /// after checking that the server and component exist and that the user may view components
        /// of the root server. AddComponent puts the component on every non-null placeholder, and
        /// it is called once per placeholder found lacking it.
        /// </summary>
        private void EnsureComponentExistsOnGeoMap(Tuple<Guid, ComponentLocation, ServerCompositeKey> t, OverviewComponentViewModel ocvm)
        {
            Component cmp;
            List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
            {                    
                TopLeft, TopRight, BottomLeft, BottomRight
            };
            Server server = _service.GetServer(t.Item3);
            
            if (server != null && _securityService.Validate(FENROBEX.Data.Permissions.Enums.SecurityActions.ViewComponent, server.RootServer.InnerID, server.RootServer.URL) == FENROBEX.Data.Permissions.Enums.SecurityState.Allowed &&
                    server.TryGetComponent(t.Item1, out cmp))
            {
                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                {
                    if (placholder != null && placholder.SelectedElement.ElementType == OverviewElementType.Geographic)
                    {
                        GeographicMapViewModel geoMap = placholder.SelectedElement as GeographicMapViewModel;
                        if (geoMap != null && !geoMap.Components.Contains(ocvm))
                        {
                            // CheckAccess is true on the UI thread, so the add runs directly; from
                            // another thread Invoke runs it on the UI thread and blocks the caller
                            // until it finishes.
                            if (_dispatcher.CheckAccess())
                            {
                                AddComponent(t, placholders, server, cmp);
                            }
                            else
                            {
                                _dispatcher.Invoke(() => 
                                {
                                    AddComponent(t, placholders, server, cmp);
                                });
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Known components are moved with a notifying SetLocation and then checked for presence on
        /// every geographic map. Unknown components are created and placed only when the server and
        /// component are found and the user may view components of the root server.
        /// </summary>
        private void AddComponentOnNewGeoCoordinates(Tuple<Guid, ComponentLocation, ServerCompositeKey> t)
        {
            Component cmp;
            OverviewComponentViewModel ocvm;
            if (_componentMap.TryGetValue(t.Item1, out ocvm))
            {
                ocvm.SetLocation(t.Item2);
                EnsureComponentExistsOnGeoMap(t, ocvm);
                return;
            }
            
            // The slot list is taken before any marshalling, so AddComponent uses the placeholders
            // that were in the slots at this moment.
            List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
            {                    
                TopLeft, TopRight, BottomLeft, BottomRight
            };
            Server server = _service.GetServer(t.Item3);
            if (server != null && _securityService.Validate(FENROBEX.Data.Permissions.Enums.SecurityActions.ViewComponent, server.RootServer.InnerID, server.RootServer.URL) == FENROBEX.Data.Permissions.Enums.SecurityState.Allowed 
                && server.TryGetComponent(t.Item1, out cmp))
            {
                if (_dispatcher.CheckAccess())
                {
                    AddComponent(t, placholders, server, cmp);
                }
                else
                {
                    _dispatcher.Invoke(() => 
                    {
                        AddComponent(t, placholders, server, cmp);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or creates the view model with the given location set silently, then adds it to the
        /// geographic element of every non-null placeholder. Errors are logged so a failure does
        /// not reach the thread that raised the event.
        /// </summary>
        private void AddComponent(Tuple<Guid, ComponentLocation, ServerCompositeKey> t, List<OverviewMapPlaceholderViewModel> placholders, Server server, Component cmp)
        {
            try
            {
                OverviewComponentViewModel newComp = CreateGeoComponentOverviewModel(t.Item3, cmp,
                    t.Item2, server);

                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                {
                    if (placholder != null)
                    {
                        placholder.AddComponents(OverviewElementType.Geographic, new List<OverviewComponentViewModel>() { newComp }, false);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Empty hook, run under the _componentMap lock by OnServersUpdatesArrivedThreadSafe;
        /// subclasses override it to react to server data changes.
        /// </summary>
        protected virtual void OnServersUpdatesArrived(BaseDataUpdatedEventArgs args)
        {
        }

        /// <summary>
        /// Applies one server's component changes in a fixed order: added components are created
        /// and placed, removed ones are deleted, then updated ones are refreshed. Because added
        /// components go through the shared get-or-create, one instance can be both in the
        /// geographic list and in the line-diagram list. Inner try blocks keep a failure in one
        /// placement step from skipping the rest; the outer one logs anything else.
        /// </summary>
        protected void SetComponentUpdates(ComponentsDataUpdatedEventArgs compArgs)
        {
            try
            {
                Server server = _service.GetServer(compArgs.ServerKey);
                if (server != null)
                {
                    List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
                    {                    
                        TopLeft, TopRight, BottomLeft, BottomRight
                    };

                    List<OverviewComponentViewModel> newComponents = new List<OverviewComponentViewModel>();
                    List<OverviewComponentViewModel> newComponentsOnLineDiagrams = new List<OverviewComponentViewModel>();
                    foreach (Tuple<Guid, List<ConfigurationParameterAndValue>> t in compArgs.AddedComponents)
                    {
                        Component cmp = null;
                        if (server.TryGetComponent(t.Item1, out cmp))
                        {
                            ComponentLocation location = cmp.GetGeographycLocation();
                            // Only added components with a geographic location go on the
                            // geographic maps; line-diagram placement below is decided separately,
                            // so a component without coordinates can still appear on a line
                            // diagram.
                            if (!location.IsEmpty)
                            {
                                OverviewComponentViewModel newComp = CreateGeoComponentOverviewModel(server.GetServerCompositeKey(), cmp,
                                    location, server);

                                newComponents.Add(newComp);
                            }

                            CreateLineDiagramsCompMap(server, ref newComponentsOnLineDiagrams, cmp);
                        }                        
                    }
                    // These view models are already registered in _componentMap; the
                    // view-permission check only decides whether they are put on the placeholders.
                    if (newComponents.Count > 0)
                    {
                        try
                        {
                            if (_securityService.Validate(FENROBEX.Data.Permissions.Enums.SecurityActions.ViewComponent, server.RootServer.InnerID, server.RootServer.URL) == FENROBEX.Data.Permissions.Enums.SecurityState.Allowed)
                            {
                                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                                {
                                    if (placholder != null)
                                    {
                                        placholder.AddComponents(OverviewElementType.Geographic, newComponents, false);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }

                    if (newComponentsOnLineDiagrams.Count > 0)
                    {
                        try
                        {
                            if (_securityService.Validate(FENROBEX.Data.Permissions.Enums.SecurityActions.ViewComponent, server.RootServer.InnerID, server.RootServer.URL) == FENROBEX.Data.Permissions.Enums.SecurityState.Allowed)
                            {
                                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                                {
                                    if (placholder != null)
                                    {
                                        placholder.AddComponentsOnLineDiagram(newComponentsOnLineDiagrams, false);

                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }

                    // Removal runs after the additions, so a component listed both as added and as
                    // removed ends up removed from both element types and from _componentMap.
                    DeleteComponentsFromAllMap(compArgs.RemovedComponents, placholders);

                    foreach (Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>> t in compArgs.UpdatedComponents)
                    {
                    	OverviewComponentViewModel updatedVM;
                        if (_componentMap.TryGetValue(t.Item1, out updatedVM))
                        {
                            // Collects the changed parameters into a container so the line-diagram
                            // locations value can be looked up by its standard key.
                            ConfigurationParameterAndValueContainer newContainer = new ConfigurationParameterAndValueContainer();
                            foreach (Tuple<ConfigurationParameterAndValue, DataUpdatedStatus> item in t.Item2)
                            {
                                newContainer.Add(item.Item1);
                            }

                            // The display name only changes when the update carries a non-empty
                            // string name.
                            string name = GetVirtualName(t.Item2);
                            if (!string.IsNullOrEmpty(name))
                            {
                                updatedVM.DisplayName = name;
                            }

                            ComponentLocation newLocation;
                            // The method returns true whenever the coordinates parameter is among
                            // the updates; if its value is missing, unreadable or NaN the location
                            // is empty and the component is taken off the geographic maps.
                            if (TryGetGeoComponentLocation(t.Item2, out newLocation))
                            {
                                if (!newLocation.IsEmpty)
                                {
                                    updatedVM.SetLocation(newLocation);
                                }
                                else
                                {
                                    RemoveComponents(OverviewElementType.Geographic, new List<Guid>() { t.Item1 }, placholders);
                                }
                            }

                            string updatedLDLocations = string.Empty;
                            if (newContainer.TryGetConfigurationValue(StandardConfigurationEnum.COMPONENT_LINEDIAGRAM_LOCATIONS,
                                out updatedLDLocations))
                            {
                                var ldLocations = ComponentLineDiagramXMLUtility.ReadComponentLocations(updatedLDLocations);
                                if (ldLocations != null)
                                {
                                    // A component that had no line-diagram locations is given the
                                    // new ones and placed on the line diagrams; one that had some
                                    // gets its locations replaced and its image position
                                    // refreshed. A new empty list therefore clears existing
                                    // locations but places nothing for a component that had none.
                                    if (updatedVM.LineDiagramLocations.Count == 0)
                                    {
                                        if (ldLocations.Count > 0)
                                        {
                                            foreach (var ldl in ldLocations)
                                            {
                                                updatedVM.SetLineDiagramLocationWithoutNotification(
                                                    new LineDiagramLocation(ldl.Key, ldl.Value.Item1, ldl.Value.Item2));
                                            }
                                            foreach (var placeholder in placholders)
                                            {
                                                if (placeholder != null)
                                                    placeholder.AddComponentsOnLineDiagram(new List<OverviewComponentViewModel>() { updatedVM }, false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        updatedVM.LineDiagramLocations.Clear();
                                        foreach (var ldl in ldLocations)
                                        {
                                            updatedVM.SetLineDiagramLocationWithoutNotification(
                                                new LineDiagramLocation(ldl.Key, ldl.Value.Item1, ldl.Value.Item2));
                                        }
                                        updatedVM.RefreshImageLocation();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached for an updated component that has no entry on this map; it
                            // is handled like a newly added one.
                            try
                            {
                                if (_securityService.Validate(FENROBEX.Data.Permissions.Enums.SecurityActions.ViewComponent, server.RootServer.InnerID, server.RootServer.URL) == FENROBEX.Data.Permissions.Enums.SecurityState.Allowed)
                                {
                                    //Component is new in enabled Components
                                    ComponentLocation location;
                                    if (TryGetGeoComponentLocation(t.Item2, out location))
                                    {
                                        if (!location.IsEmpty)
                                        {
                                            Component cmp;
                                            if (server.TryGetComponent(t.Item1, out cmp))
                                            {
                                                OverviewComponentViewModel newComp = CreateGeoComponentOverviewModel(server.GetServerCompositeKey(), cmp,
                                                    location, server);

                                                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                                                {
                                                    if (placholder != null)
                                                    {
                                                        placholder.AddComponents(OverviewElementType.Geographic, new List<OverviewComponentViewModel>() { newComp }, false);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            RemoveComponents(OverviewElementType.Geographic, new List<Guid>() { t.Item1 }, placholders);
                                        }
                                    }

                                    // Line-diagram placement is done independently of the
                                    // geographic outcome above, so it happens even when the
                                    // coordinates were missing or removed.
                                    Component cmp1;
                                    if (server.TryGetComponent(t.Item1, out cmp1))
                                    {
                                        var newComponentsOnLineDiagrams1 = new List<OverviewComponentViewModel>();
                                        CreateLineDiagramsCompMap(server, ref newComponentsOnLineDiagrams1, cmp1);
                                        if (newComponentsOnLineDiagrams1.Count > 0)
                                        {
                                            foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                                            {
                                                if (placholder != null)
                                                {
                                                    placholder.AddComponentsOnLineDiagram(newComponentsOnLineDiagrams1, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds a view model to the list only when the component has at least one line-diagram
        /// location; the view model is the shared instance, given those locations.
        /// </summary>
        private void CreateLineDiagramsCompMap(Server server, ref List<OverviewComponentViewModel> newComponentsOnLineDiagrams, Component cmp)
        {
            var lineDiagramLocations = cmp.GetLineDiagramLocations();
            if (lineDiagramLocations != null && lineDiagramLocations.Count > 0)
            {
                OverviewComponentViewModel newCompOnLineDiagram = CreateLineDiagramOverviewComponentViewModel(server.GetServerCompositeKey(), cmp,
                ComponentLocation.Empty, server, lineDiagramLocations);

                newComponentsOnLineDiagrams.Add(newCompOnLineDiagram);
            }
        }

        /// <summary>
        /// Returns true whenever the line-diagram locations parameter appears in the updates, even
        /// if its value is "NoValue" or cannot be parsed, in which case locations stays empty.
        /// Several matching entries append to the same list, and a parse error is logged with
        /// whatever was read so far kept.
        /// </summary>
        private bool TryGetLineDiagramsComponentLocation(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> configurations, out List<LineDiagramLocation> locations)
        {
            bool changed = false;
            locations = new List<LineDiagramLocation>();
            try
            {
                var locationConfigParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_LINEDIAGRAM_LOCATIONS);
                foreach (Tuple<ConfigurationParameterAndValue, DataUpdatedStatus> t in configurations)
                {
                    if (t.Item1.ConfigurationParameter.Equals(locationConfigParam))
                    {
                        changed = true;
                        var option = t.Item1;
                        if (option != null && option.ConfigurationValue != null &&
                            option.ConfigurationValue.ToString() != "NoValue")
                        {
                            var loctionDict = ComponentLineDiagramXMLUtility.ReadComponentLocations(option.ConfigurationValue.ToString());

                            if (loctionDict != null)
                                foreach (var kvp in loctionDict)
                                {
                                    locations.Add(new LineDiagramLocation(kvp.Key, kvp.Value.Item1, kvp.Value.Item2));
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return changed;
        }
        
        /// <summary>
        /// Returns true when the geographic coordinates parameter is among the updates, whether or
        /// not a location could be read. Values 0 and 1 of the list are latitude and longitude, and
        /// further values are ignored. Example: [10.5, 20.25] gives location (10.5, 20.25), while
        /// [NaN, 20.25] leaves location empty but still returns true.
        /// </summary>
        private bool TryGetGeoComponentLocation(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> configurations, out ComponentLocation location)
        {
            bool changed = false;
            location = ComponentLocation.Empty;
            ConfigurationParameterBase cpb = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_GEOGRAPHIC_COORDINATES);
            foreach (Tuple<ConfigurationParameterAndValue, DataUpdatedStatus> t in configurations)
            {
                if (t.Item1.ConfigurationParameter.Equals(cpb))
                {
                    changed = true;
                    ConfigurationParameterAndValue bcp = t.Item1;
                    if (bcp != null)
                    {
                        FENROBEXValue<ListValuesContainer<double>> value = bcp.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                        if (value != null && value.Value != null && value.Value.Count > 1)
                        {
                            // Copied into a List so the first two values can be read by index.
                            List<Double> coordinates = new List<double>(value.Value);
                            double lat = (double)coordinates[0];
                            double lon = (double)coordinates[1];
                            if (!double.IsNaN(lat) && !double.IsNaN(lon))
                            {
                                location = new ComponentLocation(lat, lon);
                            }
                        }
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// The first COMPONENT_NAME entry decides the result: its string value, or an empty string
        /// when the value is not a string. Without such an entry the result is also empty, which
        /// callers treat as no name change.
        /// </summary>
        private string GetVirtualName(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            ConfigurationParameterBase COMPONENT_NAME = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_NAME);
            foreach (Tuple<ConfigurationParameterAndValue, DataUpdatedStatus> item in list)
            {
                if (item.Item1.ConfigurationParameter.Equals(COMPONENT_NAME))
                {
                    FENROBEXValue<string> value = item.Item1.ConfigurationValue as FENROBEXValue<string>;
                    if (value != null)
                    {
                        return value.Value;
                    }
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the components off the given element type on every non-null placeholder, then
        /// drops them from _componentMap and detaches the selection handler. The entry is dropped
        /// whichever element type was named, so a later get-or-create builds a fresh view model.
        /// </summary>
        protected void RemoveComponents(OverviewElementType oel, IEnumerable<Guid> compsToRemove, List<OverviewMapPlaceholderViewModel> placholders)
        {
            try
            {
                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                {
                    if (placholder != null)
                    {
                        placholder.RemoveComponents(oel, compsToRemove);
                    }
                }

                foreach (Guid guid in compsToRemove)
                {
                    OverviewComponentViewModel target;
                    if (_componentMap.TryGetValue(guid, out target))
                    {
                        _componentMap.Remove(guid);
                        target.SelectionChanged -= SelectionChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Same as RemoveComponents but clears both the line-diagram and the geographic element of
        /// every placeholder, for components deleted from the server.
        /// </summary>
        protected void DeleteComponentsFromAllMap(IEnumerable<Guid> compsToRemove, List<OverviewMapPlaceholderViewModel> placholders)
        {
            try
            {
                foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                {
                    if (placholder != null)
                    {
                        placholder.RemoveComponents(OverviewElementType.LineDiagram, compsToRemove);
                        placholder.RemoveComponents(OverviewElementType.Geographic, compsToRemove);
                    }
                }

                foreach (Guid guid in compsToRemove)
                {
                    OverviewComponentViewModel target;
                    if (_componentMap.TryGetValue(guid, out target))
                    {
                        _componentMap.Remove(guid);
                        target.SelectionChanged -= SelectionChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion

        #region Component Container Event Handlers
        /// <summary>
        /// Run through the remove command of a component. When the configuration service reports
        /// that the component's geographic coordinates were removed, a RemoveComponentFromMapEvent
        /// is published for the geographic view with no line-diagram ID.
        /// </summary>
        private void RemoveComponentFromMap(OverviewComponentViewModel ocvm)
        {
            if (_configurationService.RemoveComponetGeographicCoordinates(ocvm.Server, ocvm.ComponentID) == PQZStatus.OK)
            {
                _eventAggregator.GetEvent<RemoveComponentFromMapEvent>().
                Publish(new RemoveComponentFromMapArgs(ocvm.Server, ocvm.ComponentID, null, OverviewElementType.Geographic));
            }
            else
            {
                throw new NotImplementedException("Need to impement error treatment");
            }
        }
        #endregion

        #region Component Drop Event Handlers
        /// <summary>
        /// Handles a drop onto a map. Drops addressed to another container are ignored, as are
        /// drops whose server is unknown. The view model is marked movable and its Location set
        /// with notification after the silent set in CreateGeoComponentOverviewModel, then added to
        /// the dropped element type on every non-null placeholder.
        /// </summary>
        private void OnDrop(FENROBEX.Client.OverviewModule.Events.ComponentDropArgs args)
        {
            Server server = _service.GetServer(args.ServerKey);
            if (server == null)
                return;
            //Only handle drops coming from this container
            if (!object.ReferenceEquals(args.Container, this))
                return;

            Component component;
            // The component is looked up through the data service by ID alone, not through the
            // server found above.
            if (_service.TryGetComponent(args.ComponentID, out component))
            {
                OverviewComponentViewModel newComp = CreateGeoComponentOverviewModel(args.ServerKey, component,
                    args.Location, server);
                newComp.IsMovable = true;
                newComp.Location = args.Location;

                List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
                {                    
                    TopLeft, TopRight, BottomLeft, BottomRight
                };
                try
                {

                    foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                    {
                        if (placholder != null)
                        {
                            placholder.AddComponents(args.ElementType, new List<OverviewComponentViewModel>() { newComp }, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Handles a drop onto a line diagram. As with map drops, only drops addressed to this
        /// container and for a known server are handled. The shared view model is marked movable
        /// and on a line diagram, then added to the line-diagram element of every non-null
        /// placeholder.
        /// </summary>
        private void OnDropOnElectricalDiagram(FENROBEX.Client.OverviewModule.Events.ComponentDropArgs args)
        {
            Server server = _service.GetServer(args.ServerKey);
            if (server == null)
                return;
            //Only handle drops coming from this container
            if (!object.ReferenceEquals(args.Container, this))
                return;

            Component component;
            if (_service.TryGetComponent(args.ComponentID, out component))
            {
                List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
                {                    
                    TopLeft, TopRight, BottomLeft, BottomRight
                };
                try
                {
                    OverviewComponentViewModel newComp = CreateComponentOverviewModel(args.ServerKey, component,
                        server);
                    newComp.IsMovable = true;
                    newComp.IsOnLineDiagram = true;
                    foreach (OverviewMapPlaceholderViewModel placholder in placholders)
                    {
                        if (placholder != null)
                        {
                            placholder.AddComponentsOnLineDiagram(new List<OverviewComponentViewModel>() { newComp }, true);
                        }
                    }
                   

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// For a line-diagram removal, only the entry for that diagram is first removed from the
        /// component's locations. RemoveComponents is then called even when the component is not in
        /// _componentMap, so the placeholders are still cleared of that ID.
        /// </summary>
        private void OnRemoveComponent(RemoveComponentFromMapArgs args)
        {
            List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
                {                    
                    TopLeft, TopRight, BottomLeft, BottomRight
                };

            OverviewComponentViewModel target;
            if (_componentMap.TryGetValue(args.ComponentID, out target))
            {
                switch (args.OverviewType)
                {
                    case OverviewElementType.Geographic:
                        break;
                    case OverviewElementType.LineDiagram:
                        target.LineDiagramLocations.Remove(args.LineDiagramID);
                        break;
                }
            }
            RemoveComponents(args.OverviewType, new List<Guid>() { args.ComponentID }, placholders);
        }

        /// <summary>
        /// The close option is shown only when more than one slot is filled. Example: with TopLeft
        /// and BottomLeft open both show it; after one closes, the other hides it, which matches
        /// ClosePlaceholder refusing to close a view spanning the whole grid.
        /// </summary>
        private void DisableEnableClosOptions()
        {
            List<OverviewMapPlaceholderViewModel> placholders = new List<OverviewMapPlaceholderViewModel>()
            {                    
                TopLeft, TopRight, BottomLeft, BottomRight
            };

            int totalViews = 0;
            foreach (OverviewMapPlaceholderViewModel placholder in placholders)
            {
                if (placholder != null)
                    totalViews++;
            }
            bool enableMultipleViews = totalViews > 1;
            foreach (OverviewMapPlaceholderViewModel placholder in placholders)
            {
                if (placholder != null)
                {
                    placholder.ShowCloseOption = enableMultipleViews;
                }
            }
        }
    }
}
