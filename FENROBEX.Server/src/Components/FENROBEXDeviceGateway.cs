/*
 * Wraps one gateway add-on for one component, opening a device connection lazily, caching its ID
 * and sending single-record requests through the gateway. Most public request methods build a
 * FENROBEXRequest holding one record and pass it to RequestDevice. RequestDevice gets or opens the
 * connection through GetConnectionID, sends the request and unwraps the reply; callers take the
 * first record and throw when it is an ErrorRecord. After a connection opens, an extra step runs
 * for some gateways: IEC61850 and PMU ask whether hot-line voltage exists, which sets the report
 * status, and Telbetec reads two G3 model-code groups into the component. A login-required reply
 * triggers one reconnect and retry, and a failed open or request ends in HandleErrorStatus, which
 * clears the cached ID, logs and throws. The response callbacks are static, fetched once from the
 * data fetcher manager and handed to the gateway on every open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataFetcher;
using TelroLor;

namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Each instance serves one component (_compGuid) over one named gateway; _connectionID is the
    /// per-connection state, and Guid.Empty means no connection is open.
    /// </summary>
    public class FENROBEXDeviceGateway
    {
        #region private fields
        private const string PQZ_GATEWAY_CODE = "PQZ";
        /// <summary>
        /// Event log source used for every EventLog.WriteEntry in this class.
        /// </summary>
        private const string EVENT_SOURCE = "Application";
        private Guid _compGuid;
        private Guid _connectionID;
        /// <summary>
        /// UnknownState until a connection opens, then ReportEnabled or ReportDisabled depending on
        /// the hot-line voltage query; reset to UnknownState on close.
        /// </summary>
        private ReportEnum _reportType;
        /// <summary>
        /// Per-instance lock guarding the open, close and report-status read, so components on
        /// different instances never block each other.
        /// </summary>
        private object _connectionIDLock;
        private GatewayWrapper _gateway;
        private String _gatewayName;
        /// <summary>
        /// Shared by all instances; filled once by the static constructor and passed to the gateway
        /// on each OpenConnection so asynchronous and burst responses reach the data fetcher
        /// manager.
        /// </summary>
        private static Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> _callback;
        private static Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> _burstCallback;
        #endregion

        #region c'tor
        public FENROBEXDeviceGateway(Guid compGuid, string gatewayCode)
        {
            _compGuid = compGuid;
            _connectionID = Guid.Empty;
            _connectionIDLock = new object();
            _reportType = ReportEnum.UnknownState;
            _gatewayName = gatewayCode;
            // The gateway is looked up by name in the add-on manager singleton; if none matches,
            // the constructor throws, so a constructed instance starts with a non-null _gateway.
            _gateway = FENROBEX.Server.Managers.AddOn.FENROBEXAddOnManager.Instance.GetGatewayByName(_gatewayName);

            if (_gateway == null)
            {
                throw new Exception("No gateway supported");
            }


        }

        /// <summary>
        /// Runs once before the class is first used, so both callbacks are set before any instance
        /// can call OpenConnection.
        /// </summary>
        static FENROBEXDeviceGateway()
        {
            FENROBEXDataFetcherManager.Instance.GetResponseCallBack(out _callback, out _burstCallback);
        }
        #endregion

        #region private methodss
        // Open connection may return ConnectionID, if "Open connection" operation is not available
        private IOperationStatus GetConnectionID(bool isEnableOpenConnection, out Guid connectionID, bool resetPreviousConnectionID)
        {
            // Stays null when a cached connection ID is reused without entering the lock; every
            // caller treats a null status as success.
            IOperationStatus connectStatus = null;
            if (resetPreviousConnectionID)
            {
                // Resetting forces a fresh OpenConnection; TryOpenConnection and the
                // login-required retry in RequestDevice pass true here.
                _connectionID = Guid.Empty;
            }
            if (_connectionID == Guid.Empty)
            {
                // The second check inside the lock lets only one thread open the connection; a
                // thread that waited here finds the ID set and gets the Success status from the
                // else branch.
                lock (_connectionIDLock)
                {
                    if (_connectionID == Guid.Empty)
                    {
                        if (_gateway == null)
                            EventLog.WriteEntry(EVENT_SOURCE, "Gateway is null!!!", EventLogEntryType.Warning, 111);
                        Guid newConnectionID;
                        // isEnableOpenConnection is passed through to the gateway, which decides
                        // whether it performs a real open or only hands back an ID.
                        connectStatus = _gateway.OpenConnection(_compGuid, _callback, _burstCallback, out newConnectionID, isEnableOpenConnection);

                        // Open connection may return ConnectionID, if "Open connection" operation is not available
                        if (connectStatus.StatusCode != StatusCode.Success)
                        {
                            connectionID = Guid.Empty;
                            // On failure _connectionID is left Empty, so the next request tries to
                            // open again.
                            return connectStatus;
                        }

                        // Stored before the gateway-specific queries below because they send on
                        // _connectionID.
                        _connectionID = newConnectionID;
                        bool isHotLineVoltageExist = false;
                        // Gateways other than IEC61850, PMU and Telbetec skip the extra step and
                        // keep the flag false, which ends in ReportDisabled.
                        if (_gatewayName.Equals("IEC61850") || _gatewayName.Equals("PMU"))
                        {
                            FENROBEXRequest request = null;
                            FENROBEXRecordsContainer response;
                            ConfigurationParameterAndValueContainer confAndValContainer = null;
                            // New request ID with an empty session; the operation carries a null
                            // configuration container.
                            request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                            OperationRequestRecord command = new OperationRequestRecord(_compGuid, OperationType.GetHotLineVoltageExist, confAndValContainer);
                            request.AddRecord(command);
                            // Sent straight to _gateway rather than through RequestDevice, so it
                            // does not re-enter GetConnectionID, update the fetch time or trigger
                            // the login retry.
                            if (_gateway.RequestDevice(_compGuid, _connectionID, Guid.NewGuid(), request, out response, false).StatusCode == FENROBEX.AddOn.HostView.StatusCode.Success)
                            {
                                // Only an OperationResponseRecord as the first record of a
                                // successful response is read. Any other record type leaves the
                                // flag false.
                                OperationResponseRecord hotLineRecord = response.GetRecord(0) as OperationResponseRecord;
                                if (hotLineRecord != null)
                                {
                                    confAndValContainer = hotLineRecord.OperationConfigurationResult;
                                    isHotLineVoltageExist = confAndValContainer.GetConfigurationValue<bool>(StandardConfigurationEnum.IsHotLineVoltageExist);
                                }
                            }
                            else
                            {
                                isHotLineVoltageExist = false;
                            }
                        }
                        #region G3 model code
                        else if (_gatewayName.Equals("Telbetec"))
                        {
                            // Any failure while reading the G3 model code is logged and swallowed;
                            // the connection stays open with its ID set and the report type still
                            // becomes ReportDisabled.
                            try
                            {
                                // Skipped when the component manager does not know this component.
                                var solsaVel = SolsaVelsManager.Instance.GetComponent(_compGuid);
                                if (solsaVel != null)
                                {
                                    var request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                                    FENROBEXRecordsContainer container;
                                    ConfigurationParameterAndValueContainer confAndValContainer = new ConfigurationParameterAndValueContainer();
                                    // Two custom string parameters are requested in one
                                    // GetInstantConfigurationRecord.
                                    CustomConfiguration group1 = new CustomConfiguration("G3_MODEL_CODE_GROUP1", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                                    CustomConfiguration group2 = new CustomConfiguration("G3_MODEL_CODE_GROUP2", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);

                                    List<ConfigurationParameterBase> group = new List<ConfigurationParameterBase>();
                                    group.Add(group1);
                                    group.Add(group2);

                                    var command = new GetInstantConfigurationRecord(Guid.NewGuid(),group);
                                    request.AddRecord(command);
                                    if (_gateway.RequestDevice(_compGuid, _connectionID, Guid.NewGuid(), request, out container, false).StatusCode == FENROBEX.AddOn.HostView.StatusCode.Success)
                                    {
                                        // Model code is built as "G3" plus "$G3_" and each
                                        // non-empty group; for group values A1 and B2 it becomes
                                        // "G3$G3_A1$G3_B2".
                                        StringBuilder modelCode = new StringBuilder("G3");
                                        ConfigurationParameterAndValue group1Configuration = null;
                                        ConfigurationParameterAndValue group2Configuration = null;
                                        foreach (var rec in container.GetRecords())
                                        {
                                            // Every InstantConfigurationRecord in the reply is
                                            // scanned; a later record overwrites group values
                                            // found in an earlier one.
                                            if (rec is InstantConfigurationRecord)
                                            {
                                                foreach (var conf in (rec as InstantConfigurationRecord).Configuration.GetAllConfigurationsParameterAndValues())
                                                {
                                                    if (conf != null && conf.ConfigurationValue != null)
                                                    {
                                                        switch (conf.ConfigurationParameter.ParameterCode)
                                                        {
                                                            case "G3_MODEL_CODE_GROUP1":
                                                                // Each group value is also stored on the component
                                                                // by itself, with PQZDateTime.MinValue as the time
                                                                // and an empty string.
                                                                group1Configuration = new ConfigurationParameterAndValue(new CustomConfiguration("G3_MODEL_CODE_GROUP1", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), conf.ConfigurationValue);
                                                                solsaVel.SetConfiguration(group1Configuration, PQZDateTime.MinValue, "");
                                                                break;
                                                            case "G3_MODEL_CODE_GROUP2":
                                                                group2Configuration = new ConfigurationParameterAndValue(new CustomConfiguration("G3_MODEL_CODE_GROUP2", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), conf.ConfigurationValue);
                                                                solsaVel.SetConfiguration(group2Configuration, PQZDateTime.MinValue, "");
                                                                break;
                                                        }
                                                    }
                                                }

                                                // Only string-typed values add to the model code; a
                                                // group with any other value type is ignored here
                                                // even though it was stored above.
                                                if (group1Configuration != null && group1Configuration.ConfigurationValue != null && group1Configuration.ConfigurationValue is FENROBEXValue<String>)
                                                {
                                                    FENROBEXValue<String> groupValue = group1Configuration.ConfigurationValue as FENROBEXValue<String>;
                                                    if (!string.IsNullOrEmpty(groupValue.Value))
                                                    {
                                                        modelCode.Append("$G3_" + groupValue.Value);
                                                    }
                                                }
                                                if (group2Configuration != null && group2Configuration.ConfigurationValue != null && group2Configuration.ConfigurationValue is FENROBEXValue<String>)
                                                {
                                                    FENROBEXValue<String> groupValue = group2Configuration.ConfigurationValue as FENROBEXValue<String>;
                                                    if (!string.IsNullOrEmpty(groupValue.Value))
                                                    {
                                                        modelCode.Append("$G3_" + groupValue.Value);
                                                    }
                                                }
                                                // ModelCode is written only when at least one group
                                                // added text; if both are missing or empty the
                                                // string stays "G3" and nothing is stored.
                                                if (modelCode.ToString() != "G3")
                                                {

                                                    FENROBEXValue<String> code = new FENROBEXValue<String>(modelCode.ToString(), FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                                                    ConfigurationParameterAndValue modelCodeConfig = new ConfigurationParameterAndValue(StandardConfigurationEnum.ModelCode, code);
                                                    solsaVel.SetConfiguration(modelCodeConfig, PQZDateTime.MinValue,"");
                                                }


                                            }
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                EventLog.WriteEntry(EVENT_SOURCE, "Can not get model code for G3 controller: " + ex.ToString(), EventLogEntryType.Error);
                            }
                        }
                        #endregion


                        // The report type is decided inside the lock, after the gateway-specific
                        // step, so GetReportStatus never sees a half-finished open.
                        if (isHotLineVoltageExist)
                        {
                            _reportType = ReportEnum.ReportEnabled;
                        }
                        else
                        {
                            _reportType = ReportEnum.ReportDisabled;
                        }

                        // Insert the new Connection ID to ComponentIdToConnectionIdDictionary
                        if (isEnableOpenConnection)
                        {
                            // The component-to-connection mapping is registered only when opening
                            // is enabled; CloseConnection removes it with the same ID.
                            FENROBEXDataFetcherManager.Instance.InsertComponentConnectionID(_compGuid, _connectionID);
                        }
                    }
                    else
                    {
                        // Reached when another thread opened the connection while this one waited
                        // for the lock.
                        connectStatus = new PQZGatewayOperationStatus(StatusCode.Success, "");
                    }
                }
            }

            // On the unlocked fast path this reads whatever ID is cached at this moment.
            connectionID = _connectionID;
            return connectStatus;
        }
        #endregion

        #region public methods
        // Use it only for closing component connection.
        public StatusCode CloseConnection()
        {
            // Failure is returned unchanged when no connection is open.
            StatusCode returnStatus = StatusCode.Failure;
            // before closing connection, we want to be sure CallBack did finish its work
            lock (_connectionIDLock)
            {
                // Runs under the same lock as the open path, so a close cannot interleave with an
                // open in progress.
                if (_connectionID != Guid.Empty)
                {
                    if (_gateway != null)
                    {
                        // The gateway's close status is returned, but local state below is cleared
                        // whatever that status is.
                        returnStatus = _gateway.CloseConnection(_connectionID).StatusCode;
                        FENROBEXPhysicalComponent solsaVel;
                        if (FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.TryGetPhysicalComponent(_compGuid, out solsaVel))
                        {
                            // Clears the component's instance-data fetching collection so it does
                            // not keep entries tied to the closed connection.
                            solsaVel.IsComponentFetchingInstanceData.Clear();
                        }
                    }

                    _reportType = ReportEnum.UnknownState;
                    // Mappings are removed while _connectionID still holds the old ID, before it
                    // is cleared on the next line.
                    FENROBEXDataFetcherManager.Instance.RemoveComponentFromMappings(_compGuid, _connectionID);
                    _connectionID = Guid.Empty;
                }
            }
            return returnStatus;
        }
        /// <summary>
        /// Tries to open connection
        /// </summary>
        public IOperationStatus TryOpenConnection()
        {
            Guid connectionID;

            // Resets the cached ID so a new connection is always attempted, even if one is already
            // open; the gateway status is returned without throwing.
            return GetConnectionID(true, out connectionID, true);
        }

        /// <summary>
        /// Bypasses connection handling: the request is serialized with PQZBinaryWriter, sent as
        /// raw bytes through _gateway.Request and parsed back with PQZBinaryReader. Only the first
        /// record is read; an ErrorRecord throws, otherwise it is taken as an
        /// OperationResponseRecord.
        /// </summary>
        public ConfigurationParameterAndValueContainer OperationRequestWithoutConnection(OperationType operationType, ConfigurationParameterAndValueContainer configAndValueContainer)
        {
            var operationRequestRecord = new OperationRequestRecord(_compGuid, operationType, configAndValueContainer);


            FENROBEXRecordsContainer request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord);
            byte[] requestBytes = PQZBinaryWriter.WriteMessage(request);

            FENROBEXResponse fenrobexResponse = PQZBinaryReader.ReadMessage(_gateway.Request(requestBytes), null, false) as FENROBEXResponse;
            FENROBEXRecordBase response = ((FENROBEXRecordsContainer)fenrobexResponse).GetRecord(0);
            if (response is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            return (response as OperationResponseRecord).OperationConfigurationResult;

        }

        /// <summary>
        /// Uses _connectionID exactly as cached, which may be Guid.Empty, and never calls
        /// GetConnectionID. A non-success gateway status throws with its description.
        /// </summary>
        public ConfigurationParameterAndValueContainer OperationRequestWithoutOpenConnection(OperationType operationType, ConfigurationParameterAndValueContainer configAndValueContainer)
        {
            var operationRequestRecord = new OperationRequestRecord(_compGuid, operationType, configAndValueContainer);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord);

            PQZBinaryWriter.WriteMessage(request);

            FENROBEXRecordsContainer container;
            var status = _gateway.RequestDevice(_compGuid, _connectionID, request.ID, request, out container, false);
            if (status.StatusCode == StatusCode.Success)
            {
                var response = (container as FENROBEXResponse).GetRecord(0);
                if (response is ErrorRecord)
                {
                    throw new Exception("Error recod");
                }
                return (response as OperationResponseRecord).OperationConfigurationResult;
            }
            else
            {
                throw new Exception("Fail to get response : " + status.StatusDescription);
            }

        }

        /// <summary>
        /// requesting operation from device
        /// </summary>
        /// <param name="operationType">operation type to request</param>
        /// <param name="configAndValueContainer">parameter consist information with operation should be implemented</param>
        /// <param name="isEnableOpenConnection">Open connection may return ConnectionID, if "Open connection" operation is not available</param>
        /// <param name="isRealTimeOperationRequest">Flag to indicate real time request to device. If component is locked - skip the operation</param>
        public ConfigurationParameterAndValueContainer OperationRequest(OperationType operationType, ConfigurationParameterAndValueContainer configAndValueContainer, bool isEnableOpenConnection = true, bool isRealTimeOperationRequest = false)
        {
            // Goes through RequestDevice, so the connection opens on demand and a login-required
            // reply gets one reconnect and retry; the real-time flag lets the gateway skip the
            // request when the component is locked.
            var operationRequestRecord = new OperationRequestRecord(_compGuid, operationType, configAndValueContainer);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord);

            // Only the first record of the reply is examined.
            var recordBase = (RequestDevice(request, isEnableOpenConnection, isRealTimeOperationRequest) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                return (recordBase as OperationResponseRecord).OperationConfigurationResult;
            }
        }

        /// <summary>
        /// Sends without waiting; the reply arrives later through the static callbacks, and only
        /// the send status is returned here.
        /// </summary>
        public IOperationStatus OperationRequestAsync(OperationType operationType, ConfigurationParameterAndValueContainer configAndValueContainer)
        {
            var operationRequestRecord = new OperationRequestRecord(_compGuid, operationType, configAndValueContainer);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord);

            return RequestDeviceAsync(request, GatewayConnectionTypeEnum.Default);
        }


        /// <summary>
        /// Gets events from device
        /// </summary>
        /// <param name="startTime">period of capture start time in [ticks]</param>
        /// <param name="endTime">period of capture end time in [ticks]</param>
        /// <param name="eventFilterContainer">container of filter information</param>
        /// <param name="maxAllowedEvents">max number of allowed rec - reminding is lost</param>
        /// <param name="limitType">reqest limit type</param>
        /// <param name="separationType">request separation type</param>
        public EventsRecord GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, FENROBEX.Data.Events.Enums.SegmentationTypeEnum separationType)
        {
            // Asks for SelectedOnlyEvents in the given tick range; maxAllowedEvents and the limit
            // and segmentation types bound how much the device returns.
            var getEventsRecord = new GetEventsRecord(null, startTime, endTime, EventRequestTypeEnum.SelectedOnlyEvents, maxAllowedEvents, limitType, separationType, eventFilterContainer);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(getEventsRecord);

            // A non-error first record that is not an EventsRecord yields null.
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                return recordBase as EventsRecord;
            }
        }

        /// <summary>
        /// Gets configuration value from component
        /// </summary>
        /// <param name="confName">parameter base to get input value</param>
        public ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName)
        {
            // Requests a single parameter and also handles login-required at the level of the
            // returned value, which RequestDevice's login check does as well.
            GetInstantConfigurationRecord command = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { confName });

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(command);
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            var variableContainer = recordBase as InstantConfigurationRecord;

            ConfigurationParameterAndValue returnValue = null;
            // An empty configuration in the reply becomes a NoValue with DevicePropertyIsNotSet
            // rather than null.
            if (variableContainer.Configuration.Count > 0)
            {
                // The first returned value is taken, since only one parameter was asked for.
                returnValue = variableContainer.Configuration.GetAllConfigurationsParameterAndValues().First();

                // login required - reopen connection
                if (returnValue.Status == PQZStatus.LoginRequired)
                {
                    // Forces a new connection; its status decides between a resend and a
                    // DeviceIsNotReady result.
                    var connectStatus = TryOpenConnection();

                    // if device responds - send request again
                    if (connectStatus.StatusCode == StatusCode.Success)
                    {
                        // The same request object is resent; RequestDevice sets its SessionID
                        // again for PQZ gateways.
                        recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
                        if (recordBase is ErrorRecord)
                        {
                            throw new Exception("Error recod");
                        }
                        variableContainer = recordBase as InstantConfigurationRecord;
                        // On the resend the value is looked up by confName instead of by position;
                        // if it is absent, DevicePropertyIsNotSet is returned.
                        if (!variableContainer.Configuration.TryGetConfigurationParameterandValue(confName, out returnValue))
                        {
                            returnValue = new ConfigurationParameterAndValue(confName, new NoValue(confName.ParameterType), PQZStatus.DevicePropertyIsNotSet);
                        }
                    }
                    // device didn't respond - create "Device is not ready" status
                    else
                    {
                        returnValue = new ConfigurationParameterAndValue(confName, new NoValue(confName.ParameterType), PQZStatus.DeviceIsNotReady);
                    }
                }
                else if (returnValue.ConfigurationValue == null)
                {
                    // A value with a null ConfigurationValue is reported as
                    // DevicePropertyIsNotSet, keeping the original parameter.
                    returnValue = new ConfigurationParameterAndValue(confName, new NoValue(confName.ParameterType), PQZStatus.DevicePropertyIsNotSet);
                }
            }
            else
            {
                returnValue = new ConfigurationParameterAndValue(confName, new NoValue(confName.ParameterType), PQZStatus.DevicePropertyIsNotSet);
            }
            return returnValue;
        }

        /// <summary>
        /// Sets configuration parameter
        /// </summary>
        /// <param name="configurationParameterandValue">Parameter which should be set</param>
        /// <returns></returns>
        public ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue configurationParameterandValue)
        {
            // Sends one value and returns the device's echo for the same parameter, read through
            // the container indexer.
            SetInstantConfigurationRecord command = new SetInstantConfigurationRecord(null);

            command.AddConfigurationValue(configurationParameterandValue);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(command);

            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                var variableContainer = recordBase as InstantConfigurationRecord;
                return variableContainer.Configuration[configurationParameterandValue.ConfigurationParameter];
            }
        }

        /// <summary>
        /// Sets configurations parameter
        /// </summary>
        /// <param name="configurationParameterandValue">Parameters which should be set</param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer SetConfigurations(ConfigurationParameterAndValueContainer configurationParameterandValue)
        {
            // An empty container is returned as is, without contacting the device.
            if (configurationParameterandValue.Count == 0)
            {
                return configurationParameterandValue;
            }
            SetInstantConfigurationRecord command = new SetInstantConfigurationRecord(null, configurationParameterandValue);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(command);

            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                // The whole configuration echoed by the device is returned, not the container that
                // was passed in.
                var variableContainer = recordBase as InstantConfigurationRecord;
                return variableContainer.Configuration;
            }
        }

        /// <summary>
        /// Gets configurations parameter by time range
        /// </summary>
        /// <param name="startDate">request start date</param>
        /// <param name="endDate">request end date</param>
        /// <param name="confNameList">named List of conf names to include in container</param>
        /// <returns>container of value by date-time</returns>
        public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> GetConfigurationsInTimeRange(PQZDateTime startDate, PQZDateTime endDate, List<ConfigurationParameterBase> confNameList)
        {
            // The result maps each timestamp in the range to the configuration values the device
            // holds for it.
            GetBaseConfigurationRecord getConfigRecord = new GetBaseConfigurationRecord(null, startDate, endDate, confNameList);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(getConfigRecord);
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                return (recordBase as BaseConfigurationRecord).TimeToConfigurationContainerDictionary;
            }
        }

        /// <summary>
        /// Gets instant data from device
        /// </summary>
        /// <param name="parameter">parameter base to get input value</param>
        public MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter)
        {
            // Requests one measurement and returns its entry from the reply through the container
            // indexer.
            GetInstantDataRecord command = new GetInstantDataRecord(null, new List<MeasurementParameterBase>() { parameter });

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(command);
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                var variableContainer = recordBase as InstantDataRecord;

                return variableContainer.MeasurementContainer[parameter];
            }
        }

        /// <summary>
        /// Gets instant data from device
        /// </summary>
        /// <param name="parameter">parameter collection to get input value</param>
        public MeasurementParameterAndValueContainer GetInstanceData(IEnumerable<MeasurementParameterBase> parameter)
        {
            // Same as the single-parameter overload but returns the whole measurement container.
            GetInstantDataRecord command = new GetInstantDataRecord(null, parameter);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(command);
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                var measurnmentContainer = recordBase as InstantDataRecord;

                return measurnmentContainer.MeasurementContainer;
            }
        }

        /// <summary>
        /// Gets base data from device
        /// </summary>
        /// <param name="startTimeTicks">request start time</param>
        /// <param name="endTimeTicks">request end time</param>
        /// <param name="parameters">parameters to get input values</param>
        /// <param name="calculationTypeEnum">calculation type</param>
        public List<BaseDataRecord> GetBaseData(long startTimeTicks, long endTimeTicks, IEnumerable<MeasurementParameterBase> parameters, CalculationTypeEnum calculationTypeEnum)
        {
            // Every record in the reply is cast; Cast throws InvalidCastException on any record
            // that is not a BaseDataRecord, including an ErrorRecord, and ToList forces that check
            // right away.
            GetBaseDataRecord getDataRecord = new GetBaseDataRecord(null, startTimeTicks, endTimeTicks, parameters.ToList(), calculationTypeEnum);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(getDataRecord);
            return ((RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecords()).Cast<BaseDataRecord>().ToList();
        }

        /// <summary>
        /// Gets base data PQZ only from device
        /// </summary>
        /// <param name="startTimeTicks">request start time</param>
        /// <param name="endTimeTicks">request end time</param>
        /// <param name="chList">NEW ch list</param>
        public BasePQZRecord GetBasePQZData(long startTimeTicks, long endTimeTicks, List<uint> chList)
        {
            // Start and end ticks travel as PQZDateTime values under the FeaturesList and
            // RecordsList keys, with the channel IDs under ChannelsIDs, inside a GetInstantSetup
            // operation.
            var chListValueContainer = new ListValuesContainer<uint>(chList);
            var configAndValueContainer = new ConfigurationParameterAndValueContainer();
            configAndValueContainer.AddParamWithValue(StandardConfigurationEnum.FeaturesList, new PQZDateTime(startTimeTicks));
            configAndValueContainer.AddParamWithValue(StandardConfigurationEnum.RecordsList, new PQZDateTime(endTimeTicks));
            configAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ChannelsIDs, chListValueContainer);

            var operationRequestRecord1 = new OperationRequestRecord(_compGuid, OperationType.GetInstantSetup, configAndValueContainer);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord1);
            var recordBase = (RequestDevice(request, true) as FENROBEXRecordsContainer).GetRecord(0);
            if (recordBase is ErrorRecord)
            {
                throw new Exception("Error recod");
            }
            else
            {
                // A non-error first record of another type yields null.
                return recordBase as BasePQZRecord;
            }

        }

        /// <summary>
        /// Request for any operation iin device
        /// </summary>
        /// <param name="request">request as RecordContainer</param>
        /// <param name="isEnableOpenConnection">Open connection may return ConnectionID, if "Open connection" operation is not available</param>
        /// <param name="isRealTimeOperationRequest">Flag to indicate real time request to device. If component is locked - skip the operation</param>
        public FENROBEXResponse RequestDevice(FENROBEXRequest request, bool isEnableOpenConnection = true, bool isRealTimeOperationRequest = false, GatewayConnectionTypeEnum gatewayConnectionType = GatewayConnectionTypeEnum.Default, DeviceGatewayRequestAproach requestApproach = DeviceGatewayRequestAproach.RequestDevice)
        {
            FENROBEXResponse fenrobexResponse;
            Guid connectionID;
            // Open connection may return ConnectionID, if "Open connection" operation is not available
            IOperationStatus connectionStatus = GetConnectionID(isEnableOpenConnection, out connectionID, false);
            #region update last fetching time
            // The last fetching time is stamped before the connection status is checked, so failed
            // attempts update it too.
            FENROBEXDataFetcherManager.Instance.ComponentsToLastFetchingTime[_compGuid] = PQZDateTime.UtcNowTelroLor;
            #endregion
            // A null status means the cached connection was reused and counts as success.
            if (connectionStatus == null || (connectionStatus != null && connectionStatus.StatusCode == StatusCode.Success))
            {
                FENROBEXRecordsContainer response = null;

                // Only PQZ wrappers carry the connection ID on the request itself; other gateways
                // get it as an argument.
                if (_gateway is PQZGatewayWrapper)
                {
                    request.SessionID = connectionID;
                }

                IOperationStatus status = null;
                // RequestGatewayDirectly and SetDeviceConfiguration choose other gateway calls;
                // every other approach uses RequestDevice with the real-time flag.
                switch (requestApproach)
                {
                    case DeviceGatewayRequestAproach.RequestGatewayDirectly:
                        if (_gateway is PQZGatewayWrapper)
                        {
                            if (gatewayConnectionType == GatewayConnectionTypeEnum.XMLBase)
                            {
                                // XMLBase is honoured only for PQZ gateways; other gateways ignore
                                // the connection type here.
                                response = ((PQZGatewayWrapper)_gateway).RequestXML(request);
                            }
                            else
                            {
                                // Direct gateway calls return no status, so status stays null and
                                // counts as success below.
                                response = _gateway.RequestGateway(request);
                            }
                        }
                        else
                        {
                            status = _gateway.RequestDevice(_compGuid, connectionID, request.ID, request, out response, false);
                        }
                        break;
                    case DeviceGatewayRequestAproach.SetDeviceConfiguration:
                        // Configuration writes go through RequestBinary, which takes no real-time
                        // flag.
                        status = _gateway.RequestBinary(_compGuid, connectionID, request.ID, request, out response);
                        break;
                    default:
                        status = _gateway.RequestDevice(_compGuid, connectionID, request.ID, request, out response, isRealTimeOperationRequest);
                        break;
                }

                if (status == null || status.StatusCode == StatusCode.Success)
                {
                    //if response requires login, re-open connection and try request again
                    fenrobexResponse = response as FENROBEXResponse;
                    // The login check runs only on a non-empty FENROBEXResponse; any other reply
                    // is returned as is, possibly null.
                    if ((fenrobexResponse != null) && (fenrobexResponse.RecordsCount > 0) && IsLoginRequired(fenrobexResponse))
                    {
                        // re-login
                        connectionStatus = GetConnectionID(isEnableOpenConnection, out connectionID, true);

                        // Only one retry is made; if the reconnect fails, the original
                        // login-required response is returned to the caller.
                        if (connectionStatus.StatusCode == StatusCode.Success)
                        {
                            // update connection id
                            request.SessionID = connectionID;
                            // The retry always goes through RequestDevice with the real-time flag,
                            // whatever approach the first attempt used.
                            status = _gateway.RequestDevice(_compGuid, connectionID, request.ID, request, out response, isRealTimeOperationRequest);
                            fenrobexResponse = response as FENROBEXResponse;
                            return fenrobexResponse;
                        }
                        return fenrobexResponse;
                    }
                    return fenrobexResponse;
                }
                // Handle case when "Open Connection" operation failure does not signal "Connection busy" response
                HandleErrorStatus(request, connectionStatus);
            }
            else
            {
                // Handle case when "Open Connection" operation failure does not signal "Connection busy" response
                HandleErrorStatus(request, connectionStatus);
            }
            return null;
        }

        /// <summary>
        /// Always throws. It clears the cached ID without taking the lock, so the next request
        /// opens a new connection, and it logs the failing request type before choosing the
        /// exception.
        /// </summary>
        private void HandleErrorStatus(FENROBEXRequest request, IOperationStatus connectionStatus)
        {
            _connectionID = Guid.Empty; // break the connection, just to be safe
            FENROBEXRecordBase mainRequest = request.GetRecord(0);
            // For an operation request the operation name is logged instead of the record type,
            // for example GetHotLineVoltageExist rather than OperationRequest.
            string operationType = mainRequest.RecordType.ToString();
            if (mainRequest.RecordType == RecordType.OperationRequest)
            {
                operationType = (mainRequest as OperationRequestRecord).OperationType.ToString();
            }

            EventLog.WriteEntry(EVENT_SOURCE, "fail to open connection. Comp ID : " + _compGuid.ToString() + ". Request type: " + operationType, EventLogEntryType.Error, 111);
            #region protocol missmatch 
            if (connectionStatus != null)
            {
                // A missing IP address gets its own exception type so callers can tell it apart
                // from other failures.
                if (connectionStatus.StatusCode == StatusCode.NoIPDefined)
                {
                    throw new NoIPDefinedException();
                }
                // #35587 - "Connection busy" error is throw from gateway and appears as "INVALID_USERNAME_OR_PASSWORD"
                else if (connectionStatus.StatusDescription.Contains("INVALID_USERNAME_OR_PASSWORD"))
                {
                    // The gateway reports a busy connection as an invalid username or password, so
                    // that text is turned into ConnectionNotEstablished.
                    throw new ErrorException(PQZStatus.ConnectionNotEstablished, "Fail to get response : ");
                }

                throw new Exception("Fail to get response : " + connectionStatus.StatusDescription);
            }
            #endregion
            // Reached with a null status, when the cached connection was reused and the request
            // itself failed.
            throw new Exception("Fail to get response");
        }

        /// <summary>
        /// checks the response validivity and return LoginRequired status is found
        /// </summary>
        /// <param name="response">service response</param>
        /// <returns>true if found LoginRequired</returns>
        private static bool IsLoginRequired(FENROBEXResponse response)
        {
            // Scans records in order and stops at the first login-required status in an
            // ErrorRecord, an OperationResponseRecord or any value inside an
            // InstantConfigurationRecord; other record types are never checked.
            bool retval = false;

            foreach (var record in response.GetRecords())
            {
                if (record is ErrorRecord && (record as ErrorRecord).Status == PQZStatus.LoginRequired)
                {
                    retval = true;
                    break;
                }
                if (record is OperationResponseRecord && (record as OperationResponseRecord).Status == PQZStatus.LoginRequired)
                {
                    retval = true;
                    break;
                }
                if (record is InstantConfigurationRecord)
                {
                    // The inner break only leaves this loop; the check after it ends the outer
                    // scan.
                    foreach (ConfigurationParameterAndValue conf in (record as InstantConfigurationRecord).Configuration.GetAllConfigurationsParameterAndValues())
                    {
                        if (conf.Status == PQZStatus.LoginRequired)
                        {
                            retval = true;
                            break;
                        }
                    }

                    if (retval == true)
                        break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Request for any operation from device, sending response back as event
        /// </summary>
        /// <param name="request">request as RecordContainer</param>
        public IOperationStatus RequestDeviceAsync(FENROBEXRequest request, GatewayConnectionTypeEnum gatewayConnectionType)
        {
            #region update last fetching time
            // Like RequestDevice, this stamps the fetch time before the connection is checked.
            FENROBEXDataFetcherManager.Instance.ComponentsToLastFetchingTime[_compGuid] = PQZDateTime.UtcNowTelroLor;
            #endregion
            // Registers the cached ID, which is Guid.Empty when no connection is open yet; if
            // GetConnectionID then opens one, it registers the new ID itself.
            FENROBEXDataFetcherManager.Instance.InsertComponentConnectionID(_compGuid, _connectionID);
            return RequestDeviceAsyncWithoutUpdateLastFetchingTime(request, gatewayConnectionType);
        }

        /// <summary>
        /// Request for any operation from device, sending response back as event
        /// </summary>
        /// <param name="request">request as RecordContainer</param>
        internal IOperationStatus RequestDeviceAsyncWithoutUpdateLastFetchingTime(FENROBEXRequest request, GatewayConnectionTypeEnum gatewayConnectionType)
        {
            // Unlike RequestDevice, a failed open is returned as a status rather than thrown, and
            // no login retry is done, since the reply arrives later through the callbacks.
            IOperationStatus connectionStatus;
            Guid connectionID;
            // Open connection may return ConnectionID, if "Open connection" operation is not available
            connectionStatus = GetConnectionID(true, out connectionID, false);

            if (connectionStatus == null || (connectionStatus != null && connectionStatus.StatusCode == StatusCode.Success))
            {
                if (_gateway is PQZGatewayWrapper)
                {
                    request.SessionID = connectionID;
                }

                // The gateway queues the request and reports only whether it was accepted.
                return _gateway.RequestDeviceAsync(connectionID, request.ID, request, gatewayConnectionType);

            }
            return connectionStatus;
        }

        /// <summary>
        /// Never opens a connection: it throws when none is cached and otherwise sends on the
        /// cached ID.
        /// </summary>
        public IOperationStatus RequestDeviceAsyncWithoutOpenNewConnection(FENROBEXRequest request, GatewayConnectionTypeEnum gatewayConnectionType)
        {
            #region update last fetching time
            FENROBEXDataFetcherManager.Instance.ComponentsToLastFetchingTime[_compGuid] = PQZDateTime.UtcNowTelroLor;
            #endregion
            if (_connectionID != Guid.Empty)
            {
                if (_gateway is PQZGatewayWrapper)
                {
                    request.SessionID = _connectionID;
                }

                return _gateway.RequestDeviceAsync(_connectionID, request.ID, request, gatewayConnectionType);
            }
            else
            {
                throw new Exception("There is no connection to device!");
            }

        }
        /// <summary>
        /// Gets Report status
        /// </summary>
        /// <returns>report value</returns>
        public ReportEnum GetReportStatus()
        {
            // Read under the lock, so a caller never sees the report type midway through an open
            // or close.
            lock (_connectionIDLock)
            {
                return this._reportType;
            }
        }

        /// <returns>True if connection already exist for this component, otherwise false.</returns>
        public bool IsConnectionAlreadyExist()
        {
            // Read without the lock, so the answer can change as soon as it is returned.
            if (_connectionID != Guid.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether the gateway is a PQZ gateway
        /// </summary>
        /// <returns></returns>
        public bool IsPQZGateway()
        {
            if (_gateway is PQZGatewayWrapper)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// new databuilder indicator for type of connection that the data builder need to open
        /// if it is pqz gateway it will not be "if (!isConnected)" statement need to be added only from IEC Gateway
        /// future - need to add another check that will check wether device have other protocol limitations
        /// </summary>
        /// <returns></returns>
        public bool IsIEC61850Gateway()
        {
            // Exact, case-sensitive name match; PMU gateways return false even though they share
            // the hot-line voltage step.
            if (_gatewayName.Equals("IEC61850"))
            {
                return true;
            }
            return false;
        }

        public void InitiateConnectionID()
        {
            // Only forgets the cached ID; the gateway connection is not closed and the data
            // fetcher mappings stay, while the next request opens a new connection.
            _connectionID = Guid.Empty;
        }

        #endregion


    }
}
