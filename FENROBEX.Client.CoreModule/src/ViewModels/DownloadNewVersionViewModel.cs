/*
 * A dialog view model that offers a newer full version or a cumulative update and runs the
 * download and installer start. The constructor asks the local server for its maintenance
 * subscription end date and compares it with the release date, which decides whether the download
 * button is enabled. DownloadCommand clears a temp folder and streams the zip over HTTP on a
 * background task, feeding progress into bound properties. It then extracts the zip and asks the
 * communication service to start the installer, starting it directly if that fails. The request,
 * target path and open file stream sit in static fields shared with Cancel and the callback-based
 * download helpers. IsUpdate, AvailableVersion, UpdaeNumber and UpdateBuildNumber must be set
 * before the download starts, because the file name and URI depend on them.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Compression;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.RecordsContainer;

using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    /// <summary>
    /// Most state reaches the view through properties that raise change notifications. Computed
    /// text properties such as NewVersionTitle are read fresh on each access and raise no
    /// notification of their own.
    /// </summary>
    public class DownloadNewVersionViewModel : NotificationObject, IActivateViewModel, ICloseViewModel, IInvokeFormOnEnterKeyViewModel
    {
        #region Consts

        /// <summary>
        /// Used only when DownloadPath is empty and IsUpdate is false. The update link below is the
        /// fallback when IsUpdate is true.
        /// </summary>
        private const string DOWNLOAD_NEW_VERSION_LINK = "https://downloads.example/Sapphire_Setup.zip";

        private const string DOWNLOAD_NEW_UPDATE_LINK = "https://downloads.example/Sapphire_Cumulative_Update.zip";

        /// <summary>
        /// Initial value of ReleaseNotesLink, which RequestNavigateCommand opens in the default
        /// handler; a later value set through ReleaseNotesLink replaces it.
        /// </summary>
        private const string DEFAULT_RELEASE_NOTES_URI = "https://vendor.example/support/release-notes/";

        private const string DEFAULT_UPGRADE_LICENSE_URI = "https://vendor.example/shop/maintenance/";
        
        /// <summary>
        /// FILE_EXTENTION is appended to the first candidate file name only; the numbered fallbacks
        /// in GetFileFullPath write ".zip" literally.
        /// </summary>
        private const string FILE_EXTENTION = ".zip";

        private const string FILE_NAME = "sapphire_setup";

        private const string FILE_NAME_UPDATE = "sapphire_setup_update";

        /// <summary>
        /// 10 * 1024 = 10,240 bytes, the most read from the response stream in one call, both in
        /// the task loop and in the callback chain.
        /// </summary>
        private const int BUFFER_SIZE = 10 * 1024;

        /// <summary>
        /// These headings are translated once, when the instance is created, and head the two
        /// sections that ParseReleaseNotes builds.
        /// </summary>
        private string BUGS_FIXED = TranslationManager.Instance.TranslateOrSetDefault("Common_DownloadNewVersion_Bugs_Fixed_title", "Bugs fixed");

       private string FEATURES = TranslationManager.Instance.TranslateOrSetDefault("Common_DownloadNewVersion_Features_title", "Features");

        #endregion

        #region Members

        /// <summary>
        /// Set only by Cancel. It stops the download task's catch block from logging and showing a
        /// connection error for the failure that Abort itself causes.
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// The three delegate types match the signatures of Done, Progress and SetResponseInfo, the
        /// callbacks that the WebRequestState-based path calls.
        /// </summary>
        public delegate void DoneDelegate();

        /// <summary>
        /// totalBytes is the running byte count, pctComplete runs from 0 to 100, and transferRate
        /// is in KB per second.
        /// </summary>
        public delegate void ProgressDelegate(int totalBytes, double pctComplete, double transferRate);

        public delegate void ResponseInfoDelegate(string statusDescr, string contentLength);

        /// <summary>
        /// Captured from the constructing thread. Activate invokes through it synchronously, so the
        /// instance should be built on the UI thread.
        /// </summary>
        private Dispatcher _dispatcher;

        private ICommunicationService _communicationService;

        private IDataService _dataService;

        private PQZDateTime _latestVersionReleaseDate;

        private string _releaseNotesURI;

        private string _newVersionURI;

        /// <summary>
        /// These static fields are shared by every instance. The download task, Cancel, Done and
        /// both static callbacks read and write them, so they describe only the most recently
        /// started download.
        /// </summary>
        private static string filePath;

        private static string fileFullPath;

        private static FileStream fileStream;

        /// <summary>
        /// Non-null while a download may be running. Cancel and Done set it to null after Abort,
        /// and ReadCallback treats null as the signal to stop reading.
        /// </summary>
        private static System.Net.HttpWebRequest httpRequest;

        #endregion

        #region Ctor

        /// <summary>
        /// The order matters: commands and initial visibility come first, services are resolved
        /// next, and the license check runs last so that its result overrides the default
        /// EnableDownload = true.
        /// </summary>
        public DownloadNewVersionViewModel(PQZDateTime latestVersionReleaseDate)
        {
            ShowReleaseNotesCommand = new DelegateCommand(ShowReleaseNotesHandler);
            DownloadCommand = new DelegateCommand(DownloadCommandHandler);
            CancelCommand = new DelegateCommand(CancelCommandHandler);
            CloseCommand = new DelegateCommand(CloseCommandHandler);

            ProgressVisibility = Visibility.Collapsed;
            ReleaseNotesVisibility = Visibility.Visible;
            DownloadVisibility = Visibility.Visible;
            CancelVisibility = Visibility.Visible;
            CloseVisibility = Visibility.Collapsed; 
            NoMaintananceMessageVisibility = Visibility.Collapsed;

            EnableDownload = true;

           FileSize = string.Empty;
            DownloadSpeed = string.Empty;

            ErrorMessage = string.Empty;
            ErrorMessageVisibility = Visibility.Collapsed;

            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating
            // one if that thread has none.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _communicationService = ServiceLocator.Current.GetInstance<ICommunicationService>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();

            _latestVersionReleaseDate = latestVersionReleaseDate;

            ReleaseNotesLink = DEFAULT_RELEASE_NOTES_URI;
            // Reads ReleaseNotesLink when the command runs, not when it is created, so a later
            // change to the link is honoured.
            RequestNavigateCommand = new DelegateCommand(() => System.Diagnostics.Process.Start(ReleaseNotesLink));
            UpgradeLicenseLink = new DelegateCommand(() => System.Diagnostics.Process.Start(DEFAULT_UPGRADE_LICENSE_URI));

            // Runs a synchronous server request, so construction waits for the reply. Any failure
            // is logged and leaves the download enabled.
            CheckLicenseMaintenance();
        }
        #endregion

        #region Properties
        
        public DelegateCommand DownloadCommand { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand ShowReleaseNotesCommand { get; set; }

        public DelegateCommand RequestNavigateCommand { get; set; }

        public DelegateCommand UpgradeLicenseLink { get; set; }


        /// <summary>
        /// Chooses between the two translated titles from IsUpdate at read time. IsUpdate raises no
        /// change notification, so it should be set before the view binds.
        /// </summary>
        public string NewVersionTitle
        {
            get 
            {
                if (!IsUpdate)
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Update_NewVersionAvailable", "Newer version is available");
                else
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Update_NewUpdateAvailable", "New update is available");

            }
        }

        public string CurrentVersionText
        {
            get
            {
                 return TranslationManager.Instance.TranslateOrSetDefault("Common_Update_CurrentVersion", "Current version: ") + Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        public string AvailableVersionText
        {
            get
            {
                // For an update the text is "UpdaeNumber.UpdateBuildNumber"; for example, 3 and 17
                // give "Available Update: 3.17". For a full version, availableVersion must be
                // non-null.
                if (!IsUpdate)
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Update_AvailableVersion", "Available version: ") + availableVersion.ToString();
                else
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Update_AvailableUpdate", "Available Update: ") + string.Format("{0}.{1}", UpdaeNumber, UpdateBuildNumber);
            }
        }
        public string FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
                RaisePropertyChanged("FileSize");
            }
        }
        public string DownloadSpeed
        {
            get
            {
                return _downloadSpeed;
            }
            set
            {
                _downloadSpeed = value;
                RaisePropertyChanged("DownloadSpeed");
            }
        }

        public string ReleaseNotesLink
        {
            get
            {
                return _releaseNotesURI;
            }
            set
            {
                _releaseNotesURI = value;
                RaisePropertyChanged("ReleaseNotesLink");
            }
        }

        public string DownloadPath
        {
            get
            {
                return _downloadPath;
            }
            set
            {
                _downloadPath = value;
                RaisePropertyChanged("DownloadPath");
            }
        }

        public string ReleaseNotesLinkText
        {
            get
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Common_ReleaseNotesLinkText", "Click here for detailed release notes");
            }
        }
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }
        public string NoMaintananceMessage
        {
            get
            {
                return _noMaintananceMessage;
            }
            set
            {
                _noMaintananceMessage = value;
                RaisePropertyChanged("NoMaintananceMessage");
            }
        }
        public string MaintananceLinkMessage
        {
            get
            {
                return _maintananceLinkMessage;
            }
            set
            {
                _maintananceLinkMessage = value;
                RaisePropertyChanged("MaintananceLinkMessage");
            }
        }

        public bool EnableDownload
        {
            get
            {
                return _enableDownload;
            }
            set
            {
                _enableDownload = value;
                RaisePropertyChanged("EnableDownload");
            }
        }
        public Visibility ProgressVisibility
        {
            get
            {
                return _progressVisibility;
            }
            set
            {
                _progressVisibility = value;
                RaisePropertyChanged("ProgressVisibility");
            }
        }

        public Visibility ReleaseNotesVisibility
        {
            get
            {
                return _releaseNotesVisibility;
            }
            set
            {
                _releaseNotesVisibility = value;
                RaisePropertyChanged("ReleaseNotesVisibility");
            }
        }

        public Visibility DownloadVisibility
        {
            get
            {
                return _downloadVisibility;
            }
            set
            {
                _downloadVisibility = value;
                RaisePropertyChanged("DownloadVisibility");
            }
        }
        public Visibility ErrorMessageVisibility
        {
            get
            {
                return _errorMessageVisibility;
            }
            set
            {
                _errorMessageVisibility = value;
                RaisePropertyChanged("ErrorMessageVisibility");
            }
        }

        public Visibility NoMaintananceMessageVisibility
        {
            get
            {
                return _noMaintananceMessageVisibility;
            }
            set
            {
                _noMaintananceMessageVisibility = value;
                RaisePropertyChanged("NoMaintananceMessageVisibility");
            }
        }
        
        public Visibility CancelVisibility
        {
            get
            {
                return _cancelVisibility;
            }
            set
            {
                _cancelVisibility = value;
                RaisePropertyChanged("CancelVisibility");
            }
        }

        public Visibility CloseVisibility
        {
            get
            {
                return _closeVisibility;
            }
            set
            {
                _closeVisibility = value;
                RaisePropertyChanged("CloseVisibility");
            }
        }

        public double DownLoadProgress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                RaisePropertyChanged("DownLoadProgress");
            }
        }

        public string DownLoadProgressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                _progressText = value;
                RaisePropertyChanged("DownLoadProgressText");
            }
        }

        /// <summary>
        /// The raw value is XML. The getter re-parses it into formatted text on every read instead
        /// of caching the result.
        /// </summary>
        public string ReleaseNotesText
        {
            get
            {
                return ParseReleaseNotes(_releaseNotesText);
            }
            // The setter raises no property change. An empty or null value collapses the release
            // notes area, but a later non-empty value does not make it visible again.
            set
            {
                _releaseNotesText = value;

                if (string.IsNullOrEmpty(_releaseNotesText))
                {
                    ReleaseNotesVisibility = Visibility.Collapsed;
                }
            }
        }

        public Version AvailableVersion
        {
            get { return availableVersion; }
            set { availableVersion = value; }
        }

        public PQZDateTime LatestVersionReleaseDate
        {
            get { return _latestVersionReleaseDate; }
            set { _latestVersionReleaseDate = value; }
        }

        public int UpdaeNumber
        {
            get { return updaeNumber; }
            set { updaeNumber = value; }
        }

        public bool IsUpdate
        {
            get { return isUpdate; }
            set { isUpdate = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Aborting the request makes the pending response or read call in the download task fail.
        /// _isCanceled is set first, so that failure is not reported as a connection problem.
        /// </summary>
        public void Cancel()
        {
            try
            {
                _isCanceled = true;

                // The file stream is disposed and the partial file deleted only while a request
                // exists. After Cancel clears httpRequest, a second call skips this and only
                // closes.
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                    httpRequest = null;
                    
                    if (fileStream != null)
                    {
                       fileStream.Dispose();
                    }

                    if (File.Exists(fileFullPath))
                    {
                        File.Delete(fileFullPath);
                    }
                }

                // The dialog closes whether or not a download was in progress.
                Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Raises RequestClose with a null sender; the owner of the view is expected to close the
        /// window.
        /// </summary>
        protected void Close()
        {
            RequestClose?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Pressing Enter closes the dialog instead of starting the download.
        /// </summary>
        public void Invoke()
        {
            Close();
        }
        #endregion

        #region Handlers

        private void ShowReleaseNotesHandler()
        {
           
        }

        /// <summary>
        /// Builds a "Features" section and then a "Bugs fixed" section, each line starting with "●
        /// ". Pairs are formed by counting Type and Details elements two at a time, not by Note
        /// boundaries, so each Note must hold exactly one of each. Types other than "Feature" and
        /// "BugFix" are dropped.
        /// </summary>
        private string ParseReleaseNotes(string notesXML)
        {
            List<Tuple<string, string>> notesList = new List<Tuple<string, string>>();
            
            string tmpType = string.Empty;
            string tmpDetail = string.Empty;
            int count = 0;

            // Null or empty input returns an empty string without creating a reader.
            if (string.IsNullOrEmpty(notesXML))
                return string.Empty;

            using (XmlReader reader = XmlReader.Create(new StringReader(notesXML)))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "Note":
                                break;
                            // reader.Read() moves from the start tag to its text node, whose Value
                            // is the element's content. After the second of a Type/Details pair,
                            // the pair is stored and the counter resets, so either element may
                            // come first within a note.
                            case "Type":
                                if (reader.Read())
                                {
                                    tmpType = reader.Value;
                                }
                                count++;
                                if (count == 2)
                                {
                                    notesList.Add(new Tuple<string, string>(tmpType, tmpDetail));
                                    count = 0;
                                }
                                break;
                            case "Details":
                                if (reader.Read())
                                {
                                    tmpDetail = reader.Value;
                                }
                                count++;
                                if (count == 2)
                                {
                                    notesList.Add(new Tuple<string, string>(tmpType, tmpDetail));
                                    count = 0;
                                }
                                break;
                        }
                    }
                }
            }
            
            // Example: one Feature "A" and one BugFix "B" give "Features:", "● A", an empty line,
            // "Bugs fixed:", "● B", each followed by Environment.NewLine.
            string notes = string.Empty;
            bool isFeaturesExist = false;
            if (notesList.Exists(x => x.Item1 == "Feature"))
            {
                isFeaturesExist = true;
                notes += FEATURES + ":" + Environment.NewLine;
                foreach (Tuple<string, string> note in notesList.Where(x => x.Item1 == "Feature"))
                {

                    notes += "● " + note.Item2 + Environment.NewLine;
                }
            }

            if (notesList.Exists(x => x.Item1 == "BugFix"))

            {
                // The blank separator line is added only when a Features section came before.
                if (isFeaturesExist)
                    notes += Environment.NewLine;
                notes += BUGS_FIXED + ":" + Environment.NewLine;
                foreach (Tuple<string, string> note in notesList.Where(x => x.Item1 == "BugFix"))
                {
                    notes += "● " + note.Item2 + Environment.NewLine;
                }
            }
            return notes;
        }

        /// <summary>
        /// Sends one request holding a single GetInstantConfigurationRecord for
        /// SERVER_SUBSCRIPTION_ENDDATE to the local server's URL under its session. The result sets
        /// the error and maintenance messages and EnableDownload.
        /// </summary>
        private void CheckLicenseMaintenance()
        {
            try
            {
                Server localServer = _dataService.GetLocalServer();

                GetInstantConfigurationRecord rec = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SERVER_SUBSCRIPTION_ENDDATE) });
                FENROBEXRequest request = new FENROBEXRequest();
                request.ID = Guid.NewGuid();
                request.SessionID = localServer.SessionID;
                request.AddRecord(rec);

               // The call is synchronous. A non-OK status, or a first record that is not an
               // InstantConfigurationRecord holding the date, changes nothing, so the
               // constructor's defaults remain.
               var result = _communicationService.Request(request, localServer.URL);

                if(result.ResponseStatus == PQZStatus.OK)
                {
                    var record = result.Response.GetRecord(0) as InstantConfigurationRecord;

                    if (record != null && record.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.SERVER_SUBSCRIPTION_ENDDATE, out PQZDateTime date))
                    {
                        // A minimum date is treated as "no valid end date known": a warning is
                        // shown but the download stays enabled.
                        if (date == PQZDateTime.MinValue)
                        {
                            ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Update_WrongExpiredDateErrorMessage", "If you are using PQSCADA Sapphire EXPRESS as a client for PQSCADA Sapphire ENTERPRISE server, please make sure that the server's maintenance subscription is valid, so that it can be upgraded as well. &#x0a;Incompatible client/server software versions may cause issues. &#x0a;Note - downgrading PQSCADA Sapphire may result in data loss! &#x0a;[contact sales and support]");
                            ErrorMessageVisibility = Visibility.Visible;
                            EnableDownload = true;
                        }
                        else if (date <= _latestVersionReleaseDate)
                        {
                            // The comparison is <=, so a subscription that ends on the release
                            // date itself also blocks the download.
                            NoMaintananceMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Update_ExpiredLicenseErrorMessage", "Your maintenance subscription has expired, upgrade cannot proceed. &#x0a;Please renew your maintenance subscription and make sure to re - activate the license. &#x0a;Note - downgrading PQSCADA Sapphire may result in data loss!");
                            MaintananceLinkMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Update_UpgradeLicenseClick", "Click here to upgrade your license");
                            NoMaintananceMessageVisibility = Visibility.Visible;
                            ErrorMessageVisibility = Visibility.Collapsed;
                            EnableDownload = false;
                        }
                        else
                        {
                            // The subscription ends after the release date, so any earlier error
                            // is hidden and the download is allowed.
                            ErrorMessageVisibility = Visibility.Collapsed;
                            EnableDownload = true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown, so a missing server or service does not
                // stop the dialog from opening.
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread up to the await. The request is created there, and the transfer,
        /// extraction and installer start run inside Task.Run.
        /// </summary>
        private async void DownloadCommandHandler()
        {
            try
            {
                // A fixed folder under the user's temp path is emptied on each run. Deletion
                // errors are ignored, and the folder is recreated if it no longer exists.
                filePath = Path.Combine(Path.GetTempPath(), "FENROBEX_new_version");

                if (Directory.Exists(filePath))
                {
                    try
                    {
                        Directory.Delete(filePath, true);
                    }
                    catch
                    {

                    }
                }

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // Computed after the folder reset, so the numbered-suffix loop in GetFileFullPath
                // normally finds no clash.
                fileFullPath = GetFileFullPath(filePath);

                Activate();

                // A non-empty DownloadPath overrides both built-in links.
                string URI = DownloadPath;
                if (string.IsNullOrEmpty(URI))
                {
                    if (!IsUpdate)
                        URI = DOWNLOAD_NEW_VERSION_LINK;
                    else
                        URI = DOWNLOAD_NEW_UPDATE_LINK;
                }

                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URI);
                httpRequest.Method = "GET";

                // Start the download in a new thread
                await Task.Run(async () =>

               {
                   // Property setters here run on a pool thread. Dialogs go through ShowMessage
                   // and activation through Activate, both of which marshal to a dispatcher.
                   if (httpRequest != null)
                   {


                       ProgressVisibility = Visibility.Visible;
                       ReleaseNotesVisibility = Visibility.Collapsed;
                       DownloadVisibility = Visibility.Collapsed;
                       EnableDownload = false;

                       System.Net.HttpWebResponse httpWebResponseResult = null;
                       try
                       {
                           // Get the URI contents
                           long fileTotalByteSize = 0;
                           int downloadedBytes = 0;
                           DateTime startTme = DateTime.Now;

                           // ContentLength is the server's Content-Length header, or -1 when the
                           // server does not send one.
                           httpWebResponseResult = await httpRequest.GetResponseAsync() as System.Net.HttpWebResponse;

                           string statusDescr = httpWebResponseResult.StatusDescription;

                           fileTotalByteSize = httpWebResponseResult.ContentLength;

                           DriveInfo TargetDrive = new DriveInfo(Path.GetPathRoot(filePath));

                           // The drive must have three times the download size free. For example,
                           // a 200 MB zip needs 600 MB, and the message shows requiredSpace / 1024
                           // / 1024 as whole MB.
                           long requiredSpace = 3 * fileTotalByteSize;
                           long freeSpace = TargetDrive.AvailableFreeSpace;

                           //check if disk has enough available space for file.
                           if (requiredSpace > freeSpace)
                           {
                               string title = TranslationManager.Instance.TranslateOrSetDefault("Common_NOT_ENOUGH_SPACE_TITLE", "Not enough space");
                               string message = string.Format(TranslationManager.Instance.TranslateOrSetDefault("Common_NOT_ENOUGH_SPACE_MESSAGE", "There is no enough space on disk {0} to download the new version. {1}Required space: {2} MB"), TargetDrive.Name, Environment.NewLine, requiredSpace / 1024 / 1024);

                               ShowMessage(title, message);
                               ProgressVisibility = Visibility.Collapsed;
                               ReleaseNotesVisibility = Visibility.Visible;
                               DownloadVisibility = Visibility.Visible;
                               EnableDownload = true;

                               // This return leaves the lambda before the code that swaps Cancel
                               // for Close, so the dialog keeps its Cancel button and the user can
                               // download again.
                               httpWebResponseResult.Close();

                               return;
                           }

                           // The status description and size are pushed to the view only when the
                           // server sent a non-empty status description.
                           string strResponseInfo = httpWebResponseResult.ContentLength.ToString();
                           if (statusDescr != "")
                           {
                               SetResponseInfo(statusDescr, strResponseInfo);
                           }

                           // Create file where we will dump the downloaded file
                           fileStream = File.Create(fileFullPath);

                           Stream streamResponse = httpWebResponseResult.GetResponseStream();
                           // A read that gets no data for 15,000 ms throws, which lands in the
                           // catch block below as a connection problem.
                           streamResponse.ReadTimeout = 15000;
                           byte[] bufferRead = new byte[BUFFER_SIZE];
                           while (streamResponse.CanRead)
                           {

                               // Read the data
                               int bytesRead = streamResponse.Read(bufferRead, 0, BUFFER_SIZE);
                               // A read of 0 bytes marks the end of the body. A stream that can no
                               // longer be written, for example after Cancel disposed it, also
                               // ends the loop.
                               if (bytesRead <= 0 || !fileStream.CanWrite)
                               {
                                   break;
                               }

                               fileStream.Write(bufferRead, 0, bytesRead);
                               downloadedBytes += bytesRead;
                               // Example: 5,120 of 20,480 bytes gives 25. The rate divides KB by
                               // elapsed seconds, so 2,048,000 bytes after 4,000 ms gives 2000 / 4
                               // = 500 KB/s.
                               double percentComplete = (double)downloadedBytes / fileTotalByteSize * 100;
                               TimeSpan ts = DateTime.Now - startTme;
                               double secsSinceStart = ts.TotalMilliseconds;

                               Progress(downloadedBytes, percentComplete, (float)downloadedBytes / 1024 / (secsSinceStart / 1000));

                           }

                           streamResponse.Close();
                           httpWebResponseResult.Close();

                           DownloadSpeed = string.Empty;
                           DownLoadProgressText = TranslationManager.Instance.TranslateOrSetDefault("Common_EXTRACTING_FILES", "Extracting file...");

                           // The extractor reads the same stream that was just written, so it has
                           // to be rewound to the start first.
                           fileStream.Position = 0;
                           // Extracts into the download folder and returns the path of the file to
                           // run, which is then handed to the installer.
                           string fileToRunPath = FilesCompressor.ExtractZipDataAndCreateFile(fileStream, filePath);

                           fileStream.Close();
                           DownLoadProgressText = TranslationManager.Instance.TranslateOrSetDefault("Common_STARTING_SETUP", "Starting setup...");

                           // The communication service is tried first. A direct Process.Start is
                           // used only when it reports a status other than OK.
                           var startResult = await _communicationService.StartInstallApplication(fileToRunPath);
                           if (startResult != PQZStatus.OK)
                           {
                               if (isUpdate)
                               {
                                   string directory = AppDomain.CurrentDomain.BaseDirectory;
                                   // Removes the trailing directory separator before quoting.
                                   // Under Windows command-line parsing, a backslash directly
                                   // before the closing quote would escape it. For example,
                                   // "C:\App\" becomes "\"C:\App\"".
                                   directory = directory.Remove(directory.Length - 1, 1);
                                   directory = "\"" + directory + "\"";
                                   UILoggerUtils.Log("Directory : " + directory, LogLevel.Info);
                                   // For an update, the installer gets the literal argument
                                   // "no_start_update" followed by the quoted application folder.
                                   string argument = "no_start_update " + directory;
                                   System.Diagnostics.Process.Start(fileToRunPath, argument);
                               }
                               else
                               {
                                   System.Diagnostics.Process.Start(fileToRunPath);
                               }
                           }
                           DownLoadProgressText = TranslationManager.Instance.TranslateOrSetDefault("Common_FINISHED", "Finished");
                       }
                       catch (Exception ex)
                       {
                           // When Cancel caused the failure, it has already aborted, disposed and
                           // deleted, so only the button swap below runs.
                           if (!_isCanceled)
                           {
                               try
                               {
                                   UILoggerUtils.LogException(ex);
                                   // Cleanup errors are swallowed so that the connection message
                                   // is always shown.
                                   httpRequest.Abort();
                                   fileStream.Dispose();
                                   if (File.Exists(fileFullPath))
                                   {
                                       File.Delete(fileFullPath);
                                   }
                               }
                               catch
                               {

                               }
                               DownloadSpeed = string.Empty;
                               ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Update_ConnectionProblemErrorMessage", "Download was aborted due to connection problem. Try again later.");
                               ErrorMessageVisibility = Visibility.Visible;
                           }
                       }
                       // Reached after success, after an error and after a cancel, but not after
                       // the not-enough-space return. The Cancel button is replaced by Close and
                       // the window is brought forward.
                       CancelVisibility = Visibility.Collapsed;
                       CloseVisibility = Visibility.Visible;
                       Activate();
                   }
               });
              
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the calling background task waits until the user
        /// dismisses the modal message window.
        /// </summary>
        public void ShowMessage(string title, string message)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Window wnd = new MessageWindow(title, message, MessageWindowButtonType.OK)
                {
                    CloseOnSuccessful = true,
                };
                wnd.ShowDialog();
            }));
        }

        /// <summary>
        /// contentLength is the decimal text of the response's ContentLength.
        /// </summary>
        private void SetResponseInfo(string statusDescr, string contentLength)
        {
            StatusDescrStr = statusDescr;
            ContentLengthStr = contentLength;
            // Integer division truncates to whole MB, so 15,728,639 bytes shows as "File size: 14
            // MB", and a length of -1 shows 0 MB.
            FileSize = "File size: " +  string.Format("{0:n0}", (int.Parse(contentLength) / 1024 / 1024)) + " MB";
        }

        /// <summary>
        /// Rounds the percentage to two decimals for the text and the speed to whole KB/s. The bar
        /// itself gets the unrounded value.
        /// </summary>
        private void Progress(int totalBytes, double pctComplete, double transferRate)
        {
            // Exceptions are logged and not rethrown, so a failing property update does not end
            // the read loop that calls this.
            try
            {
                DownLoadProgress = pctComplete;
                string progressBarMessage = Math.Round(pctComplete, 2).ToString();
                DownLoadProgressText = Math.Round(pctComplete, 2).ToString() + "%";
                DownloadSpeed = "Download speed: " + Math.Round(transferRate, 0).ToString() + " KB/s";
            }
            catch(Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        public string StatusDescrStr { get; set; }
        public string ContentLengthStr { get; set; }

        /// <summary>
        /// Shaped as a DoneDelegate. It aborts and clears the shared request, which also makes any
        /// further ReadCallback return early, then swaps Cancel for Close.
        /// </summary>
        private void Done()
        {
            if (httpRequest != null)
            {
                httpRequest.Abort();
                httpRequest = null;
                fileStream.Dispose();
            }
            CancelVisibility = Visibility.Collapsed;
            CloseVisibility = Visibility.Visible;
            Activate();
        }

        /// <summary>
        /// Completion handler for BeginGetResponse, with WebRequestState carrying the request, URI,
        /// buffers and callbacks. HTTP goes straight to reading. FTP first runs a SIZE request to
        /// learn the length, then issues a RETR request that comes back into this same method.
        /// </summary>
        private static void RespCallback(IAsyncResult asyncResult)
        {
            try
            {
                WebRequestState state = (WebRequestState)asyncResult.AsyncState;
                System.Net.WebRequest request = state.request;
                string strResponseInfo = "";
                string strContentLength = "";
                if (state.fileURI.Scheme == Uri.UriSchemeHttp || state.fileURI.Scheme == Uri.UriSchemeHttps)
                {
                    // Get the http response
                    System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)(request.EndGetResponse(asyncResult));
                    state.response = response;
                    strResponseInfo = response.StatusDescription;
                    state.totalBytes = state.response.ContentLength;
                    strContentLength = state.response.ContentLength.ToString();
                }
                else if (state.fileURI.Scheme == Uri.UriSchemeFtp && state.FTPMethod == "SIZE")
                {
                    // Get the ftp file size
                    System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)(request.EndGetResponse(asyncResult));
                    // A SIZE reply carries only the length, stored as totalBytes for the later
                    // percentage; it has no body to read.
                    strResponseInfo = response.StatusDescription;
                    state.totalBytes = response.ContentLength;
                    strContentLength = response.ContentLength.ToString();
                }
                else if (state.fileURI.Scheme == Uri.UriSchemeFtp && state.FTPMethod == "RETR")
                {
                    // Get the FTP response
                    System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)(request.EndGetResponse(asyncResult));
                    state.response = response;

                }
                else
                {
                    throw new ApplicationException("Unexpected URI");
                }

                // Do a response info callback if needed
                if (strResponseInfo != "")
                {
                    state.respInfoCB(strResponseInfo, strContentLength);
                }

                // The RETR request reuses the credentials and switches state.FTPMethod. On
                // re-entry this method therefore takes the RETR branch and then falls through to
                // reading.
                if (state.fileURI.Scheme == Uri.UriSchemeFtp && state.FTPMethod == "SIZE")
                {
                    // Proceed with the actual file download
                    System.Net.FtpWebRequest ftpRequest = (System.Net.FtpWebRequest)(System.Net.WebRequest.Create(state.fileURI));
                    ftpRequest.Credentials = request.Credentials;
                    ftpRequest.UseBinary = true;
                    ftpRequest.KeepAlive = true;
                    ftpRequest.Method = "RETR";
                    state.request = ftpRequest;
                    state.FTPMethod = "RETR";
                    ftpRequest.BeginGetResponse(new AsyncCallback(RespCallback), state);
                }
                else
                {
                   
                    // Start reading from the source file
                    System.IO.Stream responseStream = (System.IO.Stream)state.response.GetResponseStream();
                    // Writes into the shared static fileStream at fileFullPath, so the download
                    // folder and path must already be set.
                    state.streamResponse = responseStream;
                  
                    // Create file where we will dump the downloaded file
                    fileStream = File.Create(fileFullPath);
                    
                    // Set up for the reading of the file.
                    responseStream.BeginRead(state.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallback), state);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Each completed read writes its bytes, reports progress and queues the next read with the
        /// same buffer, forming a chain. A read of 0 bytes ends it by closing the streams and
        /// calling the done callback.
        /// </summary>
        private static void ReadCallback(IAsyncResult asyncResult)
        {
            try
            {
                // Cancel and Done set httpRequest to null, so a read that completes afterwards
                // stops the chain here without touching the disposed file stream.
                if (httpRequest == null)
                {
                    return;
                }
                // Do a read and write to file stream
                WebRequestState state = (WebRequestState)asyncResult.AsyncState;
                System.IO.Stream responseStream = state.streamResponse;
                int bytesRead = responseStream.EndRead(asyncResult);

                // Write the data to our file
                fileStream.Write(state.bufferRead, 0, bytesRead);

                if (bytesRead > 0)
                {
                    // state.bytesRead accumulates over the whole transfer, while the local
                    // bytesRead is the size of this one chunk.
                    state.bytesRead += bytesRead;

                    // Do a progress callback
                    double percentComplete = (double)state.bytesRead / (double)state.totalBytes * 100;
                    TimeSpan ts = DateTime.Now - state.transferStart;
                    double secsSinceStart = ts.TotalMilliseconds;

                    state.progCB.Invoke(state.bytesRead, percentComplete, (float)state.bytesRead / 1024 / (secsSinceStart / 1000));

                    // Keep reading
                    responseStream.BeginRead(state.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallback), state);
                }
                else
                {
                    // When there is nothing left to read, we clean up and close all connections

                    responseStream.Close();
                    // After the response is closed, control returns to the owner through doneCB.
                    state.response.Close();

                    state.doneCB.Invoke();
                }
            }
            catch (Exception)
            {
             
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
        /// Invoke blocks until the handler has run on the captured dispatcher. RequestAcviate is
        /// raised with a null sender and does nothing when it has no subscribers.
        /// </summary>
        public void Activate()
        {
            _dispatcher.Invoke(new Action(() => RequestAcviate?.Invoke(null, EventArgs.Empty)));
        }

        /// <summary>
        /// Close, Enter-key invoke and activation are always permitted.
        /// </summary>
        public bool CanClose
        {
            get { return true; }
        }

        public bool CanInvoke
        {
            get { return true; }
        }

        /// <summary>
        /// Builds FILE_NAME_version.zip for a full version, or FILE_NAME_UPDATE_UPDATE_n_b.zip for
        /// an update. If the name exists, it tries "(1)", "(2)" and so on before the extension
        /// until a free name is found.
        /// </summary>
        private string GetFileFullPath(string filePath)
        {
            string version = Guid.NewGuid().ToString();
            if (!IsUpdate)
                version = AvailableVersion.ToString();
            else
                version = string.Format("UPDATE_{0}_{1}", UpdaeNumber, UpdateBuildNumber);

            string fileName = FILE_NAME;
            if (IsUpdate)
                fileName = FILE_NAME_UPDATE;

            string file = Path.Combine(filePath, fileName + "_" + version + FILE_EXTENTION);

            int i = 1;
            while (File.Exists(file))
            {
                file = Path.Combine(filePath, fileName + "_" + version + "(" + i + ")" + ".zip");
                i++;
            }

            return file;
        }

        #endregion

        #region Events

        /// <summary>
        /// Backing fields for the notifying properties above. Writes should go through the
        /// properties so that bound views are notified.
        /// </summary>
        private string _fileSize;
        private string _downloadSpeed;
        private string _downloadPath;
        private string _errorMessage;
        private string _noMaintananceMessage;
        private string _maintananceLinkMessage;
        private bool _enableDownload;
        private Visibility _progressVisibility;
        private Visibility _releaseNotesVisibility;
        private Visibility _downloadVisibility;
        private Visibility _errorMessageVisibility;
        private Visibility _noMaintananceMessageVisibility;
        private Visibility _cancelVisibility;
        private Visibility _closeVisibility;
        private double _progress;
        private string _progressText;
        private string _releaseNotesText;
        private Version availableVersion;
        private int updaeNumber;
        private bool isUpdate;

        /// <summary>
        /// Subscribed by the window host: RequestClose closes the dialog and RequestAcviate brings
        /// it to the front; both are raised with a null sender.
        /// </summary>
        public event EventHandler RequestClose;

        public event EventHandler RequestAcviate;

        #endregion

        public bool canActivate
        {
            get { return true; }
        }

        /// <summary>
        /// Only code in the same assembly can set this; it is the second number in update titles
        /// and file names.
        /// </summary>
        public int UpdateBuildNumber { get; internal set; }
    }
}
