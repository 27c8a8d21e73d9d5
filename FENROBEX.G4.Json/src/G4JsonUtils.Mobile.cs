using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Device.G4.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.G4.Json.DataStructures;
using FENROBEX.G4.Json.Enums;
using Newtonsoft.Json.Linq;
using TelroLor;

namespace FENROBEX.G4.Json
{
    /// <summary>
    /// The requests and replies of the G4 web interface in the forms the mobile app's G4 gateway uses: PQZ
    /// measurement and configuration parameters in, PQZ records out. Configuration reads and writes go
    /// through the map's parameter codes (getConfData / setConfData), values that the map translates are
    /// translated back through the same table; the clamp pages (getClampsInfo / setClampSim) give each
    /// clamp's sensor, simulation behaviours and ranges; a websError of -96 on a write is a refused
    /// permission, -95 a session the device recovered (the write resumes after the step in "errorId").
    /// </summary>
    public static partial class G4JsonUtils
    {
        private const int PERMISSION_DENIED = -96;

        #region measurement parameters

        /// <summary>
        /// The JSON group a measurement parameter is read with, from its group's name.
        /// </summary>
        public static JsonParameterType ParseType(string groupCode)
        {
            string group = (groupCode ?? string.Empty).ToUpperInvariant();
            if (group.StartsWith("WAVE") && !group.Contains("STAT"))
                return JsonParameterType.Waveform;
            if (group.Contains("PHASOR"))
                return JsonParameterType.Phasor;
            if (group.Contains("HARMONIC") && group.Contains("POWER"))
                return JsonParameterType.PowerHarmonics;
            if (group.Contains("HARM"))
                return JsonParameterType.VoltageCurrentHarmonics;
            return JsonParameterType.Common;
        }

        /// <summary>
        /// The map's JSON parameter of each PQZ parameter (those the map knows).
        /// </summary>
        public static Dictionary<MeasurementParameterBase, JsonParameter> CreateMappingFromPQSCADAToJson(IEnumerable<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            Dictionary<MeasurementParameterBase, JsonParameter> result = new Dictionary<MeasurementParameterBase, JsonParameter>();
            foreach (MeasurementParameterBase parameter in parameters)
            {
                JsonParameter jsonParameter;
                if (mapping.TryGetParameter(parameter.BuidCodeFromParameter(), out jsonParameter))
                {
                    result[parameter] = jsonParameter;
                }
            }
            return result;
        }

        private static Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> GroupByJson(IEnumerable<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();
            foreach (KeyValuePair<MeasurementParameterBase, JsonParameter> pair in CreateMappingFromPQSCADAToJson(parameters, mapping))
            {
                HashSet<MeasurementParameterBase> pqzParams;
                if (!jsonAndPQZParams.TryGetValue(pair.Value, out pqzParams))
                {
                    jsonAndPQZParams[pair.Value] = pqzParams = new HashSet<MeasurementParameterBase>();
                }
                pqzParams.Add(pair.Key);
            }
            return jsonAndPQZParams;
        }

        public static string CreateCommonRequest(string ip, string cid, string unID, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            return CreateCommonRequest(GroupByJson(parameters, mapping).Keys, ip, cid, unID);
        }

        public static string CreateVoltageHarmonicsRequest(string ip, string cid, string unID, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            var jsonAndPQZParams = GroupByJson(parameters, mapping);
            return CreateVoltageHarmonicsRequest(jsonAndPQZParams.Keys, jsonAndPQZParams, ip, cid, unID);
        }

        public static string CreatePWRHarmonicsRequest(List<MeasurementParameterBase> parameters, G4JsonMap mapping, string ip, string cid, string unID)
        {
            var jsonAndPQZParams = GroupByJson(parameters, mapping);
            return CreatePWRHarmonicsRequest(jsonAndPQZParams.Keys, jsonAndPQZParams, ip, cid, unID);
        }

        public static string CreatePhasorRequest(List<MeasurementParameterBase> parameters, G4JsonMap mapping, string ip, string cid, string unID)
        {
            return CreatePhasorRequest(ip, cid, unID);
        }

        public static FENROBEXRecordBase ProcessCommonResponse(string response, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            var jsonAndPQZParams = GroupByJson(parameters, mapping);
            return ToInstantDataRecord(ParseCommonResponse(response, jsonAndPQZParams, jsonAndPQZParams.Keys));
        }

