using GMap.NET;
using GMap.NET.WindowsPresentation;
using FENROBEX.Client.Infrastructers.Behaviors;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Behaviors;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.Client.OverviewModule.Views.Overview;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROBEX.Client.OverviewModule.Controls
{
    /// <summary>
    /// Every marker created here has an OverviewComponentView as its Shape, and that view's
    /// DataContext is its OverviewComponentViewModel. GetViewModelFromMarker, the size, mouse and
    /// drag handlers all depend on that link to get from a marker back to its component.
    /// </summary>
    public class CustomizedGMapControl : GMapControl
    {
        /// <summary>
        /// Maps ComponentID to the marker shown for it. AddComponents skips IDs already present, so
        /// each component has at most one marker.
        /// </summary>
        Dictionary<Guid, GMapMarker> _componentsMap;
        /// <summary>
        /// Marker being dragged. It is set only when a selection comes from the user control and is
        /// cleared by mouse-up on a marker; while it is non-null, OnMouseMove moves it instead of
        /// passing the move to the map.
        /// </summary>
        GMapMarker _selectedMarker;
        /// <summary>
        /// Set while Vm_SelectionChanged runs, so any selection notification raised during it
        /// returns at once. The finally block clears it even after an exception.
        /// </summary>
        private bool _inSelectionChanged;

        public const int HORIZONTAL_MARKER_OFFSET = 45;
        public const int VERTICAL_MARKER_OFFSET = 77;
        /// <summary>
        /// Used as the ZIndex of the selected marker; every other marker gets 0, so the selected
        /// one is drawn on top.
        /// </summary>
        public const int DEFAULT_MARKER_HEIGT = 90;


        #region dependency properties

        public static readonly DependencyProperty AllowDropDPProperty =
            DependencyProperty.Register("AllowDropDP", typeof(Boolean), typeof(CustomizedGMapControl),
            new PropertyMetadata(false));
        /// <summary>
        /// Default is ServerAndCache. The callback copies each new value into Manager.Mode, and WPF
        /// does not call it for the default value, so the manager changes only once the property is
        /// set.
        /// </summary>
        public static readonly DependencyProperty AccessModeProperty =
DependencyProperty.Register("AccessMode", typeof(GMap.NET.AccessMode), typeof(CustomizedGMapControl),
new UIPropertyMetadata(GMap.NET.AccessMode.ServerAndCache, AccessModePropertyChanged));

        /// <summary>
        /// Same pattern as AccessMode, applied to Manager.UseRouteCache with a default of true.
        /// </summary>
        public static readonly DependencyProperty UseRouteCacheProperty =
            DependencyProperty.Register("UseRouteCache", typeof(bool), typeof(CustomizedGMapControl),
            new UIPropertyMetadata(true, UseRoutCachePropertyChanged));

        /// <summary>
        /// Copied into CanDragMap by its callback; default true.
        /// </summary>
        public static readonly DependencyProperty CandDragMapDPProperty =
            DependencyProperty.Register("CandDragMapDP", typeof(bool), typeof(CustomizedGMapControl),
            new UIPropertyMetadata(true, CandDragMapDPPropertyChanged));

        /// <summary>
        /// Bound in both directions: the callback moves the map when the value differs from
        /// Position, and OnPositionChangedCustomizedControl writes the map's position back. The
        /// inequality check in the callback stops the two from calling each other in a loop.
        /// </summary>
        public static readonly DependencyProperty PositionDPProperty =
            DependencyProperty.Register("PositionDP", typeof(PointLatLng), typeof(CustomizedGMapControl),
                new UIPropertyMetadata(OnPositionPropertyChanged));

        /// <summary>
        /// Has no callback. It is written only by OnPositionChangedCustomizedControl, so bindings
        /// can read the visible area but cannot set it.
        /// </summary>
        public static readonly DependencyProperty ViewAreaDPProperty =
    DependencyProperty.Register("ViewAreaDP", typeof(RectLatLng), typeof(CustomizedGMapControl),
        new UIPropertyMetadata());

        /// <summary>
        /// Default 0.0. The callback copies differing values into Zoom; the constructor sets
        /// MinZoom to 1 and MaxZoom to 17.
        /// </summary>
        public static readonly DependencyProperty ZoomDPProperty =
            DependencyProperty.Register("ZoomDP", typeof(double), typeof(CustomizedGMapControl),
                new UIPropertyMetadata(0.0, OnZoomDPPropertyChanged));

        /// <summary>
        /// Replacing this collection rebuilds every marker through OnComponentsPropertyChanged;
        /// adds and removes on the same collection go through OnComponentsCollectionChanged.
        /// </summary>
        public static readonly DependencyProperty ComponentsProperty =
                    DependencyProperty.Register("Components", typeof(ObservableCollection<OverviewComponentViewModel>),
                    typeof(CustomizedGMapControl),
            new FrameworkPropertyMetadata(null, OnComponentsPropertyChanged));

        #endregion
        public CustomizedGMapControl()
        {
            // The map raises this whenever its centre moves, by panning or by code, and the
            // handler keeps PositionDP and ViewAreaDP in step.
            OnPositionChanged += OnPositionChangedCustomizedControl;
            MaxZoom = 17;
            MinZoom = 1;
            _componentsMap = new Dictionary<Guid, GMapMarker>();
            DragOver += CustomizedGMapControl_DragOver;
            Drop += CustomizedGMapControl_Drop;

            // Dropping stays off until a GeographicMapViewModel data context with AllowDrop true
            // turns it on.
            AllowDrop = false;
            DataContextChanged += CustomizedGMapControl_DataContextChanged;
            IgnoreMarkerOnMouseWheel = true;
        }

        /// <summary>
        /// Only a GeographicMapViewModel context changes anything; any other context leaves
        /// AllowDrop and the zoom delegate as they were.
        /// </summary>
        private void CustomizedGMapControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //if the MapView is contained in DashboardScreenView, allow drop
            if (DataContext is GeographicMapViewModel)
            {
                GeographicMapViewModel vm = DataContext as GeographicMapViewModel;
                AllowDrop = vm.AllowDrop;

                //set the optimal zoom
                vm.GetOptimalZoom = this.GetOptZoom;
            }
        }

        /// <summary>
        /// The drop point is truncated to whole pixels and turned into latitude/longitude. Nothing
        /// happens if the payload is not a ComponentTreeItemViewModel, if the data context does not
        /// implement ITreeItemDropOnMap, or if CanDrop refuses the component.
        /// </summary>
        private void CustomizedGMapControl_Drop(object sender, DragEventArgs e)
        {
            ComponentTreeItemViewModel component = e.Data.GetData(typeof(ComponentTreeItemViewModel)) as ComponentTreeItemViewModel;
            Point p = e.GetPosition(this);
            PointLatLng pll = FromLocalToLatLng((int)p.X, (int)p.Y);
            if (component == null) return;
            ITreeItemDropOnMap vm = DataContext as ITreeItemDropOnMap;
            if (vm == null) return;
            if (vm.CanDrop(component))
            {
                // send Message: set the geographic location for selected component
                vm.Drop(component, new ComponentLocation(pll.Lat, pll.Lng));
            }
        }

        /// <summary>
        /// Shows the no-drop effect for a payload that is not a ComponentTreeItemViewModel and for
        /// components that CanDrop refuses; only the refusal marks the event handled. If the
        /// context is not ITreeItemDropOnMap, the effects are left as WPF set them.
        /// </summary>
        private void CustomizedGMapControl_DragOver(object sender, DragEventArgs e)
        {
            ComponentTreeItemViewModel component = e.Data.GetData(typeof(ComponentTreeItemViewModel)) as ComponentTreeItemViewModel;
            if (component == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            ITreeItemDropOnMap vm = DataContext as ITreeItemDropOnMap;
            if (vm == null) return;
            if (!vm.CanDrop(component))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        public bool AllowDropDP
        {
            get { return (bool)GetValue(AllowDropDPProperty); }
            set { SetValue(AllowDropDPProperty, value); }
        }
        /// <summary>
        /// Copies the new value into the control's own AllowDrop flag.
        /// </summary>
        private static void AllowDropDPPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl gmc = d as CustomizedGMapControl;
            if (gmc != null)
                gmc.AllowDrop = (bool)e.NewValue;
        }

        public GMap.NET.AccessMode AccessMode
        {
            get { return (GMap.NET.AccessMode)GetValue(AccessModeProperty); }
            set { SetValue(AccessModeProperty, value); }
        }
        private static void AccessModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl gmc = d as CustomizedGMapControl;
            if (gmc != null)
            {
                gmc.Manager.Mode = (GMap.NET.AccessMode)e.NewValue;
            }
        }

        public bool UseRouteCache
        {
            get { return (bool)GetValue(UseRouteCacheProperty); }
            set { SetValue(UseRouteCacheProperty, value); }
        }
        private static void UseRoutCachePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl gmc = d as CustomizedGMapControl;
            if (gmc != null)
                gmc.Manager.UseRouteCache = (bool)e.NewValue;
        }

        public bool CandDragMapDP
        {
            get { return (bool)GetValue(CandDragMapDPProperty); }
            set { SetValue(CandDragMapDPProperty, value); }
        }
        private static void CandDragMapDPPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl gmc = d as CustomizedGMapControl;
            if (gmc != null)
                gmc.CanDragMap = (bool)e.NewValue;
        }

        public PointLatLng PositionDP
        {
            get { return (PointLatLng)GetValue(PositionDPProperty); }
            set { SetValue(PositionDPProperty, value); }
        }

        /// <summary>
        /// Moves the map only when the new point differs from Position, then gives the control
        /// focus.
        /// </summary>
        private static void OnPositionPropertyChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl ctrl = sender as CustomizedGMapControl;
            if (ctrl != null)
            {
                if (e.NewValue != null)
                {
                    PointLatLng pll = (PointLatLng)e.NewValue;
                    if (pll != ctrl.Position)
                    {
                        ctrl.Position = pll;
                        ctrl.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Writing PositionDP here fires OnPositionPropertyChanged, which finds the point equal to
        /// Position and does nothing, so there is no loop. ViewArea is read after the move, so
        /// ViewAreaDP matches the new centre.
        /// </summary>
        void OnPositionChangedCustomizedControl(PointLatLng point)
        {
            PositionDP = point;
            ViewAreaDP = ViewArea;
        }


        public RectLatLng ViewAreaDP
        {
            get { return (RectLatLng)GetValue(ViewAreaDPProperty); }
            set { SetValue(ViewAreaDPProperty, value); }
        }

        public double ZoomDP
        {
            get { return (double)GetValue(ZoomDPProperty); }
            set { SetValue(ZoomDPProperty, value); }
        }

        /// <summary>
        /// Works like the position callback: applies a zoom only when it differs from Zoom, then
        /// focuses the control.
        /// </summary>
        private static void OnZoomDPPropertyChanged(DependencyObject sender,
DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl ctrl = sender as CustomizedGMapControl;
            if (ctrl != null)
            {
                if (e.NewValue != null)
                {
                    double dpl = (double)e.NewValue;
                    if (dpl != ctrl.Zoom)
                    {
                        ctrl.Zoom = dpl;
                        ctrl.Focus();
                    }
                }
            }
        }

        public ObservableCollection<OverviewComponentViewModel> Components
        {
            get { return (ObservableCollection<OverviewComponentViewModel>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }

        /// <summary>
        /// Unsubscribes from the old collection, removes every existing marker, then subscribes to
        /// the new collection and builds its markers. If any markers exist and the context is a
        /// GeographicMapViewModel, the map zooms to fit them unless CancelCentreOfComponents is
        /// set; the flag is reset to false in both cases, so it suppresses only one recentring.
        /// </summary>
        private static void OnComponentsPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            CustomizedGMapControl ctrl = sender as CustomizedGMapControl;
            ObservableCollection<OverviewComponentViewModel> oldCollection
                = e.OldValue as ObservableCollection<OverviewComponentViewModel>;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= ctrl.OnComponentsCollectionChanged;
            ObservableCollection<OverviewComponentViewModel> newCollection
                = e.NewValue as ObservableCollection<OverviewComponentViewModel>;
            if (ctrl._componentsMap.Count > 0)
                ctrl.ClearComponents();
            if (newCollection != null)
            {
                newCollection.CollectionChanged += ctrl.OnComponentsCollectionChanged;
                ctrl.AddComponents(newCollection);
            }
            if (ctrl._componentsMap.Count > 0)
            {
                GeographicMapViewModel vm = ctrl.DataContext as GeographicMapViewModel;
                if (vm == null) return;
                if (!vm.CancelCentreOfComponents)
                    ctrl.ZoomAndCenterMarkers(null);
                vm.CancelCentreOfComponents = false;
            }
        }

        /// <summary>
        /// Reset carries no item lists, so the current collection is compared with the dictionary.
        /// Example: the map holds A and B and the collection is now B and C, so A's marker is
        /// removed, C's is added, and B's is left untouched.
        /// </summary>
        void OnComponentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {  
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                List<OverviewComponentViewModel> cmpns = new List<OverviewComponentViewModel>(Components);
                var ids = cmpns.Select(comp => comp.ComponentID);
                // Lazy query, enumerated only in the loop below, after the stale markers have been
                // removed.
                var newCmpIDs = ids.Except(_componentsMap.Keys);
                // The keys are copied into a list first because RemoveComponent deletes from
                // _componentsMap, which would break a live enumeration of Keys.
                foreach (Guid id in new List<Guid>(_componentsMap.Keys.Except(ids)))
                {
                    GMapMarker marker;
                    if (_componentsMap.TryGetValue(id, out marker))
                    {
                        // A marker whose shape yields no view model returns null here and is left
                        // on the map.
                        OverviewComponentViewModel vm = GetViewModelFromMarker(marker);
                        if (vm != null)
                            RemoveComponent(vm);
                    }
                }
                // The indexer assignment keeps the last view model for a duplicated ID instead of
                // throwing; Except also yields each new ID only once.
                Dictionary<Guid, OverviewComponentViewModel> dictCmps = new Dictionary<Guid, OverviewComponentViewModel>();
                foreach (OverviewComponentViewModel ovm in cmpns)
                    dictCmps[ovm.ComponentID] = ovm;
                var newCmps = new List<OverviewComponentViewModel>();
                foreach (Guid id in newCmpIDs)
                    newCmps.Add(dictCmps[id]);
                AddComponents(newCmps);
                // A reset never reaches the out-of-view recentring below.
                return;
            }
            // New items are added before old items are removed.
            if (e.NewItems != null)
                AddComponents(e.NewItems);
            if (e.OldItems != null)
            {
                // An old item may itself be a collection; one level of nesting is unpacked and its
                // view models are removed.
                foreach (object item in e.OldItems)
                {
                    OverviewComponentViewModel ovm = item as OverviewComponentViewModel;
                    if (ovm != null)
                        RemoveComponent(ovm);
                    else if (item is IEnumerable)
                    {
                        foreach (object subItem in item as IEnumerable)
                        {
                            ovm = subItem as OverviewComponentViewModel;
                            if (ovm != null)
                                RemoveComponent(ovm);
                        }
                    }
                }
            }
            // After an add or remove, the map recentres only if at least one marker lies outside
            // ViewArea; the loop stops at the first such marker.
            if (_componentsMap.Count > 0)
            {
                // re-center only when a marker lies outside the visible area
                bool outOfView = false;
                foreach (GMapMarker marker in new List<GMapMarker>(_componentsMap.Values))
                {
                    if (!ViewArea.Contains(marker.Position))
                    {
                        outOfView = true;
                        break;
                    }
                }
                // With no GeographicMapViewModel context the method returns. If
                // CancelCentreOfComponents is set, the flag is used up (reset to false) and no
                // zoom happens; otherwise the map zooms to fit the markers.
                if (outOfView)
                {
                    GeographicMapViewModel vm = DataContext as GeographicMapViewModel;
                    if (vm == null) return;
                    if (!vm.CancelCentreOfComponents)
                    {
                        ZoomAndCenterMarkers(null);
                        return;
                    }
                    vm.CancelCentreOfComponents = false;
                }
            }
        }

        /// <summary>
        /// Throws for a null marker. Returns null when the shape is not an OverviewComponentView or
        /// its DataContext is not an OverviewComponentViewModel.
        /// </summary>
        OverviewComponentViewModel GetViewModelFromMarker(GMapMarker marker)
        {
            if (marker == null) throw new ArgumentNullException("marker");
            OverviewComponentView cv = marker.Shape as OverviewComponentView;
            if (cv != null)
                return cv.DataContext as OverviewComponentViewModel;
            return null;
        }

        /// <summary>
        /// Detaches the handlers AddComponents attached (mouse-up, location refresh, size change,
        /// selection), removes the marker from Markers and the dictionary, and clears the marker
        /// last. An unknown ID does nothing.
        /// </summary>
        void RemoveComponent(OverviewComponentViewModel ovm)
        {
            GMapMarker marker;
            if (_componentsMap.TryGetValue(ovm.ComponentID, out marker))
            {
                marker.Shape.MouseUp -= OnComponentUIMouseUp;
                ovm.LocationRefreshed -= OnLocationRefreshed;
                OverviewComponentView cv = marker.Shape as OverviewComponentView;
                if (cv != null)
                    cv.SizeChanged -= cv_SizeChanged;
                ovm.SelectionNotificationChanged -= Vm_SelectionChanged;
                Markers.Remove(marker);
                _componentsMap.Remove(ovm.ComponentID);
                marker.Clear();
            }
        }

        /// <summary>
        /// Removes every marker from Markers and empties the dictionary. It detaches only the
        /// LocationRefreshed and MouseUp handlers and does not call Clear on the markers.
        /// </summary>
        void ClearComponents()
        {
            // The dictionary is enumerated directly here; nothing changes it until Clear at the
            // end.
            foreach (GMapMarker marker in _componentsMap.Values)
            {
                OverviewComponentViewModel vm = GetViewModelFromMarker(marker);
                if (vm != null) vm.LocationRefreshed -= OnLocationRefreshed;
            }
            foreach (KeyValuePair<Guid, GMapMarker> kvp in _componentsMap)
            {
                Markers.Remove(kvp.Value);
                kvp.Value.Shape.MouseUp -= OnComponentUIMouseUp;
            }
            _componentsMap.Clear();
        }
        /// <summary>
        /// Asocia un marcador con un OverviewComponent
        /// </summary>
        /// <param name="newItems">Lista de OverviewComponentViewModel</param>
        void AddComponents(IList newItems)
        {
            // Each item is cast to OverviewComponentViewModel by the foreach, so an item of
            // another type throws outside the try. Null items and IDs that already have a marker
            // are skipped.
            foreach (OverviewComponentViewModel component in newItems)
                if (component != null && !_componentsMap.ContainsKey(component.ComponentID))
                {
                    try
                    {
                        if (!_componentsMap.ContainsKey(component.ComponentID))
                        {
                            // The marker starts at the component's current location;
                            // OnLocationRefreshed and dragging move it later.
                            CustomizedGMapMarker marker = new CustomizedGMapMarker(new PointLatLng(component.Location.Latitude
                                     , component.Location.Longitude));

                            OverviewComponentView cv = new OverviewComponentView();
                            // The view gets selection, mouse-wheel and double-click behaviours;
                            // the double-click behaviour is built around this component.
                            FreezableCollection<System.Windows.Interactivity.Behavior> behaviors =
System.Windows.Interactivity.Interaction.GetBehaviors(cv);
                            behaviors.Add(new SelectUserControlBehavior());
                            behaviors.Add(new BubbleMouseWheelBehavior());
                            behaviors.Add(new DoubleClickOnOverviewComponentBehavior(component));

                            // Each subscription made here is undone in RemoveComponent.
                            component.LocationRefreshed += OnLocationRefreshed;
                            cv.MouseUp += OnComponentUIMouseUp;
                            cv.SizeChanged += cv_SizeChanged;
                            cv.MapParent = this;
                            cv.DataContext = component;
                           
                            // Every component placed on the map is made movable, and OnMouseMove
                            // checks this before dragging.
                            component.IsMovable = true;
                            marker.Shape = cv;

                            Markers.Add(marker);
                            component.SelectionNotificationChanged += Vm_SelectionChanged;
                            // The ID is recorded only after the marker is on the map. If an
                            // exception occurs earlier in the block it is logged, the component
                            // gets no entry, and a later add can try it again.
                            _componentsMap[component.ComponentID] = marker;
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine("Problem");
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }
        }

        /// <summary>
        /// Handles selection notifications from component view models. Deselection is ignored. For
        /// a selected component whose ID has a marker, it raises that marker above all others,
        /// stores it for dragging if the selection came from the user control, and may move the map
        /// to it.
        /// </summary>
        void Vm_SelectionChanged(object sender, EventArgs e)
        {
            if (_inSelectionChanged)
                return;
            try
            {
                OverviewComponentViewModel vm = sender as OverviewComponentViewModel;
                _inSelectionChanged = true;
                if (vm != null)
                {
                    if (!vm.IsSelected) return; // we don't make any change for unselected components
                    // the selected component should be placed at the top of the canvas
                    GMapMarker marker;
                    if (_componentsMap.TryGetValue(vm.ComponentID, out marker))
                    {
                        if (vm.IsSelectedFromUserControl)
                            _selectedMarker = marker;
                        if (marker != null)
                            marker.ZIndex = 0;
                        // The selected marker gets 90 and every other marker 0, so only one marker
                        // is raised at a time.
                        marker.ZIndex = DEFAULT_MARKER_HEIGT;
                        // the unselected components have the lowest priority
                        foreach (GMapMarker mk in new List<GMapMarker>(_componentsMap.Values))
                            if (mk != marker)
                                mk.ZIndex = 0;

                        // centering map when needed
                        SelectComponentArg arg = e as SelectComponentArg;
                        // The map moves only when the notification is a SelectComponentArg with
                        // CenterComp set and the marker's position lies outside SelectedArea; the
                        // centre then jumps to the marker.
                        if (arg != null)
                        {
                            if (arg.CenterComp) // when we select the component from tree we center the map
                            {
                                if (!SelectedArea.Contains(marker.Position))
                                    Position = marker.Position;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                _inSelectionChanged = false;
            }
        }


        /// <summary>
        /// UpdateLocalPosition places the shape using its actual width and height, so the marker
        /// has to be placed again whenever the view's size changes. Every marker in the dictionary
        /// is a CustomizedGMapMarker, because AddComponents creates only that type.
        /// </summary>
        void cv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OverviewComponentView cv = sender as OverviewComponentView;
            if (cv == null) return;
            OverviewComponentViewModel vm = cv.DataContext as OverviewComponentViewModel;
            if (vm == null) return;
            GMapMarker marker;
            if (_componentsMap.TryGetValue(vm.ComponentID, out marker))
            {
                (marker as CustomizedGMapMarker).UpdateLocalPosition();
            }
        }

        /// <summary>
        /// Location updates are queued on the dispatcher instead of run inline.
        /// </summary>
        void OnLocationRefreshed(object sender, EventArgs e)
        {
            OverviewComponentViewModel cv = sender as OverviewComponentViewModel;
            if (cv == null) return;
            // we use here Dispatcher.BeginInvoke instead of Invoke to give priority 
            // to user interaction
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GMapMarker marker;
                // The ID is looked up when the queued action runs, so a component removed in the
                // meantime is ignored; the marker moves only if the position really changed.
                if (_componentsMap.TryGetValue(cv.ComponentID, out marker))
                {
                    PointLatLng lp = new PointLatLng(cv.Location.Latitude, cv.Location.Longitude);
                    if (marker.Position != lp)
                        marker.Position = lp;
                }
            }));
        }

        /// <summary>
        /// Ends any drag and publishes a SaveComponentCoordinatesEvent carrying one tuple of the
        /// component's ID, location and server. It publishes on every mouse-up over a marker, moved
        /// or not; failures such as a missing service locator are logged.
        /// </summary>
        void OnComponentUIMouseUp(object sender, MouseButtonEventArgs e)
        {
            _selectedMarker = null;
            IEventAggregator ea = null;
            try
            {
                ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
                if (ea != null)
                {
                    // The sender is the OverviewComponentView that this handler was attached to in
                    // AddComponents.
                    OverviewComponentViewModel compVM = (sender as OverviewComponentView).DataContext as OverviewComponentViewModel;
                    ea.GetEvent<SaveComponentCoordinatesEvent>().Publish(new ComponentsLocationChangedArgs(
                        new List<Tuple<Guid, ComponentLocation, ServerCompositeKey>>
                            {new Tuple<Guid, ComponentLocation,ServerCompositeKey>(
                                compVM.ComponentID, compVM.Location, compVM.Server) }));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Drags the stored marker while the left button is held, unless vm.OnHideUnhide is true or
        /// the component is not movable, in which case the base handling runs. With a marker stored
        /// but the button released, the move is ignored and the base handler is not called.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_selectedMarker != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    OverviewComponentView cv = _selectedMarker.Shape as OverviewComponentView;
                    if (cv == null) return;
                    OverviewComponentViewModel vm = cv.DataContext as OverviewComponentViewModel;
                    if (vm == null) return;
                    if (vm.OnHideUnhide) return;
                    if (vm.IsMovable)
                    {
                        Point pos = e.GetPosition(this);
                        double width = (double)cv.GetValue(FrameworkElement.ActualWidthProperty);
                        double height = (double)cv.GetValue(FrameworkElement.ActualHeightProperty);
                        // Turns the cursor into the point the marker sits on. Example: cursor
                        // (200,150), view 40 by 60, OffsetX 10, OffsetY 5 gives (200+20-10,
                        // 150+60-5) = (210,205).
                        Point newPos = new Point(
                           pos.X + width / 2 - vm.OffsetX,
                           pos.Y + height - vm.OffsetY);
                        PointLatLng lp = FromLocalToLatLng((int)newPos.X, (int)newPos.Y);
                        _selectedMarker.Position = lp;
                        NotifyChangeOfLocation(lp);
                    }
                    else
                    {
                        base.OnMouseMove(e);
                    }
                }
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Writes the dragged location into the selected component's view model through
        /// SetGeoLocation, passing the data context as a MapViewModel, which is null for any other
        /// context type.
        /// </summary>
        private void NotifyChangeOfLocation(PointLatLng lp)
        {
            OverviewComponentView cv = _selectedMarker.Shape as OverviewComponentView;
            if (cv == null) return;
            OverviewComponentViewModel vm = cv.DataContext as OverviewComponentViewModel;
            MapViewModel mapVM = DataContext as MapViewModel;
            if (vm != null)
            {
                vm.SetGeoLocation(new ComponentLocation(lp.Lat, lp.Lng), mapVM);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Exposes the protected OnMouseWheel, so code outside the control can pass a wheel event
        /// to the map.
        /// </summary>
        public void OnMouseWheelEvent(MouseWheelEventArgs e)
        {
            OnMouseWheel(e);
        }
    }

    /// <summary>
    /// Marker whose shape is drawn with its bottom centre on the marker's coordinate.
    /// </summary>
    public class CustomizedGMapMarker : GMapMarker
    {
        public CustomizedGMapMarker(PointLatLng pos)
            : base(pos)
        {
        }

        /// <summary>
        /// Converts Position to local pixels, removes the map's translate transform, adds Offset,
        /// then shifts left by half the shape's width and up by its full height. Example: point
        /// (300,200), zero transform and Offset, shape 40 by 60 gives (280,140). Non-UserControl
        /// shapes and a marker with no map are not repositioned.
        /// </summary>
        public override void UpdateLocalPosition()
        {
            if (Map != null)
            {
                GPoint p;
                p = Map.FromLatLngToLocal(Position);
                p.Offset(-(long)Map.MapTranslateTransform.X, -(long)Map.MapTranslateTransform.Y);

                UserControl uc = Shape as UserControl;
                if (uc != null)
                {
                    double width = (double)uc.GetValue(FrameworkElement.ActualWidthProperty);
                    double height = (double)uc.GetValue(FrameworkElement.ActualHeightProperty);

                    LocalPositionX = (int)(p.X + (long)Offset.X - (int)(width / 2));
                    LocalPositionY = (int)(p.Y + (long)Offset.Y - height);
                }
            }
        }
    }
}
