using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json.Enums;
using Newtonsoft.Json.Linq;

namespace FENROBEX.G4.Json
{
    /// <summary>
    /// The G4's JSON web interface (goform pages): the request URLs and the reading of the replies.
    /// Every reply is a JSON object whose data sits under "jsonData"; "websError" is 0 when the request was
    /// served (-95 when the session is no longer known, -96 when the sign-in was refused). A read of several
    /// values names them a0, b0, c0, ... in the request (rqCnt of them) and the reply gives each value under
    /// the same key; the phasor, digital input, relay and digital output pages give each value under the
    /// parameter's own code; the harmonics pages give under each key the list of the harmonic orders' values.
    /// </summary>
    public static partial class G4JsonUtils
    {
        private const string ROOT = "jsonData";
        private const string WEBS_ERROR = "websError";
        private const int SESSION_NOT_FOUND = -95;
        private static readonly HttpClient _httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        #region sign in

        public static JToken FindRoot(JObject response)
        {
            return response?[ROOT] ?? response;
        }

        public static void ParseLoginRequest(ref string cid, ref string unid, ref int webErr, ref string error, JToken root)
        {
            if (root == null)
            {
                webErr = -1;
                return;
            }
            cid = (string)root["cID"] ?? cid;
            unid = (string)root["unID"] ?? unid;
            webErr = (int?)root[WEBS_ERROR] ?? 0;
            error = (string)root["error"] ?? error;
        }

        #endregion

        #region requests

        public static string CreateCommonRequest(IEnumerable<JsonParameter> parameters, string ip, string cid, string unID)
        {
            return CreateCommonRequest(parameters.Select(p => p.Code), ip, cid, unID);
        }

        public static string CreateCommonRequest(IEnumerable<string> codes, string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getConfData", cid, unID, codes);
        }

        public static string CreateVoltageHarmonicsRequest(IEnumerable<JsonParameter> parameters, Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getHarmonics", cid, unID, parameters.Select(p => p.Code));
        }

        public static string CreatePWRHarmonicsRequest(IEnumerable<JsonParameter> parameters, Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getPwrHarmonics", cid, unID, parameters.Select(p => p.Code));
        }

        public static string CreatePhasorRequest(string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getPhasors", cid, unID, null);
        }

        public static string GetPhasorRequest(string ip, string cid, string unID)
        {
            return CreatePhasorRequest(ip, cid, unID);
        }

        public static string CreateDICommonRequest(string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getDIData", cid, unID, null);
        }

        public static string CreateRELAYCommonRequest(string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getRelayData", cid, unID, null);
        }

        public static string CreateDOCommonRequest(string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getDOData", cid, unID, null);
        }

        /// <summary>
        /// Reads one configuration value of a device without signing in (cID -2), e.g. its site name (code 35).
        /// </summary>
        public static async Task<string> GetCodeNoConnection(string ip, string code)
        {
            string response = await (await _httpClient.GetAsync(CreateRequest(ip, "getConfData", "-2", null, new[] { code }))).Content.ReadAsStringAsync();
            JToken root = FindRoot(JObject.Parse(response));
            int webErr = (int?)root[WEBS_ERROR] ?? 0;
            if (webErr != 0)
            {
                throw new Exception("Device answered with error " + webErr);
            }
            return (string)root[RequestKey(0)];
        }

        private static string CreateRequest(string ip, string page, string cid, string unID, IEnumerable<string> codes)
        {
            StringBuilder request = new StringBuilder();
            request.AppendFormat("http://{0}/goform/{1}?cID={2}", ip, page, Uri.EscapeDataString(cid ?? string.Empty));
            if (unID != null)
            {
                request.AppendFormat("&unID={0}", Uri.EscapeDataString(unID));
            }
            if (codes != null)
            {
                List<string> codeList = codes.ToList();
                request.AppendFormat("&rqCnt={0}", codeList.Count);
                for (int i = 0; i < codeList.Count; i++)
                {
                    request.AppendFormat("&{0}={1}", RequestKey(i), Uri.EscapeDataString(codeList[i]));
                }
            }
            return request.ToString();
        }

        /// <summary>
        /// a0 for the first value of a request, b0 for the second...
        /// </summary>
        private static string RequestKey(int index)
        {
            return ((char)('a' + index)).ToString() + "0";
        }

        #endregion

        #region replies

        public static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> ParseCommonResponse(string response,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> requested)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            Dictionary<MeasurementParameterBase, BaseValue> values = new Dictionary<MeasurementParameterBase, BaseValue>();
            if (status != PQZStatus.OK)
                return Tuple.Create(values, status);
            int index = 0;
            foreach (JsonParameter parameter in requested)
            {
                AddValues(values, jsonAndPQZParams, parameter, root[RequestKey(index++)]);
            }
            return Tuple.Create(values, values.Count > 0 ? PQZStatus.OK : PQZStatus.Good_NoData);
        }