        public static FENROBEXRecordBase ProcessVoltageCurrentHarmonics(string response, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            var jsonAndPQZParams = GroupByJson(parameters, mapping);
            return ToInstantDataRecord(ParseHarmonics(response, string.Empty, jsonAndPQZParams, jsonAndPQZParams.Keys));
        }

        public static FENROBEXRecordBase ProcessPowerHarmonics(string response, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            var jsonAndPQZParams = GroupByJson(parameters, mapping);
            return ToInstantDataRecord(ParseHarmonics(response, string.Empty, jsonAndPQZParams, jsonAndPQZParams.Keys));
        }

        public static FENROBEXRecordBase ProcessPhasors(string response, List<MeasurementParameterBase> parameters, G4JsonMap mapping)
        {
            return ToInstantDataRecord(ParsePhasors(response, parameters, mapping));
        }

        private static FENROBEXRecordBase ToInstantDataRecord(Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> values)
        {
            if (values.Item2 != PQZStatus.OK && values.Item2 != PQZStatus.Good_NoData)
            {
                return new ErrorRecord(null, values.Item2);
            }
            MeasurementParameterAndValueContainer container = new MeasurementParameterAndValueContainer();
            foreach (KeyValuePair<MeasurementParameterBase, BaseValue> pair in values.Item1)
            {
                container.Add(pair.Key, pair.Value);
            }
            return new InstantDataRecord(null, container);
        }

        /// <summary>
        /// The waveform page: the samples of each requested channel, a list under its request key.
        /// </summary>
        public static string CreateWaveformRequest(List<MeasurementParameterBase> parameters, string ip, string cid, string unID,
            Dictionary<MeasurementParameterBase, JsonParameter> pqzToJson)
        {
            return CreateRequest(ip, "getWaveform", cid, unID, WaveformSources(parameters, pqzToJson).Select(p => p.Code));
        }

        private static List<JsonParameter> WaveformSources(List<MeasurementParameterBase> parameters, Dictionary<MeasurementParameterBase, JsonParameter> pqzToJson)
        {
            return parameters.Where(pqzToJson.ContainsKey).Select(p => pqzToJson[p]).Distinct().ToList();
        }

        /// <summary>
        /// The samples of each parameter, spread evenly over the requested time range.
        /// </summary>
        public static FENROBEXRecordBase ProcessWaveformResponse(PQZDateTime startTime, PQZDateTime endTime, string response,
            List<MeasurementParameterBase> parameters, Dictionary<MeasurementParameterBase, JsonParameter> pqzToJson)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            if (status != PQZStatus.OK)
            {
                return new ErrorRecord(null, status);
            }
            List<JsonParameter> sources = WaveformSources(parameters, pqzToJson);
            MeasurementParameterAndValuesContainer container = new MeasurementParameterAndValuesContainer();
            int samples = 0;
            foreach (MeasurementParameterBase parameter in parameters.Where(pqzToJson.ContainsKey))
            {
                JArray values = root[RequestKey(sources.IndexOf(pqzToJson[parameter]))] as JArray;
                if (values == null)
                    continue;
                container.Add(parameter, values.Select(v => (BaseValue)new FENROBEXValue<float>(float.Parse(Text(v), CultureInfo.InvariantCulture), FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4)).ToList());
                samples = Math.Max(samples, values.Count);
            }
            List<PQZDateTime> timeStamps = new List<PQZDateTime>();
            long step = samples > 1 ? (endTime.TicksTelroLor - startTime.TicksTelroLor) / (samples - 1) : 0;
            for (int i = 0; i < samples; i++)
            {
                timeStamps.Add(new PQZDateTime(startTime.TicksTelroLor + i * step));
            }
            return new BaseDataRecord(null, samples > 0 ? PQZStatus.OK : PQZStatus.Good_NoData, startTime, endTime, startTime, endTime, timeStamps, container);
        }

        #endregion

        #region configuration

        /// <summary>
        /// Reads configuration parameters: one request key per parameter, in the given order, under the
        /// parameter's code in the map.
        /// </summary>
        public static string CreateConfigurationRequest(string ip, string cid, string unID, IEnumerable<ConfigurationParameterBase> parameters, G4JsonMap mapping)
        {
            string g4Value;
            return CreateRequest(ip, "getConfData", cid, unID, parameters.Select(p => mapping.GetJsonCode(p, null, out g4Value).ToString(CultureInfo.InvariantCulture)));
        }

