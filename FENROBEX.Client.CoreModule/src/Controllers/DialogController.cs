/*
 * Supplies the application's modal dialogs through a single shared MEF export of
 * IDialogController. The constructor captures the WPF dispatcher and points the public delegate
 * properties at private methods. It also subscribes to CertificateValidationEvent, so that an
 * approval window is shown on the UI thread and the user's answer is written back onto the event
 * payload. Most methods follow one pattern: build a view model, set it as the window's
 * DataContext, block in ShowDialog, then read the result from the view model or window. The
 * certificate handler and ShowYesNoMessageTheadSafe marshal through the dispatcher, and the
 * network credentials dialog runs on its own STA thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.CoreModule.Views;
using FENROBEX.Client.CoreModule.ViewModels;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Events.CertificateValidation;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System.Threading;
using FENROBEX.Client.PQModule.ViewModels.Dialogs;
using System.Windows.Controls;
using FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard;
using TelroLor;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Controllers
{
    [Export(typeof(IDialogController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DialogController : IDialogController
    {
        private readonly IDataService _dataService;
        private readonly ILoggerFacade _logger;
        private readonly ICommunicationService _communicationService;
        private readonly ILicenseService _licenseService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True only while SetNetworkCredentials is blocked on its dialog thread. Calls arriving in
        /// that span return at once instead of opening a second dialog.
        /// </summary>
        private bool _isNetworkCredentialsDialogOpen;
        /// <summary>
        /// Taken from Application.Current when the controller is constructed, so the WPF
        /// Application must already exist at that point.
        /// </summary>
        private Dispatcher _dispatcher;
        [ImportingConstructor]
        public DialogController(IDataService dataservice, ICommunicationService communicationService, ILoggerFacade logger, ILicenseService licenseService, IEventAggregator eventAggregator)
        {
            _dataService = dataservice;
            _communicationService = communicationService;
            _logger = logger;
            _dispatcher = Application.Current.Dispatcher;
            _licenseService = licenseService;
            _eventAggregator = eventAggregator;
            // Callers reach these private methods only through the delegate properties.
            // OpendDialogCommand, unlike the others, has a public setter and can be replaced from
            // outside.
            AddServerCommand = AddServer;
            SelectComponentCommand = SelectComponent;
            SelectComponentForDragAndDropCommand = SelectComponentsForDragAndDrop;
            SetNetworkProxySettingsCommand = SetNetworkCredentials;
            OpendDialogCommand = SaveConfiguration;
            _isNetworkCredentialsDialogOpen = false;
            // Runs on the publisher's thread. Dispatcher.Invoke blocks that thread until the user
            // closes the approval window. If an exception is logged, a.Approved keeps whatever
            // value it already had.
            eventAggregator.GetEvent<CertificateValidationEvent>().Subscribe((a) => 
            {
                bool isSFTP = false;
                try
                {
                    string issuedBy = string.Empty;
                    string issuedTo = string.Empty;

                    // There are three cases. An X509 certificate supplies Subject and Issuer. A
                    // CertificateObj with a fingerprint switches to fingerprint approval, with
                    // empty names. Any other CertificateObj supplies Name and IssuerName. When
                    // both are null, the window is built with two empty strings.
                    if (a.Certificate != null)
                    {
                        issuedBy = a.Certificate.Subject;
                        issuedTo = a.Certificate.Issuer;
                        var sn = a.Certificate.Issuer;
                        UpdateNames(ref issuedBy, ref issuedTo, sn);
                    }
                    else if (a.CertificateObj != null)
                    {
                        if (!string.IsNullOrEmpty(a.CertificateObj.FingerPrint))
                            isSFTP = true;
                        else
                        {
                            issuedBy = a.CertificateObj.Name;
                            issuedTo = a.CertificateObj.IssuerName;
                            var sn = a.CertificateObj.IssuerName;
                            UpdateNames(ref issuedBy, ref issuedTo, sn);
                        }
                    }

                    bool res = false;
                    _dispatcher.Invoke(() =>
                    {
                        AproveCertificateViewModel vm = null;
                        if (!isSFTP)
                            vm = new AproveCertificateViewModel(issuedTo, issuedBy); 
                        else 
                            vm = new AproveCertificateViewModel(a.CertificateObj.FingerPrint);

                        AproveCertificateWindow view = new AproveCertificateWindow() { DataContext = vm };
                        view.ShowDialog();
                        res = vm.IsApproved;
                    });

                    // Only the IsApproved value read after the dialog closes reaches the payload.
                    // Closing the window without approving yields false.
                    a.Approved = res;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });
        }

        /// <summary>
        /// Splits the issuer string on commas. Each token starting with " OU" or " CN" has its
        /// first four characters removed and overwrites issuedTo or issuedBy respectively, so later
        /// matches win. For "CN=Root, OU=Unit, O=Org", only " OU=Unit" matches, setting issuedTo to
        /// "Unit". "CN=Root" has no leading space, so it leaves issuedBy unchanged.
        /// </summary>
        private static void UpdateNames(ref string issuedBy, ref string issuedTo, string sn)
        {
            try
            {
                var samAcctNameTokens = sn.Split(',');
                if (samAcctNameTokens.Count() > 0)
                {
                    foreach (var itm in samAcctNameTokens)
                    {
                        if (itm.StartsWith(" OU"))
                            issuedTo = itm.Remove(0, 4);
                        else if (itm.StartsWith(" CN"))
                            issuedBy = itm.Remove(0, 4);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        public Action<ServerCompositeKey?> AddServerCommand { get; private set; }
        public Action<string> SetNetworkProxySettingsCommand { get; private set; }
        public Func<Tuple<ServerCompositeKey, Guid>> SelectComponentCommand { get; private set; }
        public Func<IEnumerable<string>, Tuple<ServerCompositeKey, Guid>> SelectComponentForDragAndDropCommand { get; private set; }
        public Action<object[], Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>, string, string, bool> OpendDialogCommand { get; set; }
        
        public void ShowMessage(string title, string message)
        {
            var dialog = new MessageWindow(title, message, MessageWindowButtonType.OK) { CloseOnSuccessful = true };
            dialog.ShowDialog();
        }

        public PQZStatus OpenDownloadFileFromEventDialog(string serverUrl, Guid compID, int eventConfigurationID, string fileName)
        {
            var dialog = new DownloadFileFromEventView();
            var vm = new DownloadFileFromEventViewModel(serverUrl, compID, eventConfigurationID, fileName);
            dialog.DataContext = vm;
            // The download is started before the window is shown. The method returns OK whatever
            // happens inside the dialog.
            vm.Start();
            dialog.ShowDialog();
            return PQZStatus.OK;
        }

        private Tuple<ServerCompositeKey, Guid> SelectComponentsForDragAndDrop(IEnumerable<string> files)
        {
            var vm = new SelectComponentDialogViewModel(_dataService, _eventAggregator, _logger, this, files);
            new SelectComponentDialog() { DataContext = vm }.ShowDialog();
            Tuple<ServerCompositeKey, Guid> selectedComponent = null;
            // The method returns null when nothing was selected. CleanUp runs after the dialog
            // closes in either case.
            if (vm.SelectedComponent != null)
                selectedComponent = new Tuple<ServerCompositeKey, Guid>(vm.SelectedComponent.RootServerKey, vm.SelectedComponent.ComponentKey);

            vm.CleanUp();
            return selectedComponent;
        }

        private void SaveConfiguration(object[] data, Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>> saveDelegate, string message, string title, bool closeOnSuccess)
        {
            // The caller's delegate and data are handed to an OK/Cancel MessageWindow.
            // closeOnSuccess decides CloseOnSuccessful. Nothing is returned to the caller.
            var dialog = new MessageWindow(title, message, MessageWindowButtonType.OK_AND_CANCEL, saveDelegate, data) { CloseOnSuccessful = closeOnSuccess };
            dialog.ShowDialog();
        }

        private void AddServer(ServerCompositeKey? serverKey)
        {
            var configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            var vm = new AddServerViewModel(_dataService, _eventAggregator, configurationService, serverKey);
            new AddServerDialog() { DataContext = vm }.ShowDialog();
        }

        private void SetNetworkCredentials(string optiomnContent)
        {
            // Checked before the try, so an early return leaves the flag alone. The finally block
            // clears it only for the call that set it.
            if (_isNetworkCredentialsDialogOpen)
                return;

            try
            {
                _isNetworkCredentialsDialogOpen = true;

                ParameterizedThreadStart ts = new ParameterizedThreadStart((p) =>
                {
                    var vm = new SetNetworkCredentialsViewModel(_eventAggregator);
                    new SetNetworkCredentialsDialog() { DataContext = vm }.ShowDialog();
                });

                Thread thread = new Thread(ts);
                // WPF windows need an STA thread, so the dialog gets a dedicated thread with that
                // apartment state.
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                // Join blocks the caller until the dialog thread ends. This keeps
                // _isNetworkCredentialsDialogOpen true for the whole life of the dialog.
                thread.Join();
            }
            catch(Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
            finally
            {
                _isNetworkCredentialsDialogOpen = false;
            }
        }

        private Tuple<ServerCompositeKey, Guid> SelectComponent()
        {
            var vm = new SelectComponentDialogViewModel(_dataService, _eventAggregator, _logger, this, null);
            new SelectComponentDialog() { DataContext = vm }.ShowDialog();
            Tuple<ServerCompositeKey, Guid> selectedComponent = null;
            if (vm.SelectedComponent != null)
                selectedComponent = new Tuple<ServerCompositeKey, Guid>(vm.SelectedComponent.RootServerKey, vm.SelectedComponent.ComponentKey);
            
            vm.CleanUp();
            return selectedComponent;
        }

        public bool ShowYesNoMessageTheadSafe(string title, string message)
        {
            bool res = false;
            // Invoke runs the window on the UI thread and waits for it to close, so this can be
            // called from any thread. The result is true unless the window reports cancellation.
            _dispatcher.Invoke((Action)(() =>
            {
                MessageWindow msw = new MessageWindow(title, message, MessageWindowButtonType.YES_AND_NO) { CloseOnSuccessful = true };
                msw.ShowDialog();
                res = !msw.IsCancelled;
            }));

            return res;
        }

        public bool ShowYesNoMessage(string title, string message)
        {
            MessageWindow msw = new MessageWindow(title, message, MessageWindowButtonType.YES_AND_NO) { CloseOnSuccessful = true };
            msw.ShowDialog();
            return !msw.IsCancelled;
        }

        public bool ShowWindowsYesNoMessage(string title, string message)
        {
            MessageBoxButton button = MessageBoxButton.YesNo;
            MessageBoxImage icon = MessageBoxImage.Exclamation;
            // Uses the standard Windows message box rather than MessageWindow. The result is true
            // only for Yes, so No and closing the box both give false.
            return MessageBox.Show(message, title, button, icon) == MessageBoxResult.Yes;
        }

        public string AddNewUnit(IEnumerable<KeyValuePair<string, string>> existtingUnits)
        {
            string unitSymbol = string.Empty;
            try
            {
                // Only the Value of each pair goes into the set handed to the view model; the keys
                // are ignored. Any exception is logged, and the empty symbol is returned.
                var vm = new AddNewCustomUnitDialogViewModel(new HashSet<string>(existtingUnits.Select(n => n.Value)));
                new AddNewCustomUnitDialogView() { DataContext = vm }.ShowDialog();
                unitSymbol = vm.NewUnit;
            }
            catch (Exception e) 
            {
                UILoggerUtils.LogException(e, false);
            }

            return unitSymbol;      
        }

        public string SelectFile(IEnumerable<string> predefinedFileFormats, string fileTypeName = "Files")
        {
            var fileTypeNameMsg = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfiguration_All_Files_Type", "All files");
            var dlg = new Microsoft.Win32.OpenFileDialog();
            // Zero or null formats give a single all-files filter. One format, e.g. "csv", gives
            // "Files (*.csv)|*.csv" with no all-files entry.
            if (predefinedFileFormats == null || predefinedFileFormats.Count() == 0)
                dlg.Filter = fileTypeNameMsg + " (*.*)|*.*";
            else if (predefinedFileFormats.Count() == 1)
            {
                var format = predefinedFileFormats.First();
                dlg.DefaultExt = "."+format;
                dlg.Filter = string.Format(fileTypeName + " (*.{0})|*.{0}", format);
            }
            else
            {
                var format = predefinedFileFormats.First();
                dlg.DefaultExt = "." + format;
                StringBuilder pritty = new StringBuilder();
                pritty.Append("(");
                foreach (var type in predefinedFileFormats)
                {
                    pritty.Append("*.");
                    pritty.Append(type);
                    // The separator is left off after the last format, so the patterns read as
                    // "*.a;*.b".
                    if (type != predefinedFileFormats.Last())
                        pritty.Append(";");
                }
                
                pritty.Append(")");
                StringBuilder tmplt = new StringBuilder();
                foreach (var type in predefinedFileFormats)
                {
                    tmplt.Append("*.");
                    tmplt.Append(type);
                    if (type != predefinedFileFormats.Last())
                        tmplt.Append(";");
                }

                // For formats "csv" and "txt", this yields "Files (*.csv;*.txt)|*.csv;*.txt|All
                // files (*.*)|*.*". The first format becomes DefaultExt.
                string str = string.Format(fileTypeName + " {0}|{1}|" + fileTypeNameMsg + " (*.*)|*.*", pritty.ToString(), tmplt.ToString());
                dlg.Filter = str;
            }

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                return dlg.FileName;
            }
            
            // Returning an empty string, not null, signals that the dialog was cancelled.
            return string.Empty;
        }
        
        public void Login(ServerCompositeKey serverKey)
        {
            var dialog = new LoginDialog();
            var viewmodel = new LoginViewModule(_dataService, serverKey);
            dialog.DataContext = viewmodel;
            dialog.ShowDialog();
        }

        public void Logout(ServerCompositeKey serverKey)
        {
            string message = string.Empty;
            MessageWindowButtonType btns = MessageWindowButtonType.OK;
            message = "Are you sure you want to logout?";
            btns = MessageWindowButtonType.YES_AND_NO;
            // Asks for YES/NO confirmation and hands the private Logout overload to MessageWindow,
            // with the server key packed as the first element of an object array.
            var msgWnd = new MessageWindow("Logout", message, btns, Logout, new object[] { serverKey });
            msgWnd.ShowDialog();
        }

        private Tuple<PQZStatus, string> Logout(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // data must be the object array built by Logout(serverKey); any other shape throws on
            // the cast. The status is returned with its Description text.
            var serverKey = (ServerCompositeKey)((object[])data)[0];
            var res = _dataService.Logout(serverKey);
            Tuple<PQZStatus, string> status = null;
            if (res == PQZStatus.OK)
            {
                status = new Tuple<PQZStatus, string>(res, res.Description());
            }
            else
            {
                status = new Tuple<PQZStatus, string>(res, res.Description());
            }

            return status;
        }

        public PQZStatus OpenDeviceSpecialSettings(Infrastructers.Data.ServerCompositeKey serverKey, string deviceIP, string deviceType, bool autoTryToConnect = true)
        {
            PQZStatus status = PQZStatus.OK;
            try
            {
                // Only the "Pure_3_Phase" device type opens a dialog. Any other type returns OK
                // without showing anything.
                if (deviceType == "Pure_3_Phase")
                {
                    var dialog = new DeviceNetworksSettingsDialog();
                    dialog.Topmost = true;
                    var viewmodel = new DeviceNetworkSettingViewModel(serverKey, deviceIP, _communicationService, _dataService, deviceType, autoTryToConnect);
                    dialog.DataContext = viewmodel;
                    dialog.ShowDialog();
                    status = viewmodel.Result;
                }
            }
            catch (Exception)
            {
                // Every exception, whatever its cause, is reported as Err_DataBase.
                status = PQZStatus.Err_DataBase;
            }
            return status;
        }

        private async Task<Tuple<PQZStatus, string>> MaskUnmaskEventsOp(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // data must be an object array whose first element is the event list and whose second
            // is the mask flag. A missing or non-bool second element throws on the cast.
            var vars = data as object[];
            List<Tuple<string, Guid, long>> selectedEvents = vars[0] as List<Tuple<string, Guid, long>>;
            bool setUnsetMask = (bool)vars[1];

            var configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            // A successful call is reported with a translated success message, and a failure with
            // the status Description.
            PQZStatus res = await configurationService.MaskUnmaskEvents(selectedEvents, setUnsetMask);
            Tuple<PQZStatus, string> status = null;
            if (res == PQZStatus.OK)
            {
                status = new Tuple<PQZStatus, string>(res, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                status = new Tuple<PQZStatus, string>(res, res.Description());
            }

            return status;
        }

        public PQZStatus MaskUnmaskEvents(List<Tuple<string, Guid, long>> selectedEvents, bool setUnsetMask)
        {
            string message = string.Empty;
            MessageWindowButtonType btns = MessageWindowButtonType.OK;
            MessageWindow msgWnd = null;

            message = setUnsetMask ? TranslationManager.Instance.TranslateOrSetDefault("Investigation_MaskingEventApproveMessage", "Are you sure you want to mask events?") :
                TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnMaskingEventApproveMessage", "Are you sure you want to unmask events?");
            btns = MessageWindowButtonType.YES_AND_NO;
            msgWnd = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Investigation_MaskingEventDialogTitle", "Mask/Unmask events"), message, btns, true, MaskUnmaskEventsOp, new object[] { selectedEvents, setUnsetMask });
            msgWnd.ShowDialog();

            // A cancelled confirmation maps to Err_Cancelled. Otherwise the window's Result is
            // returned.
            if (msgWnd.IsCancelled)
                return PQZStatus.Err_Cancelled;

            return msgWnd.Result;
        }

        public PQZStatus OpenInstallLicenseWizardCommandHandler(bool isOnSturtup, string msg, ServerCompositeKey? serverKey)
        {
            try
            {
                WizardDialog win = new WizardDialog();
                InstallLicenseWizardViewModel vm = new InstallLicenseWizardViewModel(_licenseService, _dataService, _eventAggregator, _logger, isOnSturtup, msg, serverKey);
                win.ViewModel = vm;
                win.ShowDialog();
            }
            catch { }

            return PQZStatus.OK;
        }
        public bool OpenEventAggregationDuration(double duration, out double newDuration)
        {
            newDuration = duration;
            AggregateEventDurationDialog view = new AggregateEventDurationDialog();
            EventAggregationDurationDialogViewModel vm = new EventAggregationDurationDialogViewModel(duration);
            view.DataContext = vm;
            view.ShowDialog();
            // Returns false only when the view model reports cancellation. newDuration then keeps
            // the input value.
            if ((PQZStatus)vm.ResultStatus == PQZStatus.Err_Cancelled)
                return false;

            double d;
            // Parsing uses the current culture. If the text does not parse, the method still
            // returns true with the original duration; for example, 5 with input "abc" gives true
            // and 5.
            bool res = double.TryParse(vm.EventAggregationDuration, out d);
            if (res)
                newDuration = d;

            return true;
        }
    }
}
