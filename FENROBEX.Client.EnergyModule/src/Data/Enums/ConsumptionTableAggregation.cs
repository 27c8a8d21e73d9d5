/*
 * Whether a consumption table shows energy amounts or their cost.
 */
namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum ConsumptionTableAggregation
    {
        Consumption, Cost
    }
}
