/*
 * Presents overview components as a selectable tree instead of a map, and implements most of the
 * overview-element contract with empty members. The constructor takes the event aggregator, data
 * service, logger and overview controller from the service locator, builds a TreeViewModel fed by
 * an OverviewListTreeItemFactory, and then initializes the tree. Setting SelectedItem builds that
 * item's menu and refreshes HasTagsToConfigure. The tag configuration command hands the tree's
 * selected server and root servers to the controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class ListOfComponentsViewModel : NotificationObject, IOverviewElement
    {
        private IEventAggregator _eventAggregator;
        private IDataService _dataService;
        private Object _selectedItem;

        private IOverviewController _controller;

        /// <summary>
        /// The factory and tree need the services, so those are resolved first. Initialize runs
        /// last, once the selection handler, controller, tag model and command are already set.
        /// </summary>
        public ListOfComponentsViewModel(Infrastructers.Enums.ToolBarLocation location)
        {
            this.Location = location;

            this.IsAllowedByLicense = true;

            var ioc = ServiceLocator.Current;

            _eventAggregator = ioc.GetInstance<IEventAggregator>();
            _dataService = ioc.GetInstance<IDataService>();
            ILoggerFacade logger = ioc.GetInstance<ILoggerFacade>();

            var factory = new OverviewListTreeItemFactory(_eventAggregator, logger, _dataService);
            ComponentsTree = new TreeViewModel(_eventAggregator, _dataService, logger, null, factory);
            ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;

            _controller = ioc.GetInstance<IOverviewController>();

            TagsSelectionVM = new TagsSelectionViewModel();
            // The lambda reads SelectedServer and RootServers when the command runs, not when it
            // is built. The can-execute delegate always returns true, so the command stays enabled
            // even when no server is selected.
            this.ShowTagsConfigurationsCommand = new DelegateCommand(() => _controller.ShowConfigureTagsDialog(this.ComponentsTree.SelectedServer,
                this.ComponentsTree.RootServers), () => { return true; });

            ComponentsTree.Initialize();
        }

        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs e)
        {
        }

        public bool HasTagsToConfigure
        {
            // True only when a server is selected and that server has at least one selected tag.
            // The only change notification for this property is raised from the SelectedItem
            // setter.
            get { return ComponentsTree.SelectedServer != null && ComponentsTree.SelectedServer.SelectedTags.Count > 0 ? true : false; }
        }

        public DelegateCommand ShowTagsConfigurationsCommand { get; set; }





        public Object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Object == compares references, so assigning the same instance again returns
                // early with no menu rebuild and no notification.
                if (_selectedItem == value)
                    return;

                _selectedItem = value;

                TreeItemViewModel viewModel = value as TreeItemViewModel;
                if (viewModel != null)
                {
                    // Only tree items get their menu rebuilt on a new selection; other objects are
                    // just stored.
                    viewModel.BuildMenuHierarchicly();
                }

                RaisePropertyChanged("HasTagsToConfigure");
            }
        }

        public ICommand OpenTagsCommand { get; set; }

        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        #region IOverviewElement

        public void CleanUp()
        {
            ComponentsTree.CleanUp();
        }

        public Enums.OverviewElementType ElementType
        {
            get { return Enums.OverviewElementType.ListOfComponents; }
        }

        /// <summary>
        /// Only Location carries over. The clone builds its own tree from the service locator, so
        /// the selection starts empty and the license flag is reset to true.
        /// </summary>
        public IOverviewElement Clone()
        {
            return new ListOfComponentsViewModel(this.Location);
        }

        public void AddComponents(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop)
        {

        }

        public void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args)
        {

        }

        public void CleanMapFromComponents()
        {

        }

        public Infrastructers.Enums.ToolBarLocation Location { get; set; }

        public Infrastructers.ViewModels.ComponentsTree.TreeViewModel ComponentsTree { get; protected set; }

        public void CopyDefinitions(IOverviewElement overviewElement)
        {

        }

        public void CopyDefinitions(IOverviewElement overviewElement, bool centerComponents = false, bool provideShadowCopyOfComponents = true)
        {

        }

        public void TrySearch(string searchCriteria)
        {
        }

        public void AddComponentsToLineDiagram(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop = false)
        {
        }



        /// <summary>
        /// Always false, so this element never reports pending changes.
        /// </summary>
        public bool HasChanges()
        {
            return false;
        }


        public string ToolTip
        {
            // The key is translated each time the getter runs, with "List view" as the fallback;
            // the setter discards any assigned value.
            get { return Translator.TranslationManager.Instance.TranslateOrSetDefault("Info_OverviewMap_ListView", "List view"); }
            set { }
        }

        public bool IsAllowedByLicense { get; set; }

        #endregion
    }

}
