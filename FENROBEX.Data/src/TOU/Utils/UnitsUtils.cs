/*
 * Maps an energy calculation type to the charge unit it is billed in: consumption types map to
 * energy units, demand types to power units, and PF to PF.
 */
using FENROBEX.Data.TOU.Enums;

namespace FENROBEX.Data.TOU.Utils
{
    public static class UnitsUtils
    {
        public static ChargeUnitsEnum CovnvertToChargeUnits(EnergyCalcType calcType)
        {
            switch(calcType)
            {
                case EnergyCalcType.ConsuptionAct:
                    return ChargeUnitsEnum.KWh;
                case EnergyCalcType.ConsumtionReact:
                    return ChargeUnitsEnum.KVArh;
                case EnergyCalcType.ConsumptionApp:
                    return ChargeUnitsEnum.KVAh;
                case EnergyCalcType.DemandAct:
                    return ChargeUnitsEnum.KW;
                case EnergyCalcType.DemandReact:
                    return ChargeUnitsEnum.KVAr;
                case EnergyCalcType.DemandApp:
                    return ChargeUnitsEnum.KVA;
                case EnergyCalcType.PF:
                    return ChargeUnitsEnum.PF;
                // Any value not listed, including an out-of-range cast integer, returns None
                // rather than throwing.
                default:
                    return ChargeUnitsEnum.None;

            }            
        }
    }
}
