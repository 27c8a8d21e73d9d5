/*
 * Wraps a map from each synchronization interval to its set of measurement parameters; the
 * constructor keeps the given dictionary itself, so later changes by the caller show through
 * SyncToMsrPrmMap.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// parameter related to report results
    /// </summary>
    public class SyncToMeasurementParamSet
    {
        public Dictionary<IntervalSynchronized, HashSet<MeasurementParameterBase>> SyncToMsrPrmMap { get; private set; }

        public SyncToMeasurementParamSet(Dictionary<IntervalSynchronized, HashSet<MeasurementParameterBase>> syncToMsrPrmMap)
        {
            SyncToMsrPrmMap = syncToMsrPrmMap;
        }
    }
}
