/*
 * Keeps the last known status of one acquisition unit and, on each call to either ParseResponse
 * overload, copies fresh values from a configuration value set into its properties, returning
 * whether any compared value moved. The container overload first looks up the UNITSINFO group,
 * while the other overload takes that group's values directly. Both then read the status text and
 * the deletion flag and stop on a nonzero error code. Otherwise they map the fetching and fetcher
 * states to a connection status through StatusesUtils and publish it through the event aggregator
 * resolved in the constructor. They then compare and store each field, and when ShowDetails is set
 * they pass the detail values on to UpdateDetails and the Details model. Exceptions are logged
 * rather than thrown, so callers only ever see a boolean.
 */
using System;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Device;
using FENROBEX.Data.FileProcess;
using TelroLor;
using FENROBEX.Data.Common.Statuses;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.SystemModule.Data
{
    /// <summary>
    /// Holds the last known status of one data-acquisition unit and reports, on each parse, whether
    /// any displayed value moved.
    /// </summary>
    public class ComponentStatusModel
    {

        /// <summary>
        /// Assigned only in the constructor and used by both ParseResponse overloads to publish the
        /// connection state, so it is never replaced during the model's life.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Key looked up in configurationContainer.Configurations by the container overload; the
        /// values stored under it are what both overloads read.
        /// </summary>
        public const string UNITS_STATUSES_GROUP = "UNITSINFO";

        /// <summary>
        /// The event aggregator is resolved once here, so ServiceLocator.Current must be set before
        /// any instance is created.
        /// </summary>
        public ComponentStatusModel(Guid componentID)
        {
            // Neither ParseResponse overload writes Status, so it keeps None unless code outside
            // this class sets it.
            this.Status = ComponentUpdateStaus.None;
            ComponentKey = componentID;
            // UpdateDetails calls into Details without a null check, so it relies on this instance
            // or on a non-null replacement assigned through the public setter.
            Details = new ComponentDetailsModel();
            IServiceLocator serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            // Units start as supporting data acquisition until a status string says otherwise.
            SupportDataAcquisition = true;
        }

        /// <summary>
        /// Not set by the constructor; whatever value it holds is copied into every published
        /// connection state event, so callers should assign it before the first parse.
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }
        public Guid ComponentKey { get; set; }
        public string Name { get; set; }
        public string DeviceIP { get; set; }
        public DeviceConnectionStatusEnum ComponentStatus { get; set; }
        /// <summary>
        /// Receives a float read from FILE_PRECENTAGE, widened to double when it is stored.
        /// </summary>
        public double CurrentlyParsedFileProgress { get; set; }
        public string CurrentlyParsedFileName { get; set; }
        public int NumberOfFilesToParse { get; set; }
        public bool IsFileProcessEnabled { get; set; }
        public double DownloadingProgress { get; set; }
        public double DownloadingRate{ get; set; }
        public FileFetcherStatusEnum DownloadState { get; set; }
        public double HistoricalDataCalculationProgress { get; set; }
        public double HistoricalEstimatedTime { get; set; }
        public bool IsHistoricalCalculationEnabled { get; set; }
        public bool IsHistoricalCalculationRunning { get; set; }      
        public bool IsDataBeingDeleted { get; set; }
        public double DatabaseUsage { get; set; }
        public double DatabaseSize { get; set; }
        public double DatabaseMaxSize { get; set; }
        public PQZDateTime BinaryStartTime { get; set; }
        public PQZDateTime BinaryEndTime { get; set; }
        public PQZDateTime HistoricalEndTime { get; set; }
        public PQZDateTime HistoricalStartTime { get; set; }
        public ComponentUpdateStaus Status { get; set; }
        public ComponentDetailsModel Details { get; set; }
        public bool SupportDataAcquisition { get; set; }


        /// <summary>
        /// Returns true only when a tracked value differs from the previous parse; a missing status
        /// group, a nonzero error code or an exception all leave the result false or partial.
        /// </summary>
        internal bool ParseResponse(ComponentConfigurationContainer configurationContainer)
        {
            // Kept apart from detailsChanged so that an exception in UpdateDetails still lets a
            // field change found earlier reach the return value.
            bool statusChanged = false;
            bool detailsChanged = false;
            try
            {
                ConfigurationParameterAndValueContainer values;

                // Without the units status group there is nothing to read, so the model is left
                // untouched.
                if (!configurationContainer.Configurations.TryGetValue(UNITS_STATUSES_GROUP, out values))
                {
                    return false;
                }
                
                // The initial empty text is only a placeholder, because the out argument below
                // overwrites it.
                string uStatus = string.Empty;

                // A status text containing "Investigate" turns data acquisition support off; a
                // missing status key leaves the previous setting.
                if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.STATUS_KEY, out uStatus))
                {
                    // string.Contains is ordinal and case-sensitive: "Investigate needed" turns
                    // support off, while "investigate needed" leaves it on.
                    SupportDataAcquisition = !uStatus.Contains("Investigate");
                }

                // The error code is read before anything else so that a failing unit keeps its
                // last good values.
                byte errorMessage = values.GetConfigurationValue<byte>(StandardConfigurationEnum.ERROR_MESSAGE);

                bool isdelelting = false;

                // The deleting flag is applied even when the error code is nonzero, because it is
                // set before that check.
                values.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DRIVER_DELETING_DATA, out isdelelting);

                IsDataBeingDeleted = isdelelting;

                // Any nonzero error code returns false below without updating the remaining
                // fields.
                if (errorMessage == 0) //when  equal 0 no error 
                {
                    // Nothing from here up to the assignment of CurrentlyProcessedFile writes to
                    // the model, so an exception in any of these reads is logged by the catch and
                    // the method returns false with every field unchanged.
                    string name = values.GetConfigurationValue<string>(StandardConfigurationEnum.DATA_ACQUSITION_SERVICE_NAME);
                    double dataDwonSpeed = values.GetConfigurationValue<double>(StandardConfigurationEnum.DATA_DOWNLAOD_SPEED);
                    double dbSize = values.GetConfigurationValue<double>(StandardConfigurationEnum.DB_SIZE_IN_MBYTES);
                    string ip = values.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP);
                    double dataDwonProgress = values.GetConfigurationValue<double>(StandardConfigurationEnum.STD_FILE_DOWNLOAD_PROGRESS);
                    // Stored into a double property, and the float converts to double exactly, so
                    // the same float value reported twice, such as 0.1f, compares equal on the
                    // next parse and does not count as a change.
                    float currentFileProgress = values.GetConfigurationValue<float>(StandardConfigurationEnum.FILE_PRECENTAGE);
                    bool fetcherOn = values.GetConfigurationValue<bool>(StandardConfigurationEnum.HD_PROCESS_RUNNING);
                    float historicalDataCalculationProgress = values.GetConfigurationValue<float>(StandardConfigurationEnum.HISTORICAL_DATA_CALC_PROGRESS);
                    bool historicalDataCalculationEnabled = values.GetConfigurationValue<bool>(StandardConfigurationEnum.HISTORICAL_DATA_PROCESS_RUNNING);
                    bool fileProcessOn = values.GetConfigurationValue<bool>(StandardConfigurationEnum.IS_FILE_SYSTEM_ON);
                    byte downStatus = values.GetConfigurationValue<byte>(StandardConfigurationEnum.IS_FILE_FETCHER_ON);
                    byte connectorState = values.GetConfigurationValue<byte>(StandardConfigurationEnum.DRIVER_DATA_FETCHING_STATUS);
                    // A byte cast to an enum is not range-checked, so a value with no named member
                    // still flows into the connection status mapping as a plain number.
                    FileFetcherStatusEnum dStatus = (FileFetcherStatusEnum)downStatus;
                    FetchingDataStatusEnum fetchingDataStatus = (FetchingDataStatusEnum)connectorState;

                    string processingFile = string.Empty;
                    // These optional file names are stored as they come and are not part of the
                    // change detection.
                    values.TryGetConfigurationValue<string>(StandardConfigurationEnum.CURRENTLY_PROCCESSING_FILE, out processingFile);
                    string downloadedFile;
                    values.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME, out downloadedFile);
                    // These two are overwritten on every successful parse, even when the TryGet
                    // calls above found no value, and they play no part in the result.
                    CurrentlyProcessedFile = processingFile;
                    LasrDownloadedFileName = downloadedFile;
                    // The shared StatusesUtils mapping is used here, not the private
                    // SetDeviceConnectionStatus of this class.
                    DeviceConnectionStatusEnum deviceConnectionStatus = StatusesUtils.SetDeviceConnectionStatus(fetchingDataStatus, dStatus);
                    // ComponentStatus is not compared against its previous value, so a connection
                    // change alone does not make the method return true; listeners learn of it
                    // only from the event.
                    this.ComponentStatus = deviceConnectionStatus;
                    // The connection state event is published on every successful parse, whether
                    // or not the state changed.
                    _eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Publish(new ComponentConnectionStateChangedEventArgs(ServerKey, ComponentKey, deviceConnectionStatus));

                    // Each field is compared before it is overwritten; reversing the order would
                    // hide every change.
                    if (Name != name)
                    {
                        // A flag, once set, is never cleared, so a single differing field is
                        // enough to make the method return true.
                        statusChanged = true;
                    }
                    Name = name;
                    if (DeviceIP != ip)
                    {
                        statusChanged = true;
                    }
                    DeviceIP = ip;
                    // The comparison is exact: a progress of 50.0 followed by 50.0000001 counts as
                    // a change, so any rounding jitter from the unit makes every parse report a
                    // change.
                    if (DownloadingProgress != dataDwonProgress)
                    {
                        statusChanged = true;
                    }
                    DownloadingProgress = dataDwonProgress;
                    if (DownloadingRate != dataDwonSpeed)
                    {
                        statusChanged = true;
                    }
                    DownloadingRate = dataDwonSpeed;
                    if (DownloadState!= dStatus)
                    {
                        statusChanged = true;
                    }
                    DownloadState = dStatus;

                    if (CurrentlyParsedFileProgress != currentFileProgress)
                    {
                        statusChanged = true;
                    }
                    CurrentlyParsedFileProgress = currentFileProgress;

                    if (IsFileProcessEnabled != fileProcessOn)
                    {
                        statusChanged = true;
                    }
                    IsFileProcessEnabled = fileProcessOn;

                    if (IsHistoricalCalculationEnabled != historicalDataCalculationEnabled)
                    {
                        statusChanged = true;
                    }
                    IsHistoricalCalculationEnabled = historicalDataCalculationEnabled;
                    // IsHistoricalCalculationRunning is fed from the HD_PROCESS_RUNNING value,
                    // while the enabled flag comes from HISTORICAL_DATA_PROCESS_RUNNING.
                    if (IsHistoricalCalculationRunning != fetcherOn)
                    {
                        statusChanged = true;
                    }
                    IsHistoricalCalculationRunning = fetcherOn;

                    if (DatabaseSize != dbSize)
                    {
                        statusChanged = true;
                    }
                    DatabaseSize = dbSize;

                    // The stored value is a double while the incoming one is a float. The float is
                    // widened before the comparison, so it matches only a value that was itself
                    // stored from a float.
                    if (HistoricalDataCalculationProgress != historicalDataCalculationProgress)
                    {
                        statusChanged = true;
                    }
                    HistoricalDataCalculationProgress = historicalDataCalculationProgress;
                    // Details are refreshed only while they are shown, so their change flag stays
                    // false otherwise.
                    if (ShowDetails) 
                    {
                        // Only the result of UpdateDetails sets detailsChanged. Because Details is
                        // not refreshed while ShowDetails is false, the first parse after it is
                        // turned on compares against values that may be stale.
                        detailsChanged = UpdateDetails(this,values,historicalDataCalculationEnabled, fileProcessOn);
                    }
                    
                }
                else
                {
                    // This exit returns false even if SupportDataAcquisition or IsDataBeingDeleted
                    // changed above, since neither of those updates sets a flag.
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed. If UpdateDetails throws after Name has
                // changed, for example, the method still returns true, because statusChanged was
                // already set and detailsChanged stays false.
                UILoggerUtils.LogException(exc);
            }
            // The result is true when either a field of this model or a detail value changed.
            return statusChanged || detailsChanged;
        }

        /// <summary>
        /// Same parsing as the container overload, for a values set already taken out of the units
        /// status group.
        /// </summary>
        internal bool ParseResponse(ConfigurationParameterAndValueContainer values)
        {
            // Unlike the container overload, there is no group lookup here, so the caller must
            // pass the values already taken from the units status group. Any change to the parsing
            // steps must be made in both overloads to keep them in agreement.
            bool statusChanged = false;
            bool detailsChanged = false;
            try
            {
                string uStatus = string.Empty;

                if (values.TryGetConfigurationValue<string>(StandardConfigurationEnum.STATUS_KEY, out uStatus))
                {
                    SupportDataAcquisition = !uStatus.Contains("Investigate");
                }

                // Read before any field is assigned, so a nonzero code returns before the change
                // checks and leaves the earlier values in place.
                byte errorMessage = values.GetConfigurationValue<byte>(StandardConfigurationEnum.ERROR_MESSAGE);

                bool isDeleting = false;
                values.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DRIVER_DELETING_DATA, out isDeleting);
                // Set before the error code check, as in the other overload, so the deleting state
                // updates even when the unit reports an error.
                IsDataBeingDeleted = isDeleting;

                if (errorMessage == 0) //when  equal 0 no error 
                {
                    string name = values.GetConfigurationValue<string>(StandardConfigurationEnum.DATA_ACQUSITION_SERVICE_NAME);
                    double downloadSpeed = values.GetConfigurationValue<double>(StandardConfigurationEnum.DATA_DOWNLAOD_SPEED);
                    double dbSize = values.GetConfigurationValue<double>(StandardConfigurationEnum.DB_SIZE_IN_MBYTES);
                    string ip = values.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP);
                    double downloadProgress = values.GetConfigurationValue<double>(StandardConfigurationEnum.STD_FILE_DOWNLOAD_PROGRESS);
                    float currentFileProgress = values.GetConfigurationValue<float>(StandardConfigurationEnum.FILE_PRECENTAGE);
                    bool fetcherOn = values.GetConfigurationValue<bool>(StandardConfigurationEnum.HD_PROCESS_RUNNING);
                    float historicalDataCalculationProgress = values.GetConfigurationValue<float>(StandardConfigurationEnum.HISTORICAL_DATA_CALC_PROGRESS);
                    bool historicalDataCalculationEnabled = values.GetConfigurationValue<bool>(StandardConfigurationEnum.HISTORICAL_DATA_PROCESS_RUNNING);
                    bool fileProcessOn = values.GetConfigurationValue<bool>(StandardConfigurationEnum.IS_FILE_SYSTEM_ON);
                    byte downStatus = values.GetConfigurationValue<byte>(StandardConfigurationEnum.IS_FILE_FETCHER_ON);
                    // The fetching status byte is read and cast in one step here; the cast has the
                    // same lack of range checking as the fetcher state below.
                    FetchingDataStatusEnum fetchingDataStatus = (FetchingDataStatusEnum)values.GetConfigurationValue<byte>(StandardConfigurationEnum.DRIVER_DATA_FETCHING_STATUS);
                    FileFetcherStatusEnum dStatus = (FileFetcherStatusEnum)downStatus;

                    string processingFile = string.Empty;
                    values.TryGetConfigurationValue<string>(StandardConfigurationEnum.CURRENTLY_PROCCESSING_FILE, out processingFile);
                    string downloadedFile;
                    values.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME, out downloadedFile);
                    CurrentlyProcessedFile = processingFile;
                    LasrDownloadedFileName = downloadedFile;
                    // The same shared mapping as the container overload, so both overloads produce
                    // the same connection status for the same pair of states.
                    DeviceConnectionStatusEnum deviceConnectionStatus = StatusesUtils.SetDeviceConnectionStatus(fetchingDataStatus, dStatus);
                    this.ComponentStatus = deviceConnectionStatus;
                    // Published on every parse that passes the error check, before any comparison,
                    // so a listener may receive the same state many times in a row.
                    _eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Publish(new ComponentConnectionStateChangedEventArgs(ServerKey, ComponentKey, deviceConnectionStatus));

                    // Each comparison runs before its assignment, so every check sees the value
                    // from the previous parse.
                    if (Name != name)
                    {
                        statusChanged = true;
                    }
                    Name = name;
                    if (DeviceIP != ip)
                    {
                        statusChanged = true;
                    }
                    DeviceIP = ip;
                    if (DownloadingProgress != downloadProgress)
                    {
                        statusChanged = true;
                    }
                    DownloadingProgress = downloadProgress;
                    if (DownloadingRate != downloadSpeed)
                    {
                        statusChanged = true;
                    }
                    DownloadingRate = downloadSpeed;
                    if (DownloadState != dStatus)
                    {
                        statusChanged = true;
                    }
                    DownloadState = dStatus;

                    if (CurrentlyParsedFileProgress != currentFileProgress)
                    {
                        statusChanged = true;
                    }
                    CurrentlyParsedFileProgress = currentFileProgress;

                    if (IsFileProcessEnabled != fileProcessOn)
                    {
                        statusChanged = true;
                    }
                    IsFileProcessEnabled = fileProcessOn;

                    if (IsHistoricalCalculationEnabled != historicalDataCalculationEnabled)
                    {
                        statusChanged = true;
                    }
                    IsHistoricalCalculationEnabled = historicalDataCalculationEnabled;
                    // Running is compared with the HD_PROCESS_RUNNING value, as in the other
                    // overload.
                    if (IsHistoricalCalculationRunning != fetcherOn)
                    {
                        statusChanged = true;
                    }
                    IsHistoricalCalculationRunning = fetcherOn;

                    if (DatabaseSize != dbSize)
                    {
                        statusChanged = true;
                    }
                    DatabaseSize = dbSize;

                    if (HistoricalDataCalculationProgress != historicalDataCalculationProgress)
                    {
                        statusChanged = true;
                    }
                    HistoricalDataCalculationProgress = historicalDataCalculationProgress;
                    // ShowDetails gates the details refresh here in the same way as in the
                    // container overload.
                    if (ShowDetails)
                    {
                        detailsChanged = UpdateDetails(this, values, historicalDataCalculationEnabled, fileProcessOn);
                    }
                }
                else
                {
                    // Any nonzero error code ends the parse with false, whatever the code's value.
                    return false;
                }
            }
            catch (Exception exc)
            {
                // The same logging catch as in the container overload; the return value reflects
                // only the flags set before the throw.
                UILoggerUtils.LogException(exc);
            }
            return statusChanged || detailsChanged;
        }

        /// <summary>
        /// Maps the driver fetching state and the file fetcher state to one connection status; any
        /// state not listed falls to DISCONNECTED.
        /// </summary>
        private DeviceConnectionStatusEnum SetDeviceConnectionStatus(FetchingDataStatusEnum fetchingDataStatus, FileFetcherStatusEnum dStatus)
        {
            // For example, Fetching with WAVEFORM_DOWNLOAD maps to CONNECTED, and CONNECTING with
            // INVESTIGATION_NEEDED maps to NOT_RUNNING_INVESTIGATE_NEEDED.
            switch (fetchingDataStatus)
            {
                case FetchingDataStatusEnum.NotConnected:
                    if (dStatus == FileFetcherStatusEnum.INVESTIGATION_NEEDED)
                        return DeviceConnectionStatusEnum.DISCONNECTED_RETRYING;
                    return DeviceConnectionStatusEnum.CONNECTED;
                case FetchingDataStatusEnum.CONNECTING:
                case FetchingDataStatusEnum.RECONNECTING:
                    if (dStatus == FileFetcherStatusEnum.INVESTIGATION_NEEDED)
                        return DeviceConnectionStatusEnum.NOT_RUNNING_INVESTIGATE_NEEDED;
                    return DeviceConnectionStatusEnum.DISCONNECTED_RETRYING;
                case FetchingDataStatusEnum.Fetching:
                    // Within Fetching, only INVESTIGATION_NEEDED and NONE move away from CONNECTED
                    // among the named fetcher states.
                    switch (dStatus)
                    {
                        case FileFetcherStatusEnum.NONE:
                            return DeviceConnectionStatusEnum.Disconnected;
                        case FileFetcherStatusEnum.INITIALIZING:
                        case FileFetcherStatusEnum.REGULAR_ONLINE:
                        case FileFetcherStatusEnum.WAVEFORM_DOWNLOAD:
                        case FileFetcherStatusEnum.OFFLINE_FILE_TRANSFERRING:
                        case FileFetcherStatusEnum.INVESTIGATION_IN_PROGRESS:
                            return DeviceConnectionStatusEnum.CONNECTED;
                        case FileFetcherStatusEnum.INVESTIGATION_NEEDED:
                            return DeviceConnectionStatusEnum.NOT_RUNNING_INVESTIGATE_NEEDED;
                        // This also catches fetcher values cast from bytes with no named member.
                        default:
                            return DeviceConnectionStatusEnum.Disconnected;
                    }
                default:
                    return DeviceConnectionStatusEnum.Disconnected;
            }
        }

       

        /// <summary>
        /// Passes the detail values to Details and returns true if they or either database limit
        /// changed.
        /// </summary>
        public bool UpdateDetails(ComponentStatusModel status, ConfigurationParameterAndValueContainer values, bool isHistoricalDataCaluclationEnabled, bool isFileProcessEnabled)
        {
            // Both file names are read again here with GetConfigurationValue, independently of the
            // TryGet reads in ParseResponse, and the result goes to Details rather than to this
            // model's own properties.
            string currentlyProcFile = values.GetConfigurationValue<string>(StandardConfigurationEnum.CURRENTLY_PROCCESSING_FILE);
            string lastDownloadedFileName = values.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME);
            int numberOfFilesToParse = values.GetConfigurationValue<int>(StandardConfigurationEnum.NUM_FILES_TO_BE_PROCESSED);
            // Read here as a double, while ParseResponse reads the same key as a float for
            // HistoricalDataCalculationProgress.
            double historicalDataCalculationProgress = values.GetConfigurationValue<double>(StandardConfigurationEnum.HISTORICAL_DATA_CALC_PROGRESS);
            PQZDateTime binaryStartTime = values.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_START_TIME);
            PQZDateTime binaryEndTime = values.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_END_TIME);
            PQZDateTime historicalDataStartTime = values.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HISTORICAL_START_TIME);
            PQZDateTime historicalDataEndTime = values.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HISTORICAL_END_TIME);
            // When CALCULATION_STATE is missing, NONE is passed on to Details.
            CalculationStateEnum caluclationState = CalculationStateEnum.NONE;
            byte caluclationStateValue;
            if (values.TryGetConfigurationValue<byte>(StandardConfigurationEnum.CALCULATION_STATE, out caluclationStateValue))
            {
                caluclationState = (CalculationStateEnum)caluclationStateValue;
            }
            // NaN stays as the limit when the unit reports none; NaN never equals itself, so with
            // no limit this always reports a change.
            double databaseMaxSize = double.NaN;
            values.TryGetConfigurationValue<double>(StandardConfigurationEnum.DATABASE_LIMIT_SIZE, out databaseMaxSize);
            // Zero stands for no duration limit reported.
            int databaseDurationLimitSize = 0;
            values.TryGetConfigurationValue<int>(StandardConfigurationEnum.DATABASE_DURATION_LIMIT_SIZE, out databaseDurationLimitSize);

            // The result of Details.UpdateDetails seeds the flag, and the two limit checks below
            // can only raise it, never clear it.
            bool changed = Details.UpdateDetails(currentlyProcFile, lastDownloadedFileName, numberOfFilesToParse, binaryStartTime, binaryEndTime, historicalDataStartTime, historicalDataEndTime, historicalDataCalculationProgress,
                isFileProcessEnabled, isHistoricalDataCaluclationEnabled, caluclationState);
            // The limits are compared before they are assigned so the change is not lost.
            if (Details.DBLimitSize != databaseMaxSize)
            {
                changed = true;
            }
            if (Details.DBDurationLimitSize != databaseDurationLimitSize)
            {
                changed = true;
            }
            // Both limits are stored only after both comparisons, so each comparison sees the
            // limit from the previous call.
            Details.DBLimitSize = databaseMaxSize;
            Details.DBDurationLimitSize = databaseDurationLimitSize;
            // The caller ORs this result with its own field flag to form the ParseResponse result.
            return changed;
        }

        /// <summary>
        /// Defaults to false, so no detail values are read until some caller turns it on.
        /// </summary>
        public bool ShowDetails { get; set; }
        /// <summary>
        /// Only code inside this assembly can set these two; ParseResponse assigns both on every
        /// parse that passes the error check.
        /// </summary>
        public string CurrentlyProcessedFile { get; internal set; }
        public string LasrDownloadedFileName { get; internal set; }
    }
}
