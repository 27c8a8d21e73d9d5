/*
 * Contract to be notified of a double click, receiving a view model as an object.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface INotifyDoubleClick
    {
        void NotifyDoubleClick(object viewModel);
    }
}
