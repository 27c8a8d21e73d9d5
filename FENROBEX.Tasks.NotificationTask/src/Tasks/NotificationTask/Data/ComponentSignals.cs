/*
 * Pairs a list of feeder measurement parameters with the network and feeder numbers they belong
 * to.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Tasks.NotificationTask.Data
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
            // The list reference is stored as given, so later changes to the caller's list show
            // here.
            Signals = signals;
        }
    }
}
