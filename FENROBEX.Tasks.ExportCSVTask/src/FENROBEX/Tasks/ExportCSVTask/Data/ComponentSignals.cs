/*
 * Groups the measurement parameters chosen for one feeder, which is identified by its network
 * number and feeder number.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using System.Collections.Generic;

namespace FENROBEX.Tasks.ExportCSVTask.Data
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
            // The list reference is stored as given, so later changes made by the caller show up
            // here too.
            Signals = signals;
        }
    }
}
