/*
 * Builds the component tree shown when choosing components for permission exceptions, limited to
 * one server. The constructor creates a tree whose items come from a factory given the
 * already-selected component IDs. It adds the server as the only root and ties a tag-selection
 * model to the tree's selected server, with server choices hidden. After the dialog,
 * GetSelectedComponentsIds reads the selection back from that root, and CleanUp releases the tree.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class PermissionExceptionsSelectComponentsViewModel : NotificationObject
    {
        protected readonly ISetupDialogController _setupDdialogController;
        protected readonly IDataService _dataService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;

        public TreeViewModel ComponentsTree { get; private set; }

        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        public virtual TreeItemViewModel SelectedItem { get; set; }

        public string TitleCaption { get; private set; }

        public PermissionExceptionsSelectComponentsViewModel(ServerCompositeKey serverKey, IEnumerable<Guid> selectedComponents, 
            IEventAggregator eventAggregator, IDataService dataService, ILoggerFacade logger, ISetupDialogController setupDialogController)
        {
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _setupDdialogController = setupDialogController;
            TitleCaption = TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_SelectedExceptions", "Select exceptions");
            // The existing selection reaches the tree items only through this factory.
            AddExceptionTreeItemFactory exceptionTVMfactory = new AddExceptionTreeItemFactory(_eventAggregator, _logger, _dataService, _setupDdialogController, selectedComponents);
            ComponentsTree = new TreeViewModel(_eventAggregator, _dataService, _logger, null, exceptionTVMfactory);
            ComponentsTree.AddRootServer(serverKey);
            TagsSelectionVM = new TagsSelectionViewModel();
            TagsSelectionVM.ShowServerSelections = false;
            // Assigned after AddRootServer so that it reads the tree's state once the root exists.
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
        }

        /// <summary>
        /// Returns null when the first root is missing or is not an
        /// AddExceptionServerTreeItemViewModel, so null means no selection could be read.
        /// </summary>
        public IEnumerable<Guid> GetSelectedComponentsIds()
        {
            IEnumerable<Guid> selectedComps = null;
            if (ComponentsTree.RootServers[0] != null)
            {
                AddExceptionServerTreeItemViewModel addExceptionServer = ComponentsTree.RootServers[0] as AddExceptionServerTreeItemViewModel;
                if (addExceptionServer != null)
                {
                    selectedComps = addExceptionServer.SelectedComponents;
                }
            }
            return selectedComps;
        }

        public void CleanUp()
        {
            // Only the tree is cleaned up; the tag-selection model is left as it is.
            ComponentsTree.CleanUp();
        }
    }
}
