/*
 * A command view model that adds only a settable AdminPermissionsRequiered flag to the display
 * name and command its base class takes.
 */
using System.Windows.Input;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DeactivateCommandViewModel : CommandViewModel
    {
        public DeactivateCommandViewModel(string displayName, ICommand command) : base(displayName, command)
        {
        }
        public bool AdminPermissionsRequiered { get; set; }
    }
}
