/*
 * Holds one selected path for display, with an enabled flag that raises change notifications and a
 * command that sends the stored path to the owner-supplied removal callback.
 */
using System;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectedPathViewModel: BaseNamedViewModel
    {
        private bool _isEnabled;

        public Microsoft.Practices.Prism.Commands.DelegateCommand UnselectGroupItemCommand { get; private set; }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public SelectedPathViewModel(string path, bool isEnabled, Action<string> removePath)
            : base(path)
        {
            this.IsEnabled = isEnabled;
            UnselectGroupItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(
                () =>
                {
                    // Reads _name when the command runs, so a later DisplayName assignment changes
                    // which path is removed.
                    removePath(_name);
                });
        }

        public override string DisplayName
        {
            get
            {
                // Doubles each underscore, so "a_b" displays as "a__b".
                return _name.Replace("_", "__");
            }
            set
            {
                // Stores the assigned value unchanged, so reading it back doubles its underscores
                // again.
                this._name = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }
}
