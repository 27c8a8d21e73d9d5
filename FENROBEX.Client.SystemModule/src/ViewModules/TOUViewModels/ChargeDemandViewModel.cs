/*
 * Edits a demand charge. The calculation method is fixed to Flat, and the charge always has at
 * least one season row. The unit and the demand calculation write into a ChargeDemandData object
 * and set TouVM.IsConfigurationChanged. Each demand calculation choice is turned into its own
 * editor object, exposed as DemandCalculationObject. As with consumption charges, special rows are
 * paired with entries in SpecialDataList, and a unit change is passed on to the consumption/demand
 * penalties among the parent's charges.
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
    public class ChargeDemandViewModel:ChargeCommonViewModel 
    {
        private ChargeDemandData _chargeDemandData;
        private IEnumerable<ValueAndDescription> _demandCaculation;
        private ChargeDemandCalcEnum _savedDemandCalc;
        private ChargeViewModel _parent;

        public ChargeDemandViewModel(ChargeViewModel parent, ChargeBaseData chargeData, TOUMainViewModel touVM) : base(chargeData, touVM)
        {
            _parent = parent;
            // When chargeData is null or not demand data, a new ChargeDemandData is used. The base
            // class still gets the original argument.
            _chargeDemandData = chargeData as ChargeDemandData;
            if (_chargeDemandData == null)
            {
                _chargeDemandData = new ChargeDemandData();
            }
            // Per_kWh is a consumption unit and is missing from the demand Units list, so it is
            // mapped to Max_Current. A charge that arrives with Per_kWh therefore displays, and
            // later stores, Max_Current.
            if (_chargeDemandData.Unit == ChargeUnitsEnum.Per_kWh)
            {
                _chargeDemandData.Unit = ChargeUnitsEnum.Max_Current;
            }

            _dataModel.ConfigurationChanged += OnConfigurationChanged;
            // CurrentOnMaxPower is the only demand calculation offered for selection.
            _demandCaculation = EnumHelper.GetValuesAndDescriptions<ChargeDemandCalcEnum>(new List<ChargeDemandCalcEnum> { ChargeDemandCalcEnum.CurrentOnMaxPower });
            _savedDemandCalc = _chargeDemandData.DemandCalculation;
            SpecialList = new ObservableCollection<ChargeSeasonViewModel>();
            // The editor object is created from the stored calculation, which may yield null (see
            // SetDemandCalcObject).
            DemandCalculationObject = SetDemandCalcObject(_chargeDemandData.DemandCalculation);

            SpecialBarValuesCommands = new List<ICommand>()
            {
                new ToolbarCommand(AddSpecial, () => TouVM.SpecialDaysListVM.PlanBaseList.Count > 0 , ToolbarButtonType.Main),
                new ToolbarCommand(RemoveSpecial, () => ChSpecialSelected != null , ToolbarButtonType.DelItem)
            };
            // Existing seasons become rows. With no seasons, AddSeason creates one, so a demand
            // charge is never shown with zero seasons.
            if (_chargeDemandData.SeasonDataList.Count > 0)
            {
                foreach (var season in _chargeDemandData.SeasonDataList)
                {
                    SeasonsList.Add(new ChargeSeasonViewModel(this, TouVM, TouVM.SeasonListVM.PlanBaseList, false, season));
                }
            }
            else
            {
                AddSeason();
            }
        }

        public IEnumerable<ICommand> SpecialBarValuesCommands { get; protected set; }

        public ObservableCollection<ChargeSeasonViewModel> SpecialList
        {
            get;
            private set;

        }
        
        public IEnumerable<ValueAndDescription> DemandCaculation
        {
            get
            {
                return _demandCaculation;
            }
        }

        public IEnumerable<ValueAndDescription> Units
        {

            get
            {
                return EnumHelper.GetValuesAndDescriptions<ChargeUnitsEnum>(new List<ChargeUnitsEnum> { ChargeUnitsEnum.Max_Current, ChargeUnitsEnum.Max_Power_L1, ChargeUnitsEnum.Max_Power_L2 });
            }
        }

        public ChargeUnitsEnum UnitSelected
        {
            get
            {
                var unit = _chargeDemandData.Unit;
                // Undefined is replaced by Max_Current and written back to the data on the first
                // read.
                if (unit == ChargeUnitsEnum.Undefined)
                {
                    unit = _chargeDemandData.Unit = ChargeUnitsEnum.Max_Current;
                }
                return unit;
            }
            set
            {
                TouVM.IsConfigurationChanged = true;

                _chargeDemandData.Unit = value;
                
                    // The loop calls UpdateChargeList on every consumption/demand penalty among
                    // the parent's charges and passes this view model as sender. Charges without a
                    // view model, and other charge types, are skipped.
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
                                        (penaltVM.PenaltiesParameterVM as PenaltiesConsumptionDemandViewModel).UpdateChargeList(this, null);
                                    }
                                }
                            }
                        }
                    }
 
            }
        }

        public ChargeDemandCalcEnum DemandCalcSelected
        {
            get
            {
                return _chargeDemandData.DemandCalculation;
            }
            set
            {
                // The editor object is rebuilt for the new value. The change notification names
                // DemandCalculationObject, which is the property the view binds to for the editor.
                TouVM.IsConfigurationChanged = true;
                _chargeDemandData.DemandCalculation = value;
                DemandCalculationObject = SetDemandCalcObject(value);
                RaisePropertyChanged("DemandCalculationObject");
            }
        }

        private DemandCalculationObjectViewModel SetDemandCalcObject(ChargeDemandCalcEnum value)
        {
            DemandCalculationObjectViewModel obj=null;
            // Undefined and any unlisted value give null, so there is no editor. CurrentOnMaxPower
            // gets an editor with no inputs. RolloverPower gets one bound to _chargeDemandData and
            // this view model, so its edits go into the same data object.
            switch (value)
            {
                case ChargeDemandCalcEnum.Undefined:
                    break;
                case ChargeDemandCalcEnum.CurrentOnMaxPower:
                    obj = new DemandCalculationCurrentObjectViewModel();
                    break;
                case ChargeDemandCalcEnum.RolloverPower:
                    obj = new DemandCalculationRoloverObjectViewModel(_chargeDemandData, this);
                    break;
                default:
                    break;
            }
            return obj;
        }

        public DemandCalculationObjectViewModel DemandCalculationObject { get; set; }

        public override ChargeCalcMethEnum CalcMethSelected
        {
            get
            {
                // A demand charge always reports Flat, and the override has no setter.
                return ChargeCalcMethEnum.Flat;
                
            }
        }

        public ChargeSeasonViewModel ChSpecialSelected
        {
            get;
            set;
        }

        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
        }

        private void AddSpecial()
        {
            try
            {
                // A null entry makes the new row start empty. The data object the row returns is
                // added to SpecialDataList, so the row and the entry can be removed together
                // later.
                var vm = new ChargeSeasonViewModel(this, TouVM, TouVM.SpecialDaysListVM.PlanBaseList, true, null);
                if (vm != null)
                {
                    SpecialList.Add(vm);
                }

                TouVM.IsConfigurationChanged = true;
                _chargeDemandData.SpecialDataList.Add(vm.GetChargeSeasonAndSpecialDaysData());
                RaisePropertyChanged("SpecialList");
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, and steps already done stay in place.
                UILoggerUtils.LogException(ex);
            }
        }

        private void RemoveSpecial()
        {
            // The entry is matched through the selected row's data object, so this requires a
            // selection. The Remove command is enabled only when a row is selected.
            _chargeDemandData.SpecialDataList.Remove(ChSpecialSelected.GetChargeSeasonAndSpecialDaysData());
            SpecialList.Remove(ChSpecialSelected);
            TouVM.IsConfigurationChanged = true;
        }
        public override bool HasInvalidValues()
        {
            // Season rows are checked first, and the method returns at the first invalid row
            // before reaching the base check.
            return
                SeasonsList.Any(x => x.HasInvalidValues()) ||
            base.HasInvalidValues();
        }
    }
}
