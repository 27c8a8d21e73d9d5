using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Windows.Media;
using FENROBEX.CommonUI.ViewModels;
namespace FENROBEX.Client.Infrastructers.CustomControls
{
    /// <summary>
    /// This class is a ViewModel class for the ColorPicker View.
    /// </summary>
    public class ColorPickerViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPickerViewModel"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        public ColorPickerViewModel(Color? color)
        {
            this.PickColorCommand = new DelegateCommand(this.PickColorCommandHandler);
            this.CancelCommand = new DelegateCommand(this.Cancel);

            // A null color leaves SelectedValue null, the same value Cancel leaves behind.
            if (color != null)
                this._selectedValue = color.Value;
        }

        /// <summary>
        /// Gets the pick color command.
        /// </summary>
        /// <value>The pick color command.</value>
        public DelegateCommand PickColorCommand { get; private set; }
        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Close the view.
        /// </summary>
        public void Cancel()
        {
            // Cleared before closing so whoever handles RequestClose reads null as cancelled. The
            // field is set directly, so no SelectedValue change is raised.
            this._selectedValue = null;
            this.Close();
        }

        /// <summary>
        /// Occurs when the view should be closed.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Close the window.
        /// </summary>
        private void Close()
        {
            // Passes null event arguments; with no subscriber nothing closes.
            if (this.RequestClose != null)
                this.RequestClose(this, null);
        }

        /// <summary>
        /// Closes the view, keeping the selected color value for the caller.
        /// </summary>
        private void PickColorCommandHandler()
        {
            // SelectedValue is left as it is so the caller can read the choice after the close.
            this.Close();
        }

        /// <summary>
        /// Typed as object so null can stand for no choice; the constructor stores a Color.
        /// </summary>
        private object _selectedValue;

        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        /// <value>The selected value.</value>
        public object SelectedValue
        {
            set
            {
                this._selectedValue = value;
                this.RaisePropertyChanged("SelectedValue");
            }

            get
            {
                return this._selectedValue;
            }
        }

        /// <summary>
        /// Gets whether the ViewModel can be closed.
        /// </summary>
        /// <value></value>
        /// <returns>True if the object can be closed.</returns>
        public bool CanClose
        {
            get
            {
                return true;
            }
        }
    }
}
