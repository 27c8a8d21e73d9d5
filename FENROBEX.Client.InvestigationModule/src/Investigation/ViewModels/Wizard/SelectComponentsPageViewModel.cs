/*
 * Drives the wizard page where the user picks components for an investigation. The choice is held
 * in a SelectedComponentsDataSource that the page, its component tree, the tree item factory and
 * the components-group workspace all share. The constructor builds the tree first and then hands
 * its root servers and selected server to a tag selection view model. It keeps that tag panel on
 * the tree's selected server through the tree's SelectionChanged event. A saved group is loaded
 * through the dialog controller, checked against the per-investigation limit and against the tree,
 * and then written into the shared selection. SaveData copies the selection into the wizard-wide
 * AddInvestigationDataSource, and CleanUp clears it there.
 */
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Translator;
using System;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using System.Linq;
using System.Collections.Generic;


namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectComponentsPageViewModel : WizardPageBase
    {
        #region Data Structure...

        #region Fields...

        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly IInvestigationService _investigationService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;
        /// <summary>
        /// Wizard-wide state shared with the other pages; this page writes SelectedComponents into
        /// it on SaveData and clears it on CleanUp.
        /// </summary>
        protected AddInvestigationDataSource _addInvestigationDataSource;
        /// <summary>
        /// This page's selection; the same instance goes to the tree factory, to every server tree
        /// item and to the group workspace, so all of them see one selection.
        /// </summary>
        protected SelectedComponentsDataSource _selectedComponentsDataSource;

        private readonly ISecurityService _securityService;
        /// <summary>
        /// The most components one investigation may hold, read once from the security service
        /// during construction; LoadComponentsGroup refuses any larger group.
        /// </summary>
        private int _numberOfAllowedComponentsInSingleInvestigation;

        #endregion // Fields

        #region Properties...

        public TreeViewModel ComponentsTree { get; private set; }

        public FENROBEX.Client.Infrastructers.ViewModels.Tags.TagsSelectionViewModel TagsSelectionVM { get; private set; }

        public virtual TreeItemViewModel SelectedItem { get; set; }

        public string TitleCaption { private set; get; }

        public BaseNamedViewModel CurrentWorkspace { get; private set; }

        #endregion // Properties
        
        #endregion // Data Structure

        #region Constructor...

        public SelectComponentsPageViewModel(AddInvestigationDataSource addInvestigationDataSource, 
            IEventAggregator eventAggregator, IInvestigationService investigationService, ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController, Enums.InvestigationWizardType wizardType):base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_ComponentsCaption","Components"))
        {
            
            _addInvestigationDataSource = addInvestigationDataSource;
            
            _investigationService = investigationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationDialogController = investigationDialogController;
            // When adding to an existing investigation, the selection starts from the components
            // already in the shared wizard data, with the flag set to true; otherwise it starts
            // from null and false. This must run before InitComponentsTree, because the factory
            // created there captures this instance.
            _selectedComponentsDataSource = wizardType == Enums.InvestigationWizardType.AddComponentsToExistingInvestigation ? new SelectedComponentsDataSource(addInvestigationDataSource.SelectedComponents, true) : new SelectedComponentsDataSource(null, false);
            TitleCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectComponentsCaption", "Select components");
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
            _numberOfAllowedComponentsInSingleInvestigation = _securityService.GetMaxNumOfAllowedComponentsInInvestigation();
            // The tree is built before the tag selection view model because the next lines read
            // its root servers and its selected server.
            InitComponentsTree();
            TagsSelectionVM = new Infrastructers.ViewModels.Tags.TagsSelectionViewModel();
            TagsSelectionVM.SetServers(ComponentsTree.RootServers.ToList());
            TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;
            // The tag panel starts on the tree's current server. The following statement casts
            // that server to SelectComponentsServerTreeItemViewModel, which holds because the
            // tree's items come from SelectComponentsTreeItemFactory, and applies the component
            // limit to it at once.
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;

            (ComponentsTree.SelectedServer as SelectComponentsServerTreeItemViewModel).EnableDisableComponentsSelection();

            // The workspace gets the shared selection plus this page's save and load callbacks, so
            // saving and loading groups both go back through the dialog controller.
            CurrentWorkspace = new ComponentsGroupViewModel(eventAggregator, investigationService, logger, investigationDialogController, _selectedComponentsDataSource, SaveComponentsGroup, LoadComponentsGroup);
        }

        #endregion // Constructor

        #region Base Class Override Methods...

        /// <summary>
        /// The page can move on only once the selection exists and holds at least one component.
        /// </summary>
        public override bool IsValid() { return _selectedComponentsDataSource != null && !_selectedComponentsDataSource.IsEmpty(); }

        public override void CleanUp()
        {
            // Clearing SelectedComponents leaves no selection from this page in the shared wizard
            // data; the tree is cleaned up before the base class runs its own cleanup.
            if (_addInvestigationDataSource != null)
                _addInvestigationDataSource.SelectedComponents = null;
            if (ComponentsTree != null)
                ComponentsTree.CleanUp();
            base.CleanUp();
        }

        #endregion // Base Class Override Methods

        #region Public Command Handlers...

        /// <summary>
        /// Return true if the selected server has no tags that the user can select, or no tag is selected.
        /// </summary>
        public bool IsTagsEmpty
        {
            get
            {
                try
                {
                    TagMap map = ComponentsTree.SelectedServer.GetServerAvailableTags();
                    var selectedTags = ComponentsTree.SelectedServer.SelectedTags;
                    // A selected server with no tag map, an empty map or no selected tags all
                    // count as empty.
                    return map == null || map.IsEmpty || selectedTags.Count == 0;
                }
                catch (Exception ex)
                {
                    FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                }
                // Reached only when reading the tags threw; the exception is logged and the page
                // behaves as if no tag were selected.
                return true;
            }
        }

        public override void SaveData()
        {
            // Without shared wizard data there is nowhere to put the selection, so nothing is
            // saved.
            if (_addInvestigationDataSource != null)
                _addInvestigationDataSource.SelectedComponents = _selectedComponentsDataSource.GetSelectedComponents();
        }


        #endregion // Public Command Handlers

        #region Private Methods...

        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            // Any change in the tag panel makes the view read IsTagsEmpty again.
            RaisePropertyChanged("IsTagsEmpty");
        }

        private void InitComponentsTree()
        {
            // The factory carries the shared selection into every server, component and tag item
            // the tree creates.
            var treeFactory = new SelectComponentsTreeItemFactory(_eventAggregator, _logger, _investigationService.GetDataService(), 
                _investigationDialogController, _selectedComponentsDataSource);
            ComponentsTree = new TreeViewModel(_eventAggregator, _investigationService.GetDataService(), _logger, null, treeFactory);
            ComponentsTree.SupportMultiSelection = false;
            // Initialize must come before the loop below, which walks RootServers.
            ComponentsTree.Initialize();
            ServerTreeItemViewModel serverTreeVM;
            
                foreach (var vm in ComponentsTree.RootServers)
                {
                    serverTreeVM = vm as ServerTreeItemViewModel;
                    if (serverTreeVM != null)
                    {
                        // Tag manager updates are turned off for each root server. If TagManager
                        // holds stored tag data for the server's root URL, that tag selection, the
                        // hierarchy setting and the secondary-server setting are applied to it.
                        serverTreeVM.ShouldUpdateTagManager = false;
                        Infrastructers.Data.Tags.ServerWithTags tagData;
                        if (Infrastructers.Data.Tags.TagManager.Instance.TryGetServer(serverTreeVM.ServerKey.RootURL, out tagData))
                        {
                            serverTreeVM.ApplyTagSelection(tagData.Tags, tagData.IsTagHierarchy, false, tagData.ShowSecondaryServers);
                        }
                    }
                }
            

            // Subscribed after the loop, so from then on the tag panel follows whichever server
            // the tree selects.
            ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;
        }

        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs e)
        {
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
        }

        private void SaveComponentsGroup(IEnumerable<Guid> selectetComponents)
        {
            // Saving a group is left entirely to the dialog controller, which receives the
            // currently selected IDs.
            _investigationDialogController.SaveComponentsGroupCommand.Invoke(selectetComponents);
        }

        private void LoadComponentsGroup()
        {
            var selectionGroup = _investigationDialogController.LoadComponentsGroupCommand.Invoke();
            if (selectionGroup == null) //user canceled the operation
                return;
            string str;
            // A group larger than the limit is refused as a whole. For example, with a limit of 20
            // and a group of 25 IDs, the message shows 20 and nothing is loaded.
            if (selectionGroup.Count() > _numberOfAllowedComponentsInSingleInvestigation)
            {
                str = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_MaximumNumberOfComponentsIsExceeded_Msg", "The maximum number of components per investigation ({0}) is exceeded");
                str = string.Format(str, _numberOfAllowedComponentsInSingleInvestigation);
                var msgWindow = new FENROBEX.Client.Infrastructers.View.Dialogs.MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_LoadComponentsGroupCaption", "Load components group"),
                    str, Infrastructers.Enums.MessageWindowButtonType.OK);
                msgWindow.ShowDialog();
                return;
            }

            IEnumerable<Tuple<string, Guid>> serversAndComp;
            // Only when at least one ID is found on the tree are the pairs of root URL and
            // component ID written into the shared selection; otherwise a failure message is shown
            // and the selection is left unchanged.
            if (ValidateSelectionGroup(selectionGroup, out serversAndComp))
            {
                _selectedComponentsDataSource.SetData(serversAndComp, false);
            }
            else
            {
                var msgWindow = new FENROBEX.Client.Infrastructers.View.Dialogs.MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_LoadComponentsGroupCaption", "Load components group"),
                    TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SaveComponentsGroup_FailedToLoadComponentsMsg", "Loaded group contain components that not appear on the tree. Loading failed"), FENROBEX.Client.Infrastructers.Enums.MessageWindowButtonType.OK);
                msgWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Gets all SAs that contain one or more of the selected components from the group file
        /// </summary>
        private bool ValidateSelectionGroup(IEnumerable<Guid> selectedComponents, out IEnumerable<Tuple<string,Guid>> serversAndComp)
        {
            // Becomes true as soon as any one ID is found on any root server; IDs found on no
            // server are simply left out of the pairs.
            bool exist = false;
            serversAndComp = new List<Tuple<string, Guid>>();
            foreach(var vm in ComponentsTree.RootServers)
            {
                var serverVMServer = vm as SelectComponentsServerTreeItemViewModel;
                // Each ID is tested on each root server, so an ID held by two servers yields two
                // pairs, one for each root URL.
                foreach (var el in selectedComponents)
                {
                    if (serverVMServer.IsComponentExists(el))
                    {
                        exist = true;
                        (serversAndComp as List<Tuple<string, Guid>>).Add(new Tuple<string, Guid>(vm.RootServerKey.RootURL, el));
                    }
                }
            }
            return exist;
        }

        #endregion

    }
}
