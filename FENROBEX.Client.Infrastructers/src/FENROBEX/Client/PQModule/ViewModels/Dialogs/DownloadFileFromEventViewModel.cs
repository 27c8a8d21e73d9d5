/*
 * Downloads one file from an event into memory on a thread-pool thread, then lets the user open or
 * save it from a dialog. The constructor routes the download service's reports to
 * DownloadCallback, which sets state, progress, status text, captions and button visibility. The
 * right button cancels or closes depending on state, the left opens a temporary copy, and Save
 * writes to a user-chosen path. Close disposes the memory stream and cancellation source and
 * raises RequestClose, so the downloaded data can't be used after it.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Input;
using System.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.PQModule.ViewModels.Dialogs
{
    public class DownloadFileFromEventViewModel : NotificationObject, ICloseViewModel
    {
        private DownloadFileFromEventState _state;
        private readonly IDownloadService _service;
        private readonly DownloadFileFromEventSettings _settings;

        /// <summary>
        /// IDownloadService comes from ServiceLocator.Current, so a locator must be configured
        /// before this dialog is built.
        /// </summary>
        public DownloadFileFromEventViewModel(string serverUrl, Guid compID, int eventConfigurationID, string fileName)
        {
            var resolver = ServiceLocator.Current;
            _service = resolver.GetInstance<IDownloadService>();
            _settings = new DownloadFileFromEventSettings(serverUrl, compID, eventConfigurationID, fileName);
            LeftButtonCommand = new DelegateCommand(InvokeLeftCommand);
            RightButtonCommand = new DelegateCommand(InvokeRightCommand);
            SaveCommand = new DelegateCommand(SaveFile);
            // Callback and Stream are set here, before Start can run, because the service reports
            // through the callback and the file data ends up in this stream.
            _settings.Callback = DownloadCallback;
            _settings.Stream = new MemoryStream();
        }

        public string LeftButtonCaption { get; set; }
        public string RightButtonCaption { get; set; }
        public ICommand LeftButtonCommand { get; set; }
        public ICommand RightButtonCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public bool LeftButtonVisibility { get; set; }
        public bool RightButtonVisibility { get; set; }
        public bool SaveButtonVisibility { get; set; }
        public string StateDescription { get; set; }
        /// <summary>
        /// Only this property raises its own change notice; the plain auto-properties rely on the
        /// batched RaisePropertyChanged at the end of DownloadCallback.
        /// </summary>
        public DownloadFileFromEventState DownloadState
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("DownloadState");
            }
        }
        public double Progress { get; set; }

        #region ICloseViewModel

        public event EventHandler RequestClose;

        #endregion

        #region ICloseViewModel

        /// <summary>
        /// Closing is blocked only while Downloading; every other value, listed or not, allows it.
        /// </summary>
        public bool CanClose
        {
            get
            {
                switch (_state)
                {
                    case DownloadFileFromEventState.Downloading:
                        return false;
                    case DownloadFileFromEventState.FailedToDownload:
                    case DownloadFileFromEventState.FinishToDownload:
                    case DownloadFileFromEventState.CanceledByUser:
                        return true;

                    default:
                        return true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns at once; the download runs on a pool thread and its progress and outcome arrive
        /// through DownloadCallback.
        /// </summary>
        public void Start()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                _service.DownloadFileFromEvent(_settings);
            });
        }

        /// <summary>
        /// While downloading, the token is signalled and the canceled state is reported here
        /// directly instead of waiting for the service; finished or failed downloads just close,
        /// and an already canceled one is left as is.
        /// </summary>
        public void Cancel()
        {
            switch (_state)
            {
                case DownloadFileFromEventState.Downloading:
                    _settings.CancellationTokenSource.Cancel();
                    // The CanceledByUser branch of DownloadCallback ignores both the status and
                    // the progress passed here.
                    DownloadCallback(DownloadFileFromEventState.CanceledByUser, (PQZStatus)253, 0);
                    break;
                case DownloadFileFromEventState.FailedToDownload:
                case DownloadFileFromEventState.FinishToDownload:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Example: a Downloading report with progress 42.456 sets Progress to 42.46. An unlisted
        /// state throws NotSupportedException before DownloadState changes.
        /// </summary>
        private void DownloadCallback(DownloadFileFromEventState state, PQZStatus status, double progress)
        {
            switch (state)
            {
                case DownloadFileFromEventState.Downloading:
                    {
                        Progress = Math.Round(progress, 2);
                        StateDescription = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_DownloadingCaption", "Downloading...");
                        break;
                    }
                case DownloadFileFromEventState.FailedToDownload:
                    {
                        //En caso de que se produjera un error al descargar un archivo, se muestra en el propio diálogo, el mensaje de error ocurrido al descargar
                        StateDescription = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                        LeftButtonVisibility = false;
                        RightButtonVisibility = true;
                        SaveButtonVisibility = false;
                        RightButtonCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        break;
                    }
                case DownloadFileFromEventState.FinishToDownload:
                    {
                        // Progress is forced to 100 on completion, whatever value the service last
                        // reported.
                        Progress = 100;
                        StateDescription = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_OpenOrSaveFileCaption", "Open or save file");
                        LeftButtonVisibility = true;
                        RightButtonVisibility = true;
                        SaveButtonVisibility = true;
                        RightButtonCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        LeftButtonCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_OpenCaption", "Open");
                        break;
                    }
                case DownloadFileFromEventState.CanceledByUser:
                    {
                        //En caso de que se cancelara la descarga, se muestra en el propio diálogo, que la operación se canceló por el usuario
                        StateDescription = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_OperationCancelledCaption", "Operation is cancelled");
                        LeftButtonVisibility = false;
                        SaveButtonVisibility = false;
                        RightButtonVisibility = true;
                        RightButtonCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        break;
                    }
                default:
                    throw new NotSupportedException(state.ToString());
            }

            // State is stored after the fields above, and then a single notice refreshes all the
            // bound properties.
            DownloadState = state;
            RaisePropertyChanged("LeftButtonCaption", "LeftButtonVisibility", "RightButtonCaption", "RightButtonVisibility",
                    "StateDescription", "Progress", "SaveButtonVisibility", "ReportState");
        }

        private void InvokeLeftCommand()
        {
            OpenFile();
        }

        /// <summary>
        /// Copies the data to a temp file named with a new GUID plus the original extension, so
        /// "report.pdf" becomes "&lt;guid&gt;.pdf", then opens it with Process.Start. CreateNew
        /// fails if the name exists. On any error the message goes into StateDescription and the
        /// dialog stays open.
        /// </summary>
        private void OpenFile()
        {
            var temp = Path.GetTempPath();
            try
            {
                var fileInfo = new FileInfo(_settings.FileName);
                var path = Path.Combine(temp, Guid.NewGuid() + fileInfo.Extension);
                using (var file = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                {
                    // Rewinding makes the copy start at the first byte, whatever position the
                    // download left the stream at.
                    _settings.Stream.Position = 0;
                    _settings.Stream.CopyTo(file);
                }
                Process.Start(path);
                Close();
            }
            catch (Exception ex)
            {
                StateDescription = ex.Message;
            }
        }

        /// <summary>
        /// Downloading and failed states go through Cancel, which cancels or closes; finished and
        /// canceled states close directly.
        /// </summary>
        private void InvokeRightCommand()
        {
            switch (_state)
            {
                case DownloadFileFromEventState.Downloading:
                case DownloadFileFromEventState.FailedToDownload:
                    Cancel();
                    break;
                case DownloadFileFromEventState.FinishToDownload:
                case DownloadFileFromEventState.CanceledByUser:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Disposes the buffered data and the token source, so Open and Save must finish their copy
        /// before calling this.
        /// </summary>
        private void Close()
        {
            if (_settings.Stream != null)
            {
                _settings.Stream.Dispose();
            }
            _settings.CancellationTokenSource.Dispose();
            RequestClose(this, EventArgs.Empty);
        }

        /// <summary>
        /// Proposes "PQReport.pdf"; if the dialog is dismissed nothing happens. FileMode.Create
        /// overwrites an existing file; success closes the dialog and failure shows the message.
        /// </summary>
        private void SaveFile()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = "PQReport";
            sfd.DefaultExt = ".pdf";
            sfd.Filter = "Text documents (.pdf)|*.pdf";

            Nullable<bool> result = sfd.ShowDialog();

            if (result == true)
            {
                string filename = sfd.FileName;
                try
                {
                    using (var file = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
                    {
                        _settings.Stream.Position = 0;
                        _settings.Stream.CopyTo(file);
                    }
                    Close();
                }
                catch (Exception ex)
                {
                    StateDescription = ex.Message;
                }
            }
        }
    }
}
