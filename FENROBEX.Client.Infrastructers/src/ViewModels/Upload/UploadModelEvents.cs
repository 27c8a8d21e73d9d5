/*
 * Shows upload and download progress as a three-level tree: a server node holds component nodes,
 * and each component node holds file nodes. Status updates come in as UploadStatusArgs, which
 * carry either a batch of per-file statuses or a component's progress and status. Each node keeps
 * a dictionary that mirrors its Children, so a repeated file path or component ID updates the
 * existing node instead of adding another. Each node captures Dispatcher.CurrentDispatcher when it
 * is constructed, and the thread-safe paths run their map reads and tree changes through that
 * dispatcher, with bulk changes to Children bracketed by the manager's IsUpdatesLocked flag.
 */
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Events.UploadFilesEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.CommonTree;
using FENROBEX.Client.Infrastructers.ViewModels.Upload;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.Data;
using System.Windows.Threading;
using System.Xml.Linq;
using Component = FENROBEX.Client.Infrastructers.Data.Component;

namespace FENROBEX.Client.Infrastructers.ViewModels.Upload
{
    /// <summary>
    /// Component node: groups the file nodes of one component under a server node and tracks the
    /// component's overall progress and transfer status.
    /// </summary>
    public class UploadFilesComponentViewModel : CommonTreeItemViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Progress is a dependency property, so it can be read and written only on the thread that
        /// owns this object; the thread-safe update path sets it through _dispatcher for that
        /// reason.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(UploadFilesComponentViewModel), new PropertyMetadata(0.0));
        /// <summary>
        /// File nodes keyed by FilePath; every insert here is paired with adding the same view
        /// model to Children, and ClearProcessedFiles removes from both.
        /// </summary>
        private Dictionary<string, UploadFileViewModel> _filesMap;
        /// <summary>
        /// Dispatcher of the thread that created this node; UpdateUploadStatusesThreadSafe runs its
        /// map reads and tree changes through it.
        /// </summary>
        private Dispatcher _dispatcher;
        private UploadManagerViewModel _manager;

        public UploadFilesComponentViewModel(string componentName, Guid id, UploadManagerViewModel manager)
            : base(componentName)
        {
            _filesMap = new Dictionary<string, UploadFileViewModel>();
            _dispatcher = Dispatcher.CurrentDispatcher;
            _manager = manager;
            IsExpanded = true;
            this.ID = id;
        }

        public Guid ID { get; private set; }

