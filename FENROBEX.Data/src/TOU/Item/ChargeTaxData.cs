/*
 * Tax charge tied to one tariff: it accepts a tariff only when the IDs match, and it accepts every
 * sample.
 */
using System;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargeTaxData : ChargeBaseData
    {
        public ChargeTaxData()
        {
        }

        public ChargeTaxData(TariffData tariff)
        {
            Tariff = tariff;
        }

        public TariffData Tariff { get; set; }

        /// <summary>
        /// Compares by ID, not by reference; a null tariff on either side gives false.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, Enums.EnergyCalcType calcType)
        {
            if (tariff == null)
            {
                return false;
            }

            if (Tariff == null)
            {
                return false;
            }

            return tariff.ID == this.Tariff.ID;
        }

        public override bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, Enums.EnergyCalcType calcType)
        {
            return true;
        }
    }
}
