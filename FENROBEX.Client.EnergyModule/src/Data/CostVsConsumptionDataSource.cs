/*
 * Bundles cost series, a currency and a pivot value. Setting these properties notifies nobody,
 * because DataChanged is raised only through the internal FireChange.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class CostVsConsumptionDataSource
    {
        public IEnumerable<CostSeries> Series { get; set; }

        public String Currency { get; set; }

        public double PivotValue { get; set; }

        public event EventHandler DataChanged;

        internal void FireChange()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
