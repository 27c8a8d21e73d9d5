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
    /// SetMinMaxValuesViewModel
    /// </summary>
    public class SetMinMaxValuesViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        // List of all validated properties. If validation is not required for new property it has to be added to this list.
        private static readonly string[] ValidatedProperties = { "SelectedMin", "SelectedMax" };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentMin"> Min value</param>
        /// <param name="currentMax"> Max value</param>
        public SetMinMaxValuesViewModel(float? currentMin, float? currentMax)
        {
            // A missing bound shows as empty text. Whether empty passes depends on the shared
            // float check.
            _selectedMin = currentMin.HasValue ? currentMin.ToString() : string.Empty;
            _selectedMax = currentMax.HasValue ? currentMax.ToString() : string.Empty;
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

        /// <summary>
        /// Minimum value
        /// </summary>
        private string _selectedMin;

        /// <summary>
        /// Gets or sets min value to y axis range
        /// </summary>
        public string SelectedMin
        {
            get { return _selectedMin; }
            set
            {
                _selectedMin = value;
                RaisePropertyChanged("SelectedMin");
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Maximum value
        /// </summary>
        private string _selectedMax;

        /// <summary>
        /// Gets or sets max value to y axis range
        /// </summary>
        public string SelectedMax
        {
            get { return _selectedMax; }
            set
            {
                _selectedMax = value;
                RaisePropertyChanged("SelectedMax");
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
        /// Try get min
        /// </summary>
        /// <param name="min"> Out the minimum parameter</param>
        /// <returns>Returns true if minimum is valid</returns>
        public bool TryGetMin(out float? min)
        {
            // Stays null when the text does not parse, so callers can tell "not set" apart from
            // zero.
            min = null;
            float minNu = 0f;
            if (float.TryParse(SelectedMin, out minNu))
            {
                min = minNu;
            }
            return min.HasValue;
        }

        /// <summary>
        /// Try get max
        /// </summary>
        /// <param name="max"> Out the maximum parameter</param>
        /// <returns>Returns true if maximum is valid</returns>
        public bool TryGetMax(out float? max)
        {
            max = null;
            float maxNu = 0f;
            if (float.TryParse(SelectedMax, out maxNu))
            {
                max = maxNu;
            }
            return max.HasValue;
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
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            switch (propertyName)
            {
                case "SelectedMin":
                    error = IsValueValid(SelectedMin);
                    break;
                case "SelectedMax":
                    error = IsValueValid(SelectedMax);
                    break;
            }
            return error;
        }

        /// <summary>
        /// Check same general requirements
        /// </summary>
        /// <param name="property">property</param>
        /// <returns>error message when not valid</returns>
        private string IsValueValid(string property)
        {
            string error = null;
            // Min and Max share the same rule, and each is also checked against the other.
            error = CommonChartUtils.ValidateFloatNumber(property);
            return IsMinGreatherThanMax(error);
        }

        /// <summary>
        /// Check if selected min is greather than selected max
        /// </summary>
        /// <param name="error">validation error</param>
        /// <returns></returns>
        private string IsMinGreatherThanMax(string error)
        {
            float? minValue;
            float? maxValue;
            // The comparison runs only when both bounds parse. Equal values are allowed.
            if (string.IsNullOrEmpty(error) && TryGetMin(out minValue) && TryGetMax(out maxValue) 
                && minValue.Value > maxValue.Value)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_MinCantBeGreaterThanMaxMsg",
                    "Min value can't be greater than Max value");
            }
            return error;
        }

        #endregion
    }
}
