/*
 * Realtime result for relay readings. The three-argument base constructor stores the parameter
 * maps and settings, and GetRequest builds the shared relay request from the address and
 * identifiers. GetValues passes whatever Response holds to the DI/relay/DO parser, told to read
 * relay entries.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.Enums;

namespace FENROBEX.Json.G4.Realtime
{
    public class ClampResult : JsonResult
    {
        public ClampResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, ParametersSettings settings)
            : base(jsonAndPQZParams, jparameters, settings)
        {
        }

        public override string GetRequest(string IP, string cid, string unID)
        {
            return G4JsonUtils.CreateRELAYCommonRequest(IP, cid, unID);
        }

        public override Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues()
        {
            return G4JsonUtils.Parse_DI_RELAY_DO(Response, Parameters, JsonParameterType.Relay);
        }
    }
}
