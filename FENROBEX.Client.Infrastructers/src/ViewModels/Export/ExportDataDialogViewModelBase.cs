/*
 * Base view model for an export progress dialog. A subclass supplies DoExportData, and ExportData
 * runs it on a worker task while the dialog shows a loading state. It then maps the returned
 * PQZStatus to a success or failure state and a translated notification text. After an export,
 * OpenCommand launches the written file with its associated program and asks the view to close
 * through RequestClose. CanClose blocks closing while the export is still loading, and subclasses
 * that write Word files can call SaveDocWithWordApplication to have an installed Word reopen and
 * resave the file.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace FENROBEX.Client.Infrastructers.ViewModels.Export
{
    public abstract class ExportDataDialogViewModelBase : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Translated captions are looked up once per instance when it is created; the second
        /// argument is the default text passed to TranslateOrSetDefault.
        /// </summary>
        protected readonly string EXPORT_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_ExportingData", "Exporting data...");
        protected readonly string FAILED_TO_EXPORT_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_FailedExportData", "Failed to export data");
        protected readonly string FAILED_TO_OPEN_FILE_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportData_Msg_FailedOpenFile", "Failed to open file");
        protected readonly string ERROR_OCCURED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_ErrorOccured", "Error occured");
        protected readonly string OPERATION_SUCCEEDED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");

        protected readonly ILoggerFacade _logger;
        protected MessageWindowVisualState _visualState;
        protected Dispatcher _dispatcher;
        /// <summary>
        /// Backs CanOpen. It is cleared while a file is being launched so the command cannot start
        /// it twice, and it is set back to true if launching throws.
        /// </summary>
        protected bool _isOpenCommandEnabled;

        protected string _filePath;
        protected string _templateFilePath;
        protected ExportDataType _exportDataType;
        protected string _notificationMessage = string.Empty;
        
        public ExportDataDialogViewModelBase(string filePath, ExportDataType exportDataType, ILoggerFacade logger, string templateFilePath = null)
        {
            _filePath = filePath;
            _logger = logger;
            _templateFilePath = templateFilePath;
            _exportDataType = exportDataType;
            // Captures the dispatcher of the thread that constructs the view model.
            _dispatcher = Dispatcher.CurrentDispatcher;
            OpenCommand = new DelegateCommand(Open, CanOpen);
            _isOpenCommandEnabled = true;
            Message = EXPORT_DATA_MSG;
        }
        /// <summary>
        /// Message has no change notification of its own, so code that changes it after
        /// construction must raise it by hand, as OnWorkFinished does.
        /// </summary>
        public string Message
        {
            get;
            private set;
        }
        public string NotificationMessage
        {
            get
            {
                return _notificationMessage;
            }
            private set
            {
                _notificationMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }
        public MessageWindowVisualState VisualState
        {
            get
            {
                return _visualState;
            }
            private set
            {
                _visualState = value;
                RaisePropertyChanged("VisualState");
            }
        }
        public DelegateCommand OpenCommand { private set; get; }
        public string TitleCaption
        {
            get { return TranslationManager.Instance.TranslateOrSetDefault("Common_Export_Caption", "Export"); }
        }

        /// <summary>
        /// Implemented by subclasses and run on a thread-pool task, so it must not touch UI
        /// objects. It may throw: an IOException becomes FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED and
        /// any other exception becomes FAIL.
        /// </summary>
        protected abstract PQZStatus DoExportData();

        /// <summary>
        /// Declared async void, so callers cannot await completion and observe it through
        /// VisualState and NotificationMessage. The await resumes on the caller's synchronization
        /// context, so when started from the UI thread, OnWorkFinished updates the bound properties
        /// there.
        /// </summary>
        public async void ExportData()
        {
            VisualState = MessageWindowVisualState.LoadingData;
            NotificationMessage = EXPORT_DATA_MSG;
            OnWorkFinished(await Task<PQZStatus>.Factory.StartNew(() =>
                {
                    PQZStatus status = PQZStatus.OK;
                    try
                    {
                        status = DoExportData();
                    }
                    catch (IOException)
                    {
                        status = PQZStatus.FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED;
                    }
                    catch
                    {
                        status = PQZStatus.FAIL;
                    }
                    return status;
                }));

        }
        /// <summary>
        /// Example: FAIL shows the generic export failure text,
        /// FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED shows only its Description, and any other non-OK
        /// status shows its Description followed by a space and the error-occurred text.
        /// </summary>
        private void OnWorkFinished(PQZStatus status)
        {
            Message = string.Empty;
            RaisePropertyChanged("Message");
            if (status == PQZStatus.OK)
            {
                VisualState = MessageWindowVisualState.SuccessfulFinish;
                NotificationMessage = OPERATION_SUCCEEDED_MSG;
            }
            else
            {
                VisualState = MessageWindowVisualState.Fail;
                switch (status)
                {
                    case PQZStatus.FAIL:
                        NotificationMessage = FAILED_TO_EXPORT_DATA_MSG;
                        break;
                    case PQZStatus.FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED:
                        NotificationMessage = status.Description();
                        break;
                    default:
                        NotificationMessage = status.Description() + " " + ERROR_OCCURED_MSG;
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the exported file and closes the dialog. The command is disabled before the launch
        /// so repeated clicks cannot open the file twice. If the file is missing, the dialog shows
        /// the open failure and the command stays enabled.
        /// </summary>
        private void Open()
        {
            try
            {
                bool fileExists = new FileInfo(_filePath).Exists;
                if (fileExists)
                {
                    _isOpenCommandEnabled = false;
                    OpenCommand.RaiseCanExecuteChanged();
                    System.Diagnostics.Process.Start(_filePath);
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
        /// Reopens the file at _filePath in a hidden instance of Word through late-bound COM,
        /// located by its ProgID, forces a save and quits Word. If Word is not registered, the
        /// method returns without doing anything. Any exception from the automation calls is caught
        /// and dropped, leaving the file as the exporter wrote it.
        /// </summary>
        protected void SaveDocWithWordApplication()
        {
            try
            {
                Type word = System.Type.GetTypeFromProgID("Word.Application");
                if (word == null) return;
                Object wordApp = Activator.CreateInstance(word);
                if (wordApp == null) return;
                word.GetProperty("Visible").SetValue(wordApp, false);
                PropertyInfo docProperty = word.GetProperty("Documents");
                Object docs = docProperty.GetValue(wordApp);
                Type docsType = docProperty.PropertyType;
                // Documents.Open takes the path followed by fifteen optional arguments, passed as
                // Type.Missing so Word applies its own defaults.
                Object doc = docsType.GetMethod("Open").Invoke(docs, new object[] { _filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing });
                Type docType = doc.GetType();
                // Marking the document as unsaved makes Save actually write it, even though
                // nothing was edited.
                docType.GetProperty("Saved").SetValue(doc, false);
                docType.GetMethod("Save").Invoke(doc, null);
                word.GetMethod("Quit").Invoke(wordApp, new object[] { Type.Missing, Type.Missing, Type.Missing });
            }
            catch (Exception)
            {
            }
        }

        #region ICloseViewModel Members
        public event EventHandler RequestClose;
        public bool CanClose
        {
            get
            {
                // False only while an export is running, so the window cannot be closed
                // mid-export. After success or failure it can be closed.
                return VisualState != MessageWindowVisualState.LoadingData;
            }
        }
        public void Cancel()
        {
            Close();
        }
        /// <summary>
        /// Raises RequestClose with a null sender when anything is subscribed; without a subscriber
        /// nothing happens.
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
