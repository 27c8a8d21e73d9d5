/*
 * Keeps a line-diagram workspace's set of component view models in step with where components sit
 * on this image. The constructor seeds the set from the container with every component that has a
 * location on this image, then subscribes to line-diagram location changes. The event handler,
 * AddComponentOnDrop, RemoveComponents and CancelChanges update _componentMap and Components
 * together, inside LDispather.Invoke where they write. Parent is assigned from outside after
 * construction, and PlaceHolderID, the handlers and CancelChanges all read through it.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps.LineDiagram;
using FENROBEX.Data;
using FENROBEX.Data.ImageMap;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    public class OverviewImageWorkspaceViewModel : ImageWorkspaceViewModel, ITreeItemDropOnMap, IOvervieLineDiagramWorkspace
    {
        IEventAggregator _eventAggregator;
        OverviewMainContainerViewModel _container;
        /// <summary>
        /// Component ID to view model, holding the same entries as Components; it gives keyed
        /// lookup and lets CanDrop reject a component already on this diagram.
        /// </summary>
        Dictionary<Guid, OverviewComponentViewModel> _componentMap;

        public OverviewImageWorkspaceViewModel(ImageMap image, ServerCompositeKey serverKey, IConfigurationService conf, OverviewMainContainerViewModel container)
            : base(image, serverKey, conf)
        {
            // This field holds its own lookup of the aggregator; the subscription below goes
            // through the base EventAggregator property.
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _container = container;
            _componentMap = new Dictionary<Guid, OverviewComponentViewModel>();
            Components = new ObservableCollection<OverviewComponentViewModel>();
            // Init fills the map and collection before the subscription, so incoming events adjust
            // a set that is already seeded.
            Init(container);
            EventAggregator.GetEvent<ComponentsLineDiagramLocationsChangedEvent>().Subscribe(OnComponentLineDiagramLocationChanged);
        }

        public LineDiagramViewModel Parent
        {
            get;
            set;
        }
        /// <summary>
        /// The ID of the parent diagram's own parent; CanDrop and Drop accept only tree items whose
        /// PlaceHolderId matches it.
        /// </summary>
        public Guid PlaceHolderID
        {
            get { return Parent.Parent.ID; }
        }

        private void Init(OverviewMainContainerViewModel container)
        {
            try
            {
                // Any exception here ends Init silently, leaving whatever components were added
                // before it.
                List<OverviewComponentViewModel> allComponents = container.GetAllComponents().ToList();
                var components = allComponents.Where(cmp => cmp.ContainsLocationOnImage(Image.ID));
                foreach (OverviewComponentViewModel component in components)
                {
                    _componentMap[component.ComponentID] = component;
                    Components.Add(component);
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        public ObservableCollection<OverviewComponentViewModel> Components { get; set; }

        /// <summary>
        /// Each event entry pairs a component ID with a line-diagram location; only entries for
        /// this workspace's server and this.ID are applied. An empty location removes the
        /// component, and any other location adds or moves it.
        /// </summary>
        private void OnComponentLineDiagramLocationChanged(ComponentsLineDiagramLocationChangedArgs args)
        {
            try
            {
                if (!this.ServerKey.Equals(args.Server)) return;


                var items = args.ComponentsWithChangedLocation;

                //WRITE operation should be in Dispather.Invoke
                LDispather.Invoke(() =>
                {
                    if (items != null)
                    {
                        // Fetched once per event and shared by every entry below.
                        LineDiagramOverviewData lineDiagramData = Parent.DataSource.getOverviewData(Enums.OverviewDataType.LineDiagram) as LineDiagramOverviewData;
                        foreach (var item in items)
                        {
                            if (item.Value.LineDiagramID == this.ID)
                            {
                                // An empty location means the component left this diagram; an ID
                                // not in the map is ignored.
                                if (item.Value.IsEmpty)
                                {
                                    OverviewComponentViewModel cmp;
                                    if (_componentMap.TryGetValue(item.Key, out cmp))
                                    {
                                        cmp.RemoveFromLineDiagram(item.Value);
                                        _componentMap.Remove(item.Key);
                                        Components.Remove(cmp);
                                    }
                                } 
                                else
                                {
                                    OverviewComponentViewModel cmp;
                                    if (!_componentMap.TryGetValue(item.Key, out cmp))
                                    {
                                        // A component not yet shown is taken from the container
                                        // and its location is set without notification, so this
                                        // step does not raise another change.
                                        cmp = _container.GetComponent(ServerKey, item.Key);
                                        cmp.SetLineDiagramLocationWithoutNotification(item.Value);
                                        _componentMap[item.Key] = cmp;
                                        Components.Add(cmp);
                                        // Only when this workspace sent the drop is the data
                                        // source told about the new location, with the change flag
                                        // true.
                                        if (args.OnDrop && args.Sender == this)
                                        {
                                            lineDiagramData.UpdateComponentLocationOnLineDiagram(Image.ID, cmp.ComponentID, item.Value, ServerKey, true);
                                        }

                                        // For updates that did not come from outside, the
                                        // component's locations on other diagrams are pushed to
                                        // the data source with the flag false, skipping this
                                        // image.
                                        if(!args.OnOutsideUpdate)//Do not flood events to long list for other LDs and Maps
                                        {
                                            foreach (var location in cmp.LineDiagramLocations.Values )
                                            {
                                                if (location.LineDiagramID != Image.ID)
                                                {
                                                    lineDiagramData.UpdateComponentLocationOnLineDiagram(location.LineDiagramID, cmp.ComponentID, location, ServerKey, false);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A known component moves through
                                        // ChangeLineDiagramLocation for local changes, while
                                        // outside updates only set its image location.
                                        if (!args.OnOutsideUpdate)
                                        {
                                            cmp.ChangeLineDiagramLocation(item.Value,null);
                                        }
                                        else
                                        {
                                            cmp.SetImageLocation(item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Accepts only a component tree item from the same placeholder, whose server shares this
        /// workspace's root server, and that is not already in the map; for example, dropping a
        /// component that is already shown returns false.
        /// </summary>
        public bool CanDrop(TreeItemViewModel model)
        {
            OverviewComponentTreeItemViewModel componentTree = model as OverviewComponentTreeItemViewModel;
            if (componentTree == null) return false;
            if (componentTree.PlaceHolderId != PlaceHolderID) return false;
            Server server = ConfService.GetServer(ServerKey);
            if (ConfService.GetServer(componentTree.ParentServerKey).RootServer != server.RootServer) return false;

            if (_componentMap.ContainsKey(componentTree.ComponentKey)) return false;
            return true;
        }

        /// <summary>
        /// Nothing is added here; the drop is published as a ComponentDropEvent carrying the raw
        /// location and a LineDiagramLocation built for Image.ID. Unlike CanDrop, it checks only
        /// the item type and placeholder.
        /// </summary>
        public void Drop(TreeItemViewModel model, ComponentLocation location)
        {
            OverviewComponentTreeItemViewModel componentTree = model as OverviewComponentTreeItemViewModel;

            if (componentTree == null) return;
            if (componentTree.PlaceHolderId != PlaceHolderID) return;

            EventAggregator.GetEvent<ComponentDropEvent>()
                .Publish(new ComponentDropArgs(Parent.Container, Parent, FENROBEX.Client.OverviewModule.Enums.OverviewElementType.LineDiagram,
                    componentTree.ComponentKey, location, componentTree.RootServerKey, Image.ID, new LineDiagramLocation( Image.ID, location )));
        }

        /// <summary>
        /// Runs on the dispatcher; IDs not in the map are skipped, and each removed component also
        /// loses its location entry for this image.
        /// </summary>
        public void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args = null)
        {
            LDispather.Invoke(() =>
            {
                try
                {
                    foreach (var item in componentsToRemove)
                    {
                        OverviewComponentViewModel cmp;
                        if (_componentMap.TryGetValue(item, out cmp))
                        {
                            _componentMap.Remove(item);
                            Components.Remove(cmp);
                            cmp.LineDiagramLocations.Remove(Image.ID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        public IEnumerable<Guid> GetComponents()
        {
            // ToList returns a copy of the keys, so callers can hold it while the map changes.
            return _componentMap.Keys.ToList();
        }

        /// <summary>
        /// Restores each shown component to the location stored on the server for this diagram and
        /// drops those whose stored location is empty. Components the server does not know keep
        /// their current location. Returning early on missing data or server skips the tree refresh
        /// and ClearChanges; a server key with no stored locations still refreshes and clears.
        /// </summary>
        public override void CancelChanges()
        {
            try
            {
                Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>> locations;
                LineDiagramOverviewData onverviewData = Parent.DataSource.getOverviewData(Enums.OverviewDataType.LineDiagram) as LineDiagramOverviewData;
                if (onverviewData == null) return;

                if (onverviewData.ComponentLocationsOnLineDiagrams.TryGetValue(this.ServerKey, out locations))
                {
                    // IDs are collected first because RemoveComponents edits _componentMap, which
                    // the loop below is enumerating.
                    List<Guid> placesToRemove = new List<Guid>();
                    var server = _container.GetServer(ServerKey);
                    if (server == null) return;
                    foreach (KeyValuePair<Guid, OverviewComponentViewModel> item in _componentMap)
                    {
                        OverviewComponentViewModel component = item.Value;
                        Component cmp;
                        if (server.TryGetComponent(item.Key, out cmp))
                        {
                            var location = cmp.GetLineDiagramLocation(this.ID);
                            if (location.IsEmpty)
                            {
                                placesToRemove.Add(component.ComponentID);
                            }
                            else
                            {
                                component.SetImageLocation(location);
                            }
                        }
                    }
                    if (placesToRemove.Count > 0)
                    {
                        RemoveComponents(placesToRemove);
                    }
                }
                // Reached after a revert, or when the data holds no locations for this server.
                Parent.RefreshTreeOnChangeWorkspace();
                onverviewData.ClearChanges();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same add path as the event handler, but the data source is always updated with the
        /// change flag true; a component already shown is moved with ChangeLineDiagramLocation
        /// instead.
        /// </summary>
        internal void AddComponentOnDrop(ComponentDropArgs args)
        {
            LDispather.Invoke(() =>
            {
                OverviewComponentViewModel cmp;
                if (!_componentMap.TryGetValue(args.ComponentID, out cmp))
                {
                    cmp = _container.GetComponent(ServerKey, args.ComponentID);
                    cmp.SetLineDiagramLocationWithoutNotification(args.LineDiagramLocation);
                    _componentMap[args.ComponentID] = cmp;
                    Components.Add(cmp);

                    LineDiagramOverviewData data = Parent.DataSource.getOverviewData(Enums.OverviewDataType.LineDiagram) as LineDiagramOverviewData;
                    if (data != null)
                    {
                        data.UpdateComponentLocationOnLineDiagram(Image.ID, cmp.ComponentID, args.LineDiagramLocation, ServerKey, true);
                    }
                }
                else
                {
                    cmp.ChangeLineDiagramLocation(args.LineDiagramLocation, null);
                }

                // Raised in both branches, so a drop onto an existing component also reports
                // changes.
                Parent.DataSource.FireLineDiagChanges();
            });
        }
    }
}
