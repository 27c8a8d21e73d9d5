/*
 * Pairs a charge with the charge it is compared to; each is a nested tuple of a Guid, a string and
 * an int.
 */
using FENROBEX.Data.TOU;
using System;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class BillingComparisonData
    {
        public Tuple<Tuple<Guid, string>, int> Charge { get; set; }
        public Tuple<Tuple<Guid, string>, int> CompareToCharge { get; set; }
    }
}
