/*
 * Edits a tax charge, whose setting is a tariff chosen from the data model's percentage tariffs.
 * The string indexer validates the Tariffs and SelectedTariff properties, sets IsValid, and adds
 * or removes the matching message in the shared ChargesErrorList of TOUMainViewModel.
 * HasInvalidValues runs those checks for their side effects before giving its answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Translator;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeTaxViewModel : ChargeBaseViewModel
    {
        private ChargeTaxData _chargeTaxData;
        private TariffData _savedTariff;
        private TOUMainViewModel _touVM;
        public ChargeTaxViewModel(ChargeBaseData chargeData, TOUMainViewModel touVM) : base(touVM)
        {
            // chargeData must be a ChargeTaxData. Any other type makes the as-cast yield null, and
            // the next line then throws.
            _chargeTaxData = chargeData as ChargeTaxData;
            _savedTariff = _chargeTaxData.Tariff;
            _touVM = touVM;
        }

        public List<TariffData> Tariffs
        {
            get
            {
                // A new list is built on every read, filtered to tariffs whose unit is Percentage.
                return (_dataModel.Tariffs.Items.Where(x => x.Unit == TariffUnitType.Percentage)?.ToList());
            }
        }

        public TariffData SelectedTariff                                 
        {
            get
            {
                return _chargeTaxData.Tariff;
            }
            set
            {
                // Marks the configuration changed without raising a property notification.
                TouVM.IsConfigurationChanged = true;
                _chargeTaxData.Tariff = value;
            }
        }

        public override string this[string name]
        {
            get
            {
                string message = null;
                IsValid = true;
                if (name == "Tariffs")
                {
                    // With no percentage tariff, the selection is cleared through the setter,
                    // which also marks the configuration changed.
                    if (Tariffs.Count == 0)
                    {
                        SelectedTariff = null;
                        IsValid = false;
                        message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff");
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff")))
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff"));
                    }
                    else
                    {
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff")))
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff"));
                    }
                }
                else if (name == "SelectedTariff")
                {
                    // An empty selection is reported here only when tariffs exist. When there are
                    // none, the Tariffs check carries the error.
                    if (SelectedTariff == null && Tariffs.Count > 0)
                    {
                        message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option");
                        IsValid = false;
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option")))
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option"));
                    }
                    else
                    {
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option")))
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option"));
                    }
                }
                return message;
            }
        }

        public override bool HasInvalidValues()
        {
            // The indexer results are discarded; the reads run only to bring ChargesErrorList up
            // to date. SelectedTariff is checked only when tariffs exist, which matches the
            // indexer's own rule.
            if (Tariffs.Count == 0)
                _ = this["Tariffs"];
            else
            {
                _ = this["Tariffs"];
                _ = this["SelectedTariff"];
            }
            // True when there is no percentage tariff, no selection, or the base reports invalid
            // values.
            return Tariffs.Count == 0 || SelectedTariff == null || base.HasInvalidValues();
        }
    }
}
