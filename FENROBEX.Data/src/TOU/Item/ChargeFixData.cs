/*
 * Fixed charge carrying a tariff and a fix-specific unit. It never matches a tariff or a sample,
 * because both checks return false.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Logging;
using System;
using FENROBEX.Translator;

namespace FENROBEX.Data.TOU.Item
{
	public class ChargeFixData : ChargeBaseData
    {
        public ChargeFixData()
        {
        }

        public ChargeFixData(TariffData tariff)
        {
            Tariff = tariff;
        }

        /// <summary>
        /// This unit is a ChargeFixUnitsEnum, not a ChargeUnitsEnum, and GetUnits is not
        /// overridden, so the charge reports None.
        /// </summary>
        public ChargeFixUnitsEnum Unit { get; set; }

        public TariffData Tariff { get; set; }

        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            return false;
        }

        public override bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            return false;
        }
    }
}
