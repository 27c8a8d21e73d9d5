/*
 * Shows a server's license details as a list of read-only rows and keeps them current. The
 * constructor resolves services through the service locator and subscribes CheckLicense to server
 * license updates. For a root server it also sets the group state from license and maintenance
 * expiry. LoadConfigurationImpl fetches the license configuration while the server is logged in
 * and passes it to AssignLicense, which clears Parameters and rebuilds them through the Add*
 * helpers, each change marshalled onto the Dispatcher. While the group is selected, StartRefresh
 * repeats that fetch every 15 seconds. For admin users, AddLicenseID also appends update and
 * deactivate commands, and direct deactivation reloads the view.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.PrivateLabel;
using TelroLor;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System.Diagnostics;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class LicenseViewModel : ListConfigurationViewModel
    {
                        #region constants

        /// <summary>
        /// Target passed to the link row that AddMaintanceNote shows when maintenance has lapsed
        /// and online license activation is enabled.
        /// </summary>
        private const string MAINTENANCE_LINK = "https://shop.vendor.example/pq-software/maintenance/";       

        #endregion constants

        /// <summary>
        /// These services are resolved once in the constructor and shared by the event handler, the
        /// load and refresh paths, and the command lambdas.
        /// </summary>
        private IDataService _ds;
        private ISecurityService _securityService;
        private ISystemController _sc;
        /// <summary>
        /// Opens the admin-approval dialog and the license install wizard for the commands built in
        /// AddLicenseID.
        /// </summary>
        private IDialogController _dController;
        private IEventAggregator _eventAggregator;
        
        public LicenseViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
            SupportRefreshOnSelection = true;

            _ds = (IDataService)ServiceLocator.Current.GetInstance(typeof(IDataService));
            _securityService = (ISecurityService)ServiceLocator.Current.GetInstance(typeof(ISecurityService));
            _sc = (ISystemController)ServiceLocator.Current.GetInstance(typeof(ISystemController));
            _eventAggregator = (IEventAggregator)ServiceLocator.Current.GetInstance(typeof(IEventAggregator));
            _dController = (IDialogController)ServiceLocator.Current.GetInstance(typeof(IDialogController));
            // The subscription is made before the initial state check, so later license updates
            // for this server re-evaluate the group state through CheckLicense.
            _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(CheckLicense);

            // A failing server lookup or security check is only logged, so construction still
            // succeeds and the group keeps whatever state the base constructor gave it.
            try
            {
                Server server = _ds.GetServer(configuration.ServerKey);
                // Only the root server's license decides the state here, and other servers are
                // left untouched. License expiry is tested first, so a server whose license and
                // maintenance have both lapsed gets LicenseNotAcceptable.
                if (server == server.RootServer)
                {
                    if (_securityService.IsLicenseExpired(server.GetServerCompositeKey()))
                    {
                        base.ConfigurationGroupState = FENROBEX.Client.Infrastructers.Enums.ConfigurationGroupState.LicenseNotAcceptable;
                    }
                    else if (_securityService.IsMaintenanceExpired(server.GetServerCompositeKey()))
                    {
                        base.ConfigurationGroupState = FENROBEX.Client.Infrastructers.Enums.ConfigurationGroupState.MaintenanceExpiredLicenseAcceptable;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        /// <summary>
        /// Events for other servers are ignored. Unlike the constructor, this handler does not test
        /// license expiry: it chooses only between MaintenanceExpiredLicenseAcceptable and Valid.
        /// </summary>
        private void CheckLicense(ServerDataUpdatedEventArgs obj)
        {
            if (base.Configuration.ServerKey.Equals(obj.ServerKey))
            {
                if (_securityService.IsMaintenanceExpired(base.Configuration.ServerKey))
                {
                    ConfigurationGroupState = FENROBEX.Client.Infrastructers.Enums.ConfigurationGroupState.MaintenanceExpiredLicenseAcceptable;
                }
                else
                {
                    ConfigurationGroupState = FENROBEX.Client.Infrastructers.Enums.ConfigurationGroupState.Valid;
                }
                // Raised explicitly so bindings on the group state see the change made from the
                // event callback.
                RaisePropertyChanged(() => this.ConfigurationGroupState);
            }
        }

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {           
            Server server = _ds.GetServer(dsConf.ServerKey);

            // When the server is missing or not logged in, the view shows the Disconnected
            // description and returns early, so the refresh loop is not started.
            if (server != null && server.ConnectionState == FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
            {
                var responce = await ConfigurationService.GetLicenseConfiguration(Configuration.ServerKey);
               
                // On a non-OK status, only the message and visual state change. The existing rows
                // stay, because only AssignLicense clears Parameters.
                if(responce.ResponseStatus != PQZStatus.OK)
                {
                    NotificationMessage = EnumHelper.Description(responce.ResponseStatus);       
                    VisualState = WizardVisualState.AcceptError;   
                }             
                else
                {
                    AssignLicense(server, responce);
                }
            }         
            else
            {
                VisualState = WizardVisualState.AcceptError;               
                NotificationMessage = EnumHelper.Description(FENROBEX.Data.Common.PQZStatus.Disconnected);
                return;
            }

            // The periodic refresh is started only for the group currently selected.
            if (IsSelected)
            {
                StartRefresh();
            }
        }

        /// <summary>
        /// Each pass waits 15 seconds before fetching, so the first refresh arrives 15 seconds
        /// after the load. The token is checked only at the top of each pass.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(15000);

                Server server = _ds.GetServer(Configuration.ServerKey);
              
                // When the server is not logged in, the pass is skipped with no message, and the
                // last rows and visual state remain on screen.
                if (server != null && server.ConnectionState == FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
                {
                    var responce = await ConfigurationService.GetLicenseConfiguration(Configuration.ServerKey);
                  
                    if(responce.ResponseStatus != PQZStatus.OK)
                    {
                        NotificationMessage = EnumHelper.Description(responce.ResponseStatus);                        
                        VisualState = WizardVisualState.AcceptError;
                    }                    
                    else
                    {
                        AssignLicense(server, responce);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every row from scratch, so repeated refreshes never duplicate entries. The
        /// order of the Add calls below sets the order in which rows appear.
        /// </summary>
        private void AssignLicense(Server server, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responce)
        {
            var ds = (IDataService)ServiceLocator.Current.GetInstance(typeof(IDataService));
            // Clears an AcceptError state left by an earlier failed load or refresh.
            VisualState = WizardVisualState.None;

            // Parameters is bound to the UI, and this method runs from async continuations and the
            // refresh loop, so each change goes through Dispatcher.Invoke.
            Dispatcher.Invoke(() => { Parameters.Clear(); });


            byte licenseTypeValue;
            bool isLicenseValid = true;


            // The return value is ignored: if the type is absent, licenseTypeValue keeps its
            // default of 0 and is cast to FENROBEXLicenseType as is.
            responce.Response.TryGetConfigurationValue(StandardConfigurationEnum.STD_LICENSE_TYPE, out licenseTypeValue);
            var type = (FENROBEXLicenseType)licenseTypeValue;

            // The type row shows the byte read from the response, with its enum description as the
            // display name.
            ClientConfigurationParameterAndValue clientConfigurationParameterAndValue = new ClientConfigurationParameterAndValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_LICENSE_TYPE],
                                                                                        new FENROBEXValueWithDisplayName<byte>(licenseTypeValue, FENROBEXType.UINT1, EnumHelper.Description(type)), PQZStatus.OK);

            ConfigurationParameterViewModel licenseType = new ConfigurationParameterViewModel(clientConfigurationParameterAndValue, false, false);
            licenseType.IsEditable = false;
            Dispatcher.Invoke(() => { Parameters.Add(licenseType); });

            // This one short date-time format is used for every date row built by the helpers
            // below.
            var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTimeShort, true);


            // The rows are chosen by server.LicenseType, not by the type just read from the
            // response.
            switch (server.LicenseType)
            {
                // For an Enterprise license, isLicenseValid stays true whatever the dates are. The
                // maintenance note comes first, then an expiry row only when a real expiry date
                // exists, and that date is re-read from the response by AddLicenseExpiredDay.
                case FENROBEXLicenseType.Enterprise:
                {
                        AddMaintanceNote(server, timeFormat);

                        if (server.LicenseExpiredDate.HasValue)
                        {
                            // PQZDateTime.MaxValue marks a license with no expiry, so no expiry
                            // row is added.
                            if (server.LicenseExpiredDate.Value != PQZDateTime.MaxValue)
                            {
                                AddLicenseExpiredDay(responce, timeFormat);
                            }
                        }

                        AddCuncurentUsers(server);
                        AddNumberOfComponents(server);
                        AddIssuedTo(server);
                        AddLicenseID(server);

                        break;
                    }
                // Example: an expiry date of yesterday sets isLicenseValid to false and adds only
                // the red expired row, with no maintenance note. An expiry date of next month adds
                // the maintenance note, takes validity from the maintenance check, then adds the
                // expiry row. MaxValue adds the maintenance note without an expiry row. With no
                // date at all, validity stays true and no maintenance note is shown.
                case FENROBEXLicenseType.Standard:
                    {
                        if (server.LicenseExpiredDate.HasValue)
                        {
                            if (server.LicenseExpiredDate.Value != PQZDateTime.MaxValue)
                            {
                                if(server.LicenseExpiredDate.Value < PQZDateTime.NowTelroLor)
                                {
                                    isLicenseValid = false;

                                    AddExpiredDayMessage(timeFormat, server.LicenseExpiredDate.Value);
                                }
                                else
                                {
                                    AddMaintanceNote(server, timeFormat);
                                    isLicenseValid = !_securityService.IsMaintenanceExpired(server.GetServerCompositeKey());

                                    AddFutureExpiredDay(timeFormat, server.LicenseExpiredDate.Value);
                                }
                            }
                            else
                            {
                                AddMaintanceNote(server, timeFormat);
                                isLicenseValid = !_securityService.IsMaintenanceExpired(server.GetServerCompositeKey());
                            }
                        }

                        AddNumberOfComponents(server);
                        AddIssuedTo(server);
                        AddLicenseID(server);

                        break;
                    }
                // With no license, only the type row is shown and the state is set valid.
                case FENROBEXLicenseType.None:
                    {
                        //nothing
                        break;
                    }
            }

            // Set after all rows are added, so the state matches the rows just built.
            IsInValidState = isLicenseValid;
        }

        /// <summary>
        /// The ID row is added only when LicenseID parses as a non-empty GUID. When parsing fails,
        /// lID stays Guid.Empty, and that value is captured by the deactivate command below.
        /// </summary>
        private void AddLicenseID(Server server)
        {           
            Guid lID;
            if (Guid.TryParse(server.LicenseID, out lID))
            {               
                if (lID != Guid.Empty)
                {
                    TextMessageConfigurationViewModel licenseStatus = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_LicenseID", "License ID"), server.LicenseID);
                    Dispatcher.Invoke(() => { Parameters.Add(licenseStatus); });
                }        
            }

            // The update and deactivate commands are offered only to admins. Non-admins see
            // information rows only.
            if(server.IsAdmin())
            {
                // A null setting is treated as not requiring admin permissions.
                bool adminPermissionsRequiere = server.IsAdminPermissionsRequiredForLicense.HasValue ? server.IsAdminPermissionsRequiredForLicense.Value : false;

                // Passed to the dialog controller as the approved action. It finds
                // ResetClientAsAdmin.exe beside the assembly that defines Server, starts it with
                // no window and with its output redirected, announces the exit, then ends this
                // process with code 1. It returns null when the helper is absent or when starting
                // it throws, which is logged.
                Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>> includedFunc = (d, ct, callback) =>
                {

                    Tuple<PQZStatus, string> errorMessage = null;
                    try
                    {
                        // CodeBase is a URI, so its unescaped path is turned into a local
                        // directory before the executable name is combined with it.
                        UriBuilder codeBase = new UriBuilder(Assembly.GetAssembly((typeof(Server))).CodeBase);
                        string path = Path.GetDirectoryName(Uri.UnescapeDataString(codeBase.Path));

                        string pathToExe = System.IO.Path.Combine(path, "ResetClientAsAdmin.exe");

                        if (File.Exists(pathToExe))
                        {
                            ProcessStartInfo psi = new ProcessStartInfo();
                            psi.FileName = pathToExe;
                            psi.RedirectStandardOutput = true;
                            psi.RedirectStandardError = true;
                            psi.UseShellExecute = false;
                            psi.CreateNoWindow = true;

                            Process proc = new Process();
                            proc.StartInfo = psi;
                            proc.EnableRaisingEvents = true;
                            proc.Start();
                            
                            // Published before Environment.Exit, because nothing runs after Exit.
                            // Subscribers get their only chance to react here.
                            _eventAggregator.GetEvent<ApplicationExitEvent>().Publish(new object());

                            Environment.Exit(1);
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException(false);
                    }

                    return errorMessage;
                };

                           
                // When admin permissions are required, the command only opens the approval dialog
                // that runs includedFunc. Otherwise it deactivates the license at once, stops the
                // refresh loop, and reloads, which rebuilds the rows and restarts the refresh if
                // the group is still selected.
                DeactivateCommandViewModel licenseDeactivate = new DeactivateCommandViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_DeactivateLicense", "Deactivate licenses"), new DelegateCommand(async () =>
                {
                    if (adminPermissionsRequiere)
                    {
                        try
                        {
                            string dialogTitle = TranslationManager.Instance.TranslateOrSetDefault("Core_DeactivateLicense_AprovalMessageTitle", "In order to install license for the first time , you should run with administrator privileges");

                            _dController.OpendDialogCommand(null, includedFunc, dialogTitle, "", true);

                        }
                        catch (Exception ex)
                        {
                            ex.LogException(false);
                        }
                    }
                    else
                    {
                        _sc.DeactivateLicense(lID, server.GetServerCompositeKey());
                        StopRefresh();

                        await LoadConfigurationImpl(Configuration);
                    }
                }                        
                ));

                // The admin-permission flag is copied onto the command only for the local server.
                // Commands for remote servers keep the default.
                if (server == _ds.GetLocalServer())
                {
                    licenseDeactivate.AdminPermissionsRequiered = adminPermissionsRequiere;
                }

                // Opens the install-license wizard for this server.
                CommandViewModel updateLicense = new CommandViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_UpdateeLicense", "Update licenses"), new DelegateCommand(() =>
                {
                    _dController.OpenInstallLicenseWizardCommandHandler(false, "", server.GetServerCompositeKey());
                }
                ));
               
                // Update is added before deactivate, and both come after the license ID row.
                Dispatcher.Invoke(() => { Parameters.Add(updateLicense); });
                Dispatcher.Invoke(() => { Parameters.Add(licenseDeactivate); });
            }
        }

        /// <summary>
        /// Adds nothing when the response has no expiry date. A date exactly equal to now fails the
        /// greater-than test and is shown as expired.
        /// </summary>
        private void AddLicenseExpiredDay(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responce, string timeValFormat)
        {
            PQZDateTime licenseExpiredDate;
            if (responce.Response.TryGetConfigurationValue(StandardConfigurationEnum.STD_LICENSE_EXPIRED_DATE, out licenseExpiredDate))
            {
                if (licenseExpiredDate > PQZDateTime.NowTelroLor)
                {
                    AddFutureExpiredDay(timeValFormat, licenseExpiredDate);
                }
                else
                {
                    AddExpiredDayMessage(timeValFormat, licenseExpiredDate);
                }
            }
        }

        /// <summary>
        /// A plain text row holding only the formatted date.
        /// </summary>
        private void AddFutureExpiredDay(string timeValFormat, PQZDateTime licenseExpiredDate)
        {
            TextMessageConfigurationViewModel licenseStatus = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_LicenseExpiredDate", "License expire date"),
                                                 licenseExpiredDate.ToString(timeValFormat));
            Dispatcher.Invoke(() => { Parameters.Add(licenseStatus); });
        }

        /// <summary>
        /// The message joins the translated prefix and the date with an extra space, and the row is
        /// marked red to flag the expiry.
        /// </summary>
        private void AddExpiredDayMessage(string timeValFormat, PQZDateTime licenseExpiredDate)
        {
            var message = TranslationManager.Instance.TranslateOrSetDefault("System_LicenseExpiredMessage", "License expired on ") + " " + licenseExpiredDate.ToString(timeValFormat);
            TextMessageConfigurationViewModel licenseStatus = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_LicenseStatus", "License expire date"),
                                                 message) { Status = Infrastructers.Enums.TextStatus.Red };

            Dispatcher.Invoke(() => { Parameters.Add(licenseStatus); });
        }

        /// <summary>
        /// No row is added unless a maintenance date exists and is later than PQZDateTime.MinValue,
        /// which is treated as unset. A future date gives a black row. A date now or in the past
        /// gives a red row, and the row becomes a link when online activation is enabled.
        /// </summary>
        private void AddMaintanceNote(Server server, string timeValFormat)
        {            
            if (server.LicenseMaintenanceExpiredDate.HasValue && server.LicenseMaintenanceExpiredDate > PQZDateTime.MinValue)
            {
                string maintenanceMessage = string.Empty;
                TextMessageConfigurationViewModel licenseStatus = null;

                if (server.LicenseMaintenanceExpiredDate.Value > PQZDateTime.NowTelroLor)
                {
                    maintenanceMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_MaintenanceWillExpireMessage", "The maintenance will expire on ") + server.LicenseMaintenanceExpiredDate.Value.ToString(timeValFormat);
                    licenseStatus = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_MaintenanceStatus", "Maintenance status"),
                                                     maintenanceMessage);  
                    licenseStatus.Status = Infrastructers.Enums.TextStatus.Black;
                }
                else
                {
                    // The two expired branches build the same message. They differ only in whether
                    // the row carries the maintenance link.
                    if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled)
                    {
                        maintenanceMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_MaintenanceExpiredMessage", "The maintenance expired on ") + server.LicenseMaintenanceExpiredDate.Value.ToString(timeValFormat);
                        licenseStatus = new LinkMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_MaintenanceStatus", "Maintenance status"),
                                                         maintenanceMessage, MAINTENANCE_LINK);
                        licenseStatus.Status = Infrastructers.Enums.TextStatus.Red;
                    }
                    else
                    {
                        maintenanceMessage = TranslationManager.Instance.TranslateOrSetDefault("System_License_MaintenanceExpiredMessage", "The maintenance expired on ") + server.LicenseMaintenanceExpiredDate.Value.ToString(timeValFormat);
                        licenseStatus = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_MaintenanceStatus", "Maintenance status"),
                                                        maintenanceMessage);
                        licenseStatus.Status = Infrastructers.Enums.TextStatus.Red;
                    }
                }
               
                Dispatcher.Invoke(() => { Parameters.Add(licenseStatus); });
            }
        }

        /// <summary>
        /// An empty or null IssuedTo adds no row and logs an error, which runs again on every
        /// refresh.
        /// </summary>
        private void AddIssuedTo(Server server)
        {
            TextMessageConfigurationViewModel issuedTo;
            if (!String.IsNullOrEmpty(server.IssuedTo))
            {
                issuedTo = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_License_IssuedTo", "Issued to"),
                server.IssuedTo);
                issuedTo.Status = Infrastructers.Enums.TextStatus.Black;
                Dispatcher.Invoke(() => { Parameters.Add(issuedTo); });
            }
            else
            {
                UILoggerUtils.LogError("License : Issued to - not defined", false);
            }
        }

        /// <summary>
        /// The row is added only when license permissions are available. GetLicensePermissions is
        /// called again to read NumberOfUsers.
        /// </summary>
        private void AddCuncurentUsers(Server server)
        {
            TextMessageConfigurationViewModel cuncurentUsers;
            if (server.GetLicensePermissions() != null)
            {
                cuncurentUsers = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_License_Number_of_users", "Number of Concurrent Users"),
                    server.GetLicensePermissions().NumberOfUsers.ToString());
                cuncurentUsers.Status = Infrastructers.Enums.TextStatus.Black;
                Dispatcher.Invoke(() => { Parameters.Add(cuncurentUsers); });
            }
        }

        /// <summary>
        /// Both limits come from the same license permissions object. When it is null, neither row
        /// is added.
        /// </summary>
        private void AddNumberOfComponents(Server server)
        {
            TextMessageConfigurationViewModel dorratorComponents;
            TextMessageConfigurationViewModel nonDorratorComponents;
            if (server.GetLicensePermissions() != null)
            {
                dorratorComponents = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_License_Number_of_dorrator_components", "Number of Dorrator components"),
                    server.GetLicensePermissions().MaxNumberOfDorratorAutoFetchingComponents.ToString());

                nonDorratorComponents = new TextMessageConfigurationViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_License_Number_of_non_dorrator_components", "Number of non Dorrator components"),
                          server.GetLicensePermissions().MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                dorratorComponents.Status = Infrastructers.Enums.TextStatus.Black;
                nonDorratorComponents.Status = Infrastructers.Enums.TextStatus.Black;

                Dispatcher.Invoke(() => { Parameters.Add(dorratorComponents); });
                Dispatcher.Invoke(() => { Parameters.Add(nonDorratorComponents); });
            }
        }

        /// <summary>
        /// Builds the type and expiry rows from the Server object alone, with no configuration
        /// response, as editable-disabled parameter rows. A future expiry date uses the short
        /// format, a past one uses the date's default ToString, and any exception is logged after
        /// any rows already added remain.
        /// </summary>
        private void AssingLicense(Server server)
        {
            Dispatcher.Invoke(() => { Parameters.Clear(); });

            try
            {
                var license = server.GetLicensePermissions();

                ClientConfigurationParameterAndValue clientConfigurationParameterAndValue = new ClientConfigurationParameterAndValue(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_LICENSE_TYPE],
                                                                            new FENROBEXValueWithDisplayName<byte>((byte)server.LicenseType, FENROBEXType.UINT1, EnumHelper.Description(server.LicenseType)), PQZStatus.OK);

                ConfigurationParameterViewModel licenseType = new ConfigurationParameterViewModel(clientConfigurationParameterAndValue, false, false);
                licenseType.IsEditable = false;
                Dispatcher.Invoke(() => { Parameters.Add(licenseType); });

                if (server.LicenseExpiredDate.HasValue)
                {
                    var format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTimeShort, true);

                    if (server.LicenseExpiredDate.Value > PQZDateTime.NowTelroLor)
                    {
                        ClientConfigurationParameterAndValue clientConfigurationParameterAndValue1 = new ClientConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_EXPIRED_DATE),
                                                                                new FENROBEXValue<string>(server.LicenseExpiredDate.Value.ToString(format)), PQZStatus.OK);

                        ConfigurationParameterViewModel expiredTime = new ConfigurationParameterViewModel(clientConfigurationParameterAndValue1, false, false);
                        expiredTime.IsEditable = false;
                        Dispatcher.Invoke(() => { Parameters.Add(expiredTime); });
                    }
                    else
                    {
                        var param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_EXPIRED_DATE);
                        string expiredMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_LicenseExpiredMessage", "License expired on ") + server.LicenseExpiredDate.Value.ToString();
                        ClientConfigurationParameterAndValue clientConfigurationParameterAndValue1 = new ClientConfigurationParameterAndValue(param,
                                                                                new FENROBEXValue<string>(expiredMessage), PQZStatus.OK);

                        ConfigurationParameterViewModel expiredTime = new ConfigurationParameterViewModel(clientConfigurationParameterAndValue1, false, false);
                        expiredTime.IsEditable = false;
                        Dispatcher.Invoke(() => { Parameters.Add(expiredTime); });
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }
    }
}
