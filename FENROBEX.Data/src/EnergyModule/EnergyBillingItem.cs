/*
 * Holds one billing line: a billing date, feeder, plan charge, a tariff paired with its price, an
 * optional quantity and a cost. Properties are set only in the constructor. Equality compares
 * every field, allowing the tariff and the quantity to be null on both sides.
 */
using System;
using TelroLor;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyBillingItem : IEquatable<EnergyBillingItem>
    {
        public EnergyBillingItem(PQZDateTime billingDate, FeederIdObject feeder, TOU.Item.PlanChargeData charge, Tuple<TOU.Item.TariffData, Double> tariff, EnergyBillingValue quantity, EnergyBillingValue cost)
        {
            BillingDate = billingDate;
            Feeder = feeder;
            Charge = charge;
            Tariff = tariff;
            QuantityObj = quantity;
            CostObj = cost;
        }

        public PQZDateTime BillingDate { get; private set; }
        public FeederIdObject Feeder { get; private set; }
        public TOU.Item.PlanChargeData Charge { get; private set; }
        public Tuple<TOU.Item.TariffData, Double> Tariff { get; private set; }
        public EnergyBillingValue QuantityObj { get; private set; }
        public EnergyBillingValue CostObj { get; private set; }

        public bool Equals(EnergyBillingItem other)
        {
            // Tariff pairs match when both are null, or when both exist with equal tariff data and
            // exactly equal price. The cost is compared with EnergyBillingValue's tolerance.
            Boolean flag = BillingDate == other.BillingDate &&
                               Feeder.Equals(other.Feeder) &&
                               Charge.Equals(other.Charge) &&
                               (Tariff == null ? other.Tariff == null :
                                   other.Tariff != null &&
                                   Tariff.Item1.Equals(other.Tariff.Item1) &&
                                   Tariff.Item2 == other.Tariff.Item2) &&
                               CostObj.Equals(other.CostObj);

            // A quantity present on only one side makes the items unequal. When both are absent,
            // the result rests on the other fields.
            if (QuantityObj != null && other.QuantityObj != null)
            {
                flag = flag && QuantityObj.Equals(other.QuantityObj);
            }
            else if (QuantityObj == null && other.QuantityObj == null)
            {
                flag = flag;
            }
            else
            {
                flag = false;
            }
            return flag;
        }
    }
}
