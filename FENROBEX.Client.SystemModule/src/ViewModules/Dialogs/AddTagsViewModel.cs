/*
 * Runs the add-tags dialog, which switches between two workspaces: a list of existing taggable
 * configuration parameters and a form for creating a new custom tag configuration. The constructor
 * starts an asynchronous load from the configuration service. The result fills the list with
 * parameters the owner has not already chosen, and every loaded parameter is handed to the form
 * for its name check. Events from both workspaces call Invalidate, so the Add and switch buttons
 * re-query their enabled state. On Add, the chosen or newly created parameters go into
 * SelectedTags and RequestClose is raised; Cancel empties SelectedTags first, so the owner reads
 * an empty list.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System.Windows.Threading;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.TOU.Item;
using Enums = FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Implements ICloseViewModel: RequestClose asks the hosting window to close, and CanClose
    /// always allows it.
    /// </summary>
    class AddTagsViewModel : VisualStateViewModel, FENROBEX.CommonUI.ViewModels.ICloseViewModel
    {
        #region Fields

        private readonly ServerCompositeKey _serverKey;
        private readonly ServerCompositeKey _rootServerKey;
        private readonly IConfigurationService _configurationService;
        private readonly ISystemController _systemController;
        private string _stateMessage = string.Empty;
        private readonly HashSet<ConfigurationParameterBase> _selectedTags;
        /// <summary>
        /// Parameters the owner already has; they are left out of the existing-tags list when the
        /// load completes.
        /// </summary>
        private IEnumerable<ConfigurationParameterBase> _alreadySelectedTags;
        private Dispatcher _dispatcher;
        private object _currentWorkspace;
        /// <summary>
        /// The two workspaces are created once and reused, so switching back and forth keeps
        /// checked rows and typed values.
        /// </summary>
        private CreateNewTagConfigurationViewModel _createNewTagViewModel;
        private SelectExistingTagsViewModel _selectExistingTagsViewModel;
        public event EventHandler RequestClose;
        #endregion

        public AddTagsViewModel(IEnumerable<ConfigurationParameterBase> selectedTags,
                                ServerCompositeKey rootServerKey,
                                ServerCompositeKey serverKey,
                                IConfigurationService configurationService,
                                ISystemController systemController)
        {
            AvailableTags = new ObservableCollection<TagConfigurationViewModel>();
            _selectedTags = new HashSet<ConfigurationParameterBase>();
            _alreadySelectedTags = selectedTags;
            _serverKey = serverKey;
            _rootServerKey = rootServerKey;
            _configurationService = configurationService;
            _systemController = systemController;
            _dispatcher = Dispatcher.CurrentDispatcher;

            _createNewTagViewModel = new CreateNewTagConfigurationViewModel();
            // The form raises this when its name or values change; invalidating reruns IsValid,
            // which refreshes the error message shown for the form.
            _createNewTagViewModel.ConfigutationChanged += ONConfigutationChanged;

            _selectExistingTagsViewModel = new SelectExistingTagsViewModel(rootServerKey, serverKey, configurationService, systemController);
            // After a custom tag is deleted or edited in the list, UpdateTags reloads the list
            // from the service.
            _selectExistingTagsViewModel.TagUpdatedEvent += UpdateTags;

            // The dialog opens on the existing-tags list.
            Workspace = _selectExistingTagsViewModel;
            SelectedTags = new List<ConfigurationParameterBase>();
            // The constructor does not wait for the load to finish; the list fills when the
            // awaited service call completes.
            StartLoadTags();

            CancelCommand = new DelegateCommand(Cancel);
            // Add is enabled only while IsValid returns true, and that check is re-queried each
            // time Invalidate runs.
            AddCommand = new DelegateCommand(AddTags, () => { return IsValid(); });
            // Each switch command is disabled while its own workspace is shown; Invalidate after
            // the switch updates both buttons.
            SwitchToExistingTagConfigurationsCommand = new DelegateCommand(() => { Workspace = _selectExistingTagsViewModel; Invalidate(); }, () => { if (Workspace == _selectExistingTagsViewModel) return false; return true; });
            SwitchToNewTagConfigurationCommand = new DelegateCommand(() => { Workspace = _createNewTagViewModel; Invalidate(); }, () => { if (Workspace == _createNewTagViewModel) return false; return true; });
        }

        #region Methods
        private bool IsValid()
        {
            // A reference comparison decides which workspace the check applies to.
            if (Workspace == _selectExistingTagsViewModel)
            {
                // In the list view the check has no side effect: at least one row must be checked.
                return _selectExistingTagsViewModel.AvailableTags.Where(tag => tag.IsSelected).Count() > 0;
            }
            else
            {
                // In the form view the check also sets VisualState and NotificationMessage, so
                // each CanExecute query refreshes the error text; for example, an empty name shows
                // the name message from GetErrorMessage.
                if (_createNewTagViewModel.IsConfigurationValidForAdding())
                {
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.OK;
                    return true;
                }
                VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                NotificationMessage = _createNewTagViewModel.GetErrorMessage();
                return false;
            }
        }

        void ONConfigutationChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Raises CanExecuteChanged on the three commands so bound buttons call their CanExecute
        /// delegates again; for Add this reruns IsValid.
        /// </summary>
        private void Invalidate()
        {
            (AddCommand as DelegateCommand).RaiseCanExecuteChanged();
            (SwitchToExistingTagConfigurationsCommand as DelegateCommand).RaiseCanExecuteChanged();
            (SwitchToNewTagConfigurationCommand as DelegateCommand).RaiseCanExecuteChanged();
        }

        public object Workspace
        {
            get { return _currentWorkspace; }
            set
            {
                _currentWorkspace = value;
                RaisePropertyChanged("Workspace");
            }
        }
        #endregion

        #region Load tags

        /// <summary>
        /// Callers cannot await this method. It shows a Working state, then either an Error state
        /// with the status description, or an OK state followed by the loaded parameters. An
        /// exception is only logged, and the Working state and message stay in place.
        /// </summary>
        private async void StartLoadTags()
        {
            VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Working;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_Tags_Msg_LoadingTags", "Loading tags..");
            try
            {
                FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>> result =
                    await _configurationService.GetTaggebleConfigurationParametersAsync(_rootServerKey, _serverKey);

                if (result.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(result.ResponseStatus);
                }
                else
                {
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.OK;
                    LoadAvailableTaggableParameters(result.Response);
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion

        #region UI Commands

        public ICommand CancelCommand { get; set; }

        public DelegateCommand AddCommand { get; set; }

        public DelegateCommand SwitchToExistingTagConfigurationsCommand { get; set; }

        public DelegateCommand SwitchToNewTagConfigurationCommand { get; set; }
        #endregion

        #region Binding data

        /// <summary>
        /// A collection of taggable configuration
        /// </summary>
        public ObservableCollection<TagConfigurationViewModel> AvailableTags { get; private set; }

        /// <summary>
        /// The selected tags
        /// </summary>
        public List<ConfigurationParameterBase> SelectedTags { get; set; }
        #endregion

        #region Add command
        /// <summary>
        /// Add configuration
        /// </summary>
        internal async void AddTags()
        {
            // From the list view, each checked row's parameter is added to SelectedTags and the
            // dialog closes without contacting the service.
            if (Workspace == _selectExistingTagsViewModel)
            {
                foreach (var tag in _selectExistingTagsViewModel.AvailableTags.Where(tag => tag.IsSelected))
                {
                    SelectedTags.Add(tag.Parameter);
                }
                Close();
            }
            else
            {
                // Check if it's a valid custom tag
                if (_createNewTagViewModel.IsConfigurationValidForAdding())
                {
                    // A Working state is shown while the service creates the custom configuration.
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Working;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_Tags_Msg_AddCustomConfiguration", "Create custom configuration");
                    FENROBEXResultStatusPair<ConfigurationParameterBase> result;
                    try
                    {
                        // Sends the name, description, both flags and a copy of the values from
                        // GetValues; the last argument is passed as false.
                        result = await _configurationService.CreateUpdateCustomConfiguration(_rootServerKey, _serverKey, _createNewTagViewModel.ConfigurationName, _createNewTagViewModel.Description, _createNewTagViewModel.IsExtendable, _createNewTagViewModel.IsEditable,  _createNewTagViewModel.GetValues(), false);
                    }
                    catch (Exception ex)
                    {
                        // A thrown call is logged and its message shown; returning keeps the
                        // dialog open so the user can try again.
                        UILoggerUtils.LogException(ex);
                        VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                        NotificationMessage = ex.Message;
                        return;
                    }
                    // A non-OK status also keeps the dialog open, showing the status description.
                    if (result.ResponseStatus != PQZStatus.OK)
                    {
                        VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                        NotificationMessage = EnumHelper.Description(result.ResponseStatus);
                    }
                    else
                    {
                        VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.OK;
                        // The owner receives the parameter returned by the service, not one built
                        // locally.
                        SelectedTags.Add(result.Response);
                        Close();
                    }
                }
                else
                {
                    // Reached when Add runs on an invalid form, for example one whose name is
                    // already used by a tag.
                    VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_Tags_Msg_CustomConfigurationInvalid", "Custom configuration invalid");
                }
            }
        }

        /// <summary>
        /// Handler for the list's TagUpdatedEvent, whose sender and args are ignored. The rows are
        /// cleared first so the reload does not append to the old rows.
        /// </summary>
        private void UpdateTags(object sender, EventArgs e)
        {
            _selectExistingTagsViewModel.AvailableTags.Clear();
            StartLoadTags();
        }

        public bool CanClose => true;

        #endregion

        #region Methods
        /// <summary>
        /// Example: the service returns five parameters and two of them are in
        /// _alreadySelectedTags, so three rows are added and NoTagsToSelect is false; if all five
        /// are already selected, no rows are added and NoTagsToSelect is true.
        /// </summary>
        private void LoadAvailableTaggableParameters(IEnumerable<ConfigurationParameterBase> taggebleParams)
        {
            if (taggebleParams != null && taggebleParams.Count() > 0)
            {
                // Except compares with the parameters' own equality and also drops duplicates from
                // the result.
                IEnumerable<ConfigurationParameterBase> tagsLeftToSelect = taggebleParams.Except(_alreadySelectedTags);
                _selectExistingTagsViewModel.NoTagsToSelect = tagsLeftToSelect != null && tagsLeftToSelect.Count() == 0;
                foreach (ConfigurationParameterBase taggebleParam in tagsLeftToSelect)
                {
                    TagConfigurationViewModel tagVM = new TagConfigurationViewModel(taggebleParam, null, null, ItemVisualState.Editable);
                    // Checking or unchecking a row re-queries Add, which needs at least one
                    // checked row.
                    tagVM.SelectionChanged += OnConfigurationSelected;
                    _selectExistingTagsViewModel.AvailableTags.Add(tagVM);
                }
            }
            // All loaded parameters, including ones already selected, go to the form so a new tag
            // cannot reuse any of their names.
            foreach (ConfigurationParameterBase taggebleParam in taggebleParams)
            {
                _createNewTagViewModel.AddExistingTag(taggebleParam);
            }
        }
        #endregion

        private void OnConfigurationSelected(object sender, EventArgs e)
        {
            Invalidate();
        }

        #region Methods

        /// <summary>
        /// Clearing SelectedTags before closing tells the owner that nothing was added.
        /// </summary>
        public void Cancel()
        {
            SelectedTags.Clear();
            Close();
        }

        /// <summary>
        /// Raises RequestClose when there is a subscriber; with none, nothing happens.
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
