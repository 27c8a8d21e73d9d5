/*
 * Base for removable entries in the wizard's selected lists: subclasses assign
 * UnselectGroupItemCommand, and IsEnabled is fixed at true.
 */
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectedGroupItemViewModel : BaseNamedViewModel
    {
        public SelectedGroupItemViewModel(string ViewModuleName) : base(ViewModuleName) { }
        public DelegateCommand UnselectGroupItemCommand { get; protected set; }
        public bool IsEnabled { get { return true; } }
    }
}
