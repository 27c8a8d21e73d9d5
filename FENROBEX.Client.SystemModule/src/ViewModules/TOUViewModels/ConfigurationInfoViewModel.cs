/*
 * Backs the General tab of a TOU calendar: name, description, currency, billing day and week
 * start. Each setter writes straight into the shared DataModel's Configuration and raises the
 * parent TOUMainViewModel's IsConfigurationChanged flag, so the parent can track unsaved edits.
 * The constructor also fills the parent's TariffUnits list with a currency symbol and '%', which
 * tariff rows offer as unit choices. Later currency changes push a new symbol to the parent. The
 * indexer checks the name and records its error in the parent's ConfigurationInfoErrorList.
 */
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ConfigurationInfoViewModel : ViewModelBase
    {
        #region Public Properties     
        /// <summary>
        /// Gets the currencies.
        /// This collection should not contains the currency symbol.
        /// </summary>
        /// <value>
        /// The collection of currencies.
        /// </value>
        public ObservableCollection<string> Currencies { get; private set; } = new ObservableCollection<string>();

        #endregion

        #region Private Attributes
        /// <summary>
        /// Capping the list at 28 keeps every offered day present in every month, February
        /// included; BillingDays becomes 1, 2, ..., 28.
        /// </summary>
        private const int MAX_BILLING_DAY = 28;
        private DataModel _dataModel;
        private TOUMainViewModel _parent;
        private IEnumerable<ValueAndDescription> _chargeUnits;
        private IDictionary<string, string> _currenciesMap;
        #endregion

        #region Constructors
        /// <summary>
        /// The currency entry is added to TariffUnits before '%'. TariffViewModel stores a unit as
        /// an index into that list cast to TariffUnitType, so the positions of these two entries
        /// are what stored units refer to.
        /// </summary>
        public ConfigurationInfoViewModel(DataModel dataModel, TOUMainViewModel parent)
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_GeneralTab_Title", "General");
            _dataModel = dataModel;
            _parent = parent;
            _chargeUnits = EnumHelper.GetAllValuesAndDescriptions<ChargeUnitsEnum>();
            foreach (var currencyKeyValuePair in CurrencyUtils.GetWorldWideCurrenciesList())
            {
                Currencies.Add(currencyKeyValuePair);
            }
            _prevCalendarName = dataModel.Configuration.CalendarName;
            _prevCurrencySelected = dataModel.Configuration.Currency;
            _prevDescription = dataModel.Configuration.Description;
            string symbol;
            // CurrencySelected reads the currency already held by the data model. When no symbol
            // is known for it, '$' is used so the unit list still gets a currency entry in the
            // first position.
            if (CurrencyUtils.TryGetCurrencySymbol(CurrencySelected, out symbol))
            {
                parent.TariffUnits.Add(symbol);
            }
            else
            {
                parent.TariffUnits.Add("$"); //$ = Default currency
            }
            parent.TariffUnits.Add("%");
            BillingDays = Enumerable.Range(1, MAX_BILLING_DAY).ToList();
        }
        #endregion

        #region Public Properties
        public string CurrencySelected
        {
            get { return _dataModel.Configuration.Currency; }
            // The change flag is raised even when the same currency is picked again. If no symbol
            // is found for the new currency, the parent keeps its previous symbol.
            set
            {
                _parent.IsConfigurationChanged = true;
                _dataModel.Configuration.Currency = value;
                string symbol;
                if (CurrencyUtils.TryGetCurrencySymbol(CurrencySelected, out symbol))
                {
                    _parent.SetCurrecncyValue(symbol);
                }
            }
        }
        /// <summary>
        /// Gets the billing days.
        /// </summary>
        /// <value>
        /// The billing days.
        /// </value>
        public List<int> BillingDays { get; private set; }

        /// <summary>
        /// Gets or sets the billing day.
        /// </summary>
        /// <value>
        /// The billing day.
        /// </value>
        public int BillingDay
        {
            get { return _dataModel.Configuration.BillingDay; }
            // The value is stored without a range check; only the choices offered through
            // BillingDays limit it to 1 through 28.
            set
            {
                _dataModel.Configuration.BillingDay = value;
                _parent.IsConfigurationChanged = true;
            }
        }

        public WeekStartsAtEnum WeekStartAt
        {
            get { return _dataModel.Configuration.WeekStartAt; }
            set
            {
                // Only a real change touches the model. The configuration value is written first
                // and SetConfigurationWeekStartsAt runs afterwards with the same value, so that
                // call already sees the new setting in place.
                if (_dataModel.Configuration.WeekStartAt != value)
                {
                    var displayChangeWeekStartMsg
                        = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChangeWeekStartAt_Message", null);
                    var warningTitle =
                        TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_WarningTitle", null);
                    _dataModel.Configuration.WeekStartAt = value;
                    _parent.IsConfigurationChanged = true;
                    _dataModel.SetConfigurationWeekStartsAt(value);
                }

            }
        }


        public string Name
        {
            get { return _dataModel.Configuration.CalendarName; }
            set
            {
                _parent.IsConfigurationChanged = true;
                _dataModel.Configuration.CalendarName = value;
            }
        }


        public string Description
        {
            get { return _dataModel.Configuration.Description; }
            set
            {
                _parent.IsConfigurationChanged = true;
                _dataModel.Configuration.Description = value;
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Validation indexer for the view. It returns an error text only for "Name" and null for
        /// every other property, and for those other properties it leaves IsValid as it was.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                string result = null;
                if (name == "Name")
                {
                    if (string.IsNullOrEmpty(_dataModel.Configuration.CalendarName))
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");
                        IsValid = false;
                        // The Contains check keeps the message from being added a second time when
                        // the indexer is queried repeatedly while the name is still empty.
                        if (!_parent.ConfigurationInfoErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty")))
                            _parent.ConfigurationInfoErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty"));
                    }
                    else
                    {
                        // A non-empty name clears the whole parent error list, not just the name
                        // message. For example, typing "Calendar A" into an empty name removes
                        // every entry the list held.
                        if (_parent.ConfigurationInfoErrorList.Count > 0)
                        {
                            _parent.ConfigurationInfoErrorList.Clear();
                        }
                        IsValid = true;
                    }

                }

                return result;
            }
        }
        #endregion

        private string _prevCalendarName;
        private string _prevDescription;
        private string _prevCurrencySelected;
    }
}
