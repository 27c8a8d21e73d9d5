/*
 * Holds one energy chart series and has no logic of its own. Values can be given either with
 * timestamps or with name labels, together with units, color and comparison settings. UnitsCaption
 * can be set only within this assembly.
 */
using FENROBEX.Data.Common.Units;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class EnergySeries
    {
        public EnergySeries()
        {
        }

        public String Name { get; set; }

        public UnitsEnum SeriesUnits { get; set; }

        public String UnitsCaption { get; internal set; }

        public EnergySeriesType SeriesType { get; set; }

        public TimeSpan CompareOffset { get; set; }

        public List<Tuple<Double, DateTime>> Values { get; set; }

        public IEnumerable<Tuple<Double, String>> ValuesByName { get; set; }

        public String Color { get; set; }

        public bool IsCompare { get; set; }
    }

}
