/*
 * Builds a category for aggregating by tariff, taking the tariff's name and storing the billing
 * and tariff IDs. When a UTC time is given, it also looks up the tariff's price at that moment in
 * local time. Equality rests on the two IDs and the name.
 */
using System;

using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;

namespace FENROBEX.Data.EnergyModule
{
    public class AggregationByTariff : CategoryBase
    {
        public AggregationByTariff(Guid billingID, TariffData tariff, PQZDateTime? timeUTCStamp, string units) : base(tariff.Name, units)
        {
            // Set properties

            BillilngID = billingID;
            TariffID = tariff.ID;
            Price = 0d;

            if (timeUTCStamp != null)
            {
                // GetPrice is given local time, so the UTC stamp is first converted with the
                // shared localization offset. For example, with a +2 hour offset, 10:00 UTC is
                // priced as 12:00.
                PQZDateTime timeLocalStamp = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeUTCStamp.Value);
                Price = tariff.GetPrice(timeLocalStamp.DateTime);
            }
        }

        public Guid BillilngID { get; private set; }
        public int TariffID { get; private set; }
        public double Price { get; private set; }

        public override bool Equals(CategoryBase other)
        {
            AggregationByTariff otherAsAggregationByTariff = other as AggregationByTariff;
            if (otherAsAggregationByTariff == null)
                return false;
            return BillilngID == otherAsAggregationByTariff.BillilngID && TariffID == otherAsAggregationByTariff.TariffID && base.Equals(other);
        }
        /// <summary>
        /// Price is left out of the hash, as it is out of Equals, so two equal categories priced
        /// at different times get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ BillilngID.GetHashCode() ^ TariffID.GetHashCode();
        }
    }
}
