/*
 * Holds one series for the cost-versus-consumption chart and has no logic of its own.
 * CostVsConsumptionDataSource carries these in its Series, and Currency can be set only inside
 * this assembly.
 */
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.EnergyModule.Utils;


namespace FENROBEX.Client.EnergyModule.Data
{
    public class CostSeries
    {
        public List<double> Values { get; set; }

        public int SeriesIndex { get; set; }

        public double Cost { get; set; }

        public double Cons { get; set; }

        public double MaxCost { get; set; }

        public double MaxConst { get; set; }

        public string SeriesName { get; set; }

        public int CostEndIndex { get; set; }

        public string BrushCode { get; set; }

        public string Currency { get; internal set; }
    }
}
