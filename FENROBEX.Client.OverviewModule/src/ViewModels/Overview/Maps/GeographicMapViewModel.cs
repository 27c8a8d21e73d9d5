/*
 * A view model for a geographic map panel inside an overview container, built on GMap.NET and
 * Prism's event aggregator. It holds the map state a view binds to (provider, position, zoom, view
 * area), and small Set helpers raise the property-change notifications for that state. Tree items
 * dropped on the map are checked by CanDrop and re-published as a ComponentDropEvent. The
 * DropComponents override then builds the component view model and records its location in the
 * shared geo-map overview data. CancelChanges and SaveChanges either roll those pending locations
 * back to the server model or save them through the overview service, then publish
 * ComponentLocationsUpdatedAndSavedEvent.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.ProxyEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using RemoveComponentFromMapArgs = FENROBEX.Client.OverviewModule.Events.RemoveComponentFromMapArgs;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    public class GeographicMapViewModel : MapViewModel, ITreeItemDropOnMap, IOverviewElement
    {
        /// <summary>
        /// Zoom level assigned by the constructor before any copied or saved viewport replaces it.
        /// </summary>
        private const double DEFAULT_ZOOM = 7.0;
        private double _zoom;

        /// <summary>
        /// Static, so only the first instance created subscribes to proxy changes; the handler is
        /// static too and sets the process-wide GMapProvider.WebProxy, so one subscription covers
        /// every map.
        /// </summary>
        private static bool _isSubscribedToWebproxyUpdates;

        /// <summary>
        /// Viewport snapshot: SaveOldArea fills it and LoadOldArea restores it.
        /// </summary>
        private RectLatLng _oldViewArea;
        private const double MAP_THRESHOLD = 0.0005;
        private double _oldZoom;
        private PointLatLng _oldPosition;

        /// <summary>
        /// Provider subscription is per instance and CleanMap removes it; SetProvider runs last so
        /// MapStatus is worked out and both notifications are raised for the initial provider.
        /// </summary>
        public GeographicMapViewModel(OverviewMainContainerViewModel container, ToolBarLocation location, ServerCompositeKey? server, IDataService dataService, IEventAggregator eventAggregator, IOverviewService overViewService, GMapProvider mapProvider, string source, OverviewMapPlaceholderViewModel placeholder)
            : base(container, OverviewElementType.Geographic, location, server, dataService, eventAggregator, overViewService, source, placeholder)
        {
            Zoom = DEFAULT_ZOOM;
            eventAggregator.GetEvent<MapProviderChangedEvent>().Subscribe(OnGeographicMapProviderChanged);

            if (!_isSubscribedToWebproxyUpdates)
            {
                eventAggregator.GetEvent<ProxyChangedEvent>().Subscribe(OnWebproxyChanged);
                _isSubscribedToWebproxyUpdates = true;
            }

            SetProvider(mapProvider);
        }

        /// <summary>
        /// Sets the shared GMap proxy from current settings; after that OnWebproxyChanged keeps it
        /// current.
        /// </summary>
        public void Init()
        {
            GMapProvider.WebProxy = WebProxyUtils.GetWebProxy();
        }

        /// <summary>
        /// Get o set function that we can use to get the optimal zoom for the current ViewArea
        /// </summary>
        public Func<RectLatLng, int> GetOptimalZoom { get; set; }

        /// <summary>
        /// Only another GeographicMapViewModel is accepted, and anything else throws
        /// ArgumentException. Provider, drag, access mode and cache flags are copied as plain
        /// assignments with no notification. The viewport is then applied through the notifying
        /// setters.
        /// </summary>
        public override void CopyMapSettings(MapViewModel otherMap, bool provideShadowCopyOfComponents)
        {
            var model = otherMap as GeographicMapViewModel;
            if (model == null)
            {
                throw new ArgumentException("otherMap");
            }
            MapProvider = model.MapProvider;
            CanDragMap = model.CanDragMap;
            AccessMode = model.AccessMode;
            UseGeocoderCache = model.UseGeocoderCache;
            UseRouteCache = model.UseRouteCache;

            CancelCentreOfComponents = true;
            // The shadow copy shares the same component view model instances with the other map
            // and registers each one in _componentsMap under its ComponentID.
            if (provideShadowCopyOfComponents)
            {
                foreach (var other in otherMap.Components)
                {
                    Components.Add(other);
                    _componentsMap[other.ComponentID] = other;
                }
            }

            // Order is position, then area, then zoom; each setter raises its own change
            // notification so the bound view picks up the copied viewport.
            SetPosition(model.Position);
            SetArea(model.ViewArea);
            SetZoom(model.Zoom);
        }

        /// <summary>
        /// MapStatus is updated and notified before MapProvider is notified.
        /// </summary>
        public void SetProvider(GMapProvider provider)
        {
            MapProvider = provider;
            SetMapStatus(provider);
            RaisePropertyChanged(() => MapProvider);
        }

        /// <summary>
        /// GMapProviders.EmptyProvider maps to NotSupported and any other provider to Valid; if the
        /// check throws, the status becomes Error and the exception is logged, and MapStatus is
        /// notified in every case.
        /// </summary>
        private void SetMapStatus(GMapProvider provider)
        {
            try
            {
                if (provider == GMapProviders.EmptyProvider)
                {
                    MapStatus = GeoMapStatus.NotSupported;
                }
                else
                {
                    MapStatus = GeoMapStatus.Valid;
                }
            }
            catch (Exception ex)
            {
                MapStatus = GeoMapStatus.Error;
                UILoggerUtils.LogException(ex);
            }
            RaisePropertyChanged(() => MapStatus);
        }

        public void SetPosition(PointLatLng position)
        {
            Position = position;
            RaisePropertyChanged(() => Position);
        }

        /// <summary>
        /// Sets and notifies AccessMode only; Position is not touched by this overload.
        /// </summary>
        public void SetPosition(AccessMode accessMode)
        {
            AccessMode = accessMode;
            RaisePropertyChanged(() => AccessMode);
        }

        /// <summary>
        /// These auto-properties raise no change notification themselves; callers that need the
        /// view to update use the Set helpers.
        /// </summary>
        public GMapProvider MapProvider { get; set; }

        public PointLatLng Position { get; set; }

        public AccessMode AccessMode { get; set; }

        public bool UseRouteCache { get; set; }

        public bool UseGeocoderCache { get; set; }

        public bool CanDragMap { get; set; }

        public RectLatLng ViewArea { get; set; }

        public bool AllowDrop { get; set; }

        /// <summary>
        /// Looked up from DataSource on every access; it is null when the geo-map entry is missing
        /// or is not a GeoMapOverviewData, so callers use ?. or check for null.
        /// </summary>
        public GeoMapOverviewData GeoMapDataSource => DataSource.getOverviewData(OverviewDataType.geoMap) as GeoMapOverviewData;

        /// <summary>
        /// Replaces Components with a new empty collection and notifies, then drops the
        /// per-instance provider subscription; the static proxy subscription stays.
        /// </summary>
        public override void CleanMap()
        {
            base.CleanMap();

            Components = new RangeObservableCollection<OverviewComponentViewModel>();
            RaisePropertyChanged(() => Components);
            EventAggregator.GetEvent<MapProviderChangedEvent>().Unsubscribe(OnGeographicMapProviderChanged);
        }

        #region Map Nedded properties

        /// <summary>
        /// The setter raises no notification; SetZoom assigns this property and then notifies.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
            }
        }

        private void CleanOldValues()
        {
            var oldComponents = new List<OverviewComponentViewModel>(Components);
            Components = null;
        }

        #endregion

        /// <summary>
        /// Pushes a moved component's location into the geo-map data under its server; a sender
        /// that is not an OverviewComponentViewModel, or a missing data source, changes nothing.
        /// </summary>
        private void OnComponentLocationChanged(object sender, EventArgs e)
        {
            var component = sender as OverviewComponentViewModel;
            if (component != null)
            {
                GeoMapDataSource?.UpdateComponentLocation(component.ComponentID, component.Location, component.Server);
            }
        }

        #region Implementation of ITreeItemDropOnMap

        /// <summary>
        /// True only for an overview tree item of this placeholder whose server resolves, whose
        /// component is not already on this map, and whose server component has an empty geographic
        /// location. For example, a component that already has coordinates, or a key the server
        /// does not know, yields false.
        /// </summary>
        public bool CanDrop(TreeItemViewModel model)
        {
            // validation for components model
            if ((model is OverviewComponentTreeItemViewModel viewModel) && (viewModel.PlaceHolderId == PlaceHolderID))
            {
                var server = DataService.GetServer(viewModel.RootServerKey);
                if (server == null)
                {
                    return false;
                }
                if (server != null)
                {
                    if (_componentsMap.ContainsKey(viewModel.ComponentKey))
                    {
                        return false;
                    }

                    if (server.TryGetComponent(viewModel.ComponentKey, out var component))
                    {
                        return component.GetGeographycLocation().IsEmpty;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compared with a tree item's PlaceHolderId so that drops from another placeholder are
        /// refused.
        /// </summary>
        public Guid PlaceHolderID => Parent.ID;

        #region Refresh Locations

        /// <summary>
        /// Publishes one ComponentLocationsUpdatedAndSavedEvent per root server, listing every
        /// direct component with its stored location, including components whose location is empty;
        /// with no root servers nothing is published.
        /// </summary>
        public void RefreshComponentsLocations()
        {
            foreach (var server in DataService.GetAllRootServers())
            {
                List<ComponentDropArgs> args = new List<ComponentDropArgs>();

                foreach (var component in server.GetDirectComponents().ToList())
                {
                    var location = component.GetGeographycLocation();

                    args.Add(new ComponentDropArgs(Container, this, OverviewElementType.Geographic, component.ID, location, server.GetServerCompositeKey()));
                }

                EventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Publish(new ComponentsLocationChangedAndSavedEventArgs(this.ElementType, args));
            }
        }

        #endregion Refresh Locations

        /// <summary>
        /// Changes no local state: a non-matching item is ignored without notice, and a matching
        /// one is only announced through ComponentDropEvent for the container to handle.
        /// </summary>
        public void Drop(TreeItemViewModel model, ComponentLocation location)
        {
            // validation of droped model
            var viewModel = model as OverviewComponentTreeItemViewModel;

            if (viewModel == null || viewModel.PlaceHolderId != PlaceHolderID)
            {
                return;
            }

            // its hard with drag and drop that source can be drop to diffrent traget
            // eg. overview Model can be droped to TReeViewControl and his own PlaceHolderControl
            // so in this case if model is DROP on another PlaceHolder of the same type we cant stop it in any way
            // eg. drop r1-a to top-center and try to drop it back to top-right
            // Two ways are avalible: first: to drop-and-delete source from old location
            // second: stop it before dropping to new location
            // but cannot define local events in case of not changing actual component model because  it loses event subscription after component/view model change
            // so here we just send to parent box evet that component has been droped from A placeholder to B placeholder
            // parent handling, if place holders are same -> dont
            // if place holder are different, then thare are two cases: give drop event top B, and send  remove(clean place holder) event to A 

            EventAggregator.GetEvent<ComponentDropEvent>().Publish(new ComponentDropArgs(Container, this, OverviewElementType.Geographic, viewModel.ComponentKey, location, viewModel.RootServerKey));
        }

        #endregion

        /// <summary>
        /// A component ID the server does not know is ignored. Otherwise the new view model is made
        /// movable, given the drop location, added to the map and written into the parent's geo-map
        /// data under the root server key, and then geo changes are fired. Any exception is logged,
        /// so the steps done before it stay in effect.
        /// </summary>
        protected override void DropComponents(ComponentDropArgs args, Server server)
        {
            if (server.TryGetComponent(args.ComponentID, out var model))
            {
                try
                {
                    var viewModel = Container.CreateGeoComponentOverviewModel(args.ServerKey, model, args.Location, server);
                    viewModel.IsMovable = true;
                    viewModel.Location = args.Location;
                    AddComponents(new List<OverviewComponentViewModel> { viewModel }, true);
                    if (Parent != null && Parent.DataSource != null)
                    {
                        (Parent.DataSource.getOverviewData(OverviewDataType.geoMap) as GeoMapOverviewData)?.UpdateComponentLocation(
                            viewModel.ComponentID, viewModel.Location, server.RootServer.GetServerCompositeKey());
                        Parent.DataSource.FireGeoChanges();
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Walks the pending locations, which are grouped by server key. A component is reverted
        /// only if it is both on this map and known to its server. Components with no stored
        /// location are collected and removed in one call after the walk, not while the pending
        /// locations are being enumerated. The pending changes are then cleared.
        /// </summary>
        protected override void CancelChanges()
        {
            try
            {
                var removeComponents = new List<Guid>();

                foreach (var kvp in GeoMapDataSource?.GeoMapComponentLocations)
                {
                    var server = DataService.GetServer(kvp.Key);
                    foreach (var component in kvp.Value)
                    {
                        // Item1 of each pending tuple is the component ID; Item2, used in
                        // SaveChanges, is its location.
                        if (_componentsMap.TryGetValue(component.Item1, out var vm) &&
                            server.TryGetComponent(component.Item1, out var dbComponent))
                        {
                            var location = dbComponent.GetGeographycLocation();
                            // An empty stored location means the component has no saved place on
                            // the geographic map, so it is taken off the map instead of being
                            // moved.
                            if (location.IsEmpty)
                            {
                                removeComponents.Add(vm.ComponentID);
                            }
                            else
                            {
                                vm.SetLocation(location);
                            }
                        }
                    }
                }

                if (removeComponents.Count > 0)
                {
                    RemoveComponents(removeComponents);
                }

                GeoMapDataSource.ClearChanges();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Clears IsSelected on every component except the given one, whose own selection is left
        /// as it is.
        /// </summary>
        private void UnselectAllComponentsExceptOne(OverviewComponentViewModel selected)
        {
            for (var i = 0; i < Components.Count; i++)
            {
                if (Components[i] != selected && Components[i].IsSelected)
                {
                    Components[i].IsSelected = false;
                }
            }
        }

        /// <summary>
        /// The save work is passed as an async delegate to the save dialog, which returns a
        /// SaveConfigurationResultState; that result goes to CheckCanceledOrDontSaveOption.
        /// Exceptions raised outside the delegate are logged.
        /// </summary>
        protected override void SaveChanges(AlertSaveChangesArgs args = null)
        {
            try
            {
                SaveConfigurationResultState result = _overviewController.SaveMapConfigurationDialog(async () =>
                {
                    var status = PQZStatus.OK;

                    try
                    {
                        // Used only through its count: the service is called only when at least
                        // one component is on the map. With an empty map the status stays OK, and
                        // the publish and clear steps still run.
                        Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>> lineDiagramLocations = new Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>();

                        foreach (var component in _componentsMap.Values)
                        {
                            lineDiagramLocations[component.ComponentID] = component.LineDiagramLocations;
                        }

                        if (lineDiagramLocations.Count > 0)
                        {
                            // Task.Run keeps the blocking service call off the calling thread
                            // while the delegate awaits it.
                            status = await System.Threading.Tasks.Task.Run(() =>
                                    _overviewService.SaveGeoMapComponentsCoordinates(GeoMapDataSource?.GeoMapComponentLocations));
                        }

                        if (status == PQZStatus.OK)
                        {
                            List<ComponentDropArgs> args = new List<ComponentDropArgs>();

                            if (status == PQZStatus.OK)
                            {
                                // Each pending tuple becomes ComponentDropArgs with the component
                                // ID, its new location and the server key, so listeners get every
                                // saved position in one event.
                                foreach (var server in GeoMapDataSource?.GeoMapComponentLocations)
                                {
                                    foreach (var component in server.Value)
                                    {
                                        args.Add(new ComponentDropArgs(Container, this, OverviewElementType.Geographic, component.Item1, component.Item2, server.Key));
                                    }
                                }

                                EventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Publish(new ComponentsLocationChangedAndSavedEventArgs(this.ElementType, args));
                            }

                            // Pending changes are cleared only after a successful save; geo-change
                            // and IsTagsEmpty notifications follow so bound views refresh.
                            GeoMapDataSource?.ClearChanges();
                            this.DataSource.FireGeoChanges();
                            RaisePropertyChanged(nameof(IsTagsEmpty));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are turned into UNKNOWN_ERROR so the dialog receives a status
                        // instead of an exception.
                        status = PQZStatus.UNKNOWN_ERROR;
                        UILoggerUtils.LogException(ex);
                    }
                    return status;

                });

                CheckCanceledOrDontSaveOption(args, result);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// A component counts as out of area when RectLatLng.Contains rejects its latitude and
        /// longitude against the current ViewArea; an empty input gives an empty list.
        /// </summary>
        protected override IEnumerable<OverviewComponentViewModel> GetComponentsOutOfArea(IEnumerable<OverviewComponentViewModel> components)
        {
            var componentsOUtOfArea = new List<OverviewComponentViewModel>();
            foreach (var cmp in components)
            {
                var area = ViewArea;
                if (!area.Contains(cmp.Location.Latitude, cmp.Location.Longitude))
                {
                    componentsOUtOfArea.Add(cmp);
                }
            }
            return componentsOUtOfArea;
        }

        /// <summary>
        /// Centres the map on the component and skips the position notification when the map is
        /// already centred there.
        /// </summary>
        protected override void SetLocation(OverviewComponentViewModel component)
        {
            var location = new PointLatLng(component.Location.Latitude, component.Location.Longitude);
            if (Position != location)
            {
                SetPosition(new PointLatLng(component.Location.Latitude, component.Location.Longitude));
            }
        }

        /// <summary>
        /// Restores the snapshot taken by SaveOldArea in the same position, area, zoom order that
        /// CopyMapSettings uses; called before SaveOldArea, it restores default struct values.
        /// </summary>
        protected override void LoadOldArea()
        {
            SetPosition(_oldPosition);
            SetArea(_oldViewArea);
            SetZoom(_oldZoom);
        }

        protected override void SaveOldArea()
        {
            _oldViewArea = ViewArea;
            _oldZoom = Zoom;
            _oldPosition = Position;
        }

        /// <summary>
        /// Builds the bounding box of the selected components' non-empty locations, using minimum
        /// and maximum longitude for left and right and maximum and minimum latitude for top and
        /// bottom. For example, components at (lat 50, lng 10) and (lat 52, lng 14) give left 10,
        /// top 52, right 14, bottom 50. The centre is then (52 − 2/2, 10 + 4/2) = (51, 12). A
        /// single component gives a zero-size box centred on that component.
        /// </summary>
        protected override void DefineNewAreaAccordingSelectedComponents(IEnumerable<OverviewComponentViewModel> selectedComponets)
        {
            RectLatLng? rectToLocate = null;
            double left = double.MaxValue, top = double.MinValue, right = double.MinValue, bottom = double.MaxValue;
            if (selectedComponets != null)
            {
                foreach (var cmp in selectedComponets)
                {
                    if (!cmp.Location.IsEmpty)
                    {
                        if (cmp.Location.Longitude < left)
                        {
                            left = cmp.Location.Longitude;
                        }
                        if (cmp.Location.Latitude > top)
                        {
                            top = cmp.Location.Latitude;
                        }
                        if (cmp.Location.Longitude > right)
                        {
                            right = cmp.Location.Longitude;
                        }
                        if (cmp.Location.Latitude < bottom)
                        {
                            bottom = cmp.Location.Latitude;
                        }
                    }
                }
            }

            // The sentinels stay unchanged when the selection is null, empty or has only empty
            // locations; in that case the viewport is left as it is.
            if (left != double.MaxValue && right != double.MinValue && top != double.MinValue && bottom != double.MaxValue)
            {
                rectToLocate = RectLatLng.FromLTRB(left, top, right, bottom);
            }

            if (rectToLocate.HasValue)
            {
                PointLatLng pos = new PointLatLng(rectToLocate.Value.Lat - rectToLocate.Value.HeightLat / 2, rectToLocate.Value.Lng + rectToLocate.Value.WidthLng / 2);
                SetPosition(pos);
                // A supplied GetOptimalZoom sets only the zoom for the box; without it the box is
                // handed over as ViewArea.
                if (GetOptimalZoom != null)
                {
                    var zoom = GetOptimalZoom(rectToLocate.Value);
                    SetZoom(zoom);
                }
                else
                {
                    SetArea(rectToLocate.Value);
                }
            }
        }

        /// <summary>
        /// Text depends on IsAllowedByLicense, with English defaults when there is no translation;
        /// the setter ignores assigned values.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                return IsAllowedByLicense ? TranslationManager.Instance.TranslateOrSetDefault("Inf_OverviewMap_GeographicMap", "Geographic map") :
                    TranslationManager.Instance.TranslateOrSetDefault("Inf_OverviewMap_Geographic_Map_NoLicense", "Geographic map: No license");
            }
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
        }

        /// <summary>
        /// Removes the component's pending location before the base removal, and logs any exception
        /// instead of letting it propagate.
        /// </summary>
        protected override void OnRemoveComponentFromMap(RemoveComponentFromMapArgs args)
        {
            try
            {
                if (GeoMapDataSource != null)
                {
                    GeoMapDataSource.RemoveComponent(args.ComponentID);
                }
                base.OnRemoveComponentFromMap(args);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void OnGeographicMapProviderChanged(MapProviderChangedArgs args)
        {
            SetProvider(args.NewProvider);
        }

        /// <summary>
        /// Static and global: it updates the proxy used by all GMap providers, not just this map.
        /// </summary>
        private static void OnWebproxyChanged(EventArgs args)
        {
            GMapProvider.WebProxy = WebProxyUtils.GetWebProxy();
        }

        /// <summary>
        /// Used for both restored and new zoom values; the parameter is the value argument, not the
        /// field of the same name.
        /// </summary>
        private void SetZoom(double _oldZoom)
        {
            Zoom = _oldZoom;
            RaisePropertyChanged(() => Zoom);
        }

        /// <summary>
        /// Like SetZoom, it accepts any area; the parameter shadows the field name, and the value
        /// goes to ViewArea.
        /// </summary>
        private void SetArea(RectLatLng _oldViewArea)
        {
            ViewArea = _oldViewArea;
            RaisePropertyChanged(() => ViewArea);
        }
    }
}
