/*
 * Contract for the current energy selection. It exposes the loaded consumption data and its
 * compare-to counterpart, the chosen interval and resolution, and the selected components keyed by
 * server. It also answers whether billing is attached to all of the selected feeders, and whether
 * they share the same billing.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Measurements;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.Data
{
    public interface IEnergyDataSource
    {
        ConsumptionRawData GetData();
        ConsumptionRawData GetCompareToData();
        SyncInterval GetSelectedInterval();
        PQZTimeSpan GetTimeRangeResolution();
        Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> GetSelectedComponents();
        ResolutionObject SelectionResolution { get; }
        bool IsAllSelectedFeedersAttachedToBilling();
        bool IsSameBillingAttachedToFeeders();
    }
}
