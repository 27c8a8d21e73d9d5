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
    /// ChangePercentageHighLowViewModel
    /// </summary>
    public class ChangePercentageHighLowViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        /// <summary>
        /// High may not exceed 100. No lower bound is set here.
        /// </summary>
        private const float MAX_HIGH_PERCENTAGE = 100f;
        // List of all validated properties. If validation is not required for new property it has to be added to this list.
        private static readonly string[] ValidatedProperties = { "SelectedLow", "SelectedHigh" };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentLow"> Low value</param>
        /// <param name="currentHigh"> High value</param>
        public ChangePercentageHighLowViewModel(float currentLow, float currentHigh)
        {
            // The values are held as text so that partial input can be typed and validated while
            // editing.
            _selectedLow = currentLow.ToString();
            _selectedHigh = currentHigh.ToString();
            OKCommand = new DelegateCommand(OKCommandHandler);
            CancelCommand = new DelegateCommand(Close);
            // Stays false unless OK runs, so closing any other way reads as a cancel.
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

        /// <summary>
        /// Low value
        /// </summary>
        private string _selectedLow;

        /// <summary>
        /// Gets or sets low value
        /// </summary>
        public string SelectedLow
        {
            get { return _selectedLow; }
            set
            {
                _selectedLow = value;
                RaisePropertyChanged("SelectedLow");
                // OK enablement depends on both fields, so every edit raises a change for it.
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// High value
        /// </summary>
        private string _selectedHigh;

        /// <summary>
        /// Gets or sets high value
        /// </summary>
        public string SelectedHigh
        {
            get { return _selectedHigh; }
            set
            {
                _selectedHigh = value;
                RaisePropertyChanged("SelectedHigh");
                // A change to High can also fix or break the Low-greater-than-High rule. The view
                // only refreshes IsEnabled here, not the error shown on Low.
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets if OK button is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return IsValid(); }
        }

        /// <summary>
        /// Try get low
        /// </summary>
        /// <param name="low"> Out the low parameter</param>
        /// <returns>Returns true if low is valid</returns>
        public bool TryGetLow(out float low)
        {
            // This parses with the current culture. Callers should check the result, because low
            // is 0 on failure.
            return float.TryParse(SelectedLow, out low);
        }

        /// <summary>
        /// Try get high
        /// </summary>
        /// <param name="high"> Out the high parameter</param>
        /// <returns>Returns true if high is valid</returns>
        public bool TryGetHigh(out float high)
        {
            return float.TryParse(SelectedHigh, out high);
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
            // Used for OK enablement, so any failing property disables OK.
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                    return false;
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
            // Properties outside the list always pass validation.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            switch (propertyName)
            {
                case "SelectedLow":
                    error = IsLowValid(SelectedLow);
                    break;
                case "SelectedHigh":
                    error = IsHighValid(SelectedHigh);
                    break;
            }
            return error;
        }

        /// <summary>
        /// Check if a string value is empty
        /// </summary>
        /// <param name="value">given string</param>
        /// <returns>True if the value is empty</returns>
        private static bool IsStringMissing(string value)
        {
            return string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value) || value.Trim() == string.Empty;
        }

        /// <summary>
        /// Check if low is valid
        /// </summary>
        /// <param name="property">property</param>
        /// <returns>error message when not valid</returns>
        private string IsLowValid(string property)
        {
            string error = null;
            error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(property);
            // The cross-field rule runs only after the field itself passes the shared check.
            return IsLowGreatherThanHigh(error);
        }

        /// <summary>
        /// Check if high is valid
        /// </summary>
        /// <param name="property">property</param>
        /// <returns> error message when not valid</returns>
        private string IsHighValid(string property)
        {
            string error = null;
            error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(property);
            float maxHigh;
            // The 100 cap is checked before the Low-versus-High rule, so it takes precedence.
            if (string.IsNullOrEmpty(error) && TryGetHigh(out maxHigh) && maxHigh > MAX_HIGH_PERCENTAGE)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_HighCanNotBeGreaterThan100Msg",
                    "High value can't be greater than 100");
            }
            return IsLowGreatherThanHigh(error);
        }

        /// <summary>
        /// Check if selected low is greather than selected high
        /// </summary>
        /// <param name="error">validation error</param>
        /// <returns></returns>
        private string IsLowGreatherThanHigh(string error)
        {
            float lowValue;
            float highValue;
            // Both fields must parse before they are compared. An unparsable partner field skips
            // the rule.
            if (string.IsNullOrEmpty(error) && TryGetLow(out lowValue) && TryGetHigh(out highValue)
                && lowValue > highValue)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_LowCantBeGreaterThanHighMsg",
                    "Low value can't be greater than High value");
            }
            return error;
        }

        #endregion
    }
}
