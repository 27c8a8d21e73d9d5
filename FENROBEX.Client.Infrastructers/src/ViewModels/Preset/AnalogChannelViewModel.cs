/*
 * Edits one analog channel's settings for a bound editing view: name, channel type, units,
 * rounding, resolution, and the source and target value ranges. Each range value and the
 * resolution also has a text field. Each text setter parses in the localization culture and
 * forwards to its numeric property, which sets an inverted-range flag and calls UpdateChannel.
 * UpdateChannel pushes every setting through FireUpdate and marks only the edited one for the
 * device. ValidateProperty checks fields by property name, and ValidateRange clears a flag left on
 * the opposite bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    public class AnalogChannelViewModel : ChannelViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Text as typed for the lower source bound, shown unchanged even when it does not parse.
        /// </summary>
        string _lowSourceValStr;

        string _highSourceValStr;

        /// <summary>
        /// Parsed lower source bound; it holds NaN after unparsable text in
        /// LowestSourceRangeValueStr.
        /// </summary>
        float _lowSourceVal;

        float _highSourceVal;

        string _lowTargValStr;

        string _highTargValStr;

        float _lowTargVal;

        float _highTargVal;

        /// <summary>
        /// Selected unit as (key, display text); UpdateChannel sends the key as ANALOG_UNIT, and
        /// the display text is the lookup key in _unitsMapByName.
        /// </summary>
        KeyValuePair<string, string> _units;

        /// <summary>
        /// Maps a unit's display text to the pair listed in UnitsValues, so Units can resolve a
        /// value by its text; the Units setter adds custom units here, but a custom unit passed to
        /// the constructor is not added.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>> _unitsMapByName;

        private string _channellName;

        /// <summary>
        /// True only while ValidateRange raises a change for the opposite bound, so any range
        /// validation run during that notification reports no error.
        /// </summary>
        private bool _ignoreValidation;

        /// <summary>
        /// Set by HighestTargetRangeValue when the low target exceeds the high one; consumed and
        /// cleared while validating the low target text.
        /// </summary>
        private bool _isMaxInErrorState;

        /// <summary>
        /// Set by LowestTargetRangeValue when low exceeds high; consumed and cleared while
        /// validating the high target text.
        /// </summary>
        private bool _isMinInErrorState;
        /// <summary>
        /// The source pair works the same way: this flag is set by HighestSourceRangeValue and the
        /// next by LowestSourceRangeValue, and each is cleared while validating the other bound's
        /// text.
        /// </summary>
        private bool _isMaxSourceInErrorState;
        private bool _isMinSourceInErrorState;

        /// <summary>
        /// Resolved from the ServiceLocator in the constructor; used by AddUnitCommand and for the
        /// units-changed message.
        /// </summary>
        private IDialogController _dController;

        private ChannelTypeEnum _channelType;
        private AnalogRoundTypeEnum _roundAt;
        private uint _resolution;
        private string _resolutionStr;

        #endregion

        #region Constructor

        /// <summary>
        /// Fields are assigned directly rather than through the property setters, so building the
        /// model pushes no configuration updates.
        /// </summary>
        public AnalogChannelViewModel(string channelName, UInt32 id, ChannelTypeEnum channelType,
            float lowestOriginalRangeValue, float highestOriginalRangeValue, float lowestTargetRangeValue, float highestTargetRangeValue,
            string units, uint resolution, AnalogRoundTypeEnum roundAt, bool isEditable) : base("")
        {
            this._channelType = channelType;
            this.IsEditable = isEditable;
            this.ID = id;
            _unitsMapByName = new Dictionary<string, KeyValuePair<string, string>>();

            UnitsValues = new ObservableCollection<KeyValuePair<string, string>>();

            // A and V channels choose between A and V; any other type chooses between AMVM and
            // AVVM, labelled A and B.
            if (channelType == ChannelTypeEnum.CHANNEL_A
                || channelType == ChannelTypeEnum.CHANNEL_V)
            {
                ChannelTypes = new List<ChannelTypeWrapper>()
                {
                    new ChannelTypeWrapper(ChannelTypeEnum.CHANNEL_A, TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_AnalogChannels_ChannelTypeA", "A")),
                    new ChannelTypeWrapper(ChannelTypeEnum.CHANNEL_V, TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_AnalogChannels_ChannelTypeV", "V")),
                };

            }
            else
                ChannelTypes = new List<ChannelTypeWrapper>()
                {
                    new ChannelTypeWrapper(ChannelTypeEnum.CHANNEL_AMVM, TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_AnalogChannels_ChannelTypeA", "A")),
                    new ChannelTypeWrapper(ChannelTypeEnum.CHANNEL_AVVM, TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_AnalogChannels_ChannelTypeB", "B")),
                };

            this._roundAt = roundAt;

            this._resolution = resolution;
            this._resolutionStr = resolution.ToString();

            // Only units whose attributes allow UI display are listed, each as (enum name,
            // description); the map entry is the same pair just added, keyed by description.
            foreach (var e in Enum.GetValues(typeof(UnitsEnum)).Cast<UnitsEnum>())
            {
                if (AttributeHelper.ShowInUI(e))
                {
                    UnitsValues.Add(new KeyValuePair<string, string>(e.ToString(), e.Description()));
                    _unitsMapByName[e.Description()] = UnitsValues[UnitsValues.Count - 1];
                }
            }

            UnitsEnum val;
            // A string naming a UnitsEnum member selects that member with its description as text,
            // even if the member is hidden from the list.
            if (Enum.TryParse(units, out val))
            {
                _units = new KeyValuePair<string, string>(units, val.Description());
            }
            else
            {
                // Any other string becomes its own key and text and is appended to UnitsValues, so
                // "psi" gives ("psi", "psi").
                _units = new KeyValuePair<string, string>(units, units);
                UnitsValues.Add(Units);
            }

            _channellName = channelName;

            _lowSourceVal = lowestOriginalRangeValue;
            _highSourceVal = highestOriginalRangeValue;
            _lowTargVal = lowestTargetRangeValue;
            _highTargVal = highestTargetRangeValue;

            // The text fields are built from the float properties in the culture used for parsing.
            _lowSourceValStr = LowestSourceRangeValue.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            _highSourceValStr = HighestSourceRangeValue.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            _lowTargValStr = LowestTargetRangeValue.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            _highTargValStr = HighestTargetRangeValue.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());

            // Needed before AddUnitCommand or the Units setter runs, since both call the dialog
            // controller.
            _dController = ServiceLocator.Current.GetInstance<IDialogController>();

            // Shows the add-unit dialog with a copy of the current list; a non-empty name becomes
            // both key and text and goes through the Units setter, which lists it and pushes the
            // change. Exceptions are logged, not thrown from the command.
            AddUnitCommand = new DelegateCommand(() =>
            {
                try
                {
                    var setNames = new List<KeyValuePair<string, string>>(UnitsValues);
                    var newUnitName = _dController.AddNewUnit(setNames);
                    if (!string.IsNullOrEmpty(newUnitName))
                    {
                        Units = new KeyValuePair<string, string>(newUnitName, newUnitName);
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Switching to A or V resets the source range to that type's fixed limits (0.004 to 0.02
        /// for A, 0 to 10 for V) through the text setters, which also update and push the floats;
        /// other types keep their range. The type is stored first, so those pushes already carry
        /// the new type.
        /// </summary>
        public ChannelTypeEnum ChannelType
        {
            get
            {
                return _channelType;
            }
            set
            {
                _channelType = value;
                if(value == ChannelTypeEnum.CHANNEL_A)
                {
                    LowestSourceRangeValueStr = ANALOG_A_MIN.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                    HighestSourceRangeValueStr = ANALOG_A_MAX.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }
                else if(value == ChannelTypeEnum.CHANNEL_V)
                {
                    LowestSourceRangeValueStr = ANALOG_V_MIN.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                    HighestSourceRangeValueStr = ANALOG_V_MAX.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }
                // Raised here because the text setters update their fields without notifying.
                RaisePropertyChanged("LowestSourceRangeValueStr");
                RaisePropertyChanged("HighestSourceRangeValueStr");
                // Sends all settings again with CHANNEL_TYPE as the one marked for the device.
                UpdateChannel(StandardConfigurationEnum.CHANNEL_TYPE);
            }
        }
        public List<ChannelTypeWrapper> ChannelTypes { get; set; }
        public DelegateCommand AddUnitCommand { get; set; }

        public KeyValuePair<string, string> Units
        {
            get { return _units; }
            set
            {
                bool valueChanged = false;

                KeyValuePair<string, string> unit;

                // Lookup is by display text (Value), so a pair whose key differs but whose text
                // matches resolves to the listed pair.
                if (_unitsMapByName.TryGetValue(value.Value, out unit))
                {
                    //
                    // Item exists into collection
                    //

                    if (!_units.Equals(unit))
                    {
                        _units = unit;
                        valueChanged = true;
                    }
                }
                else
                {
                    //
                    // Item NOT exists, add it
                    //

                    if (!string.IsNullOrEmpty(value.Value))
                    {
                        // Empty text is selected but never added to the list or the map.
                        _unitsMapByName[value.Value] = value;
                        UnitsValues.Add(value);
                    }

                    valueChanged = true;
                    _units = value;
                    // Only this not-found branch raises the Units change notification.
                    RaisePropertyChanged("Units");
                }

                if (valueChanged)
                {
                    // With no argument, UpdateChannel marks every setting for the device except
                    // rounding and resolution; the user is then told the unit appears only in a
                    // new investigation.
                    UpdateChannel();
                    _dController.ShowMessage(
                        TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_UnitConfigurations_AnalogUnitsChanged_Title",
                            "The analog channel units are changed"),
                        TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_UnitConfigurations_AnalogUnitsChanged",
                            "New unit will be display only after creation of new investigation"));
                }
            }
        }


        /// <summary>
        /// Only an empty or null channel name counts as invalid here; range and resolution errors
        /// come through ValidateProperty.
        /// </summary>
        internal bool IsInvalid()
        {
            if (string.IsNullOrEmpty(_channellName))
                return true;
           
            return false;
        }

        public ObservableCollection<KeyValuePair<string, string>> UnitsValues { get; set; }

        public AnalogRoundTypeEnum RoundAt
        {
            get {
                return _roundAt;
            }
            set {
                this._roundAt = value;
                UpdateChannel( StandardConfigurationEnum.ANALOG_ROUND_TYPE);
            }
        }

        /// <summary>
        /// Builds a new two-item list on every read: half cycle and cycle, each with its
        /// description.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableRoundOptions
        {
            get  { 
                
                return new List<ValueAndDescription>()
                {
                    new ValueAndDescription () { Value = AnalogRoundTypeEnum.HALF_CYCLE, Description = AnalogRoundTypeEnum.HALF_CYCLE.Description() },
                    new ValueAndDescription () { Value = AnalogRoundTypeEnum.CYCLE, Description = AnalogRoundTypeEnum.CYCLE.Description() },
                
                }
                
                ;
            
            }
        }

        /// <summary>
        /// The text is always kept. A parse in the localization culture with NumberStyles.Any that
        /// gives a different number calls the float setter, and an equal number changes nothing.
        /// Unparsable text stores NaN, which the float setter keeps without pushing. With a
        /// comma-decimal culture, "1,5" gives 1.5.
        /// </summary>
        public string LowestSourceRangeValueStr
        {
            get { return _lowSourceValStr; }
            set
            {
                _lowSourceValStr = value;

                float val;

                if (float.TryParse(value, NumberStyles.Any,
                    LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out val))
                {
                    if (val != _lowSourceVal)
                    {
                        LowestSourceRangeValue = val;
                    }
                }
                else
                {
                    LowestSourceRangeValue = float.NaN;
                }
            }
        }

        /// <summary>
        /// Same parse rules as LowestSourceRangeValueStr, applied to the upper source bound.
        /// </summary>
        public string HighestSourceRangeValueStr
        {
            get { return _highSourceValStr; }
            set
            {
                _highSourceValStr = value;

                float val;

                if (float.TryParse(value, NumberStyles.Any,
                    LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out val))
                {
                    if (val != _highSourceVal)
                    {
                        HighestSourceRangeValue = val;
                    }
                }
                else
                {
                    HighestSourceRangeValue = float.NaN;
                }
            }
        }

        /// <summary>
        /// Same parse rules, applied to the lower target bound.
        /// </summary>
        public string LowestTargetRangeValueStr
        {
            get { return _lowTargValStr; }
            set
            {
                _lowTargValStr = value;

                float val;

                if (float.TryParse(value, NumberStyles.Any,
                    LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out val))
                {
                    if (val != _lowTargVal)
                    {
                        LowestTargetRangeValue = val;
                    }
                }
                else
                {
                    LowestTargetRangeValue = float.NaN;
                }
            }
        }

        /// <summary>
        /// Same parse rules, applied to the upper target bound.
        /// </summary>
        public string HighestTargetRangeValueStr
        {
            get { return _highTargValStr; }
            set
            {
                _highTargValStr = value;

                float val;

                if (float.TryParse(value, NumberStyles.Any,
                    LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out val))
                {
                    if (val != _highTargVal)
                    {
                        HighestTargetRangeValue = val;
                    }
                }
                else
                {
                    HighestTargetRangeValue = float.NaN;
                }
            }
        }

        /// <summary>
        /// Parses as unsigned in the localization culture; text that fails, such as "-2" or empty
        /// text, sets Resolution to 0, which still calls UpdateChannel.
        /// </summary>
        public string ResolutionStr
        {
            get { return _resolutionStr; }
            set
            {
                _resolutionStr = value;

                uint val;

                if (uint.TryParse(value, NumberStyles.Any,
                    LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out val))
                {
                    Resolution = val;
                }
                else
                {
                    Resolution =0;
                }
            }
        }
        /// <summary>
        /// Stores NaN too, but only a real number recomputes the flag and pushes; with low 5 and
        /// high 2 the flag becomes true, and a NaN high bound makes the comparison false.
        /// </summary>
        public float LowestSourceRangeValue
        {
            get { return _lowSourceVal; }
            set
            {
                this._lowSourceVal = value;

                if (!float.IsNaN(_lowSourceVal))
                {
                    _isMinSourceInErrorState = (_lowSourceVal > _highSourceVal);
                    UpdateChannel( StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_LOW);
                }
            }
        }

        /// <summary>
        /// Same pattern as the lower source bound; the flag compares against the stored lower
        /// bound.
        /// </summary>
        public float HighestSourceRangeValue
        {
            get { return _highSourceVal; }
            set
            {
                this._highSourceVal = value;

                if (!float.IsNaN(_highSourceVal))
                {
                    _isMaxSourceInErrorState = (_lowSourceVal > _highSourceVal);
                    UpdateChannel(StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_HIGH);
                }
            }
        }
       

        /// <summary>
        /// Same pattern for the lower target bound, checked against the stored upper target.
        /// </summary>
        public float LowestTargetRangeValue
        {
            get { return this._lowTargVal; }
            set
            {
                this._lowTargVal = value;

                if (!float.IsNaN(_lowTargVal))
                {
                    _isMinInErrorState = (_lowTargVal > _highTargVal);
                    UpdateChannel( StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_LOW);
                }
            }
        }

        /// <summary>
        /// Forwards one setting to FireUpdate with its configuration id, wire type and value,
        /// passing both flags through unchanged.
        /// </summary>
        private void UpdateConfiguration<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value,
            bool ignoreUpdateForDevice, bool isInValid)
        {

            this.FireUpdate<T>(configuration, type, value, ignoreUpdateForDevice, isInValid);
           
        }


       /// <summary>
       /// ANALOG_V_MIN has no initializer and so is 0; these four limits are what ChannelType
       /// writes into the source range for A and V channels.
       /// </summary>
       private float ANALOG_V_MIN;
        private float ANALOG_V_MAX = 10f;
        private float ANALOG_A_MIN = 0.004f;
        private float ANALOG_A_MAX = 0.02f;
        /// <summary>
        /// Pushes all nine settings in a fixed order. ignoreUpdateForDevice is false for the
        /// setting named by updated and true for the rest, or false for all when updated is null,
        /// except that rounding and resolution are always true. For example, updated =
        /// ANALOG_TARGET_RANGE_VALUE_LOW leaves only the low target at false.
        /// </summary>
        private void UpdateChannel(StandardConfigurationEnum? updated = null)
        {
            try
            {
                
                bool ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_LOW;

                this.UpdateConfiguration<float>(StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_LOW, FENROBEXType.REAL4,
                    LowestSourceRangeValue,  ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_HIGH;

                this.UpdateConfiguration<float>(StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_HIGH, FENROBEXType.REAL4,
                    HighestSourceRangeValue, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_LOW;

                // NaN target bounds are sent as 0; source bounds are sent as stored.
                float val = float.IsNaN(LowestTargetRangeValue) ? 0F : LowestTargetRangeValue;

                this.UpdateConfiguration<float>(StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_LOW, FENROBEXType.REAL4,
                    val, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_HIGH;
                
                val = float.IsNaN(HighestTargetRangeValue) ? 0F : HighestTargetRangeValue;

                this.UpdateConfiguration<float>(StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_HIGH, FENROBEXType.REAL4,
                    val, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.STD_NAME;

                this.UpdateConfiguration<string>(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING,
                    ChannelName, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.ANALOG_UNIT;

                this.UpdateConfiguration<string>(StandardConfigurationEnum.ANALOG_UNIT, FENROBEXType.STRING,
                    Units.Key, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = updated != null && updated != StandardConfigurationEnum.CHANNEL_TYPE;

                this.UpdateConfiguration<byte>(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1,
                    (byte)ChannelType, ignoreUpdateForDevice,false);

                // Rounding and resolution are always flagged as ignored for the device, even when
                // they are the setting that changed.
                ignoreUpdateForDevice = true;

                this.UpdateConfiguration<byte>(StandardConfigurationEnum.ANALOG_ROUND_TYPE, FENROBEXType.UINT1,
                    (byte)RoundAt, ignoreUpdateForDevice, false);

                ignoreUpdateForDevice = true;

                this.UpdateConfiguration<UInt32>(StandardConfigurationEnum.ANALOG_LSD_WEGHT, FENROBEXType.UINT4,
                    Resolution, ignoreUpdateForDevice, false);
                
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Same pattern for the upper target bound, checked against the stored lower target.
        /// </summary>
        public float HighestTargetRangeValue
        {
            get { return this._highTargVal; }
            set
            {
                this._highTargVal = value;

                if (!float.IsNaN(_highTargVal))
                {
                    _isMaxInErrorState = (_lowTargVal > _highTargVal);
                    UpdateChannel( StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_HIGH);
                }
            }
        }

        /// <summary>
        /// Every assignment pushes, even an unchanged value.
        /// </summary>
        public uint Resolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                UpdateChannel( StandardConfigurationEnum.ANALOG_LSD_WEGHT);
            }
        }

        /// <summary>
        /// An empty name is stored but not pushed; ValidateProperty reports it instead.
        /// </summary>
        public string ChannelName
        {
            get { return _channellName; }
            
            set
            {
                _channellName = value;
                if (!string.IsNullOrEmpty(_channellName))
                {
                    UpdateChannel(StandardConfigurationEnum.STD_NAME);
                }
                
            }
        }
        #endregion

        #region Implemented methods

        /// <summary>
        /// Returns the error for the named property or, when its checks pass, the base result; a
        /// failing check also sets ErrorMessage. Exceptions are logged and fall through to the base
        /// result.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            try
            {
                string message = String.Empty;

                switch (columnName)
                {
                    case "ChannelName":
                        if (string.IsNullOrEmpty(this._channellName))
                        {
                            // Reports the empty name through FireUpdate before returning the
                            // error.
                            this.FireUpdate<string>(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, string.Empty, true);

                            this.ErrorMessage =
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");

                            return this.ErrorMessage;
                        }

                        this.ErrorMessage = string.Empty;
                        break;
                    // Each range field is validated with the flag that the opposite bound's setter
                    // raises, so correcting one bound can clear the error left on the other.
                    case "LowestTargetRangeValueStr":
                        message = ValidateRange(StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_LOW,
                            LowestTargetRangeValueStr,
                            this.LowestTargetRangeValue, "HighestTargetRangeValueStr",
                            ref _isMaxInErrorState);

                        if (!string.IsNullOrEmpty(message))
                        {
                            return message;
                        }

                        this.ErrorMessage = string.Empty;
                        break;

                    case "HighestTargetRangeValueStr":
                        message = ValidateRange(StandardConfigurationEnum.ANALOG_TARGET_RANGE_VALUE_HIGH,
                            HighestTargetRangeValueStr, HighestTargetRangeValue,
                            "LowestTargetRangeValueStr", ref _isMinInErrorState);

                        if (!string.IsNullOrEmpty(message))
                        {
                            return message;
                        }

                        this.ErrorMessage = string.Empty;
                        break;
                    case "HighestSourceRangeValueStr":
                        message = ValidateRange(StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_HIGH,
                            HighestSourceRangeValueStr, HighestSourceRangeValue,
                            "LowestSourceRangeValueStr", ref _isMinSourceInErrorState);

                        if (!string.IsNullOrEmpty(message))
                        {
                            return message;
                        }

                        this.ErrorMessage = string.Empty;
                        break;
                    case "LowestSourceRangeValueStr":
                        message = ValidateRange(StandardConfigurationEnum.ANALOG_ORIGINAL_RANGE_VALUE_LOW,
                            LowestSourceRangeValueStr, LowestSourceRangeValue,
                            "HighestSourceRangeValueStr", ref _isMaxSourceInErrorState);

                        if (!string.IsNullOrEmpty(message))
                        {
                            return message;
                        }

                        this.ErrorMessage = string.Empty;
                        break;
                    // Resolution text is checked as a signed int with no culture: empty text gives
                    // the null error, non-numeric text the number error, and a negative value such
                    // as "-3" the positive-number error.
                    case "ResolutionStr":
                        int resol = 0;

                        if (string.IsNullOrEmpty(this._resolutionStr))
                        {
                            this.FireUpdate<string>(StandardConfigurationEnum.ANALOG_LSD_WEGHT, FENROBEXType.REAL4, string.Empty, true);

                            this.ErrorMessage =
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");

                            return this.ErrorMessage;
                        }
                        else if (!int.TryParse(this._resolutionStr, out resol))
                        {
                            this.FireUpdate<string>(StandardConfigurationEnum.ANALOG_LSD_WEGHT, FENROBEXType.REAL4, string.Empty, true);

                            this.ErrorMessage =
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_ValueShouldBeInteger", "Value should be a number");

                            return this.ErrorMessage;
                        }
                        else if (resol < 0)
                        {
                            this.FireUpdate<string>(StandardConfigurationEnum.ANALOG_LSD_WEGHT, FENROBEXType.REAL4, string.Empty, true);

                            this.ErrorMessage =
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be positive number");

                            return this.ErrorMessage;
                        }
                        else
                            this.ErrorMessage = string.Empty;

                        break;
                        default:
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return base.ValidateProperty(columnName);
        }

        /// <summary>
        /// Checks one range text in order: empty, unparsable, then both ranges together, reporting
        /// each failure through FireUpdate with 0 or the current value. When all pass and the
        /// opposite bound was flagged, it clears the flag, fires the current value and re-notifies
        /// the opposite text property so its error can be read again.
        /// </summary>
        private string ValidateRange(StandardConfigurationEnum configuration,
            string stringValue,
            float val,
            string oppositeRangeValuePropertyName,
            ref bool errorRangeFlag)
        {
            if (_ignoreValidation)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(stringValue))
            {
                this.FireUpdate<float>(configuration, FENROBEXType.REAL4, 0F, true);

                ErrorMessage =
                    TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");

                return ErrorMessage;
            }

            float l_highTargVal;

            // The parsed number only proves the text is numeric; the range check below uses the
            // stored floats.
            if (!float.TryParse(stringValue, NumberStyles.Any,
                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out l_highTargVal))
            {
                this.FireUpdate<float>(configuration, FENROBEXType.REAL4, 0F, true);

                ErrorMessage =
                    TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");

                return ErrorMessage;
            }

            // Both ranges are checked, not just this field's, so an inverted target range also
            // fails a source field.
            if (IsConvertedRangeIsInvalid())
            {
                this.FireUpdate<float>(configuration, FENROBEXType.REAL4, val, true);

                ErrorMessage =
                    TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_MinShouldBeSmallerThanMax", "Min cannot be smaller than max");

                return ErrorMessage;
            }

            if (errorRangeFlag)
            {
                errorRangeFlag = false;

                this.FireUpdate<float>(configuration, FENROBEXType.REAL4, val, false);

                // The flag brackets the notification so any validation it triggers on the opposite
                // bound reports no range error.
                _ignoreValidation = true;
                base.RaisePropertyChanged(oppositeRangeValuePropertyName);
                _ignoreValidation = false;
            }

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Target bounds need low strictly below high, while source bounds may be equal: target 4
        /// and 4 is invalid, source 4 and 4 is not. A NaN bound makes its comparison false.
        /// </summary>
        private bool IsConvertedRangeIsInvalid()
        {
            bool result = LowestTargetRangeValue >= HighestTargetRangeValue ||
                          LowestSourceRangeValue > HighestSourceRangeValue;
            return result;
        }


        /// <summary>
        /// Pairs a channel type with its translated label for the ChannelTypes choice list.
        /// </summary>
        public class ChannelTypeWrapper
        {
            public ChannelTypeWrapper(ChannelTypeEnum ct, string name)
            {
                this.Name = name;
                this.ChannelType = ct;
            }

            public ChannelTypeEnum ChannelType { get; set; }
            public string Name { get; set; }

        }

    }
}