        public static Tuple<Dictionary<ConfigurationParameterBase, BaseValue>, PQZStatus> ParseConfigurationCommonResponse(string response,
            Dictionary<ConfigurationParameterBase, JsonParameterBase> jsonAndPQZParams)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            Dictionary<ConfigurationParameterBase, BaseValue> values = new Dictionary<ConfigurationParameterBase, BaseValue>();
            if (status != PQZStatus.OK)
                return Tuple.Create(values, status);
            int index = 0;
            foreach (KeyValuePair<ConfigurationParameterBase, JsonParameterBase> pair in jsonAndPQZParams)
            {
                JToken value = root[RequestKey(index++)];
                if (value != null && value.Type != JTokenType.Null)
                {
                    values[pair.Key] = ConfigurationParametersUtils.GetConfigurationValue(pair.Key.ParameterType, Text(value));
                }
            }
            return Tuple.Create(values, values.Count > 0 ? PQZStatus.OK : PQZStatus.Good_NoData);
        }

        public static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> ParseHarmonics(string response, string valuesPrefix,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> requested)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            Dictionary<MeasurementParameterBase, BaseValue> values = new Dictionary<MeasurementParameterBase, BaseValue>();
            if (status != PQZStatus.OK)
                return Tuple.Create(values, status);
            JToken data = root[valuesPrefix] ?? root;
            int index = 0;
            foreach (JsonParameter parameter in requested)
            {
                JArray orders = data[RequestKey(index++)] as JArray;
                HashSet<MeasurementParameterBase> pqzParams;
                if (orders == null || !jsonAndPQZParams.TryGetValue(parameter, out pqzParams))
                    continue;
                foreach (MeasurementParameterBase pqzParam in pqzParams)
                {
                    // The list starts at order 1; a parameter without a harmonic order takes the first.
                    int order = pqzParam.HarmonicNum ?? 1;
                    if (order >= 1 && order <= orders.Count)
                    {
                        values[pqzParam] = ToValue(orders[order - 1]);
                    }
                }
            }
            return Tuple.Create(values, values.Count > 0 ? PQZStatus.OK : PQZStatus.Good_NoData);
        }

        public static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> ParsePhasors(string response,
            IEnumerable<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();
            foreach (MeasurementParameterBase parameter in parameters)
            {
                JsonParameter jsonParameter;
                if (mapping != null && mapping.TryGetParameter(parameter.BuidCodeFromParameter(), out jsonParameter))
                {
                    HashSet<MeasurementParameterBase> pqzParams;
                    if (!jsonAndPQZParams.TryGetValue(jsonParameter, out pqzParams))
                    {
                        jsonAndPQZParams[jsonParameter] = pqzParams = new HashSet<MeasurementParameterBase>();
                    }
                    pqzParams.Add(parameter);
                }
            }
            return ParsePhasors(response, jsonAndPQZParams, jsonAndPQZParams.Keys);
        }

        public static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> ParsePhasors(string response,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> requested)
        {
            return ParseByCode(response, jsonAndPQZParams, requested);
        }

        public static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> Parse_DI_RELAY_DO(string response,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, JsonParameterType type)
        {
            return ParseByCode(response, jsonAndPQZParams, jsonAndPQZParams.Keys.Where(p => p.JParameterType == type));
        }

        private static Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> ParseByCode(string response,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> requested)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            Dictionary<MeasurementParameterBase, BaseValue> values = new Dictionary<MeasurementParameterBase, BaseValue>();
            if (status != PQZStatus.OK)
                return Tuple.Create(values, status);
            foreach (JsonParameter parameter in requested.ToList())
            {
                AddValues(values, jsonAndPQZParams, parameter, root[parameter.Code]);
            }
            return Tuple.Create(values, values.Count > 0 ? PQZStatus.OK : PQZStatus.Good_NoData);
        }

        private static PQZStatus ReadRoot(string response, out JToken root)
        {
            root = null;
            if (string.IsNullOrEmpty(response))
                return PQZStatus.Good_NoData;
            JObject reply;
            try
            {
                reply = JObject.Parse(response);
            }
            catch (Exception)
            {
                return PQZStatus.ResponseError;
            }
            root = FindRoot(reply);
            int webErr = (int?)root[WEBS_ERROR] ?? 0;
            if (webErr == SESSION_NOT_FOUND)
                return PQZStatus.Bad_NotConnected_Retry;
            return webErr == 0 ? PQZStatus.OK : PQZStatus.ResponseError;
        }

        private static void AddValues(Dictionary<MeasurementParameterBase, BaseValue> values,
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, JsonParameter parameter, JToken value)
        {
            HashSet<MeasurementParameterBase> pqzParams;
            if (value == null || value.Type == JTokenType.Null || !jsonAndPQZParams.TryGetValue(parameter, out pqzParams))
                return;
            foreach (MeasurementParameterBase pqzParam in pqzParams)
            {
                values[pqzParam] = parameter.JParameterType == JsonParameterType.DI || parameter.JParameterType == JsonParameterType.DO || parameter.JParameterType == JsonParameterType.Relay
                    ? new FENROBEXValue<byte>(byte.Parse(Text(value), CultureInfo.InvariantCulture), FENROBEXType.UINT1)
                    : ToValue(value);
            }
        }

        /// <summary>
        /// A number is a REAL4 value; a list of numbers (a phasor's amplitude and angle) an ARRAY value.
        /// </summary>
        private static BaseValue ToValue(JToken value)
        {
            JArray array = value as JArray;
            if (array != null)
            {
                return new FENROBEXValue<ListValuesContainer<float>>(new ListValuesContainer<float>(array.Select(v => float.Parse(Text(v), CultureInfo.InvariantCulture)).ToList()), FENROBEXType.ARRAY);
            }
            return new FENROBEXValue<float>(float.Parse(Text(value), CultureInfo.InvariantCulture), FENROBEXType.REAL4);
        }

        private static string Text(JToken value)
        {
            return value.Type == JTokenType.String ? (string)value : value.ToString(Newtonsoft.Json.Formatting.None);
        }

        #endregion
    }
}
