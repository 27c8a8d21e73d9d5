/*
 * Drives a report-generation dialog: the constructor registers CreateReportCallback on the
 * settings and starts GeneratePQReport on a pool thread, and state updates then arrive through
 * that callback. Each state sets the description, captions, button visibility and progress, and is
 * stored in ReportState, which InvokeRightCommand, Cancel and CanClose read to decide what the
 * right button and a close request do. After download the streams held in the settings can be
 * opened from temp files or saved as PDF files; both paths end in Close, which disposes the
 * streams and the cancellation source and raises RequestClose.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Services;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FENROBEX.Client.PQModule.ViewModels.Dialogs
{
    public class GenerateReportViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Backing field for ReportState; the commands and CanClose branch on it.
        /// </summary>
        ReportGenerateState _state;
        IPQService _service;
        GenerateReportParameterSettings _settings;
        /// <summary>
        /// Default file name offered by the save dialog.
        /// </summary>
        const string REPORT_NAME = "PQReport";

        public GenerateReportViewModel(GenerateReportParameterSettings settings)
        {
            var serviceLocator = ServiceLocator.Current;
            _service = serviceLocator.GetInstance<IPQService>();
            _settings = settings;


            LeftButtonCommand = new DelegateCommand(() => InvokeLeftCommand());
            RightButtonCommand = new DelegateCommand(() => InvokeRightCommand());
            SaveCommand = new DelegateCommand(() => SaveFile());

            // Assigned before the task starts, so that updates from the very first state reach
            // this view model.
            _settings.Callback = CreateReportCallback;
            // The task is neither stored nor awaited, so nothing here observes its completion or
            // its exceptions.
            Task.Run(async () =>
            {
                await _service.GeneratePQReport(settings);
            });
            ShowProgressBar = true;
        }

        /// <summary>
        /// Maps each generation state to the dialog text, button captions, visibility and progress;
        /// an unknown state throws NotSupportedException. Progress is rounded to two decimals while
        /// running and downloading, e.g. 42.3456 shows as 42.35.
        /// </summary>
        private void CreateReportCallback(ReportGenerateState state, PQZStatus status, double progress)
        {
            switch (state)
            {
                case ReportGenerateState.CreateReportTask:
                    StateDescription =  TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_Initialize", "Initialize report...");
                    LeftButtonVisibility = false;
                    SaveButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                    break;
                case ReportGenerateState.Running:
                    Progress = Math.Round(progress, 2);
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_Running", "Running report...");
                    LeftButtonVisibility = false;
                    SaveButtonVisibility = false; 
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                    break;
                case ReportGenerateState.FailedToCreateReport:
                    Progress = 0;
                    StateDescription = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                    LeftButtonVisibility = false;
                    SaveButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close"); 
                    break;
                case ReportGenerateState.FinishToRunSuccessfully:
                    Progress = 100;
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_FinishToRunReport", "Finished to run report ,start to download");
                    Progress = progress;
                    LeftButtonVisibility = false;
                    SaveButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                    break;
                // Only progress and text change here; the buttons stay as the previous state set
                // them.
                case ReportGenerateState.Downloading:
                    Progress = Math.Round(progress, 2);
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_DownloadReport", "Downloading...");
                    break;
                case ReportGenerateState.FailedToDownload:
                    StateDescription = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                    LeftButtonVisibility = false;
                    RightButtonVisibility = true;
                    SaveButtonVisibility = false;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                case ReportGenerateState.FinishToDownload:
                    Progress = 100;
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_OpenOrSaveFile", "Open or save file");
                    LeftButtonVisibility = true;
                    RightButtonVisibility = true;
                    SaveButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    LeftButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_OpenReport", "Open");
                    break;
                case ReportGenerateState.FailedToGetUpdateFromTask:
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_FailedToCreateReport", "Failed to create report");
                    LeftButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                // The only state that hides the progress bar.
                case ReportGenerateState.TimeRangeIsTooLong:
                    StateDescription= TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_TimeRangeIsTooLong", "Time range is too long");
                    LeftButtonVisibility = false;
                    RightButtonVisibility = true;
                    ShowProgressBar = false;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                // Canceling and CanceledByUser share one display.
                case ReportGenerateState.Canceling:
                case ReportGenerateState.CanceledByUser:
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("PQ_GenerateReport_Cancel", "Generation of report is cancelled");
                    LeftButtonVisibility = false;
                    SaveButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                default:
                    throw new NotSupportedException(state.ToString());
            }

            // The state is stored last, and the auto-properties set above do not notify by
            // themselves, so a single RaisePropertyChanged call names them all.
            ReportState = state;
            base.RaisePropertyChanged("LeftButtonCaption", "LeftButtonVisibility", "RightButtonCaption", "RightButtonVisibility", "StateDescription", "Progress", "SaveButtonVisibility",  "ReportState");
        }


        private void InvokeLeftCommand()
        {
            OpenFile();
        }

        /// <summary>
        /// Writes each downloaded stream to a new GUID-named .pdf in the temp folder and hands the
        /// path to Process.Start, then closes the dialog. Each stream is rewound first, since an
        /// earlier read may have left it at the end, and CreateNew throws rather than overwrite.
        /// Any failure stops the loop and shows the message in StateDescription without closing.
        /// </summary>
        private void OpenFile()
        {
           var tempFolder= System.IO.Path.GetTempPath();
            try
            {
                foreach (KeyValuePair<long, Stream> item in _settings.Streams)
                {
                 var   tempFilepath = Path.Combine(tempFolder, Guid.NewGuid().ToString() + ".pdf");
                    using (var writeStream = new FileStream(tempFilepath, FileMode.CreateNew, FileAccess.Write))
                    {
                        item.Value.Position = 0;
                        item.Value.CopyTo(writeStream);
                    }

                    Process.Start(tempFilepath);     
                }

                Close();
            }
            catch (Exception ex)
            {
                StateDescription = ex.Message;
            }
        }


        /// <summary>
        /// Running and failed states go to Cancel, which itself chooses between cancelling and
        /// closing; finished or cancelled states close directly. Downloading reaches Cancel, which
        /// leaves that state unchanged.
        /// </summary>
        private void InvokeRightCommand()
        {
            switch (_state)
            {
                case ReportGenerateState.CreateReportTask:
                case ReportGenerateState.Running:
                case ReportGenerateState.FailedToCreateReport:
                case ReportGenerateState.FinishToRunSuccessfully:
                case ReportGenerateState.Downloading:
                case ReportGenerateState.FailedToDownload:
                case ReportGenerateState.TimeRangeIsTooLong:
                    Cancel();
                    break;
                case ReportGenerateState.FinishToDownload:
                case ReportGenerateState.CanceledByUser:
                case ReportGenerateState.Canceling:
                case ReportGenerateState.FailedToGetUpdateFromTask:
                    Close();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Disposes every stream, ignoring errors from each one, then the cancellation source, then
        /// raises RequestClose; the streams are unusable afterwards, so opening or saving has to
        /// happen before this.
        /// </summary>
        private void Close()
        {
            foreach (KeyValuePair<long, Stream> item in _settings.Streams)
            {              
                    try
                    {
                        item.Value.Dispose();
                    }
                    catch (Exception)
                    {
                    }              
               
            }
            _settings.CancellationTokenSource.Dispose();
            RequestClose(this, EventArgs.Empty);
        }

        /// <summary>
        /// Offers PQReport.pdf in a save dialog and does nothing if the dialog is dismissed. A
        /// single stream is written to the chosen path, overwriting an existing file, and the
        /// dialog closes.
        /// </summary>
        private void SaveFile()
        {
            // Configure save file dialog box
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = REPORT_NAME;
            dlg.DefaultExt = ".pdf";
            dlg.Filter = "Text documents (.pdf)|*.pdf"; // Filter files by extension
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // Save document
                string filePath = dlg.FileName;
                try
                {                 
                    if (_settings.Streams.Count==1)
                    {                       

                        using (var writeStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            _settings.Streams.First().Value.Position = 0;
                            _settings.Streams.First().Value.CopyTo(writeStream);
                        }

                        Close();
                        return;
                    }

                    // There could be several reports which were downloaded to the client; each gets a numbered file name.
                    var counter = 1;
                    // For several streams the last four characters of the chosen name are cut and
                    // a counter plus .pdf appended, e.g. C:\r\PQReport.pdf becomes
                    // C:\r\PQReport1.pdf and C:\r\PQReport2.pdf. With no streams nothing is
                    // written and the dialog still closes.
                    var shortFilePath = dlg.FileName.Remove(dlg.FileName.Length - 4, 4);
                    foreach (KeyValuePair<long, Stream> item in _settings.Streams)
                    {
                        using (var writeStream = new FileStream(shortFilePath + counter + ".pdf", FileMode.Create, FileAccess.ReadWrite))
                        {
                            item.Value.Position = 0;
                            item.Value.CopyTo(writeStream);
                        }

                        counter++;
                    }

                    Close();
                }
                catch (Exception ex)
                {
                    StateDescription = ex.Message;
                }
            }
        }

        private bool _showProgress;
        /// <summary>
        /// Unlike the auto-properties below, this notifies on every set; the constructor sets it to
        /// true.
        /// </summary>
        public bool ShowProgressBar
        {
            get
            {
                return _showProgress;
            }
            set
            {
                _showProgress = value;
                RaisePropertyChanged("ShowProgressBar");
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification themselves; CreateReportCallback
        /// notifies for all of them after each state change.
        /// </summary>
        public string LeftButtonCaption { get; set; }
        public string RightButtonCaption { get; set; }

        public ICommand LeftButtonCommand { get; set; }
        public ICommand RightButtonCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public bool LeftButtonVisibility { get; set; }
        public bool RightButtonVisibility { get; set; }
        public bool SaveButtonVisibility { get; set; }

        public string StateDescription { get; set; }

        public ReportGenerateState ReportState
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                RaisePropertyChanged("ReportState");
            }
        }
        public Double Progress { get; set; }


        public event EventHandler  RequestClose;

        /// <summary>
        /// Closing is refused while the report is being created, run or downloaded; every other
        /// state allows it.
        /// </summary>
        public bool CanClose
        {
            get
            {
                switch (_state)
                {
                    case ReportGenerateState.CreateReportTask:
                    case ReportGenerateState.Running:
                    case ReportGenerateState.Downloading:
                        return false;
                    case ReportGenerateState.FinishToDownload:
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// While creating or running, cancels the token and at once switches the display to
        /// CanceledByUser with progress 0 instead of waiting for the service. Failed, finished and
        /// too-long states close the dialog; downloading, update-failure and cancel states are left
        /// as they are.
        /// </summary>
        public void Cancel()
        {
            switch (_state)
            {
                case ReportGenerateState.CreateReportTask:
                case ReportGenerateState.Running:
                    _settings.CancellationTokenSource.Cancel();
                    CreateReportCallback(ReportGenerateState.CanceledByUser, PQZStatus.E_COMPILATION_CANCELED, 0);
                    break;
                case ReportGenerateState.FailedToCreateReport:
                case ReportGenerateState.FinishToRunSuccessfully:
                case ReportGenerateState.FailedToDownload:
                case ReportGenerateState.FinishToDownload:
                case ReportGenerateState.TimeRangeIsTooLong:
                    Close();
                    break;
                case ReportGenerateState.Downloading:
                case ReportGenerateState.FailedToGetUpdateFromTask:
                case ReportGenerateState.CanceledByUser:
                case ReportGenerateState.Canceling:
                    break;

            }
        }
    }
}
