/*
 * Realtime result for phasors, constructed either empty for polling or from a stored response and
 * timestamp. The request takes only the address and identifiers, not RequestedParameters.
 * GetValues hands Response, the parameter map and RequestedParameters to the phasor parser.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using System;

namespace FENROBEX.Json.G4.Realtime
{
    public class PhasorResult : JsonResult
    {
        public PhasorResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, ParametersSettings settings)
            : base(jsonAndPQZParams, jparameters, settings)
        {
        }

        public PhasorResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> prms, DateTime timestamp, IEnumerable<JsonParameter> requested, string response, ParametersSettings prmSettings) 
            : base(prms, timestamp, requested, response, prmSettings)
        {
        }

        public override string GetRequest(string IP, string cid, string unID)
        {
            return G4JsonUtils.GetPhasorRequest(IP, cid, unID);
        }

        public override Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues()
        {
            return G4JsonUtils.ParsePhasors(Response, Parameters, RequestedParameters);
        }
    }
}
