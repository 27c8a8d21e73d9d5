using System;
using System.Threading.Tasks;
using FENROBEX.Service;
using System.IO;
using System.Collections.Generic;
using FENROBEX.AddOn.HostView.Converter;
using FENROBEX.PQZxml;
using FENROBEX.PQZBinary;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Compression;
using FENROBEX.Data.FileProcess;
using System.Diagnostics;
using FENROBEX.Server.Components;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Data;
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Server.DataBase.Data;
using System.Linq;
using FENROBEX.Server.Common.GlobalConfigurations;
using System.Collections.Concurrent;
using FENROBEX.Data.File;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using System.Threading;
using System.Security.Cryptography;
using FENROBEX.PQZIP;
using TelroLor;

namespace FENROBEX.Server.Managers.FileProcess
{
    /// <summary>
    /// A singleton service whose only registered operation is the periodic file scan. All per-file
    /// state lives on the FENROBEXPhysicalComponent objects, not on this class, so one instance
    /// serves every component.
    /// </summary>
    public class FENROBEXFileProcessManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// Operation id passed to AddOperation in the constructor and to RunOperation in OnStart;
        /// the int cast is how the base service keys its operations.
        /// </summary>
        private enum FENROBEXFileProcessManagerOperation
        {
            ProcessFile,
        }

        /// <summary>
        /// HandelPushErrors re-enqueues a failed upload while the item's ProcessAttempts is below
        /// 10. Once the count reaches 10, the item is finished as failed, which moves its file to
        /// the bad-files folder.
        /// </summary>
        private const int MAX_PUSH_ATTEMPTS_NUMBER = 10;
        /// <summary>
        /// 200 * 1024 = 204800 bytes. A file of exactly 204800 bytes is zipped and sent in one
        /// request. A file of 204801 bytes or more is read and sent in 204800-byte chunks, and each
        /// chunk is compressed on its own.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 200 * 1024; //file size to start send file by chunks: 200k bytes
        /// <summary>
        /// HandleFinishFile re-queues a failed file only while ProcessAttempts is below 1. A file
        /// that fails with 0 attempts is retried once, and a second failure sends it to the
        /// bad-files folder.
        /// </summary>
        private const int MAX_ATTEMPTS_NUMBER = 1; //1 round of attemts to process file
        /// <summary>
        /// The extension constants include the leading dot because they are compared with
        /// FileInfo.Extension, which contains it. The callers lower-case the extension first, so
        /// ".DAT" also matches.
        /// </summary>
        private const string COMTRADE_DATA_EXTENSION = ".dat";
        private const string COMTRADE_CONFIG_EXTENSION = ".cfg";
        private const string PQDIF_EXTENSION = ".pqd";
        private const string PQZ_EXTENSION = ".pqz";
        private const string PQZN_EXTENSION = ".pqzn";
        private const string PQZIP_EXTENSION = ".pqzip";
        private const string PQZIP_EXTENSION_EVENT = ".epqzip";
        /// <summary>
        /// Records read from a file are buffered until the container holds 100 records or its size
        /// passes MAX_SIZE_IN_BYTES_OF_RECORDS. The batch is then handed to FENROBEXDataManager and
        /// the buffer is cleared, so a large file never sits wholly in memory.
        /// </summary>
        private const int MAX_NUMBER_OF_RECORDS_TO_INSERT_DB = 100; //if the number of records exceed write to db
        private const double MAX_SIZE_IN_BYTES_OF_RECORDS = 1048576; // 1024 * 1024 = 1M
        private const string FILES_TABLE_NAME = "Files";
        /// <summary>
        /// Converter names used by CheckComponentConverter and GetNewFinalFileInfo. PQZ and PQZIP
        /// select the built-in readers instead of an add-on converter. PQDIF and COMTRADE are
        /// looked up by name through FENROBEXAddOnManager.
        /// </summary>
        private const string PQZ_CONVERTER = "PQZ";
        private const string PQZIP_CONVERTER = "PQZIP";
        private const string PQDIF_CONVERTER = "PQDIF";
        private const string COMTRADE_CONVERTER = "COMTRADE";
        /// <summary>
        /// Per-pass cap shared by the upload and processing loops. When
        /// NumberOfProcessedFilesInIteration reaches 50 the loop stops, and the finish handlers may
        /// schedule a fresh pass on a new task.
        /// </summary>
        private const int MAX_NUMBER_OF_FILE_TO_PROCESS_IN_1_ITERATION = 50;
        /// <summary>
        /// Set while ProcessFilesOpp walks the component list, so a timer tick that fires during a
        /// slow walk does nothing. It covers only the walk; the per-component work runs on separate
        /// tasks and is guarded by the component flags.
        /// </summary>
        private bool _currentlyProcess;
        /// <summary>
        /// Shared mapping parameter for the Files status table, passed to UpdateFiledStatus and
        /// DeleteFileStatus. Insert calls build their own MappingStatusParameter with the same
        /// table name.
        /// </summary>
        protected MappingStatusParameter _fileParam;
        private ConcurrentDictionary<Guid, Tuple<FENROBEXPhysicalComponent, CancellationTokenSource>> _scannedPushedComponent = new ConcurrentDictionary<Guid, Tuple<FENROBEXPhysicalComponent, CancellationTokenSource>>();
        /// <summary>
        /// Interval for the periodic ProcessFile operation registered in the constructor.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FILE_PROCESS = PQZTimeSpan.FromSeconds(2);
        /// <summary>
        /// One lock for all components. It makes dequeuing an item, checking that its file still
        /// exists and registering it in FilesProgress a single step, so a concurrent scan never
        /// re-queues a file that is being taken.
        /// </summary>
        protected Object _queueLock = new object();
        /// <summary>
        /// The constructor is private, so the only instance comes from Instance. It registers
        /// ProcessFilesOpp as the periodic operation; OnStart is what first runs it.
        /// </summary>
        private FENROBEXFileProcessManager() : base(FENROBEXServiceType.FileProcessManager.ToString())
        {
            _currentlyProcess = false;
            _fileParam = new MappingStatusParameter(FILES_TABLE_NAME);
            AddOperation((int)FENROBEXFileProcessManagerOperation.ProcessFile, new Action(ProcessFilesOpp), PERIODIC_TIME_FOR_FILE_PROCESS, false);
        }

        /// <summary>
        /// This class represent the file manager singleton
        /// </summary>
        private static volatile FENROBEXFileProcessManager instance = null;
        /// <summary>
        /// Lock object used only for creating the singleton.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Double-checked locking: the outer null test avoids locking on every access, and the
        /// inner test stops two threads that both saw null from each building an instance. The
        /// volatile field makes the unlocked read see a fully constructed object.
        /// </summary>
        public static FENROBEXFileProcessManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new FENROBEXFileProcessManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Without a local server or a valid license the service is put in Error. ProcessFilesOpp
        /// works only while the status is Running, which this method never sets.
        /// </summary>
        public override void Init()
        {
            if (FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid() == false)
            {
                _serviceStatus = FENROBEX.Service.FENROBEXServiceStatusEnum.Error;
                return;
            }
            _serviceStatus = FENROBEXServiceStatusEnum.Idle;
        }
        /// <summary>
        /// Reports that this manager must not run without a license.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Starts the periodic ProcessFile operation that was registered in the constructor.
        /// </summary>
        protected override void OnStart()
        {
            RunOperation((int)FENROBEXFileProcessManagerOperation.ProcessFile);
        }

        #region Get Files Section

        /// <summary>
        /// This method returns all the files in the physical component incoming folder including Sub Folders
        /// </summary>
        /// <param name="localComponent">Local component</param>
        /// <returns>All the files from the folders: Incoming with Sub Directories</returns>
        public FileInfo[] GetFilesInInIncoming(FENROBEXPhysicalComponent localComponent)
        {
            // Lists files recursively, including subfolders. If the incoming folder does not
            // exist, DirectoryInfo.GetFiles throws DirectoryNotFoundException.
            var directoryInfo = new System.IO.DirectoryInfo(SolsaVelsManager.Instance.GetIncomingFolderPath(localComponent));
            return directoryInfo.GetFiles("*", SearchOption.AllDirectories);
        }

        /// <summary>
        /// Virtual components have no incoming folder
        /// </summary>
        /// <param name="localComponent">Local component</param>
        /// <returns>Always null</returns>
        public FileInfo[] GetFilesInInIncoming(FENROBEXVirtualComponent localComponent)
        {
            return null;
        }

