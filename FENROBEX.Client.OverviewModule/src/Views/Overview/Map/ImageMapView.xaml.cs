/*
 * Draws one marker view on a canvas over a map image for each component view model that has a
 * location for the image shown by the DataContext. Locations are fractions of the image's width
 * and height. Changes to the Components collection, and each item's LocationRefreshed event, add,
 * remove and reposition markers, which are tracked by ComponentID. Pressing on a marker selects
 * it, and OnMouseMove then drags it and writes the new fractional location back to its view model.
 * Tree items dropped on the image are handed to the DataContext, and canvas resizes rescale the
 * markers.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Behaviors;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Behaviors;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.OverviewModule.Views.Overview.Map
{
    /// <summary>
    /// Interaction logic for ImageMapView.xaml
    /// </summary>
    public partial class ImageMapView
    {
        #region Props and fields

        /// <summary>
        /// Maps ComponentID to its view model and marker view. Lookups, removals and repositioning
        /// all go through this dictionary, and adding an ID that is already present overwrites its
        /// entry.
        /// </summary>
        private Dictionary<Guid, Tuple<OverviewComponentViewModel, OverviewComponentView>> _componentsMap;
        /// <summary>
        /// Second record of the added marker views. The Reset path uses it through
        /// RemoveComponents, while other removals use only _componentsMap.
        /// </summary>
        private List<OverviewComponentView> _components;

        /// <summary>
        /// When the value changes, OnComponentsPropertyChanged moves the collection and location
        /// handlers from the old collection to the new one and rebuilds the markers.
        /// </summary>
        public static readonly DependencyProperty ComponentsProperty = DependencyProperty
            .Register("Components",
                typeof(ObservableCollection<OverviewComponentViewModel>),
                typeof(ImageMapView),
                new FrameworkPropertyMetadata(null, OnComponentsPropertyChanged)
            );

        public ObservableCollection<OverviewComponentViewModel> Components
        {
            get { return (ObservableCollection<OverviewComponentViewModel>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }

        public Guid SelectedLineDiagramID
        {
            // Requires the DataContext to be an OverviewImageWorkspaceViewModel with a non-null
            // Image; otherwise reading this throws. Every location lookup in this class is keyed
            // by this ID.
            get { return (DataContext as OverviewImageWorkspaceViewModel).Image.ID; }
        }

        /// <summary>
        /// Marker being dragged. It is set on mouse-down over a marker, cleared on mouse-up over a
        /// marker, and read by OnMouseMove.
        /// </summary>
        private OverviewComponentView _selectedComponent;

        private Canvas _canvas { get { return (Canvas)FindName("canvasImageMap"); } }
        private Image _imageMap { get { return (Image)FindName("imageMapCtrl"); } }

        #endregion

        #region Constructors

        public ImageMapView()
        {
            InitializeComponent();

            _componentsMap = new Dictionary<Guid, Tuple<OverviewComponentViewModel, OverviewComponentView>>();
            _components = new List<OverviewComponentView>();

            DataContextChanged+= ImageMapView_DataContextChanged;
            DragOver += ImageMapView_DragOver;
        }

        #endregion

        #region Events


        /// <summary>
        /// Refuses drags that carry no ComponentTreeItemViewModel. If the DataContext accepts drops
        /// but its CanDrop rejects the item, the effect is set to None and the event is marked
        /// handled. A DataContext that does not accept drops leaves the effects unchanged.
        /// </summary>
        private void ImageMapView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                ComponentTreeItemViewModel item = e.Data.GetData(typeof(ComponentTreeItemViewModel))
                    as ComponentTreeItemViewModel;
                if (item == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                ITreeItemDropOnMap vm = this.DataContext as ITreeItemDropOnMap;
                if (vm == null)
                    return;
                if (!vm.CanDrop(item))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            
        }

        private void ImageMapView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Converts the drop point to fractions of the image's size before handing it to the
        /// DataContext. For example, a drop at (200, 150) on an 800 by 600 image gives (0.25,
        /// 0.25). The raw point is used, without the centre-bottom offset that marker placement
        /// applies.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            try 
            {
                ComponentTreeItemViewModel item = e.Data.GetData(typeof(ComponentTreeItemViewModel))
                    as ComponentTreeItemViewModel;
                Point point = e.GetPosition(imageMapCtrl);
                if (item == null)
                    return;
                (this.DataContext as ITreeItemDropOnMap).Drop(item,
                    new ComponentLocation(point.X / _imageMap.Width,point.Y /_imageMap.Height));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            
           
        }

        #region Components on map

        /// <summary>
        /// Keeps each marker on the same spot of the image when the canvas is resized, by scaling
        /// the marker's anchor point, which is its horizontal centre at its bottom edge.
        /// </summary>
        private void canvasImageMap_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double rateOfChangeWidth = e.NewSize.Width / e.PreviousSize.Width;
            double rateOfChangeHeight = e.NewSize.Height / e.PreviousSize.Height;

            // A previous width or height of zero gives an infinite ratio, as on the first layout;
            // that case is skipped and the markers are left where they are.
            if (Double.IsInfinity(rateOfChangeWidth) || Double.IsInfinity(rateOfChangeHeight))
                return;
            foreach (object child in _canvas.Children)
            {
                OverviewComponentView ocv = child as OverviewComponentView;

                if (ocv != null && ocv.DataContext is OverviewComponentViewModel)
                {
                    double width = (double)ocv.GetValue(Canvas.ActualWidthProperty) / 2;
                    double height = (double)ocv.GetValue(Canvas.ActualHeightProperty);
                    // Shifts to the anchor, scales it, then shifts back. For example, left 80 and
                    // half-width 20 give an anchor at 100; a width ratio of 2 moves the anchor to
                    // 200, so the new left is 180.
                    Canvas.SetLeft(ocv, (Canvas.GetLeft(ocv) + width) * rateOfChangeWidth - width);
                    Canvas.SetTop(ocv, (Canvas.GetTop(ocv) + height) * rateOfChangeHeight - height);
                }
            }
        }

        /// <summary>
        /// Dragging a marker only happens when the parent workspace is editable, the left button is
        /// down, and a marker was selected by mouse-down.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            OverviewImageWorkspaceViewModel vm = this.DataContext as OverviewImageWorkspaceViewModel;

            if (vm == null)
                return;

            if (vm.Parent.IsEditable && e.LeftButton == MouseButtonState.Pressed)
            {
                if (_selectedComponent == null)
                {
                    return;
                }

                OverviewComponentViewModel ovm =
                    _selectedComponent.DataContext as OverviewComponentViewModel;
                if (ovm == null)
                    return;

                Point mousePos = e.GetPosition(imageMapCtrl);

                // Moves happen only while the pointer is inside the image bounds. The X range
                // includes both edges; the Y range excludes them.
                if (mousePos.X >= 0 && imageMapCtrl.ActualWidth >= mousePos.X &&
                   mousePos.Y > 0 && mousePos.Y < imageMapCtrl.ActualHeight)
                {
                    // OffsetX and OffsetY keep the grab point inside the marker, so the marker
                    // does not jump to the pointer's corner.
                    Canvas.SetLeft(_selectedComponent, mousePos.X - ovm.OffsetX);
                    Canvas.SetTop(_selectedComponent, mousePos.Y - ovm.OffsetY);
                    double width = (double)_selectedComponent.GetValue(Canvas.ActualWidthProperty) / 2;
                    double height = (double)_selectedComponent.GetValue(Canvas.ActualHeightProperty);
                    ovm.IsJustLoaded = false;
                    ovm.IsOnLineDiagram = true;
                    // Stores the anchor as fractions of the image size. For example, pointer (410,
                    // 300), offsets (10, 5), half-width 20 and height 30 on an 800 by 600 image
                    // give ((410-10+20)/800, (300-5+30)/600) = (0.525, 0.5417).
                    var ldlocation = new LineDiagramLocation(SelectedLineDiagramID,
                        (mousePos.X - ovm.OffsetX + width) / _imageMap.Width,
                        (mousePos.Y - ovm.OffsetY + height) / _imageMap.Height);
                    if (ovm.LineDiagramLocations == null)
                        ovm.LineDiagramLocations = new Dictionary<Guid, LineDiagramLocation>();
                    ovm.ChangeLineDiagramLocation(ldlocation, vm.Parent);
                }
            }
        }
        #endregion




        #region DependencyProperty callbacks
        /// <summary>
        /// Detaches the collection handler and every item's LocationRefreshed handler from the old
        /// collection. It then removes any existing markers and attaches to the new collection,
        /// building markers for its current items.
        /// </summary>
        private static void OnComponentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageMapView owner = sender as ImageMapView;
            if (owner == null)
            {
                return;
            }

            var oldComponents = e.OldValue as ObservableCollection<OverviewComponentViewModel>;
            if (oldComponents != null)
            {
                oldComponents.CollectionChanged -= owner.OnComponentsCollectionChanged;
                foreach (OverviewComponentViewModel oldVm in oldComponents)
                {
                    if (oldVm != null)
                        oldVm.LocationRefreshed -= owner.Vm_LocationRefreshed;
                }
            }

            var newComponents = e.NewValue as ObservableCollection<OverviewComponentViewModel>;

            // WPF has already stored the new value at this point, so ClearComponents unhooks
            // handlers from the new items; AddComponents then hooks them again.
            if (owner._componentsMap.Count > 0)
            {
                owner.ClearComponents();
            }

            if (newComponents != null)
            {
                newComponents.CollectionChanged += owner.OnComponentsCollectionChanged;
                owner.AddComponents(newComponents);
            }
        }

        #endregion

        #region CollectionChange callback
        /// <summary>
        /// Reset rebuilds from the current Components: every marker is removed, and markers are
        /// built again for the current items.
        /// </summary>
        private void OnComponentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
            // The map is cleared before the difference is taken, so idsComponents holds every
            // distinct current ID. Each of those IDs is rebuilt as a fresh marker.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.RemoveComponents();
                _componentsMap.Clear();
                // Snapshots the collection so the lazy Select and Except below run over a fixed
                // list.
                List<OverviewComponentViewModel> listComponents = new List<OverviewComponentViewModel>(this.Components);
                IEnumerable<Guid> ids = listComponents.Select(comp => comp.ComponentID);
                IEnumerable<Guid> idsComponents = ids.Except(_componentsMap.Keys);

                foreach (Guid guid in new List<Guid>(_componentsMap.Keys.Except(ids)))
                {
                    Tuple<OverviewComponentViewModel, OverviewComponentView> tuple;
                    if (_componentsMap.TryGetValue(guid, out tuple))
                    {
                        RemoveComponent(tuple.Item1);
                    }
                }

                // Indexing by ComponentID means that when IDs repeat, the last item with a given
                // ID wins.
                Dictionary<Guid, OverviewComponentViewModel> components = new Dictionary<Guid, OverviewComponentViewModel>();
                foreach (OverviewComponentViewModel comp in listComponents)
                {
                    components[comp.ComponentID] = comp;
                }

                List<OverviewComponentViewModel> newComponentList = new List<OverviewComponentViewModel>();
                foreach (Guid id in idsComponents)
                {
                    newComponentList.Add(components[id]);
                }
                this.AddComponents(newComponentList);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removal is by ComponentID through the map, so only items that currently have a
                // marker have any effect.
                foreach (object item in e.OldItems)
                {
                    OverviewComponentViewModel ovm = item as OverviewComponentViewModel;
                    if (ovm != null)
                    {
                        Tuple<OverviewComponentViewModel, OverviewComponentView> tuple;

                        if (_componentsMap.TryGetValue(ovm.ComponentID, out tuple))
                        {
                            RemoveComponent(tuple.Item1);
                        }
                    }
                }
            }
            else
            {
                // Add, Replace and Move land here; old items are removed before new ones are
                // added.
                if (e.OldItems != null)
                {
                    // Old entries can be enumerables themselves; their nested view models are
                    // removed one by one.
                    foreach (object item in e.OldItems)
                    {
                        OverviewComponentViewModel removedVm = item as OverviewComponentViewModel;
                        if (removedVm != null)
                        {
                            RemoveComponent(removedVm);
                        }
                        else if (item is IEnumerable)
                        {
                            foreach (object nestedItem in item as IEnumerable)
                            {
                                OverviewComponentViewModel nestedVm = nestedItem as OverviewComponentViewModel;
                                if (nestedVm != null)
                                {
                                    RemoveComponent(nestedVm);
                                }
                            }
                        }
                    }
                }

                // Add, Replace and Move all re-add the new items. Items without a location for
                // this image get no marker.
                if (e.NewItems != null)
                {
                    AddComponents(e.NewItems);
                }
            }
        }

        /// <summary>
        /// Unhooks LocationRefreshed from the items of the current Components and removes every
        /// mapped marker from the canvas. The map is then emptied, while _components is left as it
        /// was.
        /// </summary>
        private void ClearComponents()
        {
            try 
            {
               
                if (Components != null)
                {
                    foreach (OverviewComponentViewModel compView in Components)
                    {
                        compView.LocationRefreshed -= Vm_LocationRefreshed;
                    }
                }
                foreach (Tuple<OverviewComponentViewModel, OverviewComponentView> item in _componentsMap.Values)
                {
                    _canvas.Children.Remove(item.Item2);
                }
                _componentsMap.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing for an ID that has no marker, so removing the same item twice is harmless.
        /// </summary>
        private void RemoveComponent(OverviewComponentViewModel ovm)
        {
            Tuple<OverviewComponentViewModel, OverviewComponentView> tuple;

            if (_componentsMap.TryGetValue(ovm.ComponentID, out tuple))
            {
                _componentsMap.Remove(ovm.ComponentID);
                _canvas.Children.Remove(tuple.Item2);
            }
        }

        /// <summary>
        /// Each item is cast as it is enumerated, and exceptions raised while building one marker
        /// are logged without stopping the rest of the list.
        /// </summary>
        private void AddComponents(IList newItems)
        {
            foreach (OverviewComponentViewModel compOvm in newItems)
            {
                if (compOvm != null)
                {
                    try
                    {
                        LineDiagramLocation loc;
                        // Items that have no location for the shown image get no marker here.
                        if (!compOvm.LineDiagramLocations.TryGetValue(SelectedLineDiagramID, out loc))
                        {
                            // Items with no location for this image are skipped.
                            continue;
                        }

                        var view = new OverviewComponentView();

                        view.SizeChanged += ComponentView_SizeChanged;
                       view.MouseDown += ComponentView_MouseDown;
                       view.MouseUp += ComponentView_MouseUp;
                        view.DataContext = compOvm;
                        var behaviors = Interaction.GetBehaviors(view);
                        behaviors.Add(new SelectUserControlBehavior());
                        behaviors.Add(new DoubleClickOnOverviewComponentBehavior(compOvm));
                        // Removing the handler before adding it keeps a single subscription when
                        // the same view model is added again.
                        compOvm.LocationRefreshed -= Vm_LocationRefreshed;
                        compOvm.LocationRefreshed += Vm_LocationRefreshed;
                        behaviors.Add(new SelectUserControlBehavior());
                        // AddComponent places the marker's top-left corner at the stored fraction.
                        // Once the view is measured, ComponentView_SizeChanged moves it so that
                        // its centre-bottom anchor sits there.
                        AddComponent(view, compOvm);
                    }
                    catch(Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }
            }
        }

        #endregion

        #region Vm_LocationRefreshed callbacks

        /// <summary>
        /// Plain EventArgs mean the location should be read again from the view model.
        /// ComponentsLineDiagramLocationChangedArgs instead carry the new location, and only their
        /// first entry is used; First throws if the collection is empty.
        /// </summary>
        private void Vm_LocationRefreshed(object sender, EventArgs e)
        {
            OverviewComponentViewModel ovm = sender as OverviewComponentViewModel;
            if (ovm == null) return;

            ComponentsLineDiagramLocationChangedArgs args = e as ComponentsLineDiagramLocationChangedArgs;
            if (args == null)
            {
                LineDiagramLocation loc;
                // The location is applied later through BeginInvoke, so it is read on the UI
                // thread when the queued action runs.
                if (ovm.LineDiagramLocations.TryGetValue(SelectedLineDiagramID, out loc))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            SetLocation(ovm, loc);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }));
                }
                else
                {
                    // When the item has lost its location for this image but still has a marker,
                    // it is taken out of Components. The resulting Remove notification then
                    // deletes the marker.
                    Tuple<OverviewComponentViewModel, OverviewComponentView> tuple;
                    if (_componentsMap.TryGetValue(ovm.ComponentID, out tuple))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                Components.Remove(ovm);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        }));
                    }
                }
            }
            else
            {
                LineDiagramLocation loc = args.ComponentsWithChangedLocation.First().Value;
                // Invoke blocks the raising thread until the marker has moved. Locations that
                // belong to a different image are ignored.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (loc.LineDiagramID == SelectedLineDiagramID)
                    {
                        try
                        {
                            SetLocation(ovm, loc);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                }));       
            }
        }

        /// <summary>
        /// Places the marker so that its centre-bottom anchor lands on the fractional location. For
        /// example, on an 800 by 600 image, location (0.5, 0.25) with a 40 by 30 marker gives left
        /// 380 and top 120.
        /// </summary>
        private void SetLocation(OverviewComponentViewModel ovm, LineDiagramLocation loc)
        {
            Tuple<OverviewComponentViewModel, OverviewComponentView> tuple;
            if (_componentsMap.TryGetValue(ovm.ComponentID, out tuple))
            {
                double width = (double)tuple.Item2.GetValue(Canvas.ActualWidthProperty) / 2;
                double height = (double)tuple.Item2.GetValue(Canvas.ActualHeightProperty);
                Canvas.SetLeft(tuple.Item2, _imageMap.Width * loc.LocationX - width);
                Canvas.SetTop(tuple.Item2, _imageMap.Height * loc.LocationY - height);
            }
        }
        #endregion


        #region View changed methods

        private void ComponentView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _selectedComponent = null;
        }

        private void ComponentView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OverviewComponentView ocv = sender as OverviewComponentView;
            if (ocv != null)
                _selectedComponent = ocv;
        }

        /// <summary>
        /// Re-centres a marker whenever its own size changes, because the anchor offset depends on
        /// the marker's actual width and height. Markers with no location for the shown image are
        /// left where they are.
        /// </summary>
        private void ComponentView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OverviewComponentView view = sender as OverviewComponentView;

            if (view == null)
            {
                return;
            }

            OverviewComponentViewModel ovm = view.DataContext as OverviewComponentViewModel;
            if (ovm == null)
                return;
            double width = (double)view.GetValue(Canvas.ActualWidthProperty) / 2;
            double height = (double)view.GetValue(Canvas.ActualHeightProperty);
            if (_imageMap == null)
                return;
            LineDiagramLocation loc;

            if (!ovm.LineDiagramLocations.TryGetValue(SelectedLineDiagramID, out loc))
                return;

            Canvas.SetLeft(view, loc.LocationX * _imageMap.Width - width);
            Canvas.SetTop(view, loc.LocationY * _imageMap.Height - height);
        }
        #endregion

        #region Components method helpers

        /// <summary>
        /// Walks backwards so each removal does not shift the indices still to be visited. Nothing
        /// is removed while the canvas cannot be found.
        /// </summary>
        private void RemoveComponents()
        {
            if (_canvas != null)
            {
                for (int i = _components.Count - 1; i >= 0; i--)
                {
                    _canvas.Children.Remove(_components[i]);
                    _components.Remove(_components[i]);
                }
            }
        }

        /// <summary>
        /// Registers the marker in both _componentsMap and _components only when the canvas exists.
        /// The indexer at the location lookup throws if the view model has no location for the
        /// shown image, so callers check for one first.
        /// </summary>
        private void AddComponent(OverviewComponentView view, OverviewComponentViewModel vm)
        {
            if (_canvas != null)
            {
                _componentsMap[vm.ComponentID] = new Tuple<OverviewComponentViewModel, OverviewComponentView>(vm, view);
                _canvas.Children.Add(view);
                LineDiagramLocation loc = vm.LineDiagramLocations[SelectedLineDiagramID];

                Canvas.SetLeft(view, _imageMap.Width * loc.LocationX);
                Canvas.SetTop(view, _imageMap.Height * loc.LocationY);
                _components.Add(view);
            }
        }
        #endregion
       
    }
    #endregion
}
