/*
 * Base penalty rule with a unit, a set of charge IDs, and defaults that never trigger: InRange
 * returns false and CalculatePenalty returns 0.
 */
using FENROBEX.Data.TOU.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargePenaltiesParameterData
    {
        public ChargeUnitsEnum Unit { get; set; }

        public virtual double CalculatePenalty(Tuple<DateTime, double> val, double aggregatedSum, TariffData tariff = null, ShiftData shift = null)
        {
            return 0;
        }

        public virtual bool InRange(double val)
        {
            return false;
        }

        /// <summary>
        /// Starts empty; as a HashSet it keeps each ID only once.
        /// </summary>
        public HashSet<int> SelecedChargesID { get; set; } = new HashSet<int>();
    }
}
