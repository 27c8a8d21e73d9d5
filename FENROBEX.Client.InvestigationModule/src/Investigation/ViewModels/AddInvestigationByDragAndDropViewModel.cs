/*
 * Runs a progress dialog that turns dropped local files or folders, or folders on a device reached
 * over FTP, into investigation data sources. The constructor starts one of two async flows. Each
 * flow validates the paths through the transfer service, builds the investigation on a worker
 * thread with a builder from InvestigationBuilderFactory, and on success stores Result and raises
 * RequestClose. A failure stops in the Completed state, shows the status text and hides Cancel.
 * Both flows share one CancellationTokenSource, which the Cancel command trips. In the FTP flow a
 * capped first listing builds the investigation; when the cap is reached, a background full
 * listing uploads the remaining files into the new component.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.InvestigationModule.CustomControls;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Events.UploadFilesEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.FTP;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class AddInvestigationByDragAndDropViewModel : NotificationObject, FENROBEX.CommonUI.ViewModels.ICloseViewModel
    {
        private readonly TimeSpan TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING = TimeSpan.FromMinutes(5);
        private bool _isCancelButtonVisible = true;
        // The Margin_Window_Five_percentage = 5%
        private const double MARGIN_WINDOW_FIVE_PRECENTAGE = 0.05;
        /// <summary>
        /// 10,000,000 ticks, which is one second in TimeSpan and DateTime tick units.
        /// </summary>
        private const long MARGIN_WINDOW_ONE_SECOND = 10000000;
        private readonly IInvestigationService _investigationService;
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly ITransferFilesService _uploadService;

        private IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Builder for the running flow, kept in a field so UploadingFinished can flag it when the
        /// upload status event arrives.
        /// </summary>
        private FileBuilderBase _currentFileBuilder;
        private IEnumerable<string> _filesAndFoldersToUpload;
        private IEnumerable<string> _alredyUploadedFiles;
        /// <summary>
        /// Limit passed to the first FTP listing. Reaching it is taken as the sign that more files
        /// remain, which starts the background upload.
        /// </summary>
        private static readonly int MAX_NUMBER_OF_FILES_TO_LIST = 10;
        private ServerCompositeKey _serverKey;
        private IDataService _dataService;
        private IConfigurationService _configurationService;
        /// <summary>
        /// A single token source for the whole dialog. The listings, the builder and the background
        /// upload all receive its token, and it is only created in the constructor, so once
        /// cancelled it stays cancelled for this instance.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _isFTPS = false;
        /// <summary>
        /// Id of the first component of the built investigation. The background upload sends files
        /// into it and cancels everything if the local server no longer has it.
        /// </summary>
        private Guid _compID = Guid.Empty;
        private UploadMethodType _uploadMethod;
        private ConfigurationParameterAndValueContainer _ftpConfigurations;

        /// <summary>
        /// Any method other than DirectUploadToPQData takes the FTP flow, which reads the device
        /// address and credentials from ftpConfigurations. Work starts inside the constructor, and
        /// RequestClose fires only for handlers already attached.
        /// </summary>
        public AddInvestigationByDragAndDropViewModel(IInvestigationService investigationService, InvestigationDialogController investigationDialogController, ITransferFilesService uploadService, IEventAggregator eventAggregator, ILoggerFacade logger, IEnumerable<string> filesAndFolders, UploadMethodType uploadMethod = UploadMethodType.DirectUploadToPQData, ConfigurationParameterAndValueContainer ftpConfigurations=null)
        {
            TitleCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_AddNewInvestigationTitle", "Add new investigation");
            Message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_CreatingNewInvestigationMsg", "Creating new investigation.");
            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;
            _uploadService = uploadService;

            _eventAggregator = eventAggregator;
            _logger = logger;
            _filesAndFoldersToUpload = filesAndFolders;
            _uploadMethod = uploadMethod;
            _ftpConfigurations = ftpConfigurations;
            _dataService = _investigationService.GetDataService();
            // The server key is read once here, and background uploads target this local server.
            _serverKey = _dataService.GetLocalServer().GetServerCompositeKey();

            // Lets the builder know when the transfer service reports that uploading and parsing
            // has finished.
            _eventAggregator.GetEvent<UploadParseFilesStatusEvent>().Subscribe(UploadingFinished);

            CancelCommand = new DelegateCommand(() => CancelCommandHandler());
            OKCommand = new DelegateCommand(() => OKCommandHandler());
            VisualState = default(MessageWindowVisualState);
            // Must exist before either flow starts, because both pass its token on at once.
            _cts = new CancellationTokenSource();
            _configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            string ftpProtocol;
            // FTPS is used only when the configured protocol text equals the FTPSecure enum name
            // exactly. A missing value or any other text keeps plain FTP.
            if (_ftpConfigurations != null && _ftpConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.FTPProtocol, out ftpProtocol)) {
                if (ftpProtocol.Equals(FetchTypeEnum.FTPSecure.ToString())) {
                    _isFTPS = true;
                }
            }
            // DirectUploadToPQData selects the local drag-and-drop flow; every other method lists
            // the device over FTP.
            if (_uploadMethod == UploadMethodType.DirectUploadToPQData)
            {
                StartDragAndDrop();
            }
            else
            {
                StartFTPDownload();
            }
        }

        public string TitleCaption { get; private set; }
        public string Message { get; private set; }
        public string NotificationMessage { get; private set; }
        public MessageWindowVisualState VisualState { get; private set; }

        public ICommand CancelCommand { get; private set; }
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// Stays null until a flow finishes. It is set to the builder result on success, or to a
        /// null list with OperationCanceled when the FTP flow is cancelled. Error exits leave it
        /// null.
        /// </summary>
        public FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>? Result { get; set; }
        public bool IsCancelButtonVisible {
            get { return _isCancelButtonVisible; }
            set { _isCancelButtonVisible = value; RaisePropertyChanged("IsCancelButtonVisible"); }
        }

        /// <summary>
        /// Because this is async void, the catch below is the only handler for its errors. Any
        /// exception ends in Completed with the exception message and Cancel hidden.
        /// </summary>
        private async void StartDragAndDrop()
        {
            try
            {
                VisualState = MessageWindowVisualState.Processing;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CreateNewInvestigationByDragAndDrop_ProcessingFilesMsg", "Processing file(s)...");
                RaisePropertyChanged("VisualState");
                RaisePropertyChanged("NotificationMessage");
                // Validation returns an UploadFilesObject that carries a status and the detected
                // file format, which the builder factory uses.
                UploadFilesObject uploadFilesObject = await _uploadService.ValidateFilesAndFoldersAsync(_filesAndFoldersToUpload, true, UploadMethodType.DirectUploadToPQData, true);

                if (uploadFilesObject.Status != PQZStatus.OK) {
                    VisualState = MessageWindowVisualState.Completed; IsCancelButtonVisible = false;
                    NotificationMessage = EnumHelper.Description(uploadFilesObject.Status);
                    RaisePropertyChanged("VisualState");
                    RaisePropertyChanged("NotificationMessage");
                    RaisePropertyChanged("NoCancelCloseButtonCaption");
                    return;
                }
                uploadFilesObject.UploadMethod = _uploadMethod;
                var fileFormat = uploadFilesObject.FileFormat;
                // The factory chooses the builder from the validated object, and the token lets
                // Cancel stop the build.
                _currentFileBuilder = InvestigationBuilderFactory.Create(uploadFilesObject, _cts.Token);
                // Build runs on the thread pool so the dialog keeps updating. When started from
                // the UI thread, the code after the await resumes there to set the bound
                // properties.
                var currentFileBuilderResult = await Task.Run(() => _currentFileBuilder.Build());

                if (currentFileBuilderResult.ResponseStatus != PQZStatus.OK) {
                    VisualState = MessageWindowVisualState.Completed; IsCancelButtonVisible = false;
                    NotificationMessage = EnumHelper.Description(currentFileBuilderResult.ResponseStatus);
                    RaisePropertyChanged("VisualState");
                    RaisePropertyChanged("NotificationMessage");
                    RaisePropertyChanged("NoCancelCloseButtonCaption");
                    return;
                }

                // Succeeded is what makes CanClose true, so it is set before Close raises
                // RequestClose.
                VisualState = MessageWindowVisualState.Succeeded;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                Result = currentFileBuilderResult;
                Close();
            }
            catch (Exception ex)
            {
                VisualState = MessageWindowVisualState.Completed;
                NotificationMessage = ex.Message;
                IsCancelButtonVisible = false;
                RaisePropertyChanged("VisualState");
                RaisePropertyChanged("NotificationMessage");
                RaisePropertyChanged("NoCancelCloseButtonCaption");
            }
        }

        /// <summary>
        /// FTP flow: list the device folders, strip the host prefix, validate, build, and
        /// optionally start the background upload. As in the local flow, the outer catch turns any
        /// exception into a Completed state.
        /// </summary>
        private async void StartFTPDownload()
        {
            try {
                VisualState = MessageWindowVisualState.Processing;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_CreateInvestigationByFTP", "Listing FTP folder(s)...");
                RaisePropertyChanged("VisualState");
                RaisePropertyChanged("NotificationMessage");
                List<string> filePaths = new List<string>();
                string deviceURL = string.Empty;
                string publicIP = string.Empty;
                string ftpUserName = string.Empty;
                string ftpPassword = string.Empty;
                string ftpProtocol = string.Empty;
                Tuple<PQZStatus, IEnumerable<string>> statusAndfiles;

                // The inner try/finally only exists to detach the static listing event however the
                // listing ends.
                try {
                    deviceURL = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPDevicePrivateIP);
                    publicIP = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPDevicePublicIP);
                    ftpUserName = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTP_USERNAME);
                    ftpPassword = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPPassowrd);
                    ftpProtocol = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPProtocol);

                    // The public value is appended after a colon, and the joined text is the
                    // address handed to the FTP client; for example, "hostA" and "B" give
                    // "hostA:B".
                    if (!string.IsNullOrEmpty(publicIP)) {
                        deviceURL += ":" + publicIP;
                    }

                    // The event is static, so this handler shows each folder name while listing
                    // runs. The finally removes it, so the dialog is not updated or kept alive
                    // afterwards.
                    FTPClient.FolderListingEvent += FTPClient_FolderListingEvent;
                    var sw = new Stopwatch();
                    sw.Start();
                    // The first pass lists at most MAX_NUMBER_OF_FILES_TO_LIST files. The
                    // background pass in UploadFiles lists again with a limit of 0 and different
                    // trailing flags.
                    statusAndfiles = await FTPClient.ListFTPFilesAndFoldersAsync(deviceURL, ftpUserName, ftpPassword, _filesAndFoldersToUpload, _cts.Token, _isFTPS, MAX_NUMBER_OF_FILES_TO_LIST, true, false);
                    var time = sw.ElapsedMilliseconds;
                    var deviceURLWithProtocol = "ftp://" + deviceURL;

                    if (statusAndfiles.Item2 != null) {
                        foreach (var item in statusAndfiles.Item2) {
                            filePaths.Add(item.Replace(deviceURLWithProtocol, ""));
                        }
                    }
                }
                finally {
                    FTPClient.FolderListingEvent -= FTPClient_FolderListingEvent;
                }

                // Cancellation is checked after listing, so a cancelled dialog closes with
                // OperationCanceled instead of showing an error.
                if (_cts.Token.IsCancellationRequested) {
                    this.Result = new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.OperationCanceled);
                    this.Close();
                    return;
                }

                if (statusAndfiles == null || statusAndfiles.Item1 != PQZStatus.OK) {
                    VisualState = MessageWindowVisualState.Completed; IsCancelButtonVisible = false;
                    NotificationMessage = EnumHelper.Description(statusAndfiles.Item1);
                    RaisePropertyChanged("VisualState");
                    RaisePropertyChanged("NotificationMessage");
                    RaisePropertyChanged("NoCancelCloseButtonCaption");
                    return;
                }

                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CreateNewInvestigationByDragAndDrop_ProcessingFilesMsg", "Processing file(s)...");
                RaisePropertyChanged("NotificationMessage");

                // The stripped device paths are validated with the chosen upload method.
                var uploadFilesObject = await _uploadService.ValidateFilesAndFoldersAsync(filePaths, true,_uploadMethod, true);

                if (uploadFilesObject.Status != PQZStatus.OK)
                {
                    VisualState = MessageWindowVisualState.Completed; IsCancelButtonVisible = false;
                    NotificationMessage = EnumHelper.Description(uploadFilesObject.Status);
                    RaisePropertyChanged("VisualState");
                    RaisePropertyChanged("NotificationMessage");
                    RaisePropertyChanged("NoCancelCloseButtonCaption");
                    return;
                }
                uploadFilesObject.UploadMethod=_uploadMethod;
                // The FTP settings travel with the validated object to the builder. The background
                // handler attaches them again for its uploads.
                uploadFilesObject.FTPConfigurations = _ftpConfigurations;
                var fileFormat = uploadFilesObject.FileFormat;
                _currentFileBuilder = InvestigationBuilderFactory.Create(uploadFilesObject, _cts.Token);
                var investigationResult = await Task.Run(() => _currentFileBuilder.Build());

                if (investigationResult.ResponseStatus != PQZStatus.OK) {
                    VisualState = MessageWindowVisualState.Completed; IsCancelButtonVisible = false;
                    NotificationMessage = EnumHelper.Description(investigationResult.ResponseStatus);
                    RaisePropertyChanged("VisualState");
                    RaisePropertyChanged("NotificationMessage");
                    RaisePropertyChanged("NoCancelCloseButtonCaption");
                    return;
                }
                // Reaching the cap means the first listing may have been cut short. With a cap of
                // 10, ten listed paths start the background upload and nine do not. The component
                // id and the first listing are stored first because the background handler needs
                // both.
                if (filePaths.Count >= MAX_NUMBER_OF_FILES_TO_LIST)
                {
                    _compID = investigationResult.Response.First().GetInvestigationComponents().First().Item2;
                    _alredyUploadedFiles = statusAndfiles.Item2;
                    // This call is not awaited, so the dialog closes below while the full listing
                    // and upload continue on a worker task.
                    UploadFiles(deviceURL, ftpUserName, ftpPassword);
                }
                VisualState = MessageWindowVisualState.Succeeded;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                Result = investigationResult;
                Close();
            }
            catch (Exception ex)
            {
                VisualState = MessageWindowVisualState.Completed;
                NotificationMessage = ex.Message;
                IsCancelButtonVisible = false;
                RaisePropertyChanged("VisualState");
                RaisePropertyChanged("NotificationMessage");
                RaisePropertyChanged("NoCancelCloseButtonCaption");
            }
        }


        private void Close()
        {
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }

        private void OKCommandHandler()
        {
            Close();
        }

        private void CancelCommandHandler()
        {
            // Tripping the token reaches the listing, the builder and any background upload. The
            // dialog itself closes only when a flow sees the cancellation and calls Close.
            _cts.Cancel();
            IsCancelButtonVisible = false;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_CancelingOperation", "Canceling operation...");
            RaisePropertyChanged("NotificationMessage");
            RaisePropertyChanged("IsCancelButtonVisible");
        }

        /// <summary>
        /// Lists the same folders again with a limit of 0 on a worker task. Batches arrive through
        /// the static FilesListingEvent, and the handler is detached whether the listing returns or
        /// throws.
        /// </summary>
        public void UploadFiles(string deviceURL, string ftpUserName, string ftpPassword)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    FTPClient.FilesListingEvent += FilesListingEventHandler;
                    FTPClient.ListFTPFilesAndFolders(deviceURL, ftpUserName, ftpPassword, _filesAndFoldersToUpload, _cts.Token, _isFTPS,0,false,true);

                }
                catch
                {

                }
                finally
                {
                    FTPClient.FilesListingEvent -= FilesListingEventHandler;
                }
            });
        }

        /// <summary>
        /// Handles one batch of listed files. If the component built earlier is gone from the local
        /// server, the shared token is cancelled, which stops the rest of the background work.
        /// </summary>
        private void FilesListingEventHandler(List<string> files)
        {
            Component component;
            if (!_dataService.GetLocalServer().TryGetComponent(_compID, out component))
            {
                _cts.Cancel();
                return;
            }
            foreach (var item in _alredyUploadedFiles)
            {
                files.Remove(item);
            }
            if (files.Count == 0)
            {
                return;
            }
            // Builds the same "host:public" address the first pass used, so listed paths lose
            // their host prefix in the same way.
            var deviceURL = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPDevicePrivateIP);
            var publicIP = _ftpConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.FTPDevicePublicIP);
            if (!string.IsNullOrEmpty(publicIP))
            {
                deviceURL += ":" + publicIP;
            }
            List<string> filePaths = new List<string>();
            var deviceURLWithProtocol = "ftp://" + deviceURL;

            if (files != null)
            {
                foreach (var item in files)
                {
                    filePaths.Add(item.Replace(deviceURLWithProtocol, ""));
                }
            }

            // Validation here is synchronous because the handler already runs off the UI thread. A
            // batch that fails validation is skipped without any message.
            var uploadFilesObject = _uploadService.ValidateFilesAndFolders(filePaths, true, _uploadMethod, true);

            if (uploadFilesObject.Status != PQZStatus.OK)
            {
                return;
            }
            uploadFilesObject.UploadMethod = _uploadMethod;
            uploadFilesObject.FTPConfigurations = _ftpConfigurations;
            // Uploads the batch into the component created by the first build, on the local
            // server's key.
            _uploadService.UploadFiles(_serverKey, _compID, uploadFilesObject);
        }


        #region ICloseViewModel Members

        public event EventHandler RequestClose;

        /// <summary>
        /// Only a succeeded dialog reports it may close; Processing and Completed states report
        /// false.
        /// </summary>
        public bool CanClose
        {
            get { return VisualState == MessageWindowVisualState.Succeeded; }
        }

        #endregion

        #region ICloseViewModel Members


        /// <summary>
        /// Raises RequestClose directly without cancelling the token, unlike the Cancel command.
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        #endregion

        /// <summary>
        /// Shows progress during the first FTP listing by putting each folder name into the
        /// message.
        /// </summary>
        private void FTPClient_FolderListingEvent(string folderName)
        {
            NotificationMessage = "Listing " + folderName;
            RaisePropertyChanged("NotificationMessage");
        }

        /// <summary>
        /// Runs for each UploadParseFilesStatusEvent published after construction and marks the
        /// current builder's upload as finished.
        /// </summary>
        private void UploadingFinished(UploadParseFilesStatusArgs obj)
        {
            _currentFileBuilder.UploadingFilesIsFinished = true;
        }
    }
}
