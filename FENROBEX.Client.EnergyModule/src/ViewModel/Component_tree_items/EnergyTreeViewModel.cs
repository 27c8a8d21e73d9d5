/*
 * Keeps the energy components tree limited to root servers whose license is neither Undefined nor
 * Simulator. Initialize fills the tree from the data service's root servers. A
 * ServerLicenseUpdatedEvent subscription then adds or removes root nodes as licenses change,
 * running tree changes on the Dispatcher. It shares _rootServersMap and RootServers with the base
 * TreeViewModel and removes a server from both. SelectComponentsFromViewModelSide turns a map of
 * component IDs to feeder values into tree nodes and appends them to SelectedNodesCache.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using System;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.License;

namespace FENROBEX.Client.EnergyModule.ViewModel.Component_tree_items
{
    public class EnergyTreeViewModel : TreeViewModel
    {
        public EnergyTreeViewModel(IEventAggregator eventAggregator, IDataService dataService, ILoggerFacade logger, IDialogController dialogController, ITreeItemFactory treeItemFactory)
          : base(eventAggregator, dataService, logger, dialogController, treeItemFactory)
        {
            // Prism delivers events on the publisher's thread by default, so OnLicenseChanged may
            // run off the UI thread, which is why it checks the Dispatcher.
            eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);
        }

        public override void Initialize()
        {
            // One try block wraps the whole loop, so an exception on one server is logged and
            // every server after it is skipped.
            try
            {
                foreach (var serverKey in _dataService.GetAllRootServers())
                {
                    // Undefined and Simulator licenses are excluded here, and OnLicenseChanged
                    // uses the same filter when a license is granted later.
                    if (serverKey.LicenseType != FENROBEXLicenseType.Undefined && serverKey.LicenseType != FENROBEXLicenseType.Simulator)
                    {
                        this.AddRootServer(serverKey.GetServerCompositeKey(), null);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void OnLicenseChanged(ServerDataUpdatedEventArgs args)
        {
            try
            {
                Server server = _dataService.GetServer(args.ServerKey);
                // Unknown and non-root servers are ignored, because only root servers get a
                // top-level node.
                if (server == null)
                {
                    return;
                }
                if (!server.IsRoot)
                {
                    return;
                }
                // A server that is already shown is removed only when its license becomes
                // Undefined; a change to Simulator or any other value leaves its node in place.
                if (_rootServersMap.ContainsKey(args.ServerKey))
                {
                    if (server.LicenseType == FENROBEXLicenseType.Undefined)
                    {
                        _rootServersMap.Remove(args.ServerKey);
                        // The node is found by InnerID outside the Dispatcher call, but only the
                        // removal from the bound RootServers collection is marshalled to the UI
                        // thread.
                        var toRemove = RootServers.FirstOrDefault(x => x.RootServerKey.InnerID == args.ServerKey.InnerID);
                        Dispatcher.Invoke(() =>
                        {
                            if (toRemove != null)
                            {
                                RootServers.Remove(toRemove);
                            }
                        });

                    }
                    return;
                }
                if (server.LicenseType != FENROBEXLicenseType.Undefined &&
                    server.LicenseType != FENROBEXLicenseType.Simulator)
                {
                    // The Reason of Checking Access is that the license property is being checked when adding new server
                    // In this case we are already in dispatcher thread, and if we try to execute the code in dispatcher thread once again,
                    // an crash may happen
                    if (Dispatcher.CheckAccess())
                    {
                        this.AddRootServer(server.GetServerCompositeKey(), null);
                        // AddRootServer registers the node in _rootServersMap, so the lookup right
                        // after it finds the new node and builds its tree at once.
                        if (_rootServersMap.TryGetValue(server.GetServerCompositeKey(), out var tree))
                        {
                            tree.CreateTree(null);
                        }
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                this.AddRootServer(server.GetServerCompositeKey(), null);
                                if (_rootServersMap.TryGetValue(server.GetServerCompositeKey(), out var tree))
                                {
                                    tree.CreateTree(null);
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Matches root nodes by RootURL only, and looks each component Guid up under that root.
        /// </summary>
        public void SelectComponentsFromViewModelSide(ServerCompositeKey serverKey, Dictionary<Guid, List<uint>> selectedFeeders)
        {
            List<TreeItemViewModel> nodes = new List<TreeItemViewModel>();
            for (int i = 0; i < RootServers.Count; i++)
            {
                if (RootServers[i].RootServerKey.RootURL.Equals(serverKey.RootURL))
                {
                    EnergyServerTreeItemViewModel rootNode = RootServers[i] as EnergyServerTreeItemViewModel;
                    foreach (var component in selectedFeeders)
                    {
                        var foundComponent = rootNode.FindComponent(serverKey, component.Key);
                        EnergyComponentTreeItemViewModel ectivm = foundComponent as EnergyComponentTreeItemViewModel;
                        if (foundComponent != null && foundComponent is EnergyComponentTreeItemViewModel)
                        {
                            // If all the feeders are added under the component, just simply select the component
                            if (foundComponent.Children.Count == component.Value.Count)
                            {
                                nodes.Add(foundComponent);
                            }
                            else
                            {
                                // Else, select only the individual feeders
                                foreach (var feeder in ectivm.GetFeeders())
                                {
                                    if (feeder is EnergyFeederTreeItemViewModel)
                                    {
                                        EnergyFeederTreeItemViewModel effivm = feeder as EnergyFeederTreeItemViewModel;
                                        if (component.Value.Contains(effivm.Feeder))
                                        {
                                            nodes.Add(effivm);
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }
            // A null cache starts as an empty list so the copy below has a source.
            if (SelectedNodesCache == null)
            {
                SelectedNodesCache = new List<TreeItemViewModel>();
            }
            // A new combined list is assigned instead of adding in place, so the
            // SelectedNodesCache setter runs with the existing and the new nodes together.
            List<TreeItemViewModel> tempCache = SelectedNodesCache.ToList();
            tempCache.AddRange(nodes);
            SelectedNodesCache = tempCache;
        }
    }
}
