/*
 * Marks a billing row as plain billing or a billing comparison.
 */
namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum WidgetBillingRowType
    {
        Billing,
        BillingComparison
    }
}
