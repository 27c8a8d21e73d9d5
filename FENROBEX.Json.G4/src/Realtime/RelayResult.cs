/*
 * Specializes JsonResult for relay data: the constructor passes the parameter mappings and
 * settings to the base class, GetRequest hands request building to G4JsonUtils, and GetValues
 * parses the inherited Response into measurement values.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.Enums;

namespace FENROBEX.Json.G4.Realtime
{
    public class RelayResult : JsonResult
    {         
        public RelayResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, 
                            IEnumerable<JsonParameter> jparameters, ParametersSettings settings) : base(jsonAndPQZParams, jparameters, settings)
        {

        }

        public override string GetRequest(string IP, string cid, string unID)
        {
            return G4JsonUtils.CreateRELAYCommonRequest(IP, cid, unID);
        }

        public override Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues()
        {
            // The shared parser is given the Relay parameter type, and its result pairs a map from
            // measurement parameter to value with an overall PQZStatus.
            return G4JsonUtils.Parse_DI_RELAY_DO(this.Response, this.Parameters, JsonParameterType.Relay);
        }
    }

}
