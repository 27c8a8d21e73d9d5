/*
 * Contract with a single Select method that accepts an untyped object.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup
{
    public interface ISelectItem
    {
        void Select(object o);
    }
}
