/*
 * Manages an overview map area of up to four placeholder slots (TopLeft, TopRight, BottomLeft,
 * BottomRight) that share one map of component view models keyed by component ID. The layout comes
 * from one of three sources: the workspace overview settings, a clone of an existing placeholder,
 * or a single new placeholder spanning the 2x2 grid. Selections from the component tree or from
 * OverviewSelectComponentEvent update the component view models and are then passed as
 * OverviewSelectionChangedArgs to the placeholders. When a component is moved, its new location is
 * written into the geographic or line-diagram overview data of the map's parent. On application
 * exit, the layout, geo zoom and chart-mode component IDs are written to the workspace and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.Overview;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.CommonUI.Utils;
using RemoveComponentFromMapArgs = FENROBEX.Client.OverviewModule.Events.RemoveComponentFromMapArgs;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    /// <summary>
    /// The four placeholder slots and _componentMap are not declared here and come from
    /// OverviewMainContainerViewModel. This class decides how the slots are filled and how
    /// selection and server updates reach them.
    /// </summary>
    public class OverviewModuleMapContainer : OverviewMainContainerViewModel
    {
        /// <summary>
        /// Holds the server key most recently passed to DefineSelectionState. Within this class it
        /// is only ever written.
        /// </summary>
        private ServerCompositeKey? _serverKey;

        /// <summary>
        /// IDs of components whose real-time values are shown as charts. It is filled from the
        /// workspace in LoadPlaceHolderFromWorkspace, and CreateComponentOverviewModel reads it to
        /// set IsChartShown on each new view model.
        /// </summary>
        private HashSet<Guid> _componentsWithChartMode = new HashSet<Guid>();

        private IOverviewService _overviewService;

        /// <summary>
        /// Builds a container around a copy of an existing placeholder, or around a fresh
        /// "MainRegion" placeholder when ph is null. Unlike the workspace constructor, it does not
        /// subscribe to ApplicationExitEvent, so this container's layout is never saved.
        /// </summary>
        public OverviewModuleMapContainer(IDataService service, IEventAggregator eventAggregator,
            IRealTimeDataService rtService, IOverviewController overViewController, IMapProviderService mapProviderService, IConfigurationService configurationService, IOverviewService overviewService,
            OverviewMapPlaceholderViewModel ph, bool supportDrop = true, bool centreComponents = true, bool copyShadowComponents = false)
            : base(service, eventAggregator, rtService, overViewController, configurationService, "OverviewModule")
        {
            _overviewService = overviewService;

            if (ph == null)
            {
                // With no placeholder to copy, one placeholder fills both columns and both rows
                // and starts selected.
                TopLeft = new OverviewMapPlaceholderViewModel(null, service, eventAggregator, mapProviderService, overviewService, "MainRegion", this, null, null, false, true, null, 0d);
                TopLeft.IsSelected = true;
                TopLeft.ColumnSpan = 2;
                TopLeft.RowSpan = 2;
                TopLeft.IsSelected = true;
                TopLeft.Selected += OnPlaceholderSelected;

                RaisePropertyChanged("TopLeft");
            }
            else
            {
                // Unless copyShadowComponents is set, component view models are rebuilt here
                // first, so _componentMap is filled before the clone below reads its values.
                if (!copyShadowComponents)
                {
                    CloneComponents(ph, service);
                }

                // The clone receives the current map values, which lets it show the same
                // components as the source placeholder.
                var clonePH = ph.Clone(this, _componentMap.Values, supportDrop, centreComponents);
                clonePH.IsSelected = true;
                // The clone sits in cell 0,0 and spans the whole 2x2 grid. It is the only
                // placeholder, so its close option is hidden.
                clonePH.GridColumn = 0;
                clonePH.GridRow = 0;
                clonePH.ColumnSpan = 2;
                clonePH.RowSpan = 2;

                TopLeft = clonePH;
                clonePH.ShowCloseOption = false;
            }
            _eventAggregator.GetEvent<OverviewSelectComponentEvent>().Subscribe(OnComponentSelectedFromPQModule);
        }

        /// <summary>
        /// Workspace-backed constructor. It registers the exit-time save and the remove-component
        /// handler, restores the slots for the given source, and then decides which placeholders
        /// may be closed.
        /// </summary>
        public OverviewModuleMapContainer(IDataService service, IEventAggregator eventAggregator,
            IRealTimeDataService rtService, IOverviewController overViewController, IMapProviderService mapProviderService, IConfigurationService configurationService, IOverviewService overViewService, string source)
            : base(service, eventAggregator, rtService, overViewController, configurationService, "OverviewModule")
        {
            _overviewService = overViewService;
            _componentsWithChartMode = new HashSet<Guid>();

            eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(SaveOverviewWorkspace);
            _eventAggregator.GetEvent<RemoveComponentFromMapEvent>().Subscribe(RemoveComponent);

            // Must run before the slot count below, because it is what fills the slots.
            LoadPlaceHolderFromWorkspace(service, eventAggregator, mapProviderService, source);
            _eventAggregator.GetEvent<OverviewSelectComponentEvent>().Subscribe(OnComponentSelectedFromPQModule);

            // Counts the non-null slots. For example, if TopLeft and TopRight are restored, count
            // is 2 and both get a close option; if only one slot is restored, it gets none, so the
            // last placeholder cannot be closed.
            int count = 0;

            if (BottomLeft != null)
                count++;
            if (TopLeft != null)
                count++;
            if (BottomRight != null)
                count++;
            if (TopRight != null)
                count++;

            var holders = new List<OverviewMapPlaceholderViewModel>();
            holders.Add(BottomLeft);
            holders.Add(TopLeft);
            holders.Add(BottomRight);
            holders.Add(TopRight);

            foreach (var h in holders)
            {
                if (h != null)
                {
                    // Every non-null slot ends up selected here, even though
                    // LoadPlaceHolderFromWorkspace selected only the first one.
                    h.IsSelected = true;
                    h.ShowCloseOption = count > 1;
                }
            }
        }

        /// <summary>
        /// In design mode, each component becomes movable only when the security service reports it
        /// writable for its server. Outside design mode, every component becomes immovable. The
        /// loop works on a copy of the map values, and any exception is logged rather than
        /// rethrown.
        /// </summary>
        public void ApplyMovabilityToComponents(bool inDesignMode)
        {
            try
            {
                var componentsViewModels = new List<OverviewComponentViewModel>(_componentMap.Values);
                foreach (var component in componentsViewModels)
                {
                    component.IsMovable = inDesignMode
                        ? _securityService.IsComponentWritable(component.Server, component.ComponentID)
                        : false;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Deselects the view models behind component tree items. Server items and other tree items
        /// are ignored, and keys missing from _componentMap are skipped.
        /// </summary>
        internal void UnselectItems(IEnumerable<TreeItemViewModel> selectedTreeItems)
        {
            foreach (var item in selectedTreeItems)
            {
                if (item is ComponentTreeItemViewModel)
                {
                    OverviewComponentViewModel vm;
                    var componentItem = item as ComponentTreeItemViewModel;

                    if (_componentMap.TryGetValue(componentItem.ComponentKey, out vm))
                    {
                        vm.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on ApplicationExitEvent. The window list and chart list are both cleared and
        /// rebuilt, so the saved state mirrors the current slots exactly. Windows are added in the
        /// order TopLeft, TopRight, BottomLeft, BottomRight. If anything throws before Save, the
        /// exception is logged and nothing is saved.
        /// </summary>
        private void SaveOverviewWorkspace(object item)
        {
            try
            {
                // Creates the settings object when it is absent, so the Clear and Add calls below
                // have a target.
                if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings == null)
                {
                    Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings = new Infrastructers.Data.Workspace.Overview.OverviewSettings();
                }
    
                Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Clear();

                if (TopLeft != null)
                {
                    Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Add(CreateWorkspaceOverviewWindow(TopLeft, OverviewLocationType.TopLeft));
                }

                if (TopRight != null)
                {
                    Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Add(CreateWorkspaceOverviewWindow(TopRight, OverviewLocationType.TopRight));
                }

                if (BottomLeft != null)
                {
                    Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Add(CreateWorkspaceOverviewWindow(BottomLeft, OverviewLocationType.BottomLeft));
                }

                if (BottomRight != null)
                {
                    Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Add(CreateWorkspaceOverviewWindow(BottomRight, OverviewLocationType.BottomRight));
                }

                // A component is stored in CompnentRTValuesAsCharts only while IsChartShown is
                // true. On the next start, LoadPlaceHolderFromWorkspace reads this list back into
                // _componentsWithChartMode.
                List<OverviewComponentViewModel> comps = new List<OverviewComponentViewModel>(_componentMap.Values);
                Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.CompnentRTValuesAsCharts.Clear();

                foreach (var c in comps)
                {
                    if (c.IsChartShown)
                    {
                        Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.CompnentRTValuesAsCharts.Add(c.ComponentID);
                    }
                }
                Infrastructers.Data.FENROBEXClientWorkspace.Instance.Save();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Classifies a tree selection. A Replace whose only item is a server node gives
        /// RemoveComponents. Any non-Replace state gives AddComponents. Every other Replace, for
        /// example one component item or several items, gives ReplaceComponents.
        /// </summary>
        private OverviewComponentsChangedState DefineSelectionState(ServerCompositeKey? serverKey, SelectionChangedArgs args)
        {
            _serverKey = serverKey;

            if (args.SelectionState == CommonUI.Enums.SelectionState.Replace && args.SelectedTreeItems.Count() == 1 && args.SelectedTreeItems.First() is ServerTreeItemViewModel)
            {
                return OverviewComponentsChangedState.RemoveComponents;
            }
            if (args.SelectionState != CommonUI.Enums.SelectionState.Replace)
            {
                return OverviewComponentsChangedState.AddComponents;
            }
            return OverviewComponentsChangedState.ReplaceComponents;
        }

        /// <summary>
        /// Returns at once while HandleSelectionFromMap is true, and also when serverKey resolves
        /// to no server. Otherwise it classifies the selection, finds the affected view models on
        /// the map, updates their selection state, and sends one OverviewSelectionChangedArgs to
        /// every non-null slot.
        /// </summary>
        internal void SelectItems(ServerCompositeKey serverKey, IEnumerable<TreeItemViewModel> selectedTreeItems, bool replace)
        {
            if (HandleSelectionFromMap)
            {
                return;
            }

            SelectionChangedArgs args = new SelectionChangedArgs(selectedTreeItems, replace ? CommonUI.Enums.SelectionState.Replace : CommonUI.Enums.SelectionState.Add, false);

            // The list may contain nulls for empty slots; the loop at the end skips them.
            var  holders = new List<OverviewMapPlaceholderViewModel>() { TopLeft, TopRight, BottomLeft, BottomRight };
            var eventType = DefineSelectionState(serverKey, args);

            var server = _service.GetServer(serverKey);
            if (server == null)
            {
                return;
            }
            List<OverviewComponentViewModel> componentsToChange = ExtractComponents(args, server);

            switch (eventType)
            {
                case OverviewComponentsChangedState.ReplaceComponents:
                case OverviewComponentsChangedState.AddComponents:

                    // Only a single-component selection changes view-model state here. Replace
                    // deselects every other component, while Add selects the one component. With
                    // several components, selection is left to ApplyNewComponentSelection in the
                    // placeholders.
                    if(componentsToChange.Count == 1)
                    {
                        if(args.SelectionState == CommonUI.Enums.SelectionState.Replace)
                        {
                            UnselectAllExceptOne(componentsToChange[0]);
                        }
                        else
                        {
                            foreach (var c in componentsToChange)
                            {
                                c.SelectComponentFromVMSide(false);
                            }
                        }
                    }

                    break;

                // A lone server node deselects every component of that server that is on the map.
                case OverviewComponentsChangedState.RemoveComponents:
                    foreach (var c in componentsToChange)
                    {
                        c.IsSelected = false;
                    }
                    break;
            }

            var eventParam = new OverviewSelectionChangedArgs(serverKey, eventType, componentsToChange);
            foreach (var p in holders)
            {
                if (p != null)
                {
                    p.ApplyNewComponentSelection(eventParam);
                }
            }
        }

        /// <summary>
        /// Turns tree items into view models already on the map. A component item maps to its own
        /// view model. A server item expands to all component IDs of the server argument, which is
        /// resolved from serverKey rather than from the item. IDs missing from _componentMap are
        /// dropped, so the result can be empty.
        /// </summary>
        private List<OverviewComponentViewModel> ExtractComponents(SelectionChangedArgs args, Server server)
        {
            List<OverviewComponentViewModel> ret = new List<OverviewComponentViewModel>();
            foreach (TreeItemViewModel tree_vm in args.SelectedTreeItems)
            {
                OverviewComponentViewModel vm;

                ComponentTreeItemViewModel c_tree_vm = tree_vm as ComponentTreeItemViewModel;
                if (c_tree_vm != null)
                {
                    if (_componentMap.TryGetValue(c_tree_vm.ComponentKey, out vm))
                    {
                        ret.Add(vm);
                    }
                }
                else
                {
                    if (tree_vm is ServerTreeItemViewModel)
                    {
                        var comp_ids = server.GetAllComponentsIDs();
                        // A null ID list from the server simply adds nothing.
                        if(comp_ids != null)
                        {
                            foreach (var c_id in comp_ids)
                            {
                                if (_componentMap.TryGetValue(c_id, out vm))
                                {
                                    ret.Add(vm);
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Captures a slot's grid placement, location type and geographic position. SelectedType is
        /// stored as the enum name, so LoadPlaceHolderFromWorkspace can parse it back with
        /// Enum.TryParse. Zoom is saved only for Geographic elements, whose SelectedElement is cast
        /// to GeographicMapViewModel.
        /// </summary>
        private OverviewWindowSettings CreateWorkspaceOverviewWindow(OverviewMapPlaceholderViewModel vm, OverviewLocationType type)
        {
            var ret = new OverviewWindowSettings();
            ret.Column = vm.GridColumn;
            ret.ColumnSpan = vm.ColumnSpan;
            ret.Row = vm.GridRow;
            ret.RowSpan = vm.RowSpan;
            ret.LocationType = type;

            if (vm.SelectedElement != null)
            {
                ret.SelectedType = vm.SelectedElement.ElementType.ToString();
                if (vm.SelectedElement.ElementType == OverviewElementType.Geographic)
                {
                    ret.GeoZoom = (vm.SelectedElement as GeographicMapViewModel).Zoom;
                }
            }

            ret.Location = vm.GetGeoPozition();
            return ret;
        }

        /// <summary>
        /// Restores one placeholder per saved window when workspace settings exist; otherwise it
        /// creates a single selected placeholder spanning the 2x2 grid.
        /// </summary>
        void LoadPlaceHolderFromWorkspace(IDataService service, IEventAggregator eventAggregator, IMapProviderService mapProviderService, string source)
        {
            if (HasOverviewWorkspace())
            {
                // The chart set is loaded before any placeholder is built, so it is ready when
                // CreateComponentOverviewModel later creates the component view models.
                if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.CompnentRTValuesAsCharts != null)
                {
                    _componentsWithChartMode = new HashSet<Guid>(FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.CompnentRTValuesAsCharts);
                }

                foreach (var placeholder in Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows)
                {
                    // A missing or unparsable SelectedType falls back to Geographic.
                    var type = OverviewElementType.Geographic;
                    if (!string.IsNullOrEmpty(placeholder.SelectedType))
                    {
                        OverviewElementType e;
                        if (Enum.TryParse(placeholder.SelectedType, out e))
                        {
                            type = e;
                        }
                    }

                    OverviewMapPlaceholderViewModel ph = new OverviewMapPlaceholderViewModel(null, service, eventAggregator, mapProviderService, _overviewService,
                        source, this, placeholder.Location, placeholder.ImageDiagram, true, true, type, placeholder.GeoZoom);

                    ph.DoesSupportDrop = true;
                    ph.ColumnSpan = placeholder.ColumnSpan;
                    ph.RowSpan = placeholder.RowSpan;
                    ph.GridColumn = placeholder.Column;
                    ph.GridRow = placeholder.Row;

                    // The slot is chosen from the saved cell. Row 0, Column 0 gives TopLeft, and
                    // row 0 with any other column gives TopRight. Any other row gives BottomLeft
                    // for Column 0 and BottomRight otherwise; for example, Row=1, Column=1 gives
                    // BottomRight. A later window saved for the same cell replaces the earlier
                    // one.
                    if (placeholder.Row == 0)
                    {
                        if (placeholder.Column == 0)
                        {
                            TopLeft = ph;
                        }
                        else
                        {
                            TopRight = ph;
                        }
                    }
                    else
                    {
                        if (placeholder.Column == 0)
                        {
                            BottomLeft = ph;
                        }
                        else
                        {
                            BottomRight = ph;
                        }
                    }
                }

                var holders = new List<OverviewMapPlaceholderViewModel>();
                holders.Add(TopLeft);
                holders.Add(TopRight);
                holders.Add(BottomLeft);
                holders.Add(BottomRight);

                // Selects only the first non-null slot, in the order TopLeft, TopRight,
                // BottomLeft, BottomRight.
                foreach (var h in holders)
                {
                    if (h != null)
                    {
                        h.IsSelected = true;
                        break;
                    }
                }

                // Change notifications are raised for all four slots once every slot has been
                // assigned.
                RaisePropertyChanged("TopLeft");
                RaisePropertyChanged("TopRight");
                RaisePropertyChanged("BottomLeft");
                RaisePropertyChanged("BottomRight");
            }
            else
            {
                // With no saved windows, a single placeholder for the given source fills the grid.
                // Its Selected event is routed to OnPlaceholderSelected.
                TopLeft = new OverviewMapPlaceholderViewModel(null, service, eventAggregator, mapProviderService, _overviewService,
                    source, this, null, null, true, true, null, 0d);

                TopLeft.ColumnSpan = 2;
                TopLeft.RowSpan = 2;
                TopLeft.IsSelected = true;
                TopLeft.Selected += OnPlaceholderSelected;

                RaisePropertyChanged("TopLeft");
            }
        }

        /// <summary>
        /// True only when settings exist and hold at least one window; an empty window list counts
        /// as no workspace.
        /// </summary>
        private static bool HasOverviewWorkspace()
        {
            return Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings != null &&
                   Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows != null &&
                   Infrastructers.Data.FENROBEXClientWorkspace.Instance.OverviewSettings.Widnows.Count > 0;
        }

        private void RemoveComponent(RemoveComponentFromMapArgs args)
        {

        }

        /// <summary>
        /// Handles three kinds of server update. A removed server deletes those of its components
        /// that are on the map from all slots. Component data updates go to SetComponentUpdates. A
        /// server that becomes disconnected, unauthorized, in error or not responding has all its
        /// components on the map deleted from every slot; any other connection state changes
        /// nothing.
        /// </summary>
        protected override void OnServersUpdatesArrived(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args is ServerRemovedEventArgs)
                {
                    var rargs = args as ServerRemovedEventArgs;
                    List<Guid> comps = new List<Guid>();
                    // Keeps only the removed components that are actually on this map.
                    foreach (Guid c in rargs.Components)
                    {
                        if (_componentMap.ContainsKey(c))
                        {
                            comps.Add(c);
                        }
                    }

                    var holders = new List<OverviewMapPlaceholderViewModel>() { TopLeft, TopRight, BottomLeft, BottomRight };
                    DeleteComponentsFromAllMap(comps, holders);
                }
                else if (args is ComponentsDataUpdatedEventArgs)
                {
                    var uargs = args as ComponentsDataUpdatedEventArgs;
                    SetComponentUpdates(uargs);
                }
                else if (args is ServerDataUpdatedEventArgs)
                {
                    var dataArgs = args as ServerDataUpdatedEventArgs;
                    if (dataArgs != null)
                    {
                        switch (dataArgs.ServerConnectionState)
                        {
                            case Infrastructers.Enums.ConnectionState.DISCONNECTED:
                            case Infrastructers.Enums.ConnectionState.UnAuthorized:
                            case Infrastructers.Enums.ConnectionState.Error:
                            case Infrastructers.Enums.ConnectionState.NotResponding:
                                List<Guid> comps = new List<Guid>();
                                // Iterates a copy of the values and matches each component by its
                                // Server key against the key in the update.
                                var compsList = new List<OverviewComponentViewModel>(_componentMap.Values);
                                foreach (var c in compsList)
                                {
                                    if (c.Server.Equals(dataArgs.ServerKey))
                                    {
                                        comps.Add(c.ComponentID);
                                    }
                                }

                                var holders = new List<OverviewMapPlaceholderViewModel>() { TopLeft, TopRight, BottomLeft, BottomRight };
                                DeleteComponentsFromAllMap(comps, holders);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The LocationChanged handler is removed before it is added, so a view model never holds
        /// it twice. Every new view model starts immovable; ApplyMovabilityToComponents is what
        /// turns movability on in design mode.
        /// </summary>
        protected override OverviewComponentViewModel CreateComponentOverviewModel(ServerCompositeKey? serverKey, Component component, Server server)
        {
            OverviewComponentViewModel vm = base.CreateComponentOverviewModel(serverKey, component, server);
            vm.LocationChanged -= LocationChanged;
            vm.LocationChanged += LocationChanged;

            if (_componentsWithChartMode.Contains(vm.ComponentID))
            {
                vm.IsChartShown = true;
            }

            vm.IsMovable = false;
            return vm;
        }

        /// <summary>
        /// Detaches the handlers from each component, working on a copy of the map values, before
        /// the base class clears the map.
        /// </summary>
        public override void ClearMap()
        {
            var components = new List<OverviewComponentViewModel>(_componentMap.Values);

            foreach (var comp in components)
            {
                comp.SelectionChanged -= LocationChanged;
                comp.SelectionChanged -= SelectionChanged;
            }

            base.ClearMap();
        }

        /// <summary>
        /// Handles OverviewSelectComponentEvent; a component ID not on the map is ignored. The
        /// component becomes the only selected one and is unhidden. Every selected slot then
        /// receives a Replace selection, unless IsSelectedFromUserControl is set, in which case the
        /// flag is cleared instead. Because the flag is cleared at the first selected slot, a later
        /// one still gets the args. For example, if BottomLeft and TopLeft are both selected and
        /// the flag is true, BottomLeft clears the flag and TopLeft applies the selection.
        /// </summary>
        private void OnComponentSelectedFromPQModule(SelectComponentArgs args)
        {
            try
            {
                OverviewComponentViewModel vm;
                if (_componentMap.TryGetValue(args.ComponentID, out vm))
                {

                    var eventArgs = new OverviewSelectionChangedArgs(args.ServerKey, OverviewComponentsChangedState.ReplaceComponents, new List<OverviewComponentViewModel>() { vm });
                    foreach (var c in _componentMap.Values)
                    {
                        if (vm.ComponentID != c.ComponentID)
                        {
                            c.IsSelected = false;
                        }
                    }

                    vm.SelectComponentFromVMSide(false);
                    if(vm.IsHidden)
                    {
                        vm.IsHidden = false;
                    }

                    var holders = new List<OverviewMapPlaceholderViewModel>();
                    holders.Add(BottomLeft);
                    holders.Add(TopLeft);
                    holders.Add(BottomRight);
                    holders.Add(TopRight);

                    foreach (var h in holders)
                    {
                        if (h != null && h.IsSelected)
                        {
                            if (!vm.IsSelectedFromUserControl)
                            {
                                h.ApplyNewComponentSelection(eventArgs);
                            }
                            else
                            {
                                vm.IsSelectedFromUserControl = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Writes a moved component's new location into the overview data of the map's parent. The
        /// map comes from ComponentsLineDiagramLocationChangedArgs (cast to MapViewModel) or from
        /// LocationChangeArgs. Nothing happens when there is no map or the map has no parent. The
        /// server key stored with the location is the root server's key of the component's server.
        /// </summary>
        void LocationChanged(object sender, EventArgs e)
        {
            OverviewComponentViewModel vm = sender as OverviewComponentViewModel;
            if (vm != null)
            {
                var eventArgs = e as ComponentsLineDiagramLocationChangedArgs;
                Server server = _configurationService.GetServer(vm.Server);
                MapViewModel map = null;

                if (eventArgs != null)
                {
                    map = eventArgs.Map as MapViewModel;
                }
                else
                {
                    var changeLocationArgs = e as LocationChangeArgs;
                    if (changeLocationArgs != null && changeLocationArgs.Map != null)
                    {
                        map = changeLocationArgs.Map;
                    }
                }

                if (map == null || map.Parent == null)
                {
                    return;
                }

                if (vm.IsOnLineDiagram && eventArgs != null)
                {
                    // Only the first changed location is used. An empty LineDiagramID leaves both
                    // the line-diagram data and the geographic data unchanged, because the
                    // geographic branch is skipped.
                    if (eventArgs.ComponentsWithChangedLocation.First().Value.LineDiagramID != Guid.Empty)
                    {
                        var ldloc = eventArgs.ComponentsWithChangedLocation.First().Value;
                        var overview = map.Parent.DataSource.getOverviewData(OverviewDataType.LineDiagram);
                        (overview as LineDiagramOverviewData)?.UpdateComponentLocationOnLineDiagram(ldloc.LineDiagramID, vm.ComponentID, ldloc, server.RootServer.GetServerCompositeKey(), true);
                        map.Parent.DataSource.FireLineDiagChanges();
                    }
                }
                else
                {
                    // Covers components not on a line diagram, and line-diagram components moved
                    // through plain LocationChangeArgs. The geo data is updated from vm.Location,
                    // and geo changes are then fired.
                    var overview = map.Parent.DataSource.getOverviewData(OverviewDataType.geoMap);
                    (overview as GeoMapOverviewData)?.UpdateComponentLocation(vm.ComponentID, vm.Location, server.RootServer.GetServerCompositeKey());
                    map.Parent.DataSource.FireGeoChanges();
                }
            }
        }

        /// <summary>
        /// Builds view models for the components of every root server that have a non-empty
        /// geographic location or at least one line-diagram location. For example, a component with
        /// an empty geographic location but two line-diagram locations is included. Each view model
        /// is stored under its component ID, replacing any entry with the same key, and then gets
        /// its geographic and line-diagram locations copied over.
        /// </summary>
        private void CloneComponents(OverviewMapPlaceholderViewModel ph, IDataService service)
        {
            var servs = service.GetAllRootServers();

            foreach (var s in servs)
            {
                var comps = s.GetAllComponents();
                foreach (var c in comps)
                {
                    var c_to_clone = c;
                    ComponentLocation geoloc = c.GetGeographycLocation();
                    Dictionary<Guid, LineDiagramLocation> ldloc = c.GetLineDiagramLocations();

                    if (!geoloc.IsEmpty || (ldloc != null && ldloc.Count > 0))
                    {
                        OverviewComponentViewModel vmc = CreateComponentOverviewModel(s.GetServerCompositeKey(), c_to_clone, s);
                        _componentMap[vmc.ComponentID] = vmc;
                        vmc.SetLocationWithoutNotification(geoloc);
                        vmc.LineDiagramLocations = ldloc;
                    }
                }
            }
        }
    }
}
