/*
 * View model for a login dialog. It collects a user name, password, authentication type and
 * stay-logged-in flag, checks them, and asks the injected data service to log in to the server
 * named by the server key. Login runs from LoginCommand or from the Enter key through Invoke. It
 * shows a sending state, awaits the login, and then either requests the user's authorized
 * operations and raises RequestClose, or shows the failure text. VisualState drives IsEnabled,
 * CanExecuteLogin, CanClose, CanInvoke and the cancel button caption, so each change of state must
 * be followed by change notifications for the properties computed from it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    public class LoginViewModule: NotificationObject, ICloseViewModel, IInvokeFormOnEnterKeyViewModel
    {
        private const string MANDATORY_FIELD = "*";
        #region Variables for fields.
        private ServerCompositeKey _serverKey;
        private IDataService _dataService;

        private MessageWindowVisualState _vState;
        private System.Windows.Threading.Dispatcher _dispatcher;
        private string _message;
        private string _watermarkTextUserName;
        private AuthenticationType _selectedAuthentication;
        #endregion

        #region Constructor intilize some command.
        public LoginViewModule(IDataService dataService, ServerCompositeKey serverKey)
        {
            _serverKey = serverKey;
            _dataService = dataService;
            StayLoggedIn = true;
            // Fenrobex is the starting type, so the watermark set on the next line matches it
            // without going through the SelectedAuthentication setter.
            _selectedAuthentication = AuthenticationType.Fenrobex;
            _watermarkTextUserName = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_UsernamePattern", "User name");
            CancelCommand = new DelegateCommand(Close);
            LoginCommand = new DelegateCommand(Login);
            // Captures the dispatcher of the thread that builds this object; Login posts its final
            // state changes through it.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }
        #endregion
        #region Properties
        public string WatermarkTextUserName
        {
            get { return _watermarkTextUserName; }
            set
            {
                _watermarkTextUserName = value;
                RaisePropertyChanged(nameof(WatermarkTextUserName));
            }
        }
        /// <summary>
        /// Switching to Windows or Fenrobex swaps the user name watermark to the matching pattern
        /// and clears Password, so a password typed for one scheme is not sent under the other.
        /// </summary>
        public AuthenticationType SelectedAuthentication
        {
            get { return _selectedAuthentication; }
            set
            {
                _selectedAuthentication = value;
                if (_selectedAuthentication == AuthenticationType.Windows)
                {
                    string watermarkTextUserName = TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_AddServerDialog_DomainPattern", "Domain\\User name");
                    WatermarkTextUserName = watermarkTextUserName;
                    Password = string.Empty;
                }
                else if (_selectedAuthentication == AuthenticationType.Fenrobex)
                {
                    string watermarkTextUserName = TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_AddServerDialog_UsernamePattern", "User name");
                    WatermarkTextUserName = watermarkTextUserName;
                    Password = string.Empty;
                }
                
            }
        }
        /// <summary>
        /// Expression-bodied, so every read builds the list again from EnumHelper.
        /// </summary>
        public IEnumerable<ValueAndDescription> AuthenticationTypes => EnumHelper.GetAllValuesAndDescriptions<AuthenticationType>();
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool StayLoggedIn { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand LoginCommand { get; set; }
        public string NotificationMessage
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(NotificationMessage));
            }
        }
        public MessageWindowVisualState VisualState
        {
            get { return _vState; }
            set
            {
                _vState = value;
                RaisePropertyChanged(nameof(VisualState));
            }
        }
        /// <summary>
        /// Reads "Close" only in the complete state, otherwise "Cancel"; Login raises its change
        /// notification only after a failed login.
        /// </summary>
        public string CancelButtonCaption
        {
            get
            {
                if (VisualState == MessageWindowVisualState.PQZCompleteState)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                }
                return TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
            }
        }
        #endregion
        #region The parts of UI event.
        /// <summary>
        /// Runs on the thread that fires the command. If validation fails, nothing is sent, because
        /// CheckUserNameAndPassword has already shown the error.
        /// </summary>
        private async void Login()
        {
            if (!CheckUserNameAndPassword())
            {
                return;
            }
            
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            // Entering the sending state turns IsEnabled, CanExecuteLogin, CanClose and CanInvoke
            // false until the login finishes.
            VisualState = MessageWindowVisualState.PQZSendLoadingState;
            // IsEnabled and CanExecuteLogin are computed from _vState, and the VisualState setter
            // notifies only itself, so they are raised here by name.
            RaisePropertyChanged(nameof(IsEnabled), nameof(CanExecuteLogin));
            // The selected authentication type is not passed; only the server key, the credentials
            // and the stay-logged-in flag are sent.
            var status = await _dataService.Login(_serverKey, UserName, Password, StayLoggedIn);
            if (status == PQZStatus.OK)
            {
                // The authorized-operations refresh is awaited on a thread-pool task before the
                // dialog closes, so RequestClose fires only after that request completes.
                await Task.Run(async () => {
                    // request for authorized permission.
                    await _dataService.SendRefreshUserAuthorizedOperationsRequestAsync(_dataService.GetServer(_serverKey));
                });
                // The state is reset to default before RequestClose is raised. Any exception from
                // closing is logged and not rethrown.
                _dispatcher.Invoke(delegate
                {
                    try
                    {
                        VisualState = MessageWindowVisualState.PQZDefaultState;
                        Close();
                    }
                    catch (System.Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                });
            }
            else
            {
                _dispatcher.Invoke(delegate
                {
                    try
                    {
                        // The error state re-enables the inputs and the login action, since
                        // IsEnabled and CanExecuteLogin are false only while sending or complete.
                        VisualState = MessageWindowVisualState.PQZErrorState;
                        NotificationMessage = status.Description();
                        RaisePropertyChanged(nameof(IsEnabled), nameof(CanExecuteLogin), nameof(CancelButtonCaption));
                    }
                    catch (System.Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                });
            }
        }
        /// <summary>
        /// The checks run in order and stop at the first failure: empty user name, then empty
        /// password, then a format rule that depends on the authentication type. Each failure sets
        /// the error state and its message and returns false.
        /// </summary>
        private bool CheckUserNameAndPassword()
        {
            bool isOk = true;
            if (string.IsNullOrEmpty(UserName))
            {
                VisualState = MessageWindowVisualState.PQZErrorState;
                NotificationMessage = PQZStatus.Inf_AddServerDialog_Username_Empty.Description();
                isOk = false;
            }
            else if (string.IsNullOrEmpty(Password))
            {
                VisualState = MessageWindowVisualState.PQZErrorState;
                NotificationMessage = PQZStatus.Inf_AddServerDialog_Password_Empty.Description();
                isOk = false;
            }
            else if (_selectedAuthentication == AuthenticationType.Fenrobex)
            {
                // Under Fenrobex, a name that IsDomainUserGroup accepts is rejected, and the
                // message names '\' as the invalid character.
                if (PermissionUtils.IsDomainUserGroup(UserName))
                {
                    VisualState = MessageWindowVisualState.PQZErrorState;
                    NotificationMessage =
                        TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_AddServerDialog_UsernamePattern_ContainsInvalidCharacters",
                            "'User name' field contains invalid character") + ": '\\'";
                    isOk = false;
                }
            }
            else
            {
                if (!PermissionUtils.IsDomainUserGroup(UserName))
                {
                    VisualState = MessageWindowVisualState.PQZErrorState;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_AddServerDialog_DomainPattern_IncorrectUsernameFormat",
                        "Incorrect User name format: 'Domain\\User name'");
                    isOk = false;
                }
            }
            return isOk;
        }
        #endregion
        #region The dependency states on controls (or the fields!)
        /// <summary>
        /// Both properties are false in the sending and complete states and true in all others.
        /// </summary>
        public bool IsEnabled => _vState != MessageWindowVisualState.PQZCompleteState && _vState != MessageWindowVisualState.PQZSendLoadingState;
        public bool CanExecuteLogin => _vState != MessageWindowVisualState.PQZSendLoadingState && _vState != MessageWindowVisualState.PQZCompleteState;
        #endregion
        #region Implementation ICloseViewModel
        public event System.EventHandler RequestClose;
        /// <summary>
        /// Raises RequestClose with null event arguments; with no subscribers it does nothing.
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, null);
            }
        }
        /// <summary>
        /// Closing is refused only while a login request is in flight.
        /// </summary>
        public bool CanClose => VisualState != MessageWindowVisualState.PQZSendLoadingState;
        /// <summary>
        /// Cancel applies the same rule as CanClose: it is ignored during the sending state.
        /// </summary>
        public void Cancel()
        {
            if (VisualState != MessageWindowVisualState.PQZSendLoadingState)
            {
                Close();
            }
        }
        #endregion
        #region Implementation IInvokeFormOnEnterKeyViewModel
        public bool CanInvoke
        {
            get
            {
                return VisualState != MessageWindowVisualState.PQZSendLoadingState;
            }
        }
        /// <summary>
        /// Enter-key path; it calls Login directly, the same as LoginCommand does.
        /// </summary>
        public void Invoke()
        {
            Login();
        }
        #endregion
    }
}
