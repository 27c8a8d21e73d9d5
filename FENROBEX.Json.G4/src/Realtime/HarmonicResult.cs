/*
 * Realtime result for harmonics. It chooses between a power and a voltage harmonics request, built
 * from RequestedParameters and the parameter map. It parses the reply with Prefix passed alongside
 * both maps, and the request choice is fixed by the isPower flag given to the polling constructor.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.G4.Json;
using System;

namespace FENROBEX.Json.G4.Realtime
{
    class HarmonicResult : JsonResult
    {
        /// <summary>
        /// Only the first constructor sets this. The constructor taking a stored response leaves it
        /// false, so GetRequest on such an instance builds the voltage request.
        /// </summary>
        bool _isPower;

        public HarmonicResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, string prefix, ParametersSettings settings, bool isPower)
            : base(jsonAndPQZParams, jparameters, settings)
        {
            Prefix = prefix;
            _isPower = isPower;
        }

        public HarmonicResult(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> prms, DateTime timestamp, IEnumerable<JsonParameter> requested, string response,string prefix, ParametersSettings prmSettings) 
            : base(prms, timestamp, requested, response, prmSettings)
        {
            Prefix = prefix;
        }

        public string Prefix { get; set; }

        public override string GetRequest(string IP, string cid, string unID)
        {
            if(_isPower)
                return G4JsonUtils.CreatePWRHarmonicsRequest(RequestedParameters, Parameters, IP, cid, unID);
            else
                return G4JsonUtils.CreateVoltageHarmonicsRequest(RequestedParameters, Parameters, IP, cid, unID);
        }

        public override Tuple<Dictionary<MeasurementParameterBase, BaseValue>, PQZStatus> GetValues()
        {
            return G4JsonUtils.ParseHarmonics(Response, Prefix, Parameters, RequestedParameters);
        }
    }
}
