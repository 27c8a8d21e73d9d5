/*
 * Talks HTTP or HTTPS to an embedded PQZ gateway, building each endpoint URI from a host string
 * and a scheme flag and posting through the shared PQZGateway.HttpClient. The RequestDeviceAsync
 * overloads run the POST on the thread pool and pass the result to whichever callback delegate is
 * assigned. The internal RequestDevice variants instead block on a Polly retry policy and return
 * the reply through an out parameter plus an OperationStatus. Close uses the blocking path to send
 * a connection-status record and then clears all four callbacks. Identify is a standalone blocking
 * probe. Most request methods rewrite process-wide ServicePointManager settings before sending.
 */
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.Managers.Components;
using Polly;
using System;
using System.Data;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Net;

namespace FENROBEX.Server.EmbededGateway
{
    /// <summary>
    /// Each instance pairs a connection ID with a gateway host string and scheme flag, and the four
    /// public callback fields are the only way asynchronous results leave the object.
    /// </summary>
    public class GatewayConnection
    {
        private const string XML_URL_PATTERN_HTTP = "http://{0}/rpqz/xml";
        private const string BINARY_URL_PATTERN_HTTP = "http://{0}/rpqz/bin";
        internal const string KEEP_ALIVE_URL_PATTERN_HTTP = "http://{0}/rpqz/kalive";
        internal const string IDENTIFY_URL_PATTERN_HTTP = "http://{0}/rpqz/identify";

        private const string XML_URL_PATTERN_HTTPS = "https://{0}/rpqz/xml";
        private const string BINARY_URL_PATTERN_HTTPS = "https://{0}/rpqz/bin";
        internal const string KEEP_ALIVE_URL_PATTERN_HTTPS = "https://{0}/rpqz/kalive";
        internal const string IDENTIFY_URL_PATTERN_HTTPS = "https://{0}/rpqz/identify";

        /// <summary>
        /// Passed to WaitAndRetryAsync as the retry count, so a handled failure gets at most three
        /// attempts in total, with waits of rc * 2 seconds: 2 s after the first failure and 4 s
        /// after the second.
        /// </summary>
        private const int NUMBER_OF_TRY_IN_CASE_OF_KEEP_ALAIVE_FAILURE = 2;

        /// <summary>
        /// callback for binary call
        /// </summary>
        public Action<Guid, Guid, Byte[], IOperationStatus, Exception> BinaryCallback;
        /// <summary>
        /// callback for xml call
        /// </summary>
        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback;
        /// <summary>
        /// callback for Binary Burst 
        /// </summary>
        public Action<Guid, Byte[], IOperationStatus, Exception> BinaryBurstCallback;
        /// <summary>
        /// callback for Xml Burst
        /// </summary>
        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback;

        public GatewayConnection()
        {
        }
        public GatewayConnection(Guid connectionID, string mapping) : this()
        {
            ConnectionID = connectionID;
        }
        public Guid ConnectionID { get; set; }
        public Guid CompGuid { get; set; }
        public bool DownLinkRealTimeMode { get; set; }
        public string URL { get; set; }//Set after runtime. Belongs to gateway "Device HTTP url mapping"
        public bool IsEnableHttps { get; set; }
        public bool ValidateCertificate { get; set; }

        /// <summary>
        /// Started by component protocol to listen for DL messages
        /// </summary>
        public void StartToListen()
        {
            // Sends a single keep-alive POST and returns at once; any reply reaches
            // BinaryBurstCallback later, and this method issues no follow-up request itself.
            SendDownLinkRealTimeRequest();
        }
        /// <summary>
        /// Stop DL listening
        /// </summary>
        public void StopToListen()
        {
            // Only the flag is cleared; a keep-alive POST already started by StartToListen still
            // completes and still invokes BinaryBurstCallback if it is assigned.
            DownLinkRealTimeMode = false;
        }

