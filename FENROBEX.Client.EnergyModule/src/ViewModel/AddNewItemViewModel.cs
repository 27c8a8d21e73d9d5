/*
 * An empty class whose only member is a parameterless constructor.
 */
namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class AddNewItemViewModel
    {
        public AddNewItemViewModel()
        {
        }
    }
}