        /// <summary>
        /// Updates or add new file status.
        /// </summary>
        /// <param name="fileStatus"></param>
        public void AddUpdateFileStatus(FileUploadDownloadStatus fileStatus)
        {
            // Runs on the calling thread with no dispatching, so the caller has to be on the
            // owning thread already, because this changes Children and dependency properties.
            try
            {
                UploadFileViewModel fileViewModel;
                // An unseen path becomes a new child; a known path only gets Progress and Status
                // updated, so the same path never appears twice.
                if (!_filesMap.TryGetValue(fileStatus.FilePath, out fileViewModel))
                {
                    //create a new view model.
                    var file = new UploadFileViewModel(fileStatus);
                    Children.Add(file);
                    _filesMap[fileStatus.FilePath] = file;
                }
                else
                {
                    //update existing file status.
                    fileViewModel.Update(fileStatus);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Look on all files statuses and check if there are files in process.
        /// </summary>
        /// <returns></returns>
        public bool HasFilesInProcess()
        {
            // Only the waiting, transferring and processing states count as in process. Error,
            // failed and removed files do not keep a transfer open, and an empty map returns false.
            foreach (var fileViewModel in _filesMap.Values)
            {
                if (fileViewModel.Status == FileStatus.Waiting ||
                    fileViewModel.Status == FileStatus.Uploading ||
                    fileViewModel.Status == FileStatus.Downloading ||
                    fileViewModel.Status == FileStatus.Proccessing ||
                    fileViewModel.Status == FileStatus.WaitingForProcess ||
                    fileViewModel.Status == FileStatus.WaitingForDownload)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Setting Status raises PropertyChanged even when the value is unchanged, which is why the
        /// update methods compare before assigning.
        /// </summary>
        public ComponentTransferFilesStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Status"));
                }
            }
        }

        /// <summary>
        /// Set to true when the thread-safe path appends new file nodes; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool IsLastAdded { get; set; }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Applies the same per-file logic as AddUpdateFileStatus to a whole batch and also handles
        /// the component-status case; it runs on the caller's thread, unlike
        /// UpdateUploadStatusesThreadSafe.
        /// </summary>
        internal void UpdateUploadFilesStatus(UploadStatusArgs uploadFilesArgs)
        {
            try
            {
                if (uploadFilesArgs is UploadFileStatusArg)
                {
                    foreach (var fileUpld in (uploadFilesArgs as UploadFileStatusArg).FileStatuses)
                    {
                        UploadFileViewModel fileViewModel;
                        if (!_filesMap.TryGetValue(fileUpld.FilePath, out fileViewModel))
                        {
                            //create a new view model.
                            var file = new UploadFileViewModel(fileUpld);
                            Children.Add(file);
                            _filesMap[fileUpld.FilePath] = file;
                        }
                        else
                        {
                            //update existing file status.
                            fileViewModel.Update(fileUpld);
                        }
                    }

                }
                else if (uploadFilesArgs is ProceesComponentStatus)
                {
                    var comStatusArg = uploadFilesArgs as ProceesComponentStatus;
                    // Values are compared first so that unchanged ones do not trigger property
                    // notifications.
                    if (this.Progress != comStatusArg.Progress)
                    {
                        this.Progress = comStatusArg.Progress;
                    }
                    if (this.Status != comStatusArg.Status)
                    {
                        this.Status = comStatusArg.Status;
                        // Deletion is acted on only when the status also changed; every file node
                        // is then marked FileWasRemoved, but unlike the thread-safe path, Status
                        // keeps the value sent in the argument.
                        if (comStatusArg.IsComponentDeleted)
                        {
                            foreach (var file in _filesMap.Values)
                            {
                                file.Status = FileStatus.FileWasRemoved;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Keeps file nodes that are still waiting, transferring or processing, and those that
        /// failed, were removed or have processing disabled; a node with any other status is
        /// dropped from both Children and _filesMap.
        /// </summary>
        internal void ClearProcessedFiles()
        {
            try
            {
                // The flag is held for the whole removal; the return below still passes through
                // finally, so the flag is cleared both on success and on an exception.
                _manager.IsUpdatesLocked = true;
                var filesForDelete = new List<UploadFileViewModel>();
                // Candidates are collected first and removed afterwards in one RemoveRange, so the
                // loop never walks Children while it shrinks.
                for (int j = 0; j < Children.Count; j++)
                {
                    var file = Children[j] as UploadFileViewModel;
                    if (file != null &&
                        file.Status != FileStatus.Waiting &&
                        file.Status != FileStatus.Proccessing &&
                        file.Status != FileStatus.Uploading &&
                        file.Status != FileStatus.Error &&
                        file.Status != FileStatus.FailedToParse &&
                        file.Status != FileStatus.FailedToStore &&
                        file.Status != FileStatus.FailedToUpload &&
                        file.Status != FileStatus.FileWasRemoved &&
                        file.Status!= FileStatus.WaitingForDownload &&
                        file.Status!= FileStatus.Downloading&&
                        file.Status!= FileStatus.WaitingForProcess&&
                        file.Status!= FileStatus.FailToDownload&&
                        file.Status != FileStatus.ProcessDisabled)
                    {
                        filesForDelete.Add(file);
                    }
                }
                Children.RemoveRange(filesForDelete);
                foreach (var file in filesForDelete)
                {
                    // Keeps _filesMap in step with Children; without this, a later status for the
                    // same path would update a node that is no longer shown.
                    _filesMap.Remove(file.FilePath);
                }
                return;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                _manager.IsUpdatesLocked = false;
            }
        }

        private ComponentTransferFilesStatus _status;

        /// <summary>
        /// Can be called from any thread and works in two phases: it first sorts the incoming file
        /// statuses into new and existing paths by asking the dispatcher thread, then applies all
        /// changes in one dispatched call at Background priority.
        /// </summary>
        internal void UpdateUploadStatusesThreadSafe(UploadStatusArgs uploadFilesArgs)
        {
            try
            {
                if (uploadFilesArgs is UploadFileStatusArg)
                {
                    var filesArg = uploadFilesArgs as UploadFileStatusArg;
                    // Example: a batch with path A (already mapped) and path B (unseen) ends with
                    // existingFiled = [A] and newFiles = [B]; B gets a new node and A's node is
                    // updated.
                    List<FileUploadDownloadStatus> existingFiled = new List<FileUploadDownloadStatus>();
                    List<FileUploadDownloadStatus> newFiles = new List<FileUploadDownloadStatus>();
                    foreach (var fileUpld in filesArg.FileStatuses)
                    {
                        // This read of _filesMap is marshalled to the UI thread. A path can still
                        // be added between this check and the dispatched work, so the UI-side code
                        // writes with the indexer instead of Add and rechecks with TryGetValue.
                        if ((bool)_dispatcher.Invoke(new Func<bool>(() => _filesMap.ContainsKey(fileUpld.FilePath))))
                        {
                            existingFiled.Add(fileUpld);
                        }
                        else
                        {
                            newFiles.Add(fileUpld);
                        }
                    }

                    // Both lists are empty only when FileStatuses itself was empty, so no dispatch
                    // is made for an empty batch.
                    if (newFiles.Count == 0 && existingFiled.Count == 0)
                    {
                        return;
                    }
                    // The two lists are passed as the delegate's arguments in the order newFiles,
                    // existingFiled, matching the parameters nStsList and oldStatuses.
                    _dispatcher.Invoke(new Action<List<FileUploadDownloadStatus>, List<FileUploadDownloadStatus>>((nStsList, oldStatuses) =>
                    {
                        try
                        {


                            // New nodes are gathered and mapped first, then added to Children with
                            // a single AddRange instead of one Add per file.
                            List<UploadFileViewModel> fileViewmodelList = new List<UploadFileViewModel>();
                            //first create new files
                            foreach (var fileUpld in nStsList)
                            {
                                //create a new view model.
                                var file = new UploadFileViewModel(fileUpld);
                                fileViewmodelList.Add(file);
                                _filesMap[fileUpld.FilePath] = file;
                            }
                            if (fileViewmodelList.Count > 0)
                            {
                                try
                                {


                                    // IsUpdatesLocked is raised only around the AddRange and is
                                    // cleared in finally even if adding fails.
                                    _manager.IsUpdatesLocked = true;
                                    Children.AddRange(fileViewmodelList);
                                    this.IsLastAdded = true;
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex);
                                }
                                finally
                                {
                                    _manager.IsUpdatesLocked = false;
                                }
                            }

                            //second update existing files
                            foreach (var fileUpld in oldStatuses)
                            {
                                UploadFileViewModel fileViewModel;
                                if (_filesMap.TryGetValue(fileUpld.FilePath, out fileViewModel))
                                {
                                    fileViewModel.Update(fileUpld);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }

                    }), DispatcherPriority.Background, new object[] { newFiles, existingFiled });
                }
                else if (uploadFilesArgs is ProceesComponentStatus)
                {
                    // Component status changes are applied on the dispatcher thread, because
                    // Progress is a dependency property owned by that thread.
                    _dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            var comStatusArg = uploadFilesArgs as ProceesComponentStatus;
                            if (this.Progress != comStatusArg.Progress)
                            {
                                this.Progress = comStatusArg.Progress;
                            }
                            if (this.Status != comStatusArg.Status)
                            {
                                this.Status = comStatusArg.Status;

                                // When the component is reported deleted, Status is overwritten
                                // with ComponentDeleted after the assignment above, so the node
                                // ends in ComponentDeleted whatever status was sent, and every
                                // file node is marked FileWasRemoved.
                                if (comStatusArg.IsComponentDeleted)
                                {
                                    this.Status = ComponentTransferFilesStatus.ComponentDeleted;
                                    foreach (var file in _filesMap.Values)
                                    {
                                        file.Status = FileStatus.FileWasRemoved;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }

                    }), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Server node: holds one component node per component ID, kept sorted by display name, and
    /// passes HasFilesInProcess and ClearProcessedFiles down to its components.
    /// </summary>
    public class UploadFilesServerViewModel : CommonTreeItemViewModel
    {
        private Dictionary<Guid, UploadFilesComponentViewModel> _componentsMap;
        private IDataService _dataservice;
        private Server _server;
        private Dispatcher _dispatcher;
        private UploadManagerViewModel _manager;

        /// <summary>
        /// The server record is fetched from the data service once, here; GetComponentOrCreateNew
        /// later checks the login state on that record, not the State property.
        /// </summary>
        public UploadFilesServerViewModel(ServerCompositeKey key, string serverName,
            ConnectionState state, IDataService dataservice, UploadManagerViewModel manager)
            : base(serverName)
        {
            this.ServerKey = key;
            this.State = state;
            _componentsMap = new Dictionary<Guid, UploadFilesComponentViewModel>();
            _dataservice = dataservice;
            var serverData = _dataservice.GetServer(key);
            _server = serverData.RootServer;
            _dispatcher = Dispatcher.CurrentDispatcher;
            _manager = manager;
            IsExpanded = true;
        }

        /// <summary>
        /// Returns true with the node when the server is logged in and the component is either
        /// already mapped or known to the server; returns false with null when the server is not
        /// logged in or does not know the ID.
        /// </summary>
        public bool GetComponentOrCreateNew(Guid compID, out UploadFilesComponentViewModel component)
        {
            component = null;
            if (_server.ConnectionState == ConnectionState.LoggedIn)
            {
                if (!_componentsMap.TryGetValue(compID, out component))
                {
                    Component serverComponent;
                    if (_server.TryGetComponent(compID, out serverComponent))
                    {


                        // Invoke blocks until the node has been created on the dispatcher thread,
                        // so the map lookup after it sees the new entry.
                        _dispatcher.Invoke(new Action<Component>(c =>
                        {
                            try
                            {
                                var comViewModel = new UploadFilesComponentViewModel(c.GetVirtualName(), c.ID, _manager);

                                // Children is rebuilt rather than inserted into: the current nodes
                                // are copied, the new one is added, the list is sorted by
                                // DisplayName, and Children is cleared and refilled. Example:
                                // existing B and D plus a new C come back as B, C, D.
                                var childrens = new List<CommonTreeItemViewModel>(Children);
                                childrens.Add(comViewModel);
                                childrens = childrens.OrderBy(p => p.DisplayName).ToList();
                                Children.Clear();

                                Children.AddRange(childrens);
                                _componentsMap[c.ID] = comViewModel;
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }

                        }), serverComponent);

                        component = _componentsMap[compID];
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public ServerCompositeKey ServerKey { get; private set; }

        public ConnectionState State { get; set; }

        /// <summary>
        /// Returns true as soon as any component node reports a file in process, and false for a
        /// server with no component nodes.
        /// </summary>
        public bool HasFilesInProcess()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                var componentModel = Children[i] as UploadFilesComponentViewModel;
                if (componentModel != null && componentModel.HasFilesInProcess())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each component first drops its finished file nodes; the component itself is then removed
        /// only if its status is Finished, Canceled or AlreadyProccesed.
        /// </summary>
        internal void ClearProcessedFiles()
        {
            try
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    var componentModel = Children[i] as UploadFilesComponentViewModel;
                    if (componentModel != null)
                    {
                        componentModel.ClearProcessedFiles();
                        if (componentModel.Status == ComponentTransferFilesStatus.Finished ||
                            componentModel.Status == ComponentTransferFilesStatus.Canceled||
                            componentModel.Status== ComponentTransferFilesStatus.AlreadyProccesed)
                        {
                            Children.RemoveAt(i);
                            _componentsMap.Remove(componentModel.ID);
                            // Steps back after RemoveAt so that the node shifted into index i is
                            // not skipped. Example: with [A, B] and A removed at i = 0, i becomes
                            // -1, the loop increments it to 0, and B is checked.
                            i--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }

    /// <summary>
    /// File node: shows one file's name, progress, status and status description, with the server
    /// key, component ID and path copied from the status that created it.
    /// </summary>
    public class UploadFileViewModel : CommonTreeItemViewModel
    {
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(UploadFileViewModel), new PropertyMetadata(0.0));
        /// <summary>
        /// New file nodes default to Waiting until a status is assigned; StatusDescription defaults
        /// to an empty string and is not set anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(FileStatus), typeof(UploadFileViewModel), new PropertyMetadata(FileStatus.Waiting));

        public static readonly DependencyProperty StatusDescriptionProperty = DependencyProperty.Register("StatusDescription", typeof(string), typeof(UploadFileViewModel), new PropertyMetadata(""));

        public UploadFileViewModel(FileUploadDownloadStatus fileStatus)
            : base(fileStatus.FileName)
        {
            ServerKey = fileStatus.ServerID;
            ComponentID = fileStatus.ComponentID;
            FilePath = fileStatus.FilePath;
            Status = fileStatus.Status;
            IsExpanded = true;
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public FileStatus Status
        {
            get { return (FileStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public string StatusDescription
        {
            get { return (string)GetValue(StatusDescriptionProperty); }
            set { SetValue(StatusDescriptionProperty, value); }
        }

        public ServerCompositeKey ServerKey { get; set; }
        public Guid ComponentID { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// Applies the update only when progress or status differs from the current values, and
        /// then sets both together.
        /// </summary>
        internal void Update(FileUploadDownloadStatus fileStatus)
        {
            if (this.Progress != fileStatus.Progress || this.Status != fileStatus.Status)
            {
                // A NaN progress is stored as 0. Example: Progress NaN with Status Uploading
                // leaves Progress 0 and Status Uploading. Because NaN never compares equal, an
                // update carrying NaN always passes the check above.
                if (!double.IsNaN(fileStatus.Progress))
                {
                    Progress = fileStatus.Progress;
                }
                else
                {
                    Progress = 0;
                }
                this.Status = fileStatus.Status;
            }
        }
    }

}
