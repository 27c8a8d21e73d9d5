/*
 * The wizard page where templates are chosen for the feeders of the components picked earlier.
 * Init builds a multi-select component tree over the previously selected servers, restricted to
 * the selected components. It wires tree selection changes into a SelectTemplateViewModel
 * workspace and preselects the first component of the selected server. IsValid requires the
 * workspace selection to be non-empty and at least one selected feeder in the tree, directly under
 * a server or nested under tags, to have an entry in the workspace's component-and-feeder template
 * map. SaveData copies that map and the selected feeder ids into the shared
 * AddInvestigationDataSource, and CleanUp clears the map again.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectTemplatePageViewModel : WizardPageBase
    {
        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly IInvestigationService _investigationService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;

        /// <summary>
        /// This data source is shared across the wizard. It supplies the selected components and
        /// servers, and it receives the saved map and feeder ids.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;

        public TreeViewModel ComponentsTree { get; private set; }
        public Infrastructers.ViewModels.Tags.TagsSelectionViewModel TagsSelectionVM { get; private set; }

        public SelectTemplateViewModel CurrentWorkspace { get; private set; }

        public SelectTemplatePageViewModel(AddInvestigationDataSource addInvestigationDataSource,
            IEventAggregator eventAggregator,
            IInvestigationService investigationService,
            ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController) : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectTemplatesCaption", "Templates"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            _investigationService = investigationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationDialogController = investigationDialogController;

            // The page is fully built when construction returns, so the tree and workspace exist
            // before any binding reads them.
            Init();
        }

        public void Init()
        {
            // The tree must exist first, because the tags view, the workspace wiring and the
            // preselection below all read ComponentsTree.
            InitComponentsTree();
            TagsSelectionVM = new Infrastructers.ViewModels.Tags.TagsSelectionViewModel();
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
            TagsSelectionVM.ShowTagsSettings = false;
            CurrentWorkspace = new SelectTemplateViewModel(_eventAggregator, _investigationService, _logger, _investigationDialogController, _addInvestigationDataSource);
            // Every selection change in the tree now reaches the workspace. The preselection below
            // therefore already notifies it.
            ComponentsTree.SelectionChanged += CurrentWorkspace.OnComponentsTreeSelectionChanged;
            if (ComponentsTree.SelectedServer != null)
            {
                var compIds = ComponentsTree.SelectedServer.GetServerAllComponentsIDs();
                if (compIds != null && compIds.Count() > 0)
                    ComponentsTree.SelectComponentsFromViewModelSide(ComponentsTree.SelectedServer.ServerKey, new List<Guid>() { compIds.First() });
            }
        }

        public override bool IsValid()
        {
            // The workspace must hold a selection, and the tree loop below must find a matching
            // feeder. Both are needed.
            bool result = !CurrentWorkspace.IsSelectionEmpty;
            bool succes = false;
            var selectionMap = CurrentWorkspace.GetSelectedComponentToTemplateMap();
            // Only direct children of SelectTemplatesServerTreeItemViewModel roots are checked
            // here. Tag children are searched recursively through CheckIfTagNodeIsValid.
            foreach (var item in ComponentsTree.RootServers)
            {
                if (item is SelectTemplatesServerTreeItemViewModel && !succes)
                {
                    foreach (var compVM in item.Children)
                    {
                        if (compVM is SelectTemplatesComponentTreeItemViewModel)
                        {
                            var comp = compVM as SelectTemplatesComponentTreeItemViewModel;
                            if (comp.SelectedFeeders != null)
                            {
                                foreach (var feeder in comp.SelectedFeeders)
                                {
                                    // The lookup is by component key and feeder id, and Tuple
                                    // equality compares the values. For example, a component G
                                    // with SelectedFeeders {1, 3} matches a map key of (G, 3).
                                    if (!succes && selectionMap.ContainsKey(new Tuple<Guid, uint>(comp.ComponentKey, feeder)))
                                    {
                                        succes = true;
                                        // This exits only the feeder loop. The remaining children
                                        // are still visited, but with succes set they cannot
                                        // change the result.
                                        break;
                                    }
                                }
                            }
                        }
                        else if (compVM is SelectTemplatesTagTreeItemViewModel)
                        {
                            var tagVM = compVM as SelectTemplatesTagTreeItemViewModel;
                            if (CheckIfTagNodeIsValid(tagVM, selectionMap))
                            {
                                succes = true;
                                // This leaves the children loop, and the !succes check then skips
                                // the remaining servers.
                                break;
                            }
                        }
                    }
                }
            }

            return result && succes;
        }

        /// <summary>
        /// This searches a tag subtree depth first and returns true at the first component whose
        /// selected feeder has a template entry. A nested tag that fails does not end the search.
        /// Any child that is neither a tag nor a component returns false immediately, and its later
        /// siblings are not examined.
        /// </summary>
        private bool CheckIfTagNodeIsValid(SelectTemplatesTagTreeItemViewModel tag, Dictionary<Tuple<Guid, uint>, List<FENROBEX.CommonUI.Template.TemplateBase>> compToTemplate)
        {
            // A null tag, a tag with null children or a tag with no children counts as invalid.
            if (tag != null && tag.Children != null && tag.Children.Count > 0)
            {
                foreach (var child in tag.Children)
                {
                    if(child is SelectTemplatesTagTreeItemViewModel)
                    {
                        if (CheckIfTagNodeIsValid(child as SelectTemplatesTagTreeItemViewModel, compToTemplate))
                        {
                            return true;
                        }
                    }
                    else if(child is SelectTemplatesComponentTreeItemViewModel)
                    {
                        var comp = child as SelectTemplatesComponentTreeItemViewModel;
                        if(comp != null && comp.SelectedFeeders != null)
                        {
                            foreach(var feeder in comp.SelectedFeeders)
                            {
                                if(compToTemplate.ContainsKey(new Tuple<Guid, uint>(comp.ComponentKey, feeder)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public override void CleanUp()
        {
            if (_addInvestigationDataSource != null)
            {
                // The map is dropped so no template choice from this page stays in the shared data
                // source after cleanup.
                _addInvestigationDataSource.SelectedComponentToTemplateMap = null;
            }

            if (ComponentsTree != null)
            {
                ComponentsTree.CleanUp();
            }

            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_addInvestigationDataSource != null)
            {
                // The map is taken from the workspace at save time, replacing any earlier one.
                _addInvestigationDataSource.SelectedComponentToTemplateMap = CurrentWorkspace.GetSelectedComponentToTemplateMap();

                foreach (var item in ComponentsTree.RootServers)
                {
                    if (item is SelectTemplatesServerTreeItemViewModel)
                    {
                        foreach (var compVm in item.Children)
                        {
                            if (compVm is SelectTemplatesComponentTreeItemViewModel)
                            {
                                var comp = compVm as SelectTemplatesComponentTreeItemViewModel;
                                // Only components with at least one selected feeder are written.
                                // For the others, any entry already in SelectedComponentFeederIds
                                // is left as it is.
                                if (comp.SelectedFeeders.Count > 0)
                                {
                                    // A new HashSet copies the feeders, so later changes in the
                                    // tree do not alter the saved set. Duplicate feeder ids
                                    // collapse into one.
                                    _addInvestigationDataSource.SelectedComponentFeederIds[comp.ComponentKey] = new HashSet<uint>(comp.SelectedFeeders);
                                }
                            }
                            else if (compVm is SelectTemplatesTagTreeItemViewModel)
                            {
                                SaveSelectedFeedersUnderTagItem(compVm as SelectTemplatesTagTreeItemViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This walks a tag subtree recursively and records, for each component with selected
        /// feeders, a copy of its feeder set under its component key. Deeper tags are handled by
        /// recursion.
        /// </summary>
        public void SaveSelectedFeedersUnderTagItem(SelectTemplatesTagTreeItemViewModel tagVM)
        {
            if (tagVM != null && tagVM.Children != null)
            {
                foreach (var child in tagVM.Children)
                {
                    if (child is SelectTemplatesTagTreeItemViewModel)
                    {
                        SaveSelectedFeedersUnderTagItem(child as SelectTemplatesTagTreeItemViewModel);
                    }
                    else if (child is SelectTemplatesComponentTreeItemViewModel)
                    {
                        var comp = child as SelectTemplatesComponentTreeItemViewModel;
                        if (comp != null && comp.SelectedFeeders != null && comp.SelectedFeeders.Count > 0)
                        {
                            _addInvestigationDataSource.SelectedComponentFeederIds[comp.ComponentKey] = new HashSet<uint>(comp.SelectedFeeders);
                        }
                    }
                }
            }
        }

        private void InitComponentsTree()
        {
            try
            {
                // The data source wraps the components chosen earlier in the wizard. It is passed
                // to the factory so only those components appear in the tree.
                SelectedComponentsDataSource componentsDataSource = new SelectedComponentsDataSource(_addInvestigationDataSource.SelectedComponents, false);

                SelectTemplatesTreeItemFactory treeItemFactory = new SelectTemplatesTreeItemFactory(_eventAggregator, _logger, _investigationService.GetDataService(), _investigationDialogController, componentsDataSource);

                ComponentsTree = new TreeViewModel(_eventAggregator, _investigationService.GetDataService(), _logger, null, treeItemFactory);
                // Multi-selection is turned on, so several components, and their feeders, can be
                // chosen at the same time.
                ComponentsTree.SupportMultiSelection = true;

                IEnumerable<string> selectedServers = _addInvestigationDataSource.GetSelectedServersURLs();
                IDataService dataService = _investigationService.GetDataService();

                // One root node is added for each selected server URL, resolved to its root server
                // through the data service.
                foreach (var rootURL in selectedServers)
                {
                    var server = dataService.GetRootServerByURL(rootURL);
                    ComponentsTree.AddRootServer(server.GetServerCompositeKey(), null);
                }
            }
            catch
            {

            }
        }
    }
}