        public static string CreateGetDateRequest(string ip, string cid, string unID, ConfigurationParameterBase dateParameter, G4JsonMap mapping)
        {
            return CreateConfigurationRequest(ip, cid, unID, new[] { dateParameter }, mapping);
        }

        /// <summary>
        /// The values of a getConfData reply, the i-th parameter under the i-th request key; a value that the
        /// map translates into a device code is translated back.
        /// </summary>
        public static Tuple<ConfigurationParameterAndValueContainer, PQZStatus> ParseConfigurations(string response, IEnumerable<ConfigurationParameterBase> parameters, G4JsonMap mapping)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            if (status != PQZStatus.OK)
                return Tuple.Create(container, status);
            int index = 0;
            foreach (ConfigurationParameterBase parameter in parameters.ToList())
            {
                JToken value = root[RequestKey(index++)];
                if (value == null || value.Type == JTokenType.Null)
                    continue;
                string text = FromDeviceCode(parameter, Text(value), mapping);
                container.Add(parameter, ConfigurationParametersUtils.GetConfigurationValue(parameter.ParameterType, text));
            }
            return Tuple.Create(container, container.Count > 0 ? PQZStatus.OK : PQZStatus.Good_NoData);
        }

        /// <summary>
        /// The PQZ value whose device code (by the map's table) is the given one; the text itself when the
        /// setting has no table.
        /// </summary>
        private static string FromDeviceCode(ConfigurationParameterBase parameter, string deviceValue, G4JsonMap mapping)
        {
            string g4Value;
            for (int candidate = 0; candidate <= byte.MaxValue; candidate++)
            {
                string pqzValue = candidate.ToString(CultureInfo.InvariantCulture);
                mapping.GetJsonCode(parameter, pqzValue, out g4Value);
                if (g4Value != null && g4Value == deviceValue)
                    return pqzValue;
            }
            return deviceValue;
        }

        /// <summary>
        /// Writes one configuration value (setConfData, param = the parameter's code, val = the value or its
        /// device code).
        /// </summary>
        public static string CreateSetConfigurationRequest(string ip, string cid, string unID, ConfigurationParameterBase parameter, BaseValue value, G4JsonMap mapping)
        {
            string pqzValue = value?.ToStringOneWord();
            string g4Value;
            int code = mapping.GetJsonCode(parameter, pqzValue, out g4Value);
            return string.Format(CultureInfo.InvariantCulture, "http://{0}/goform/setConfData?cID={1}&unID={2}&param={3}&val={4}",
                ip, Uri.EscapeDataString(cid ?? string.Empty), Uri.EscapeDataString(unID ?? string.Empty), code, Uri.EscapeDataString(g4Value ?? pqzValue ?? string.Empty));
        }

        /// <summary>
        /// Sets the device clock (the date-time setting, code 4102, with its yy/mm/dd/hr/min/sec fields).
        /// </summary>
        public static string CreatSetDateRequest(string ip, string cid, string unID, PQZDateTime dateTime, G4JsonMap mapping)
        {
            return string.Format(CultureInfo.InvariantCulture, "http://{0}/goform/setConfData?cID={1}&unID={2}&param=4102&yy:{3}&mm:{4:00}&dd:{5:00}&hr:{6:00}&min:{7:00}&sec:{8:00}",
                ip, Uri.EscapeDataString(cid ?? string.Empty), Uri.EscapeDataString(unID ?? string.Empty),
                dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        public static PQZStatus ParseSetConfigurationResponse(string response, G4JsonMap mapping, ref int errorId)
        {
            JToken root;
            int webErr = ReadWebError(response, out root);
            if (root != null)
            {
                errorId = (int?)root["errorId"] ?? errorId;
            }
            return WriteStatus(webErr);
        }

        public static Tuple<ConfigurationParameterAndValueContainer, PQZStatus> ParseDateTimeResponse(string response, ConfigurationParameterBase dateParameter, G4JsonMap mapping)
        {
            JToken root;
            PQZStatus status = WriteStatus(ReadWebError(response, out root));
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            if (status == PQZStatus.OK && root[RequestKey(0)] != null)
            {
                container = ParseConfigurations(response, new[] { dateParameter }, mapping).Item1;
            }
            return Tuple.Create(container, status);
        }

        #endregion

        #region operations

        public static void ParseLoginRequest(string response, ref string cid, ref string unid, ref int webErr, ref string error)
        {
            JToken root = null;
            try
            {
                root = FindRoot(JObject.Parse(response));
            }
            catch (Exception)
            {
            }
            ParseLoginRequest(ref cid, ref unid, ref webErr, ref error, root);
        }

        /// <summary>
        /// The status of a sign-in's websError.
        /// </summary>
        public static PQZStatus ParseReturnCode(int webErr)
        {
            switch (webErr)
            {
                case 0:
                    return PQZStatus.OK;
                case PERMISSION_DENIED:
                    return PQZStatus.WRONG_CREDENTIALS;
                case SESSION_NOT_FOUND:
                    return PQZStatus.DEVICE_SESSION_WAS_LOST;
                default:
                    return PQZStatus.GENERAL_ERROR;
            }
        }

        public static PQZStatus ParseRebootResponse(string response)
        {
            JToken root;
            return WriteStatus(ReadWebError(response, out root));
        }

        public static string CreateClampRequest(string ip, string cid, string unID)
        {
            return CreateRequest(ip, "getClampsInfo", cid, unID, null);
        }

        /// <summary>
        /// Sets a clamp's two simulation controls (ch is the clamp's index from 0).
        /// </summary>
        public static string CreateSetClampSimulationBehaviorRequest(string ip, string cid, string unID, int clampIndex, int ctrl2Behavior, int ctrl1Behavior)
        {
            return string.Format(CultureInfo.InvariantCulture, "http://{0}/goform/setClampSim?cID={1}&unID={2}&ch={3}&ctrl1={4}&ctrl2={5}",
                ip, Uri.EscapeDataString(cid ?? string.Empty), Uri.EscapeDataString(unID ?? string.Empty), clampIndex, ctrl1Behavior, ctrl2Behavior);
        }

        public static PQZStatus ParseSetClampBehaviorResponse(string response)
        {
            JToken root;
            return WriteStatus(ReadWebError(response, out root));
        }

        /// <summary>
        /// The clamps of a getClampsInfo reply by their number (from 1): "clamps" is a list of objects with
        /// "ch", "type", "simBehaviors" (the behaviours it offers), "simBehavior" (the one set), "ranges" and
        /// "range".
        /// </summary>
        public static Tuple<Dictionary<uint, ClampInfo>, PQZStatus> ParseClampsInfo(string response)
        {
            JToken root;
            PQZStatus status = ReadRoot(response, out root);
            Dictionary<uint, ClampInfo> clamps = new Dictionary<uint, ClampInfo>();
            if (status != PQZStatus.OK)
                return Tuple.Create(clamps, status);
            JArray list = root["clamps"] as JArray;
            if (list == null)
                return Tuple.Create(clamps, PQZStatus.UNABLE_TO_PARSE_RESPONSE);
            foreach (JToken clamp in list)
            {
                ClampInfo info = new ClampInfo
                {
                    Channel = (uint)clamp["ch"],
                    Type = (ClampTypeEnum)(int)clamp["type"],
                    OptionalSimulationBehavior = (clamp["simBehaviors"] as JArray ?? new JArray()).Select(b => (SimulationBehaviorTypeEnum)(int)b).ToList(),
                    SelectedSimulationBehavior = (SimulationBehaviorTypeEnum)((int?)clamp["simBehavior"] ?? 0),
                    OptionalRange = (clamp["ranges"] as JArray ?? new JArray()).Select(r => (double)r).ToList(),
                    SelectedRange = (double?)clamp["range"] ?? 0
                };
                clamps[info.Channel] = info;
            }
            return Tuple.Create(clamps, PQZStatus.OK);
        }

        private static int ReadWebError(string response, out JToken root)
        {
            root = null;
            try
            {
                root = FindRoot(JObject.Parse(response));
            }
            catch (Exception)
            {
                return int.MinValue;
            }
            return (int?)root[WEBS_ERROR] ?? 0;
        }

        private static PQZStatus WriteStatus(int webErr)
        {
            switch (webErr)
            {
                case 0:
                    return PQZStatus.OK;
                case PERMISSION_DENIED:
                    return PQZStatus.DEVICE_PERMISSION_DENIED;
                case SESSION_NOT_FOUND:
                    return PQZStatus.DEVICE_SESSION_IS_RECOVERED;
                case int.MinValue:
                    return PQZStatus.UNABLE_TO_PARSE_RESPONSE;
                default:
                    return PQZStatus.UI_SET_CONF_ERROR;
            }
        }

        #endregion
    }
}
