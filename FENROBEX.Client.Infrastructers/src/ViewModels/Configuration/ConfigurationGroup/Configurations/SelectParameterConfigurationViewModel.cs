/*
 * Wraps an optional string configuration parameter with a selection toggle and a test command.
 * Deselecting replaces the value with an empty STRING NoValue and suppresses validation errors, so
 * an unselected parameter never shows as invalid. The test command sends the current value, as the
 * firmware backup folder parameter, to the server identified by the composite key. It then
 * reflects the returned status through VisualState and NotificationMessage.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations
{
    public class SelectParameterConfigurationViewModel : ConfigurationParameterViewModel
    {
        private bool _isSelected;
        private IConfigurationService _confService;
        private ServerCompositeKey _serverKey;
        protected WizardVisualState _wizardVisualState;
        protected string _notificationMessage;
        public SelectParameterConfigurationViewModel(ServerCompositeKey serverKey, Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool ignoreSort = false)
            : base(paramValue, shouldChangedBeIgnored, ignoreSort)
        {

            this._serverKey = serverKey;
            // The configuration service is resolved from the service locator, so one must be
            // registered before construction.
            this._confService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            FENROBEXValue<string> val = this.Value as FENROBEXValue<string>;
            // A non-empty string value makes the parameter start selected. Otherwise it starts
            // unselected and DefaultSelected is set instead.
            if (val != null && !string.IsNullOrEmpty(val.Value))
            {
                this._isSelected = true;
            }
            else
            {
                DefaultSelected = true;
            }

            // The test can run only when the input is valid and a non-empty string value exists.
            this.TestCommand = new RelayCommand(Test, () => !this.IsInvalid && !this.IsEmpty());
        }

        /// <summary>
        /// Any non-string value, null included, counts as empty.
        /// </summary>
        private bool IsEmpty()
        {
            var check = Value as FENROBEXValue<string>;
            if (check == null || string.IsNullOrEmpty(check.Value))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Will indicate when it needs to go on as default
        /// imposed to configurations that are mandatory and not configurable
        /// </summary>
        public bool DefaultSelected {
            get;
            set;
        } 


        public ServerCompositeKey Server
        {
            get
            {
                return _serverKey;
            }
            set
            {
                _serverKey = value;
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Clearing the selection discards the value before revalidating. Selecting again
            // restores nothing, so a new value has to be entered.
            set
            {
                this._isSelected = value;
                if(!this._isSelected)
                {
                    this.SetNewValue(new NoValue(FENROBEXType.STRING));
                }

                Invalidate();
            }
        }

        /// <summary>
        /// After base validation, an unselected parameter is forced valid and the change is
        /// announced, since its value is meant to be blank.
        /// </summary>
        public override void Invalidate()
        {
            base.Invalidate();
            if(!this._isSelected && this.IsInvalid)
            {
                this.IsInvalid = false;
                this.RaisePropertyChanged("IsInvalid");
            }
        }
        protected override string ValidateInput(string columnName)
        {
            string errorStatus = base.ValidateInput(columnName);

            // The base check still runs, but its message is dropped while the parameter is
            // unselected.
            if(!this._isSelected)
            {
                return null;
            }

            return errorStatus;
        }

        public WizardVisualState VisualState
        {
            get { return _wizardVisualState; }
            set
            {
                _wizardVisualState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        public string NotificationMessage
        {
            get { return _notificationMessage; }
            set
            {
                _notificationMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public RelayCommand TestCommand { get; set; }

        /// <summary>
        /// Because this is async void, nothing awaits it, so every exception must be caught here.
        /// Failures are only logged and leave the state and message as last set.
        /// </summary>
        private async void Test()
        {
            try
            {
                this.NotificationMessage =  TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_TestBackupFolder", "Validating the backup folder");
                this.VisualState = WizardVisualState.Ongoing;
                ConfigurationParameterAndValueContainer confContainer = new ConfigurationParameterAndValueContainer(new System.Collections.Generic.List<ConfigurationParameterAndValue>()
                {
                    new ConfigurationParameterAndValue(this.Parameter, this.Value, PQZStatus.OK)
                });

                var confContainer2 = new ConfigurationParameterAndValueContainer();
                // The value is sent under the standard firmware backup folder parameter, not under
                // this view model's own parameter.
                confContainer2.Add(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FWUP_FolderToBackupFirmwareInServerComputer), this.Value);

                Tuple<PQZStatus, ConfigurationParameterAndValueContainer> result = await this._confService.SendOperation(    _serverKey, OperationType.TestFirmwareBackupFolder, confContainer2);

                // Any non-OK status shows Failed, and success returns the view to NotStarted. In
                // both cases the status description becomes the message.
                if (result.Item1 != PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Failed;
                }
                else
                {
                    this.VisualState = WizardVisualState.NotStarted;
                }

                this.NotificationMessage =  EnumHelper.Description(result.Item1);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
