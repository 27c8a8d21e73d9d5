/*
 * Edits a consumption charge. It holds a ChargeConsumptionData object and shows its season and
 * special-day entries as ChargeSeasonViewModel rows in SeasonsList and SpecialList. The
 * calculation method, the unit and the row lists all write straight into that data object and set
 * TouVM.IsConfigurationChanged. Adding or removing a special row changes both SpecialList and
 * SpecialDataList, so the two stay paired. A season configuration change rebuilds the rows from
 * the data, and a unit change is passed on to every consumption/demand penalty among the parent's
 * charges.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.SystemModule.Events.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeConsumptionViewModel:ChargeCommonViewModel 
    {
        private ChargeConsumptionData _chargeConsumptionData;
        private ChargeViewModel _parent;
        

        public ChargeConsumptionViewModel(ChargeViewModel parent, ChargeBaseData chargeData, TOUMainViewModel TouVM):base(chargeData, TouVM)
        {
            // The cast gives null when chargeData is null or another charge type. A new empty
            // ChargeConsumptionData is used in that case, while the base constructor has already
            // received the original chargeData.
            _chargeConsumptionData = chargeData as ChargeConsumptionData;
            _parent = parent;

            if (_chargeConsumptionData == null)
            {
                _chargeConsumptionData = new ChargeConsumptionData();
            }

            CalcMethods = EnumHelper.GetAllValuesAndDescriptions<ChargeCalcMethEnum>();

            _dataModel.ConfigurationChanged += OnConfigurationChanged;

            // Add is enabled only while at least one special-day plan exists. Remove is enabled
            // only while a row is selected, and RemoveSpecial depends on that.
            SpecialBarValuesCommands = new List<ICommand>()
            {
                new ToolbarCommand(AddSpecial, () => TouVM.SpecialDaysListVM.PlanBaseList.Count > 0 , ToolbarButtonType.Main),
                new ToolbarCommand(RemoveSpecial, () => ChSpecialSelected != null , ToolbarButtonType.DelItem)
            };

            // SpecialList must exist before the loops fill it. Season rows get false and the
            // season plan list; special rows get true and the special-days plan list.
            SpecialList = new ObservableCollection<ChargeSeasonViewModel>();
            foreach (var season in _chargeConsumptionData.SeasonDataList)
            {
                SeasonsList.Add(new ChargeSeasonViewModel(this, TouVM, TouVM.SeasonListVM.PlanBaseList, false, season));
            }
            foreach (var special in _chargeConsumptionData.SpecialDataList)
            {
                SpecialList.Add(new ChargeSeasonViewModel(this, TouVM, TouVM.SpecialDaysListVM.PlanBaseList, true, special));
            }
        }

        public IEnumerable<ICommand> SpecialBarValuesCommands { get; protected set; }

        public IEnumerable<ValueAndDescription> CalcMethods
        {
            get;
            private set;
        }

        public override ChargeCalcMethEnum CalcMethSelected
        {
            get
            {
                return _chargeConsumptionData.CalcMeth;
            }
            set
            {
                // Switching the method discards every season and special entry, both in the data
                // and in the rows. Flat then gets exactly one season from AddSeason.
                // SeasonAndSpecialDays starts empty, so a charge with three seasons that is
                // switched to Flat ends with one.
                _chargeConsumptionData.CalcMeth = value; ;
                _chargeCommonData.SeasonDataList.Clear();
                SeasonsList.Clear();
                _chargeCommonData.SpecialDataList.Clear();
                SpecialList.Clear() ;
                switch (value)
                {
                    case ChargeCalcMethEnum.SeasonAndSpecialDays:
                        break;
                    case ChargeCalcMethEnum.Flat:
                        AddSeason();
                        break;
                }
                TouVM.IsConfigurationChanged = true;

                RaisePropertyChanged("CalcMethSelected");
            }
        }

        public IEnumerable<ValueAndDescription> Units
        {
          get
          {
              // Only these three units are offered for consumption, out of everything in
              // ChargeUnitsEnum.
              return EnumHelper.GetValuesAndDescriptions<ChargeUnitsEnum>(new List<ChargeUnitsEnum> { ChargeUnitsEnum.Per_kWh, ChargeUnitsEnum.Curr_L1, ChargeUnitsEnum.Curr_L2 });
          }
        }

        public ChargeUnitsEnum UnitSelected
        {
            get
            {
                var unit = _chargeConsumptionData.Unit;
                // Undefined is replaced by Per_kWh and written back to the data, so the first read
                // also fixes the stored value.
                if (unit == ChargeUnitsEnum.Undefined)
                {
                    unit = _chargeConsumptionData.Unit = ChargeUnitsEnum.Per_kWh;
                }
                return unit;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;

                _chargeConsumptionData.Unit = value;

                // The loop walks the parent's charges and calls UpdateChargeList, with this view
                // model as sender, on every penalty whose parameter editor is a
                // PenaltiesConsumptionDemandViewModel. Charges with a null ChargeVM, and all other
                // charge types, are skipped.
                foreach (var item in _parent.ChargeList)
                {
                    if (item.ChargeVM != null)
                    {
                        if (item.ChargeVM is ChargePenaltiesViewModel)
                        {
                            var penaltVM = item.ChargeVM as ChargePenaltiesViewModel;
                            if (penaltVM != null)
                            {
                                if (penaltVM.PenaltiesParameterVM is PenaltiesConsumptionDemandViewModel)
                                {
                                    (penaltVM.PenaltiesParameterVM as PenaltiesConsumptionDemandViewModel).UpdateChargeList(this,null);
                                }
                            }
                        }
                    }
                }
            }
        }

        public ObservableCollection<ChargeSeasonViewModel> SpecialList
        {
            get;
            private set;

        }

        public ChargeSeasonViewModel ChSpecialSelected
        {
            get;
            set;
        }

        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            // The rebuild runs only for season configuration changes while the method is
            // SeasonAndSpecialDays. It recreates every row from the stored entries so that each
            // row binds to the current plan lists. Under Flat the event is ignored.
            if (e.ConfigType == ConfigType.Season && CalcMethSelected == ChargeCalcMethEnum.SeasonAndSpecialDays)
            {
                SeasonsList.Clear();
                SpecialList.Clear();
                foreach (var season in _chargeConsumptionData.SeasonDataList)
                {
                    SeasonsList.Add(new ChargeSeasonViewModel(this, TouVM, TouVM.SeasonListVM.PlanBaseList, false, season));
                }
                foreach (var special in _chargeConsumptionData.SpecialDataList)
                {
                    SpecialList.Add(new ChargeSeasonViewModel(this, TouVM, TouVM.SpecialDaysListVM.PlanBaseList, true, special));
                }
            }
        }

        private void AddSpecial()
        {
            try
            {
                // A null entry makes the new row start without existing data. The data object that
                // the row returns is then added to SpecialDataList, so the row and the stored
                // entry are the same pair that RemoveSpecial later looks up.
                var vm = new ChargeSeasonViewModel(this, TouVM, TouVM.SpecialDaysListVM.PlanBaseList, true, null);
                if (vm != null)
                {
                    SpecialList.Add(vm);
                }
              
                TouVM.IsConfigurationChanged = true;
              
                _chargeConsumptionData.SpecialDataList.Add(vm.GetChargeSeasonAndSpecialDaysData());
                RaisePropertyChanged("SpecialList");
            }
            catch (Exception ex)
            {
                // An exception is logged and not rethrown, and any steps that ran before it are
                // not undone.
                UILoggerUtils.LogException(ex);
            }
        }

        private void RemoveSpecial()
        {
            // The entry is removed from the data list by matching the object returned by the
            // selected row, and then the row itself is removed.
            _chargeConsumptionData.SpecialDataList.Remove(ChSpecialSelected.GetChargeSeasonAndSpecialDaysData());
            SpecialList.Remove(ChSpecialSelected);
            
            TouVM.IsConfigurationChanged = true;
        }

        /// <summary>
        /// Returns the live object that this view model edits, not a snapshot.
        /// </summary>
        public ChargeConsumptionData GetOriginalChargeConsumptionData()
        {
            return _chargeConsumptionData;
        }

        public override bool HasInvalidValues()
        {
            // Season rows are checked first, then special rows, then the base class. The method
            // stops at the first invalid result.
            bool segSeasonError = SeasonsList.Any(season=>season.HasInvalidValues());
            if(segSeasonError)
            {
                return true;
            }
            bool segSpecialError = SpecialList.Any(special => special.HasInvalidValues());
            if (segSpecialError)
            {
                return true;
            }
            return base.HasInvalidValues();
        }
    }
}
