/*
 * Tracks one component's files through two stages, upload and then server-side processing, and
 * reports combined progress and status for them. Files enter a FIFO upload queue through
 * EnqueueRange and leave it in size-bounded batches (DequeueRange) or one at a time
 * (DequeueFilesToUpload). They then move into a map of files in processing through
 * InsertIntoProcessQueue or FinishUpload, or go straight there through EnqueueDownloadRange.
 * UpdateProcessStatuses removes settled entries from that map and may move Status to Error or
 * AllfilesProcessed. Cancellation either flags queued items, which the dequeue methods then drop,
 * or records paths that IsFileCanceled checks.
 */
namespace FENROBEX.Client.Infrastructers.Data.Upload
{
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Enums.Upload;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class to hold all data within a component relevant for upload 
    /// </summary>
    public class ComponentFileQueue
    {
        /// <summary>
        /// The chunk size of files to upload per request to the server.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 50 * 1024;
        /// <summary>
        /// Shared lock for the upload queue, the processing map and the canceled path set, taken by
        /// the enqueue, dequeue, cancel and status-update methods.
        /// </summary>
        private object _lock;

        /// <summary>
        /// Paths passed to CancelUploadFile that were not in the upload queue at the time, for
        /// example a file already dequeued; IsFileCanceled reads them and
        /// RemoveFromCanceledFilesList prunes them.
        /// </summary>
        private HashSet<string> _canceledTasks;
        /// <summary>
        /// Canceled entries stay here, flagged by IsCanceledByUser, until a dequeue call discards
        /// them.
        /// </summary>
        private Queue<FileUploadDownloadStatus> _filesToUpload;
        /// <summary>
        /// Keyed by FileName, not full path, so a later entry with the same file name replaces the
        /// earlier one.
        /// </summary>
        private Dictionary<string, FileUploadDownloadStatus> _processedFilesMap;
        
        /// <summary>
        /// Once CancelAll sets this, IsFileCanceled reports every file as canceled.
        /// </summary>
        private bool _isAllCanceled;
        /// <summary>
        /// Incremented once per item by EnqueueRange and EnqueueDownloadRange, including name
        /// duplicates; it is the denominator of ProcessProgress.
        /// </summary>
        private int _fileCount;
        /// <summary>
        /// Set by UpdateProcessStatuses when any file is FinishedToProcess; while true, that method
        /// does not move Status to Error or AllfilesProcessed. The Status setter and CancelAll
        /// clear it.
        /// </summary>
        private bool _hasAtLeastOneSuccessfullFinishedFile;
        /// <summary>
        /// The item last handed out by DequeueFilesToUpload, possibly null. CancelAll flags it
        /// separately because it has already left the queue.
        /// </summary>
        private FileUploadDownloadStatus _currentUploadedStatus;
        /// <summary>
        /// The processing outcomes counted as failures by UpdateProcessStatuses; the static
        /// constructor fills it once.
        /// </summary>
        private static HashSet<FileStatus> _processedErrorStates;

        static ComponentFileQueue() 
        {
            _processedErrorStates = new HashSet<FileStatus>();
            _processedErrorStates.Add(FileStatus.Error);
            _processedErrorStates.Add(FileStatus.FailedToParse);
            _processedErrorStates.Add(FileStatus.FailedToStore);
            _processedErrorStates.Add(FileStatus.FileWasRemoved); 
        }

        public ComponentFileQueue(Guid componentID, ServerCompositeKey key)
        {
            _filesToUpload = new Queue<FileUploadDownloadStatus>();
            ComponentID = componentID;
            IsInUpload = false;
            _lock = new object();
            this.ServerKey = key;
            _canceledTasks = new HashSet<string>();
            _processedFilesMap = new Dictionary<string, FileUploadDownloadStatus>();   
            // A new queue starts in UploadAndProcess.
            this.Status = ComponentTransferFilesStatus.UploadAndProcess;
        }

        public IEnumerable<string> FileAndFolders { get; set; }

