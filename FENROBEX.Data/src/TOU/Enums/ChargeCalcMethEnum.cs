/*
 * Lists charge calculation methods, numbered from 0 in the order declared. Only TOU and Steps
 * carry localized descriptions, and reordering the members changes every later value.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ChargeCalcMethEnum
    {
        [LocalizedDescription("System_TOU_ChargeTab_CalcMethod_TOU", "TOU")]
        TOU,
        [LocalizedDescription("System_TOU_ChargeTab_CalcMethod_Steps", "Steps")]
        Steps,
        // Names the server and other parts use.
        MaxDemand,
        TimeOfUse,
        SeasonAndSpecialDays,
        Flat,
        Daily
    }
}
