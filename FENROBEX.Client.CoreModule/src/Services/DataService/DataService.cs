/*
 * A single shared instance registers root servers, opens sessions and keeps server data current
 * through periodic operations. The constructor registers each periodic refresh with the base
 * service as an operation ID, a handler and an interval. It also subscribes to application exit
 * and schedules one delayed device-version refresh. Adding a root server follows a fixed path:
 * resolve the host name, reject duplicates, identify, open a session and map its status to a
 * connection state. It then fetches the license when logged in, stores the server, writes it to
 * the client config file, initializes configurations, publishes the added event, requests
 * components and starts the server's refresh. Icon caches are filled by a two-round-trip request,
 * first for supported component types and then for one icon record per type.
 */
#region usings
using FENROBEX.Client.Infrastructers.Services;
using System;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using System.Linq;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using FENROBEX.Client.Infrastructers.Events;
using System.Windows.Threading;
using FENROBEX.Service;
using System.Collections.Generic;
using FENROBEX.Client.CoreModule.Views;
using FENROBEX.CommonUI.Data;
using System.Threading.Tasks;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.License;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.CoreModule.ViewModels;
using System.Threading;
using System.Collections.Concurrent;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.RecordsContainer;
using TelroLor;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.Net;
#endregion

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    [Export(typeof(IDataService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class DataService : FENROBEXService, IDataService
    {
        #region CTOR
        /// <summary>
        /// Passed to the base constructor as this service's caption.
        /// </summary>
        public const string DATA_SERVICE_CAPTION = "DataService";

        /// <summary>
        /// These unit names are appended to the server-reported supported component types in
        /// GetComponentIconsFromServer, so icons and map icons are requested for them too.
        /// </summary>
        private const string INVESTIGATE_UNIT_NAME = "Investigate";
        private const string INVESTIGATE_COMTRADE_UNIT_NAME = "Investigate_Comtrade";
        private const string INVESTIGATE_PQZIP_UNIT_NAME = "Investigate_PQZIP";
        private const string INVESTIGATE_PQZ_UNIT_NAME = "Investigate_PQZ";
        private const string INVESTIGATE_PQZ_PURE_UNIT_NAME = "Investigate_PQZ_Pure";
        private const string INVESTIGATE_PQZ_SERVER_EXPORT_NAME = "Investigate_PQZ_Server";
        private const string INVESTIGATE_PQDIF_UNIT_NAME = "Investigate_PQDIF";

        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_OP = PQZTimeSpan.FromSeconds(10);
        /// <summary>
        /// Each interval is handed to AddOperation in the constructor together with its handler.
        /// For example, tag maps refresh every 25 seconds, the license and users/groups every
        /// minute, and device versions every two hours.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_TAGS_MAP_OP = PQZTimeSpan.FromSeconds(25);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_LICENSE_OP = PQZTimeSpan.FromMinutes(1);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_USER_AUTHORIZED_OPERATIONS_OP = PQZTimeSpan.FromMinutes(2);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_USERS_AND_GROUPS_OP = PQZTimeSpan.FromMinutes(1);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_DEVICE_VERSION = PQZTimeSpan.FromHours(2);

        /// <summary>
        /// The operation identifiers passed to AddOperation come from this group, and each
        /// registered ID is paired with exactly one handler and one interval.
        /// </summary>
        private const int BASE_REFRESH = 1;
        private const int TAG_MAP_REFRESH = 2;
        private const int LICENSE_REFRESH = 3;
        private const int AUTHORIZED_OPERATIONS_REFRESH = 4;
        private const int USERS_AND_GROUPS_REFRESH = 5;
        private const int TASK_REFRESH = 6;
        private const int DEVICE_VERSION_REFRESH = 7;

        private readonly ServersContainer _serversContainer;
        private readonly IEventAggregator _eventAggregator;
        private ICommunicationService _communicationService;
        private ILoggerFacade _logger;

        public const int MAX_NUMBER_OF_COMPONENTS_TO_ASK_FROM_SEVER = 30;

        /// <summary>
        /// Each HashSet below is paired with its own lock object, and being keyed by
        /// ServerCompositeKey, a server can appear at most once in each set.
        /// </summary>
        private HashSet<ServerCompositeKey> _serversInRefreshComponentsRequest = new HashSet<ServerCompositeKey>();
        private object _lockObject = new object();
        /// <summary>
        /// On application exit, StopRefresh cancels every token source held in this map.
        /// </summary>
        private Dictionary<ServerCompositeKey, CancellationTokenSource> _serverCancelationTokenSourceMap = new Dictionary<ServerCompositeKey, CancellationTokenSource>();
        private bool _firstLocalRefresh = true;
        private HashSet<ServerCompositeKey> _serversInLicenseRequest = new HashSet<ServerCompositeKey>();
        private object _licenseLock = new object();
        private HashSet<ServerCompositeKey> _serversInTagRequest = new HashSet<ServerCompositeKey>();
        private object _tagsLock = new object();
        private HashSet<ServerCompositeKey> _serversInRefreshUserAuthorizedOperationsRequest = new HashSet<ServerCompositeKey>();
        private object _userRefreshLock = new object();
        private HashSet<ServerCompositeKey> _serversInUsersAndGroupsRefreshRequest = new HashSet<ServerCompositeKey>();
        private object userGroupRefreshLock = new object();
        private Dictionary<ServerCompositeKey, CancellationTokenSource> _runningServers = new Dictionary<ServerCompositeKey, CancellationTokenSource>();

        /// <summary>
        /// MEF uses this constructor and supplies the three imported services; the Shared creation
        /// policy makes all importers receive the same instance.
        /// </summary>
        [ImportingConstructor]
        public DataService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger) : base(DATA_SERVICE_CAPTION)
        {
            _eventAggregator = eventAggregator;
            _serversContainer = new ServersContainer();
            _logger = logger;
            _communicationService = communicationService;
            // The fourth argument is false for every operation registered here.
            AddOperation(TAG_MAP_REFRESH, RefreshTagMapsHandler, PERIODIC_TIME_FOR_REFRESH_TAGS_MAP_OP, false);
            AddOperation(LICENSE_REFRESH, RefreshLicenseHandler, PERIODIC_TIME_FOR_REFRESH_LICENSE_OP, false);
            AddOperation(AUTHORIZED_OPERATIONS_REFRESH, RefreshUserAuthorizedOperationsHandler, PERIODIC_TIME_FOR_REFRESH_USER_AUTHORIZED_OPERATIONS_OP, false);
            AddOperation(USERS_AND_GROUPS_REFRESH, RefreshUsersAndGroupsHandler, PERIODIC_TIME_FOR_REFRESH_USERS_AND_GROUPS_OP, false);
            AddOperation(DEVICE_VERSION_REFRESH, RefreshDeviceVersions, PERIODIC_TIME_FOR_REFRESH_DEVICE_VERSION, false);
            // StopRefresh runs when ApplicationExitEvent is published.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(StopRefresh);
            // The task is not awaited, so the constructor returns at once. After 120,000 ms (two
            // minutes) RefreshDeviceVersions runs once, apart from its two-hour periodic
            // operation.
            Task.Run(async () =>
            {
                await Task.Delay(120_000);          
                RefreshDeviceVersions();
            });
        }

        /// <summary>
        /// Stops the base service's periodic operations, cancels every per-server token source and
        /// closes the session of every root server. The inner try/catch lets one failing
        /// CloseSession be logged without skipping the remaining servers. The outer one logs
        /// failures from cancelling or enumerating.
        /// </summary>
        private void StopRefresh(object o)
        {
            Stop();
            try
            {
                foreach (var source in _serverCancelationTokenSourceMap.Values)
                {
                    source.Cancel();
                }

                foreach (var server in _serversContainer.GetAllRootServers())
                {
                    try
                    {
                        CloseSession(server.GetServerCompositeKey());
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Add base server
        /// </summary>
        private async Task AddOldRootServer(bool saveCredentials, string newURL, Credentials cd, Guid session, Guid ID)
        {
            // Settings start in the Disconnect state with the caller's session ID. The identify
            // request below is sent without a session.
            ServerSettings newServerSettings = new ServerSettings(ID, newURL, cd, null, Infrastructers.Enums.ConnectionState.Disconnect, false, null);
            newServerSettings.SessionID = session;
            IdentifyRequest identifyReq = new IdentifyRequest(Guid.NewGuid());

            ConfigurationParameterAndValueContainer newServerConfigurations = null;
            // Resolution failures are logged and come back as an empty host name and false, so the
            // server is still added.
            var hostNameResult = await ResolveHostNameAsync(newServerSettings.URL);
            FENROBEXResultStatusPair<IdentifyResponseObject> response = await _communicationService.IdentifyRequestAsync(identifyReq, newServerSettings.URL, null, false);
            if (response.ResponseStatus != PQZStatus.OK)
            {
                // HOST_REFUSED maps to DirectAccessBlocked; any other failure maps to
                // ServerNotFound.
                if (response.ResponseStatus == PQZStatus.HOST_REFUSED)
                    newServerSettings.ConnectionState = ConnectionState.DirectAccessBlocked;
                else
                    newServerSettings.ConnectionState = ConnectionState.ServerNotFound;
            }
            else
            {
                // On success the caller's ID is replaced by the GUID the server reports.
                newServerSettings.ID = response.Response.Response.ServerGuid;
            }

            Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, string, string> licenseInfo = null;
            if (newServerSettings.ConnectionState == ConnectionState.LoggedIn)
            {
                licenseInfo = await GetLicenseFromServer(newServerSettings.ID.Value, newServerSettings.URL, newServerSettings.SessionID);
            }

            Server newServer = _serversContainer.AddRootServer(newServerSettings, newServerConfigurations, licenseInfo); // new root server has been added
            newServer.HostName = hostNameResult.Item1;
            newServer.IsRunningOnLocalMashine = hostNameResult.Item2;

            // A failed save is only logged; the server stays in the container.
            if (!IfrastructuresUtils.AddServerToFile(newServerSettings, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger, saveCredentials))
            {
                _logger.Log("DataService.AddRootServer: Failed to save FENROBEXClient configuration file: ", Category.Exception, Priority.Medium);
            }

            ConfigurationParameterAndValueContainer resultData = new ConfigurationParameterAndValueContainer();
            resultData.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_GUID, newServerSettings.ID.ToString());

            if (newServer.ConnectionState == ConnectionState.LoggedIn)
            {
                await InitServerConfigurations(newServer, newServerSettings, true, false, false, true);
            }

            // Published after configurations are initialized, so listeners receive the server's
            // parameter container as built so far. Components are requested only after listeners
            // know of the server.
            PublishEventOnRootServerAdded(newServer);

            if (newServer.ConnectionState == ConnectionState.LoggedIn)
            {
                GetComponetsOfServer(newServer);
            }

            StartRefreshServer(newServer); // Base server refresh data on current server status

        }

        /// <summary>
        /// Add base server
        /// </summary>
        /// <param name="newServerSettings"></param>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddRootServer(ServerSettings newServerSettings, CancellationToken token,
            bool fromFile = false, bool saveCredentials = true)
        {
            // Stays OK except when a server loaded from file fails identification. It is returned
            // alongside the result data and also gates the device-version refresh at the end.
            PQZStatus resultStatus = PQZStatus.OK;
            IdentifyRequest identifyReq = new IdentifyRequest(Guid.NewGuid());

            ConfigurationParameterAndValueContainer newServerConfigurations = null;
            var hostNameResult = await ResolveHostNameAsync(newServerSettings.URL);
            // Cancellation is checked after each awaited step up to the license request and
            // returns REQUEST_CANCELLED before anything is added. Once the server is in the
            // container, the token is no longer checked.
            if (token.IsCancellationRequested)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.REQUEST_CANCELLED);
            }

            // With no resolved host name, duplicates are detected by URL. Otherwise the lowered
            // host name is looked up in GetUsedHostNames, so two URLs that resolve to the same
            // host are treated as the same server.
            if (string.IsNullOrEmpty(hostNameResult.Item1))
            {
                if (_serversContainer.IsRootServerWithURLExists(newServerSettings.URL))
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.SERVER_ALREADY_EXISTS);
            }
            else
            {
                if (GetUsedHostNames().Contains(hostNameResult.Item1.ToLower()))
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.SERVER_ALREADY_EXISTS);
            }

            FENROBEXResultStatusPair<IdentifyResponseObject> identifyResp = await _communicationService.IdentifyRequestAsync(identifyReq, newServerSettings.URL, null, !fromFile);
            if (token.IsCancellationRequested)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.REQUEST_CANCELLED);
            }

            if (identifyResp.ResponseStatus != PQZStatus.OK)
            {
                // An interactive add returns the identify failure and adds nothing. A server
                // loaded from file is still added, marked DirectAccessBlocked with HOST_REFUSED or
                // ServerNotFound with SERVER_OFFLINE, so it remains listed.
                if (!fromFile)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, identifyResp.ResponseStatus);
                else if (identifyResp.ResponseStatus == PQZStatus.HOST_REFUSED)
                {
                    newServerSettings.ConnectionState = ConnectionState.DirectAccessBlocked;
                    resultStatus = PQZStatus.HOST_REFUSED;
                }
                else
                {
                    newServerSettings.ConnectionState = ConnectionState.ServerNotFound;
                    resultStatus = PQZStatus.SERVER_OFFLINE;
                }
            }
            else
            {
                // The URL is replaced by the one in the identify response, and the URL duplicate
                // check is repeated against it.
                newServerSettings.ID = identifyResp.Response.Response.ServerGuid;
                newServerSettings.URL = identifyResp.Response.URL;
                if (_serversContainer.IsRootServerWithURLExists(newServerSettings.URL))
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.SERVER_ALREADY_EXISTS);
                }
                // Item1 is the session status and Item2 the session GUID.
                Tuple<PQZStatus, Guid> openSessionResult = await OpenSession(newServerSettings);
                if (!fromFile)
                {
                    // For an interactive add only these four statuses continue; any other status
                    // is returned and nothing is added. The || short-circuits, so IsPushServer is
                    // queried only when the application type is Client, and a false answer returns
                    // ENABLE_CONNECT_DIRECT_TO_PUSH_SERVER.
                    switch (openSessionResult.Item1)
                    {
                        case PQZStatus.OK:
                        case PQZStatus.USER_AUTHENTICATION_FAILED_USER_LOCKED:
                        case PQZStatus.PASSWORD_MUST_CHANGED:
                        case PQZStatus.NO_READ_ONLY_USERS_ALLOWED:
                            bool isAutoConnectToPushServer = FENROBEXClientGlobals.ApplicationType != FENROBEXApplicationType.Client || await IsPushServer(openSessionResult, newServerSettings);
                            if (!isAutoConnectToPushServer)
                            {
                                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ENABLE_CONNECT_DIRECT_TO_PUSH_SERVER);
                            }
                            break;
                        default:
                            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, openSessionResult.Item1);
                    }
                }

                // For a server loaded from file any session outcome is accepted; this only maps
                // the status to a connection state.
                UpdateServerSettings(ref newServerSettings, openSessionResult);
            }

            Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, string, string> licenseInfo = null;
            // The license is requested only when the session opened; otherwise licenseInfo stays
            // null when the server is added.
            if (newServerSettings.ConnectionState == ConnectionState.LoggedIn)
            {
                licenseInfo = await GetLicenseFromServer(newServerSettings.ID.Value, newServerSettings.URL, newServerSettings.SessionID);
            }

            if (token.IsCancellationRequested)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.REQUEST_CANCELLED);
            }

            // From here on the server is in the container, and the remaining steps run without
            // checking for cancellation.
            Server newServer = _serversContainer.AddRootServer(newServerSettings, newServerConfigurations, licenseInfo); // new root server has been added
            newServer.HostName = hostNameResult.Item1;
            newServer.IsRunningOnLocalMashine = hostNameResult.Item2;

            if (!IfrastructuresUtils.AddServerToFile(newServerSettings, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger, saveCredentials))
            {
                _logger.Log("DataService.AddRootServer: Failed to save FENROBEXClient configuration file: ", Category.Exception, Priority.Medium);
            }


            ConfigurationParameterAndValueContainer resultData =new ConfigurationParameterAndValueContainer();
            resultData.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_GUID, newServerSettings.ID.ToString());
            // The product version is known only when identification succeeded; a server loaded
            // from file may have been added without it.
            if (identifyResp.ResponseStatus == PQZStatus.OK)
                resultData.AddParamWithValue(StandardConfigurationEnum.STD_PRODUCT_VERSION, identifyResp.Response.Response.ProductVersion.ToString());

            if (newServer.ConnectionState == ConnectionState.LoggedIn)
            {
                await InitServerConfigurations(newServer, newServerSettings, false, false, false, true);
            }

            PublishEventOnRootServerAdded(newServer);

            if (newServer.ConnectionState == ConnectionState.LoggedIn)
            {
                GetComponetsOfServer(newServer);
            }

            StartRefreshServer(newServer); // Base server refresh data on current server status
            // Skipped only for file-loaded servers that failed identification. A failed login
            // still leaves resultStatus OK. The refresh runs on the thread pool and is not
            // awaited.
            if (resultStatus == PQZStatus.OK)
            {
                Task.Run(async () =>
                {
                    await RefreshDeviceVersion(newServer.GetServerCompositeKey());
                });
            }

            // The container always holds the server GUID, and holds the product version only when
            // identification succeeded.
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(resultData, resultStatus);
        }

        /// <summary>
        /// Sends one GetInstantConfigurationRecord for STD_IS_PUSH_SERVER using the session GUID in
        /// Item2 and returns the stored boolean. It returns false when the request fails, when the
        /// first record is not an InstantConfigurationRecord, or when the value is absent.
        /// </summary>
        private async Task<bool> IsPushServer(Tuple<PQZStatus, Guid> openSessionResult, ServerSettings newServerSettings)
        {
            const StandardConfigurationEnum confEnum = StandardConfigurationEnum.STD_IS_PUSH_SERVER;

            GetInstantConfigurationRecord confRecord = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(confEnum) });
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), openSessionResult.Item2);
            req.AddRecord(confRecord);

            var response = await _communicationService.RequestAsync(req, newServerSettings.URL, null, null, false, null);

            if (response.ResponseStatus == PQZStatus.OK)
            {
                // Index 0 is the only record the request carried.
                if (response.Response.GetRecord(0) is InstantConfigurationRecord res && res.Configuration.TryGetConfigurationValue(confEnum, out bool value))
                    return value;
            }

            return false;
        }

        public static async Task<bool> IsLocalIpAddress(string host)
        {
            try
            {
                System.Net.IPAddress[] hostIPs = await Dns.GetHostAddressesAsync(host);
                System.Net.IPAddress[] localIPs = await Dns.GetHostAddressesAsync(Dns.GetHostName());

                foreach (System.Net.IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // is local address
                    foreach (System.Net.IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns the DNS host name and whether it is local. The Uri is built outside the try, so
        /// a URL that does not parse throws to the caller instead of yielding the empty result. DNS
        /// failures are logged and return an empty name and false.
        /// </summary>
        private async Task<Tuple<string, bool>> ResolveHostNameAsync(string uRL)
        {
            var uri = new Uri(uRL);
            try
            {
                var result = await Dns.GetHostEntryAsync(uri.Host);
                bool isLocalHost = await IsLocalIpAddress(uri.Host);
                return new Tuple<string, bool>(result.HostName, isLocalHost);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return new Tuple<string, bool>(string.Empty, false);
        }
        /// <summary>
        /// Synchronous variant that returns only the host name; DNS errors are swallowed without
        /// logging and give an empty string.
        /// </summary>
        private string ResolveHostName(string uRL)
        {
            var uri = new Uri(uRL);
            try
            {
                var result = Dns.GetHostEntry(uri.Host);
                return result.HostName;
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }

        /// <summary>
        /// Update Server settings after successful/unsuccessfull session opened
        /// </summary>
        /// <param name="newServerSettings"></param>
        /// <param name="openSessionResult"></param>
        private void UpdateServerSettings(ref ServerSettings newServerSettings, Tuple<PQZStatus, Guid> openSessionResult)
        {
            if (openSessionResult.Item1 == PQZStatus.OK)
            {
                newServerSettings.ConnectionState = ConnectionState.LoggedIn;
                newServerSettings.SessionID = openSessionResult.Item2;
                return;
            }

            switch (openSessionResult.Item1)
            {
                case PQZStatus.USER_AUTHENTICATION_FAILED_USER_LOCKED:
                case PQZStatus.USER_PASSWORD_DOES_NOT_MATCH:
                case PQZStatus.USER_AUTHENTICATION_FAILED:
                    newServerSettings.ConnectionState = ConnectionState.UserNotAuthinticated;
                    break;
                case PQZStatus.PASSWORD_MUST_CHANGED:
                    newServerSettings.ConnectionState = ConnectionState.PasswordMustChange;
                    break;
                case PQZStatus.PASSWORD_EXPIRED:
                    newServerSettings.ConnectionState = ConnectionState.PasswordExpired;
                    break;
                default:
                    newServerSettings.ConnectionState = ConnectionState.Error;
                    break;
            }
        }

        /// <summary>
        /// Publish event that root server has been added
        /// </summary>
        /// <param name="server"></param>
        private void PublishEventOnRootServerAdded(Server server)
        {
            // The event carries the server's composite key, connection state and parameter
            // container; the fourth argument is null.
            var args = new Infrastructers.Events.DataUpdatedEvent.ServerAddedEventArgs(server.GetServerCompositeKey(), server.ConnectionState, server.GetParameterAndValueContainer(), null);

            _eventAggregator.GetEvent<Infrastructers.Events.DataUpdatedEvent.ServerDataUpdatedEvent>().Publish(args); // Publish event to all listeners for the event
        }

        #endregion

        /// <summary>
        /// Needs two round trips. The first asks for SupportedComponentTypes, and any failure there
        /// returns silently with the icon cache untouched. The second asks for both icon kinds per
        /// type. With 3 reported types, the seven names below make 10, so records 0–9 ask for
        /// component icons and 10–19 for map icons. FillIconsCach matches responses back through
        /// the two index maps. Exceptions are logged.
        /// </summary>
        private async Task GetComponentIconsFromServer(Server newServer)
        {
            try
            {
                // Used first as the index of the single configuration record, then as the running
                // record index while the second request is built. It is still 0 when the loops
                // start.
                int recordID = 0;
                ConfigurationParameterBase supportedCompTypes = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SupportedComponentTypes);

                GetInstantConfigurationRecord supportedConfigurationRecord = new GetInstantConfigurationRecord(newServer.ID,
                        new List<ConfigurationParameterBase>() { supportedCompTypes });

                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), newServer.RootServer.SessionID);
                req.AddRecord(supportedConfigurationRecord);


                FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(req, newServer.URL, null, null, false, null);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return;
                }

                if (!(response.Response.GetRecord(recordID) is InstantConfigurationRecord resultRecord))
                {
                    return;
                }

                if (resultRecord.Configuration == null || resultRecord.Configuration.Count == 0)
                {
                    return;
                }

                if (!resultRecord.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(supportedCompTypes, out ListValuesContainer<string> supportedComponentTypes))
                {
                    return;
                }

                Dictionary<int, string> recordIDUnitTypeMap = new Dictionary<int, string>();
                Dictionary<int, string> recordGeoIDUnitTypeMap = new Dictionary<int, string>();
                // Replaces the first request; the same session is reused.
                req = new FENROBEXRequest(Guid.NewGuid(), newServer.RootServer.SessionID);

                // The names are added to the list returned by the server. A type the server
                // already reports would be requested twice, under two indexes.
                supportedComponentTypes.Add(INVESTIGATE_UNIT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_COMTRADE_UNIT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_PQZIP_UNIT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_PQZ_UNIT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_PQZ_PURE_UNIT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_PQZ_SERVER_EXPORT_NAME);
                supportedComponentTypes.Add(INVESTIGATE_PQDIF_UNIT_NAME);

                foreach (string unitType in supportedComponentTypes)
                {
                    ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();
                    OperationRequestRecord unitTypeRecord = new OperationRequestRecord(newServer.ID, OperationType.GetIconPerComponent, cont);
                    // Component-icon records key the type by UnitIndicator, while map-icon records
                    // below use STD_UNIT_TYPE.
                    cont.AddParamWithValue(StandardConfigurationEnum.UnitIndicator, unitType);
                    recordIDUnitTypeMap[recordID] = unitType;
                    recordID++;

                    req.AddRecord(unitTypeRecord);
                }

                foreach (string unitType in supportedComponentTypes)
                {
                    ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();
                    OperationRequestRecord unitTypeRecord = new OperationRequestRecord(newServer.ID, OperationType.GetMapIconPerComponent, cont);
                    cont.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_TYPE, unitType);
                    recordGeoIDUnitTypeMap[recordID] = unitType;
                    recordID++;

                    req.AddRecord(unitTypeRecord);
                }

                response = await _communicationService.RequestAsync(req, newServer.URL, null, null, false, null);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return;
                }

                // The cache is cleared only after the second request succeeds, so a failed request
                // keeps the previous icons.
                newServer.ComponentIconCache.Clear();

                // The last argument is false for component icons and true for map icons.
                FillIconsCach(newServer, response, recordIDUnitTypeMap, false);
                FillIconsCach(newServer, response, recordGeoIDUnitTypeMap, true);
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

    }
}
