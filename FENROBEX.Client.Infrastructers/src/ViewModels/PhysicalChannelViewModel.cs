/*
 * Backs an editable row for one physical channel. Four numeric settings are each held twice: as a
 * nullable float and as the raw text the user typed. The text is parsed and formatted with the
 * culture from LocalizationSettings. Text setters always store the text, and they pass a value to
 * the matching numeric property only when parsing succeeds. Numeric setters call the base
 * FireUpdate with a configuration key and data type. ValidateProperty, called with a property
 * name, checks the stored text, sets ErrorMessage and reports errors through FireUpdate. IsInvalid
 * gives a combined verdict for the primary and secondary values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class PhysicalChannelViewModel : Preset.ChannelViewModelBase
    {
        /// <summary>
        /// The last successfully parsed primary value; it is not cleared when the text later
        /// becomes unparsable, so it can lag behind _prmStr.
        /// </summary>
        private float? _primary;
        private float? _secondary;
        private float? _phaseShift;
        private float? _DCoffset;
        /// <summary>
        /// Set only around RaisePropertyChanged inside ValidateProperty; while true,
        /// ValidateProperty returns null at once, so a validation call made during that
        /// notification does no work.
        /// </summary>
        private bool _inRefresh;
        /// <summary>
        /// Raw user text, kept even when it is empty or not a number, so Validate and IsInvalid
        /// judge what the user actually typed.
        /// </summary>
        private string _prmStr = String.Empty;
        private string _scndStr = String.Empty;
        private string _phaseShiftStr = String.Empty;
        private string _DCoffsetStr = String.Empty;
        /// <summary>
        /// Set by the Primary and Secondary setters from ValidateRange, cleared in ValidateProperty
        /// once the text validates, and read by IsInvalid.
        /// </summary>
        private bool _isPrimaryInErrorState = false;
        private bool _isSecondaryInErrorState = false;

        /// <summary>
        /// The float parameters are not nullable, so every numeric value starts with a value and
        /// every text field starts as its formatted number.
        /// </summary>
        public PhysicalChannelViewModel(ChannelConfiguration channelConfiguration, ChannelTypeEnum channelType, float primary, float secondary, float phaseShift, float dcOffset, string name, bool isEditable)
            : base(String.Empty)
        {
            IsEditable = isEditable;
            DisplayName = name;
            // ID keeps its base default when no configuration is given.
            if (channelConfiguration != null) { ID = channelConfiguration.Channel; }
            ChannelType = channelType;
            // Primary and Secondary go through their setters, so construction already calls
            // FireUpdate for both amplitudes and the channel type. Phase shift and DC offset are
            // assigned to fields directly and send no update.
            Primary = primary;
            Secondary = secondary;
            _phaseShift = phaseShift;
            _DCoffset = dcOffset;

            if (Primary.HasValue)
            {
                // Formatting uses the configured culture; for example 2.5 becomes "2,5" under a
                // culture with a comma decimal separator, and PrimaryStr parses it back with the
                // same culture.
                _prmStr = Primary.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }

            if (Secondary.HasValue)
            {
                _scndStr = Secondary.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }

            // The number in the configured culture, or an empty string if it has no value.
            _phaseShiftStr = _phaseShift?.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture()) ?? string.Empty;
            _DCoffsetStr = _DCoffset?.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture()) ?? string.Empty;
        }

        /// <summary>
        /// Sent to the device as a single byte (UINT1) whenever either nominal value is updated.
        /// </summary>
        public ChannelTypeEnum ChannelType { get; set; }

        public string PrimaryStr
        {
            get
            {
                return _prmStr;
            }
            // The text is stored first and unconditionally; Primary changes only if TryParse
            // succeeds. NumberStyles.Any also accepts thousands separators, currency symbols and
            // exponents, so "1e3" sets Primary to 1000.
            set
            {
                _prmStr = value;

                float prm;
                if (float.TryParse(_prmStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out prm))
                {
                    Primary = prm;
                }
            }
        }

        public float? Primary
        {
            get { return _primary; }
            // Assigning null stores it but skips validation and FireUpdate, so no update is sent
            // for a cleared value.
            set
            {
                _primary = value;

                if (value != null)
                {
                    _isPrimaryInErrorState = !this.ValidateRange();

                    UpdatePrimaryValues();
                }
            }
        }

        public float? Secondary
        {
            get { return _secondary; }
            set
            {
                _secondary = value;

                if (value != null)
                {
                    _isSecondaryInErrorState = !this.ValidateRange();

                    UpdateSecondary();
                }
            }
        }

        /// <summary>
        /// Sends the amplitude as REAL4 and then the channel type, so changing a nominal also
        /// re-sends the channel type.
        /// </summary>
        private void UpdatePrimaryValues()
        {
            if (Primary.HasValue)
            {
                FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChPrimaryNominalAmplitude, FENROBEXType.REAL4,
                    Primary.Value);
                FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChTypesUsed, FENROBEXType.UINT1, (byte)ChannelType);
            }
        }
        private void UpdateSecondary()
        {
            if (Secondary.HasValue)
            {
                FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChSecondaryNominalAmplitude, FENROBEXType.REAL4,
                    Secondary.Value);
                FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChTypesUsed, FENROBEXType.UINT1, (byte)ChannelType);
            }
        }

        public string SecondaryStr
        {
            get
            {
                return _scndStr;
            }
            // Works like PrimaryStr: the text is always kept, and Secondary changes only on a
            // successful parse.
            set
            {
                _scndStr = value;
                float scnd;
                if (float.TryParse(_scndStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out scnd))
                {
                    Secondary = scnd;
                }
            }
        }

        /// <summary>
        /// Checks primary text, then secondary text, then both error flags, and stops at the first
        /// failure. For example, an empty PrimaryStr returns true without looking at the secondary
        /// text.
        /// </summary>
        internal bool IsInvalid()
        {
            string error = Validate(_prmStr);
            if (!string.IsNullOrEmpty(error))
            {
                return true;
            }


            error = Validate(_scndStr);
            if (!string.IsNullOrEmpty(error))
            {
                return true;
            }


            return _isPrimaryInErrorState || _isSecondaryInErrorState;
        }

        public float? PhaseShift
        {
            get { return _phaseShift; }
            // Unlike Primary, this setter calls FireUpdate even when the value is null, and it
            // passes two extra flag arguments.
            set
            {
                _phaseShift = value;

                FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChPhasePosition, FENROBEXType.REAL4, _phaseShift, true, false);
            }
        }

        public float? DCOffset
        {
            get { return _DCoffset; }
            set
            {
                _DCoffset = value;

                FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChOffset, FENROBEXType.REAL4, _DCoffset, true, false);
            }
        }

        /// <summary>
        /// Validated in ValidateProperty only for being non-empty and numeric, so "-90" or "0" is
        /// accepted here, while the nominals reject them.
        /// </summary>
        public string PhaseShiftStr
        {
            get
            {
                return _phaseShiftStr;
            }
            set
            {
                _phaseShiftStr = value;
                float shift;
                if (float.TryParse(_phaseShiftStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out shift))
                {
                    PhaseShift = shift;
                }
            }
        }

        public string DCOffsetStr
        {
            get
            {
                return _DCoffsetStr;
            }
            set
            {
                _DCoffsetStr = value;
                float offset;
                if (float.TryParse(_DCoffsetStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out offset))
                {
                    DCOffset = offset;
                }
            }
        }

        /// <summary>
        /// Returns the error text for the named property, or null. Only the four text properties
        /// are checked; any other name returns null.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            if (_inRefresh)
            {
                return null;
            }

            string error = null; ;
            switch (columnName)
            {
                case "PrimaryStr":

                    // On failure the amplitude is reported through FireUpdate with the error flag
                    // set and 0.0f in place of a value.
                    error = Validate(_prmStr);
                    if (!string.IsNullOrEmpty(error))
                    {
                        ErrorMessage = error;
                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChPrimaryNominalAmplitude, false, true,
                            0.0f);
                    }
                    else
                    {
                        // If the partner text is bad, ErrorMessage shows that error, but error
                        // stays null, so PrimaryStr itself is not marked invalid.
                        string secondaryError = Validate(_scndStr);
                        if (!string.IsNullOrEmpty(secondaryError))
                        {
                            ErrorMessage = secondaryError;
                        }
                        else
                        {
                            if (_isPrimaryInErrorState)
                            {
                                // Primary.Value has a value here: Validate passed, and its
                                // ValidateNominals step requires both Primary and Secondary to be
                                // set.
                                FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChPrimaryNominalAmplitude,
                                    false, false, Primary.Value);

                                _isPrimaryInErrorState = false;
                            }

                            if (_isSecondaryInErrorState)
                            {
                                FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChSecondaryNominalAmplitude,
                                    false, false, Secondary.Value);

                                _isSecondaryInErrorState = false;

                                // Re-raising SecondaryStr lets the view query its validation again
                                // now that the pair is consistent; the flag makes that nested call
                                // return null.
                                _inRefresh = true;
                                this.RaisePropertyChanged("SecondaryStr");
                                _inRefresh = false;
                            }
                        }
                    }
                    break;
                case "SecondaryStr":
                    error = Validate(_scndStr);
                    if (!string.IsNullOrEmpty(error))
                    {
                        ErrorMessage = error;
                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChSecondaryNominalAmplitude,
                            false, true, 0.0f);
                    }
                    else
                    {
                        // The order differs from the primary branch: the secondary flag is cleared
                        // before its recovered value is sent.
                        if (_isSecondaryInErrorState)
                        {
                            _isSecondaryInErrorState = false;
                            FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChSecondaryNominalAmplitude,
                                false, false, Secondary.Value);
                        }

                        string primaryError = Validate(_prmStr);
                        if (string.IsNullOrEmpty(primaryError))
                        {
                            if (_isPrimaryInErrorState)
                            {
                                _isPrimaryInErrorState = false;
                                FireUpdate(StandardConfigurationEnum.IDC2HREZM2CCUChPrimaryNominalAmplitude,
                                    false, false, Primary.Value);

                                _inRefresh = true;
                                this.RaisePropertyChanged("PrimaryStr");
                                _inRefresh = false;
                            }
                        }
                        else
                        {
                            // As in the primary branch, the partner's error goes only to
                            // ErrorMessage, and this property's own result stays null.
                            ErrorMessage = primaryError;
                        }
                    }
                    break;
                case "PhaseShiftStr":
                    // An empty text leaves the stored PhaseShift unchanged; the break skips the
                    // numeric check, which would fail too.
                    if (string.IsNullOrEmpty(_phaseShiftStr))
                    {
                        ErrorMessage =
                            TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        error = ErrorMessage;

                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChPhasePosition, true, true, 0.0f);
                        break;
                    }

                    float shift;
                    if (!float.TryParse(_phaseShiftStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out shift))
                    {
                        ErrorMessage =
                            TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                        error = ErrorMessage;

                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChPhasePosition, true, true, 0.0f);
                    }
                    break;
                case "DCOffsetStr":
                    // Same checks as PhaseShiftStr, reported under the offset key: not empty,
                    // numeric in the configured culture, with no sign or range rule.
                    if (string.IsNullOrEmpty(_DCoffsetStr))
                    {
                        ErrorMessage =
                            TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        error = ErrorMessage;

                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChOffset, true, true, 0.0f);
                        break;
                    }

                    float offset;
                    if (!float.TryParse(_DCoffsetStr, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out offset))
                    {
                        ErrorMessage =
                            TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                        error = ErrorMessage;

                        FireUpdate(StandardConfigurationEnum.IDC2HREZM2ChOffset, true, true, 0.0f);
                    }
                    break;
            }

            return error;
        }

        private bool IsValueValid(float? value)
        {
            return value != null && value.Value > 0;
        }

        /// <summary>
        /// Returns a translated message, or null when the text is valid. The order is empty, then
        /// not numeric, then not above zero, then the pair check. For example, "" gives the null
        /// message, "abc" gives the numeric message, "0" and "-3" give the greater-than-zero
        /// message, and "5" passes only when both nominals are set.
        /// </summary>
        private string Validate(string strVal)
        {
            if (string.IsNullOrEmpty(strVal))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed",
                    "Null is not allowed");
            }

            // The NaN start value is replaced by TryParse, which writes 0 when parsing fails.
            float parsedValue = float.NaN;

            if (float.TryParse(strVal, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedValue))
            {
                if (parsedValue <= 0)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                // Checks the stored numeric pair, not strVal, so a valid text can still fail here
                // while the other nominal has no value.
                if (!this.ValidateNominals())
                {
                    return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_Preset_PRimaryShouldBeGreaterThanSecondary",
                        "A primary nominal should be greater than secondary");
                }
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }

            return null;
        }

        /// <summary>
        /// Returns true only when both Primary and Secondary have values; it does not compare the
        /// two amounts.
        /// </summary>
        private bool ValidateNominals()
        {
            if (this.Primary.HasValue)
            {
                if (this.Secondary.HasValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every branch returns true, so the setters that call it set both error flags to false.
        /// </summary>
        private bool ValidateRange()
        {
            if (this.Primary.HasValue)
            {
                if (this.Secondary.HasValue)
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }
    }

}
