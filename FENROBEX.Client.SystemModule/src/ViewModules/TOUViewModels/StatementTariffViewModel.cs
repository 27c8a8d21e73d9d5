/*
 * Lets a statement side pick a tariff from the data model's tariff list. The choice is written
 * into the statement data and validated through the indexer.
 */
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.ItemCollection;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class StatementTariffViewModel : CustomBaseTypeViewModel
    {
        private PenaltiesCustomStatementData _statementData;
       
        private TOUMainViewModel _touVM;
        private TariffDataCollection tariffs;
        /// <summary>
        /// An object built this way has no statement data, so Tariff reads null and setting it does
        /// nothing.
        /// </summary>
        public StatementTariffViewModel(TariffDataCollection tariffs)
        {
            Tariffs = tariffs.Items;
            
        }
        public StatementTariffViewModel(TOUMainViewModel touVM, TariffDataCollection tariffs, PenaltiesCustomStatementData _statementData)
        {
            this._statementData = _statementData;
            _touVM = touVM;
            Tariffs = tariffs.Items;

            // A statement without a tariff defaults to the first tariff, or stays null when the
            // list is empty.
            if (_statementData.Tariff == null)
            {
                _statementData.Tariff = Tariffs.FirstOrDefault();
            }
        }
 
        public List<TariffData> Tariffs { get; set; }

        public TariffData Tariff
        {
            get { return _statementData?.Tariff; }
            set
            {
                if (_statementData == null)
                    return;
                _statementData.Tariff = value;
                // The getter is read back, so a null selection stores null without marking the
                // configuration changed.
                if(Tariff!=null)
                    _touVM.IsConfigurationChanged = true;
            }
        }

        public override string this[string name]
        {
            get
            {
                string result = null;
                // IsValid starts true on each query and is cleared only by the error cases below.
                IsValid = true;

                if (name == "Tariffs")
                {
                    // An empty tariff list clears the selection and reports an error for Tariffs.
                    // When tariffs exist, SelectedTariff reports an error only when nothing is
                    // chosen.
                    if (Tariffs.Count == 0)
                    {
                        Tariff = null;
                        IsValid = false;
                        result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariff_PrecentageTariff_ErrorMessage", "Tariff tab must have precentage tariff");
                    }
                }
                else if (name == "SelectedTariff")
                {
                    if (Tariff == null && Tariffs.Count > 0)
                    {
                         result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage", "The field is empty. Please select one option");
                        IsValid = false;
                    }
                }

                return result;
            }
        }
    }
}
