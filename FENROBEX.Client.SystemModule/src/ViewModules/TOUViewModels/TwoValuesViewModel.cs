/*
 * Edits a first and a second decimal value of a custom penalty as text and writes each parsed
 * number into ChargePenaltiesCustomData. The indexer checks that each text parses and that the
 * second value is greater than the first. The shared _isValidValues flag remembers that a check
 * failed. When one field later becomes valid, the other field is raised and checked again, which
 * clears its stale ordering error.
 */
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class TwoValuesViewModel : CustomBaseTypeViewModel
    {
        private TOUMainViewModel _touVM;
        private ChargePenaltiesCustomData _penaltiesCustomData;
        private string _firstValue;
        private string _secondValue;
        /// <summary>
        /// Starts true and becomes false after any failed check.
        /// </summary>
        private bool _isValidValues;
        public TwoValuesViewModel(TOUMainViewModel touVM, ChargePenaltiesCustomData penaltiesCustomData)
        {
            _isValidValues = true;
            _touVM = touVM;
            this._penaltiesCustomData = penaltiesCustomData;
            // Text copies of the stored values, kept separately so unparsable input stays in the
            // field.
            _firstValue = penaltiesCustomData.Value.ToString();
            _secondValue = penaltiesCustomData.SecondValue.ToString();
        }

        public string FirstValue
        {
            get { return _firstValue; }
            set
            {
                _firstValue = value;
                decimal valueOut;
                // Text that does not parse is kept for display and validation, but the data and
                // the change flag are left untouched. The ordering rule is not checked here, so
                // any parsed number is stored.
                if (decimal.TryParse(value, out valueOut))
                {
                    _penaltiesCustomData.Value = valueOut;
                    _touVM.IsConfigurationChanged = true;
                }
               
            }
        }
        public string SecondValue
        {
            get { return _secondValue; }
            set
            {
                _secondValue = value;
                decimal valueOut;
                if (decimal.TryParse(value, out valueOut))
                {
                    _penaltiesCustomData.SecondValue = valueOut;
                    _touVM.IsConfigurationChanged = true;
                }

            }
        }

        public override string this[string name]
        {
            get
            {
                string result = null;
                // IsValid is reset on every query, so it reflects only the property just checked.
                IsValid = true;
                decimal firstValue = decimal.MinValue;
                decimal secondValue = decimal.MinValue;

                switch (name)
                {
                    case "FirstValue":
                        if (!decimal.TryParse(_firstValue, out firstValue))
                        {
                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTariffFormat_Message", "Incorrect Input. Please enter a decimal number");
                            IsValid = false;
                            _isValidValues = false;
                        }
                        else
                        {
                            // Example: first "5" and second "3" gives 3 <= 5, so the ordering
                            // error is reported, and equal values fail too. If the second text
                            // does not parse, only the first field's format is checked here.
                            if (decimal.TryParse(_secondValue, out secondValue) && secondValue <= firstValue)
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SecondValueLessThanFirst_Message", "Incorrect Input. Please enter a second value which is greater than the first value.");
                                IsValid = false;
                                _isValidValues = false;
                            }
                            else
                            {
                                // After an earlier failure, a passing first value raises
                                // SecondValue so its error is re-checked. For example, with second
                                // "3", changing first from "5" to "2" clears both errors.
                                if(!_isValidValues)
                                {
                                    _isValidValues = true;
                                    RaisePropertyChanged("SecondValue");
                                }
                            }
                        }
                        break;
                    case "SecondValue":
                        if (!decimal.TryParse(_secondValue, out secondValue))
                        {
                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTariffFormat_Message", "Incorrect Input. Please enter a decimal number");
                            IsValid = false;
                            _isValidValues = false;
                        }
                        else
                        {
                            if (decimal.TryParse(_firstValue, out firstValue) && secondValue <= firstValue)
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SecondValueLessThanFirst_Message", "Incorrect Input. Please enter a second value which is greater than the first value.");
                                IsValid = false;
                                _isValidValues = false;
                            }
                            else
                            {
                                if (!_isValidValues)
                                {
                                    _isValidValues = true;
                                    // The same re-check, seen from the second field's side.
                                    RaisePropertyChanged("FirstValue");
                                }
                            }
                        }
                        break;
                }

                return result;
            }
        } 
    }
}
