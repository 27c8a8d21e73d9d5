/*
 * View model for a dialog where the user picks the grid line spacing of a cyclic histogram. It
 * starts with the caller's current spacing and offers every value of the spacing enum with its
 * description for binding. Both OK and cancel raise RequestClose, but only OK sets Result to true.
 * After the close, the caller reads Result and SelectedGridSpacing.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Views;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class CyclicHistogramChangeGridLinesSpacingDialogViewModel : NotificationObject, ICloseViewModel
    {
        private CyclicHistogramGridLinesSpacingEnum _selectedSpacing;

        public CyclicHistogramChangeGridLinesSpacingDialogViewModel(CyclicHistogramGridLinesSpacingEnum currentSpacing)
        {
            this._selectedSpacing = currentSpacing;

            this.OKCommand = new DelegateCommand(this.OKCommandHandler);
            // Cancel goes straight to Close, so Result stays false.
            this.CancelCommand = new DelegateCommand(this.Close);

            // Result starts false, so any close other than OK reports the dialog as cancelled.
            this.Result = false;
        }

        public DelegateCommand OKCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public bool Result { get; private set; }

        public IEnumerable<ValueAndDescription> AvaliableGridSpacingValues
        {
            get
            {
                // Builds a new sequence from the enum each time the property is read.
                return EnumHelper.GetAllValuesAndDescriptions<CyclicHistogramGridLinesSpacingEnum>();
            }
        }

        public CyclicHistogramGridLinesSpacingEnum SelectedGridSpacing
        {
            get
            {
                return _selectedSpacing;
            }

            set
            {
                _selectedSpacing = value;
                // The name string must match the property name exactly, or bound controls will not
                // refresh.
                this.RaisePropertyChanged("SelectedGridSpacing");
            }
        }

        public event EventHandler RequestClose;

        public bool CanClose
        {
            get
            {
                return true;
            }
        }

        public void Cancel()
        {
            this.Close();
        }

        #region Private Functions

        private void Close()
        {
            // When nothing is subscribed, nothing happens and the dialog stays open.
            if (this.RequestClose != null)
            {
                this.RequestClose(this, null);
            }
        }

        private void OKCommandHandler()
        {
            // Result is set before Close, so RequestClose handlers already see the confirmed
            // state.
            this.Result = true;
            this.Close();
        }
        #endregion
    }
}
