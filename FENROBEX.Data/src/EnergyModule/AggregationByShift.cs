/*
 * Builds a category for an aggregation keyed by a billing ID and a shift ID, keeping the caller's
 * name unchanged. Two instances are equal only when both IDs and the name match, and the hash XORs
 * the name hash with both ID hashes.
 */
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class AggregationByShift : CategoryBase
    {
        public AggregationByShift(Guid billingID, int shiftID, string name, string units) : base(name, units)
        {
            BillilngID = billingID;
            ShiftID = shiftID;
        }

        public Guid BillilngID { get; private set; }
        public int ShiftID { get; private set; }

        public override bool Equals(CategoryBase other)
        {
            AggregationByShift otherAsAggregationByShift = other as AggregationByShift;
            if (otherAsAggregationByShift == null)
                return false;
            return BillilngID == otherAsAggregationByShift.BillilngID && ShiftID == otherAsAggregationByShift.ShiftID && base.Equals(other);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ BillilngID.GetHashCode() ^ ShiftID.GetHashCode();
        }
    }
}
