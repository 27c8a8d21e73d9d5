/*
 * Pairs a color with a value of any type and exposes a command that passes this instance to the
 * owner's remove callback, leaving the meaning of removal to the owner. Only Color raises change
 * notifications; Value does not.
 */
using System;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class SelectedColorParamVM<T> : BaseNamedViewModel
    {
        public SelectedColorParamVM(string ViewModuleName, Color selectedColor, T value, Action<BaseNamedViewModel> removeParameter) : base(ViewModuleName)
        {
            _selectedColor = selectedColor;
            Value = value;

            // The callback is captured here and invoked only when the command executes, so a null
            // callback surfaces only at that point.
            UnselectGroupItemCommand = new DelegateCommand(() =>
            {
                removeParameter.Invoke(this);
            });
        }

        Color _selectedColor;
        public Color Color
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                RaisePropertyChanged("Color");
            }
        }

        public T Value { get; set; }

        public DelegateCommand UnselectGroupItemCommand { get; private set; }
    }
}
