/*
 * Runs the tag-selection panel for one server tree item. When the panel is shown, SetData builds
 * one TagViewModelCUI per tag the server offers and puts the already-selected ones into
 * SelectedTags. Every later change, whether a tag is added or removed or a tag value is toggled,
 * is previewed by sending the current selection to the server item through DoPreview.
 * SaveSelection commits the selection to the server item and the data source, and CancelSelection
 * restores the last saved map. Changing ServerTreeItemVM while the panel is visible first asks
 * whether to save pending changes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace FENROBEX.CommonUI.ViewModels.Tags
{
    public class TagsSelectionViewModelCUI : BaseNamedViewModel
    {
        #region Member vars

        private SelectComponentsSelectedItemsDataSource _dataSource;
        private ServerTreeItemViewModelCUI? _serverTreeItemVM;
        private bool _isVisible;
        /// <summary>
        /// Holds the selection last sent for preview or saved. Each DoPreview and SaveSelection
        /// rebuilds it from SelectedTags.
        /// </summary>
        private SortedTagMap? _lastSelectedTagsValuesAndComponents;
        /// <summary>
        /// Set from the data source in the constructor and again on each save. CancelSelection
        /// restores this map, so cancelling returns to the last saved selection.
        /// </summary>
        private SortedTagMap? _initSelectedTagsValuesAndComponents;
        /// <summary>
        /// Holds the DisplayTags value captured when the panel opened. CancelSelection restores it.
        /// </summary>
        private bool _lastDisplayTags;
        /// <summary>
        /// Set by every user change (DisplayTags, a tag value, or an add or remove in SelectedTags)
        /// and cleared by save and cancel. It decides whether switching servers shows the save
        /// prompt.
        /// </summary>
        private bool _isNeedToSaveData;
        /// <summary>
        /// True only while SetData fills the lists, so CollectionChangedHandler ignores those adds
        /// and does not preview or mark the data dirty.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// Keyed by tag parameter. SetData looks up selected tags here, so SelectedTags holds the
        /// same instances as AvailableTags.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, TagViewModelCUI> _availableTagsMap;
        private Dictionary<ConfigurationParameterBase, TagViewModelCUI> _selectedTagsMap;
        private bool _isTagsEmpty;
        private string _additionalMessage = string.Empty;
        #endregion

        #region Properties


        public bool ShowSaveButton { get; set; }

        public ObservableCollection<TagViewModelCUI> SelectedTags { get; private set; }
        public ObservableCollection<TagViewModelCUI> AvailableTags { get; private set; }
        public DelegateCommand ClearSelectedTagsCommand { get; private set; }
        public DelegateCommand CancelSelectionCommand { get; private set; }
        public DelegateCommand SaveSelectionCommand { get; private set; }
        public DelegateCommand<Nullable<bool>> ToggleButtonOpenCloseCommand { get; private set; }

        public SortedTagMap? LastSelectedTagsValuesAndComponents
        {
            get => _lastSelectedTagsValuesAndComponents;
            set => _lastSelectedTagsValuesAndComponents = value;
        }

        public SortedTagMap? InitSelectedTagsValuesAndComponents
        {
            get => _initSelectedTagsValuesAndComponents;
            set => _initSelectedTagsValuesAndComponents = value;
        }

        public bool DisplayTags
        {
            // Reads false when no server item is set.
            get => _serverTreeItemVM != null ? _serverTreeItemVM.DisplayTags : false;
            set
            {
                // The setter writes through without a null check, so it needs a server item to be
                // present.
                _isNeedToSaveData = true;
                _serverTreeItemVM.DisplayTags = value;
            }
        }

        /// <summary>
        /// When ServerTreeItemVM set refresh  this control with new server data
        /// </summary>
        public ServerTreeItemViewModelCUI ServerTreeItemVM
        {
            get
            {
                return _serverTreeItemVM;
            }
            set
            {
                // Pending changes are resolved against the outgoing item before it is replaced.
                // Both the save path and the cancel path hide the panel, so the next open reloads
                // from the new item.
                if (_serverTreeItemVM != null && IsVisible)
                    SaveDataAccordingToUserDecision();

                _serverTreeItemVM = value;
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // The data reloads only on a hidden-to-shown change. Hiding the panel leaves the
                // lists as they are.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    if (value)
                    {
                        if (_serverTreeItemVM != null)
                        {
                            SetData(_serverTreeItemVM.StartTime, _serverTreeItemVM.EndTime);
                            // This replaces the map that SetData's DoPreview just stored with the
                            // server item's own selection, and it becomes the baseline for this
                            // session.
                            _lastSelectedTagsValuesAndComponents = new SortedTagMap(_serverTreeItemVM.SelectedTagsValuesAndComponents);
                            _lastDisplayTags = _serverTreeItemVM.DisplayTags;
                        }
                        else
                            ClearData();
                    }
                }

                // Raised on every set, even when the value is unchanged, together with the caption
                // that depends on it.
                RaisePropertyChanged(nameof(IsVisible), nameof(OpenTreeSettingsCaption));
            }
        }

        public bool IsTagsEmpty
        {
            get => _isTagsEmpty;
            set
            {
                _isTagsEmpty = value;
                RaisePropertyChanged(nameof(IsTagsEmpty));
            }
        }

        public string AdditionalMessage
        {
            get => _additionalMessage;
            set
            {
                _additionalMessage = value;
                RaisePropertyChanged(nameof(AdditionalMessage));
            }
        }

        public string OpenTreeSettingsCaption
        {
            get
            {
                if (!IsVisible)
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_Components_OpenTreeSettings", "Open tree settings");
                else
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_Components_HideTreeSettings", "Hide tree settings");
            }
        }

        #endregion

        #region Ctor/Init

        public TagsSelectionViewModelCUI(SelectComponentsSelectedItemsDataSource dataSource) : base
                (TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_ComponentsGroup_TagSelection", "Tag Selection"))
        {
            SelectedTags = new ObservableCollection<TagViewModelCUI>();
            AvailableTags = new ObservableCollection<TagViewModelCUI>();
            _selectedTagsMap = new Dictionary<ConfigurationParameterBase, TagViewModelCUI>();
            _availableTagsMap = new Dictionary<ConfigurationParameterBase, TagViewModelCUI>();
            _dataSource = dataSource;
            // When the data source has no map, both fields stay null, and CancelSelection then
            // passes null to SetSelection.
            if (_dataSource.TagSelectionMap != null)
            {
                _lastSelectedTagsValuesAndComponents = _dataSource.TagSelectionMap;
                _initSelectedTagsValuesAndComponents = _dataSource.TagSelectionMap;
            }

            ClearSelectedTagsCommand = new DelegateCommand(() => ClearSelectedTags());
            CancelSelectionCommand = new DelegateCommand(() => CancelSelection());
            SaveSelectionCommand = new DelegateCommand(() => SaveSelection());
            ToggleButtonOpenCloseCommand = new DelegateCommand<bool?>((Nullable<bool> isChecked) => ToggleButtonOpenClose(isChecked));
            ShowSaveButton = false;
            // Any add or remove in SelectedTags after initialization triggers a preview through
            // this handler.
            SelectedTags.CollectionChanged += CollectionChangedHandler;
        }

        #endregion

        #region Events

        public event EventHandler TagSelectionChanged;

        private void FireTagSelectionChanged()
        {
            if (TagSelectionChanged != null)
                TagSelectionChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Methods

        private static readonly object _lock = new object();

        private void SetData(TelroLor.PQZDateTime start, TelroLor.PQZDateTime end)
        {
            // The lists are cleared first, so a call with no server item or no tags leaves the
            // panel empty.
            ClearData();
            if (_serverTreeItemVM == null)
            {
                return;
            }

            TagMap? serverAvailableTags = _serverTreeItemVM.GetServerAvailableTags();
            SortedTagMap? selectedTags = _serverTreeItemVM.SelectedTagsValuesAndComponents;
            IEnumerable<ConfigurationParameterBase> availableParams = null;

            if (serverAvailableTags != null)
                availableParams = serverAvailableTags.GetTags();

            // With no tags on the server, the panel shows the administrator hint and flags
            // IsTagsEmpty, and no preview is run.
            if (availableParams == null || availableParams.Count() == 0)
            {
                AdditionalMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_TagSelection_NoSelectedTagsAdditionalMessageAdmin", @"In order to Order components by tags on a specific server, go to the ""Server Tags"" tab at that server configuration window (under ""System module"").");
                IsTagsEmpty = true;
                return;
            }

            AdditionalMessage = string.Empty;
            IsTagsEmpty = false;
            _isInitializing = true;
            availableParams = serverAvailableTags.GetTags();
            foreach (ConfigurationParameterBase parameter in availableParams)
            {
                ConfigurationValuesAndComponents availableValuesAndComponents = serverAvailableTags.GetValuesAndComponents(parameter);
                ConfigurationValuesAndComponents selectedValuesAndComponents = null;
                if (selectedTags != null && selectedTags.IsTagExist(parameter))
                {
                    selectedValuesAndComponents = selectedTags.GetValuesAndComponents(parameter);
                }

                // Each tag view model gets both callbacks, so a tag-level toggle reaches
                // SelectUnselectTagHandler and a value-level toggle reaches
                // SelectUnselectTagValueHandler.
                var newVM = new TagViewModelCUI(parameter, availableValuesAndComponents, selectedValuesAndComponents, SelectUnselectTagHandler, SelectUnselectTagValueHandler);
                AvailableTags.Add(newVM);
                _availableTagsMap.Add(parameter, newVM);
            }

            if (selectedTags != null)
            {
                foreach (ConfigurationParameterBase parameter in selectedTags.GetTags())
                {
                    // The indexer throws KeyNotFoundException if the saved selection names a tag
                    // the server no longer offers.
                    TagViewModelCUI tagVM = _availableTagsMap[parameter];
                    SelectedTags.Add(tagVM);
                    _selectedTagsMap.Add(parameter, tagVM);
                }
                SetSelectedTagsWidthAccordingToIndex();
            }

            _isInitializing = false;
            // DisplayTags reads through to the server item, so the view is told to re-read it for
            // the current item.
            RaisePropertyChanged("DisplayTags");

            // A preview runs even when nothing is selected; it then sends an empty map.
            DoPreview(start, end);
        }

        private void SelectUnselectTagHandler(TagViewModelCUI tagVM)
        {
            if (tagVM.IsSelected)
            {
                // The Contains checks keep SelectedTags and _selectedTagsMap free of duplicates
                // and in step. The add or remove then triggers CollectionChangedHandler to
                // preview.
                if (!SelectedTags.Contains(tagVM))
                {
                    SelectedTags.Add(tagVM);
                    _selectedTagsMap.Add(tagVM.Tag, tagVM);
                    SetSelectedTagsWidthAccordingToIndex();
                }
            }
            else
            {
                if (SelectedTags.Contains(tagVM))
                {
                    SelectedTags.Remove(tagVM);
                    _selectedTagsMap.Remove(tagVM.Tag);
                    SetSelectedTagsWidthAccordingToIndex();
                }
            }

            // Raised on every call, even when the collections did not change.
            FireTagSelectionChanged();
        }

        private void SelectUnselectTagValueHandler()
        {
            DoPreview(_serverTreeItemVM.StartTime, _serverTreeItemVM.EndTime);
            // A value change neither touches SelectedTags nor raises TagSelectionChanged; it only
            // previews and marks the data dirty.
            _isNeedToSaveData = true;
        }

        /// <summary>
        /// Builds a new map in SelectedTags order. It returns an empty map, never null, when
        /// nothing is selected.
        /// </summary>
        private SortedTagMap GetSelectedTags()
        {
            SortedTagMap selectedTags = new SortedTagMap();

            if (SelectedTags.Count != 0)
            {
                foreach (TagViewModelCUI selectedTag in SelectedTags)
                {
                    ConfigurationValuesAndComponents valuesAndComponents = selectedTag.GetSelectedValuesAndComponents();
                    selectedTags.AddTagConfiguration(selectedTag.Tag, valuesAndComponents);
                }
            }

            return selectedTags;
        }

        /// <summary>
        /// The width follows the position. For example, after the first of three tags is removed,
        /// the former indexes 1 and 2 are reassigned 0 and 1.
        /// </summary>
        private void SetSelectedTagsWidthAccordingToIndex()
        {
            for (int i = 0; i < SelectedTags.Count; i++)
            {
                SelectedTags[i].SetWidthAccordingToIndex(i);
            }
        }

        private void ClearData()
        {
            SelectedTags.Clear();
            AvailableTags.Clear();
            _availableTagsMap.Clear();
            _selectedTagsMap.Clear();
        }

        private void SaveDataAccordingToUserDecision()
        {
            // Without unsaved changes the panel is cancelled silently; otherwise a modal Yes/No
            // dialog chooses between save and cancel.
            if (!_isNeedToSaveData)
            {
                CancelSelection();
            }
            else
            {
                string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveChanges", "Do you want to save changes ?");
                string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Save", "Save");
                if (MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    SaveSelection();
                }
                else
                {
                    CancelSelection();
                }
            }
        }

        private void ClearSelectedTags()
        {
            // Iterates a copy because SelectUnselectTagHandler removes each unselected tag from
            // SelectedTags while the loop runs.
            var selectedTagsClone = new List<TagViewModelCUI>(SelectedTags);
            foreach (TagViewModelCUI tag in selectedTagsClone)
            {
                tag.IsSelected = false;
            }
        }

        private void ToggleButtonOpenClose(Nullable<bool> isChecked)
        {
            // A null (indeterminate) state is ignored. Checking it sets DisplayTags on the server
            // item directly, which bypasses the property and so does not mark the data dirty;
            // unchecking cancels.
            if (isChecked != null)
            {
                if (isChecked == true)
                {
                    if (_serverTreeItemVM != null)
                    {
                        _serverTreeItemVM.DisplayTags = true;
                    }
                }
                else
                    CancelSelection();
            }
        }

        public void CancelSelection()
        {
            if (_serverTreeItemVM != null)
            {
                // Restores the map and DisplayTags saved at the last open or save.
                // _lastDisplayTags is false if the panel was never opened.
                _serverTreeItemVM.SetSelection(_initSelectedTagsValuesAndComponents, _lastDisplayTags);
            }

            IsVisible = false;
            _isNeedToSaveData = false;
        }

        public void SaveSelection()
        {
            _lastSelectedTagsValuesAndComponents = GetSelectedTags();
            // Both fields now refer to the same map, so a later cancel returns to exactly this
            // selection.
            _initSelectedTagsValuesAndComponents = _lastSelectedTagsValuesAndComponents;
            _serverTreeItemVM.SetSelection(_lastSelectedTagsValuesAndComponents, DisplayTags);
            // Storing the map in the data source lets a later TagsSelectionViewModelCUI built from
            // the same source start from this selection.
            _dataSource.TagSelectionMap = _lastSelectedTagsValuesAndComponents;
            IsVisible = false;
            _isNeedToSaveData = false;
            FireTagSelectionChanged();
        }

        private void DoPreview(TelroLor.PQZDateTime start, TelroLor.PQZDateTime end)
        {
            _lastSelectedTagsValuesAndComponents = GetSelectedTags();
            // The selection is applied for the given time range without being saved;
            // CancelSelection can still undo it.
            _serverTreeItemVM.ApplyTagSelection(_lastSelectedTagsValuesAndComponents, start, end);
        }

        private void CollectionChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. The Reset raised by Clear in ClearData, and Move or
            // Replace, neither preview nor mark the data dirty.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (!_isInitializing)
                        {
                            _isNeedToSaveData = true;
                            DoPreview(_serverTreeItemVM.StartTime, _serverTreeItemVM.EndTime);
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (!_isInitializing)
                        {
                            _isNeedToSaveData = true;
                            DoPreview(_serverTreeItemVM.StartTime, _serverTreeItemVM.EndTime);
                        }
                        break;
                    }
            }
        }
        #endregion
    }
}
