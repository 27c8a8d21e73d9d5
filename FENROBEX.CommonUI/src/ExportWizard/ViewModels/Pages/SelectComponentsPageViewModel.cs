/*
 * Drives the export-wizard page where the user picks components and tags, keeping its state in
 * ExportWizardDataSource and mostly in its SelectComponentsSelectedItemsDataSource. The
 * constructor builds tag view models from the previously saved tags and shows a
 * ComponentsGroupViewModel wired to SaveComponentsGroup and LoadComponentsGroup. If anything is
 * already selected, it raises a UI update, then calls Initialize to create the dialog controller
 * and the tags-selection view model. SaveData copies the selections, tag order and tree components
 * back into the data source, and CleanUp clears SelectedComponents. Validity is judged from the
 * selection data source in tags mode and from the group workspace otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.CommonUI.ViewModels.Tags;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.Data;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class SelectComponentsPageViewModel : WizardPageBase
    {
        #region Props

        protected ExportWizardDataSource _wizardDataSource;
        /// <summary>
        /// Created in Initialize, so SaveComponentsGroup and LoadComponentsGroup depend on
        /// Initialize having run.
        /// </summary>
        protected WizardDialogController _wizardDialogController;
        protected BaseNamedViewModel _workspace;
        /// <summary>
        /// A HashSet, so tags that TagViewModel equality treats as the same are kept once.
        /// </summary>
        protected HashSet<TagViewModel> tagsVM;

        /// <summary>
        /// No backing field: reads and writes go straight to the data source, so other pages
        /// sharing it see the same tree.
        /// </summary>
        public TreeViewModelCUI ComponentsTree
        {
            get { return _wizardDataSource.ComponentsTree; }
            protected set { _wizardDataSource.ComponentsTree = value; }
        }

        public TagsSelectionViewModelCUI TagsSelectionVM { get; private set; }

        #endregion //Props

        #region Constructor

        /// <summary>
        /// Order matters: tagsVM is filled before the workspace is created because the workspace
        /// receives it, and the UI update is raised only after the workspace exists.
        /// </summary>
        public SelectComponentsPageViewModel(ExportWizardDataSource wizardDataSource, Boolean isInEditMode, Boolean disableMultyselection = false)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ComponentsCaption", "Components"))
        {
            _wizardDataSource = wizardDataSource;
            tagsVM = new HashSet<TagViewModel>();
            foreach (var tagInHierarchy in _wizardDataSource.SelectedTags)
            {
                tagsVM.Add(new TagViewModel(tagInHierarchy.TagHierarchy, tagInHierarchy.TagParameterAndValue, tagInHierarchy.DisplayName, null));
            }

            // show initially the specialized group
            CurrentWorkspace = new ComponentsGroupViewModel(_wizardDataSource.SelectComponentsSelectedItemsDataSource, tagsVM, SaveComponentsGroup, LoadComponentsGroup);

            // The update event is raised only when components or tags are already selected, so a
            // restored selection appears in the UI; an empty selection raises nothing.
            if (_wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedComponents().Count > 0 ||
                _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedTags().Count > 0)
            {
                _wizardDataSource.SelectComponentsSelectedItemsDataSource.RaiseDataSourceUpdateUIEvent();
            }

            // An investigation configuration is treated like edit mode, so its saved tag order is
            // reapplied.
            Initialize(isInEditMode || _wizardDataSource.IsConfFromInvestigation);
        }
        #endregion //Constructor

        /// <summary>
        /// Does the page have valid data.
        /// </summary>
        /// <returns></returns>
        public override Boolean IsValid()
        {
            // In tags mode, one selected item of either kind is enough; for example, 0 components
            // and 2 tags gives true. Otherwise the decision belongs to
            // ComponentsGroupViewModel.HasValidSelection, and any other workspace type gives
            // false.
            if (_wizardDataSource.SelectComponentsSelectedItemsDataSource.DoComponentsSelectionInTagsMode)
            {
                int compCount = _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedComponents().Count;
                int tagsCount = _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedTags().Count;
                if (compCount > 0 || tagsCount > 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                var cgVM = CurrentWorkspace as ComponentsGroupViewModel;
                if (cgVM != null)
                {
                    if (cgVM.HasValidSelection())
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// True when the server has no tag map, the map is empty, or no tags are selected; any
        /// exception, such as a null tree or server, is logged and also reported as empty.
        /// </summary>
        public Boolean IsTagsEmpty
        {
            get
            {
                try
                {
                    TagMap tags = ComponentsTree.SelectedServer.GetServerAvailableTags();
                    RangeObservableCollection<ConfigurationParameterBase> selectedTags = ComponentsTree.SelectedServer.SelectedTags;
                    
                    // Casting to object makes the null check a reference comparison, bypassing any
                    // == operator that TagMap may define.
                    return (object)tags == null || tags.IsEmpty || selectedTags.Count == 0;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
                return true;
            }
        }

        public string TitleCaption { get; private set; }

        public BaseNamedViewModel CurrentWorkspace
        {
            get { return _workspace; }
            // The notification lets the view swap the displayed workspace.
            set
            {
                _workspace = value;
                RaisePropertyChanged("CurrentWorkspace");
            }
        }

        public virtual TreeItemViewModelCUI SelectedItem { get; set; }

        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.SelectedComponents = null;
            }

            base.CleanUp();
        }

        /// <summary>
        /// Requires ComponentsTree.SelectedServer and TagsSelectionVM to be non-null, since both
        /// are dereferenced without checks.
        /// </summary>
        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.DoWorkingInTagsSelectionMode = ComponentsTree.SelectedServer.DisplayTags;
                _wizardDataSource.SelectedComponents = _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedComponents();
                _wizardDataSource.SelectedTags = _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedTags();
                _wizardDataSource.SelectedTagsOrder = TagsSelectionVM.LastSelectedTagsValuesAndComponents;
                // The previous tree-component collection is emptied before the reference is
                // replaced with the server's current selection.
                _wizardDataSource.SelectedTreeComponents.Clear();
                _wizardDataSource.SelectedTreeComponents = ComponentsTree.SelectedServer.GetSelectedComponentsInServer();
            }
        }

        // doInitInEditMode is true when export task is in edit mode or it's from Investigation configuration
        public void Initialize(bool doInitInEditMode)
        {
            // Created outside the try, so the controller exists even if the rest of initialization
            // fails.
            _wizardDialogController = new WizardDialogController();

            try
            {
                TitleCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_SelectComponents", "Select components");

                if (doInitInEditMode)
                {
                    // shift selection in collection to be same as last save selection
                    var q = _wizardDataSource.SelectComponentsSelectedItemsDataSource.GetSelectedTags();
                    _wizardDataSource.SelectComponentsSelectedItemsDataSource.TagSelectionMap = _wizardDataSource.SelectedTagsOrder;
                    _wizardDataSource.SelectComponentsSelectedItemsDataSource.SetTagsData(q);
                }

                // panel shows initially empty because of the order of initializing, therefore explicitly set SelectedTags here
                TagsSelectionVM = new TagsSelectionViewModelCUI(_wizardDataSource.SelectComponentsSelectedItemsDataSource);
                // Without a tree, TagsSelectionVM exists but has no server, no saved order and no
                // change handler, so IsTagsEmpty is never re-raised.
                if (ComponentsTree != null)
                {
                    TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
                    // The last and initial selections both start from the same saved order.
                    TagsSelectionVM.LastSelectedTagsValuesAndComponents = _wizardDataSource.SelectedTagsOrder;
                    TagsSelectionVM.InitSelectedTagsValuesAndComponents = _wizardDataSource.SelectedTagsOrder;
                    TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each component is offered to every root server, giving components × servers calls; a
        /// root server that is not a SelectComponentsServerTreeItemViewModelCUI makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void SelectComponentsInTree(IEnumerable<ComponentMeasurementPoint> componentsKeys)
        {
            if (ComponentsTree != null)
            {
                foreach (ComponentMeasurementPoint cmp in componentsKeys)
                {
                    foreach (var server in ComponentsTree.RootServers)
                    {
                        ((SelectComponentsServerTreeItemViewModelCUI)server).MarkComonentAsSelected(cmp);
                    }
                }
            }
        }

        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            // IsTagsEmpty is computed, so bindings re-read it only after this notification.
            RaisePropertyChanged("IsTagsEmpty");
        }

        public void SaveComponentsGroup(IEnumerable<SelectedComponent> selectedComponents, List<ConfigurationParameterBase> tagsOrder, List<TagViewModel> selectedTags)
        {
            _wizardDialogController.SaveComponentsGroup(selectedComponents, tagsOrder, selectedTags);
        }

        public void LoadComponentsGroup()
        {
            // A null result leaves the data source unchanged.
            TaskSelectedComponentsAndTags newSelectedComponentsAndTags = _wizardDialogController.LoadComponentsAndTagsGroup();

            if (newSelectedComponentsAndTags == null)
                return;

            // The request is stored first because AddSelectedComponentsFromDataSource works from
            // the data source rather than from a parameter.
            _wizardDataSource.RequestedSelectedComponentsAndTags = newSelectedComponentsAndTags;
            _wizardDataSource.AddSelectedComponentsFromDataSource();
        }

        /// <summary>
        /// Returns false as soon as a selected component is not found on its own root server;
        /// components whose RootServerKey matches no root server are not checked. For example, if
        /// server A holds X and Y, the selection {A:X, A:Z} fails on Z.
        /// </summary>
        private Boolean ValidateSelectionGroup(IEnumerable<SelectedComponent> selectedComponents)
        {
            Boolean hasNotSelectedComponents = false;
            foreach (SelectComponentsServerTreeItemViewModelCUI rootServerVM in ComponentsTree.RootServers)
            {
                var selectedComponentsFromThisSession = selectedComponents.Where(cmp => cmp.RootServerKey.Equals(rootServerVM.RootServerKey)).Select(cmp => cmp.ComponentCompositeKey).ToList();
                foreach (ComponentMeasurementPoint cmp in selectedComponentsFromThisSession)
                {
                    if (!rootServerVM.IsComponentExists(cmp))
                    {
                        hasNotSelectedComponents = true;
                        // This break ends only the inner loop; the flag check below then stops the
                        // outer loop.
                        break;
                    }
                }

                if (hasNotSelectedComponents)
                    break;
            }

            return !hasNotSelectedComponents;
        }
    }
}
