/*
 * Realtime result for the common parameter set. It is built either empty for polling or from a
 * stored response and timestamp. GetRequest builds a request listing RequestedParameters, and
 * GetValues turns Response into values keyed by measurement parameter, together with a status.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;

namespace FENROBEX.Json.G4.Realtime
{
    class CommonParametersResult : JsonResult
    {
        /// <summary>
        /// These fields hold the references given to the polling constructor, which also passes
        /// them to the base. The constructor taking a stored response leaves them null.
        /// </summary>
        private IEnumerable<JsonParameter> jparameters;
        private Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams;
        private ParametersSettings settings;

        public CommonParametersResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, ParametersSettings settings)
            : base(jsonAndPQZParams, jparameters, settings)
        {
            this.jsonAndPQZParams = jsonAndPQZParams;
            this.jparameters = jparameters;
            this.settings = settings;
    }

        public CommonParametersResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> prms, DateTime timestamp, IEnumerable<JsonParameter> requested, string response, ParametersSettings prmSettings)
            : base(prms, timestamp, requested, response, prmSettings)
        {
        }

        public override string GetRequest(string IP, string cid, string unID)
        {
            return G4JsonUtils.CreateCommonRequest(RequestedParameters, IP, cid, unID);
        }

        public override Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues()
        {
            // A null or empty Response yields a null value map with ResponseError, so the parser
            // is only reached when there is text to read.
            if (string.IsNullOrEmpty(Response))
                return new Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus>(null, PQZStatus.ResponseError);
            return G4JsonUtils.ParseCommonResponse(Response, Parameters, RequestedParameters);
        }
    }
}
