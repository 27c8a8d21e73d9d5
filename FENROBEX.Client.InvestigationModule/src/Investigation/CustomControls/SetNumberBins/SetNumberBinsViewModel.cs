/*
 * Backs the bin-count dialog. NumberBins holds the typed text and is validated through
 * IDataErrorInfo, and IsEnabled is re-evaluated on every change of that text. OK sets Result to
 * true and raises RequestClose, while Cancel closes with Result still false. The caller reads
 * Result and NumberBinsValue once the window has closed.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using System;
using System.ComponentModel;
using DevExpress.Mvvm;
using System.Windows;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Investigation.CustomControls.SetNumberBins
{
    public class SetNumberBinsViewModel : NotificationObject, ICloseViewModel, System.ComponentModel.IDataErrorInfo
    {
        private static readonly string[] ValidatedProperties =
        {
            "NumberBins",
        };

        string _numberBins;

        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public bool Result { get; private set; }

        /// <summary>
        /// The setter raises IsEnabled too, because that property is computed from this text.
        /// </summary>
        public string NumberBins
        {
            get
            {
                return _numberBins;
            }
            set
            {
                _numberBins = value;
                RaisePropertyChanged("NumberBins");
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The value is parsed on each read. Text that does not parse yields 0, so "25" gives 25
        /// and "abc" gives 0.
        /// </summary>
        public int NumberBinsValue
        {
            get
            {
                int value = 0;
                int.TryParse(NumberBins, out value);
                return value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return IsValid();
            }
        }

        public SetNumberBinsViewModel()
        {
            OKCommand = new DelegateCommand(OKCommandHandler);
            CancelCommand = new DelegateCommand(Close);
            Result = false;
            // The text starts at "10" and raises both notifications, so IsEnabled is computed for
            // the default before any typing.
            NumberBins = "10";
        }

        public event EventHandler RequestClose;

        #region ICloseViewModel

        public bool CanClose
        {
            get { return true; }
        }

        public void Cancel()
        {
            Close();
        }

        #endregion

        private void Close()
        {
            if (this.RequestClose != null)
            {
                this.RequestClose(this, null);
            }
        }

        private void OKCommandHandler()
        {
            Result = true;
            Close();
        }

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        #endregion

        /// <summary>
        /// This checks every name in ValidatedProperties; any error makes the whole form invalid.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != null)
                    return false;
            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Property names outside the validated list report no error, so bindings on them show
            // nothing.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            switch (propertyName)
            {
                case "NumberBins":
                    // The helper's message is returned unchanged; null means the text is accepted.
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(NumberBins, int.MaxValue);
                    break;
            }
            return error;
        }
    }
}
