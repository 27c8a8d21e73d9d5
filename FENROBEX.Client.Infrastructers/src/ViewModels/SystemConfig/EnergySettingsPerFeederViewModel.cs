/*
 * Edits how one feeder's value is calculated: either automatically with a chosen calculation type,
 * or manually with a fixed float. BuildSettings decodes a stored byte calc type and an optional
 * float manual value into the mode, the type and the editor text. It also sets the snapshot
 * fields, which IsChanged compares against. GetValues turns the current state into parameter/value
 * pairs for this feeder. RestoreOldValues rolls the state back to the snapshot, and ApplyNewValue
 * makes the current state the new snapshot. IDataErrorInfo validation covers only ManualValueStr.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

namespace FENROBEX.Client.Infrastructers.ViewModels.SystemConfig
{
    public class EnergySettingsPerFeederViewModel : BaseNamedViewModel, IDataErrorInfo
    {
        private uint _feederID;
        /// <summary>
        /// The *Old fields form the baseline snapshot; only BuildSettings and ApplyNewValue set it,
        /// and RestoreOldValues reads it back.
        /// </summary>
        private ILCalcTypeEnum _calcTypOld;
        private CalcMode _modeOld;
        private float? _manualVALoLD;
        private float? _manualVALo;
        /// <summary>
        /// Editor text, kept in step by the ManualValue setter, except that setting null leaves the
        /// previous text in place.
        /// </summary>
        private string _manualStr;
        private ILCalcTypeEnum _calcType;
        public EnergySettingsPerFeederViewModel(string feederName, uint feederID, FENROBEX.Data.Common.Values.BaseValue calcType, FENROBEX.Data.Common.Values.BaseValue manualValue, bool isEditable)
            : base(feederName)
        {
            IsEditable = isEditable;
            _feederID = feederID;
            BuildSettings(calcType, manualValue, isEditable);
        }

        public CalcMode CalculateMode { get; set; }
        public IEnumerable<ValueAndDescription> CalculateModes => EnumHelper.GetAllValuesAndDescriptions<CalcMode>();

        public ILCalcTypeEnum CalcType
        {
            get => _calcType;
            set
            {
                _calcType = value;
                RaisePropertyChanged(nameof(CalcType));
            }
        }
        public bool IsEditable { get; set; }

        public float? ManualValue
        {
            get =>  _manualVALo;

            set
            {
                _manualVALo = value;
                if (this._manualVALo.HasValue)
                {
                    // Only the text is rounded, to three decimals, and the stored float keeps full
                    // precision; e.g. 2.34567 shows as "2.346" when the culture uses a dot
                    // separator.
                    _manualStr = Math.Round(this._manualVALo.Value,3).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture()) ;
                }
            }
        }

 

        public string ManualValueStr
        {
            get => _manualStr;

            set
            {
                _manualStr = value;
                // NumberStyles.Any also accepts separators, signs and exponents. On success, the
                // ManualValue setter replaces the typed text with its rounded, formatted form. On
                // failure, the value becomes null while the typed text is kept for
                // ValidateProperty to report.
                if(float.TryParse(value,NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out float res))
                {
                    ManualValue = res;
                }
                else
                {
                    ManualValue = null;
                }
            }
        }



        public bool IsChanged
        {
            get
            {
                // A mode switch counts as a change whatever the other fields hold.
                if (CalculateMode != _modeOld)
                    return true;
                // Only the field that matters in the old mode is compared; e.g. in Manual mode, a
                // new CalcType is not a change.
                switch (_modeOld)
                {
                    case CalcMode.Auto:
                        if (_calcTypOld != CalcType)
                            return true;

                        break;
                    case CalcMode.Manual:
                        // This is a nullable comparison, so a value cleared to null against a
                        // baseline of 1.0 counts as a change.
                        if (_manualVALoLD != ManualValue)
                            return true;
                        break;

                }
                return false;
            }
        }

        public IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterAndValue> GetValues()
        {
            List<ConfigurationParameterAndValue> vals = new List<ConfigurationParameterAndValue>();
            var calcType = (NetworkFeederConfiguration)EnumValueTypes.NetworkFeederConfiguration.CalculateType.GetNetworkConfiguration(_feederID);
            // Stays 0 when CalculateMode is neither Auto nor Manual.
            ILCalcTypeEnum calcTypeEnumVal =0;
            switch (CalculateMode)
            {
                case CalcMode.Auto:
                    calcTypeEnumVal = CalcType;
                    break;
                case CalcMode.Manual:
                    calcTypeEnumVal = ILCalcTypeEnum.Manual;
                    if(ManualValue.HasValue)
                    {
                        // The manual value is written only when it differs from the snapshot,
                        // while the calc-type entry is always written.
                        if (_manualVALoLD != ManualValue)
                        {
                            var manualValue = (NetworkFeederConfiguration)EnumValueTypes.NetworkFeederConfiguration.ILVA.GetNetworkConfiguration(_feederID);
                            vals.Add(new ConfigurationParameterAndValue(manualValue, new FENROBEX.Data.Common.Values.FENROBEXValue<float>(ManualValue.Value, FENROBEXType.REAL4), FENROBEX.Data.Common.PQZStatus.OK, null));
                        }
                    }
                    break;
                default:
                    break;
            }
            vals.Add(new ConfigurationParameterAndValue(calcType, new FENROBEX.Data.Common.Values.FENROBEXValue<byte>((byte)calcTypeEnumVal, FENROBEXType.UINT1), FENROBEX.Data.Common.PQZStatus.OK, null));
            return vals;
        }
        private void BuildSettings(FENROBEX.Data.Common.Values.BaseValue calcType, FENROBEX.Data.Common.Values.BaseValue manualValue, bool isEditable)
        {
            try
            {
                // A calc type that is not a byte goes to the else branch: Auto with
                // TotalCurrentMinusILN, and ManualValue is left unset.
                if (calcType is FENROBEXValue<byte> byteVal)
                {
                    ILCalcTypeEnum type = (ILCalcTypeEnum)byteVal.Value;
                    switch (type)
                    {
                        case ILCalcTypeEnum.TotalCurrentMinusILN:
                            CalculateMode = CalcMode.Auto;
                            _modeOld = CalcMode.Auto;
                            _calcTypOld = ILCalcTypeEnum.TotalCurrentMinusILN;
                            CalcType = ILCalcTypeEnum.TotalCurrentMinusILN;
                            break;
                        case ILCalcTypeEnum.Sum:
                            CalculateMode = CalcMode.Auto;
                            _modeOld = CalcMode.Auto;
                            _calcTypOld = ILCalcTypeEnum.Sum;
                            CalcType = ILCalcTypeEnum.Sum;
                            break;
                        case ILCalcTypeEnum.Manual:
                            CalculateMode = CalcMode.Manual;
                            _modeOld = CalcMode.Manual;
                            break;
                        default:
                            // The exception is caught and logged below before any field in this
                            // block is assigned, so mode, type and manual value keep their
                            // defaults.
                            throw new NotSupportedException(type.ToString());
                    }
                    // The manual value is loaded in every mode, so switching to Manual later shows
                    // the stored number. In Manual mode, CalcType and its snapshot keep their
                    // defaults.
                    if(manualValue is FENROBEXValue<float> byteValS)
                    {
                        ManualValue = byteValS.Value;
                        _manualVALoLD = byteValS.Value;
                    }
                    else
                    {
                        ManualValue = 1.0f;
                        _manualVALoLD = 1.0f;
                        // This overwrites the text the ManualValue setter has just formatted.
                        _manualStr = "1.0";
                    }
                }
                else
                {
                    CalculateMode = CalcMode.Auto;
                    _modeOld = CalcMode.Auto;
                    _calcTypOld = ILCalcTypeEnum.TotalCurrentMinusILN;
                    CalcType = ILCalcTypeEnum.TotalCurrentMinusILN;
                }
            }
            catch (Exception ex)
            {
                global::FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Manual mode needs a non-negative value, with zero allowed; Auto mode is always valid.
        /// </summary>
        public bool IsValid => CalculateMode != CalcMode.Manual || _manualVALo.HasValue && _manualVALo >= 0;

        public string Error => null;

        public string this[string columnName]
        {
            get => ValidateProperty(columnName);
        }
        string ValidateProperty(string columnName)
        {
            // Checks run in order: empty text, then unparseable text, then a negative value.
            if (columnName == nameof(ManualValueStr))
            {
                if (string.IsNullOrEmpty(ManualValueStr))
                {
                    ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    return ErrorMessage;
                }
                // Parsed with the configured culture, as in the setter.
                if(!float.TryParse(ManualValueStr,NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out float val))
                {
                    ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Should be numeric");
                    return ErrorMessage;
                }
                if(ManualValue !=null)
                {
                    // Zero passes this check.
                    if(ManualValue.Value <0)
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Should be positive");
                        return ErrorMessage;
                    }
                }
            }
            else
            {
                return null;
            }
            return null;
        }

        public string ErrorMessage { get; set; }

        internal void RestoreOldValues()
        {
            // CalculateMode is a plain auto-property, so the change notifications are raised
            // explicitly below. Assigning ManualValueStr reparses the restored text into
            // ManualValue.
            CalculateMode =_modeOld;
            CalcType =_calcTypOld;
            _manualVALo = _manualVALoLD;
            this.ManualValueStr = _manualVALo.HasValue? this._manualVALo.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture()):null;
            RaisePropertyChanged("CalculateMode","Total","ByPhase","ManualValueStr");
        }
    

        internal void ApplyNewValue()
        {
            // After this, IsChanged returns false until the next edit, and GetValues omits the
            // manual value unless it changes again.
            _manualVALoLD = this._manualVALo;
            _modeOld = this.CalculateMode;
            _calcTypOld = this.CalcType;
        }
    }
}