        #endregion
        /// <summary>
        /// Timer callback. Each tick it walks the physical components and starts processing or
        /// uploading for those that are idle and eligible. The work is started on background tasks,
        /// so the tick returns quickly.
        /// </summary>
        private void ProcessFilesOpp()
        {
            // Runs only when no earlier tick is still walking the list and the service is Running.
            // An Idle, Error or Stopping service makes the tick a no-op.
            if (_currentlyProcess == false && _serviceStatus == FENROBEX.Service.FENROBEXServiceStatusEnum.Running)
            {
                _currentlyProcess = true;
                try
                {
                    // The component list is fetched again on every tick, so components added or
                    // removed between ticks are picked up without any extra bookkeeping.
                    foreach (FENROBEXPhysicalComponent c in SolsaVelsManager.Instance.GetPhysicalComponents(false))
                    {
                        // An exception from one component is swallowed here, so the rest of the
                        // list is still visited on this tick.
                        try
                        {
                            // A stop request ends the walk at the next component. Work already
                            // started on background tasks is left to check the status itself.
                            if (this._serviceStatus == FENROBEXServiceStatusEnum.Stopping)
                            {
                                break;
                            }
                            if (IsComponentNeedsToStartDataProcess(c))
                            {
                                // The server type decides the path: a Server converts files
                                // locally, and a Collector forwards them. Any other application
                                // type makes the tick do nothing for the component.
                                switch (FENROBEXGlobalConfigurations.Instance.ServerType)
                                {
                                    case FENROBEXApplicationType.Server:
                                        ProcessFiles(c);
                                        break;
                                    case FENROBEXApplicationType.Collector:
                                        PushFiles(c);
                                        break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _currentlyProcess = false;
                }
            }
        }

        #region Push Files Methods

        /// <summary>
        /// Checks the connection first, then sets both busy flags before starting the task. The
        /// next tick's IsComponentNeedsToStartDataProcess then skips this component even if the
        /// task has not begun running yet.
        /// </summary>
        private void PushFiles(FENROBEXPhysicalComponent localComponent)
        {
            if (localComponent.IsRemoteComponentCanRecieveData() == false)
            {
                return;
            }
            localComponent.IsComponentProcessingFile = true;
            localComponent.IsSearchingFilesInIncoming = true;
            // The async lambda is given to a Task that takes an Action, so processTask counts as
            // finished at the lambda's first await, not when the upload ends. Progress is tracked
            // through the component flags, which PushFilesToComponent clears in its finally block.
            var processTask = new Task(async () => await PushFilesToComponent(localComponent));
            processTask.Start();
        }
        /// <summary>
        /// Upload pass for one component. It fills the queue from the incoming folder when the
        /// queue is empty and then drains it through PushFileManagerTask. Every exit path,
        /// including early returns and exceptions, clears the busy flags in the finally block.
        /// </summary>
        private async Task PushFilesToComponent(FENROBEXPhysicalComponent localComponent)
        {
            try
            {
                // A component that is not Started returns at once; the finally block still clears
                // the flags set by PushFiles.
                if (localComponent.CompStatus != ComponentStatus.Started)
                {
                    return;
                }
                //creating the structeure for the push task
                PushInformationData pushInfo;
                // A missing remote configuration records ConfigurationPushToProblem and ends the
                // pass. TryGetPushToInfrormation has already stored an event for it.
                if (TryGetPushToInfrormation(localComponent, out pushInfo) != PQZStatus.OK)
                {
                    localComponent.TransferDataStatus = TransferDataStatus.ConfigurationPushToProblem;
                    return;
                }

                //check of there is a connection dto the remote component
                if (localComponent.IsRemoteComponentCanRecieveData() == false)
                {
                    localComponent.TransferDataStatus = TransferDataStatus.ConnectionProblem;
                    return;
                }

                // The folder is scanned only when the queue is empty. Items left from an earlier
                // pass, including re-enqueued retries, are sent first, and no duplicates are added
                // for them.
                if (localComponent.FilesPathAndProcessAttempts.Count == 0)
                {
                    //get a list of the files from the incomming directory with their paths
                    string incomingDirPath = SolsaVelsManager.Instance.GetIncomingFolderPath(localComponent);
                    DirectoryInfo incomingDirInfo = new DirectoryInfo(incomingDirPath);
                    // Empty subfolders are pruned before listing, so folders that have been
                    // drained do not pile up under incoming.
                    RemoveEmptyDirectories(incomingDirPath);
                    FileInfo[] allFilesInIncoming = incomingDirInfo.GetFiles("*", SearchOption.AllDirectories);
                    if (allFilesInIncoming.Length == 0)
                    {
                        localComponent.IsComponentProcessingFile = false;
                        localComponent.IsSearchingFilesInIncoming = false;
                        return;
                    }

                    //get a list of all the files fullpaths that are in the incomming directory excluding files that those file process is in progress or are waiting in the queue for work
                    var newFiles = from file in allFilesInIncoming
                                   where (localComponent.FilesProgress.ContainsKey(file.Name) == false)
                                   select file;

                    // The files are sorted ascending by FileTimeUtil.GetFileTime, so the queue is
                    // filled, and later drained, in that order.
                    newFiles = from x in newFiles
                               orderby FileTimeUtil.GetFileTime(x)
                               select x;
                    //Enqueue to the FilesPathAndProcessAttempts queue
                    if (newFiles.Count() == 0)
                    {
                        localComponent.IsComponentProcessingFile = false;
                        localComponent.IsSearchingFilesInIncoming = false;
                        return;
                    }

                    foreach (FileInfo file in newFiles)
                    {
                        FilePathAndProcessAttempts filePathAndProcess = new FilePathAndProcessAttempts(file.FullName);
                        localComponent.FilesPathAndProcessAttempts.Enqueue((filePathAndProcess));
                    }
                }

                // TotalNumberOfFilesToProcess is the denominator in UpdateOverallPercentage. It is
                // reset on every pass, including passes that reuse a leftover queue.
                localComponent.TotalNumberOfFilesToProcess = localComponent.NumberOfFilesInQueue;
                localComponent.IsSearchingFilesInIncoming = false;
                //getting into the process tasks
                if (localComponent.FilesPathAndProcessAttempts.Count > 0 && localComponent.FilesProgress.Count == 0)
                {
                    await PushFileManagerTask(pushInfo);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                localComponent.IsComponentProcessingFile = false;
                localComponent.IsSearchingFilesInIncoming = false;
            }
        }
        /// <summary>
        /// Builds the PushInformationData for a pass from the component's remote configuration. On
        /// a non-OK lookup it stores an event naming the remote component id and returns that
        /// status with pushInfo null. An exception is logged and turned into FAIL.
        /// </summary>
        private PQZStatus TryGetPushToInfrormation(FENROBEXPhysicalComponent localComponent, out PushInformationData pushInfo)
        {
            pushInfo = null;
            try
            {
                FENROBEXRemoteComponent remoteComp;
                PQZStatus status = localComponent.TryGetRemoteComponent(out remoteComp);
                if (status != PQZStatus.OK)
                {
                    SystemEvent remoteCompCofignError = new SystemEvent(localComponent.CompGuid, EventClass.FailToFindRemoteComponentConfigurationsInLocalServer, PQZDateTime.UtcNowTelroLor, new List<string>() { localComponent.GetRemoteComponentID().ToString() }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(remoteCompCofignError);
                }
                else
                {
                    pushInfo = new PushInformationData
                    {
                        LocalComponent = localComponent,
                        RemoteComponent = remoteComp
                    };
                }
                return status;
            }
            catch (Exception exc)
            {
                string logMsg = "Fail to get component configuration. error : " + exc.Message;
                WriteMessageLog(logMsg, EventLogEntryType.Error);
            }
            return PQZStatus.FAIL;
        }
        /// <summary>
        /// Per-pass context shared by the upload methods. LocalComponent and RemoteComponent are
        /// fixed for the pass. FilePathAndProcess and CurrentProcessingFile are overwritten for
        /// each queue item and each file in it, so the error and finish handlers always act on the
        /// current file.
        /// </summary>
        private class PushInformationData
        {
            public FENROBEXPhysicalComponent LocalComponent { get; set; }
            public FENROBEXRemoteComponent RemoteComponent { get; set; }
            public FilePathAndProcessAttempts FilePathAndProcess { get; set; }
            public FileInfo CurrentProcessingFile { get; set; }
        }
        /// <summary>
        /// Drains the queue one item at a time while the component is busy and the per-pass cap has
        /// not been reached. Each dequeued item is uploaded, with its retries and finishing handled
        /// inside the upload methods.
        /// </summary>
        private async Task PushFileManagerTask(PushInformationData pushInfo)
        {
            FENROBEXPhysicalComponent localComponent = pushInfo.LocalComponent;
            while ((localComponent.FilesPathAndProcessAttempts.Count > 0 && localComponent.IsComponentProcessingFile) && (localComponent.NumberOfProcessedFilesInIteration < MAX_NUMBER_OF_FILE_TO_PROCESS_IN_1_ITERATION))
            {
                // The connection is checked before every file, so a link lost during a long pass
                // stops the loop instead of failing each remaining file.
                if (localComponent.IsRemoteComponentCanRecieveData() == false)
                {
                    HandelPushErrors(pushInfo);
                    break;
                }
                // The counter goes up before the dequeue, so it counts attempts, including ones
                // whose file turns out to be missing, and not only files sent.
                localComponent.NumberOfProcessedFilesInIteration++;
                FilePathAndProcessAttempts filePathAndProcess;
                try
                {
                    // TryGetFileToPush returns false when the component stopped or the queue is
                    // empty. In both cases it has already cleared IsComponentProcessingFile.
                    if (!TryGetFileToPush(localComponent, out filePathAndProcess))
                    {
                        return;
                    }
                    pushInfo.FilePathAndProcess = filePathAndProcess;
                    // An exception from one upload is swallowed so that the next queued file is
                    // still tried in this pass.
                    await UploadFileToRemoteServer(pushInfo);
                }
                catch
                {
                }
            }
            // The counter is reset so that the next pass can again process up to 50 files.
            localComponent.NumberOfProcessedFilesInIteration = 0;
            // AllFilesProcessProgress is set to -1 once the queue is empty, in place of a
            // percentage.
            if (localComponent.NumberOfFilesInQueue == 0)
            {
                localComponent.AllFilesProcessProgress = -1;
            }
        }
        /// <summary>
        /// This method upload the files of the current queue item to the remote server, small files compressed at once and large files by chunks
        /// </summary>
        /// <param name="pushInfo"></param>
        /// <returns></returns>
        private async Task UploadFileToRemoteServer(PushInformationData pushInfo)
        {
            // Nothing is sent without a current queue item.
            if (pushInfo == null || pushInfo.FilePathAndProcess == null)
            {
                return;
            }
            // A Comtrade item gives two files, config first and then data, and they are uploaded
            // one after the other. Any other item gives one file.
            List<FileInfo> filesToUpload = GetFileInformation(pushInfo.FilePathAndProcess);
            foreach (FileInfo fileToUpload in filesToUpload)
            {
                pushInfo.CurrentProcessingFile = fileToUpload;
                // The size is measured from the FileInfo at upload time. For example, a
                // 150000-byte file goes through UploadCompressedFile, and a 500000-byte file goes
                // through UploadLargeFile in three chunks.
                if (fileToUpload.Length <= FILE_CHUNK_SIZE)
                {
                    await UploadCompressedFile(pushInfo);
                }
                else
                {
                    await UploadLargeFile(pushInfo);
                }
            }
            return;
        }

        /// <summary>
        /// Opens the file, computes its MD5 over the whole content and rewinds the stream before
        /// the chunked send. Hashing reads to the end, so without the rewind the first read would
        /// return 0 bytes. An open or hash error disposes the stream and goes through the normal
        /// push-error retry.
        /// </summary>
        private async Task UploadLargeFile(PushInformationData pushInfo)
        {
            if (pushInfo.LocalComponent == null || pushInfo == null || pushInfo.CurrentProcessingFile == null)
            {
                return;
            }
            FileStream fs = null;
            try
            {
                fs = new FileStream(pushInfo.CurrentProcessingFile.FullName, FileMode.Open, FileAccess.Read);
                MD5 md5Hash = new MD5CryptoServiceProvider();
                // BitConverter.ToString renders the 16 hash bytes as upper-case hex pairs
                // separated by dashes. That text is sent with every chunk, so the receiver gets
                // the same hash with each piece.
                string hash = BitConverter.ToString(md5Hash.ComputeHash(fs));
                fs.Position = 0;
                await UploadLargeFile(fs, hash, pushInfo);
            }
            catch (Exception exc)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                WriteMessageLog(exc.ToString(), EventLogEntryType.Error);
                HandelPushErrors(pushInfo);
            }
        }
        /// <summary>
        /// Sends the file in chunks. Each chunk is BZIP2-compressed on its own and carries the file
        /// name, its starting offset, the total length and the whole-file hash. The loop stops
        /// after the last chunk is acknowledged, or at the first error response.
        /// </summary>
        private async Task UploadLargeFile(FileStream fs, string hash, PushInformationData pushInfo)
        {
            FENROBEXPhysicalComponent localComponent = pushInfo.LocalComponent;
            if (fs == null || pushInfo == null || pushInfo.CurrentProcessingFile == null)
            {
                return;
            }
            // Holds one chunk. It is replaced by a shorter array once a short read happens.
            byte[] buffer = new byte[FILE_CHUNK_SIZE];
            FilePathAndProcessAttempts filePathAndAttempts = pushInfo.FilePathAndProcess;
            FileInfo fileToDownload = pushInfo.CurrentProcessingFile;
            FileProgress progress = new FileProgress();
            try
            {
                bool isFinished = false;
                // The file is registered in FilesProgress before sending, so the next folder scan
                // does not queue it again while its chunks are in flight.
                localComponent.FilesProgress[fileToDownload.Name] = progress;
                localComponent.ProcessingFileName = fileToDownload.Name;

                // The component's name-to-position map is loaded once. It is updated after each
                // acknowledged chunk and written back at the end of each loop round.
                var fileNameToPosition = new Dictionary<string, long>();
                fileNameToPosition = localComponent.GetFileNameToPosition();

                while (isFinished == false)
                {
                    // The offset is taken before reading, so it is the start of the chunk that the
                    // request describes.
                    long offset = fs.Position;
                    int count = fs.Read(buffer, 0, (int)(FILE_CHUNK_SIZE));
                    // A short read trims the buffer so that only the bytes actually read are
                    // compressed and sent. For example, a 500000-byte file is sent as 204800 +
                    // 204800 + 90400. For a 409600-byte file both reads are full, a third read
                    // returns 0, and an empty final chunk at offset 409600 marks the end.
                    if (count < FILE_CHUNK_SIZE)
                    {
                        byte[] tempArray = new byte[count];
                        Array.Copy(buffer, tempArray, count);
                        buffer = tempArray;
                        // The file counts as finished only when the position has reached the
                        // length. The stream is closed at that point, before the last request is
                        // sent.
                        if (fs.Length == fs.Position)
                        {
                            fs.Close();
                            isFinished = true;
                        }
                    }
                    ListValuesContainer<byte> bytesToStore = new ListValuesContainer<byte>(Compressor.CompressBytesToBytes(buffer, CompressionAlgorithm.BZIP2));
                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    configurations.Add(StandardConfigurationEnum.FileProcessPushFileName, new FENROBEXValue<string>(fileToDownload.Name, FENROBEXType.STRING));
                    configurations.Add(StandardConfigurationEnum.FileProcessPushFileOffset, new FENROBEXValue<Int64>(offset, FENROBEXType.INT8));
                    configurations.Add(StandardConfigurationEnum.FileProcessPushFileLength, new FENROBEXValue<Int64>(fileToDownload.Length, FENROBEXType.INT8));
                    configurations.Add(StandardConfigurationEnum.FileProcessPushFileHash, new FENROBEXValue<string>(hash, FENROBEXType.STRING));
                    // The value 1 is set for the DeleteOnTheFly parameter on every chunk.
                    configurations.Add(StandardConfigurationEnum.FileProcessPushFileDeleteOnTheFly, new FENROBEXValue<byte>((byte)1, FENROBEXType.UINT1));
                    configurations.AddParamWithValue(StandardConfigurationEnum.FileProcessPushFileContent, bytesToStore);

                    FENROBEXRemoteComponent remoteComponent = pushInfo.RemoteComponent;
                    if (pushInfo.RemoteComponent != null)
                    {
                        var record = new OperationRequestRecord(remoteComponent.CompGuid, OperationType.PushFile, configurations);
                        FENROBEXRequest req = new FENROBEXRequest();
                        req.ID = Guid.NewGuid();
                        req.AddRecord(record);
                        // Only the first record of the response is examined.
                        var rec = (await remoteComponent.RemoteServer.RequestAsync(req)).GetRecord(0);
                        // An error record closes the file and removes it from FilesProgress
                        // without re-enqueuing it. The file stays in the incoming folder, so a
                        // later scan with an empty queue picks it up again.
                        if (rec is ErrorRecord)
                        {
                            fs.Close();
                            HandleRemoteServerProblems(rec, pushInfo);
                            return;
                        }
                        OperationResponseRecord operResponse = rec as OperationResponseRecord;
                        if (operResponse != null && operResponse.Status == PQZStatus.OK)
                        {
                            // The completed-bytes figure counts up to the end of this chunk. For
                            // example, after the second chunk of a 500000-byte file it is 204800 +
                            // 204800 = 409600.
                            progress.CompletedSendBytes = offset + buffer.Length;
                            // On the last acknowledged chunk the item is marked Success and
                            // HandleFinishPushFile backs up or deletes the file, records its
                            // status and stores the success event.
                            if (isFinished == true)
                            {
                                filePathAndAttempts.Status = FileProcessStatus.Success;
                                progress.FileProcessProgress = 100;
                                localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, 1); //100 precent of uploading files
                                fs.Close();
                                HandleFinishPushFile(pushInfo, localComponent);
                            }
                            else
                            {
                                // The map records the start offset of the chunk just acknowledged,
                                // not its end.
                                fileNameToPosition[fileToDownload.Name] = offset;
                                filePathAndAttempts.Status = FileProcessStatus.InProgress;
                                // This is integer (long) arithmetic: after the first chunk of a
                                // 500000-byte file, 204800 * 100 / 500000 = 40.
                                progress.FileProcessProgress = (fs.Position * 100) / fileToDownload.Length;
                                // The fraction of this file already sent (here 204800 / 500000 =
                                // 0.4096) is passed in, and UpdateOverallPercentage scales it
                                // against the number of files in the pass.
                                localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, ((double)fs.Position) / fileToDownload.Length); //double percentage of the whole file
                            }
                        }
                        else
                        {
                            // A response that is not OK fails the item through HandelPushErrors,
                            // which either re-enqueues it or finishes it as failed. The loop ends
                            // here with the stream still open.
                            HandelPushErrors(pushInfo);
                            return;
                        }
                    }
                    localComponent.UpdateFileNameToPosition(fileNameToPosition);
                }

            }
            catch (Exception exc)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                HandelPushErrors(pushInfo);
                WriteMessageLog(exc.ToString(), EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Used when the chunked upload gets an error record. It only removes the current file from
        /// FilesProgress; the queue item is not re-enqueued and the file is not moved.
        /// </summary>
        private void HandleRemoteServerProblems(FENROBEXRecordBase record, PushInformationData pushInfo)
        {
            if (record == null)
                return;
            ErrorRecord errRecord = record as ErrorRecord;
            if (errRecord != null)
            {
                pushInfo.LocalComponent.FilesProgress.Remove(pushInfo.CurrentProcessingFile.Name);
            }
        }
        /// <summary>
        /// This method upload the file given to the remote server, the remote server will extract the data and load it to the matching compomnent.
        /// </summary>
        /// <param name="pushInfo">The local and remote components and the file to upload</param>
        /// <returns></returns>
        private async Task UploadCompressedFile(PushInformationData pushInfo)
        {
            // Zips the single file in memory and sends it in one PushCompresedFile request. An OK
            // response finishes the file as Success. An error record, a non-OK response, a missing
            // record or an exception all go through HandelPushErrors.
            FENROBEXPhysicalComponent localComponent = pushInfo.LocalComponent;
            if (localComponent == null || pushInfo == null || pushInfo.CurrentProcessingFile == null)
            {
                return;
            }
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            FilePathAndProcessAttempts filePathAndAttempts = pushInfo.FilePathAndProcess;
            FileInfo fileToDownload = pushInfo.CurrentProcessingFile;
            // The item is marked InProgress before anything is sent, so a status read during the
            // request does not show New.
            filePathAndAttempts.Status = FileProcessStatus.InProgress;
            try
            {
                FileProgress progress = new FileProgress();
                // The file is registered in FilesProgress so that concurrent scans skip it while
                // the request is pending.
                localComponent.FilesProgress[fileToDownload.Name] = progress;
                localComponent.ProcessingFileName = fileToDownload.Name;
                //get the compressed file byte array
                ListValuesContainer<byte> bytesToStore = new ListValuesContainer<byte>(FilesCompressor.CompressFilesToZipByteArray(new string[] { fileToDownload.FullName }));
                configurations.AddParamWithValue(StandardConfigurationEnum.FileProcessPushFileContent, bytesToStore);
                configurations.Add(StandardConfigurationEnum.FileProcessPushFileDeleteOnTheFly, new FENROBEXValue<byte>((byte)1, FENROBEXType.UINT1));
                //run the task to open file to push
                OperationRequestRecord uploadRequestRecord = new OperationRequestRecord(pushInfo.RemoteComponent.CompGuid, OperationType.PushCompresedFile, configurations);

                //creating pqsrequest and send it
                FENROBEXRequest req = new FENROBEXRequest();
                req.AddRecord(uploadRequestRecord);

                FENROBEXResponse resp = await pushInfo.RemoteComponent.RemoteServer.RequestAsync(req);
                try
                {
                    FENROBEXRecordBase rec = resp.GetRecord(0);
                    if (rec != null)
                    {
                        // Unlike the chunked path, an error record here goes through the retry
                        // logic in HandelPushErrors.
                        if (rec is ErrorRecord)
                        {
                            HandelPushErrors(pushInfo);
                            return;
                        }
                        OperationResponseRecord operResponse = rec as OperationResponseRecord;
                        if (operResponse != null && operResponse.Status == PQZStatus.OK)
                        {
                            //1.update progress 2. file succeed update the db insert tlog and delete file
                            filePathAndAttempts.Status = FileProcessStatus.Success;
                            progress.FileProcessProgress = 100;
                            localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, 100);
                            HandleFinishPushFile(pushInfo, localComponent);
                        }
                        else
                        {
                            HandelPushErrors(pushInfo);
                        }
                    }
                    else
                    {
                        //push the file to the queue againe and try again
                        HandelPushErrors(pushInfo);
                    }

                }
                catch (Exception exc)
                {
                    WriteMessageLog(exc.ToString(), EventLogEntryType.Error);
                    HandelPushErrors(pushInfo);
                }
            }
            catch (Exception exc)
            {
                WriteMessageLog(exc.ToString(), EventLogEntryType.Error);
                HandelPushErrors(pushInfo);
            }
        }
        /// <summary>
        /// Turns a queue item into the files to upload. A Comtrade item gives its config file and
        /// then its data file. Any other item gives just its own path. Constructing a FileInfo does
        /// not open the file, so this returns without reading anything from disk.
        /// </summary>
        private static List<FileInfo> GetFileInformation(FilePathAndProcessAttempts filePathAndProcessAttempts)
        {
            List<FileInfo> listFilesInfo = new List<FileInfo>();
            //if the file is comtrade need to get 2 files config and data
            if (filePathAndProcessAttempts.IsMoreThenOneFile == true)
            {
                ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndProcessAttempts as ComtradeFilePathAndProcessAttempts;
                try
                {
                    listFilesInfo.Add(new FileInfo(comtradeFilePath.ConfigFilePath));
                }
                catch (IOException)
                {
                    listFilesInfo.Add(new FileInfo(comtradeFilePath.ConfigFilePath));
                    System.Threading.Thread.Sleep(1000);
                }
                try
                {
                    listFilesInfo.Add(new FileInfo(comtradeFilePath.DataFilePath));
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(1000);
                    listFilesInfo.Add(new FileInfo(comtradeFilePath.DataFilePath));
                }
            }
            else
            {
                //else just get the file
                listFilesInfo.Add(new FileInfo(filePathAndProcessAttempts.FilePath));
            }
            return listFilesInfo;
        }
        /// <summary>
        /// Under _queueLock, dequeues until it finds an item whose file, or both Comtrade files,
        /// still exist. Items whose files have vanished are dropped, not re-enqueued. It returns
        /// false, and clears IsComponentProcessingFile, when the component has stopped or the queue
        /// is empty.
        /// </summary>
        private bool TryGetFileToPush(FENROBEXPhysicalComponent localComponent, out FilePathAndProcessAttempts filePathAndProcessAttempts)
        {
            filePathAndProcessAttempts = null;
            lock (_queueLock)
            {
                while (true)
                {
                    if (localComponent.CompStatus == ComponentStatus.Stoped)
                    {
                        localComponent.IsComponentProcessingFile = false;
                        return false;
                    }
                    if (localComponent.FilesPathAndProcessAttempts.TryDequeue(out filePathAndProcessAttempts) == false)
                    {
                        localComponent.IsComponentProcessingFile = false;
                        return false;
                    }
                    // A Comtrade item is kept only if both its data and config files exist. If
                    // either is missing, the loop moves on to the next item.
                    if (filePathAndProcessAttempts.IsMoreThenOneFile == true)
                    {
                        ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndProcessAttempts as ComtradeFilePathAndProcessAttempts;
                        //if there is no data file we ignore it
                        if (File.Exists(comtradeFilePath.DataFilePath) == false)
                        {
                            continue;
                        }
                        //if there is no config file we ignore it
                        if (File.Exists(comtradeFilePath.ConfigFilePath) == false)
                        {
                            continue;
                        }
                        break;
                    }
                    // A single-file item whose path no longer exists falls through, and the loop
                    // dequeues the next item.
                    if (File.Exists(filePathAndProcessAttempts.FilePath))
                    {
                        break;
                    }
                }
            }
            return true;
        }
        #endregion Push Files Methods
        /// <summary>
        /// This method get's the fileinfo and check teh success of the process then move to backup or delete the file
        /// </summary>
        /// <param name="pushInfo"></param>
        /// <param name="localComponent">The local component that called the method</param>
        private void HandleFinishPushFile(PushInformationData pushInfo, FENROBEXPhysicalComponent localComponent)
        {
            //the process succeed update the file log and delete the file.
            if (localComponent != null)
            {
                // The item's status decides the event class and whether the upload counts as a
                // success. PartSuccess and Failed both go to the bad-files folder; only Success is
                // backed up or deleted.
                FilePathAndProcessAttempts filePathAndAttempts = pushInfo.FilePathAndProcess;
                EventClass eventClass;
                bool success = false;
                switch (filePathAndAttempts.Status)
                {
                    case FileProcessStatus.Success:
                        eventClass = EventClass.PushFileSucceededToRemoteCompoment;
                        success = true;
                        break;
                    case FileProcessStatus.PartSuccess:
                        eventClass = EventClass.PushFilePartialSucceededToRemoteCompoment;
                        success = false;
                        break;
                    case FileProcessStatus.Failed:
                    default:
                        eventClass = EventClass.PushFileFailedToRemoteCompoment;
                        success = false;
                        break;
                }
                FileInfo fileInformation = pushInfo.CurrentProcessingFile;
                string fileToDownloadRealPath = fileInformation.FullName;
                // On success the file is backed up when DoBackupFiles is set, and deleted
                // otherwise. Either way it leaves the incoming folder, so it cannot be uploaded
                // again.
                if (success == true)
                {
                    //move the file to the old folder in the component
                    if (localComponent.DoBackupFiles == true)
                    {
                        MoveToBackup(localComponent, fileToDownloadRealPath);
                    }
                    else
                    {
                        File.Delete(fileToDownloadRealPath);
                    }
                }
                else
                {
                    //move the file to the not success folder in the Component
                    MoveToBadFiles(localComponent, fileToDownloadRealPath);
                }
                //remove the file from the progress.

                localComponent.FilesProgress.Remove(fileInformation.Name);
                // The status row is written through UpdateFileStatus using HighestIndexFile, or
                // CurrentHighestIndexFile if that is empty. Only when both are empty is the row
                // updated directly, with an insert if the update reports false.
                if (localComponent.HighestIndexFile.Count != 0)
                {
                    UpdateFileStatus(filePathAndAttempts, localComponent, fileToDownloadRealPath, fileInformation, localComponent.HighestIndexFile);
                }
                else if (localComponent.CurrentHighestIndexFile.Count != 0)
                {
                    UpdateFileStatus(filePathAndAttempts, localComponent, fileToDownloadRealPath, fileInformation, localComponent.CurrentHighestIndexFile);
                }
                else if (localComponent.UpdateFiledStatus(fileToDownloadRealPath, filePathAndAttempts.Status.ToString(), _fileParam) == false)
                {
                    localComponent.InsertItems(new List<StatusItem>() { new StatusItem(fileInformation.Name, filePathAndAttempts.Status.ToString(), filePathAndAttempts.ParseError.ToString()) }, new MappingStatusParameter(FILES_TABLE_NAME));
                }
                //update the event table with the added event
                ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                // The event carries the file name as its single string parameter.
                FENROBEXValue<ListValuesContainer<string>> paramValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { fileInformation.Name }, FENROBEXType.VSTRING);
                configurations.Add(StandardConfigurationEnum.EventsParameters, paramValue);
                SystemEvent fileProcessed = new SystemEvent(localComponent.CompGuid, eventClass, PQZDateTime.UtcNowTelroLor, configurations, (byte)30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                localComponent.InsertEvent(fileProcessed, insertAdditionalData: true);

                // A new pass is started here only once the per-pass cap has been reached, because
                // in that case the running loop is about to exit. Below the cap, the running loop
                // simply takes the next item itself.
                if (IsComponentNeedsToContinueDataProcess(localComponent))
                {
                    if (IsDataManagerCanInsertComponentTask(localComponent.CompGuid))
                    {
                        if (localComponent.NumberOfProcessedFilesInIteration >= MAX_NUMBER_OF_FILE_TO_PROCESS_IN_1_ITERATION)
                        {
                            Task.Run(() =>
                            {
                                if (localComponent != null)
                                {
                                    PushFileManagerTask(pushInfo);
                                }
                            });
                            return;
                        }
                    }
                    else
                    {
                        // When the data manager cannot accept another task for this component, the
                        // busy flag is cleared so a later tick can start over.
                        localComponent.IsComponentProcessingFile = false;
                        return;
                    }
                }
                else
                {
                    // With nothing left to do, or with the component no longer eligible, the busy
                    // flag is cleared so the next tick can rescan.
                    localComponent.IsComponentProcessingFile = false;
                }

            }
        }
        /// <summary>
        /// This method handle the files that their processing has failed
        /// </summary>
        /// <param name="pushInfo">The filepath and the info on the field</param>
        private void HandelPushErrors(PushInformationData pushInfo)
        {
            // Marks the current item Failed and removes its file from FilesProgress. If it has
            // reached 10 attempts it is finished, which moves it to bad files. Otherwise its count
            // goes up and it is re-enqueued at the tail, behind the files already waiting. For
            // example, an item at 9 attempts becomes 10 and is retried once more; the next failure
            // finishes it.
            FENROBEXPhysicalComponent localComponent = pushInfo.LocalComponent;
            FilePathAndProcessAttempts filePathAndAttempts = pushInfo.FilePathAndProcess;
            filePathAndAttempts.Status = FileProcessStatus.Failed;
            localComponent.FilesProgress.Remove(pushInfo.CurrentProcessingFile.Name);
            if (pushInfo.FilePathAndProcess.ProcessAttempts >= MAX_PUSH_ATTEMPTS_NUMBER)
            {
                HandleFinishPushFile(pushInfo, localComponent);
            }
            else
            {
                filePathAndAttempts.ProcessAttempts++;
                localComponent.FilesPathAndProcessAttempts.Enqueue(filePathAndAttempts);
            }
        }
        #region Process Files Methods

        /// <summary>
        /// Sets the busy flags before scheduling, so the next tick skips this component. The work
        /// runs on the FileProcess task scheduler, and the component is passed as the task state
        /// rather than captured.
        /// </summary>
        private void ProcessFiles(FENROBEXPhysicalComponent localComponent)
        {
            localComponent.IsComponentProcessingFile = true;
            localComponent.IsSearchingFilesInIncoming = true;
            TaskFactory factory = new TaskFactory(PQTaskScheduler.FileProcessInstance);
            factory.StartNew(async (LocalCompObj) =>
            {
                FENROBEXPhysicalComponent comp = LocalCompObj as FENROBEXPhysicalComponent;
                if (comp != null)
                {
                    await ProcessFilesInComponent(comp);
                }
            }, localComponent);
        }

        /// <summary>
        /// Clears both busy flags and the current file name. It is used where a scan finds nothing
        /// to queue.
        /// </summary>
        private void NotifyPropertiesWhenProcessingStoped(FENROBEXPhysicalComponent localComponent)
        {
            localComponent.IsComponentProcessingFile = false;
            localComponent.IsSearchingFilesInIncoming = false;
            localComponent.ProcessingFileName = string.Empty;
        }

        /// <summary>
        /// Processing pass for one component. When the queue is empty it scans the incoming folder
        /// and queues work according to the component type, then runs AssigneDataManagerTask if no
        /// file is in flight. Exceptions are swallowed, and the finally block always clears both
        /// busy flags.
        /// </summary>
        private async Task ProcessFilesInComponent(FENROBEXPhysicalComponent localComponent)
        {
            try
            {
                WriteMessageLog($"Start ProcessFilesInComponent {localComponent.CompGuid}", EventLogEntryType.SuccessAudit);
                if (localComponent.CompStatus != ComponentStatus.Started)
                {
                    return;
                }
                // The folder is scanned only when the queue is empty, so leftover items and
                // retries are processed before any new file.
                if (localComponent.FilesPathAndProcessAttempts.Count == 0)
                {
                    //get a list of the files from the incomming directory with their paths
                    string incomingDirPath = SolsaVelsManager.Instance.GetIncomingFolderPath(localComponent);
                    DirectoryInfo incomingDirInfo = new DirectoryInfo(incomingDirPath);
                    RemoveEmptyDirectories(incomingDirPath);
                    FileInfo[] allFilesInIncoming = incomingDirInfo.GetFiles("*", SearchOption.AllDirectories);

                    if (allFilesInIncoming.Length == 0)
                    {
                        NotifyPropertiesWhenProcessingStoped(localComponent);
                        return;
                    }
                    //get a list of all the files fullpaths that are in the incomming directory excluding files that those file process is in progress or are waiting in the queue for work
                    var newFiles = from file in allFilesInIncoming
                                   where (localComponent.FilesProgress.ContainsKey(file.Name) == false)
                                   select file;

                    newFiles = from x in newFiles
                               orderby FileTimeUtil.GetFileTime(x)
                               select x;
                    //Enqueue to the FilesPathAndProcessAttempts queue
                    if (newFiles.Count() == 0)
                    {
                        NotifyPropertiesWhenProcessingStoped(localComponent);
                        return;
                    }
                    // For a component without a fixed converter, Comtrade pairs are queued with
                    // the COMTRADE converter, and other files are tagged with a converter chosen
                    // by extension. If that yields nothing, every new file is moved to bad files,
                    // because nothing else would remove it from incoming.
                    if (localComponent.IsNotSpecifyConverterComponent == true)
                    {
                        var files = CreateListFilesForNotSpecifyConverterType(newFiles);
                        if (files.Count() == 0)
                        {
                            NotifyPropertiesWhenProcessingStoped(localComponent);
                            foreach (var file in newFiles)
                            {
                                MoveToBadFiles(localComponent, file.FullName);
                            }
                            return;
                        }
                        foreach (var tupleFiles in files)
                        {
                            //in the case of the type of the file
                            if (tupleFiles.Item2 == null)
                            {
                                FilePathAndProcessAttempts filePathAndProcess = new FilePathAndProcessAttempts(tupleFiles.Item1.FullName);
                                filePathAndProcess.ConverterNeeded = tupleFiles.Item3;
                                localComponent.FilesPathAndProcessAttempts.Enqueue((filePathAndProcess));
                            }
                            else
                            {
                                ComtradeFilePathAndProcessAttempts filePathAndProcess = new ComtradeFilePathAndProcessAttempts(tupleFiles.Item1.FullName, tupleFiles.Item2.FullName);
                                filePathAndProcess.ConverterNeeded = tupleFiles.Item3;
                                localComponent.FilesPathAndProcessAttempts.Enqueue((FilePathAndProcessAttempts)filePathAndProcess);
                            }
                        }
                    }
                    else if (localComponent.IsComtradeComponent == false)
                    {
                        foreach (FileInfo file in newFiles)
                        {
                            FilePathAndProcessAttempts filePathAndProcess = new FilePathAndProcessAttempts(file.FullName);
                            localComponent.FilesPathAndProcessAttempts.Enqueue((filePathAndProcess));
                        }
                    }
                    else
                    {
                        // A Comtrade component queues matched data/config pairs only. Unpaired
                        // files are left in incoming, unless no pair was found at all, in which
                        // case every new file goes to bad files.
                        var files = CreateComtradeFiles(newFiles);
                        if (files.Count() == 0)
                        {
                            NotifyPropertiesWhenProcessingStoped(localComponent);
                            foreach (var file in newFiles)
                            {
                                MoveToBadFiles(localComponent, file.FullName);
                            }
                            return;
                        }
                        foreach (var tupleFiles in files)
                        {
                            ComtradeFilePathAndProcessAttempts filePathAndProcess = new ComtradeFilePathAndProcessAttempts(tupleFiles.Item1.FullName, tupleFiles.Item2.FullName);
                            localComponent.FilesPathAndProcessAttempts.Enqueue((FilePathAndProcessAttempts)filePathAndProcess);
                        }
                    }
                    // The total is set only after a scan. A pass that reuses a leftover queue
                    // keeps the total from the scan that filled it.
                    localComponent.TotalNumberOfFilesToProcess = localComponent.NumberOfFilesInQueue;
                }
                localComponent.IsSearchingFilesInIncoming = false;
                //getting into the process tasks
                if (localComponent.FilesPathAndProcessAttempts.Count > 0 && localComponent.FilesProgress.Count == 0)
                {
                    await AssigneDataManagerTask(localComponent);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                localComponent.IsComponentProcessingFile = false;
                localComponent.IsSearchingFilesInIncoming = false;
            }
        }
        /// <summary>
        /// Drains up to 50 queue items. For each one it opens the file(s), then reads records
        /// either through an add-on converter or through a built-in reader, and hands them to
        /// FENROBEXDataManager in batches. The last batch passes HandleFinishFile as the callback
        /// that backs up, deletes or rejects the file and may schedule the next pass.
        /// </summary>
        private async Task AssigneDataManagerTask(FENROBEXPhysicalComponent localComponent)
        {
            bool isFileSaveInComponent = false;
            // SaveFileInComponentExist is read into a local but is not used again in this method.
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.SaveFileInComponentExist, out isFileSaveInComponent))
            {
                isFileSaveInComponent = false;
            }
            bool isUsedFileNameToPositionLogic = false;
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.FilenameToPositionEnabled, out isUsedFileNameToPositionLogic))
            {
                isUsedFileNameToPositionLogic = false;
            }
            // file2pos maps a file name to the length seen the last time that file was processed.
            // It is used only when FilenameToPositionEnabled is set, and it is written back to the
            // component once the loop ends.
            var file2pos = new Dictionary<string, long>();
            if (isUsedFileNameToPositionLogic)
            {
                file2pos = localComponent.GetFileNameToPosition();
            }
            WriteMessageLog($"Start AssigneDataManagerTask {localComponent.CompGuid}", EventLogEntryType.Information);
            while (localComponent.NumberOfProcessedFilesInIteration < MAX_NUMBER_OF_FILE_TO_PROCESS_IN_1_ITERATION &&
                localComponent.FilesPathAndProcessAttempts.Count > 0 &&
                localComponent.IsComponentProcessingFile == true)
            {
                WriteMessageLog($"Start AssigneDataManagerTask while {localComponent.CompGuid}", EventLogEntryType.SuccessAudit);
                localComponent.NumberOfProcessedFilesInIteration++;
                FilePathAndProcessAttempts filePathAndAttempts = null;
                FileProgress progress = null;
                var fileStreams = new List<FileStream>();
                string filePathTemp = null;

                try
                {
                    //get the protocol mapping of the component
                    string toslrLocationTempFolderPath = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.PQZProtocolFileTemp);
                    var mapping = FENROBEXAddOnManager.Instance.GetPQZProtocolMapping(toslrLocationTempFolderPath);
                    //Temp foler 
                    string tempFolderPath = SolsaVelsManager.Instance.GetTempFolderPath(localComponent);

                    //initializing the configeration to fill the info that iis  relevent for the process
                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    configurations.AddParamWithValue<string>(StandardConfigurationEnum.TempFolder, tempFolderPath);
                    configurations.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, localComponent.CompGuid.ToString());
                    configurations.AddParamWithValue(StandardConfigurationEnum.TimeZoneStr, localComponent.GetComponentTimeZoneStr());
                    bool useFullName;
                    if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UseFullFileNameInQuestureTable, out useFullName))
                    {
                        useFullName = false;
                    }
                    configurations.AddParamWithValue<bool>(StandardConfigurationEnum.UseFullFileNameInQuestureTable, useFullName);
                    bool dstData;
                    if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.DstDataExist, out dstData))
                    {
                        dstData = false;
                    }
                    configurations.AddParamWithValue<bool>(StandardConfigurationEnum.DstDataExist, dstData);
                    // IsCustomFormat is passed on only when the component actually has that
                    // configuration.
                    bool isCustomFormat = true;
                    if (localComponent.TryGetLastConfiguration(StandardConfigurationEnum.IsCustomFormat, out isCustomFormat))
                    {
                        configurations.AddParamWithValue<bool>(StandardConfigurationEnum.IsCustomFormat, isCustomFormat);
                    }
                    FileInfo fileToDownload = null;
                    // Dequeuing, the existence check and registering the file in FilesProgress
                    // happen under one lock, so a scan running at the same time cannot queue the
                    // same file again.
                    lock (_queueLock)
                    {
                        while (true)
                        {
                            // These returns leave the whole method, not just the dequeue loop, so
                            // the write-back of file2pos and the counter reset at the end do not
                            // run on these paths.
                            if (localComponent.CompStatus == ComponentStatus.Stoped)
                            {
                                localComponent.IsComponentProcessingFile = false;
                                return;
                            }
                            if (localComponent.FilesPathAndProcessAttempts.TryDequeue(out filePathAndAttempts) == false)
                            {
                                localComponent.IsComponentProcessingFile = false;
                                return;
                            }
                            if (filePathAndAttempts.IsMoreThenOneFile == true)
                            {
                                ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndAttempts as ComtradeFilePathAndProcessAttempts;
                                //if there is no data file we ignore it
                                if (!File.Exists(comtradeFilePath.DataFilePath))
                                {
                                    continue;
                                }
                                //if there is no config file we ignore it
                                if (!File.Exists(comtradeFilePath.ConfigFilePath))
                                {
                                    continue;
                                }
                                break;
                            }
                            if (File.Exists(filePathAndAttempts.FilePath))
                            {
                                break;
                            }
                        }
                        //if the file was found adding the file and the progress wiell be called
                        progress = new FileProgress();
                        FileInfo fileInfoComtradeConfig = null;//comtradeConfig FileInfo
                        if (filePathAndAttempts.IsMoreThenOneFile == true)
                        {
                            ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndAttempts as ComtradeFilePathAndProcessAttempts;
                            fileToDownload = new FileInfo(comtradeFilePath.DataFilePath);
                            fileInfoComtradeConfig = new FileInfo(comtradeFilePath.ConfigFilePath);
                        }
                        else
                        {
                            fileToDownload = new FileInfo(filePathAndAttempts.FilePath);
                        }

                        filePathTemp = filePathAndAttempts.FilePath;

                        localComponent.FilesProgress[fileToDownload.Name] = progress;
                        localComponent.ProcessingFileName = fileToDownload.Name;

                        // Any download-progress entries with the same names are dropped once the
                        // file moves into processing.
                        localComponent.DownloadFilesProgressCollection.Remove(fileToDownload.Name);
                        if (fileInfoComtradeConfig != null)
                        {
                            localComponent.DownloadFilesProgressCollection.Remove(fileInfoComtradeConfig.Name);
                        }
                    }
                    // A Comtrade open that fails with IOException is retried once, after 10 s for
                    // the config file and 20 s for the data file. A second failure propagates to
                    // the outer catch, which moves both files to bad files.
                    if (filePathAndAttempts.IsMoreThenOneFile == true)
                    {
                        ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndAttempts as ComtradeFilePathAndProcessAttempts;
                        //added the configfile stream and then the data file this is important for the process
                        try
                        {
                            fileStreams.Add(new FileStream(comtradeFilePath.ConfigFilePath, FileMode.Open, FileAccess.Read));
                        }
                        catch (IOException)
                        {
                            System.Threading.Thread.Sleep(10000);
                            fileStreams.Add(new FileStream(comtradeFilePath.ConfigFilePath, FileMode.Open, FileAccess.Read));
                        }
                        try
                        {
                            fileStreams.Add(new FileStream(comtradeFilePath.DataFilePath, FileMode.Open, FileAccess.Read));
                        }
                        catch (IOException)
                        {
                            System.Threading.Thread.Sleep(20000);
                            fileStreams.Add(new FileStream(comtradeFilePath.DataFilePath, FileMode.Open, FileAccess.Read));
                        }
                        //setup the specfic capture configurations according to the lcoal component if there are any
                        string comtradeTimeQualityCapture =
                        localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.ComtradeTimeQualityCapture);
                        configurations.AddParamWithValue<string>(StandardConfigurationEnum.ComtradeTimeQualityCapture, comtradeTimeQualityCapture);
                    }
                    else
                    {
                        //the deffult stream way to read the file:
                        string filePath = filePathAndAttempts.FilePath;
                        try
                        {
                            // A single file is opened for read and write, not read only.
                            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                            try
                            {
                                // Get File size
                                long size = 0;
                                // With the position map enabled, size becomes the previously seen
                                // length (0 if the name is unknown), and the map is updated to the
                                // current length before the file is processed.
                                if (isUsedFileNameToPositionLogic == true)
                                {
                                    file2pos.TryGetValue(fileToDownload.Name, out size);
                                    //update cashe dictionary
                                    file2pos[fileToDownload.Name] = fileStream.Length;
                                }
                                // An empty file finishes as Failed. A file whose length has not
                                // changed finishes as EmptyFileOrNoNewData. Both are passed to
                                // HandleFinishFile with Success, where neither is a success, so
                                // the file moves to bad files. For example, a 5000-byte file last
                                // seen at 5000 bytes ends here.
                                if (fileStream.Length == 0 || size == fileStream.Length)
                                {
                                    if (fileStream.Length == 0)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.Failed;
                                    }
                                    else
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.EmptyFileOrNoNewData;
                                    }
                                    fileStream.Close();
                                    HandleFinishFile(filePathAndAttempts, localComponent.CompGuid, FENROBEXDataManager.DataManagerHandleStatus.Success);
                                    // The continue skips the rest of this loop round and moves on
                                    // to the next queue item.
                                    continue;
                                }
                                else
                                {
                                    //If file size greether than last file size in caches dictionary, 
                                    //so set file left offset size to configurations
                                    configurations.AddParamWithValue(StandardConfigurationEnum.FileProcessFileSizeOffset, size);
                                }

                                fileStreams.Add(fileStream);
                            }
                            catch { }
                        }
                        catch (IOException)
                        {
                            System.Threading.Thread.Sleep(10000);
                            FileStream fileStream = new FileStream(filePathAndAttempts.FilePath, FileMode.Open, FileAccess.ReadWrite);
                            try
                            {
                                // Get File size
                                long size = 0;
                                if (isUsedFileNameToPositionLogic == true)
                                {
                                    file2pos.TryGetValue(fileToDownload.Name, out size);
                                    //update cashe dictionary
                                    file2pos[fileToDownload.Name] = fileStream.Length;
                                }
                                if (fileStream.Length == 0 || size == fileStream.Length)
                                {
                                    if (fileStream.Length == 0)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.Failed;
                                    }
                                    else
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.EmptyFileOrNoNewData;
                                    }
                                    fileStream.Close();
                                    HandleFinishFile(filePathAndAttempts, localComponent.CompGuid, FENROBEXDataManager.DataManagerHandleStatus.Success);
                                    continue;
                                }
                                else
                                {
                                    //If file size greether than last file size in caches dictionary, 
                                    //so set file left offset size to configurations
                                    configurations.AddParamWithValue(StandardConfigurationEnum.FileProcessFileSizeOffset, size);
                                }

                                fileStreams.Add(fileStream);
                            }
                            catch { }
                        }
                    }
                    #region Process File
                    FENROBEXRecordsContainer dataRecords = new FENROBEXRecordsContainer();
                    //first the binary will besent to the converter to conver, then the records are sent to the datamanager
                    IConverter converter = null;
                    bool isTypeNotSpecify = false;
                    // True means an add-on converter is used, and a null converter in that case is
                    // an error. False means the file is read with the built-in PQZIP or PQZ binary
                    // reader below.
                    if (CheckComponentConverter(localComponent, filePathAndAttempts.ConverterNeeded, out converter, out isTypeNotSpecify) == true)
                    {
                        //if the converter wasn't loaded but we should load it
                        if (converter == null)
                        {
                            throw new Exception("Fail to load converter add-on");
                        }
                        // The converter receives the open streams, config first for Comtrade,
                        // together with the XML configuration, and returns an id that the later
                        // calls use.
                        List<Stream> filesStream = new List<Stream>();
                        filesStream.AddRange(fileStreams);
                        Guid operationIdentifier;
                        List<String> errors = null;
                        string configXml = PQZxmlWriter.WriteParameterAndValueContainer(configurations, false);
                        var status = converter.InitiateConverter(configXml, filesStream, out operationIdentifier);
                        // Only Success from InitiateConverter starts the read loop. Any
                        // other code marks the file as failed and hands it to HandleFinishFile
                        // with Fail.
                        if (status.StatusCode == ConverterRecordCode.Success)
                        {
                            // Each GetNextRecord call writes one encoded record into the stream
                            // passed by reference, and the converter may replace or null that
                            // stream. The position is rewound so that PQZBinaryReader reads from
                            // the start.
                            Stream binaryStream = new MemoryStream();
                            status = converter.GetNextRecord(operationIdentifier, ref binaryStream, out errors);
                            progress.FileProcessProgress = converter.GetReadingPercentage(operationIdentifier);
                            localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, converter.GetReadingPercentage(operationIdentifier)); //double percentage of the whole file
                            if (binaryStream != null)
                            {
                                binaryStream.Position = 0;
                            }
                            else
                            {
                                filePathAndAttempts.Status = FileProcessStatus.Failed;
                            }
                            // The converter is polled until NoMoreRecords. A converter that never
                            // returns NoMoreRecords keeps this loop running.
                            while (status.StatusCode != ConverterRecordCode.NoMoreRecords)
                            {
                                // The file status follows a small state machine. A good record
                                // moves New to Success and Failed to PartSuccess. A bad record
                                // moves New to Failed and Success to PartSuccess. For example,
                                // good, good, bad gives Success, Success, PartSuccess, while bad
                                // then good gives Failed, PartSuccess.
                                if (status.StatusCode == ConverterRecordCode.Success)
                                {
                                    if (filePathAndAttempts.Status == FileProcessStatus.New)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.Success;
                                    }
                                    else if (filePathAndAttempts.Status == FileProcessStatus.Failed)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.PartSuccess;
                                    }
                                    try
                                    {
                                        // Each converter chunk may decode into several records,
                                        // and all of them count as not yet handled. A chunk that
                                        // fails to decode is dropped silently.
                                        FENROBEXRecordsContainer records = PQZBinaryReader.ReadMessage(binaryStream, mapping, false);
                                        progress.NumberOfNotHandleRecords += records.RecordsCount;
                                        dataRecords.AddRecords(records);
                                    }
                                    catch
                                    {
                                    }
                                    // A full batch is cleaned of overlapping PQZ records and sent
                                    // to the data manager, and the buffer is cleared before the
                                    // next record is read.
                                    if (dataRecords.RecordsCount >= MAX_NUMBER_OF_RECORDS_TO_INSERT_DB
                                        || dataRecords.GetSizeInBytes() > MAX_SIZE_IN_BYTES_OF_RECORDS)
                                    {
                                        FENROBEXRecordsContainer tempDataRecords;
                                        int numberOfRemovedRecords;
                                        RemoveOverlapPQZRecords(dataRecords, out tempDataRecords, out numberOfRemovedRecords);
                                        progress.NumberOfNotHandleRecords -= numberOfRemovedRecords;
                                        dataRecords.ClearRecords();
                                        await FENROBEXDataManager.Instance.HandleData(tempDataRecords, filePathAndAttempts, localComponent.CompGuid, true, false);
                                    }
                                    if (binaryStream != null)
                                    {
                                        // The previous stream is disposed and a new one is passed
                                        // for each record, so memory does not build up across a
                                        // long file.
                                        binaryStream.Dispose();
                                    }
                                    binaryStream = new MemoryStream();
                                    status = converter.GetNextRecord(operationIdentifier, ref binaryStream, out errors);
                                    if (binaryStream != null)
                                    {
                                        binaryStream.Position = 0;
                                        progress.FileProcessProgress = converter.GetReadingPercentage(operationIdentifier);
                                        localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, converter.GetReadingPercentage(operationIdentifier)); //double percentage of the whole file
                                    }
                                }
                                else
                                {
                                    if (filePathAndAttempts.Status == FileProcessStatus.New)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.Failed;
                                    }
                                    else if (filePathAndAttempts.Status == FileProcessStatus.Success)
                                    {
                                        filePathAndAttempts.Status = FileProcessStatus.PartSuccess;
                                    }
                                    ParseErrorEnum error;
                                    // The status description is stored as the file's ParseError
                                    // only when it exactly names a ParseErrorEnum value.
                                    if (!string.IsNullOrEmpty(status.StatusDescription) && Enum.TryParse<ParseErrorEnum>(status.StatusDescription, out error))
                                        filePathAndAttempts.ParseError = error;

                                    if (binaryStream != null)
                                    {
                                        binaryStream.Dispose();
                                    }
                                    binaryStream = new MemoryStream();
                                    status = converter.GetNextRecord(operationIdentifier, ref binaryStream, out errors);
                                    if (binaryStream != null)
                                    {
                                        binaryStream.Position = 0;
                                        progress.FileProcessProgress = converter.GetReadingPercentage(operationIdentifier);
                                    }
                                }
                            }
                            if (binaryStream != null)
                            {
                                binaryStream.Dispose();
                            }
                            filesStream = null;
                            // The file streams are closed before the final hand-off, because the
                            // callback may move or delete the files.
                            foreach (FileStream fs in fileStreams)
                            {
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                            }
                            FENROBEXRecordsContainer lastDataRecords;
                            int numberOfLastRemovedRecords;
                            RemoveOverlapPQZRecords(dataRecords, out lastDataRecords, out numberOfLastRemovedRecords);
                            progress.NumberOfNotHandleRecords -= numberOfLastRemovedRecords;
                            dataRecords.ClearRecords();
                            // The remaining records are always sent, even when there are none. The
                            // data manager then calls HandleFinishFile, which finishes the file
                            // from its accumulated status.
                            await FENROBEXDataManager.Instance.HanadleDataAsyncNotInQueu(lastDataRecords, filePathAndAttempts, localComponent.CompGuid, HandleFinishFile, true);
                            binaryStream = null;
                        }
                        else
                        {
                            filesStream = null;
                            foreach (FileStream fs in fileStreams)
                            {
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                            }
                            // The attempt count is set to 1 so that HandleFinishFile's Fail branch
                            // (which retries while attempts are below 1) does not re-queue the
                            // file and moves it straight to bad files.
                            filePathAndAttempts.ProcessAttempts = 1;
                            filePathAndAttempts.Status = FileProcessStatus.Failed;
                            string errorMsg = "Fail to read file : " + status.StatusCode + ". error : " + status.StatusDescription;
                            WriteMessageLog(errorMsg, EventLogEntryType.Error);
                            HandleFinishFile(filePathAndAttempts, localComponent.CompGuid, FENROBEXDataManager.DataManagerHandleStatus.Fail);
                        }
                    }
                    else
                    {
                        //read the file using the local binary reader
                        try
                        {
                            bool doCalculateTime = DoCalculateTime(localComponent);
                            BinaryReaderAPI reader = null;
                            FileInfo processedFileInfo = new FileInfo(filePathAndAttempts.FilePath);
                            // The PQZIP reader is used for PQIZP components and for files ending
                            // in .pqzip or .epqzip. Everything else is read with PQZBinaryReader
                            // using the protocol mapping.
                            if (IsPQIZPComponent(localComponent) || processedFileInfo.Extension.ToLower().Equals(PQZIP_EXTENSION) || processedFileInfo.Extension.ToLower().Equals(PQZIP_EXTENSION_EVENT))
                            {
                                reader = new PQZIPReader(fileStreams.First());
                            }
                            else
                            {
                                reader = new PQZBinaryReader(fileStreams.First(), mapping, true, false, true);
                                // For PQZTransfer and PQZTransferEvent units the item is flagged
                                // so that enabled configurations get added downstream.
                                if (localComponent.UnitType == ComponentUnitTypeEnum.PQZTransfer.ToString() || localComponent.UnitType == ComponentUnitTypeEnum.PQZTransferEvent.ToString())
                                {
                                    filePathAndAttempts.IsNeedToAddEnabledConfiguratiosn = true;
                                }
                                ((PQZBinaryReader)reader).SkipUpdateQuerySettings = true;
                            }
                            // The using block disposes the reader on every exit, including
                            // exceptions, which go to the catch below.
                            using (reader)
                            {
                                FENROBEXRecordBase record = null;
                                ReadRecordStatus readStatus = reader.GetNextRecord(out record);
                                progress.FileProcessProgress = reader.ReadingPercentage;
                                localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, reader.ReadingPercentage);
                                bool isDataSent = false;
                                while (readStatus.Status != RecordCode.EndOfStream)
                                {
                                    if (readStatus.Status == RecordCode.Success || readStatus.Status == RecordCode.SuccessWithWarnings)
                                    {
                                        if (filePathAndAttempts.Status == FileProcessStatus.New)
                                        {
                                            filePathAndAttempts.Status = FileProcessStatus.Success;
                                        }
                                        else if (filePathAndAttempts.Status == FileProcessStatus.Failed)
                                        {
                                            filePathAndAttempts.Status = FileProcessStatus.PartSuccess;
                                        }
                                        if (record != null)
                                        {
                                            // Configuration records are added with priority over
                                            // data records in the container, and only non-null
                                            // records are counted.
                                            dataRecords.AddRecordWithPriorityToConfigurationRecord(record);
                                            progress.NumberOfNotHandleRecords++;
                                        }
                                        if (dataRecords.RecordsCount >= MAX_NUMBER_OF_RECORDS_TO_INSERT_DB
                                            || dataRecords.GetSizeInBytes() > MAX_SIZE_IN_BYTES_OF_RECORDS)
                                        {
                                            isDataSent = true;
                                            // The batch is copied before the shared container is
                                            // cleared, so the data manager gets records that this
                                            // loop will not touch again.
                                            FENROBEXRecordsContainer recordsToHandle = new FENROBEXRecordsContainer(dataRecords);
                                            dataRecords.ClearRecords();
                                            await FENROBEXDataManager.Instance.HandleData(recordsToHandle, filePathAndAttempts, localComponent.CompGuid, doCalculateTime, false);
                                        }
                                        // Warnings do not change the file status. Each distinct
                                        // warning message stores one FileProcessReadRecordError
                                        // event with the file name and the message.
                                        if (readStatus.Status == RecordCode.SuccessWithWarnings)
                                        {
                                            foreach (string readErrorMsg in readStatus.ErrorMsgs.Distinct().ToList())
                                            {
                                                ConfigurationParameterAndValueContainer eventConfigurations = new ConfigurationParameterAndValueContainer();
                                                FENROBEXValue<ListValuesContainer<string>> eventParams = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { new FileInfo(fileStreams.First().Name).Name, readErrorMsg }, FENROBEXType.VSTRING);
                                                eventConfigurations.Add(StandardConfigurationEnum.EventsParameters, eventParams);
                                                SystemEvent readRecordEvent = new SystemEvent(localComponent.CompGuid, EventClass.FileProcessReadRecordError, PQZDateTime.UtcNowTelroLor, eventConfigurations, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                                                localComponent.InsertEvent(readRecordEvent, insertAdditionalData: true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (filePathAndAttempts.Status == FileProcessStatus.New)
                                        {
                                            filePathAndAttempts.Status = FileProcessStatus.Failed;
                                        }
                                        else if (filePathAndAttempts.Status == FileProcessStatus.Success)
                                        {
                                            filePathAndAttempts.Status = FileProcessStatus.PartSuccess;
                                        }
                                        foreach (string readErrorMsg in readStatus.ErrorMsgs.Distinct().ToList())
                                        {
                                            ConfigurationParameterAndValueContainer eventConfigurations = new ConfigurationParameterAndValueContainer();
                                            FENROBEXValue<ListValuesContainer<string>> eventParams = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { new FileInfo(fileStreams.First().Name).Name, readErrorMsg }, FENROBEXType.VSTRING);
                                            eventConfigurations.Add(StandardConfigurationEnum.EventsParameters, eventParams);
                                            SystemEvent readRecordEvent = new SystemEvent(localComponent.CompGuid, EventClass.FileProcessReadRecordError, PQZDateTime.UtcNowTelroLor, eventConfigurations, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                                            localComponent.InsertEvent(readRecordEvent, insertAdditionalData: true);
                                        }
                                    }
                                    readStatus = reader.GetNextRecord(out record);
                                    progress.FileProcessProgress = reader.ReadingPercentage;
                                    localComponent.AllFilesProcessProgress = UpdateOverallPercentage(localComponent, reader.ReadingPercentage);
                                }
                                foreach (FileStream fs in fileStreams)
                                {
                                    if (fs != null)
                                    {
                                        fs.Close();
                                    }
                                }
                                // Any remaining records go to the data manager with
                                // HandleFinishFile as the finish callback.
                                if (dataRecords.RecordsCount > 0)
                                {
                                    await FENROBEXDataManager.Instance.HanadleDataAsyncNotInQueu(dataRecords, filePathAndAttempts, localComponent.CompGuid, HandleFinishFile, doCalculateTime);
                                }
                                else
                                {
                                    FENROBEXDataManager.DataManagerHandleStatus handleStatus = FENROBEXDataManager.DataManagerHandleStatus.Success;
                                    // A file that produced no records in any batch is finished as
                                    // a Fail with both record counters set to 1. Under
                                    // MAX_ATTEMPTS_NUMBER it is re-queued once before going to bad
                                    // files.
                                    if (!isDataSent)
                                    {
                                        handleStatus = FENROBEXDataManager.DataManagerHandleStatus.Fail;
                                        progress.NumOfHandleRecords = 1;
                                        progress.NumberOfNotHandleRecords = 1;
                                        filePathAndAttempts.Status = FileProcessStatus.Failed;
                                    }
                                    HandleFinishFile(filePathAndAttempts, localComponent.CompGuid, handleStatus);
                                }
                                readStatus = null;
                            }
                            reader = null;
                        }
                        catch (Exception exc)
                        {
                            // A read error closes the streams and hands the file to
                            // HandleFinishFile as a Fail, which re-queues it once or moves it to
                            // bad files.
                            foreach (FileStream fs in fileStreams)
                            {
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                            }
                            filePathAndAttempts.Status = FileProcessStatus.Failed;
                            string errorMsg = "Fail to read file. error : " + exc.Message;
                            WriteMessageLog(errorMsg, EventLogEntryType.Error);
                            HandleFinishFile(filePathAndAttempts, localComponent.CompGuid, FENROBEXDataManager.DataManagerHandleStatus.Fail);
                        }
                    }
                    #endregion Process File
                    mapping = null;
                    dataRecords = null;
                    converter = null;
                }
                catch (Exception x)
                {
                    WriteMessageLog($"File Process - Exception was thrown : {x.Message}", EventLogEntryType.Error);

                    //close any fileStreams remained that are not null
                    foreach (FileStream fStream in fileStreams)
                    {
                        if (fStream != null)
                        {
                            fStream.Close();
                        }
                    }
                    //move the problematic files to badfile with their paths
                    if (filePathAndAttempts.IsMoreThenOneFile == true)
                    {
                        ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndAttempts as ComtradeFilePathAndProcessAttempts;
                        MoveToBadFiles(localComponent, comtradeFilePath.DataFilePath);
                        MoveToBadFiles(localComponent, comtradeFilePath.ConfigFilePath);
                    }
                    else //not Comtrade type file
                    {
                        if ((x is IOException) == false)
                        {
                            MoveToBadFiles(localComponent, filePathTemp);
                        }
                    }
                    if (string.IsNullOrEmpty(filePathTemp) == false)
                    {
                        FileInfo FileInformation = new FileInfo(filePathTemp);
                        localComponent.FilesProgress.Remove(FileInformation.Name);
                    }
                    // When the component can continue, a nested pass over the same queue runs
                    // synchronously here, and this thread blocks until it finishes. After that,
                    // the outer loop goes on to its own while check.
                    if (IsComponentNeedsToContinueDataProcess(localComponent))
                    {
                        if (IsDataManagerCanInsertComponentTask(localComponent.CompGuid))
                        {
                            AssigneDataManagerTask(localComponent).Wait();
                        }
                        else
                        {
                            localComponent.IsComponentProcessingFile = false;
                        }
                    }
                    else
                    {
                        localComponent.IsComponentProcessingFile = false;
                    }
                }
                //clearing the resources
                filePathAndAttempts = null;
                progress = null;
                fileStreams = null;
                filePathTemp = null;
            }
            // The position map is written back once after the loop, so lengths recorded for every
            // file in this pass persist for the next one.
            if (isUsedFileNameToPositionLogic == true)
            {
                localComponent.UpdateFileNameToPosition(file2pos);
            }
            // The counter is reset so that the next pass can again process up to 50 files.
            localComponent.NumberOfProcessedFilesInIteration = 0;
            if (localComponent.NumberOfFilesInQueue == 0)
            {
                localComponent.AllFilesProcessProgress = -1;
            }
            WriteMessageLog($"Finish AssigneDataManagerTask {localComponent.CompGuid}", EventLogEntryType.Information);
        }

        /// <summary>
        /// Overall progress is the share of files already finished plus this file's share.
        /// singleFileProgress is a fraction, where 1 is a whole file. For example, with 4 files in
        /// the pass, 2 still queued and the current one half done: (4 - 3) / 4 * 100 = 25, plus 0.5
        /// * 100 / 4 = 12.5, gives 37.5.
        /// </summary>
        private static double UpdateOverallPercentage(FENROBEXPhysicalComponent localComponent, double singleFileProgress)
        {
            return (localComponent.TotalNumberOfFilesToProcess - (localComponent.NumberOfFilesInQueue + 1d)) / localComponent.TotalNumberOfFilesToProcess * 100d + (singleFileProgress) * 100d / localComponent.TotalNumberOfFilesToProcess;
        }

        /// <summary>
        /// Returns a new container. Non-PQZ records come first in their original order, followed by
        /// the PQZ records sorted by StartTime with overlapping ones thinned. The input container
        /// is left unchanged; callers clear it themselves.
        /// </summary>
        private static void RemoveOverlapPQZRecords(FENROBEXRecordsContainer records, out FENROBEXRecordsContainer dataRecords, out int numberOfRemovedRecords)
        {
            dataRecords = new FENROBEXRecordsContainer();
            numberOfRemovedRecords = 0;
            #region Check Overlap
            List<BasePQZRecord> basePQZRecords = new List<BasePQZRecord>();
            foreach (FENROBEXRecordBase rb in records.GetRecords())
            {
                if (rb is BasePQZRecord)
                {
                    basePQZRecords.Add(rb as BasePQZRecord);
                }
                else
                {
                    dataRecords.AddRecord(rb);
                }
            }
            basePQZRecords = basePQZRecords.OrderBy(r => r.StartTime).ToList();
            // Each removal uses i-- before continue, so the same index is checked again against
            // its new neighbour. When i is 0 and the first element is removed, i becomes -1 and
            // then 0.
            for (int i = 0; i < basePQZRecords.Count - 1; i++)
            {
                if (basePQZRecords[i].EndTime > basePQZRecords[i + 1].StartTime)
                {
                    // A record that lies entirely inside the previous one is dropped.
                    if (basePQZRecords[i + 1].EndTime <= basePQZRecords[i].EndTime)
                    {
                        basePQZRecords.RemoveAt(i + 1);
                        i--;
                        continue;
                    }
                    // For a partial overlap, the overlap is measured against the shorter record,
                    // and that shorter record is dropped if more than 10% of it is covered. For
                    // example, A 0–60 s and B 50–120 s overlap by 10 s; 10 / 60 ≈ 0.17, so A is
                    // dropped. A 0–60 s and B 58–200 s overlap by 2 s; 2 / 60 ≈ 0.03, so both are
                    // kept.
                    double totalSecondsFirstPower = (basePQZRecords[i].EndTime - basePQZRecords[i].StartTime).TotalSeconds;
                    double totalSecondsSecondPower = (basePQZRecords[i + 1].EndTime - basePQZRecords[i + 1].StartTime).TotalSeconds;
                    double totalSecondsDifference = (basePQZRecords[i].EndTime - basePQZRecords[i + 1].StartTime).TotalSeconds;
                    //compare with shorter power duration time
                    if (totalSecondsFirstPower < totalSecondsSecondPower)
                    {
                        //more than 10% overlap
                        if (totalSecondsDifference / totalSecondsFirstPower > 0.1)
                        {
                            basePQZRecords.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                    else
                    {
                        //more than 10% overlap
                        if (totalSecondsDifference / totalSecondsSecondPower > 0.1)
                        {
                            basePQZRecords.RemoveAt(i + 1);
                            i--;
                            continue;
                        }
                    }
                }
            }
            foreach (BasePQZRecord record in basePQZRecords)
            {
                dataRecords.AddRecord(record);
            }
            #endregion
        }
        #endregion Process Files Methods

        /// <summary>
        /// Reads the component's DataFileExtension setting. No value, an empty value, PQZ or PQZIP
        /// means the built-in reader (false). For NOT_SPECIFY the file's own ConverterNeeded
        /// decides, by the same rule. Any other name is looked up through FENROBEXAddOnManager and
        /// returns true, even if the lookup gives null.
        /// </summary>
        private bool CheckComponentConverter(FENROBEXPhysicalComponent comp, string converterNeeded, out IConverter converter, out bool isTypeNotSpecify)
        {
            converter = null;
            isTypeNotSpecify = false;
            CustomConfiguration customConfiguration = new CustomConfiguration(CustomConfigurationEnum.DataFileExtension, FENROBEXType.STRING);
            var conRec = comp.GetLastConfiguration(customConfiguration);
            BaseValue value = conRec.ConfigurationValue;
            if (value is NoValue)
            {
                return false;
            }

            FENROBEXValue<string> stringValue = value as FENROBEXValue<string>;
            if (stringValue != null && string.IsNullOrEmpty(stringValue.Value) == false)
            {
                #region local converter Check

                if (stringValue.Value.Equals("NOT_SPECIFY"))
                {
                    isTypeNotSpecify = true;
                    // A NOT_SPECIFY file with an empty converter name (an extension outside
                    // GetNewFinalFileInfo's list) is read with the built-in reader.
                    if (String.IsNullOrEmpty(converterNeeded))
                        return false;
                    else
                    {
                        if (converterNeeded.Equals(PQZ_CONVERTER) || converterNeeded.Equals(PQZIP_CONVERTER))
                        {
                            return false;
                        }
                        else
                        {
                            converter = FENROBEXAddOnManager.Instance.GetConverterByName(converterNeeded);
                            return true;
                        }
                    }
                }
                // Reached only when the setting is not NOT_SPECIFY. For example, COMTRADE loads
                // the add-on converter of that name, and PQZ falls back to the built-in reader.
                if (stringValue.Value.Equals(PQZ_CONVERTER) || stringValue.Value.Equals(PQZIP_CONVERTER))
                {
                    return false;
                }
                else
                {
                    converter = FENROBEXAddOnManager.Instance.GetConverterByName(stringValue.Value);
                    return true;
                }
                #endregion local converter Check
            }
            return false;
        }

        /// <summary>
        /// True only when UnitType parses as an enum name or value equal to PQIZP. An unparsable
        /// UnitType returns false.
        /// </summary>
        private bool IsPQIZPComponent(FENROBEXPhysicalComponent comp)
        {
            ComponentUnitTypeEnum componentUnitType;
            if (Enum.TryParse(comp.UnitType, out componentUnitType))
            {
                if (componentUnitType == ComponentUnitTypeEnum.PQIZP)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Returns false, meaning no time calculation, for PQIZP, SPM, SPMTYPE2 and PQZTransfer
        /// units. Every other unit type returns true, including PQZTransferEvent and UnitType
        /// strings that do not parse.
        /// </summary>
        public bool DoCalculateTime(FENROBEXPhysicalComponent comp)
        {
            ComponentUnitTypeEnum componentUnitType;
            if (Enum.TryParse(comp.UnitType, out componentUnitType))
            {
                if (componentUnitType == ComponentUnitTypeEnum.PQIZP || componentUnitType == ComponentUnitTypeEnum.SPM || componentUnitType == ComponentUnitTypeEnum.SPMTYPE2 || componentUnitType == ComponentUnitTypeEnum.PQZTransfer)
                {
                    return false;
                }
            }
            return true;
        }

        #region Add files to files container
        /// <summary>
        /// This method get's a list of fileInfo and return a list of Tuple of fileInfo when the second value is the confog file and the first is the data file for comtrade
        /// </summary>
        /// <param name="files"></param>
        /// <returns>Return a list of Tuples of data file and config file</returns>
        public IEnumerable<Tuple<FileInfo, FileInfo>> CreateComtradeFiles(IEnumerable<FileInfo> files)
        {
            // Sorting by name puts a data file and a config file with the same base name next to
            // each other, so one pass over neighbours finds every pair. Each tuple holds the data
            // file first and the config file second.
            List<FileInfo> sortedFiles = files.ToList().OrderBy(f => f.Name).ToList();
            List<Tuple<FileInfo, FileInfo>> tupleFilesInfoList = new List<Tuple<FileInfo, FileInfo>>();
            //travel the list and checks extentions and create a couples of file infos that will match
            for (int i = 0, n = sortedFiles.Count - 1; i < n;)
            {
                string currentFileName = Path.GetFileNameWithoutExtension(sortedFiles[i].Name);
                string currentFileExtention = sortedFiles[i].Extension.ToLower();
                string nextFileName = Path.GetFileNameWithoutExtension(sortedFiles[i + 1].Name);
                string nextFileExtention = sortedFiles[i + 1].Extension.ToLower();
                // Base names are compared case-sensitively, while extensions are lower-cased. A
                // matched pair is consumed even if its extensions are not .cfg/.dat, so a.txt next
                // to a.dat yields nothing. For example, a.cfg, a.dat, b.dat, c.cfg, c.dat gives
                // the pairs a and c, and b.dat is left out.
                if (currentFileName.Equals(nextFileName))
                {
                    if (nextFileExtention.Equals(COMTRADE_DATA_EXTENSION) && currentFileExtention.Equals(COMTRADE_CONFIG_EXTENSION))
                    {
                        Tuple<FileInfo, FileInfo> tupledFilesInfo = new Tuple<FileInfo, FileInfo>(sortedFiles[i + 1], sortedFiles[i]);
                        tupleFilesInfoList.Add(tupledFilesInfo);
                    }
                    if (nextFileExtention.Equals(COMTRADE_CONFIG_EXTENSION) && currentFileExtention.Equals(COMTRADE_DATA_EXTENSION))
                    {
                        Tuple<FileInfo, FileInfo> tupledFilesInfo = new Tuple<FileInfo, FileInfo>(sortedFiles[i], sortedFiles[i + 1]);
                        tupleFilesInfoList.Add(tupledFilesInfo);
                    }
                    i += 2;
                    continue;
                }
                i++;
            }
            return tupleFilesInfoList;
        }
        /// <summary>
        /// This method created for not specific converter and listing the files - comtrade files are paired with the comtrade converter, other files get the converter by their extension in item3
        /// </summary>
        /// <param name="files">The File infos tha are sent to process</param>
        /// <returns>the filenames and the configfiles.</returns>
        public IEnumerable<Tuple<FileInfo, FileInfo, string>> CreateListFilesForNotSpecifyConverterType(IEnumerable<FileInfo> files)
        {
            // Same neighbour pairing as CreateComtradeFiles, but other files are kept as single
            // entries with a converter name in Item3. Comtrade files without a partner are left
            // out.
            List<FileInfo> sortedFiles = files.ToList().OrderBy(f => f.Name).ToList();
            List<Tuple<FileInfo, FileInfo, string>> tupleFilesInfoList = new List<Tuple<FileInfo, FileInfo, string>>();
            //travel the list and checks extentions and create a couples of file infos that will match
            int i = 0;
            for (int n = sortedFiles.Count - 1; i < n;)
            {
                string fileName1 = Path.GetFileNameWithoutExtension(sortedFiles[i].Name);
                string fileExtension1 = sortedFiles[i].Extension.ToLower();
                // A .dat or .cfg file whose neighbour has a different base name is skipped one
                // step, so its own neighbour gets its own turn.
                if (fileExtension1.Equals(COMTRADE_DATA_EXTENSION) || fileExtension1.Equals(COMTRADE_CONFIG_EXTENSION))
                {
                    string fileName2 = Path.GetFileNameWithoutExtension(sortedFiles[i + 1].Name);
                    string fileExtension2 = sortedFiles[i + 1].Extension.ToLower();
                    if (fileName1.Equals(fileName2))
                    {
                        if (fileExtension2.Equals(COMTRADE_DATA_EXTENSION) && fileExtension1.Equals(COMTRADE_CONFIG_EXTENSION))
                        {
                            Tuple<FileInfo, FileInfo, string> tupledFilesInfo = new Tuple<FileInfo, FileInfo, string>(sortedFiles[i + 1], sortedFiles[i], COMTRADE_CONVERTER);
                            tupleFilesInfoList.Add(tupledFilesInfo);
                        }
                        if (fileExtension2.Equals(COMTRADE_CONFIG_EXTENSION) && fileExtension1.Equals(COMTRADE_DATA_EXTENSION))
                        {
                            Tuple<FileInfo, FileInfo, string> tupledFilesInfo = new Tuple<FileInfo, FileInfo, string>(sortedFiles[i], sortedFiles[i + 1], COMTRADE_CONVERTER);
                            tupleFilesInfoList.Add(tupledFilesInfo);
                        }
                        i += 2;
                    }
                    else
                    {
                        i++;
                    }
                    continue;
                }
                //in case is another format that we need to check extension
                //in this case we creating the Tuple obj with the file and the converter accodring to the extension name
                else
                {
                    Tuple<FileInfo, FileInfo, string> fileInfo1FromAnotherFormatType = GetNewFinalFileInfo(sortedFiles[i], fileExtension1);
                    tupleFilesInfoList.Add(fileInfo1FromAnotherFormatType);
                    i++;
                    continue;
                }
            }

            //This is for the last file in the files 
            if (i < sortedFiles.Count)
            {
                string fileName1 = Path.GetFileNameWithoutExtension(sortedFiles[i].Name);
                string fileExtension1 = sortedFiles[i].Extension.ToLower();
                if (!fileExtension1.Equals(COMTRADE_DATA_EXTENSION) && !fileExtension1.Equals(COMTRADE_CONFIG_EXTENSION))
                {
                    Tuple<FileInfo, FileInfo, string> fileInfo1FromAnotherFormatType = GetNewFinalFileInfo(sortedFiles[i], fileExtension1);
                    tupleFilesInfoList.Add(fileInfo1FromAnotherFormatType);
                }
            }
            return tupleFilesInfoList;
        }

        /// <summary>
        /// This function set the final file type and the converter we need to use with it.
        /// </summary>
        /// <param name="fileInfo">the specific file info tha set it's format type and converter</param>
        /// <param name="fileExtension1">the format type of the file</param>
        /// <returns></returns>
        private static Tuple<FileInfo, FileInfo, string> GetNewFinalFileInfo(FileInfo fileInfo, string fileExtension1)
        {
            // Maps a lower-cased extension to a converter name. For example, .pqzn gives PQZ. Any
            // extension not listed, .epqzip included, gives an empty name, which
            // CheckComponentConverter treats as the built-in reader.
            string converterNeeded = "";
            switch (fileExtension1)
            {
                case PQZIP_EXTENSION: converterNeeded = PQZIP_CONVERTER; break;
                case PQZN_EXTENSION: converterNeeded = PQZ_CONVERTER; break;
                case PQZ_EXTENSION: converterNeeded = PQZ_CONVERTER; break;
                case PQDIF_EXTENSION: converterNeeded = PQDIF_CONVERTER; break;
            }
            return new Tuple<FileInfo, FileInfo, string>(fileInfo, null, converterNeeded);
        }

        #endregion Add files to files container

        #region Handle Finish Process Methods

        /// <summary>
        /// Finish callback for a processed file, called directly from AssigneDataManagerTask or
        /// passed to the data manager. The component is looked up by Guid, so nothing happens if it
        /// no longer exists. Success means back up or delete, record the status and store an event.
        /// Fail means re-queue or reject. Afterwards a new pass may be scheduled.
        /// </summary>
        private void HandleFinishFile(FilePathAndProcessAttempts filePathAndAttempts,
                            Guid compGuid, FENROBEXDataManager.DataManagerHandleStatus status)
        {

            #region UPDATE FILES INFORMATION

            //get the phisical component from its Guid
            FENROBEXPhysicalComponent localComponent = (FENROBEXPhysicalComponent)SolsaVelsManager.Instance.GetComponent(compGuid);

            if (localComponent != null)
            {
                //insert all to a List
                List<string> fileNames = new List<string>();
                // A Comtrade item finishes both its data and config files the same way.
                if (filePathAndAttempts.IsMoreThenOneFile == true)
                {
                    ComtradeFilePathAndProcessAttempts comtradeFilePath = filePathAndAttempts as ComtradeFilePathAndProcessAttempts;
                    fileNames.Add(comtradeFilePath.DataFilePath);
                    fileNames.Add(comtradeFilePath.ConfigFilePath);
                }
                else
                {
                    fileNames.Add(filePathAndAttempts.FilePath);
                }

                //update the log for the event and remove the file from the process in esch case
                EventClass eventClass;
                bool success = false;
                // A Success handle status still looks at the file's own status. Only
                // FileProcessStatus.Success backs up or deletes the file; PartSuccess, Failed and
                // EmptyFileOrNoNewData all move it to bad files.
                switch (status)
                {
                    case FENROBEXDataManager.DataManagerHandleStatus.Success:
                        switch (filePathAndAttempts.Status)
                        {
                            case FileProcessStatus.Success:
                                eventClass = EventClass.FileProcessSucceeded;
                                success = true;
                                break;
                            case FileProcessStatus.PartSuccess:
                                eventClass = EventClass.PushFilePartialSucceededToRemoteCompoment;
                                success = false;
                                break;
                            case FileProcessStatus.Failed:
                            default:
                                eventClass = EventClass.FileProcessFailed;
                                success = false;
                                break;
                        }
                        foreach (string fileName in fileNames)
                        {
                            FileInfo FileInformation = new FileInfo(fileName);
                            if (success == true)
                            {
                                //move the file to the old folder in the component
                                if (localComponent.DoBackupFiles == true)
                                {
                                    MoveToBackup(localComponent, fileName);
                                }
                                else
                                {
                                    File.Delete(fileName);
                                }
                            }
                            else
                            {
                                //move the file to the not success folder in the Component
                                MoveToBadFiles(localComponent, fileName);
                            }
                            //remove the file from the progress.

                            localComponent.FilesProgress.Remove(FileInformation.Name);

                            // The status row is written in the same order as HandleFinishPushFile:
                            // HighestIndexFile, then CurrentHighestIndexFile, then a direct
                            // update, and an insert when the update reports false.
                            if (localComponent.HighestIndexFile.Count != 0)
                            {
                                UpdateFileStatus(filePathAndAttempts, localComponent, fileName, FileInformation, localComponent.HighestIndexFile);
                            }
                            else if (localComponent.CurrentHighestIndexFile.Count != 0)
                            {
                                UpdateFileStatus(filePathAndAttempts, localComponent, fileName, FileInformation, localComponent.CurrentHighestIndexFile);
                            }
                            else if (localComponent.UpdateFiledStatus(fileName, filePathAndAttempts.Status.ToString(), _fileParam) == false)
                            {
                                localComponent.InsertItems(new List<StatusItem>() { new StatusItem(FileInformation.Name, filePathAndAttempts.Status.ToString(), filePathAndAttempts.ParseError.ToString()) }, new MappingStatusParameter(FILES_TABLE_NAME));
                            }
                            //update the event table with the added event
                            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                            FENROBEXValue<ListValuesContainer<string>> paramValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { FileInformation.Name }, FENROBEXType.VSTRING);
                            configurations.Add(StandardConfigurationEnum.EventsParameters, paramValue);
                            SystemEvent fileProcessed = new SystemEvent(compGuid, eventClass, PQZDateTime.UtcNowTelroLor, configurations, (byte)30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                            localComponent.InsertEvent(fileProcessed, insertAdditionalData: true);
                        }
                        break;
                    case FENROBEXDataManager.DataManagerHandleStatus.Fail:
                        //if there are still aattempts to proccess the file the file will be added again for tryouts - else it will go to bad file
                        if (filePathAndAttempts.ProcessAttempts < MAX_ATTEMPTS_NUMBER)
                        {
                            filePathAndAttempts.ProcessAttempts += 1;
                            localComponent.FilesPathAndProcessAttempts.Enqueue(filePathAndAttempts);
                            foreach (string fileName in fileNames)
                            {
                                FileInfo FileInformation = new FileInfo(fileName);
                                localComponent.FilesProgress.Remove(FileInformation.Name);
                            }
                        }
                        else
                        {
                            foreach (string fileName in fileNames)
                            {
                                //move the file to the not success folder in the Component
                                MoveToBadFiles(localComponent, fileName);
                                FileInfo FileInformation = new FileInfo(fileName);
                                if (localComponent.UpdateFiledStatus(fileName, filePathAndAttempts.Status.ToString(), _fileParam) == false)
                                {
                                    localComponent.InsertItems(new List<StatusItem>() { new StatusItem(FileInformation.Name, filePathAndAttempts.Status.ToString(), string.Empty) }, new MappingStatusParameter(FILES_TABLE_NAME));
                                }
                                //update the event table with the added event
                                ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                                FENROBEXValue<ListValuesContainer<string>> paramValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { FileInformation.Name }, FENROBEXType.VSTRING);
                                configurations.Add(StandardConfigurationEnum.EventsParameters, paramValue);
                                SystemEvent fileProcessed = new SystemEvent(compGuid, EventClass.FileProcessFailed, PQZDateTime.UtcNowTelroLor, configurations, (byte)30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                                localComponent.InsertEvent(fileProcessed, insertAdditionalData: true);
                                localComponent.InsertEvent(fileProcessed, insertAdditionalData: true);
                            }
                        }

                        break;
                    // Any other handle status throws to the caller, and the files are left where
                    // they are.
                    default:
                        throw new NotSupportedException();
                }

                // Below the per-pass cap the running loop carries on by itself. At the cap, a new
                // AssigneDataManagerTask is started on the FileProcess scheduler to take the
                // remaining queue.
                if (IsComponentNeedsToContinueDataProcess(localComponent))
                {
                    if (IsDataManagerCanInsertComponentTask(localComponent.CompGuid))
                    {
                        if (localComponent.NumberOfProcessedFilesInIteration >= MAX_NUMBER_OF_FILE_TO_PROCESS_IN_1_ITERATION)
                        {
                            TaskFactory factory = new TaskFactory(PQTaskScheduler.FileProcessInstance);
                            factory.StartNew(async (LocalCompObj) =>
                            {
                                FENROBEXPhysicalComponent comp = LocalCompObj as FENROBEXPhysicalComponent;
                                if (comp != null)
                                {
                                    await this.AssigneDataManagerTask(comp);
                                }
                            }, localComponent);
                            return;
                        }
                    }
                    else
                    {
                        localComponent.IsComponentProcessingFile = false;
                        return;
                    }
                }
                else
                {
                    localComponent.IsComponentProcessingFile = false;
                }
            }
            #endregion UPDATE FILES INFORMATION
        }

        /// <summary>
        /// Writes a file's status row, looking up the stored directory through GetFilePath. If the
        /// directory contains any of highestIndexFile's values (the keys are ignored), the row is
        /// updated; otherwise it is deleted. Both fall back to inserting a row when they report
        /// false, and a file with no stored directory is simply inserted.
        /// </summary>
        private void UpdateFileStatus(FilePathAndProcessAttempts filePathAndAttempts, FENROBEXPhysicalComponent localComponent, string filePath, FileInfo fi, Dictionary<string, string> highestIndexFile)
        {
            MappingStatusParameter mappingStatusParameter = new MappingStatusParameter(FILES_TABLE_NAME);
            bool isFileExistInMap = false;
            var fileDir = localComponent.GetFilePath(filePath, mappingStatusParameter);
            if (!String.IsNullOrEmpty(fileDir))
            {
                //checking and updating the status with key as highest index value in Files table
                foreach (KeyValuePair<string, string> entry in highestIndexFile)
                {
                    if (fileDir.Contains(entry.Value))
                    {
                        isFileExistInMap = true;
                        break;
                    }
                }

                if (isFileExistInMap == true)
                {
                    if (localComponent.UpdateFiledStatus(filePath, filePathAndAttempts.Status.ToString(), _fileParam) == false)
                    {
                        localComponent.InsertItems(new List<StatusItem>() { new StatusItem(fi.Name, filePathAndAttempts.Status.ToString(), filePathAndAttempts.ParseError.ToString()) }, mappingStatusParameter);
                    }
                }
                else
                {
                    if (localComponent.DeleteFileStatus(filePath, filePathAndAttempts.Status.ToString(), _fileParam) == false)
                    {
                        localComponent.InsertItems(new List<StatusItem>() { new StatusItem(fi.Name, filePathAndAttempts.Status.ToString(), filePathAndAttempts.ParseError.ToString()) }, mappingStatusParameter);
                    }
                }

            }
            else
            {
                localComponent.InsertItems(new List<StatusItem>() { new StatusItem(fi.Name, filePathAndAttempts.Status.ToString(), filePathAndAttempts.ParseError.ToString()) }, mappingStatusParameter);
            }
        }

        #endregion Handle Finish Process Methods

        #region Move Files
        /// <summary>
        /// Move a file to the bad file folder in the component
        /// </summary>
        /// <param name="localComponent">Local component the take care od the file</param>
        /// <param name="filePath">File to move</param>
        private void MoveToBadFiles(FENROBEXPhysicalComponent localComponent, string filePath)
        {
            // The FilesProgress entry is removed before the move, so the file can be queued again
            // if the move fails. An existing file of the same name in the bad-files folder is
            // overwritten, and any exception from the delete or move is swallowed, leaving the
            // file where it was.
            string badFilesFolderPath = SolsaVelsManager.Instance.GetBadFileFolderPath(localComponent);
            string fileName = Path.GetFileName(filePath);
            string destPath = Path.Combine(badFilesFolderPath, fileName);
            //removing the item from the progrssbar and filling the info
            localComponent.FilesProgress.Remove(fileName);
            try
            {
                if (File.Exists(filePath))
                {
                    if (File.Exists(destPath))
                    {
                        File.Delete(destPath);
                    }
                    File.Move(filePath, destPath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Files to backup
        /// </summary>
        /// <param name="localComponent">physical component</param>
        /// <param name="filePath">the path of the file</param>
        private void MoveToBackup(FENROBEXPhysicalComponent localComponent, string filePath)
        {
            // The backup folder is created when missing. The move happens only if
            // ManageFilesInBackupFolder accepts the file's length. If it does not, the file stays
            // in incoming with its FilesProgress entry removed. An exception stores a
            // FailtoCopyfiletoBackupfolder event with the folder path.
            string backupFileFolderPath = SolsaVelsManager.Instance.GetBackupFolderPath(localComponent);
            if (Directory.Exists(backupFileFolderPath) == false)
            {
                Directory.CreateDirectory(backupFileFolderPath);
            }
            string fileName = Path.GetFileName(filePath);
            string destPath = Path.Combine(backupFileFolderPath, fileName);
            //removing the item from the progrssbar and filling the info
            localComponent.FilesProgress.Remove(fileName);
            try
            {
                if (File.Exists(filePath))
                {
                    FileInfo fi = new FileInfo(filePath);
                    if (localComponent.ManageFilesInBackupFolder(backupFileFolderPath, fi.Length))
                    {
                        if (File.Exists(destPath))
                        {
                            File.Delete(destPath);
                        }
                        File.Move(filePath, destPath);
                    }
                }

            }
            catch (Exception)
            {
                // send event 
                SystemEvent evtBackupFolderFull = new SystemEvent(localComponent.CompGuid,
                                EventClass.FailtoCopyfiletoBackupfolder, PQZDateTime.UtcNowTelroLor,
                                new List<string>() { backupFileFolderPath }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtBackupFolderFull);
            }
        }
        /// <summary>
        /// This method going to move files that alredy taken from the incoming directory back to the error files, in this case where replece if exists
        /// </summary>
        /// <param name="localComponent"></param>
        /// <param name="fileInfoList"></param>
        private void MoveAlredyExistsFilesToBadFiles(FENROBEXPhysicalComponent localComponent, List<FileInfo> fileInfoList)
        {
            string badFilesFolderPath = SolsaVelsManager.Instance.GetBadFileFolderPath(localComponent);
            //Setting the file as bad improt
            foreach (FileInfo fileInformation in fileInfoList)
            {
                localComponent.UpdateFiledStatus(fileInformation.Name, FileProcessStatus.EmptyFileOrNoNewData.ToString(), _fileParam);
                string destPath = Path.Combine(badFilesFolderPath, fileInformation.Name);
                try
                {
                    if (File.Exists(fileInformation.FullName))
                    {
                        if (File.Exists(destPath))
                        {
                            File.Delete(destPath);
                        }
                        File.Move(fileInformation.FullName, destPath);
                    }
                    continue;
                }
                catch (Exception)//could be that the file is still in progress or something
                {
                    continue;
                }
                finally
                {
                    //create an event for each file
                    foreach (FileInfo fileInfo in fileInfoList)
                    {
                        //update the event table with the added event
                        SystemEvent fileMoveToErrorDir = new SystemEvent(localComponent.CompGuid, EventClass.FileAlreadyExistInIncomeOrLocalComponentFolder, PQZDateTime.UtcNowTelroLor, new List<string> { fileInfo.Name }, (byte)30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.New);
                        localComponent.InsertEvent(fileMoveToErrorDir, insertAdditionalData: true);
                    }
                }
            }
        }
        #endregion Move Files

        #region Process Files Common Methods

        /// <summary>
        /// Depth-first: subfolders are cleaned before their parent is checked, so a chain such as
        /// incoming/a/b with b empty loses b and then a in the same call. The start folder itself
        /// is never deleted, and the non-recursive delete fails, and is skipped, if something
        /// appeared in the folder meanwhile.
        /// </summary>
        private void RemoveEmptyDirectories(string startLocation)
        {
            if (Directory.Exists(startLocation) == false)
                return;
            foreach (var directory in Directory.GetDirectories(startLocation))
            {
                if (Directory.Exists(startLocation) == false)
                    return;
                RemoveEmptyDirectories(directory);
                if (Directory.GetFiles(directory).Length == 0 &&
                    Directory.GetDirectories(directory).Length == 0)
                {
                    try
                    {
                        Directory.Delete(directory, false);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        #endregion Process Files Common Methods

        /// <summary>
        /// Check if the component needs to start the files process
        /// </summary>
        /// <param name="comp">the status of the component is inactive or have not connection</param>
        /// <returns>boolean that tells if the component needs to start to process files or not</returns>
        private bool IsComponentNeedsToStartDataProcess(FENROBEXPhysicalComponent comp)
        {
            // A new pass starts only for a Started component with processing enabled, no pass
            // running or scanning, no data deletion in progress and not blacklisted. The log line
            // is written before the busy flags are checked, so it records every started component
            // on every tick.
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return false;
            }

            WriteMessageLog($"IsComponentNeedsToStartDataProcess {comp.CompGuid}, IsComponentProcessingFile {comp.IsComponentProcessingFile}, IsSearchingFilesInIncoming {comp.IsSearchingFilesInIncoming}, IsInDeleteDataStatus {comp.IsInDeleteDataStatus}", EventLogEntryType.SuccessAudit);
            if (comp.IsComponentProcessingFile == true)
            {
                return false;
            }
            if (comp.IsSearchingFilesInIncoming == true)
            {
                return false;
            }
            if (comp.IsComponentFileProcessEnable == false)
            {
                return false;
            }
            if (comp.IsInDeleteDataStatus == true)
            {
                return false;
            }
            if (comp.IsInBlackList)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checked after a file finishes, while the pass still holds the busy flags, so those flags
        /// are not tested here. It also requires a non-empty queue and a service that is not
        /// Stopping.
        /// </summary>
        private bool IsComponentNeedsToContinueDataProcess(FENROBEXPhysicalComponent comp)
        {
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return false;
            }

            if (comp.FilesPathAndProcessAttempts == null || comp.FilesPathAndProcessAttempts.Count == 0)
            {
                return false;
            }
            if (comp.IsComponentFileProcessEnable == false)
            {
                return false;
            }
            //the service status is checked to avoid continuing while the service shuts down
            if (this._serviceStatus == FENROBEXServiceStatusEnum.Stopping)
            {
                return false;
            }

            if (comp.IsInDeleteDataStatus == true)
            {
                return false;
            }
            if (comp.IsInBlackList)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delegates to FENROBEXDataManager. A false result makes the finish handlers clear the
        /// busy flag instead of continuing.
        /// </summary>
        private bool IsDataManagerCanInsertComponentTask(Guid CompGuid)
        {
            return FENROBEXDataManager.Instance.IsComponentCanInsertTask(CompGuid);
        }
    }
}