        /// <summary>
        /// Common Interface that maps to all underlying PQZ Gateway protocols
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid requestID, Byte[] request)
        {
            try
            {
                Uri uri;
                // The callback is the only channel for the result, so without BinaryCallback
                // nothing is sent and an error status is returned instead.
                if (BinaryCallback != null)
                {
                    // Built before the task starts, so a URL that yields an invalid URI throws
                    // here synchronously and the outer catch turns it into an error status.
                    uri = SetupBinaryURI();

                    // Not awaited: the method returns success as soon as the task is queued, and
                    // every outcome of the POST, exceptions included, is reported only through
                    // BinaryCallback with this requestID.
                    Task.Run(async () =>
                    {
                        try
                        {
                            var response = await PQZGateway.HttpClient.PostAsync(uri, new ByteArrayContent(request));
                            if (response.IsSuccessStatusCode)
                            {
                                Byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                                // ?.Invoke reads the field when the reply arrives, so after Close
                                // has nulled the callbacks a request still in flight finishes
                                // without reporting anything.
                                BinaryCallback?.Invoke(ConnectionID, requestID, bytes, OperationStatus.SuccessfullStatus, null);
                            }
                            else
                            {
                                // A non-success reply passes a null body and the status code's
                                // enum name as description; a 404, for example, gives "NotFound".
                                BinaryCallback?.Invoke(ConnectionID, requestID, null, new OperationStatus(StatusCode.Error, response.StatusCode.ToString()), null);
                            }
                        }
                        catch (Exception e)
                        {
                            BinaryCallback?.Invoke(ConnectionID, requestID, null, new OperationStatus(StatusCode.Error, @"Response failed."), e);
                        }
                    });
                    return OperationStatus.SuccessfullStatus;
                }
                return new OperationStatus(StatusCode.Error, @"Callback is not assigned");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// Same fire-and-forget pattern as the byte overload, but the body goes as UTF-8 text/plain
        /// to the xml endpoint and XmlCallback receives the reply as a string.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid requestID, string request)
        {
            try
            {
                Uri uri;
                if (XmlCallback != null)
                {
                    uri = SetupXmlURI();
                    Task.Run(async () =>
                    {
                        try
                        {
                            var response = await PQZGateway.HttpClient.PostAsync(uri, new StringContent(request, Encoding.UTF8, @"text/plain"));
                            if (response.IsSuccessStatusCode)
                            {
                                string str = await response.Content.ReadAsStringAsync();
                                XmlCallback?.Invoke(ConnectionID, requestID, str, OperationStatus.SuccessfullStatus, null);
                            }
                            else
                            {
                                // A non-success reply hands the callback string.Empty, while the
                                // catch below hands it null, so callbacks must handle both.
                                XmlCallback?.Invoke(ConnectionID, requestID, string.Empty, new OperationStatus(StatusCode.Error, response.StatusCode.ToString()), null);
                            }
                        }
                        catch (Exception e)
                        {
                            XmlCallback?.Invoke(ConnectionID, requestID, null, new OperationStatus(StatusCode.Error, e.Message), e);
                        }
                    });
                    return OperationStatus.SuccessfullStatus;
                }
                // Unlike the byte overload, a missing XmlCallback yields an error status with an
                // empty description.
                return new OperationStatus(StatusCode.Error, @"");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Error, ex.Message);
            }
        }
        /// <summary>
        /// closes the Gateway connection request and clears the callbacks
        /// </summary>
        public IOperationStatus Close(GatewayConnectionTypeEnum gatewayConnectionType)
        {
            // Stays null for a connection type not listed in the switch: nothing is sent, the
            // callbacks are still cleared and null is returned.
            IOperationStatus request = null;
            var paramAndValue = new ConfigurationParameterAndValueContainer();
            // The request carries one record, a gateway-connection-status operation whose only
            // parameter is this connection's ID as a string.
            paramAndValue.AddParamWithValue(StandardConfigurationEnum.GATEWAY_CONNECTION_ID, ConnectionID.ToString());

            var rec = new OperationRequestRecord(null, OperationType.REQUEST_OPERATION_GATEWAY_CONNECTION_STATUS, paramAndValue);
            // A fresh request ID for each close; req.ID is what RequestDevice receives.
            var req = new FENROBEXRequest(Guid.NewGuid(), ConnectionID);
            req.AddRecord(rec);
            switch (gatewayConnectionType)
            {
                case GatewayConnectionTypeEnum.Binary:
                    Byte[] binaryResponse;
                    byte[] binaryRequest = PQZBinaryWriter.WriteMessage(req);
                    // Blocking send through the retry path; the response body is discarded and
                    // only the status is returned.
                    request = RequestDevice(req.ID, binaryRequest, out binaryResponse);
                    break;
                case GatewayConnectionTypeEnum.XML:
                    string xmlResponse;
                    string xmlMessage = PQZxmlWriter.WriteMessage(req, true);
                    request = RequestDevice(req.ID, xmlMessage, out xmlResponse);
                    break;
                // The XML form is encoded as UTF-8 bytes and posted to the binary endpoint through
                // the byte overload.
                case GatewayConnectionTypeEnum.XML_BINARY:
                    Byte[] xmlBinaryResponse;
                    string xmlMessage1 = PQZxmlWriter.WriteMessage(req, true);
                    Byte[] xmlRequest = Encoding.UTF8.GetBytes(xmlMessage1);
                    request = RequestDevice(req.ID, xmlRequest, out xmlBinaryResponse);
                    break;
                default:
                    break;
            }
            // Cleared only after the send returns; async calls still in flight then find null
            // fields and invoke nothing.
            BinaryCallback = null;
            XmlCallback = null;
            BinaryBurstCallback = null;
            XmlBurstCallback = null;
            return request;
        }

        private void SendDownLinkRealTimeRequest()
        {
            // IsEnableHttps and URL are read on every call, so changes to them take effect on the
            // next request.
            Uri uri = SetupKeepAliveURI();

            // ServicePointManager settings are process-wide, so these apply to every connection in
            // the process, not only this gateway; with Expect100Continue off, bodies are sent
            // without first waiting for a 100 Continue reply.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                   SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            Task.Run(async () =>
            {
                try
                {
                    // Posts an empty body to the keep-alive endpoint; whatever bytes the gateway
                    // answers with are handed to BinaryBurstCallback as a burst.
                    var response = await PQZGateway.HttpClient.PostAsync(uri, new ByteArrayContent(new byte[]{}));
                    if (response.IsSuccessStatusCode)
                    {
                        Byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                        BinaryBurstCallback?.Invoke(ConnectionID, bytes, OperationStatus.SuccessfullStatus, null);
                    }
                    else
                    {
                        // Non-success replies and exceptions report the same "Response failed."
                        // text; only the exception argument tells them apart.
                        BinaryBurstCallback?.Invoke(ConnectionID, null, new OperationStatus(StatusCode.Error, @"Response failed."), null);
                    }
                }
                catch (Exception e)
                {
                    BinaryBurstCallback?.Invoke(ConnectionID, null, new OperationStatus(StatusCode.Error, @"Response failed."), e);
                }
            });
           
            // Logged once the task is queued, before the POST has completed or perhaps even
            // started.
            Trace.TraceInformation("Send down link request to" + uri);
        }

