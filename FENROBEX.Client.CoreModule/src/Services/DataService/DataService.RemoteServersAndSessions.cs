/*
 * Keeps the client's tree of servers in step with the network and the local configuration file.
 * Init loads root servers from that file into _serversContainer, and StartService then starts a
 * refresh for each root. Adding a remote server sends the request through the root server's
 * session, refreshes the parent and then looks the new server up by the returned ID. Deleting a
 * server either logs out of a root and removes it from the file, or asks the parent to drop a
 * remote one. Both paths report their outcome as a PQZStatus and publish a ServerDataUpdatedEvent.
 * Session login, logout and a push-compatibility check use the same communication service.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.Network;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.Service;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    /// <summary>
    /// Service responsible for all data management, both local and network
    /// </summary>
    public partial class DataService : FENROBEXService, IDataService
    {
        #region Private Functions

        /// <summary>
        /// Walks every unit in unitsMap and uses its key as the record identifier in the response.
        /// Records that are missing, not OK or have an empty configuration result are skipped
        /// silently. A warning is logged only when such a record lacks the icon value or holds zero
        /// bytes. The flag chooses between the map-icon blob and the plain icon parameter, and the
        /// cache receives the same flag.
        /// </summary>
        private void FillIconsCach(Server newServer, FENROBEXResultStatusPair<FENROBEXResponse> response,
                                    Dictionary<int, string> unitsMap, bool isGeoMapIcon = false)
        {
            foreach (var item in unitsMap)
            {
                var res = response.Response.GetRecord(item.Key) as OperationResponseRecord;
                if (res != null &&
                    res.Status == PQZStatus.OK &&
                    res.OperationConfigurationResult != null &&
                    res.OperationConfigurationResult.Count > 0)
                {
                    var configMap = isGeoMapIcon ? StandardConfigurationEnum.UNIT_TYPE_MAP_ICON_BLOB : StandardConfigurationEnum.Icon;
                    var iconParam = StandardConfigurationMapping.Instance.GetParameterBase(configMap);
                    ListValuesContainer<byte> imageData;
                    if (res.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<byte>>(iconParam, out imageData))
                    {
                        if (imageData.Count > 0)
                        {
                            // The image bytes are copied out of the container into a fresh stream,
                            // which is rewound so the cache reads it from its first byte, and
                            // stored under the unit's string value.
                            var iconStream = new MemoryStream(imageData.ToArray());
                            iconStream.Position = 0;
                            newServer.ComponentIconCache.AddIcon(item.Value, iconStream, isGeoMapIcon);
                        }
                        else
                            _logger.Log("Fail to load icon " + item.Value, Category.Warn, Priority.Medium);

                    }
                    else
                        _logger.Log("Fail to load icon " + item.Value, Category.Warn, Priority.Medium);
                }
            }
        }

        private void PublishEventOnServerAdded(ServerSettings newServerSettings, ConfigurationParameterAndValueContainer newServerConfigurations, ServerCompositeKey key)
        {
            ServerCompositeKey? parentServerKey = null;
            if (newServerSettings.ParentServerKey.HasValue)
            {
                parentServerKey = newServerSettings.ParentServerKey.Value;
            }
            // The parent key is passed on exactly as the settings hold it, so it stays null when
            // the settings have no parent.
            var args = new ServerAddedEventArgs(key, newServerSettings.ConnectionState,
                                                            newServerConfigurations, newServerSettings.ParentServerKey);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);

        }

        /// <summary>
        /// Performs a blocking request for the new server's initial configuration. The ref
        /// parameters let the caller see the updated connection state and the configuration
        /// container that replaces the one passed in. On a transport failure the container is left
        /// untouched and FAIL_TO_CONNECT is returned, whatever the underlying response status was.
        /// </summary>
        private PQZStatus GetServerInitialConfigurationAndConnectionState(ref ServerSettings newServerSettings,
                                                                             ref ConfigurationParameterAndValueContainer newServerConfigurations)
        {
            var status = PQZStatus.OK;

            // ======== OPEN SESSION ========
            var serverRequest = DataServiceUtils.BuildInitialConfigurationServerRequest(newServerSettings);
            var serverConfigurationResponse = _communicationService.Request(serverRequest, newServerSettings.URL);

            if (serverConfigurationResponse.ResponseStatus != PQZStatus.OK)
            {
                newServerSettings.ConnectionState = Infrastructers.Enums.ConnectionState.FailToConnect;
                status = PQZStatus.FAIL_TO_CONNECT;
            }
            else
            {
                // On success both the connection state and the configuration come from the
                // response. Item1 is the state and Item2 is the configuration container.
                var configuration = DataServiceUtils.GetConfigurationAndConnectionState(serverConfigurationResponse.Response);
                newServerSettings.ConnectionState = configuration.Item1;
                newServerConfigurations = configuration.Item2;

                string serverName;
                if (newServerConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.ServerName, out serverName))
                {
                    // Translate the server name.
                    var translatedName = TranslationManager.Instance.TranslateOrSetDefault(serverName, serverName);
                    // The translated name is added back under the same ServerName parameter. When
                    // no translation exists, the original name is used as the default.
                    newServerConfigurations.AddParamWithValue(StandardConfigurationEnum.ServerName, translatedName);
                }
            }
            return status;
        }

        /// <summary>
        /// Asks the root server to add a remote server, then builds the result from the returned
        /// status. When the status is OK or one of the two remote-system statuses, a refresh of the
        /// parent is requested first. The result then carries the new server's container if the
        /// parent lists it under the returned ID. If the parent lists no such server, the result
        /// carries an empty container. If the parent itself cannot be found, it carries the
        /// container from the response. Any exception, including a missing ParentServerKey, becomes
        /// ERROR_EXCEPTION.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddRemoteServer(ServerSettings newServerSettings)
        {
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.FailToConnectResult;
            try
            {
                var tup = await SendAddRemoteServerOperationRequest(newServerSettings);
                switch (tup.Item1)
                {
                    case PQZStatus.OK:
                    case PQZStatus.RemoteSystem_Unsupported_Push:
                    case PQZStatus.RemoteSystem_LowerThanRoot:
                        // ParentServerKey.Value is read without a check. A settings object without
                        // a parent throws here or earlier, and the catch below handles it.
                        InvokeServerRefresh(newServerSettings.ParentServerKey.Value);
                        var parentServer = GetServer(newServerSettings.ParentServerKey.Value);
                        if (parentServer != null)
                        {
                            var server = parentServer.GetDirectRemoteServerByServerID(tup.Item2);
                            if (server != null)
                            {
                                result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(server.GetParameterAndValueContainer(), tup.Item1);
                            }
                            else
                            {
                                result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(new ConfigurationParameterAndValueContainer(), tup.Item1);
                            }

                        }
                        else
                        {
                            // On a plain OK the send step returns a null configuration, so this
                            // result then carries null alongside the OK status.
                            result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(tup.Item3, tup.Item1);
                        }

                        break;

                    default:
                        {
                            // For every other status, the result holds the response's
                            // configuration, which is null for transport failures, error records
                            // and empty responses.
                            result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(tup.Item3, tup.Item1);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                result = FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.ERROR_EXCEPTION);
                UILoggerUtils.LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Logs in as a client and returns the status together with the new session ID. The request
        /// carries the credentials, with the password flagged as encrypted, plus the local URL,
        /// machine name and the PQSCLIENT object type. Only the first response record is read. An
        /// error record gives its status. An OK operation record gives its session ID. If that ID
        /// string does not parse, the result is OK with Guid.Empty.
        /// </summary>
        private async Task<Tuple<PQZStatus, Guid>> OpenSession(ServerSettings serverSettings)
        {
            PQZStatus resStatus = PQZStatus.OK;
            Guid sessionID = Guid.Empty;

            var requestData = new ConfigurationParameterAndValueContainer();
            requestData.AddParamWithValue(StandardConfigurationEnum.IsPasswordEncrypted, true);
            requestData.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, serverSettings.Credentials.UserName);
            requestData.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, serverSettings.Credentials.Password);


            string localURL = NetworkUtils.GetLocalURL();
            string machineName = System.Environment.MachineName;
            requestData.AddParamWithValue(StandardConfigurationEnum.FENROBEXClientURL, localURL);
            requestData.AddParamWithValue(StandardConfigurationEnum.FENROBEXClientName, machineName);
            requestData.AddParamWithValue(StandardConfigurationEnum.ObjectType, ((byte)FENROBEXObjectType.PQSCLIENT));


            OperationRequestRecord opRecord = new OperationRequestRecord(null, OperationType.ClientLogIn, requestData);

            // No session exists yet, so the request goes out with an empty session ID.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(opRecord);

            var result =await _communicationService.RequestAsync(request, serverSettings.URL);
            if (result.ResponseStatus != PQZStatus.OK)
            {
                // Only a transport failure changes the settings' connection state. A rejected
                // login leaves the state as it was and returns the record's status.
                serverSettings.ConnectionState = Infrastructers.Enums.ConnectionState.FailToConnect;
                resStatus = result.ResponseStatus;
            }
            else
            {
                var record = result.Response.GetRecord(0);
                if (record is ErrorRecord)
                {
                    var errr = record as ErrorRecord;
                    resStatus = errr.Status;
                }
                else
                {
                    var res = result.Response.GetRecord(0) as OperationResponseRecord;

                    if (res != null && res.Status == PQZStatus.OK)
                    {
                        Guid.TryParse(res.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID), out sessionID);
                    }

                    else
                    {
                        resStatus = res.Status;
                    }
                }
            }
            return new Tuple<PQZStatus, Guid>(resStatus, sessionID);
        }

        /// <summary>
        /// Logs out of a root server's session without closing the session itself. An unknown key
        /// counts as nothing to close and returns OK. A server that is not LoggedIn returns
        /// ERROR_EXCEPTION without sending anything. The request uses the root's session ID, goes
        /// to serverKey.RootURL and waits at most ten seconds.
        /// </summary>
        private PQZStatus CloseSession(ServerCompositeKey serverKey)
        {
            var serverToCloseSession = _serversContainer.FindServer(serverKey);
            if (serverToCloseSession == null)
            {
                return PQZStatus.OK;
            }
            if (serverToCloseSession.ConnectionState != Infrastructers.Enums.ConnectionState.LoggedIn)
            {
                return PQZStatus.ERROR_EXCEPTION;
            }

            var opRecord = new ConfigurationParameterAndValueContainer();
            opRecord.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, serverToCloseSession.RootServer.SessionID.ToString());
            var op = new OperationRequestRecord(null, OperationType.LogoutWithoutClosingSession, opRecord);


            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), serverToCloseSession.RootServer.SessionID);
            request.AddRecord(op);

            var result = _communicationService.Request(request, serverKey.RootURL, TimeSpan.FromSeconds(10));
            var resStatus = IfrastructuresUtils.ParseOperationResponseToPQZStatus(result);
            // Only a confirmed logout moves the server to Disconnect and notifies listeners. On
            // any other status the server keeps its current state.
            if (resStatus == PQZStatus.OK)
            {
                // Close session OK.
                serverToCloseSession.ConnectionState = Infrastructers.Enums.ConnectionState.Disconnect;
                FireConnectionStateUpdated(serverToCloseSession.GetServerCompositeKey(), serverToCloseSession.ConnectionState);
            }
            return resStatus;
        }

        /// <summary>
        /// Resolves the root and the parent from the parent key and sends the add operation on the
        /// root's session, addressed to the parent's ID. The status starts as FAIL_TO_CONNECT,
        /// which is also the result when the transport fails or no records come back. Only the
        /// first record is examined.
        /// </summary>
        private async Task<Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>> SendAddRemoteServerOperationRequest(ServerSettings newServerSettings)
        {
            var rootServer = _serversContainer.FindRootServerOfRemoteServer(newServerSettings.ParentServerKey.Value);
            var parentServer = _serversContainer.FindServer(newServerSettings.ParentServerKey.Value);

            var newServerRequest = DataServiceUtils.BuildAddRemoteServerRequest(rootServer, parentServer.ID,
                                                                                  rootServer.RootServer.SessionID, newServerSettings.URL,
                                                                                  newServerSettings.Credentials.UserName,
                                                                                  newServerSettings.Credentials.Password);

            var newServerResult = await _communicationService.RequestAsync(newServerRequest, rootServer.URL, null, null, true, "Add server");

            var status = PQZStatus.FAIL_TO_CONNECT;
            Guid serverID = Guid.Empty;
            if (newServerResult.ResponseStatus == PQZStatus.OK)
            {
                var records = newServerResult.Response.GetRecords();
                if (records.Count > 0)
                {
                    var record = records[0];
                    if (record is ErrorRecord)
                    {
                        status = (record as ErrorRecord).Status;
                    }
                    else
                    {
                        // Every non-error first record first counts as OK. The checks below then
                        // narrow it, and a record that is not an operation response falls through
                        // to FAIL_TO_CONNECT.
                        status = PQZStatus.OK;

                        var res = records[0] as OperationResponseRecord;
                        if (res != null)
                        {
                            if (res.Status != PQZStatus.OK)
                                return new Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>(res.Status, serverID, res.OperationConfigurationResult);

                            // The operation was succesful so the configuration must contain the server ID.
                            if (res.OperationConfigurationResult.Count > 0)
                            {
                                var param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ServerID);
                                // The ID string is parsed with the Guid constructor, so a
                                // malformed value throws. AddRemoteServer catches that and reports
                                // ERROR_EXCEPTION.
                                serverID = new Guid(res.OperationConfigurationResult.GetConfigurationValue<string>(param));


                                // Both compatibility flags are optional, and an absent flag counts
                                // as compatible. For example, a result holding only ServerID and
                                // IsRootSupported=true returns OK with the ID.
                                // IsUpdateAvailable=false returns RemoteSystem_Unsupported_Push
                                // before the root flag is looked at.
                                param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsUpdateAvailable);
                                bool isCompatible;
                                if (res.OperationConfigurationResult.TryGetConfigurationValue<bool>(param, out isCompatible))
                                    if (!isCompatible)
                                    {
                                        // The remote server is not supporting push so can't be added
                                        return new Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>(PQZStatus.RemoteSystem_Unsupported_Push, serverID, res.OperationConfigurationResult);
                                    }

                                param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsRootSupported);
                                bool isRootCompatible;
                                if (res.OperationConfigurationResult.TryGetConfigurationValue<bool>(param, out isRootCompatible))
                                    if (!isRootCompatible)
                                    {
                                        // The remote server is not supporting root system
                                        return new Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>(PQZStatus.RemoteSystem_LowerThanRoot, serverID, res.OperationConfigurationResult);
                                    }

                            }
                        }
                        else
                        {
                            return new Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>(PQZStatus.FAIL_TO_CONNECT, serverID, null);
                        }
                    }
                }
            }
            // The plain success path returns a null configuration. Callers get the new server's
            // data from the refreshed parent instead.
            return new Tuple<PQZStatus, Guid, ConfigurationParameterAndValueContainer>(status, serverID, null);
        }

        /// <summary>
        /// Removes a server and reports the status of the network step. A key that is not found is
        /// logged at debug level and treated as OK. For a root, a failed logout is only logged and
        /// does not change the status. A root is also removed from the client configuration file. A
        /// remote server is instead removed by a request to its parent.
        /// </summary>
        public PQZStatus DeleteServer(ServerCompositeKey serverKey, bool closeSession = true)
        {
            PQZStatus status = PQZStatus.OK;

            var serverToRemove = _serversContainer.FindServer(serverKey);
            var parentServer = _serversContainer.FindParentServer(serverKey);

            if (serverToRemove == null)
            {
                _logger.Log("DataService.DeleteServer: Server with id " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return status;
            }

            try
            {
                if (serverToRemove.IsRoot)
                {
                    if (closeSession && CloseSession(serverToRemove.GetServerCompositeKey()) != PQZStatus.OK)
                    {
                        UILoggerUtils.LogError("Failed to close session");
                    }
                    if (!IfrastructuresUtils.RemoveServerFromFile(serverToRemove, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger))
                    {
                        _logger.Log("DataService.DeleteServer: Failed to save FENROBEXClient configuration file: ", Category.Exception, Priority.Medium);
                    }
                }
                else
                {
                    status = SendRemoveRemoteServerRequest(parentServer, serverToRemove);
                }

                // The local entry is deleted and its refresh token source is cancelled even when
                // the remote removal failed. The deleted event, however, is published only when
                // the status is OK.
                _serversContainer.DeleteServer(serverKey);

                CancellationTokenSource cts;
                if (_serverCancelationTokenSourceMap.TryGetValue(serverKey, out cts))
                {
                    cts.Cancel();
                }

                if (status == PQZStatus.OK)
                {
                    PublishEventOnServerDeleted(serverToRemove, parentServer);
                }
            }
            catch (Exception e)
            {
                // An exception thrown before the container step leaves the server in
                // _serversContainer, and the method returns ERROR_EXCEPTION.
                _logger.Log("DataService.DeleteServer: Failed to remove server " + e.Message, Category.Debug, Priority.Medium);
                status = PQZStatus.ERROR_EXCEPTION;
            }

            return status;
        }

        /// <summary>
        /// Root servers have no parent, so their event carries a null parent key. In both cases the
        /// event lists all component IDs of the removed server.
        /// </summary>
        private void PublishEventOnServerDeleted(Server serverToRemove, Server parentServer)
        {
            BaseDataUpdatedEventArgs args = null;
            ServerCompositeKey? parentServerCompositekey = null;
            if (parentServer == null)
            {
                args = new ServerRemovedEventArgs(serverToRemove.GetServerCompositeKey(), null,
                                                                    serverToRemove.GetAllComponentsIDs());
            }
            else
            {
                parentServerCompositekey = parentServer.GetServerCompositeKey();
                args = new ServerRemovedEventArgs(serverToRemove.GetServerCompositeKey(), parentServerCompositekey, serverToRemove.GetAllComponentsIDs());
            }
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
        }

        /// <summary>
        /// Asks the parent server to delete one remote server. The removed server's ID is sent as
        /// text under a NOT_SET parameter. The operation is addressed to the parent's ID and sent
        /// on the root's session to the root's URL. A transport failure returns the transport
        /// status. An empty record list leaves OK. An error record or operation response gives its
        /// own status. Any other record type throws InvalidDataException, which DeleteServer
        /// reports as ERROR_EXCEPTION.
        /// </summary>
        private PQZStatus SendRemoveRemoteServerRequest(Server parentServer, Server serverToRemove)
        {
            PQZStatus status = PQZStatus.OK;

            var requestData = new ConfigurationParameterAndValueContainer();
            var confPar = new StandardConfiguration(StandardConfigurationEnum.NOT_SET, Data.Configurations.Enums.FENROBEXType.Text);
            var value = new FENROBEXValue<string>(serverToRemove.ID.ToString(), Data.Configurations.Enums.FENROBEXType.Text);
            requestData.Add(confPar, value);

            var opRecord = new OperationRequestRecord(parentServer.ID, OperationType.DELETE_REMOTE_SERVERS, requestData);
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), serverToRemove.RootServer.SessionID);
            fenrobexRequest.AddRecord(opRecord);


            var result = _communicationService.Request(fenrobexRequest, serverToRemove.RootServer.URL, null, true, "Delete secondary server");
            if (result.ResponseStatus == PQZStatus.OK)
            {
                var records = result.Response.GetRecords();
                if (records.Count > 0)
                {
                    var record = records[0];
                    if (record is ErrorRecord)
                    {
                        status = (record as ErrorRecord).Status;
                    }
                    else if (record is OperationResponseRecord)
                    {
                        status = (record as OperationResponseRecord).Status;
                    }
                    else
                    {
                        throw new InvalidDataException("DataService.SendRemoveRemoteServerRequest Invalid record" + record.RecordType.ToString());
                    }
                }
            }
            else
            {
                status = result.ResponseStatus;
            }

            return status;
        }

        #endregion Private Functions

        #region Public Functions

        /// <summary>
        /// These lookups delegate to _serversContainer. GetServer returns null when no server
        /// matches the key, which the callers in this class check for.
        /// </summary>
        public Server GetServer(ServerCompositeKey serverKey)
        {
            return _serversContainer.FindServer(serverKey);
        }

        public Server GetLocalServer()
        {
            return _serversContainer.GetLocalServer();
        }

        public IEnumerable<ServerCompositeKey> GetAllRootServersCompositeKeys()
        {
            return _serversContainer.GetAllRootServersCompositeKeys();
        }

        public Server GetRootServerByURL(string serverURL)
        {
            return _serversContainer.GetRootServerByURL(serverURL);
        }

        public IEnumerable<Server> GetAllRootServers()
        {
            return _serversContainer.GetAllRootServers();
        }

        public void InitService()
        {
            Init();
        }

        /// <summary>
        /// Init must have filled the container first, because a refresh is started only for the
        /// root servers present at this point.
        /// </summary>
        public void StartService()
        {
            Start();
            foreach (var root in _serversContainer.GetAllRootServers())
            {
                StartRefreshServer(root);
            }
        }

        public void StopService()
        {
            Stop();
        }

        /// <summary>
        /// Decides whether a remote system can be added with push support, returning OK or the
        /// first status that rules it out. The product version must be at least major 1, and with
        /// major 1 the Build component must be at least 5. For example, 1.x.4 is rejected while
        /// 1.x.5 and 2.0.0 pass. The minor part is not checked. After that, a session is opened and
        /// the core configuration version is read with it.
        /// </summary>
        private async Task<PQZStatus> CheckCompatiblilityWithPush(ServerSettings newServerSettings)
        {
            var response = await _communicationService.IdentifyRequestAsync(new IdentifyRequest(Guid.NewGuid()), newServerSettings.URL);
            if (response.ResponseStatus != PQZStatus.OK)
            {
                return response.ResponseStatus;
            }

            if (response.Response.Response == null)
                return PQZStatus.INVALID_RESPONSE;

            if (response.Response.Response.ProductVersion.Major < 1)
                return PQZStatus.RemoteSystem_Push_Not_Supported;
            if(response.Response.Response.ProductVersion.Major == 1 && response.Response.Response.ProductVersion.Build < 5)
                return PQZStatus.RemoteSystem_Push_Not_Supported;
            var res = await OpenSession(newServerSettings);

            if (res.Item1 != PQZStatus.OK)
            {
                return res.Item1;
            }

            // The version query is sent on the session just opened, so it depends on the login
            // above having succeeded.
            var request = new FENROBEXRequest();
            request.SessionID = res.Item2;

            // Get  configuration version.
            var instantConfigurationRecord = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQZ_CORE_CONFIGURATION_VERSION) });
            request.AddRecord(instantConfigurationRecord);

            var confresult = await _communicationService.RequestAsync(request, newServerSettings.URL);
            if (confresult.ResponseStatus != PQZStatus.OK)
            {
                return confresult.ResponseStatus;
            }

            // If the first record is not an instant configuration, an error record's status is
            // returned. Any other record type counts as no push support.
            var insRes = confresult.Response.GetRecord(0) as InstantConfigurationRecord;
            if (insRes == null)
            {
                var err= confresult.Response.GetRecord(0) as ErrorRecord;
                if (err != null)
                    return err.Status;

                return PQZStatus.RemoteSystem_Push_Not_Supported;
            }

            string coreConfigurationVersion;
            if (insRes.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.PQZ_CORE_CONFIGURATION_VERSION, out coreConfigurationVersion))
            {
                // The core configuration version, as parsed by ParseUpdateVersion, must be at
                // least 4.1. For example, 4.0 is rejected and 4.1 passes. A missing version value
                // also means no push support.
                if (FENROBEX.Data.Common.Utils.ParseUpdateVersion(coreConfigurationVersion) >= new Version(4, 1))
                {
                    return PQZStatus.OK;
                }
            }

            return PQZStatus.RemoteSystem_Push_Not_Supported;
        }

        #endregion Public Functions

        /// <summary>
        /// Reads all server settings from xml file (if such file exists) and create a server out of the settings
        /// </summary>
        public override void Init()
        {
            // Each saved entry is added as a root server and announced before its HostName is
            // assigned. The inner server gets a random GUID string as its host name, while every
            // other URL is resolved to a name. A failure on one entry is logged, and loading
            // continues with the rest.
            IEnumerable<ServerSettings> serverSettingsObjs =
                IfrastructuresUtils.LoadServersDataFromFile(FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger);

            foreach (var serverSettings in serverSettingsObjs)
            {
                try
                {
                    Server newServer = _serversContainer.AddRootServer(serverSettings);
                    PublishEventOnRootServerAdded(newServer);
                    if (newServer.URL != FENROBEXClientGlobals.FENROBEXInnerServerURL)
                    {
                        string name = ResolveHostName(newServer.URL);
                        newServer.HostName = name;
                    } 
                    else
                    {
                        // for local server
                        newServer.HostName = Guid.NewGuid().ToString();
                    }

                }
                catch (Exception e)
                {
                    _logger.Log("DataService.DataServer: Failed to add server, URL: " + serverSettings.URL + e.Message, Category.Exception, Priority.Medium);
                }
            }
        }

        /// <summary>
        /// Searches the root servers in the order the container returns them and stops at the first
        /// that holds the component. Returns false when none does.
        /// </summary>
        public bool TryGetComponent(Guid ComponentKey, out Component component)
        {
            bool isFound = false;
            component = null;

            var allRootServers = _serversContainer.GetAllRootServers();
            foreach (var rootServer in allRootServers)
            {
                if (rootServer.TryGetComponent(ComponentKey, out component))
                {
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }
    }
}
