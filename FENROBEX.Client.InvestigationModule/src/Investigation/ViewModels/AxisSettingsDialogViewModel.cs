/*
 * Lets the user edit the minimum, maximum and step of one chart axis as text, validates each
 * entry, and hands the parsed values to an IAxisSettingsProvider. The constructor loads the
 * current settings for the given units code and axis. Toggling auto mode reloads all three values
 * from the provider's auto or current settings. Each edit re-raises change notifications for
 * related fields and refreshes both commands, so WPF re-queries the IDataErrorInfo indexer.
 * Closing with OK parses the strings with the invariant culture, uses NaN for any that fail, and
 * passes them to the provider; cancel only records CANCELED.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// ViewModel used to change axis settings - Max/Min and Step for axis Y.
    /// </summary>
    public class AxisSettingsDialogViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        #region members
        /// <summary>
        /// The units code and axis flag are passed unchanged to every provider call, so they select
        /// which axis's settings are read and written.
        /// </summary>
        private string _unitsCode;
        private IAxisSettingsProvider _axisSettingsProvider;
        private bool _isAxisY;
        /// <summary>
        /// Bound values are kept as strings so that invalid text can be held and reported by
        /// validation instead of being rejected by the binding.
        /// </summary>
        private string _min;
        private string _max;
        private string _step;
        private bool _isAutoSettings;

        /// <summary>
        /// Upper limit on (max - min) / step, used by ValidateStep; for example, a range of 100
        /// allows a step of 5 (20 intervals) but not 4 (25 intervals).
        /// </summary>
        private readonly int MAX_NUMBER_OF_LABELS = 20;
        /// <summary>
        /// Captions are translated once per instance and put in front of validation messages,
        /// giving texts such as "Maximum value can not be empty".
        /// </summary>
        private readonly string MAXIMUM_TRANSLATION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_MaximumCaption", "Maximum");
        private readonly string MINIMUM_TRANSLATION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_MinimumCaption", "Minimum");
        private readonly string STEP_TRANSLATION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_StepCaption", "Step");
        #endregion members

        public AxisSettingsDialogViewModel(string unitsCode, IAxisSettingsProvider axisSettingsProvider, bool isAxisY)
        {
            _unitsCode = unitsCode;
            _axisSettingsProvider = axisSettingsProvider;
            _isAxisY = isAxisY;
            // InitData writes the fields directly rather than through the property setters,
            // because the setters call RaiseCanExecuteChanged on commands that are still null
            // until the lines below run.
            InitData();
            CloseCommand = new DelegateCommand(CloseCommandHandler, CanCloseCommandHandler);
            ApplyAxisSettingsCommand = new DelegateCommand(ApplyAxisSettingsCommandCommandHandler, CanApply);
            CancelCommand = new DelegateCommand(Cancel);
        }

        #region properties

        public string Maximum
        {
            get { return _max; }
            set
            {
                _max = value;
                this.RaisePropertyChanged("Maximum");
                // Step's validity depends on the range, so its error is re-queried whenever either
                // bound changes.
                this.RaisePropertyChanged("Step");
                // When the new maximum parses and exceeds the minimum, Minimum is re-raised so
                // that a range error shown on that field is cleared as well.
                if (IsValidFloatValue(_max, MAXIMUM_TRANSLATION) == null && ValidateRange() == null)
                {
                    this.RaisePropertyChanged("Minimum");
                }
                // Both commands' can-execute results depend on validation, so they are refreshed
                // after every edit.
                CloseCommand.RaiseCanExecuteChanged();
                ApplyAxisSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        public string Minimum
        {
            get { return _min; }
            set
            {
                _min = value;
                this.RaisePropertyChanged("Minimum");
                this.RaisePropertyChanged("Step");
                if (IsValidFloatValue(_min, MINIMUM_TRANSLATION) == null && ValidateRange() == null)
                {
                    this.RaisePropertyChanged("Maximum");
                }
                CloseCommand.RaiseCanExecuteChanged();
                ApplyAxisSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        public string Step
        {
            get { return _step; }
            set
            {
                _step = value;
                this.RaisePropertyChanged("Step");
                CloseCommand.RaiseCanExecuteChanged();
                ApplyAxisSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsAutoSettings
        {
            get { return _isAutoSettings; }
            set
            {
                _isAutoSettings = value;
                this.RaisePropertyChanged("IsAutoSettings");
                // Switching either way discards the typed text: auto mode loads the provider's
                // automatic values, and manual mode reloads the currently applied ones.
                AxisSettings axisSettings;
                if (_isAutoSettings)
                {
                    axisSettings = _axisSettingsProvider.GetAxisAutoSettings(_unitsCode, _isAxisY);
                }
                else
                {
                    axisSettings = _axisSettingsProvider.GetAxisCurrentSettings(_unitsCode, _isAxisY);
                }
                // The fields are set directly, skipping the per-property setters and their
                // cross-notifications; one RaisePropertyChanged call then refreshes all three
                // bindings.
                _min = axisSettings.Min.ToString(CultureInfo.InvariantCulture);
                _max = axisSettings.Max.ToString(CultureInfo.InvariantCulture);
                _step = axisSettings.Step.ToString(CultureInfo.InvariantCulture);
                this.RaisePropertyChanged("Minimum", "Maximum", "Step");
                CloseCommand.RaiseCanExecuteChanged();
                ApplyAxisSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set by Close: OK after applying, CANCELED on cancel.
        /// </summary>
        public PQZStatus ResultStatus { get; private set; }
        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ApplyAxisSettingsCommand { get; set; }
        #endregion properties

        #region private methods

        private void InitData()
        {
            // Seeds the text fields and the auto flag from the settings currently applied to this
            // axis.
            AxisSettings axisSettings = _axisSettingsProvider.GetAxisCurrentSettings(_unitsCode, _isAxisY);
            _min = axisSettings.Min.ToString(CultureInfo.InvariantCulture);
            _max = axisSettings.Max.ToString(CultureInfo.InvariantCulture);
            _step = axisSettings.Step.ToString(CultureInfo.InvariantCulture);
            _isAutoSettings = axisSettings.IsAutoSettings;
        }

        private void CloseCommandHandler()
        {
            Close(false);
        }

        private bool CanCloseCommandHandler()
        {
            // In auto mode the provider supplies the values, so closing is allowed even when the
            // text fields fail validation.
            return IsAutoSettings || IsValid();
        }

        private void ApplyAxisSettingsCommandCommandHandler()
        {
            float min;
            // Text that does not parse becomes NaN, so the provider always receives all three
            // values; this can happen in auto mode, where validation is bypassed.
            if (!float.TryParse(_min, NumberStyles.Any, CultureInfo.InvariantCulture, out min))
            {
                min = Single.NaN;
            }

            float max;
            if (!float.TryParse(_max, NumberStyles.Any, CultureInfo.InvariantCulture, out max))
            {
                max = Single.NaN;
            }

            float step;
            if (!float.TryParse(_step, NumberStyles.Any, CultureInfo.InvariantCulture, out step))
            {
                step = Single.NaN;
            }

            AxisSettings newSettings = new AxisSettings
            {
                Min = min,
                Max = max,
                Step = step,
                IsAutoSettings = _isAutoSettings
            };
            // The auto flag is sent with the numbers, so the provider receives both the values
            // shown and the chosen mode.
            _axisSettingsProvider.ApplyAxisSettings(_unitsCode, newSettings, _isAxisY);
        }

        private void Close(bool isCanceled)
        {
            if (isCanceled)
            {
                ResultStatus = PQZStatus.CANCELED;
            }
            else
            {
                // Closing with OK applies the settings first, so the edits are committed even
                // without a separate apply.
                ApplyAxisSettingsCommandCommandHandler();
                ResultStatus = PQZStatus.OK;
            }
            // RequestClose is raised after ResultStatus is set, so a handler that closes the view
            // can read the outcome.
            RaiseRequestClose();
        }

        private bool CanApply()
        {
            return IsAutoSettings || IsValid();
        }
        #endregion private methods

        #region IDataErrorInfo
        string IDataErrorInfo.Error
        {
            // There is no object-level error; all messages come from the per-property indexer.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        /// <summary>
        /// Only these names are validated; the indexer returns null for any other property.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[] { "Maximum", "Minimum", "Step" };

        /// <summary>
        /// Returns false at the first property that has an error; both commands' can-execute checks
        /// rely on it.
        /// </summary>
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

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;

            switch (propertyName)
            {
                case "Maximum":
                    // Format errors take precedence; the range check runs only when the value
                    // itself parses.
                    error = IsValidFloatValue(Maximum, MAXIMUM_TRANSLATION);
                    if (error != null)
                        break;
                    error = ValidateRange();
                    break;
                case "Minimum":
                    error = IsValidFloatValue(Minimum, MINIMUM_TRANSLATION);
                    if (error != null)
                        break;
                    error = ValidateRange();
                    break;
                case "Step":
                    // Step must parse and be greater than zero before ValidateStep runs, so that
                    // check never divides by zero or by a negative step.
                    error = IsValidFloatValue(Step, STEP_TRANSLATION, true);
                    if (error == null)
                        error = ValidateStep();
                    break;
            }
            return error;
        }

        private static bool IsStringMissing(string value)
        {
            // Treats null, empty and whitespace-only text as missing.
            return string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value) || value.Trim() == string.Empty;
        }

        /// <summary>
        /// Returns a caption-prefixed message, or null when the text is a valid float that is also
        /// positive if that check was requested.
        /// </summary>
        private string IsValidFloatValue(string valueStr, string propertyFieldName, bool needCheckIfgreaterThanZero = false)
        {
            if (IsStringMissing(valueStr))
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_ValueCanNotBeEmptyMsg", "value can not be empty");

            float value;
            // The invariant culture means the decimal separator is always a period, which matches
            // the strings produced in InitData.
            if (!float.TryParse(valueStr, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_InvalidMsg", "value is invalid");

            if (needCheckIfgreaterThanZero && value <= 0)
                return propertyFieldName + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_GreaterThanZeroMsg", "value must be greater than zero");

            return null;
        }

        private string ValidateStep()
        {
            float min, max, step;
            // Returns null when any value fails to parse or the range is not positive; the
            // per-field and range errors report those cases instead.
            if (float.TryParse(_min, NumberStyles.Any, CultureInfo.InvariantCulture, out min) &&
                float.TryParse(_max, NumberStyles.Any, CultureInfo.InvariantCulture, out max) &&
                float.TryParse(_step, NumberStyles.Any, CultureInfo.InvariantCulture, out step))
            {
                if (max - min > 0)
                {
                    // Example with min 0 and max 10: step 20 exceeds the range, giving "too big";
                    // step 0.25 gives 40 intervals, over the limit of 20, giving "too small"; step
                    // 1 gives 10 intervals and passes.
                    if (max - min < step)
                        return STEP_TRANSLATION + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_IsTooBigMsg", "value is too big");

                    else if ((max - min) / step > MAX_NUMBER_OF_LABELS)
                        return STEP_TRANSLATION + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_IsTooSmallMsg", "value is too small");
                }
            }
            return null;
        }
        private string ValidateRange()
        {
            string errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_InvalidRangeMsg", "{0} value must be greater than {1} value");
            float min, max;
            // Equal bounds are rejected too: min 5 and max 5 give 0, which fails the max - min <=
            // 0 test. If either side does not parse, no range error is reported here.
            if (float.TryParse(_min, NumberStyles.Any, CultureInfo.InvariantCulture, out min) &&
                float.TryParse(_max, NumberStyles.Any, CultureInfo.InvariantCulture, out max) &&
                max - min <= 0)
            {
                return String.Format(errorMessage, MAXIMUM_TRANSLATION, MINIMUM_TRANSLATION);
            }
            return null;
        }
        #endregion IDataErrorInfo

        #region ICloseViewModel
        public event System.EventHandler RequestClose;
        private void RaiseRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public bool CanClose { get { return false; } }

        public void Cancel()
        {
            // Cancel applies nothing, so the provider keeps whatever settings it already had.
            Close(true);
        }
        #endregion ICloseViewModel
    }
}
