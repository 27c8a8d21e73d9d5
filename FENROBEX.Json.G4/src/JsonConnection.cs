/*
 * Talks to a G4 host through HTTP GET requests that return JSON. Connect signs in and stores the
 * session identifiers CID and UNID, and every later read request builds them into its URL.
 * GetParametersValues maps each measurement parameter through Mapping to a JSON parameter, groups
 * the JSON parameters by type and sends one or more requests per group. Parsed values from all
 * groups are merged into one result dictionary. When a retrieval returns Bad_NotConnected_Retry or
 * Good_NoData, the caller runs Connect again and repeats that request once; configuration reads
 * follow the same retry pattern. A lock-guarded dictionary of connection IDs to component IDs
 * tracks which clients use this connection, and all instances share two static HttpClient objects
 * with 30 and 10 second timeouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.Enums;
using FENROBEX.Json.G4.Realtime;
using System.Threading.Tasks;
using System.Threading;

namespace FENROBEX.Json.G4
{
    public partial class JsonConnection
    {
        #region Members

        /// <summary>
        /// Shared by every instance and used for all requests unless a caller asks for the low
        /// timeout; its timeout is REQUEST_TIMEOUT (30 s).
        /// </summary>
        private static HttpClient _webClient;
        /// <summary>
        /// Shared 10 second client, picked when TrySendRequest is called with lowTimeOut set, as
        /// ValidateConnection does for its logout.
        /// </summary>
        private static HttpClient _webClientLLowTimeOut;

        /// <summary>
        /// Guards _connectionAndCompIDmap in AddComponentID and RemoveConnection.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Built with a reference back to this connection; stopped by CloseConnection and
        /// StopRealTimeData.
        /// </summary>
        private RealtimeEngine      _rtEngine;

        //Key:  ConnectionID
        //Value:  CompID
        private Dictionary<Guid, Guid> _connectionAndCompIDmap;

        //G4 C14 specific, max number of parameters to recornstruct in one request, if exceeded request will crash the 
        //G4 Stack
        private const int MAX_NUMBER_OF_PARAMS_PER_REQUEST = 15;
        /// <summary>
        /// webErr value from ParseLoginRequest that Connect turns into Bad_UserAccessDenied; any
        /// other nonzero value becomes Bad_NotConnected.
        /// </summary>
        private const int AUTHENTICATION_FAILED = -96;
        private static readonly TimeSpan REQUEST_TIMEOUT;
        #endregion //Members


        #region Ctor

        static JsonConnection()
        {
            // Must be assigned before the clients are built: a default TimeSpan of zero is
            // rejected by the HttpClient.Timeout setter, which would fail the type initializer.
            REQUEST_TIMEOUT = TimeSpan.FromSeconds(30);
            _webClient = new HttpClient() { Timeout = REQUEST_TIMEOUT };
            _webClientLLowTimeOut = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
        }

        /// <summary>
        /// Does not contact the host; CID and UNID stay null until Connect succeeds, and Mapping
        /// must be set separately or no parameter will map.
        /// </summary>
        public JsonConnection(string ip, string userName, string pswrd)
        {
            IP = ip;
            UserName = userName;
            Password = pswrd;
            _rtEngine = new RealtimeEngine(this);
            _connectionAndCompIDmap = new Dictionary<Guid, Guid>();
        }

        #endregion //Ctor


        #region Protected 
        /// <summary>
        /// Blocks on Task.Result, so a timeout or network failure is thrown wrapped in an
        /// AggregateException. A non-success status returns false with the status code in
        /// errorMessage and leaves response empty.
        /// </summary>
        public static bool TrySendRequest(string request, out string response, out string errorMessage, bool lowTimeOut = false)
        {
            response = string.Empty;
            errorMessage = string.Empty;
            HttpResponseMessage respMessage = (lowTimeOut ? _webClientLLowTimeOut : _webClient).GetAsync(request).Result;
            if (respMessage.IsSuccessStatusCode)
            {
                response = respMessage.Content.ReadAsStringAsync().Result;
                return true;
            }
            else
            {
                errorMessage = $"Failed to connect response status code: {respMessage.StatusCode}";
                return false;
            }
        }

        /// <summary>
        /// Returns the body whatever the status code is, uses the 30 second client, and lets
        /// exceptions reach the awaiting caller.
        /// </summary>
        public static async Task<string> TrySendRequest(string request)
        {
            return await (await _webClient.GetAsync(request)).Content.ReadAsStringAsync();
        }

        #endregion // Protected 

        #region Public Properties

        /// <summary>
        /// Set true by a Connect whose login response has webErr 0, and false by failed login
        /// responses and by exceptions in Connect.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Returns IEnumerable of component ID.
        /// </summary>
        public IEnumerable<Guid> GetComponents()
        {
            // Returns a copy, so later AddComponentID or RemoveConnection calls do not change a
            // list already handed out; a component ID appears once for each connection mapped to
            // it.
            return new List<Guid>(_connectionAndCompIDmap.Values);
        }

        /// <summary>
        /// Signs in with IP, UserName and Password, parses the login JSON and, on webErr 0, stores
        /// CID and UNID for all later requests.
        /// </summary>
        public PQZStatus Connect()
        {
            // An empty or null UserName is sent as two single-quote characters instead of an empty
            // value.
            string uName = "''";
            if (!String.IsNullOrEmpty(UserName))
            {
                uName = UserName;
            }

            //Root:     /goform/signIn
            //Params:   g4pwd, language, liteMode, uname
            string request = String.Format(@"http://{0}/goform/signIn?g4pwd={1}&lang=0&lite=0&g4username={2}", IP, EscapeQueryValue(Password), EscapeQueryValue(uName));
            try
            {
                string response;
                string errorMessage;
                // When the host answers with a non-success status, the else branch below logs it
                // and returns Bad_NotConnected without touching IsConnected.
                if (TrySendRequest(request, out response, out errorMessage))
                {
                    JObject jLogin = JsonConvert.DeserializeObject(response) as JObject;
                    string cid = String.Empty;
                    string uNid = String.Empty;
                    int webErr = 0;
                    string error = String.Empty;

                    JToken root = G4JsonUtils.FindRoot(jLogin);
                    G4JsonUtils.ParseLoginRequest(ref cid, ref uNid, ref webErr, ref error, root);

                    // Only a zero webErr counts as a successful login; the session IDs are stored
                    // just in this branch.
                    if (webErr == 0)
                    {
                        this.CID = cid;
                        this.UNID = uNid;
                        IsConnected = true;
                        return PQZStatus.OK;
                    }
                    else if (webErr == AUTHENTICATION_FAILED)
                    {
                        G4JasonGateway.LogError("Error response: " + response);
                        IsConnected = false;
                        return PQZStatus.Bad_UserAccessDenied;
                    }
                    else
                    {
                        G4JasonGateway.LogError("Error response: " + response);
                        IsConnected = false;
                        return PQZStatus.Bad_NotConnected;
                    }
                }
                else
                {
                    G4JasonGateway.LogError(errorMessage);
                    return PQZStatus.Bad_NotConnected;
                }
            }
            catch (System.Net.WebException ex)
            {
                IsConnected = false;
                G4JasonGateway.LogError(ex.ToString());
                return PQZStatus.Bad_NotConnected;
            }
            catch (Exception ex)
            {
                IsConnected = false;
                G4JasonGateway.LogError(ex.ToString());
                // Because TrySendRequest blocks on a Task, the HTTP failure usually arrives
                // wrapped, and the inner exception holds the underlying cause.
                if (ex.InnerException != null)
                {
                    G4JasonGateway.LogError(ex.InnerException.ToString());
                }
                else
                {
                    G4JasonGateway.LogError(ex.ToString());
                }

                return PQZStatus.UnexpectedError;
            }
        }

        #endregion //Public Properties


        #region Public Access Methods

        public string IP { get; set; }

        public G4JsonMap Mapping { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Session ID from sign-in; it is embedded with UNID in every data, configuration and
        /// logout request.
        /// </summary>
        public string CID { get; set; }

        public string UNID { get; set; }

        public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback { get; internal set; }

        public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback { get; internal set; }

        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback { get; internal set; }

        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback { get; internal set; }

        public Func<byte[], byte[]> SendBinaryRequestToHost { get; set; }

        /// <summary>
        /// Stops the realtime engine first, then sends the logout for the current CID and UNID. The
        /// logout result is ignored, and exceptions from either step are logged rather than
        /// rethrown.
        /// </summary>
        internal void CloseConnection()
        {
            try
            {
                _rtEngine.Stop();
                string request = String.Format(@"http://{0}/goform/logoutClient?cID={1}&unID={2}", IP, EscapeQueryValue(CID), EscapeQueryValue(UNID));
                string response;
                string error;
                TrySendRequest(request, out response, out error);
            }
            catch (Exception ex)
            {
                G4JasonGateway.LogError(ex.ToString());
            }
        }

        #endregion //Public Access Methods

        #region Parameters Values

        /// <summary>
        /// Returns the overall status plus a value for each measurement parameter that was mapped
        /// and read. Parameters that Mapping cannot resolve are left out of the dictionary.
        /// </summary>
        internal Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>> GetParametersValues(IEnumerable<MeasurementParameterBase> parameters)
        {
            Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>> result = null;
            // Shared by every group handler below; an early return still hands back whatever
            // earlier groups put here.
            Dictionary<MeasurementParameterBase, BaseValue> ans = new Dictionary<MeasurementParameterBase, BaseValue>();
            //  Key:  jason param
            //  Value: identical fenrobex params
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();

            PQZStatus res = PQZStatus.OK;
            try
            {
                //  Build a list of all (Jason parameters - FENROBEX parameter) pairs
                foreach (MeasurementParameterBase param in parameters)
                {
                    GetParameterFromMapping(ref jasonAndPQZParams, param);
                }

                // parameters is enumerated twice, by the loop above and by Count(), so it must be
                // re-enumerable. An empty input returns OK with an empty dictionary.
                if (parameters.Count() == 0)
                {
                    return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(PQZStatus.OK, new Dictionary<MeasurementParameterBase, BaseValue>());
                }

                //  Group all Jason parameters by group.
                foreach (IGrouping<JsonParameterType, JsonParameter> parametersGroupedByGroup in new List<JsonParameter>(jasonAndPQZParams.Keys).GroupBy(j => j.JParameterType))
                {
                    switch (parametersGroupedByGroup.Key)
                    {
                        case JsonParameterType.Common:
                            var allCommonParams = parametersGroupedByGroup.ToList();

                            // Counts measurement parameters, not JSON parameters. For example,
                            // three JSON parameters mapped to 6, 6 and 5 measurement parameters
                            // total 17, which exceeds 15 and takes the split path.
                            if (allCommonParams.Select(jsonP => jasonAndPQZParams[jsonP].Count).Sum() > MAX_NUMBER_OF_PARAMS_PER_REQUEST)
                            {
                                res = SendSplitParams(allCommonParams, jasonAndPQZParams, ans, SendRegularParameters);
                            }
                            else
                            {
                                res = SendRegularParameters(parametersGroupedByGroup, jasonAndPQZParams, ans);
                                // Bad_NotConnected here means the HTTP request itself failed, so
                                // the remaining groups are skipped.
                                if (res == PQZStatus.Bad_NotConnected)
                                {
                                    return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(res, ans);
                                }
                            }
                            break;

                        case JsonParameterType.VoltageCurrentHarmonics:
                            res = SendHarmonics(parametersGroupedByGroup, jasonAndPQZParams, ans);
                            if (res == PQZStatus.Bad_NotConnected)
                            {
                                return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(res, ans);
                            }
                            break;

                        case JsonParameterType.PowerHarmonics:
                            // The "ampl" prefix and isPowerHarmonics set to true select the
                            // power-harmonics request and tell the parser which value names to
                            // read.
                            res = RetrieveHarmonics(parametersGroupedByGroup, jasonAndPQZParams, ref ans, "ampl", true);
                            // Reconnects and retries once; if Connect fails, its status is
                            // returned together with the values gathered so far.
                            if (res == PQZStatus.Bad_NotConnected_Retry || res == PQZStatus.Good_NoData)
                            {
                                var connRes = Connect();
                                if (connRes != PQZStatus.OK)
                                {
                                    return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(connRes, ans);
                                }
                                res = RetrieveHarmonics(parametersGroupedByGroup, jasonAndPQZParams, ref ans, "ampl", true);
                            }
                            break;

                        case JsonParameterType.DI:
                        case JsonParameterType.Relay:
                        case JsonParameterType.DO:
                            // The group key is passed along so one method can build the DI, relay
                            // or DO request.
                            res = Retrieve_DI_RELAY_DO_Parameters(parametersGroupedByGroup, parametersGroupedByGroup.Key, jasonAndPQZParams, ans);
                            if (res == PQZStatus.Bad_NotConnected_Retry || res == PQZStatus.Good_NoData)
                            {
                                var connRes = Connect();
                                if (connRes != PQZStatus.OK)
                                {
                                    return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(connRes, ans);
                                }
                                res = Retrieve_DI_RELAY_DO_Parameters(parametersGroupedByGroup, parametersGroupedByGroup.Key, jasonAndPQZParams, ans);
                            }
                            break;

                        case JsonParameterType.Phasor:
                            // The phasor request is not built from parameter codes, so all
                            // measurement parameters in the group are flattened into one list for
                            // the parser.
                            List<MeasurementParameterBase> phasors = new List<MeasurementParameterBase>();
                            foreach (JsonParameter param in parametersGroupedByGroup)
                            {
                                HashSet<MeasurementParameterBase> pqzParams;
                                if (jasonAndPQZParams.TryGetValue(param, out pqzParams))
                                {
                                    phasors.AddRange(pqzParams);
                                }
                            }

                            res = Retrieve_Phasors_Parameters(jasonAndPQZParams, phasors, ans);
                            if (res == PQZStatus.Bad_NotConnected_Retry || res == PQZStatus.Good_NoData)
                            {
                                var connRes = Connect();
                                if (connRes != PQZStatus.OK)
                                {
                                    return new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(connRes, ans);
                                }
                                res = Retrieve_Phasors_Parameters(jasonAndPQZParams, phasors, ans);
                            }      
                            break;
                    }
                    // Pauses 100 ms after every group, including the last, so each group type
                    // present adds that much to the call.
                    Thread.Sleep(100);
                }

                result = new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(res, ans);
            }
            catch (Exception ex)
            {
                // Any exception ends the whole read with InternalError, but values already
                // collected are still returned.
                result = new Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>>(PQZStatus.InternalError, ans);
                G4JasonGateway.LogError(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Splits the measurement parameters into batches of at most
        /// MAX_NUMBER_OF_PARAMS_PER_REQUEST and calls sendRequestDelegate once per batch. The
        /// counter runs across JSON parameters, so a batch can mix them. For example, A with 10 and
        /// B with 8 gives a batch of A:10 plus B:5, then a final batch of B:3.
        /// </summary>
        private PQZStatus SendSplitParams(IEnumerable<JsonParameter> jsonParameters,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsontToPQZPrmsMap,
            Dictionary<MeasurementParameterBase, BaseValue> ans,
            Func<IEnumerable<FENROBEX.G4.Json.JsonParameter>, Dictionary<FENROBEX.G4.Json.JsonParameter, HashSet<MeasurementParameterBase>>, Dictionary<MeasurementParameterBase, FENROBEX.Data.Common.Values.BaseValue>, PQZStatus> sendRequestDelegate)
        {
            var currentToCollect = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();
            int counter = 0;
            PQZStatus res = PQZStatus.OK;

            foreach (JsonParameter jsonP in jsonParameters)
            {
                // Throws if jsonP is not a key of the map; callers pass the map's own keys.
                HashSet<MeasurementParameterBase> pqzPrms = jsontToPQZPrmsMap[jsonP];
                var currentList = new HashSet<MeasurementParameterBase>();
                foreach (MeasurementParameterBase param in pqzPrms)
                {
                    counter++;
                    currentList.Add(param);
                    // The limit can be hit partway through one JSON parameter's set; the remaining
                    // entries of that set start the next batch.
                    if (counter == MAX_NUMBER_OF_PARAMS_PER_REQUEST)
                    {
                        // The batch holds currentList by reference. It is sent before both
                        // collections are cleared, so the delegate must not keep either one after
                        // it returns.
                        currentToCollect[jsonP] = currentList;
                        res = sendRequestDelegate(currentToCollect.Keys, currentToCollect, ans);

                        // A failed HTTP request stops all further batches.
                        if (res == PQZStatus.Bad_NotConnected)
                        {
                            return res;
                        }
                        Thread.Sleep(100);
                        counter = 0;
                        currentToCollect.Clear();
                        currentList.Clear();
                    }                    
                }
                // A partly filled set is carried into the next batch, keyed by its JSON parameter.
                if (currentList.Count > 0)
                {
                    currentToCollect[jsonP] = currentList;
                }
            }

            // Sends whatever is left after the loop; res stays OK when the input was empty.
            if (currentToCollect.Count > 0)
            {
                res = sendRequestDelegate(currentToCollect.Keys, currentToCollect, ans);
                return res;
            }
            return res;
        }

        /// <summary>
        /// Reads voltage and current harmonics with the "harm" prefix, reconnecting and retrying
        /// once on Bad_NotConnected_Retry or Good_NoData.
        /// </summary>
        private PQZStatus SendHarmonics(IEnumerable<JsonParameter> prms, Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams, Dictionary<MeasurementParameterBase, BaseValue> ans)
        {
            PQZStatus res = RetrieveHarmonics(prms, jasonAndPQZParams, ref ans, "harm", false);
            if (res == PQZStatus.Bad_NotConnected_Retry || res == PQZStatus.Good_NoData)
            {
                var connRes = this.Connect();
                if (connRes != PQZStatus.OK)
                {
                    return connRes;
                }
                res = RetrieveHarmonics(prms, jasonAndPQZParams, ref ans, "harm", false);
            }
            return res;
        }

        /// <summary>
        /// Reads one batch of common parameters, reconnecting and retrying once on
        /// Bad_NotConnected_Retry or Good_NoData. If Connect fails, the first attempt's status is
        /// returned.
        /// </summary>
        private PQZStatus SendRegularParameters(IEnumerable<JsonParameter> jParams, Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> localJasonAndPQZParams, Dictionary<MeasurementParameterBase, BaseValue> ans)
        {
            PQZStatus res = RetrieveRegularParameters(jParams, localJasonAndPQZParams, ref ans);
            if (res == PQZStatus.Bad_NotConnected_Retry || res == PQZStatus.Good_NoData)
            {
                var connRes = this.Connect();
                if (connRes != PQZStatus.OK)
                {
                    return res;
                }
                res = RetrieveRegularParameters(jParams, localJasonAndPQZParams, ref ans);
            }
            return res;
        }

        /// <summary>
        /// Sends one phasor request for the whole session and lets ParsePhasors pick values for the
        /// given parameters through Mapping.
        /// </summary>
        private PQZStatus Retrieve_Phasors_Parameters(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams, IEnumerable<MeasurementParameterBase> parameters, Dictionary<MeasurementParameterBase, BaseValue> ans)
        {
            string request = G4JsonUtils.CreatePhasorRequest(this.IP, this.CID, this.UNID);
            string response;
            string error;
            if (TrySendRequest(request, out response, out error))
            {
                // These two exact strings, which differ only in the lite value, are matched
                // literally. Any other formatting or key order goes on to the parser instead of
                // returning Bad_NotConnected_Retry.
                if (response == "{\"jsonData\":{\"websError\":-95,\"lite\":0}}" ||
                    response == "{\"jsonData\":{\"websError\":-95,\"lite\":1}}")
                {
                    return PQZStatus.Bad_NotConnected_Retry;
                }

                var res = G4JsonUtils.ParsePhasors(response, parameters, this.Mapping);
                if (res.Item2 == PQZStatus.OK)
                {
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> kvp in res.Item1)
                    {
                        ans[kvp.Key] = kvp.Value;
                    }
                }
                else
                {
                    // A parse status other than OK is returned as is, and nothing from this
                    // response is merged into ans.
                    return res.Item2;
                }
                return PQZStatus.OK;
            }
            else
            {
                G4JasonGateway.LogError(error);
                // A failed request gives UnexpectedError rather than Bad_NotConnected, so
                // GetParametersValues neither retries it nor stops the remaining groups.
                return PQZStatus.UnexpectedError;
            }
        }

        /// <summary>
        /// Fetches all DI, relay or DO data in one request chosen by paramType, then lets
        /// Parse_DI_RELAY_DO pick values through the full JSON-to-measurement map.
        /// </summary>
        private PQZStatus Retrieve_DI_RELAY_DO_Parameters(IGrouping<JsonParameterType, JsonParameter> parametersGroupedByGroup,
            JsonParameterType paramType,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams, 
            Dictionary<MeasurementParameterBase, BaseValue> ans)
        {
            Dictionary<string, JsonParameter> jasonCodeToParam = new Dictionary<string, JsonParameter>();

            foreach (JsonParameter param in parametersGroupedByGroup)
            {
                jasonCodeToParam[param.Code] = param;
            }

            string request = "";
            switch (paramType)
            {
                case JsonParameterType.DI:
                    request = G4JsonUtils.CreateDICommonRequest(IP, CID, UNID);
                    break;

                case JsonParameterType.Relay:
                    request = G4JsonUtils.CreateRELAYCommonRequest(IP, CID, UNID);
                    break;

                case JsonParameterType.DO:
                    request = G4JsonUtils.CreateDOCommonRequest(IP, CID, UNID);
                    break;
            }

            string response;
            string error;
            // Returns Bad_NotConnected_Retry for the same two literal responses as the phasor
            // read. Otherwise it returns the parser's status and merges values only when that
            // status is OK.
            if (TrySendRequest(request, out response, out error))
            {
                if (response == "{\"jsonData\":{\"websError\":-95,\"lite\":0}}" ||
                    response == "{\"jsonData\":{\"websError\":-95,\"lite\":1}}")
                {
                    return PQZStatus.Bad_NotConnected_Retry;
                }

                var res = G4JsonUtils.Parse_DI_RELAY_DO(response, jasonAndPQZParams, paramType);
                if (res.Item2 == PQZStatus.OK)
                {
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> kvp in res.Item1)
                    {
                        ans[kvp.Key] = kvp.Value;
                    }
                }
                return res.Item2;
            }
            else
            {
                G4JasonGateway.LogError(error);
                return PQZStatus.Bad_NotConnected;
            }
        }

        /// <summary>
        /// Builds the voltage/current or the power harmonics request from the group and the map,
        /// parses it with valuesPrefix, and merges OK results into ans, overwriting any existing
        /// key.
        /// </summary>
        private PQZStatus RetrieveHarmonics(IEnumerable<JsonParameter> prmsGroupedByGroup,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams,
            ref Dictionary<MeasurementParameterBase, BaseValue> ans, 
            string valuesPrefix,
            bool isPowerHarmonics)
        {
            string request = string.Empty;
            if (!isPowerHarmonics)
            {
                request = G4JsonUtils.CreateVoltageHarmonicsRequest(prmsGroupedByGroup, jasonAndPQZParams, IP, CID, UNID);
            }
            else
            {
                request = G4JsonUtils.CreatePWRHarmonicsRequest(prmsGroupedByGroup, jasonAndPQZParams, IP, CID, UNID);
            }

            string response;
            string error;
            if (TrySendRequest(request, out response, out error))
            {
                // No literal retry-response check is made here; the retry decision in the callers
                // rests on the status ParseHarmonics returns.
                var res = G4JsonUtils.ParseHarmonics(response, valuesPrefix, jasonAndPQZParams, prmsGroupedByGroup);  
                
                if (res.Item2 == PQZStatus.OK)
                {
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> kvp in res.Item1)
                    {
                        ans[kvp.Key] = kvp.Value;
                    }
                }
                return res.Item2;
            }
            else
            {
                G4JasonGateway.LogError(error);
                return PQZStatus.Bad_NotConnected;
            }
        }

        /// <summary>
        /// Sends one request listing the codes of the given JSON parameters and merges the parsed
        /// values into ans when the parse status is OK. A failed request returns Bad_NotConnected.
        /// </summary>
        private PQZStatus RetrieveRegularParameters(IEnumerable<JsonParameter> parametersGroupedByGroup, Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams, ref Dictionary<MeasurementParameterBase, BaseValue> ans)
        {
            string request = G4JsonUtils.CreateCommonRequest(parametersGroupedByGroup, IP, CID, UNID);

            string response;
            string error;
            if (TrySendRequest(request, out response, out error))
            {
                var res = G4JsonUtils.ParseCommonResponse(response, jasonAndPQZParams, parametersGroupedByGroup);
                if (res.Item2 == PQZStatus.OK)
                {
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> kvp in res.Item1)
                    {
                        ans[kvp.Key] = kvp.Value;
                    }
                }
                return res.Item2;
            }
            else
            {
                G4JasonGateway.LogError(error);
                return PQZStatus.Bad_NotConnected;
            }
        }

        /// <summary>
        /// Retrieves the value for the requested configuration from the host.
        /// </summary>
        private PQZStatus RetrieveRegularConfigurations(Dictionary<ConfigurationParameterBase, JsonParameterBase> jasonAndPQZParams, ref Dictionary<ConfigurationParameterBase, BaseValue> ans)
        {
            // Collects one code per configuration, so two configurations mapped to the same JSON
            // parameter list its code twice.
            List<string> prmCodesList = new List<string>();

            foreach (KeyValuePair<ConfigurationParameterBase, JsonParameterBase> kvp in jasonAndPQZParams)
            {
                prmCodesList.Add(kvp.Value.Code);
            }

            string request = G4JsonUtils.CreateCommonRequest(prmCodesList, IP, CID, UNID);
            string response;
            string error;
            if (TrySendRequest(request, out response, out error))
            {
                var res = G4JsonUtils.ParseConfigurationCommonResponse(response, jasonAndPQZParams);
                if (res.Item2 == PQZStatus.OK)
                {
                    foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> kvp in res.Item1)
                    {
                        ans[kvp.Key] = kvp.Value;
                    }
                }
                return res.Item2;
            }
            else
            {
                G4JasonGateway.LogError(error);
                return PQZStatus.Bad_NotConnected;
            }
        }


        /// <summary>
        /// Still not supported in G4 and GWG sides.
        /// </summary>
        internal ConfigurationParameterAndValueContainer SetConfigurationsValues(ConfigurationParameterAndValueContainer configurations)
        {
            // Always returns an empty container; nothing is sent to the host.
            return new ConfigurationParameterAndValueContainer();
        }

        /// <summary>
        /// When Mapping is null, every configuration gets NoValue with Bad_CommFailure.
        /// Configurations the map does not contain get no entry at all, and the rest are read in
        /// one request.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetConfigurationsValues(HashSet<ConfigurationParameterBase> configurations)
        {
            ConfigurationParameterAndValueContainer resultContainer = new ConfigurationParameterAndValueContainer();
            Dictionary<ConfigurationParameterBase, JsonParameterBase> jasonAndPQZParams = new Dictionary<ConfigurationParameterBase, JsonParameterBase>();
            JsonParameterBase jsonPrm = null;

            //  Build a list of all (Jason configuration parameters - FENROBEX configuration parameter) pairs
            foreach (ConfigurationParameterBase configuration in configurations)
            {                          
                if (Mapping == null)
                {
                    resultContainer.Add(new ConfigurationParameterAndValue(configuration, new NoValue(configuration.ParameterType), PQZStatus.Bad_CommFailure, null));
                }
                else if (Mapping.TryGetConfiguration(configuration.ParameterCode, out jsonPrm))
                {
                    jasonAndPQZParams[configuration] = jsonPrm;
                }
            }

            Dictionary<ConfigurationParameterBase, BaseValue> ans = new Dictionary<ConfigurationParameterBase, BaseValue>();
            PQZStatus status = RetrieveRegularConfigurations(jasonAndPQZParams, ref ans);
            // Reconnects and retries once on Bad_NotConnected_Retry or Good_NoData. If Connect
            // fails, each mapped configuration first gets a NoValue entry carrying Connect's
            // status.
            if (status == PQZStatus.Bad_NotConnected_Retry || status == PQZStatus.Good_NoData)
            {
                PQZStatus connRes = Connect();
                if (connRes != PQZStatus.OK)
                {
                    foreach (ConfigurationParameterBase configuration in jasonAndPQZParams.Keys)
                    {
                        resultContainer.Add(new ConfigurationParameterAndValue(configuration, new NoValue(configuration.ParameterType), connRes, null));
                    }
                }

                status = RetrieveRegularConfigurations(jasonAndPQZParams, ref ans);
                if (status == PQZStatus.OK)
                {
                    foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> kvp in ans)
                    {
                        resultContainer.Add(new ConfigurationParameterAndValue(kvp.Key, kvp.Value, PQZStatus.OK, null));
                    }
                }
            }
            else if (status == PQZStatus.OK)
            {
                // Only an OK status produces entries; any other status leaves the mapped
                // configurations out of the result.
                foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> kvp in ans)
                {
                    resultContainer.Add(new ConfigurationParameterAndValue(kvp.Key, kvp.Value, PQZStatus.OK, null));
                }
            }
            return resultContainer;
        }
        #endregion //Parameters Values


        #region Json and PQZ relations map
        /// <summary>
        /// Adds param to the set for its JSON parameter, creating the set on first use, so several
        /// measurement parameters can share one request entry. Returns false and adds nothing when
        /// param is unmapped.
        /// </summary>
        internal bool GetParameterFromMapping(ref Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jasonAndPQZParams, MeasurementParameterBase param)
        {
            JsonParameter jPrm;
            if (GetParameterFromMapping(param, out jPrm))
            {
                HashSet<MeasurementParameterBase> prms;
                if (!jasonAndPQZParams.TryGetValue(jPrm, out prms))
                {
                    prms = new HashSet<MeasurementParameterBase>();
                    jasonAndPQZParams.Add(jPrm, prms);
                }

                prms.Add(param);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The map's parameter for a measurement parameter (by its code; a harmonic not mapped by its own
        /// order falls back to the map's entry for the parameter without an order).
        /// </summary>
        internal bool GetParameterFromMapping(MeasurementParameterBase param, out JsonParameter jPrm)
        {
            // Fails when Mapping is null. A harmonic parameter tries its own code first and then
            // the code without the harmonic order, so different orders can resolve to one JSON
            // parameter.
            jPrm = null;
            if (Mapping == null)
            {
                return false;
            }
            if (Mapping.TryGetParameter(param.BuidCodeFromParameter(), out jPrm))
            {
                return true;
            }
            return param.IsHarmonicParameter && Mapping.TryGetParameter(param.BuidCodeWithoutHarmonicFromParameter(), out jPrm);
        }
        #endregion //Json and PQZ relations map


        #region Realtime Data

        /// <summary>
        /// Removes connection from GWG to G4 with provides component.
        /// if \"isEmpty\" is true that means that there are no clients using this G4 connection object and it can be removed.
        /// </summary>
        internal void RemoveConnection(Guid connectionID, out bool isEmpty)
        {
            // Removing an unknown connectionID changes nothing. isEmpty is computed under the same
            // lock, so it reflects the state right after this removal.
            lock (_lock)
            {
                isEmpty = false;
                _connectionAndCompIDmap.Remove(connectionID);
                isEmpty = _connectionAndCompIDmap.Count == 0;
            }
        }

        /// <summary>
        /// Stops the realtime engine without logging out, unlike CloseConnection.
        /// </summary>
        internal void StopRealTimeData()
        {
            _rtEngine.Stop();
        }

        /// <summary>
        /// Passes the request straight to the realtime engine, which owns the session state.
        /// </summary>
        internal void StartNewRTSessionOrAddNewParameters(HashSet<MeasurementParameterBase> parameters, Guid? componentID)
        {
            _rtEngine.StartNewRTSessionOrAddNewParameters(parameters, componentID);
        }
        #endregion Realtime Data

        #region FENROBEX.Translator

        /// <summary>
        /// Checks credentials without touching any instance state. It signs in, logs out again on
        /// success and returns true only when the login webErr is 0.
        /// </summary>
        internal static bool ValidateConnection(string ip, string userName, string pswrd)
        {
            //Root:     /goform/signIn
            //Params:   g4pwd, language, liteMode
            string request = String.Format(@"http://{0}/goform/signIn?g4pwd={1}&lang=0&lite=0&g4username={2}", ip, EscapeQueryValue(pswrd), EscapeQueryValue(userName));
            string response;
            string error;
            bool sent;
            try
            {
                // Only AggregateException, which wraps timeouts and network failures from the
                // blocked Task, is caught; other exceptions propagate to the caller.
                sent = TrySendRequest(request, out response, out error);
            }
            catch (AggregateException ex)
            {
                G4JasonGateway.LogError(ex.ToString());
                return false;
            }

            if (sent)
            {
                // Unlike Connect, a null user name is sent as an empty value rather than two quote
                // characters.
                JObject jLogin = JsonConvert.DeserializeObject(response) as JObject;
                string cid = String.Empty;
                string uNid = String.Empty;
                int webErr = 0;
                string errorMsg = String.Empty;

                JToken root = G4JsonUtils.FindRoot(jLogin);
                G4JsonUtils.ParseLoginRequest(ref cid, ref uNid, ref webErr, ref errorMsg, root);

                if (webErr == 0)
                {
                    try
                    {
                        //Root:     /goform/logoutClient
                        //Params:   cID, unID
                        request = String.Format(@"http://{0}/goform/logoutClient?cID={1}&unID={2}", ip, EscapeQueryValue(cid), EscapeQueryValue(uNid));
                        string res, err;
                        // Logs out the probe session on the 10 second client and ignores its
                        // result and any exception, so validation still returns true.
                        TrySendRequest(request, out res, out err, true);
                    }
                    catch (Exception)
                    { }

                    return true;
                }
            }
            else
            {
                G4JasonGateway.LogError(error);
                return false;
            }
            // A nonzero webErr returns false without logging the response.
            return false;
        }

        internal void AddComponentID(System.Guid componentID, System.Guid connectionID)
        {
            lock (_lock)
            {
                // A repeated connectionID replaces its earlier component ID.
                _connectionAndCompIDmap[connectionID] = componentID;
            }
        }

        private static string EscapeQueryValue(string value)
        {
            // Null becomes an empty value; otherwise reserved characters are percent-encoded, e.g.
            // "a b&c" becomes "a%20b%26c", so the value cannot split the query string.
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }
        #endregion //FENROBEX.Translator
    }
}
