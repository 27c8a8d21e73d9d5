/*
 * Talks to a measurement device over HTTP or HTTPS and turns device configuration into channel,
 * feeder, network, topology and phase maps. A request goes through a writer: binary with the
 * shared protocol mapping, or XML with the mapping or without it. It is posted to a URL built from
 * a pattern and the device host. The reply is decoded by the reader that matches the endpoint and
 * comes back paired with a PQZStatus. HTTP failures and exceptions become status values instead of
 * escaping to the caller. All instances share one static protocol mapping, loaded from an asset by
 * the static constructor, and it stays null if that load fails.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Most operations return a tuple whose status must be checked before the paired result is
    /// used, because failure paths pair the status with a null or empty result.
    /// </summary>
    public abstract class PQZDeviceConnectionGateway : DeviceConnectionGateway
    {
        /// <summary>
        /// Asset read once by LoadPQZMap to build the shared protocol mapping.
        /// </summary>
        private const string PQZMapFileName = "PQZ_V1.xml";

        /// <summary>
        /// Inclusive upper bound of the channel scan in GetEnabledChannels, so channels 1 through
        /// 32 are queried, one parameter each.
        /// </summary>
        private const int MAX_CH_NUM = 32;

        protected const string IDENTIFY_URL_PATTERN_HTTP = "http://{0}/rpqz/identify";
        protected const string REQUEST_BINARY_URL_PATTERN_HTTP = "http://{0}/rpqz/bin";
        protected const string REQUEST_XML_URL_PATTERN_HTTP = "http://{0}/rpqz/xml";

        /// <summary>
        /// HTTPS counterparts of the patterns above. Because they are private, subclasses reach
        /// them only through GetCorrectHttpPattern or IdentifyDevice.
        /// </summary>
        private const string IDENTIFY_URL_PATTERN_HTTPS = "https://{0}/rpqz/identify";
        private const string REQUEST_BINARY_URL_PATTERN_HTTPS = "https://{0}/rpqz/bin";
        private const string REQUEST_XML_URL_PATTERN_HTTPS = "https://{0}/rpqz/xml";

        /// <summary>
        /// Shared by every instance and set once by the static constructor. When loading fails it
        /// stays null, and null is then what the binary and XML readers and writers receive.
        /// </summary>
        private static ProtocolMapping _protocolMap = null;
        /// <summary>
        /// Backing value for CurFeederID; 0 means no feeder has been chosen and triggers the
        /// fallback in the getter.
        /// </summary>
        private uint _curFeederID;
        /// <summary>
        /// Runs once, before the type is first used, so the mapping is ready before any request is
        /// encoded.
        /// </summary>
        static PQZDeviceConnectionGateway()
        {
            // Loading the PQZ Mapping
            LoadPQZMap();
        }
        /// <summary>
        /// All exceptions are swallowed here, so a missing or malformed asset leaves the mapping
        /// null instead of failing type initialization. An exception escaping a static constructor
        /// would make every later use of the type throw TypeInitializationException.
        /// </summary>
        private static void LoadPQZMap()
        {
            try
            {
                var st = FENROBEXApplication.Instance.LoadFileFromAssets(PQZMapFileName);
                _protocolMap = PQZxmlReader.BuildProtocolMapping(st);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// When no feeder has been set, the getter falls back to the first key that FeederToChMap
        /// enumerates. With the field at 0 and keys {3, 5} it returns 3. Setting the value back to
        /// 0 restores this fallback.
        /// </summary>
        public override uint CurFeederID
        {
            get
            {
                // With an empty FeederToChMap the condition fails, so the stored 0 is returned.
                if (_curFeederID == 0 && 0 < FeederToChMap.Count)
                {
                    return FeederToChMap.Keys.First();
                }
                else
                {
                    return _curFeederID;
                }
            }
            set { _curFeederID = value; }
        }

        /// <summary>
        /// Nested lookup from feeder ID to phase to channel number; the protected setter lets only
        /// this class and its subclasses replace the whole map.
        /// </summary>
        public virtual Dictionary<uint, Dictionary<PhaseMeasurementEnum, uint>> FeederPhaseToChMap { get; protected set; }

        /// <summary>
        /// Sends a GET to the identify endpoint and parses the XML reply. Only the device unit type
        /// is copied into the returned container, stored as the DeviceType parameter. On any
        /// failure the container is null and the status says why.
        /// </summary>
        public override Tuple<ConfigurationParameterAndValueContainer, PQZStatus> IdentifyDevice(string url, TimeSpan timeout,
            bool isHttps)
        {
            // Only the identify template is chosen here; the request and XML templates are picked
            // through GetCorrectHttpPattern elsewhere.
            string URL_TEMPLATE;

            if (isHttps)
            {
                URL_TEMPLATE = IDENTIFY_URL_PATTERN_HTTPS;
            }
            else
            {
                URL_TEMPLATE = IDENTIFY_URL_PATTERN_HTTP;
            }
            try
            {
                using (HttpClient tc = GetHttpClient(timeout))
                {
                    // ServicePointManager is process-wide, so this setting applies to every
                    // ServicePoint-based connection in the process, not only this client.
                    ServicePointManager.Expect100Continue = false;
                    // When this limit passes, HttpClient cancels the request with a
                    // TaskCanceledException. That exception is not a WebException, so the general
                    // handler below maps it to UnknownError.
                    tc.Timeout = timeout;
                    tc.DefaultRequestHeaders.Accept.Clear();  // Removing all headers that might interface with the GET request.
                    // Blocks until the response arrives; the original exception is rethrown
                    // without an AggregateException wrapper, so a WebException reaches its handler
                    // below.
                    using (HttpResponseMessage httpResponse = tc.GetAsync(string.Format(URL_TEMPLATE, url)).GetAwaiter().GetResult())
                    {
                        // Any non-2xx reply is turned into a status by
                        // FromHttpResponseToPQZStatus, and no XML parsing is attempted.
                        if (httpResponse == null || !httpResponse.IsSuccessStatusCode)
                        {
                            PQZStatus retval = FromHttpResponseToPQZStatus(httpResponse);
                            return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, retval);
                        }

                        string response;
                        // The whole body is read into a string before the content is disposed; the
                        // response object itself is disposed by the outer using.
                        using (var content = httpResponse.Content)
                        {
                            response = content.ReadAsStringAsync().Result;
                        }

                        // The raw XML becomes a device identify record, and only its
                        // DeviceUnitType reaches the caller, converted with ToString.
                        var deviceIdentifyResponse = PQZxmlReader.ReadDeviceIdentifyResponseXML(response);
                        var devIdentifyDataRec = deviceIdentifyResponse;

                        // We fill information we need from the response part.
                        var devConfig = new ConfigurationParameterAndValueContainer();
                        devConfig.AddParamWithValue(StandardConfigurationMapping.Instance.
                            GetParameterBase(StandardConfigurationEnum.DeviceType), devIdentifyDataRec.DeviceUnitType.ToString());


                        return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(devConfig, PQZStatus.OK);
                    }
                }
            }
            catch (WebException wex)
            {
                // Maps WebException.Status to a PQZStatus. Timeout gives TIME_OUT. ConnectFailure
                // gives NetworkProblem or ConnectFailure, depending on the inner message.
                // NameResolutionFailure gives NetworkProblem when offline and DeviceBusy when
                // online. Every other status gives ConnectFailure.
                if (wex.Status == WebExceptionStatus.Timeout)
                {
                    string msg = "Timeout Message: " + wex.Message + " Status: " + wex.Status.ToString();
                    return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.TIME_OUT);
                }
                if (wex.Status == WebExceptionStatus.ConnectFailure)
                {
                    // A null inner exception or message makes the comparison false, so the result
                    // is ConnectFailure. Contains is case-sensitive, so only the exact text
                    // "Network" counts.
                    if (wex.InnerException?.Message?.Contains("Network") == true)
                    {
                        return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.NetworkProblem);
                    }
                    else
                    {
                        return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.ConnectFailure);
                    }
                }
                // The Timeout and ConnectFailure branches both return, so the else of this test
                // receives every remaining status.
                if (wex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    string msg = "Timeout Message: " + wex.Message + " Status: " + wex.Status.ToString();
                    // Failing to resolve the name while the application reports no connectivity is
                    // treated as a local network problem rather than a device problem.
                    if (!FENROBEXApplication.IsOnline())
                    {
                        return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.NetworkProblem);
                    }
                    else
                    {
                        return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.DeviceBusy);
                    }
                }
                else
                {
                    string msg = "Fail Connect Message: " + wex.Message + " Status: " + wex.Status.ToString();
                    return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.ConnectFailure);
                }
            }
            catch (Exception e)
            {
                /* Note: We will be able to come here in dicase we're facing a problem in our application's code. */
                return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, PQZStatus.UnknownError);
            }
        }
        /// <summary>
        /// Sends a request and decodes the reply in one of three ways chosen by connectionType.
        /// Binary writes the request with the binary writer and the mapping, posts it to /bin and
        /// decodes binary. XML posts text to /xml and decodes XML. Any other value posts UTF-8 XML
        /// bytes to /bin and decodes the reply as binary. Any exception yields UnknownError with a
        /// null response.
        /// </summary>
        public override async Task<Tuple<FENROBEXResponse, PQZStatus>> SendRequestResponseAsync(FENROBEXRequest request,
            TimeSpan timeout, GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            string UrlFormatToUse;
            try
            {
                using (HttpClient tc = GetHttpClient(timeout))
                {
                    ServicePointManager.Expect100Continue = false;
                    tc.Timeout = timeout;
                    tc.DefaultRequestHeaders.Accept.Clear();  // Removing all headers that might interface with the GET request.
                    string req = PQZxmlWriter.WriteMessage(request, true, null, false);
                    HttpResponseMessage httpRes;

                    // Chooses among the binary, XML and XML-as-bytes paths; each path picks its
                    // own endpoint through GetCorrectHttpPattern.
                    if (connectionType == GatewayConnectionTypeEnum.Binary)
                    {
                        // The first argument true selects the /rpqz/bin endpoint; IsHttps picks
                        // the scheme.
                        UrlFormatToUse = GetCorrectHttpPattern(true, IsHttps);
                        string reqTmp = PQZxmlWriter.WriteMessage(request, true, null, false);
                        // Binary encoding depends on the shared mapping, and the same mapping is
                        // used again to decode the reply.
                        byte[] reqBin = PQZBinaryWriter.WriteMessage(request, _protocolMap);
                        httpRes = await tc.PostAsync(string.Format(UrlFormatToUse, URL), new ByteArrayContent(reqBin));
                        byte[] response;
                        // The using disposes the response on every exit from the block, including
                        // the early return on an HTTP error.
                        using (httpRes)
                        {
                            if (httpRes == null || !httpRes.IsSuccessStatusCode)
                            {
                                PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes);
                                return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                            }
                            // Submitting the response to the other functional environments:
                            using (var content = httpRes.Content)
                            {
                               
                                response = await content.ReadAsByteArrayAsync();
                            }
                        }
                        // A reply that decodes to something other than FENROBEXResponse becomes
                        // null through the "as" cast, while the status returned is still OK.
                        var resTmp = PQZBinaryReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                        var res2Tmp = PQZxmlWriter.WriteMessage(resTmp, true, null, false);
                        var res = PQZBinaryReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;

                        return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                    }
                    else if (connectionType == GatewayConnectionTypeEnum.XML)
                    {
                        string reqXml;
                        // True passes the shared mapping to the XML writer; false writes the
                        // request without any mapping.
                        if (isUseMapping)
                        {
                            // I need to write as floating; since it's mobile we use a lot of floating and we don't want it to
                            // be integer (it's for no proper reason).
                            reqXml = PQZxmlWriter.WriteMessage(request, true, _protocolMap, false);
                        }
                        else
                        {
                            reqXml = PQZxmlWriter.WriteMessage(request, true, null, false);
                        }
                        // The first argument false selects the /rpqz/xml endpoint.
                        UrlFormatToUse = GetCorrectHttpPattern(false, IsHttps);
                        // StringContent sends the XML as UTF-8 text with a text/plain content
                        // type.
                        httpRes = await tc.PostAsync(string.Format(UrlFormatToUse, URL), new StringContent(reqXml));
                        using (httpRes)
                        {
                            if (httpRes == null || !httpRes.IsSuccessStatusCode)
                            {
                                PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes);
                                return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                            }
                            string response;
                            using (var content = httpRes.Content)
                            {
                                
                                response = await content.ReadAsStringAsync();
                            }
                            // A reply that is not an FENROBEXResponse becomes null through the "as"
                            // cast, yet the status is still Success.
                            var res = PQZxmlReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                            return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                        }
                    }
                    else
                    {
                        // This path sends XML text to the binary endpoint and expects a binary
                        // reply back.
                        UrlFormatToUse = GetCorrectHttpPattern(true, IsHttps);
                        string reqXml;
                        if (isUseMapping)
                        {
                            // Here we don't want to use the integer format since we don't have any space to performance issue to save.
                            reqXml = PQZxmlWriter.WriteMessage(request, true, _protocolMap, false);
                        }
                        else
                        {
                            reqXml = PQZxmlWriter.WriteMessage(request, true, null, false);
                        }
                        // The XML text is encoded to UTF-8 and posted as raw bytes;
                        // ByteArrayContent adds no content-type header.
                        byte[] reqXmlBytes = Encoding.UTF8.GetBytes(reqXml);
                        var httpRes2 = await tc.PostAsync(string.Format(UrlFormatToUse, URL), new ByteArrayContent(reqXmlBytes));
                        if (httpRes2 == null || !httpRes2.IsSuccessStatusCode)
                        {
                            PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes2);
                            return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                        }
                       
                        byte[] response = await httpRes2.Content.ReadAsByteArrayAsync();
                        // The reply is decoded with the binary reader and the shared mapping, even
                        // though the request was XML text.
                        var res = PQZBinaryReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                        return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                    }
                }
            }
            catch (Exception e)
            {
                PQZStatus retval2 = PQZStatus.UnknownError;
                /* Note: We will be able to come here in dicase we're facing a problem in our application's code. */
                return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
            }
        }

        /// <summary>
        /// Blocking counterpart of SendRequestResponseAsync, waiting on each task with .Result.
        /// Exceptions therefore arrive wrapped in AggregateException, and the general handler turns
        /// them into UnknownError. It changes neither Expect100Continue nor the Accept headers.
        /// </summary>
        public override Tuple<FENROBEXResponse, PQZStatus> SendResponse(FENROBEXRequest request, TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            string UrlFormatToUse;
            try
            {
                using (HttpClient tc = GetHttpClient(timeout))
                {
                    tc.Timeout = timeout;
                    // The three branches match those of SendRequestResponseAsync in endpoint
                    // choice and decoding.
                    if (connectionType == GatewayConnectionTypeEnum.Binary)
                    {
                        UrlFormatToUse = GetCorrectHttpPattern(true, IsHttps);
                        byte[] reqBin = PQZBinaryWriter.WriteMessage(request, _protocolMap);
                        var httpRes = tc.PostAsync(string.Format(UrlFormatToUse, URL), new ByteArrayContent(reqBin)).Result;
                        // Only the status code is checked here; a failing code returns null with
                        // the mapped status.
                        if (!httpRes.IsSuccessStatusCode)
                        {
                            PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes);
                            return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                        }
                       
                        byte[] response = httpRes.Content.ReadAsByteArrayAsync().Result;
                        var res = PQZBinaryReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                        return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                    }
                    else if (connectionType == GatewayConnectionTypeEnum.XML)
                    {
                        string reqXml;
                        // The mapping choice works the same way as in the asynchronous XML path.
                        if (isUseMapping)
                        {
                            reqXml = PQZxmlWriter.WriteMessage(request, true, _protocolMap, false);
                        }
                        else
                        {
                            reqXml = PQZxmlWriter.WriteMessage(request, true, null, false);
                        }
                        UrlFormatToUse = GetCorrectHttpPattern(false, IsHttps);
                        var httpRes = tc.PostAsync(string.Format(UrlFormatToUse, URL), new StringContent(reqXml)).Result;
                        if (!httpRes.IsSuccessStatusCode)
                        {
                            PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes);
                            return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                        }
                      
                        var response = httpRes.Content.ReadAsStringAsync().Result;
                        var res = PQZxmlReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                        return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                    }
                    else
                    {
                        // In this path isUseMapping has no effect: the XML is always written
                        // without the mapping before it is encoded to UTF-8.
                        string reqXml = PQZxmlWriter.WriteMessage(request, true, null, false);
                        byte[] reqXmlBytes = Encoding.UTF8.GetBytes(reqXml);
                        UrlFormatToUse = GetCorrectHttpPattern(true, IsHttps);
                        var httpRes = tc.PostAsync(string.Format(UrlFormatToUse, URL), new ByteArrayContent(reqXmlBytes)).Result;
                        if (!httpRes.IsSuccessStatusCode)
                        {
                            PQZStatus retval2 = FromHttpResponseToPQZStatus(httpRes);
                            return new Tuple<FENROBEXResponse, PQZStatus>(null, retval2);
                        }
                        byte[] response = httpRes.Content.ReadAsByteArrayAsync().Result;
                        var res = PQZBinaryReader.ReadMessage(response, _protocolMap, false) as FENROBEXResponse;
                        return new Tuple<FENROBEXResponse, PQZStatus>(res, PQZStatus.OK);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in building, sending or decoding ends here with a null response and
                // UnknownError.
                string msg = "Message: " + e.Message;
                /* Note: We will be able to come here in dicase we're facing a problem in our application's code. */
                return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.UnknownError);
            }
        }

        protected string GetCorrectHttpPattern(bool isBinary, bool isHttps)
        {
            var httpPattern = isBinary ?
                              isHttps ? REQUEST_BINARY_URL_PATTERN_HTTPS : REQUEST_BINARY_URL_PATTERN_HTTP :
                              isHttps ? REQUEST_XML_URL_PATTERN_HTTPS : REQUEST_XML_URL_PATTERN_HTTP;
            return httpPattern;

        }

        /// <summary>
        /// Reads the session ID string from the operation result and stores it in SessionID. When
        /// the string is null or not a valid GUID, TryParse leaves Guid.Empty, so SessionID gets
        /// Guid.Empty rather than staying without a value.
        /// </summary>
        protected override void ExtractSessionID(OperationResponseRecord operationResponseRecord)
        {
            Guid sessionIdGuid;
            string sessionIdString = operationResponseRecord.OperationConfigurationResult.
                GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID);
            Guid.TryParse(sessionIdString, out sessionIdGuid);
            SessionID = sessionIdGuid;
        }

        /// <summary>
        /// Builds a request holding one OPEN_SESSION record with Takeover set to false, plus the
        /// user name and password. The record and the request are created without IDs.
        /// </summary>
        public override FENROBEXRequest CreateOpenSessionRequest(string user, string pswrd, bool isAdminCradentials)
        {
            var confParams = new ConfigurationParameterAndValueContainer();
            confParams.AddParamWithValue(StandardConfigurationEnum.Takeover, false);
            confParams.AddParamWithValue(StandardConfigurationEnum.UserAccessName, user);
            confParams.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, pswrd);

            OperationRequestRecord closeSessionRecord =
                new OperationRequestRecord(null, OperationType.OPEN_SESSION, confParams);
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest();

            fenrobexRequest.AddRecord(closeSessionRecord);
            return fenrobexRequest;
        }

        /// <summary>
        /// Returns at once when no session ID is set. Otherwise it sends one CLOSE_SESSION record
        /// that carries the session ID both as a parameter and on the request, under a fresh
        /// request GUID.
        /// </summary>
        public override async Task CloseSession()
        {
            if (!SessionID.HasValue || SessionID == null)
                return;
            var sessID = SessionID.Value;
            try
            {
                var confParams = new ConfigurationParameterAndValueContainer();
                confParams.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessID.ToString());
                Guid? tmp = null;
                OperationRequestRecord closeSessionRecord =
                    new OperationRequestRecord(tmp, OperationType.CLOSE_SESSION, confParams);
                FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), sessID);
                fenrobexRequest.AddRecord(closeSessionRecord);
                
                // Uses the application's close-session timeout. Any exception from sending is
                // caught and dropped, so closing a session never throws to the caller.
                await SendResponseAsync(fenrobexRequest, FENROBEXApplication.Instance.CLOSE_SESSION_TIMEOUT, IsHttps);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Closing the previous session is the same operation as closing the current one here.
        /// </summary>
        public override async Task ClosePreviousSession()
        {
            await CloseSession();
        }

        /// <summary>
        /// Asks the device for the ChannelEnable value of channels 1 through 32 in one
        /// instant-configuration query, run on the thread pool. A channel is listed only when its
        /// value reads as true, so a channel whose value is missing or unreadable counts as
        /// disabled. For example, true values on channels 1, 2 and 5 give [1, 2, 5]. A non-OK query
        /// returns that status with an empty list.
        /// </summary>
        public override async Task<Tuple<PQZStatus, List<uint>>> GetEnabledChannels()
        {
            List<uint> enabledChList = new List<uint>();
            List<uint> chCollection = new List<uint>();
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();
            // The two lists are built in step, so index i in both refers to channel i + 1; the
            // loop below relies on this.
            for (uint ch = 1; ch <= MAX_CH_NUM; ch++)
            {
                chCollection.Add(ch);
                var conf = new ChannelConfiguration(StandardConfigurationEnum.ChannelEnable, FENROBEXType.M4, ch);
                chConfList.Add(conf);
            }
            var tmp = await Task.Run(() =>
            {
                return FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfList.AsEnumerable());
            });
            if (tmp.Item2 == PQZStatus.OK)
            {
                var res = tmp.Item1;
                // Only the first record of the reply is read, and it is expected to be an
                // InstantConfigurationRecord.
                var instRec = res.GetRecord(0) as InstantConfigurationRecord;
                for (int i = 0; i < chConfList.Count; i++)
                {
                    var ch = chCollection[i];
                    bool status;
                    if (instRec.Configuration.TryGetConfigurationValue<bool>(chConfList[i], out status))
                    {
                        if (status)
                        {
                            enabledChList.Add(ch);
                        }
                    }
                }
                return new Tuple<PQZStatus, List<uint>>(PQZStatus.OK, enabledChList);
            }
            else
            {
                return new Tuple<PQZStatus, List<uint>>(tmp.Item2, enabledChList);
            }
        }
        /// <summary>
        /// Passes the work to the application-level feeder/channel mapping with an empty component
        /// GUID and returns its result unchanged.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>>> GetNetFeederChannelMap(List<uint> enabledChList, InstantConfigurationRecord rec)
        {
            var retTup = await FENROBEXApplication.GetFeederChannelMap(compGuid: Guid.Empty, rec: rec, chnCollection: enabledChList);
            return retTup;
        }

        /// <summary>
        /// Assigns each feeder to the network whose channel list contains that feeder's first
        /// channel. With net 1 {1,2,3}, net 2 {4,5} and feeder 7 {4,5}, feeder 7 maps to net 2.
        /// When several networks contain the channel, the last network enumerated wins. Feeders
        /// matching no network are left out. There is no await, so it completes synchronously and
        /// the status is always OK.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, uint>>> GetFeederNetMap(Dictionary<uint, List<uint>> netToChMap,
            Dictionary<uint, List<uint>> feederToChMap)
        {
            Dictionary<uint, uint> feederNetMap = new Dictionary<uint, uint>();
            foreach (var netRecord in netToChMap)
            {
                uint netID = netRecord.Key;
                var netChList = netRecord.Value;
                foreach (var feederRecord in feederToChMap)
                {
                    uint feederID = feederRecord.Key;
                    var feederChList = feederRecord.Value;
                    // First() throws InvalidOperationException for a feeder with an empty channel
                    // list, and nothing here catches it.
                    if (netChList.Contains(feederChList.First()))
                    {
                        feederNetMap[feederID] = netID;
                    }
                }
            }
            return new Tuple<PQZStatus, Dictionary<uint, uint>>(PQZStatus.OK, feederNetMap);
        }
      
        /// <summary>
        /// Reads each feeder's topology from the STD_FEEDER_TOPOLOGY value of its first channel in
        /// the given record. Feeders without a readable value are left out, and the status is
        /// always OK.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>> GetFeedersTopology(
            Dictionary<uint, List<uint>> feederChMap, InstantConfigurationRecord rec)
        {
            Dictionary<uint, TopologyEnum> feederTopoMap = new Dictionary<uint, TopologyEnum>();
            List<ConfigurationParameterBase> fedTopoCollection = new List<ConfigurationParameterBase>();
            List<uint> fedCollection = new List<uint>();
            foreach (var record in feederChMap)
            {
                fedCollection.Add(record.Key);
                var firstCh = record.Value.First();
                var conf = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, FENROBEXType.Init, firstCh);
                fedTopoCollection.Add(conf);
            }
            // fedCollection and fedTopoCollection are filled together, so index i pairs a feeder
            // with its own topology parameter.
            for (int i = 0; i < fedTopoCollection.Count; i++)
            {
                byte topo;
                if (rec.Configuration.TryGetConfigurationValue<byte>(fedTopoCollection[i], out topo))
                {
                    // Casting a byte to an enum does no range check, so a byte with no named
                    // member becomes an unnamed TopologyEnum value.
                    TopologyEnum topoEnum = (TopologyEnum)topo;
                    var fed = fedCollection[i];
                    feederTopoMap[fed] = topoEnum;
                }
            }
            return new Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>(PQZStatus.OK, feederTopoMap);
        }
       /// <summary>
       /// For each feeder, reads the HarmonicDrawingClassTag of every channel from the record. Each
       /// byte is turned into a TagConfigEnum and then into a phase through TagPhaseUtils. Every
       /// feeder gets an entry, empty when none of its channels has a readable tag. The status is
       /// always OK.
       /// </summary>
       public async Task<Tuple<PQZStatus, Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>>> 
            GetChToPhaseMap(Dictionary<uint, List<uint>> feederChMap, InstantConfigurationRecord rec)
        {
            // This Dictionary shows each Ch having what Phase configuration. (For each feeder different channels and Trees)
            Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederChToPhaseMap = new Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>();
            Dictionary<uint, List<ConfigurationParameterBase>> treeToTagConfListMap = new Dictionary<uint, List<ConfigurationParameterBase>>();
            var tagConfList = new List<ConfigurationParameterBase>();
            foreach (var feederEntry in feederChMap)
            {
                uint feeders = feederEntry.Key;
                // Feeder keys come from a dictionary, so each feeder gets exactly one fresh list.
                treeToTagConfListMap[feeders] = new List<ConfigurationParameterBase>();
                foreach (var ch in feederEntry.Value)
                {
                    var paramDrawingTag = new ChannelConfiguration(StandardConfigurationEnum.HarmonicDrawingClassTag,
                        FENROBEXType.Init, ch);
                    tagConfList.Add(paramDrawingTag);
                    treeToTagConfListMap[feeders].Add(paramDrawingTag);
                }
            }

            foreach (var treeRecord in treeToTagConfListMap)
            {
                uint feederID = treeRecord.Key;
                Dictionary<uint, PhaseMeasurementEnum> chToMeasMap = new Dictionary<uint, PhaseMeasurementEnum>();
                List<ConfigurationParameterBase> confList = treeRecord.Value;
                for (int i = 0; i < confList.Count; i++)
                {
                    byte phaseMeasTagRes;
                    // A channel whose tag cannot be read as a byte is skipped and is missing from
                    // that feeder's inner map.
                    if (rec.Configuration.TryGetConfigurationValue<byte>(confList[i], out phaseMeasTagRes))
                    {
                        TagConfigEnum phaseMeasGotTag = (TagConfigEnum)phaseMeasTagRes;
                        PhaseMeasurementEnum phaseMeasure = TagPhaseUtils.ConvertTagToPhase(phaseMeasGotTag);
                        // The cast succeeds because every entry in these lists was created as a
                        // ChannelConfiguration above.
                        ChannelConfiguration confChinfo = (ChannelConfiguration)confList[i];
                        uint ch = confChinfo.Channel;
                        chToMeasMap[ch] = phaseMeasure;
                    }
                }
                // Add cannot meet a duplicate here because the feeder IDs are the unique keys of
                // treeToTagConfListMap.
                feederChToPhaseMap.Add(feederID, chToMeasMap);
            }
            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>>(PQZStatus.OK, feederChToPhaseMap);
        }
        /// <summary>
        /// Always reports OK and angles not in degrees; compGuid is not used.
        /// </summary>
        public override async Task<Tuple<PQZStatus, bool>> IsAngleInDegree(Guid compGuid)
        {
            return new Tuple<PQZStatus, bool>(PQZStatus.OK, false);
        }
        /// <summary>
        /// Always reports PureAndG5Phasor, whatever the component.
        /// </summary>
        public override async Task<PhasorPrmsEnum> IsSupportSinglePhasorAngPrm(Guid compGuid)
        {
            return PhasorPrmsEnum.PureAndG5Phasor;
        }
        
    }
}
