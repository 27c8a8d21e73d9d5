/*
 * Demand charge that answers tariff and sample checks only from its season list; special days are
 * not consulted here. Both checks require Unit to equal the unit converted from the calc type, and
 * accept only the three demand calc types. Every season is asked with isSteps true, so seasons
 * skip their date-range test and defer straight to their step group.
 */
using System;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Logging;
using FENROBEX.Translator;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargeDemandData : ChargeMeasurementData
    {
        public ChargeDemandCalcEnum DemandCalculation { get; set; }

        public uint RoloverMonths { get; set; }

        /// <summary>
        /// The first season whose group accepts the tariff at aggregatedTill wins. Returns false if
        /// none does, if SeasonDataList is null, or if the unit or calc type does not match.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            if (Unit != UnitsUtils.CovnvertToChargeUnits(calcType))
            {
                return false;
            }
            switch (calcType)
            {
                case EnergyCalcType.DemandAct:
                case EnergyCalcType.DemandReact:
                case EnergyCalcType.DemandApp:
                    if (SeasonDataList != null)
                    {
                        foreach (var season in SeasonDataList)
                        {
                            if (season.HasValidTariff(timeSamp, tariff, aggregatedTill, true))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mirrors HasValidTariff, but passes a null tariff and uses total in place of
        /// aggregatedTill.
        /// </summary>
        public override bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            if (Unit != UnitsUtils.CovnvertToChargeUnits(calcType))
            {
                return false;
            }
            switch (calcType)
            {
                case EnergyCalcType.DemandAct:
                case EnergyCalcType.DemandReact:
                case EnergyCalcType.DemandApp:
                    if (SeasonDataList != null)
                    {
                        foreach (var season in SeasonDataList)
                        {
                            if (season.HasValidTariff(dateTime, null, total, true))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }
    }
}
