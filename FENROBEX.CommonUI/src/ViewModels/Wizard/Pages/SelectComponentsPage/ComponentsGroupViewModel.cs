/*
 * Keeps the page's panel of chosen components and tags in step with a shared selection data
 * source. The constructor seeds a composite-key dictionary and a bound list from the source, then
 * subscribes to its component, tag and tags-mode events. The handlers apply additions and removals
 * made elsewhere and skip those marked Workspace. Removals started here, through
 * ClearAllComponents or the unselect callbacks given to each item, update the local collections
 * first and then report to the source as Workspace. Load and save are delegated to the caller's
 * actions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Practices.Prism.Commands;

using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{

    public class ComponentsGroupViewModel : BaseNamedViewModel
    {
        /// <summary>
        /// Shared selection source; its three events are subscribed in the constructor, and
        /// removals made on this panel are reported back to it.
        /// </summary>
        private readonly SelectComponentsSelectedItemsDataSource _dataSource;
        private readonly Action<IEnumerable<Data.SelectedComponent>, List<ConfigurationParameterBase>, List<TagViewModel>> _saveComponentsGroupCommand;
        private readonly Action _loadComponentsGroupCommand;
        
        /// <summary>
        /// Lookup by composite key, used to find and remove components; SelectedComponents is the
        /// bound list the view shows, rebuilt from this dictionary whenever the event handler adds
        /// a component.
        /// </summary>
        private Dictionary<ComponentMeasurementPoint, ComponentWithFeederViewModel> _selectedComponents;
        public ObservableCollection<ComponentWithFeederViewModel> SelectedComponents { get; private set; }

        /// <summary>
        /// The same set instance the caller passed in, so adding or removing tags here also changes
        /// the caller's set; SelectedTags is a separate bound copy kept alongside it.
        /// </summary>
        private HashSet<TagViewModel> _selectedTags;
        public ObservableCollection<TagViewModel> SelectedTags { get; private set; }

        /// <summary>
        /// Set by the tags-mode event handler; the auto-property raises no notification itself, so
        /// the handler raises it.
        /// </summary>
        public bool DoWorkingInTagsMode { get; set; }

        public DelegateCommand LoadComponentsGroupCommand { get; private set; }
        public DelegateCommand SaveComponentsGroupCommand { get; private set; }
        public DelegateCommand ClearAllComponentsCommand { get; private set; }
        public ComponentsGroupViewModel(SelectComponentsSelectedItemsDataSource dataSource, HashSet<TagViewModel> selectedTags, Action<IEnumerable<Data.SelectedComponent>, List<ConfigurationParameterBase>, List<TagViewModel>> saveComponentsGroupCommand, Action loadComponentsGroupCommand)
            : base("")
        {
            _dataSource = dataSource;
            _dataSource.ComponentsSelectionChanged += SelectUnselectComponentsHandler;
            _dataSource.TagsSelectionChanged += SelectUnselectTagsHandler;
            _dataSource.WorkingInTagsModeStateChanged += WorkingInTagsModeChangedEventHandler;

            _saveComponentsGroupCommand = saveComponentsGroupCommand;
            _loadComponentsGroupCommand = loadComponentsGroupCommand;

            _selectedComponents = new Dictionary<ComponentMeasurementPoint, ComponentWithFeederViewModel>();
            SelectedComponents = new ObservableCollection<ComponentWithFeederViewModel>();

            // Each component from the source gets a view model wired to UnselectComponent; the
            // dictionary keeps the first view model per composite key, while each one is appended
            // to the bound list.
            foreach (Data.SelectedComponent selectComponent in dataSource.GetSelectedComponents())
            {
                ComponentWithFeederViewModel selComp = new ComponentWithFeederViewModel(selectComponent.ParentServerKey,selectComponent.RootServerKey, selectComponent.ComponentID, selectComponent.DisplayName, selectComponent.FeederID, selectComponent.UnitType, UnselectComponent);
                if (!_selectedComponents.ContainsKey(selComp.CompCompositeKey))
                {
                    _selectedComponents[selComp.CompCompositeKey] = selComp;
                }
                SelectedComponents.Add(selComp);
            }

            // Kept by reference, not copied, so later changes here are visible to whoever supplied
            // the set.
            _selectedTags = selectedTags;
            SelectedTags = new ObservableCollection<TagViewModel>(selectedTags);

            LoadComponentsGroupCommand = new DelegateCommand(() => {LoadComponentsGroup(); });
            SaveComponentsGroupCommand = new DelegateCommand(() => { SaveComponentsGroup(); });
            ClearAllComponentsCommand = new DelegateCommand(() => { ClearAllComponents(); });
        }

        /// <summary>
        /// Only components count; a selection made of tags alone is not valid.
        /// </summary>
        public virtual bool HasValidSelection()
        {
            return SelectedComponents.Count > 0;
        }

        private void LoadComponentsGroup()
        {
            _loadComponentsGroupCommand();
        }

        private void SaveComponentsGroup()
        {
            // Plain records are rebuilt from the bound list rather than the dictionary, so the
            // saved order is the order shown on screen.
            List<Data.SelectedComponent> selectedComponents = new List<Data.SelectedComponent>();
            foreach (ComponentWithFeederViewModel component in SelectedComponents)
            {
                selectedComponents.Add(new Data.SelectedComponent(component.ParentServerKey, component.RootServerKey, component.CompID, component.DisplayName, component.FeederID, component.UnitType));
            }

            List<ConfigurationParameterBase> tagParameters = new List<ConfigurationParameterBase>();
            // Tag parameters come only from the first tag's hierarchy, and the full tag list goes
            // in the third argument; with no tags the parameter list is empty.
            if (SelectedTags != null && SelectedTags.Count > 0)
            {
                foreach (var tagParameterAndValue in SelectedTags.First().TagHierarchy)
                {
                    tagParameters.Add(tagParameterAndValue.ConfigurationParameter);
                }
            }

            _saveComponentsGroupCommand(selectedComponents, tagParameters, SelectedTags.ToList());
        }

        protected virtual void ClearAllComponents()
        {
            // Keys are copied first because the loop removes entries from the dictionary while
            // walking them.
            List<ComponentMeasurementPoint> compCompositeIdsToClear = new List<ComponentMeasurementPoint>(_selectedComponents.Keys);
            List<Data.SelectedComponent> compsToClear = new List<Data.SelectedComponent>();
            foreach (var compCompositeId in compCompositeIdsToClear)
            {
                ComponentWithFeederViewModel selComp = null;
                if (_selectedComponents.TryGetValue(compCompositeId, out selComp))
                {
                    _selectedComponents.Remove(compCompositeId);
                    SelectedComponents.Remove(selComp);
                    // Each cleared component is reported with its add flag false and source type
                    // Workspace, so this view model's own component handler returns without
                    // reprocessing it if the source raises it back.
                    compsToClear.Add(new Data.SelectedComponent(selComp.ParentServerKey, selComp.RootServerKey, compCompositeId.SelectedCompID, selComp.DisplayName, selComp.FeederID, selComp.UnitType, false));
                    _dataSource.SelectUnselectComponents(compsToClear, SelectComponentsSourceType.Workspace);
                }
            }
        }





        private void WorkingInTagsModeChangedEventHandler(object sender, TreeItems.WorkingInTagsModeStateChangedEventArgs args)
        {
            // Null arguments leave the current mode unchanged.
            if (args == null)
            {
                return;
            }

            DoWorkingInTagsMode = args.DoWorkingInTagsMode;
            RaisePropertyChanged("DoWorkingInTagsMode");
        }

        /// <summary>
        /// Events marked Workspace came from this panel and are already applied locally. Entries
        /// whose add/remove flag is null are skipped. IsComponenSelectionChanges is set on the
        /// source before the loop, even if no entry changes anything.
        /// </summary>
        protected virtual void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            if (args.SourceType == SelectComponentsSourceType.Workspace)
            {
                return;
            }
            ComponentWithFeederViewModel selComp = null;
            _dataSource.IsComponenSelectionChanges = true;
            foreach (var comp in args.CompsIDsWithValues)
            {
                if (comp.DoAddComponentOrRemove != null)
                {
                    if ((bool)comp.DoAddComponentOrRemove== true)
                    {
                        
                        selComp = new ComponentWithFeederViewModel(comp.ParentServerKey, comp.RootServerKey, comp.ComponentID, comp.DisplayName, comp.FeederID, comp.UnitType, UnselectComponent);
                        // An existing key keeps its first view model; the newly built one is
                        // dropped.
                        if (!_selectedComponents.ContainsKey(selComp.CompCompositeKey))
                        {
                            _selectedComponents[selComp.CompCompositeKey] = selComp;
                        }
                       
                        // The bound list is cleared and refilled after each addition, so it shows
                        // one entry per key in the dictionary's enumeration order.
                        this.SelectedComponents.Clear();

                        foreach (KeyValuePair<ComponentMeasurementPoint, ComponentWithFeederViewModel> kvp in _selectedComponents)
                        {
                            this.SelectedComponents.Add( kvp.Value);
                        }
                    }
                    else
                    {
                     // The match is found with Equals against the event's composite key and
                     // removed only after the loop, because removing from the dictionary inside
                     // the foreach over its Keys would throw.
                     bool remove = false;
                        foreach (ComponentMeasurementPoint compCompositeid in _selectedComponents.Keys)
                        {
                            if (compCompositeid.Equals(comp.ComponentCompositeKey))
                            {
                                selComp = _selectedComponents[compCompositeid];
                                remove = true;
                            }
                        }
                        if (remove)
                        {
                            _selectedComponents.Remove(selComp.CompCompositeKey);
                            this.SelectedComponents.Remove(selComp);
                        }
                    }



                }
            }
        }

        private void SelectUnselectTagsHandler(object sender, TreeItems.TagsSelectionChangedEventArgs args)
        {
            // Same source filter as the component handler; entries whose add/remove flag is null
            // are skipped below.
            if (args.SourceType == SelectComponentsSourceType.Workspace)
            {
                return;
            }

            TagViewModel selectedTag = null;
            foreach (Data.SelectedTag tag in args.TagsIDsWithValues)
            {
                if (tag.DoAddTagOrRemove != null)
                {
                    if ((bool)tag.DoAddTagOrRemove == true)
                    {
                        bool isNewTagToDisplay = true;
                        // Adding a tag first drops any selected tag on the same branch, whether
                        // its ancestor, a descendant or the same tag, so one branch is represented
                        // by one tag at a time.
                        this.RemoveChildTagsBeforeAddingTag(tag);

                        selectedTag = new TagViewModel(tag.TagHierarchy, tag.TagParameterAndValue, tag.DisplayName, UnselectTag);

                        // An existing tag counts as a duplicate when every parameter in its
                        // hierarchy appears in the new tag's hierarchy and the leaf values are
                        // Equal; then the new view model is not added.
                        foreach (TagViewModel alreadyExistTag in _selectedTags)
                        {
                            bool isParentTagSame = true;
                            foreach (var tagParameter in alreadyExistTag.TagHierarchy)
                            {
                                if (!selectedTag.TagHierarchy.Contains(tagParameter))
                                {
                                    isParentTagSame = false;
                                }
                            }


                            if (alreadyExistTag.TagParamAndValue.Equals(selectedTag.TagParamAndValue) && isParentTagSame)
                            {
                                isNewTagToDisplay = false;
                            }
                        }

                        if (isNewTagToDisplay)
                        {
                            _selectedTags.Add(selectedTag);
                        }

                        // The bound list is refilled from the set, in the set's enumeration order.
                        this.SelectedTags.Clear();
                        foreach (TagViewModel _tag in _selectedTags)
                        {
                            this.SelectedTags.Add(_tag);
                        }
                    }
                    else
                    {
                        selectedTag = null;
                        // Removal uses the same match rule against the event's hierarchy and stops
                        // at the first match.
                        foreach (TagViewModel alreadyExistTag in _selectedTags)
                        {
                            bool isParentTagSame = true;
                            foreach (var tagParameter in alreadyExistTag.TagHierarchy)
                            {
                                if (!tag.TagHierarchy.Contains(tagParameter))
                                {
                                    isParentTagSame = false;
                                }
                            }


                            if (alreadyExistTag.TagParamAndValue.Equals(tag.TagParameterAndValue) && isParentTagSame)
                            {
                                selectedTag = alreadyExistTag;
                                break;
                            }
                        }
                        if (selectedTag != null)
                        {
                            _selectedTags.Remove(selectedTag);
                            this.SelectedTags.Remove(selectedTag);
                        }
                    }
                }
            }
        }

        private void RemoveChildTagsBeforeAddingTag(Data.SelectedTag tagIDWithValue)
        {
            // Matches are collected first because removing from the HashSet while enumerating it
            // would throw.
            var tagToRemove = new List<TagViewModel>();
            foreach (var tag in _selectedTags)
            {
                if (IsTagsInTheSameHierarchyInTree(tagIDWithValue, tag))
                {
                    tagToRemove.Add(tag);
                }
            }

            foreach (var tag in tagToRemove)
            {
                _selectedTags.Remove(tag);
                this.SelectedTags.Remove(tag);
            }
        }

        /// <summary>
        /// Compares the shared prefix of both hierarchies with !=, then decides by depth. Example:
        /// first has hierarchy [A] and leaf B; second has hierarchy [A, B] and leaf C. The prefix
        /// of length 1 matches, second is deeper, and first's leaf B equals second.TagHierarchy[1],
        /// so the result is true: C lies under B. At equal depth only equal leaves match.
        /// </summary>
        private bool IsTagsInTheSameHierarchyInTree(Data.SelectedTag firstTag, TagViewModel secondTag)
        {
            var minLenght = Math.Min(firstTag.TagHierarchy.Count, secondTag.TagHierarchy.Count);

            for (int i = 0; i < minLenght; i++)
            {
                var firstParam = firstTag.TagHierarchy[i];
                var secondParam = secondTag.TagHierarchy[i];

                if (firstParam != secondParam)
                {
                    return false;
                }
            }

            if (firstTag.TagHierarchy.Count == secondTag.TagHierarchy.Count)
            {
                if (secondTag.TagParamAndValue == firstTag.TagParameterAndValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // First is deeper: second is on the branch when its leaf is the next element of
            // first's hierarchy after the shared prefix, that is, an ancestor of first.
            if (firstTag.TagHierarchy.Count > secondTag.TagHierarchy.Count)
            {
                if (secondTag.TagParamAndValue == firstTag.TagHierarchy[minLenght])
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Second is deeper: the mirror case, true when first's leaf is the element of second's
            // hierarchy just after the prefix.
            if (firstTag.TagParameterAndValue == secondTag.TagHierarchy[minLenght])
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Callback handed to each component view model; unknown keys are ignored. The removal is
        /// reported with flag false under Workspace, so this view model's own handler skips it.
        /// </summary>
        private void UnselectComponent(ComponentMeasurementPoint compCompositeID)
        {
            ComponentWithFeederViewModel selComp = null;
            if (_selectedComponents.TryGetValue(compCompositeID, out selComp))
            {
                _selectedComponents.Remove(compCompositeID);
                this.SelectedComponents.Remove(selComp);
                var comp = new List<Data.SelectedComponent>();
                Data.SelectedComponent selectedComp = new Data.SelectedComponent(selComp.ParentServerKey, selComp.RootServerKey, compCompositeID.SelectedCompID, selComp.DisplayName, selComp.FeederID, selComp.UnitType, false);
                comp.Add(selectedComp);
                _dataSource.SelectUnselectComponents(comp, SelectComponentsSourceType.Workspace);
            }
        }

        /// <summary>
        /// Callback handed to each tag view model. Both values are compared with ==, which for the
        /// List hierarchy is reference equality, so only a tag holding that same list instance
        /// matches; the loop does not break, so the last match wins.
        /// </summary>
        private void UnselectTag(List<ConfigurationParameterAndValue> tagHierarchy, ConfigurationParameterAndValue tag)
        {
            TagViewModel selectedTag = null;
            foreach (TagViewModel alreadyExistTag in _selectedTags)
            {
                if ((alreadyExistTag.TagParamAndValue == tag) && (alreadyExistTag.TagHierarchy == tagHierarchy))
                {
                    selectedTag = alreadyExistTag;
                }
            }

            if (selectedTag != null)
            {
                _selectedTags.Remove(selectedTag);
                this.SelectedTags.Remove(selectedTag);
                var comp = new List<Data.SelectedTag>();
                Data.SelectedTag selectedTagComp = new Data.SelectedTag(selectedTag.DisplayName, selectedTag.TagParamAndValue, selectedTag.TagHierarchy, false);
                comp.Add(selectedTagComp);
                _dataSource.SelectUnselectTags(comp, SelectComponentsSourceType.Workspace);

            }
        }

    }
}