        /// <summary>
        /// Any failure of the logger is swallowed here, so a logging error cannot propagate into
        /// the request paths that call it.
        /// </summary>
        private static void Log(string mesg, EventLogEntryType type)
        {
            try
            {
                SolsaVelsManager.Instance.WriteMessageLog(mesg, type);
            }
            catch
            {

            }
        }
        private static void LogDebug(string mesg)
        {
            try
            {
                // Debug text is written with the SuccessAudit entry type.
                Log(mesg, EventLogEntryType.SuccessAudit);
            }
            catch
            {

            }
        }
        private Uri SetupKeepAliveURI()
        {
            if (!IsEnableHttps)
                return new Uri(String.Format(KEEP_ALIVE_URL_PATTERN_HTTP, URL)); 
            return new Uri(String.Format(KEEP_ALIVE_URL_PATTERN_HTTPS, URL));
        }
        private Uri SetupBinaryURI()
        {
            if (!IsEnableHttps)
                return new Uri(String.Format(BINARY_URL_PATTERN_HTTP, URL));
            return new Uri(String.Format(BINARY_URL_PATTERN_HTTPS, URL));
        }
        private Uri SetupXmlURI()
        {
            if (!IsEnableHttps)
                return new Uri(String.Format(XML_URL_PATTERN_HTTP, URL));
            return new Uri(String.Format(XML_URL_PATTERN_HTTPS, URL));
        }

