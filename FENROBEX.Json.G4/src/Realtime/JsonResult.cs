/*
 * Base for realtime JSON results, plus a pair type that links a measurement parameter to its JSON
 * parameter. Each subclass supplies GetRequest to build request text and GetValues to parse
 * Response into per-parameter values plus a status. The base holds the shared maps, the requested
 * list, the response, the timestamp and the settings. The polling constructor leaves Response and
 * TimeStamp at their defaults until assigned.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using System;
using System.Collections.Generic;

namespace FENROBEX.Json.G4.Realtime
{
    public class PQZJsonParameterPair
    {
        public PQZJsonParameterPair(MeasurementParameterBase p, JsonParameter jprm)
        {
            PQZParameter = p;
            JParameter = jprm;
        }
        public MeasurementParameterBase PQZParameter { get; set; }
        public JsonParameter JParameter { get; set; }
    }

    public abstract class JsonResult
    {
        public abstract Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues();

        public abstract string GetRequest(string IP, string cid, string unID);

        public JsonResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> prms, DateTime timestamp, IEnumerable<JsonParameter> requested, string response, ParametersSettings prmSettings)
        {
            Parameters = prms;
            Response = response;
            // This is copied into a new list, so later changes to the caller's sequence do not
            // alter the requested set. The polling constructor keeps the caller's sequence as
            // given.
            RequestedParameters = new List<JsonParameter>(requested);
            Response = response;
            TimeStamp = timestamp;
            ParameterSettings = prmSettings;
        }

        public JsonResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, ParametersSettings settings)
        {
            Parameters = jsonAndPQZParams;
            RequestedParameters = jparameters;
            ParameterSettings = settings;
        }

        public Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> Parameters { get; set; }

        public DateTime TimeStamp { get; set; }

        public IEnumerable<JsonParameter> RequestedParameters { get; set; }

        public string Response { get; set; }

        public ParametersSettings ParameterSettings { get; private set; }
    }
}