        /// <summary>
        /// Gets the files to upload enumarable .
        /// </summary>
        public IEnumerable<FileUploadDownloadStatus> FilesToUpload { get { return _filesToUpload; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently within upload.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is in upload; otherwise, <c>false</c>.
        /// </value>
        public bool IsInUpload { get; set; }

        /// <summary>
        /// Gets the component ID.
        /// </summary>
        /// <value>
        /// The component ID.
        /// </value>
        public Guid ComponentID { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has files to process.
        /// </summary>
        public bool HasFilesToProcess
        {
            // True while any file is in processing, including files added by EnqueueDownloadRange
            // that were never uploaded.
            get { return _processedFilesMap.Count > 0; }
        }
        /// <summary>
        /// Gets a value indicating whether this instance has files to upload.
        /// </summary>
        public bool HasFilesToUpload
        {
            get 
            {
                return _filesToUpload.Count > 0;
            }
        }

        /// <summary>
        /// Not changed here except for the reset in ClearUploadFiles; it feeds the upload share of
        /// ProcessProgress.
        /// </summary>
        public int JustUploadedFilesCount { get; set; }
        /// <summary>
        /// Incremented by FinishedProcess; it is reset to zero when every remaining processed file
        /// is ProcessedAlready.
        /// </summary>
        public int JustProcessedFilesCount { get; set; }

        private ComponentTransferFilesStatus _status;

        public ComponentTransferFilesStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                // A terminal status clears the success flag, so a later UpdateProcessStatuses can
                // judge the component again without a stale success blocking it.
                if (_status == ComponentTransferFilesStatus.Finished ||
                    _status == ComponentTransferFilesStatus.Canceled ||
                    _status == ComponentTransferFilesStatus.ComponentDeleted ||
                    _status == ComponentTransferFilesStatus.AlreadyProccesed ||
                    _status == ComponentTransferFilesStatus.Error)
                {
                    _hasAtLeastOneSuccessfullFinishedFile = false;
                }
            }
        }

        private int _proccesedFiles;
        /// <summary>
        /// Progress on a 0–50 scale: upload gives up to 10 and processing up to 40. For example,
        /// with 20 files, 5 uploaded, 4 processed and both collections non-empty, the result is 2.5
        /// + 8 = 10.5.
        /// </summary>
        public double ProcessProgress
        {
            get
            {
                // Guards the divisions below against a zero file count.
                if (_fileCount == 0)
                {
                    return 0;
                }

                double toRetrun = 0;
                if (_filesToUpload.Count > 0)
                {
                    // Divides by the total file count, so the upload share stays within 10.
                    toRetrun = Math.Round(10 * this.JustUploadedFilesCount / ((double)_fileCount), 2);
                }
                else 
                {
                    // With the upload queue empty, the upload share counts as complete.
                    toRetrun = 10;
                }

                if (_processedFilesMap.Count > 0)
                {
                    // During CalculateHistoricalData the value is pinned at 50, whatever the
                    // counts.
                    if (this.Status == ComponentTransferFilesStatus.CalculateHistoricalData)
                    {
                        toRetrun = 50;
                    }
                    else
                    {
                        toRetrun += Math.Round(40 * this.JustProcessedFilesCount / ((double)_fileCount), 2);
                    }
                }
                else
                {
                    // With nothing in processing, the full processing share is added. For example,
                    // 2.5 becomes 42.5.
                    return toRetrun + 40;
                }

                return toRetrun;
            }

        }

        public double OverallProcess { get; set; }

        /// <summary>
        /// Dequeues a range of files to upload.
        /// </summary>
        public IEnumerable<FileUploadDownloadStatus> DequeueRange()
        {
            // Takes files until their combined size reaches FILE_CHUNK_SIZE (51200 bytes) or the
            // queue empties. For sizes 30000, 30000 and 10000, the first two are returned (60000 ≥
            // 51200) and the third stays queued. A single oversized file comes back alone.
            // Canceled items are discarded without adding to the size, so the result can be empty.
            List<FileUploadDownloadStatus> filesToUpload = new List<FileUploadDownloadStatus>();
            lock (_lock)
            {
                long totalSize = 0;
                do
                {
                    if (_filesToUpload.Count > 0)
                    {
                        FileUploadDownloadStatus toUpload = _filesToUpload.Dequeue();
                        if (!toUpload.IsCanceledByUser)
                        {
                            totalSize += toUpload.Size;
                            filesToUpload.Add(toUpload);
                        }
                    }
                }
                while (totalSize < FILE_CHUNK_SIZE && _filesToUpload.Count > 0);
            }

            return filesToUpload;
        }


        /// <summary>
        /// Discards canceled items until it finds one that is not canceled. It returns null if the
        /// queue is empty or held only canceled items, and records the result for CancelAll.
        /// </summary>
        public FileUploadDownloadStatus DequeueFilesToUpload() 
        {
            FileUploadDownloadStatus toReturn = null;
            lock (_lock)
            {                
                if (_filesToUpload.Count > 0)
                {
                    do
                    { 
                        toReturn =  _filesToUpload.Dequeue(); 
                    }
                    while (toReturn.IsCanceledByUser && _filesToUpload.Count > 0);

                    if (toReturn.IsCanceledByUser)
                    {
                        toReturn = null;
                    }
                }
            }
            _currentUploadedStatus = toReturn;
            return toReturn;
        }

        public void EnqueueRange(IEnumerable<FileUploadDownloadStatus> items)
        {
            lock (_lock)
            {
                foreach (FileUploadDownloadStatus item in items)
                {
                    _filesToUpload.Enqueue(item);
                    _fileCount++;
                }
            }
        }

        /// <summary>
        /// Adds files straight to the processing map, bypassing the upload queue, but still counts
        /// them toward ProcessProgress.
        /// </summary>
        public void EnqueueDownloadRange(IEnumerable<FileUploadDownloadStatus> items)
        {
            lock (_lock)
            {
                foreach (FileUploadDownloadStatus item in items)
                {
                    _processedFilesMap[item.FileName] = item;
                    _fileCount++;
                }
            }
        }

        public ServerCompositeKey ServerKey { get; private set;}

        /// <summary>
        /// Gets a value indicating whether [all is canceled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [all is canceled]; otherwise, <c>false</c>.
        /// </value>
        public bool AllIsCanceled
        {
            get { return _isAllCanceled; }
        }

        /// <summary>
        /// Cancles all current uploads.
        /// </summary>
        public IEnumerable<FileUploadDownloadStatus> CancelAll(bool onDeleteComponent = false)
        {
            // The flag is set before the lock, so IsFileCanceled sees it at once. The current
            // upload, every queued item and every processing item are marked
            // ComponentRemovedFromServer when onDeleteComponent is true, and Canceled otherwise.
            // They are returned to the caller, and then both collections are emptied.
            _isAllCanceled = true;
            List<FileUploadDownloadStatus> canceledFiles = new List<FileUploadDownloadStatus>();

            lock (_lock)
            {
                FileStatus status = onDeleteComponent ? FileStatus.ComponentRemovedFromServer : FileStatus.Canceled;
                if (_currentUploadedStatus != null) 
                {
                    _currentUploadedStatus.IsCanceledByUser = true;
                    _currentUploadedStatus.Status = status;                   
                    canceledFiles.Add(_currentUploadedStatus);
                }
                
                _hasAtLeastOneSuccessfullFinishedFile = false;
                foreach (FileUploadDownloadStatus item in this._filesToUpload) 
                {
                    item.IsCanceledByUser = true;
                    item.Status = status;
                }
                canceledFiles.AddRange(this._filesToUpload);

                foreach (FileUploadDownloadStatus item in this._processedFilesMap.Values) 
                {
                    item.IsCanceledByUser = true;
                    item.Status = status;
                }
                canceledFiles.AddRange(this._processedFilesMap.Values);

                _filesToUpload.Clear();
                _processedFilesMap.Clear();
            }

            return canceledFiles;
        }
    

        /// <summary>
        /// A queued match, compared by full path, is flagged so that dequeueing skips it. With no
        /// queued match, the path goes into the canceled set, where only IsFileCanceled sees it.
        /// </summary>
        public void CancelUploadFile(string path)
        {
            bool wasFound = false;
            lock (_lock)
            {
                foreach (FileUploadDownloadStatus item in _filesToUpload)
                {
                    if (item.FilePath == path)
                    {
                        item.IsCanceledByUser = true;
                        wasFound = true;
                        break;
                    }
                }
                if (!wasFound && !_canceledTasks.Contains(path))
                {
                    _canceledTasks.Add(path);
                }
            }
        }

        /// <summary>
        /// Does not read the item's own IsCanceledByUser flag; only CancelAll or the recorded path
        /// set make this true.
        /// </summary>
        public bool IsFileCanceled(FileUploadDownloadStatus fileToDownload)
        {
            if (_isAllCanceled)
            {
                return true;
            }
            return _canceledTasks.Contains(fileToDownload.FilePath);
        }

        public void RemoveFromCanceledFilesList(FileUploadDownloadStatus file)
        {
            _canceledTasks.Remove(file.FilePath);
        }

        /// <summary>
        /// Moves one uploaded file into processing with status Proccessing and Progress NaN,
        /// replacing any entry with the same file name.
        /// </summary>
        public void InsertIntoProcessQueue(FileUploadDownloadStatus file)
        {
            lock (_lock)
            {
                file.Status = FileStatus.Proccessing;
                _processedFilesMap[file.FileName] = file;
                file.Progress = double.NaN;
            }
        }

        /// <summary>
        /// The verdict of the scan in UpdateProcessStatuses; Other leaves Status unchanged.
        /// </summary>
        private enum UpdatedParsedQueueStatus
        {
            Error,
            AlreadyParsed,
            Other
        }

        private static bool IsProccesedErrorState(FileStatus status)
        {
            return _processedErrorStates.Contains(status);
        }

        /// <summary>
        /// Counts outcomes in the processing map before removing the reported files, so the verdict
        /// reflects the map as it stood on entry. For example, three entries that are all
        /// FailedToParse give Error; all ProcessedAlready gives AlreadyParsed. An empty map gives
        /// Error, because 0 equals Count.
        /// </summary>
        public void UpdateProcessStatuses(IEnumerable<FileUploadDownloadStatus> fileProcessStatuses)
        {
            lock (_lock)
            {

                int errorStatusChanged = 0;

                int alreadyProccesedCount = 0;
                int wasFoundProccessed = 0;

                foreach (FileUploadDownloadStatus file in _processedFilesMap.Values)
                {
                    if (IsProccesedErrorState(file.Status))
                    {
                        errorStatusChanged++;
                    }

                    else if (file.Status == FileStatus.FinishedToProcess)
                    {
                        wasFoundProccessed++;
                    }
                    else if (file.Status == FileStatus.ProcessedAlready)
                    {
                        alreadyProccesedCount++;
                    }
                }

                if (wasFoundProccessed > 0)
                {
                    _hasAtLeastOneSuccessfullFinishedFile = true;
                }

                UpdatedParsedQueueStatus updatedParsedStatus = UpdatedParsedQueueStatus.Other;
                if (errorStatusChanged == _processedFilesMap.Count)
                {
                    updatedParsedStatus = UpdatedParsedQueueStatus.Error;
                }
                else if (alreadyProccesedCount == _processedFilesMap.Count)
                {
                    updatedParsedStatus = UpdatedParsedQueueStatus.AlreadyParsed;
                    JustProcessedFilesCount = 0;
                }
                // Removal happens after counting but before the early return, so settled files
                // leave the map even when Status does not change.
                this.ClearOutFiles(fileProcessStatuses);
                if (updatedParsedStatus == UpdatedParsedQueueStatus.Other)
                {
                    return;
                }

                // Status changes only when it is neither Canceled nor CalculateHistoricalData, no
                // file has finished successfully, and nothing is left to upload; AlreadyParsed
                // maps to AllfilesProcessed.
                if (Status != ComponentTransferFilesStatus.Canceled &&
                    this.Status != ComponentTransferFilesStatus.CalculateHistoricalData &&
                    !_hasAtLeastOneSuccessfullFinishedFile && _filesToUpload.Count == 0)
                {
                    this.Status = (updatedParsedStatus == UpdatedParsedQueueStatus.Error) ? ComponentTransferFilesStatus.Error : ComponentTransferFilesStatus.AllfilesProcessed;
                }

            }
        }

        public void ClearUploadFiles()
        {
            this._filesToUpload.Clear();
            this.JustUploadedFilesCount = 0;
        }

        /// <summary>
        /// Matches by FileName. It removes files that reached 100% progress or any listed terminal
        /// status, which also includes Canceled and FailToDownload even though the scan does not
        /// count those as errors.
        /// </summary>
        private void ClearOutFiles(IEnumerable<FileUploadDownloadStatus> fileProcessStatuses)
        {
            foreach (FileUploadDownloadStatus file in fileProcessStatuses)
            {
                if (file.Progress >= 100 ||
                  file.Status == FileStatus.Error ||
                  file.Status == FileStatus.Canceled ||
                  file.Status == FileStatus.FailedToParse ||
                  file.Status == FileStatus.FailedToStore ||
                  file.Status == FileStatus.FileWasRemoved ||
                  file.Status == FileStatus.FailToDownload || 
                  file.Status == FileStatus.ProcessedAlready)
                {
                    _processedFilesMap.Remove(file.FileName);
                }
            }
        }

        /// <summary>
        /// Returns true only when every mapped file is in one of the four listed failure statuses;
        /// an empty map gives true. A FinishedToProcess file makes it false and also sets the
        /// success flag, and the scan continues past it; any other status makes it false and stops
        /// the scan at once.
        /// </summary>
        private bool TestFilesForErrorState()
        {
            bool toReturn = true;
            foreach (FileUploadDownloadStatus file in _processedFilesMap.Values)
            {
                if (file.Status == FileStatus.FinishedToProcess)
                {
                    _hasAtLeastOneSuccessfullFinishedFile = true;
                    toReturn = false;
                }
                else if (file.Status != FileStatus.Error && file.Status != FileStatus.FailedToParse && file.Status != FileStatus.FailedToStore && file.Status != FileStatus.FileWasRemoved)
                {
                    toReturn = false;
                    break;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Moves every remaining queued item, including ones flagged as canceled, into processing
        /// as Proccessing with Progress NaN, and returns them.
        /// </summary>
        public IEnumerable<FileUploadDownloadStatus> FinishUpload()
        {
            List<FileUploadDownloadStatus> files = new List<FileUploadDownloadStatus>();
            foreach (FileUploadDownloadStatus file in _filesToUpload)
            {
                file.Status = FileStatus.Proccessing;
                file.Progress = double.NaN;
                _processedFilesMap[file.FileName] = file;
                files.Add(file);
            }
            _filesToUpload.Clear();
            return files;
        }

        /// <summary>
        /// Gets the files in process.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FileUploadDownloadStatus> GetFilesInProcess()
        {
            // Returns a copy taken under the lock, so the caller can enumerate it while the map
            // keeps changing.
            List<FileUploadDownloadStatus> toReturn = new List<FileUploadDownloadStatus>();
            lock (_lock)
            {
                toReturn.AddRange(_processedFilesMap.Values);
            }
            
            return toReturn;
        }

        public bool WaitingForResponse { get; set; }        

        public void FinishedProcess(FileUploadDownloadStatus currentStatus)
        {
            // Advances the processing share of ProcessProgress.
            JustProcessedFilesCount++;
        }
    }

}
