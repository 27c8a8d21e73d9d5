/*
 * Runs an export in the background into an in-memory buffer and shows its progress and outcome.
 * The user can then open the result from a temporary file or save it to a chosen file. The
 * constructor starts the export with a caller-supplied delegate that writes to the buffer,
 * receives a cancellation token and reports progress, and then builds the Open, Save and Cancel
 * commands. Open and Save stay disabled while VisualState is Running or after a canceled export
 * has released the buffer. Cancel either stops a running export through the token or, when a file
 * is being written or nothing is running, asks the view to close.
 */
using DevExpress.Xpf.Bars;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class SaveOpenDialogViewModel : VisualStateViewModel, ICloseViewModel
    {
        private MemoryStream _ms;
        private CancellationTokenSource _tokenSource;
        private bool _openSaveFile;

        public event EventHandler RequestClose;

        public SaveOpenDialogViewModel(string dialogCaption, string fileSuffix, Func<Stream, CancellationToken, Action<double>, Task<PQZStatus>> processRequest)
        {
            this.Title = dialogCaption;
            // The export runs on a thread-pool thread, so the buffer and the token source are
            // created there and the constructor returns before the export finishes.
            Task.Run(async () =>
            {
                _ms = new MemoryStream();
                _tokenSource = new CancellationTokenSource();
                try
                {
                    this.Progress = 0.0;
                    this.VisualState = WizardVisualState.Running;
                    // The commands are only assigned further down in this constructor. If this
                    // line runs before that, the notifications are skipped.
                    this.SaveCommand?.RaiseCanExecuteChanged();
                    this.OpenCommand?.RaiseCanExecuteChanged();
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Start_ToExportMessage",
                                                            "Exporting data...");
                    var ct = _tokenSource.Token;
                    // The progress callback catches and logs its own exceptions, so a failing UI
                    // update cannot end the export. Progress is a plain auto-property, so its
                    // change notification is raised by hand.
                    var t = processRequest(_ms, ct, (progress) =>
                    {
                        try
                        {
                            this.Progress = progress;
                            this.RaisePropertyChanged("Progress");
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    });
                    var status = await t;

                    // After a cancellation the partial buffer is dropped; with _ms null,
                    // CanOpenSave keeps Open and Save disabled.
                    if (ct.IsCancellationRequested && _ms != null)
                    {
                        _ms.Dispose();
                        _ms = null;
                    }

                    if (status == PQZStatus.OK)
                    {
                        this.VisualState = WizardVisualState.FinishedSuccessfully;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Export_FinishToExport",
                            "Finished to produce export data");
                    }
                    else
                    {
                        this.VisualState = WizardVisualState.FinishedWithErrors;
                        // Any non-OK status is shown to the user through its enum description.
                        NotificationMessage = EnumHelper.Description(status);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the export is logged and shown with the same
                    // FinishedWithErrors state as a failing status.
                    UILoggerUtils.LogException(ex);
                    this.VisualState = WizardVisualState.FinishedWithErrors;
                    NotificationMessage = ex.Message;
                }
                finally
                {
                    // since after processing is finished on success, the VisualState should be Save, we omit 
                    // the setting of the VisualState here and do it upper.
                    this.SaveCommand?.RaiseCanExecuteChanged();
                    this.OpenCommand?.RaiseCanExecuteChanged();
                }
            });
            this.OpenCommand = new DelegateCommand(
                async () =>
                {
                    try
                    {
                        // Marks that a file is being written, so Cancel during the copy closes the
                        // dialog instead of canceling the export's token.
                        this._openSaveFile = true;
                        var temp = Path.GetTempPath();
                        // Each open writes a new GUID-named file in the user's temp folder; for
                        // example, suffix "csv" gives "<guid>.csv".
                        var fileName = Path.Combine(
                                     temp,
                                        Guid.NewGuid().ToString() + "." + fileSuffix);
                        // Rewinds the buffer, which the export may have left at its end; otherwise
                        // the copy could write an empty file.
                        this._ms.Position = 0;
                        using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                        {
                            this.VisualState = WizardVisualState.Running;
                            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_ExportCreate",
                                                                        "Create file");
                            await this._ms.CopyToAsync(fs);
                        }
                        // The using block has already closed the file, so it is complete before
                        // the dialog closes and Process.Start receives it.
                        this.RequestClose?.Invoke(this, EventArgs.Empty);
                        Process.Start(fileName);
                    }
                    catch (Exception ex)
                    {
                        // On failure the state leaves Running and both commands are re-evaluated,
                        // so the user can retry Open or Save.
                        this.VisualState = WizardVisualState.FinishedWithErrors;
                        NotificationMessage = ex.Message;
                        UILoggerUtils.LogException(ex);
                        this.SaveCommand.RaiseCanExecuteChanged();
                        this.OpenCommand.RaiseCanExecuteChanged();
                    }
                }, CanOpenSave);
            this.SaveCommand = new DelegateCommand(
                async () =>
                {
                    try
                    {
                        this._openSaveFile = true;
                        var saveFileDialog = new SaveFileDialog();
                        saveFileDialog.FileName = "Export";
                        saveFileDialog.DefaultExt = "." + fileSuffix;
                        // For suffix "csv" the default extension becomes ".csv" and the filter
                        // becomes "Text documents (.csv)|*.csv".
                        saveFileDialog.Filter = string.Format("Text documents (.{0})|*.{1}", fileSuffix, fileSuffix);
                        // ShowDialog returns a nullable bool; if the user cancels, nothing is
                        // written and the dialog stays open.
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            using (FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                this.VisualState = WizardVisualState.Running;
                                this._ms.Position = 0;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_ExportSaveFile",
                                                                            "Save file");
                                await this._ms.CopyToAsync(fs);
                            }
                            this.RequestClose?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                        this.VisualState = WizardVisualState.FinishedWithErrors;
                        NotificationMessage = ex.Message;
                        this.SaveCommand.RaiseCanExecuteChanged();
                        this.OpenCommand.RaiseCanExecuteChanged();
                    }
                }, CanOpenSave
            );
            this.CancelCloseCommand = new DelegateCommand(
               () =>
               {
                   this.Cancel();
               },
               () =>
               {
                   return this.CanClose;
               }
            );
        }
        /// <summary>
        /// True only when VisualState is not Running and the buffer has not been released.
        /// </summary>
        private bool CanOpenSave()
        {
            return (this.VisualState != WizardVisualState.Running) && this._ms != null;
        }

        public string Title { get; set; }
        public DelegateCommand OpenCommand { get; set; }
        public DelegateCommand CancelCloseCommand { get; set; }
        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public double Progress { get; set; }

        public bool CanClose
        {
            get { return true; }
        }
        // call only if the process failed and may be finished, because it destoys the opened stream
        public void Cancel()
        {
            // While the export is running, it is asked to stop through the token. While a file is
            // being written, or when nothing is running, the dialog is just asked to close.
            if (this.VisualState == WizardVisualState.Running)
            {
                if (!this._openSaveFile)
                {
                    this._tokenSource.Cancel();
                }
                else
                {
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }

            }
            else
            {
                this.RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
