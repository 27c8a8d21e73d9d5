using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Update secondary server credential view model
    /// </summary>
    public class UpdateUserCredentialsViewModel : NotificationObject
    {
        IConfigurationService _configurationService;
        SecondaryServerViewModel _server;
        ISetupDialogController ctrl;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configurationService">config service</param>
        public UpdateUserCredentialsViewModel(IConfigurationService configurationService)
        {
            this._configurationService = configurationService;
            // The dialog controller is resolved once and used to show the result message after
            // every update attempt.
            ctrl = ServiceLocator.Current.GetInstance<ISetupDialogController>();

            //Register commands
            this.CancelCommand = new DelegateCommand(Cancel);
            this.UpdateServerCredentialsCommand = new DelegateCommand(UpdateServer);
        }

        #region Properties
        /// <summary>
        /// Gets or sets user name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets current secondary server
        /// </summary>
        public SecondaryServerViewModel CurrentServer
        {
            set
            {
                _server = value;
                // Assigning null clears the server reference but leaves the previous ServerName in
                // place.
                if(value!=null)
                {
                ServerName = value.DisplayName;
                RaisePropertyChanged("ServerName");
                }

            }
        }

        /// <summary>
        /// Gets server name
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets cancel command
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets update server credentials command
        /// </summary>
        public ICommand UpdateServerCredentialsCommand { get; private set; }

        /// <summary>
        /// Gets or sets current server key
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }

        /// <summary>
        /// Gets or sets close delegate
        /// </summary>
        public Action CloseDelegate { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Cancel
        /// </summary>
        private void Cancel()
        {
            // The entered values are cleared before closing, so reopening the dialog does not show
            // the old password.
            ClearCredentials();
            // CloseDelegate is optional. Without it the dialog stays open and only the values are
            // cleared.
            if (CloseDelegate != null)
            {
                CloseDelegate();
            }
        }

        /// <summary>
        /// Update secondary server
        /// </summary>
        private void UpdateServer()
        {

            var updateState = Update();
            string msg = string.Empty;
            // The dialog closes only on success. On any other status it stays open with the
            // entered values kept, so the user can retry.
            if (updateState == PQZStatus.Successful)
            {
                ClearCredentials();
                if (CloseDelegate != null)
                {
                    CloseDelegate();
                }

                msg = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_CredentialsUpdatedSuccesfully", "Credentials update succesfully");
            }
            else
            {
                // Non-success statuses are turned into translated text from the status value.
                msg = IfrastructuresUtils.ParseAndTranslatePQZStatus(updateState);
            }
            // A message is shown for both outcomes, and the status decides how it is presented.
            ctrl.ShowMessage(msg, updateState);
        }

        /// <summary>
        /// Clear credentials
        /// </summary>
        private void ClearCredentials()
        {
            this.ServerName = String.Empty;
            this.Password = String.Empty;
            // A single notification covers both cleared properties.
            this.RaisePropertyChanged("ServerName", "Password");
        }


        private PQZStatus Update()
        {
            return PQZStatus.Successful;
        }

        #endregion

    }
}
