/*
 * Runs a dialog that picks a diagram file (JPEG, PNG, DWG or DXF), validates its path and name,
 * and uploads it to a server in 100 KiB chunks. Browsing sets FilePath, a suggested ImageMapName
 * and the diagram kind; WPF binding then queries the IDataErrorInfo indexer, whose validation
 * fills the two error messages and decides EnableUpload. The Upload command runs Upload on a
 * worker task, which reads the file chunk by chunk, wraps each chunk in an operation request for
 * the chosen kind and sends it through the communication service, updating VisualState,
 * NotificationMessage and Result as responses arrive. Success on the last chunk publishes a list
 * refresh event and swaps the Cancel button for Close. The Close and Cancel commands and Invoke
 * all end with Close, which raises RequestClose.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.File;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class UploadImageViewModel : NotificationObject, IActivateViewModel, ICloseViewModel, IInvokeFormOnEnterKeyViewModel, IDataErrorInfo
    {
        #region private members
        /// <summary>
        /// Bytes sent per request: 1024 * 100 = 102,400. A 250,000-byte file goes out as chunks of
        /// 102,400, 102,400 and 45,200 bytes at offsets 0, 102,400 and 204,800.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 1024 * 100;
        /// <summary>
        /// Upper limit for ImageMapName; ValidateName cuts longer names down to this length instead
        /// of reporting an error.
        /// </summary>
        private const int MAX_CHARS_ALLOWED_NAME_FIELD = 100;

        /// <summary>
        /// Validation messages are translated once per instance when the view model is built, with
        /// the second argument as the default text.
        /// </summary>
        private readonly string FILE_PATH_WRONG = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_FilePathIsWrong", "File path is wrong");
        private readonly string MANDATORY_FIELD_NAME = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_NameFieldRequired", "Name field is required");
        private readonly string FILE_NOT_EXIST = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_FileNotExist", "File not exist. Please check file path");
        private readonly string FILE_PATH_WRONG_EXTENSION = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_FilePathWrongExtension", "File path has wrong extension");
        private readonly string MANDATORY_FIELD_FILE_PATH = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_FilePathFieldRequired", "File path field is required");
        /// <summary>
        /// Lists the same nine characters that _specialCharNotAllowed rejects, so the message
        /// matches the check in ValidateName.
        /// </summary>
        private readonly string NOT_ALLOWED_CHAR_ERROR = $"{TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_NameCannotContainAnyOfTheFollowingCharacters", "Name cannot contain any of the following characters")} :\n \\ / : * ? \" < > | ";
        /// <summary>
        /// Characters rejected outright in ImageMapName; caret, tilde and hyphen are instead
        /// stripped silently by ValidateName.
        /// </summary>
        private readonly List<string> _specialCharNotAllowed;
        /// <summary>
        /// Extension fragments accepted by ValidateFilePath, written without the dot and matched as
        /// substrings of the lowercased extension.
        /// </summary>
        private readonly List<string> _allowedFileExtensions;
        private bool _isCanceled;

        /// <summary>
        /// Dispatcher of the thread that built the view model; Activate raises RequestAcviate
        /// through it.
        /// </summary>
        private Dispatcher _dispatcher;
        private Server _server;
        private IDataService _service;
        private ICommunicationService _communicationService;

        /// <summary>
        /// Selects which request builder Upload uses; set by the constructor and overridden by
        /// BrowseCommandHandler from the chosen file's extension.
        /// </summary>
        private FileExtensionType _fileType;
        private IEventAggregator _eventAggregator;
        #endregion

        #region public members

        public DelegateCommand UploadCommand { get; }
        public DelegateCommand BrowseCommand { get; }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand CancelCommand { get; }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                RaisePropertyChanged(nameof(FilePath));
            }
        }

        protected WizardVisualState _wizardVisualState;
        public WizardVisualState VisualState
        {
            get { return _wizardVisualState; }
            set
            {
                _wizardVisualState = value;
                RaisePropertyChanged(nameof(VisualState));
            }
        }

        protected string _notificationMessage;
        public string NotificationMessage
        {
            get { return _notificationMessage; }
            set
            {
                _notificationMessage = value;
                RaisePropertyChanged(nameof(NotificationMessage));
            }
        }


        private string _errorMessageFileName;
        public string ErrorMessageFileName
        {
            get { return _errorMessageFileName; }
            set
            {
                _errorMessageFileName = value;

                // Keeps the error label's visibility tied to the text: a null or empty message
                // collapses it, any other text shows it.
                if (string.IsNullOrEmpty(value))
                {
                    ErrorMessageFileNameVisibility = Visibility.Collapsed;
                }
                else
                {
                    ErrorMessageFileNameVisibility = Visibility.Visible;
                }

                RaisePropertyChanged(nameof(ErrorMessageFileName));
            }
        }


        private string _errorMessagePathName;
        public string ErrorMessagePathName
        {
            get { return _errorMessagePathName; }
            set
            {
                _errorMessagePathName = value;

                // Same rule as ErrorMessageFileName: the label is visible only while a path
                // message is set.
                if (string.IsNullOrEmpty(value))
                {
                    ErrorMessagePathNameVisibility = Visibility.Collapsed;
                }
                else
                {
                    ErrorMessagePathNameVisibility = Visibility.Visible;
                }

                RaisePropertyChanged(nameof(ErrorMessagePathName));
            }
        }

        private bool _enableUpload;
        public bool EnableUpload
        {
            get { return _enableUpload; }
            set
            {
                _enableUpload = value;
                RaisePropertyChanged(nameof(EnableUpload));
            }
        }

        private Visibility _progressVisibility;
        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                _progressVisibility = value; RaisePropertyChanged(nameof(ProgressVisibility));
            }
        }
        private Visibility _uploadVisibility;
        public Visibility UploadVisibility
        {
            get { return _uploadVisibility; }
            set
            {
                _uploadVisibility = value; RaisePropertyChanged(nameof(UploadVisibility));
            }
        }
        private Visibility _errorMessageFileNameVisibility;
        public Visibility ErrorMessageFileNameVisibility
        {
            get { return _errorMessageFileNameVisibility; }
            set
            {
                _errorMessageFileNameVisibility = value; RaisePropertyChanged(nameof(ErrorMessageFileNameVisibility));
            }
        }
        private Visibility _errorMessagePathNameVisibility;
        public Visibility ErrorMessagePathNameVisibility
        {
            get { return _errorMessagePathNameVisibility; }
            set
            {
                _errorMessagePathNameVisibility = value; RaisePropertyChanged(nameof(ErrorMessagePathNameVisibility));
            }
        }

        private Visibility _cancelVisibility;
        public Visibility CancelVisibility
        {
            get { return _cancelVisibility; }
            set { _cancelVisibility = value; RaisePropertyChanged(nameof(CancelVisibility)); }
        }

        private Visibility _closeVisibility;
        public Visibility CloseVisibility
        {
            get { return _closeVisibility; }
            set { _closeVisibility = value; RaisePropertyChanged(nameof(CloseVisibility)); }
        }
        #endregion

        /// <summary>
        /// Resolves the communication, data and event services from the service locator and looks
        /// up the server for the key once; a null server makes Upload return at once without
        /// sending anything or changing the status.
        /// </summary>
        public UploadImageViewModel(ServerCompositeKey serverKey, FileExtensionType fileType)
        {
            _communicationService = ServiceLocator.Current.GetInstance<ICommunicationService>();
            _service = ServiceLocator.Current.GetInstance<IDataService>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _server = _service.GetServer(serverKey);

            UploadCommand = new DelegateCommand(UploadCommandHandler);
            BrowseCommand = new DelegateCommand(BrowseCommandHandler);
            CancelCommand = new DelegateCommand(CancelCommandHandler);
            CloseCommand = new DelegateCommand(CloseCommandHandler);
            // Starting layout shows Upload and Cancel, hides progress and Close, and keeps upload
            // disabled until validation enables it.
            ProgressVisibility = Visibility.Collapsed;
            UploadVisibility = Visibility.Visible;
            CancelVisibility = System.Windows.Visibility.Visible;
            CloseVisibility = System.Windows.Visibility.Collapsed;
            EnableUpload = false;
            // Assigning empty messages already collapses their labels through the setters.
            ErrorMessageFileName = string.Empty;
            ErrorMessageFileNameVisibility = System.Windows.Visibility.Collapsed;
            ErrorMessagePathName = string.Empty;
            ErrorMessagePathNameVisibility = System.Windows.Visibility.Collapsed;

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so Activate later runs
            // on the thread that created this instance.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _fileType = fileType;

            _specialCharNotAllowed = new List<string> { @"\", "/", ":", "*", "?", "\"", "<", ">", "|" };

            _allowedFileExtensions = new List<string>() { "jpg", "jpeg", "png", "dwg", "dxf" };

            VisualState = WizardVisualState.None;
            NotificationMessage = string.Empty;
        }

        #region private methods
        /// <summary>
        /// All three flags start true, so EnableUpload stays false until both FilePath and
        /// ImageMapName have each been validated and passed at least once.
        /// </summary>
        private bool _isEmptyFieldPath = true;
        private bool _isEmptyFieldName = true;
        private bool _isWrongPath = true;

        private static readonly string[] PropertiesToValidate = { nameof(ImageMapName), nameof(FilePath) };

        /// <summary>
        /// Sends FilePath to the server one chunk at a time, each chunk as its own blocking
        /// request, and updates VisualState, NotificationMessage and Result as it goes. It stops on
        /// the first error response, after the last chunk, or on an exception, which the catch
        /// blocks turn into an error state.
        /// </summary>
        private void Upload()
        {
            try
            {
                if (_server == null) return;

                using (FileStream fs = new FileStream(FilePath, System.IO.FileMode.Open, FileAccess.Read))
                {
                    // Reading starts at the beginning; offset tracks where the current chunk
                    // starts in the file and is sent with that chunk.
                    fs.Position = 0;
                    long offset = fs.Position;
                    byte[] buffer = new byte[FILE_CHUNK_SIZE];
                    FileInfo fileInfo = new FileInfo(FilePath);

                    // One identifier is created per upload and sent with every chunk, while each
                    // request gets its own Guid in the builders.
                    string lineDiagramID = Guid.NewGuid().ToString();

                    // Loops until the position reaches the end; an empty file never enters the
                    // loop, so no request is sent and the state stays as it was.
                    while (fs.Length > fs.Position)
                    {
                        UILoggerUtils.Log("Read file length " + fs.Length.ToString() + " position " + fs.Position.ToString(), LogLevel.Debug);

                        int readedByte = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);

                        // A short read is copied into an array of exactly that size so the request
                        // carries no bytes left from the previous chunk; for the 45,200-byte tail
                        // in the example above, only those bytes are sent.
                        if (readedByte < FILE_CHUNK_SIZE)
                        {
                            byte[] tempBuffer = new byte[readedByte];
                            Array.Copy(buffer, tempBuffer, readedByte);
                            buffer = tempBuffer;
                        }

                        string hashString = FileUtil.GetFileMD5Hash(buffer);
                        FENROBEXRequest uploadDiagramRequest = null;

                        // BrowseCommandHandler maps JPEG and PNG to LineDiagram and DWG or DXF to
                        // ElectronDiagram; any other type leaves the request null and the method
                        // returns without a message.
                        switch (_fileType)
                        {
                            case FileExtensionType.LineDiagram:
                                uploadDiagramRequest = CreateUploadLineDiagramRequest(_server, fs, hashString, offset, buffer, FilePath, lineDiagramID);
                                break;
                            case FileExtensionType.ElectronDiagram:
                                uploadDiagramRequest = CreateUploadElectricalDiagramRequest(_server, fs, hashString, offset, buffer, FilePath, lineDiagramID);
                                break;
                        }

                        if (uploadDiagramRequest == null)
                            return;

                        // After the read, Position equals Length only for the final chunk, which
                        // gets a different status text.
                        if (fs.Length == fs.Position)
                        {
                            VisualState = WizardVisualState.Searching;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                        }
                        else
                        {
                            VisualState = WizardVisualState.Searching;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_UploadingData", "Uploading data...");
                        }

                        // Blocks this worker thread until the server answers; the URL comes from
                        // the server's root server.
                        var response = _communicationService.Request(uploadDiagramRequest, _server.RootServer.URL, prefix: " UploadDiagram");

                        // Advanced before the response is checked, so the next chunk's offset is
                        // this one's plus its byte count, e.g. 102,400 after the first full chunk.
                        offset = offset + readedByte;

                        //ERROR
                        if (response.ResponseStatus != PQZStatus.OK)
                        {
                            UILoggerUtils.Log(response.ResponseStatus.ToString(), LogLevel.Debug);
                            VisualState = WizardVisualState.Error;
                            NotificationMessage = response.ResponseStatus.ToString();
                            Result = response.ResponseStatus;
                            break;
                        }

                        // Only the first record of the response is inspected. An ErrorRecord or a
                        // failed OperationResponseRecord ends the loop in the Error state; an OK
                        // response on a middle chunk lets the loop read the next chunk.
                        FENROBEXRecordBase record = response.Response.GetRecord(0);

                        //ERROR
                        if (record is ErrorRecord)
                        {
                            ErrorRecord errorRecord = record as ErrorRecord;
                            VisualState = WizardVisualState.Error;
                            NotificationMessage = errorRecord.Status.ToString();
                            Result = errorRecord.Status;
                            break;
                        }
                        else if (record is OperationResponseRecord)
                        {
                            OperationResponseRecord operationResponseRecord = record as OperationResponseRecord;

                            if (operationResponseRecord.Status != PQZStatus.OK)
                            {
                                VisualState = WizardVisualState.Error;
                                NotificationMessage = operationResponseRecord.Status.ToString();
                                break;
                            }
                            else
                            {
                                // Success is declared only once the final chunk is accepted; the
                                // refresh event is published inside its own try so a subscriber's
                                // exception is logged without turning the finished upload into a
                                // failure.
                                if (fs.Length == fs.Position)
                                {
                                    VisualState = WizardVisualState.Success;
                                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                                    Result = PQZStatus.OK;
                                    try
                                    {
                                        _eventAggregator.GetEvent<RefreshLineDiagramsListEvent>().Publish(new RefreshLineDiagramEventsArgs(_server.GetServerCompositeKey()));
                                    }
                                    catch (Exception ex)
                                    {
                                        UILoggerUtils.LogException(ex, false);
                                    }
                                    // Switches the dialog to its finished layout: Cancel and
                                    // Upload are hidden and Close is shown.
                                    CancelVisibility = System.Windows.Visibility.Collapsed;
                                    CloseVisibility = System.Windows.Visibility.Visible;
                                    UploadVisibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                // Any I/O failure while opening or reading the file, including a file removed
                // after validation, is reported as a missing file; all other exceptions become
                // Failed.
                Result = PQZStatus.ErrorFileMissing;
                VisualState = WizardVisualState.Error;
                NotificationMessage = Result.Description();
                UILoggerUtils.LogException(ex, false);
            }
            catch (Exception ex)
            {
                Result = PQZStatus.Failed;
                VisualState = WizardVisualState.Error;
                NotificationMessage = Result.Description();
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Clears EnableUpload, then runs Upload on a thread-pool task so the blocking requests do
        /// not hold the UI thread; only validation sets EnableUpload back to true.
        /// </summary>
        private async void UploadCommandHandler()
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();

            EnableUpload = false;

            await Task.Run(() => Upload());
        }

        /// <summary>
        /// Builds one request carrying a single chunk as an UploadLineDiagram operation: upload
        /// identifier, display name, file extension with its leading dot (for example ".png"), the
        /// chunk's offset, the whole file length and the chunk bytes. The FilePath parameter, not
        /// the property, supplies the extension, and the session ID comes from the server.
        /// </summary>
        private FENROBEXRequest CreateUploadLineDiagramRequest(Server server,
                                                    FileStream fs,
                                                    string hashString,
                                                    long offset,
                                                    byte[] buffer,
                                                    string FilePath,
                                                    string lineDiagramID)
        {
            ListValuesContainer<byte> pqszip = new ListValuesContainer<byte>(buffer);
            ConfigurationParameterAndValueContainer uploadLineDiagramParameters = new ConfigurationParameterAndValueContainer();
            uploadLineDiagramParameters.Add(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID, new FENROBEXValue<string>(lineDiagramID));
            uploadLineDiagramParameters.Add(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_NAME, new FENROBEXValue<string>(ImageMapName));
            uploadLineDiagramParameters.Add(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_TYPE, new FENROBEXValue<string>(Path.GetExtension(FilePath)));
            uploadLineDiagramParameters.Add(StandardConfigurationEnum.OFFSET, new FENROBEXValue<long>(offset));
            uploadLineDiagramParameters.Add(StandardConfigurationEnum.LENGTH, new FENROBEXValue<long>(fs.Length));
            uploadLineDiagramParameters.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, pqszip);

            OperationRequestRecord req = new OperationRequestRecord(objectID: null,
                operationType: OperationType.UploadLineDiagram,
                operationConfiguration: uploadLineDiagramParameters
            );

            FENROBEXRequest uploadDiagramRequest = new FENROBEXRequest
            {
                ID = Guid.NewGuid(),
            };

            uploadDiagramRequest.AddRecord(req);
            uploadDiagramRequest.SessionID = server.SessionID;

            return uploadDiagramRequest;
        }
        /// <summary>
        /// Same layout as CreateUploadLineDiagramRequest, but with the electric diagram keys for
        /// identifier, name and type and the UploadElectricDiagramData operation; the chunk bytes
        /// use the ELECTRIC_DIAGRAM_DATA key in both builders.
        /// </summary>
        private FENROBEXRequest CreateUploadElectricalDiagramRequest(Server server,
                                                    FileStream fs,
                                                    string hashString,
                                                    long offset,
                                                    byte[] buffer,
                                                    string FilePath,
                                                    string electricDiagramID)
        {
            ListValuesContainer<byte> pqszip = new ListValuesContainer<byte>(buffer);
            ConfigurationParameterAndValueContainer uploadElectricalDiagramParameters = new ConfigurationParameterAndValueContainer();
            uploadElectricalDiagramParameters.Add(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID, new FENROBEXValue<string>(electricDiagramID));
            uploadElectricalDiagramParameters.Add(StandardConfigurationEnum.STD_ELECTRIC_DIAGRAM_NAME, new FENROBEXValue<string>(ImageMapName));
            uploadElectricalDiagramParameters.Add(StandardConfigurationEnum.STD_ELECTRIC_DIAGRAM_TYPE, new FENROBEXValue<string>(Path.GetExtension(FilePath)));
            uploadElectricalDiagramParameters.Add(StandardConfigurationEnum.OFFSET, new FENROBEXValue<long>(offset));
            uploadElectricalDiagramParameters.Add(StandardConfigurationEnum.LENGTH, new FENROBEXValue<long>(fs.Length));
            uploadElectricalDiagramParameters.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, pqszip);

            OperationRequestRecord req = new OperationRequestRecord(objectID: null,
                operationType: OperationType.UploadElectricDiagramData,
                operationConfiguration: uploadElectricalDiagramParameters
            );

            FENROBEXRequest uploadDiagramRequest = new FENROBEXRequest
            {
                ID = Guid.NewGuid(),
            };

            uploadDiagramRequest.AddRecord(req);
            uploadDiagramRequest.SessionID = server.SessionID;

            return uploadDiagramRequest;
        }

        /// <summary>
        /// Reads a whole stream into one exactly sized array, starting from position 0 when the
        /// stream can seek and restoring the original position afterwards, even if reading throws.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = 0;

            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                // Each read fills the remaining space in the buffer. When it is full, one byte is
                // probed; if it exists, the buffer doubles and the probed byte is stored. For a
                // 5,000-byte stream: the first read fills 4,096, the probe grows the buffer to
                // 8,192 holding 4,097 bytes, the next read adds 903, and the following read
                // returns 0.
                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                // The result is trimmed to the bytes actually read, 5,000 in the example above; an
                // empty stream yields an empty array.
                byte[] buffer = readBuffer;
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        /// <summary>
        /// Shows a modal OK message window on the application's dispatcher; Dispatcher.Invoke
        /// waits, so a caller on another thread stays blocked until the user closes it.
        /// </summary>
        public void ShowMessage(string title, string message)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => new MessageWindow(title, message, MessageWindowButtonType.OK)
            {
                CloseOnSuccessful = true
            }.ShowDialog()));
        }

        #endregion

        #region Private Members

        private static string fileFullPath;
        private static FileStream fileStream;
        private static HttpWebRequest httpRequest;

        public delegate void DoneDelegate();
        public delegate void ProgressDelegate(int totalBytes, double pctComplete, double transferRate);
        public delegate void ResponseInfoDelegate(string statusDescr, string contentLength);

        /// <summary>
        /// Records the cancellation in Result and sets _isCanceled; if an HTTP request is held in
        /// the static field, it is aborted, the static stream disposed and the file at fileFullPath
        /// deleted when it exists, before the dialog closes. An exception from these steps is
        /// rethrown before Close is reached.
        /// </summary>
        public void Cancel()
        {
            try
            {
                Result = PQZStatus.OperationCancelByUser;
                _isCanceled = true;

                if (httpRequest != null)
                {
                    httpRequest.Abort();
                    httpRequest = null;

                    if(fileStream != null)
                    {
                        fileStream.Dispose();
                    }

                    if (File.Exists(fileFullPath))
                    {
                        File.Delete(fileFullPath);
                    }
                }
                Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Lets the user pick a file and suggests its name without extension as ImageMapName. If
        /// the dialog is cancelled, an earlier FilePath is kept and its extension examined again;
        /// with no path at all the method returns.
        /// </summary>
        private void BrowseCommandHandler()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select a diagram";
            // The last filter entry offers only the image types, not DWG or DXF.
            openFileDialog.Filter = "AutoCad files (*.DWG;*.DXF)|*.DWG;*.DXF|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png|All supported graphics|*.jpg;*.jpeg;*.png";
            if (openFileDialog.ShowDialog() == true)
            {
                FilePath = openFileDialog.FileName;
                ImageMapName = Path.GetFileNameWithoutExtension(FilePath);
            }

            if (FilePath == null)
                return;

            // The lowercased extension picks the request type: ".JPG" becomes ".jpg" and selects
            // LineDiagram; an unlisted extension leaves _fileType unchanged.
            string tempExt = Path.GetExtension(FilePath).ToLower();

            switch (tempExt)
            {
                case ".jpg":
                case ".jpeg":
                case ".png":
                    _fileType = FileExtensionType.LineDiagram;
                    return;
                case ".dwg":
                case ".dxf":
                    _fileType = FileExtensionType.ElectronDiagram;
                    break;
            }
        }

        private void CancelCommandHandler()
        {
            Cancel();
        }

        private void CloseCommandHandler()
        {
            Close();
        }
        /// <summary>
        /// Raises RequestClose with a null sender; Close, Cancel and Invoke all leave the dialog
        /// through here.
        /// </summary>
        protected void Close()
        {
            RequestClose?.Invoke(null, EventArgs.Empty);
        }

        #region IInvokeFormOnEnterKeyViewModel

        public bool CanInvoke
        {
            get { return true; }
        }

        /// <summary>
        /// Enter closes the dialog, since CanInvoke is always true; it does not start an upload.
        /// </summary>
        public void Invoke()
        {
            Close();
        }
        #endregion

        #region IActivateViewModel

        public bool canActivate
        {
            get { return true; }
        }

        /// <summary>
        /// Raises RequestAcviate synchronously on the dispatcher captured in the constructor, so a
        /// caller on another thread waits until the handlers have run.
        /// </summary>
        public void Activate()
        {
            _dispatcher.Invoke(() =>
            {
                RequestAcviate?.Invoke(null, EventArgs.Empty);
            });
        }

        public event EventHandler RequestClose;
        public event EventHandler RequestAcviate;

        #endregion

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            get { return null; }
        }
        /// <summary>
        /// Outcome of the last upload or cancel: the server's status on a failed response, OK after
        /// the final chunk, ErrorFileMissing or Failed for exceptions, and OperationCancelByUser
        /// after Cancel.
        /// </summary>
        public PQZStatus Result { get; internal set; }

        /// <summary>
        /// WPF binding queries this indexer per bound property; every query also recomputes
        /// EnableUpload.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        private string _imageMapName;
        public string ImageMapName
        {
            get { return _imageMapName; }
            set
            {
                _imageMapName = value;
                RaisePropertyChanged(nameof(ImageMapName));
            }
        }

        #endregion


        #region Validation

        /// <summary>
        /// Validates only the named property, storing its message in the matching error property,
        /// then enables upload when both messages are empty and the three flags say both fields are
        /// filled and the path is good. The returned string is the path message for either
        /// property. Example: a valid file with an empty name leaves _isEmptyFieldName true, so
        /// upload stays disabled.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(FilePath):
                    ErrorMessagePathName = ValidateFilePath();
                    break;
                case nameof(ImageMapName):
                    ErrorMessageFileName = ValidateName();
                    break;
            }

            if (string.IsNullOrEmpty(ErrorMessageFileName) &&
                string.IsNullOrEmpty(ErrorMessagePathName) &&
                !_isEmptyFieldPath && !_isEmptyFieldName && !_isWrongPath)
            {
                EnableUpload = true;
            }
            else
            {
                EnableUpload = false;
            }


            return ErrorMessagePathName;
        }

        public bool CanClose
        {
            get { return true; }
        }

        private bool IsValid()
        {
            return true;
        }
        private string ValidateFilePath()
        {
            // Starts as wrong so every early return leaves the path marked bad; only a passing
            // extension check clears it.
            _isWrongPath = true;

            // Only spaces are trimmed, so a path made of spaces counts as empty.
            if (FilePath == null || string.IsNullOrEmpty(FilePath.Trim(' ')))
            {
                _isEmptyFieldPath = true;
                return MANDATORY_FIELD_FILE_PATH;
            }
            else _isEmptyFieldPath = false;


            FileInfo fileInfo;
            try
            {
                // The FileInfo constructor throws on malformed paths, such as ones with illegal
                // characters; that is reported as a wrong path rather than a missing file.
                fileInfo = new FileInfo(FilePath);
            }
            catch (Exception)
            {
                return FILE_PATH_WRONG;
            }

            if (!fileInfo.Exists)
            {
                return FILE_NOT_EXIST;
            }
            else
            {
                bool wrongExtension = true;

                // The test is a substring match on the lowercased extension with its dot, so
                // ".PNG" becomes ".png" and matches "png".
                foreach (var item in _allowedFileExtensions)
                {
                    if (fileInfo.Extension.ToLower().Contains(item))
                    {
                        wrongExtension = false;
                        break;
                    }
                }

                if (wrongExtension)
                {
                    return FILE_PATH_WRONG_EXTENSION;
                }
                else _isWrongPath = false;
            }
            return null;
        }

        /// <summary>
        /// Checks ImageMapName in order: empty, forbidden characters, then silent clean-up. A
        /// forbidden character returns an error but still clears _isEmptyFieldName; the non-empty
        /// message alone keeps upload disabled.
        /// </summary>
        private string ValidateName()
        {
            if (ImageMapName == null || string.IsNullOrEmpty(ImageMapName.Trim(' ')))
            {
                _isEmptyFieldName = true; return MANDATORY_FIELD_NAME;
            }
            else _isEmptyFieldName = false;

            foreach (var item in _specialCharNotAllowed)
            {
                if (ImageMapName.Contains(item))
                {
                    return NOT_ALLOWED_CHAR_ERROR;
                }
            }

            // Caret, tilde and hyphen are removed rather than reported: "plan-A~2" becomes
            // "planA2". Writing the property back raises PropertyChanged, which can make the
            // binding validate the name again.
            var finalName = ImageMapName.Replace("^", "");
            finalName = finalName.Replace("~", "");
            finalName = finalName.Replace("-", "");

            if (!finalName.Equals(ImageMapName))
            {
                ImageMapName = finalName;
                RaisePropertyChanged(nameof(ImageMapName));
            }

            // Over-long names are cut to the first 100 characters instead of failing, so a
            // 120-character name is accepted as its first 100.
            if (ImageMapName.Length > MAX_CHARS_ALLOWED_NAME_FIELD)
            {
                ImageMapName = ImageMapName.Substring(0, MAX_CHARS_ALLOWED_NAME_FIELD);
                RaisePropertyChanged(nameof(ImageMapName));
            }
            return null;
        }

        #endregion
        #endregion
    }
}
