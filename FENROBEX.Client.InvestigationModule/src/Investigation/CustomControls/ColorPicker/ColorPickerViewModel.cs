/*
 * Holds the color chosen in a picker dialog and asks the hosting view to close through
 * RequestClose. An initial color, if given, seeds SelectedValue; picking closes and keeps the
 * current value, while cancelling clears it to null first. A null SelectedValue after closing
 * therefore means either a cancel or no initial color and no pick.
 */
namespace FENROBEX.Client.Investigation.CustomControls.ColorPicker
{
    using FENROBEX.CommonUI.ViewModels;

    using System;
    using Microsoft.Practices.Prism.ViewModel;

    using System.Windows;
    using Microsoft.Practices.Prism.Commands;
    using System.Windows.Media;

    public class ColorPickerViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Typed as object, so a Color is stored boxed and null can stand for no color.
        /// </summary>
        object _selectedValue;

        public ColorPickerViewModel(Color? color)
        {
            this.PickColorCommand = new DelegateCommand(this.PickColorCommandHandler);
            this.CancelCommand = new DelegateCommand(this.Cancel);

            if (color.HasValue)
            {
                this._selectedValue = color.Value;
            }
        }

        public DelegateCommand PickColorCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public object SelectedValue
        {
            get
            {
                return this._selectedValue;
            }
            set
            {
                this._selectedValue = value;
                this.RaisePropertyChanged("SelectedValue");
            }
        }

        public event EventHandler RequestClose;

        public bool CanClose
        {
            get { return true; }
        }

        public void Cancel()
        {
            // The field is cleared directly, so no SelectedValue change notification is raised on
            // cancel.
            this._selectedValue = null;
            this.Close();
        }

        private void Close()
        {
            // Without a subscriber, closing does nothing.
            if (this.RequestClose != null)
            {
                this.RequestClose(this, null);
            }
        }

        private void PickColorCommandHandler()
        {
            this.Close();
        }
    }
}
