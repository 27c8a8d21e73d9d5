/*
 * Turns numeric configuration values into FENROBEXValueWithDisplayName copies that carry the
 * translated Description of enum T, both for the option list and for the current value.
 * CreateOptionalValues fills OptionalValues from Parameter.Details.Values, TrySetValue loads the
 * stored value, and the two SetValue overloads replace it later. Each of them calls
 * TranslateValue, then runs the same switch over UINT1, UINT2 and INT4 to pick the wrapper's
 * generic type. Exceptions are logged through UILoggerUtils and not rethrown, so a bad value
 * leaves the previous state in place instead of breaking the view.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// A non-generic type that every EnumConfigurationViewModel&lt;T&gt; derives from; it adds
    /// nothing to ConfigurationParameterViewModel.
    /// </summary>
    public class EnumConfigurationBaseViewModel : ConfigurationParameterViewModel
    {
        /// <summary>
        /// Passes both arguments straight to ConfigurationParameterViewModel.
        /// </summary>
        public EnumConfigurationBaseViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false) 
            : base(paramValue, shouldChangedBeIgnored) { }
    }
    /// <summary>
    /// Shows numeric enum settings with the translated Description of enum T. T must be an enum
    /// whose underlying values match the parameter's UInt8, UInt16 or Int32 type.
    /// </summary>
    public class EnumConfigurationViewModel<T> : EnumConfigurationBaseViewModel where T: struct 
    {
        /// <summary>
        /// Passes both arguments through unchanged; T plays no part in construction here.
        /// </summary>
        public EnumConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false) 
            : base(paramValue, shouldChangedBeIgnored) { }

        /// <summary>
        /// Other parameter types leave newValue null and are skipped. A value whose runtime type
        /// does not match the parameter type makes the cast null, and the resulting exception is
        /// logged so only that option is dropped.
        /// </summary>
        protected override void CreateOptionalValues(bool ignoreSort)
        {
            if (this.Parameter.Details != null && this.Parameter.Details != null)
            {
                // Each detail value has its own try block, so an exception on one entry does not
                // stop the loop.
                foreach (var value in this.Parameter.Details.Values)
                {
                    try
                    {
                        BaseValue newValue = null;
                        // The display name is computed before the wrapper is built, so an
                        // exception in TranslateValue also drops this option.
                        var displayName = TranslateValue(value, this.Parameter);
                        // Chooses the wrapper from the parameter's type, not from the value's own
                        // Type; for example, a UINT1 parameter with detail value 2 yields
                        // FENROBEXValueWithDisplayName<byte>(2, UINT1, description of T's member
                        // 2).
                        switch (this.Parameter.ParameterType)
                        {
                            case FENROBEXType.UINT1:
                                var eByte = value as FENROBEXValue<byte>;
                                // eByte.Type is copied, so the wrapper keeps the source value's
                                // type tag.
                                newValue = new FENROBEXValueWithDisplayName<byte>(eByte.Value, eByte.Type, displayName);
                                break;
                            case FENROBEXType.UINT2:
                                var eUShort = value as FENROBEXValue<UInt16>;
                                newValue = new FENROBEXValueWithDisplayName<ushort>(eUShort.Value, eUShort.Type, displayName);
                                break;
                            case FENROBEXType.INT4:
                                var eInt = value as FENROBEXValue<Int32>;
                                newValue = new FENROBEXValueWithDisplayName<Int32>(eInt.Value, eInt.Type, displayName);
                                break;
                        }

                        if (newValue != null)
                        {
                            // Options are added in the order of Details.Values; nothing in this
                            // method reads ignoreSort or sorts the list.
                            this.OptionalValues.Add(newValue);
                        }
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// The number is parsed as text, so 3 becomes T's member with value 3. Enum.TryParse also
        /// succeeds for values with no defined member, and such a value gets whatever Description
        /// returns for it. Text that does not parse shows the raw value.
        /// </summary>
        private string TranslateValue(BaseValue value, ConfigurationParameterBase conf)
        {
            string result;
            // The branch follows this.Parameter.ParameterType, so the value must hold the matching
            // FENROBEXValue<> type or the cast below gives null and reading .Value throws.
            switch (this.Parameter.ParameterType)
            {
                case FENROBEXType.UINT1:
                    var eByte = value as FENROBEXValue<byte>;
                    T tByte;
                    // The number goes through its text form, so byte 3 becomes "3" and parses to
                    // T's member with value 3. Enum.TryParse<T> throws ArgumentException when T is
                    // not an enum type; every caller catches and logs it.
                    if (Enum.TryParse<T>(eByte.Value.ToString(), out tByte))
                    {
                        // Enum.ToObject boxes the parsed T as an Enum, the type
                        // EnumHelper.Description takes.
                        result = EnumHelper.Description((Enum)Enum.ToObject(typeof(T), tByte));
                    }
                    else
                    {
                        // Uses the value object's own ToString, not eByte.Value's.
                        result = eByte.ToString();
                    }
                    break;
                case FENROBEXType.UINT2:
                    var eUShort = value as FENROBEXValue<UInt16>;
                    T t;
                    if (Enum.TryParse<T>(eUShort.Value.ToString(), out t))
                    {
                        result = EnumHelper.Description((Enum)Enum.ToObject(typeof(T), t));
                    }
                    else
                    {
                        result = eUShort.ToString();
                    }
                    break;
                case FENROBEXType.INT4:
                    // Same text round trip for Int32, so negative numbers such as "-1" can also
                    // parse to a T value.
                    var eInt = value as FENROBEXValue<Int32>;
                    T tInt;
                    if (Enum.TryParse<T>(eInt.Value.ToString(), out tInt))
                    {
                        result = EnumHelper.Description((Enum)Enum.ToObject(typeof(T), tInt));
                    }
                    else
                    {
                        result = eInt.ToString();
                    }
                    break;
                default:
                    // Parameter types with no enum mapping show the value's ToString without
                    // translation.
                    result = value.ToString();
                    break;
            }
            return result;

        }

        /// <summary>
        /// On load, only a value of the parameter's own type that is not a NoValue replaces _value;
        /// otherwise the existing value is kept. A matching type outside the three numeric cases
        /// sets _value to null.
        /// </summary>
        protected override void TrySetValue(IClientConfigurationParameterAndValue paramValue, bool onInit)
        {
            try
            {
                if (paramValue.ConfigurationValue != null)
                {
                    BaseValue newValue = null;
                    // Three checks apply: the value type must equal the parameter type, the value
                    // must not equal a string NoValue, and it must not be any NoValue. A NoValue
                    // tagged UINT2 on a UINT2 parameter passes the first check but fails the
                    // third.
                    if (paramValue.ConfigurationValue.Type == paramValue.ConfigurationParameter.ParameterType && 
                        !paramValue.ConfigurationValue.Equals(new NoValue(FENROBEXType.STRING)) &&
                        !(paramValue.ConfigurationValue is NoValue))
                    {
                        var displayName = TranslateValue(paramValue.ConfigurationValue, paramValue.ConfigurationParameter);
                        // The switch uses the value's Type, which equals the parameter type once
                        // the check above has passed.
                        switch (paramValue.ConfigurationValue.Type)
                        {
                            case FENROBEXType.UINT1:
                                var eByte = paramValue.ConfigurationValue as FENROBEXValue<byte>;
                                newValue = new FENROBEXValueWithDisplayName<byte>(eByte.Value, eByte.Type, displayName);
                                break;
                            case FENROBEXType.UINT2:
                                var eUShort = paramValue.ConfigurationValue as FENROBEXValue<UInt16>;
                                newValue = new FENROBEXValueWithDisplayName<ushort>(eUShort.Value, eUShort.Type, displayName);
                                break;
                            case FENROBEXType.INT4:
                                var eInt = paramValue.ConfigurationValue as FENROBEXValue<Int32>;
                                newValue = new FENROBEXValueWithDisplayName<Int32>(eInt.Value, eInt.Type, displayName);
                                break;
                        }
                        this._value = newValue;
                    }
                }
            }
            catch (Exception e)
            {
                // A failed load is logged and leaves _value as it was.
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Values of another type, or a string NoValue, are ignored without notification. IsChanged
        /// is recomputed only when setAsChanged is true, but listeners and the view are notified
        /// either way.
        /// </summary>
        public override void SetValue(BaseValue value, bool setAsChanged)
        {
            try
            {
                if (value != null)
                {
                    BaseValue newValue = null;
                    // Unlike TrySetValue, only a NoValue equal to the string NoValue is rejected
                    // here.
                    if (value.Type == this.Parameter.ParameterType &&
                       !value.Equals(new NoValue(FENROBEXType.STRING)))
                    {
                        var displayName = TranslateValue(value, this.Parameter);
                        switch (this.Parameter.ParameterType)
                        {
                            case FENROBEXType.UINT1:
                                var eByte = value as FENROBEXValue<byte>;
                                newValue = new FENROBEXValueWithDisplayName<byte>(eByte.Value, eByte.Type, displayName);
                                break;
                            case FENROBEXType.UINT2:
                                var eUShort = value as FENROBEXValue<UInt16>;
                                newValue = new FENROBEXValueWithDisplayName<ushort>(eUShort.Value, eUShort.Type, displayName);
                                break;
                            case FENROBEXType.INT4:
                                var eInt = value as FENROBEXValue<Int32>;
                                newValue = new FENROBEXValueWithDisplayName<Int32>(eInt.Value, eInt.Type, displayName);
                                break;
                        }

                        // _value is null when the parameter type is none of the three numeric
                        // types.
                        this._value = newValue;
                        if (setAsChanged)
                        {
                            this.IsChanged = this.IsValueChanged();
                        }
                        // Notifications go in a fixed order: the IsChanged change, then
                        // FireUpdateValue with the wrapped copy, then the Value property.
                        // Listeners therefore get the copy that carries the display name, not the
                        // value that was passed in.
                        this.RaisePropertyChanged("IsChanged");
                        this.FireUpdateValue(this._value);
                        this.RaisePropertyChanged(VALUE_FIELD_NAME);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }


        /// <summary>
        /// Lets the base store the value first, then replaces it with a copy that carries the
        /// display name, so the combo shows the translated text.
        /// </summary>
        protected override void SetValue(BaseValue value)
        {
            // base.SetValue runs outside the try block, so an exception it throws reaches the
            // caller and is not logged here.
            base.SetValue(value);        
            try
            {
                if (value != null)
                {
                    BaseValue newValue = null;
                    // When this check fails, _value keeps whatever base.SetValue stored.
                    if (value.Type == this.Parameter.ParameterType &&
                       !value.Equals(new NoValue(FENROBEXType.STRING)))
                    {
                        var displayName = TranslateValue(value, this.Parameter);
                        switch (this.Parameter.ParameterType)
                        {
                            case FENROBEXType.UINT1:
                                var eByte = value as FENROBEXValue<byte>;
                                newValue = new FENROBEXValueWithDisplayName<byte>(eByte.Value, eByte.Type, displayName);
                                break;
                            case FENROBEXType.UINT2:
                                var eUShort = value as FENROBEXValue<UInt16>;
                                newValue = new FENROBEXValueWithDisplayName<ushort>(eUShort.Value, eUShort.Type, displayName);
                                break;
                            case FENROBEXType.INT4:
                                var eInt = value as FENROBEXValue<Int32>;
                                newValue = new FENROBEXValueWithDisplayName<Int32>(eInt.Value, eInt.Type, displayName);
                                break;
                        }

                        // Replaces the base's stored value with the wrapped copy, which carries
                        // the translated display name.
                        this._value = newValue;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures after base.SetValue leave the base-stored value in place and are only
                // logged.
                UILoggerUtils.LogException(e);
            }
        }
    }
}
