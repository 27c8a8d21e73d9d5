namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public partial class NumericConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        protected string _numericValue;


        /// <summary>
        /// Passes allowsZeros to the base and also keeps it in AllowZero, so the zero rule can be
        /// read and changed after construction.
        /// </summary>
        public NumericConfigurationParameterViewModel(Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool allowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, allowsZeros)
        {
            AllowZero = allowsZeros;
        }

        /// <summary>
        /// This is the main property that is used from the single setting view
        /// </summary>
        public string NumericValue
        {
            get => _numericValue; 

            set
            {
                // The raw text is stored before parsing, so validation sees exactly what the user
                // typed even when it does not parse.
                _numericValue = value;
                ParseNumericValue(_numericValue);
            }
        }

        public override void SetNewValue(FENROBEX.Data.Common.Values.BaseValue value)
        {
            base.SetNewValue(value);
            // Re-derives the display text from the new value so the editor shows it; setting
            // NumericValue also parses it again.
            NumericValue = ToNumericText(value);
            RaisePropertyChanged(nameof(NumericValue));
        }

        public override void SetValue(FENROBEX.Data.Common.Values.BaseValue value, bool setAsChanged)
        {
            base.SetValue(value, setAsChanged);
            NumericValue = ToNumericText(value);
            RaisePropertyChanged(nameof(NumericValue));
        }

        /// <summary>
        /// Float and double values are written in the configured number format, which the editors parse with.
        /// </summary>
        private static string ToNumericText(FENROBEX.Data.Common.Values.BaseValue value)
        {
            var culture = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (value is FENROBEX.Data.Common.Values.FENROBEXValue<float> floatValue)
                return floatValue.Value.ToString(culture);
            if (value is FENROBEX.Data.Common.Values.FENROBEXValue<double> doubleValue)
                return doubleValue.Value.ToString(culture);
            return value.ToString();
        }

        protected override string ValidateInput(string columnName)
        {
            if (columnName == nameof(NumericValue))
            {
                string result = string.Empty;
                // Null or empty text is an error only when AllowNullValues is off; otherwise it
                // validates as no error.
                if (string.IsNullOrEmpty(_numericValue))
                {
                    if (!AllowNullValues)
                    {
                        result = Translator.TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }
                }
                else
                {
                    result = ValidateNumericInput(_numericValue);
                }

                // IsInvalid follows the last validation of NumericValue, so other columns never
                // clear or set it.
                IsInvalid = !string.IsNullOrEmpty(result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Parses the current text again without changing it, for callers that need validation
        /// outside a binding.
        /// </summary>
        public void ValidateNumericInput()
        {
            ParseNumericValue(NumericValue);
        }

        /// <summary>
        /// Checks the typed text for the numeric type of the derived class; returns the error
        /// message, or null when the text is valid.
        /// </summary>
        protected virtual string ValidateNumericInput(string numericValue)
        {
            return null;
        }

        /// <summary>
        /// Parses the typed text into Value for the numeric type of the derived class.
        /// </summary>
        protected virtual void ParseNumericValue(string numericValue)
        {
        }

        public bool AllowZero { get; set; }
        public bool AllowOnlyPositiveValues { get; set; }
    }
}
