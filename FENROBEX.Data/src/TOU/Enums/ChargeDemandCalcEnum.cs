/*
 * Demand calculation choices, numbered from 0 in the order declared. Month is labelled "Current"
 * and XMonth "Rolover"; the remaining members have no localized description.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ChargeDemandCalcEnum
    {
        [LocalizedDescription("System_TOU_ChargeTab_DemandCalc_Current", "Current")]
        Month,
        [LocalizedDescription("System_TOU_ChargeTab_DemandCalc_Rolover", "Rolover")]
        XMonth,
        Day,
        Week,
        // Names the server and other parts use.
        CurrentOnMaxPower,
        Undefined,
        RolloverPower
    }
}
