/*
 * Two groupings for cost-versus-consumption views, TOU or shifts, each with a localization key and
 * fallback label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum CostVsConsumptionAggregation
    {
        [LocalizedDescription("Energy_CostVsConsumptionAggregation_TOU", "TOU")]
        TOU,
        [LocalizedDescription("Energy_CostVsConsumptionAggregation_Shifts", "Shifts")]
        Shifts,
    }
}
