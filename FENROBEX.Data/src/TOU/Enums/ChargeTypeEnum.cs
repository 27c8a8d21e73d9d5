/*
 * Kinds of tariff charge, numbered from 0 in the order declared. Only the first six members carry
 * localized descriptions, and Custom borrows its key from a database-path label.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum ChargeTypeEnum
    {
        [LocalizedDescription("System_TOU_ChargeType_Consumption", "Consumption")]
        Consumption,
        [LocalizedDescription("System_TOU_ChargeType_Demand", "Demand")]
        Demand,
        [LocalizedDescription("System_TOU_ChargeType_Fix", "Fix")]
        Fix,
        [LocalizedDescription("System_TOU_ChargeType_Tax", "Tax")]
        Tax,
        [LocalizedDescription("System_TOU_ChargeType_Penalties", "Penalties")]
        Penalties,
        [LocalizedDescription("Inf_DBPath_Custom", "Custom")]
        Custom,
        // Names the server and other parts use.
        Direct,
        Energy,
        /// <summary>
        /// Penalties (4), Penatly (8) and Penalty (10) are three distinct members with different
        /// values. A comparison against one of them never matches the others.
        /// </summary>
        Penatly,
        FixedCharge,
        Penalty,
        MeasurementItem,
        OtherItem,
        Limit,
        MaximumDemand,
        MaximumDemandReset,
        Constant,
        TimeOfUse,
        Measurement,
        ConsumptionCharge,
        DemandCharge
    }
}
