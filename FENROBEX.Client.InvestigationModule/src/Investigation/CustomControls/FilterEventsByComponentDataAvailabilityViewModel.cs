using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.ComponentModel;

namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// FilterEventsByComponentDataAvailabilityViewModel
    /// </summary>
    public class FilterEventsByComponentDataAvailabilityViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Both bounds are inclusive, so 0 and 100 are accepted.
        /// </summary>
        private readonly double MIN_LIMIT = 0;
        private readonly double MAX_LIMIT = 100;

        private static readonly string[] ValidatedProperties = { "SelectedLimit" };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentLimit"> Limit value</param>
        public FilterEventsByComponentDataAvailabilityViewModel(double currentLimit)
        {
            // The value is held as text so the user can edit it freely.
            _selectedLimit = currentLimit.ToString();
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
        public double SelectedLimitValue
        {
            get
            {
                // The fallback of 80 is overwritten, because TryParse sets the out value to 0 on
                // failure. Unparsable text therefore yields 0.
                double result = 80;
                double.TryParse(SelectedLimit, out result);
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

            if (propertyName == "SelectedLimit")
            {
                // This uses the plain float check, not the empty-or-zero variant used by other
                // dialogs, so zero can pass.
                error = CommonChartUtils.ValidateFloatNumber(SelectedLimit);

                double limitValue;
                // The range test runs only when the text is also a valid double.
                if (string.IsNullOrEmpty(error) && double.TryParse(SelectedLimit, out limitValue))
                {
                    if (limitValue < MIN_LIMIT || limitValue > MAX_LIMIT)
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("Investigation_FilterEventsByComponentDataAvailability_ValueBeteen0To100_Error",
                            "Value must be between 0 to 100");
                    }
                }
            }
            return error;
        }

        #endregion
    }
}
