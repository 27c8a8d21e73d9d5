/*
 * Builds a category for an energy aggregation keyed by a billing ID and a charge ID. Two instances
 * are equal only when both IDs and the display name from CategoryBase match, and the hash mixes
 * the same three parts.
 */
using System;

using FENROBEX.Translator;

namespace FENROBEX.Data.EnergyModule
{
    internal class AggregationByCharge : CategoryBase
    {
        public AggregationByCharge(Guid billingID, int chargeID, string name, string units) : base(name, units)
        {
            BillilngID = billingID;
            ChargeID = chargeID;

            // Puts the translated charge label in front of the name the base constructor stored.
            // For example, "Peak" becomes "Charge: Peak" when the default label is used, and
            // Equals then compares this prefixed name.
            Name = string.Format("{0}: {1}", TranslationManager.Instance.TranslateOrSetDefault("Common_Billing_Charge", "Charge"), Name);
        }

        public Guid BillilngID { get; private set; }
        public int ChargeID { get; private set; }

        public override bool Equals(CategoryBase other)
        {
            AggregationByCharge otherAsAggregationByCharge = other as AggregationByCharge;
            if (otherAsAggregationByCharge == null)
                return false;
            return BillilngID == otherAsAggregationByCharge.BillilngID && ChargeID == otherAsAggregationByCharge.ChargeID && base.Equals(other);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ BillilngID.GetHashCode() ^ ChargeID.GetHashCode();
        }
    }
}
