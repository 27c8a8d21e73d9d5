/*
 * Edits one decimal value as text. Each parsed number goes into a penalty statement's first or
 * second value, or into a custom penalty's Value when no statement is given.
 */
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ValueViewModel : CustomBaseTypeViewModel
    {
        private PenaltiesCustomStatementData _statementData;
        private string _value;
        private TOUMainViewModel _touVM;
        private bool _isSecondField;
        private ChargePenaltiesCustomData _customData;
        public ValueViewModel(TOUMainViewModel touVM,  bool isSecondFields = false, PenaltiesCustomStatementData statementData = null, ChargePenaltiesCustomData customData = null)
        {
            _statementData = statementData;
            this._customData = customData;
            _touVM = touVM;
            _isSecondField = isSecondFields;
            // Statement data takes precedence over custom data. With neither, the text starts null
            // and no parsed value is written anywhere.
            if (statementData != null)
            {
                if (isSecondFields)
                {
                    _value = statementData.SecondValue.ToString();
                }
                else
                {
                    _value = statementData.FirstValue.ToString();
                }
            }
            else if (customData != null)
            {
                _value = customData.Value.ToString();
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                decimal newValue;
                // Text that fails to parse is kept but leaves the stored number unchanged; for
                // example, "12.5" updates the target while "abc" does not.
                if (decimal.TryParse(_value, out newValue))
                {
                    if (_statementData == null)
                    {
                        if (_customData != null)
                        {
                            _customData.Value = newValue;
                        }
                    }
                    else if (_isSecondField)
                    {
                        _statementData.SecondValue = newValue;
                    }
                    else
                    {
                        _statementData.FirstValue = newValue;
                    }
                    
                }
                
                // The configuration is marked changed on every set, even when the text does not
                // parse.
                _touVM.IsConfigurationChanged = true;
            }
        }

        public override string this[string name]
        {
            get
            {
                string result = null;
                if (name == "Value")
                {
                    decimal value = decimal.MinValue;
                    // Unparsable text sets IsValid false and returns the decimal format message,
                    // while any other property name leaves IsValid true.
                    if (!decimal.TryParse(_value, out value))
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTariffFormat_Message", "Incorrect Input. Please enter a decimal number");
                        IsValid = false;
                    }
                    else
                    {
                        IsValid = true;
                    }
                }
                else
                {
                    IsValid = true;
                }

                return result;
            }
        }
    }
}
