/*
 * Abstract contract that each charge kind implements. HasValidTariff decides whether a tariff
 * applies at a timestamp given running totals, and IsSampleBelongs decides whether a sample counts
 * toward the charge. GetUnits reports None unless a subclass overrides it.
 */
using System;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Logging;
using FENROBEX.Translator;

namespace FENROBEX.Data.TOU.Item
{
	public abstract class ChargeBaseData
	{
        public abstract bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType calcType);

        public abstract bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, EnergyCalcType calcType);

        public virtual ChargeUnitsEnum GetUnits()
        {
            return ChargeUnitsEnum.None;
        }
	}
}
