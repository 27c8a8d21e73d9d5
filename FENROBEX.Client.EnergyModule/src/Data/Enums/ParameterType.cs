/*
 * Measured quantities a widget can show: consumption, peak demand, power factor and cost, each
 * tagged with a resource key and fallback display label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum ParameterType
    {
        [LocalizedDescription("Energy_ParameterType_Consumption", "Consumption")]
        Consumption,
        [LocalizedDescription("Energy_ParameterType_PeakDemand", "Peak Demand")]
        PeakDemand,
        [LocalizedDescription("Energy_ParameterType_PowerFactor", "Power Factor")]
        PowerFactor,
        [LocalizedDescription("Energy_ParameterType_Cost", "Cost")]
        Cost,
    }
}
