/*
 * Talks to a FENROBEX5 server in three ways: an identify GET, POSTs of binary-encoded requests,
 * and push-event uploads. Each turns transport failures into a PQZStatus paired with the result in
 * a Tuple. SendResponse does the raw binary round trip. SendResponseAsync wraps it on a worker
 * thread, retries once with the other of http/https on a protocol mismatch, counts repeated
 * connection failures, and runs HandleReconnection when the server reports an expired session.
 * HandleReconnection identifies again, opens a new session with stored credentials, stores the new
 * session id and resends the original request. The static fields are shared by all callers and all
 * threads.
 */
using Android.Runtime;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Network;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Communication
{
    public static class FENROBEXCommunicationUtils
    {
        /// <summary>
        /// Base service URL patterns in which {0} takes the host. The formatted result is the url
        /// argument that the /rpqz patterns below extend.
        /// </summary>
        public const string HTTP_URL_PATTERN = "http://{0}/FENROBEX5";
        public const string HTTPS_URL_PATTERN = "https://{0}/FENROBEX5";
        /// <summary>
        /// {0} here is the already formatted base service url. Identify is fetched with GET, and
        /// binary requests are POSTed to the bin path.
        /// </summary>
        const string IDENTIFY_URL_PATTERN = "{0}/rpqz/identify";
        const string REQUEST_BINARY_URL_PATTERN = "{0}/rpqz/bin";
        const string REQUEST_XML_URL_PATTERN = "{0}/rpqz/xml";
        /// <summary>
        /// The comparison below is strict, so the state changes on the ninth consecutive failure.
        /// After eight failures the counter is 8 and 8 &lt; 8 is false; the ninth makes it 9, 8
        /// &lt; 9 is true, NotConnected is set and the counter returns to 0.
        /// </summary>
        const short NUM_OF_REPEATED_CONNECTION_FAILS_TILL_CONNECTION_STATE_CHANGE = 8;
        private static object _reconnectionLock = new object();
        /// <summary>
        /// Consecutive connection-type failures seen by SendResponseAsync. It is reset by any OK
        /// status and by any failure that is not a connection, network, resolution or timeout
        /// status.
        /// </summary>
        private static short _numOfRepeatedConnectionFails = 0;
        /// <summary>
        /// True while one SendResponseAsync call is running HandleReconnection; other callers that
        /// hit an expired session meanwhile get ReconnectionInProgress instead.
        /// </summary>
        private static bool _isReconnecting = false;
        /// <summary>
        /// Written by IdentifyAsync. It is read in Identify's AggregateException handler and passed
        /// back to IdentifyAsync during reconnection, so the last identify call decides its value
        /// for all later callers.
        /// </summary>
        private static bool _isHttps = false;

        /// <summary>
        /// The static constructor runs once, before the first member of this class is used, so the
        /// protocol setting and certificate callback are in place before any request made here.
        /// </summary>
        static FENROBEXCommunicationUtils()
        {
            // ServicePointManager settings are process-wide. This OR of three protocol flags also
            // applies to connections made outside this class.
            ServicePointManager.SecurityProtocol = (SecurityProtocolType)(0xC0 | 0xC00 | 0x300);
            // The handler is appended to the process-wide validation delegate, so it takes part in
            // validating every TLS connection in the process.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }
        /// <summary>
        /// Builds a single-record ClientLogIn request carrying the credentials, the
        /// push-notification flag, the device's local URL and machine name, and the Android mobile
        /// client type.
        /// </summary>
        public static FENROBEXRequest CreateOpenSessionRequest(string user, string pswrd)
        {
            ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();

            operationConfigurationContainer.AddParamWithValue(ClientConfigurationParameters.PUSH_NOTIFICATIONS_SUPPORT, true);
            operationConfigurationContainer.AddParamWithValue(ClientConfigurationParameters.USER_NAME, user);
            operationConfigurationContainer.AddParamWithValue(ClientConfigurationParameters.PASSWORD, pswrd);
            operationConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.IsPasswordEncrypted, true);

            // Both values are read on each call, so every open-session request carries the
            // device's current local URL.
            string localUrl = NetworkUtils.GetLocalURL();
            string machineName = FENROBEXApplication.Instance.GetMachineName();

            operationConfigurationContainer.AddParamWithValue(GeneralConfigurationParameters.LOCAL_URL, localUrl);
            operationConfigurationContainer.AddParamWithValue(GeneralConfigurationParameters.MACHINE_NAME, machineName);
            // The client type is sent as a byte, so the enum value is narrowed before it is
            // stored.
            operationConfigurationContainer.AddParamWithValue(SessionConfigurationParameters.CLIENT_TYPE, (byte)SessionClientType.Mobile_ANDROID);

            OperationRequestRecord openSessionOperationRecord = new OperationRequestRecord(null, OperationType.ClientLogIn,
                operationConfigurationContainer);

            // Each call produces a request with a fresh Guid; the second identifier is Guid.Empty.
            FENROBEXRequest res = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            res.AddRecord(openSessionOperationRecord);

            return res;
        }
        /// <summary>
        /// Stores isHttps before running the blocking Identify on the thread pool, so the flag is
        /// already set when Identify's exception handlers read it.
        /// </summary>
        public static async Task<Tuple<IdentifyResponse, PQZStatus>> IdentifyAsync(string url, bool isHttps)
        {
            try
            {
                _isHttps = isHttps;

                var tupRes = await Task.Run(() =>
                {
                    return Identify(url);
                });

                return tupRes;
            }
            catch (WebException ex)
            {
                return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
            }
            catch (Exception ex)
            {
                return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.GENERAL_ERROR);
            }
        }
        /// <summary>
        /// Fetches the identify document synchronously and parses it as XML. It returns the parsed
        /// IdentifyResponse with OK, or null with a status derived from the HTTP result or the
        /// exception.
        /// </summary>
        public static Tuple<IdentifyResponse, PQZStatus> Identify(string url)
        {
            try
            {
                using (HttpClient client = ConnectionGateway.GetHttpClient(FENROBEXApplication.IDENTIFY_TIMEOUT))
                {
                    client.Timeout = FENROBEXApplication.IDENTIFY_TIMEOUT;

                    // Blocking on .Result wraps failures of the async call in an
                    // AggregateException, which is why that type gets its own handler below.
                    using (HttpResponseMessage response = client.GetAsync(string.Format(IDENTIFY_URL_PATTERN, url)).Result)
                    {
                        // A missing or non-2xx response is mapped to a PQZStatus by
                        // ConnectionGateway; no content is read in that case.
                        if (response == null || !response.IsSuccessStatusCode)
                        {
                            PQZStatus status = ConnectionGateway.FromHttpResponseToPQZStatus(response);

                            return new Tuple<IdentifyResponse, PQZStatus>(null, status);
                        }

                        using (HttpContent httpContent = response.Content)
                        {
                            string respStr = httpContent.ReadAsStringAsync().Result;
                            var resppons = PQZxmlReader.ReadIdentifyMessage(respStr);


                            // The parsed message is cast with 'as', so a message of another type
                            // yields a null response while the status is still OK.
                            return new Tuple<IdentifyResponse, PQZStatus>(resppons as IdentifyResponse, PQZStatus.OK);
                        }
                    }
                }
            }
            catch (WebException we)
            {
                string excM;
                // Maps the WebException status onto PQZStatus: Timeout gives TIME_OUT,
                // ConnectFailure gives NoNetworkAccess or FAILED_TO_CONNECT, NameResolutionFailure
                // gives NoNetworkAccess or CouldNotResolveIp, SecureChannelFailure gives
                // ServerUpToDateHttpsNotSupported, and anything else gives FAILED_TO_CONNECT.
                if (we.Status == WebExceptionStatus.Timeout)
                {
                    excM = "Timeout Message: " + we.Message + " Status: " + we.Status.ToString();
                    return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.TIME_OUT);
                }
                else if (we.Status == WebExceptionStatus.ConnectFailure)
                {
                    // A connect failure whose inner exception message mentions "Network" is
                    // reported as missing network access rather than an unreachable server.
                    if (we.InnerException.Message.Contains("Network"))
                    {
                        return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.NoNetworkAccess);
                    }
                    else
                    {
                        return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
                    }
                }
                else if (we.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    excM = "Timeout Message: " + we.Message + " Status: " + we.Status.ToString();

                    // A failed DNS lookup is blamed on the device only when it reports itself
                    // offline. Otherwise the host name is treated as unresolvable.
                    if (!FENROBEXApplication.IsOnline())
                    {
                        return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.NoNetworkAccess);
                    }
                    else
                    {
                        return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.CouldNotResolveIp);
                    }
                }
                else if (we.Status == WebExceptionStatus.SecureChannelFailure)
                {
                    return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.ServerUpToDateHttpsNotSupported);
                }
                else
                {
                    excM = "Fail Connect Message: " + we.Message + " Status: " + we.Status.ToString();

                    return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
                }
            }
            catch (AggregateException aggEx)
            {
                // Flatten unwraps nested AggregateExceptions. The first inner exception that
                // mentions SSL while plain http was requested is treated like a secure-channel
                // failure; otherwise the result is GENERAL_ERROR.
                foreach (var innerEx in aggEx.Flatten().InnerExceptions)
                {
                    if (innerEx.Message.Contains("SSL") && !_isHttps)
                    {
                        return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.ServerUpToDateHttpsNotSupported);
                    }
                }

                return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.GENERAL_ERROR);
            }
            catch (Exception ex)
            {
                return new Tuple<IdentifyResponse, PQZStatus>(null, PQZStatus.GENERAL_ERROR);
            }
        }
        /// <summary>
        /// Sends the request on a worker thread and then post-processes the status. It handles the
        /// protocol retry, the failure counter, promotion to Connected, reconnection on session
        /// expiry and wrong-credential handling. isFromRefresh is only forwarded to the credential
        /// handling.
        /// </summary>
        public static async Task<Tuple<FENROBEXResponse, PQZStatus>> SendResponseAsync(string url, FENROBEXRequest request, TimeSpan timeout, bool isFromRefresh = false)
        {
            try
            {
                var originalResToStatus = await Task.Run(() =>
                {
                    return SendResponse(url, request, timeout);
                });

                //check for wrong transfer protocol
                PQZStatus status;
                status = originalResToStatus.Item2;
                // A protocol mismatch triggers exactly one retry with the scheme flipped, and the
                // retry's result replaces the original one.
                if (status == PQZStatus.ServerUpToDateHttpsNotSupported)
                {
                    string tmpURL;
                    if (url.Contains("https"))
                        tmpURL = url.Replace("https", "http");
                    else
                        tmpURL = url.Replace("http", "https");

                    var reTryOriginalResToStatus = await Task.Run(() =>
                    {
                        return SendResponse(tmpURL, request, timeout);
                    });

                    originalResToStatus = reTryOriginalResToStatus;
                    status = originalResToStatus.Item2;

                    // The flipped url is saved as the service url and in preferences whenever the
                    // retry did not hit the same mismatch, even if it failed for another reason.
                    if (status != PQZStatus.ServerUpToDateHttpsNotSupported)
                    {
                        FENROBEXApplication.Instance.ServiceURL = tmpURL;
                        FENROBEXApplication.Instance.WritePreference("url", tmpURL);
                    }
                }

                if (status == PQZStatus.OK)
                {
                    // Any OK transport status ends a run of connection failures.
                    _numOfRepeatedConnectionFails = 0;

                    var response = originalResToStatus.Item1;
                    // A null response or one with no records is returned as-is with OK; only the
                    // first record is inspected.
                    if (response != null && 0 < response.RecordsCount)
                    {
                        var rec = response.GetRecord(0);
                        if (rec is ErrorRecord)
                        {
                            var errRec = rec as ErrorRecord;
                            var statusToHandle = errRec.Status;

                            // Automatic reconnection is attempted only while the app is not
                            // already NotConnected and has not been marked as failed due to wrong
                            // credentials.
                            if (statusToHandle == PQZStatus.SessionExpiredOrUnauthorized &&
                                FENROBEXApplication.Instance.ConnectionState != FENROBEXConnectionState.NotConnected
                                && FENROBEXApplication.Instance.ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
                            {
                                // The flag is checked and set here and cleared after the attempt,
                                // so overlapping expired-session replies on other calls return
                                // ReconnectionInProgress.
                                if (!_isReconnecting)
                                {
                                    var tupOriginalRes = originalResToStatus;

                                    _isReconnecting = true;
                                    var tup = tupOriginalRes;

                                    // Exceptions from HandleReconnection are swallowed, leaving
                                    // tup as the original expired-session response. This way the
                                    // flag below is always cleared before returning.
                                    try
                                    {
                                        tup = await Task.Run(() =>
                                        {
                                            return HandleReconnection(url, request, timeout, originalResToStatus, isFromRefresh);
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                    }

                                    _isReconnecting = false;

                                    return tup;
                                }
                                else
                                {
                                    //Fail To Reconnect Retry later
                                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ReconnectionInProgress);
                                }
                            }
                            else if (statusToHandle == PQZStatus.UserAuthenticationFailure || statusToHandle == PQZStatus.UserNameNotRegistered)
                            {
                                // Rejected credentials mark the stored connection state and may
                                // raise a login notification, but the server's response is still
                                // returned to the caller unchanged.
                                HandleWrongCradetials(isFromRefresh);

                                return originalResToStatus;
                            }
                            else
                            {
                                return originalResToStatus;
                            }
                        }
                        else
                        {
                            // A successful non-error reply is the signal that brings a
                            // NotConnected app back to Connected; other states are left as they
                            // are.
                            if (FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.NotConnected)
                            {
                                FENROBEXApplication.Instance.ConnectionState = FENROBEXConnectionState.Connected;
                            }

                            return originalResToStatus;
                        }
                    }
                    else
                    {

                        return originalResToStatus;
                    }
                }
                else
                {
                    // Only connection-type failures count toward the threshold. When it is
                    // exceeded the app is moved to NotConnected and counting starts again from
                    // zero.
                    if (status == PQZStatus.FAILED_TO_CONNECT || status == PQZStatus.NoNetworkAccess || status == PQZStatus.CouldNotResolveIp || status == PQZStatus.TIME_OUT)
                    {
                        _numOfRepeatedConnectionFails++;

                        if (NUM_OF_REPEATED_CONNECTION_FAILS_TILL_CONNECTION_STATE_CHANGE < _numOfRepeatedConnectionFails)
                        {
                            FENROBEXApplication.Instance.ConnectionState = FENROBEXConnectionState.NotConnected;
                            _numOfRepeatedConnectionFails = 0;
                        }

                        return originalResToStatus;
                    }
                    else
                    {
                        // Any other non-OK status shows the server was reachable, so the failure
                        // run is broken.
                        _numOfRepeatedConnectionFails = 0;

                        return originalResToStatus;
                    }
                }
            }
            catch (WebException ex)
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
            }
            catch (Exception ex)
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.GENERAL_ERROR);
            }
        }
        /// <summary>
        /// Re-establishes a session and replays the request. The app is marked NotConnected first,
        /// then the server is identified at the stored url and a session is opened with the stored
        /// user name and password. The new session id is recorded, and the original request is
        /// resent with that id.
        /// </summary>
        public static async Task<Tuple<FENROBEXResponse, PQZStatus>> HandleReconnection(string url, FENROBEXRequest request, TimeSpan timeout, Tuple<FENROBEXResponse, PQZStatus> originalResToStatus, bool isFromRefresh = false)
        {
            //Set State To Connection Lost But Continue...
            FENROBEXApplication.Instance.ConnectionState = FENROBEXConnectionState.NotConnected;

            // Preferences are read with an empty-string default, so absent entries come back as ""
            // rather than null.
            string uri = (string)FENROBEXApplication.Instance.GetPreferenceData("url", "");
            string userName = (string)FENROBEXApplication.Instance.GetPreferenceData("user", "");
            string password = (string)FENROBEXApplication.Instance.GetPreferenceData("password", "");

            // When the stored url is null, the original expired-session result is returned
            // unchanged. An empty string passes this check and goes on to IdentifyAsync.
            if (uri != null)
            {
                // This also rewrites _isHttps with its current value, and any non-OK identify
                // status ends the attempt with that status.
                var resIden = await IdentifyAsync(uri, _isHttps);

                if (resIden.Item2 != PQZStatus.OK)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, resIden.Item2);
                }
                else
                {
                    Guid sessionID = Guid.Empty;

                    var qReq = CreateOpenSessionRequest(userName, password);

                    // The open-session request goes to the url passed in, not the stored one, and
                    // uses the application's open-session timeout instead of the caller's.
                    var resPair = SendResponse(url, qReq, FENROBEXApplication.Instance.OPEN_SESSION_TIMEOUT);

                    if (resPair.Item2 != PQZStatus.OK)
                    {
                        //Apologies but no success...
                        return resPair;
                    }
                    else
                    {
                        var resposne = resPair.Item1;
                        var rec = resposne.GetRecord(0);
                        // An error record as the first record ends the attempt. Wrong credentials
                        // are handled first, and the error status is returned without a response.
                        if (rec is ErrorRecord)
                        {
                            var errRec = rec as ErrorRecord;
                            if (errRec.Status == PQZStatus.UserAuthenticationFailure || errRec.Status == PQZStatus.UserNameNotRegistered)
                            {
                                HandleWrongCradetials(isFromRefresh);
                            }

                            return new Tuple<FENROBEXResponse, PQZStatus>(null, errRec.Status);
                        }
                        else if (rec is OperationResponseRecord)
                        {
                            var operationResponseRecord = rec as OperationResponseRecord;
                            if (operationResponseRecord.Status == PQZStatus.OK)
                            {
                                // Any previous service session is closed without putting the
                                // service into idle, then cleared before the new id is assigned.
                                if (FENROBEXApplication.Instance.ServiceSessionID != null)
                                {
                                    await FENROBEXApplication.Instance.CloseSession(isSetServiceInIdle: false, oldSession: FENROBEXApplication.Instance.ServiceSessionID);
                                    FENROBEXApplication.Instance.ServiceSessionID = null;
                                }

                                string sessID = operationResponseRecord.OperationConfigurationResult.GetConfigurationValue<string>(GeneralConfigurationParameters.SERVICE_SESSION_ID);

                                // When the returned id does not parse, TryParse leaves sessionID
                                // as Guid.Empty, and that value is stored and sent with the
                                // replayed request.
                                Guid.TryParse(sessID, out sessionID);
                                FENROBEXApplication.Instance.ServiceSessionID = sessionID;

                                // Only a gateway of the ServiceConnectionGateway type has its
                                // session id updated here.
                                if (FENROBEXApplication.Instance.GeneralConnectionGateway is FENROBEX.Mobile.Helpers.Connection.ServiceConnectionGateway)
                                {
                                    FENROBEXApplication.Instance.GeneralConnectionGateway.SessionID = sessionID;
                                }

                                // The state was set to NotConnected at the start of this method,
                                // so Connected is written only if something changed the state
                                // since then, for example during CloseSession.
                                if (FENROBEXApplication.Instance.ConnectionState != FENROBEXConnectionState.NotConnected)
                                {
                                    FENROBEXApplication.Instance.ConnectionState = FENROBEXConnectionState.Connected;
                                    FENROBEXApplication.Instance.WritePreference("connectionState", FENROBEXConnectionState.Connected);
                                }

                                // The caller's request object is mutated so the replay, and any
                                // later reuse of the same object, carries the new session.
                                request.SessionID = sessionID;

                                return SendResponse(url, request, timeout);
                            }
                            else if (operationResponseRecord.Status == PQZStatus.UserAuthenticationFailure || operationResponseRecord.Status == PQZStatus.UserNameNotRegistered)
                            {
                                HandleWrongCradetials(isFromRefresh);

                                return resPair;
                            }
                            else
                            {
                                return resPair;
                            }
                        }
                        else
                        {
                            // A first record that is neither an error nor an operation response is
                            // reported as NotSupported.
                            return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.NotSupported);
                        }
                    }
                }
            }
            else
            {
                return originalResToStatus;
            }
        }
        /// <summary>
        /// Records the wrong-credential state only in preferences; the in-memory ConnectionState is
        /// not changed here. A login notification is added or updated when the application says
        /// push notifications are needed.
        /// </summary>
        private static void HandleWrongCradetials(bool isFromRefresh)
        {
            FENROBEXApplication.Instance.WritePreference("connectionState", FENROBEXConnectionState.FailedToConnectDueToWrongCradentials);

            if (FENROBEXApplication.Instance.IsNeedToPushNotification())
            {
                FENROBEXApplication.Instance.AddOrUpdateLoginNotification(1002);
            }
        }
        /// <summary>
        /// Performs one synchronous binary round trip. The request is serialized with
        /// PQZBinaryWriter, POSTed as octet-stream to the bin path, and the reply is parsed with
        /// PQZBinaryReader.
        /// </summary>
        public static Tuple<FENROBEXResponse, PQZStatus> SendResponse(string url, FENROBEXRequest request, TimeSpan timeout)
        {
            try
            {
                using (HttpClient client = ConnectionGateway.GetHttpClient(timeout))
                {
                    // Disabling Expect100Continue, a process-wide setting, makes the POST send its
                    // body immediately instead of first waiting for a 100-Continue reply.
                    ServicePointManager.Expect100Continue = false;

                    client.Timeout = timeout;

                    client.DefaultRequestHeaders.Accept.Clear();

                    string content = PQZxmlWriter.WriteMessage(request, true);

                    byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);

                    // The body is the binary encoding with an explicit octet-stream content type.
                    var binaryContent = new ByteArrayContent(reqBytes);
                    binaryContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");

                    using (HttpResponseMessage response = client.PostAsync(string.Format(REQUEST_BINARY_URL_PATTERN, url), binaryContent).Result)
                    {
                        if (response == null || !response.IsSuccessStatusCode)
                        {
                            PQZStatus status = ConnectionGateway.FromHttpResponseToPQZStatus(response);

                            return new Tuple<FENROBEXResponse, PQZStatus>(null, status);
                        }

                        byte[] responseBytes;
                        using (HttpContent httpContent = response.Content)
                        {
                            responseBytes = httpContent.ReadAsByteArrayAsync().Result;
                        }

                        // As in Identify, a reply that does not parse to a FENROBEXResponse yields
                        // a null response paired with OK, which SendResponseAsync tolerates
                        // through its null check.
                        return new Tuple<FENROBEXResponse, PQZStatus>(PQZBinaryReader.ReadMessage(responseBytes, null, false) as FENROBEXResponse, PQZStatus.OK);
                    }
                }
            }
            catch (WebException we)
            {
                string excM;
                // Uses the same status mapping as Identify, but an AggregateException from .Result
                // falls through to the general handler and becomes GENERAL_ERROR.
                if (we.Status == WebExceptionStatus.Timeout)
                {
                    excM = "Timeout Message: " + we.Message + " Status: " + we.Status.ToString();

                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.TIME_OUT);
                }
                else if (we.Status == WebExceptionStatus.ConnectFailure)
                {
                    if (we.InnerException.Message.Contains("Network"))
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.NoNetworkAccess);
                    }
                    else
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
                    }
                }
                else if (we.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    excM = "Timeout Message: " + we.Message + " Status: " + we.Status.ToString();

                    if (!FENROBEXApplication.IsOnline())
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.NoNetworkAccess);
                    }
                    else
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.CouldNotResolveIp);
                    }
                }
                else if (we.Status == WebExceptionStatus.SecureChannelFailure)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ServerUpToDateHttpsNotSupported);
                }
                else
                {
                    excM = "Fail Connect Message: " + we.Message + " Status: " + we.Status.ToString();

                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.FAILED_TO_CONNECT);
                }
            }
            catch (Exception ex)
            {
                string excM = "Message: " + ex.Message;

                return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.GENERAL_ERROR);
            }
        }
        /// <summary>
        /// Checks that the server answers the identify path within five seconds, then opens a
        /// session through SendResponseAsync. It returns the parsed session Guid with OK, or
        /// Guid.Empty with the failing status.
        /// </summary>
        public static async Task<Tuple<Guid, PQZStatus>> ConnectToFENROBEXServerAsync(string url, string user, string password, TimeSpan openSessionTimeout)
        {
            try
            {
                ServicePointManager.Expect100Continue = false;

                using (TimeoutSupportedWebClient client = new TimeoutSupportedWebClient())
                {
                    // after 5 seconds of no connection success need to return InvalidURI 
                    client.Timeout = TimeSpan.FromSeconds(5);

                    string sIdentifyResponse;

                    try
                    {
                        // The identify text is only used as a reachability check; its content is
                        // not parsed. Any failure here is reported as InvalidURI.
                        sIdentifyResponse = await (client.DownloadStringTaskAsync(string.Format(IDENTIFY_URL_PATTERN, url)));
                    }
                    catch (Exception ex)
                    {
                        return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.InvalidURI);
                    }

                    Guid guid = Guid.Empty;

                    FENROBEXRequest openRequest = CreateOpenSessionRequest(user, password);

                    // Going through SendResponseAsync means the protocol retry, the failure
                    // counter and the connection-state updates also apply to this login.
                    var resToStatus = await SendResponseAsync(url, openRequest, FENROBEXApplication.Instance.OPEN_SESSION_TIMEOUT, false);
                    var status = resToStatus.Item2;

                    if (status != PQZStatus.OK)
                    {
                        return new Tuple<Guid, PQZStatus>(Guid.Empty, status);
                    }
                    else
                    {
                        var resRec = resToStatus.Item1.GetRecord(0);
                        if (resRec is ErrorRecord)
                        {
                            ErrorRecord errRec = resRec as ErrorRecord;

                            return new Tuple<Guid, PQZStatus>(Guid.Empty, errRec.Status);
                        }
                        else
                        {
                            OperationResponseRecord operRec = resRec as OperationResponseRecord;
                            if (operRec == null)
                                return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.GENERAL_ERROR);

                            if (operRec.Status != PQZStatus.OK)
                            {
                                return new Tuple<Guid, PQZStatus>(Guid.Empty, operRec.Status);
                            }
                            else
                            {
                                string sessIdString;
                                // A missing session id, or one that is not a Guid, is
                                // GENERAL_ERROR; after a failed TryParse, guid is Guid.Empty.
                                if (operRec.OperationConfigurationResult.TryGetConfigurationValue(GeneralConfigurationParameters.SERVICE_SESSION_ID, out sessIdString))
                                {
                                    if (Guid.TryParse(sessIdString, out guid))
                                    {
                                        return new Tuple<Guid, PQZStatus>(guid, PQZStatus.OK);
                                    }
                                    else
                                    {
                                        return new Tuple<Guid, PQZStatus>(guid, PQZStatus.GENERAL_ERROR);
                                    }
                                }
                                else
                                {
                                    return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.GENERAL_ERROR);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {
                // Only a WebException that escapes the inner handlers reaches here. A timeout
                // becomes TIME_OUT and every other WebException becomes FAILED_TO_CONNECT.
                if (we.Status == WebExceptionStatus.Timeout)
                {
                    return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.TIME_OUT);
                }
                else
                {
                    return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.FAILED_TO_CONNECT);
                }
            }
            catch (Exception ex)
            {
                return new Tuple<Guid, PQZStatus>(Guid.Empty, PQZStatus.GENERAL_ERROR);
            }
        }
        /// <summary>
        /// Uploads a push request synchronously and interprets the first record of the reply. The
        /// returned status tells the caller how to continue the push loop.
        /// </summary>
        internal static Tuple<PushEventsRecord, PQZStatus> SendPushEvents(string uRL, FENROBEXRequest req, TimeSpan timeSpan, CancellationToken token)
        {
            ServicePointManager.Expect100Continue = false;
            FENROBEXResponse response = null;
            PQZStatus status = PQZStatus.OK;

            PushEventsRecord pushEvents = null;

            try
            {
                using (TimeoutSupportedWebClient wc = new TimeoutSupportedWebClient())
                {
                    wc.Timeout = timeSpan;

                    try
                    {
                        byte[] byteArrayReq = PQZBinaryWriter.WriteMessage(req);

                        if (token.IsCancellationRequested)
                        {
                            status = PQZStatus.ServiceCanceled;
                        }

                        wc.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
                        // UploadData blocks the calling thread until the server replies or the
                        // client's timeout expires.
                        byte[] responseBytes = wc.UploadData(string.Format(REQUEST_BINARY_URL_PATTERN, uRL), byteArrayReq);
                        response = PQZBinaryReader.ReadMessage(responseBytes, null) as FENROBEXResponse;

                        pushEvents = response.GetRecord(0) as PushEventsRecord;
                        // An OK push record maps its command to a status. CloseTrigger gives OK,
                        // RestartPush gives TIME_OUT, the commands listed in
                        // IsPushConnectionNeedToBeRestarted give PushIsRestarting, and any other
                        // command gives NotSupported.
                        if(pushEvents != null)
                        {
                            if (pushEvents.Status == PQZStatus.OK)
                            {
                                if (pushEvents.Command == PushEventCommand.CloseTrigger)
                                {
                                    return new Tuple<PushEventsRecord, PQZStatus>(pushEvents, PQZStatus.OK);
                                }
                                else if (pushEvents.Command == PushEventCommand.RestartPush)
                                {
                                    return new Tuple<PushEventsRecord, PQZStatus>(pushEvents, PQZStatus.TIME_OUT);
                                }
                                else if (IsPushConnectionNeedToBeRestarted(pushEvents))
                                {
                                    return new Tuple<PushEventsRecord, PQZStatus>(pushEvents, PQZStatus.PushIsRestarting);
                                }
                                else
                                {
                                    return new Tuple<PushEventsRecord, PQZStatus>(pushEvents, PQZStatus.NotSupported);
                                }

                            }
                            else
                            {
                                // A push record with a non-OK status is reported with that status
                                // and a null record.
                                return new Tuple<PushEventsRecord, PQZStatus>(null, pushEvents.Status);
                            }
                        }

                        // When the first record is not a push record, an error record's status is
                        // used; any other record type is NotSupported, and the returned record is
                        // null.
                        if (response.GetRecord(0) is ErrorRecord)
                        {
                            status = (response.GetRecord(0) as ErrorRecord).Status;
                        }
                        else
                        {
                            status = PQZStatus.NotSupported;
                        }
                    }
                    catch (WebException we)
                    {
                        // A timeout is reported as TIME_OUT; every other WebException becomes
                        // GENERAL_ERROR.
                        if (we.Status != WebExceptionStatus.Timeout)
                        {
                            status = PQZStatus.GENERAL_ERROR;
                        }
                        else
                        {
                            status = PQZStatus.TIME_OUT;
                        }
                    }
                    catch (Exception ex)
                    {
                        status = PQZStatus.GENERAL_ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                status = PQZStatus.GENERAL_ERROR;
            }

            return new Tuple<PushEventsRecord, PQZStatus>(pushEvents, status);
        }
        /// <summary>
        /// True for CloseFENROBEX, Sleep, SoundAlarm and WakeUp; SendPushEvents reports these as
        /// PushIsRestarting.
        /// </summary>
        private static bool IsPushConnectionNeedToBeRestarted(PushEventsRecord pushRec)
        {
            if (pushRec.Command == PushEventCommand.CloseFENROBEX ||
                pushRec.Command == PushEventCommand.Sleep ||
                pushRec.Command == PushEventCommand.SoundAlarm ||
                pushRec.Command == PushEventCommand.WakeUp)
            {
                return true;
            }

            return false;
        }
        private static bool ValidateRemoteCertificate(
                                        Object sender,
                                        System.Security.Cryptography.X509Certificates.X509Certificate cert,
                                        System.Security.Cryptography.X509Certificates.X509Chain chain,
                                        System.Net.Security.SslPolicyErrors error)
        {
            // A certificate is accepted only when the platform reports no SSL policy errors; name
            // mismatches and chain errors are rejected.
            return error == SslPolicyErrors.None;
        }
    }
}
