/*
 * View model for a dialog that chooses the Y axis scaling type of a cyclic histogram. It starts
 * from the current scale and lists every value of the scaling enum with its description.
 * SelectedScale holds the user's choice. OK sets Result to true and raises RequestClose, while
 * Cancel and CancelCommand raise the same event with Result still false.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Views;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class CyclicHistogramEditAxisYScaleDialogViewModel : NotificationObject, ICloseViewModel
    {
        private CyclicHistogramAxisYScalingType _selectedScale;

        public CyclicHistogramEditAxisYScaleDialogViewModel(CyclicHistogramAxisYScalingType currentScale)
        {
            this._selectedScale = currentScale;

            this.OKCommand = new DelegateCommand(this.OKCommandHandler);
            // The cancel command bypasses OKCommandHandler, so Result is not touched.
            this.CancelCommand = new DelegateCommand(this.Close);

            // Result defaults to false, so closing by any route but OK counts as a cancel.
            this.Result = false;
        }

        public DelegateCommand OKCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public bool Result { get; private set; }

        public IEnumerable<ValueAndDescription> AxisYScaleTypes
        {
            get
            {
                // Each read enumerates the scaling enum again through EnumHelper.
                return EnumHelper.GetAllValuesAndDescriptions<CyclicHistogramAxisYScalingType>();
            }
        }

        public CyclicHistogramAxisYScalingType SelectedScale
        {
            get
            {
                return _selectedScale;
            }

            set
            {
                _selectedScale = value;
                // The notification name must equal "SelectedScale" for bindings to update.
                this.RaisePropertyChanged("SelectedScale");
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
            // With no subscriber, closing has no effect.
            if (this.RequestClose != null)
            {
                this.RequestClose(this, null);
            }
        }

        private void OKCommandHandler()
        {
            // Result must be set before the close event fires, because handlers may read it during
            // the event.
            this.Result = true;
            this.Close();
        }
        #endregion
    }
}
