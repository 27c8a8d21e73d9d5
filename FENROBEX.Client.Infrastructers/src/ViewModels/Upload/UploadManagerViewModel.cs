/*
 * Tracks file transfer progress across servers and drives the upload manager panel. Each status
 * event from the event aggregator is handled under a lock. The handler shows the panel and maps
 * the event's server to its root server. If no view model exists for that root server, it creates
 * one on the captured dispatcher. It then updates the component's statuses and recomputes the set
 * of in-process file paths, which sets the progress message and whether the panel may close. When
 * closing is allowed, a FinishedToProcess parse status is published for that root server. The
 * cancel, clear and close commands act on the same collections.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.ViewModel;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Data.Upload;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Enums.Upload;
    using FENROBEX.Client.Infrastructers.Events.UploadFilesEvents;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.ViewModels.CommonTree;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Translator;

    /// <summary>
    /// Exported as non-shared, so each import through the container gets its own instance with its
    /// own subscription and state.
    /// </summary>
    [System.ComponentModel.Composition.Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class UploadManagerViewModel : NotificationObject
    {
        #region Private members

        IEventAggregator _eventAggregator;

        ITransferFilesService _uploadFilesService;

        IDataService _dataService;

        // map between a server to the data view of file and statuses
        Dictionary<ServerCompositeKey, UploadFilesServerViewModel> _serversVMMap; 

        // responsible of insering/ update file statuses
        Dispatcher _dispatcher;

        private bool _showHideUploadFileList;

        // Define the close state
        private HashSet<string> _filesInProcess;

        bool _isUpdatesLocked;

        /// <summary>
        /// Serializes whole status events in OnUploadfileStatusArrived. The in-process path set is
        /// locked separately on itself, so cancel and status handling also exclude each other on
        /// that set.
        /// </summary>
        private object _lockObj = new object();

        #endregion

        [System.ComponentModel.Composition.ImportingConstructor]
        public UploadManagerViewModel(IEventAggregator eventAggregator, ITransferFilesService uploadFilesService, IDataService service)
        {
            UploadingFiles = new System.Collections.ObjectModel.ObservableCollection<UploadFilesServerViewModel>();
            _serversVMMap = new Dictionary<ServerCompositeKey, UploadFilesServerViewModel>();
            _eventAggregator = eventAggregator;
            _uploadFilesService = uploadFilesService;
            _dataService = service;

            // Subscribed with the aggregator's default options, so the handler can run on the
            // publishing thread. The dispatcher captured next belongs to the constructing thread
            // and is used to create server view models there.
            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Subscribe(this.OnUploadfileStatusArrived);
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            CloseUploadManagerCommand = new DelegateCommand(CloseUploadManager);

            _filesInProcess = new HashSet<string>();

            CancelCommand = new DelegateCommand<UploadFileViewModel>(this.CancelUploadFile);

            ClearAllProcessedFilesCommand = new DelegateCommand(this.ClearProcessedFiles);
        }

        #region Properities

        /// <summary>
        /// CurrentStateMessage, ShowUploadManager and CanCloseUploadManager are plain
        /// auto-properties. The methods below raise their change notifications explicitly after
        /// setting them.
        /// </summary>
        public string CurrentStateMessage { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<UploadFilesServerViewModel> UploadingFiles { get; set; }

        /// <summary>
        /// Gets or sets the show upload manager.
        /// </summary>
        public bool ShowUploadManager { get; set; }

        /// <summary>
        /// Gets or sets can close upload manager.
        /// </summary>
        public bool CanCloseUploadManager { get; set; }

        /// <summary>
        /// Gets or sets the close upload manager command.
        /// </summary>
        public DelegateCommand CloseUploadManagerCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show or hide the upload file list.
        /// </summary>
        public bool ShowHideUploadFileList
        {
            get
            {
                return this._showHideUploadFileList;
            }

            set
            {
                this._showHideUploadFileList = value;
                this.RaisePropertyChanged("ShowHideUploadFileList");
            }
        }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public DelegateCommand<UploadFileViewModel> CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the clear all processed files command
        /// </summary>
        public ICommand ClearAllProcessedFilesCommand { get; set; }

        public bool IsUpdatesLocked
        {
            get
            {
                return _isUpdatesLocked;
            }
            set
            {
                _isUpdatesLocked = value;
                this.RaisePropertyChanged("IsUpdatesLocked");
            }
        }

        #endregion Properities

        /// <summary>
        /// Hides the panel and forgets every server, component and in-process file. The next status
        /// event shows the panel again and rebuilds it from that event on. Only ShowUploadManager
        /// is announced.
        /// </summary>
        private void CloseUploadManager()
        {
            ShowUploadManager = false;
            UploadingFiles.Clear();
            _serversVMMap.Clear();
            RaisePropertyChanged("ShowUploadManager");
            this._filesInProcess.Clear();
        }

        /// <summary>
        /// Null is ignored. After asking the transfer service to cancel, the path leaves the
        /// in-process set at once, without waiting for a Canceled status. The message and close
        /// state are then recomputed as in DefineOpenCloseStateOfViewModel. Example: with three
        /// paths in process, cancelling one gives "2 files left" with the default text.
        /// </summary>
        private void CancelUploadFile(UploadFileViewModel fileToCancel)
        {
            if (fileToCancel != null)
            {
                this._uploadFilesService.CancelUploadFile(fileToCancel.ServerKey, fileToCancel.ComponentID, fileToCancel.FilePath);
                lock (this._filesInProcess)
                {
                    this._filesInProcess.Remove(fileToCancel.FilePath);
                    string messaget = TranslationManager.Instance.TranslateOrSetDefault("Inf_UploadManager_Process", "{0} files left");
                    this.CurrentStateMessage = string.Format(messaget, this._filesInProcess.Count);

                    // Update the close state
                    CanCloseUploadManager = this._filesInProcess.Count == 0 && !HasComponentsToProcess();
                    this.RaisePropertyChanged("CurrentStateMessage", "CanCloseUploadManager");
                }
            }
        }

        /// <summary>
        /// Delegates to each server view model. Any exception is logged and stops the loop for the
        /// remaining servers.
        /// </summary>
        private void ClearProcessedFiles()
        {
            try
            {
                for (int i = 0; i < this.UploadingFiles.Count; i++)
                {
                    this.UploadingFiles[i].ClearProcessedFiles();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
       }

     

        private void OnUploadfileStatusArrived(UploadStatusArgs uploadFilesArgs)
        {
            // Assigned either by the map lookup or inside the dispatcher callback below.
            UploadFilesServerViewModel serverVM;
            try
            {
                lock (this._lockObj)
                {
                    // Any status event reopens a hidden panel with its file list expanded.
                    if (!this.ShowUploadManager)
                    {
                        this.ShowUploadManager = true;
                        this.ShowHideUploadFileList = true;
                        this.RaisePropertyChanged("ShowUploadManager", "ShowHideUploadFileList");
                    }

                    // Servers are grouped by their root server, so statuses from a sub-server land
                    // under its root's entry.
                    var rServer = _dataService.GetServer(uploadFilesArgs.ServerKey).RootServer;

                    if (!_serversVMMap.TryGetValue(rServer.GetServerCompositeKey(), out serverVM))
                    {
                        // Invoke runs the creation on the dispatcher's thread and blocks until it
                        // finishes, so serverVM, captured by the lambda, is assigned before it is
                        // read below. Exceptions inside the callback are logged there.
                        _dispatcher.Invoke(new Action<Server>((rserver) =>
                        {
                            try
                            {
                                var serverCompKey = rserver.GetServerCompositeKey();
                                serverVM = new UploadFilesServerViewModel(serverCompKey, rserver.GetVirtualName(), rserver.ConnectionState, this._dataService, this);
                                this._serversVMMap[serverCompKey] = serverVM;
                                this.UploadingFiles.Add(serverVM);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }

                        }), new object[] { rServer });
                    }

                    // Verify if component not in delete transferstatus
                    UploadFilesComponentViewModel componentToUpdate;
                    // Statuses are applied only when GetComponentOrCreateNew returns true and the
                    // component has not ended in Error, Canceled or ComponentDeleted, so late
                    // events for such components leave it unchanged. The open/close state below is
                    // still recomputed.
                    if (serverVM.GetComponentOrCreateNew(uploadFilesArgs.ComponentID, out componentToUpdate)
                        && componentToUpdate.Status != ComponentTransferFilesStatus.Error
                        && componentToUpdate.Status != ComponentTransferFilesStatus.Canceled
                        && componentToUpdate.Status != ComponentTransferFilesStatus.ComponentDeleted)
                    {
                        componentToUpdate.UpdateUploadStatusesThreadSafe(uploadFilesArgs);
                    }

                    DefineOpenCloseStateOfViewModel(uploadFilesArgs);

                    // Published for each handled event while nothing remains in process, with the
                    // key of this event's root server.
                    if (CanCloseUploadManager)
                    {
                        var uploadFilesparseStatus = new UploadParseFilesStatusArgs(serverVM.ServerKey, FileStatus.FinishedToProcess);
                        _eventAggregator.GetEvent<UploadParseFilesStatusEvent>().Publish(uploadFilesparseStatus);
                    }
                }
                
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// Updates the in-process path set from a file status event, then recomputes the message,
        /// the close state and the list visibility. Waiting, default, Downloading and
        /// WaitingForDownload statuses add the path, and terminal statuses remove it. Proccessing
        /// adds the path, and any other status leaves the set alone. Example: with the set {a, b},
        /// an event with a=FinishedToProcess and c=Waiting gives {b, c}, "2 files left", and a
        /// Waiting start.
        /// </summary>
        private void DefineOpenCloseStateOfViewModel(UploadStatusArgs uploadFilesArgs)
        {
            // Check the "close" state
            try
            {
              lock (this._filesInProcess)
              {
                // Events that are not file status events skip the set and message update, but
                // still recompute CanCloseUploadManager below.
                UploadFileStatusArg uploadStatusArgs = uploadFilesArgs as UploadFileStatusArg;
                bool isDownloadFileStart = false;

                if (uploadStatusArgs != null)
                {

                    foreach (FileUploadDownloadStatus status in uploadStatusArgs.FileStatuses)
                    {
                        if (status.Status == FileStatus.Waiting || status.Status == default(FileStatus)
                                                                 || status.Status == FileStatus.Downloading
                                                                 || status.Status == FileStatus.WaitingForDownload)
                        {
                            // Overwritten by each status in this group, so it reflects the last
                            // one: a batch with Waiting followed by Downloading leaves it false.
                            isDownloadFileStart = status.Status == FileStatus.Waiting;
                            if (!_filesInProcess.Contains(status.FilePath))
                            {
                                _filesInProcess.Add(status.FilePath);
                            }

                        }

                        else if (status.Status == FileStatus.Error || status.Status == FileStatus.FailedToUpload
                                                                 || status.Status == FileStatus.Canceled
                                                                 || status.Status == FileStatus.FinishedToProcess
                                                                 || status.Status == FileStatus.FailedToParse
                                                                 || status.Status == FileStatus.FailedToStore
                                                                 || status.Status == FileStatus.FailedToStore
                                                                 || status.Status == FileStatus.FileWasRemoved
                                                                 || status.Status == FileStatus.FailToDownload
                                                                 || status.Status == FileStatus.ProcessDisabled
                                                                 || status.Status == FileStatus.ProcessedAlready)
                        {
                            _filesInProcess.Remove(status.FilePath);
                        }

                        else if (status.Status == FileStatus.Proccessing && !_filesInProcess.Contains(status.FilePath))
                        {
                            _filesInProcess.Add(status.FilePath);
                        }
                    }

                    // The HashSet keeps each path once, so the count is the number of distinct
                    // files still in process.
                    if (_filesInProcess.Count == 0)
                    {
                        this.CurrentStateMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_UploadManager_ProcessComplete", "Process of files complete");
                    }
                    else
                    {
                        var stat = TranslationManager.Instance.TranslateOrSetDefault("Inf_UploadManager_Process", "{0} files left");
                        this.CurrentStateMessage = string.Format(stat, this._filesInProcess.Count);
                    }
                }

                // Closing needs both no files in process and no unfinished component in any
                // server.
                CanCloseUploadManager = this._filesInProcess.Count == 0 && !HasComponentsToProcess();
                this.RaisePropertyChanged("CurrentStateMessage", "CanCloseUploadManager");

                // A Waiting file reopens the file list when it is hidden and shows the panel
                // again.
                if(isDownloadFileStart && !ShowHideUploadFileList)
                {
                    this.ShowUploadManager = true;
                    this.ShowHideUploadFileList = true;
                    this.RaisePropertyChanged("ShowUploadManager", "ShowHideUploadFileList");
                }
              }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Returns whether there are components that are being processed and aren't finished yet.
        /// This is used for verification purposes before clearing the upload files from client.
        /// </summary>
        private bool HasComponentsToProcess()
        {
            for (int i = 0; i < this.UploadingFiles.Count; i++)
            {
                for (int j = 0; j < UploadingFiles[i].Children.Count; j++)
                {
                    UploadFilesComponentViewModel componentModel = this.UploadingFiles[i].Children[j] as UploadFilesComponentViewModel;

                    if (componentModel != null)
                    {
                        // Any component not in a final status (Finished, Canceled, Error,
                        // ComponentDeleted, AlreadyProccesed) counts as still to process. Children
                        // that are not component view models are skipped.
                        if (componentModel.Status != ComponentTransferFilesStatus.Finished
                             && componentModel.Status != ComponentTransferFilesStatus.Canceled
                             && componentModel.Status != ComponentTransferFilesStatus.Error
                             && componentModel.Status != ComponentTransferFilesStatus.ComponentDeleted
                             && componentModel.Status != ComponentTransferFilesStatus.AlreadyProccesed)
                        {
                            //Component ready to be processed, component still hasn't been processed.
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when no server view model reports files in process, including when there are no
        /// servers.
        /// </summary>
        private bool AreAllFilesUploaded()
        {
            for (int i = 0; i < this.UploadingFiles.Count; i++)
            {
                if (this.UploadingFiles[i].HasFilesInProcess())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
