/*
 * Turns text typed into a dialog into a typed tag value and decides whether OK may be pressed.
 * Each assignment to StringValue runs ValidateValue. It parses the text by the FENROBEXType given
 * at construction, stores the result in Value, rejects text that matches an existing value, and
 * updates ErrorMessage and the OK command's enabled state. OK raises RequestClose and leaves Value
 * in place, while Cancel first clears Value so that HasValue reads false; the owner reads Value or
 * HasValue after the close event.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class AddTagValueViewModel : NotificationObject, ICloseViewModel
    {
        #region Fields

        /// <summary>
        /// Holds the parsed value; null after a failed parse or after Cancel, and read back through
        /// Value and HasValue.
        /// </summary>
        private BaseValue _baseValue;
        private string _strValue;
        private FENROBEXType _type;
        private string _erroMessage;
        private bool _isValid;
        /// <summary>
        /// Copy of the values already present; as a HashSet, its exact-match check uses BaseValue's
        /// Equals and GetHashCode, and duplicate inputs collapse into one entry.
        /// </summary>
        private HashSet<BaseValue> _existingValues;

        #endregion Fields

        #region Methods

        public AddTagValueViewModel(FENROBEXType type, IEnumerable<BaseValue> existingValues) : base()
        {
            _type = type;
            // Passing a null sequence here makes the HashSet constructor throw
            // ArgumentNullException.
            _existingValues = new HashSet<BaseValue>(existingValues);
            CancelCommand = new DelegateCommand(Cancel);
            // OK is enabled only while _isValid is true; since _isValid starts false, OK stays
            // disabled until StringValue receives text that passes validation.
            OkCommand = new DelegateCommand(Close, () => { return _isValid; });
        }

        public DelegateCommand OkCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public string StringValue
        {
            get { return _strValue; }
            set
            {
                _strValue = value;
                // Validation runs on every assignment, so each new text re-parses the value and
                // refreshes OK and ErrorMessage.
                ValidateValue(value);
            }
        }

        /// <summary>
        /// Read-only; the view learns of changes only from the PropertyChanged raised in
        /// ValidateValue, and an empty string means no error.
        /// </summary>
        public string ErrorMessage
        {
            get { return _erroMessage; }
        }

        /// <summary>
        /// Checked only for UTF8STRING values: a comma or a hash anywhere in the text rejects it.
        /// </summary>
        private static string[] INVALID_CHARS = new string[] { ",", "#" };

        private void ValidateValue(string value)
        {
            // Reset first so that a message from the previous input never survives a later valid
            // one.
            _erroMessage = string.Empty;
            _isValid = true;

            // Null or empty text disables OK, shows no message and leaves Value as it was.
            if (string.IsNullOrEmpty(value))
            {
                _isValid = false;
                RaisePropertyChanged("ErrorMessage");
                OkCommand.RaiseCanExecuteChanged();
                return;
            }

            bool isValidValue;

            // Integer cases use TryParse with the current culture and the default integer style,
            // so surrounding whitespace and a leading sign are accepted but out-of-range text
            // fails; for ZBYTE or UINT1, "255" gives 255 while "256" and "-1" set the error. A
            // type with no case leaves Value unchanged and _isValid true.
            switch (_type)
            {
                case FENROBEXType.ZBYTE:
                case FENROBEXType.UINT1:
                    byte byteVal;
                    if (byte.TryParse(value, out byteVal))
                    {
                        Value = new FENROBEXValue<byte>(byteVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeByte", "The value should be byte");
                    }
                    break;

                case FENROBEXType.SHORT:
                    short shortVal;
                    if (short.TryParse(value, out shortVal))
                    {
                        Value = new FENROBEXValue<short>(shortVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeShort", "The value should be short integer");
                    }
                    break;

                case FENROBEXType.UINT2:
                    ushort uintVal;
                    if (ushort.TryParse(value, out uintVal))
                    {
                        Value = new FENROBEXValue<ushort>(uintVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeUShort", "The value should be unsigned short integer");
                    }
                    break;

                case FENROBEXType.INTEGER:
                    int intVal;
                    if (int.TryParse(value, out intVal))
                    {
                        Value = new FENROBEXValue<int>(intVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeInteger", "The value should be  integer");
                    }
                    break;

                case FENROBEXType.UINTEGER:
                    uint uintValue;
                    if (uint.TryParse(value, out uintValue))
                    {
                        Value = new FENROBEXValue<uint>(uintValue, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeUInteger", "The value should be  unsig nedinteger");
                    }
                    break;

                case FENROBEXType.INT8:
                    long longVal;
                    if (long.TryParse(value, out longVal))
                    {
                        Value = new FENROBEXValue<long>(longVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeLong", "The value should be  long");
                    }
                    break;

                case FENROBEXType.UINT4:
                    uint ulongVal;
                    // ULONG (UINT4) is parsed as a 32-bit unsigned value and stored as
                    // FENROBEXValue<uint>, the type UINT4 values have elsewhere. Negative text is refused.
                    if (uint.TryParse(value, out ulongVal))
                    {
                        Value = new FENROBEXValue<uint>(ulongVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeULong", "The value should be  unsigned long");
                    }
                    break;

                case FENROBEXType.REAL4:
                    float floatVal;
                    // Floating-point cases parse with NumberStyles.Any and the invariant culture,
                    // so "." is the decimal separator whatever the user's settings, and forms such
                    // as "1e3" (1000) are accepted.
                    if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out floatVal))
                    {
                        Value = new FENROBEXValue<float>(floatVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeULong", "The value should be  float");
                    }
                    break;

                case FENROBEXType.REAL8:
                    double doubleVal;
                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleVal))
                    {
                        Value = new FENROBEXValue<double>(doubleVal, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueShouldBeULong", "The value should be  double");
                    }
                    break;

                case FENROBEXType.UTF8STRING:
                    isValidValue = true;
                    // Every forbidden string is checked and any single hit rejects the text, e.g.
                    // "a,b" fails.
                    foreach (var c in INVALID_CHARS)
                    {
                        if (value.Contains(c))
                        {
                            isValidValue = false;
                        }
                    }
                    if (isValidValue)
                    {
                        _isValid = true;
                        Value = new FENROBEXValue<string>(value, _type);
                    }
                    else
                    {
                        Value = null;
                        _isValid = false;
                        _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueContainsInvalidChars", "The value contains invalid characters");
                    }
                    break;
            }

            // Duplicate checking runs only after a successful parse, so Value here is a fresh
            // parse of the current text.
            if (_isValid)
            {
                // Exact match as BaseValue defines equality; a match keeps Value set but disables
                // OK.
                if (_existingValues.Contains(Value))
                {
                    _isValid = false;
                    _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueExist", "The value already exist");
                }
                else if (_type == FENROBEXType.UTF8STRING)
                {
                    // For strings, the text is also compared case-insensitively with each existing
                    // value's ToString, lowercased with the current culture; if an existing value
                    // prints as "Alarm", typing "ALARM" is rejected.
                    var testValue = (Value as FENROBEXValue<string>).Value.ToLower();
                    _isValid = true;
                    _erroMessage = string.Empty;
                    // The loop does not stop at the first match, and later matches set the same
                    // values, so the outcome is unchanged.
                    foreach (var v in _existingValues)
                    {
                        if (v.ToString().ToLower() == testValue)
                        {
                            _isValid = false;
                            _erroMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddValueDialog_ValueExist", "The value already exist");
                        }
                    }
                }
                else
                {
                    _isValid = true;
                    _erroMessage = string.Empty;
                }
            }
            // Raised on both outcomes, so the button re-queries _isValid and the view rereads
            // ErrorMessage.
            OkCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("ErrorMessage");
        }

        public void Cancel()
        {
            // Clearing Value before Close lets an owner handling RequestClose see HasValue false
            // and tell a cancel from an OK.
            _baseValue = null;
            Close();
        }

        private void Close()
        {
            // With no subscriber, nothing happens and the dialog stays open.
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion Methods

        #region Properties
        public event EventHandler RequestClose;

        public BaseValue Value
        {
            get { return _baseValue; }
            set
            {
                _baseValue = value;
            }
        }

        public bool HasValue
        {
            // Reports only whether Value is set, not whether it passed the duplicate check; after
            // Cancel it is false.
            get { return Value != null; }
        }

        public bool CanClose
        {
            // This dialog can be closed in any state.
            get { return true; }
        }

        #endregion Properties
    }
}
