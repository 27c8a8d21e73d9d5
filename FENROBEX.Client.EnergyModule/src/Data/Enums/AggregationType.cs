/*
 * Ways to group energy values: per measurement point, tariff, shift or charge. Each member carries
 * a localization key and an English fallback label for display.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum AggregationType
    {
        [LocalizedDescription("Energy_ParameterType_Consumption", "Per measurement point")]
        PerMeasurementPoint,
        [LocalizedDescription("Energy_ParameterType_PerTarrif", "Per tariff")]
        PerTariff,
        [LocalizedDescription("Energy_ParameterType_PerShift", "Per shift")]
        PerShift,
        [LocalizedDescription("Energy_ParameterType_PerCharge", "Per charge")]
        PerCharge,
    }

}
