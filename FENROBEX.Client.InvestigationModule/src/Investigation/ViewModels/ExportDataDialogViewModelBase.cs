/*
 * Runs a file-export dialog and reports the outcome. ExportData sets the visual state to Progress,
 * runs the subclass's DoExportData on a thread-pool task, and converts any thrown exception into a
 * status. OnWorkFinished then turns that status into a Success or Fail state and a translated
 * message. After an export, OpenCommand launches the written file through the shell and raises
 * RequestClose. CanClose blocks closing while the Progress state is shown.
 * SaveDocWithWordApplication lets subclasses reopen and resave a written document through
 * late-bound Word automation.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public abstract class ExportDataDialogViewModelBase : NotificationObject, ICloseViewModel
    {
        protected readonly ILoggerFacade _logger;

        protected MessageWindowVisualState _visualState;
        protected Dispatcher _dispatcher;
        protected bool _isOpenCommandEnabled;

        protected string _filePath;
        protected string _templateFilePath;
        protected ExportDataType _exportDataType;

        /// <summary>
        /// These strings are translated once per instance, when the object is constructed; the
        /// English text after each key is used when no translation exists.
        /// </summary>
        protected readonly string EXPORT_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_ExportingData", "Exporting data...");
        protected readonly string FAILED_TO_EXPORT_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_FailedExportData", "Failed to export data");
        protected readonly string FAILED_TO_OPEN_FILE_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_FailedOpenFile", "Failed to open file");
        protected readonly string ERROR_OCCURED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_ErrorOccured", "Error occured");
        protected readonly string OPERATION_SUCCEEDED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");

        protected string _notificationMessage = string.Empty;

        public ExportDataDialogViewModelBase(string filePath, ExportDataType exportDataType, ILoggerFacade logger, string templateFilePath = null)
            : base()
        {
            _filePath = filePath;
            _logger = logger;
            _templateFilePath = templateFilePath;
            _exportDataType = exportDataType;
            // The dispatcher captured is the one belonging to the thread that constructs the
            // dialog.
            _dispatcher = Dispatcher.CurrentDispatcher;

            OpenCommand = new DelegateCommand(Open, CanOpen);

            // CanOpen reads this flag each time the command is queried, so the command starts
            // executable. Open clears the flag before launching the file, so a repeated click
            // cannot start a second process.
            _isOpenCommandEnabled = true;

            // Message starts as the exporting text and is emptied in OnWorkFinished.
            Message = EXPORT_DATA_MSG;
        }

        /// <summary>
        /// The setter raises no change notification, so any code that changes Message after
        /// construction must raise "Message" itself, as OnWorkFinished does.
        /// </summary>
        public string Message { get; private set; }

        public string NotificationMessage
        {
            get { return _notificationMessage; }
            private set
            {
                _notificationMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public MessageWindowVisualState VisualState
        {
            get { return _visualState; }
            private set
            {
                _visualState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        public DelegateCommand OpenCommand { get; private set; }

        #region Called By Code Behind

        public string TitleCaption
        {
            get { return TranslationManager.Instance.TranslateOrSetDefault("Common_Export_Caption", "Export"); }
        }

        /// <summary>
        /// The await resumes on the caller's synchronization context, so when this is called from
        /// the UI thread, OnWorkFinished updates the bound properties there. Exceptions from
        /// DoExportData are caught inside the task and turned into statuses, so the awaited task
        /// does not fault. For example, an IOException from opening a target file that is locked
        /// becomes MSG_File_Is_In_Use, and any other exception becomes
        /// MSG_Failed_To_Save_Configration.
        /// </summary>
        public async void ExportData()
        {
            VisualState = MessageWindowVisualState.Progress;
            NotificationMessage = EXPORT_DATA_MSG;

            OnWorkFinished(await Task.Factory.StartNew<PQZStatus>(() =>
            {
                PQZStatus status = PQZStatus.OK;
                try
                {
                    status = DoExportData();
                }
                catch (IOException)
                {
                    status = PQZStatus.MSG_File_Is_In_Use;
                }
                catch
                {
                    status = PQZStatus.MSG_Failed_To_Save_Configration;
                }

                return status;
            }));
        }
        #endregion

        protected abstract PQZStatus DoExportData();

        /// <summary>
        /// Maps the export status to the final UI state. OK gives Success with the generic success
        /// text. MSG_Failed_To_Save_Configration gives the translated export-failure text.
        /// MSG_File_Is_In_Use shows only the enum's description. Any other status shows its
        /// description followed by the generic error text.
        /// </summary>
        private void OnWorkFinished(PQZStatus status)
        {
            Message = string.Empty;
            RaisePropertyChanged("Message");

            if (status == PQZStatus.OK)
            {
                VisualState = MessageWindowVisualState.Success;
                NotificationMessage = OPERATION_SUCCEEDED_MSG;
            }
            else
            {
                VisualState = MessageWindowVisualState.Fail;

                if (status == PQZStatus.MSG_Failed_To_Save_Configration)
                    NotificationMessage = FAILED_TO_EXPORT_DATA_MSG;
                else if (status == PQZStatus.MSG_File_Is_In_Use)
                    NotificationMessage = EnumHelper.Description(status);
                else
                    NotificationMessage = EnumHelper.Description(status) + " " + ERROR_OCCURED_MSG;

            }
        }

        /// <summary>
        /// Launches the exported file only when it exists on disk. The command is disabled before
        /// Process.Start and the dialog closes afterwards. A missing file shows a failure message
        /// and leaves the command enabled. An exception, such as a failed shell launch, sets the
        /// flag back to enabled and shows the same failure message.
        /// </summary>
        private void Open()
        {
            try
            {
                FileInfo file = new FileInfo(_filePath);

                if (file.Exists)
                {
                    _isOpenCommandEnabled = false;
                    OpenCommand.RaiseCanExecuteChanged();
                    Process.Start(_filePath);
                    Close();
                }
                else
                {
                    VisualState = MessageWindowVisualState.Fail;
                    NotificationMessage = FAILED_TO_OPEN_FILE_MSG;
                }
            }
            catch
            {
                _isOpenCommandEnabled = true;
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = FAILED_TO_OPEN_FILE_MSG;
            }
        }

        private bool CanOpen()
        {
            return _isOpenCommandEnabled;
        }

        /// <summary>
        /// Resolves Word by its ProgID and does nothing if the ProgID is not registered. Otherwise
        /// it creates a hidden instance, opens _filePath, saves the document and quits. Every call
        /// goes through reflection, so there is no compile-time reference to Word. Any exception is
        /// caught and dropped, so the exported file and the status from DoExportData stay as they
        /// were.
        /// </summary>
        protected void SaveDocWithWordApplication()
        {
            try
            {
                Type officeType = Type.GetTypeFromProgID("Word.Application");

                if (officeType != null)
                {
                    var wordAppInstance = Activator.CreateInstance(officeType);

                    if (wordAppInstance != null)
                    {
                        officeType.GetProperty("Visible").SetValue(wordAppInstance, false);
                        var prop = officeType.GetProperty("Documents");
                        var doc = prop.GetValue(wordAppInstance);
                        // Documents.Open takes the path followed by fifteen optional arguments,
                        // each passed as Type.Missing.
                        var retDoc = prop.PropertyType.GetMethod("Open").Invoke(doc, new object[] { _filePath,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing, Type.Missing,
                                                                                                    Type.Missing });
                        var docType = retDoc.GetType();
                        // The document is marked as unsaved so that Save writes it back even
                        // though nothing in it was edited.
                        docType.GetProperty("Saved").SetValue(retDoc, false);
                        
                        docType.GetMethod("Save").Invoke(retDoc, new object[0]);
                        // Quit is given Type.Missing for each of its three optional arguments, so
                        // the hidden Word instance exits.
                        officeType.GetMethod("Quit").Invoke(wordAppInstance, new object[] { Type.Missing, Type.Missing, Type.Missing });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region [CloseViewModel Members]

        public event EventHandler RequestClose;

        public bool CanClose
        {
            // Closing is refused only while the Progress state is shown, that is, while an export
            // is still running.
            get { return VisualState != MessageWindowVisualState.Progress; }
        }

        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Cancel and a successful Open both end here. The event is raised only when a handler is
        /// attached.
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(null, EventArgs.Empty);
            }
        }

        #endregion
    }
}
