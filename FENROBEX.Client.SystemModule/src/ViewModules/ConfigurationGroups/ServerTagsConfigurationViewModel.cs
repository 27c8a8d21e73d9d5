/*
 * Backs the server tags configuration page: it loads a server's tags and their values into view
 * models, lets the user add, delete and undo tags and tag values by changing each item's visual
 * state, and turns those states into a ServerTagsChangedConfigurations when asked. Every tag view
 * model is held both in the bound Tags collection and in a dictionary keyed by its configuration
 * parameter, and each add, remove and rebuild step updates both. Refresh data arrives through
 * UpdateTagsOnRefresh, which patches the existing view models in place. Cancelling, applying or
 * restoring rebuilds everything from server data, which drops every pending state mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Security;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Item states carry all pending edits: Standard means unchanged, New means added in this
    /// session and Removed means marked for deletion; Modified is read when collecting changes but
    /// is not set by this class.
    /// </summary>
    public class ServerTagsConfigurationViewModel : DynamicLoadedConfigurationGroupBase
    {
        private ISetupDialogController _dialogController;

        private TagConfigurationViewModel _selectedTag;

        /// <summary>
        /// Backing value for IsTagExtandable; it is only reported while a tag is selected, so a
        /// stale true does not leak once the selection is cleared.
        /// </summary>
        private bool _isTagExtandable;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Indexes the same view model objects as Tags by their parameter, so refresh updates can
        /// find a tag in constant time; IsConfigurationChanged and GetUpdatedValues read this map,
        /// not Tags.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, TagConfigurationViewModel> _tagsViewModelMap;
        private ISystemController _systemController;
        /// <summary>
        /// Used only by BuildTags to read the server; refresh handling and AddNewTag read the
        /// server through ConfigurationService instead.
        /// </summary>
        private IDataService _dataService;

        #region Constructor

        /// <summary>
        /// Services come from the ServiceLocator, so they must be registered before this view model
        /// is created; the page title falls back to "Tags" when no translation exists.
        /// </summary>
        public ServerTagsConfigurationViewModel(BaseDataSourceConfiguration configuration,
            Dispatcher dispatcher) : base(configuration,
            TranslationManager.Instance.TranslateOrSetDefault("Setup_Title_ServerTagsConfiguration", "Tags"), dispatcher)
        {
            _dialogController = ServiceLocator.Current.GetInstance<ISetupDialogController>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _systemController = ServiceLocator.Current.GetInstance<ISystemController>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();

            CheckUncheckEditTagValuesCommand = new TagCommand(CheckUncheckEditTagValues);

            _tagsViewModelMap = new Dictionary<ConfigurationParameterBase, TagConfigurationViewModel>();
            Tags = new System.Collections.ObjectModel.ObservableCollection<TagConfigurationViewModel>();
            TagCommands = new System.Collections.ObjectModel.ObservableCollection<ICommand>
            {
                new ToolbarCommand(AddNewTag, () => true, ToolbarButtonType.Add),
                new ToolbarCommand(DeleteTags, CanDeleteTag, ToolbarButtonType.Delete),
                new ToolbarCommand(CancelTagAction, CanCancelTagAction, ToolbarButtonType.Undo)
            };
            // Adding a value needs an extendable tag and exactly one selected tag, because the new
            // value is attached to SingleSelectedTag.
            TagValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(AddNewTagValue, () => IsTagExtandable && SingleSelectedTag != null, ToolbarButtonType.Add),
                new ToolbarCommand(DeleteTagValues, CanDeleteTagValue, ToolbarButtonType.Delete),
                new ToolbarCommand(CancelTagValueAction, CanCancelTagValueAction, ToolbarButtonType.Undo)
            };

            // Runs last because it needs the data service and the Tags collection and map created
            // above.
            BuildTags();
        }

        #endregion

        #region Interface Impl

        /// <summary>
        /// Returns true as soon as any tag, or any value of any tag, is in a state other than
        /// Standard; an empty map gives false.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            foreach (TagConfigurationViewModel tag in _tagsViewModelMap.Values)
            {
                if (tag.State != ItemVisualState.Standard)
                {
                    return true;
                }

                foreach (TagValueConfigurationViewModel tv in tag.TagValues)
                {
                    if (tv.State != ItemVisualState.Standard)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one container per changed tag, keyed by its parameter; tags with nothing to
        /// report are left out, so an unchanged page yields an empty TagConfiguration dictionary.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            ServerTagsChangedConfigurations retVal = new ServerTagsChangedConfigurations();
            retVal.ServerKey = Configuration.ServerKey;
            retVal.Group = ServerConfigurationGroup.Tags;
            retVal.TagConfiguration = new Dictionary<ConfigurationParameterBase, TagConfigurationContainer>();

            foreach (TagConfigurationViewModel tag in _tagsViewModelMap.Values)
            {
                switch (tag.State)
                {
                    // A removed tag is sent without its values, since the whole tag goes away.
                    case ItemVisualState.Removed:
                        {
                            TagConfigurationContainer container = new TagConfigurationContainer(tag.Parameter,
                                TagConfigurationState.Removed);
                            retVal.TagConfiguration[tag.Parameter] =container;
                            break;
                        }
                    // For a new tag only values marked New or Removed are listed; its Standard
                    // values are not reported.
                    case ItemVisualState.New:
                        {
                            TagConfigurationContainer container =
                                new TagConfigurationContainer(tag.Parameter, TagConfigurationState.Added);
                            foreach (TagValueConfigurationViewModel tag2 in tag.TagValues)
                            {
                                if (tag2.State == ItemVisualState.New)
                                {
                                    container.TagValuesMap.Add(tag2.Value,
                                        TagConfigurationState.Added);
                                }
                                else if (tag2.State == ItemVisualState.Removed)
                                {
                                    container.TagValuesMap.Add(tag2.Value,
                                        TagConfigurationState.Removed);
                                }
                            }

                            retVal.TagConfiguration[tag.Parameter] =container;
                            break;
                        }
                    // A modified tag lists every non-Standard value; a value that is neither
                    // Removed nor New keeps the default Modified state.
                    case ItemVisualState.Modified:
                        {
                            TagConfigurationContainer container = new TagConfigurationContainer(tag.Parameter,
                                TagConfigurationState.Modified);
                            container.IsConfigurationChanged = true;
                            foreach (TagValueConfigurationViewModel tag2 in tag.TagValues)
                            {
                                if (tag2.State != ItemVisualState.Standard)
                                {
                                    var valueState = TagConfigurationState.Modified;
                                    switch (tag2.State)
                                    {
                                        case ItemVisualState.Removed:
                                            {
                                                valueState = TagConfigurationState.Removed;
                                                break;
                                            }
                                        case ItemVisualState.New:
                                            {
                                                valueState = TagConfigurationState.Added;
                                                break;
                                            }
                                    }

                                    container.TagValuesMap.Add(tag2.Value,
                                        valueState);
                                }
                            }

                            retVal.TagConfiguration[tag.Parameter] = container;
                            break;
                        }
                    // An unchanged tag is reported only when some value is New or Removed.
                    // Example: values A (Standard) and B (New) give a container holding B as
                    // Added; a tag whose only changed value is Modified is mapped but then dropped
                    // because anyValueChanged stays false.
                    case ItemVisualState.Standard:
                        {
                                TagConfigurationContainer container = new TagConfigurationContainer(tag.Parameter,
                                    TagConfigurationState.Modified);
                                bool anyValueChanged = false;
                                foreach (TagValueConfigurationViewModel tag2 in tag.TagValues)
                                {
                                    if (tag2.State != ItemVisualState.Standard)
                                    {
                                        var valueState = TagConfigurationState.Modified;
                                        switch (tag2.State)
                                        {
                                            case ItemVisualState.Removed:
                                                {
                                                    anyValueChanged = true;
                                                    valueState = TagConfigurationState.Removed;
                                                    break;
                                                }
                                            case ItemVisualState.New:
                                                {
                                                    anyValueChanged = true;
                                                    valueState = TagConfigurationState.Added;
                                                    break;
                                                }
                                        }

                                        container.TagValuesMap.Add(tag2.Value,
                                            valueState);
                                    }
                                }

                                if (anyValueChanged)
                                {
                                    retVal.TagConfiguration[tag.Parameter] = container;
                                }

                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }

            return retVal;
        }

        #endregion

        #region Binding properties

        public ICommand CheckUncheckEditTagValuesCommand { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<ICommand> TagCommands { get; private set; }
        public IEnumerable<ICommand> TagValuesCommands { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<TagConfigurationViewModel> Tags { get; private set; }

        /// <summary>
        /// Setting the selection raises the change for SingleSelectedTag, whose value depends on
        /// it, and recomputes extendability: standard configuration parameters cannot take new
        /// values.
        /// </summary>
        public TagConfigurationViewModel SelectedTag
        {
            get { return _selectedTag; }
            set
            {
                _selectedTag = value;
                RaisePropertyChanged("SingleSelectedTag");
                if (value == null)
                {
                    IsTagExtandable = false;
                }
                else
                {
                    IsTagExtandable = !(_selectedTag.Parameter is StandardConfiguration);
                }
            }
        }

        /// <summary>
        /// Yields null when more than one tag is checked; with zero or one checked it returns
        /// SelectedTag. Example: two checked tags give null, which disables every tag value
        /// command.
        /// </summary>
        public TagConfigurationViewModel SingleSelectedTag
        {
            get { return GetSelectedTags().Count > 1 ? null : SelectedTag; }
        }

        public TagValueConfigurationViewModel SelectedTagValue { get; set; }

        /// <summary>
        /// Reports false whenever no tag is selected, whatever was stored last.
        /// </summary>
        public bool IsTagExtandable
        {
            get { return _selectedTag != null ? _isTagExtandable : false; }
            set
            {
                _isTagExtandable = value;
                RaisePropertyChanged("IsTagExtandable");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies a diff in a fixed order: new tags first so later steps can find them in the map,
        /// then removals, value additions and removals, usage reloads and detail updates. An
        /// exception ends the remaining steps and is not passed on; a null argument or null diff
        /// does nothing.
        /// </summary>
        public void UpdateTagsOnRefresh(TagMapUpdatedEventArgs tagsArgs)
        {
            try {
                if (tagsArgs != null && tagsArgs.DiffData != null) {
                    AddTags(tagsArgs);
                    RemoveTags(tagsArgs);
                    UpdateTagValues(tagsArgs);
                    UpdateTagValuesUseState(tagsArgs);
                    UpdateTagDetails(tagsArgs);
                }
            } catch (Exception) {
                
            }
        }

        /// <summary>
        /// Copies the refreshed extendable flag into the editable flag of tags that already have a
        /// view model; unknown tags are ignored.
        /// </summary>
        private void UpdateTagDetails(TagMapUpdatedEventArgs tagsArgs)
        {
            if (tagsArgs.DiffData.TagsWithUpdatedExtendedOption != null) {
                foreach (ConfigurationParameterBase tag in tagsArgs.DiffData.TagsWithUpdatedExtendedOption) {
                    TagConfigurationViewModel tagVM;
                    if (this._tagsViewModelMap.TryGetValue(tag, out tagVM)) {
                        tagVM.AreTagValuesEditable = tag.Details.IsValuesExtendable;
                    } 
                }
            }
        }

        /// <summary>
        /// Collects each tag whose values gained or lost components, without duplicates, then
        /// reloads those tags' values from the server's current tag map limited to existing
        /// components.
        /// </summary>
        private void UpdateTagValuesUseState(TagMapUpdatedEventArgs tagsArgs)
        {
            var tagsToUpdate = new HashSet<ConfigurationParameterBase>();
            foreach (KeyValuePair<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> tagValue in tagsArgs.DiffData.RemovedComponentsFromExistingTagValues) {
                if (!tagsToUpdate.Contains(tagValue.Key)) {
                    tagsToUpdate.Add(tagValue.Key);
                }
            }
            
            foreach (KeyValuePair<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> tagValue in tagsArgs.DiffData.AddedComponentsToExistingTagValues) {
                if (!tagsToUpdate.Contains(tagValue.Key)) {
                    tagsToUpdate.Add(tagValue.Key);
                }
            }

            // Without a server or a tag map no tag is reloaded.
            Server server = ConfigurationService.GetServer(Configuration.ServerKey);
            if (server != null) {
                FENROBEX.Data.Configurations.Tag.TagMap tags = server.Tags;
                if (tags != null) {
                    foreach (ConfigurationParameterBase tag in tagsToUpdate) {
                        // The value set is read per tag so each reload sees only values still used
                        // by an existing component.
                        IEnumerable<BaseValue> tagValues = tags.GetTagsValuesOnlyForExistingComponents().GetConfigurationParameterValues(tag);
                        TagConfigurationViewModel tagVM;
                        if (this._tagsViewModelMap.TryGetValue(tag, out tagVM)) {
                            tagVM.Reload(tag.Details.Values, tagValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Added values arrive grouped by component; only the configuration value of each group is
        /// passed to the tag view model. Tags not yet in the map are skipped.
        /// </summary>
        private void UpdateTagValues(TagMapUpdatedEventArgs tagsArgs)
        {
            foreach (KeyValuePair<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> tagValue in tagsArgs.DiffData.AddedTagsValues) {
                TagConfigurationViewModel tag;
                if (this._tagsViewModelMap.TryGetValue(tagValue.Key, out tag)) {
                    var tagValues = new List<BaseValue>();
                    foreach (ComponentsWithSameConfigurationValue comp in tagValue.Value) {
                        tagValues.Add(comp.ConfigurationValue);
                    }
                    tag.AddTagValues(tagValue.Key, tagValues);
                }
            }

            // Removed values are passed through unchanged to tags that have a view model.
            foreach (KeyValuePair<ConfigurationParameterBase, IEnumerable<BaseValue>> tagValue2 in tagsArgs.DiffData.RemovedTagsValues) {
                TagConfigurationViewModel tag;
                if (this._tagsViewModelMap.TryGetValue(tagValue2.Key, out tag)) {
                    tag.RemoveTagValues(tagValue2.Key, tagValue2.Value);
                }
            }
        }   

        /// <summary>
        /// Drops the tag from both Tags and the map so the two stay in step; tags without a view
        /// model are ignored.
        /// </summary>
        private void RemoveTags(TagMapUpdatedEventArgs tagsArgs)
        {
            foreach (ConfigurationParameterBase tag in tagsArgs.DiffData.RemovedTags) {
                TagConfigurationViewModel tagVM;
                //1. delete removed tags from view model
                if (this._tagsViewModelMap.TryGetValue(tag, out tagVM)) {
                    this.Tags.Remove(tagVM);
                    this._tagsViewModelMap.Remove(tag);
                }
            }
        }

        /// <summary>
        /// A tag unknown to the map gets a Standard view model appended at the end of Tags,
        /// unsorted; a known tag is reassigned its parameter and values and reset to Standard,
        /// which drops any pending New or Removed mark on it.
        /// </summary>
        private void AddTags(TagMapUpdatedEventArgs tagsArgs)
        {
            // 2. add new tags to view model
            foreach (KeyValuePair<ConfigurationParameterBase, ConfigurationValuesAndComponents> tag in
                     tagsArgs.DiffData.AddedTagsWithValuesAndComponents) {
                TagConfigurationViewModel tagVM;
                if (!_tagsViewModelMap.TryGetValue(tag.Key, out tagVM)) {
                    tagVM = new TagConfigurationViewModel(tag.Key,
                        tag.Key.Details.Values,
                        tag.Value.GetTagValues(), ItemVisualState.Standard);
                    Tags.Add(tagVM);
                    this._tagsViewModelMap[tag.Key] = tagVM;
                } else {
                    tagVM.AssignTag(tag.Key, tag.Key.Details.Values, tag.Value.GetTagValues());
                    tagVM.State = ItemVisualState.Standard;
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a map in which each key of the input is paired with itself.
        /// </summary>
        private static Dictionary<ConfigurationParameterBase, ConfigurationParameterBase>
            FillMapOfConfigurationWithComponentValues(
                Dictionary<ConfigurationParameterBase, List<BaseValue>> tagsWithComponentsValues)
        {
            var map = new Dictionary<ConfigurationParameterBase, ConfigurationParameterBase>();
            foreach (ConfigurationParameterBase configParam in tagsWithComponentsValues.Keys)
            {
                map[configParam] = configParam;
            }

            return map;
        }

        /// <summary>
        /// Returns the detail values of the parameter that the map holds for the given tag, or null
        /// when the tag is missing or has no details.
        /// </summary>
        private static IEnumerable<BaseValue> GetComponentValues(Dictionary<ConfigurationParameterBase, ConfigurationParameterBase> compMap, ConfigurationParameterBase tag) 
        {
            IEnumerable<BaseValue> retVal = null;
            ConfigurationParameterBase tagInConfiguration;
            if (compMap.TryGetValue(tag, out tagInConfiguration)) {
                if (tagInConfiguration.Details != null) {
                    retVal = tagInConfiguration.Details.Values;
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Returns the tag's detail values, or null when the tag has no details or no values.
        /// </summary>
        private static IEnumerable<BaseValue> GetOptionalValues(ConfigurationParameterBase tag) 
        {
            IEnumerable<BaseValue> retVal = null;
            if (tag.Details != null && tag.Details.Values != null) {
                retVal = tag.Details.Values;
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds the whole list from server data: every tag becomes a Standard view model with
        /// its values limited to existing components, subscribed for selection changes, sorted by
        /// the view model's own ordering and then added to Tags. A server without a tag map gives
        /// an empty list.
        /// </summary>
        private void BuildTags()
        {
            ClearTags();
            
            Server server = _dataService.GetServer(Configuration.ServerKey);
            var tagWithComponentsValues = new Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>>();
            
            // Only values still used by an existing component are shown.
            if (server.Tags != null) {
                ConfigurationParametersAndValuesContainer tags = server.Tags.GetTagsValuesOnlyForExistingComponents();
                foreach (ConfigurationParameterBase tag in tags.GetConfigurationParameters()) {
                    IEnumerable<BaseValue> tagValues = tags.GetConfigurationParameterValues(tag);
                    tagWithComponentsValues[tag] = tagValues;
                }
            }

            var tagViewModels = new List<TagConfigurationViewModel>();
            foreach (KeyValuePair<ConfigurationParameterBase, IEnumerable<BaseValue>> tagWithValues in tagWithComponentsValues) {
                var tag = new TagConfigurationViewModel(tagWithValues.Key,  tagWithValues.Key.Details.Values,
                    tagWithValues.Value, ItemVisualState.Standard);
                tag.SelectionChanged += this.HandleSelectUnselectTag;
                tagViewModels.Add(tag);
                _tagsViewModelMap[tagWithValues.Key] = tag;
            }
            
            // Sorting before adding means Tags raises one add notification per item in final
            // order.
            tagViewModels.Sort();
            foreach (TagConfigurationViewModel tagViewModel in tagViewModels) {
                Tags.Add(tagViewModel);
            }
        }

        /// <summary>
        /// Handlers are detached before clearing so discarded view models no longer raise selection
        /// changes here.
        /// </summary>
        private void ClearTags()
        {
            _tagsViewModelMap.Clear();
            foreach (TagConfigurationViewModel tag in Tags) {
                tag.SelectionChanged -= this.HandleSelectUnselectTag;
            }
            Tags.Clear();
        }
        
        /// <summary>
        /// Asks the system controller for tags to add, passing the parameters already present so
        /// they can be excluded; a null result means nothing was added. New tags get New view
        /// models, are merged with the existing ones, sorted, and Tags is rebuilt in that order.
        /// </summary>
        private void AddNewTag()
        {
            var addedTagKeys = new List<ConfigurationParameterBase>();
            foreach (TagConfigurationViewModel tag in Tags)
                addedTagKeys.Add(tag.Parameter);
            ServerCompositeKey parentServerCompositeKey =
                ConfigurationService.GetServer(Configuration.ServerKey).RootServer.GetServerCompositeKey();
            IEnumerable<ConfigurationParameterBase> addedTags =
                _systemController.AddTagsToServer(parentServerCompositeKey, Configuration.ServerKey, addedTagKeys);
            if (addedTags != null) {
                var newTagVMs = new List<TagConfigurationViewModel>();
                try {
                    var itemVisualState = ItemVisualState.New;
                    // Looks up component values for exactly the added tags; a tag missing from
                    // this dictionary makes the indexer below throw, which sends control to the
                    // rollback.
                    Dictionary<ConfigurationParameterBase, List<BaseValue>> compMap =
                        ConfigurationService.GetTagsWithComponentValues(parentServerCompositeKey, Configuration.ServerKey, addedTags);
                    FillMapOfConfigurationWithComponentValues(compMap);
                    
                    
                    var tags = new List<TagConfigurationViewModel>();
                    foreach (TagConfigurationViewModel tag in Tags) {
                        tags.Add(tag);
                    }

                    foreach (ConfigurationParameterBase tag in addedTags) {
                        IEnumerable<BaseValue> optionalValues = GetOptionalValues(tag);
                        IEnumerable<BaseValue> componentValues = compMap[tag];
                        var tagVM = new TagConfigurationViewModel(tag, optionalValues, componentValues, itemVisualState);
                        tagVM.SelectionChanged += this.HandleSelectUnselectTag;
                        tags.Add(tagVM);
                        newTagVMs.Add(tagVM);
                        _tagsViewModelMap[tag] = tagVM;
                    }

                    // Tags is cleared only after every new view model was built, so a failure
                    // inside the loop leaves it untouched.
                    Tags.Clear();
                    tags.Sort();
                    foreach (TagConfigurationViewModel tag in tags) {
                        Tags.Add(tag);
                    }
                } catch (Exception) {
                    foreach (TagConfigurationViewModel newTagVM in newTagVMs) {
                        newTagVM.SelectionChanged -= this.HandleSelectUnselectTag;
                        _tagsViewModelMap.Remove(newTagVM.Parameter);
                        Tags.Remove(newTagVM);
                    }
                }
            }
        }

        /// <summary>
        /// Enables Delete only when at least one checked tag is Standard; a selection holding only
        /// New or Removed tags leaves it disabled.
        /// </summary>
        private bool CanDeleteTag()
        {
            var tagVMs = GetSelectedTags(); 
            if (tagVMs != null) {
                foreach (TagConfigurationViewModel tagVM in tagVMs) {
                    ItemVisualState state = tagVM.State;
                    if (state != ItemVisualState.New && state == ItemVisualState.Standard) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Marks each checked tag; nothing is removed until the changes are collected.
        /// </summary>
        private void DeleteTags()
        {
            List<TagConfigurationViewModel> selectedTags = GetSelectedTags();
            if (selectedTags != null) {
                foreach (TagConfigurationViewModel tagVM in selectedTags) {
                    this.DeleteSingleTag(tagVM);
                }
            }
        }

        private List<TagConfigurationViewModel> GetSelectedTags()
        {
            return Tags.Where(tag => tag.IsSelected).ToList();
        }

        /// <summary>
        /// New and Standard tags become Removed; tags in any other state are left as they are.
        /// </summary>
        private void DeleteSingleTag(TagConfigurationViewModel tag) {
            switch (tag.State) {
                case ItemVisualState.New: {
                    tag.State = ItemVisualState.Removed;
                    break;
                }
                case ItemVisualState.Standard: {
                    {
                        tag.State = ItemVisualState.Removed;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Tags in sorted order from a copy, since the collection cannot be sorted in
        /// place.
        /// </summary>
        private void SortTags()
        {
            var tagsVM = new List<TagConfigurationViewModel>();
            
            foreach (TagConfigurationViewModel tag in Tags) {
                tagsVM.Add(tag);
            }
            tagsVM.Sort();
            Tags.Clear();
            
            foreach (TagConfigurationViewModel tag in tagsVM) {
                Tags.Add(tag);
            }
        }

        /// <summary>
        /// Reverts the checked tags only when a tag is selected, then re-sorts Tags in every case.
        /// </summary>
        private void CancelTagAction()
        {
            if (SelectedTag != null) {
                List<TagConfigurationViewModel> selectedTags = GetSelectedTags();
                if (selectedTags != null) {
                    foreach (TagConfigurationViewModel tagVM in selectedTags) {
                        this.CancelSingleTagAction(tagVM);
                    }
                }
            }
            
            SortTags();   
        }

        /// <summary>
        /// A removed tag returns to Standard; a new tag is dropped entirely, with its handler
        /// detached and its entry removed from both the map and Tags.
        /// </summary>
        private void CancelSingleTagAction(TagConfigurationViewModel tag) {
            ItemVisualState itemVisualState = tag.State;
            switch (itemVisualState) {
                case ItemVisualState.Removed: {
                    tag.State = ItemVisualState.Standard;
                    break;
                }
                case ItemVisualState.New: {
                    tag.SelectionChanged -= this.HandleSelectUnselectTag;
                    _tagsViewModelMap.Remove(tag.Parameter);
                    Tags.Remove(tag);
                    break;
                    
                }
            }
        }

        /// <summary>
        /// Enables Undo when any checked tag is Removed or New.
        /// </summary>
        private bool CanCancelTagAction()
        {
            var tagVMs = GetSelectedTags();
            if (tagVMs != null) {
                foreach (TagConfigurationViewModel tagVM in tagVMs) {
                    switch (tagVM.State)
                    {
                        case ItemVisualState.Removed:
                        {
                            return true;
                        }
                        case ItemVisualState.New:
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null unless exactly one tag is selected; otherwise a new list of its checked
        /// values, which callers can iterate while changing TagValues.
        /// </summary>
        private List<TagValueConfigurationViewModel> GetSelectedTagsValues()
        {
            return SingleSelectedTag?.TagValues.Where(tag => tag.IsSelected).ToList();
        }

        /// <summary>
        /// Passes the parameter type and the values already present to the system controller, which
        /// returns the value to add or null when nothing is added.
        /// </summary>
        private void AddNewTagValue()
        {
            if (SingleSelectedTag != null) {
                var tagValueType = SingleSelectedTag.Parameter.ParameterType;
                var existingTagsValues = new List<BaseValue>();
                foreach (TagValueConfigurationViewModel tagValue in SingleSelectedTag.TagValues) {
                    existingTagsValues.Add(tagValue.Value);
                }
                BaseValue addedTagValue = _systemController.AddTagValue(tagValueType, existingTagsValues);
                if (addedTagValue != null) {
                    SingleSelectedTag.AddNewTagValues(new TagValueConfigurationViewModel(addedTagValue,
                        ItemVisualState.New, true));
                    // Raising SingleSelectedTag makes bindings on the selected tag's values
                    // refresh after the new value is attached.
                    RaisePropertyChanged("SingleSelectedTag");
                }
            }
        }
     
        /// <summary>
        /// New values become Removed; Standard values become Removed only when removable; other
        /// states are left alone.
        /// </summary>
        private void DeleteTagValues()
        {
            if (SingleSelectedTag != null) {
                IEnumerable<TagValueConfigurationViewModel> selectedTagsValues = GetSelectedTagsValues();
                if (selectedTagsValues != null) {
                    foreach (TagValueConfigurationViewModel tagValue in selectedTagsValues) {
                        switch (tagValue.State)
                        {
                            case ItemVisualState.New:
                            {
                                tagValue.State = ItemVisualState.Removed;
                                break;
                            }
                            case ItemVisualState.Standard:
                            {
                                if (tagValue.IsRemovable) {
                                    tagValue.State = ItemVisualState.Removed;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables Delete only when some checked value is Standard and removable, so a selection
        /// holding only New values leaves it disabled.
        /// </summary>
        private bool CanDeleteTagValue()
        {
            if (SingleSelectedTag != null) {
                IEnumerable<TagValueConfigurationViewModel> selectedTagsValues = GetSelectedTagsValues();
                if (selectedTagsValues != null) {
                    foreach (TagValueConfigurationViewModel tagValue in selectedTagsValues) {
                        if (tagValue.State == ItemVisualState.Standard && tagValue.IsRemovable) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Removed values return to Standard and New values are taken out of the tag; iteration
        /// runs over the copied list, so removing from TagValues does not disturb it.
        /// </summary>
        private void CancelTagValueAction()
        {
            if (SingleSelectedTag != null) {
                IEnumerable<TagValueConfigurationViewModel> selectedTagValues = GetSelectedTagsValues();
                if (selectedTagValues != null) {
                    foreach (TagValueConfigurationViewModel tagValue in selectedTagValues) {
                        switch (tagValue.State)
                        {
                            case ItemVisualState.Removed:
                            {
                                tagValue.State = ItemVisualState.Standard;
                                break;
                            }
                            case ItemVisualState.New:
                            {
                                SingleSelectedTag.TagValues.Remove(tagValue);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables Undo when any checked value is Removed or New.
        /// </summary>
        private bool CanCancelTagValueAction()
        {
            if (SingleSelectedTag != null) {
                IEnumerable<TagValueConfigurationViewModel> selectedComponentValues = GetSelectedTagsValues();
                if (selectedComponentValues != null) {
                    foreach (TagValueConfigurationViewModel tagValue in selectedComponentValues)
                    {
                        switch (tagValue.State)
                        {
                            case ItemVisualState.Removed:
                            {
                                return true;
                            }
                            case ItemVisualState.New:
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checking or unchecking a tag changes how many are selected, which can change
        /// SingleSelectedTag.
        /// </summary>
        private void HandleSelectUnselectTag(object sender, EventArgs args)
        {
            RaisePropertyChanged("SingleSelectedTag");
        }

        private void CheckUncheckEditTagValues(BaseTagViewModel tagObject) {
           
        }

        #endregion
        

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
        }

        protected override async Task StartRefresh(CancellationToken ct)
        {
        }

        /// <summary>
        /// Discards every pending state mark by rebuilding from server data.
        /// </summary>
        public override void CancelChanged()
        {
         BuildTags();
        }

        /// <summary>
        /// Rebuilds from server data so the page shows the stored values after applying.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            BuildTags();
        }

        /// <summary>
        /// Rebuilds from server data, which also clears all pending marks.
        /// </summary>
        public override void RestoreOldValues()
        {
            BuildTags();
        }
    }
}
