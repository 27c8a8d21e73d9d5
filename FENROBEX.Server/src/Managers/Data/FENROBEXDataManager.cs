/*
 * Queues data tasks per component Guid and writes their records into the matching physical
 * component: base data as historical series, instant values bucketed into time ranges, binary
 * chunk files with a stage-1 math pass, configurations and events. HandleDataAsync and the
 * non-async HandleData get or create a component's queue under _componentLock and enqueue into it.
 * A two-second periodic HandleDataOpp drains those queues in batches of up to ten onto a scheduler
 * while the component's NumberOfRunningTasks stays under four. Other entry points skip the queue
 * and call HandleComponentData directly, which dispatches each record by RecordType and reports
 * Success or Fail through the task's callback.
 */
using FENROBEX.Service;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelroLor;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Components;
using FENROBEX.Data.File;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.DataBase;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.GlobalConfigurations;
using DigitalStatus = FENROBEX.Server.Common.Data.Codes.DigitalStatus;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Managers.License;
using FENROBEX.Data.Binary.Chunks.Preset;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Server.MathProcessor.Utils;

namespace FENROBEX.Server.Managers.Data
{
    /// <summary>
    /// Singleton service registered under the DataManager service type name. Its only periodic work
    /// is HandleDataOpp, registered in the constructor. All record handling funnels into
    /// HandleComponentData, whether a task came from a queue or from a direct call.
    /// </summary>
    public class FENROBEXDataManager : FENROBEXService
    {
        #region Members
        /// <summary>
        /// One cap with two uses: IsComponentCanInsertTask compares it with the length of a
        /// component's queue, and HandleDataOpp compares it with the component's
        /// NumberOfRunningTasks counter before scheduling another batch.
        /// </summary>
        private const int MAX_NUMBER_OF_TASKS_PER_COMPONENT = 4;
        /// <summary>
        /// Unit-type key handed to the configuration manager's GetParameterDetailsList when a PQDIF
        /// component still has DoSetParameters set; the returned list is inserted into the
        /// component once.
        /// </summary>
        private const string UNIT_TYPE_FOR_PQDIF_PARAMETERS = "Investigate_PQDIF_For_Binary";
        /// <summary>
        /// Upper bound on how many queued tasks HandleDataOpp puts into one scheduled task; the
        /// tasks of one batch run one after another, not in parallel.
        /// </summary>
        private const int MAX_NUMBER_OF_DATA_TASKS_IN_1_THREAD_TASK = 10;
        private const uint A2D_FACTOR_DEFUALT_VALUE = 24;
        /// <summary>
        /// Inclusive upper bound of the loop that derives IsEnabled from ChannelA2DFactor, so 512
        /// channel indexes get an IsEnabled entry each time that loop runs.
        /// </summary>
        private const uint DEVICE_MAX_VIRTUAL_CHANNEL = 512; // 1-256 - Analog channels, 1001-1256 Digitals channels
        /// <summary>
        /// Inclusive bounds of both digital-channel loops driven by DigitalMask, giving 256 channel
        /// indexes from 1001 through 1256.
        /// </summary>
        private const uint DIGITAL_VIRTUAL_MINIMUM_CHANNEL = 1001; 
        private const uint DIGITAL_VIRTUAL_MAXIMUM_CHANNEL = 1256; 

        /// <summary>
        /// Index under which the periodic drain operation is registered with the base service.
        /// </summary>
        private enum DataHandlendexes { DataHandleOpp = 0 }

        public enum DataManagerHandleStatus
        {
            Success,
            Fail,
            // Names the server and other parts use.
            HandleSucceeded,
            Succeeded
        }

        /// <summary>
        /// Completion callback for file tasks; HandleComponentData calls it with Success after all
        /// records are walked, or with Fail when an exception escapes the record loop.
        /// </summary>
        public delegate void DataHandleFileFinishCallBack(FilePathAndProcessAttempts filePathAndProcessAttempts, Guid compGuid, DataManagerHandleStatus status);
        /// <summary>
        /// Completion callback for request tasks; the request id lets the caller match the status
        /// to the request it queued.
        /// </summary>
        public delegate void DataHandleRequestFinishCallBack(Guid compGuid, Guid reqID, DataManagerHandleStatus status);

        /// <summary>
        /// Reentrancy flag for HandleDataOpp: set when a drain starts and cleared in its finally
        /// block, so a tick that arrives while a drain is running returns at once.
        /// </summary>
        private bool _currentlyHandlingData;
        /// <summary>
        /// Period passed to AddOperation for the drain, so queued tasks wait at most about two
        /// seconds plus the length of any running drain.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_DATA_HANDLE = PQZTimeSpan.FromSeconds(2);

        /// <summary>
        /// Marked volatile so the double-checked lock in Instance sees the fully constructed object
        /// once another thread has assigned it.
        /// </summary>
        private static volatile FENROBEXDataManager instance = null;
        /// <summary>
        /// Lock object used only while creating the singleton.
        /// </summary>
        private static object _Lock = new object();

        /// <summary>
        /// One FIFO queue per component Guid. Entries are added lazily by the enqueue methods and
        /// read by the drain loop and by IsComponentCanInsertTask.
        /// </summary>
        private Dictionary<Guid, DataTaskQueue> _componentGuidToQueueDictionary;
        /// <summary>
        /// Guards lookups and additions on _componentGuidToQueueDictionary: readers take the read
        /// lock, and the enqueue methods take the write lock to get or create a queue in one step.
        /// The queues themselves are concurrent and are used outside the lock.
        /// </summary>
        private ReaderWriterLockSlim _componentLock;
        #endregion

        #region Static Methods
     

        #endregion

        #region C'tor

        /// <summary>
        /// Registers HandleDataOpp as periodic operation DataHandleOpp every two seconds; the final
        /// false argument is passed to the base service as it stands.
        /// </summary>
        private FENROBEXDataManager()
            : base(FENROBEXServiceType.DataManager.ToString())
        {
            _currentlyHandlingData = false;
            _componentGuidToQueueDictionary = new Dictionary<Guid, DataTaskQueue>();
            _componentLock = new ReaderWriterLockSlim();

            AddOperation((int)DataHandlendexes.DataHandleOpp, new Action(HandleDataOpp), PERIODIC_TIME_FOR_DATA_HANDLE, false);
        }
 
