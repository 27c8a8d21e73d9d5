/*
 * Edits one tariff: its name, colour, unit and dated prices. Every change goes straight into the
 * wrapped TariffData and raises the parent TOUMainViewModel's IsConfigurationChanged flag. Prices
 * are kept twice, as PriceViewModel items for the view and as PriceData in the model, and adding,
 * removing and sorting update both. Unit choices come from the parent's TariffUnits list. The name
 * is checked against the owning TarrifListViewModel's tariffs and the data model's tariffs.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Utils.TOU;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class TariffViewModel : ViewModelBase
    {
        #region Private Attributes
        private TOUMainViewModel _parent;
        private TariffData _tariffData;
        private FENROBEX.Data.Common.Values.FENROBEXValue<PQZDateTime> _time;
        private string _prevName;
        private int _prevUnitSelectedIndex;
        private string _prevColor;
        private ISetupDialogController _sdc;
        private FENROBEX.CommonUI.Data.RangeObservableCollection<PriceViewModel> _prevPriceList;
        private FENROBEX.CommonUI.Data.RangeObservableCollection<PriceViewModel> _priceList;

        private TarrifListViewModel _tlVM;
        #endregion

        #region Constructors
        /// <summary>
        /// SetCommon runs before AddPriceValue, so the commands exist when the first price row is
        /// added. That call also raises the parent's change flag. _prevColor stays null here, so
        /// any later colour choice raises the flag as well.
        /// </summary>
        public TariffViewModel(TarrifListViewModel tlVM, int id, string name, TOUMainViewModel parent)
        {
            _tariffData = new TariffData(id, name, System.Windows.Media.Colors.DarkBlue.ToString());
            PriceList = new FENROBEX.CommonUI.Data.RangeObservableCollection<PriceViewModel>();
            _parent = parent;
            SetCommon();
            AddPriceValue();
            this.IsNew = true;
            _tlVM = tlVM;
        }

        /// <summary>
        /// Remembers the current name, unit and colour; the Color setter compares against that
        /// colour. Prices are wrapped in their stored order without sorting, and a null PriceList
        /// leaves the view list empty.
        /// </summary>
        public TariffViewModel(TarrifListViewModel tlVM, TariffData tariffData, TOUMainViewModel parent)
        {
            _tariffData = tariffData;
            _prevName = tariffData.Name;
            _prevUnitSelectedIndex = (int)tariffData.Unit;
            _prevColor = tariffData.Color;
            _parent = parent;
            PriceList = new FENROBEX.CommonUI.Data.RangeObservableCollection<PriceViewModel>();
            if (tariffData.PriceList != null)
            {
                foreach (PriceData pd in tariffData.PriceList)
                {
                    PriceList.Add(new PriceViewModel(pd, parent, this));
                }
            }
            this.IsNew = true;
            _tlVM = tlVM;
            SetCommon();
        }
        #endregion

        #region Public Properties
        public DelegateCommand OpenChooseColorDialog { get; set; }
        public IEnumerable<System.Windows.Input.ICommand> ToolBarValuesCommands { get; protected set; }

        public FENROBEX.CommonUI.Data.RangeObservableCollection<PriceViewModel> PriceList
        {
            get { return _priceList; }
            set
            {
                _priceList = value;
                this.RaisePropertyChanged("PriceList");
            }

        }

        private PriceViewModel _priceSelected;
        public PriceViewModel PriceSelected
        {
            get { return _priceSelected; }
            set
            {
                _priceSelected = value;
                this.RaisePropertyChanged("PriceSelected");
            }
        }



        /// <summary>
        /// ID property
        /// </summary>
        public int ID
        {
            get
            {
                return _tariffData.ID;
            }
            set
            {
                _tariffData.ID = value;
            }
        }
        #region Name property

        /// <summary>
        /// Name property
        /// </summary>
        public string Name
        {
            get
            {
                return _tariffData.Name;
            }
            set
            {
                _parent.IsConfigurationChanged = true;
                _tariffData.Name = value;
            }
        }
        #endregion

        public System.Windows.Media.Color Color
        {
            get
            {
                // Parsed from the stored string on each read; the setter stores value.ToString(),
                // the #AARRGGBB form for a WPF Color, so stored and remembered colours compare as
                // plain strings.
                return (Color)ColorConverter.ConvertFromString(_tariffData.Color);
            }
            set
            {
                // Choosing a colour different from the original sets the change flag to true.
                // Other setters always set it to true.
                if (!value.ToString().Equals(_prevColor))
                    _parent.IsConfigurationChanged = true;
                _tariffData.Color = value.ToString();
                this.RaisePropertyChanged("Color");
            }
        }

        public TariffData TariffData
        {
            get
            {
                return _tariffData;
            }
        }

        public ObservableCollection<string> Units
        {
            get
            {
                return _parent.TariffUnits;
            }
        }

        /// <summary>
        /// The index is a position in Units, which is the parent's TariffUnits list, and it is
        /// stored cast to TariffUnitType. ConfigurationInfoViewModel puts the currency symbol first
        /// and '%' second in that list.
        /// </summary>
        public int UnitSelectedIndex
        {
            get
            {
                return (int)_tariffData.Unit;
            }
            set
            {
                _parent.IsConfigurationChanged = true;
                _tariffData.Unit = (TariffUnitType)value;
            }
        }

        #endregion

        #region Private Functions

        private void AddPricesToolBarCommnand()
        {
            ToolBarValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(() =>
                   {
                       AddPriceValue();
                   },
                   null,
                   ToolbarButtonType.Add),
                new ToolbarCommand(() =>
                {
                    RemovePriceValue();
                }
                , () => PriceList.Count() > 1 && PriceSelected != null
                , ToolbarButtonType.Remove),
            };
        }

        private void SetCommon()
        {
            _sdc = _parent.SetupDialogController;
            AddPricesToolBarCommnand();
            SetColorDialogCommand();
        }

        /// <summary>
        /// The model entry is removed before the view entry. If any step throws, the error is
        /// logged and the later steps are skipped.
        /// </summary>
        private void RemovePriceValue()
        {
            try
            {
                _tariffData.PriceList.Remove(PriceSelected.PriceData);
                PriceList.Remove(PriceSelected);
                _parent.IsConfigurationChanged = true;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// This function is used to add price data in exist tariff data
        /// </summary>
        public void AddPriceValue()
        {
            var pvm = new PriceViewModel(_parent,this);
            if (_tariffData.PriceList != null)
            {
                _tariffData.PriceList.Add(pvm.PriceData);
            }
            PriceList.Add(pvm);
            // Sorting replaces PriceList with a new collection, so the new row is looked up for
            // selection only after sorting.
            SortPriceCollection();
            PriceSelected = PriceList[PriceList.IndexOf(pvm)];
            _parent.IsConfigurationChanged = true;
            this.RaisePropertyChanged("PriceList");
        }

        public void SortPriceCollection()
        {
            // A new sorted collection is assigned instead of sorting in place, so the change
            // reaches bindings through the setter. The view list is ordered by StartDate and the
            // model list by EffectiveStartDate. OrderBy is stable, so prices with equal dates keep
            // their earlier order.
            PriceList = new RangeObservableCollection<PriceViewModel>(PriceList.OrderBy(x => x.StartDate));
            // A null _tariffData.PriceList is left as it is. Only the constructor that loads
            // existing data allows a null list.
            if (_tariffData.PriceList != null)
                _tariffData.PriceList = _tariffData.PriceList.OrderBy(x => x.EffectiveStartDate).ToList();
            this.RaisePropertyChanged("PriceList");
        }

        private bool isDateAlreadyInUse(string date)
        {
            return false;
        }

        #endregion

        #region Command Functions
        private void SetColorDialogCommand()
        {
            OpenChooseColorDialog = new DelegateCommand(() =>
                {

                    try
                    {
                        // The dialog opens on the current colour. A null result leaves the colour
                        // unchanged, and a chosen colour goes through the Color setter, so the
                        // change flag and notification apply.
                        var colorFromDialog = _sdc.GetColorCommand(Color);
                        if (colorFromDialog.HasValue)
                            this.Color = colorFromDialog.Value;
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e, false);
                    }
                });
        }
        #endregion

        public override string this[string name]
        {
            get
            {
                string result = null;
                // IsValid is reset to true on every query, for any property, and this indexer
                // never sets it false.
                IsValid = true;
                if (name == "Name")
                {
                    if (string.IsNullOrEmpty(_tariffData.Name))
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");
                    }


                    // The duplicate check runs after the empty check and can replace its message:
                    // with two tariffs both named "" and different IDs, the duplicate text is
                    // returned. Names are compared case-sensitively, and the tariff's own entry is
                    // skipped by ID.
                    foreach (TariffViewModel tvm in _tlVM.TariffList)
                    {
                        if (tvm.Name == _tariffData.Name && tvm.ID != _tariffData.ID)
                        {
                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother", "Name can not be the same as another record.");
                            break;
                        }
                    }

                }

                return result;
            }
        }

        public override bool HasInvalidValues()
        {

            // Raising PropertyChanged for each checked property makes bound views read those
            // properties and their validation again.
            foreach (var prop in GetPropertiesToCheck())
            {
                RaisePropertyChanged(prop);
            }

            var TimeForTariffsNamingVerification = new Dictionary<int, string>();
            // With duplicate IDs, the later tariff's name overwrites the earlier one in the map.
            // The check itself is left to AreCollectionNamesValid, which also receives the
            // parent's TarrifErrorList; its result is inverted.
            foreach (var tar in this._parent.DataModel.Tariffs.Items)
            {
                TimeForTariffsNamingVerification[(int)tar.ID] = tar.Name;
            }
            return !(BillingErrorMessagesUtils.AreCollectionNamesValid(ID, Name, TimeForTariffsNamingVerification, _parent.TarrifErrorList));
        }
    }
}
