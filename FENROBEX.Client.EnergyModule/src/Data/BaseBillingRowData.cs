/*
 * Defines an abstract billing row base that only subclasses can construct, and an empty comparison
 * row subclass.
 */
namespace FENROBEX.Client.EnergyModule.Data
{
    public abstract class BaseBillingRowData
    {
        protected BaseBillingRowData() { }
    }

    public class ComparisonBillingRowData : BaseBillingRowData
    {
        public ComparisonBillingRowData()
        {
        }
    }
}