        /// <summary>
        /// Singleton
        /// </summary>
        public static FENROBEXDataManager Instance
        {
            get
            {
                // Double-checked locking: the unlocked test avoids taking the lock on every access
                // after creation, and the second test inside the lock stops two threads that both
                // saw null from building two instances.
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        if (instance == null)
                        {
                            instance = new FENROBEXDataManager();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Public Methods


        public override void Init()
        {
        }

        /// <summary>
        /// if the manager is dependent on license or not 
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Returns false only when the component already has a queue holding four or more tasks; a
        /// component with no queue yet may insert. Tasks already dequeued and running are not
        /// counted here. Only a read lock is taken because the dictionary is looked up, not
        /// changed.
        /// </summary>
        public bool IsComponentCanInsertTask(Guid compGuid)
        {
            _componentLock.EnterReadLock();
            try
            {
                DataTaskQueue queue;
                if (_componentGuidToQueueDictionary.TryGetValue(compGuid, out queue) && queue.Count >= FENROBEXDataManager.MAX_NUMBER_OF_TASKS_PER_COMPONENT)
                {
                    return false;
                }
            }
            finally
            {
                _componentLock.ExitReadLock();
            }
            return true;
        }

        #region DataTasks Class

        /// <summary>
        /// Common payload of a queued task: the records container to write, the target component
        /// Guid, a CalculateTime flag forwarded to the historical inserts, and optional fetch info
        /// used by instant-data handling.
        /// </summary>
        public abstract class DataManagerTask
        {
            #region Members

            #endregion

            #region Properties
            public FENROBEXRecordsContainer RecordsContainer { get; private set; }
            public Guid ComponentGuid { get; private set; }
            public bool CalculateTime { get; private set; }

            /// <summary>
            /// Used as the key into the component's FetchInfoToPrmDataAndTimeMap and as the source
            /// of the fetch interval when instant data is bucketed; the file-task constructor
            /// always passes null here.
            /// </summary>
            public FetchParametersInfo FetchInfo { get; private set; }
            #endregion

            #region Public Methods
          
            #endregion

            #region C'tor

            public DataManagerTask(FENROBEXRecordsContainer recordsContainer,  Guid componentGuid, bool calculateTime, FetchParametersInfo reqInfo = null)
            {
                this.RecordsContainer = recordsContainer;
                this.ComponentGuid = componentGuid;
                this.CalculateTime = calculateTime;
                this.FetchInfo = reqInfo;
            }

            #endregion
        }

        /// <summary>
        /// Task created from a data request. It carries the request id and callback for reporting,
        /// plus IsBaseDataFromG5 and CalcGroupNum, which choose how base data is inserted and which
        /// calculation group is queued afterwards.
        /// </summary>
        internal class RecordsDataManagerTask : DataManagerTask
        {
            #region Properties
            public Guid RequestID { get; private set; }
            public DataHandleRequestFinishCallBack Handler { get; private set; }
            public bool IsBaseDataFromG5 { get; private set; }
            /// <summary>
            /// Zero means the default calculation group: ArrangeAndInsertBaseDataToDB then uses 250
            /// and the default-group branch. Any other value is used as given.
            /// </summary>
            public byte CalcGroupNum { get; private set; }
            public bool MyProperty { get; set; }
            public Dictionary<TimeRangeInTicks, ParamsAndValues> TimeRangeToParamsAndValues { get; set; }
            #endregion

            #region C'tor

            public RecordsDataManagerTask(FENROBEXRecordsContainer recordsContainer, Guid componentGuid, Guid requestID,
                                          DataHandleRequestFinishCallBack handler, bool calculateTime, bool isBaseDataFromG5, byte calcGroupNum = 0, FetchParametersInfo fetchInfo = null)
                : base(recordsContainer, componentGuid, calculateTime, fetchInfo)
            {
                this.RequestID = requestID;
                this.Handler = handler;
                IsBaseDataFromG5 = isBaseDataFromG5;
                CalcGroupNum = calcGroupNum;
            }

            #endregion

            #region Public Method
            public override String ToString()
            {
                return "DataTask Request ID : " + RequestID.ToString();
            }
            #endregion
        }

        /// <summary>
        /// Task created from a file on disk. The constructor works out FileTime and FileDuration so
        /// HandleComponentData can stamp instant data and set push-mode times without parsing the
        /// file name again.
        /// </summary>
        internal class FileDataManagerTask : DataManagerTask
        {
            #region Properties
            public DataHandleFileFinishCallBack FileHandler { get; private set; }
            public FilePathAndProcessAttempts FilePathAndProcessAttempts { get; private set; }

            /// <summary>
            /// HandleComponentData may overwrite this with the first record time when
            /// IsFileTimeSetToCurrentTime is still true.
            /// </summary>
            public PQZDateTime FileTime { get; internal set; }

            public PQZTimeSpan FileDuration { get; set; }

            /// <summary>
            /// True while FileTime is only a fallback (now minus five minutes, or the file's
            /// creation time) instead of a time parsed from the file name.
            /// </summary>
            public bool IsFileTimeSetToCurrentTime { get; set; }

            /// <summary>
            /// Set for pushed files; HandleComponentData then updates the fetch parameters and the
            /// push-mode time fields on the component.
            /// </summary>
            public bool IsFromPush { get; set; }
            #endregion

            #region C'tor

            public FileDataManagerTask(FENROBEXRecordsContainer recordsContainer, FilePathAndProcessAttempts filePathAndProcessAttempts,  Guid componentGuid,
                DataHandleFileFinishCallBack handler, bool calculateTime, bool isFromPush)
                : base(recordsContainer,  componentGuid, calculateTime, null)
            {
                // For a Comtrade pair the configuration file path is used for the creation-time
                // fallback; for other files the plain FilePath is used.
                var path = string.Empty;
                var comtradeFilePath = (filePathAndProcessAttempts as ComtradeFilePathAndProcessAttempts);
                if (comtradeFilePath == null)
                {
                    path = filePathAndProcessAttempts.FilePath;
                }
                else
                {
                    path = comtradeFilePath.ConfigFilePath;
                }

                this.FilePathAndProcessAttempts = filePathAndProcessAttempts;
                this.FileHandler = handler;

                this.IsFromPush = isFromPush;

                // Defaults of five minutes and "now minus five minutes" are kept when FilePath is
                // null or empty.
                PQZTimeSpan duration = PQZTimeSpan.FromMinutes(5);
                int index;
                string logicalName;

                PQZDateTime time = PQZDateTime.NowTelroLor - PQZTimeSpan.FromMinutes(5);
                IsFileTimeSetToCurrentTime = true;
                if (!string.IsNullOrEmpty(this.FilePathAndProcessAttempts.FilePath))
                {
                    try
                    {
                        // When the file name parses, its time and duration are used and the
                        // fallback flag is cleared. Otherwise the creation time of the file at
                        // path is used with a five-minute duration and the flag stays set.
                        // Example: an unparsable name on a file created at 10:03 gives FileTime
                        // 10:03 and FileDuration 5 minutes.
                        if (!PQZipUtils.TryGetInfoFromFileName(this.FilePathAndProcessAttempts.FilePath, out time, out duration,
                                                               out index, out logicalName))
                        {
                            var fileInformation = new FileInfo(path);
                            duration = PQZTimeSpan.FromMinutes(5);
                            time = new PQZDateTime(fileInformation.CreationTime);
                        }
                        else
                        {
                            IsFileTimeSetToCurrentTime = false;
                        }

                    }
                    catch
                    { }

                }

                // Any exception from name parsing or FileInfo is swallowed above, so these
                // assignments take whatever values time and duration hold at this point.
                FileDuration = duration;
                FileTime = time;
            }

            #endregion

            #region Public Method
            public override String ToString()
            {
                return "DataTask File Name: " + this.FilePathAndProcessAttempts.FilePath;
            }
            #endregion
        }
        #endregion

        #region
        /// <summary>
        /// Thin wrapper over a ConcurrentQueue, so producers can enqueue while the drain loop
        /// dequeues without a shared lock.
        /// </summary>
        internal class DataTaskQueue
        {

            #region Members

            private ConcurrentQueue<DataManagerTask> _queue;

            #endregion


            #region Properties

            #endregion


            #region Public Methods

            public void Enqueue(DataManagerTask task)
            {
                _queue.Enqueue(task);
            }

            /// <summary>
            /// TryDequeue leaves task at null when the queue is empty, so callers receive null
            /// rather than an exception.
            /// </summary>
            public DataManagerTask Dequeue()
            {
                DataManagerTask task;
                _queue.TryDequeue(out task);
                return task;
            }

            public int Count
            {
                get
                {
                    return _queue.Count;
                }
            }

            /// <summary>
            /// Sums RecordsCount over the tasks still queued. Enumerating a ConcurrentQueue walks a
            /// snapshot, so concurrent enqueues or dequeues do not throw here.
            /// </summary>
            public int GetRecordsCount()
            {
                var ans = 0;
                foreach (var task in _queue)
                {
                    ans += task.RecordsContainer.RecordsCount;
                }

                return ans;
            }

            public bool IsEmpty
            {
                get
                {
                    return _queue.IsEmpty;
                }
            }
            #endregion


            #region C'tor

            public DataTaskQueue()
            {
                _queue = new ConcurrentQueue<DataManagerTask>();
            }

            #endregion
        }

        #endregion

        #region Task handle functions

        /// <summary>
        /// Queues a file task for the periodic drain. The container is sorted, the task is built
        /// with isFromPush false, the component's queue is fetched or created under the write lock,
        /// and the task is enqueued after the lock is released. Processing happens later on the
        /// scheduler; the caller learns the outcome only through handler.
        /// </summary>
        public void HandleDataAsync(FENROBEXRecordsContainer recordsContainer,
                                    FilePathAndProcessAttempts filePathAndProcessAttempts,
                                    Guid componentGuid, DataHandleFileFinishCallBack handler, 
                                    bool calculateTime)
        {
            try
            {
                // Sorting is done before the task is queued, so the record loop in
                // HandleComponentData later works in the container's sorted order.
                recordsContainer.Sort();
                
                var realcomponent = SolsaVelsManager.Instance.GetPhysicalComponent(componentGuid);

                DataTaskQueue dataTaskQueue;
                FileDataManagerTask dataTask = new FileDataManagerTask(recordsContainer, filePathAndProcessAttempts, componentGuid, handler, calculateTime, false);

                // The write lock makes the lookup and the Add one step, so two producers for a new
                // component cannot both try to add a queue for the same Guid.
                _componentLock.EnterWriteLock();
                try
                {
                    if (!_componentGuidToQueueDictionary.TryGetValue(componentGuid, out dataTaskQueue))
                    {
                        dataTaskQueue = new DataTaskQueue();
                        _componentGuidToQueueDictionary.Add(componentGuid, dataTaskQueue);
                    }
                }
                finally
                {
                    _componentLock.ExitWriteLock();
                }

                // Enqueue happens outside the lock because the queue itself handles concurrent
                // producers and the drain loop.
                dataTaskQueue.Enqueue(dataTask);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Builds a file task and processes it on the caller's flow, bypassing the queue, the batch
        /// limit and the four-task check in HandleDataOpp.
        /// </summary>
        public async Task HanadleDataAsyncNotInQueu(FENROBEXRecordsContainer recordsContainer,
                                   FilePathAndProcessAttempts filePathAndProcessAttempts,
                                   Guid componentGuid, DataHandleFileFinishCallBack handler,
                                   bool calculateTime)
        {
            FileDataManagerTask dataTask = new FileDataManagerTask(recordsContainer, filePathAndProcessAttempts, componentGuid, handler, calculateTime, false);
            await HandleComponentData(dataTask);
        }

        /// <summary>
        /// Request-path counterpart of HandleDataAsync: same get-or-create of the component's queue
        /// under the write lock, but it queues a RecordsDataManagerTask carrying the request id,
        /// callback, G5 flag, calculation group and fetch info.
        /// </summary>
        public void HandleData(FENROBEXRecordsContainer recordsContainer,
            Guid componentGuid, Guid requestID, DataHandleRequestFinishCallBack handler, bool calculateTime = false, bool isBaseDataFromG5 = false, byte calcGroupNum = 0, FetchParametersInfo fetchInfo = null)
        {
            try
            {
                recordsContainer.Sort();
                DataTaskQueue dataTaskQueue;
                DataManagerTask dataTask = new RecordsDataManagerTask(recordsContainer, componentGuid, requestID, handler, calculateTime, isBaseDataFromG5, calcGroupNum, fetchInfo);

                _componentLock.EnterWriteLock();
                try
                {
                    if (!_componentGuidToQueueDictionary.TryGetValue(componentGuid, out dataTaskQueue))
                    {
                        dataTaskQueue = new DataTaskQueue();
                        _componentGuidToQueueDictionary.Add(componentGuid, dataTaskQueue);
                    }
                }
                finally
                {
                    _componentLock.ExitWriteLock();
                }

                dataTaskQueue.Enqueue(dataTask);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Processes a file task directly without queueing. NumberOfRunningTasks is raised first,
        /// and the decrement in HandleComponentData's completion path brings it back down. No
        /// callback is attached, so no status is reported; the caller learns completion only by
        /// awaiting.
        /// </summary>
        public async Task HandleData(FENROBEXRecordsContainer recordsContainer,
                                     FilePathAndProcessAttempts FilePathAndProcessAttempts,
                                    Guid componentGuid, bool calculateTime, bool isFromPush = false)
        {
            ((FENROBEXPhysicalComponent)SolsaVelsManager.Instance.GetComponent(componentGuid)).NumberOfRunningTasks++;
            var dataTask = new FileDataManagerTask(recordsContainer, FilePathAndProcessAttempts, componentGuid, null, calculateTime, isFromPush);
            
            await HandleComponentData(dataTask);
        }

        /// <summary>
        /// Periodic drain. Component keys are copied under the read lock, then each component is
        /// served in turn: while its running-task counter is below four and its queue is not empty,
        /// up to ten tasks are dequeued into one batch, the batch is scheduled, and the counter
        /// rises by one. Example: counter at 2 with 25 queued tasks and nothing finishing meanwhile
        /// gives two batches of 10, the counter reaches 4, and 5 tasks wait for a later tick.
        /// </summary>
        private void HandleDataOpp()
        {
            // A tick that fires while a previous drain is still running does nothing; the finally
            // block below clears the flag.
            if (_currentlyHandlingData)
            {
                return;
            }
            _currentlyHandlingData = true;
            try
            {
                List<Guid> componentsGuids;
                _componentLock.EnterReadLock();
                try
                {
                    // Working on a copy of the keys lets the enqueue methods add queues while this
                    // loop runs.
                    componentsGuids = new List<Guid>(_componentGuidToQueueDictionary.Keys); 
                }
                finally
                {
                    _componentLock.ExitReadLock();
                }

                foreach (var compGuid in componentsGuids)
                {
                    try
                    {
                        // Once the service is stopped, the remaining components are left for after
                        // a restart.
                        if (_serviceStatus == FENROBEXServiceStatusEnum.Stopped)
                            break;
                        DataTaskQueue dataTaskQueue = null;
                        int numberOfRunningTask = 0;
                        var comp = (FENROBEXPhysicalComponent)SolsaVelsManager.Instance.GetComponent(compGuid);

                        _componentLock.EnterReadLock();
                        try
                        {
                            // When the component lookup yields null, that component's queue entry
                            // is dropped and the whole method returns, so components later in the
                            // snapshot wait for the next tick.
                            if (comp == null)
                            {
                                _componentGuidToQueueDictionary.Remove(compGuid);
                                return;
                            }

                            _componentGuidToQueueDictionary.TryGetValue(compGuid, out dataTaskQueue);
                            numberOfRunningTask = comp.NumberOfRunningTasks;

                        }
                        finally
                        {
                            _componentLock.ExitReadLock();
                        }

                        // numberOfRunningTask is refreshed after every batch, because
                        // HandleComponentData lowers the same counter as tasks finish on the
                        // scheduler.
                        while (numberOfRunningTask < MAX_NUMBER_OF_TASKS_PER_COMPONENT && IsComponentNeedToProcessData(compGuid))
                        {
                            int i = 0;
                            List<FENROBEXDataManager.DataManagerTask> tasks = new List<DataManagerTask>(MAX_NUMBER_OF_DATA_TASKS_IN_1_THREAD_TASK);

                            // A null from Dequeue is not added to the batch but still advances i,
                            // so a batch can hold fewer than ten tasks.
                            while (i < MAX_NUMBER_OF_DATA_TASKS_IN_1_THREAD_TASK && !dataTaskQueue.IsEmpty)
                            {
                                #region Handle Task
                                DataManagerTask task = null;

                                task = dataTaskQueue.Dequeue();

                                if (task != null)
                                {
                                    tasks.Add(task);
                                }
                                i++;
                                #endregion
                            }
               
                            // Only schedules the batch and returns; this loop does not wait, so
                            // the next batch of the same component can start while this one is
                            // still running.
                            HandleData(tasks);

                            // The counter rises by one per batch, no matter how many tasks the
                            // batch holds.
                            comp.NumberOfRunningTasks++;
                            numberOfRunningTask = comp.NumberOfRunningTasks;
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
                _currentlyHandlingData = false;
            }
        }

        /// <summary>
        /// Starts one task on the DataManager scheduler that awaits HandleComponentData for each
        /// task of the batch in order, so one component's batch is processed sequentially. The task
        /// returned by StartNew is not kept, so HandleDataOpp neither waits for the batch nor
        /// observes its exceptions.
        /// </summary>
        private void HandleData(List<FENROBEXDataManager.DataManagerTask> tasks)
        {
            TaskFactory taskFactory = new TaskFactory(PQTaskScheduler.DataManagerInstance);

            taskFactory.StartNew(
                async dataTaskObj =>
                {
                    // The list travels as the StartNew state object and is cast back here; a null
                    // or empty list does nothing.
                    var dataTasksListPrm = dataTaskObj as List<FENROBEXDataManager.DataManagerTask>;

                    if (dataTasksListPrm != null && dataTasksListPrm.Count > 0)
                    {
                        try
                        {
                            foreach (var dataManagerTask in dataTasksListPrm)
                            {
                                await HandleComponentData(dataManagerTask);
                            }
                         
                        }
                        catch (Exception exc)
                        {
                            throw exc;
                        }
                    }

                }, tasks);
        }


        /// <summary>
        /// Writes every record of a task into its component and reports the result. It returns
        /// without any callback when the component is unknown or blacklisted. Otherwise records are
        /// merged, walked by RecordType and written. After the loop it updates fetching for changed
        /// configurations, queues recalculation ranges, applies push bookkeeping, lowers
        /// NumberOfRunningTasks and invokes the callback with Success. An exception escaping the
        /// record loop leads to the catch block, which reports Fail instead.
        /// </summary>
        public async Task HandleComponentData(DataManagerTask dataTask)
        {
            var localComponent = (FENROBEXPhysicalComponent)SolsaVelsManager.Instance.GetComponent(dataTask.ComponentGuid);
            if (localComponent == null)
            {
                return;
            }
            if (localComponent.IsInBlackList)
            {
                return;
            }

            // Progress is the component's FilesProgress entry for this file. It stays null for
            // request tasks or untracked files, and the progress updates below check for null
            // before use.
            FileProgress Progress = null;
            string fileName = string.Empty;
            if (dataTask is FileDataManagerTask)
            {
                
                var dataManagerTask = dataTask as FileDataManagerTask;
                FileInfo fileInfo;
                // For a multi-file Comtrade set the data file's name is the progress key rather
                // than FilePath.
                if (dataManagerTask.FilePathAndProcessAttempts.IsMoreThenOneFile)
                {
                    fileInfo = new FileInfo((dataManagerTask.FilePathAndProcessAttempts as ComtradeFilePathAndProcessAttempts).DataFilePath);
                }
                else
                {
                    fileInfo = new FileInfo(dataManagerTask.FilePathAndProcessAttempts.FilePath);
                }
                fileName = fileInfo.Name;
                localComponent.FilesProgress.TryGetValue(fileName, out Progress);
            }
            try
            {
                // A missing IsValidComponent configuration reads as false; isValid is later reused
                // as the out target of configuration writes.
                bool isValid = true;
                if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.IsValidComponent, out isValid))
                {
                    isValid = false;
                }

                FENROBEXRecordsContainer recordsContainer = dataTask.RecordsContainer;

                // Merging happens before GetRecords so the loop sees the merged records. The merge
                // counts are added to progress so that records absorbed by a merge still count as
                // handled.
                var numberOfMergedRecords = recordsContainer.MergePQZIPRecords();
                var numberOfMergedProtocolRecords = recordsContainer.MergeBaseDataRecords();

                if (Progress != null)
                {
                    Progress.NumOfHandleRecords += numberOfMergedRecords;
                    Progress.NumOfHandleRecords += numberOfMergedProtocolRecords;
                }

                // Takes the value from the last PQZ or Comtrade record processed and is passed to
                // InsertResolutionRecordToCalcTable after the loop.
                bool isGeneratedByServer = false;
                // These lists collect time ranges from BaseData and SetBaseData records for the
                // recalculation step after the loop.
                var startTimeList = new List<long>();
                var endTimeList = new List<long>();

                var records = recordsContainer.GetRecords();

                // A missing RecalcHistoricalEventsAndCompliance configuration counts as false,
                // which disables both the range folding for BaseData and the recalculation step.
                bool recalcHistoricalEventsAndCompliance;
                if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.RecalcHistoricalEventsAndCompliance, out recalcHistoricalEventsAndCompliance))
                {
                    recalcHistoricalEventsAndCompliance = false;
                }

                // Timestamp for instant data and configuration records. Request tasks use UTC now.
                // File tasks use FileTime, first refreshed from the earliest timed record when
                // FileTime was only a fallback; when no record has a time, the fallback is kept.
                PQZDateTime instatTime = PQZDateTime.UtcNowTelroLor;
                FileDataManagerTask fileDataManagerTask = dataTask as FileDataManagerTask;
                if (fileDataManagerTask != null)
                {
                    if (fileDataManagerTask.IsFileTimeSetToCurrentTime)
                    {
                        var newFileTime = ExtractFileTimeFromRecords(records, fileDataManagerTask);
                        if (newFileTime != PQZDateTime.MinValue)
                        {
                            fileDataManagerTask.FileTime = newFileTime;
                        }
                           
                    }
                    instatTime = fileDataManagerTask.FileTime;

                }
                // Tracks the earliest time at which a base configuration actually changed a
                // setting. MaxValue means no change, and then the fetcher update after the loop is
                // skipped.
                PQZDateTime firstTimeOfChangedElectricalConfs = PQZDateTime.MaxValue;
                int counter = 0;
                foreach (var rocord in records)
                {
                    try
                    {
                        // When the component has been stopped, the remaining records are not
                        // processed and the method returns at once.
                        if (localComponent.CompStatus == ComponentStatus.Stoped)
                        {
                            return;
                        }
                        counter++;
                        if (rocord.RecordType == RecordType.BaseData)
                        {
                            // BaseData ranges are folded into the running lists only when
                            // recalculation is enabled; AggToNewTimeIntervals also rounds the
                            // combined lists through the component.
                            var timeRange = HandleBaseDataRecord(localComponent, rocord, dataTask.CalculateTime, dataTask);
                            AggToNewTimeIntervals(localComponent, ref startTimeList, ref endTimeList, recalcHistoricalEventsAndCompliance, timeRange.StartTimeList, timeRange.EndTimeList);
                        }
                        else if (rocord.RecordType == RecordType.InstantData)
                        {
                            // Instant values are bucketed by their sync interval and written with
                            // the task's fetch info and instatTime.
                            HandleInstantDataRecord(localComponent, rocord, instatTime, dataTask);
                        }
                        else if (rocord.RecordType == RecordType.PQZipFile || rocord.RecordType == RecordType.Comtrade)
                        {
                            // A binary record's chunks are inserted, stage-1 parameters are
                            // calculated, and the server-generated flag of the first chunk is
                            // returned.
                            isGeneratedByServer = await HandlePQZFileRecord(localComponent, rocord);
                        }
                        else if (rocord.RecordType == RecordType.InstantConfiguration)
                        {
                            // Instant configuration first passes the station-name check: an
                            // upper-cased name on the global black list, or a component missing
                            // from the white list, blacklists the component.
                            var configContainer = (rocord as InstantConfigurationRecord).Configuration;
                            string SW_AppName;

                            if (configContainer.TryGetConfigurationValue(StandardConfigurationEnum.StationName, out SW_AppName))
                            {
                                // Blacklisting sets BlackList, a BaseDataRequestInterval of 1 and
                                // IsCollectBaseData true at the current time. It then raises one
                                // event on the component and one on the server carrying the
                                // structure id, and ends the whole task without calling the
                                // completion callback.
                                if (FENROBEXGlobalConfigurations.Instance.BlackList.Contains(SW_AppName.ToUpper()) || !SolsaVelsManager.Instance.CheckIfComponentInWhiteList(localComponent))
                                {
                                    localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.BlackList, new FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor, "");
                                    localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.BaseDataRequestInterval, new FENROBEXValue<double>(1, FENROBEXType.REAL8)), PQZDateTime.NowTelroLor, "");
                                    localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsCollectBaseData, new FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor, "");

                                    SystemEvent UnsupportedProtocol = new SystemEvent(localComponent.CompGuid, EventClass.UnsupportedProtocol, PQZDateTime.UtcNowTelroLor, (byte)120, String.Empty);
                                    string structureGuidStr = string.Empty;
                                    // The structure id falls back to the component Guid when
                                    // StationNumber_Meta_ID is missing or empty.
                                    if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.StationNumber_Meta_ID, out structureGuidStr))
                                    {
                                        structureGuidStr = localComponent.CompGuid.ToString();
                                    }

                                    if (string.IsNullOrEmpty(structureGuidStr))
                                    {
                                        structureGuidStr = localComponent.CompGuid.ToString();
                                    }

                                    SystemEvent ServerUnsupportedProtocolComponent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.ServerUnsupportedProtocolComponent, PQZDateTime.UtcNowTelroLor, new List<string>() { structureGuidStr }, 60);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(UnsupportedProtocol);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(ServerUnsupportedProtocolComponent);
                                    return;
                                }
                            }

                            // With SyncConfigurationsToUnit the whole container is applied,
                            // extended first with derived channel entries when the file asks for
                            // enabled configurations. Without it, only
                            // VoltageMeasurementConnection, SyncUnitToTime and StationName are
                            // applied, and only if at least one is present.
                            if (localComponent.SyncConfigurationsToUnit)
                            {
                                if (fileDataManagerTask != null && fileDataManagerTask.FilePathAndProcessAttempts != null && fileDataManagerTask.FilePathAndProcessAttempts.IsNeedToAddEnabledConfiguratiosn)
                                {
                                    // A channel is marked enabled exactly when the container holds
                                    // an A2D factor for it. Example: A2D factors for channels 1 to
                                    // 4 give IsEnabled true for 1 to 4 and false for 5 to 512.
                                    for (uint channelIndex = 1; channelIndex <= DEVICE_MAX_VIRTUAL_CHANNEL; channelIndex++)
                                    {
                                        //1. Add Enabled Configuration
                                        ChannelConfiguration isActiveParam = new ChannelConfiguration(StandardConfigurationEnum.ChannelA2DFactor, FENROBEXType.UINT1, channelIndex);
                                        ChannelConfiguration isEnabledParam = new ChannelConfiguration(StandardConfigurationEnum.IsEnabled, FENROBEXType.BOOL, channelIndex);//IsEnabled Parameter 

                                        byte a2dFactor;
                                        if (configContainer.TryGetConfigurationValue(isActiveParam, out a2dFactor))
                                        {
                                            configContainer.AddParamWithValue(isEnabledParam, true); 
                                        }
                                        else
                                        {
                                            configContainer.AddParamWithValue(isEnabledParam, false); 
                                        }
                                    }

                                    // A missing DigitalMask on either side, the stored one or the
                                    // incoming one, counts as 0.
                                    int lastDigitalMask;
                                    if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.DigitalMask, out lastDigitalMask))
                                    {
                                        lastDigitalMask = 0;
                                    }

                                    int newDigitalMask;
                                    if (!configContainer.TryGetConfigurationValue(StandardConfigurationEnum.DigitalMask, out newDigitalMask))
                                    {
                                        newDigitalMask = 0;
                                    }

                                    // With a non-zero incoming mask, each digital channel flagged
                                    // IsChannelAffectedByDigitalMask is enabled with BinaryUsedBit
                                    // Off, every other digital channel is disabled with NotExist,
                                    // and the mask is written back into the container.
                                    if (newDigitalMask > 0)
                                    {
                                        for (uint channelIndex = DIGITAL_VIRTUAL_MINIMUM_CHANNEL; channelIndex <= DIGITAL_VIRTUAL_MAXIMUM_CHANNEL; channelIndex++)
                                        {
                                            ChannelConfiguration isActiveParam = new ChannelConfiguration(StandardConfigurationEnum.IsChannelAffectedByDigitalMask, FENROBEXType.BOOL, channelIndex);
                                            ChannelConfiguration digitalStateParam = new ChannelConfiguration(StandardConfigurationEnum.BinaryUsedBit, FENROBEXType.UINT1, channelIndex);

                                            ChannelConfiguration isEnabledParam = new ChannelConfiguration(StandardConfigurationEnum.IsEnabled, FENROBEXType.BOOL, channelIndex);//IsEnabled Parameter 
                                            
                                            bool isActive;
                                            if (configContainer.TryGetConfigurationValue(isActiveParam, out isActive))
                                            {
                                                configContainer.AddParamWithValue(isEnabledParam, true); 
                                                configContainer.AddParamWithValue(digitalStateParam, (byte)DigitalStatus.Off); 
                                            }
                                            else
                                            {
                                                configContainer.AddParamWithValue(isEnabledParam, false); 
                                                configContainer.AddParamWithValue(digitalStateParam, (byte)DigitalStatus.NotExist);
                                            }
                                        }

                                        //2. Add the new Digital Mask
                                        configContainer.AddParamWithValue(StandardConfigurationEnum.DigitalMask, newDigitalMask);
                                    }
                                        //3. Add the DI Enabled if the new mask is 0, but the last mask was > 0
                                    else if (lastDigitalMask > 0 && newDigitalMask == 0)
                                    {
                                        // When the mask drops from non-zero to 0, all 256 digital
                                        // channels are disabled and marked NotExist and the mask
                                        // is stored as 0. When both masks are 0, no digital
                                        // entries are written.
                                        for (uint channelIndex = DIGITAL_VIRTUAL_MINIMUM_CHANNEL; channelIndex <= DIGITAL_VIRTUAL_MAXIMUM_CHANNEL; channelIndex++)
                                        {
                                            ChannelConfiguration digitalStateParam = new ChannelConfiguration(StandardConfigurationEnum.BinaryUsedBit, FENROBEXType.UINT1, channelIndex);
                                            ChannelConfiguration isEnabledParam = new ChannelConfiguration(StandardConfigurationEnum.IsEnabled, FENROBEXType.BOOL, channelIndex);//IsEnabled Parameter 

                                            configContainer.AddParamWithValue(isEnabledParam, false);
                                            configContainer.AddParamWithValue(digitalStateParam, (byte)DigitalStatus.NotExist);
                                        }

                                        //2. Add the new Digital Mask
                                        configContainer.AddParamWithValue(StandardConfigurationEnum.DigitalMask, 0);
                                    }
                                }
                                // The container is stamped with instatTime, the file time for file
                                // tasks, rather than the time of processing.
                                localComponent.SetConfigurationWithoutIsValidChange(configContainer, instatTime, out isValid);
                            }
                            else
                            {
                                // Only these three standard parameters pass the filter; the rest
                                // of the container is ignored when the component does not sync
                                // configurations to the unit.
                                var confWihtoutIsValidComponent = configContainer.GetAllConfigurationsParameterAndValues().Where(p =>
                                    {
                                        if (((p.ConfigurationParameter is StandardConfiguration) && (p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.VoltageMeasurementConnection)
                                            || (p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.SyncUnitToTime
                                            || (p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.StationName)
                                        { return true; }
                                        return false;
                                    });
                                if (confWihtoutIsValidComponent.Count() > 0)
                                {
                                    ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer(confWihtoutIsValidComponent.ToList());
                                    localComponent.SetConfigurationWithoutIsValidChange(container, instatTime, out isValid);
                                }
                            }
                        }
                        else if (rocord.RecordType == RecordType.BaseConfiguration)
                        {
                            // Base configuration containers are applied in time order, each at its
                            // own time. anyConfChanged comes back from the write and feeds the
                            // earliest-change tracker.
                            bool anyConfChanged = false;
                            if (localComponent.SyncConfigurationsToUnit)
                            {
                                foreach (var timeKeyValue in (rocord as BaseConfigurationRecord).GetValuesSortedByTime())
                                {
                                    try
                                    {
                                        var container = timeKeyValue.Value;
                                        // IsDivider2Mode is removed from each container before it
                                        // is applied.
                                        container.Remove(new StandardConfiguration(StandardConfigurationEnum.IsDivider2Mode, FENROBEXType.UINT1));
                                        localComponent.SetConfigurationWithoutIsValidChange(container, timeKeyValue.Key, out anyConfChanged);
                                        // Example: containers at 10:00 with no change and at 10:05
                                        // with a change set the earliest-change time to 10:05,
                                        // unless an earlier record already set it lower.
                                        if (anyConfChanged && timeKeyValue.Key < firstTimeOfChangedElectricalConfs)
                                        {
                                            firstTimeOfChangedElectricalConfs = timeKeyValue.Key;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                foreach (var timeKeyValue in (rocord as BaseConfigurationRecord).GetValuesSortedByTime())
                                {
                                    var confNotAffectsToNextComponents = timeKeyValue.Value.GetAllConfigurationsParameterAndValues()
                                        .Where(p =>
                                    {
                                        if ((p.ConfigurationParameter is StandardConfiguration) && ((p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.VoltageMeasurementConnection
                                            || (p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.SyncUnitToTime
                                            || (p.ConfigurationParameter as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.StationName))
                                        { return true; }
                                        return false;
                                    });

                                    if (confNotAffectsToNextComponents.Count() > 0)
                                    {
                                        ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer(confNotAffectsToNextComponents.ToList());
                                        localComponent.SetConfigurationWithoutIsValidChange(container, timeKeyValue.Key, out anyConfChanged);
                                        if (anyConfChanged && timeKeyValue.Key < firstTimeOfChangedElectricalConfs)
                                        {
                                            firstTimeOfChangedElectricalConfs = timeKeyValue.Key;
                                        }
                                    }
                                }
                            }

                            // After base configuration, a component missing from the white list is
                            // blacklisted with the same settings and events as above, and the task
                            // ends without a callback.
                            if (!SolsaVelsManager.Instance.CheckIfComponentInWhiteList(localComponent))
                            {
                                localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.BlackList, new FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor, "");
                                localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.BaseDataRequestInterval, new FENROBEXValue<double>(1, FENROBEXType.REAL8)), PQZDateTime.NowTelroLor, "");
                                localComponent.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IsCollectBaseData, new FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor, "");

                                SystemEvent UnsupportedProtocol = new SystemEvent(localComponent.CompGuid, EventClass.UnsupportedProtocol, PQZDateTime.UtcNowTelroLor, (byte)120, String.Empty);
                                string structureGuidStr = string.Empty;
                                if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.StationNumber_Meta_ID, out structureGuidStr))
                                {
                                    structureGuidStr = localComponent.CompGuid.ToString();
                                }

                                if (string.IsNullOrEmpty(structureGuidStr))
                                {
                                    structureGuidStr = localComponent.CompGuid.ToString();
                                }

                                SystemEvent ServerUnsupportedProtocolComponent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.ServerUnsupportedProtocolComponent, PQZDateTime.UtcNowTelroLor, new List<string>() { structureGuidStr }, 60);
                                FENROBEXEventManager.Instance.RaiseAndStoreEvent(UnsupportedProtocol);
                                FENROBEXEventManager.Instance.RaiseAndStoreEvent(ServerUnsupportedProtocolComponent);
                                return;
                            }

                        }
                        else if (rocord.RecordType == RecordType.EventRecord)
                        {

                            // Event records are inserted into the component after every event in
                            // the container has its ObjectID set to this component.
                            EventsContainer eventcontainer = (rocord as EventsRecord).GetEventsContainer();
                            foreach (var itr in eventcontainer)
                            {
                                itr.ObjectID = localComponent.CompGuid; // the GUid of the event Record may be not right .. fix it here
                            }
                            localComponent.InsertEventContainer(ref eventcontainer);
                        }
                        else if (rocord.RecordType == RecordType.SetBaseDataRecord)
                        {
                            // SetBaseData ranges are appended unconditionally, unlike BaseData;
                            // the recalculation step below still runs only when recalculation is
                            // enabled.
                            var timeRange = HandleSetBaseDataRecord(localComponent, rocord, dataTask.CalculateTime, dataTask);
                            startTimeList.AddRange(timeRange.StartTimeList);
                            endTimeList.AddRange(timeRange.EndTimeList);
                        }

                        // One handled record is counted per record that completes without an
                        // exception; a failed record is reported instead.
                        if (Progress != null)
                        {
                            Progress.NumOfHandleRecords += 1;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing record raises ServerFailedParseRecord with the exception
                        // message and writes an error log naming the file, if any; the loop then
                        // moves on to the next record.
                        List<string> arg = new List<string>() { e.Message };
                        SystemEvent unkownRecordEvent = new SystemEvent(localComponent.CompGuid, EventClass.ServerFailedParseRecord, PQZDateTime.UtcNowTelroLor, arg, 120);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(unkownRecordEvent);

                        string fileNameForLog = null;
                        if (fileDataManagerTask != null)
                        {
                            fileNameForLog = fileDataManagerTask.FilePathAndProcessAttempts.FilePath;
                        }
                        
                        WriteMessageLog(String.Format("Exception whle parsing record: localComponent {0}, File {1}, {2}", localComponent.CompGuid, fileNameForLog, e), EventLogEntryType.Error);
                    }
                }

                // The fetcher manager is told the earliest time at which a configuration changed,
                // so fetch settings can be updated from that point.
                if (firstTimeOfChangedElectricalConfs != PQZDateTime.MaxValue)
                {
                    FENROBEXDataFetcherManager.Instance.UpdateFetchingPrmDueToConfsChange(localComponent, firstTimeOfChangedElectricalConfs);
                }

                // Recalculation ranges are queued only when at least one range was collected and
                // RecalcHistoricalEventsAndCompliance is set.
                if (startTimeList.Count > 0 && recalcHistoricalEventsAndCompliance)
                {
                    bool callWasSuccessfull = false;
                    long startTime = 0;

                    localComponent.InsertResolutionRecordToCalcTable(startTimeList, endTimeList, true, isGeneratedByServer, ref callWasSuccessfull, ref startTime);
                }

                if (dataTask is FileDataManagerTask)
                {
                    FileDataManagerTask fileDataTask = dataTask as FileDataManagerTask;
                    if (fileDataTask.IsFromPush)
                    {
                        // For pushed files, each fetch parameter key with PartNum 0 is stamped
                        // with the processed time and marked as pushed since the last historical
                        // update. The fetcher's historicalDataPrmsLock read lock is held while the
                        // keys are read.
                        FENROBEXDataFetcherManager.Instance.historicalDataPrmsLock.EnterReadLock();
                        try
                        {
                            if (localComponent.HistoricalDataParams != null)
                            {
                                var fetchParamsForSetTypeKVP =
                                    localComponent.HistoricalDataParams.Where(
                                        (fetchPrm => fetchPrm.Key.PartNum == 0)).ToDictionary(x => x.Key, x => x.Value);
                                foreach (var fetchParamKVP in fetchParamsForSetTypeKVP)
                                {
                                    fetchParamKVP.Key.PushedFileProcessedTime = instatTime;
                                    fetchParamKVP.Key.IsFileWasPushedSinceLastFetchHistoricalUpdate = true;
                                }
                            }
                        }
                        finally
                        {
                            FENROBEXDataFetcherManager.Instance.historicalDataPrmsLock.ExitReadLock();
                        }
                        // Push mode keeps event calculation active for 14 minutes from now, and
                        // DataTimeFromPushedFile is set to the end of the file's span. Example:
                        // FileTime 10:00 with a five-minute duration gives 10:05.
                        localComponent.EndTimeForEventCalcFastPushMode = PQZDateTime.UtcNowTelroLor + PQZTimeSpan.FromMinutes(14);
                        localComponent.DataTimeFromPushedFile = fileDataTask.FileTime + fileDataTask.FileDuration;
                        
                    }
                    localComponent.NumberOfRunningTasks--;
                    if (fileDataTask.FileHandler != null)
                    {
                        // Before reporting Success, the method polls once a second for up to 60
                        // seconds until the handled-record count reaches NumberOfNotHandleRecords,
                        // then sets the two counts equal so the file shows as fully handled.
                        int timeCounter = 0;
                        while (timeCounter < TimeSpan.FromMinutes(1).TotalSeconds && 
                               Progress.NumOfHandleRecords < Progress.NumberOfNotHandleRecords)
                        {
                            await Task.Delay(1000);
                            timeCounter++;
                        }
                        Progress.NumOfHandleRecords = Progress.NumberOfNotHandleRecords;
                        fileDataTask.FileHandler(fileDataTask.FilePathAndProcessAttempts, fileDataTask.ComponentGuid, DataManagerHandleStatus.Success);
                    }
                }
                else
                {
                    // Tasks that are not file tasks are treated as request tasks: the running-task
                    // counter is lowered and Success is reported with the request id.
                    RecordsDataManagerTask recordsDataManagerTask = dataTask as RecordsDataManagerTask;
                    localComponent.NumberOfRunningTasks--;
                    if (recordsDataManagerTask.Handler != null)
                    {
                        recordsDataManagerTask.Handler(recordsDataManagerTask.ComponentGuid, recordsDataManagerTask.RequestID, DataManagerHandleStatus.Success);
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the task counts as one handled record, and the progress entry is
                // removed once the file is fully processed and every record has been counted. The
                // running-task counter is then lowered and Fail is reported through whichever
                // callback the task carries.
                if (Progress != null)
                {
                    Progress.NumOfHandleRecords += 1;

                    if (Progress.FileProcessProgress == 1 && Progress.NumOfHandleRecords == Progress.NumberOfNotHandleRecords)
                    {
                        localComponent.FilesProgress.Remove(fileName);
                    }
                }

                if (dataTask is FileDataManagerTask)
                {
                    FileDataManagerTask fileDataTask = dataTask as FileDataManagerTask;
                    localComponent.NumberOfRunningTasks--;
                    if (fileDataTask.FileHandler != null)
                    {
                        fileDataTask.FileHandler(fileDataTask.FilePathAndProcessAttempts, fileDataTask.ComponentGuid, DataManagerHandleStatus.Fail);
                    }
                }
                else if (dataTask is RecordsDataManagerTask)
                {
                    RecordsDataManagerTask recordsDataManagerTask = dataTask as RecordsDataManagerTask;
                    localComponent.NumberOfRunningTasks--;
                    if (recordsDataManagerTask.Handler != null)
                    {
                        recordsDataManagerTask.Handler(recordsDataManagerTask.ComponentGuid, recordsDataManagerTask.RequestID, DataManagerHandleStatus.Fail);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the start time of the first record that has one: SetBaseData, BaseData and
        /// Comtrade give their StartTime, and a PQZ file gives its first chunk's start truncated to
        /// the minute (10:03:27 becomes 10:03:00). A PQZ file with no chunks is passed over, and
        /// MinValue signals that no record had a time, so the caller keeps its fallback time.
        /// </summary>
        private static PQZDateTime ExtractFileTimeFromRecords(List<FENROBEXRecordBase> records, FileDataManagerTask fileDataManagerTask)
        {
            foreach (var record in records)
            {
                switch (record.RecordType)
                {
                    case RecordType.SetBaseDataRecord:
                        return (record as SetBaseDataRecord).StartTime;
                    case RecordType.BaseData:
                        return (record as BaseDataRecord).StartTime;

                    case RecordType.PQZipFile:
                        var pqzFile = record as PQZFileRecord;
                        if (pqzFile.Chunks.Count > 0)
                        {
                            var startTime = pqzFile.Chunks.First().StartTime;
                            return new PQZDateTime(startTime.Year,startTime.Month,startTime.Day,startTime.Hour,startTime.Minute, 0);
                        }
                       
                        break;

                    case RecordType.Comtrade:
                        return (record as BasePQZRecord).StartTime;
                }

            }
            return PQZDateTime.MinValue;
        }

        /// <summary>
        /// Writes one binary record into the component: applies preset configurations from the
        /// first chunk, inserts the raw chunks, stores each chunk's harmonic-average tolerances per
        /// minute, runs stage-1 calculations per eligible chunk and inserts their results in one
        /// call. It returns the first chunk's IsGeneratedByServer flag, or false when there are no
        /// chunks.
        /// </summary>
        private async Task<bool> HandlePQZFileRecord(FENROBEXPhysicalComponent localComponent, FENROBEXRecordBase record)
        {
            var chunks = new List<ChunkData>();
            
            if (record.RecordType == RecordType.PQZipFile)
            {
                chunks = (record as PQZFileRecord).Chunks;
            }
            else
            {
                chunks = (record as BasePQZRecord).Chunks;
            }

            // With no chunks nothing is inserted and the record counts as not generated by the
            // server.
            if (chunks.Count == 0)
                return false;

            bool isAlreadyWasValidated;

            var firstChunk = chunks.First();

            // When preset codes are present and configurations are synced to the unit, the codes
            // are turned into configurations for the channel indexes of the first chunk and
            // applied at that chunk's start time.
            if (firstChunk.PresetCodes != null && localComponent.SyncConfigurationsToUnit)
            {
                var channelList = firstChunk.ChannelFormatedDataContainer.GetChannelIndexes();
                
                var indexList = new List<uint>();

                channelList.ForEach(p => { indexList.Add(p.Item1); }); 

                var determinedConfigs = PresetConfigurationsFactory.GetPresetConfigurations(firstChunk.PresetCodes, indexList);

                localComponent.SetConfigurationWithoutIsValidChange(determinedConfigs, firstChunk.StartTime, out isAlreadyWasValidated);
            }

            bool isGeneratedByServer = firstChunk.IsGeneratedByServer;
            localComponent.InsertBinaryData(chunks);

            // Each chunk gets a one-minute range from its truncated start time, so 10:03:27 gives
            // 10:03:00 to 10:04:00. Every harmonic-average channel contributes its Tolerance as a
            // ChannelTolerance header value for that range.
            foreach (var chunk in chunks)
            {
                var parametricTime = new PQZDateTime(chunk.StartTime.Year, chunk.StartTime.Month, chunk.StartTime.Day, chunk.StartTime.Hour, chunk.StartTime.Minute, 0);
                var endTime = parametricTime.AddMinutes(1);
                long startTimeInTicks = parametricTime.TicksTelroLor;
                long endTimeInTicks = endTime.TicksTelroLor;

                var parameterListForDB = new List<MeasurementParameterBase>();
                var valuesListForDB = new List<float>();

                foreach (var channelTuple in chunk.ChannelFormatedDataContainer.GetChannelIndexes())
                {
                    IFormatedData formatedData;
                    chunk.ChannelFormatedDataContainer.TryGetChannel(channelTuple.Item1, out formatedData, channelTuple.Item2);

                    ChannelHarmonicsAverageXYFormatedData harmonicAverage = formatedData as ChannelHarmonicsAverageXYFormatedData;
                    if (harmonicAverage != null)
                    {
                        float a2dFactor = harmonicAverage.Tolerance;

                        StandardMeasurementParameter parameter = new ChannelMeasurementParameter(
                                        channelTuple.Item1, Group.HeaderInfo, new SyncInterval(IntervalSynchronized.MinAggregate1),
                                        CalculationBase.ChannelConfigA2DFactor, QuantityEnum.ChannelTolerance,
                                        AvgCalculationType.Instantaneous);

                        parameterListForDB.Add(parameter);
                        valuesListForDB.Add(a2dFactor);
                    } 

                }
                try
                {
                    // A failed insert for one chunk is swallowed so the remaining chunks are still
                    // stored.
                    localComponent.InsertHistoricalData(parameterListForDB, startTimeInTicks, endTimeInTicks, valuesListForDB);
                }
                catch
                {
                    
                }
            }
                       
            #region Stage 1 Calculations
            CalculateStage1Output _latestStage1Result = null;
            HashSet<long> runAtTimeSet = new HashSet<long>();

            List<long> ChunckStartTimeList = new List<long>();
            List<long> ChunckEndTimeList = new List<long>();
            List<List<float>> ChunkRMSDataList = new List<List<float>>();

            bool DoStage1Calculations = false;
            // Missing DoStage1Calculations or IsMonitorNoMOCTaskComponentsType configurations
            // count as false.
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.DoStage1Calculations, out DoStage1Calculations))
            {
                DoStage1Calculations = false;
            }
            bool IsMonitorNoMOCTaskComponentsType = false;
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.IsMonitorNoMOCTaskComponentsType, out IsMonitorNoMOCTaskComponentsType))
            {
                IsMonitorNoMOCTaskComponentsType = false;
            }

            foreach (ChunkData chankData in chunks)
            {
                // Stage-1 runs for chunks that carry a summary, or for every chunk when the
                // component is of the monitor type. Chunks with a duration deviation are skipped
                // after an event and a warning log.
                if (chankData.IsSummaryExistsInFile || IsMonitorNoMOCTaskComponentsType)
                {
                    if (chankData.IsDurationDeviation)
                    {
                        string msg = "Duration deviation is too long. skip this chunk: start time: {0} end time : {1}";
                        SystemEvent ServerDeviationToLong = new SystemEvent(localComponent.CompGuid, EventClass.ServerDeviationToLong, PQZDateTime.UtcNowTelroLor, (byte)120, msg);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(ServerDeviationToLong);
                        WriteMessageLog(msg, EventLogEntryType.Warning);
                        continue;
                    }
               
                    try
                    {
                        _latestStage1Result = await CalculateStage1ParametersAsync(localComponent, chankData);
                        // Results for a minute already seen are skipped. ChunkRMSDataList[i]
                        // collects the i-th parameter's value for each accepted chunk, so each row
                        // lines up with the start and end lists. Example: two accepted chunks with
                        // six parameters give six rows of two values.
                        if (_latestStage1Result.HasData && !runAtTimeSet.Contains(_latestStage1Result.ChunkStartTime))
                        {
                            runAtTimeSet.Add(_latestStage1Result.ChunkStartTime);
                            ChunckStartTimeList.Add(_latestStage1Result.ChunkStartTime);
                            ChunckEndTimeList.Add(_latestStage1Result.ChunkEndTime);

                            if (ChunkRMSDataList.Count == 0)
                            {
                                for (int i = 0; i < _latestStage1Result.ChunkRMSData.Count; i++)
                					{
                                        ChunkRMSDataList.Add(new List<float>() { _latestStage1Result.ChunkRMSData[i] });			
                					}
                            }
                            else
                            {
                                for (int i = 0; i < _latestStage1Result.ChunkRMSData.Count; i++)
                                {
                                    ChunkRMSDataList[i].Add(_latestStage1Result.ChunkRMSData[i]);			
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                
            }

            // The rows are inserted against the parameter list of the latest result, so each
            // result has to list its parameters in the same order for the rows to match.
            if (_latestStage1Result != null && _latestStage1Result.Parameters != null)
            {
                try
                {
                    localComponent.InsertHistoricalData(_latestStage1Result.Parameters.ConvertAll<MeasurementParameterBase>((StandardMeasurementParameter p) => { return p; }), ChunckStartTimeList, ChunckEndTimeList, ChunkRMSDataList);
                }
                catch
                {
                }
            }

            // PQDIF components get the parameter list for UNIT_TYPE_FOR_PQDIF_PARAMETERS once:
            // DoSetParameters is cleared after the attempt, even when the list came back empty.
            if (localComponent.IsPQDIFComponent && localComponent.DoSetParameters)
            {
                try
                {
                    var parameterOfUnitList = FENROBEXConfigurationManager.Instance.GetParameterDetailsList(UNIT_TYPE_FOR_PQDIF_PARAMETERS);

                    if (parameterOfUnitList != null && parameterOfUnitList.Count > 0)
                    {
                        localComponent.InsertParameters(parameterOfUnitList);   
                    }

                    localComponent.DoSetParameters = false;
                }
                catch
                {
                }
            }
            #endregion
           
            return isGeneratedByServer;
        }

        /// <summary>
        /// Only when recalculation is enabled are the new ranges appended and the combined lists
        /// replaced with the component's rounded version; the lists are passed by ref because
        /// GetRoundedTimeRangeList hands back new lists.
        /// </summary>
        private void AggToNewTimeIntervals(FENROBEXPhysicalComponent localComponent, ref List<long> startTimeList, ref List<long> endTimeList, bool recalcHistoricalEventsAndCompliance, List<long> curStartTimeList, List<long> curEndTimeList)
        {
            if (recalcHistoricalEventsAndCompliance)
            {
                startTimeList.AddRange(curStartTimeList);
                endTimeList.AddRange(curEndTimeList);
                localComponent.GetRoundedTimeRangeList(startTimeList, endTimeList, out startTimeList, out endTimeList);
            }
        }

        /// <summary>
        /// Runs the math processor over one chunk for the voltage, current and frequency parameters
        /// built for its time span. On success it returns the values in parameter order, with NaN
        /// where no value was computed, plus a one-minute range starting at the chunk's truncated
        /// start. Any exception results in HasData false.
        /// </summary>
        private async Task<CalculateStage1Output> CalculateStage1ParametersAsync(FENROBEXPhysicalComponent localComponent, ChunkData chankData)
        {
            CalculateStage1Output result = new CalculateStage1Output();

            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                long startTime = chankData.StartTime.TicksTelroLor;
                long endTime = chankData.EndTime.TicksTelroLor;

                List<StandardMeasurementParameter> parameters = null;
                HashSet<Tuple<uint, Guid>> channelList;
                BuildChannelsAndParameters(localComponent, startTime, endTime, out channelList, out parameters);

                // Parameters come in triples, so three or fewer means at most one channel or only
                // the frequency channel. Example: one voltage channel and no frequency channel
                // give three parameters and no stage-1 data.
                if (channelList.Count == 0 || parameters.Count() <= 3)
                {
                    result.HasData = false;
                    return result;
                }

                var mathProcessorDataObject = DataObjectBuilderUtils.BuildMathProcessorDataObjects(
                          chankData, parameters, channelList, localComponent);

                // The processor runs on the stage-1 scheduler; Item2 of the result is indexed by 0
                // below to reach this component's computed signals.
                MathProcessor.MathProcessor mathProcessor = new MathProcessor.MathProcessor(PQTaskScheduler.Stage1CalculationsMathProcessorCalculateInstance, false, true);
                var calculationResult = await mathProcessor.CalculateParametersAsync(mathProcessorDataObject);

                var calculatedParametersOfComponentsDictionary = calculationResult.Item2;

                var standardMeasurementParameter = new List<StandardMeasurementParameter>();
                List<float> u_rtValueList = new List<float>();
                // A null or empty result sets HasData false; the index 0 lookup below then throws,
                // and the catch keeps HasData false.
                if (calculatedParametersOfComponentsDictionary == null || calculatedParametersOfComponentsDictionary.Count == 0)
                {
                    result.HasData = false;
                }

                // A parameter with no computed signal gets NaN, so the value list stays aligned
                // position by position with the parameter list.
                foreach (var parameter in parameters)
                {
                    IComputedSignal computedSinal = null;
                    if (calculatedParametersOfComponentsDictionary[0].TryGetValue(parameter, out computedSinal))
                    {
                        u_rtValueList.Add((float)computedSinal.Value);
                    }
                    else
                    {
                        u_rtValueList.Add(float.NaN); 
                    }
                    #region Set U(rt) calcbase
                    // Parameters of the current group are given ChannelConfigA2DFactor as
                    // calculation base before being returned.
                    if (parameter.Group == Group.myCurrent)
                    {
                        parameter.CalcultionBase = CalculationBase.ChannelConfigA2DFactor;
                    }
                    #endregion//Set U(rt) calcbase
                    standardMeasurementParameter.Add(parameter);

                }

                // The same minute truncation as in HandlePQZFileRecord, so stage-1 values share
                // the minute ranges of the tolerance values.
                PQZDateTime parametricStartTime = new PQZDateTime(startTime);
                PQZDateTime parametricRoundStartTime = new PQZDateTime(parametricStartTime.Year, parametricStartTime.Month, parametricStartTime.Day, parametricStartTime.Hour, parametricStartTime.Minute, 0); ;
                PQZDateTime endTimeParam = parametricRoundStartTime.AddMinutes(1);

                result.Parameters = standardMeasurementParameter;
                result.ChunkStartTime = parametricRoundStartTime.TicksTelroLor;
                result.ChunkEndTime = endTimeParam.TicksTelroLor;

                result.ChunkRMSData = u_rtValueList;
                stopwatch.Stop();
                result.HasData = true;
            }
            catch
            {
                result.HasData = false;
            }

            return result;
        }

        /// <summary>
        /// For each voltage or current channel active in the span, three one-minute parameters are
        /// built: square root of E, voltage and current, each with Minimum averaging. The frequency
        /// channel, if one is found, gets the same three as Instantaneous with a frequency base.
        /// The channel set pairs every index with the component Guid.
        /// </summary>
        private void BuildChannelsAndParameters(FENROBEXPhysicalComponent localComponent,long startTime, long endTime, out HashSet<Tuple<uint, Guid>> channelList, out List<StandardMeasurementParameter> parameters)
        {
            HashSet<uint> indexList = localComponent.GetVoltageCurrentChannelsForStage1(startTime, endTime);
            parameters = new List<StandardMeasurementParameter>();

            #region Current & Voltgas
            foreach (var index in indexList)
            {
                var paramSqrtE = new ChannelMeasurementParameter(index, Group.myCurrent, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigA2DFactor,
                                                               QuantityEnum.SquareRootOfE, AvgCalculationType.Minimum);

                var paramAvgVrms = new ChannelMeasurementParameter(index, Group.myCurrent, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigA2DFactor,
                                                                     QuantityEnum.Voltage, AvgCalculationType.Minimum);

                var paramAvgIrms = new ChannelMeasurementParameter(index, Group.myCurrent, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigA2DFactor,
                                                                     QuantityEnum.Current, AvgCalculationType.Minimum);

                parameters.Add(paramSqrtE);
                parameters.Add(paramAvgVrms);
                parameters.Add(paramAvgIrms);
            }
            #endregion
            #region FrequnceChannel
            long frequnceOccurdFrom;
            long frequnceOccurdTo;
            uint freqChannelType = localComponent.GetFrequncyChannelTypeByTime(startTime, endTime, out frequnceOccurdFrom, out frequnceOccurdTo);
            // A frequency channel type of 0 means no frequency channel was found in the span.
            if (freqChannelType != 0)
            {
                var paramSqrtEFreq = new ChannelMeasurementParameter(freqChannelType, Group.Power, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigFrequency,
                                                                         QuantityEnum.SquareRootOfE, AvgCalculationType.Instantaneous);

                var paramAvgVrmsFreq = new ChannelMeasurementParameter(freqChannelType, Group.Power, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigFrequency,
                                                                         QuantityEnum.Voltage, AvgCalculationType.Instantaneous);

                var paramAvgIrmsFreq = new ChannelMeasurementParameter(freqChannelType, Group.Power, new SyncInterval(IntervalSynchronized.MinAggregate1), CalculationBase.ChannelConfigFrequency,
                                                                         QuantityEnum.Current, AvgCalculationType.Instantaneous);

                parameters.Add(paramSqrtEFreq);
                parameters.Add(paramAvgVrmsFreq);
                parameters.Add(paramAvgIrmsFreq);

                // indexList is a HashSet, so a frequency channel that is also a voltage or current
                // channel appears once in the channel set.
                indexList.Add(freqChannelType);
            }
            #endregion

            channelList = new HashSet<Tuple<uint,Guid>>();

            foreach (var itr in indexList)
            {
                channelList.Add(new Tuple<uint, Guid>(itr, localComponent.CompGuid));
            }
            
        }

        /// <summary>
        /// Adapter passing a BaseData record's end time, timestamps and values to the shared insert
        /// routine.
        /// </summary>
        private TimeRangeContainer HandleBaseDataRecord(FENROBEXPhysicalComponent localComponent, FENROBEXRecordBase record, bool calculateHistoricalTime, DataManagerTask dataTask)
        {
            BaseDataRecord baseDataRecord = record as BaseDataRecord;
            return ArrangeAndInsertBaseDataToDB(localComponent, baseDataRecord.EndTime.TicksTelroLor, baseDataRecord.DataTimeStamps, baseDataRecord.MeasurementContainer, calculateHistoricalTime, dataTask);
        }

        /// <summary>
        /// Adapter for SetBaseData records with the same arguments as the BaseData case.
        /// </summary>
        private TimeRangeContainer HandleSetBaseDataRecord(FENROBEXPhysicalComponent localComponent, FENROBEXRecordBase record, bool calculateHistoricalTime, DataManagerTask dataTask)
        {
            SetBaseDataRecord setBaseDataRecord = record as SetBaseDataRecord;
            return ArrangeAndInsertBaseDataToDB(localComponent, setBaseDataRecord.EndTime.TicksTelroLor, setBaseDataRecord.DataTimeStamps, setBaseDataRecord.MeasurementContainer, calculateHistoricalTime, dataTask);
        }

        /// <summary>
        /// Turns a timestamp list and its per-parameter values into rows for InsertHistoricalData.
        /// Parameters are filtered, one end time is derived per timestamp, timestamps where every
        /// value is invalid are dropped, and the rows are inserted in the way the task type calls
        /// for. When enabled, 3- or 10-second data is also aggregated to one minute and re-inserted
        /// through a recursive call, and energy is derived from counters. The returned ranges feed
        /// the recalculation lists.
        /// </summary>
        private static TimeRangeContainer ArrangeAndInsertBaseDataToDB(FENROBEXPhysicalComponent localComponent, long requestEndTime, List<PQZDateTime> dateTimeList,
            MeasurementParameterAndValuesContainer container, bool calculateHistoricalTime, DataManagerTask dataManager)
        {
            var startTimeList = new List<long>();
            var endTimeList = new List<long>();
            var valuesList = new List<List<float>>();
            var parameterList = new List<MeasurementParameterBase>();

            bool isAggregateTo1MinEnabled;
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.AggregateBaseDataTo1Min, out isAggregateTo1MinEnabled))
            {
                isAggregateTo1MinEnabled = false;
            }

            // The first parameter's interval drives the whole container. -1 skips all processing
            // and returns empty ranges; NaN means irregular timestamps whose ends come from
            // neighbouring stamps.
            double timeInterval = container.GetTimeIntervalOfFirstParam();
            bool aggregateTo1Min = false;
            // Aggregation to one minute applies only to 3- or 10-second data and only when
            // AggregateBaseDataTo1Min is configured true.
            if ((timeInterval == 3 || timeInterval == 10) && isAggregateTo1MinEnabled)
            {
                aggregateTo1Min = true;
            }

            bool calculateEnergyFromCounters = false;
            HashSet<MeasurementParameterBase> energyCounterParameters = new HashSet<MeasurementParameterBase>();

            bool insertAllParameters = false;
            if (!localComponent.TryGetLastConfiguration(StandardConfigurationEnum.InsertAllBaseDataParameters, out insertAllParameters))
            {
                insertAllParameters = false;
            }

            bool isOverlapCase = false;

            if (timeInterval != -1)
            {
                bool insertAsAggregated = false;
                long intervalInTicks = PQZTimeSpan.FromSeconds(timeInterval).TicksTelroLor;
                var filteredContainer = new MeasurementParameterAndValuesContainer();

                foreach (MeasurementParameterAndValues paramAndValues in container)
                {
                    var parameterAndCalc = paramAndValues.MeasurementParameter.GetParameterAndCalc();
                    FetchingMethodEnum fetchingMethod;
                    // A parameter is kept when it has no fetch type listed, or is fetched other
                    // than as historical or instant data, or when InsertAllBaseDataParameters is
                    // set. Parameters already fetched as historical or instant data are thereby
                    // skipped unless insert-all is on.
                    if (!localComponent.ParameterToFetchType.TryGetValue(parameterAndCalc, out fetchingMethod)
                        || (fetchingMethod != FetchingMethodEnum.HistoricalData && fetchingMethod != FetchingMethodEnum.InstantData)
                        || insertAllParameters)
                    {
                        filteredContainer.Add(paramAndValues);
                        var networkFeederParameter = paramAndValues.MeasurementParameter as NetworkFeederMeasurementParameter;
                        if (networkFeederParameter != null)
                        {
                            // Energy counter groups are collected so that energy can be derived
                            // after the insert.
                            if (networkFeederParameter.Group == Group.ActiveEnergyImportCounter
                                || networkFeederParameter.Group == Group.ReactiveEnergyImportCounter
                                || networkFeederParameter.Group == Group.ActiveEnergyExportCounter
                                || networkFeederParameter.Group == Group.ReactiveEnergyExportCounter
                                || networkFeederParameter.Group == Group.EnergyCounter)
                            {
                                energyCounterParameters.Add(networkFeederParameter);
                                calculateEnergyFromCounters = true;
                            }
                        }
                    }
                }

                // Even when counters were found, energy is derived only if
                // CalculateEnergyFromCounters is configured true; a missing configuration means
                // false.
                if (calculateEnergyFromCounters && !localComponent.TryGetLastConfiguration(StandardConfigurationEnum.CalculateEnergyFromCounters, out calculateEnergyFromCounters))
                {
                    calculateEnergyFromCounters = false;
                }

                int parametersCount = filteredContainer.Count;
                int timeIndex = 0;
                PQZDateTime lastDateTime = PQZDateTime.MaxValue;

                foreach (PQZDateTime dateTime in dateTimeList)
                {
                    // A timestamp equal to the previous one is skipped, but timeIndex still
                    // advances so values stay aligned with dateTimeList positions.
                    if (timeIndex > 0 && dateTime == lastDateTime)
                    {
                        timeIndex++;
                        continue;
                    }

                    lastDateTime = dateTime;
                    int parameterIndex = 0;
                    bool hasValidValue = false;

                    foreach (MeasurementParameterAndValues paramAndValues in filteredContainer)
                    {
                        BaseDataValue<float> floatValue = null;
                        // On the first kept timestamp, parameterList and one empty value row per
                        // parameter are filled in; later timestamps find the counts equal and only
                        // append values.
                        if (parametersCount != parameterList.Count)
                        {
                            parameterList.Add(paramAndValues.MeasurementParameter);
                            valuesList.Add(new List<float>());
                        }

                        try
                        {
                            // Values are read by timeIndex, byte values are widened to float, and
                            // an unreadable value falls through to NaN.
                            if (paramAndValues.MeasurementValues != null)
                            {
                                BaseValue value = paramAndValues.MeasurementValues[timeIndex];
                                floatValue = value as BaseDataValue<float>;
                                if (floatValue == null)
                                {
                                    var byteValue = value as BaseDataValue<byte>;
                                    if (byteValue != null)
                                    {
                                        floatValue = new BaseDataValue<float>(byteValue.Value, FENROBEXType.REAL4, byteValue.Status);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        if (floatValue != null && floatValue.Status != DataValueStatus.Invalid)
                        {
                            hasValidValue = true;
                            valuesList[parameterIndex].Add(floatValue.Value);
                        }
                        else
                        {
                            valuesList[parameterIndex].Add(float.NaN);
                        }
                        parameterIndex++;
                    }

                    // When every value at a timestamp is invalid, the entries just appended are
                    // removed again at index startTimeList.Count, the row position this timestamp
                    // would have taken, so rows stay as long as startTimeList. Example: three
                    // timestamps with the second all invalid give rows of two values and two start
                    // times.
                    if (!hasValidValue)
                    {
                        for (int i = 0; i < parameterIndex; i++)
                        {
                            valuesList[i].RemoveAt(startTimeList.Count);
                        }
                    }
                    else
                    {
                        long startTicks = dateTime.TicksTelroLor;
                        startTimeList.Add(startTicks);
                        long endTicks;
                        // The end is start plus the interval for regular data. For NaN intervals:
                        // a single stamp ends at requestEndTime, other stamps end at the next
                        // stamp, and the last repeats the previous gap. Example: stamps 10:00,
                        // 10:07 and 10:15 end at 10:07, 10:15 and 10:23.
                        if (!double.IsNaN(timeInterval))
                        {
                            endTicks = startTicks + intervalInTicks;
                        }
                        else if (dateTimeList.Count == 1)
                        {
                            endTicks = requestEndTime;
                        }
                        else if (timeIndex + 1 < dateTimeList.Count)
                        {
                            endTicks = dateTimeList[timeIndex + 1].TicksTelroLor;
                        }
                        else
                        {
                            endTicks = startTicks + (dateTimeList[timeIndex].TicksTelroLor - dateTimeList[timeIndex - 1].TicksTelroLor);
                        }
                        endTimeList.Add(endTicks);
                    }
                    timeIndex++;
                }

                try
                {
                    // G5 request tasks insert without the aggregated flag and then queue
                    // calculation ranges; other request tasks pass insertAsAggregated; file tasks
                    // also treat InsertAllBaseDataParameters as a reason to calculate.
                    if (dataManager is RecordsDataManagerTask)
                    {
                        var recordsDataManagerTask = dataManager as RecordsDataManagerTask;
                        if (recordsDataManagerTask.IsBaseDataFromG5)
                        {
                            localComponent.InsertHistoricalData(parameterList, startTimeList, endTimeList, valuesList, calculateHistoricalTime, false);
                            bool isDefaultCalcGroup = true;
                            // Zero in CalcGroupNum selects the default branch with group 250; any
                            // other value is used as the group with the other branch.
                            byte calcGroupNum = 250;
                            if (recordsDataManagerTask.CalcGroupNum != 0)
                            {
                                isDefaultCalcGroup = false;
                                calcGroupNum = recordsDataManagerTask.CalcGroupNum;
                            }

                            // Calculation is queued only for regular intervals. Times are first
                            // synced to resolution 1. For the default group, only ranges ending
                            // after LastDataTimeUpdateFetchToStartHistoricalCalc are kept; starts
                            // and ends are sorted separately and paired by rank.
                            if (!double.IsNaN(timeInterval))
                            {
                                HashSet<long> syncedStartTimes;
                                HashSet<long> syncedEndTimes;
                                localComponent.SyncTimeForResolution1(startTimeList, endTimeList, out syncedStartTimes, out syncedEndTimes);
                                if (isDefaultCalcGroup)
                                {
                                    var sortedStartTimes = syncedStartTimes.ToList();
                                    var sortedEndTimes = syncedEndTimes.ToList();
                                    sortedStartTimes.Sort();
                                    sortedEndTimes.Sort();
                                    var calcStartTimes = new List<long>();
                                    var calcEndTimes = new List<long>();
                                    long lastDataTime = localComponent.LastDataTimeUpdateFetchToStartHistoricalCalc;
                                    for (int i = 0; i < sortedEndTimes.Count; i++)
                                    {
                                        if (lastDataTime < sortedEndTimes[i])
                                        {
                                            calcStartTimes.Add(sortedStartTimes[i]);
                                            calcEndTimes.Add(sortedEndTimes[i]);
                                        }
                                    }
                                    localComponent.InsertCalcTable(1300, calcStartTimes, calcEndTimes, calcGroupNum, CalcEnum.NeedToCalc, null);
                                }
                                else
                                {
                                    localComponent.InsertCalcTable(1100, syncedStartTimes.ToList(), syncedEndTimes.ToList(), calcGroupNum, CalcEnum.NeedToCalc, null);
                                }
                            }
                        }
                        else
                        {
                            localComponent.InsertHistoricalData(parameterList, startTimeList, endTimeList, valuesList, calculateHistoricalTime, insertAsAggregated);
                        }
                    }
                    else
                    {
                        localComponent.InsertHistoricalData(parameterList, startTimeList, endTimeList, valuesList, calculateHistoricalTime | insertAllParameters, insertAsAggregated);
                    }
                }
                catch
                {
                }

                // Aggregation splits the samples into contiguous bulks and builds a one-minute
                // grid per bulk. Only ChannelTolerance standard parameters are aggregated:
                // minimum, maximum and the action that matches their AvgType. The results are
                // re-inserted by a recursive call on a container of one-minute parameters. Any
                // failure here is swallowed.
                if (aggregateTo1Min)
                {
                    try
                    {
                        var aggregatedContainer = new MeasurementParameterAndValuesContainer();
                        var timeRangeContainer = new TimeRangeContainer();
                        for (int i = 0; i < startTimeList.Count; i++)
                        {
                            timeRangeContainer.AddTimeRange(startTimeList[i], endTimeList[i]);
                        }

                        var sequenceBulks = FENROBEXHistoryCalcManager.Instance.SeperateToSequenceTimeRangeBulks(timeRangeContainer, 1);
                        var bulksStartTimes = new List<List<long>>();
                        var bulksEndTimes = new List<List<long>>();
                        for (int i = 0; i < sequenceBulks.StartTimeList.Count; i++)
                        {
                            bulksStartTimes.Add(new List<long>());
                            bulksEndTimes.Add(new List<long>());
                        }

                        // Each sample goes into the first bulk whose span it overlaps.
                        for (int i = 0; i < startTimeList.Count; i++)
                        {
                            for (int bulkIndex = 0; bulkIndex < sequenceBulks.StartTimeList.Count; bulkIndex++)
                            {
                                if (startTimeList[i] < sequenceBulks.EndTimeList[bulkIndex] && sequenceBulks.StartTimeList[bulkIndex] < endTimeList[i])
                                {
                                    bulksStartTimes[bulkIndex].Add(startTimeList[i]);
                                    bulksEndTimes[bulkIndex].Add(endTimeList[i]);
                                    break;
                                }
                            }
                        }

                        for (int bulkIndex = 0; bulkIndex < bulksStartTimes.Count; bulkIndex++)
                        {
                            startTimeList = bulksStartTimes[bulkIndex];
                            endTimeList = bulksEndTimes[bulkIndex];

                            // Example for the end rounding below: 3-second samples from 10:00:00
                            // with the last one running 10:01:57 to 10:02:00 give a rounded end of
                            // 10:02:00. There is no round-up since seconds are zero, and one
                            // minute earlier, 10:01:00, does not pass the last start, so it stays.
                            PQZDateTime roundedStartTime = new PQZDateTime(startTimeList.First());
                            roundedStartTime = new PQZDateTime(roundedStartTime.Year, roundedStartTime.Month, roundedStartTime.Day, roundedStartTime.Hour, roundedStartTime.Minute, 0);
                            PQZDateTime lastEndTime = new PQZDateTime(endTimeList.Last());
                            PQZDateTime roundedEndTime = new PQZDateTime(lastEndTime.Year, lastEndTime.Month, lastEndTime.Day, lastEndTime.Hour, lastEndTime.Minute, 0);
                            // Any seconds or smaller parts in the last end push the rounded end up
                            // one minute, so the grid covers the whole span.
                            if (lastEndTime.Second > 0 || lastEndTime.Millisecond > 0 || lastEndTime.Nanosecond > 0)
                            {
                                roundedEndTime = roundedEndTime.AddMinutes(1);
                            }
                            // The rounded end is pulled back a minute when the earlier end still
                            // lies after the last sample's start and after the rounded start,
                            // which keeps a trailing empty minute out of the grid.
                            if (roundedEndTime.AddMinutes(-1).TicksTelroLor > startTimeList.Last() && roundedEndTime.AddMinutes(-1) > roundedStartTime)
                            {
                                roundedEndTime = roundedEndTime.AddMinutes(-1);
                            }

                            List<long> syncEndTimes;
                            long lastSyncTime;
                            List<long> syncStartTimes = SynchronizeUtils.BuildFinalTimeList(roundedStartTime.TicksTelroLor, roundedEndTime.TicksTelroLor,
                                PQZTimeSpan.FromMinutes(1), new SyncInterval(IntervalSynchronized.MinAggregate1), 0, true, out syncEndTimes, out lastSyncTime, null);

                            var bulkValuesList = new List<List<float>>();
                            for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                            {
                                var bulkValues = new List<float>();
                                bulkValuesList.Add(bulkValues);
                                for (int i = 0; i < startTimeList.Count; i++)
                                {
                                    bulkValues.Add(valuesList[parameterIndex][i]);
                                }
                            }

                            for (int parameterIndex = 0; parameterIndex < parameterList.Count; parameterIndex++)
                            {
                                var standardParameter = parameterList[parameterIndex] as StandardMeasurementParameter;
                                if (standardParameter != null && parameterList[parameterIndex].Quantity == QuantityEnum.ChannelTolerance)
                                {
                                    // Minimum and maximum are always produced; a third action is
                                    // added from the parameter's AvgType, and an AvgType outside
                                    // the cases listed adds none.
                                    var syncActions = new List<SyncAction>() { SyncAction.MinValue, SyncAction.MaxValue };
                                    switch (parameterList[parameterIndex].AvgType)
                                    {
                                        case AvgCalculationType.Instantaneous:
                                            syncActions.Add(SyncAction.Instantaneous);
                                            break;
                                        case AvgCalculationType.Minimum:
                                            syncActions.Add(SyncAction.Minimum);
                                            break;
                                        case AvgCalculationType.Maximum:
                                            syncActions.Add(SyncAction.Maximum);
                                            break;
                                        case AvgCalculationType.Average:
                                            syncActions.Add(SyncAction.Average);
                                            break;
                                        case AvgCalculationType.Sum:
                                            syncActions.Add(SyncAction.Sum);
                                            break;
                                        case AvgCalculationType.First:
                                            syncActions.Add(SyncAction.First);
                                            break;
                                        case AvgCalculationType.Last:
                                            syncActions.Add(SyncAction.Last);
                                            break;
                                        case AvgCalculationType.Median:
                                            syncActions.Add(SyncAction.Median);
                                            break;
                                    }

                                    var syncValues = new List<SyncValue>();
                                    for (int i = 0; i < syncStartTimes.Count; i++)
                                    {
                                        // One SyncValue per grid minute, each holding the chosen
                                        // actions, with 60 passed as the slot length in seconds.
                                        syncValues.Add(new SyncValue(syncActions, 60));
                                    }

                                    var baseValues = new List<BaseValue>(bulkValuesList[parameterIndex].Count);
                                    for (int i = 0; i < bulkValuesList[parameterIndex].Count; i++)
                                    {
                                        // Values are wrapped as valid doubles for the
                                        // synchronizer, and the float row is released right after
                                        // to free memory.
                                        baseValues.Add(new BaseDataValue<double>(bulkValuesList[parameterIndex][i], FENROBEXType.REAL8, DataValueStatus.Valid));
                                    }
                                    bulkValuesList[parameterIndex].Clear();
                                    bulkValuesList[parameterIndex] = null;

                                    // Spreads the samples over the one-minute grid slots,
                                    // splitting samples that straddle a slot boundary.
                                    SynchronizeUtils.SyncDataOverlapCase(baseValues, startTimeList, endTimeList, PQZTimeSpan.FromMinutes(1), syncStartTimes, syncEndTimes, ref syncValues, out isOverlapCase);

                                    // Each action becomes its own parameter, whose quantity comes
                                    // from the action, with a one-minute sync interval and the
                                    // composed per-minute values.
                                    foreach (SyncAction syncAction in syncActions)
                                    {
                                        List<BaseValue> composedValues = BaseParametersComposer.ConvertDataToListOfBaseValues(standardParameter.Group, syncValues, syncAction, standardParameter, new List<Tuple<DataValueStatus, double>>());
                                        QuantityEnum quantity = SynchronizeUtils.ConvertSyncActionToQuantity(syncAction);
                                        MeasurementParameterBase aggregatedParameter = MeasurementParamName.GetParamWithDiffrentQuantity(standardParameter, quantity);
                                        aggregatedParameter.SyncInterval = new SyncInterval(IntervalSynchronized.MinAggregate1);
                                        aggregatedContainer.Add(aggregatedParameter, composedValues, PQZStatus.OK, null);
                                    }
                                }
                            }

                            // The recursive call receives the grid start times as its timestamps
                            // and the rounded end as its request end.
                            if (aggregatedContainer.Count > 0)
                            {
                                var aggregatedDateTimeList = new List<PQZDateTime>();
                                foreach (long syncStartTime in syncStartTimes)
                                {
                                    aggregatedDateTimeList.Add(new PQZDateTime(syncStartTime));
                                }
                                ArrangeAndInsertBaseDataToDB(localComponent, roundedEndTime.TicksTelroLor, aggregatedDateTimeList, aggregatedContainer, calculateHistoricalTime, dataManager);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Energy per interval is the counter difference. The first value is taken against
                // the last stored counter value in the hour before the first start; each later
                // value is taken against the previous sample. Example: stored 1000 and counters
                // 1010 and 1025 give 10 and 15. Without stored history the first value is NaN.
                if (calculateEnergyFromCounters)
                {
                    var energyValuesList = new List<List<float>>();
                    var lastCountersData = localComponent.GetHistoricalData<float>(startTimeList.First() - PQZTimeSpan.FromHours(1).TicksTelroLor, startTimeList.First(), energyCounterParameters.ToList());
                    var energyParameters = new List<MeasurementParameterBase>();
                    foreach (MeasurementParameterBase counterParameter in energyCounterParameters)
                    {
                        energyParameters.Add(EnergyParameterUtil.ConvertEnergyCounterToEnergyParametr((NetworkFeederMeasurementParameter)counterParameter));
                        MeasurementParameterAndValues counterValues;
                        if (container.TryGetValue(counterParameter, out counterValues))
                        {
                            var energyValues = new List<float>();
                            float energy = float.NaN;
                            ParameterDataAndTimeRange<float> lastCounterData;
                            if (lastCountersData.TryGetValue(counterParameter, out lastCounterData) && lastCounterData.HistoricalDataList.Count > 0)
                            {
                                // Values are cast to FENROBEXValue<float>, so counter values of another
                                // type throw here. This part is outside any try, so the exception
                                // reaches the caller.
                                energy = ((FENROBEXValue<float>)counterValues.MeasurementValues.First()).Value - lastCounterData.HistoricalDataList.Last();
                            }
                            energyValues.Add(energy);
                            for (int i = 1; i < counterValues.MeasurementValues.Count; i++)
                            {
                                energy = ((FENROBEXValue<float>)counterValues.MeasurementValues[i]).Value - ((FENROBEXValue<float>)counterValues.MeasurementValues[i - 1]).Value;
                                energyValues.Add(energy);
                            }
                            energyValuesList.Add(energyValues);
                        }
                    }
                    // Derived energy is inserted with calculation enabled, over the same ranges as
                    // the base data.
                    localComponent.InsertHistoricalData(energyParameters, startTimeList, endTimeList, energyValuesList, true, false);
                }
            }

            // Returns the start and end lists as they stand at this point, for
            // HandleComponentData's recalculation step.
            return new TimeRangeContainer(startTimeList, endTimeList);
        }

        /// <summary>
        /// Buckets the record's instant values into time ranges and inserts each bucket with
        /// calculation enabled.
        /// </summary>
        private void HandleInstantDataRecord(FENROBEXPhysicalComponent localComponent, FENROBEXRecordBase record, PQZDateTime dateTime, DataManagerTask dataTask)
        {
            var prms = (dataTask as RecordsDataManagerTask).TimeRangeToParamsAndValues;
            foreach (var prmValKeyVal in GetTimeToPrmDataMap(localComponent, record, dateTime, dataTask.FetchInfo))
            {
                var startTimeInTicks = prmValKeyVal.Key.StartTime;
                var endTimeInTicks = prmValKeyVal.Key.EndTime;
                var prmValList = prmValKeyVal.Value.ValueList;
                var prmList = prmValKeyVal.Value.ParamList;
                localComponent.InsertHistoricalData(prmList, startTimeInTicks, endTimeInTicks, prmValList, true);
            }
        }

        /// <summary>
        /// Builds a map from time range to parameters and values for every OK value in an instant
        /// record. A value's own TimeStamp, when present, replaces dateTime and stays in effect for
        /// the values after it. maxIntervalInSec is the gap under which held values are stretched:
        /// 4 times the fetch interval, or for slowed 15-minute fetches 2 times, then 1.2 times.
        /// Example: a 5 s fetch gives 20, or 6 for IS15MIN.
        /// </summary>
        public static Dictionary<TimeRangeInTicks, ParamsAndValues> GetTimeToPrmDataMap(FENROBEXPhysicalComponent localComponent, FENROBEXRecordBase record, PQZDateTime dateTime, FetchParametersInfo fetchInfo)
        {
            InstantDataRecord instantDateRecord = (record as InstantDataRecord);
            var parameterList = new List<MeasurementParameterBase>();

            var prms = instantDateRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues();

            Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>> msrPrmsToLastTime = null;
            // The component keeps one map of last values per fetch info; it is null when this
            // fetch info has not been seen before, and AddNewPrmVal then creates it.
            localComponent.FetchInfoToPrmDataAndTimeMap.TryGetValue(fetchInfo, out msrPrmsToLastTime);

            Dictionary<TimeRangeInTicks, ParamsAndValues> timeRangeToPrmDataMap = new Dictionary<TimeRangeInTicks, ParamsAndValues>();
            // The threshold applies only to parameters that AddNewPrmVal does not place on a fixed
            // 1-minute, 10-minute, 10-second or instantaneous range.
            float maxIntervalInSec = 4f * fetchInfo.FetchIntervalInSeconds;
            if (3f < maxIntervalInSec && fetchInfo.IntervalSync == IntervalSynchronized.IS15MIN) //if this is the EN fetch but slow down
            {
                maxIntervalInSec = (2f * fetchInfo.FetchIntervalInSeconds); //each specifit NUMBER_OF_INSTANT_DATAS_IN_EN_FETCH data cannot make full 15M but relly close - decrease only 2         
                if (4f < maxIntervalInSec) //if the slow down too much
                {
   		            maxIntervalInSec = (1.2f * fetchInfo.FetchIntervalInSeconds); //each specifit NUMBER_OF_INSTANT_DATAS_IN_EN_FETCH data will make full 15M - decrease only 0.2     
                }
            }
                

            foreach (MeasurementParameterAndValue paramAndValue in prms)
            {
                if (paramAndValue.Status == PQZStatus.OK)
                {
                    if (paramAndValue.MeasurementParameter.TimeStamp != null)
                    {
                        // The timestamp is read as ticks; because dateTime is reassigned, later
                        // values without a timestamp reuse the most recent one.
                        dateTime = new PQZDateTime((long)paramAndValue.MeasurementParameter.TimeStamp);
                    }
                    AddNewPrmVal(localComponent, paramAndValue, fetchInfo, dateTime, msrPrmsToLastTime, timeRangeToPrmDataMap, maxIntervalInSec);
                }
            }
            return timeRangeToPrmDataMap;
        }

        /// <summary>
        /// This Method aggreagtes all the params that needed to be aggregated
        /// </summary>
        /// <param name="localComponent"></param>
        /// <param name="paramAndValue"></param>
        /// <param name="fetchInfo"></param>
        /// <param name="dateTime"></param>
        /// <param name="msrPrmsToLastTime"></param>
        /// <param name="timeRangeToParamsAndValues"></param>
        /// <param name="maxIntervalInSec"></param>
        private static void AddNewPrmVal(FENROBEXPhysicalComponent localComponent,
            MeasurementParameterAndValue paramAndValue, FetchParametersInfo fetchInfo, PQZDateTime dateTime,
            Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>> msrPrmsToLastTime,
            Dictionary<TimeRangeInTicks, ParamsAndValues> timeRangeToParamsAndValues, float maxIntervalInSec)
        {
            TimeRangeInTicks timeRange = null;
            
            switch (paramAndValue.MeasurementParameter.SyncInterval.SyncIntervalEnum)
            {
                // Fixed intervals are floored to their boundary: 10:03:27 gives 10:03 to 10:04 for
                // one minute, 10:37 gives 10:30 to 10:40 for ten minutes, 10:03:27 gives 10:03:20
                // to 10:03:30 for ten seconds, and instantaneous gives a zero-length range at the
                // time itself.
                case IntervalSynchronized.MinAggregate1:
                    timeRange = Prepare1MINTimeRange(dateTime);
                    break;

                case IntervalSynchronized.MinAggregate10: 
                    timeRange = Prepare10MINTimeRange(dateTime);
                    break;

                case IntervalSynchronized.SecondsAggregate10: 
                    timeRange = Prepare10SECTimeRange(dateTime);
                    break;

                case IntervalSynchronized.Instantaneous :
                    timeRange = PrepareINTimeRange(dateTime);
                    break;

                // Other intervals start a range at the sample time spanning the parameter's
                // interval. A value is held per parameter and emitted only when the next sample of
                // that parameter arrives.
                default:
                    long ticks = PQZTimeSpan.FromSeconds(paramAndValue.MeasurementParameter.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                    timeRange = new TimeRangeInTicks(dateTime.TicksTelroLor, dateTime.TicksTelroLor + ticks);
                    if (msrPrmsToLastTime != null)
                    {
                        Tuple<TimeRangeInTicks, BaseValue> msrToValTimeRange  = null;
                        // When a parameter was seen before, this sample replaces the stored entry
                        // and the previous range and value are emitted. If the previous range
                        // ended less than maxIntervalInSec ago, its end is first stretched to this
                        // sample. Example: a 2 s interval with the previous sample at 10:00:03
                        // (ending 10:00:05), a new sample at 10:00:08 and a limit of 6 s give a 3
                        // s gap, so the previous range ends at 10:00:08.
                        if (msrPrmsToLastTime.TryGetValue(paramAndValue.MeasurementParameter, out msrToValTimeRange))
                        {
                            msrPrmsToLastTime[paramAndValue.MeasurementParameter] = new Tuple<TimeRangeInTicks, BaseValue>(timeRange, paramAndValue.MeasurementValue);
                            PQZDateTime now = new PQZDateTime(dateTime.TicksTelroLor);
                            PQZDateTime LastTime = new PQZDateTime(msrToValTimeRange.Item1.EndTime);
                            if ((now - LastTime).TotalSeconds < maxIntervalInSec)
                            {
                                //aggregate 
                                msrToValTimeRange.Item1.EndTime = dateTime.TicksTelroLor;
                                timeRange = msrToValTimeRange.Item1;
                                paramAndValue = new MeasurementParameterAndValue(paramAndValue.MeasurementParameter,
                                    msrToValTimeRange.Item2, PQZStatus.OK); //take prev val and status
                            }
                            else
                            {
                                timeRange = msrToValTimeRange.Item1;
                                paramAndValue = new MeasurementParameterAndValue(paramAndValue.MeasurementParameter,
                                    msrToValTimeRange.Item2, PQZStatus.OK); //take prev val and status
                            }
                        }
                        else
                        {
                            //not there - new entry:
                            Tuple<TimeRangeInTicks, BaseValue> mapped = new Tuple<TimeRangeInTicks, BaseValue>(timeRange, paramAndValue.MeasurementValue);
                            // The first sample of a parameter is only stored, so nothing is
                            // emitted for it until the next sample arrives.
                            msrPrmsToLastTime.Add(paramAndValue.MeasurementParameter, mapped);
                            return;
                        }
                    }
                    else
                    {
                        // With no map yet for this fetch info, one is created and registered on
                        // the component, and the first sample is stored without emitting anything.
                        Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>> lastEntryTimeMap = new Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>>();
                        localComponent.FetchInfoToPrmDataAndTimeMap.Add(fetchInfo, lastEntryTimeMap);
                        Tuple<TimeRangeInTicks, BaseValue> mapped = new Tuple<TimeRangeInTicks, BaseValue>(timeRange, paramAndValue.MeasurementValue);
                        lastEntryTimeMap.Add(paramAndValue.MeasurementParameter, mapped);
                        return;
                    }
                    break;
            }


            // Values landing on the same range key share one ParamsAndValues, whose ParamList and
            // ValueList grow in step.
            ParamsAndValues oldPramAndValues;

            if (!timeRangeToParamsAndValues.TryGetValue(timeRange, out oldPramAndValues))
            {
                oldPramAndValues = new ParamsAndValues();

                timeRangeToParamsAndValues.Add(timeRange, oldPramAndValues);
            }
            oldPramAndValues.ParamList.Add(paramAndValue.MeasurementParameter);
            // Values are cast as FENROBEXValue<float>. A non-float value here makes the `as` yield null
            // and throws.
            float castedVal = (paramAndValue.MeasurementValue as FENROBEXValue<float>).Value;
            oldPramAndValues.ValueList.Add(castedVal);
        }

        /// <summary>
        /// True while the component's queue still holds tasks; the queue is read through the
        /// dictionary indexer without taking _componentLock.
        /// </summary>
        private bool IsComponentNeedToProcessData(Guid compGuid)
        {
            if (_componentGuidToQueueDictionary[compGuid].IsEmpty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Floors to the minute and spans one minute: 10:03:27 gives 10:03:00 to 10:04:00.
        /// </summary>
        private static TimeRangeInTicks Prepare1MINTimeRange(PQZDateTime dateTime)
        {
            PQZDateTime newDateTime = new PQZDateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
            PQZDateTime endTime = newDateTime.AddMinutes(1);

            return new TimeRangeInTicks(newDateTime.TicksTelroLor, endTime.TicksTelroLor);
        }
        /// <summary>
        /// Floors the minute to a multiple of ten by integer division: minute 37 becomes 30, giving
        /// 10:30 to 10:40.
        /// </summary>
        private static TimeRangeInTicks Prepare10MINTimeRange(PQZDateTime dateTime)
        {
            int minMulti10 = dateTime.Minute / 10;
            minMulti10 *= 10;
            PQZDateTime newDateTime = new PQZDateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minMulti10, 0);
            PQZDateTime endTime = newDateTime.AddMinutes(10);

            return new TimeRangeInTicks(newDateTime.TicksTelroLor, endTime.TicksTelroLor);
        }
        /// <summary>
        /// Floors the second to a multiple of ten: 10:03:27 gives 10:03:20 to 10:03:30.
        /// </summary>
        private static TimeRangeInTicks Prepare10SECTimeRange(PQZDateTime dateTime)
        {
            int secMulti10 = dateTime.Second / 10;
            secMulti10 *= 10;
            PQZDateTime newDateTime = new PQZDateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, secMulti10);
            PQZDateTime endTime = newDateTime.AddSeconds(10);

            return new TimeRangeInTicks(newDateTime.TicksTelroLor, endTime.TicksTelroLor);
        }



        private static TimeRangeInTicks PrepareUserDefinedTimeRange(PQZDateTime dateTime, double intervalInSec)
        {
            PQZDateTime newDateTime = new PQZDateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
            PQZDateTime endTime = newDateTime.AddSeconds(intervalInSec);

            return new TimeRangeInTicks(newDateTime.TicksTelroLor, endTime.TicksTelroLor);
        }

        /// <summary>
        /// Start and end are both the sample time, so instantaneous values get a zero-length range
        /// and samples at the same instant share one bucket.
        /// </summary>
        private static TimeRangeInTicks PrepareINTimeRange(PQZDateTime dateTime)
        {
            PQZDateTime newDateTime = dateTime;
            PQZDateTime endTime = dateTime;

            return new TimeRangeInTicks(newDateTime.TicksTelroLor, endTime.TicksTelroLor);
        }

        #endregion
    }

    #endregion
     
}
