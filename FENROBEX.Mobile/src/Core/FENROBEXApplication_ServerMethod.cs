/*
 * Finds a reachable server, logs in to it, tears the connection down and clears the app's cached
 * data, and also supplies status texts and list-sorting helpers for the application object.
 * FindScadaServerSocket probes an address, adding ports 8080 and 8081 when none is given, and
 * returns the socket and URL that answered an identify request. ConnectToServer takes such a URL,
 * opens a new session, closes any previous one in the background, stores the session ID in
 * GeneralConnectionGateway, then loads components and events. CloseSession, ClosePushSession and
 * ClearAppMemory undo that state: they send close records to the server, reset the push session
 * IDs, and empty the shared collections, each under its own wait handle and reader-writer lock.
 * The sort helpers first wait on a caller-supplied AutoResetEvent, then order lists only when they
 * are not already in order.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.DateTimeFormat;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Security;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        #region Find Scada servers in Network.

        /// <summary>
        /// See if ServerIP is in format of {IP:port}. If Does than 1 attempt, else - 3 attempts so try 
        /// IP, IP:8080 and IP:8081.
        /// </summary>
        /// <returns>serverSocket and status.
        public async Task<Tuple<string, string, PQZStatus>> FindScadaServerSocket(string serverIP)
        {
            // Item1 is the URL that was tried, Item2 the identify status, and Item3 is true when
            // the caller should go on to the next port.
            Tuple<string, PQZStatus, bool> result;

            // Any colon is taken to mean an explicit port was given, so only that one address is
            // probed and only an OK status yields a socket and URL.
            if (serverIP.Contains(":"))
            {
                result = await TryIdentifyWithServerIP(serverIP, serverIP);

                if (result.Item2 == PQZStatus.OK)
                {
                    return new Tuple<string, string, PQZStatus>(serverIP, result.Item1, result.Item2);
                }
                else
                {
                    return new Tuple<string, string, PQZStatus>(null, null, result.Item2);
                }
            }

            // With no port given, the bare address is tried first. The search stops as soon as
            // TryIdentifyWithServerIP reports Item3 false. That happens for OK and also for
            // ServerToCommunicateWasNotFound, so in this overload a non-OK status can come back
            // together with a non-null socket.
            result = await TryIdentifyWithServerIP(serverIP, serverIP);

            // If success No more to do.
            if (!result.Item3)
            {
                return new Tuple<string, string, PQZStatus>(serverIP, result.Item1, result.Item2);
            }

            ////// Try to identify with "IP:8080".
            var fullServerIP = serverIP + ":8080";
            // Second probe: for serverIP "host" this tries "host:8080". The 8081 probe below
            // follows the same pattern.
            result = await TryIdentifyWithServerIP(serverIP, fullServerIP);

            // If success No more to do.
            if (!result.Item3)
            {
                return new Tuple<string, string, PQZStatus>(fullServerIP, result.Item1, result.Item2);
            }

            ////// Try to identify with "IP:8081".
            fullServerIP = serverIP + ":8081";
            result = await TryIdentifyWithServerIP(serverIP, fullServerIP);

            // If success No more to do.
            if (!result.Item3)
            {
                return new Tuple<string, string, PQZStatus>(fullServerIP, result.Item1, result.Item2);
            }

            // Reached only when all three probes asked to continue. The status returned is the one
            // from the last (8081) attempt.
            return new Tuple<string, string, PQZStatus>(null, null, result.Item2);
        }

        /// <summary>
        /// Tries plain HTTP first, and falls back to HTTPS only when the server reports that the
        /// regular connection is not valid. The serverIP parameter is not read here; only
        /// fullServerIP forms the URL.
        /// </summary>
        private async Task<Tuple<string, PQZStatus, bool>> TryIdentifyWithServerIP(string serverIP, string fullServerIP)
        {
            var fullServerUrl = string.Format(@"http://{0}/FENROBEX5", fullServerIP);

            var identifyResult = await FENROBEXCommunicationUtils.IdentifyAsync(fullServerUrl, false);

            // OK and ServerToCommunicateWasNotFound both end the caller's search (Item3 false).
            // Every other status, including a failed HTTPS retry, falls through to the final
            // return with Item3 true.
            switch (identifyResult.Item2)
            {
                //Case Success: return OK.
                case PQZStatus.OK:
                    return new Tuple<string, PQZStatus, bool>(fullServerUrl, identifyResult.Item2, false);

                //Case ServerToCommunicateWasNotFound: return resultStatus.
                case PQZStatus.ServerToCommunicateWasNotFound:
                    // When no server could be reached at all, trying more ports is skipped.
                    return new Tuple<string, PQZStatus, bool>(fullServerUrl, identifyResult.Item2, false);

                //Case RegularConnectionIsNotValid: try again with SSL.
                case PQZStatus.RegularConnectionIsNotValid:
                    // Same host and path over https, with the SSL flag set for the identify call.
                    // If this also fails, the https URL and its status are returned with Item3
                    // true.
                    fullServerUrl = string.Format(@"https://{0}/FENROBEX5", fullServerIP);
                    identifyResult = await FENROBEXCommunicationUtils.IdentifyAsync(fullServerUrl, true);

                    if (identifyResult.Item2 == PQZStatus.OK)
                    {
                        return new Tuple<string, PQZStatus, bool>(fullServerUrl, identifyResult.Item2, false);
                    }
                    break;
            }

            return new Tuple<string, PQZStatus, bool>(fullServerUrl, identifyResult.Item2, true);
        }

        /// <summary>
        /// Sends identify request to the server.
        /// If ServerIP is in format of {IP:port} than there will be 1 attempt Else 3 attempts. 
        /// Paramteres are URL and IP.
        /// </summary>
        /// <returns>serverSocket, full url and status.
        public async Task<Tuple<string, string, PQZStatus>> FindScadaServerSocket(string urlPattern, string serverIP)
        {
            // Works like the one-argument overload, but the URL comes from a caller-supplied
            // format pattern with {0} standing for the address, and identify goes through
            // GeneralConnectionGateway. Unlike the other overload, only an OK status stops the
            // search; every other status moves on to the next port.
            string serverUrl;
            Tuple<IdentifyResponse, PQZStatus> identifyResult;

            // With an explicit port there is exactly one attempt. On failure both the socket and
            // the URL are null.
            if (serverIP.Contains(":"))
            {
                serverUrl = string.Format(urlPattern, serverIP);
                identifyResult = await GeneralConnectionGateway.IdentifyAsync(serverUrl);

                if (identifyResult.Item2 == PQZStatus.OK)
                {
                    return new Tuple<string, string, PQZStatus>(serverIP, serverUrl, identifyResult.Item2);
                }
                else
                {
                    return new Tuple<string, string, PQZStatus>(null, null, identifyResult.Item2);
                }
            }

            serverUrl = string.Format(urlPattern, serverIP);
            identifyResult = await GeneralConnectionGateway.IdentifyAsync(serverUrl);

            if (identifyResult.Item2 == PQZStatus.OK)
            {
                return new Tuple<string, string, PQZStatus>(serverIP, serverUrl, identifyResult.Item2);
            }

            ////// Try to identify with "IP:8080".
            var fullServerIP = serverIP + ":8080";
            serverUrl = string.Format(urlPattern, fullServerIP);
            identifyResult = await GeneralConnectionGateway.IdentifyAsync(serverUrl);

            // In this case - Stop the search.
            if (identifyResult.Item2 == PQZStatus.OK)
            {
                return new Tuple<string, string, PQZStatus>(fullServerIP, serverUrl, identifyResult.Item2);
            }

            ////// Try to identify with "IP:8081".
            fullServerIP = serverIP + ":8081";
            serverUrl = string.Format(urlPattern, fullServerIP);
            identifyResult = await GeneralConnectionGateway.IdentifyAsync(serverUrl);

            // In this case - Stop the search.
            if (identifyResult.Item2 == PQZStatus.OK)
            {
                return new Tuple<string, string, PQZStatus>(fullServerIP, serverUrl, identifyResult.Item2);
            }

            // All three attempts failed. The status returned is the one from the 8081 attempt.
            return new Tuple<string, string, PQZStatus>(null, null, identifyResult.Item2);
        }
        #endregion

        #region Connect and disconnect methods.

        /// <summary>
        /// Logs in to the given URL and then loads components and events. Any exception thrown on
        /// the way is turned into CommunicationChannelError, so callers only ever see a status
        /// value.
        /// </summary>
        public async Task<PQZStatus> ConnectToServer(string user, string pswrd, string URL)
        {
            try
            {
                Uri myUri = null;

                // ServiceURL is stored before the URL is validated, and
                // OpenNewSessionAndCloseOldSession reads it to send the request. So even a URL
                // that later fails to parse replaces the previous ServiceURL.
                ServiceURL = URL;

                try
                {
                    // Used only as a format check. A string that Uri cannot parse makes the method
                    // return NoEnoughInformationIsAvailable without contacting the server.
                    myUri = new Uri(URL);
                }
                catch
                {
                    return PQZStatus.NoEnoughInformationIsAvailable;
                }

                // This ServicePointManager setting is process-wide. It stops HttpWebRequest-based
                // POSTs made later from sending an "Expect: 100-continue" header and waiting for
                // the interim response.
                System.Net.ServicePointManager.Expect100Continue = false;

                // A non-OK result, whether from the transport, an ErrorRecord or the operation
                // status, is returned as-is, and no session or connection state is changed.
                var resultOpenSession = await OpenNewSessionAndCloseOldSession(user, pswrd);

                if (resultOpenSession.Item1 != PQZStatus.OK)
                {
                    return resultOpenSession.Item1;
                }
                else
                {
                    // Connection state is only set here. The new session ID and URL are copied
                    // into GeneralConnectionGateway so that calls through it use this session, and
                    // the state is also written to the "connectionState" preference as an int.
                    ServiceSessionID = resultOpenSession.Item2;
                    GeneralConnectionGateway.SessionID = ServiceSessionID;
                    GeneralConnectionGateway.URL = ServiceURL;
                    ConnectionState = FENROBEXConnectionState.Connected;
                    WritePreference("connectionState", (int)ConnectionState);
                }

                // The final status of the connect comes from loading components and events. So a
                // successful login can still return a non-OK status if that load fails.
                var status = await LoadCompsAndEvents(false);
                return status;
            }
            catch (Exception)
            {
                return PQZStatus.CommunicationChannelError;
            }
        }

        /// <summary>
        /// Sends an open-session request with the credentials and reads the first record of the
        /// reply. An ErrorRecord or a non-OK OperationResponseRecord gives that status together
        /// with Guid.Empty. On success the session ID comes from the operation's configuration
        /// result.
        /// </summary>
        private async Task<Tuple<PQZStatus, Guid>> OpenNewSessionAndCloseOldSession(string userName, string password)
        {
            Guid? oldSession;
            var sessionID = Guid.Empty;

            var request = FENROBEXCommunicationUtils.CreateOpenSessionRequest(userName, password);

            var resultResponse = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, request, OPEN_SESSION_TIMEOUT, false);

            if (resultResponse.Item2 != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, Guid>(resultResponse.Item2, sessionID);
            }
            else
            {
                var response = resultResponse.Item1;
                // Only record 0 of the response is inspected.
                var record = response.GetRecord(0);

                if (record is ErrorRecord)
                {
                    var errorRecord = record as ErrorRecord;
                    return new Tuple<PQZStatus, Guid>(errorRecord.Status, sessionID);
                }
                else
                {
                    // Any record that is not an ErrorRecord is treated as an
                    // OperationResponseRecord.
                    var operationRecord = record as OperationResponseRecord;

                    if (operationRecord.Status != PQZStatus.OK)
                    {
                        return new Tuple<PQZStatus, Guid>(operationRecord.Status, sessionID);
                    }
                    else
                    {
                        var sessionString = operationRecord.OperationConfigurationResult.GetConfigurationValue<String>(SessionSettings.SessionID);
                        // If the session string does not parse as a Guid, TryParse sets sessionID
                        // to Guid.Empty, and the method still goes on to return OK.
                        Guid.TryParse(sessionString, out sessionID);
                    }

                    // Delete old Session.
                    if (ServiceSessionID != null)
                    {
                        // The old ID is copied into a local before the field is set to null. The
                        // background lambda captures that local, so it closes the old session and
                        // does not see the null.
                        oldSession = ServiceSessionID;
                        // Started without being awaited, so login does not wait for the old
                        // session to close. This CloseSession also sends close records for
                        // whatever push session IDs are set when it runs, and then sets those
                        // shared fields to null.
                        Task.Run(() => CloseSession(false, oldSession));
                        ServiceSessionID = null;
                    }

                    return new Tuple<PQZStatus, Guid>(PQZStatus.OK, sessionID);
                }
            }
        }
        #endregion

        #region Clear collection and close push session.

        /// <summary>
        /// Empties all cached components, server events, per-component events and real-time
        /// measurement data. Each collection group is cleared while holding its wait handle and
        /// then its write lock. Both are released in finally, the lock first and then the handle is
        /// re-signalled, so other threads using the same pair can continue. Any exception is
        /// swallowed, and IsDisconnecting is reset to false in every case.
        /// </summary>
        public void ClearAppMemory()
        {
            try
            {
                // WaitOne blocks until the handle is signalled, so the clear cannot interleave
                // with an update holding it. Set in the finally below signals it again.
                UpdateCompsWaitHandle.WaitOne();
                CompRWLock.EnterWriteLock();
                try
                {
                    Components.Clear();
                    CompToAddList.Clear();
                    CompIDToUpdateCompMap.Clear();
                    CompToRemoveSet.Clear();
                }
                finally
                {
                    CompRWLock.ExitWriteLock();
                    UpdateCompsWaitHandle.Set();
                }

                UpdateServerPQEventWaitHandle.WaitOne();
                ServerPQEventRWLock.EnterWriteLock();
                try
                {
                    ServerMobilePQEventsToShow.Clear();
                    ServerPQEventsToAddList.Clear();
                    ServerPQEventsToRemoveSet.Clear();
                    CompIDToMobilePQEventListMap.Clear();
                    CompIDToMobilePQEventIDMap.Clear();
                }
                finally
                {
                    ServerPQEventRWLock.ExitWriteLock();
                    UpdateServerPQEventWaitHandle.Set();
                }

                // Same wait-handle-then-write-lock pattern as the two groups above, here for the
                // server system-event collections.
                UpdateSerevrSystemEventWaitHandle.WaitOne();
                ServerSystemEventRWLock.EnterWriteLock();
                try
                {
                    ServerSystemEvents.Clear();
                    ServerSystemEventsToAddList.Clear();
                    ServerSystemEventsToRemoveSet.Clear();
                    CompIDToSystemEventListMap.Clear();
                    CompIDToMobileSystemEventIDMap.Clear();
                }
                finally
                {
                    ServerSystemEventRWLock.ExitWriteLock();
                    UpdateSerevrSystemEventWaitHandle.Set();
                }

                // Per-component PQ and system events are cleared by ClearCompMemory, which uses
                // its own handles and locks.
                ClearCompMemory();

                #region RealTime memory reset

                // Real-time collections are guarded by a plain monitor lock rather than a
                // reader-writer lock. MsrPrmBase is set to null outside that lock.
                lock (RealDataLock)
                {
                    MsrPrmCollectionRealTime.Clear();
                    MsrPrmValCollectionRealTime.Clear();
                }

                MsrPrmBase = null;

                #endregion
            }
            catch (Exception)
            {
            }

            // Runs even when clearing threw, so the disconnecting flag never stays set after this
            // call.
            IsDisconnecting = false;
        }

        /// <summary>
        /// Clears the per-component PQ-event and system-event caches. Each group is cleared under
        /// its wait handle and write lock, released in finally. Unlike ClearAppMemory, exceptions
        /// are not caught here.
        /// </summary>
        public void ClearCompMemory()
        {
            UpdateCompPQEventWaitHandle.WaitOne();
            CompPQEventRWLock.EnterWriteLock();
            try
            {
                _compPQEvents.Clear();
                CompPQEventsToAddList.Clear();
                CompPQEventsToRemoveSet.Clear();
            }
            finally
            {
                CompPQEventRWLock.ExitWriteLock();
                UpdateCompPQEventWaitHandle.Set();
            }

            UpdateCompSystemEventWaitHandle.WaitOne();
            CompSystemEventRWLock.EnterWriteLock();
            try
            {
                _compSystemEvents.Clear();
                CompSystemEventsToAddList.Clear();
                CompSystemEventsToRemoveSet.Clear();
            }
            finally
            {
                CompSystemEventRWLock.ExitWriteLock();
                UpdateCompSystemEventWaitHandle.Set();
            }
        }
        /// <summary>
        /// Sends a single request to the server that closes oldSession and every push session whose
        /// ID is set. When isSetServiceInIdle is true it then cancels TokenSource. With a null
        /// oldSession nothing is sent and the push IDs are left unchanged.
        /// </summary>
        public async Task CloseSession(bool isSetServiceInIdle, Guid? oldSession)
        {
            if (oldSession != null)
            {
                try
                {
                    // The close-session operation carries the session ID as a string configuration
                    // parameter.
                    var request = new ConfigurationParameterAndValueContainer();
                    request.AddParamWithValue<string>(SessionSettings.SessionID, oldSession.Value.ToString());
                    var opRecord = new OperationRequestRecord(null, OperationType.CLOSE_SESSION, request);

                    // The request is sent under the session being closed, not under the current
                    // ServiceSessionID.
                    var recordsContainer = new FENROBEXRequest(Guid.NewGuid(), oldSession.Value);
                    recordsContainer.AddRecord(opRecord);

                    //push close
                    if (PushMobilePQEventsSessionID != null)
                    {
                        // Each open push stream gets a CloseOperation record in the same request.
                        // The zeros are passed as the record's two numeric fields.
                        var record = new GetPushEventsRecord(null, 0, 0, (uint)PushMobilePQEventsSessionID, PushEventCommand.CloseOperation);
                        recordsContainer.AddRecord(record);
                    }

                    if (PushSystemEventsSessionID != null)
                    {
                        var record = new GetPushEventsRecord(null, 0, 0, (uint)PushSystemEventsSessionID, PushEventCommand.CloseOperation);
                        recordsContainer.AddRecord(record);
                    }

                    if (PushDeleteOrNewCompsSessionID != null)
                    {
                        var record = new GetPushEventsRecord(null, 0, 0, (uint)PushDeleteOrNewCompsSessionID, PushEventCommand.CloseOperation);
                        recordsContainer.AddRecord(record);
                    }

                    // The response is not inspected, and any exception is swallowed. The push IDs
                    // below are cleared whether or not the server received the close.
                    var resultResponse = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, recordsContainer, CLOSE_SESSION_TIMEOUT, false);
                }
                catch (Exception)
                {
                }

                PushMobilePQEventsSessionID = null;
                PushSystemEventsSessionID = null;
                PushDeleteOrNewCompsSessionID = null;
            }


            // Cancellation only happens when the caller asks for idle and a token source exists.
            // ConnectToServer's background close passes false, so it never cancels.
            if (isSetServiceInIdle && TokenSource != null)
            {
                TokenSource.Cancel();
            }
        }

        /// <summary>
        /// Closes one push stream, chosen by type, under the given service session, then clears
        /// that stream's ID field. The early returns cover a type whose ID is already null, so
        /// nothing is sent for it. The field is cleared even when serviceSession is null or sending
        /// fails.
        /// </summary>
        public async Task ClosePushSession(Guid? serviceSession, PushSessionTypeEnum pushSessionType)
        {
            if (serviceSession != null)
            {
                try
                {
                    var session = serviceSession.Value;

                    var recordsContainer = new FENROBEXRequest(Guid.NewGuid(), session);

                    var sessiondId = 0u;

                    // The record needs the server-side push ID as uint; the nullable field is cast
                    // only after the null check.
                    if (pushSessionType == PushSessionTypeEnum.AddOrDeleteCompPush)
                    {
                        if (PushDeleteOrNewCompsSessionID == null)
                        {
                            return;
                        }
                        else
                        {
                            sessiondId = (uint)PushDeleteOrNewCompsSessionID;
                        }
                    }
                    else if (pushSessionType == PushSessionTypeEnum.PQEventPush)
                    {
                        if (PushMobilePQEventsSessionID == null)
                        {
                            return;
                        }
                        else
                        {
                            sessiondId = (uint)PushMobilePQEventsSessionID;
                        }
                    }
                    else if (pushSessionType == PushSessionTypeEnum.SystemEventPush)
                    {
                        if (PushSystemEventsSessionID == null)
                        {
                            return;
                        }
                        else
                        {
                            sessiondId = (uint)PushSystemEventsSessionID;
                        }
                    }

                    // The request holds only this one CloseOperation record. Its response is
                    // ignored, and exceptions are swallowed.
                    var record = new GetPushEventsRecord(null, 0, 0, sessiondId, PushEventCommand.CloseOperation);
                    recordsContainer.AddRecord(record);

                    var resultResponse = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, recordsContainer, CLOSE_SESSION_TIMEOUT, false);
                }
                catch (Exception)
                {
                }
            }

            // Reached after a send attempt or when serviceSession is null, but not after an early
            // return. In that case the field was already null.
            if (pushSessionType == PushSessionTypeEnum.AddOrDeleteCompPush)
            {
                PushDeleteOrNewCompsSessionID = null;
            }
            else if (pushSessionType == PushSessionTypeEnum.PQEventPush)
            {
                PushMobilePQEventsSessionID = null;
            }
            else if (pushSessionType == PushSessionTypeEnum.SystemEventPush)
            {
                PushSystemEventsSessionID = null;
            }
        }

        /// <summary>
        /// Closes a push stream given only its numeric ID. The request is built without session
        /// IDs, and no push ID field is cleared. Exceptions from the send are not caught here, so
        /// they fault the returned Task.
        /// </summary>
        public async Task ClosePushSession(uint? sessionID)
        {
            if (sessionID != null)
            {
                var record = new GetPushEventsRecord(null, 0, 0, (uint)sessionID, PushEventCommand.CloseOperation);

                var recordsContainer = new FENROBEXRequest();
                recordsContainer.AddRecord(record);

                // A separate CLOSE_PUSH_SESSION_TIMEOUT is used here instead of the session-close
                // timeout. The response is not checked.
                var resultResponse = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, recordsContainer, CLOSE_PUSH_SESSION_TIMEOUT, false);
            }
        }

        #endregion

        #region IsLogin and SetDefaultUseHTTPS, SetDateTimeFormats

        /// <summary>
        /// Returns whether the has been connected to server without disconnect.
        /// </summary>
        public bool IsServiceLogin()
        {
            // Every state except the two logged-out or failed-credential states counts as logged
            // in.
            if ((ConnectionState != FENROBEXConnectionState.LogoutOrNotConnected) && (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Derives the unit type from the device's ProductType. IsUseSSL is set to true for the
        /// four listed unit types and false for all others, overwriting any value set before.
        /// </summary>
        public static void SetUseHttpsDefault(DeviceInfo deviceInfo)
        {
            var deviceType = DeviceInfo.GetUnitType(deviceInfo.ProductType);

            switch (deviceType)
            {
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PQ_Analyzer:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.iPAQ_6200:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.iPAQ_6300:
                case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.iPAQ_6400:
                    deviceInfo.IsUseSSL = true;
                    break;

                default:
                    deviceInfo.IsUseSSL = false;
                    break;
            }
        }

        /// <summary>
        /// Set app date and time formats to be same as in web app.
        /// </summary>
        public void SetDateTimeFormats()
        {
            // Must run first, because the cast below reads the TimeFormatProvider from
            // LocalizationSettings. The explicit cast throws InvalidCastException if that provider
            // is not a ManualDateTimeFormat.
            SetDateTimeFormatProvider();

            // Create a DateTime format without milli sec. 
            var manTimeProvider = (ManualDateTimeFormat)FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider;

            // Both date-time formats are requested with the same true flag, differing only in the
            // option. The results, together with the no-hours duration format, are stored in the
            // three app properties below.
            var timeWithoutMilli = manTimeProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateAndTime, true);
            var timeWithoutMicro = manTimeProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateAndTimeWithMilliSec, true);
            var durationWithoutHours = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetTimeSpanFormat(TimeSpanFormatOptionEnum.NoHours);

            TimeWithoutMilliSec = timeWithoutMilli;
            TimeWithoutMicroSec = timeWithoutMicro;
            DurationWithoutHours = durationWithoutHours;
        }

        /// <summary>
        /// Check if need to push notification.
        /// </summary>
        /// <returns></returns>
        public bool IsNeedToPushNotification()
        {
            // Notify only when push is enabled and the app is in the background. In the foreground
            // this method and IsServiceNeedToBeInactive both return false.
            if (IsPushOptionIsOn() && (!IsAppInForground()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if need to change the bool of IsServiceInIdle to true.
        /// </summary>
        /// <returns></returns>
        public bool IsServiceNeedToBeInactive()
        {
            // The complement case of IsNeedToPushNotification: push disabled and app in the
            // background.
            if ((!IsPushOptionIsOn()) && (!IsAppInForground()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the push notification option is on.
        /// </summary>
        public bool IsPushOptionIsOn()
        {
            // Defaults to true when the preference was never stored. The cast throws if the stored
            // value is not a bool.
            var preferencePush = (bool)GetPreferenceData("pushNotification", true);

            return preferencePush;
        }
        #endregion

        #region Get error description.

        /// <summary>
        /// Returns the description of error by StatusEnum.
        /// </summary>
        public string GetErrorDescription(PQZStatus status)
        {
            // Maps a status to user-facing text. The cases listed here override the enum's own
            // description, and every other status falls through to EnumHelper.Description.
            switch (status)
            {
                case PQZStatus.OK:
                case PQZStatus.CommandDelayRequested:
                case PQZStatus.NoContent:
                    // These statuses are not errors, so the empty string means there is nothing to
                    // show.
                    return String.Empty;
                    
                case PQZStatus.TimedOut:
                    return "Time out";
                                        
                case PQZStatus.ReconnectDueToCommTimeout:
                    return "Trying Reconnect To Server!";

                case PQZStatus.TopologyNotExist:
                    return "Topology not exist for feeder!";

                case PQZStatus.NominalValueNotExist:
                    return "Nominal not exist for feeder!";

                case PQZStatus.NoFeedersExist:
                    return "No feeder exists!";

                case PQZStatus.NoInformationToComplyRequest:
                    return "Select valid device type!";

                case PQZStatus.NoRecordsInRequestData:
                    return "Entered data in wrong format!";

                case PQZStatus.ServerToCommunicateWasNotFound:
                    return "No network connection!";

                case PQZStatus.CommunicationFailedDueToBlackListAddress:
                    // This status is shown with the description text of a different enum value,
                    // not its own.
                    return EnumHelper.Description(PQZStatus.IpAddressAlreadyBlockedTryAfter5Minutes);

                case PQZStatus.NotExceptedStateToFullfillCommand:
                    return "Conf not matching to device state!";

                case PQZStatus.EntityAlreadyDefined:
                    return "Device already exist in list";
            }

            return EnumHelper.Description(status);
        }
        #endregion

        #region Sort By Time.

        /// <summary>
        /// Waits for and consumes the AutoResetEvent signal, then sorts in place by VirtualName,
        /// descending. Nothing here signals the event again, so releasing it is left to the caller.
        /// </summary>
        public void SortComps(System.Collections.Generic.List<SolsaVel> compList, System.Threading.AutoResetEvent autoResetComp)
        {
            autoResetComp.WaitOne();
            compList.Sort(CompareComponentsByName);
        }

        /// <summary>
        /// Returns true only when the list was out of order and has now been sorted newest first.
        /// The event wait works as in SortComps.
        /// </summary>
        public bool SortEventByTimeIfNeeded(System.Collections.Generic.List<MobilePQEvent> eventList, System.Threading.AutoResetEvent autoResetEvent)
        {
            autoResetEvent.WaitOne();

            if (!IsAlreadySorted(eventList))
            {
                eventList.Sort(CompareEventsByTime);
                return true;
            }

            return false;
        }

        private bool IsAlreadySorted(System.Collections.Generic.List<MobilePQEvent> eventList)
        {
            // For an empty or one-element list, length is -1 or 0, so the loop is skipped and the
            // list counts as sorted.
            var length = (eventList.Count - 1);

            if (0 < length)
            {
                for (var i = 0; i < length; i++)
                {
                    // Checks newest-first order. For StartTimes 10:00, 09:00, 11:00 the pair
                    // (09:00, 11:00) fails, so the list is reported unsorted. Equal neighbours are
                    // accepted.
                    if (eventList[i].StartTime < eventList[i + 1].StartTime)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same as the MobilePQEvent overload, for system events. CompareEventsByTime takes
        /// EventBase, so it serves both list types.
        /// </summary>
        public bool SortEventByTimeIfNeeded(System.Collections.Generic.List<MobileSystemEvent> eventList, System.Threading.AutoResetEvent autoResetEvent)
        {
            autoResetEvent.WaitOne();

            if (!IsAlreadySorted(eventList))
            {
                eventList.Sort(CompareEventsByTime);
                return true;
            }

            return false;
        }

        private bool IsAlreadySorted(System.Collections.Generic.List<MobileSystemEvent> eventList)
        {
            var length = (eventList.Count - 1);

            if (0 < length)
            {
                for (var i = 0; i < length; i++)
                {
                    if (eventList[i].StartTime < eventList[i + 1].StartTime)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// If the return value is negative, it means object1 is being sorted BEFORE object2.
        /// If the return value is 0, then object1 is equal to object2.
        /// If the return value is positive, then object1 is being sorted AFTER object2.
        /// </summary>
        /// <param name="eventA"></param>
        /// <param name="eventB"></param>
        /// <returns></returns>
        private int CompareEventsByTime(EventBase eventA, EventBase eventB)
        {
            //Sort from a later date to an earlier date.
                       
            if (eventA.StartTime < eventB.StartTime)
            {
                // Returning 1 when A is earlier puts A after B, which orders newest first.
                // List.Sort is not stable, so events with equal StartTime may end up in any order.
                return 1;
            }
            else if (eventA.StartTime > eventB.StartTime)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Sort By Type

        /// <summary>
        /// Orders PQ events alphabetically by the description text of their Class, not by the
        /// enum's numeric value. It returns true only when a sort was done.
        /// </summary>
        public bool SortEventByTypeIfNeeded(System.Collections.Generic.List<MobilePQEvent> eventList, System.Threading.AutoResetEvent autoResetEvent)
        {
            autoResetEvent.WaitOne();

            if (!IsAlreadySortedByType(eventList))
            {
                eventList.Sort(CompareEventsByType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A pair counts as out of order only when CompareTo returns exactly 1 for the first
        /// description against the next. Equal descriptions are accepted.
        /// </summary>
        private bool IsAlreadySortedByType(System.Collections.Generic.List<MobilePQEvent> eventList)
        {
            var length = (eventList.Count - 1);

            if (0 < length)
            {
                for (var i = 0; i < length; i++)
                {
                    // Descriptions are looked up again for every pair on each check, and the same
                    // happens for each comparison made during the sort.
                    if (EnumHelper.Description(eventList[i].Class).CompareTo(EnumHelper.Description(eventList[i + 1].Class)) == 1)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Orders system events alphabetically by the severity word from GetSystemEventType. With
        /// the strings returned, the order is "Error", "Information", "None", "Warning".
        /// </summary>
        public bool SortEventByTypeIfNeeded(System.Collections.Generic.List<MobileSystemEvent> eventList, System.Threading.AutoResetEvent autoResetEvent)
        {
            autoResetEvent.WaitOne();

            if (!IsAlreadySortedByType(eventList))
            {
                eventList.Sort(CompareEventsByType);
                return true;
            }

            return false;
        }

        private bool IsAlreadySortedByType(System.Collections.Generic.List<MobileSystemEvent> eventList)
        {
            var length = (eventList.Count - 1);

            if (0 < length)
            {
                for (var i = 0; i < length; i++)
                {
                    // Same ascending check as for PQ events, applied to the severity words.
                    if (GetSystemEventType(eventList[i]).CompareTo(GetSystemEventType(eventList[i + 1])) == 1)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Groups a system event's numeric class into a severity word by number range. For example,
        /// 500 gives "Information", 21500 gives "Warning", the single value 30990 gives "Warning",
        /// 12500 gives "Error", and 5000 matches no range and gives "None".
        /// </summary>
        public string GetSystemEventType(SystemEvent systemEvent)
        {
            string SeverityStr;
            // The class is read as a ushort, so each range check compares 16-bit values.
            var scaleResultType = (ushort)systemEvent.Class;

            // Each severity has two bands. The 0–2999 and 20000–22999 groups are tested here
            // first, then the 10000–12999 and 25000–27999 groups below.
            if ((scaleResultType >= 0 && scaleResultType < 1000) ||
                (scaleResultType >= 20000 && scaleResultType < 21000))
            {
                SeverityStr = "Information";
            }
            else if ((scaleResultType >= 1000 && scaleResultType < 2000) ||
                    (scaleResultType >= 21000 && scaleResultType < 22000) ||
                    scaleResultType == 30990)
            {
                SeverityStr = "Warning";
            }
            else if ((scaleResultType >= 2000 && scaleResultType < 3000) ||
                    (scaleResultType >= 22000 && scaleResultType < 23000))
            {
                SeverityStr = "Error";
            }
            else if ((scaleResultType >= 10000 && scaleResultType < 10999) ||
                    (scaleResultType >= 25000 && scaleResultType < 26000))
            {
                SeverityStr = "Information";
            }
            else if ((scaleResultType >= 11000 && scaleResultType < 12000) ||
                    (scaleResultType >= 26000 && scaleResultType < 27000))
            {
                SeverityStr = "Warning";
            }
            else if ((scaleResultType >= 12000 && scaleResultType < 13000) ||
                    (scaleResultType >= 27000 && scaleResultType < 28000))
            {
                SeverityStr = "Error";
            }
            else
            {
                // Returned directly, bypassing SeverityStr, for any value outside every listed
                // range.
                return "None";
            }

            return SeverityStr;
        }

        /// <summary>
        /// Comparing Types by alphabetic order.
        /// If the return value is negative, it means object1 is being sorted BEFORE object2.
        /// If the return value is 0, then object1 is equal to object2.
        /// If the return value is positive, then object1 is being sorted AFTER object2.
        /// </summary>
        /// <param name="eventA"></param>
        /// <param name="eventB"></param>
        /// <returns></returns>
        private int CompareEventsByType(PQEvent eventA, PQEvent eventB)
        {
            // Plain string CompareTo, so the result depends on the current culture's ordering of
            // the description texts.
            return EnumHelper.Description(eventA.Class).CompareTo(EnumHelper.Description(eventB.Class));
        }

        private int CompareEventsByType(SystemEvent eventA, SystemEvent eventB)
        {
            // Compares the severity words, so all events of one severity group together, in the
            // order "Error", "Information", "None", "Warning".
            return GetSystemEventType(eventA).CompareTo(GetSystemEventType(eventB));
        }
        #endregion

        #region CompareComponentsByName, CompareEventsByTime, CompareEventsByType

        /// <summary>
        /// If the return value is negative, it means object1 is being sorted BEFORE object2.
        /// If the return value is 0, then object1 is equal to object2.
        /// If the return value is positive, then object1 is being sorted AFTER object2.
        /// </summary>
        /// <param name="compA"></param>
        /// <param name="compB"></param>
        /// <returns></returns>
        private int CompareComponentsByName(SolsaVel compA, SolsaVel compB)
        {
            // The operands are swapped, B compared with A, so names sort in descending order. For
            // "Alpha" and "Beta", "Beta".CompareTo("Alpha") is positive, so Alpha is placed after
            // Beta.
            return (compB.VirtualName.CompareTo(compA.VirtualName));
        }
        #endregion 

    }
}
