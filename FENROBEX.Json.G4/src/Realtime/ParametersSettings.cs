/*
 * Bundle passed to each JsonResult, holding the summary builder, a map from each CalculationBase
 * to its measurement parameters paired with JSON parameters, and each parameter's ParamSyncType.
 * Setters are private, so the references stay fixed after construction, though the dictionaries
 * themselves stay mutable.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.G4.Json;
using System.Collections.Generic;

namespace FENROBEX.Json.G4.Realtime
{
    public class ParametersSettings
    {
        public ParametersSettings(InstantDataSummaryBuilder builder, Dictionary<CalculationBase, Dictionary<MeasurementParameterBase, PQZJsonParameterPair>> parametersByBaseMap, Dictionary<MeasurementParameterBase, ParamSyncType> paramToIsSync)
        {
            SummaryBuilder = builder;
            ParametersByBaseMap = parametersByBaseMap;
            ParamToIsSync = paramToIsSync;
        }

        public InstantDataSummaryBuilder SummaryBuilder { get; private set; }

        public Dictionary<CalculationBase, Dictionary<MeasurementParameterBase, PQZJsonParameterPair>> ParametersByBaseMap { get; private set; }

        public Dictionary<MeasurementParameterBase, ParamSyncType> ParamToIsSync { get; private set; }
    }
}
