/*
 * Fetches configuration data from field devices and keeps their fetch state, as a singleton
 * service that registers six periodic operations with its base scheduler. Each scheduled run is
 * guarded by its own busy flag so that runs do not overlap. For each started component, the
 * configuration run hands work to a dedicated task scheduler. That task builds a request, records
 * it in the sent-request tables under a write lock, and sends it asynchronously. G5 units are
 * asked for configuration records over a time window measured in device time, either in full or as
 * changes only; other unit types get one instant-configuration record while their channel store is
 * still within its time limit.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Service;
using TelroLor;

#endregion

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Fields

        /// <summary>
        /// In the shown code this value is also used as the 2000 millisecond pause in
        /// IsCompCurrentlyFetchingData.
        /// </summary>
        private const int MAX_NUM_EVENTS_IN_RESPONSE = 2000;
        /// <summary>
        /// Repeat periods for the operations registered in the constructor: configurations, binary,
        /// historical and instance data, events, and connection control.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_CONFIGURATIONS = PQZTimeSpan.FromSeconds(20);
        /// <summary>
        /// Minimum host-time gap between instant-configuration records added to a G5 changes-only
        /// request, so they are asked for at most about once an hour.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_INSTANT_CONFIGURATIONS = PQZTimeSpan.FromHours(1);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_BINARY_DATA = PQZTimeSpan.FromSeconds(20);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_HISTORICAL_DATA = PQZTimeSpan.FromSeconds(20);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_INSTANCE_DATA = PQZTimeSpan.FromSeconds(10);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_FETCH_EVENTS_DATA = PQZTimeSpan.FromSeconds(10);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_CONNECTION_CONTROL = PQZTimeSpan.FromSeconds(45);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_CLOSING_CONNECTION = PQZTimeSpan.FromMinutes(5);
        private readonly PQZTimeSpan MINIMUM_PERIODIC_TIME_FOR_SENDING_NOPE = PQZTimeSpan.FromSeconds(120);
        private readonly PQZTimeSpan MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA_BINARY_EXISTS= PQZTimeSpan.FromSeconds(30);
        private readonly PQZTimeSpan MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA= PQZTimeSpan.FromMinutes(40);
        private readonly PQZTimeSpan MINIMUM_TIME_DURATION_TO_START_CALC_WHEN_BINARY_EXISTS = PQZTimeSpan.FromMinutes(2);

        private readonly TimeSpan TIME_BETWEEN_REQUESTS_AFTER_RESPONSE_FAILURE = TimeSpan.FromSeconds(1);
        private readonly TimeSpan TIME_BETWEEN_BASE_DATA_REQUESTS = TimeSpan.FromSeconds(4);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_PARAMS_FOR_INSTANCE_FETCH = PQZTimeSpan.FromMinutes(2);
        private readonly PQZTimeSpan MAX_REQUEST_DURATION_FOR_BINARY = PQZTimeSpan.FromDays(1);
        private readonly PQZTimeSpan MAX_REQUEST_DURATION_FOR_HISTORICAL_DATA_ONE_MIN = PQZTimeSpan.FromDays(2);

        private const int WAITING_TIME_AFTER_CONNECTION_FAILURE_IN_MILLISEC = 5000;
        private const byte MAX_REATTEMPTS_FOR_REQUEST = 1;
        private const int MAX_MEMORY_FOR_TRANSPORT_IN_KBYTE = 200;
        /// <summary>
        /// Largest number of configurations placed in one GetBaseConfigurationRecord;
        /// FetchConfigurationTask passes it as the per-record limit.
        /// </summary>
        private const int MAX_CONF_IN_SINGLE_REC = 40;
        private const int MAX_CONF_IN_SINGLE_REQ = 200;
        private const int MEMORY_FOR_HISTORICAL_DATA_PARAM_IN_BYTE = 4;
        private const int MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD = 30;

        /// <summary>
        /// Unit type that selects the device-time, change-based branch of
        /// TryBuildConfigurationRequest.
        /// </summary>
        internal const string G5_UNIT_TYPE = "G5";

        /// <summary>
        /// Each value, cast to int, is the operation index given to base.AddOperation in the
        /// constructor, one per periodic operation.
        /// </summary>
        private enum DataFetcherOpIndex
        {
            FetchConfiguration,
            FetchBinaryData,
            FetchHistoricalData,
            FetchInstanceData,
            FetchEventsData,
            ConnectionControl
        }

        private Dictionary<Guid, GetBasePQZRecord> _componentGuidToBinaryRequest;
        private ReaderWriterLockSlim _binaryRequestLock;

        private Dictionary<Guid, FetchParametersInfo> _reqIDToTimePeriod;
        private Dictionary<Guid, DataRequestAndInterval> _requestIDToHistoricalDataRequest;
        private Dictionary<Guid, FetchParametersInfo> _reqIDToTimeInterval;
        private ReaderWriterLockSlim _historicalDataRequestLock;
        internal ReaderWriterLockSlim historicalDataPrmsLock;
        internal ReaderWriterLockSlim prmsFetchLock = new ReaderWriterLockSlim();

        private Dictionary<Guid, EventRequest> _requestIDToEventDataRequest;
        private ReaderWriterLockSlim _eventDataRequestLock;

        /// <summary>
        /// Maps a request ID to the fetch mode, start ticks and running configuration count of that
        /// configuration request; FetchConfigurationTask adds entries together with _sentRequests.
        /// </summary>
        private Dictionary<Guid, FetchConfsInfo> _reqIDToFetchConfsInfo;
        private ReaderWriterLockSlim _confsRequestLock;

        private Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>> _compToHistoricalDataSummaryMap;
        private Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>> _compToIntantDataSummaryMap;
        private Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>> _compToReportDataSummaryMap;
        private Dictionary<Guid, bool> _isAvgAngleSupportedDictionary;

        /// <summary>
        /// Busy flags for the periodic runs: a run that finds its flag set returns at once, and the
        /// flag is cleared in a finally block.
        /// </summary>
        private bool _currentlyFetchingInstanceData;
        private bool _currentlyFetchingHistoricalData;
        private bool _currentlyFetchingBinary;
        private bool _currentlyFetchingConfiguration;
        private bool _currentlyFetchingEvents;
        private bool _currentlySendNop;

        private object _stopHistoricalDataFetchLock = new object();

        /// <summary>
        /// Two maps between component IDs and connection IDs, one for each direction.
        /// </summary>
        private Dictionary<Guid, Guid> _componentsToConnectionIDs;
        private Dictionary<Guid, Guid> _connectionsIDsToComponents;
        private ReaderWriterLockSlim _gatewyLock;

        private List<long> times;
        /// <summary>
        /// Requests sent and awaiting handling, keyed by request ID; guarded by _sentRequestsLock.
        /// </summary>
        private Dictionary<Guid, SentRequestItem> _sentRequests;
        private ReaderWriterLockSlim _sentRequestsLock;
        /// <summary>
        /// Static lock object used only to create the singleton.
        /// </summary>
        private static object _Lock = new object();
        #endregion

        #region C'tor
        /// <summary>
        /// Private constructor, so the only instance is the one created through Instance. It builds
        /// every map and lock before registering the operations, so scheduled runs find their state
        /// already allocated.
        /// </summary>
        private FENROBEXDataFetcherManager() : base(FENROBEXServiceType.DataFetcherManager.ToString())
        {
            _isAvgAngleSupportedDictionary = new Dictionary<Guid, bool>();
            _currentlyFetchingBinary = false;
            _currentlyFetchingConfiguration = false;
            _currentlyFetchingEvents = false;
            _currentlySendNop = false;
            times = new List<long>();

            _componentGuidToBinaryRequest = new Dictionary<Guid, GetBasePQZRecord>();
            _binaryRequestLock = new ReaderWriterLockSlim();

            _requestIDToHistoricalDataRequest = new Dictionary<Guid, DataRequestAndInterval>();
            historicalDataPrmsLock = new ReaderWriterLockSlim();
            _historicalDataRequestLock = new ReaderWriterLockSlim();

            _reqIDToTimePeriod = new Dictionary<Guid, FetchParametersInfo>();
            _reqIDToTimeInterval = new Dictionary<Guid, FetchParametersInfo>();

            _reqIDToFetchConfsInfo = new Dictionary<Guid, FetchConfsInfo>();
            _confsRequestLock = new ReaderWriterLockSlim();

            _requestIDToEventDataRequest = new Dictionary<Guid, EventRequest>();
            _eventDataRequestLock = new ReaderWriterLockSlim();

            _componentsToConnectionIDs = new Dictionary<Guid, Guid>();
            _connectionsIDsToComponents = new Dictionary<Guid, Guid>();
            ComponentsToLastFetchingTime = new Dictionary<Guid, PQZDateTime>();
            _gatewyLock = new ReaderWriterLockSlim();

            _sentRequests = new Dictionary<Guid, SentRequestItem>();
            _sentRequestsLock = new ReaderWriterLockSlim();

            _compToIntantDataSummaryMap = new Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>>();
            _compToReportDataSummaryMap = new Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>>();
            _compToHistoricalDataSummaryMap = new Dictionary<Guid, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>>();

            // Registers the six operations with the base service, each under its enum index and
            // its repeat period from the constants above.
            base.AddOperation((int)DataFetcherOpIndex.FetchConfiguration,
                              new Action(FetchConfigurationOpp),
                              PERIODIC_TIME_FOR_FETCH_CONFIGURATIONS,
                              false);

            base.AddOperation((int)DataFetcherOpIndex.FetchBinaryData,
                             new Action(FetchBinaryDataOpp),
                             PERIODIC_TIME_FOR_FETCH_BINARY_DATA,
                             false);

            base.AddOperation((int)DataFetcherOpIndex.FetchHistoricalData,
                             new Action(FetchHistoricalDataOpp),
                             PERIODIC_TIME_FOR_FETCH_HISTORICAL_DATA,
                            false);

            base.AddOperation((int)DataFetcherOpIndex.FetchInstanceData,
                             new Action(FetchInstanceDataOpp),
                             PERIODIC_TIME_FOR_FETCH_INSTANCE_DATA,
                             false);

            base.AddOperation((int)DataFetcherOpIndex.FetchEventsData,
                             new Action(FetchEventsDataOpp),
                             PERIODIC_TIME_FOR_FETCH_EVENTS_DATA,
                             false);

            base.AddOperation((int)DataFetcherOpIndex.ConnectionControl,
                             new Action(ConnectionControl),
                             PERIODIC_TIME_FOR_CONNECTION_CONTROL,
                             false);
        }

        /// <summary>
        /// Double-checked locking: the outer check avoids taking the lock once the instance exists.
        /// The inner check stops a second thread that waited on _Lock from building another
        /// instance.
        /// </summary>
        public static FENROBEXDataFetcherManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        if (instance == null)
                        {
                            instance = new FENROBEXDataFetcherManager();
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
        /// Returns false, so the base service treats this manager as one that needs a license to
        /// run.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get { return false; }
        }

        protected override void OnStart()
        {
        }

        /// <summary>
        /// Returns true as soon as any flag shows the component fetching historical data,
        /// refetching it, fetching instance data, configurations or events. It returns false only
        /// after all of them are checked. An exception while reading the flags does not reach the
        /// caller; the loop waits 2000 ms and reads them again, so the task completes only after
        /// one read succeeds.
        /// </summary>
        internal async Task<bool> IsCompCurrentlyFetchingData(FENROBEXPhysicalComponent comp)
        {
            while (true)
            {
                try
                {
                    foreach (var isFetchingHistorical in comp.IsComponentFetchingHistoricalData.Values)
                    {
                        if (isFetchingHistorical)
                            return true;
                    }

                    foreach (var isReFetchingHistorical in comp.IsComponentRefetchingHistoricalData.Values)
                    {
                        if (isReFetchingHistorical)
                            return true;
                    }

                    foreach (var isFetchingInstanceData in comp.IsComponentFetchingInstanceData.Values)
                    {
                        if (isFetchingInstanceData)
                            return true;
                    }

                    if (comp.IsComponentFetchingConfiguration)
                        return true;

                    if (comp.IsComponentFetchingEvents)
                        return true;

                    return false;
                }
                catch (Exception ex)
                {
                    await Task.Delay(MAX_NUM_EVENTS_IN_RESPONSE);
                    continue;
                }
            }
        }

        /// <summary>
        /// Sends one SetInstantConfigurationRecord synchronously and returns the configuration from
        /// the first returned record. It returns null when that record is of another type. It
        /// returns an empty container when the reply has no records or when sending throws; in the
        /// throw case the error is raised and stored as a DataFetchingIssue event and is not
        /// rethrown.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetConfigurations(FENROBEXPhysicalComponent localComp,
            ConfigurationParameterAndValueContainer configurations)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            SetInstantConfigurationRecord instantConfRecord = new SetInstantConfigurationRecord(null, configurations);
            request.AddRecord(instantConfRecord);
            ConfigurationParameterAndValueContainer receivedConfs = new ConfigurationParameterAndValueContainer();

            try
            {
                FENROBEXRecordsContainer returnMessageRecordsContainer = SendRequest(localComp, request);
                if (returnMessageRecordsContainer.RecordsCount > 0)
                {
                    FENROBEXRecordBase returnedRecord = returnMessageRecordsContainer.GetRecords().First();
                    if (returnedRecord is InstantConfigurationRecord)
                    {
                        receivedConfs = (returnedRecord as InstantConfigurationRecord).Configuration;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception exe)
            {
                SystemEvent systemEvent = new SystemEvent(localComp.CompGuid, EventClass.DataFetchingIssue, PQZDateTime.UtcNowTelroLor, new List<string>() { exe.Message }, (byte)EventSeverity.Error);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
            }

            return receivedConfs;
        }

        /// <summary>
        /// Last fetching time for each component, keyed by component Guid; created empty in the
        /// constructor.
        /// </summary>
        public Dictionary<Guid, PQZDateTime> ComponentsToLastFetchingTime { get; set; }

        #endregion

        #region Fetch Configuration

        /// <summary>
        /// Periodic configuration run. It walks the physical components and starts a fetch for each
        /// started component that needs one. If the service is stopping, it returns in the middle
        /// of the walk, and the finally block still clears the busy flag.
        /// </summary>
        private void FetchConfigurationOpp()
        {
            if (_currentlyFetchingConfiguration == false)
            {
                _currentlyFetchingConfiguration = true;
                try
                {

                        var comps = SolsaVelsManager.Instance.GetPhysicalComponents(false);
                        foreach (FENROBEXPhysicalComponent comp in comps)
                        {
                        // Errors for one component are swallowed here so that the remaining
                        // components are still checked in this run.
                        try
                        {
                            if (_serviceStatus == FENROBEXServiceStatusEnum.Stopping)
                                return;

                            if (comp.CompStatus != ComponentStatus.Started)
                                continue;

                            if (IsComponentNeedToFetchConfiguration(comp))
                            {
                                FetchConfiguration(comp);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception exe)
                {
                    return;
                }
                finally
                {
                    _currentlyFetchingConfiguration = false;
                }
            }
        }

        /// <summary>
        /// Marks the component as fetching before queuing the work on the ConfFetch scheduler, so
        /// the flag is already set when this method returns. In this method the flag is cleared
        /// only when the task throws; FetchConfigurationTask clears it on its own early-exit paths.
        /// </summary>
        private void FetchConfiguration(FENROBEXPhysicalComponent comp)
        {
            comp.IsComponentFetchingConfiguration = true;
            TaskFactory prioChangesFactory = new TaskFactory(PQTaskScheduler.ConfFetch);
            prioChangesFactory.StartNew(() =>
            {
                try
                {
                    FetchConfigurationTask(comp);
                }
                catch (Exception exe)
                {
                    SystemEvent systemEvent = new SystemEvent(comp.CompGuid, EventClass.DataFetchingIssue, PQZDateTime.UtcNowTelroLor, new List<string>() { exe.Message }, (byte)EventSeverity.Error);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                    comp.IsComponentFetchingConfiguration = false;
                }
            });
        }

        /// <summary>
        /// Builds a configuration request starting at configuration offset 0, with at most
        /// MAX_CONF_IN_SINGLE_REC (40) configurations per record. It registers the request and
        /// sends it without waiting for the reply. The last-fetch time is stamped first, so it is
        /// updated even when no request can be built.
        /// </summary>
        private void FetchConfigurationTask(FENROBEXPhysicalComponent localComp)
        {
            localComp.LastTimeFetchingConfigurations = PQZDateTime.UtcNowTelroLor;

            FENROBEXRequest request = null;
            PQZDateTime requestStart;
            int numOfConfsInReq;
            bool isOnlyChangeDataRequest;

            // A failed build or a request with no records ends the fetch here and clears the
            // component's fetching flag, so later runs can try again.
            if (!TryBuildConfigurationRequest(localComp, 
                0, 
                MAX_CONF_IN_SINGLE_REC, 
                out numOfConfsInReq, 
                out request, 
                out requestStart, 
                out isOnlyChangeDataRequest) || request.RecordsCount == 0)
            {
                //Can't create requests
                localComp.IsComponentFetchingConfiguration = false;
                return;
            }

            FetchConfsInfo fetchConfsInfo;
            // The mode and the window start ticks go with the request ID, so the reply can later
            // be matched to the kind of fetch that produced it.
            if (isOnlyChangeDataRequest)
            {
                fetchConfsInfo =  new FetchConfsInfo(
                    requestStart.TicksTelroLor,
                    FetchConfEnum.FetchOnlyChanges);
            }
            else
            {
                fetchConfsInfo = new FetchConfsInfo(
                    requestStart.TicksTelroLor,
                    FetchConfEnum.FirstTimeFetch);
            }

            // Adds the offset reached while building. For example, if PrepareEnabledConfsForReq
            // returns batches of 40, 40 and 15 and then an empty list, the count reaches 95.
            fetchConfsInfo.NumOfConfsTillNow = fetchConfsInfo.NumOfConfsTillNow + (uint)numOfConfsInReq;
            SentRequestItem sentRequest = new SentRequestItem(request);

            // Both maps are filled under one write lock and before sending, so a reader holding
            // the lock sees either both entries or neither, and the entries exist before any reply
            // can come back.
            _sentRequestsLock.EnterWriteLock();
            try
            {
                _reqIDToFetchConfsInfo.Add(sentRequest.Request.ID, fetchConfsInfo);
                _sentRequests.Add(sentRequest.Request.ID, sentRequest);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            // Only a synchronous throw from SendRequestAsync is caught here; it is reported as an
            // event and clears the fetching flag.
            try
            {
                SendRequestAsync(localComp, request, 1, false);
            }
            catch (Exception exe)
            {
                SystemEvent systemEvent = new SystemEvent(localComp.CompGuid, EventClass.DataFetchingIssue, PQZDateTime.UtcNowTelroLor, new List<string>() { exe.Message }, (byte)EventSeverity.Error);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                localComp.IsComponentFetchingConfiguration = false;
                return;
            }
        }

        /// <summary>
        /// Fills request with configuration records and reports whether a usable request was built.
        /// For G5 units it also sets the window start and whether only changes are asked for. For
        /// other unit types requestStart stays MinValue and isOnlyChangeNeeded stays false.
        /// numOfConfsInReq returns the configuration offset reached, counted from
        /// currentNumOfConfToContinueWith.
        /// </summary>
        private bool TryBuildConfigurationRequest(FENROBEXPhysicalComponent localComp, 
            uint currentNumOfConfToContinueWith, 
            int maxConfsInSingleReq, 
            out int numOfConfsInReq, 
            out FENROBEXRequest request, 
            out PQZDateTime requestStart, 
            out bool isOnlyChangeNeeded)
        {
            isOnlyChangeNeeded = false;
            request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            requestStart = PQZDateTime.MinValue;
            PQZDateTime requestEnd;

            long channelStartStore, channelEndStore;
            string unitType = localComp.UnitType;
            numOfConfsInReq = 0;

            if (unitType == G5_UNIT_TYPE)
            {
                PQZDateTime curDeviceTime;
                var curTime = PQZDateTime.UtcNowTelroLor;
                // The window end is the device's own clock, so without it no window can be set and
                // no request is built.
                if (!TryGetCurDeviceTime(localComp, out curDeviceTime))
                {
                    return false;
                }

                List<ConfigurationParameterBase> confsAsked = null;
                bool isIncludeAdministrationConfs = false;

                // A MinValue last response time means this component has not yet had a
                // configuration reply handled.
                if (localComp.LastResponseTimeOfFetchConfigurations == PQZDateTime.MinValue)
                {
                    //First time for this device
                    long lastHistoricalDataOfConfs = localComp.GetHistoricalDataLastTimeInInterval(0f, FetchTypeEnum.Configurations).TicksTelroLor;

                    // A MaxValue last time is used as the mark that no historical configuration
                    // data is stored, so everything is fetched from MinValue.
                    if (lastHistoricalDataOfConfs == PQZDateTime.MaxValue.TicksTelroLor)
                    {
                        //New device => Fetch all configurations from device
                        requestStart = PQZDateTime.MinValue;
                        isOnlyChangeNeeded = false;
                    }
                    else
                    {
                        //There is historical data =>
                        //Only changes from the last stored time till device current time;
                        requestStart = new PQZDateTime(lastHistoricalDataOfConfs);
                        // Seeds the last response time with the stored time, so later runs take
                        // the else branch below and ask only for changes from there.
                        localComp.LastResponseTimeOfFetchConfigurations = requestStart;
                        isOnlyChangeNeeded = true;
                        isIncludeAdministrationConfs = false;
                    }

                    requestEnd = curDeviceTime;
                }
                else
                {
                    //Only changes , from last configuration request
                    requestStart = localComp.LastResponseTimeOfFetchConfigurations;
                    requestEnd = curDeviceTime;
                    isOnlyChangeNeeded = true;
                    isIncludeAdministrationConfs = false;
                }

                // A window that does not end after its start is logged and refused. This happens,
                // for example, when the device clock is behind the stored time.
                if (curDeviceTime <= requestStart)
                {
                    base.WriteMessageLog($"Fetcing configurations from G5: Start time {requestStart} is bigger than device current time {curDeviceTime}", EventLogEntryType.Error);
                    return false;
                }

                if (isIncludeAdministrationConfs)
                {
                    //Only administration data are fetched
                    GetBaseConfigurationRecord getConfRecord = new GetBaseConfigurationRecord(null, requestStart, requestEnd, confsAsked, isIncludeAdministrationConfs, isOnlyChangeNeeded);
                    request.AddRecord(getConfRecord);
                }
                else
                {
                    if (isOnlyChangeNeeded)
                    {

                        // The changes-only start is moved one minute earlier, so the window
                        // overlaps the end of the previous one.
                        requestStart = requestStart - PQZTimeSpan.FromMinutes(1);

                        HashSet<uint> enabledChannelSet = localComp.EnabledChannelSet;
                        HashSet<uint> enabledNetSet = localComp.EnabledNetSet;
                        HashSet<uint> enabledFeederSet = localComp.EnabledFeederSet;

                        // The enabled sets are cached on the component. When the channel set is
                        // missing, all three sets are rebuilt from the enabled state at the window
                        // start and stored for later runs.
                        if (enabledChannelSet == null)
                        {
                            GetRelevantEnabledConfStatus(localComp, requestStart.TicksTelroLor, out enabledChannelSet, out enabledNetSet, out enabledFeederSet);
                            localComp.EnabledChannelSet = enabledChannelSet;
                            localComp.EnabledNetSet = enabledNetSet;
                            localComp.EnabledFeederSet = enabledFeederSet;
                        }


                        List<ConfigurationParameterBase> allEnabledConfs = GetAllEnabledConfs(enabledChannelSet, enabledFeederSet, enabledNetSet, false);

                        // Splits the enabled configurations into records of at most
                        // maxConfsInSingleReq. For example, 95 configurations with a limit of 40
                        // give records of 40, 40 and 15, at offsets 0, 40 and 80.
                        int i = 0;
                        while (i < allEnabledConfs.Count)
                        {
                            int num = allEnabledConfs.Count - i;
                            int lengthOfCurr;

                            if (maxConfsInSingleReq < num)
                            {
                                lengthOfCurr = maxConfsInSingleReq;
                            }
                            else
                            {
                                lengthOfCurr = num;
                            }

                            confsAsked = allEnabledConfs.GetRange(i, lengthOfCurr);

                            GetBaseConfigurationRecord getConfRecord = new GetBaseConfigurationRecord(null, requestStart, requestEnd, confsAsked, isIncludeAdministrationConfs, isOnlyChangeNeeded);
                            request.AddRecord(getConfRecord);

                            i += lengthOfCurr;
                        }

                        //Fetch instant configurations every PERIODIC_TIME_FOR_FETCH_INSTANT_CONFIGURATIONS
                        if (curTime - localComp.LastTimeOfFetchInstantConfigurations > PERIODIC_TIME_FOR_FETCH_INSTANT_CONFIGURATIONS)
                        {
                            localComp.LastTimeOfFetchInstantConfigurations = curTime;
                            List<ConfigurationParameterBase> instantConfs = GetInstantConfs();
                            GetInstantConfigurationRecord getInstantConfRec = new GetInstantConfigurationRecord(localComp.CompGuid, instantConfs);
                            request.AddRecord(getInstantConfRec);
                        }
                    }

                    // Runs in both full and changes-only mode. It adds one record for each batch
                    // returned by PrepareEnabledConfsForReq, starting at the given offset, and
                    // stops at the first empty batch. After each batch the offset moves forward by
                    // that batch's size.
                    numOfConfsInReq = (int)currentNumOfConfToContinueWith;
                    while (true)
                    {
                        //Take the next set in size of maxConfsInSingleReq
                        confsAsked = PrepareEnabledConfsForReq((uint)numOfConfsInReq, maxConfsInSingleReq);
                        if (confsAsked.Count == 0)
                        {
                            break;
                        }
                        numOfConfsInReq = numOfConfsInReq + confsAsked.Count;

                        GetBaseConfigurationRecord getConfRecord = new GetBaseConfigurationRecord(null, requestStart, requestEnd, confsAsked, isIncludeAdministrationConfs, isOnlyChangeNeeded);
                        request.AddRecord(getConfRecord);
                    }

                }
            }
            else
            {

                PQZDateTime curTime = PQZDateTime.UtcNowTelroLor;

                // Non-G5 units: channelEndStore is the end of the component's allowed time range,
                // read as ticks.
                GetComponentTimeLimitation(localComp, out channelStartStore, out channelEndStore);
                // A record is added only while the current time is before that end and the unit
                // type has at least one device configuration. Otherwise the method returns false
                // and no request is sent.
                if (curTime.TicksTelroLor < channelEndStore)
                {
                    HashSet<ConfigurationParameterBase> deviceConfigurationForUnitType = FENROBEXConfigurationManager.Instance.GetDeviceConfigurationForUnitType(unitType);
                    if (deviceConfigurationForUnitType.Count > 0)
                    {
                        GetInstantConfigurationRecord instantConfRecord = new GetInstantConfigurationRecord(localComp.CompGuid, deviceConfigurationForUnitType);
                        request.AddRecord(instantConfRecord);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
