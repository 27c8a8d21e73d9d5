/*
 * Source of real-time energy values: the series, the quantity it aggregates, the current limit, a
 * change event, and a timestamp string for each value index.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using System;
using System.Collections.Generic;


namespace FENROBEX.Client.EnergyModule.Data
{
    public interface IRTDataSource
    {
        IEnumerable<double> Values { get; }
        RTAggregationType AggregateBy { get; }
        EnergyLimit CurrentEnergyLimit { get; }
        event EventHandler DataChanged;
        string GetTimeStamp(int index);
    }
}
