/*
 * Groups a list of measurement parameters with the network and feeder numbers they belong to; the
 * constructor only stores its arguments, so Signals refers to the caller's list itself, not a
 * copy.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Tasks.ExportComtradeTask.Data
{
    public class ComponentSignals
    {
        public uint NetworkNumber { get; set; }
        public uint FeederNumber { get; set; }
        public List<NetworkFeederMeasurementParameter> Signals { get; set; }
        public ComponentSignals(uint netNum, uint feederNum, List<NetworkFeederMeasurementParameter> signals)
        {
            NetworkNumber = netNum;
            FeederNumber = feederNum;
            Signals = signals;
        }
    }
}
