/*
 * Holds a high and a low bound for one real-time aggregation type.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class EnergyLimit
    {
        public double High { get; set; }
        public double Low { get; set; }
        public RTAggregationType EnergyType { get; set; }
    }
}
