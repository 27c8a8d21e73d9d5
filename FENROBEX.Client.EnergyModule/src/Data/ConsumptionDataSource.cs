/*
 * Holds the chart series, comparison series, trend lines and resolution for a consumption view,
 * and reports changes through one event. Setting a property raises nothing, so callers must call
 * FireChanges after filling the properties.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.EnergyModule;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class ConsumptionDataSource
    {
        public event EventHandler DataSourceChanged;

        public List<SeriesBase> Series { get; set; }

        public List<SeriesBase> CompareToSeries { get; set; }
        public SeriesBase Trend { get; internal set; }
        public SeriesBase CompareToTrend { get; internal set; }
        public ResolutionObject ResolutionObject { get; set; }

        public bool CompareTo { get; set; }

        public void FireChanges()
        {
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nulls every data property before raising the event, so subscribers must treat null
        /// Series, Trend and ResolutionObject as the empty state.
        /// </summary>
        public void CleanData()
        {
            Series = null;
            CompareToSeries = null;
            Trend = null;
            CompareToTrend = null;
            ResolutionObject = null;
            FireChanges();
        }
    }
}
