using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.ComponentModel;

namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// SetLimitValueViewModel
    /// </summary>
    public class SetLimitValueViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        private static readonly string[] ValidatedProperties = { "SelectedLimit" };

        /// <summary>
        /// Constructor
        /// </summary>
        public SetLimitValueViewModel()
        {
            // The limit starts empty, so OK is disabled until a value is entered.
            OKCommand = new DelegateCommand(OKCommandHandler);
            CancelCommand = new DelegateCommand(Close);
            Result = false;
        }

        #region Properties

        /// <summary>
        /// Ok command
        /// </summary>
        public DelegateCommand OKCommand { get; private set; }

        /// <summary>
        /// Cancel command
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Result of the modal window. true one click on ok return true. false if cancel click or close
        /// </summary>
        public bool Result { get; private set; }

        private string _selectedLimit = string.Empty;
        /// <summary>
        /// Gets or sets limit value
        /// </summary>
        public string SelectedLimit
        {
            get { return _selectedLimit; }
            set
            {
                _selectedLimit = value;
                RaisePropertyChanged("SelectedLimit");
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets limit value
        /// </summary>
        public float SelectedLimitValue
        {
            get
            {
                // TryParse replaces NaN with 0 on failure, so unparsable text yields 0.
                float result = float.NaN;
                float.TryParse(SelectedLimit, out result);
                return result;
            }
        }

        /// <summary>
        /// Gets if OK button is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return IsValid(); }
        }

        #region ICloseViewModel Implementation

        // Action to invoke when close is requested
        public event EventHandler RequestClose;

        /// <summary>
        /// Gets if the window can be closed
        /// </summary>
        public bool CanClose
        {
            // const
            get { return true; }
        }

        /// <summary>
        /// invoked if close requested b bycancelCommand executing
        /// </summary>
        public void Cancel()
        {
            Close();
        }
        #endregion ICloseViewModel Implementation

        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Calls the RequestClose event to close window
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, null);
            }
        }

        /// <summary>
        /// ok command handler
        /// </summary>
        private void OKCommandHandler()
        {
            Result = true;
            Close();
        }

        #endregion private methods

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Determine if the object is valid
        /// </summary>
        /// <returns>True if object is valid</returns>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Validate the property
        /// </summary>
        /// <param name="propertyName">name of the property to validate</param>
        /// <returns></returns>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            if(propertyName == "SelectedLimit")
            {
                // Whether empty or zero text is rejected depends on the shared helper named here.
                error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(SelectedLimit);
            }
            return error;
        }

        #endregion
    }
}
