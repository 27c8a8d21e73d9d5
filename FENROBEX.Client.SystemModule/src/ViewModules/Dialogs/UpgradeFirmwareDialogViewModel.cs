/*
 * Runs a dialog that upgrades device firmware for a set of components on one server. The
 * constructor sorts the given component IDs into four device families by unit type: G5, Pure, G4
 * fixed and G4 portable. It also builds one result row per component. When the upgrade command
 * runs, DownloadFirmware fetches a firmware file for each needed family, and then UpgradeUnits
 * works through the families in turn. For each one it sends the file to the server, creates a
 * server task to run now or at the chosen time, and for an immediate upgrade waits on the task and
 * writes per-device statuses. One CancellationTokenSource is shared by every step and by the
 * service callbacks, and VisualState plus NotificationMessage carry progress, errors and the
 * result to the view.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Translator;
using System.Linq;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common.Log;
using System.Windows.Threading;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.SystemModule.Services;
using TaskStatus = FENROBEX.Data.Tasks.Enums.TaskStatus;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Acts as a view model that can ask its host to close it through RequestClose, but only while
    /// CanClose allows it.
    /// </summary>
    public class UpgradeFirmwareDialogViewModel : VisualStateViewModel, FENROBEX.CommonUI.ViewModels.ICloseViewModel
    {
        private ISystemService _systemService;
        private ServerCompositeKey _serverKey;
        private IEnumerable<Tuple<Guid, Version>> _componentIDsAndVersions;
        private IDataService _dataService;
        private IConfigurationService _confService;
        private Dictionary<string, UpgradeFirwareVersionItemViewModel> _itemsMap;
        private Dispatcher _dispacher;
        /// <summary>
        /// Each of these four flags is set in the constructor as soon as one component of that
        /// family is found, and it decides whether the family is downloaded and upgraded.
        /// </summary>
        private bool _isG5UpgradeNeeded;
        private bool _isPureUpgradeNeeded;
        private bool _isG4FixUpgradeNeeded;
        private bool _isG4PortableUpgradeNeeded;
        /// <summary>
        /// The token source is created once per dialog and never replaced, so after any cancel
        /// CanInvokeOkCommand stays false for the rest of the dialog's life.
        /// </summary>
        private CancellationTokenSource _cancel;
        /// <summary>
        /// It starts at construction time, so a scheduled upgrade is rejected until the user moves
        /// it later than the current moment.
        /// </summary>
        private DateTime _shceduleDate;
        private string _currentStatus;
        private string _g5DownloadFilePath;
        private string _pureDownloadFilePath;
        /// <summary>
        /// G4 fixed and G4 portable devices share this one downloaded file, which both of their
        /// uploads in UpgradeUnits use.
        /// </summary>
        private string _g4DownloadFilePath;
        /// <summary>
        /// These lists hold the component IDs sent to CreateTaskOnServer for each family; a
        /// component whose unit type is none of the four is in no list and gets no task.
        /// </summary>
        private List<Guid> _g5ComponandIds;
        private List<Guid> _pureComponandIds;
        private List<Guid> _g4FixComponandIds;
        private List<Guid> _g4PortableComponandIds;
        public event EventHandler RequestClose;

        /// <summary>
        /// The tuples pair a component ID with its current version. The server is looked up once,
        /// and each component is classified by its unit type while the result rows are built in
        /// input order.
        /// </summary>
        public UpgradeFirmwareDialogViewModel(ServerCompositeKey serverKey, IEnumerable<Tuple<Guid, Version>> componentID, ISystemService systemService)
        {
            try
            {
                _systemService = systemService;
                _serverKey = serverKey;
                _componentIDsAndVersions = componentID;
                // Captures the dispatcher of the thread that builds the dialog.
                _dispacher = Dispatcher.CurrentDispatcher;
                OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeInTimeRangeButton", "Upgrade");
                var locator = ServiceLocator.Current;
                _confService = locator.GetInstance<IConfigurationService>();
                _dataService = locator.GetInstance<IDataService>();
                var localNow = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(TelroLor.PQZDateTime.UtcNowTelroLor).DateTime;
                CancelCommand = new DelegateCommand(Cancel, CanInvokeCancel);
                UpgradeCommand = new DelegateCommand(UpgradeCommandHandler, CanInvokeOkCommand);
                _itemsMap = new Dictionary<string, UpgradeFirwareVersionItemViewModel>();
                ResultItems = new ObservableCollection<UpgradeFirwareVersionItemViewModel>();
                _isG5UpgradeNeeded = false;
                _isG4FixUpgradeNeeded = false;
                _isG4PortableUpgradeNeeded = false;
                CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Inf_MenuCommandType_Cancel", "Cancel");
                _isPureUpgradeNeeded = false;
                _cancel = new CancellationTokenSource();
                DoUpgradeNow = true;
                _currentStatus = string.Empty;
                VisualState = WizardVisualState.Start;
                _g5ComponandIds = new List<Guid>();
                _pureComponandIds = new List<Guid>();
                _g4FixComponandIds = new List<Guid>();
                _g4PortableComponandIds = new List<Guid>();
                // Sets the default schedule time; it equals "now", so IsDateTimeRangeValid returns
                // false for it.
                _shceduleDate = DateTime.Now;
                ShowUpgradeButton = true;
                var server = _dataService.GetServer(_serverKey);
                // This variable is declared outside the loop and overwritten by each
                // TryGetUnitType call; it is only read right after a call that succeeded.
                ComponentUnitTypeEnum unitType = default(ComponentUnitTypeEnum);
                foreach (var componentInfo in _componentIDsAndVersions)
                {
                    string name = string.Empty;
                    // If the server has no such component, the row is still added with an empty
                    // name, but the component joins no family list.
                    if (server.TryGetComponent(componentInfo.Item1, out Component component))
                    {
                        name = component.GetVirtualName();
                        if (component.TryGetUnitType(out unitType))
                        {
                            if (unitType == ComponentUnitTypeEnum.G5_PURE_UNKNOWN_TYPE)
                            {
                                _isPureUpgradeNeeded = true;
                                _pureComponandIds.Add(componentInfo.Item1);
                            }
                            else if (unitType == ComponentUnitTypeEnum.G5_UNKNOWN_TYPE)
                            {
                                _isG5UpgradeNeeded = true;
                                _g5ComponandIds.Add(componentInfo.Item1);
                            }
                            else if (unitType == ComponentUnitTypeEnum.G4_G_FIX)
                            {
                                _isG4FixUpgradeNeeded = true;
                                _g4FixComponandIds.Add(componentInfo.Item1);
                            }
                            else if (unitType == ComponentUnitTypeEnum.G4_G_PORT)
                            {
                                _isG4PortableUpgradeNeeded = true;
                                _g4PortableComponandIds.Add(componentInfo.Item1);
                            }
                        }
                    }

                    // The row ID is the Guid's default string form, which is the same form
                    // UpgradeUnits uses later to match task results (item.Item1.ToString()) and to
                    // parse rows back (new Guid(ID)).
                    var itemViewModel = new UpgradeFirwareVersionItemViewModel(name, componentInfo.Item1.ToString(), componentInfo.Item2);
                    ResultItems.Add(itemViewModel);
                    // The key is the whole tuple's string form, so it holds both the ID and the
                    // version and not the ID alone.
                    _itemsMap[componentInfo.ToString()] = itemViewModel;
                }
            }
            catch (Exception ex)
            {

                // The exception is only logged, so the dialog is still created with whatever state
                // was set before the failing step.
                UILoggerUtils.LogException(ex);
            }
        }

        public string OKButtonCaption { get; set; }

        public string CancelButtonCaption { get; set; }

        /// <summary>
        /// Closing is blocked only during the Loading state, which covers downloads and the upgrade
        /// of units.
        /// </summary>
        public bool CanClose => VisualState != WizardVisualState.Loading;

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand UpgradeCommand { get; set; }

        public bool DoUpgradeNow { get; set; }

        public bool ShowUpgradeButton { get; set; }

        /// <summary>
        /// The setter re-evaluates IsDateNotValid and the upgrade command's CanExecute, so the
        /// button enables as soon as a future time is chosen.
        /// </summary>
        public DateTime UpgradeScheduleTime
        {
            get
            {
                return _shceduleDate;
            }
            set
            {
                _shceduleDate = value;
                RaisePropertyChanged("IsDateNotValid");
                UpgradeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only a scheduled upgrade can be invalid. For example, with DoUpgradeNow false and a
        /// schedule equal to or earlier than the clock, this is true.
        /// </summary>
        public bool IsDateNotValid
        {
            get
            {
                return !DoUpgradeNow && _shceduleDate <= DateTime.Now;
            }
        }

        public ObservableCollection<UpgradeFirwareVersionItemViewModel> ResultItems { get; set; }

        /// <summary>
        /// The token is cancelled on every call, even when the dialog stays open. During Loading,
        /// the running download or upgrade sees the request at its next check and calls
        /// CancelProcess instead of closing.
        /// </summary>
        public void Cancel()
        {
            _cancel.Cancel();
            if (CanClose)
            {
                Close();
            }
        }

        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancel stays enabled in every state except Completed.
        /// </summary>
        private bool CanInvokeCancel()
        {
            return VisualState != WizardVisualState.Completed;
        }

        /// <summary>
        /// This method is async void, so an exception that escapes it is not seen by the caller.
        /// Both called methods catch their own exceptions and turn them into a ValidationError
        /// state.
        /// </summary>
        private async void UpgradeCommandHandler()
        {
            var state = VisualState;
            if (state == WizardVisualState.Loading)
            {
                return;
            }
            // A Completed state turns the OK button into a close action instead of a new run.
            if (VisualState == WizardVisualState.Completed)
            {
                Close();
                return;
            }
            await DownloadFirmware();

            // A failed or rejected download leaves ValidationError, and a cancel or a reported
            // download error sets the token. Either way no upload or task creation follows.
            if (!_cancel.IsCancellationRequested && VisualState != WizardVisualState.ValidationError)
            {
                await UpgradeUnits();
            }
        }

        /// <summary>
        /// The check is strict: a schedule exactly equal to DateTime.Now is invalid.
        /// </summary>
        private bool IsDateTimeRangeValid()
        {
            return UpgradeScheduleTime > DateTime.Now;
        }

        /// <summary>
        /// Downloads the firmware for each needed family one after another, in the order G5, Pure,
        /// G4. Each returned local path is stored for UpgradeUnits. Progress and errors come back
        /// through the UpdateSInformationStatus and UpdateStatusError callbacks.
        /// </summary>
        private async Task DownloadFirmware()
        {
            // An immediate upgrade skips the date check. A scheduled one needs a time later than
            // now, otherwise the else branch reports an invalid interval and nothing is
            // downloaded.
            if (DoUpgradeNow || IsDateTimeRangeValid())
            {
                try
                {
                    // Loading disables the upgrade command and blocks closing, and both commands
                    // are told to re-query CanExecute.
                    VisualState = WizardVisualState.Loading;
                    CancelCommand.RaiseCanExecuteChanged();
                    UpgradeCommand.RaiseCanExecuteChanged();
                    if (_isG5UpgradeNeeded)
                    {
                        _currentStatus = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimare_DownloadFirmware", "Downloading firmware for") + " G5";
                        _g5DownloadFilePath = await _systemService.DownloadNewVersion(ComponentUnitTypeEnum.G5_UNKNOWN_TYPE, UpdateSInformationStatus, UpdateStatusError, _cancel.Token);
                    }
                    if (_isPureUpgradeNeeded)
                    {
                        _currentStatus = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimare_DownloadFirmware", "Downloading firmware for") + " Pure";
                        _pureDownloadFilePath = await _systemService.DownloadNewVersion(ComponentUnitTypeEnum.G5_PURE_UNKNOWN_TYPE, UpdateSInformationStatus, UpdateStatusError, _cancel.Token);
                    }
                    // A single G4 download serves both G4 families, and it is requested with the
                    // G4 fixed unit type even when only portable devices are selected.
                    if (_isG4FixUpgradeNeeded || _isG4PortableUpgradeNeeded)
                    {
                        _currentStatus = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimare_DownloadFirmware", "Downloading firmware for") + " G4";
                        _g4DownloadFilePath = await _systemService.DownloadNewVersion(ComponentUnitTypeEnum.G4_G_FIX, UpdateSInformationStatus, UpdateStatusError, _cancel.Token);
                    }
                    // UpdateStatusError also sets this token, so a reported download error ends
                    // here too. CancelProcess then sets the state back to Start and marks every
                    // row Canceled, while the error text stays in NotificationMessage.
                    if (_cancel.IsCancellationRequested)
                    {
                        CancelProcess();
                    }
                    CancelCommand.RaiseCanExecuteChanged();
                    UpgradeCommand.RaiseCanExecuteChanged();
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                    VisualState = WizardVisualState.ValidationError;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");

                    UpgradeCommand.RaiseCanExecuteChanged();
                }
            }
            else
            {
                // The state becomes ValidationError, so UpgradeCommandHandler does not go on to
                // UpgradeUnits.
                VisualState = WizardVisualState.ValidationError;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
                UpgradeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Processes the families in the fixed order G5, Pure, G4 fixed, G4 portable, with the same
        /// steps for each: upload the file, create a server task, then either wait for it or mark
        /// the rows scheduled. The token is checked between families, so a cancel stops the next
        /// family from starting but does not interrupt the current one.
        /// </summary>
        private async Task UpgradeUnits()
        {
            try
            {
                VisualState = WizardVisualState.Loading;
                CancelCommand.RaiseCanExecuteChanged();
                UpgradeCommand.RaiseCanExecuteChanged();

                // Every family starts at Success, so a family that was not needed never counts as
                // failed in the final status check.
                TaskStatus g5Status = TaskStatus.Success;
                TaskStatus pureStatus = TaskStatus.Success;
                TaskStatus g4FixStatus = TaskStatus.Success;
                TaskStatus g4PortableStatus = TaskStatus.Success;
                if (_isG5UpgradeNeeded)
                {
                    NotificationMessage = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUploadToServer", "Upload firmware of {0} to server"), " G5");
                    // отправить файл на сервер        
                    var remoteFilePath = await _systemService.SendDataToServer(_serverKey, _g5DownloadFilePath, _cancel.Token);
                    // создать на сервере таску 
                    var taskInfo = await _systemService.CreateTaskOnServer(_serverKey, _g5ComponandIds, ComponentUnitTypeEnum.G5_UNKNOWN_TYPE.ToString(), remoteFilePath, DoUpgradeNow, UpgradeScheduleTime, _cancel.Token);
                    // An empty task ID means the server did not create the task; the state becomes
                    // ValidationError but the loop goes on to the next family, and the final
                    // status block reports the family's Error status.
                    if (taskInfo.Item1 == Guid.Empty)
                    {
                        g5Status = TaskStatus.Error;
                        VisualState = WizardVisualState.ValidationError;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");
                        UpgradeCommand.RaiseCanExecuteChanged();
                    }
                    else
                    {
                        // For an immediate upgrade, GetTaskProgress reports progress through
                        // UpdateTaskStatus. It returns the overall task status plus one (component
                        // ID, status text) pair per device.
                        if (DoUpgradeNow)
                        {
                            _currentStatus = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeSTatus", "Upgrade firmware of {0} devcies"), "G5");
                            // подождать пока таска не закончится UpdateTaskStatus
                            // вернуть статус таски
                            var res = await _systemService.GetTaskProgress(_serverKey, taskInfo.Item1, UpdateTaskStatus, _cancel.Token);
                            g5Status = res.Item1;
                            // Each returned device status is copied onto every row whose ID string
                            // matches that component's Guid string; a device with no matching row
                            // is ignored.
                            foreach (var item in res.Item2)
                            {
                                foreach (var items in ResultItems.Where(p => (p).ID == item.Item1.ToString()))
                                {
                                    items.Status = item.Item2;
                                }
                            }
                        }
                        else
                        {
                            // For a scheduled task, every row of this family gets the server's
                            // task name instead of a result, because nothing has run yet.
                            foreach (var items in ResultItems.Where(p => _g5ComponandIds.Contains(new Guid((p).ID))))
                            {
                                items.Status = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareTaskScheduled", "Task name: {0}"), taskInfo.Item2);
                            }
                        }
                    }
                }
                // Once the token is set, this check and each later one call CancelProcess again.
                // The repeated calls only reassign the same Start state, Canceled texts and Close
                // caption.
                if (_cancel.IsCancellationRequested)
                {
                    CancelProcess();
                }
                else if (_isPureUpgradeNeeded)
                {
                    NotificationMessage = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUploadToServer", "Upload firmware of {0} to server"), " Pure");

                    // отправить файл на сервер        
                    var remoteFilePath = await _systemService.SendDataToServer(_serverKey, _pureDownloadFilePath, _cancel.Token);
                    // создать на сервере таску 
                    var taskInfo = await _systemService.CreateTaskOnServer(_serverKey, _pureComponandIds, ComponentUnitTypeEnum.G5_PURE_UNKNOWN_TYPE.ToString(), remoteFilePath, DoUpgradeNow, UpgradeScheduleTime, _cancel.Token);
                    if (taskInfo.Item1 == Guid.Empty)
                    {
                        pureStatus = TaskStatus.Error;
                        VisualState = WizardVisualState.ValidationError;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");
                        UpgradeCommand.RaiseCanExecuteChanged();
                    }
                    else
                    {

                        if (DoUpgradeNow)
                        {
                            _currentStatus = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeSTatus", "Upgrade firmware of {0} devcies"), "Pure");
                            // подождать пока таска не закончится UpdateTaskStatus
                            // вернуть статус таски
                            var res = await _systemService.GetTaskProgress(_serverKey, taskInfo.Item1, UpdateTaskStatus, _cancel.Token);
                            pureStatus = res.Item1;

                            foreach (var item in res.Item2)
                            {
                                foreach (var items in ResultItems.Where(p => (p).ID == item.Item1.ToString()))
                                {
                                    items.Status = item.Item2;
                                }
                            }
                        }
                        else
                        {
                            foreach (var items in ResultItems.Where(p => _pureComponandIds.Contains(new Guid((p).ID))))
                            {
                                items.Status = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareTaskScheduled", "Task name: {0}"), taskInfo.Item2);
                            }
                        }
                    }
                }
                if (_cancel.IsCancellationRequested)
                {
                    CancelProcess();
                }
                else if (_isG4FixUpgradeNeeded)
                {
                    // The label comes from the enum value's description and not from its name,
                    // unlike the G5 and Pure labels above.
                    NotificationMessage = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUploadToServer", "Upload firmware of {0} to server"), " " + EnumHelper.Description(ComponentUnitTypeEnum.G4_G_FIX));

                    // отправить файл на сервер        
                    var remoteFilePath = await _systemService.SendDataToServer(_serverKey, _g4DownloadFilePath, _cancel.Token);
                    // создать на сервере таску 
                    var taskInfo = await _systemService.CreateTaskOnServer(_serverKey, _g4FixComponandIds, ComponentUnitTypeEnum.G4_G_FIX.ToString(), remoteFilePath, DoUpgradeNow, UpgradeScheduleTime, _cancel.Token);

                    if (taskInfo.Item1 == Guid.Empty)
                    {
                        g4FixStatus = TaskStatus.Error;
                        VisualState = WizardVisualState.ValidationError;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");
                        UpgradeCommand.RaiseCanExecuteChanged();
                    }
                    else
                    {
                        if (DoUpgradeNow)
                        {
                            _currentStatus = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeSTatus", "Upgrade firmware of {0} devcies"), " " + EnumHelper.Description(ComponentUnitTypeEnum.G4_G_FIX));
                            // подождать пока таска не закончится UpdateTaskStatus
                            // вернуть статус таски
                            var res = await _systemService.GetTaskProgress(_serverKey, taskInfo.Item1, UpdateTaskStatus, _cancel.Token);
                            g4FixStatus = res.Item1;

                            foreach (var item in res.Item2)
                            {
                                foreach (var items in ResultItems.Where(p => (p).ID == item.Item1.ToString()))
                                {
                                    items.Status = item.Item2;
                                }
                            }
                        }
                        else
                        {
                            foreach (var items in ResultItems.Where(p => _g4FixComponandIds.Contains(new Guid((p).ID))))
                            {
                                items.Status = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareTaskScheduled", "Task name: {0}"), taskInfo.Item2);
                            }
                        }
                    }
                }
                if (_cancel.IsCancellationRequested)
                {
                    CancelProcess();
                }
                else if (_isG4PortableUpgradeNeeded)
                {
                    // It uploads the same G4 file as the fixed family; if both G4 families are
                    // needed, the file is sent to the server twice and two separate tasks are
                    // created.
                    NotificationMessage = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUploadToServer", "Upload firmware of {0} to server"), " " + EnumHelper.Description(ComponentUnitTypeEnum.G4_G_PORT));

                    // отправить файл на сервер        
                    var remoteFilePath = await _systemService.SendDataToServer(_serverKey, _g4DownloadFilePath, _cancel.Token);
                    // создать на сервере таску 
                    var taskInfo = await _systemService.CreateTaskOnServer(_serverKey, _g4PortableComponandIds, ComponentUnitTypeEnum.G4_G_PORT.ToString(), remoteFilePath, DoUpgradeNow, UpgradeScheduleTime, _cancel.Token);
                    if (taskInfo.Item1 == Guid.Empty)
                    {
                        g4PortableStatus = TaskStatus.Error;
                        VisualState = WizardVisualState.ValidationError;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");
                        UpgradeCommand.RaiseCanExecuteChanged();
                    }
                    else
                    {
                        if (DoUpgradeNow)
                        {
                            _currentStatus = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeSTatus", "Upgrade firmware of {0} devcies"), " " + EnumHelper.Description(ComponentUnitTypeEnum.G4_G_PORT));
                            // подождать пока таска не закончится UpdateTaskStatus
                            // вернуть статус таски
                            var res = await _systemService.GetTaskProgress(_serverKey, taskInfo.Item1, UpdateTaskStatus, _cancel.Token);
                            g4PortableStatus = res.Item1;

                            foreach (var item in res.Item2)
                            {
                                foreach (var items in ResultItems.Where(p => (p).ID == item.Item1.ToString()))
                                {
                                    items.Status = item.Item2;
                                }
                            }
                        }
                        else
                        {
                            foreach (var items in ResultItems.Where(p => _g4PortableComponandIds.Contains(new Guid((p).ID))))
                            {
                                items.Status = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareTaskScheduled", "Task name: {0}"), taskInfo.Item2);
                            }
                        }
                    }
                }
                // A cancel after the last family skips the result summary, so ShowUpgradeButton is
                // hidden by CancelProcess instead of the code below.
                if (_cancel.IsCancellationRequested)
                {
                    CancelProcess();
                }
                else
                {
                    // Only statuses other than Success and Cancel are reported here, and
                    // only the first such family in the order G5, Pure, G4 fixed, G4 portable is
                    // shown; a family that was not needed keeps its initial Success.
                    if (g5Status != TaskStatus.Success && g5Status != TaskStatus.Cancel)
                    {                   
                        VisualState = WizardVisualState.ValidationError;
                        NotificationMessage = EnumHelper.Description(g5Status);
                        UpgradeCommand.RaiseCanExecuteChanged();
                        CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        RaisePropertyChanged("CancelButtonCaption");
                    }
                    else
                    {
                        if (pureStatus != TaskStatus.Success && pureStatus != TaskStatus.Cancel)
                        {
                            VisualState = WizardVisualState.ValidationError;
                            NotificationMessage = EnumHelper.Description(pureStatus);
                            UpgradeCommand.RaiseCanExecuteChanged();
                            CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                            RaisePropertyChanged("CancelButtonCaption");
                        }
                        else
                        {
                            if (g4FixStatus != TaskStatus.Success && g4FixStatus != TaskStatus.Cancel)
                            {
                                VisualState = WizardVisualState.ValidationError;
                                NotificationMessage = EnumHelper.Description(g4FixStatus);
                                UpgradeCommand.RaiseCanExecuteChanged();
                                CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                                RaisePropertyChanged("CancelButtonCaption");
                            }
                            else
                            {
                                if (g4PortableStatus != TaskStatus.Success && g4PortableStatus != TaskStatus.Cancel)
                                {
                                    VisualState = WizardVisualState.ValidationError;
                                    NotificationMessage = EnumHelper.Description(g4PortableStatus);
                                    UpgradeCommand.RaiseCanExecuteChanged();
                                    CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                                    RaisePropertyChanged("CancelButtonCaption");
                                }
                                else
                                {
                                    // The run reaches this point only when every family ended in
                                    // Success or Cancel. The message then depends only on the
                                    // mode: a finish notice, or the scheduled time shown in the
                                    // current culture's default format.
                                    if (DoUpgradeNow)
                                    {
                                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeFinished", "Upgrade finished successfully");
                                    }
                                    else
                                    {
                                        NotificationMessage = string.Format(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareUpgradeScheduled", "Task was scheduled to {0}.\n Please check tasks module for more information."), UpgradeScheduleTime.ToString());
                                    }
                                    this.VisualState = WizardVisualState.Success;
                                    UpgradeCommand.RaiseCanExecuteChanged();
                                    CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                                    RaisePropertyChanged("CancelButtonCaption");
                                }
                            }
                        }
                    }
                    // The upgrade button is hidden after every non-cancelled run, whether it
                    // succeeded or failed, so a new attempt needs a new dialog.
                    ShowUpgradeButton = false;
                    RaisePropertyChanged("ShowUpgradeButton");
                }
                // Versions are refreshed after each immediate run, including a cancelled or failed
                // one, as long as no exception escaped first.
                if (DoUpgradeNow)
                {
                    UILoggerUtils.Log("Refresh components version", LogLevel.Debug);
                    await _dataService.RefreshDeviceVersion(_serverKey);
                }
            }
            catch (Exception e)
            {
                // Any exception from uploading, task creation, progress polling or the refresh
                // lands here. The families already handled keep the row statuses they were given.
                UILoggerUtils.LogException(e);
                VisualState = WizardVisualState.ValidationError;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareFailToUPgradeFirmware", "Fail to upgrade firmware");
                UpgradeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Resets the state to Start, which lets CanClose succeed, and turns the dialog into a
        /// close-only view. Every row is marked Canceled, including rows whose task already
        /// finished.
        /// </summary>
        private void CancelProcess()
        {
            VisualState = WizardVisualState.Start;
            foreach (var item in ResultItems)
            {
                item.Status = TranslationManager.Instance.TranslateOrSetDefault("Inf_ComponentFileProcess_Canceled", "Canceled");
            }
            CancelButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
            RaisePropertyChanged("CancelButtonCaption");
            ShowUpgradeButton = false;
            RaisePropertyChanged("ShowUpgradeButton");
        }

        /// <summary>
        /// Called by the download service. isProgress picks between the "progress" and "downloaded"
        /// templates, and the text is prefixed with the current family label.
        /// </summary>
        public void UpdateSInformationStatus(double progress,double downloadSpeed, bool isProgress)
        {
            string statusLocal= string.Empty;
            if (isProgress)
            {
                statusLocal = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareProgressAndSpeed", "progress: {0}% speed {1} kb per sec");
                // Both numbers are cut, not rounded, by the int cast; for example progress 45.7
                // and speed 812.9 give "45" and "812".
                statusLocal = string.Format(statusLocal, (int)progress, (int)downloadSpeed);
            }
            else
            {
                 statusLocal = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareDownloadedAndSpeed", "downloaded: {0}% speed {1} kb per sec");
                 statusLocal = string.Format(statusLocal, (int)progress, (int)downloadSpeed);
            }
            NotificationMessage = _currentStatus + " " + statusLocal;
        }

        /// <summary>
        /// Called by the download service on a failure. Besides showing the text, it cancels the
        /// shared token, which ends DownloadFirmware through the cancel path and keeps the upgrade
        /// command disabled for good.
        /// </summary>
        public void UpdateStatusError(string status)
        {
            NotificationMessage = status;
            VisualState = WizardVisualState.ValidationError;
            _cancel.Cancel();
            UpgradeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Formats task progress as a truncated whole percent, for example 99.9 shown as 99, after
        /// the family label set in UpgradeUnits.
        /// </summary>
        public void UpdateTaskStatus(double progress)
        {
            var statusLocal = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareProgress", "progress {0}%");
            statusLocal = string.Format(statusLocal, (int)progress);
            NotificationMessage = _currentStatus + " " + statusLocal;
        }

        /// <summary>
        /// The command is enabled only outside Loading, for an immediate upgrade or a future
        /// schedule time, and only while no cancel has ever been requested on the shared token.
        /// </summary>
        private bool CanInvokeOkCommand()
        {
            if (VisualState != WizardVisualState.Loading && (DoUpgradeNow || IsDateTimeRangeValid()))
            {
                return !_cancel.IsCancellationRequested;
            }

            return false;
        }

        /// <summary>
        /// Sets ValidationError with the invalid-interval message when the schedule is not in the
        /// future, and clears it back to Start otherwise, then refreshes the upgrade command's
        /// CanExecute.
        /// </summary>
        private void ValidateDateTimeRange()
        {
            if (!IsDateTimeRangeValid())
            {
                VisualState = WizardVisualState.ValidationError;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
            }
            else
            {
                VisualState = WizardVisualState.Start;
            }

            UpgradeCommand.RaiseCanExecuteChanged();
        }
    }
}
