using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums.Download;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.Dialogs
{
    /// <summary>
    /// Dialog for one task instance. It lists the result attachments and downloads them either to a
    /// chosen location or to the temp folder for opening.
    /// </summary>
    public class TaskInstanceViewModel : ICloseViewModel
    {
        /// <summary>
        /// Reference to download service
        /// </summary>
        private IDownloadService _service;

        /// <summary>
        /// Cancel task download operation
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// List of files extensions that can be open by the client
        /// </summary>
        private HashSet<string> _filesOpenByClient;

        /// <summary>
        /// Each attachment comes from the task's map of file name to size in bytes.
        /// task.Attachments must not be null here, or the foreach throws.
        /// </summary>
        public TaskInstanceViewModel(ScheduleTaskViewModel task)
        {
            Task = task;
            this._tokenSource = new CancellationTokenSource();
            this._service = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IDownloadService>();
            this._filesOpenByClient = new HashSet<string>();
            // Extensions the client opens itself. Opening one of these closes the dialog once its
            // download finishes.
            _filesOpenByClient.Add(".pqz");
            _filesOpenByClient.Add(".pqzip");
            _filesOpenByClient.Add(".pqd");
            CloseCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => Close());
            List<FileAttachmentViewModel> attachments = new List<FileAttachmentViewModel>();
            foreach(var field in task.Attachments)
            {
                attachments.Add(new FileAttachmentViewModel(field.Value, field.Key));
            }
            Attachments =attachments;
            OpenSaveCommands = new List<ICommand> { new ToolbarCommand(SaveFiles, IsDownloadEnabled, Infrastructers.Commands.ToolbarButtonType.Save), new ToolbarCommand(OpenFiles, IsOpenEnabled, Infrastructers.Commands.ToolbarButtonType.Open) };
        }


        /// <summary>
        /// Close this view
        /// </summary>
        private void Close()
        {
            _tokenSource.Dispose();
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the selected file 
        /// </summary>
        public void OpenFiles()
        {
            // Uses the first selected file. The Open command is enabled only when exactly one file
            // is selected; with none selected, the index throws.
            var filesToSave = GetSelectedFiles();
            string path = GetLocalPath(Path.GetTempPath(), filesToSave[0].Name);
            filesToSave[0].FilePath = path;
            SaveFile(filesToSave[0], true);
        }

        /// <summary>
        /// Opens the attachment file
        /// </summary>
        /// <param name="fa">File to be opened</param>
        public void OpenFile(FileAttachmentViewModel fa)
        {
            // Opened files go to the system temp folder under their bare name, so opening the same
            // name again overwrites the earlier copy.
            string path = GetLocalPath(Path.GetTempPath(), fa.Name);
            fa.FilePath = path;
            SaveFile(fa, true);
        }

        /// <summary>
        /// Builds the local path of an attachment inside the given folder
        /// </summary>
        /// <param name="folder">Destination folder</param>
        /// <param name="attachmentName">Attachment name as reported by the server</param>
        /// <returns>Local file path</returns>
        private static string GetLocalPath(string folder, string attachmentName)
        {
            // GetFileName drops any folder part of the server name, so "run1/out.pqz" is stored as
            // "out.pqz" in the folder.
            return Path.Combine(folder, Path.GetFileName(attachmentName));
        }

        /// <summary>
        /// Directs the save command to save the selected file 
        /// and not the task
        /// To be used for commands bound only
        /// </summary>
        private void SaveFiles()
        {
            try
            {
                var filesToSave = GetSelectedFiles();
                // Several files share one folder prompt, while a single file gets its own save
                // dialog. With nothing selected, nothing happens.
                if (filesToSave.Count > 1)
                {
                    SaveFiles(filesToSave, false);
                }
                else if (filesToSave.Count == 1)
                {
                    SaveFile(filesToSave[0], false);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Gets files that are selected by the user
        /// </summary>
        /// <returns></returns>
        private List<FileAttachmentViewModel> GetSelectedFiles()
        {
            List<FileAttachmentViewModel> filesToSave = new List<FileAttachmentViewModel>();
            for (int i = 0; i < Attachments.Count; i++)
            {
                if (Attachments[i].IsSelected)
                {
                    filesToSave.Add(Attachments[i]);
                }
            }
            return filesToSave;
        }

        /// <summary>
        /// Asks for the destination folder of the files
        /// and downloads the files
        /// </summary>
        /// <param name="filesToDownload">Files to be downloaded</param>
        private void SaveFiles(List<FileAttachmentViewModel> filesToDownload, bool openAfaterDownload = false)
        {
            // All selected files go into the one chosen folder. Their downloads start in parallel
            // and share the dialog's cancellation token.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Parallel.ForEach(filesToDownload, currentFile =>
                    {
                        currentFile.OpenAfterDownload = openAfaterDownload;
                        string fileName = GetLocalPath(dialog.SelectedPath, currentFile.Name);
                        currentFile.Status = DownloadStatus.Downloading;
                        currentFile.FilePath = fileName;
                        currentFile.Stream = File.Create(fileName);

                        this._service.StartDownloadTaskAttachment(Task.ServerKey, currentFile.Name, Task.TaskResult.Value, Task.TaskID, currentFile.Stream,
                            currentFile.SizeInBytes, 0, _tokenSource.Token,
                            new Action<double, PQZStatus>(currentFile.UpdateProgress));
                    });
                }
            }
        }

        /// <summary>
        /// Saves a single file
        /// </summary>
        /// <param name="attachment">File to be saved</param>
        private void SaveFile(FileAttachmentViewModel attachment, bool openAfaterDownload = false)
        {
            if (attachment != null)
            {
                // Nothing is downloaded without a result ID, because the service call needs
                // TaskResult.Value.
                if (Task.TaskResult.HasValue)
                {
                    try
                    {
                        string path = string.Empty;
                        bool isOKPressed = false;
                        attachment.OpenAfterDownload = openAfaterDownload;
                        // Saving asks the user for a path. Opening reuses the temp path already
                        // stored in FilePath, so that must be assigned first.
                        if (!openAfaterDownload)
                        {
                            SaveFileDialog dialog = new SaveFileDialog();
                            path = dialog.FileName;
                            dialog.RestoreDirectory = true;
                            dialog.FileName = attachment.FileNameWithoutExtension;
                            dialog.DefaultExt = attachment.Extension;
                            // Limits the dialog to the attachment's extension. For example, ".csv"
                            // gives "\.csv files (.csv)|*.csv".
                            dialog.Filter = string.Format("{0} files ({0})|*{0}", attachment.Extension);
                            isOKPressed = dialog.ShowDialog() == DialogResult.OK;
                            if (isOKPressed)
                            {
                                path = dialog.FileName;
                            }
                        }
                        else
                        {
                            isOKPressed = true;
                            path = attachment.FilePath;
                        }
                       
                        if (isOKPressed)
                        {
                            attachment.Status = DownloadStatus.Downloading;
                            // File.Create truncates any existing file at this path before the
                            // download writes into it.
                            attachment.Stream = File.Create(path);
                            attachment.FilePath = path;
                            // Only files the client opens itself close the dialog, and only if
                            // launching the downloaded file did not throw.
                            if(CanBeOpenByClient(path) & openAfaterDownload)
                            {
                                // we should close the window AFTER the donwload complete while opening the file
                                attachment.OnLaunchigFileAfterDownload = () => Close();
                            }

                            this._service.StartDownloadTaskAttachment(Task.ServerKey, attachment.Name, Task.TaskResult.Value, Task.TaskID, attachment.Stream,
                                attachment.SizeInBytes, 0, _tokenSource.Token,
                                new Action<double, PQZStatus>(attachment.UpdateProgress));
                        }
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                }
            }
        }


        /// <summary>
        /// Verify if the extension can be open by the client
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool CanBeOpenByClient(string filename)
        {
             FileInfo file = new FileInfo(filename);
            // Lowercasing makes the match case-insensitive, so "Run.PQZ" matches ".pqz".
            if (_filesOpenByClient.Contains(file.Extension.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells if the file list can be open - checks if they are valid - can only open one file
        /// </summary>
        /// <returns>true if enabled</returns>
        private bool IsOpenEnabled()
        {
            // The selection is recounted each time the command state is queried.
            return GetSelectedFiles().Count == 1;
        }

        /// <summary>
        /// Tells if the file list can be downloaded (checks if they are valid)
        /// </summary>
        /// <returns>true if enabled</returns>
        private bool IsDownloadEnabled()
        {
            return GetSelectedFiles().Count > 0;
        }

        public ScheduleTaskViewModel Task { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public List<FileAttachmentViewModel> Attachments { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand<FileAttachmentViewModel> OpenFileCommand { get; private set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand<FileAttachmentViewModel> SaveFileCommand { get; private set; }
        public IEnumerable<ICommand> OpenSaveCommands
        {
            get;
            set;
        }
        #region ICloseViewModel Members

        public event EventHandler RequestClose;

        public bool CanClose
        {
            get { return true; }
        }

        /// <summary>
        /// Cancel closes the dialog the same way as the close command.
        /// </summary>
        public void Cancel()
        {
            Close();
        }
        #endregion
    }
}
