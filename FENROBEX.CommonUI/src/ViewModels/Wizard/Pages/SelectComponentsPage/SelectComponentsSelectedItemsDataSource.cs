/*
 * Holds the current sets of selected components and selected tags for the component-selection
 * page, applies add and remove requests to them, and reports every change through three events so
 * listening views can update. Tree items ask TestAndAddComponentSelection or
 * TestAndAddTagSelection whether they should appear checked, and SelectUnselectComponents and
 * SelectUnselectTags apply user changes. SetData and SetTagsData replace a whole set, announcing
 * the old contents as removed before the new ones as added. RaiseDataSourceUpdateUIEvent replays
 * the mode and both full sets. A tag is identified by its parameter-and-value together with its
 * hierarchy, the list of ancestor tag values from nearest parent upward.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using System.Collections.Generic;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using System.Linq;
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Configurations.Tag;
using System.Windows;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    public class SelectComponentsSelectedItemsDataSource 
    {
        #region Members
        
        /// <summary>
        /// Membership tests throughout rely on SelectedComponent's own equality; duplicates passed
        /// in collapse into one entry.
        /// </summary>
        private HashSet<SelectedComponent> _selectedComponents;

        private HashSet<SelectedTag> _selectedTags;

        private bool _doComponentsSelectionInTagsMode;

        #endregion Members

        #region Properties

        public bool IsComponenSelectionChanges { get; set; }

        public bool IsSelectionLimited { get; set; }

        public int MaximumComponentsInSelection { get; set; }

        /// <summary>
        /// The setter raises WorkingInTagsModeStateChanged on every assignment, even when the value
        /// does not change.
        /// </summary>
        public bool DoComponentsSelectionInTagsMode 
        { 
            get => _doComponentsSelectionInTagsMode; 
            set
            {
                _doComponentsSelectionInTagsMode = value;

                WorkingInTagsModeStateChangedEventArgs args = new(_doComponentsSelectionInTagsMode);
                RaiseWorkingInTagsModeStateChangedEvent(args);
            }
        }

        private SortedTagMap _tagSelectionMap;

        public SortedTagMap TagSelectionMap 
        {
            get => _tagSelectionMap; 
            // Replacing the map deselects every currently selected tag: each is flagged for
            // removal, and SelectUnselectTags removes them all and raises one event listing them.
            // A copy is passed because SelectUnselectTags removes from _selectedTags, which would
            // break enumeration if the set itself were being iterated.
            set
            {
                _tagSelectionMap = value;

                foreach (SelectedTag item in _selectedTags)
                {
                    item.DoAddTagOrRemove= false;
                }
                
                var tags=new HashSet<SelectedTag>(_selectedTags);
                
                SelectUnselectTags(tags, SelectComponentsSourceType.DataSource);
            }
        }

        #endregion
        #region Events

        public event EventHandler<ComponentsSelectionChangedEventArgs> ComponentsSelectionChanged;

        public event EventHandler<TagsSelectionChangedEventArgs> TagsSelectionChanged;

        public event EventHandler<WorkingInTagsModeStateChangedEventArgs> WorkingInTagsModeStateChanged;

        #endregion Events
        #region Methods

        /// <summary>
        /// Null arguments give empty sets. The HashSet constructors copy the sequences, so later
        /// changes to the caller's collections do not reach this object. The cap defaults to 1 but
        /// only applies once IsSelectionLimited is set.
        /// </summary>
        public SelectComponentsSelectedItemsDataSource(IEnumerable<SelectedComponent> selectedComponents, IEnumerable<SelectedTag> selectedTags)
        {
            if (selectedComponents != null)
            {
                _selectedComponents = new HashSet<SelectedComponent>(selectedComponents);
            }
            else
            {
                _selectedComponents = new HashSet<SelectedComponent>();
            }

            if (selectedTags != null)
            {
                _selectedTags = new HashSet<SelectedTag>(selectedTags);
            }
            else
            {
                _selectedTags = new HashSet<SelectedTag>();
            }

            MaximumComponentsInSelection = 1;
        }

        /// <summary>
        /// True only when limiting is on and the count exactly equals the cap. For example, with a
        /// cap of 2 and two components selected, this returns true.
        /// </summary>
        internal bool IsMaxNumberOfComponentsSelected()
        {
            return IsSelectionLimited && this._selectedComponents.Count == MaximumComponentsInSelection;
        }

        internal List<TreeItemViewModelCUI> GetSelectrdComponetsTreeItems()
        {
            return _selectedComponents.Select(c => c.TreeItem).ToList();
        }

        /// <summary>
        /// Linear scan comparing each entry's ComponentCompositeKey with Equals; an empty set
        /// returns false.
        /// </summary>
        public bool IsComponentInSelection(ComponentMeasurementPoint compID)
        {
            foreach (SelectedComponent item in _selectedComponents)
            {
                if (item.ComponentCompositeKey.Equals(compID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on the ConfigurationParameter alone using ==, so the tag's value and hierarchy
        /// are ignored here.
        /// </summary>
        public bool IsTagInSelection(ConfigurationParameterBase tagParam)
        {
            foreach (SelectedTag item in _selectedTags)
            {
                if (item.TagParameterAndValue.ConfigurationParameter == tagParam)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both getters return copies, so callers cannot alter the internal sets.
        /// </summary>
        public HashSet<SelectedComponent> GetSelectedComponents()
        {
            return new HashSet<SelectedComponent>(_selectedComponents);
        }

        public HashSet<SelectedTag> GetSelectedTags()
        {
            return new HashSet<SelectedTag>(_selectedTags);
        }

        /// <summary>
        /// Builds candidate entries for the tree item and checks the item if any candidate is
        /// already selected. A single-feeder item yields one candidate. A multi-feeder item yields
        /// one candidate per feeder child, and each matching feeder child is checked directly. Any
        /// other item type yields no candidates and nothing happens.
        /// </summary>
        public void TestAndAddComponentSelection(SelectComponentsComponentTreeItemViewModelCUI compTreeVM, SelectComponentsSourceType sourceType)
        {
            List<SelectedComponent> comp = new ();

            if (compTreeVM is SelectComponentsSingleFeederComponentTreeItemViewModelCUI compFeederVm)
            {
                // Candidates carry no display name and a null add/remove flag.
                SelectedComponent selComp = new SelectedComponent(compFeederVm.ParentServerKey, compFeederVm.RootServerKey, compFeederVm.ComponentKey, null, compFeederVm.FeederID, compFeederVm.UnitType, null);

                comp.Add(selComp);
            }
            else if (compTreeVM is SelectComponentsMultiFeedersComponentTreeItemViewModelCUI compMultiFeedersVm)
            {
                foreach (TreeItemViewModelCUI item in compMultiFeedersVm.Children)
                {
                    if (item is SelectComponentsComponentFeederTreeItemViewModelCUI feeder)
                    {
                        SelectedComponent selComp = new SelectedComponent(compMultiFeedersVm.ParentServerKey, compMultiFeedersVm.RootServerKey, compMultiFeedersVm.ComponentKey, null, feeder.FeederID, feeder.UnitType, null);

                        comp.Add(selComp);

                        if (_selectedComponents.Contains(selComp))
                        {
                            // The feeder child is checked through its normal IsSelected setter,
                            // unlike the parent below.
                            feeder.IsSelected = true;
                        }
                    }
                }
            }

            // For a multi-feeder item, one selected feeder is enough to check the parent, and each
            // further match repeats the call.
            foreach (var item in comp)
            {
                if (_selectedComponents.Contains(item))
                {
                    // Marks the tree item checked through the setter that does not raise its
                    // component checked-changed event.
                    compTreeVM.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(true);

                    List<SelectedComponent> selectedComponents = new List<SelectedComponent>();

                    // The event is raised only when the candidate carries a display name.
                    if (item.DisplayName != null)
                    {
                        selectedComponents.Add(new SelectedComponent(item.ParentServerKey, item.RootServerKey, item.ComponentID, item.DisplayName, item.FeederID, item.UnitType, true));

                        ComponentsSelectionChangedEventArgs args = new ComponentsSelectionChangedEventArgs(selectedComponents, sourceType);
                        
                        RaiseComponentsSelectionChangedEvent(args);
                    }
                }
            }
        }

        /// <summary>
        /// Checks selection in three stages: the tag item itself, then each ancestor walking
        /// upward, then every descendant through CheckTagIfSelectedRecursively.
        /// </summary>
        public void TestAndAddTagSelection(SelectComponentsTagTreeItemViewModelCUI tagTreeVM, SelectComponentsSourceType sourceType)
        {
            SelectTagIsInSelectedDataSource(tagTreeVM, sourceType);
            
            SelectComponentsTagTreeItemViewModelCUI tagRoot = tagTreeVM.Parent as SelectComponentsTagTreeItemViewModelCUI;

            while (tagRoot != null)
            {
                // The hierarchy and tag are built from tagRoot, so each pass tests one ancestor,
                // from the nearest parent up.
                var tagHierarchy = CreateTagHierarchy(tagRoot);

                SelectedTag tag = new SelectedTag(tagRoot.DisplayName, tagRoot.TagAndValue, tagHierarchy, null);

                bool addTagSelection = false;

                foreach (SelectedTag item in _selectedTags)
                {
                    bool equalsTagsHierarchy = true;

                    // A stored tag's hierarchy only has to be contained in the built one; order is
                    // ignored and the loop does not stop early on a miss. For example, stored [A]
                    // matches built [B, A].
                    foreach (ConfigurationParameterAndValue tagItem in item.TagHierarchy)
                    {
                        if (!tag.TagHierarchy.Contains(tagItem))
                        {
                            equalsTagsHierarchy = false;
                        }
                    }

                    if (item.TagParameterAndValue.Equals(tag.TagParameterAndValue) && equalsTagsHierarchy)
                    {
                        addTagSelection = true;

                        break;
                    }
                }

                if (addTagSelection)
                {
                    tagRoot.SetIsSelectedWithoutRaiseTagIsCheckedChangedEvent(true);

                    List<SelectedTag> selectedTags = new List<SelectedTag>();

                    if (tag.DisplayName != null)
                    {
                        selectedTags.Add(new SelectedTag(tag.DisplayName, tag.TagParameterAndValue, tag.TagHierarchy, true));

                        TagsSelectionChangedEventArgs args = new TagsSelectionChangedEventArgs(selectedTags, sourceType);
                        RaiseTagsSelectionChangedEvent(args);
                    }
                }

                // Climbing stops at the top of the tree or at the first parent that is not a tag
                // item, because the as-cast then yields null.
                if (tagRoot.Parent != null)
                {
                    tagRoot = tagRoot.Parent as SelectComponentsTagTreeItemViewModelCUI;
                }
                else
                {
                    tagRoot = null;
                }
            }

            CheckTagIfSelectedRecursively(tagTreeVM, sourceType);
        }
                
        /// <summary>
        /// Entries with a null flag leave the set unchanged but are still included in the event.
        /// </summary>
        public void SelectUnselectComponents(IEnumerable<SelectedComponent> compsIDsWithValues, SelectComponentsSourceType sourceType)
        {
            foreach (SelectedComponent item in compsIDsWithValues)
            {
                if (item.DoAddComponentOrRemove != null)
                {
                    if (item.DoAddComponentOrRemove == true)
                    {
                        // When the cap is reached, one entry, the first one the set enumerates, is
                        // evicted through a recursive call that raises its own event first. For
                        // example, with a cap of 1, {X} selected and Y added: X's flag is set to
                        // false on the stored object, X is removed and reported, then Y is added
                        // and reported.
                        if (_selectedComponents.Count >= (MaximumComponentsInSelection) && IsSelectionLimited)
                        {
                            List<SelectedComponent> compsToUnselect = new List<SelectedComponent>();

                            var compToUnselect = _selectedComponents.FirstOrDefault();
                            compToUnselect.DoAddComponentOrRemove = false;
                            compsToUnselect.Add(compToUnselect);

                            SelectUnselectComponents(compsToUnselect, sourceType);
                        }

                        _selectedComponents.Add(item);
                    }
                    else
                    {
                        _selectedComponents.Remove(item);
                    }
                }
            }

            // The event carries the caller's sequence exactly as passed.
            ComponentsSelectionChangedEventArgs args = new(compsIDsWithValues, sourceType);
            RaiseComponentsSelectionChangedEvent(args);
        }

        public void SelectUnselectTags(IEnumerable<SelectedTag> tagsIDsWithValues, SelectComponentsSourceType sourceType)
        {
            List<SelectedTag> tagsEventArgs = new();

            foreach (SelectedTag tagCheked in tagsIDsWithValues)
            {
                if (tagCheked.DoAddTagOrRemove != null)
                {
                    // Adding a tag first drops every selected tag whose hierarchy contains the
                    // added tag's parameter-and-value, meaning its descendants, and reports each
                    // as removed. For example, selecting A while B (hierarchy [A]) is selected
                    // removes B. The removals are collected and applied after the loop so the set
                    // is not modified while it is being enumerated.
                    if (tagCheked.DoAddTagOrRemove == true)
                    {
                        List<SelectedTag> tagForUnselect = new();

                        foreach (SelectedTag tag in _selectedTags)
                        {
                            foreach (ConfigurationParameterAndValue item in tag.TagHierarchy)
                            {
                                if (item.Equals(tagCheked.TagParameterAndValue))
                                {
                                    tagForUnselect.Add(tag);

                                    SelectedTag selectedTag = new SelectedTag(tag.DisplayName, tag.TagParameterAndValue, tag.TagHierarchy, false);

                                    tagsEventArgs.Add(selectedTag);
                                }
                            }
                        }

                        foreach (SelectedTag tag in tagForUnselect)
                        {
                            _selectedTags.Remove(tag);
                        }
                        
                        _selectedTags.Add(tagCheked);
                    }
                    else
                    {
                        // Removal breaks immediately after Remove, so the modified set is never
                        // enumerated again.
                        foreach (SelectedTag tag in _selectedTags)
                        {
                            if (tag.Equals(tagCheked))
                            {
                                _selectedTags.Remove(tag);

                                break;
                            }
                        }
                    }
                }
            }

            // The event lists the removed descendants first, then every input item as passed,
            // including those with null flags.
            foreach (SelectedTag item in tagsIDsWithValues)
            {
                tagsEventArgs.Add(item);
            }

            TagsSelectionChangedEventArgs args = new(tagsEventArgs, sourceType);
            
            RaiseTagsSelectionChangedEvent(args);
        }

        /// <summary>
        /// A null or empty argument returns without any change, so this method cannot clear the
        /// selection.
        /// </summary>
        public void SetData(IEnumerable<SelectedComponent> selectetComponents)
        {
            if (selectetComponents == null || selectetComponents.Count() == 0)
            {
                return;
            }

            List<SelectedComponent> compsSelctionOff = new();

            foreach (var item in _selectedComponents)
            {
                compsSelctionOff.Add(new SelectedComponent(item.ParentServerKey, item.RootServerKey, item.ComponentID, item.DisplayName, item.FeederID, item.UnitType, false));
            }

            // The set is cleared before the removal event, so handlers that query during it
            // already see nothing selected.
            _selectedComponents.Clear();

            ComponentsSelectionChangedEventArgs argsOff = new(compsSelctionOff, SelectComponentsSourceType.DataSource);
            
            RaiseComponentsSelectionChangedEvent(argsOff);

            // The new set is a copy, and both events use DataSource as the source type.
            _selectedComponents = new HashSet<SelectedComponent>(selectetComponents);

            List<SelectedComponent> compsSelectionOn = new();

            foreach (var item in _selectedComponents)
            {
                compsSelectionOn.Add(new SelectedComponent(item.ParentServerKey, item.RootServerKey, item.ComponentID, item.DisplayName, item.FeederID, item.UnitType, true));
            }

            ComponentsSelectionChangedEventArgs argsOn = new(compsSelectionOn, SelectComponentsSourceType.DataSource);

            RaiseComponentsSelectionChangedEvent(argsOn);
        }
        
        /// <summary>
        /// Same replace sequence as SetData, plus an early return without events when the incoming
        /// tags match the current set. For example, current {A, B} and incoming [B, A] have equal
        /// counts and both are found, so nothing is raised.
        /// </summary>
        public void SetTagsData(IEnumerable<SelectedTag> selctedTags)
        {
            if (selctedTags == null || selctedTags.Count() == 0)
            {
                return;
            }

            if (selctedTags.Count() == _selectedTags.Count)
            {
                int count = 0;

                foreach (SelectedTag item in selctedTags)
                {
                    if (_selectedTags.Contains(item))
                    {
                        count++;
                    }
                }

                if (count == _selectedTags.Count)
                {
                    return;
                }
            }

            List<SelectedTag> tagsSelctionOff = new();

            foreach (var item in _selectedTags)
            {
                tagsSelctionOff.Add(new SelectedTag(item.DisplayName, item.TagParameterAndValue, item.TagHierarchy, false));
            }

            _selectedTags.Clear();

            TagsSelectionChangedEventArgs argsOff = new(tagsSelctionOff, SelectComponentsSourceType.DataSource);
            
            RaiseTagsSelectionChangedEvent(argsOff);

            _selectedTags = new HashSet<SelectedTag>(selctedTags);

            List<SelectedTag> tagsSelectionOn = new();

            foreach (var item in _selectedTags)
            {
                tagsSelectionOn.Add(new SelectedTag(item.DisplayName, item.TagParameterAndValue, item.TagHierarchy, true));
            }

            TagsSelectionChangedEventArgs argsOn = new(tagsSelectionOn, SelectComponentsSourceType.DataSource);
            
            RaiseTagsSelectionChangedEvent(argsOn);
        }

        /// <summary>
        /// Replays the full state in a fixed order (mode, then components, then tags), each with
        /// DataSource as the source; the lists are copies of the sets.
        /// </summary>
        public void RaiseDataSourceUpdateUIEvent()
        {
            WorkingInTagsModeStateChangedEventArgs argsMode = new WorkingInTagsModeStateChangedEventArgs(DoComponentsSelectionInTagsMode);
            RaiseWorkingInTagsModeStateChangedEvent(argsMode);

            ComponentsSelectionChangedEventArgs argsComp = new ComponentsSelectionChangedEventArgs(new List<SelectedComponent>(_selectedComponents), SelectComponentsSourceType.DataSource);
            RaiseComponentsSelectionChangedEvent(argsComp);

            TagsSelectionChangedEventArgs argsTags = new TagsSelectionChangedEventArgs(new List<SelectedTag>(_selectedTags), SelectComponentsSourceType.DataSource);
            RaiseTagsSelectionChangedEvent(argsTags);
        }

        /// <summary>
        /// Uses the same parameter-and-value plus hierarchy-subset match as the ancestor loop,
        /// applied to the item itself.
        /// </summary>
        private void SelectTagIsInSelectedDataSource(SelectComponentsTagTreeItemViewModelCUI tagTreeVM, SelectComponentsSourceType sourceType)
        {
            var tagHierarchy = CreateTagHierarchy(tagTreeVM);

            SelectedTag tag = new SelectedTag(tagTreeVM.DisplayName, tagTreeVM.TagAndValue, tagHierarchy, null);

            bool addTagSelection = false;

            foreach (SelectedTag item in _selectedTags)
            {
                bool equalsTagsHierarchy = true;

                foreach (ConfigurationParameterAndValue tagItem in item.TagHierarchy)
                {
                    if (!tag.TagHierarchy.Contains(tagItem))
                    {
                        equalsTagsHierarchy = false;
                    }
                }

                if (item.TagParameterAndValue.Equals(tag.TagParameterAndValue) && equalsTagsHierarchy)
                {
                    addTagSelection = true;

                    break;
                }
            }

            if (addTagSelection)
            {
                tagTreeVM.SetIsSelectedWithoutRaiseTagIsCheckedChangedEvent(true);

                List<SelectedTag> selectedTags = new List<SelectedTag>();

                if (tag.DisplayName != null)
                {
                    selectedTags.Add(new SelectedTag(tag.DisplayName, tag.TagParameterAndValue, tag.TagHierarchy, true));

                    TagsSelectionChangedEventArgs args = new TagsSelectionChangedEventArgs(selectedTags, sourceType);
                    RaiseTagsSelectionChangedEvent(args);
                }
            }
        }
        
        /// <summary>
        /// Visits children before the node itself. On a match, the freshly built entry is removed
        /// from the set and the item is checked through its normal IsSelected setter.
        /// </summary>
        private void CheckTagIfSelectedRecursively(SelectComponentsTagTreeItemViewModelCUI rootTag, SelectComponentsSourceType sourceType)
        {
            foreach (TreeItemViewModelCUI item in rootTag.Children)
            {
                if (item is SelectComponentsTagTreeItemViewModelCUI tagItemTreeVM)
                {
                    CheckTagIfSelectedRecursively(tagItemTreeVM, sourceType);
                }
            }

            var tagHierarchy = CreateTagHierarchy(rootTag);

            SelectedTag tag = new SelectedTag(rootTag.DisplayName, rootTag.TagAndValue, tagHierarchy, null);

            bool isSelectedTag = false;

            foreach (SelectedTag item in _selectedTags)
            {
                bool equalsTagsHierarchy = true;

                foreach (ConfigurationParameterAndValue tagItem in item.TagHierarchy)
                {
                    if (!tag.TagHierarchy.Contains(tagItem))
                    {
                        equalsTagsHierarchy = false;
                    }
                }

                if (item.TagParameterAndValue.Equals(tag.TagParameterAndValue) && equalsTagsHierarchy)
                {
                    isSelectedTag = true;

                    break;
                }
            }

            if (isSelectedTag)
            {
                _selectedTags.Remove(tag);

                rootTag.IsSelected = true;
            }
        }
        
        /// <summary>
        /// Collects ancestor tag values, nearest first, excluding the item itself, and stops at the
        /// first non-tag parent. For a chain Root &gt; A &gt; B, B gives [A, Root] and Root gives
        /// an empty list.
        /// </summary>
        private List<ConfigurationParameterAndValue> CreateTagHierarchy(SelectComponentsTagTreeItemViewModelCUI rootTag)
        {
            List<ConfigurationParameterAndValue> tagHierarchy = new List<ConfigurationParameterAndValue>();

            SelectComponentsTagTreeItemViewModelCUI parent = rootTag.Parent as SelectComponentsTagTreeItemViewModelCUI;

            while (parent != null)
            {
                tagHierarchy.Add(parent.TagAndValue);

                parent = parent.Parent as SelectComponentsTagTreeItemViewModelCUI;
            }

            return tagHierarchy;
        }
        
        private void RaiseComponentsSelectionChangedEvent(ComponentsSelectionChangedEventArgs args)
        {
            // The handler list is copied to a local first so that an unsubscribe between the null
            // check and the call cannot leave a null delegate to invoke; the other two raisers
            // follow the same pattern.
            EventHandler<ComponentsSelectionChangedEventArgs> temp = ComponentsSelectionChanged;

            if (temp != null)
            {
                temp(this, args);
            }
        }

        private void RaiseTagsSelectionChangedEvent(TagsSelectionChangedEventArgs args)
        {
            EventHandler<TagsSelectionChangedEventArgs> temp = TagsSelectionChanged;

            if (temp != null)
            {
                temp(this, args);
            }
        }

        private void RaiseWorkingInTagsModeStateChangedEvent(WorkingInTagsModeStateChangedEventArgs args)
        {
            EventHandler<WorkingInTagsModeStateChangedEventArgs> temp = WorkingInTagsModeStateChanged;

            if (temp != null)
            {
                temp(this, args);
            }
        }

        #endregion Methods
    }
}
