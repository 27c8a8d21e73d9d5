/*
 * Base view model for one configuration parameter: the current value, the baseline it started
 * from, and the list of choices offered to the user. The constructor loads the value, records it
 * as the baseline, and copies the parameter's allowed values into OptionalValues, sorted unless
 * ignoreSort is set. Assignments through Value pass null and boundary checks first. Each value
 * that passes is stored, IsChanged is recomputed against the baseline, and UpdateValueEvent is
 * raised with a ConfigurationUpdateArgs. LoadNewValues commits the current value as the baseline,
 * and LoadOldValues reverts to it. Validation results reach bindings through IsInvalid,
 * IsInErrorState, ToolTip and the IDataErrorInfo indexer.
 */
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;


namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ConfigurationParameterViewModel : NotificationObject, IDataErrorInfo, IConfigurationElement, IComparable
    {
        #region Protected Fields
        /// <summary>
        /// The current value. After the protected SetValue it holds a NoValue of the parameter type
        /// instead of null. For REAL4 and REAL8 it may be a wrapper object rather than the loaded
        /// value.
        /// </summary>
        protected BaseValue _value;
        /// <summary>
        /// The baseline that IsValueChanged compares against. It is set at construction and moved
        /// by LoadNewValues and SetValueAsOldValue.
        /// </summary>
        protected BaseValue _oldValue;
        private bool _isEditable;
        private bool _isVisible = true;
        protected const string VALUE_FIELD_NAME = "Value";
        #endregion

        #region Private Fields
        private const string MANDATORY_FIELD = "*";
        /// <summary>
        /// Backs IsInvalid; true means the stored value failed validation.
        /// </summary>
        private bool _isValid;
        private string _errorToolTip;
        private bool _inErrorState;
        /// <summary>
        /// Re-entrancy guard for the Value setter: while it is set, nested assignments, such as
        /// ones triggered by the notifications the setter raises, are dropped.
        /// </summary>
        private bool _inUpdate;
        #endregion

        #region Constructor

        public ConfigurationParameterViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool ignoreSort = false)
        {
            Parameter = paramValue.ConfigurationParameter;
            // TrySetValue runs before AllowNullValues and the other flags are set, so it must not
            // depend on them.
            TrySetValue(paramValue, true);
            this.AllowNullValues = true;
            ShouldChangedBeIgnored = shouldChangedBeIgnored;
            SignAsTag = paramValue.SignAsTag;

            IsEditable = paramValue.IsEditable;
            SupportInputValidation = false;
            // This replaces the baseline TrySetValue stored. For REAL4 and REAL8 the baseline
            // becomes the unwrapped loaded value rather than the wrapper. When the value's type
            // differs from the parameter's, the baseline holds that value even though _value stays
            // null.
            _oldValue = paramValue.ConfigurationValue;

            OptionalValues = new ObservableCollection<BaseValue>();
            // When Details is null, OptionalValues stays empty and IsValuesExtandable stays false.
            if (Parameter.Details != null)
            {
                CreateOptionalValues(ignoreSort);

                IsValuesExtandable = Parameter.Details.IsValuesExtendable;
            }
        }                                        
        #endregion

        #region Protected Methods
        /// <summary>
        /// Fills OptionalValues, then drops a current value that is not among the allowed values.
        /// ID and ChannelLink types keep their value even when the list does not contain it.
        /// </summary>
        protected virtual void CreateOptionalValues(bool ignoreSort)
        {
            if (this.Parameter.Details.Values != null && this.Parameter.Details.Values.Count > 0)
            {
                CloneOptionalValues(ignoreSort);
                if (_value != null)
                {
                    if (Parameter.ParameterType != FENROBEXType.PQZDeviceID
                        && Parameter.ParameterType != FENROBEXType.PQZServerID
                        && Parameter.ParameterType != FENROBEXType.PQZUserID
                        && Parameter.ParameterType != FENROBEXType.PQZGUIID
                        && Parameter.ParameterType != FENROBEXType.ChannelLink)
                    {
                        // For extendable parameters, CloneOptionalValues has already appended the
                        // current value to Details.Values, so this check keeps it.
                        if (!Parameter.Details.Values.Contains(_value))
                        {
                            // Only _value is cleared. The constructor already copied the original
                            // into _oldValue, so IsValueChanged reports a change until a new
                            // baseline is committed.
                            _value = null;
                        }
                    }                    
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Check Validation for Element
        /// </summary>
        public virtual void Invalidate()
        {
            try
            {
                // Runs only when nulls are disallowed. It sets IsInvalid to true for null, for a
                // NoValue, or for a value outside a non-empty allowed list. It never sets it back
                // to false; that is done by the Value setter and FireUpdateValue.
                if (!AllowNullValues)
                {
                    if (_value == null)
                    {
                        ValidateNullInput(_value);
                    }
                    else if (_value.Equals(new NoValue(Parameter.ParameterType)))
                    {
                        IsInvalid = true;
                        RaisePropertyChanged(() => IsInvalid);
                    }                    
                    else if (Parameter.Details != null && Parameter.Details.Values != null && Parameter.Details.Values.Count > 0)
                    {
                        if (!Parameter.Details.Values.Contains(_value))
                        {
                            IsInvalid = true;
                            RaisePropertyChanged(() => IsInvalid);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Commits the current value as the baseline, and only when something changed. If the
        /// choice list has more than one entry and lacks the value, the value is appended so it
        /// stays selectable.
        /// </summary>
        public void LoadNewValues()
        {
            if (IsChanged)
            {
                _oldValue = _value;
                IsChanged = false;

                if (OptionalValues != null)
                {
                    if (OptionalValues.Count > 1 && OptionalValues.Contains(_value) == false)
                    {
                        OptionalValues.Add(_value);
                    }
                }

                RaisePropertyChanged(() => IsChanged);
            }
        }

        /// <summary>
        /// For extendable parameters, the current value is added straight into
        /// Parameter.Details.Values, the shared list rather than a copy, unless it is already
        /// there, null or NoValue. The list is then converted per type into OptionalValues.
        /// </summary>
        private void CloneOptionalValues(bool ignoreSort)
        {
            List<BaseValue> newValues = null;
            var values = Parameter.Details.Values;
            var addChannelToChannelLinkAsOptinalValue = true;

            if (Parameter.Details.IsValuesExtendable)
            {
                foreach (var value in values)
                {
                    if (value.Equals(Value))
                    {
                        addChannelToChannelLinkAsOptinalValue = false;
                        break;
                    }
                }
                if (addChannelToChannelLinkAsOptinalValue && Value != null && Value is NoValue == false && Value.Equals(new NoValue(Parameter.ParameterType)) == false)
                {
                    values.Add(Value);
                }
            }

            // Picks the CLR type each FENROBEXType stores, so the raw values can be sorted;
            // entries not of FENROBEXValue<T> for that T are dropped. Example: UINT4 values 30, 5,
            // 12 become 5, 12, 30.
            switch (Parameter.ParameterType)
            {
                case FENROBEXType.STRING:
                    newValues = CreateAndSortOptionalValues<string>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.UINT1:
                    newValues = CreateAndSortOptionalValues<byte>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.INT2:
                    newValues = CreateAndSortOptionalValues<short>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.INT4:
                    newValues = CreateAndSortOptionalValues<int>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.INT8:
                    newValues = CreateAndSortOptionalValues<long>(values, Parameter.ParameterType, ignoreSort);
                    break;
                // UINT16 is read as short, so only values stored as FENROBEXValue<short> make it
                // into the list.
                case FENROBEXType.UINT2:
                    newValues = CreateAndSortOptionalValues<short>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.UINT4:
                    newValues = CreateAndSortOptionalValues<uint>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.UINT8:
                    newValues = CreateAndSortOptionalValues<ulong>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.REAL4:
                    newValues = CreateAndSortOptionalValues<float>(values, Parameter.ParameterType, ignoreSort);
                    break;
                case FENROBEXType.REAL8:
                    newValues = CreateAndSortOptionalValues<double>(values, Parameter.ParameterType, ignoreSort);
                    break;
                default:
                    // Unlisted types are copied by reference in their original order, and
                    // ignoreSort has no effect on them.
                    newValues = new List<BaseValue>(values);
                    break;

            }


            foreach (var newValue in newValues)
            {
                this.OptionalValues.Add(newValue);
            }
        }
        /// <summary>
        /// Goes through the Value setter, so validation and UpdateValueEvent apply. A null baseline
        /// ends up stored as NoValue. IsChanged is then forced to false whatever the setter
        /// computed, and both properties are raised.
        /// </summary>
        public void LoadOldValues()
        {
            Value = _oldValue;
            IsChanged = false;
            this.RaisePropertyChanged("IsChanged", VALUE_FIELD_NAME);
        }
        /// <summary>
        /// Rebuilds each choice as a new FENROBEXValue&lt;T&gt;, so OptionalValues never shares
        /// instances with Parameter.Details.Values.
        /// </summary>
        private List<BaseValue> CreateAndSortOptionalValues<T>(List<BaseValue> valuesToClone, FENROBEXType type, bool ignoreSort)
        {
            var result = new List<BaseValue>();
            var tValues = new List<T>();

            foreach (BaseValue value in valuesToClone)
            {
                if (value is FENROBEXValue<T>)
                {
                    tValues.Add((value as FENROBEXValue<T>).Value);
                }
            }

            if (!ignoreSort)
            {
                // Uses the default comparer for T, so strings sort culture-sensitively; duplicates
                // are kept.
                tValues.Sort();
            }

            foreach (var item in tValues)
            {
                var tvalue = new FENROBEXValue<T>(item, type);
                result.Add(tvalue);
            }

            return result;
        }

        #endregion

        #region Public Property

        /// <summary>
        /// Raised by FireUpdateValue and FireErrorUpdateValue; only the error variant marks the
        /// args invalid.
        /// </summary>
        public event EventHandler<ConfigurationUpdateArgs> UpdateValueEvent;
        public ConfigurationParameterBase Parameter { get; set; }
        public BaseValue Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_inUpdate)
                {
                    return;
                }
                _inUpdate = true;
                try
                {
                    // Clears any earlier failure first, so a stale IsInvalid does not survive a
                    // new assignment; the checks below may set it again.
                    IsInvalid = false;

                    ValidateNullInput(value);
                    // A rejected empty value is still stored, as NoValue if null, so the field
                    // shows it. No event fires and IsChanged is left as it was.
                    if (IsInvalid)
                    {
                        SetValue(value);
                        return;
                    }

                    // Both values are present. An equal value does nothing at all, not even a
                    // notification. A different value inside the bounds is stored and reported,
                    // and IsChanged is recomputed only for editable parameters that are not
                    // ignoring changes. A value outside the bounds is stored and marked invalid
                    // without an event.
                    if (value != null && _value != null)
                    {
                        if (!value.Equals(_value))
                        {
                            if (IsWithinBoundaries(value))
                            {
                                SetValue(value);
                                FireUpdateValue(_value);
                                if (!ShouldChangedBeIgnored && IsEditable)
                                {
                                    IsChanged = IsValueChanged();
                                    RaisePropertyChanged(() => IsChanged);
                                    NotifyOnChange();                                    
                                }
                            }
                            else
                            {
                                SetValue(value);
                                IsInvalid = true;
                            }
                        }

                        return;
                    }

                    // Reached when either side is null, as on the first assignment or when
                    // clearing. Null passes IsWithinBoundaries and is stored as NoValue. Unlike
                    // the branch above, IsEditable is not checked here and the event fires even
                    // when the value is unchanged.
                    if (IsWithinBoundaries(value))
                    {
                        SetValue(value);
                        if (!ShouldChangedBeIgnored)
                        {
                            IsChanged = IsValueChanged();
                        }
                        RaisePropertyChanged(() => IsChanged);
                        FireUpdateValue(_value);
                    }
                    else
                    {
                        IsInvalid = true;
                        SetValue(value);
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Clears the guard even after an exception, so later assignments are not
                    // blocked.
                    _inUpdate = false;
                }
            }
        }
        /// <summary>
        /// Compares the current value with the baseline: both null gives false, exactly one null
        /// gives true, otherwise the negation of Equals. A NoValue stored for a null baseline
        /// counts as a change.
        /// </summary>
        protected bool IsValueChanged()
        {
            bool res = false;

            if (_oldValue != null)
            {
                if (_value == null)
                {
                    return true;
                }
                else if (_oldValue.Equals(_value) == false)
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            else
            {
                if (_value == null)
                {
                    return false;
                }
                else
                {
                    res = true;
                }
            }

            return res;
        }
        /// <summary>
        /// Does nothing while nulls are allowed; otherwise IsInvalid follows IsNullInput.
        /// </summary>
        protected virtual void ValidateNullInput(BaseValue value)
        {
            if (!AllowNullValues)
            {
                IsInvalid = IsNullInput(value);
                RaisePropertyChanged(() => IsInvalid);
            }
        }
        /// <summary>
        /// False both for null and for a NoValue of this parameter's type.
        /// </summary>
        public bool IsValueAssigned()
        {
            return this.Value != null && this.Value.Equals(new NoValue(this.Parameter.ParameterType)) == false;
        }
        public void RefreshErrorState()
        {
            RaisePropertyChanged(() => IsInErrorState);
            RaisePropertyChanged(() => IsInvalid);
            RaisePropertyChanged(() => ErrorToolTip);
        }
        /// <summary>
        /// Only PQZTIME values are range-checked, and they must lie strictly between the global MIN
        /// and MAX control times. Null, every other type, and a PQZTIME not held as
        /// FENROBEXValue&lt;PQZDateTime&gt; all pass.
        /// </summary>
        protected bool IsWithinBoundaries(BaseValue value)
        {
            if (value == null)
            {
                return true;
            }

            //check correct pqztime values
            if (value.Type == FENROBEXType.PQZTIME)
            {
                FENROBEXValue<PQZDateTime> dateTime = value as FENROBEXValue<PQZDateTime>;
                if (dateTime == null)
                {
                    return true;
                }

                if (dateTime.Value <= FENROBEXClientGlobals.MIN_CONTROL_PQZ_TIME ||
                    dateTime.Value >= FENROBEXClientGlobals.MAX_CONTROL_PQZ_TIME)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Applies the same null rule as ValidateNullInput without changing IsInvalid.
        /// </summary>
        public bool TestValidity()
        {
            return AllowNullValues || IsNullInput(Value) == false;
        } 
        /// <summary>
        /// Skips validation and the re-entrancy guard, and marks the parameter changed even when
        /// the value equals the baseline.
        /// </summary>
        public virtual void SetNewValue(BaseValue value)
        {
            IsChanged = true;
            _value = value;
            RaisePropertyChanged(() => IsChanged);
            FireUpdateValue(value);
            RaisePropertyChanged(VALUE_FIELD_NAME);
        }
        /// <summary>
        /// Stores the value unchanged, with null staying null unlike the protected overload, and
        /// without boundary checks. IsChanged is recomputed only when setAsChanged is true.
        /// </summary>
        public virtual void SetValue(BaseValue value, bool setAsChanged)
        {
            _value = value;
            if (setAsChanged)
            {
                IsChanged = IsValueChanged();
            }
            RaisePropertyChanged(() => IsChanged);
            FireUpdateValue(value);
            RaisePropertyChanged(VALUE_FIELD_NAME);
        }
        /// <summary>
        /// Moves only the baseline; IsChanged is not recomputed until the next change check.
        /// </summary>
        public virtual void SetValueAsOldValue(BaseValue value)
        {
            _oldValue = value;
        }
        public void FireChange()
        {            
            RaisePropertyChanged(() => IsChanged);
        }
        /// <summary>
        /// Raises no notification and fires no event; the callers do that. Null is replaced so
        /// _value is never null after it runs.
        /// </summary>
        protected virtual void SetValue(BaseValue value)
        {
            if (value == null)
            {
                _value = new NoValue(this.Parameter.ParameterType);
            }
            else
            {
                _value = value;
            }

        }
        protected virtual void NotifyOnChange()
        { }
        public virtual string Description
        {
            get { return Common.Translate(Parameter); }
        }
        public ObservableCollection<BaseValue> OptionalValues { get; set; }
        public bool SignAsTag { get; set; }
        public bool IsChanged { get; set; }
        /// <summary>
        /// Also raises Value so bindings and the indexer, which skips validation for non-editable
        /// parameters, re-evaluate.
        /// </summary>
        public virtual bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                RaisePropertyChanged("IsEditable");
                RaisePropertyChanged(VALUE_FIELD_NAME);
            }
        }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
        /// <summary>
        /// Some of the parameters allow to the users to add new optional values (ex: some clients want to add event that is not inside the list.
        /// we want to give them this option when its necessary
        /// In addition to that, we want to separate parameters that are extandable to those that are not          
        /// </summary>
        public bool IsValuesExtandable { get; set; }
        /// <summary>
        /// Used for a typed-in extra choice. String placeholders (NoValue of STRING, empty string,
        /// null string) are ignored, so they never replace the value. Null is forwarded only when a
        /// value is currently set.
        /// </summary>
        public BaseValue NewOptionalValue
        {
            get
            {
                return _value;
            }
            set
            {
                NoValue noString = new NoValue(FENROBEXType.STRING);
                FENROBEXValue<string> tString = new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING);
                FENROBEXValue<string> nullString = new FENROBEXValue<string>(null, FENROBEXType.STRING);
                if (value != null)
                {
                    if (value.Equals(noString) == false
                        && value.Equals(tString) == false
                        && value.Equals(nullString) == false)
                    {
                        this.Value = value;
                    }
                }
                else
                {
                    if (this._value != null)
                    {
                        this.Value = value;
                    }
                }

            }
        }

        //This have to happened after changed is done on the external object
        internal void ValidateChange()
        {
            // Can only set IsChanged to true: when both values are present and differ, or when
            // exactly one of them is null. It never clears the flag.
            if (this._value != null && this._oldValue != null)
            {
                if (_value.Equals(_oldValue) == false)
                {
                    this.IsChanged = true;
                    this.RaisePropertyChanged(() => IsChanged);
                }
            }
            else if (this._value != null || this._oldValue != null)
            {
                this.IsChanged = true;
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        /// <summary>
        /// Accepts the loaded value only when its type matches the parameter's; otherwise _value is
        /// left unchanged. REAL4 and REAL8 values are wrapped, and the wrapper's ValueChanged is
        /// routed to OnValueChanged so edits inside the wrapper count as changes.
        /// </summary>
        protected virtual void TrySetValue(IClientConfigurationParameterAndValue paramValue, bool onInit = false)
        {
            if (paramValue.ConfigurationValue != null && paramValue.ConfigurationValue.Type == paramValue.ConfigurationParameter.ParameterType)
            {
                switch (paramValue.ConfigurationValue.Type)
                {
                    case FENROBEXType.REAL4:
                        FloatFENROBEXValueWrapper floatValue = new FloatFENROBEXValueWrapper(paramValue.ConfigurationValue, paramValue.ConfigurationValue.Type);
                        floatValue.ValueChanged += OnValueChanged;
                        _value = floatValue;
                        break;
                    case FENROBEXType.REAL8:
                        DoubleFENROBEXValueWrapper doubleValue = new DoubleFENROBEXValueWrapper(paramValue.ConfigurationValue, paramValue.ConfigurationValue.Type);
                        doubleValue.ValueChanged += OnValueChanged;
                        _value = doubleValue;
                        break;
                    default:
                        this._value = paramValue.ConfigurationValue;
                        break;
                }

            }
            /// hack to support notification of existing parameter value and to make sure that notified optional parameters
            /// will be also changed the default behaviour should be that will not hold use old values. for real change need to be stored new value as an 
            /// old value
            if (onInit)
            {
                _oldValue = _value;
            }
        }
        /// <summary>
        /// Fires an update with the current value and marks the parameter changed without comparing
        /// it to the baseline, unless changes are ignored.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            FireUpdateValue(_value);
            if (!this.ShouldChangedBeIgnored)
            {
                this.IsChanged = true;
                this.RaisePropertyChanged(() => IsChanged);
                this.NotifyOnChange();
            }
        }
        /// <summary>
        /// For some leaf this feature will not needed. need to fix that in some bigger big chnage
        /// </summary>
        public bool ShouldChangedBeIgnored { get; set; }
        /// <summary>
        /// Clears IsInvalid when nulls are allowed or the value is not null; a NoValue counts as
        /// not null here.
        /// </summary>
        protected void FireUpdateValue(BaseValue value)
        {
            if (AllowNullValues || value != null)
            {
                IsInvalid = false;
            }

            if (UpdateValueEvent != null)
            {
                UpdateValueEvent(this, new ConfigurationUpdateArgs(Parameter, value));
            }
        }
        /// <summary>
        /// Marks both the args and this view model invalid, so listeners can tell a rejected value
        /// from an accepted one.
        /// </summary>
        protected void FireErrorUpdateValue(BaseValue value)
        {
            var updateArg = new ConfigurationUpdateArgs(Parameter, value);
            updateArg.IsInvalid = true;
            IsInvalid = true;

            if (UpdateValueEvent != null)
            {
                UpdateValueEvent(this, updateArg);
            }
        }

        #endregion

        #region IDataErrorInfo
        public string Error => null;
        /// <summary>
        /// Non-editable parameters never report an input error.
        /// </summary>
        public string this[string columnName] => IsEditable ? ValidateInput(columnName) : null;
        /// <summary>
        /// Checks only the Value column, and only when input validation is on or nulls are
        /// disallowed. Any IsInvalid state, including an out-of-bounds time, shows the null
        /// message. ErrorToolTip is assigned only on error and otherwise keeps its last text.
        /// </summary>
        protected virtual string ValidateInput(string columnName)
        {
            string errorMessage = null;
            if (SupportInputValidation || AllowNullValues == false)
            {
                if (VALUE_FIELD_NAME == columnName)
                {
                    if (IsNullInput(_value) || IsInvalid)
                    {
                        ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }
                }
            }
            return errorMessage;
        }
        /// <summary>
        /// Example: for an INT4 parameter, FENROBEXValue&lt;string&gt;("") of type STRING is empty
        /// input by the first branch. Any other FENROBEXValue&lt;string&gt; is empty when its text
        /// is null or empty. Everything else is empty when it is null, equals this type's NoValue,
        /// or equals an empty string value.
        /// </summary>
        private bool IsNullInput(BaseValue value)
        {
            if (value != null && value.Type != Parameter.ParameterType && value.Type == FENROBEXType.STRING)
            {
                var strValue = value as FENROBEXValue<string>;
                return strValue != null && string.IsNullOrEmpty(strValue.Value);
            }

            FENROBEXValue<string> emptyStringValue = new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING);
            if (value is FENROBEXValue<string>)
            {
                return string.IsNullOrEmpty((value as FENROBEXValue<string>).Value);
            }
            NoValue nullValue = new NoValue(Parameter.ParameterType);

            return value == null || value.Equals(nullValue) || emptyStringValue.Equals(value);
        }
        #endregion

        #region Input Validation        
        public bool InputInvalid { get; set; }
        /// This property should be mark as true when the user wants to input error stats
        /// I decided to add this property to prevent others area of the code to get errors
        public bool SupportInputValidation { get; set; }

        /// This property stands for null values. Previouse releases didn't handle null values well.
        /// Users expect to have empty values that will be interpreted as null. 
        /// Other users can send this value when nulls are not allowed.
        /// Later on the flow the FENROBEX Instrument/Polaris will notify that the operation failed because of the
        /// values are not valid
        /// The main reason that we add this property - the PQZ has just introdcude nullvalue data structures and we still debuging it
        public bool AllowNullValues { get; set; }
        /// <summary>
        /// This flag represent if the value stored inside the control is invalid.
        /// We assume that the value is invalid when the value that the user try to set
        /// is not nullable and the value stored is null.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return _isValid;
            }
            // Also raises ToolTip, because ToolTip depends on this flag.
            set
            {
                _isValid = value;
                RaisePropertyChanged("IsInvalid");
                RaisePropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// This tooltip should show a message that corredspond to the type of error that occured when the input is parsed
        /// </summary>
        public string ToolTip
        {
            // Shows the error text while the value is invalid or in error state; otherwise it
            // shows the value's text, or an empty string when there is no value.
            get
            {
                if (IsInErrorState || IsInvalid)
                {
                    return ErrorToolTip;
                }

                if (Value == null)
                {
                    return string.Empty;
                }

                return Value.ToString();
            }
            // Values written through bindings are discarded.
            set
            {

            }
        }

        /// <summary>
        /// This tooltip should show a message that corredspond to the type of error that occured when the input is parsed
        /// </summary>
        public string ErrorToolTip
        {
            get
            {
                return _errorToolTip;
            }
            set
            {
                _errorToolTip = value;
                RaisePropertyChanged("ErrorToolTip");
                RaisePropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// When there is a problem the value will not be stored in the field based on the NoValue/Default value approach.
        /// All most of the validation is done this flat is marked to True.
        /// Mostly all PQ Processor is in charge of avoid invalid values. .NET is unable to handle NaN as a value for float and double.
        /// </summary>
        public bool IsInErrorState
        {
            get { return _inErrorState; }
            set
            {
                _inErrorState = value;
                RaisePropertyChanged("IsInErrorState");
                RaisePropertyChanged("ToolTip");
            }
        }
        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        internal virtual void SetUnsetDefaultValueIsRequred(bool unset)
        {
            //do nothing by default.need to override on parameter the support that
        }
        #endregion        
        #region IComparable

        /// <summary>
        /// Orders parameters by their translated Description, compared culture-sensitively. Any
        /// other object, including null, compares as -1, so this instance sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            ConfigurationParameterViewModel role = obj as ConfigurationParameterViewModel;
            if (role != null)
            {
                return Description.CompareTo(role.Description);
            }

            return -1;
        }
        #endregion

    }
}
