/*
 * Edits a fixed charge, which has one unit and one tariff chosen from the tariffs list in the data
 * model. Both setters write into a ChargeFixData object and set TouVM.IsConfigurationChanged. The
 * string indexer validates the tariff list and the tariff selection. It keeps the matching
 * translated messages in the shared TouVM.ChargesErrorList: a message is added while its problem
 * exists and removed once the problem is gone. HasInvalidValues repeats the same two checks
 * without touching that list.
 */
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeFixViewModel : ChargeBaseViewModel
    {
        private ChargeFixData _chargeFixData;
        IEnumerable<ValueAndDescription> _fixUnits;
        private ChargeFixUnitsEnum _savedUnit;
        private TariffData _savedTariff;
        private TOUMainViewModel _touVM;

        public ChargeFixViewModel(ChargeBaseData chargeData, TOUMainViewModel touVM) : base(touVM)
        {
            // The cast has no fallback, so chargeData must be a ChargeFixData. Otherwise the next
            // lines throw when they read Unit.
            _chargeFixData = chargeData as ChargeFixData;
            _touVM = touVM;
            // Every ChargeFixUnitsEnum value is offered.
            _fixUnits = EnumHelper.GetAllValuesAndDescriptions<ChargeFixUnitsEnum>();
            _savedUnit = _chargeFixData.Unit;
            _savedTariff = _chargeFixData.Tariff;

        }

        public IEnumerable<ValueAndDescription> Units
        {
            get
            {
                return _fixUnits;
            }
        }

        public ChargeFixUnitsEnum UnitSelected
        {
            get
            {
                return _chargeFixData.Unit;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;

                _chargeFixData.Unit = value;
            }
        }

        public List<TariffData> Tariffs
        {
            get
            {
                // Returns the data model's tariff list itself, so changes made there appear here
                // directly.
                return _dataModel.Tariffs.Items;
            }
        }

        public TariffData SelectedTariff
        {
            get
            {
                return _chargeFixData.Tariff;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;
                _chargeFixData.Tariff = value;
            }
        }

        public override string this[string name]
        {
            get
            {
                string error = null;
                // IsValid is reset on every lookup, so it reflects only the property queried most
                // recently.
                IsValid = true;
                if (name == nameof(Tariffs))
                {
                    if (Tariffs.Count == 0)
                    {
                        // Clearing the selection goes through the SelectedTariff setter, which
                        // also sets TouVM.IsConfigurationChanged.
                        SelectedTariff = null;
                        IsValid = false;
                        error = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage", "Tariffs list is empty. Please add tariff to the list");
                        // The Contains check keeps the shared error list free of duplicates, even
                        // though this indexer is queried repeatedly. The list matches by string,
                        // so adding and removing must use the same key and default text.
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage", "Tariffs list is empty. Please add tariff to the list")))
                        {
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage", "Tariffs list is empty. Please add tariff to the list"));
                        }
                    }
                    else
                    {
                        // A non-empty tariff list removes the empty-list message again.
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage", "Tariffs list is empty. Please add tariff to the list")))
                        {
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage", "Tariffs list is empty. Please add tariff to the list"));
                        }
                    }
                    
                }
                else if (name == nameof(SelectedTariff))
                {
                    // A missing selection counts as an error only when tariffs exist. With an
                    // empty list, the Tariffs check already reports the problem. For example, zero
                    // tariffs with no selection gives null here.
                    if (SelectedTariff == null && Tariffs.Count > 0)
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option");
                        IsValid = false;
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option")))
                        {
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option"));
                        }
                    }
                    else
                    {
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option")))
                        {
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option"));
                        }
                    }
                }
               
                return error;
            }
        }

        public override bool HasInvalidValues()
        {
            // An empty tariff list or a null selection makes the charge invalid before the base
            // check runs.
            return Tariffs.Count == 0 || SelectedTariff == null || base.HasInvalidValues();
        }
    }
}
