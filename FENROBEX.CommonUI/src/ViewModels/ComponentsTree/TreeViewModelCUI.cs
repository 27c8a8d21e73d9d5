using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using TelroLor;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    /// <summary>
    /// Holds the root servers of a wizard's component tree. The servers come already built
    /// (ServerCUI) and the tree items are made by the factory; which components are chosen is kept
    /// by the selection data source, not by the tree.
    /// </summary>
    public class TreeViewModelCUI : NotificationObject
    {
        private readonly ITreeItemFactoryCUI _treeItemFactory;
        private readonly SelectComponentsSelectedItemsDataSource _selectedItemsDataSource;
        private ServerTreeItemViewModelCUI _selectedServer;

        public TreeViewModelCUI(ITreeItemFactoryCUI treeItemFactory, SelectComponentsSelectedItemsDataSource selectedItemsDataSource)
        {
            _treeItemFactory = treeItemFactory;
            _selectedItemsDataSource = selectedItemsDataSource;
            RootServers = new ObservableCollection<TreeItemViewModelCUI>();
        }

        /// <summary>
        /// Root tree items, one per server given to InitData.
        /// </summary>
        public ObservableCollection<TreeItemViewModelCUI> RootServers { get; private set; }

        /// <summary>
        /// The first root server after InitData.
        /// </summary>
        public ServerTreeItemViewModelCUI SelectedServer
        {
            get { return _selectedServer; }
            private set
            {
                _selectedServer = value;
                RaisePropertyChanged("SelectedServer");
            }
        }

        /// <summary>
        /// Whether the tree shows the tag hierarchy; the servers set it when their mode changes.
        /// </summary>
        public bool DoTreeDisplayTags { get; set; }

        /// <summary>
        /// Builds one root item per server for the given time window. With tagsOrder, the tag
        /// selection is applied in that order; in tag mode that builds the tree, otherwise the plain
        /// component tree is built.
        /// </summary>
        public void InitData(IEnumerable<ServerCUI> servers, PQZDateTime start, PQZDateTime end, bool displayTags, List<ConfigurationParameterBase> tagsOrder)
        {
            RootServers.Clear();
            DoTreeDisplayTags = displayTags;

            foreach (ServerCUI server in servers)
            {
                ServerTreeItemViewModelCUI serverVM = _treeItemFactory.CreateServerTreeItemViewModel(this, server, true, start, end);
                serverVM.SetServerVisualState(displayTags);

                if (displayTags && tagsOrder != null && server.Tags != null)
                {
                    serverVM.ApplyTagSelection(new SortedTagMap(server.Tags, tagsOrder), start, end);
                }
                else
                {
                    serverVM.CreateTree(start, end);
                }

                RootServers.Add(serverVM);
            }

            SelectedServer = RootServers.FirstOrDefault() as ServerTreeItemViewModelCUI;
        }

        /// <summary>
        /// Whether any feeder of the component is in the selection data source.
        /// </summary>
        public bool IsComponentSelectedInDataSource(Guid componentKey)
        {
            if (_selectedItemsDataSource == null)
                return false;

            return _selectedItemsDataSource.GetSelectedComponents().Any(c => c.ComponentID == componentKey);
        }
    }
}
