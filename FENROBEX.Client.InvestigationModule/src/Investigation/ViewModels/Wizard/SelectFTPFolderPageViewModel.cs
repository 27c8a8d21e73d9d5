using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.WindowsAPICodePack.Dialogs;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Enums;
using TranslationManager = FENROBEX.Translator.TranslationManager;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Wizard page that collects FTP paths on a device. It also scans the network for devices and
    /// fills in default credentials for the selected device type.
    /// </summary>
    public class SelectFTPFolderPageViewModel : WizardPageBase
    {
        /// <summary>
        /// Services passed in by the constructor; _investigationService supplies the local server
        /// key that both the connection test and the device scan send.
        /// </summary>
        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly IInvestigationService _investigationService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;

        /// <summary>
        /// Backing fields for the FTP settings bound to the page; the constructor replaces user
        /// name, password and both start directories with device defaults.
        /// </summary>
        protected string _ftpUserName = string.Empty;
        protected string _ftpPassword = string.Empty;
        protected string _deviceURL = string.Empty;
        protected string _devicePort = string.Empty;
        protected string _browseFileInitDirectory = string.Empty;
        protected string _browseFolderInitDirectory = string.Empty;
        protected string _testConnectionNotificationMessage = string.Empty;
        protected MessageWindowVisualState _testConnectionVisualState = MessageWindowVisualState.Hide;
        // must be set on construction
        protected AddInvestigationDataSource _addInvestigationDataSource;
        protected Dictionary<string, SelectedPathViewModel> _selectedPathsMap;
        protected FetchTypeEnum _selectedFileFetchType;
        /// <summary>
        /// Backing field for IsOpened; the view sets it when the device list opens, and
        /// CloseDeviceList sets it back to false.
        /// </summary>
        protected bool _isOpened;

        /// <summary>
        /// Status state and text shown in the page's message area.
        /// </summary>
        private MessageWindowVisualState _vState;
        private string _nMessage;
        /// <summary>
        /// Resolved from the service locator rather than injected; the connection test and the
        /// device scan both call it.
        /// </summary>
        private IConfigurationService _configurationService;

        public SelectFTPFolderPageViewModel(
            AddInvestigationDataSource addInvestigationDataSource,
            IEventAggregator eventAggregator,
            IInvestigationService investigationService,
            ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController
            )
            : base(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_FTPFolderCaption", "FTP Folder"))
        {
            this._addInvestigationDataSource = addInvestigationDataSource;
            this._investigationService = investigationService;
            this._eventAggregator = eventAggregator;
            this._logger = logger;
            this._investigationDialogController = investigationDialogController;

            // Both browse commands use the test command's can-execute, because the dialog opens on
            // a URL built from host, user name and password.
            BrowseFileCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BrowseFileCommandHandler, CanTestConnectionCommandHandler);
            BrowseFolderCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BrowseFolderCommandHandler, CanTestConnectionCommandHandler);
            ClearAllItemsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ClearAllItemsCommandHandler);
            TestConnectionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(TestConnectionCommandHandler, CanTestConnectionCommandHandler);

            SelectedPaths = new ObservableCollection<SelectedPathViewModel>();
            _selectedPathsMap = new Dictionary<string, SelectedPathViewModel>();
            // Default fetch order, one of the two values AvailableFileFetchType offers.
            _selectedFileFetchType = FetchTypeEnum.async_sorted_by_time;
            // Prefills the user name, password and start directory with the defaults for a
            // one-phase unit until a device is picked.
            SetDefaultInfoDevice(ComponentUnitTypeEnum.Current_Mode_Unspecified_Module_1Phase3Wire.ToString());

            // Resolved before the scan commands are created; those commands and the connection
            // test both call this service.
            _configurationService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IConfigurationService>();

            // CanScan also guards Cancel, and OK additionally needs a selected device.
            ScanDevicesCommand = new DelegateCommand(StartScanDEvices, CanScan);
            AvailableDevices = new ObservableCollection<PhysicalDeviceViewModule>();
            
            CancelCommand = new DelegateCommand(Cancel, CanScan);
            OKCommand = new DelegateCommand(CloseDeviceList, CanSaveSelectedDevice);
        }

        public Window ParentWindow { get; set; }

        public string DeviceURL
        {
            get { return this._deviceURL; }
            set
            {
                this._deviceURL = value;
                RaisePropertyChanged(nameof(DeviceURL));
                // Host, user name, port and password all re-raise can-execute for the three
                // connection commands, so the buttons follow the fields as they are typed.
                TestConnectionCommand.RaiseCanExecuteChanged();
                BrowseFileCommand.RaiseCanExecuteChanged();
                BrowseFolderCommand.RaiseCanExecuteChanged();

                // A new host makes the earlier selections meaningless, so the list is emptied on
                // every change, including when the same value is set again.
                ClearAllItemsCommand.Execute();
            }
        }

        public bool IsDeviceScanSupported
        {
            get { return true; }
        }

        public bool IsEditable
        {
            get { return true; }
        }

        public string FTPUserName
        {
            get { return _ftpUserName; }
            set
            {
                this._ftpUserName = value;
                RaisePropertyChanged(nameof(FTPUserName));
                TestConnectionCommand.RaiseCanExecuteChanged();
                BrowseFileCommand.RaiseCanExecuteChanged();
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public string FTPPort
        {
            get { return _devicePort; }
            set
            {
                // Kept as text and passed to the connection test without checks; an empty port
                // does not disable any command.
                this._devicePort = value;
                RaisePropertyChanged(nameof(FTPPort));
                TestConnectionCommand.RaiseCanExecuteChanged();
                BrowseFileCommand.RaiseCanExecuteChanged();
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public string FTPPassword
        {
            get { return _ftpPassword; }
            set
            {
                this._ftpPassword = value;
                RaisePropertyChanged(nameof(FTPPassword));
                TestConnectionCommand.RaiseCanExecuteChanged();
                BrowseFileCommand.RaiseCanExecuteChanged();
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public string BrowseFileInitDirectory
        {
            get { return this._browseFileInitDirectory; }
            set
            {
                this._browseFileInitDirectory = value;
                RaisePropertyChanged(nameof(BrowseFileInitDirectory));
            }
        }

        public string BrowseFolderInitDirectory
        {
            get { return this._browseFolderInitDirectory; }
            set
            {
                this._browseFolderInitDirectory = value;
                RaisePropertyChanged(nameof(BrowseFolderInitDirectory));
            }
        }

        public DelegateCommand BrowseFileCommand { get; set; }

        public DelegateCommand BrowseFolderCommand { get; set; }

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public DelegateCommand TestConnectionCommand { get; private set; }

        #region Notification Messages
        /// <summary>
        /// Shares _nMessage and _vState with NotificationMessage and VisualState. Test-connection
        /// and scan status therefore overwrite each other, and a running test sets Progress, which
        /// also disables scanning.
        /// </summary>
        public string TestConnectionNotificationMessage
        {
            get
            {
                return _nMessage;
            }
            set
            {
                this._nMessage = value;
                RaisePropertyChanged(nameof(TestConnectionNotificationMessage));
            }
        }

        public MessageWindowVisualState TestConnectionVisualState
        {
            get
            {
                return _vState;
            }
            set
            {
                this._vState = value;
                RaisePropertyChanged(nameof(TestConnectionVisualState));
            }
        }

        #endregion

        /// <summary>
        /// Only the two time-sorted fetch orders are offered to the user.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableFileFetchType
        {
            get
            {
                // Descriptions come from EnumHelper, and the filter casts each boxed Value back to
                // FetchTypeEnum before comparing.
                return FENROBEX.Translator.EnumHelper
                            .GetAllValuesAndDescriptions<FetchTypeEnum>()
                            .Where(x => ((FetchTypeEnum)x.Value) == FetchTypeEnum.async_sorted_by_time ||
                                            ((FetchTypeEnum)x.Value) == FetchTypeEnum.async_reverse_sorted_by_time
                                        );
            }
        }

        public FetchTypeEnum SelectedFileFetchType
        {
            get { return _selectedFileFetchType; }
            set
            {
                this._selectedFileFetchType = value;
                RaisePropertyChanged(nameof(SelectedFileFetchType));
            }
        }

        public ObservableCollection<SelectedPathViewModel> SelectedPaths { get; private set; }

        /// <summary>
        /// Builds the settings that the connection test uses.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetFTPConfigurations()
        {
            // Starts from an empty parameter list and adds one entry per setting, built from the
            // field values at the moment of the call.
            var container = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>());

            container.AddParamWithValue(StandardConfigurationEnum.FTPHost, DeviceURL);
            container.AddParamWithValue(StandardConfigurationEnum.FTP_PORT, FTPPort);
            container.AddParamWithValue(StandardConfigurationEnum.FTP_USERNAME, FTPUserName);
            container.AddParamWithValue(StandardConfigurationEnum.FTPPassword, FTPPassword);

            var browseFileInitDirectory = this.BrowseFileInitDirectory;
            // Makes sure the directory ends with "/". For example, "data" becomes "data/", and
            // "data/" is left as it is.
            if (!this.BrowseFileInitDirectory.EndsWith("/"))
            {
                browseFileInitDirectory += "/";
            }

            container.AddParamWithValue(StandardConfigurationEnum.FTPDataSourceDirectory, browseFileInitDirectory);
            // Stored by enum name, for example async_sorted_by_time.
            container.AddParamWithValue(StandardConfigurationEnum.FileFetchTableTypeForRecords, SelectedFileFetchType.ToString());

            return container;
        }

        public override bool IsValid()
        {
            // The page counts as complete once at least one path is selected.
            return _selectedPathsMap.Count != 0;
        }

        public override void CleanUp()
        {
            // Empties both collections and nulls the saved path list, so the data source no longer
            // carries this page's picks; base.CleanUp runs last.
            SelectedPaths.Clear();
            _selectedPathsMap.Clear();

            if (_addInvestigationDataSource != null)
            {
                _addInvestigationDataSource.FilesAndFoldersPathes = null;
            }

            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_addInvestigationDataSource != null)
            {
                // Copies the keys, which are device-relative for FTP, so later edits to the map do
                // not change the saved list.
                _addInvestigationDataSource.FilesAndFoldersPathes = new List<string>(this._selectedPathsMap.Keys);
            }
        }

        private void BrowseFileCommandHandler()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = false;
            dialog.AllowNonFileSystemItems = true;
            dialog.Multiselect = true;
            var basePath = GetBasePath();
            dialog.InitialDirectory = basePath + this.BrowseFileInitDirectory;
            CommonFileDialogResult result;
            if (ParentWindow != null)
            {
                result = dialog.ShowDialog(ParentWindow);
            }
            else
            {
                result = dialog.ShowDialog();
            }

            if (result == CommonFileDialogResult.Ok)
            {
                foreach (var folderOrFilePath in dialog.FileNames)
                {
                    var folderOrFilePath1 = folderOrFilePath.Replace(basePath, "");
                    // Paths already in the list are skipped, so picking the same item twice adds
                    // one entry.
                    if (!this._selectedPathsMap.ContainsKey(folderOrFilePath1))
                    {
                        // Each entry gets UnselectPathCommandHandler, so it can remove itself
                        // later by this same key.
                        var selectedPath = new SelectedPathViewModel(folderOrFilePath1, true, UnselectPathCommandHandler);
                        this._selectedPathsMap.Add(folderOrFilePath1, selectedPath);
                        this.SelectedPaths.Add(selectedPath);
                    }
                }
            }
        }

        private void BrowseFolderCommandHandler()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            dialog.AllowNonFileSystemItems = true;
            dialog.Multiselect = true;
            var basePath = GetBasePath();
            // Starts in the same directory as the file browser, not BrowseFolderInitDirectory.
            dialog.InitialDirectory = basePath + this.BrowseFileInitDirectory;
            CommonFileDialogResult result;
            if (ParentWindow != null)
            {
                result= dialog.ShowDialog(ParentWindow);
            }
            else
            {
                result = dialog.ShowDialog();
            }

            if (result == CommonFileDialogResult.Ok)
            {
                foreach (var folderOrFilePath in dialog.FileNames)
                {
                    // Same prefix stripping and duplicate check as the file browser.
                    var folderOrFilePath1 = folderOrFilePath.Replace(basePath, "");
                    if (!this._selectedPathsMap.ContainsKey(folderOrFilePath1))
                    {
                        var selectedPath = new SelectedPathViewModel(folderOrFilePath1, true, UnselectPathCommandHandler);
                        this._selectedPathsMap.Add(folderOrFilePath1, selectedPath);
                        this.SelectedPaths.Add(selectedPath);
                    }
                }
            }
        }

        /// <summary>
        /// The user name and password go into the URL. Characters such as "@" or ":" in them would
        /// break the URL.
        /// </summary>
        private string GetBasePath()
        {
            var basePath = DeviceURL;

            // FTPPort is not part of this URL; it reaches only the connection test, through
            // GetFTPConfigurations.
            return $"ftp://{FTPUserName}:{FTPPassword}@{basePath}";
        }

        private void UnselectPathCommandHandler(string path)
        {
            SelectedPathViewModel selectedPath = null;
            // Paths that are not in the map are ignored; otherwise map and list lose the entry
            // together.
            if (this._selectedPathsMap.TryGetValue(path, out selectedPath))
            {
                this._selectedPathsMap.Remove(path);
                this.SelectedPaths.Remove(selectedPath);
            }
        }

        /// <summary>
        /// Runs from the Clear button and also from DeviceURL's setter; both collections are
        /// emptied together so they stay in step.
        /// </summary>
        private void ClearAllItemsCommandHandler()
        {
            if (SelectedPaths != null)
            {
                SelectedPaths.Clear();
            }

            if (_selectedPathsMap != null)
            {
                _selectedPathsMap.Clear();
            }
        }

        /// <summary>
        /// Browsing and testing are disabled until host, user name and password are all filled in.
        /// The port is not required.
        /// </summary>
        private bool CanTestConnectionCommandHandler()
        {
            return
                !string.IsNullOrEmpty(this.DeviceURL)
                && !string.IsNullOrEmpty(this.FTPUserName)
                && !string.IsNullOrEmpty(this.FTPPassword);
        }

        /// <summary>
        /// This is async void, so an exception from the service call is caught and shown here.
        /// </summary>
        private async void TestConnectionCommandHandler()
        {
            // Because the same fields back the scan status, this also replaces any scan message,
            // and the Progress state makes CanScan false.
            this.TestConnectionVisualState = MessageWindowVisualState.Progress;

            TestConnectionNotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Wizard_FTPStartTestConnectionMsg",
                    "Start test connection...");

            // Built once, so edits made while the test runs do not change what is tested.
            ConfigurationParameterAndValueContainer configurationsContainer = GetFTPConfigurations();

            
            PQZStatus result;
            try
            {
                // The test is run against the local server's key, and the returned status decides
                // between Success and Error.
                result = await this._configurationService.TestFetchConfiguration(
                    this.LocalServerKey, configurationsContainer, TestConnectionType.FTP);
            }
            catch (Exception exc)
            {
                this.TestConnectionVisualState = MessageWindowVisualState.Error;
                this.TestConnectionNotificationMessage = exc.Message;
                return;
            }

            if (result != PQZStatus.NoErrors)
            {
                this.TestConnectionVisualState = MessageWindowVisualState.Error;
                // Any status other than NoErrors is shown through its enum description.
                this.TestConnectionNotificationMessage = EnumHelper.Description(result);
            }
            else
            {
                this.TestConnectionVisualState = MessageWindowVisualState.Success;
                this.TestConnectionNotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Wizard_FTPStartTestConnectionSucceededMsg",
                    "Test connection succeeded.");
            }
        }

        private void SetDefaultInfoDevice(string unitTypeStr)
        {

            ComponentUnitTypeEnum unitType;
            // Device types that are not enum names are mapped through their known display text.
            // Anything else falls back to the one-phase module.
            if (!Enum.TryParse(unitTypeStr, out unitType))
            {
                // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "3"
                // parses as the underlying value 3, while a differently cased name falls through
                // to these checks.
                if (unitTypeStr == "Pure 3ph" || unitTypeStr == "Pure 3phase")
                {
                    unitType = ComponentUnitTypeEnum.Current_Mode_Unspecified_Module_3Phase3Wire_and_1Phase2Wire;
                }
                else
                {
                    unitType = ComponentUnitTypeEnum.Current_Mode_Unspecified_Module_1Phase3Wire;
                }
            }
            

            // Defaults come from the unit type, and the same directory seeds both start
            // directories.
            FTPDeviceInfo ftpDevice = FTPDeviceInfo.GetDefaultFTPDeviceInfoByUnitType(unitType);

            // These setters re-raise can-execute for the connection commands, so the buttons
            // update as soon as the defaults land.
            FTPUserName = ftpDevice.FTPUserName;
            FTPPassword = ftpDevice.FTPPassword;
            BrowseFileInitDirectory = ftpDevice.DataSourceDirectory;
            BrowseFolderInitDirectory = ftpDevice.DataSourceDirectory;
        }

        /// <summary>
        /// The first time the device list opens, a scan starts automatically. Later openings only
        /// rescan when asked.
        /// </summary>
        public bool IsOpened
        {
            get => _isOpened;
            set
            {
                _isOpened = value;

                // The flag is set before the scan starts, so another true arriving during the scan
                // does not start a second one.
                if (!_isInitialized && _isOpened)
                {
                    _isInitialized = true;
                    StartScanDEvices();
                }
            }
        }

        public bool IsListOfDevicesShown { get; set; }

        public ObservableCollection<PhysicalDeviceViewModule> AvailableDevices { get; set; }

        private PhysicalDeviceViewModule _selectedDevice;
        public PhysicalDeviceViewModule SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // Guards against the IsSelected change below re-entering through
                // dvm_SelectionChanged.
                _inSelection = true;

                _selectedDevice = value;

                // Throws if value is null.
                _selectedDevice.IsSelected = true;
                // OK becomes enabled once a device is held, as long as no progress state is shown.
                OKCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged(nameof(SelectedDevice));

                _inSelection = false;
            }
        }

        public DelegateCommand ScanDevicesCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand OKCommand { get; set; }

        #region Notification Messages

        /// <summary>
        /// Set only by IsOpened and never reset, not even by CleanUp.
        /// </summary>
        private bool _isInitialized;

        public string NotificationMessage
        {
            get
            {
                return _nMessage;
            }
            set
            {
                this._nMessage = value;
                RaisePropertyChanged(nameof(NotificationMessage));
            }
        }

        public MessageWindowVisualState VisualState
        {
            get
            {
                return _vState;
            }
            set
            {
                this._vState = value;
                RaisePropertyChanged(nameof(VisualState));
            }
        }

        #endregion

        public ServerCompositeKey LocalServerKey
        {
            // Looked up again on every read, through the data service's local server.
            get { return this._investigationService.GetDataService().GetLocalServer().GetServerCompositeKey(); }
        }

        private bool CanScan()
        {
            // Scanning, cancelling and OK are all blocked while any progress state is shown.
            return this.VisualState != MessageWindowVisualState.Progress;
        }

        private async void StartScanDEvices()
        {
            // Progress makes CanScan false, which blocks Scan, Cancel and OK until the state
            // changes.
            this.VisualState = MessageWindowVisualState.Progress;

            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_Msg_StartScanForDevices",
                    "Start scan devices...");

            this.ScanDevicesCommand.RaiseCanExecuteChanged();
            // The list stays hidden for the whole scan and is shown again only after a successful
            // response.
            IsListOfDevicesShown = false;
            RaisePropertyChanged(nameof(IsListOfDevicesShown));

            // A failure status and an exception thrown by the awaited call are both handled
            // below.
            try
            {
                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> results =
                  await this._configurationService.GetListOfDevicesAsync(this.LocalServerKey, string.Empty);

                if (results.ResponseStatus != PQZStatus.NoErrors)
                {
                    this.VisualState = MessageWindowVisualState.Error;
                    this.NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(results.ResponseStatus);
                    // The early returns leave IsListOfDevicesShown false. Scan is re-enabled
                    // by raising its can-execute after the Error state is set.
                    ScanDevicesCommand.RaiseCanExecuteChanged();
                    return;
                }

                this.VisualState = MessageWindowVisualState.Hide;
                ScanDevicesCommand.RaiseCanExecuteChanged();

                // Old entries are dropped only after a successful response, so after a failed scan
                // the previous list is hidden but still filled.
                AvailableDevices.Clear();
                var deviceLists = results.Response.GetConfigurationValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>(StandardConfigurationEnum.DeviceListConfiguration);
                // select the previous selected device
                var deviceIP = GetSelectedIP();
                // A response without a device list leaves AvailableDevices empty, but the list is
                // still shown.
                if (deviceLists != null)
                {
                    FillDevices(deviceLists, deviceIP);
                }
            }
            catch (Exception exc)
            {
                this.VisualState = MessageWindowVisualState.Error;
                this.NotificationMessage = exc.Message;
                ScanDevicesCommand.RaiseCanExecuteChanged();
                return;
            }

            IsListOfDevicesShown = true;
            this.RaisePropertyChanged(nameof(IsListOfDevicesShown));

            // Only Scan re-raises can-execute here, after the state has left Progress.
            this.ScanDevicesCommand.RaiseCanExecuteChanged();
        }

        public void Cancel()
        {
            // Cancel still applies the selected device, in the same way as OK.
            CloseDeviceList();
        }

        public void CloseDeviceList()
        {
            // SelectedDevice may be null when nothing was picked. The exception is logged, and the
            // list still closes.
            try
            {
                // Setting DeviceURL also clears every selected path.
                DeviceURL = SelectedDevice.IPAddress;
                // Replaces the credentials and start directory with the defaults for the chosen
                // device type.
                SetDefaultInfoDevice(SelectedDevice.DeviceType);
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }

            // IsOpened's setter raises no PropertyChanged, so it is raised here to let the view
            // close the list.
            IsOpened = false;
            this.RaisePropertyChanged(nameof(IsOpened));
        }

        private string GetSelectedIP()
        {
            // The previously chosen device is found through the host field, not through
            // SelectedDevice.
            return DeviceURL;
        }

        private void FillDevices(ListValuesContainer<string> devices, string deviceIP)
        {
            PhysicalDevice device;
            // Each string is parsed by PhysicalDevice.TryParseDevice, and every parsed device gets
            // a view model subscribed to SelectionChanged.
            foreach (string deviceStr in devices)
            {
                // Entries that cannot be parsed are silently skipped.
                if(PhysicalDevice.TryParseDevice(deviceStr, out device))
                {
                    var viewModel = new PhysicalDeviceViewModule(device);
                    viewModel.SelectionChanged += dvm_SelectionChanged;


                    // Exact string match against the current host; if several devices match, the
                    // last one stays as SelectedDevice.
                    if (viewModel.IPAddress == deviceIP)
                    {
                        // This is set before the item is added to the list, so the selection
                        // exists before the view sees the item.
                        SelectedDevice = viewModel;
                    }

                    AvailableDevices.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// True only while the SelectedDevice setter runs.
        /// </summary>
        private bool _inSelection;
        /// <summary>
        /// Follows user clicks in the list and ignores changes made by the SelectedDevice setter
        /// itself.
        /// </summary>
        private void dvm_SelectionChanged(object sender, EventArgs e)
        {
            if (_inSelection)
            {
                return;
            }

            var dvm = sender as PhysicalDeviceViewModule;
            // Only an item becoming selected is followed; deselecting an item leaves
            // SelectedDevice unchanged.
            if (dvm != null && dvm.IsSelected)
                SelectedDevice = dvm;
        }

        private bool CanSaveSelectedDevice()
        {
            // OK needs both a held device and a state other than Progress.
            return CanScan() && _selectedDevice != null;
        }
    }
}
