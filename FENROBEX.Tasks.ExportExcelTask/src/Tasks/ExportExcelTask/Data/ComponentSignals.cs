/*
 * Holds a network number and a feeder number together with a list of measurement parameters. The
 * constructor stores the given list reference as is, so later changes to that list show through
 * Signals.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Tasks.ExportExcelTask.Data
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
