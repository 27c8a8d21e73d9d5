/*
 * Refreshes three kinds of per-server data (license details, tag maps and the user's authorized
 * operations) by sending requests through the communication service and writing the replies into
 * the Server object. Each refresh follows the same path: build a request, await the reply, check
 * the request state, the status and the first record, update the Server, then publish a Prism
 * event only when something changed. The periodic tag and authorized-operation handlers run over
 * all root servers in parallel. Each keeps a lock-guarded set of composite keys so that a server
 * still being refreshed is skipped. After a root server's tag reply is parsed, the refresh
 * cascades to that server's direct remote servers.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.License;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        #region License Refresh
        /// <summary>
        /// Handles a license reply whose request state is the Server that sent it. An error record
        /// clears the permissions. For the three license statuses it also clears
        /// LicenseExpiredDate, and it publishes ServerLicenseUpdatedEvent when the mapped state
        /// differs from the current one. An instant configuration record replaces all license
        /// fields and publishes only when the permissions or the maintenance date changed. Any
        /// other record type is ignored.
        /// </summary>
        private void OnRefreshLicenseArrivedCallback(FENROBEXResponse response, Guid requestID, object requestState, PQZStatus responseStatus)
        {
            var serverAsyncState = requestState as Server;
            // The Server travels as the request state; without it there is nowhere to store the
            // result, so the reply is dropped.
            if (serverAsyncState == null)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback:ServerAsyncState of response (request id " + response.ID.ToString() + ") is null");
                return;
            }
            if (responseStatus != PQZStatus.OK)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback:Request failed with status ");
                return;
            }

            if (response == null)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback:Response is null");
                return;
            }
            if (serverAsyncState == null)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback:ServerAsyncState of response (request id " + response.ID.ToString() + ") is null");
                return;
            }

            // Only record 0 is read below, so an empty reply leaves the server's license state as
            // it was.
            if (response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback:Empty record");
                return;
            }

            var record = response.GetRecord(0);
            if (record is ErrorRecord)
            {
                var errorRecord = (ErrorRecord)record;
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshLicenseArrivedCallback: Error record code = " + errorRecord.Status.ToString());
                //CR#2718,当遇到以下返回时要把licensePermission变成unknown
                serverAsyncState.SetLicensePermisions(null);

                // Other error statuses stop after the permission reset: LicenseExpiredDate stays
                // and no event is published.
                if (errorRecord.Status == PQZStatus.InvalidLicense ||
                    errorRecord.Status == PQZStatus.MaintenanceExpired ||
                    errorRecord.Status == PQZStatus.ServiceNumberExceedLicenseMax)
                {
                    //#2854 more specific handling for license errors. Otherwise if set the ConnectionState directly to invalid license,
                    // it will override the bad login credential state.
                    var conState = ConvertInvalidPQZStatusToLicenseState(errorRecord.Status);
                    // conState is used only for this comparison and is never assigned to the
                    // server; the event carries the current ConnectionState. For example, a server
                    // already in InvalidLicense that receives InvalidLicense again publishes
                    // nothing.
                    if (serverAsyncState.ConnectionState != conState)
                    {
                        var args = new ServerDataUpdatedEventArgs(serverAsyncState.GetServerCompositeKey(), serverAsyncState.ConnectionState, null);
                        UILoggerUtils.Log("Dataservice License changed" + serverAsyncState.GetVirtualName(), Data.Common.Log.LogLevel.Error);
                        _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Publish(args);
                    }

                    // Cleared whether or not the event was published above.
                    serverAsyncState.LicenseExpiredDate = null;
                    return;
                }
            }
            else if (record is InstantConfigurationRecord)
            {
                var configRecord = record as InstantConfigurationRecord;
                try
                {
                    // ParseLicenseAndExpiredDate catches its own exceptions and returns a default
                    // tuple, so this try mainly guards the Server setters and the event
                    // publication.
                    var licenseAndDate = ParseLicenseAndExpiredDate(configRecord);

                    // Item2 is the software expiry date; it is null when the configuration has no
                    // SOFTWARE_EXPIRED_DATE value.
                    serverAsyncState.LicenseExpiredDate = licenseAndDate.Item2;

                    // The license returned by SetLicensePermisions is compared with the parsed one
                    // in IsLicenseChanged to decide whether a change happened.
                    var newLicense = serverAsyncState.SetLicensePermisions(licenseAndDate.Item1);

                    var isLicenseChanged = DataServiceUtils.IsLicenseChanged(licenseAndDate.Item1, newLicense);
                    // The new maintenance date must be compared before it overwrites the stored
                    // one on the line below. Comparing null with null counts as equal; null
                    // against a date, or two different dates, counts as a change.
                    if (!licenseAndDate.Item4.Equals(serverAsyncState.LicenseMaintenanceExpiredDate))
                    {
                        isLicenseChanged = true;
                    }

                    // LicenseType, IssuedTo and LicenseID are updated, but a change in them alone
                    // does not publish the event.
                    serverAsyncState.LicenseType = licenseAndDate.Item3;
                    serverAsyncState.LicenseMaintenanceExpiredDate = licenseAndDate.Item4;
                    serverAsyncState.IssuedTo = licenseAndDate.Item5;
                    serverAsyncState.LicenseID = licenseAndDate.Item6;
                    if (isLicenseChanged)
                    {
                        UILoggerUtils.Log("Dataservice License refresh : license changed" + serverAsyncState.RootServer.URL, Data.Common.Log.LogLevel.Error);
                        // The event carries only the server key and connection state, so
                        // subscribers read the new license fields from the Server itself.
                        var args = new ServerDataUpdatedEventArgs(serverAsyncState.GetServerCompositeKey(), serverAsyncState.ConnectionState, null);
                        _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Publish(args);

                    }

                }
                catch (Exception e)
                {
                    // A failure partway through leaves any fields already assigned above in place.
                    UILoggerUtils.LogException(e);
                }
            }
        }

        /// <summary>
        /// Reads up to six optional values from one configuration record: license, software expiry,
        /// license type, maintenance expiry, issued-to and license ID, in that tuple order. A value
        /// that is missing keeps its initial default. Any exception returns a tuple of null dates
        /// and license, Invalid type and empty strings.
        /// </summary>
        private static Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, String, String> ParseLicenseAndExpiredDate(InstantConfigurationRecord confRecord)
        {
            try
            {
                FENROBEXServerLicense license = null;
                String licenseXML;
                PQZDateTime? expiredDate = null;
                PQZDateTime? maintenanceExpiredDate = null;
                var licenseType = FENROBEXLicenseType.Invalid;
                var issueTo = string.Empty;
                var licenseID = string.Empty;
                // TryGetConfigurationValue returning false leaves expiredDate null rather than
                // assigning a default date.
                if (confRecord.Configuration.TryGetConfigurationValue<PQZDateTime>
                        (StandardConfigurationEnum.SOFTWARE_EXPIRED_DATE, out PQZDateTime expireDate))
                {
                    expiredDate = expireDate;
                }

                // An empty or missing license string leaves the license null, which the callback
                // passes on to SetLicensePermisions.
                if (confRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.LICENSE_INFO,
                        out licenseXML) && !string.IsNullOrEmpty(licenseXML))
                {
                    // If the parsed file is not a FENROBEXLicenseFile, the "as" cast yields null and
                    // reading ServerLicense throws. The catch below then discards every value read
                    // so far, including the expiry date.
                    license = ((Data.License.LicenseXMLUtility.XMLToLicenseFile(licenseXML, Data.License.Enums.ProductType.FENROBEX) as FENROBEXLicenseFile).ServerLicense);
                }

                if (confRecord.Configuration.TryGetConfigurationValue<byte>(
                    StandardConfigurationEnum.STD_LICENSE_TYPE, out byte configurationLicenseType))
                {
                    // The raw byte is cast without a range check, so a value with no matching
                    // FENROBEXLicenseType member passes through unchanged.
                    licenseType = (FENROBEXLicenseType)configurationLicenseType;
                }


                // The maintenance expiry comes from its own key, separate from the software expiry
                // read first.
                if (confRecord.Configuration.TryGetConfigurationValue<PQZDateTime>(
                    StandardConfigurationEnum.STD_LICENSE_EXPIRED_DATE, out PQZDateTime configurationMaintenanceExpiredDate))
                {
                    maintenanceExpiredDate = configurationMaintenanceExpiredDate;
                }

                // The return value is ignored, and an out argument always overwrites its variable.
                // On a miss, issueTo and licenseID therefore hold whatever the method writes, not
                // necessarily the string.Empty set above.
                confRecord.Configuration.TryGetConfigurationValue<string>(
                    StandardConfigurationEnum.LICENSE_ISSUE_TO, out issueTo);

                confRecord.Configuration.TryGetConfigurationValue<string>(
                    StandardConfigurationEnum.STD_LICENSE_ID, out licenseID);

                return new Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, String, String>
                    (license, expiredDate, licenseType, maintenanceExpiredDate, issueTo, licenseID);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                // The fallback matches the initial defaults except the strings, which are reset to
                // empty here.
                var result = new Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, String, String>(null, null, FENROBEXLicenseType.Invalid, null, string.Empty, string.Empty);
                return result;
            }
        }

        /// <summary>
        /// Maps four error statuses to connection states of the same name; any other status throws
        /// NotSupportedException. The callback above passes only the three license statuses, so it
        /// never reaches the throw.
        /// </summary>
        private ConnectionState ConvertInvalidPQZStatusToLicenseState(PQZStatus pQZStatus)
        {
            switch (pQZStatus)
            {
                case PQZStatus.MaintenanceExpired:
                    return ConnectionState.MaintenanceExpired;
                case PQZStatus.InvalidLicense:
                    return ConnectionState.InvalidLicense;
                case PQZStatus.ServiceNumberExceedLicenseMax:
                    return ConnectionState.ServiceNumberExceedLicenseMax;
                case PQZStatus.SecurityStampCheckError:
                    return ConnectionState.SecurityStampCheckError;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Hands back the task from RefreshLicenseHandler so callers can await one server's license
        /// refresh.
        /// </summary>
        public System.Threading.Tasks.Task InvokeLicenseRefresh(Server s)
        {
            return this.RefreshLicenseHandler(s);
        }

        /// <summary>
        /// Queries the license directly at URL with the given session and returns the parsed tuple.
        /// It returns null when the reply is absent, has no records, or its first record is not a
        /// configuration record. Unlike the callback, it updates no Server and publishes nothing.
        /// </summary>
        private async Task<Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, String, String>> GetLicenseFromServer(Guid id, string URL, Guid sessionID)
        {
            Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, String, String> licenseAndExpiredDate = null;
            var getLicenseReq = DataServiceUtils.BuildGetLicenseRequest(id, sessionID);

            var result = await _communicationService.RequestAsync(getLicenseReq, URL);
            // ResponseStatus is not checked here; only the presence of a reply with at least one
            // record is.
            if (result.Response != null && result.Response.RecordsCount > 0)
            {
                var record = result.Response.GetRecords()[0];
                if (record is InstantConfigurationRecord)
                {
                    var configRecord = record as InstantConfigurationRecord;
                    licenseAndExpiredDate = ParseLicenseAndExpiredDate(configRecord);
                }
            }
            return licenseAndExpiredDate;
        }

        #endregion

        #region Tag Refresh
        /// <summary>
        /// Starts a tag map refresh for every root server that is LoggedIn. The lambda is async, so
        /// Parallel.ForEach hands each server off at its first await and can return before the
        /// requests finish. The key set is what stops a later pass from overlapping one still
        /// running.
        /// </summary>
        private void RefreshTagMapsHandler()
        {
            Parallel.ForEach(_serversContainer.GetAllRootServers(), async (server) =>
            {
                try
                {
                    var key = server.GetServerCompositeKey();
                    //Check if the connection is accessible (not in time-limit mode and other error mode)
                    if (server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        // A key already in _serversInTagRequest means an earlier refresh of this
                        // server is still running. The return exits only this server's lambda.
                        lock (_tagsLock)
                        {
                            if (_serversInTagRequest.Contains(key))
                            {
                                return;
                            }
                            _serversInTagRequest.Add(key);
                        }

                        //Wait until response arrives
                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": Start to send tag refresh " + DateTime.Now.ToString(), Data.Common.Log.LogLevel.Debug);

                        // SendRefreshTagsMapRequestAsync logs its own exceptions, so a failed
                        // request still reaches the key removal below. The await covers the root
                        // request and its parsing; the remote-server refreshes started by the
                        // callback can still be running afterwards.
                        await SendRefreshTagsMapRequestAsync(server);

                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": End to send tag refresh " + DateTime.Now.ToString(), Data.Common.Log.LogLevel.Debug);

                        // Removing the key lets the next pass pick this server up again.
                        lock (_tagsLock)
                        {
                            _serversInTagRequest.Remove(key);
                        }
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            });
        }

        /// <summary>
        /// Sends the tag request for one server and passes the reply on with the server as request
        /// state. Exceptions are logged and not rethrown.
        /// </summary>
        private async Task SendRefreshTagsMapRequestAsync(Server server)
        {
            try
            {
                var req = BuildRefreshTagRequest(server);
                var result = await _communicationService.RequestAsync(req, server.RootServer.URL);
                OnRefreshTagsMapArrivedCallback(result.Response, req.ID, server, result.ResponseStatus);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Builds a request with two records in a fixed order. Record 0 asks for the SERVER_TAGMAP
        /// configuration and record 1 asks for operation info of type All. ParseTagResponse depends
        /// on this order and reads the tag map from index 0 and the writable tags from index 1.
        /// </summary>
        private static FENROBEXRequest BuildRefreshTagRequest(Server server)
        {
            var list = new List<ConfigurationParameterBase>();
            list.Add(new StandardConfiguration(StandardConfigurationEnum.SERVER_TAGMAP, FENROBEXType.STRING));

            // A new request ID is made on each call. The session always comes from the root
            // server, while server.ID picks the target, so remote servers are reached through
            // their root's session.
            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            var record = new GetInstantConfigurationRecord(server.ID, list);
            request.AddRecord(record);

            var operationPara = new ConfigurationParameterAndValueContainer();
            operationPara.AddParamWithValue(StandardConfigurationEnum.OPERATION_GET_TAGMAP_INFO_TYPE, (byte)GetOperationInfoType.All);
            var operationrecord = new OperationRequestRecord(server.ID, OperationType.GetOperationInfo, operationPara);
            request.AddRecord(operationrecord);
            return request;
        }


        /// <summary>
        /// Validates the reply, parses this server's tags, then refreshes each direct remote server
        /// in turn. Those requests come back through this same callback, so the whole server tree
        /// is walked depth first. As an async void method it returns to its caller at the first
        /// await. A non-OK status is dropped without logging.
        /// </summary>
        private async void OnRefreshTagsMapArrivedCallback(FENROBEXResponse response, Guid requestID, object requestState, PQZStatus responseStatus)
        {
            var serverAsyncState = requestState as Server;
            if (response == null)
            {
                _logger.Log("response is null", Category.Debug, Priority.None);
                return;
            }
            if (serverAsyncState == null)
            {
                _logger.Log("ServerAsyncState of response (request id " + response.ID.ToString() + ") is null",
                    Category.Debug, Priority.None);
                return;
            }
            if (responseStatus != PQZStatus.OK)
            {
                return;
            }

            ParseTagResponse(response, serverAsyncState);
            // Each remote server is awaited before the next starts, so refreshes of siblings never
            // overlap.
            foreach (var remoteServer in serverAsyncState.GetDirectRemoteServers())
            {
                await SendRefreshTagsMapRequestAsync(remoteServer);
            }
        }

        /// <summary>
        /// Applies a tag reply to the server. An error in record 0 resets Tags to an empty TagMap,
        /// leaves WritableTags alone and publishes nothing. A configuration record replaces Tags,
        /// reads WritableTags from record 1 and publishes TagMapUpdatedEventArgs only when the diff
        /// is non-empty.
        /// </summary>
        private void ParseTagResponse(FENROBEXResponse response, Server server)
        {
            if (response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("Empty record");
                return;
            }

            var record = response.GetRecord(0);
            if (record is ErrorRecord)
            {
                var errorRecord = (ErrorRecord)record;
                server.Tags = new TagMap();
                UILoggerUtils.LogError("DataService.RefreshTagMap.OnRefreshTagsMapArrivedCallback: Error record code = " + errorRecord.Status.ToString());
                return;
            }
            try
            {
                if (record is InstantConfigurationRecord)
                {
                    var configRecord = record as InstantConfigurationRecord;
                    var tagParameter = new StandardConfiguration(StandardConfigurationEnum.SERVER_TAGMAP, FENROBEXType.STRING);
                    var tagValueString = configRecord.Configuration.GetConfigurationValue<String>(tagParameter);
                    bool tagChanged = false;
                    TagMapDiffData tagDiffData = null;
                    // A missing or empty tag string leaves Tags unchanged and tagChanged false,
                    // but the writable tags below are still processed.
                    if (!string.IsNullOrEmpty(tagValueString))
                    {
                        // The second argument is true for non-admin servers; the same flag is used
                        // when building WritableTags.
                        TagMap tagMap = new TagMap(tagValueString, !server.IsAdmin());
                        // The diff is taken against the old map before it is replaced. Swapping
                        // these two lines would compare the new map with itself and never report a
                        // change.
                        tagDiffData = server.Tags.GetChanges(tagMap);
                        server.Tags = tagMap;
                        if (tagDiffData != null && !tagDiffData.IsEmpty())
                        {
                            tagChanged = true;
                            UILoggerUtils.Log("DataService.RefreshTagMap.OnRefreshTagsMapArrivedCallback: Tags changed", Data.Common.Log.LogLevel.Info);
                        }
                    }

                    // Record 1 answers the GetOperationInfo record that BuildRefreshTagRequest
                    // adds; its SERVER_TAGMAP value is stored as WritableTags.
                    record = response.GetRecord(1);
                    if (record != null)
                    {
                        var operationInfoRecord = record as OperationResponseRecord;
                        if (operationInfoRecord != null && operationInfoRecord.Status == PQZStatus.OK)
                        {
                            String tagValueWritableString;
                            if (operationInfoRecord.OperationConfigurationResult.TryGetConfigurationValue<String>
                                    (StandardConfigurationEnum.SERVER_TAGMAP, out tagValueWritableString))
                            {
                                // This inner try keeps a bad writable tag string from skipping the
                                // event publication below.
                                try
                                {
                                    TagMap tagMap = new TagMap(tagValueWritableString, !server.IsAdmin());
                                    server.WritableTags = tagMap;
                                }
                                catch (Exception e)
                                {
                                    UILoggerUtils.LogException(e);
                                }
                            }
                        }
                    }
                    // Published after WritableTags is set, so subscribers see both maps updated.
                    // The event carries the diff and the parent server key.
                    if (tagChanged)
                    {
                        _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(new TagMapUpdatedEventArgs(server.GetServerCompositeKey(), server.ParentServerKey, tagDiffData));
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Blocking on-demand refresh of one server using the same two-record request. It parses
        /// only on an OK status, does not cascade to remote servers and ignores the in-progress key
        /// set. Exceptions are logged through the Prism logger by message only.
        /// </summary>
        public void InvokeTagRefresh(Server server)
        {
            try
            {
                var req = BuildRefreshTagRequest(server);
                var result = _communicationService.Request(req, server.RootServer.URL);
                if (result.ResponseStatus == PQZStatus.OK)
                {
                    ParseTagResponse(result.Response, server);
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Awaitable on-demand refresh that builds its request inline with only the configuration
        /// record. Unlike BuildRefreshTagRequest, it therefore asks for no operation info. Like the
        /// blocking version, it skips the key set and the remote-server cascade.
        /// </summary>
        public async System.Threading.Tasks.Task InvokeTagRefreshAsync(Server server)
        {
            try
            {
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                var list = new List<ConfigurationParameterBase>();
                list.Add(new StandardConfiguration(StandardConfigurationEnum.SERVER_TAGMAP, FENROBEXType.STRING));
                var record = new GetInstantConfigurationRecord(server.ID, list);
                request.AddRecord(record);
                var result = await _communicationService.RequestAsync(request, server.RootServer.URL);
                if (result.ResponseStatus == PQZStatus.OK)
                {
                    ParseTagResponse(result.Response, server);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
        #endregion

        #region UserAuthorizedOperation Refresh
        /// <summary>
        /// Same pattern as the tag handler, but with its own lock and key set, so a tag refresh and
        /// an authorized-operation refresh of the same server can run at once.
        /// </summary>
        private void RefreshUserAuthorizedOperationsHandler()
        {
            Parallel.ForEach(_serversContainer.GetAllRootServers(), async (server) =>
            {
                try
                {
                    var key = server.GetServerCompositeKey();
                    //Check if the connection is accessible (not in time-limit mode and other error mode)
                    if (server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        // A key already present means an earlier refresh of this server is
                        // unfinished, so this pass skips it.
                        lock (_userRefreshLock)
                        {
                            if (_serversInRefreshUserAuthorizedOperationsRequest.Contains(key))
                            {
                                return;
                            }
                            _serversInRefreshUserAuthorizedOperationsRequest.Add(key);
                        }

                        //Wait until response arrives
                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": Start to user refresh " + DateTime.Now.ToString(), Data.Common.Log.LogLevel.Debug);
                        // Exceptions inside the request are logged there, so the removal below
                        // still runs after a failed request.
                        await SendRefreshUserAuthorizedOperationsRequestAsync(server);

                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": End to user refresh " + DateTime.Now.ToString(), Data.Common.Log.LogLevel.Debug);
                        lock (_userRefreshLock)
                        {
                            _serversInRefreshUserAuthorizedOperationsRequest.Remove(key);
                        }
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            });
        }

        /// <summary>
        /// Sends the authorized-operations request for one server and passes the reply to the
        /// callback with the server as state. It is public, and direct calls bypass the in-progress
        /// key set.
        /// </summary>
        public async Task SendRefreshUserAuthorizedOperationsRequestAsync(Server server)
        {
            try
            {
                var unused = server.Credentials;
                // The request carries the server's ID, the root server's session and the server
                // version.
                var req = DataServiceUtils.BuildGetUserAuthorizedOperationRequest(server.ID, server.RootServer.SessionID, server.GetVersion());
                var result = await _communicationService.RequestAsync(req, server.RootServer.URL);
                OnRefreshUserAuthorizedOperationCallback(result.Response, req.ID, server, result.ResponseStatus);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Applies an authorized-operations reply. A missing request state or a non-OK status
        /// returns silently. An operation record updates the server and publishes
        /// UserAuthorizedOperationsUpdatedEvent when parameters changed. An error record clears the
        /// operations without an event, and any other record type is ignored.
        /// </summary>
        private void OnRefreshUserAuthorizedOperationCallback(FENROBEXResponse response, Guid requestID, object requestState, PQZStatus responseStatus)
        {
            var serverAsyncState = requestState as Server;
            if (serverAsyncState == null)
            {
                return;
            }
            if (responseStatus != PQZStatus.OK)
            {
                return;
            }

            if (response == null)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshUserAuthorizedOperationCallback:Response is null");
                return;
            }

            if (response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshUserAuthorizedOperationCallback:Empty record");
                return;
            }

            var record = response.GetRecord(0);

            if (record is OperationResponseRecord)
            {
                try
                {
                    // The operation result is copied into a new container, which is passed both to
                    // the setter and to the diff.
                    var derivedPara = new ConfigurationParameterAndValueContainer(((OperationResponseRecord)record).OperationConfigurationResult);
                    var updatedParameters = serverAsyncState.SetUserAuthorizedOperations(derivedPara);
                    // GetUpdatedParameters combines the new values with what
                    // SetUserAuthorizedOperations reports as updated. An empty result means no
                    // event.
                    var update = DataServiceUtils.GetUpdatedParameters(derivedPara, updatedParameters);
                    if (update.Count > 0)
                    {
                        _logger.Log("CoreModule.DataService.RefreshLicense.OnRefreshUserAuthorizedOperationCallback: User Authorized Operation changed", Category.Debug, Priority.None);
                        // Unlike the license event, these args carry the list of updated
                        // parameters for subscribers.
                        var args = new ServerDataUpdatedEventArgs(serverAsyncState.GetServerCompositeKey(), serverAsyncState.ConnectionState, update);
                        _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Publish(args);
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
            else if (record is ErrorRecord)
            {
                var errorRecord = (ErrorRecord)record;
                // The operations are cleared to null on an error record, and no event tells
                // subscribers about it.
                serverAsyncState.SetUserAuthorizedOperations(null);
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense.OnRefreshUserAuthorizedOperationCallback: Error record code = " + errorRecord.Status.ToString());
                return;
            }

        }
        #endregion
    }
}
