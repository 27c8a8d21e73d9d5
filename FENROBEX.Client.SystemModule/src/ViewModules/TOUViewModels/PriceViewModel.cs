using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// This is a view model class for representing price data in a TOU (Time of Use) application.
    /// It inherits from <see cref="NotificationObject" /> and contains properties and methods related to the management of price data.
    /// </summary>
    public class PriceViewModel : NotificationObject
    {
        private PriceData _priceData;
        private TOUMainViewModel _touMainVM;
        private TariffViewModel _parent;
        private string _prevStartDate;
        private decimal _prevPrice;
        /// <summary>
        /// This is the string form of DateTime.MinValue under a culture that formats dates this
        /// way.
        /// </summary>
        private const string FIRST_DATE = "01/01/0001";

        /// <summary>
        /// This is a constructor method for PriceViewModel that initializes the object with TOUMainViewModel and TariffViewModel instances passed as parameters.
        /// </summary>
        /// <param name="touMainVM">Instance of TOUMainViewModel class.</param>
        /// <param name="parent">Instance of TariffViewModel class.</param>
        public PriceViewModel(TOUMainViewModel touMainVM, TariffViewModel parent)
        {
            this._touMainVM = touMainVM;
            this._parent = parent;
            this._priceData = new PriceData();
        }

        /// <summary>
        /// This is a constructor method for the PriceViewModel class. It takes three parameters, namely the PriceData object (priceData), the TOUMainViewModel object (touMainVM), and the TariffViewModel object (parent), and remembers the previous start date and price of the price data.
        /// </summary>
        /// <param name="priceData">Current price data object.</param>
        /// <param name="touMainVM">Value of touMainVM field.</param>
        /// <param name="parent">Value of parent field.</param>
        public PriceViewModel(PriceData priceData, TOUMainViewModel touMainVM, TariffViewModel parent)
        {
            this._touMainVM = touMainVM;
            this._parent = parent;
            this._priceData = priceData;
            // The previous start date is kept as a culture-dependent string, not as a DateTime.
            this._prevStartDate = priceData.EffectiveStartDate.ToString();
            this._prevPrice = priceData.Price;
        }

        /// <summary>
        /// This is a property in the PriceViewModel class, which returns the effective start date of the price data and also sets the value of the effective start date in the priceData object. If the start date is invalid (i.e., not between 1970 and 2100), an error message is added to the TarrifErrorList of the TOUMainViewModel object and the IsValid property of the ParentViewModel object is set to false.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this._priceData.EffectiveStartDate;
            }

            set
            {
                // Only dates from 1970-01-01 to 2100-01-01 inclusive pass. Out-of-range values are
                // still stored below, but they do not flag the configuration as changed.
                if (value < new DateTime(1970, 1, 1) || value > new DateTime(2100, 1, 1))
                {
                    this._parent.IsValid = false;
                    // The error entry is prefixed with the tariff name, so renaming the tariff
                    // leaves the old entry behind because it no longer matches for removal.
                    if (!_touMainVM.TarrifErrorList.Contains($"{_parent.Name}: " + TranslationManager.Instance.TranslateOrSetDefault("System_DateInvalid", "Invalid Start Date")))
                        _touMainVM.TarrifErrorList.Add($"{_parent.Name}: " + TranslationManager.Instance.TranslateOrSetDefault("System_DateInvalid", "Invalid Start Date"));
                }
                else
                {
                    // The tariff only becomes valid again when it has a name and no other row
                    // holds an out-of-range date; until then it keeps the shared error entry.
                    bool otherRowInvalid = _parent.PriceList.Any(p => p != this && (p.StartDate < new DateTime(1970, 1, 1) || p.StartDate > new DateTime(2100, 1, 1)));
                    if (!otherRowInvalid && !string.IsNullOrEmpty(_parent.Name))
                    {
                        this._parent.IsValid = true;
                    }
                    _touMainVM.IsConfigurationChanged = true;
                    if (!otherRowInvalid && _touMainVM.TarrifErrorList.Contains($"{_parent.Name}: " + TranslationManager.Instance.TranslateOrSetDefault("System_DateInvalid", "Invalid Start Date")))
                        _touMainVM.TarrifErrorList.Remove($"{_parent.Name}: " + TranslationManager.Instance.TranslateOrSetDefault("System_DateInvalid", "Invalid Start Date"));
                }
                this._priceData.EffectiveStartDate = value;
                // Storing the date re-sorts the parent's price list, so the order of the rows can
                // change while the user is editing.
                this._parent.SortPriceCollection();
                base.RaisePropertyChanged("StartDate", "PriceList");
            }
        }
        /// <summary>
        /// Property getter and setter for the Price token.
        /// </summary>
        public decimal Price
        {
            get
            {
                return this._priceData.Price;
            }

            set
            {
                _touMainVM.IsConfigurationChanged = true;
                this._priceData.Price = value;
            }
        }

        /// <summary>
        /// Getter method for PriceData object.
        /// </summary>
        /// <returns>
        /// This method returns the <see cref="_priceData"/> object, which represents the price data.
        /// </returns>
        public PriceData PriceData
        {
            get
            {
                return this._priceData;
            }
        }
    }
}
