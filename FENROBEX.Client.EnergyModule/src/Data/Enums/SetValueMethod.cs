/*
 * How values are combined: summed (0) or the maximum taken (1).
 */
namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum SetValueMethod
    {
        Sum = 0,
        MaxValue = 1
    }
}
