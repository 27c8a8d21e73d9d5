/*
 * Units a tariff charge can be measured in, counting up from None at 0. KWh (1) through PF (7)
 * carry localized labels, and the unlabelled members continue up to Demand at 32.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ChargeUnitsEnum
    {
        /// <summary>
        /// Because None is 0, it is the value any unset field or default of this enum holds.
        /// </summary>
        None=0,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KWh", "KWh")]
        KWh,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVAh", "KVAh")]
        KVAh,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVArh", "KVArh")]
        KVArh,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KW", "KW")]
        KW,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVA", "KVA")]
        KVA,
        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVAr", "KVAr")]
        KVAr,
        [LocalizedDescription("System_TOU_ChargeTab_ChargedUnits_PF", "Power Factor")]
        PF,
        // Names the server and other parts use.
        ActiveDemand,
        ApparentDemand,
        ReactiveDemand,
        ActiveEnergy,
        ReactiveEnergy,
        ApparentEnergy,
        AppEnergy,
        ActivePeakDemand,
        ActivePeakDemandKvar,
        AppPeakDemand,
        /// <summary>
        /// PowerFactor (18) is a separate member from PF (7). Likewise AppEnergy (14) is separate
        /// from ApparentEnergy (13), so code checking one does not match the other.
        /// </summary>
        PowerFactor,
        WhPerHour,
        Reactive,
        Per_kWh,
        Curr_L1,
        Curr_L2,
        Undefined,
        Max_Current,
        Max_Power_L1,
        Max_Power_L2,
        kQ,
        ActiveEnergyDiff,
        ReactiveEnergyDiff,
        ApparentEnergyDiff,
        Demand
    }
}