        /// <summary>
        /// Static probe that GETs the identify endpoint, blocking on .Result, and has PQZxmlReader
        /// parse the reply; the parse result is not kept, so success means only that the call and
        /// the parse completed without throwing.
        /// </summary>
        internal static IOperationStatus Identify(string url, bool isEnableHttps)
        {
            OperationStatus request = null;
            String URI = String.Empty;
            try
            {
                if (!isEnableHttps)
                {
                    URI = String.Format(IDENTIFY_URL_PATTERN_HTTP, url);
                }
                else
                {
                    URI = String.Format(IDENTIFY_URL_PATTERN_HTTPS, url);
                }

                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // .Result wraps failures in AggregateException, so an HttpClient error normally
                // arrives in the general catch with HttpRequestException as InnerException, not in
                // the WebException catch.
                var response = PQZGateway.HttpClient.GetAsync(URI).Result;
                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;
                    PQZxmlReader.ReadDeviceIdentifyResponseXML(str);
                    request = OperationStatus.SuccessfullStatus;
                }
                else
                {
                    request = new OperationStatus(StatusCode.Error, "Failed to connect");
                }
            }
            catch (WebException e)
            {
                // TrustFailure means the server certificate was rejected; it gets its own status
                // code so callers can tell certificate problems from other errors.
                if (e.Status == WebExceptionStatus.TrustFailure)
                {
                    request = new OperationStatus(StatusCode.SslCertificationError, e.Message);
                }
                else
                {
                    request = new OperationStatus(StatusCode.Error, e.Message);
                }
                LogDebug(e.ToString());
            }
            catch (Exception e)
            {
                // The usual chain is AggregateException, then HttpRequestException, then
                // WebException; over plain HTTP the inner exception's full text becomes the status
                // description.
                if (e.InnerException is HttpRequestException)
                {
                    if (!isEnableHttps)
                    {
                        if (e.InnerException != null)
                        {
                            request = new OperationStatus(StatusCode.Error, e.InnerException.ToString());
                            LogDebug(e.InnerException.ToString());
                        }
                        else
                        {
                            LogDebug(e.ToString());
                        }
                    }
                    else
                    {
                        // Over HTTPS a TrustFailure two levels down is not returned as a status
                        // but thrown as ErrorException carrying the URI, so callers of Identify
                        // must catch it.
                        var innerEx = ((e.InnerException as HttpRequestException).InnerException as WebException);
                        if (innerEx != null && innerEx.Status == WebExceptionStatus.TrustFailure)
                        {
                            throw new ErrorException(PQZStatus.SSL_CERTIFICATE_VALIDATION_ERROR, e.Message) { URI = URI };
                        }
                        request = new OperationStatus(StatusCode.Error, e.Message);
                        LogDebug(e.ToString());
                    }
                }
                else
                {
                    request = new OperationStatus(StatusCode.Error, e.Message);
                    LogDebug(e.ToString());
                }
            }
            return request;
        }

        /// <summary>
        /// Blocking binary request with retries: it builds the bin endpoint URI, posts the bytes
        /// through a Polly policy and waits on .Result; response is set only when an attempt gets a
        /// success HTTP status with a body.
        /// </summary>
        internal IOperationStatus RequestDevice(Guid requestID, byte[] request, out byte[] response, int returnCounter = 0)
        {
            string uri;
            OperationStatus status = OperationStatus.SuccessfullStatus;
            response = null;

            if (!IsEnableHttps)
            {
                uri = String.Format(BINARY_URL_PATTERN_HTTP, URL);
            }
            else
            {
                uri = String.Format(BINARY_URL_PATTERN_HTTPS, URL);
            }

            try
            {
                ServicePointManager.Expect100Continue = false;
                
                // Allows up to 100 concurrent connections per endpoint and drops idle connections
                // after 5000 ms, again for the whole process.
                ServicePointManager.DefaultConnectionLimit = 100;
                ServicePointManager.MaxServicePointIdleTime = 5000;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls| 
                                                       SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // Retried: a top-level HttpRequestException, or a WebException found as an inner
                // exception whose status is not TrustFailure; InvalidOperationException is listed,
                // but its predicate returns false, so it is never retried.
                var policyResult = Policy.Handle<HttpRequestException>().OrInner<WebException>(we => we.Status != WebExceptionStatus.TrustFailure)
                                         .OrInner<WebException>(e => e.Status == WebExceptionStatus.KeepAliveFailure)
                                        .Or<InvalidOperationException>(e =>
                                        {
                                            return false;
                                        })
                                        .WaitAndRetryAsync(NUMBER_OF_TRY_IN_CASE_OF_KEEP_ALAIVE_FAILURE, rc => TimeSpan.FromSeconds((double)rc * 2))
                                        .ExecuteAndCaptureAsync(async () =>
                                        {
                                            var result = await PQZGateway.HttpClient.PostAsync(uri, new ByteArrayContent(request));
                                            if (result.IsSuccessStatusCode)
                                                return await result.Content.ReadAsByteArrayAsync();
                                            // A non-success status throws nothing, so it ends the
                                            // policy with a Successful outcome and a null result
                                            // and is not retried.
                                            return null;
                                        }).Result;

                // Both checks are needed, because a Successful outcome with a null result means
                // the gateway answered with an error status.
                if (policyResult.Outcome == OutcomeType.Successful && policyResult.Result != null)
                {
                    response = policyResult.Result;
                }
                else
                {
                    // Only a WebException captured directly as the final exception is recognised;
                    // one wrapped inside HttpRequestException falls through to the next branch.
                    WebException webEx = policyResult.FinalException as WebException;
                    if (webEx != null && webEx.Status == WebExceptionStatus.TrustFailure)
                    {
                        status = new OperationStatus(StatusCode.SslCertificationError, "Certificate error");
                        LogDebug(webEx.ToString());
                    }
                    else if (Utils.IsNullOrEmpty(response) != false)
                    {
                        status = new OperationStatus(StatusCode.Error, "data is empty");
                        LogDebug(@"The response was empty");
                    }
                    else
                    {
                        status = new OperationStatus(StatusCode.Successful, "");   
                    }
                }
            }
            catch (Exception e)
            {
                status = new OperationStatus(StatusCode.Error, e.Message);
                LogDebug(e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Core Implementation
        /// </summary>
        internal IOperationStatus RequestDevice(Guid requestID, string request, out string response, int returnCounter = 0)
        {
            string uri;
            OperationStatus status = null;
            response = null;

            if (!IsEnableHttps)
            {
                uri = String.Format(XML_URL_PATTERN_HTTP, URL);
            }
            else
            {
                uri = String.Format(XML_URL_PATTERN_HTTPS, URL);
            }

            try
            {
                // ReusePort is set only in this variant and, like the other settings, applies
                // process-wide.
                ServicePointManager.ReusePort = true;
                ServicePointManager.Expect100Continue = false;

                ServicePointManager.DefaultConnectionLimit = 100;
                ServicePointManager.MaxServicePointIdleTime = 5000;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // Retries a top-level HttpRequestException or an inner WebException with
                // KeepAliveFailure; this variant has no TrustFailure exclusion and no certificate
                // status.
                var result =
                    Policy.Handle<HttpRequestException>()
                        .OrInner<WebException>(e => e.Status == WebExceptionStatus.KeepAliveFailure)
                        .Or<InvalidOperationException>(e =>
                        {
                            return false;
                        })
                        .WaitAndRetryAsync(NUMBER_OF_TRY_IN_CASE_OF_KEEP_ALAIVE_FAILURE, rc => TimeSpan.FromSeconds((double)rc * 2))
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            var resp = await PQZGateway.HttpClient.PostAsync(uri, new StringContent(request, Encoding.UTF8, "text/plain"));
                            if (resp.IsSuccessStatusCode)
                                return await resp.Content.ReadAsStringAsync();
                            return null;
                        }).Result;

                if (result.Outcome == OutcomeType.Successful && result.Result != null)
                {
                    response = result.Result;
                    status = OperationStatus.SuccessfullStatus;
                }
                else
                {
                    // FinalException is null when the last attempt returned a non-success reply,
                    // hence the fallback texts in the description and the log.
                    status = new OperationStatus(StatusCode.Error, result.FinalException != null ? result.FinalException.Message : @"Response failed.");
                    LogDebug(result.FinalException != null ? result.FinalException.ToString() : @"The response was empty");
                }
            }
            catch (Exception e)
            {
                 status = new OperationStatus(StatusCode.Error, e.Message);
                LogDebug(e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Sends XML text to the binary endpoint and reads the reply as raw bytes, using the same
        /// retry policy as the byte overload.
        /// </summary>
        internal IOperationStatus RequestDeviceXMLToBinary(Guid requestID, string request, out byte[] response)
        {
            string uri;
            OperationStatus status = OperationStatus.SuccessfullStatus;
            response = null;

            if (!IsEnableHttps)
            {
                uri = String.Format(BINARY_URL_PATTERN_HTTP, URL);
            }
            else
            {
                uri = String.Format(BINARY_URL_PATTERN_HTTPS, URL);
            }

            try
            {
                ServicePointManager.Expect100Continue = false;

                ServicePointManager.DefaultConnectionLimit = 100;
                ServicePointManager.MaxServicePointIdleTime = 5000;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var result =
                    Policy.Handle<HttpRequestException>()
                    .OrInner<WebException>(we => we.Status != WebExceptionStatus.TrustFailure)
                    .OrInner<WebException>(e => e.Status == WebExceptionStatus.KeepAliveFailure)
                    .Or<InvalidOperationException>(e =>
                    {
                        return false;
                    })
                    .WaitAndRetryAsync(NUMBER_OF_TRY_IN_CASE_OF_KEEP_ALAIVE_FAILURE, rc => TimeSpan.FromSeconds((double)rc * 2))
                    .ExecuteAndCaptureAsync(async () =>
                    {
                        var resp = await PQZGateway.HttpClient.PostAsync(uri, new StringContent(request, Encoding.UTF8, "text/plain"));
                        if (resp.IsSuccessStatusCode)
                            return await resp.Content.ReadAsByteArrayAsync();
                        return null;
                    }).Result;
                // Only the outcome is checked: a non-success HTTP reply leaves the status
                // successful with response null, so callers must null-check response.
                if (result.Outcome == OutcomeType.Successful)
                {
                    response = result.Result;
                }
                else
                {
                    WebException webEx = result.FinalException as WebException;

                    if (webEx != null && webEx.Status == WebExceptionStatus.TrustFailure)
                    {
                        status = new OperationStatus(StatusCode.SslCertificationError, "Certificate error");
                        LogDebug(webEx.ToString());
                    }
                    else if (Utils.IsNullOrEmpty(response) != false)
                    {
                        status = new OperationStatus(StatusCode.Error, "data is empty");
                        LogDebug(@"PQZ gateway Response was empty");
                    }
                    else
                    {
                        status = new OperationStatus(StatusCode.Successful, "");
                    }
                }
            }
            catch (Exception e)
            {
                LogDebug(e.ToString());
                status = new OperationStatus(StatusCode.Error, e.Message);
            }

            return status;
        }
    }
}
