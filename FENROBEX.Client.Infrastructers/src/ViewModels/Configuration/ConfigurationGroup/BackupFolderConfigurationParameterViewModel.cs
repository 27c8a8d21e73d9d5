/*
 * Models a backup-folder path parameter that may not be empty and can be checked against a server.
 * The constructor gets the configuration service from the service locator and turns null values
 * off. It then validates the initial value, so the Test command can run only while IsInvalid is
 * false. Test puts the current Value under the backup-folder standard parameter in a container and
 * sends it as a connection-test operation to the server named by the stored key. It reports
 * progress and the returned status through VisualState and NotificationMessage, which the view
 * binds to.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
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

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup
{
    public class BackupFolderConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        private IConfigurationService _confService;
        private ServerCompositeKey _serverKey;

        public BackupFolderConfigurationParameterViewModel(ServerCompositeKey serverKey, IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool ignoreSort = false) : base(paramValue, shouldChangedBeIgnored, ignoreSort)
        {
            _serverKey = serverKey;
            _confService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IConfigurationService>();
            // The base constructor set AllowNullValues to true, so it must be turned off before
            // ValidateNullInput runs; with nulls allowed that call does nothing.
            AllowNullValues = false;


            _wizardVisualState = WizardVisualState.None;
            ValidateNullInput(paramValue.ConfigurationValue);

            // CanExecute reads IsInvalid, so whether the command can run follows the null
            // validation done here and in the Value setter.
            TestCommand = new RelayCommand(Test, () => IsInvalid == false);
        }
        protected WizardVisualState _wizardVisualState;
        public WizardVisualState VisualState
        {
            get
            {
                return _wizardVisualState;
            }
            set
            {
                _wizardVisualState = value;
                RaisePropertyChanged(() => VisualState);
            }
        }
        protected string _notificationMessage;
        public string NotificationMessage
        {
            get
            {
                return _notificationMessage;
            }
            set
            {
                _notificationMessage = value;
                RaisePropertyChanged(() => NotificationMessage);
            }
        }

        public RelayCommand TestCommand { get; set; }

        /// <summary>
        /// Because this is async void, the catch below is the only place a failed send is handled.
        /// On an exception it is logged, and VisualState and NotificationMessage keep whatever they
        /// held when the failure happened.
        /// </summary>
        private async void Test()
        {
            try
            {
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_TestBackupFolder", "Validating the backup folder");
                VisualState = WizardVisualState.InProgress;

                var temp = new ConfigurationParameterAndValueContainer();
                temp.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.App_FolderForBackupFileFullPath), Value);

                var result = await _confService.SendOperation(_serverKey, OperationType.PerformConnectionTest, temp);
                // Item1 is the status returned by the server. Any status other than OK shows the
                // error visual state, and in both cases the message shown is that status's enum
                // description.
                if (result.Item1 != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.OperationCausedAnError;
                }
                else
                {
                    VisualState = WizardVisualState.None;
                }
                NotificationMessage = EnumHelper.Description(result.Item1);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
