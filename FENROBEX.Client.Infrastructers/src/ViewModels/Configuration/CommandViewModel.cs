/*
 * Pairs a display name with a command supplied by the caller, so a configuration list can show an
 * action row; the row never reports itself invalid.
 */
using System.Windows.Input;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class CommandViewModel : BaseNamedViewModel, IConfigurationElement
    {
        public CommandViewModel(string displayName, ICommand command) : base(displayName)
        {
            Command = command;
        }

        public ICommand Command { get; set; }

        public bool IsInvalid
        {
            get =>false;
            set{}
        }
    }
}
