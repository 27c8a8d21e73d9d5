/*
 * Hosts two editors over one shared ConfigurationParameterAndValueContainer, a basic and an
 * advanced preset-configuration view model, and switches which one is shown. InitData builds both
 * and adds them to AvailableWorkspaces. The switch command swaps SelectedWorkspace and the button
 * caption, while presetConfigurationMode tracks which editor is active. Closing with OK requires
 * both editors to be valid, saves through the active editor, and then always saves the
 * component-name configuration through the basic one; cancel saves nothing.
 * GetPresetConfigurations returns the same container object that was passed to the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Basic and Advanced configurations View Model.
    /// </summary>
    public class PresetConfigurationWindowViewModel : NotificationObject, ICloseViewModel
    {
        #region members
        private BaseNamedViewModel _selectedWorkspace;
        /// <summary>
        /// Decides which editor saves on close; it is changed only in InitData and by the switch
        /// command.
        /// </summary>
        PresetConfigurationModeEnum presetConfigurationMode;
        private BasicPresetConfigurationViewModel _basicPresetVM;
        private AdvancedPresetConfigurationViewModel _advancedPresetVM;
        private ConfigurationParameterAndValueContainer _presetConfigurations;
        /// <summary>
        /// Starts as the advanced caption because the button names the editor it would switch to,
        /// and the basic editor is shown first unless only the advanced one is allowed.
        /// </summary>
        private string _switchBetweenBasicAndAdvancedConfigurationsButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AdvancedPresetConfiguraionCaption", "Advanced");
        #endregion

        public PresetConfigurationWindowViewModel(IDataService dataService, IEventAggregator eventAggregator, ILoggerFacade logger, ConfigurationParameterAndValueContainer presetConfigurations,
            bool showOnlyAdvancedConfiguration, bool isPureComponent, SupportedFileFormatType fileFormat)
        {
            _presetConfigurations = presetConfigurations;
            // Must be set before InitData, which reads it to choose the initial workspace and the
            // advanced editor's argument.
            ShowOnlyAdvancedConfigurations = showOnlyAdvancedConfiguration;
            InitData(fileFormat, isPureComponent);
            CloseCommand = new RelayCommand(CloseCommandHandler, CanCloseCommandHandler);
            // Switching is disabled when only the advanced configuration may be shown.
            SwitchBetweenBasicAndAdvancedConfigurationsCommand = new DelegateCommand(SwitchBetweenBasicAndAdvancedConfigurationsCommandHandler, () => { return !ShowOnlyAdvancedConfigurations; });
            CancelCommand = new DelegateCommand(Cancel);
        }

        #region properties
        public PQZStatus ResultStatus { get; private set; }
        public ICommand CloseCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SwitchBetweenBasicAndAdvancedConfigurationsCommand { get; set; }
        public ObservableCollection<BaseNamedViewModel> AvailableWorkspaces { get; set; }
        public bool ShowOnlyAdvancedConfigurations { get; set; }
        public BaseNamedViewModel SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set
            {
                _selectedWorkspace = value;
                RaisePropertyChanged("SelectedWorkspace");
            }
        }
        public string SwitchBetweenBasicAndAdvancedConfigurationsButtonCaption
        {
            get { return _switchBetweenBasicAndAdvancedConfigurationsButtonCaption; }
            set
            {
                _switchBetweenBasicAndAdvancedConfigurationsButtonCaption = value;
                RaisePropertyChanged("SwitchBetweenBasicAndAdvancedConfigurationsButtonCaption");
            }
        }
        #endregion properties

        #region public methods
        /// <summary>
        /// Gets all Preset Configrations.
        /// </summary>
        /// <returns>ConfigurationParameterAndValueContainer with configuration parameters and values.</returns>
        public ConfigurationParameterAndValueContainer GetPresetConfigurations()
        {
            return _presetConfigurations;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Inits the Basic and Advanced ViewModels, set the Active ViewModel on first.
        /// </summary>
        private void InitData(SupportedFileFormatType fileFormat, bool isPureComponent)
        {
            AvailableWorkspaces = new ObservableCollection<BaseNamedViewModel>();
            // Both editors are given the same container instance, which GetPresetConfigurations
            // later returns.
            _basicPresetVM = new BasicPresetConfigurationViewModel(_presetConfigurations, fileFormat, isPureComponent);
            AvailableWorkspaces.Add(_basicPresetVM);
            // The advanced editor receives the negated ShowOnlyAdvancedConfigurations flag.
            _advancedPresetVM = new AdvancedPresetConfigurationViewModel(_presetConfigurations, fileFormat, !ShowOnlyAdvancedConfigurations);
            AvailableWorkspaces.Add(_advancedPresetVM);
            // In advanced-only mode the mode is set explicitly; otherwise it keeps its default
            // value while the basic editor is selected.
            if (ShowOnlyAdvancedConfigurations)
            {
                presetConfigurationMode = PresetConfigurationModeEnum.Advanced;
                SelectedWorkspace = _advancedPresetVM;
            }
            else
            {
                SelectedWorkspace = _basicPresetVM;
            }
        }

        /// <summary>
        /// Handles the Close Command.
        /// </summary>
        private void CloseCommandHandler()
        {
            Close(false);
        }

        /// <summary>
        /// Checks if Close Command is Available to Execute.
        /// </summary>
        /// <returns>True if Close Command is Available to Execute.</returns>
        private bool CanCloseCommandHandler()
        {
            // Both editors must pass, whichever one is showing, because the OK path always calls
            // into the basic editor.
            return _basicPresetVM.IsValid() && _advancedPresetVM.IsChannelConfigurationValid();
        }

        /// <summary>
        /// Handles the Switch Between Basic And Advanced Configurations Command.
        /// </summary>
        private void SwitchBetweenBasicAndAdvancedConfigurationsCommandHandler()
        {
            // Each switch flips the mode, the selection and the caption together, so the caption
            // always names the hidden editor.
            if (presetConfigurationMode == PresetConfigurationModeEnum.Basic)
            {
                presetConfigurationMode = PresetConfigurationModeEnum.Advanced;
                SelectedWorkspace = _advancedPresetVM;
                SwitchBetweenBasicAndAdvancedConfigurationsButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_BasicPresetConfiguraionCaption", "Basic");
            }
            else
            {
                presetConfigurationMode = PresetConfigurationModeEnum.Basic;
                SelectedWorkspace = _basicPresetVM;
                SwitchBetweenBasicAndAdvancedConfigurationsButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AdvancedPresetConfiguraionCaption", "Advanced");
            }
        }

        /// <summary>
        /// Closes the window and sets the result status.
        /// </summary>
        /// <param name="isCanceled">True if Close command was cancelled, false otherwise.</param>
        private void Close(bool isCanceled)
        {
            if (isCanceled)
            {
                ResultStatus = PQZStatus.CANCELED;
            }
            else
            {
                ResultStatus = PQZStatus.OK;
                // Only the active editor's SavePresetConfigurations is called.
                if (presetConfigurationMode == PresetConfigurationModeEnum.Basic)
                {
                    _basicPresetVM.SavePresetConfigurations();
                }
                else
                {
                    _advancedPresetVM.SavePresetConfigurations();
                }
                // Runs in both modes, after the preset save.
                _basicPresetVM.SaveCompNameConfiguration();
            }
            // Raised after ResultStatus is set, so the listener sees the final status.
            RaiseRequestClose();
        }
        #endregion private methods

        #region ICloseViewModel
        public event System.EventHandler RequestClose;
        private void RaiseRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public bool CanClose { get { return false; } }
        public void Cancel()
        {
            // Cancel skips all saving and only records CANCELED.
            Close(true);
        }
        #endregion ICloseViewModel
    }
}
