/*
 * Penalty charge that pairs a parameter kind, consumption or demand, with the object holding its
 * penalty rule. Its two checks ignore time, tariff and totals, and only compare the calc type's
 * family with PenaltyParameter. Units come from the parameter data. The default constructor sets
 * up a consumption penalty whose range parameter reports KWh.
 */
using FENROBEX.Data.TOU.Enums;
using System;

namespace FENROBEX.Data.TOU.Item
{
    public class ChargePenaltiesData : ChargeBaseData
    {
        public ChargePenaltiesData()
        {
            PenaltyParameter = ChargeTypeEnum.Consumption;
            PenaltyParamenterData = new ChargePenaltiesConsumptionDemandData(ChargeTypeEnum.Consumption);
        }

        /// <summary>
        /// Both arguments are stored as given; nothing checks that the kind matches the parameter
        /// data's type or unit.
        /// </summary>
        public ChargePenaltiesData(ChargeTypeEnum penaltyParameter, ChargePenaltiesParameterData penaltyParamenterData)
        {
            PenaltyParameter = penaltyParameter;
            PenaltyParamenterData = penaltyParamenterData;
        }

        public ChargeTypeEnum PenaltyParameter { get; set; }
        public ChargePenaltiesParameterData PenaltyParamenterData { get; set; }

        public override ChargeUnitsEnum GetUnits()
        {
            return PenaltyParamenterData.Unit;
        }

        /// <summary>
        /// Consumption calc types match only a Consumption penalty, and demand calc types match
        /// only a Demand penalty. PF and any other calc type throw NotImplementedException carrying
        /// the calc type's name, so callers must not pass them.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            switch(calcType)
            {
                case EnergyCalcType.ConsuptionAct:
                case EnergyCalcType.ConsumtionReact:
                case EnergyCalcType.ConsumptionApp:

                return PenaltyParameter == ChargeTypeEnum.Consumption;

                case EnergyCalcType.DemandAct:
                case EnergyCalcType.DemandReact:
                case EnergyCalcType.DemandApp:

                return PenaltyParameter == ChargeTypeEnum.Demand;

                case EnergyCalcType.PF:
                default:

                throw new NotImplementedException(calcType.ToString());
            }
        }

        /// <summary>
        /// Applies the same rule as HasValidTariff, including the exception for PF and other calc
        /// types.
        /// </summary>
        public override bool IsSampleBelongs(DateTime dateTime, double total, double aggregatedTill, EnergyCalcType calcType)
        {
            switch (calcType)
            {
                case EnergyCalcType.ConsuptionAct:
                case EnergyCalcType.ConsumtionReact:
                case EnergyCalcType.ConsumptionApp:

                return PenaltyParameter == ChargeTypeEnum.Consumption;

                case EnergyCalcType.DemandAct:
                case EnergyCalcType.DemandReact:
                case EnergyCalcType.DemandApp:

                return PenaltyParameter == ChargeTypeEnum.Demand;

                case EnergyCalcType.PF:
                default:

                throw new NotImplementedException(calcType.ToString());
            }
        }
    }
}
