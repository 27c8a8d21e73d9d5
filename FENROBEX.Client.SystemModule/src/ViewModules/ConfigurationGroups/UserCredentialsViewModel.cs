/*
 * Lets the user change the password of the credentials stored for the server that this
 * configuration group points to. The three password properties feed two checks: the IDataErrorInfo
 * indexer, which gives per-field messages to the view, and the CanExecute predicate of
 * ChangePasswordCommand, which enables the command. When the command runs, it encrypts the old and
 * new passwords, sends an UpdateUserPassword operation for Configuration.ServerKey, and reports
 * the result in a dialog. After a success it hides the form and clears the fields. Loading and
 * refreshing do no work here.
 */
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Security;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Because the class implements IDataErrorInfo, bindings that validate query the indexer once
    /// per property, and Error returning null means no object-level message is ever shown.
    /// </summary>
    public class UserCredentialsViewModel : DynamicLoadedConfigurationGroupBase, IDataErrorInfo
    {
        /// <summary>
        /// This backing field starts false, so the change-password form is hidden until the toggle
        /// command runs.
        /// </summary>
        bool _resetPassword = false;
        const string MANDATORY_FIELD = "*";

        /// <summary>
        /// These fields start empty rather than null, so the empty checks in the indexer and in
        /// CanExecute start out invalid.
        /// </summary>
        string _oldPassord = string.Empty;
        string _newPassord = string.Empty;
        string _confirmNewPassword = string.Empty;
        public UserCredentialsViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_Title_User credentials", "User credentials"), dispatcher)
        {
            // Each call flips visibility and leaves the typed passwords untouched.
            ShowChangePasswordCommand = new DelegateCommand(() => {

                ShowResetPassword = !ShowResetPassword;
            });

            ChangePasswordCommand = new DelegateCommand(async () => {
                try
                {
                    // The user name is read from this server's own Credentials, while the
                    // old-password check compares against its RootServer.
                    var server = ConfigurationService.GetServer(Configuration.ServerKey);
                    var container = new ConfigurationParameterAndValueContainer();

                    var userName = server.Credentials.UserName;
                    container.AddParamWithValue<string>(StandardConfigurationEnum.Common_UserValidation_UserName, userName);

                    

                    // Both passwords go into the container encrypted with EncryptWithTripleDES,
                    // not as plain text.
                    container.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPassword, FENROBEX.Security.Encryption.EncryptWithTripleDES(NewPassword));
                    container.AddParamWithValue<string>(StandardConfigurationEnum.UserOldPassword, FENROBEX.Security.Encryption.EncryptWithTripleDES(OldPassword));
                    
                    
                   



                    // The status compared below is Item1 of the awaited result.
                    var changeResult = await ConfigurationService.SendOperation(Configuration.ServerKey, OperationType.UpdateUserPassword, container);
                    
                    
                    var dialogs = ServiceLocator.Current.GetInstance<IDialogController>();
                    string msg = string.Empty;
                    if (changeResult.Item1 == PQZStatus.OK)
                    {
                        msg = TranslationManager.Instance.TranslateOrSetDefault("System_Title_ChangePasswordSuccessful", "Password was successfully changed");
                    }
                    else
                    {
                       
                        // Any status other than OK counts as a failure, and its Description is
                        // appended to the message.
                        msg = TranslationManager.Instance.TranslateOrSetDefault("System_Title_ChangePasswordFailed", "Failed to change password") + " " + changeResult.Item1.Description();
                    }


                    dialogs.ShowMessage(TranslationManager.Instance.TranslateOrSetDefault("System_Title_ChangePassword", "Change password"), msg);
                    // On success the form is hidden and the fields are cleared; each setter raises
                    // CanExecuteChanged, so the command disables again.
                    if (changeResult.Item1 == PQZStatus.OK)
                    {
                        ShowResetPassword = false;

                        NewPassword = string.Empty;
                        ConfirmNewPassword = string.Empty;
                        OldPassword = string.Empty;
                        
                    }

                }
                catch (Exception ex)
                {
                    // An exception from the lookup, encryption, sending or the dialog is only
                    // logged, no message is shown, and the typed values stay.
                    ex.LogException(false);
                }

            }
            , () =>
            {
                // The predicate starts false, so an exception leaves the command disabled.
                var valid = false;

                try
                {
                    bool errorOccured;
                    string errMsg;

                    // The conditions short-circuit from left to right: empty checks first, then
                    // the server lookup and decryption, then the password policy, then the confirm
                    // equality. For example, a wrong old password stops before ValidatePassword is
                    // called. Unlike the indexer, this runs ValidatePassword whatever
                    // Common.UsePasswordConstains is, and it does not check for the user name.
                    valid = !string.IsNullOrEmpty(OldPassword) &&
                 !string.IsNullOrEmpty(NewPassword) &&
                 IsOldPasswordMatch() &&
                 ValidateUtils.ValidatePassword(NewPassword, out errorOccured, out errMsg)  &&
                 NewPassword == ConfirmNewPassword;




                }
                catch (Exception ex)
                {

                }

                return valid;


            });
        }
        /// <summary>
        /// Returns the message for the named property, or null when that property is valid. When no
        /// server exists for ServerKey, every property name, known or not, gets the
        /// CONFIGURATION_NOT_EXISTS description.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                
                var server = ConfigurationService.GetServer(Configuration.ServerKey);
                if (server != null)
                {
                    // The user-name and password comparisons below use the root server's
                    // credentials.
                    server = server.RootServer;
                }
                else
                {
                    return PQZStatus.CONFIGURATION_NOT_EXISTS.Description();
                }
                switch (columnName)
                {
                   

                    case nameof(NewPassword):

                        if (string.IsNullOrEmpty(NewPassword))
                        {

                            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        }
                        else // all this control only if new password not empty
                        {
                            // The policy and user-name checks run only when
                            // Common.UsePasswordConstains is true; otherwise any non-empty new
                            // password passes.
                            if (Common.UsePasswordConstains)
                            {
                                

                                    string ErrMsg;
                                    bool ErrorOccured;
                                    if (!ValidateUtils.ValidatePassword(NewPassword, out ErrorOccured, out ErrMsg))
                                    {
                                        return ErrMsg;
                                    }
                                    


                                
                                if (server != null)
                                {
                                    // The comparison ignores case through ToLower: with user name
                                    // "Admin", the password "myadmin1" is rejected.
                                    if (NewPassword.ToLower().Contains(server.Credentials.UserName.ToLower()))
                                    {
                                        return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserNamePattern_CouldNotContainUserName", "The password could not contain user name");
                                    }

                                }
                            }


                        }

                        break;
                    case nameof(ConfirmNewPassword):

                        // The confirm field is checked only once a new password exists, so an
                        // empty NewPassword leaves it without an error.
                        if (!string.IsNullOrEmpty(NewPassword))
                        {
                            if (string.IsNullOrEmpty(ConfirmNewPassword))
                            {

                                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");

                            }
                            else if (ConfirmNewPassword != NewPassword)
                            {

                                return TranslationManager.Instance.TranslateOrSetDefault("Setup_UserGeneralConfig_ConfirmActiveDirectoryPasswordDoesNotMatchCaption", "The passwords do not match");

                            }
                        }
                        break;

                   

                    case nameof(OldPassword):
                        if (!string.IsNullOrEmpty(OldPassword))
                        {
                            var valid = false;

                            try
                            {
                                valid = IsOldPasswordMatch(server);
                            }
                            catch (Exception ex)
                            {
                                
                            }
                            // An exception while comparing is treated the same as a mismatch.
                            if (!valid)
                            {
                                return TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_INVALID_OLD_PASSOWOR", "Invalid old password");
                            }
                        }
                        else
                        {
                            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        }

                        break;

                    default:
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up the server only when none is given, then compares the decrypted stored password
        /// of its RootServer with OldPassword using exact, case-sensitive string equality. Returns
        /// false when no server is found.
        /// </summary>
        private bool IsOldPasswordMatch(Server s=null)
        {
            if (s == null)
            {
                s = ConfigurationService.GetServer(Configuration.ServerKey);
            }
            if (s != null)
            {
                s = s.RootServer;
                return FENROBEX.Security.Encryption.DecryptWithTripleDES(s.Credentials.Password) == OldPassword;
            }

            return false;
        }

        /// <summary>
        /// Raises PropertyChanged so that a bound visibility follows each toggle.
        /// </summary>
        public bool ShowResetPassword
        {
            get => _resetPassword;
            set
            {

                _resetPassword = value;
                this.RaisePropertyChanged(nameof(ShowResetPassword));
            }
        }
        public DelegateCommand ShowChangePasswordCommand { get; set; }
        public DelegateCommand ChangePasswordCommand { get; set; }

        /// <summary>
        /// Unlike the other two password setters, this one also raises PropertyChanged before
        /// re-querying CanExecute.
        /// </summary>
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set
            {
                _confirmNewPassword = value;

                this.RaisePropertyChanged(nameof(ConfirmNewPassword));
                ChangePasswordCommand.RaiseCanExecuteChanged();
            }

        }

        /// <summary>
        /// Every change re-evaluates whether ChangePasswordCommand can run.
        /// </summary>
        public string NewPassword
        {
            get => _newPassord;
            set
            {
                _newPassord = value;


                ChangePasswordCommand.RaiseCanExecuteChanged();

            }
        }
        /// <summary>
        /// The old password also takes part in CanExecute, so its changes refresh the command too.
        /// </summary>
        public string OldPassword
        {
            get => _oldPassord;
            set
            {
                _oldPassord = value;


                ChangePasswordCommand.RaiseCanExecuteChanged();

            }
        }
        public string Error => null;

      

        /// <summary>
        /// There is no configuration to load; a completed short delay satisfies the base class's
        /// Task contract.
        /// </summary>
        protected override Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            return Task.Delay(1);
        }
        /// <summary>
        /// Refreshing likewise does nothing, and the cancellation token is not used.
        /// </summary>
        protected override Task StartRefresh(CancellationToken ct)
        {
            return Task.Delay(1);
        }
    }
}
