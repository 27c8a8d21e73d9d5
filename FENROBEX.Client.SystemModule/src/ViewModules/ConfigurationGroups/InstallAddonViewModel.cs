/*
 * Drives a dialog that validates and installs an add-on setup archive in one of two modes, chosen
 * by a constructor flag: the user picks a local file through a delegate, or the update package is
 * downloaded from the details' update URL. Both paths read the file bytes on a background task and
 * pass them to UpdateAddOnDetails, which checks the archive's configuration entry before enabling
 * Install. Installing runs on a background task through the install service, which reports stages
 * back to InstallCallback. VisualState gates the commands, so each state change is followed by
 * RaiseCanExecuteChanged calls, and in download mode the fetched file is deleted on close or
 * cancel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Globals;
using System.Threading;
using FENROBEX.Data.Common.AddOns;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using System.ComponentModel;
using FENROBEX.Compression;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class InstallAddonViewModel : VisualStateViewModel, ICloseViewModel
    {
        /// <summary>
        /// Raised by Close, and so also by Cancel, with null event args.
        /// </summary>
        public event EventHandler RequestClose;
        ISystemService _systemService;
        AddOnDetails _addonDetails;

        /// <summary>
        /// Passed to the install service to identify the target server.
        /// </summary>
        ServerCompositeKey _serverKey;

        /// <summary>
        /// Returns the path the user chose; a null or empty result means nothing was selected.
        /// </summary>
        Func<string> _selectFileDelegate;

        IInstallAddonService _installAddonService;

        /// <summary>
        /// Prefix placed before every download progress message by UpdateSInformationStatus.
        /// </summary>
        string _currentStatus;

        /// <summary>
        /// One source per view model: it is passed to the download and cancelled by Cancel, and
        /// once cancelled it stays cancelled.
        /// </summary>
        CancellationTokenSource _cancelToken;

        /// <summary>
        /// True only in download mode, where the downloaded file is a temporary that
        /// DleteFileIfNeeded removes.
        /// </summary>
        bool _isDeletFileWhenFinished;

        /// <summary>
        /// In file mode details may be null, because UpdateAddOnDetails handles null; download mode
        /// dereferences details immediately.
        /// </summary>
        public InstallAddonViewModel(ISystemService systemService,
                                     ServerCompositeKey serverKey,
                                     Func<string> selectFileDelegate,
                                     bool isDownlooadUpdateFileNeeded,
                                     AddOnDetails details)
        {

            this._systemService = systemService;
            this._addonDetails = details;
            this._serverKey = serverKey;
            _currentStatus = String.Empty;

            VisualState = WizardVisualState.WaitingForUserInput;
            _selectFileDelegate = selectFileDelegate;
            // In file mode the Install button is visible from the start, but CanInstall keeps it
            // disabled until SelectedFile is set.
            ShowInstallButton = !isDownlooadUpdateFileNeeded;
            IsUploadFileNeeded = !isDownlooadUpdateFileNeeded;
            _isDeletFileWhenFinished = isDownlooadUpdateFileNeeded;
            this._cancelToken = new CancellationTokenSource();
            if (!isDownlooadUpdateFileNeeded)
            {
                // SelectFileCommand is created only in file mode and stays null in download mode.
                SelectFileCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() =>
                {
                    try
                    {
                        // The outer catch only logs failures from the delegate or the setup code;
                        // it leaves the visual state unchanged.
                        var fileName = _selectFileDelegate();
                        if (!String.IsNullOrEmpty(fileName))
                        {
                            this.SelectedFile = fileName;
                            this.RaisePropertyChanged(nameof(SelectedFile));
                            VisualState = WizardVisualState.Working;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_ValidateSetupFile", "Validate setup file");

                            // Reading and unzipping happen off the calling thread, so the
                            // properties below are set from a background task.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    var data = File.ReadAllBytes(fileName);
                                    UpdateAddOnDetails(details, fileName, data);


                                }
                                catch (Exception)
                                {
                                    // Any exception from reading the file or from
                                    // UpdateAddOnDetails, such as an unreadable archive, ends
                                    // here.
                                    IsSelectedFileValid = false;
                                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_SetupValidationFailed", "Invalid setup file");
                                    VisualState = WizardVisualState.Error;
                                }
                                // Raised in both outcomes so bindings re-read the validity flag.
                                this.RaisePropertyChanged(nameof(IsSelectedFileValid));
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                });
            }
            else
            {
                // Download mode shows name, type, update version and release notes from the
                // details before any file exists; the real package is validated only after it has
                // been downloaded.
                IsSelectedFileValid = true;
                AddonName = details.DisplayName;
                AddonType = details.AddOnType;
                AddonVersion = details.UpdateVersion;
                if (!String.IsNullOrEmpty(details.ReleaseNotes))
                {
                    // ShowReleaseNotes derives from this value, so empty notes hide the notes
                    // section.
                    AddonReleaseNotes = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseReleaseNotes(details.ReleaseNotes);
                }
                else
                {
                    AddonReleaseNotes = String.Empty;
                }
                ShowDownloadButton = true;
                ShowInstallButton = false;
                RaisePropertyChanged(nameof(AddonName));
                RaisePropertyChanged(nameof(AddonType));
                RaisePropertyChanged(nameof(AddonVersion));
                RaisePropertyChanged(nameof(AddonReleaseNotes));
                RaisePropertyChanged(nameof(ShowReleaseNotes));
                RaisePropertyChanged(nameof(ShowDownloadButton));
                RaisePropertyChanged(nameof(ShowInstallButton));
            }
            // Cancel is disabled while Working, so validation and installation cannot be abandoned
            // midway.
            CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(Close, () => CanClose && this.VisualState != WizardVisualState.Working);
            InstallCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(StartInstallFile, CanInstall);
            DownloadCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(StartDownloadAddOn, CanDownload);


            // GetInstance fails if no IInstallAddonService is registered with the current locator.
            var locator = ServiceLocator.Current;
            _installAddonService = locator.GetInstance<IInstallAddonService>();

            CloseButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
        }
             
        
        void DownloadAddOn()
        {
           
            // Set before the task starts so every progress message reads as "Downloading Add On
            // <name>" followed by the figures.
            _currentStatus = $"{TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimare_DownloadAddOn", "Downloading Add On")} {_addonDetails.DisplayName}";

            Task.Factory.StartNew(()=> 
            {
                try
                {
                    // Downloading is not Working, so CanClose stays true and Cancel remains
                    // enabled during the transfer.
                    this.VisualState = WizardVisualState.Downloading;

                    this.CancelCommand.RaiseCanExecuteChanged();
                    // Result blocks this background task until the download completes; progress
                    // and errors arrive through the two callbacks, and any exception raised here
                    // goes to UpdateStatusError.
                    var filePath = _systemService.DownloadAddOn(_addonDetails.UpdateURL, UpdateSInformationStatus, UpdateStatusError, _cancelToken.Token).Result;

                    //if was cancelled  
                    if (_cancelToken.IsCancellationRequested)
                    {
                        // Cancel deletes the file if present, signals the token, marks IsCanceled
                        // and closes the dialog.
                        Cancel();
                    }
                    // Working disables Cancel while the downloaded file is validated.
                    this.VisualState = WizardVisualState.Working;
                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_ValidateSetupFile", "Validate setup file");
                    // The downloaded file goes through the same validation path as a file the user
                    // picked.
                    var data = File.ReadAllBytes(filePath);
                    UpdateAddOnDetails(_addonDetails, filePath, data);


                }
                catch (Exception ex)
                {
                    UpdateStatusError(ex.Message);
                }
            });
        }

        /// <summary>
        /// Extracts the archive into a map from entry name to bytes and requires the
        /// AddOnConfigurations.xml entry. With non-null details, the archive's name, type and
        /// version must equal the details' code, type and UpdateVersion; for example, an expected
        /// version of 2.1 against an archive holding 2.0 reports an error. With null details any
        /// readable configuration is accepted. Exceptions from extraction are not caught here and
        /// reach the caller's catch.
        /// </summary>
        void UpdateAddOnDetails(AddOnDetails details, string fileDownloadPath, byte[] data)
        {
            byte[] addOnConfData;
            if (FilesCompressor.ExtractZipData(data).TryGetValue("AddOnConfigurations.xml", out addOnConfData))
            {
                IsSelectedFileValid = true;
                var loaderConf = AddOnConfigurationUtils.GetAddOnConfiguration(addOnConfData);
                if (details != null)
                {
                    // Version inequality compares by value, so two separately parsed equal
                    // versions match.
                    if (loaderConf.AddOnName != details.AddOnCode ||
                        loaderConf.AddOnType != details.AddOnType ||
                        loaderConf.AddOnVersion != details.UpdateVersion)
                    {
                        UpdateStatusError(TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_SetupValidationFailed", "Invalid setup file"));
                        return;
                    }
                }
             
                // The display name prefers the details, while type and version come from the
                // archive, which equal the details whenever details were supplied.
                AddonName = details == null? loaderConf.AddOnName: details.DisplayName;
                AddonType = loaderConf.AddOnType;
                AddonVersion = loaderConf.AddOnVersion;
                RaisePropertyChanged(nameof(AddonName));
                RaisePropertyChanged(nameof(AddonType));
                RaisePropertyChanged(nameof(AddonVersion));
                // In download mode this is the first assignment of SelectedFile; it enables
                // Install through CanInstall and marks the file DleteFileIfNeeded will later
                // remove.
                SelectedFile = fileDownloadPath;
                IsSelectedFileValid = true;

                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_SetupFileIsValid", "Setup file is valid");
                // Leaving Working re-enables Cancel and Install once their CanExecute is refreshed
                // below.
                VisualState = WizardVisualState.WaitingForUserInput;
                ShowInstallButton = true;

                RaisePropertyChanged(nameof(ShowInstallButton));

                RaisePropertyChanged(nameof(IsSelectedFileValid));
                CancelCommand.RaiseCanExecuteChanged();
                InstallCommand.RaiseCanExecuteChanged();
                return;
            }

            // Reached when the archive has no configuration entry.
            UpdateStatusError(TranslationManager.Instance.TranslateOrSetDefault("Setup_InstallAddon_SetupValidationFailed", "Invalid setup file"));

        }

        public string SelectedFile { get; set; }

        public ICommand SelectFileCommand { get; set; }

        public Microsoft.Practices.Prism.Commands.DelegateCommand CancelCommand { get; set; }
        public string CloseButtonCaption { get; set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand InstallCommand { get; set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand DownloadCommand { get; set; }
        /// <summary>
        /// Set only by Cancel, so the caller can tell a cancel from an ordinary close after
        /// RequestClose.
        /// </summary>
        public bool IsCanceled
        {
            get;set;
        }

        public bool IsUploadFileNeeded
        {
            get;set;
        }

        public bool ShowInstallButton { get; set; } 
        public bool ShowDownloadButton { get; set; }

        /// <summary>
        /// False only during Working; the Downloading, Error and Finish states all allow closing.
        /// </summary>
        public bool CanClose { get { return VisualState != WizardVisualState.Working; } }
        public bool IsSelectedFileValid { get; set; }
        public string AddonName { get; set; }
        public  AddOnTypeEnum AddonType { get; set; }
        public Version AddonVersion { get; set; }
        public string AddonReleaseNotes { get; set; }
        /// <summary>
        /// Derived from AddonReleaseNotes, so it must be raised whenever the notes change.
        /// </summary>
        public bool ShowReleaseNotes
        {
            get { return !String.IsNullOrEmpty(AddonReleaseNotes); }
        }

        /// <summary>
        /// Cancel first deletes the file, then signals the token and closes; the second deletion
        /// attempt inside Close finds no file and does nothing.
        /// </summary>
        public void Cancel()
        {
            DleteFileIfNeeded();
            _cancelToken.Cancel();
            IsCanceled = true;
            Close();
        }

        /// <summary>
        /// Target of CancelCommand; the temporary download is removed before the owner is told to
        /// close.
        /// </summary>
        void Close()
        {
            DleteFileIfNeeded();
            RequestClose?.Invoke(this, null);
        }

        bool CanInstall()
        {
            return VisualState != WizardVisualState.Working &&
                   !String.IsNullOrEmpty(SelectedFile);
        }
        bool CanDownload()
        {
            return VisualState != WizardVisualState.Working;
        }

        /// <summary>
        /// After a successful install the Install command acts as a close action.
        /// </summary>
        void StartInstallFile()
        {
            //if finished successfully and user have pressed install button just close window
            if (VisualState == WizardVisualState.Finish)
            {
                Close();
                return;
            }
            //after install starts, cancel is disabled
            VisualState = WizardVisualState.Working;
            // Refreshing both commands makes the buttons re-query CanExecute, now false because
            // the state is Working.
            InstallCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowInstallButton));
            Task.Factory.StartNew(() => 
            {
                // The service drives progress by calling InstallCallback, which updates state
                // without switching threads itself.
                _installAddonService.InstallAddon(_serverKey, SelectedFile, InstallCallback);
            });


        }

        void StartDownloadAddOn()
        {
            // Hiding the button first keeps a second download from being started.
            ShowDownloadButton = false;
            RaisePropertyChanged(nameof(ShowDownloadButton));
            DownloadAddOn();
        }
        /// <summary>
        /// Maps install stages to UI state. A failure sets Error with the translated status, a
        /// finish sets Finish and the Close caption, and an upload stage appends progress rounded
        /// to two decimals, so 42.567 shows as "42.57%". Unlisted stages leave the message
        /// unchanged but still refresh the commands.
        /// </summary>
        void InstallCallback(InstallAddonStage currentInstallStage, PQZStatus status, double progress)
        {
            switch (currentInstallStage)
            {
                case InstallAddonStage.InstallFailed:
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                  
                    break;
                case InstallAddonStage.InstallFinished:
                    VisualState = WizardVisualState.Finish;
                    NotificationMessage = currentInstallStage.Description();
                    ShowInstallButton = false;
                    CloseButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    RaisePropertyChanged(nameof(CloseButtonCaption));
                    break;
                case InstallAddonStage.StartInstallAddon:
                case InstallAddonStage.InstallingAddon:
                    NotificationMessage = currentInstallStage.Description();
                    break;
                case InstallAddonStage.UploadingSetupFile:
                    NotificationMessage = currentInstallStage.Description() + " " + Math.Round(progress, 2).ToString() + "%";
                    break;
            }
            // Refreshed after every stage so Cancel and Install re-enable once Working has ended.
            CancelCommand.RaiseCanExecuteChanged();
            InstallCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowInstallButton));
        }

        /// <summary>
        /// isProgress chooses between the "progress" and "downloaded" templates. The int casts
        /// truncate the values, so 57.9% at 123.4 kb/s shows as 57 and 123, after the
        /// _currentStatus prefix.
        /// </summary>
        public void UpdateSInformationStatus(double progress, double downloadSpeed, bool isProgress)
        {
            string status = String.Empty;
            if (isProgress)
            {
                status = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareProgressAndSpeed", "progress: {0}% speed {1} kb per sec");
                status = String.Format(status, (int)progress, (int)downloadSpeed);
            }
            else
            {
                status = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeFrimareDownloadedAndSpeed", "downloaded: {0}% speed {1} kb per sec");
                status = String.Format(status, (int)progress, (int)downloadSpeed);
            }
            NotificationMessage = $"{_currentStatus} {status}";
        }

        /// <summary>
        /// Error is not Working, so refreshing CancelCommand here re-enables closing; Install is
        /// hidden and the caption changes to Close.
        /// </summary>
        public void UpdateStatusError(string status)
        {
            NotificationMessage = status;
            VisualState = WizardVisualState.Error;
            ShowInstallButton = false;
            CloseButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
            CancelCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(CloseButtonCaption));
        }

        /// <summary>
        /// Deletes only in download mode, when SelectedFile exists on disk; delete errors are
        /// swallowed so cleanup never blocks closing.
        /// </summary>
        public void DleteFileIfNeeded()
        {
            if(_isDeletFileWhenFinished && !String.IsNullOrEmpty(SelectedFile) && File.Exists(SelectedFile))
            {
                try
                {
                    File.Delete(SelectedFile);
                }
                catch
                {

                }
            }
        }

    }
}
