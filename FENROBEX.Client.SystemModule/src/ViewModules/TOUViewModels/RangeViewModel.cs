/*
 * Wraps one RangeData entry of a range set for editing: the From, To and Tariff setters write
 * straight into the record and then ask the parent RangeSetViewModel to store the changes. An
 * upper limit held as decimal.MaxValue is shown as an empty To, and the indexer flags a missing
 * tariff.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace  FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class RangeViewModel : ViewModelBase
    {
        #region members

        private TOUMainViewModel _touMainVM;
        private RangeSetViewModel _parent;
        private RangeData _consumptionRangeData;
        private decimal _prevFrom;
        private decimal? _prevTo;
        private TariffData _prevTariff;
        #endregion

        #region interface methods
        public RangeViewModel(TOUMainViewModel touMainVM, RangeSetViewModel parent, RangeData consumpData = null)
        {
            _parent = parent;
            _touMainVM = touMainVM;
            // A missing record is replaced by a new one; the typed null variable selects the
            // RangeData constructor overload that takes a TariffData.
            if (consumpData == null)
            {
                TariffData noTariff = null;
                _consumptionRangeData = new RangeData(noTariff);
            }
            else
            {
                _consumptionRangeData = consumpData;
            }
            _prevFrom = _consumptionRangeData.From;
            _prevTo = _consumptionRangeData.To;
        }

        public decimal From
        {
            get { return _consumptionRangeData.From; }
            set
            {
                _consumptionRangeData.From = value;
                _parent.StoreChangesInData();
            }
        }

        public decimal? To
        {
            get
            {
                // decimal.MaxValue marks a range with no upper bound and is exposed as null; a
                // null set from the UI is passed to the record unchanged.
                if (_consumptionRangeData.To == decimal.MaxValue)
                {
                    return null;
                }
                return _consumptionRangeData.To;
            }
            set
            {
                _consumptionRangeData.To = value;
                _parent.StoreChangesInData();
            }
        }

        public TariffData Tariff
        {
            get { return _consumptionRangeData.Tariff; }
            set
            {
                // A null selection is ignored, so clearing the choice keeps the stored tariff and
                // skips the parent update.
                if (value != null)
                {
                    _consumptionRangeData.Tariff = value;
                    _parent.StoreChangesInData();
                }
            }
        }

        public RangeData ConsumpRangeData
        {
            get { return _consumptionRangeData; }
        }
        #endregion

        #region Validation
        public override string this[string name]
        {
            get
            {
                string result = null;
                // Only Tariff is validated; a missing tariff sets IsValid to false and returns the
                // translated prompt.
                if (name == "Tariff" && Tariff == null)
                {
                    IsValid = false;
                    result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage",
                        "The field is empty. Please select one option");
                }
                return result;
            }
        }
        #endregion
    }
}
