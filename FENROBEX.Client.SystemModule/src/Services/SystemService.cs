using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.SystemModule.Services
{
    /// <summary>
    /// The system workspace's calls to a server: each builds a PQZ request (an operation, instant
    /// configuration or events record) sent through the server's root session, or hands on to the
    /// core module's configuration and security services where they do the same job.
    /// </summary>
    [Export(typeof(ISystemService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SystemService : ISystemService
    {
        /// <summary>
        /// Same chunk size as the add-on upload (InstallAddonService): 0x7D000 bytes before compression.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 0x7D000;

        /// <summary>
        /// What a component's expanded status row shows (ComponentStatusDetailsViewModel.UpdateDetails).
        /// </summary>
        private static readonly StandardConfigurationEnum[] STATUS_DETAILS =
        {
            StandardConfigurationEnum.BINARY_MONITOR_IS_RUNNING, StandardConfigurationEnum.BINARY_MONITOR_FILES_QUEUE_COUNT,
            StandardConfigurationEnum.BINARY_MONITOR_CURRENTLY_PROCESS_FILE_NAME, StandardConfigurationEnum.HISTORICAL_IS_RUNNING,
            StandardConfigurationEnum.HISTORICAL_CALCULATION_STATUS, StandardConfigurationEnum.FILE_FETCHER_DOWNLOADING_RATE,
            StandardConfigurationEnum.FILE_FETCHER_DOWNLOAD_STATE, StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME,
            StandardConfigurationEnum.DB_SIZE, StandardConfigurationEnum.DB_DURATION
        };

        private readonly ICommunicationService _communicationService;
        private readonly IDataService _dataService;
        private readonly IConfigurationService _configurationService;
        private readonly ISecurityService _securityService;

        [ImportingConstructor]
        public SystemService(ICommunicationService communicationService, IDataService dataService, IConfigurationService configurationService, ISecurityService securityService)
        {
            _communicationService = communicationService;
            _dataService = dataService;
            _configurationService = configurationService;
            _securityService = securityService;
        }

        public bool? IsAdmin(ServerCompositeKey serverKey)
        {
            return _securityService.IsAdmin(serverKey);
        }

        public bool IsRootServerSecurityStateValid(ServerCompositeKey serverKey, SecurityActions action)
        {
            return ((IUISecurityProvider)_securityService).Validate(action, serverKey.InnerID, serverKey.RootURL) == SecurityState.Valid;
        }

        /// <summary>
        /// Sends one operation addressed to the server itself (the server handlers check the object
        /// ID is the running server, else forward it to the remote server that owns it).
        /// </summary>
        private async Task<Tuple<PQZStatus, ConfigurationParameterAndValueContainer>> ServerOperation(ServerCompositeKey serverKey, OperationType operation, ConfigurationParameterAndValueContainer configuration)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(PQZStatus.Client_Invalid_Configuration, null);
            return await _configurationService.SendOperationAsync(serverKey, server.ID, operation, configuration).ConfigureAwait(false);
        }

        public async Task<PQZStatus> SaveOrUpdateTOUConfiguration(ServerCompositeKey serverKey, Guid touID, string touName, string tou)
        {
            // AddTOUConfig stores TOU_FILE_SERVER_PATH as the calendar's XML under the key in
            // COMPTROLLER (SolsaVelsManager.AddTOU(touConf, touID)); TOU_FILE_NAME names it in the event.
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.TOU_FILE_SERVER_PATH, tou);
            configuration.AddParamWithValue(StandardConfigurationEnum.COMPTROLLER, touID.ToString());
            configuration.AddParamWithValue(StandardConfigurationEnum.TOU_FILE_NAME, touName);
            return (await ServerOperation(serverKey, OperationType.AddTOUConfig, configuration).ConfigureAwait(false)).Item1;
        }

        public async Task<PQZStatus> RemoveTUOConfiguration(ServerCompositeKey serverKey, Guid touConfigurationID, string touName)
        {
            // RemoveTOUConfig deletes the calendar stored under SheetName and names TOUProfileName in its event.
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.SheetName, touConfigurationID.ToString());
            configuration.AddParamWithValue(StandardConfigurationEnum.TOUProfileName, touName);
            return (await ServerOperation(serverKey, OperationType.RemoveTOUConfig, configuration).ConfigureAwait(false)).Item1;
        }

        /// <summary>
        /// Reads the server's TOU_CONFIGURATIONS (one XML document per calendar) and parses each; a
        /// document that fails to parse comes back with its failure status rather than stopping the list.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<BillingStatusObj>>> GetServerTous(ServerCompositeKey serverKey)
        {
            var result = await _configurationService.GetInstantConfigurations(serverKey,
                new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TOU_CONFIGURATIONS) }).ConfigureAwait(false);
            if (result.ResponseStatus != PQZStatus.OK)
                return new FENROBEXResultStatusPair<IEnumerable<BillingStatusObj>>(null, result.ResponseStatus);

            var tous = new List<BillingStatusObj>();
            ListValuesContainer<string> tousStr;
            if (result.Response != null && result.Response.TryGetConfigurationValue(StandardConfigurationEnum.TOU_CONFIGURATIONS, out tousStr))
            {
                foreach (string tou in tousStr)
                    tous.Add(new TOUXmlRead(tou).ReadData());
            }
            return new FENROBEXResultStatusPair<IEnumerable<BillingStatusObj>>(tous, PQZStatus.OK);
        }

        public PQZStatus SetEnableDisableConfigurations(ServerCompositeKey sk, Guid selectedID, StandardConfigurationEnum standardConfigurationEnum, bool isEnabled)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(standardConfigurationEnum, isEnabled);
            return _configurationService.SetInstantConfigurations(sk, selectedID, configuration).Result.ResponseStatus;
        }

        /// <summary>
        /// Asks the component's fetcher to scan now (FILE_FETCHER_FORCE_SCAN, addressed to the component).
        /// </summary>
        public PQZStatus ForceFetch(ServerCompositeKey serverKey, Guid component)
        {
            return _configurationService.SendOperationAsync(serverKey, component, OperationType.FILE_FETCHER_FORCE_SCAN, new ConfigurationParameterAndValueContainer()).Result.Item1;
        }

        public async Task<PQZStatus> UploadLineDiagramConfiguration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations)
        {
            return (await ServerOperation(serverKey, OperationType.UploadLineDiagram, configurations).ConfigureAwait(false)).Item1;
        }

        public async Task<PQZStatus> DeleteLineDiagramResult(ServerCompositeKey serverKey, Guid guid)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID, guid.ToString());
            return (await ServerOperation(serverKey, OperationType.DeleteLineDiagram, configuration).ConfigureAwait(false)).Item1;
        }

        public async Task<PQZStatus> DeleteElectricDiagramResult(ServerCompositeKey serverKey, Guid guid)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID, guid.ToString());
            return (await ServerOperation(serverKey, OperationType.DeleteElectricDiagramData, configuration).ConfigureAwait(false)).Item1;
        }

        public async Task<PQZStatus> SendTestMailConifuration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations)
        {
            return (await ServerOperation(serverKey, OperationType.TestMail, configurations).ConfigureAwait(false)).Item1;
        }

        public async Task<PQZStatus> SendTestSmsConifuration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations)
        {
            return (await ServerOperation(serverKey, OperationType.TEST_SMS, configurations).ConfigureAwait(false)).Item1;
        }

        /// <summary>
        /// A new event goes as AddNewEvent (AddNewAggregationLogicEvent when aggregated), an edited one as EditEvent.
        /// </summary>
        public async Task<PQZStatus> CreateOrUpdateEvent(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer eventConfigurations, bool isNewEvent, bool isAggregated = false)
        {
            OperationType operation = isNewEvent ? (isAggregated ? OperationType.AddNewAggregationLogicEvent : OperationType.AddNewEvent) : OperationType.EditEvent;
            return (await ServerOperation(serverKey, operation, eventConfigurations).ConfigureAwait(false)).Item1;
        }

        /// <summary>
        /// Reads the server's event definitions (the SoftwareAlarms group the events view shows).
        /// </summary>
        public ConfigurationParameterAndValueContainer GetServerEventDefinitions(ServerCompositeKey key)
        {
            var configuration = new ServerDataSourceConfiguration(key) { GroupCode = ServerConfigurationGroup.SoftwareAlarms.ToString(), ServerGroup = ServerConfigurationGroup.SoftwareAlarms };
            var result = _configurationService.GetConfiguration(configuration).Result;
            var definitions = new ConfigurationParameterAndValueContainer();
            if (result.ResponseStatus == PQZStatus.OK && result.Response != null)
            {
                foreach (var parameter in result.Response)
                    definitions.Add(parameter.ConfigurationParameter, parameter.ConfigurationValue);
            }
            return definitions;
        }

        /// <summary>
        /// One RECALCULATE_DATA per component (the server's history recalculation); the old
        /// recalculation records are cleared first when asked.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>> Recalculate(ServerCompositeKey parentServerKey, IEnumerable<Guid> componentIDs, PQZDateTime start, PQZDateTime end, RecalcOptions options, bool clearOldValues, bool ignoreFetchFromDevice)
        {
            Server server = _dataService.GetServer(parentServerKey);
            if (server == null)
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, PQZStatus.Client_Invalid_Configuration);

            if (clearOldValues)
            {
                var cleared = await _configurationService.ClearOldRecalcRecords(server, componentIDs).ConfigureAwait(false);
                if (cleared.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, cleared.ResponseStatus);
            }

            bool events = options == RecalcOptions.Events || options == RecalcOptions.EventsAndCompliance || options == RecalcOptions.ComplianceAndEvents;
            bool compliance = options == RecalcOptions.Compliance || options == RecalcOptions.EventsAndCompliance || options == RecalcOptions.ComplianceAndEvents;
            var statuses = new List<Tuple<Guid, PQZStatus>>();
            foreach (Guid componentID in componentIDs)
            {
                var configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_START_TIME, start);
                configuration.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_END_TIME, end);
                configuration.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1, options == RecalcOptions.Overall);
                configuration.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_EVENTS, events || options == RecalcOptions.Overall);
                configuration.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_COMPLIANCE, compliance || options == RecalcOptions.Overall);
                // As the core module's parameter recalculation does: the parameters the device
                // computes itself are recalculated from the stored data instead of fetched again.
                if (ignoreFetchFromDevice)
                    (await _configurationService.GetAllFetchedFromDeviceParameters(componentID, server, true).ConfigureAwait(false)).FillRecalcParams(configuration);
                var result = await _configurationService.SendOperationAsync(parentServerKey, componentID, OperationType.RECALCULATE_DATA, configuration).ConfigureAwait(false);
                statuses.Add(new Tuple<Guid, PQZStatus>(componentID, result.Item1));
            }
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(statuses, PQZStatus.OK);
        }

        /// <summary>
        /// Reads the system events of the given components (of the server itself when none are
        /// given) in the filter's period, newest first, at most LogEntriesNumber, of the chosen severities.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<SystemEvent>>> FetchEvents(ServerCompositeKey serverKey, IEnumerable<Guid> components, EventLogFilter filter)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<IEnumerable<SystemEvent>>(null, PQZStatus.Client_Invalid_Configuration);

            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            IEnumerable<Guid> objects = components ?? new[] { server.ID };
            foreach (Guid objectID in objects)
                request.AddRecord(new GetEventsRecord(objectID, filter.ActualStartTime.TicksTelroLor, filter.ActualEndTime.TicksTelroLor, (uint)filter.LogEntriesNumber));

            var response = await _communicationService.RequestAsync(request, server.RootServer.URL).ConfigureAwait(false);
            if (response.ResponseStatus != PQZStatus.OK)
                return new FENROBEXResultStatusPair<IEnumerable<SystemEvent>>(null, response.ResponseStatus);

            var events = new List<SystemEvent>();
            for (int i = 0; i < objects.Count(); i++)
            {
                var record = response.Response.GetRecord(i);
                if (record is ErrorRecord)
                    return new FENROBEXResultStatusPair<IEnumerable<SystemEvent>>(null, (record as ErrorRecord).Status);
                if (record is EventsRecord)
                    events.AddRange((record as EventsRecord).GetEventsContainer().OfType<SystemEvent>());
            }
            IEnumerable<SystemEvent> filtered = events;
            if (filter.LogSeverityFilter != null && filter.LogSeverityFilter.Count > 0)
                filtered = filtered.Where(e => filter.LogSeverityFilter.Contains(new FENROBEX.Client.SystemModule.ViewModules.EventEntryViewModel(e, string.Empty).LogSeverity));
            return new FENROBEXResultStatusPair<IEnumerable<SystemEvent>>(
                filtered.OrderByDescending(e => e.StartTime.TicksTelroLor).Take(filter.LogEntriesNumber).ToList(), PQZStatus.OK);
        }

        /// <summary>
        /// The server's configuration groups this workspace shows (the billing group only with the
        /// energy module); editable for an administrator.
        /// </summary>
        public Task<FENROBEXResultStatusPair<SelectServerResponse>> SelectServer(ServerCompositeKey sk, string selectedGroup)
        {
            Server server = _dataService.GetServer(sk);
            if (server == null)
                return Task.FromResult(new FENROBEXResultStatusPair<SelectServerResponse>(null, PQZStatus.Client_Invalid_Configuration));

            var groups = new List<ServerConfigurationGroup>
            {
                ServerConfigurationGroup.General, ServerConfigurationGroup.ServerCommunication, ServerConfigurationGroup.MeterTags,
                ServerConfigurationGroup.Logged_In_Users, ServerConfigurationGroup.EmailConfiguration, ServerConfigurationGroup.SmsConfiguration,
                ServerConfigurationGroup.SoftwareAlarms, ServerConfigurationGroup.EventsHappened, ServerConfigurationGroup.URLS,
                ServerConfigurationGroup.AddonManagement, ServerConfigurationGroup.SecondaryServers, ServerConfigurationGroup.License,
                ServerConfigurationGroup.UserCredentials
            };
            if (IsRootServerSecurityStateValid(sk, SecurityActions.EnergyModule_View))
                groups.Add(ServerConfigurationGroup.BillingConfiguration);

            var response = new SelectServerResponse
            {
                ServerKey = sk,
                GroupsEnums = groups,
                Groups = groups.Select(g => g.ToString()).ToList(),
                IsEditable = IsAdmin(sk) == true
            };
            return Task.FromResult(new FENROBEXResultStatusPair<SelectServerResponse>(response, PQZStatus.OK));
        }

        /// <summary>
        /// The configuration groups the selected components have on the server; editable when the
        /// user may write to all of them.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<SelectComponentResponse>> SelectComponents(ServerCompositeKey sk, IEnumerable<Guid> comps, string selectedGroup)
        {
            var groups = await _configurationService.GetGroupsOfComponents(sk, comps).ConfigureAwait(false);
            if (groups.ResponseStatus != PQZStatus.OK)
                return new FENROBEXResultStatusPair<SelectComponentResponse>(null, groups.ResponseStatus);

            var response = new SelectComponentResponse
            {
                ServerKey = sk,
                SelectedComponents = comps,
                Groups = (groups.Response ?? Enumerable.Empty<string>()).ToList(),
                IsEditable = _securityService.IsComponentWritable(sk, comps)
            };
            return new FENROBEXResultStatusPair<SelectComponentResponse>(response, PQZStatus.OK);
        }

        /// <summary>
        /// One instant-configuration read per component (all the server's components for a server
        /// selection) with the status columns asked for.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>>>> GetComponentStatuses(BaseDataSourceConfiguration configuration, HashSet<Guid> statusesWithDetails, List<ConfigurationParameterBase> parametersToRetrieve)
        {
            Server server = _dataService.GetServer(configuration.ServerKey);
            if (server == null)
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>>>(null, PQZStatus.Client_Invalid_Configuration);

            IEnumerable<Guid> components = (configuration as ComponentDataSourceConfiguration)?.Components ?? server.GetDirectComponentsIDs();
            var statuses = new List<Tuple<Guid, ConfigurationParameterAndValueContainer>>();
            foreach (Guid componentID in components)
            {
                IEnumerable<ConfigurationParameterBase> parameters = parametersToRetrieve;
                if (statusesWithDetails != null && statusesWithDetails.Contains(componentID))
                    parameters = parameters.Concat(STATUS_DETAILS.Select(d => StandardConfigurationMapping.Instance.GetParameterBase(d))).Distinct();
                var result = await _configurationService.GetInstantConfigurations(configuration.ServerKey, componentID, parameters).ConfigureAwait(false);
                if (result.ResponseStatus == PQZStatus.OK)
                    statuses.Add(new Tuple<Guid, ConfigurationParameterAndValueContainer>(componentID, result.Response));
            }
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>>>(statuses, PQZStatus.OK);
        }
        public Task<string> DownloadAddOn(string addOnPath, Action<double, double, bool> ProgressCallback, Action<string> StatusCallback, CancellationToken cancel)
        {
            return Download(addOnPath, ProgressCallback, StatusCallback, cancel);
        }

        /// <summary>
        /// Downloads the latest firmware of the unit family from the link the version check set
        /// (FENROBEXClientGlobals.DownloadURLG5/Pure/G4); G4 fixed and portable share the G4 file.
        /// </summary>
        public Task<string> DownloadNewVersion(ComponentUnitTypeEnum unitType, Action<double, double, bool> ProgressCallback, Action<string> StatusCallback, CancellationToken cancel)
        {
            string url;
            switch (unitType)
            {
                case ComponentUnitTypeEnum.G5_UNKNOWN_TYPE:
                    url = FENROBEXClientGlobals.DownloadURLG5;
                    break;
                case ComponentUnitTypeEnum.G5_PURE_UNKNOWN_TYPE:
                    url = FENROBEXClientGlobals.DownloadURLPure;
                    break;
                default:
                    url = FENROBEXClientGlobals.DownloadURLG4;
                    break;
            }
            return Download(url, ProgressCallback, StatusCallback, cancel);
        }

        /// <summary>
        /// Downloads a file into the temp folder, reporting percent done and kB/s while it runs
        /// (isProgress true) and once at the end (false); an error goes to the status callback and
        /// gives a null path. A cancelled download leaves no file behind.
        /// </summary>
        private Task<string> Download(string url, Action<double, double, bool> progressCallback, Action<string> statusCallback, CancellationToken cancel)
        {
            return Task.Run(() =>
            {
                string filePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                try
                {
                    var request = System.Net.WebRequest.Create(url);
                    using (var response = request.GetResponse())
                    using (var input = response.GetResponseStream())
                    using (var output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        long total = response.ContentLength;
                        long received = 0;
                        byte[] buffer = new byte[81920];
                        var watch = System.Diagnostics.Stopwatch.StartNew();
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (cancel.IsCancellationRequested)
                                break;
                            output.Write(buffer, 0, read);
                            received += read;
                            progressCallback(total > 0 ? received * 100.0 / total : 0, received / 1024.0 / Math.Max(watch.Elapsed.TotalSeconds, 0.001), true);
                        }
                        progressCallback(total > 0 ? received * 100.0 / total : 100, received / 1024.0 / Math.Max(watch.Elapsed.TotalSeconds, 0.001), false);
                    }
                    if (cancel.IsCancellationRequested)
                    {
                        File.Delete(filePath);
                        return null;
                    }
                    return filePath;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    statusCallback(ex.Message);
                    return null;
                }
            });
        }

        /// <summary>
        /// Uploads a file to the server's temp folder in chunks (TRANSFER_FILE_TO_SERVER_TEMP_FOLDER);
        /// the server answers the last chunk with the file's path on the server, which is returned
        /// (empty when the upload failed or was cancelled).
        /// </summary>
        public async Task<string> SendDataToServer(ServerCompositeKey serverKey, string filePath, CancellationToken cancel)
        {
            string serverFilePath = string.Empty;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[FILE_CHUNK_SIZE];
                while (fs.Position < fs.Length)
                {
                    if (cancel.IsCancellationRequested)
                        return string.Empty;
                    long offset = fs.Position;
                    int len = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);
                    byte[] chunk = new byte[len];
                    Array.Copy(buffer, chunk, len);

                    var configuration = new ConfigurationParameterAndValueContainer();
                    configuration.AddParamWithValue(StandardConfigurationEnum.STD_FILE_NAME, Path.GetFileName(filePath));
                    configuration.AddParamWithValue(StandardConfigurationEnum.FILE_SOURCE_OFFSET, offset);
                    configuration.AddParamWithValue(StandardConfigurationEnum.FILE_FRAGMENT_SIZE, fs.Length);
                    configuration.AddParamWithValue(StandardConfigurationEnum.FILE_FRAGMENT, new ListValuesContainer<byte>(chunk));
                    var result = await ServerOperation(serverKey, OperationType.TRANSFER_FILE_TO_SERVER_TEMP_FOLDER, configuration).ConfigureAwait(false);
                    if (result.Item2 == null || !result.Item2.TryGetConfigurationValue(StandardConfigurationEnum.STD_FILE_NAME, out serverFilePath))
                        return string.Empty;
                }
            }
            return serverFilePath;
        }
        /// <summary>
        /// The unit-maintenance add-in (FENROBEX.Tasks.UnitMaintenanceTask) that upgrades the devices: its add-on code
        /// and the version its AddIn attribute declares.
        /// </summary>
        private const string UNIT_MAINTENANCE_TASK_CODE = "UnitMaintenance";
        private const string UNIT_MAINTENANCE_TASK_VERSION = "1.0.0.25";

        /// <summary>
        /// Creates an unit-maintenance task (AddNewReport, the server's add-task operation) that
        /// upgrades the components from the firmware file already sent to the server; it runs now
        /// or once at scheduleTime. Returns the task ID (Guid.Empty when the server refused) and
        /// the status text.
        /// </summary>
        public async Task<Tuple<Guid, string>> CreateTaskOnServer(ServerCompositeKey serverKey, List<Guid> compIDs, string unitType, string serverFilePath, bool doRunNow, DateTime scheduleTime, CancellationToken cancel)
        {
            string componentsXml = TaskXMLUtility.WriteTaskComponentsAndTags(new TaskSelectedComponentsAndTags(compIDs.Select(id => new ComponentMeasurementPoint(id, 0))), true);
            long runningTime = new PQZDateTime(scheduleTime.ToUniversalTime()).TicksTelroLor;
            string triggerXml = FENROBEXTriggerUtility.GetXMLString(new FENROBEXImmediateTrigger(doRunNow, runningTime, runningTime, runningTime));
            string taskName = "Firmware upgrade " + unitType;

            var taskConfiguration = new ConfigurationParameterAndValueContainer();
            taskConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, taskName);
            taskConfiguration.AddParamWithValue(StandardConfigurationEnum.UpgradeFilePath, serverFilePath);
            taskConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, unitType);
            taskConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, componentsXml);

            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, taskName);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CODE, UNIT_MAINTENANCE_TASK_CODE);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, UNIT_MAINTENANCE_TASK_VERSION);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TYPE, UNIT_MAINTENANCE_TASK_CODE);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS, triggerXml);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, componentsXml);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, TaskXMLUtility.WriteTaskRequiredNotifications(new TaskRequiredNotifications(false), true));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, PQZxmlWriter.WriteParameterAndValueContainer(taskConfiguration, false, false, null));

            var result = await ServerOperation(serverKey, OperationType.AddNewReport, configuration).ConfigureAwait(false);
            string taskIDText;
            Guid taskID;
            if (result.Item2 != null && result.Item2.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_ID, out taskIDText) && Guid.TryParse(taskIDText, out taskID))
                return new Tuple<Guid, string>(taskID, EnumHelper.Description(result.Item1));
            return new Tuple<Guid, string>(Guid.Empty, EnumHelper.Description(result.Item1));
        }

        /// <summary>
        /// Polls the task's status (GetReport, the server's one-task status operation) every second
        /// until it leaves the running states, reporting its progress; returns the final status and
        /// each component's result from the task's UnitMaintenanceResult ("id%status@id%status").
        /// </summary>
        public async Task<Tuple<FENROBEX.Data.Tasks.Enums.TaskStatus, List<Tuple<Guid, string>>>> GetTaskProgress(ServerCompositeKey serverKey, Guid taskID, Action<double> ProgressCallback, CancellationToken cancel)
        {
            var componentResults = new List<Tuple<Guid, string>>();
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskGuid, taskID.ToString());
            while (!cancel.IsCancellationRequested)
            {
                var result = await ServerOperation(serverKey, OperationType.GetReport, configuration).ConfigureAwait(false);
                string tasksXml;
                if (result.Item2 == null || !result.Item2.TryGetConfigurationValue(StandardConfigurationEnum.CSA_TASKS_LIST, out tasksXml))
                    return new Tuple<FENROBEX.Data.Tasks.Enums.TaskStatus, List<Tuple<Guid, string>>>(FENROBEX.Data.Tasks.Enums.TaskStatus.Fail, componentResults);

                TaskListData task = TaskXMLUtility.ReadXMLToTaskListStatus(tasksXml).First();
                ProgressCallback(task.Progress);
                switch (task.TaskStatus)
                {
                    case FENROBEX.Data.Tasks.Enums.TaskStatus.Creating:
                    case FENROBEX.Data.Tasks.Enums.TaskStatus.Running:
                    case FENROBEX.Data.Tasks.Enums.TaskStatus.Waiting:
                    case FENROBEX.Data.Tasks.Enums.TaskStatus.WaitingForData:
                        await Task.Delay(1000).ConfigureAwait(false);
                        continue;
                }

                string unitResults;
                if (task.LastInstance?.ResultParameters != null && task.LastInstance.ResultParameters.TryGetConfigurationValue(StandardConfigurationEnum.UnitMaintenanceResult, out unitResults))
                {
                    foreach (string unitResult in unitResults.Split('@'))
                    {
                        string[] idAndStatus = unitResult.Split('%');
                        Guid componentID;
                        if (idAndStatus.Length == 2 && Guid.TryParse(idAndStatus[0], out componentID))
                            componentResults.Add(new Tuple<Guid, string>(componentID, idAndStatus[1]));
                    }
                }
                return new Tuple<FENROBEX.Data.Tasks.Enums.TaskStatus, List<Tuple<Guid, string>>>(task.TaskStatus, componentResults);
            }
            return new Tuple<FENROBEX.Data.Tasks.Enums.TaskStatus, List<Tuple<Guid, string>>>(FENROBEX.Data.Tasks.Enums.TaskStatus.Stop, componentResults);
        }
    }
}
