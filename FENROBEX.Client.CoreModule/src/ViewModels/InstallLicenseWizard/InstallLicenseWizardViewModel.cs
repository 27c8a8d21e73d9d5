/*
 * Runs a license installation wizard whose pages are appended and removed as the user moves
 * through it, with a private state value deciding what the Next button does at each step. The
 * first page offers express mode, online key activation, offline request-file generation, loading
 * a license file, or a trial license form, and each choice appends its own page and sets the
 * state. Slow server calls run on one shared BackgroundWorker whose DoWork and RunWorkerCompleted
 * handlers are attached just before each run and detached in the completed handler, so each run
 * has only its own pair wired. Online key installs and license-file installs both end in the same
 * result parser, which may refresh the local service, offer its setup, or finish. Trial requests
 * go through an awaited license-service call instead of the worker.
 */
namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Logging;
    using Microsoft.Win32;
    using FENROBEX.Client.CoreModule.Enums;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Globals;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.View.Dialogs;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.License;
    using FENROBEX.Data.License.Common;
    using FENROBEX.Data.License.Enums;
    using FENROBEX.Data.PrivateLabel;
    using FENROBEX.Security.License;
    using FENROBEX.Translator;

    /// <summary>
    /// Pages, CurrentPage, CurrentPageIndex, VisualState, NotificationMessage and MoveNextCommand
    /// are not declared here, so they come from WizardViewModel; this class only decides which
    /// pages to add and which state to enter.
    /// </summary>
    internal class InstallLicenseWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// Index of the activation-mode page, passed to ClearOldWizardPages before online or
        /// offline step pages are appended after it.
        /// </summary>
        private const int SELECT_LISENCE_ACTIVATION_MODE_PAGE_INDEX = 0;
        /// <summary>
        /// Index of the license key page, passed to ClearOldWizardPages before the offline request
        /// page is appended after it.
        /// </summary>
        private const int PROVIDE_LICENSE_KEY_PAGE_INDEX = 1;
        /// <summary>
        /// Setup executable name, resolved in the directory of the assembly that holds RegionNames
        /// when the service setup is launched.
        /// </summary>
        private const string SETUP_FILE = "Service.exe";
        /// <summary>
        /// Name looked up among the installed Windows services to decide whether a local install
        /// should ask the service to reload its license.
        /// </summary>
        private const string SERVICE_NAME = "FENROBEX5Service";
        private const string SERVICE_NAME_DEBUG = "FENROBEX.ServerWinApp";
        /// <summary>
        /// Current wizard step; MoveToNextPage switches on it to pick the action for Next, and
        /// IsOnLastPage reads it to pick the button caption.
        /// </summary>
        private InstallLicenseWizardState _wizardState;
        /// <summary>
        /// One worker is shared by the key install, license file and request file operations; each
        /// operation adds its handlers before RunWorkerAsync and its completed handler removes
        /// them.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Express mode stays the default only on startup; the constructor replaces it with online
        /// or offline when the wizard is opened later.
        /// </summary>
        private LicenseActivationMode _selectedLicenseActivationMode = LicenseActivationMode.ContinueWithExpressMode;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataService _dataService;
        private ILicenseService _licenseService;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Kept so the first page can be rebuilt with the same startup flag after a trial request
        /// succeeds.
        /// </summary>
        private bool _isOnStartup;
        /// <summary>
        /// Set once a trial request succeeds; after that, rebuilding the first page outside startup
        /// no longer offers the trial option for an expired license.
        /// </summary>
        private bool _isTrialLicenseRequestSent;
        /// <summary>
        /// Target server for every license operation; the worker handlers report NotConnected when
        /// it is null.
        /// </summary>
        private Server _server;

        /// <summary>
        /// A non-empty msg is shown as an error as soon as the wizard opens; serverKey picks a
        /// specific server, otherwise the local one is used.
        /// </summary>
        public InstallLicenseWizardViewModel(ILicenseService licenseService, IDataService dataService, IEventAggregator eventAggregator, ILoggerFacade logger, bool isOnStartup, string msg, ServerCompositeKey? serverKey = null)
        {
            _isOnStartup = isOnStartup;
            _licenseService = licenseService;
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _isTrialLicenseRequestSent = false;
            _logger = logger;

            if (serverKey.HasValue)
            {
                _server = _dataService.GetServer(serverKey.Value);
            }
            else
            {
                _server = _dataService.GetLocalServer();
            }
            // A keyed server running on this machine is swapped for the local server object, so
            // the later comparison with GetLocalServer() in ParseLicenseInstalledResult takes the
            // local branch for it.
            if (serverKey.HasValue && _server.IsRunningOnLocalMashine)
            {
                _server = _dataService.GetLocalServer();
            }

            // Outside startup the express option is not preselected: online is preselected when
            // the private label enables online activation, otherwise offline.
            if (!isOnStartup)
            {
                if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled)
                {
                    _selectedLicenseActivationMode = LicenseActivationMode.Online;
                }
                else
                {
                    _selectedLicenseActivationMode = LicenseActivationMode.Offline;
                }

            }

            // The passed message is only displayed; it does not change which page or state the
            // wizard starts in.
            if (!string.IsNullOrEmpty(msg))
            {
                NotificationMessage = msg;
                VisualState = WizardVisualState.Error;

            }

            if (isOnStartup)
            {
                WizardName = TranslationManager.Instance.TranslateOrSetDefault("Core_License_InstallLicenseWizardCaption", "Install License");
            }
            else
            {
                WizardName = TranslationManager.Instance.TranslateOrSetDefault("Core_License_UpdateLicenseWizardCaption", "Update License");
            }
            // Captures the dispatcher of the thread constructing the view model.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Builds the activation-mode page, makes it current and sets the state to
            // SelectLicenseActivationMode.
            InitFirstPage(isOnStartup);
        }

        /// <summary>
        /// Decides whether the current step is the last one, which drives the Next/Finish caption.
        /// Example: on the first page with express mode selected it returns true, because Next
        /// there just closes the wizard.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                switch (_wizardState)
                {

                    case InstallLicenseWizardState.SelectLicenseActivationMode:
                        // Online and offline always add further pages, so the first page is not
                        // last for them; express mode closes directly.
                        switch (_selectedLicenseActivationMode)
                        {
                            case LicenseActivationMode.Online:
                            case LicenseActivationMode.Offline:
                                return false;
                            case LicenseActivationMode.ContinueWithExpressMode:
                                return true;
                            default:
                                return CurrentPageIndex == Pages.Count - 1;
                        }
                    case InstallLicenseWizardState.OfflineActivationMode:
                        // In offline mode the pages are the mode page at 0, the key page at 1 and
                        // the request page at 2, so only index 2 counts as last.
                        return CurrentPageIndex == 2;
                    // The service setup page is never shown as last even though Next there closes
                    // the wizard before starting the setup.
                    case InstallLicenseWizardState.InstallFENROBEXService:
                        return false;
                    // The trial form is followed by a success step, so it is never last.
                    case InstallLicenseWizardState.FillTrialLicenseForm:
                        return false;
                    default:
                        // States not listed above, such as SuccessfulFinish and
                        // CreateLicenseRequstFile, fall back to checking whether the current page
                        // is the last page in Pages.
                        return CurrentPageIndex == Pages.Count - 1;
                }
            }
        }

        /// <summary>
        /// Nothing is released here; worker handlers are detached by each completed handler
        /// instead.
        /// </summary>
        public override void CleanUp()
        {

        }

        public override string ModuleName
        {
            get
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Runs the action for Next according to the current state; each action either appends a
        /// page, starts a background operation, or closes the wizard.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            // Clears any error or status left by the previous step before the next action sets its
            // own.
            VisualState = WizardVisualState.NoneError;
            try
            {


                switch (_wizardState)
                {
                    case InstallLicenseWizardState.SelectLicenseActivationMode:
                        CreateWizardPagesAccordingLicenseActivationModeSelection();
                        break;
                    case InstallLicenseWizardState.OnlineActivationMode:
                        InstallLicense();
                        break;
                    case InstallLicenseWizardState.InstallFENROBEXService:
                        InstallFENROBEXService();
                        break;
                    case InstallLicenseWizardState.OfflineActivationMode:
                        CreateLicenseRequestLogic();
                        break;
                    case InstallLicenseWizardState.CreateLicenseRequstFile:
                    case InstallLicenseWizardState.SuccessfulFinish:
                        OnWizardClose();
                        break;
                    case InstallLicenseWizardState.FillTrialLicenseForm:
                        // The trial request is sent only when the form page reports valid input;
                        // otherwise the state stays and nothing is sent.
                        if (CurrentPage.IsValid())
                        {
                            await SendTrialVersionRequest(CurrentPage);
                        }
                        break;
                    // After a successful trial request, Next discards every page and rebuilds the
                    // first page; since _isTrialLicenseRequestSent is now true, the trial option
                    // returns only on startup.
                    case InstallLicenseWizardState.TrialLicenseSucceeded:
                        Pages.Clear();
                        InitFirstPage(_isOnStartup);
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends the trial form fields to the license service and sets the state from the status:
        /// OK moves to TrialLicenseSucceeded, any other status keeps the form with an error
        /// message.
        /// </summary>
        private async Task SendTrialVersionRequest(IWizardPage page)
        {
            // The page is the current page in FillTrialLicenseForm state, which GetTrialLicense
            // always sets to a TrialLicenseUserUnputPageViewModel.
            var  _VM = page as TrialLicenseUserUnputPageViewModel;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_SendTrialLicenseRequest","Requesting for trial license...");
            VisualState= WizardVisualState.Loading;
            PQZStatus _response;
            // Awaited from the UI thread, so the code after the call resumes there and can update
            // bound properties directly.
            _response = await _licenseService.SendRequestForTrialVersion(_VM.FullName,_VM.Email,_VM.Phone,_VM.Country);
            if (_response == PQZStatus.OK)
            {
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_TrialLicenseSummaryText", "Requesting for trial license key...");
                var nextPage = new TrialLicenceRequestSuccessfullPage();
                _wizardState = InstallLicenseWizardState.TrialLicenseSucceeded;
                _isTrialLicenseRequestSent = true;
                VisualState= WizardVisualState.Success;
               // Asks WPF to re-evaluate command CanExecute, since the state and visual state
               // changed after an await rather than from a user action.
               CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                // An already-used email gets its own translated message; every other failure shows
                // the description attribute of the status value.
                if (_response == PQZStatus.TrialLicenseEmailExists)
                {
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_TrialLicenseEMailExists","This Email was already in use");
                    VisualState = WizardVisualState.Error;
                }
                else
                {
                    NotificationMessage = EnumHelper.Description(_response);
                    VisualState = WizardVisualState.Error;
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }
        
        /// <summary>
        /// Steps back one page and derives the state again from where the wizard lands; pages stay
        /// in Pages except the trial form.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            try
            {
                if (CanMoveToPrevoiusPage)
                {
                    VisualState = WizardVisualState.NoneError;
                    if (CurrentPageIndex > 0)
                    {
                        // The trial form is appended without shifting the first page, and leaving
                        // it removes it, so opening the trial form again always appends a fresh
                        // one.
                        if (CurrentPage is TrialLicenseUserUnputPageViewModel)
                        {
                            TrialLicenseUserUnputPageViewModel _page = CurrentPage as TrialLicenseUserUnputPageViewModel;

                            CurrentPage.PageLocation = WizardPageLocation.Right;
                            // The current page is switched before the form is removed, so the page
                            // being removed is never the one displayed.
                            CurrentPage = Pages[CurrentPageIndex - 1];
                            CurrentPage.PageLocation = WizardPageLocation.Center;
                            Pages.Remove(_page);
                            _wizardState = InstallLicenseWizardState.SelectLicenseActivationMode;
                        }
                        else
                        {
                            CurrentPage.PageLocation = WizardPageLocation.Right;
                            CurrentPage = Pages[CurrentPageIndex - 1];
                            CurrentPage.PageLocation = WizardPageLocation.Center;
                            // The state follows the landing index: 0 is the mode page, 1 is the
                            // key page for online or offline; at other indexes the state is left
                            // as it was.
                            if (CurrentPageIndex == 0)
                            {
                                _wizardState = InstallLicenseWizardState.SelectLicenseActivationMode;
                            }
                            else if (CurrentPageIndex == 1 && _selectedLicenseActivationMode == LicenseActivationMode.Online)
                            {
                                _wizardState = InstallLicenseWizardState.OnlineActivationMode;
                            }
                            else if (CurrentPageIndex == 1 && _selectedLicenseActivationMode == LicenseActivationMode.Offline)
                            {
                                _wizardState = InstallLicenseWizardState.OfflineActivationMode;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Saves the first page's data before closing, so whatever the mode page keeps is stored on
        /// every close path that goes through here.
        /// </summary>
        protected override void OnWizardClose()
        {
            //save data of first page
            if (Pages != null && Pages.Count > 0)
            {
                Pages[0].SaveData();
            }

            CloseWizard();
        }

        /// <summary>
        /// Creates the activation-mode page with LoadLicenseFile and GetTrialLicense as its
        /// callbacks, makes it current and resets the state to its first step.
        /// </summary>
        private void InitFirstPage(bool isOnStarup)
        {
            var selectLicenseActivationModeVM = new SelectLicenseActivationModePageViewModel(LoadLicenseFile, GetTrialLicense, isOnStarup);
            // The trial option is shown on startup, or later only when the server's installed
            // license reports LICENSE_EXPIRED and no trial request succeeded in this wizard.
            if (isOnStarup)
            {
                selectLicenseActivationModeVM.ShowGetTrialLicenseOption = true;
            }
            else if (_licenseService.CheckIfServerHasInstalledLicense(_server) == PQZStatus.LICENSE_EXPIRED && !_isTrialLicenseRequestSent)
            {
                selectLicenseActivationModeVM.ShowGetTrialLicenseOption = true;
            }
            Pages.Add(selectLicenseActivationModeVM);
            selectLicenseActivationModeVM.PageLocation = WizardPageLocation.Center;
            selectLicenseActivationModeVM.PageType = PageStepType.Prerequisaite;
            // The selection handler keeps _selectedLicenseActivationMode in step with the page,
            // which IsOnLastPage and MoveToNextPage both read.
            selectLicenseActivationModeVM.SelectionChanged += selectLicenseActivationModeVM_SelectionChanged;
            CurrentPage = selectLicenseActivationModeVM;
            _wizardState = InstallLicenseWizardState.SelectLicenseActivationMode;
            // Raised so the button caption and last-page flag are re-read for the new first page.
            RaisePropertyChanged("NextButtonCaption");
            RaisePropertyChanged("IsOnLastPage");


        }

        /// <summary>
        /// Records the mode chosen on the first page and refreshes the caption, since IsOnLastPage
        /// depends on the mode while on that page.
        /// </summary>
        void selectLicenseActivationModeVM_SelectionChanged(LicenseActivationMode value)
        {
            _selectedLicenseActivationMode = value;
            RaisePropertyChanged("NextButtonCaption");
            RaisePropertyChanged("IsOnLastPage");
        }

        /// <summary>
        /// Acts only while the mode page is current: removes step pages after index 0 left from an
        /// earlier pass, then appends the page for the chosen mode or closes in express mode.
        /// </summary>
        private void CreateWizardPagesAccordingLicenseActivationModeSelection()
        {
            if (CurrentPage is SelectLicenseActivationModePageViewModel)
            {
                ClearOldWizardPages(SELECT_LISENCE_ACTIVATION_MODE_PAGE_INDEX);

                switch (_selectedLicenseActivationMode)
                {
                    case LicenseActivationMode.Online:
                        CreateWizardPagesAccordingOnlineActivationMode();
                        break;
                    case LicenseActivationMode.Offline:
                        CreateWizardPagesAccordingCreateLicenseRequestFile();
                        break;
                    case LicenseActivationMode.ContinueWithExpressMode:
                        OnWizardClose();
                        break;
                }
            }
        }

        /// <summary>
        /// Appends the key page, slides the mode page left, and sets the state so the next Next
        /// installs the entered key.
        /// </summary>
        private void CreateWizardPagesAccordingOnlineActivationMode()
        {
            var provideLicenseKeyPage = new ProvideLicenseKeyPageViewModel();
            provideLicenseKeyPage.PageLocation = WizardPageLocation.Center;
            provideLicenseKeyPage.PageType = PageStepType.Step;
            Pages.Add(provideLicenseKeyPage);
            CurrentPage.PageLocation = WizardPageLocation.Left;
            CurrentPage = provideLicenseKeyPage;
            _wizardState = InstallLicenseWizardState.OnlineActivationMode;
        }

        /// <summary>
        /// Validates the entered key as a Guid and starts the install on the worker; an unparsable
        /// key shows an error and leaves the state unchanged so the user can correct it.
        /// </summary>
        private void InstallLicense()
        {
            var provideLicenseKeyPageVM = CurrentPage as ProvideLicenseKeyPageViewModel;

            if (provideLicenseKeyPageVM != null)
            {
                string licenseCodeString = provideLicenseKeyPageVM.LicenseKey;
                Guid licenseCodeGuid = Guid.Empty;

                // Guid.TryParse accepts the usual Guid text formats, with or without hyphens or
                // braces; anything else is rejected before any server call.
                if (!Guid.TryParse(licenseCodeString, out licenseCodeGuid))
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_InvalidCharactersInLicense", "License Code includes invalid characters.");
                    return;
                }

                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_InstallingLicense", "Installing License...");
                // Handlers are added just before the run; worker_RunWorkerCompletedInstallLicense
                // removes both again so the next operation can attach its own.
                _worker.DoWork += new DoWorkEventHandler(worker_DoWorkInstallLicense);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedInstallLicense);
                _worker.RunWorkerAsync(licenseCodeGuid);
            }
        }

        /// <summary>
        /// Runs on a worker thread and only calls the license service; the status pair it stores in
        /// e.Result is handled on completion.
        /// </summary>
        private void worker_DoWorkInstallLicense(object sender, DoWorkEventArgs e)
        {
            Guid licenseCodeGuid = (Guid)e.Argument;

            if (_server == null)
            {
                e.Result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.NotConnected);
                return;
            }

            // The key is sent in Guid.ToString() form, lowercase and hyphenated, whatever format
            // the user typed.
            e.Result = _licenseService.InstallServerLicence(_server.GetServerCompositeKey(), licenseCodeGuid.ToString());
        }

        /// <summary>
        /// Detaching with newly created delegates works because delegate equality compares target
        /// and method, then the status pair goes to the shared parser.
        /// </summary>
        private void worker_RunWorkerCompletedInstallLicense(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkInstallLicense);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedInstallLicense);

            var result = (FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>)e.Result;

            ParseLicenseInstalledResult(result);
        }

        /// <summary>
        /// Turns an install result into the next step: failure shows the status, a remote server
        /// finishes at once, and for the local server it either refreshes the installed service,
        /// offers the service setup for a server-installation license, or finishes.
        /// </summary>
        private async void ParseLicenseInstalledResult(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result)
        {
            // Set first so every early return leaves the failure visible; the success branches
            // below overwrite both values.
            VisualState = WizardVisualState.Error;
            NotificationMessage = EnumHelper.Description(result.ResponseStatus);

            if (result.ResponseStatus != PQZStatus.OK)
            {
                return;
            }

            // The license type is read as a byte and parsed back through its string form into
            // FENROBEXLicenseType, so a byte value with no matching member stops here with a parse
            // error.
            var licenseType = result.Response.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LICENSE_TYPE);
            FENROBEXLicenseType fenrobexLicenseType;
            // Enum.TryParse also succeeds for a numeric string that matches no named member,
            // giving that number as the value, so only ServerInstallation is singled out below.
            if (!Enum.TryParse(licenseType.ToString(), out fenrobexLicenseType))
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Fail_To_Parse_License", "Fail to parse license type");
                return;
            }

            bool isServiceRunningForInitFromNewLicense = false;

            // ServiceController.GetServices lists installed services whatever their status, and
            // the match is on the exact service name.
            isServiceRunningForInitFromNewLicense = ServiceController.GetServices().Any(s => s.ServiceName == SERVICE_NAME);

            // Service reload and service setup only concern this machine, so an install for
            // another server ends here with the success step.
            if (_server != _dataService.GetLocalServer())
            {//like in case when enering license for remote server
                UpdatePagesLicenseInstalledSuccessfully();
            }
            else if (isServiceRunningForInitFromNewLicense)
            {
                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Refresh_Service", "Init service with new license");
                // Asks the service to reload its license; on failure the license stays installed,
                // but the wizard ends in SuccessfulFinish with a warning that the service was not
                // updated.
                var initFromNewLicenseResult = await _licenseService.UpdateServerLicenceInService();
                if (initFromNewLicenseResult == PQZStatus.OK)
                {
                    UpdatePagesLicenseInstalledSuccessfully();
                }
                else
                {
                    VisualState = WizardVisualState.Warning;
                    _wizardState = InstallLicenseWizardState.SuccessfulFinish;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_SuccesInstallLicense_Fail_To_Update_Service", "Fail to update service license");
                    CurrentPage.PageType = PageStepType.Message;
                    RaisePropertyChanged("IsOnLastPage");
                    RaisePropertyChanged("NextButtonCaption");

                    MoveNextCommand.Refresh();
                }
            }
            else
            {
                // Local machine without the service: a ServerInstallation license leads to the
                // service setup page, every other type finishes.
                VisualState = WizardVisualState.Warning;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_LicenseInstalledSuccefully", "License installed succefully.");

                if (fenrobexLicenseType == FENROBEXLicenseType.ServerInstallation)
                {
                    CreateWizardFENROBEXServiceInstallationPage();
                    RaisePropertyChanged("NextButtonCaption");
                    MoveNextCommand.Refresh();
                }
                else
                {
                    UpdatePagesLicenseInstalledSuccessfully();

                }

            }
        }

        /// <summary>
        /// Ends the wizard on a success message: the state becomes SuccessfulFinish so the next
        /// Next closes through OnWizardClose, and the page is turned into a message page.
        /// </summary>
        private void UpdatePagesLicenseInstalledSuccessfully()
        {
            _wizardState = InstallLicenseWizardState.SuccessfulFinish;
            VisualState = WizardVisualState.Warning;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_LicenseInstalledSuccefully", "License installed succefully.");
            CurrentPage.PageType = PageStepType.Message;
            RaisePropertyChanged("IsOnLastPage");
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Appends the service setup page and sets InstallFENROBEXService, so Next closes the
        /// wizard and then starts the setup executable.
        /// </summary>
        private void CreateWizardFENROBEXServiceInstallationPage()
        {
            var fenrobexServiceInstallationPageVM = new FENROBEXServiceInstallationPageViewModel();
            fenrobexServiceInstallationPageVM.PageLocation = WizardPageLocation.Center;
            fenrobexServiceInstallationPageVM.PageType = PageStepType.Step;
            Pages.Add(fenrobexServiceInstallationPageVM);
            CurrentPage.PageLocation = WizardPageLocation.Left;
            CurrentPage = fenrobexServiceInstallationPageVM;
            _wizardState = InstallLicenseWizardState.InstallFENROBEXService;
        }

        /// <summary>
        /// The wizard is closed, saving the first page, before the setup starts, so a failure to
        /// start is reported in a separate dialog after the wizard is gone.
        /// </summary>
        private void InstallFENROBEXService()
        {
            OnWizardClose();
            // The setup file is looked up in the directory of the assembly that contains
            // RegionNames, not in the current working directory.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(FENROBEX.Client.Infrastructers.RegionNames)).Location), SETUP_FILE);
            try
            {
                Process.Start(path);
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to start FENROBEX Windows Service Setup: " + ex.Message + " File Path:" + path, Category.Exception, Priority.Medium);
                var dialog = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"), 
                        TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedToStartSetup", "Failed to start FENROBEX Windows Service Setup. For more information please refer application log."), FENROBEX.Client.Infrastructers.Enums.MessageWindowButtonType.OK, null, null);
                dialog.ShowDialog();

            }
        }

        /// <summary>
        /// Uses the same key page as online activation, but the OfflineActivationMode state makes
        /// Next build a request file instead of installing the key.
        /// </summary>
        private void CreateWizardPagesAccordingCreateLicenseRequestFile()
        {
            var provideLicenseKeyPage = new ProvideLicenseKeyPageViewModel();
            provideLicenseKeyPage.PageLocation = WizardPageLocation.Center;
            provideLicenseKeyPage.PageType = PageStepType.Step;
            Pages.Add(provideLicenseKeyPage);
            CurrentPage.PageLocation = WizardPageLocation.Left;
            CurrentPage = provideLicenseKeyPage;
            _wizardState = InstallLicenseWizardState.OfflineActivationMode;
        }

        /// <summary>
        /// Validates the key exactly as the online path does, then builds the request on the worker
        /// through worker_GetServerSecretCode.
        /// </summary>
        private void CreateLicenseRequestLogic()
        {
            var provideLicenseKeyPageVM = CurrentPage as ProvideLicenseKeyPageViewModel;

            if (provideLicenseKeyPageVM != null)
            {
                string licenseCodeString = provideLicenseKeyPageVM.LicenseKey;
                Guid licenseCodeGuid = Guid.Empty;

                if (!Guid.TryParse(licenseCodeString, out licenseCodeGuid))
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_InvalidCharactersInLicense", "License Code includes invalid characters.");
                    return;
                }

                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_GenerateLicenseRequest", "Generating license request...");
                _worker.DoWork += new DoWorkEventHandler(worker_GetServerSecretCode);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetSecretCode);
                _worker.RunWorkerAsync(licenseCodeGuid);
            }
        }

        /// <summary>
        /// Builds the offline request text: fetch the server's encrypted secret code, decrypt it to
        /// XML, parse it, combine it with the key, product type and current license file version,
        /// serialize and encrypt again.
        /// </summary>
        private void worker_GetServerSecretCode(object sender, DoWorkEventArgs e)
        {
            Guid licenseCodeGuid = (Guid)e.Argument;

            if (_server == null)
            {
                e.Result = new FENROBEXResultStatusPair<string>(null, PQZStatus.NotConnected);
                return;
            }

            FENROBEXResultStatusPair<string> getSecretCodeResult = _licenseService.GetSecretCode(_server.GetServerCompositeKey());

            // Any failing status from GetSecretCode is reported as NotConnected, so the original
            // status is not shown to the user.
            if (getSecretCodeResult.ResponseStatus != PQZStatus.OK)
            {
                e.Result = new FENROBEXResultStatusPair<string>(null, PQZStatus.NotConnected);
                return;
            }

            try
            {
                string secretCodeInXML = LicenseSecurityUtils.DecryptLicenseData(getSecretCodeResult.Response);

                var productType = ProductType.FENROBEX;

                // The local analysis application requests a LocalAnalysis product license; every
                // other application type requests FENROBEXServer.
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.LocalAnalysis)
                {
                    productType = ProductType.LocalAnalysis;
                }

                var secretCodeObj = LicenseXMLUtility.XMLToLicenseSecretCode(secretCodeInXML, productType) as FENROBEXSecretCode;

                string licenseAndSecretCode = LicenseXMLUtility.LicenseInfoAndSecertCodeToXML(
                    new LicenseInfoAndSecretCode(licenseCodeGuid, productType, secretCodeObj,
                    LicenseGlobals.CurrentLicenseFileVersionFENROBEX), false);
                

                // The request is encrypted with the Version3_OpenSSLAES scheme whatever scheme the
                // server's secret code used.
                string encryptedInfo = LicenseSecurityUtils.EncryptLicenseData(licenseAndSecretCode, LicenseVersionEnum.Version3_OpenSSLAES);

                e.Result = new FENROBEXResultStatusPair<string>(encryptedInfo, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to create License Request File string " + ex.Message, Category.Exception, Priority.Medium);
                e.Result = new FENROBEXResultStatusPair<string>(null, PQZStatus.FailToCreateSecretCodeInfo);
            }
        }

        /// <summary>
        /// Shows the result of request generation and, on OK only, appends the page that shows the
        /// encrypted request text.
        /// </summary>
        private void worker_RunWorkerCompletedGetSecretCode(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.DoWork -= new DoWorkEventHandler(worker_GetServerSecretCode);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetSecretCode);

            var result = (FENROBEXResultStatusPair<string>)e.Result;

            switch (result.ResponseStatus)
            {
                case PQZStatus.OK:
                    VisualState = WizardVisualState.NoneError;
                    NotificationMessage = string.Empty;
                    break;
                case PQZStatus.FailToCreateSecretCodeInfo:
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedToGenerateLicenseInfo", "Failed to generate license request info.");
                    break;
                default:
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(result.ResponseStatus);
                    break;
            }

            if (result.ResponseStatus != PQZStatus.OK)
            {
                return;
            }
            CreateLicenseRequestPage(result.Response);
        }

        /// <summary>
        /// Removes pages after the key page so repeating generation after Back does not stack
        /// request pages, then shows the new request as a message page.
        /// </summary>
        private void CreateLicenseRequestPage(string serverInfoWitLicenseCode)
        {
            ClearOldWizardPages(PROVIDE_LICENSE_KEY_PAGE_INDEX);

            var createLicenseRequestPage = new CreateLicenseRequestPageViewModel(serverInfoWitLicenseCode,_logger);
            createLicenseRequestPage.PageLocation = WizardPageLocation.Center;
            createLicenseRequestPage.PageType = PageStepType.Message;
            Pages.Add(createLicenseRequestPage);
            CurrentPage.PageLocation = WizardPageLocation.Left;
            CurrentPage = createLicenseRequestPage;
            // CreateLicenseRequstFile makes Next close the wizard, and IsOnLastPage falls to its
            // page-count check for this state.
            _wizardState = InstallLicenseWizardState.CreateLicenseRequstFile;
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Shows the file picker for license files; the path is filled only when the dialog returns
        /// true, otherwise it stays empty and the nullable result tells the caller why.
        /// </summary>
        private bool? OpenLoadFileDialog(out string licenseFilePath)
        {
            licenseFilePath = string.Empty;

            // Starts in the user's Documents folder with a default name and an .lcn-only filter.
            var openFileDialog = new OpenFileDialog
            {
                Title = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_LoadFENROBEXLicenseFile", "Load FENROBEX License File"),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName = "license",
                DefaultExt = ".lcn",
                Filter = "FENROBEX License Files (.lcn)|*.lcn"
            };

            var openFileDialogResult = openFileDialog.ShowDialog();

            if (openFileDialogResult == true)
            {
                licenseFilePath = openFileDialog.FileName;
            }

            return openFileDialogResult;
        }

        /// <summary>
        /// Callback from the mode page: after a confirmed choice of an existing file, the file is
        /// read and sent to the server on the worker, with the state still
        /// SelectLicenseActivationMode.
        /// </summary>
        private void LoadLicenseFile()
        {
            string licenseFilePath;
            var openFileDialogResult = OpenLoadFileDialog(out licenseFilePath);

            // A cancelled or closed dialog (false or null) returns without touching the wizard
            // state or message.
            if (!openFileDialogResult.HasValue || !openFileDialogResult.Value)
            {
                return;
            }

            if (!File.Exists(licenseFilePath))
            {
                var dialog = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"), 
                        TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_InvalidFilePath", "Invalid file path."), FENROBEX.Client.Infrastructers.Enums.MessageWindowButtonType.OK, null, null);
                dialog.ShowDialog();
                return;
            }
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_InstallingLicense", "Installing License...");
       
            VisualState = WizardVisualState.Loading;
            _worker.DoWork +=new DoWorkEventHandler(worker_DoWorkLoadlLicenseFile);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedLoadlLicenseFile);
            _worker.RunWorkerAsync(licenseFilePath);

        }

        /// <summary>
        /// Callback from the mode page: appends a trial form filled with the static country list,
        /// makes it current and sets FillTrialLicenseForm so Next validates and sends it.
        /// </summary>
        private async void GetTrialLicense()
        {
            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_LoadTrialLicenseForm", "Loading trial license form..");
            var trialLicenseFormVM = new TrialLicenseUserUnputPageViewModel(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_TrialLicenseUserInput", "Fill the form "));
            foreach (var country in TrialLicenseUserUnputPageViewModel.COUNTRIES)
            {
                trialLicenseFormVM.Countries.Add(country);
            }
            NotificationMessage = string.Empty;
            VisualState = WizardVisualState.NoneError;
            Pages.Add(trialLicenseFormVM);
            trialLicenseFormVM.PageLocation = WizardPageLocation.Center;
            trialLicenseFormVM.PageType = PageStepType.Step;
            CurrentPage = trialLicenseFormVM;
            _wizardState = InstallLicenseWizardState.FillTrialLicenseForm;
        }        

        /// <summary>
        /// Runs on the worker thread; the file is read here rather than on the UI thread, and its
        /// text is sent as is to the server.
        /// </summary>
        private void worker_DoWorkLoadlLicenseFile(object sender, DoWorkEventArgs e)
        {
            var licensePath = (string)e.Argument;
            var licenseCotnent = string.Empty;

            if (_server == null)
            {
                e.Result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.NotConnected);
                return;
            }

            try
            {
                licenseCotnent = File.ReadAllText(licensePath);
            }
            catch
            {
                e.Result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.NotConnected);
                return;
            }

            e.Result = _licenseService.SendLicenseFileToServer(_server.GetServerCompositeKey(), licenseCotnent);
        }

        /// <summary>
        /// Detaches this operation's handlers and hands the result to the same parser as the online
        /// key install, so both paths end the same way.
        /// </summary>
        private void worker_RunWorkerCompletedLoadlLicenseFile(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkLoadlLicenseFile);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedLoadlLicenseFile);

            var result = (FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>)e.Result;

            ParseLicenseInstalledResult(result);
        }
    }
}
